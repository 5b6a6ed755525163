/*
 * Builds the action buttons for a selected decoration and handles their clicks. MakeButton chooses
 * which buttons to create from the master's mode. Each button's GameObject name is the key that
 * ButtonMessageReceiver switches on, so the two must use the same strings.
 */
using UnityEngine;
using DinosaurLib;

public class DecorationSelection : MainSelection {

	CDecoration _decoration;

	/// <summary>
	/// Must run before any click arrives, because every case in ButtonMessageReceiver reads
	/// _decoration.
	/// </summary>
	public void Initalize(CDecoration decoration) {
		_decoration = decoration;
		SetTitle (_decoration.cMaster.name);
		MakeButton ();
	}

	void MakeButton() {
		GameObject baseObj = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject obj;
		// Mode 1 gets a single "edit path" button. Any other mode gets move, sell and info,
		// created in that order and placed by _buttonNo.
		if (_decoration.cMaster.mode != 1) {
			//move
			obj = Instantiate(baseObj) as GameObject;
			SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectMove",false,false);
			obj.name = "move";
			SetButtonName(obj, Localization.Get("MainPageMoveButton"));
			SetButtonPostion(obj, _buttonNo);
			//sell
			obj = Instantiate(baseObj) as GameObject;
			SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectSell",false,false);
			obj.name = "sell";
			SetButtonName(obj, Localization.Get("MainPageSellButton"));
			SetButtonPostion(obj, _buttonNo);
			//info
			obj = Instantiate(baseObj) as GameObject;
			SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectInfo",false,false);
			obj.name = "info";
			SetButtonName(obj, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(obj, _buttonNo);
		} else {
			//edit path
			obj = Instantiate(baseObj) as GameObject;
			SetButtonImage(obj,_prefab,"Icon_Sim_Main_ObjectOk",false,false);
			obj.name = "edit path";
			SetButtonName(obj, Localization.Get("MainPageEditPathButton"));
			SetButtonPostion(obj, _buttonNo);
		}
	}

	void ButtonMessageReceiver(string buttonName) {
		switch(buttonName) {
				case "move":
						_decoration.MMoveObject(true);
						// The selection coroutine is started on MainGUI, so it runs under that
						// object rather than under this selection.
						MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectDecorationObject(_decoration));
						break;
				case "sell":
						// The sell price is half the buy price with integer division, so a 75-coin
						// decoration sells for 37.
						MainGUI.GetMainGUI().SetSellDialog (SellDialog.SellType.Building, _decoration.cMaster.coinsToBuy / 2, _decoration.gameObject);
						break;
				case "buy another":
						// Buying another needs coins at least equal to the buy price. Otherwise a
						// shortage dialog shows that price.
						if (DApiReceiverData.playerData.statusInfo.coins >= _decoration.cMaster.coinsToBuy) {
							_decoration.SendMessage("MBuyAnother");
						} else {
							MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin,_decoration.cMaster.coinsToBuy);
						}
						break;
				case "info":
						MainGUI.GetMainGUI().SetInfoDialog(_decoration.cMaster,0);
						break;
				case "edit path":
						MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectPathObject(_decoration.cMaster,true));
						break;
				default:
						DebugPlayMode.Log(buttonName);
						break;
		}
	}
}
