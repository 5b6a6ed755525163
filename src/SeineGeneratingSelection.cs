/*
 * Builds the pop-up menu for a tapped seine-generating facility and handles its buttons.
 * MakeButton picks the button set from the facility's state and attaches a SeedsButton to each
 * seed button, so a seed tap comes back through PlantSeed instead of ButtonMessageReceiver. Every
 * handler first asks TutorialAction, which refuses every button while a tutorial runs, and most
 * actions hand off to MainGUI dialogs or pages.
 */
using UnityEngine;

/// <summary>
/// メインUI 精製場のUI関係
/// </summary>
public class SeineGeneratingSelection : MainSelection 
{
	//選択した精製場
	SeineGeneratingFacility _seinGenerating;
	[SerializeField] protected UIAtlas _prefabAttributeFood;
	public void Initalize(SeineGeneratingFacility selection)
	{
		_seinGenerating = selection;
		MakeButton();
	}
	
	private void MakeButton()
	{
		bool hasSeed = false;
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject pb;
		// There are three layouts. Status 1 gives only a finish button. Otherwise, unless the
		// facility is waiting for a seed to be planted, it gives upgrade (masterId below 5), info,
		// create-seed and one button per non-null seed. In the planting state it gives only
		// cancel.
		if(_seinGenerating.cData.status == 1) {
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
			pb.name = "finish";
			SetButtonName(pb, Localization.Get("MainPageFinishButton"));
			SetButtonPostion(pb, _buttonNo);
			SetUpFinishButton(pb, _seinGenerating.cMaster.buildTime, _seinGenerating.cData.buildBeginDateTime, 0);
			SetTitle(_seinGenerating.cMaster.name);
		} else if(_seinGenerating.eState != ObjectCollider.State.STATE_PLANT_SEED) {
			if (_seinGenerating.cData.masterId < 5) {
				pb = GameObject.Instantiate(prefab) as GameObject;
				SetButtonImage(pb, _prefab, "Icon_Sim_Main_ObjectUpgrade");
				pb.name = "upgrade";
				SetButtonName(pb, Localization.Get("MainPageUpgradeButton"));
				SetButtonPostion(pb, _buttonNo);
			}
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "Icon_Sim_Main_ObjectInfo");
			pb.name = "info";
			SetButtonName(pb, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(pb, _buttonNo);
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefabAttributeFood, "Icon_Sim_Main_ObjectCreatingSeed");
			pb.name = "creatingSeed";
			SetButtonName(pb, Localization.Get("SeineGeneratingSelectionCreatingSeed"));
			SetButtonPostion(pb, _buttonNo);
			for(int i = 0; i < _seinGenerating.cSeeds.Length; i++) {
				if(_seinGenerating.cSeeds[i] != null) {
					pb = GameObject.Instantiate(prefab) as GameObject;
					// The sprite name joins the seed's kind and attribute: kind 3 with attribute 2
					// gives Sd3_2, looked up in the food atlas.
					SetButtonImage(pb, _prefabAttributeFood, string.Format("Sd{0}_{1}", _seinGenerating.cSeeds[i].kind, _seinGenerating.cSeeds[i].cMaster.attribute), true);
					pb.name = "plantSeed";
					SetButtonName(pb, Localization.Get("SeineGeneratingSelectionPlantSeed"));
					SetUpButtonPostion(pb, _upButtonNo);
					hasSeed = true;
					MainSelectButton mainButton = pb.GetComponent<MainSelectButton>(); //タイマー表示用にGetcomponenttしとく
					// The default click handler is removed so that only the added SeedsButton
					// reacts, calling PlantSeed with slot i. The upper label becomes its
					// countdown.
					GameObject.Destroy(pb.GetComponent<MainChoiseButton>());
					SeedsButton sb = pb.AddComponent<SeedsButton>();
					sb.Init(i, _seinGenerating.cSeeds[i]);
					sb.SetSeedTimerLabel(mainButton._upLabel);
				}
			}
			// The two-icon title variant is used when at least one seed button was placed in the
			// upper positions.
			if(!hasSeed) {
				SetTitle(_seinGenerating.cMaster.name);
			} else {
				SetTitleAboveTwoIcon(_seinGenerating.cMaster.name);
			}
		} else {
			SetTitle(Localization.Get("FoodHouseSelectPlanSeedTitle"));
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "Icon_Sim_Main_ObjectCancel");
			pb.name = "cancel";
			SetButtonName(pb, Localization.Get("MainPageCancelButton"));
			SetButtonPostion(pb, _buttonNo);
		}
	}

	private void ButtonMessageReceiver(string buttonName)
	{
		if (Dialog.BusyDialog()) {
			return;
		}

		switch(buttonName)
		{
			case "finish":
				if (!TutorialAction(Button_Kind.FINISH)) return;
				FinishAction();
				break;
			case "info":
				if (!TutorialAction(Button_Kind.INFO)) return;
				MainGUI.GetMainGUI().SetInfoDialog(_seinGenerating.cMaster, 0);
				break;
			case "upgrade":
				if (!TutorialAction(Button_Kind.UPGRADE)) return;
				// The jewel price comes from the seine generation master entry keyed by the
				// facility's master id.
				int jewels = DinosaurLib.DApiReceiverData.masterSeinegenerations[_seinGenerating.cMaster.id].jewelsToBuy;
				MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Jewel, jewels, _seinGenerating.gameObject, UpgradeDialog.UpgradeType.SeineGenerating);
				break;
			case "creatingSeed":
				if(!TutorialAction(Button_Kind.CREATING_SEED)) return;
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetSeineGeneratingPage(SortUI.DINOSAUR_ATTRIBUTE.NO));
				break;
			case "plantSeed": //子ボタンのある親ボタンはコリジョンサイズが親ボタンに設定されるため、親ボタンを押されても処理されてしまう。
				break;
			case "cancel":
				if (!TutorialAction(Button_Kind.CANCEL)) return;
				PlantSeedCancel();
				break;
			default:
				DebugPlayMode.Log(buttonName);
				break;
		}
	}

	private void FinishAction()
	{
		MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building, _seinGenerating.cMaster.buildTime, _seinGenerating.cData.buildBeginDateTime, _seinGenerating.gameObject);
	}

	public void PlantSeedCancel()
	{
		//ボタン座標リセット
		FoodHouse.MDisableMoveAllowAll();
		_seinGenerating.MSleepObject();
	}

	/// <summary>
	/// Called by SeedsButton with its slot index. A seed that is still generating opens the finish
	/// dialog with its making time and start time; otherwise planting of that slot starts on the
	/// facility. It repeats the busy-dialog check because it bypasses ButtonMessageReceiver.
	/// </summary>
	public void PlantSeed(int index)
	{
		if (Dialog.BusyDialog()) {
			return;
		}

		if(!TutorialAction(Button_Kind.GENERATING_SEED)) return;
		if (_seinGenerating.cSeeds[index].cData.generating == 1) {
			MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Seed, _seinGenerating.cSeeds[index].cMaster.seedMakingTime, _seinGenerating.cSeeds[index].cData.generatingBeginDateTime, _seinGenerating.cSeeds[index].gameObject);
		} else {
			_seinGenerating.MStartPlantSeed(index);
		}

	}

	private bool TutorialAction(Button_Kind kind)
	{
		// During a tutorial every kind, including ones not listed, returns false, so the whole
		// menu is inert. Outside a tutorial all of them pass.
		if (TutorialController.InTutorialNow()) {
			switch(kind)
			{
			case Button_Kind.INFO:				
				return false;
			case Button_Kind.FINISH:				
				return false;
			case Button_Kind.UPGRADE:				
				return false;
			case Button_Kind.CREATING_SEED:
				return false;
			case Button_Kind.GENERATING_SEED:
				return false;
			case Button_Kind.CANCEL:				
				return false;
			default:
				return false;
			}
		}
		return true;
	}

}
