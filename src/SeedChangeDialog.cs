/*
 * Shows the details of one seed option and handles the request to switch to it. Initialize stores
 * the kind and the detail record, then fills the icons and labels and formats durations as
 * hh:mm:ss. When the change button is pressed, SeedChange compares the player's food with the seed
 * cost and the facility's entry count with its master upgrade value. It then takes one of three
 * paths: it hands the switch to SeineGeneratingGui, it opens an upgrade or notice dialog, or it
 * opens a shortage dialog. The two public upgrade methods forward to SeineGeneratingGui with this
 * dialog's kind and detail.
 */
using UnityEngine;
using System;
using DinosaurLib;

public class SeedChangeDialog : Dialog {

    public const string PB_PATH = "Prefab/SeineGeneratingFacility/SeedChangeDialog";

    private const string SEED_ICON_NAME = "Card_ItemSeed{0}_{1}";
    private const string FOOD_ICON_NAME = "Icon_Sim_SPF_ElementFood{0}_{1}";
    private const string QUANTITY_ICON_NAME = "Icon_Sim_Cmm_IconElementFood{0}";
    private const string TIME_FORMAT = "{0:00}:{1:00}:{2:00}";

    private int _kind;
    private MasterAttributeFoodDetail _detail;

    [SerializeField] private UILabel _seedName;

    [SerializeField] private UILabel _seedMakingTime;

    [SerializeField] private UILabel _foodName;

    [SerializeField] private UILabel _foodMakingTime;
    [SerializeField] private UILabel _foodQuantity;

    [SerializeField] private UILabel _agingFoodMakingTime;
    [SerializeField] private UILabel _agingFoodQuantity;

    [SerializeField] private UILabel _nesSeedMakingQuantity;

    [SerializeField] private UISprite _attributeIcon;
    [SerializeField] private UISprite _seedIcon;
    [SerializeField] private UISprite _foodIcon;
    [SerializeField] private UISprite _foodQuantityIcon;
    [SerializeField] private UISprite _agingFoodQuantityIcon;

    /// <summary>
    /// Set once a change has been handed off. Later taps on the change button then do nothing, and
    /// this class never resets the flag.
    /// </summary>
    private bool _seedChangeFlg = false;

    public void Initialize(Dialog.Page_Kind pageType, int kind, MasterAttributeFoodDetail detail) {
        SetAnchorCamera(pageType, null, false);
        _kind = kind;
        _detail = detail;
        SetData();
    }
    private void SetData() {
        _attributeIcon.spriteName = string.Format("Card_IconElement{0}", _detail.attribute);
        _seedName.text = _detail.seedName;
        _seedIcon.spriteName = string.Format(SEED_ICON_NAME, _kind, _detail.attribute);
        _seedMakingTime.text = ConvertSecondsToHours(_detail.seedMakingTime);
        _foodIcon.spriteName = string.Format(FOOD_ICON_NAME, _kind, _detail.attribute);
        _foodName.text = _detail.name;
        _foodMakingTime.text = ConvertSecondsToHours(_detail.foodMakingTime);
        _foodQuantityIcon.spriteName = string.Format(QUANTITY_ICON_NAME, _detail.attribute);
        _foodQuantity.text = string.Format("{0:#,0}", _detail.foodQuantity);
        _agingFoodMakingTime.text = ConvertSecondsToHours(_detail.agingFoodMakingTime);
        _agingFoodQuantityIcon.spriteName = string.Format(QUANTITY_ICON_NAME, _detail.attribute);
        _agingFoodQuantity.text = string.Format("{0:#,0}", _detail.agingFoodQuantity);
        _nesSeedMakingQuantity.text = string.Format("{0:#,0}", _detail.nesSeedMakingQuantity);
    }
    /// <summary>
    /// Splits a duration in seconds into hours, minutes and seconds. Hours do not wrap at 24, e.g.
    /// 90061 is 25 hours with 61 seconds left over, which gives 25:01:01.
    /// </summary>
    private string ConvertSecondsToHours(int time) {
        int hour = 0;
        int min = 0;
        int seconds = 0;

        hour = time / 3600;
        min = (time % 3600) / 60;
        seconds = (time % 3600) % 60;

        return string.Format(TIME_FORMAT, hour, min, seconds);

    }

    public void ButtonMessageReceiver(string buttonName) {
        if (BusyDialog()) {
            return;
        }
        switch (buttonName) {
            case "ChangeBtn":
                SeedChange();
                break;
            case "InfoBtn":
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.SeedChangeDialogInfo, true, null);
                break;
            case "CloseBtn":
                CloseDialog(true, true);
                break;
        }
    }

    private void SeedChange() {
        // This check comes first, so only the first request that succeeds reaches
        // SeineGeneratingGui.
        if(_seedChangeFlg == true) {
            return;
        }

        // Food is only checked here. SeineGeneratingGui.SeedExchange checks the same condition
        // again and does the deduction.
        if(DApiReceiverData.playerData.statusInfo.foods >= _detail.nesSeedMakingQuantity) {
            // A full facility blocks the change. If the facility can still level up, an upgrade
            // dialog is offered and given this object. At the top level only a notice is shown.
            if (this.IsSeineGeneratingFull()) {
                if (this.IsSeineGeneratingMaxUpgrade() == false) {
                    // SeineGenerating施設をアップグレード
                    SeineGeneratingGui.instance.SetUpgradeDialog(UpgradeDialog.ValueType.Jewel, 0, gameObject, UpgradeDialog.UpgradeType.FullSeineGenerating);
                }
                else {
                    // アップグレード不能
                    SeineGeneratingGui.instance.SetOKDialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("SeineGeneratingFullUpgradeTitle"),
                        Localization.Get("SeineGeneratingFullUpgradeText"));
                }
                // Returning here leaves _seedChangeFlg unset, so the player can try again later.
                return;
            }
            SeineGeneratingGui.instance.SeedChange(_kind, _detail);
            _seedChangeFlg = true;
        } else {
            SeineGeneratingGui.instance.SetShortageDialog(ShortageDialog.Value.food, _detail.nesSeedMakingQuantity);
        }
    }

    /// <summary>
    /// True only when the facility data and its entry list exist and the master upgrade value for
    /// the current level is not greater than the number of entries. For example, a value of 3 with
    /// 3 entries counts as full. masterId starts at 1, so the lookup subtracts one.
    /// </summary>
    private bool IsSeineGeneratingFull() {
        bool result = false;
        SeineGeneratingData seineData = DApiReceiverData.GetMapVariousDataSeineGeneratingData();
        if (seineData != null && seineData.seineDatas != null) {
            if ((DApiReceiverData.masterSeinegenerations[seineData.masterId - 1].upgrade) <= seineData.seineDatas.Count) {
                result = true;
            }
            else {

                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// SeineGenerating施設が最大レベルかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsSeineGeneratingMaxUpgrade() {
        bool result = false;
        SeineGeneratingData seineData = DApiReceiverData.GetMapVariousDataSeineGeneratingData();
        // The top level is reached when masterId equals the number of master entries, which means
        // it points at the last entry. Missing data gives false.
        if(seineData != null && seineData.seineDatas != null && DApiReceiverData.masterSeinegenerations.Length == seineData.masterId) {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Leads to SeedExchangeClose with upgrade set: the food is deducted, the facility is upgraded,
    /// then the seed is switched.
    /// </summary>
    public void SeineGeneratingUpgrade() {
        SeineGeneratingGui.instance.SeineGeneratingUpgrade(_kind, _detail);
    }

    /// <summary>
    /// Ends with the shop opening on its jewel page and this screen being destroyed.
    /// </summary>
    public void SeineGeneratingUpgradeShortage() {
        SeineGeneratingGui.instance.SeineGeneratingUpgradeShortage();
    }

}
