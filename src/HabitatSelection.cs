using System;
using DinosaurLib;
using UnityEngine;

/// <summary>
/// Selection menu for a habitat: builds buttons from the habitat's state and routes their clicks,
/// with the tutorial able to veto each one.
/// </summary>
public class HabitatSelection : MainSelection
{
	private Habitat _habitat;

	private CollectButton collectButton;

	public UIAtlas charaIconAtlas;

	/// <summary>
	/// Refreshes the collect button's coin figure every frame, so it follows savingCoin as it
	/// accrues without the button polling the habitat itself.
	/// </summary>
	private void Update()
	{
		if (collectButton)
		{
			collectButton.SettingSavingCoin(_habitat.cData.savingCoin);
		}
	}

	public void Initalize(Habitat selection)
	{
		_habitat = selection;
		MakeButton();
	}

	private void MakeButton()
	{
		// One prefab is loaded once and cloned for every button; each clone's GameObject name
		// doubles as the command string ButtonMessageReceiver matches on.
		GameObject gameObject = Resources.Load(buttonPrefabPath) as GameObject;
		bool flag = false;
		GameObject gameObject2;
		// While dinosaurs are being moved the menu holds only a cancel button; every other button
		// belongs to the normal state.
		if (_habitat.eState != ObjectCollider.State.STATE_MOVE_DINOSAUR)
		{
			gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
			SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectMove");
			gameObject2.name = "move";
			SetButtonName(gameObject2, Localization.Get("MainPageMoveButton"));
			SetButtonPostion(gameObject2, _buttonNo);
			// Status 1 gets only a finish button (else branch); FinishAction pairs status 1 with
			// the base build time and status 3 with the upgrade target's build time.
			if (_habitat.cData.status != 1)
			{
				gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
				SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectSell");
				gameObject2.name = "sell";
				SetButtonName(gameObject2, Localization.Get("MainPageSellButton"));
				SetButtonPostion(gameObject2, _buttonNo);
				if ((bool)_habitat)
				{
					// Each non-null dinosaur gets its own icon button in the upper row; the icon
					// switches to the second-stage art once its exp is past the first generation.
					foreach (Dinosaur item in _habitat.cDinosaur)
					{
						if (!(item == null))
						{
							gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
							Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Sim1St;
							Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp(item.cData.exp);
							if (generation != Dinosaur.Generation.GENERATION_1ST)
							{
								status = Dinosaur.DinoStatus.Sim2nd;
							}
							string imgName = Dinosaur.DinosaurIconName(item.cMaster.id, status);
							SetButtonImage(gameObject2, charaIconAtlas, imgName);
							gameObject2.name = "dinoDetail";
							DinosaurButton dinosaurButton = gameObject2.AddComponent<DinosaurButton>();
							// The MainSelectButton is handed to DinosaurButton before being
							// destroyed, so clicks on this button go through DinosaurButton
							// instead of the name-based receiver.
							dinosaurButton.Init(item, gameObject2.GetComponent<MainSelectButton>());
							SetUpButtonPostion(gameObject2, _upButtonNo);
							flag = true;
							UnityEngine.Object.Destroy(gameObject2.GetComponent<MainSelectButton>());
						}
					}
				}
				// upgradeId is a 1-based id into masterHabitatLists, hence the -1; 0 means no
				// upgrade exists. The button also needs player level and cleared area at least the
				// upgrade's requirements.
				if (_habitat.cData.status == 2 && _habitat.cMaster.upgradeId != 0 && CalcPlayerLv.CalcLv() >= DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].level && DApiReceiverData.playerData.clearAreaId >= DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].releaseArea)
				{
					gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
					SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectUpgrade");
					gameObject2.name = "upgrade";
					SetButtonName(gameObject2, Localization.Get("MainPageUpgradeButton"));
					SetButtonPostion(gameObject2, _buttonNo);
				}
				if (_habitat.cData.status == 3)
				{
					gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
					SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
					gameObject2.name = "finish";
					SetButtonName(gameObject2, Localization.Get("MainPageFinishButton"));
					SetButtonPostion(gameObject2, _buttonNo);
					// While upgrading, the countdown uses the upgrade target's build time, not
					// this habitat's own.
					SetUpFinishButton(gameObject2, DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].buildTime, _habitat.cData.buildBeginDateTime, _habitat.cData.buildSpeedUpTime);
				}
				gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
				SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectInfo");
				gameObject2.name = "info";
				SetButtonName(gameObject2, Localization.Get("MainPageInfoButton"));
				SetButtonPostion(gameObject2, _buttonNo);
				gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
				SetButtonImage(gameObject2, _prefab, "ICon_Sim_Main_ObjectCollect");
				gameObject2.name = "collect";
				SetButtonName(gameObject2, Localization.Get("MainPageCollectButton"));
				SetButtonPostion(gameObject2, _buttonNo);
				// The collect button's upper label is switched on for the coin count that Update
				// keeps current.
				MainSelectButton component = gameObject2.GetComponent<MainSelectButton>();
				component._upLabel.enabled = true;
				collectButton = gameObject2.AddComponent<CollectButton>();
				collectButton.Initalize(base.gameObject, component._upLabel);
				// Buy-egg appears only while capacity exceeds the dinosaurs held; with 3 capacity
				// and 3 dinosaurs it is left out.
				if (_habitat.cMaster.dinosaurCapacity - _habitat.iNumDragon > 0)
				{
					gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
					SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectBuyEgg");
					gameObject2.name = "buy_egg";
					SetButtonName(gameObject2, Localization.Get("MainPageBuyEggButton"));
					SetUpButtonPostion(gameObject2, _upButtonNo);
					flag = true;
				}
				// Any upper-row button (dinosaur or egg) moves the title higher so it clears that
				// row.
				if (!flag)
				{
					SetTitle(_habitat.cMaster.name);
				}
				else
				{
					SetTitleAboveTwoIcon(_habitat.cMaster.name);
				}
			}
			else
			{
				SetTitle(_habitat.cMaster.name);
				gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
				SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
				gameObject2.name = "finish";
				SetButtonName(gameObject2, Localization.Get("MainPageFinishButton"));
				SetButtonPostion(gameObject2, _buttonNo);
				SetUpFinishButton(gameObject2, _habitat.cMaster.buildTime, _habitat.cData.buildBeginDateTime, _habitat.cData.buildSpeedUpTime);
			}
		}
		else
		{
			SetTitle(Localization.Get("DinosaurMoveTitle"));
			gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
			SetButtonImage(gameObject2, _prefab, "Icon_Sim_Main_ObjectCancel");
			gameObject2.name = "cancel";
			SetButtonName(gameObject2, Localization.Get("MainPageCancelButton"));
			SetButtonPostion(gameObject2, _buttonNo);
		}
	}

	private void ButtonMessageReceiver(string buttonName)
	{
		// Clicks are ignored while a dialog is busy, so a second tap cannot stack dialogs.
		if (Dialog.BusyDialog())
		{
			return;
		}
		string text = buttonName;
		if (text != null)
		{
			if (text == "collect")
			{
				_habitat.MCollect();
				return;
			}
			if (text == "move")
			{
				if (!CheckTutorial(Button_Kind.MOVE))
				{
					return;
				}
				_habitat.MMoveObject(true);
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectHabitatObject(_habitat));
				return;
			}
			if (text == "sell")
			{
				if (!CheckTutorial(Button_Kind.SELL))
				{
					return;
				}
				// Selling needs an empty habitat; the refund offered is half the purchase price
				// with integer division, so 301 coins refunds 150.
				if (_habitat.iNumDragon == 0)
				{
					MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Building, _habitat.cMaster.coinsToBuy / 2, _habitat.gameObject);
				}
				else
				{
					MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("HabitatHaveDinosaurErrorText"), false);
				}
				return;
			}
			if (text == "info")
			{
				if (!CheckTutorial(Button_Kind.INFO))
				{
					return;
				}
				MainGUI.GetMainGUI().SetInfoDialog(_habitat.cMaster);
				return;
			}
			if (text == "upgrade")
			{
				if (!CheckTutorial(Button_Kind.UPGRADE))
				{
					return;
				}
				// Cost comes from the upgrade target; a nonzero jewel price takes precedence and
				// coins are charged only when jewelsToBuy is 0.
				MasterHabitat masterHabitat = DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1];
				if (masterHabitat.jewelsToBuy == 0)
				{
					int coinsToBuy2 = masterHabitat.coinsToBuy;
					if (DApiReceiverData.playerData.statusInfo.coins >= coinsToBuy2)
					{
						MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Coin, coinsToBuy2, _habitat.gameObject, UpgradeDialog.UpgradeType.Normal);
					}
					else
					{
						MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin, coinsToBuy2, null);
					}
				}
				else
				{
					int jewelsToBuy = masterHabitat.jewelsToBuy;
					if (DApiReceiverData.playerData.statusInfo.jewels >= jewelsToBuy)
					{
						MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Jewel, jewelsToBuy, _habitat.gameObject, UpgradeDialog.UpgradeType.Normal);
					}
					else
					{
						MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.jewel, jewelsToBuy, null);
					}
				}
				return;
			}
			if (text == "buy_egg")
			{
				if (!CheckTutorial(Button_Kind.BUY_EGG))
				{
					return;
				}
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().MakeShopPage(CategoryTab.TAB.EGG, (SortUI.DINOSAUR_ATTRIBUTE)_habitat.cMaster.allowDinosaurAttributeId));
				return;
			}
			if (text == "finish")
			{
				if (!CheckTutorial(Button_Kind.FINISH))
				{
					return;
				}
				FinishAction();
				return;
			}
			if (text == "cancel")
			{
				if (CheckTutorial(Button_Kind.CANCEL))
				{
					DinosaurMoveCancel();
				}
				return;
			}
		}
		DebugPlayMode.Log(buttonName);
	}

	public void MakeDinosaurDialog(DinosaurButton db)
	{
		if (!Dialog.BusyDialog() && CheckTutorial(Button_Kind.DINOSAUR, db))
		{
			// Busy is set before the detail dialog coroutine starts so further taps are dropped
			// until it opens.
			Dialog.SetBusy(true);
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetDragonDetailDaialog(db, _habitat.gameObject));
		}
	}

	private void FinishAction()
	{
		int time = 0;
		if (_habitat.cData.status == 1)
		{
			time = _habitat.cMaster.buildTime;
		}
		else if (_habitat.cData.status == 3)
		{
			time = DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].buildTime;
		}
		MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building, time, _habitat.cData.buildBeginDateTime, _habitat.gameObject, _habitat.cData.buildSpeedUpTime);
	}

	public void DinosaurMoveCancel()
	{
		foreach (GameObject habitat in GameObjectList.habitats)
		{
			Habitat componentInChildren = habitat.GetComponentInChildren<Habitat>();
			componentInChildren.MDisableAllowObject();
		}
		_habitat.MSleepObject(true);
	}

	/// <summary>
	/// Outside the tutorial every button is allowed. Inside it, only steps matching the current
	/// event pass, and some advance tutorialCount as a side effect.
	/// </summary>
	private bool CheckTutorial(Button_Kind kind, DinosaurButton db = null)
	{
		if (TutorialController.InTutorialNow())
		{
			int currentTutorialEvent = TutorialController.GetCurrentTutorialEvent();
			switch (kind)
			{
			case Button_Kind.OK:
				return true;
			case Button_Kind.FINISH:
				if (currentTutorialEvent == 2)
				{
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
					TutorialController.tutorialCount++;
				}
				return true;
			case Button_Kind.DINOSAUR:
				switch (currentTutorialEvent)
				{
				default:
					return false;
				case 14:
					MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.NAME_BUTTON_ARROW_POSITON, 0, MainGUI.ArrowBase.BottomLeft);
					return true;
				case 12:
				case 20:
					// Event 20 stays closed until tutorialCount passes 2; a dinosaur already at
					// level 4 or above is refused in both feeding events.
					if (TutorialController.tutorialCount <= 2 && currentTutorialEvent == 20)
					{
						return false;
					}
					if (Dinosaur.CalcDinosaurLv(db._dinosaur.cData.exp) >= 4)
					{
						return false;
					}
					MainGUI.GetMainGUI().SetTutorialLocation(-68);
					if (currentTutorialEvent == 12)
					{
						MainGUI.GetMainGUI().SetTutorialWard(Localization.Get("TutorialFeedDinosaurLv4"));
					}
					else
					{
						MainGUI.GetMainGUI().SetTutorialWard(Localization.Get("TutorialFeed2_tap_feed"));
					}
					MainGUI.GetMainGUI()._tutorialWindow.GetComponent<Tutorial>().SetRenderQueue(4000);
					TutorialController.tutorialCount++;
					return true;
				}
			case Button_Kind.MOVE:
			case Button_Kind.INFO:
			case Button_Kind.SELL:
			case Button_Kind.UPGRADE:
			case Button_Kind.BUY_EGG:
			case Button_Kind.CANCEL:
				return false;
			default:
				return false;
			}
		}
		return true;
	}
}
