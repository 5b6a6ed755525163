/*
 * Builds and handles the selection menu for a jewel mine. Initalize stores the mine and sets the
 * title, then MakeButton adds move, sell, info and check buttons whatever the mine's state.
 * ButtonMessageReceiver maps each name to an action, with no busy-dialog or tutorial check, unlike
 * the habitat and lab menus.
 */
using System;
using UnityEngine;

public class JewelMineSelection : MainSelection
{
	private JewelMine jewelMine;

	public void Initalize(JewelMine selection)
	{
		jewelMine = selection;
		SetTitle(jewelMine.cMaster.name);
		MakeButton();
	}

	private void MakeButton()
	{
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject button = UnityEngine.Object.Instantiate(prefab) as GameObject;
		SetButtonImage(button, _prefab, "icon_main_move");
		button.name = "move";
		SetButtonName(button, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(button, _buttonNo);
		button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
		SetButtonImage(button, _prefab, "icon_main_sell");
		button.name = "sell";
		SetButtonName(button, Localization.Get("MainPageSellButton"));
		SetButtonPostion(button, _buttonNo);
		button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
		SetButtonImage(button, _prefab, "icon_main_info");
		button.name = "info";
		SetButtonName(button, Localization.Get("MainPageInfoButton"));
		SetButtonPostion(button, _buttonNo);
		button = (UnityEngine.Object.Instantiate(prefab) as GameObject);
		SetButtonImage(button, _prefab, "icon_main_check");
		button.name = "check";
		SetButtonName(button, Localization.Get("MainPageCheckButton"));
		SetButtonPostion(button, _buttonNo);
	}

	private void ButtonMessageReceiver(string buttonName)
	{
		switch (buttonName)
		{
		case "move":
			jewelMine.MMoveObject(true);
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectJewelMineObject(jewelMine));
			break;
		case "sell":
			// Sell offers half the mine's coinsToBuy, rounded down by integer division.
			MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Building, jewelMine.cMaster.coinsToBuy / 2, jewelMine.gameObject);
			break;
		case "info":
			MainGUI.GetMainGUI().SetInfoDialog(jewelMine.cMaster);
			break;
		case "check":
			// Check reuses the finish dialog, with the mine's capacity time as the duration and
			// collectTime as the start.
			MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.JewelMine, jewelMine.GetCapacityTime(), jewelMine.cData.collectTime, jewelMine.gameObject);
			break;
		// Any other name is only logged.
		default:
			DebugPlayMode.Log(buttonName);
			break;
		}
	}
}
