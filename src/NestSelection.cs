/*
 * Builds the selection menu for a nest and acts on its buttons. Initalize only stores the nest and
 * calls MakeButton, which also sets the title. In the normal state the menu offers move, an
 * optional upgrade, info, one upper-row hatch button per filled egg slot, and buy egg when a slot
 * is free. While a dinosaur is being moved, it offers only cancel. Named clicks go through
 * ButtonMessageReceiver, which ignores the hatch name, and HatchAction takes an egg slot index
 * instead.
 */
using UnityEngine;
using DinosaurLib;

public class NestSelection : MainSelection
{
	/// <summary>
	/// Nests whose masterId is below 5 get an upgrade button.
	/// </summary>
	const int UPGRADABLE_NEST_ID_LIMIT = 5;
	const int EGG_HATCHING = 1;
	const int TUTORIAL_STEP_INCUBATOR_UPGRADE = 5;
	const int TUTORIAL_SECOND_STEP_INCUBATOR_UPGRADE = 18;
	const int TUTORIAL_THIRD_STEP_INCUBATOR_UPGRADE = 26;

	[SerializeField] protected UIAtlas _eggPrefab;
	Nest 		_nest;
	
	public void Initalize(Nest selection)
	{
		_nest = selection;
		MakeButton();
	}
	
	void MakeButton()
	{
		bool eggFlag = false;
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;

		GameObject button;
		if (_nest.eState != ObjectCollider.State.STATE_MOVE_DINOSAUR) {
			button = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectMove");
			button.name = "move";
			SetButtonName(button, Localization.Get("MainPageMoveButton"));
			SetButtonPostion(button,_buttonNo);

			if (_nest.cData.masterId < UPGRADABLE_NEST_ID_LIMIT) {
				button = GameObject.Instantiate(prefab) as GameObject;
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectUpgrade");
				button.name = "upgrade";
				SetButtonName(button, Localization.Get("MainPageUpgradeButton"));
				SetButtonPostion(button,_buttonNo);
			}

			button = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectInfo");
			button.name = "info";
			SetButtonName(button, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(button,_buttonNo);
			
			
			// Each non-null slot i gets a hatch button in the upper row. Its sprite name pads the
			// egg's master id to three digits, so id 7 gives Egg007.
			for (int i = 0; i < _nest.cEggs.Length; i++) {
				if ( _nest.cEggs[i] != null ) {
					button = GameObject.Instantiate(prefab) as GameObject;

					string formatName = string.Format ("Egg{0:d3}",_nest.cEggs[i].cMaster.id);

					SetButtonImage(button, _eggPrefab, formatName, true);
					button.name = "hatch";
					SetButtonName(button, Localization.Get("MainPageHatchButton"));
					SetUpButtonPostion(button,_upButtonNo);
					eggFlag = true;

					MainSelectButton eggButtonScript = button.GetComponent<MainSelectButton>();

					// The button's MainChoiseButton is replaced by an EggsButton bound to slot i
					// and that egg. The up label is handed to it for the egg timer.
					GameObject.Destroy(button.GetComponent<MainChoiseButton>());
					EggsButton eggsButton = button.AddComponent<EggsButton>();
					eggsButton.Init(i,_nest.cEggs[i]);
					eggsButton.SetEggTimerLabel(eggButtonScript._upLabel);
				}
			}
			
			// Buy egg appears while iNumEggs is below the slot count, e.g. 1 egg in 2 slots.
			if (_nest.iNumEggs < _nest.cEggs.Length) {
				button = GameObject.Instantiate(prefab) as GameObject;
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectBuyEgg");
	            button.name = "buy_egg";
	            SetButtonName(button, Localization.Get("MainPageBuyEggButton"));
				SetButtonPostion(button,_buttonNo);
			}

			// If any egg button exists, the upper row is in use, so the title moves above it.
			if (!eggFlag) {
				SetTitle(_nest.cMaster.name);
			} else {
				SetTitleAboveTwoIcon(_nest.cMaster.name);
			}
		}
		else {

			SetTitle(Localization.Get("DinosaurMoveTitle"));
			
			button = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectCancel");
			button.name = "cancel";
			SetButtonName(button, Localization.Get("MainPageCancelButton"));
			SetButtonPostion(button,_buttonNo);
		}
	}
	
	void ButtonMessageReceiver(string buttonName)
	{
		if( Dialog.BusyDialog() )	return;
	
		switch (buttonName)
		{
		case "move":
			if ( !TutorialAction(Button_Kind.MOVE) )	return;		
			_nest.MMoveObject(true);	
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectNestObject(_nest));
			break;
			
		case "info":
			if ( !TutorialAction(Button_Kind.INFO) )	return;	

			MainGUI.GetMainGUI().SetInfoDialog(_nest.cMaster);
			break;
		case "upgrade":
			if ( !TutorialAction(Button_Kind.UPGRADE) )	return;	
			
			// Unlike the temple, the jewel cost uses cMaster.id itself as the index into
			// masterNestLists.
			int val = DApiReceiverData.masterNestLists[_nest.cMaster.id].jewelsToBuy;
			MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Jewel, val, _nest.gameObject, UpgradeDialog.UpgradeType.Normal);
			break;
		case "buy_egg":
			if ( !TutorialAction(Button_Kind.BUY_EGG) )	return;		
			StartCoroutine(MainGUI.GetMainGUI().MakeShopPage (CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE.NO));
			break;
		// Nothing happens here; HatchAction takes the slot index instead.
		case "hatch":
			break;
		case "cancel":
			if ( !TutorialAction(Button_Kind.CANCEL) )	return;

			DinosaurMoveCancel ();
			break;
		default:
			DebugPlayMode.Log (buttonName);
			break;
		}
	}

	public void HatchAction (int id)
	{
		if (Dialog.BusyDialog())	return;
		
		if ( !TutorialAction(Button_Kind.HATCH) )	return;

		// A hatching egg (flag 1) gets the finish dialog with its hatching time, start time and
		// speed-up. Any other egg opens the place dialog for that slot.
		if (_nest.cEggs[id].cData.hatching == EGG_HATCHING) {
			MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Egg,_nest.cEggs[id].cMaster.hatchingTime,_nest.cEggs[id].cData.hatchingBeginDateTime,_nest.cEggs[id].gameObject, _nest.cEggs[id].cData.hatchingSpeedUpTime);
		} else {
			MainGUI.GetMainGUI().SetPlaceDialog (id, _nest); 
		}
	}

	/// <summary>
	/// Action for the cancel button, which MakeButton shows only in the dinosaur-move state.
	/// </summary>
	public void DinosaurMoveCancel ()
	{
		Habitat.MDisableMoveAllowAll();
		_nest.MSleepObject (true);
	}
	
	bool TutorialAction(Button_Kind kind)
	{
		// During a tutorial only HATCH can pass, and only at events 5, 18 or 26. Passing also
		// advances tutorialCount and hides the tutorial arrow, before HatchAction acts. UPGRADE
		// and the other kinds fall to the default and are refused. Outside a tutorial every kind
		// passes.
		if ( TutorialController.InTutorialNow() ) {
			int tutorialId = TutorialController.GetCurrentTutorialEvent();
			switch ( kind ) {
			case Button_Kind.INFO:
			case Button_Kind.MOVE:
			case Button_Kind.FINISH:
			case Button_Kind.BUY_EGG:
			case Button_Kind.CANCEL:
				return false;
			case Button_Kind.HATCH:
				if ( tutorialId == TUTORIAL_STEP_INCUBATOR_UPGRADE ||  tutorialId == TUTORIAL_SECOND_STEP_INCUBATOR_UPGRADE ||
				    tutorialId == TUTORIAL_THIRD_STEP_INCUBATOR_UPGRADE )
				{
					TutorialController.tutorialCount ++;
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);	
				} else {
					return false;
				}
				break;
			default:
				return false;
			}
		}
		return true;
	}
}
