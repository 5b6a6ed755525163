/*
 * Asks the player to spend jewels to finish hatching an egg at once, reusing FinishDialog's
 * countdown, OK handling and finish dispatch. Initalize fills the same base fields as
 * FinishDialog's countdown overload, then shows the egg's name, image, rarity and element from the
 * Egg component's master data. The base FixedUpdate then keeps passing the remaining seconds to
 * this class's SetTimerInfo.
 */
using System;
using DinosaurLib;
using UnityEngine;

public class EggFinishDialog : FinishDialog
{
    public const string PREFAB_PATH = "Prefab/AlertDialog/EggFinishDialog";
    
    [SerializeField] protected UILabel _remainingTime;
    [SerializeField] protected UILabel _dragonName;
    [SerializeField] protected UISprite _eggImage;

    [SerializeField] private UISprite raritySprite;    
    private const string RaritySpriteStringFormat = "Icon_Sim_Dlg_LineRarity{0}";

    [SerializeField] private UISprite elementSprite;
    private const string ElementSpriteStringFormat = "Icon_Cmm_BigElement{0}";

    public void Initalize(int nesSec, DateTime beginData, GameObject selectObject, ObjectType selectType, int speedUpTime = 0)
    {
        _type = selectType;
        _selectObject = selectObject;
        _nesSec = nesSec;
        _beginData = beginData;
        _speedUpTime = speedUpTime;
        if (nesSec < 0) nesSec = 0;

        SetAnchorCamera(Page_Kind.MAIN);

        var tempEgg = _selectObject.GetComponent<Egg>();
        _dragonName.text = tempEgg.cMaster.name;
        // Pads the egg id to three digits, so id 7 gives "Egg007".
        _eggImage.spriteName = string.Format("Egg{0:d3}", tempEgg.cMaster.id);

        print(string.Format("Egg{0:d3}", tempEgg.cMaster.id));
        // Rarity and element enum values are formatted into the sprite names as integers.
        raritySprite.spriteName = string.Format(RaritySpriteStringFormat, (int)tempEgg.cMaster.rarity);
        elementSprite.spriteName = string.Format(ElementSpriteStringFormat, (int)tempEgg.cMaster.dinosaurAttributeId);

        SetTimerInfo(0);
    }

    public override void SetTimerInfo(int time)
    {
        // Charges one jewel per started hour: 3725 seconds gives 1 + 1 = 2 jewels and shows
        // "01:02:05".
        _needJewel = (time % 3600 > 0 ? 1 : 0) + time / 3600;
        _word.text = _needJewel.ToString();
        int hour = time / 3600;
        int min = (time % 3600) / 60;
        int sec = time % 60;
        _remainingTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
    }

    protected override void AndroidBackButton()
    {
        // check android button
        if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android ||
            Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor ||
            Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)   // android button == back space
        {
            // prohibit tutorial
            if (TutorialController.InTutorialNow()) return;

            // Calls the two-argument close directly, so FinishDialog's tutorial step in its
            // private CloseDialog is skipped; during a tutorial the back key does nothing.
            CloseDialog(true, true);
        }
    }

}
