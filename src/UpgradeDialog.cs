/*
 * Confirms an upgrade and spends a currency. Initalize stores the currency type (ValueType), the
 * price, the target object and the UpgradeType, then SetDialog fills the title, icon and text. For
 * FullNest and FullSeineGenerating, SetDialog replaces the given price with a jewel price from
 * master data. On OK, the player's balance for _updateType is checked. If it is enough, the
 * message chosen by the UpgradeType is sent to the selected object. If not, the outcome depends on
 * the page: a shortage dialog on the main page, or a shortage message to the selected object on
 * some other pages.
 */
using DinosaurLib;
using UnityEngine;

/// <summary>
/// アップグレードダイアログ
/// </summary>
public class UpgradeDialog : AlertBt2Dialog
{
    /// <summary>
    /// 値の種類
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// コイン
        /// </summary>
        Coin = 0,
        /// <summary>
        /// ジュエル
        /// </summary>
        Jewel = 1,
        /// <summary>
        /// food
        /// </summary>
        food = 2,
    }
    /// <summary>
    /// On the jewel path, Normal and SeineGenerating send "Upgrade", FullNest sends "NestUpgrade"
    /// and FullSeineGenerating sends "SeineGeneratingUpgrade". On the coin path only Normal sends
    /// anything.
    /// </summary>
    public enum UpgradeType
    {
        Normal=0,
        SeineGenerating,
        FullSeineGenerating,
        FullNest,
    }

    /// <summary>
    /// ダイアログのPrefabパス
    /// </summary>
    public const string PB_PATH = "Prefab/AlertDialog/UpgradeDialog";
    /// <summary>
    /// 選択したオブジェクト
    /// </summary>
    private GameObject _selectObject;
    /// <summary>
    /// 値
    /// </summary>
    private int _value;
    /// <summary>
    /// タイプ
    /// </summary>
    private ValueType _updateType;
    private UpgradeType upgradeType;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="type">タイプ</param>
    /// <param name="value">値</param>
    /// <param name="selectObject">選択オブジェクト</param>
    /// <param name="dialogType">ダイアログタイプ</param>
    public void Initalize(ValueType type,int value,GameObject selectObject,UpgradeType dialogType,Dialog.Page_Kind pageType)
    {
        SetAnchorCamera(pageType);
        _selectObject = selectObject;
        upgradeType = dialogType;
        _value = value;
        _updateType = type;
        // Runs last because it reads upgradeType, _updateType and _value.
        SetDialog();
    }

    /// <summary>
    /// ダイアログ設定
    /// </summary>
    private void SetDialog()
    {
        // Each currency gets its own text and ALERT_ICON_NAME entry (indices 0, 1 and 4), with the
        // price put into the text.
        if (upgradeType == UpgradeType.Normal)
        {
            _title.text = Localization.Get("UpgradeNormalTitle");
            switch (_updateType)
            {
                case ValueType.Coin:
                    _icon.spriteName = ALERT_ICON_NAME[0];
                    _word.text = string.Format(Localization.Get("UpgradeCoinText"), _value);
                    break;
                case ValueType.Jewel:
                    _icon.spriteName = ALERT_ICON_NAME[1];
                    _word.text = string.Format(Localization.Get("UpgradeJewelText"), _value);
                    break;
                case ValueType.food:
                    _icon.spriteName = ALERT_ICON_NAME[4];
                    _word.text = string.Format(Localization.Get("UpgradeFoodText"), _value);
                    break;
                
            }
        }
        // This block does not depend on _updateType. The price is read from masterNestLists
        // indexed directly by cMaster.id and overwrites _value, so the balance check uses it.
        if (upgradeType == UpgradeType.FullNest)
        {
            _title.text = Localization.Get("Sorry");
            _icon.spriteName = ALERT_ICON_NAME[5];
            Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
            int jewel = DApiReceiverData.masterNestLists[nest.cMaster.id].jewelsToBuy;
            _value = jewel;
            _word.text = string.Format(Localization.Get("UpgradeFullNestText"), jewel);
        }
        // This if/else chain is separate from the checks above, so FullNest is handled by its own
        // block and skips both branches here.
        if (upgradeType == UpgradeType.SeineGenerating)
        {
            _title.text = Localization.Get("SeineGeneratingUpgradeTitle");
            _icon.spriteName = ALERT_ICON_NAME[9];
            _word.text = string.Format(Localization.Get("SeineGeneratingUpgradeText"), _value);
        }
        else if (upgradeType == UpgradeType.FullSeineGenerating)
        {
            _title.text = Localization.Get("FullSeineGeneratingUpgradeTitle");
            _icon.spriteName = ALERT_ICON_NAME[9];
            SeineGeneratingFacility facility = GameObjectList.seineGeneration.transform.Find("Collider").GetComponent<SeineGeneratingFacility>();
            // As for the nest, the price comes from master data indexed by cMaster.id and replaces
            // the caller's value.
            int jewel = DApiReceiverData.masterSeinegenerations[facility.cMaster.id].jewelsToBuy;
            _value = jewel;
            _word.text = string.Format(Localization.Get("FullSeineGeneratingUpgradeText"), _value);
        }

    }

	/// <summary>
	/// ボタンメッセージ
	/// </summary>
	/// <param name="buttonName">ボタン名</param>
	private void ButtonMessageReceiver(string buttonName)
	{	
        if (BusyDialog())
            return;
		if (buttonName == "OKButton")
		{
            // CheckTutorial always returns true, so this never returns early.
            if (!CheckTutorial(Dialog.Button_Kind.YES))
                return;
            if (_updateType == ValueType.Coin)
            {
                if (DApiReceiverData.playerData.statusInfo.coins >= _value)
                {
                    // With coins, only Normal sends Upgrade; other types just close once the
                    // balance check passes.
                    if (upgradeType == UpgradeType.Normal)
                    {
                        _selectObject.SendMessage("Upgrade");
                    }
                    CloseDialog();
                }
                else
                {
                    // On pages other than MAIN, a coin shortage does nothing and the dialog stays
                    // open.
                    if (_pageKind == Dialog.Page_Kind.MAIN)
                    {
                        MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin, _value, gameObject);
                    }
                }
            }
            else if (_updateType == ValueType.Jewel)
            {
                if (DApiReceiverData.playerData.statusInfo.jewels >= _value)
                {
                    if (upgradeType == UpgradeType.Normal)
                    {
                        _selectObject.SendMessage("Upgrade");
                    }
                    // The FullNest and FullSeineGenerating messages are only sent here, so they
                    // take effect only when ValueType.Jewel was passed.
                    if(upgradeType == UpgradeType.FullNest)
                    {
                        _selectObject.SendMessage("NestUpgrade");
                    }
                    if (upgradeType == UpgradeType.SeineGenerating)
                    {
                        _selectObject.SendMessage("Upgrade");
                    }
                    else if (upgradeType == UpgradeType.FullSeineGenerating)
                    {
                        _selectObject.SendMessage("SeineGeneratingUpgrade");
                    }
                    CloseDialog();
                }
                else
                {
                    if (_pageKind == Dialog.Page_Kind.MAIN)
                    {
                        MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.jewel, _value, gameObject);
                    }
                    // On these pages the selected object is told of the jewel shortage instead of
                    // a dialog opening.
                    if (_pageKind == Dialog.Page_Kind.SHOP
                        || _pageKind == Dialog.Page_Kind.EGG_STORAGE
                        || _pageKind == Dialog.Page_Kind.GOAL
                        || _pageKind == Dialog.Page_Kind.MELRANOR_MANSION)
                    {
                        _selectObject.SendMessage("NestUpgradeJewelShortage");
                    }
                    if (_pageKind == Dialog.Page_Kind.SEINE_GENERATING)
                    {
                        _selectObject.SendMessage("SeineGeneratingUpgradeShortage");
                    }
                    // For a jewel shortage the dialog closes on every page, including MAIN after
                    // the shortage dialog is opened.
                    CloseDialog();
                }
            }
            else
            {
                // Any value other than Coin or Jewel is checked against food, and Upgrade is sent
                // whatever the upgradeType.
                if (DApiReceiverData.playerData.statusInfo.foods >= _value)
                {    
                    _selectObject.SendMessage("Upgrade");
                    CloseDialog();
                }
                else
                {
                    // On pages other than MAIN, a food shortage leaves the dialog open with no
                    // further action.
                    if (_pageKind == Dialog.Page_Kind.MAIN)
                    {
                        MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.food, _value, gameObject);
                    }
                } 
            }
		}
		else if (buttonName == "NoButton")
		{
			CloseDialog();
		}
	}


    private bool CheckTutorial(Dialog.Button_Kind kind)
    {
        return true;
    }
    /// <summary>
    /// This parameterless overload is the close path used by every branch; it calls the
    /// two-argument base close.
    /// </summary>
    private void CloseDialog()
    {
        // The result is discarded and has no effect on closing.
        CheckTutorial(Dialog.Button_Kind.NO);
        CloseDialog(true,true);
    }
}
