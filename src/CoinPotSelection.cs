/*
 * Builds the action buttons for a selected coin pot and handles their clicks. Initalize stores the
 * pot, sets the title and builds buttons according to cData.status. Each button's GameObject name
 * is its action, and ButtonMessageReceiver switches on that name. Status 1 gives only "move" and
 * "finish". Any other status gives "move", "sell", "info" and "collect", plus "upgrade" for status
 * 2 when the player level is high enough and "finish" for status 3. While a collect button exists,
 * Update copies the pot's savingCoin into its label every frame.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// コインポット選択ダイアログ
/// </summary>
public class CoinPotSelection : MainSelection
{
    /// <summary>
    /// Set in Initalize and read by Update and every handler, so Initalize must run before any
    /// button is clicked.
    /// </summary>
    private CoinPot _coinPot;
    /// <summary>
    /// 採取ボタン
    /// </summary>
    private CollectButton collectButton;


    private void Update()
    {
        // collectButton exists only when status was not 1 at build time, so for status 1 this does
        // nothing.
        if (collectButton)
        {
            collectButton.SettingSavingCoin(_coinPot.cData.savingCoin);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="selection">相手</param>
	public void Initalize(CoinPot selection)
    {
        _coinPot = selection;
        SetTitle(_coinPot.cMaster.name);
        MakeButton();
	}

    /// <summary>
    /// ボタン作成
    /// </summary>
    private void MakeButton()
    {
        // One prefab is loaded and instantiated once per button.
        GameObject prefab = Resources.Load(buttonPrefabPath) as GameObject;
        GameObject child = Instantiate(prefab) as GameObject;
        SetButtonImage(child, _prefab, "icon_main_move");
        child.name = "move";
        SetButtonName(child, Localization.Get("MainPageMoveButton"));
        SetButtonPostion(child, _buttonNo);

        // The buttons are built once, so a later status change does not change them.
        if (_coinPot.cData.status != 1)
        {
            child = Instantiate(prefab) as GameObject;
            SetButtonImage(child, _prefab, "icon_main_sell");
            child.name = "sell";
            SetButtonName(child, Localization.Get("MainPageSellButton"));
            SetButtonPostion(child, _buttonNo);

            // An upgradeId of 0 means no upgrade. Because && short-circuits, the list is only
            // indexed when upgradeId is nonzero, at upgradeId - 1 (upgradeId 3 reads index 2), so
            // the index is never -1.
            if (_coinPot.cData.status == 2 && _coinPot.cMaster.upgradeId != 0 &&
                CalcPlayerLv.CalcLv() >= DApiReceiverData.masterCoinPotLists[_coinPot.cMaster.upgradeId-1].level)
            {
                child = Instantiate(prefab) as GameObject;
				SetButtonImage(child, _prefab, "icon_main_upgrade");
                child.name = "upgrade";
                SetButtonName(child, Localization.Get("MainPageUpgradeButton"));
                SetButtonPostion(child, _buttonNo);
            }
            // For status 3, "finish" appears next to the other buttons.
            if (_coinPot.cData.status == 3)
            {
                child = Instantiate(prefab) as GameObject;
                SetButtonImage(child, _prefab, "icon_main_finish");
                child.name = "finish";
                SetButtonName(child, Localization.Get("MainPageFinishButton"));
                SetButtonPostion(child, _buttonNo);
            }

            child = Instantiate(prefab) as GameObject;
            SetButtonImage(child, _prefab, "icon_main_info");
            child.name = "info";
            SetButtonName(child, Localization.Get("MainPageInfoButton"));
            SetButtonPostion(child, _buttonNo);

            child = Instantiate(prefab) as GameObject;
            SetButtonImage(child, _prefab, "icon_main_collect");
            child.name = "collect";
            SetButtonName(child, Localization.Get("MainPageCollectButton"));
            SetButtonPostion(child, _buttonNo);

            // The coin label is a new child of the collect button, 50 units to its right, on the
            // button's layer so it is drawn with it.
            GameObject coinLabel = new GameObject();
            coinLabel.name = "batchLabel";
            coinLabel.transform.parent = child.transform;
            coinLabel.layer = child.layer;
            coinLabel.transform.localScale = BUTTON_TEXT_SCALE;
            coinLabel.transform.localPosition = new Vector3(50f, 0f, 0f);
            coinLabel.transform.localRotation = Quaternion.identity;
            UILabel coin = coinLabel.AddComponent<UILabel>();
            // The font prefab is loaded from Resources each time this branch runs.
            GameObject font = Resources.Load("Atlas/Font/ArialBlackFont32") as GameObject;
            coin.font = font.GetComponent<UIFont>();
            coin.depth = 1;
            coin.color = Color.white;
            coin.pivot = UIWidget.Pivot.Center;
            coin.effectStyle = UILabel.Effect.Outline;
            coin.effectColor = Color.black;
            collectButton = child.AddComponent<CollectButton>();
            // The collect button gets this dialog's GameObject as the target for its
            // ButtonMessageReceiver call.
            collectButton.Initalize(gameObject, coin);
        }
        else
        {
            // For status 1, "move" and "finish" are the only buttons.
            child = Instantiate(prefab) as GameObject;
            SetButtonImage(child, _prefab, "icon_main_finish");
            child.name = "finish";
            SetButtonName(child, Localization.Get("MainPageFinishButton"));
            SetButtonPostion(child, _buttonNo);
        }
    }


    /// <summary>
    /// ボタンメッセージ受信
    /// </summary>
    /// <param name="buttonName">ボタン名</param>
	private void ButtonMessageReceiver(string buttonName)
    {
        switch (buttonName)
        {
            case "collect":
                // The collect button calls this case itself, through CollectButton.CollectCoin.
                _coinPot.MCollect();
                break;
            case "move":
                _coinPot.MMoveObject(true);
                MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectCoinPotObject(_coinPot));
                break;
            case "sell":
                // The sell price is half of coinsToBuy with integer division, e.g. 125 becomes 62.
                MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Building, _coinPot.cMaster.coinsToBuy / 2, _coinPot.gameObject);
                break;
            case "info":
                MainGUI.GetMainGUI().SetInfoDialog(_coinPot.cMaster, 0);
                break;
            case "upgrade":
                // Same upgradeId - 1 indexing as the upgrade check in MakeButton. With enough
                // coins the upgrade dialog opens; otherwise a coin shortage dialog opens.
                int coin = DApiReceiverData.masterCoinPotLists[_coinPot.cMaster.upgradeId - 1].coinsToBuy;
                if (DApiReceiverData.playerData.statusInfo.coins >= coin)
                {
                    MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Coin, coin, _coinPot.gameObject, UpgradeDialog.UpgradeType.Normal);
                }
                else
                {
                    MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin, coin);
                }
                break;
            case "finish":
                FinishAction();
                break;
            default:
                // Unmatched names are only logged.
                DebugPlayMode.Log(buttonName);
                break;
        }
    }

    /// <summary>
    /// For status 1 the time comes from the pot's own master, and for status 3 from the upgrade
    /// target's master. Any other status passes 0.
    /// </summary>
    private void FinishAction()
    {
        int buildTime = 0;
        if (_coinPot.cData.status == 1)
        {
            buildTime = _coinPot.cMaster.buildTime;
        }
        else if (_coinPot.cData.status == 3)
        {
            buildTime = DApiReceiverData.masterCoinPotLists[_coinPot.cMaster.upgradeId - 1].buildTime;
        }
        MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Building, buildTime, _coinPot.cData.buildBeginDateTime,_coinPot.gameObject);
    }
}
