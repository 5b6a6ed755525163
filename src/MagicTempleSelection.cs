/*
 * Builds the selection menu for a magic temple and acts on its buttons. Initalize stores the
 * temple, sets the title and calls MakeButton. MakeButton picks the buttons from the temple's
 * status and the player's progress, and each button lands in the next slot because
 * SetButtonPostion advances _buttonNo. A click reaches ButtonMessageReceiver as the button
 * object's name, passes the busy-dialog and tutorial gates, then opens the matching dialog or
 * starts a move. Initalize must run first, since every handler reads _magicTemple.
 */
using UnityEngine;
using DinosaurLib;

public class MagicTempleSelection : MainSelection
{
	/// <summary>
	/// These are compared with cData.status. Any other status takes the non-building branch in
	/// MakeButton and shows neither upgrade nor finish.
	/// </summary>
	const int STATUS_BUILDING = 1;
	const int STATUS_COMPLETE = 2;
	const int STATUS_UPGRADING = 3;

	public MagicTemple _magicTemple;
	
	public void Initalize(MagicTemple selection)
	{
		_magicTemple = selection;
		SetTitle(_magicTemple.cMaster.name);
		MakeButton();
	}
	
	void MakeButton()
	{
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;

		GameObject button;

		button = GameObject.Instantiate(prefab) as GameObject;
		SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectMove");
		button.name = "move";
		SetButtonName(button, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(button,_buttonNo);

		// Move always takes slot 0. A temple still being built gets only move and finish.
		// Otherwise info follows, so a complete temple with an upgrade available ends up with move
		// at 0, info at 1 and upgrade at 2.
		if (_magicTemple.cData.status != STATUS_BUILDING) {
			button = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectInfo");
			button.name = "info";
			SetButtonName(button, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(button,_buttonNo);

			// cMaster.upgrade is a 1-based index into masterMagicTemples, and zero means there is
			// no next tier. For example, upgrade 3 reads entry [2]. The button appears only when
			// the player's level and cleared area reach that entry's level and releaseArea.
			if (_magicTemple.cData.status == STATUS_COMPLETE && 
			    _magicTemple.cMaster.upgrade != 0 &&
				CalcPlayerLv.CalcLv () >= DApiReceiverData.masterMagicTemples[_magicTemple.cMaster.upgrade - 1].level &&
			    DApiReceiverData.playerData.clearAreaId >= DApiReceiverData.masterMagicTemples[_magicTemple.cMaster.upgrade - 1].releaseArea) {
				button = GameObject.Instantiate(prefab) as GameObject;
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectUpgrade");
				button.name = "upgrade";
				SetButtonName(button, Localization.Get("MainPageUpgradeButton"));
				SetButtonPostion(button,_buttonNo);
			}
			
			if (_magicTemple.cData.status == STATUS_UPGRADING) {
				button = GameObject.Instantiate(prefab) as GameObject;
				SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
				button.name = "finish";
				SetButtonName(button, Localization.Get("MainPageFinishButton"));
				SetButtonPostion(button,_buttonNo);
				// While upgrading, the countdown uses the next tier's buildTime, not this temple's
				// own buildTime.
				SetUpFinishButton(button, DApiReceiverData.masterMagicTemples[_magicTemple.cMaster.upgrade - 1].buildTime, _magicTemple.cData.buildBeginDateTime, _magicTemple.cData.buildSpeedUpTime);
			}
		}
		else {
			button = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(button, _prefab, "Icon_Sim_Main_ObjectSpeedUP");
			button.name = "finish";
			SetButtonName(button, Localization.Get("MainPageFinishButton"));
			SetButtonPostion(button,_buttonNo);
			SetUpFinishButton(button, _magicTemple.cMaster.buildTime, _magicTemple.cData.buildBeginDateTime, _magicTemple.cData.buildSpeedUpTime);
		}
	}
	
	void ButtonMessageReceiver(string buttonName)
	{
		if( Dialog.BusyDialog() )	return;
		
		switch (buttonName)
		{
		case "move":
			if ( !TutorialAction(Button_Kind.MOVE) )	return;
			
			_magicTemple.MMoveObject(true);	
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMagicTempleObject(_magicTemple));

			break;

		case "info":
			if ( !TutorialAction(Button_Kind.INFO) )	return;	

			MainGUI.GetMainGUI().SetInfoDialog(_magicTemple.cMaster);
			break;

		case "finish":
			if ( !TutorialAction(Button_Kind.FINISH) )	return;
			FinishAction ();
			break;

		case "upgrade":
			if ( !TutorialAction(Button_Kind.UPGRADE) )	return;
			MainGUI.GetMainGUI().SetShrineUpgradeDialog(_magicTemple.cMaster,_magicTemple.gameObject);
			break;

		default:
			DebugPlayMode.Log (buttonName);
			break;
		}
	}

	void FinishAction ()
	{
		// 完了までの時間と開始時間を取得する
		int dateTimeSec = 0;
		// A complete temple keeps 0 seconds. Only the building and upgrading states get a finish
		// button, and they use the same durations that MakeButton gave the button timer.
		if ( _magicTemple.cData.status == STATUS_BUILDING) {
			dateTimeSec = _magicTemple.cMaster.buildTime;
		} else if ( _magicTemple.cData.status == STATUS_UPGRADING) {
			dateTimeSec = DApiReceiverData.masterMagicTemples[_magicTemple.cMaster.upgrade - 1].buildTime;
		}

		MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building,dateTimeSec,_magicTemple.cData.buildBeginDateTime,_magicTemple.gameObject,_magicTemple.cData.buildSpeedUpTime);
	}
	
	bool TutorialAction(Button_Kind kind)
	{
		// Outside a tutorial every action is allowed. Inside one, INFO and MOVE set apply to false
		// and every other kind returns false, so no button on this menu acts during a tutorial.
		bool apply = true;
		if ( TutorialController.InTutorialNow() ) {
			switch ( kind ) {
			case Button_Kind.INFO:
			case Button_Kind.MOVE:
				apply = false;
				break;
			default:
				return false;
			}
		}
		return apply;
	}
}
