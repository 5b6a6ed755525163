/*
 * Builds the menu shown when a storage is tapped and routes its buttons for moving, selling, info,
 * finishing construction early and upgrading, each through MainGUI. Which buttons appear depends
 * on cData.status and the upgrade level.
 */
using UnityEngine;

/// <summary>
/// メインUI 倉庫タップ時UI制御
/// </summary>
public class StorageSelection : MainSelection 
{
	//選択した倉庫
	Storage storage;
	
	public void Initalize(Storage selection)
	{
		storage = selection;
		SetTitle(storage.cMaster.name);
		MakeButton();
	}
	
	private void MakeButton()
	{
		GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;

		// 移動
		GameObject pb = GameObject.Instantiate(prefab) as GameObject;
		SetButtonImage(pb, _prefab, "icon_main_move");
		pb.name = "move";
		SetButtonName(pb, Localization.Get("MainPageMoveButton"));
		SetButtonPostion(pb, _buttonNo);

		// 売却
		if(storage.cData.status != 1) {
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "icon_main_sell");
			pb.name = "sell";
			SetButtonName(pb, Localization.Get("MainPageSellButton"));
			SetButtonPostion(pb, _buttonNo);
		}

		// 建築即完了
		if(storage.cData.status != 2) {
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "icon_main_finish");
			pb.name = "finish";
			SetButtonName(pb, Localization.Get("MainPageFinishButton"));
			SetButtonPostion(pb, _buttonNo);
		} else if(storage.cData.upgradeLevel < storage.cMaster.masterStorageStatus.Length) {
			// レベルアップ
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "icon_main_upgrade");
			pb.name = "upgrade";
			SetButtonName(pb, Localization.Get("MainPageUpgradeButton"));
			SetButtonPostion(pb, _buttonNo);
		}

		// 情報
		if(storage.cData.status != 1) {
			pb = GameObject.Instantiate(prefab) as GameObject;
			SetButtonImage(pb, _prefab, "icon_main_info");
			pb.name = "info";
			SetButtonName(pb, Localization.Get("MainPageInfoButton"));
			SetButtonPostion(pb, _buttonNo);
		}
	}

	// 押された時の処理
	private void ButtonMessageReceiver(string buttonName)
	{
		switch(buttonName) 
		{
			// 移動
			case "move":
				storage.MMoveObject();
				// Move first puts the storage into move mode, then has MainGUI select it with a
				// coroutine.
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectStorageObject(storage));
				break;
			
			// 売却
			case "sell":
				// The sell price is half the purchase coins by integer division, so 1001 coins
				// sells for 500.
				MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Building, storage.cMaster.coinsToBuy / 2, storage.gameObject);
				break;
			
			// 情報
			case "info":
				MainGUI.GetMainGUI().SetInfoDialog(storage.cMaster, storage.cData.upgradeLevel);
				break;
			
			// 待ち時間を減らす
			case "finish":
				MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building, storage.GetRequiredTime(), storage.cData.buildBeginDateTime, storage.gameObject);
				break;
			
			// レベルアップ
			case "upgrade":
				MainGUI.GetMainGUI().SetStorageUpgradeDialog(storage);
				break;
			
			default:
				DebugPlayMode.Log(buttonName);
				break;
		}
	}
}
