/*
 * Offers a breeding hint for one dragon at a jewel price taken from the hint card. Initalize
 * copies the price and dragon id from the card and fills in the icon, price and caption. Buying
 * deducts the jewels from the local player data, records the spend with EffectMeasureManager,
 * tells the card the hint was bought, and closes. If jewels are short, a shortage dialog opens on
 * the main or evolution page.
 */
using UnityEngine;
using DinosaurLib;

public class BuyBreedingHintDialog : Dialog {

    public const string PREFAB_PATH = "Prefab/Dialog/BuyBreedingHintDialog";

    [SerializeField]private UILabel _title;
    [SerializeField]private UILabel _word;
    [SerializeField]private UILabel _jewelNum;
    [SerializeField]public UISprite icon;

    int _needJewel;
    int _dragonId;

    BreedingHintCard _hintCard;

    #region 初期化

    public void Initalize(BreedingHintCard card, Page_Kind pageKind)
    {
        _pageKind = pageKind;

        //アンカーカメラ設置
        SetAnchorCamera(pageKind);

        _needJewel = card._hintData.nesJewel;
        _dragonId = card._hintData.id;
        _hintCard = card;
        SetParam();
    }

    void SetParam()
    {
		_jewelNum.text = _needJewel.ToString();

        icon.spriteName = Dinosaur.DinosaurIconName(_dragonId, Dinosaur.DinoStatus.Sim1St);

        MasterDinosaur d = Dinosaur.GetMasterData(_dragonId);

        _word.text = string.Format(Localization.Get("BreedHintCaption"),d.name);
    }
    #endregion

    void ButtonMessageReceiver(string buttonName)
    {
        if (Dialog.BusyDialog() == true)
        {
            return;
        }

        if (buttonName == "BuyButton")
        {
            //購入ボタンを押した

            if (_needJewel <= DApiReceiverData.playerData.statusInfo.jewels)
            {
                // The price is at most the balance at this point, so this step never makes the
                // balance negative.
                DApiReceiverData.playerData.statusInfo.jewels -= _needJewel;

				EffectMeasureManager.AddUsedValueData (EnumEffectMeasureCategory1.EVO_HINT,
				                                       EnumEffectMeasureCategory2.BUY,
				                                       EnumMasterDataParam.DINO_KIND_MEAT,
				                                       _dragonId,
				                                       _needJewel);
				
                _hintCard.boughtHint();
                CloseDialog();
            }
            else
            {
                if (_pageKind == Page_Kind.MAIN)
                {
                    MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.jewel, _needJewel, base.gameObject);
                }
                else if (_pageKind == Page_Kind.Evolution)
                {
                    EvolutionTempleGUI.GetEvolutionTempleGUI().SetShortageDialog(ShortageDialog.Value.jewel, _needJewel, base.gameObject);
                }
            }
        }
        else if (buttonName == "Close")
        {
            CloseDialog();
        }
    }
}
