/*
 * Builds and handles the selection menu for a habitat. Initalize stores the habitat and lays out
 * buttons according to its move state and cData.status, and ButtonMessageReceiver later dispatches
 * on the names MakeButton gave those buttons. Most actions are gated by Dialog.BusyDialog and by
 * CheckTutorial, which can refuse an action or advance the tutorial counter. MakeDinosaurDialog is
 * public and takes the DinosaurButton attached to each dinosaur icon. While a collect button
 * exists, Update copies the habitat's saving coin amount into it every frame.
 */
using System;
using DinosaurLib;
using UnityEngine;

public class HabitatSelection : MainSelection
{
	/// <summary>
	/// Set by Initalize and read by every other method, so Initalize must run before any button is
	/// handled.
	/// </summary>
	private Habitat _habitat;

	/// <summary>
	/// Stays null unless MakeButton took the branch that creates the collect button; Update tests
	/// it before reading _habitat.
	/// </summary>
	private CollectButton collectButton;

	/// <summary>
	/// Atlas for the dinosaur icon buttons; every other button takes its image from the inherited
	/// _prefab.
	/// </summary>
	public UIAtlas charaIconAtlas;

	private void Update()
	{
		// Pushed every frame, so the label follows savingCoin as it changes.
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
		// Every button is a clone of one prefab loaded from the inherited buttonPrefabPath.
		// Lower-row buttons are placed by SetButtonPostion with _buttonNo, upper-row ones by
		// SetUpButtonPostion with _upButtonNo.
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
		// Set when a dinosaur icon or the buy egg button goes into the upper row; it later picks
		// SetTitle or SetTitleAboveTwoIcon.
		bool hasUpperRowButton = false;
		GameObject button;
		// While a dinosaur is being moved the menu has only a cancel button; otherwise a move
		// button always comes first.
		if (_habitat.eState != ObjectCollider.State.STATE_MOVE_DINOSAUR)
		{
			button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectMove");
			button.name = "move";
			SetButtonName(button, Localization.Get("MainPageMoveButton"));
			SetButtonPostion(button, _buttonNo);
			// Status 1 gets only a finish button, in the else branch below; any other status gets
			// the full menu.
			if (_habitat.cData.status != 1)
			{
				button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSell");
				button.name = "sell";
				SetButtonName(button, Localization.Get("MainPageSellButton"));
				SetButtonPostion(button, _buttonNo);
				// Unity's bool conversion on the component, false once the habitat object has been
				// destroyed.
				if ((bool)_habitat)
				{
					foreach (Dinosaur item in _habitat.cDinosaur)
					{
						// Null slots in cDinosaur are skipped and add no icon.
						if (!(item == null))
						{
							button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
							// Icon variant: a first-generation dinosaur (judged by exp) uses
							// Sim1St, any later generation Sim2nd.
							Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Sim1St;
							Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp(item.cData.exp);
							if (generation != Dinosaur.Generation.GENERATION_1ST)
							{
								status = Dinosaur.DinoStatus.Sim2nd;
							}
							string imgName = Dinosaur.DinosaurIconName(item.cMaster.id, status);
							SetButtonImage(button, charaIconAtlas, imgName);
							button.name = "dinoDetail";
							DinosaurButton dinosaurButton = button.AddComponent<DinosaurButton>();
							// DinosaurButton receives the MainSelectButton before it is removed;
							// Unity defers Destroy to the end of the frame, so the reference is
							// still live during Init.
							dinosaurButton.Init(item, button.GetComponent<MainSelectButton>());
							SetUpButtonPostion(button, _upButtonNo);
							hasUpperRowButton = true;
							UnityEngine.Object.Destroy(button.GetComponent<MainSelectButton>());
						}
					}
				}
				// Upgrade appears only at status 2 with an upgrade target, and only when player
				// level and cleared area reach that target's level and releaseArea.
				// masterHabitatLists is indexed by id minus one, so upgradeId 5 reads element 4.
				if (_habitat.cData.status == 2 && _habitat.cMaster.upgradeId != 0 && CalcPlayerLv.CalcLv() >= DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].level && DApiReceiverData.playerData.clearAreaId >= DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].releaseArea)
				{
					button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
					SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectUpgrade");
					button.name = "upgrade";
					SetButtonName(button, Localization.Get("MainPageUpgradeButton"));
					SetButtonPostion(button, _buttonNo);
				}
				// Status 3 offers finish timed with the upgrade target's buildTime, the same value
				// FinishAction uses.
				if (_habitat.cData.status == 3)
				{
					button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
					SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
					button.name = "finish";
					SetButtonName(button, Localization.Get("MainPageFinishButton"));
					SetButtonPostion(button, _buttonNo);
					SetUpFinishButton(button, DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1].buildTime, _habitat.cData.buildBeginDateTime, _habitat.cData.buildSpeedUpTime);
				}
				button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectInfo");
				button.name = "info";
				SetButtonName(button, Localization.Get("MainPageInfoButton"));
				SetButtonPostion(button, _buttonNo);
				button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
				SetButtonImage(button, _prefab, "ICon_Sim_Main_ObjectCollect");
				button.name = "collect";
				SetButtonName(button, Localization.Get("MainPageCollectButton"));
				SetButtonPostion(button, _buttonNo);
				// The collect button shows its upper label and gets a CollectButton, which Update
				// then feeds.
				MainSelectButton selectButton = button.GetComponent<MainSelectButton>();
				selectButton._upLabel.enabled = true;
				collectButton = button.AddComponent<CollectButton>();
				collectButton.Initalize(base.gameObject, selectButton._upLabel);
				// Buy egg appears only while there is free capacity: capacity 4 with 3 dinosaurs
				// leaves 1 and shows it, 4 of 4 omits it.
				if (_habitat.cMaster.dinosaurCapacity - _habitat.iNumDragon > 0)
				{
					button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
					SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectBuyEgg");
					button.name = "buy_egg";
					SetButtonName(button, Localization.Get("MainPageBuyEggButton"));
					SetUpButtonPostion(button, _upButtonNo);
					hasUpperRowButton = true;
				}
				if (!hasUpperRowButton)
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
				button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
				button.name = "finish";
				SetButtonName(button, Localization.Get("MainPageFinishButton"));
				SetButtonPostion(button, _buttonNo);
				SetUpFinishButton(button, _habitat.cMaster.buildTime, _habitat.cData.buildBeginDateTime, _habitat.cData.buildSpeedUpTime);
			}
		}
		else
		{
			SetTitle(Localization.Get("DinosaurMoveTitle"));
			button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectCancel");
			button.name = "cancel";
			SetButtonName(button, Localization.Get("MainPageCancelButton"));
			SetButtonPostion(button, _buttonNo);
		}
	}

	/// <summary>
	/// Dispatches on the GameObject name MakeButton gave the clicked button. Nothing runs while a
	/// dialog is busy, and a null or unrecognised name is only logged.
	/// </summary>
	private void ButtonMessageReceiver(string buttonName)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		if (buttonName != null)
		{
			// Collect is the only action not checked against the tutorial.
			if (buttonName == "collect")
			{
				_habitat.MCollect();
				return;
			}
			if (buttonName == "move")
			{
				if (!CheckTutorial(Button_Kind.MOVE))
				{
					return;
				}
				_habitat.MMoveObject(true);
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectHabitatObject(_habitat));
				return;
			}
			if (buttonName == "sell")
			{
				if (!CheckTutorial(Button_Kind.SELL))
				{
					return;
				}
				// A habitat can be sold only when empty; the offered price is half of coinsToBuy
				// by integer division, so 1001 coins yields 500.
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
			if (buttonName == "info")
			{
				if (!CheckTutorial(Button_Kind.INFO))
				{
					return;
				}
				MainGUI.GetMainGUI().SetInfoDialog(_habitat.cMaster);
				return;
			}
			if (buttonName == "upgrade")
			{
				if (!CheckTutorial(Button_Kind.UPGRADE))
				{
					return;
				}
				// A nonzero jewel price takes precedence, and the coin price is used only when
				// jewelsToBuy is 0. A balance below the price opens a shortage dialog instead of
				// the upgrade dialog.
				MasterHabitat masterHabitat = DApiReceiverData.masterHabitatLists[_habitat.cMaster.upgradeId - 1];
				if (masterHabitat.jewelsToBuy == 0)
				{
					int coinsToBuy = masterHabitat.coinsToBuy;
					if (DApiReceiverData.playerData.statusInfo.coins >= coinsToBuy)
					{
						MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Coin, coinsToBuy, _habitat.gameObject, UpgradeDialog.UpgradeType.Normal);
					}
					else
					{
						MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin, coinsToBuy, null);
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
			if (buttonName == "buy_egg")
			{
				if (!CheckTutorial(Button_Kind.BUY_EGG))
				{
					return;
				}
				// Opens the egg shop filtered by the habitat's allowDinosaurAttributeId, cast to
				// the sort attribute enum.
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().MakeShopPage(CategoryTab.TAB.EGG, (SortUI.DINOSAUR_ATTRIBUTE)_habitat.cMaster.allowDinosaurAttributeId));
				return;
			}
			if (buttonName == "finish")
			{
				if (!CheckTutorial(Button_Kind.FINISH))
				{
					return;
				}
				FinishAction();
				return;
			}
			if (buttonName == "cancel")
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

	/// <summary>
	/// Marking the dialog busy before the coroutine starts makes both this method and
	/// ButtonMessageReceiver ignore further taps until the busy flag is cleared.
	/// </summary>
	public void MakeDinosaurDialog(DinosaurButton db)
	{
		if (!Dialog.BusyDialog() && CheckTutorial(Button_Kind.DINOSAUR, db))
		{
			Dialog.SetBusy(true);
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetDragonDetailDaialog(db, _habitat.gameObject));
		}
	}

	/// <summary>
	/// Timer length depends on status: 1 uses this habitat's buildTime, 3 the upgrade target's
	/// buildTime, any other status 0. The same begin time and speed-up are passed in every case.
	/// </summary>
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
		// Expects every entry of GameObjectList.habitats to hold a Habitat in its children; each
		// one has its allow state cleared, not only this habitat.
		foreach (GameObject habitat in GameObjectList.habitats)
		{
			habitat.GetComponentInChildren<Habitat>().MDisableAllowObject();
		}
		_habitat.MSleepObject(true);
	}

	/// <summary>
	/// Outside the tutorial every kind passes. Inside it only OK, FINISH and certain DINOSAUR steps
	/// pass, and some of them advance TutorialController.tutorialCount, so calling this twice for
	/// one tap would advance it twice.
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
			// FINISH always passes; at event 2 it also hides the arrow and advances the count.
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
				// At event 14 a dinosaur tap passes and the arrow moves to the name button.
				case 14:
					MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.NAME_BUTTON_ARROW_POSITON, 0, MainGUI.ArrowBase.BottomLeft);
					return true;
				case 12:
				case 20:
					// Event 20 needs tutorialCount above 2, and both events need the dinosaur
					// below level 4. db is read only here, so a DINOSAUR check must supply it.
					// Example: event 20, count 3 and a level 3 dinosaur passes, and count becomes
					// 4.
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
