/*
 * Sells a boost for a breeding hint. The player steps a boost level up and down, and the dialog
 * shows the resulting probability band, a row of plus signs and the jewel cost. The card's hint
 * data supplies the base ratio, the maximum level and the base jewel price. Each plus or minus
 * press first changes _boostUp and the plus-sign history in CalcBoostUpDown, then refreshes the
 * bar, buttons, band and cost in SetBoostUpDown. Buying checks the player's jewels, gives the card
 * the new level and passes dragon id, level and cost to the optional callback. If jewels are
 * short, a shortage dialog opens on the main or breeding-cave page.
 */
using UnityEngine;
using DinosaurLib;
using System.Linq;
using System;
using System.Collections.Generic;

public class BuyBreedingBoostHintDialog : Dialog {

    public const string PB_PATH = "Prefab/Dialog/BuyBreedingBoostHintDialog";

    [SerializeField]private UILabel _title;
    [SerializeField]private UILabel _word;
    [SerializeField]private UILabel _jewelNum;

    [SerializeField]private UILabel _compoundLeftLabel;
    [SerializeField]private UILabel _compoundRightLabel;
    [SerializeField]private UISprite _compoundLeft;
    [SerializeField]private UISprite _compoundRight;

    [SerializeField]private GameObject _minusBtn;
    [SerializeField]private GameObject _plusBtn;
    [SerializeField]private GameObject _boostBuyBtn;

    [SerializeField]private UIProgressBar boostUpBar;
    [SerializeField]private UILabel raiseFor;
    [SerializeField]private UILabel boostPlus;

    private int _dragonId;

    int _boostUp;
    int _needJewel;

    BreedingBoostHintCard _hintCard;
    BreedingBoostHintCard.HintData _hintData;
    System.Action<int, int, int> _callback;

    /// <summary>
    /// Indexed 0 to 4 by GetCompoundIndex to pick the band label.
    /// </summary>
    private string[] COMPOUNDING = { "VERY HIGH", "HIGH", "MEDIUM", "LOW", "VERY LOW" };

    /// <summary>
    /// Band index of the last shown ratio. SetBoostPlus compares against it to tell whether a level
    /// step stayed in the same band.
    /// </summary>
    int _oldCompoundIndex;
    /// <summary>
    /// Holds one entry per boost level above zero: the number of plus signs shown at that level.
    /// Popping it on minus restores the previous level's count.
    /// </summary>
    List<int> _boostPlusList;
    /// <summary>
    /// Set on the first FixedUpdate, which runs SetBoostUpDown once so the bar, buttons and cost
    /// reflect level 0.
    /// </summary>
    bool isInit;
    #region 初期化

    public void Initalize(BreedingBoostHintCard hintCard, Page_Kind pageKind, System.Action<int, int, int> callback = null)
    {
        _pageKind = pageKind;

        //アンカーカメラ設置
        SetAnchorCamera(pageKind);

        _hintCard = hintCard;
        _hintData = hintCard._hintData;
        _callback = callback;

        InitParam();
    }

    void InitParam()
    {
        _dragonId = _hintData.id;
        _boostUp = 0;
        // The cost starts at the base price even though the level is 0. SetBoostUpDown, run on the
        // first FixedUpdate, resets it to 0.
        _needJewel = _hintData.nesJewel;
        _oldCompoundIndex = GetCompoundIndex(_hintData.ratio);
        _boostPlusList = new List<int>();

        _title.text = Localization.Get("BreedHintBuyTitle");
        _word.text = string.Format(Localization.Get("BreedHintBuyWord"), FormatBoostRemainTime(_hintData.boostRemainTime));
        _jewelNum.text = _needJewel.ToString();

        _compoundLeft.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(_hintData.ratio);
        _compoundLeftLabel.text = GetCompound(_hintData.ratio);

        // Both sides start on the unboosted band, and only the right side changes with the level.
        _compoundRight.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(_hintData.ratio);
        _compoundRightLabel.text = GetCompound(_hintData.ratio);

        raiseFor.text = string.Format(Localization.Get("BreedHintBuyJewel"), 0);

        ChangeRight();
    }

    string FormatBoostRemainTime(int boostRemainTime)
    {
        string text = string.Empty;
        // Splits seconds into whole days and leftover hours. With an 86400-second day, 90000
        // seconds gives 1 day and 1 hour. Beside days, a zero hour part is dropped. Under one day,
        // the hour text is always shown, even for 0.
        int boostDay = boostRemainTime / DinoDateTime.OneDaySec;
        if (0 < boostDay)
        {
            text = string.Format(Localization.Get("BreedBoostDay"), boostDay);

            int boostHour = (boostRemainTime - boostDay * DinoDateTime.OneDaySec) / 3600;
            if (0 < boostHour)
            {
                text += string.Format(Localization.Get("BreedBoostHour"), boostHour);
            }
        }
        else
        {
            int boostHour = boostRemainTime / 3600;
            text = string.Format(Localization.Get("BreedBoostHour"), boostHour);
        }
        return text;
    }

    void FixedUpdate()
    {
        if (!isInit)
        {
            SetBoostUpDown();
            isInit = true;
        }
    }
    #endregion

    #region ボタンの動き

    void CalcBoostUpDown(bool upFlg)
    {
        if (upFlg)
        {
            // Up is capped at maxBoostUp and down is floored at 0. A press past either limit
            // changes nothing, though the caller still runs SetBoostUpDown.
            if (_boostUp < _hintData.maxBoostUp)
            {
                _boostUp++;
                // Each step up spawns a floating UP text.
                SetNumberCounter(0);
                SetBoostPlus(true);
            }
        }
        else
        {
            if (0 < _boostUp)
            {
                _boostUp--;
                SetBoostPlus(false);
            }
        }
    }

    void SetNumberCounter(int number)
    {
        // Spawned as a child at a fixed local position. NumberCounter destroys it when its tween
        // finishes.
        GameObject obj = Instantiate(Resources.Load("Prefab/Item/NumberCounter")) as GameObject;
        obj.transform.parent = base.gameObject.transform;
        obj.transform.localPosition = new Vector3(115, 65, 0);
        obj.transform.localScale = Vector3.one;

        //アニメーションに文字列を設定する
        obj.gameObject.GetComponent<NumberCounter>().Initalize("UP", 40);
    }

    void SetBoostPlus(bool upFlg)
    {
        int value = 0;
        // _boostUp has already changed here, so this is the band for the new level.
        int newCompoundIndex = GetCompoundIndex(_hintData.ratio + GetBoostUpRate());
        if (upFlg)
        {
            if (_oldCompoundIndex == newCompoundIndex)
            {
                // Staying in the same band shows one more plus sign than the previous level, and
                // entering a new band resets to none. For example, levels 1 and 2 in the starting
                // band give + and ++, and a step into the next band gives an empty row.
                value = (0 < _boostPlusList.Count) ? _boostPlusList[_boostPlusList.Count - 1] + 1 : 1;
                _boostPlusList.Add(value);
            }
            else
            {
                value = 0;
                _boostPlusList.Add(value);
            }
        }
        else
        {
            if (0 < _boostPlusList.Count)
            {
                // Stepping down drops the top entry and shows the count saved for the level below,
                // or none at level 0.
                _boostPlusList.RemoveAt(_boostPlusList.Count - 1);
                value = (0 < _boostPlusList.Count) ? _boostPlusList[_boostPlusList.Count - 1] : 0;
            }
            else
            {
                value = 0;
            }
        }
        _oldCompoundIndex = newCompoundIndex;

        string text = string.Empty;
        for (int i = 0; i < value; i++)
        {
            text += "+";
        }

        boostPlus.text = text;
    }

    void SetBoostUpDown()
    {
        // The bar fill is level over maximum: level 2 of 4 gives 0.5.
        boostUpBar.value = (float)_boostUp / (float)_hintData.maxBoostUp;
        // Minus is disabled at level 0 and plus at the maximum. ChangeColor is sent with true
        // while a button is disabled.
        if (_boostUp <= 0)
        {
            _minusBtn.GetComponent<Collider>().enabled = false;
            _minusBtn.SendMessage("ChangeColor", true);
        }
        else
        {
            _minusBtn.GetComponent<Collider>().enabled = true;
            _minusBtn.SendMessage("ChangeColor", false);
        }

        if (_hintData.maxBoostUp <= _boostUp)
        {
            _plusBtn.GetComponent<Collider>().enabled = false;
            _plusBtn.SendMessage("ChangeColor", true);
        }
        else
        {
            _plusBtn.GetComponent<Collider>().enabled = true;
            _plusBtn.SendMessage("ChangeColor", false);
        }

        _compoundRight.spriteName = "Icon_Sim_BrdH_Probability" + GetGetCompoundImageId(_hintData.ratio + GetBoostUpRate());
        _compoundRightLabel.text = GetCompound(_hintData.ratio + GetBoostUpRate());

        // The cost doubles per level after the first: base × 2^(level−1). A base of 10 gives 10,
        // 20 and 40 for levels 1 to 3, and 0 at level 0.
        if (1 < _boostUp)
        {
            int exponent = (int)Math.Pow(2, _boostUp - 1);
            _needJewel = _hintData.nesJewel * exponent;
        }
        else if (_boostUp == 1)
        {
            _needJewel = _hintData.nesJewel;
        }
        else
        {
            _needJewel = 0;
        }
        _jewelNum.text = _needJewel.ToString();
        // Buy is disabled at level 0, when there is nothing to buy.
        if (_boostUp <= 0)
        {
            _boostBuyBtn.GetComponent<Collider>().enabled = false;
            _boostBuyBtn.SendMessage("ChangeColor", true);
        }
        else
        {
            _boostBuyBtn.GetComponent<Collider>().enabled = true;
            _boostBuyBtn.SendMessage("ChangeColor", false);
        }
        raiseFor.text = string.Format(Localization.Get("BreedHintBuyJewel"), _needJewel);

        // Re-centres the right label after its text changes.
        ChangeRight();
    }

    int GetBoostUpRate()
    {
        int boostUpRate = 0;
        if (0 < _boostUp)
        {
            // The cast to int drops any fractional part of the rate.
            boostUpRate = (int)Dinosaur.GetBoostUpRate(_hintData.boostUpRate, _hintData.boostUpgradeRate, _boostUp);
        }
        return boostUpRate;
    }

    int GetCompoundIndex(int ratio)
    {
        int index = 0;
        // Returns the first band whose start and end ratios include the given ratio. A ratio in no
        // band yields 0, the first band.
        for (int i = 0; i < DApiReceiverData.masterBreedBoostCompounds.Length; i++)
        {
            MasterBreedBoostCompound masterBreedBoostCompound = DApiReceiverData.masterBreedBoostCompounds[i];
            if (masterBreedBoostCompound.startRatio <= ratio && ratio <= masterBreedBoostCompound.endRatio)
            {
                index = i;
                break;
            }
        }
        return index;
    }
    string GetCompound(int ratio)
    {
        return COMPOUNDING[GetCompoundIndex(ratio)];
    }

    string GetGetCompoundImageId(int ratio)
    {
        // The sprite suffix is the band index plus one, so band 0 uses Probability1.
        return (GetCompoundIndex(ratio) + 1).ToString();
    }

    void ChangeRight()
    {
        // Centres the right label and the plus signs together on x = 124. With widths 80 and 20,
        // the label starts at 74 and the plus signs follow at 154.
        float center = _compoundRightLabel.width + boostPlus.width;
        center /= 2;

        float right = 124;

        Vector3 pos = _compoundRightLabel.gameObject.transform.localPosition;
        _compoundRightLabel.gameObject.transform.localPosition = new Vector3(right - center, pos.y, pos.z);

        pos = boostPlus.gameObject.transform.localPosition;
        boostPlus.gameObject.transform.localPosition = new Vector3(_compoundRightLabel.gameObject.transform.localPosition.x + _compoundRightLabel.width, pos.y, pos.z);
    }

    #endregion

    /// <summary>
    /// ボタンメッセージの受け取り
    /// </summary>
    /// <param name="val"></param>
    void ButtonMessageReceiver(string val)
    {
        if (Dialog.BusyDialog() == true)
        {
            return;
        }

        switch (val)
        {
            case "Close":
                CloseDialog();
                break;

            case "BoostBuyBtn":

                //購入ボタンを押した

                if (_needJewel <= DApiReceiverData.playerData.statusInfo.jewels)
                {
                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET, false);

                    _hintCard.UpdateBoostUp(_boostUp);
                    if (_callback != null)
                    {
                        _callback(_dragonId, _boostUp, _needJewel);
                    }

                    CloseDialog();
                }
                else
                {
                    SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
                    // Only the main and breeding-cave pages open a shortage dialog. On other pages
                    // an unaffordable press only plays the sound.
                    if (_pageKind == Page_Kind.MAIN)
                    {
                        MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.jewel, _needJewel, base.gameObject);
                    }
                    else if (_pageKind == Page_Kind.BreedCave)
                    {
                        BreedingCave.GetBreedCave().SetShortageDialog(ShortageDialog.Value.jewel, _needJewel, base.gameObject);
                    }
                }
                break;
            case "MinusBtn":
                CalcBoostUpDown(false);
                SetBoostUpDown();
                break;
            case "PlusBtn":
                CalcBoostUpDown(true);
                SetBoostUpDown();
                break;
        }
    }
}
