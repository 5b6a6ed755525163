using System;
using UnityEngine;

/// <summary>
/// Jewel mine menu: fixed move, sell, info and check buttons with no busy or tutorial gating.
/// </summary>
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
		GameObject gameObject = Resources.Load(buttonPrefabPath) as GameObject;
		GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
		SetButtonImage(gameObject2, _prefab, "icon_main_move");
		gameObject2.name = "move";
		SetButtonName(gameObject2, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(gameObject2, _buttonNo);
		gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
		SetButtonImage(gameObject2, _prefab, "icon_main_sell");
		gameObject2.name = "sell";
		SetButtonName(gameObject2, Localization.Get("MainPageSellButton"));
		SetButtonPostion(gameObject2, _buttonNo);
		gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
		SetButtonImage(gameObject2, _prefab, "icon_main_info");
		gameObject2.name = "info";
		SetButtonName(gameObject2, Localization.Get("MainPageInfoButton"));
		SetButtonPostion(gameObject2, _buttonNo);
		gameObject2 = (UnityEngine.Object.Instantiate(gameObject) as GameObject);
		SetButtonImage(gameObject2, _prefab, "icon_main_check");
		gameObject2.name = "check";
		SetButtonName(gameObject2, Localization.Get("MainPageCheckButton"));
		SetButtonPostion(gameObject2, _buttonNo);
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
			// Sell refund is half the purchase coins, rounded down.
			MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Building, jewelMine.cMaster.coinsToBuy / 2, jewelMine.gameObject);
			break;
		case "info":
			MainGUI.GetMainGUI().SetInfoDialog(jewelMine.cMaster);
			break;
		case "check":
			// Check reuses the finish dialog, fed with the mine's capacity time and last collect
			// time.
			MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.JewelMine, jewelMine.GetCapacityTime(), jewelMine.cData.collectTime, jewelMine.gameObject);
			break;
		default:
			DebugPlayMode.Log(buttonName);
			break;
		}
	}
}
