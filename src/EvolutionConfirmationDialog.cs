/*
 * Shows a confirmation before an evolution. Initalize stores the callback, the two chosen dinosaur
 * ids and the result id, fills the localized text with the result's master name, anchors the
 * dialog and calls dragonIcon to set the two source icons and an animated preview of the result.
 * Button messages then invoke the callback with true for EvolveButton or false for QuitButton, and
 * close the dialog. The preview alternates motions, because each finished play started by
 * SetMotionData calls FA, which starts the next one.
 */
using UnityEngine;

using DinosaurLib;

public class EvolutionConfirmationDialog : Dialog
{
    // リソース
    public const string PREFAB_PATH = "Prefab/Evolution/EvolutionConfirmationDialog";

    [SerializeField]
    private SsSprite    _dragon;

    [SerializeField]
    private UILabel     _title;
    
    [SerializeField]
    private UILabel     _word1;
    
    [SerializeField]
    private UILabel     _word2;
    
    [SerializeField]
    private UILabel     _word3;
    
    [SerializeField]
    private UILabel     _resultCharacter;
    [SerializeField]
    private UISprite    chara1;
    [SerializeField]
    private UISprite    chara2;
    
    /// <summary>
    /// Master id of the evolved form; used for the displayed names and as dinosaurMasters[id - 1]
    /// for motion frames.
    /// </summary>
    private int _resultDraginId;
    private int _selectedDragon1;
    private int _selectedDragon2;
    
    // コールバック
    private System.Action<bool> _callback;

    /// <summary>
    /// The motion most recently started by SetMotionData; FA reads it to choose the next motion.
    /// </summary>
    private EnumMotionDinosaur oldMotion;

    public void Initalize(System.Action<bool> callback, int selectedDragon1, int selectedDragon2, int resultDraginId)
    {
        _resultDraginId = resultDraginId;

        // コールバック
        _callback = callback;

        _selectedDragon1 = selectedDragon1;
        _selectedDragon2 = selectedDragon2;

        // ローカライズ文言の表示
        _title.text     = Localization.Get("EvolutionTempleEvolutionConfirmationDialogTitle");
        _word1.text     = string.Format( Localization.Get("EvolutionTempleEvolutionConfirmationDialogWord1"), Dinosaur.GetMasterData(resultDraginId).name );
        _word2.text     = string.Format( Localization.Get("EvolutionTempleEvolutionConfirmationDialogWord2"), Dinosaur.GetMasterData(resultDraginId).name );
        _word3.text     = string.Format( Localization.Get("EvolutionTempleEvolutionConfirmationDialogWord3") );
        SetAnchorCamera( Dialog.Page_Kind.MAIN , null, false ); 

        dragonIcon();
    }

    // ボタンを押下
    private void ButtonMessageReceiver(string buttonName)
    {
        // リクエスト通信中
        if (Dialog.BusyDialog())
        {
            return;
        }

        switch (buttonName)
        {
            // 進化ボタン
            case "EvolveButton":
                // Evolve invokes the callback before closing, whereas Quit closes first and then
                // invokes it with false. Any other button name is ignored.
                _callback.Invoke( true );
                this.CloseDialog( true , true );
                break;
            // やめておくボタン
            case "QuitButton":
                this.CloseDialog( true , true );
                _callback.Invoke( false );
                break;
        }
    }

    private void dragonIcon()
    {
        chara1.spriteName = Dinosaur.DinosaurIconName(_selectedDragon1, Dinosaur.DinoStatus.Sim2nd);
        chara2.spriteName = Dinosaur.DinosaurIconName(_selectedDragon2, Dinosaur.DinoStatus.Sim2nd);

        // Places the preview 10 above the dialog panel's starting render queue; a panel starting
        // at 3000 puts the sprite at 3010.
        int startIndex = this.gameObject.GetComponent<UIPanel>().startingRenderQueue;
        startIndex += 10;
        var queue =  _dragon.gameObject.GetComponent<ChangeRenderQueue>();
        queue.ChangeQueue(startIndex);
        
        // The sprite is paused before its animation is replaced with the second-generation
        // DragonRGBA animation of the result and the wait motion is started.
        _dragon.Pause();
        _dragon.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, _resultDraginId, Dinosaur.Generation.GENERATION_2ND);
        SetMotionData(EnumMotionDinosaur.SimDiaWait);

        _resultCharacter.text = Dinosaur.GetMasterData(_resultDraginId).name;
    }

    private void SetMotionData(EnumMotionDinosaur number)
    {
        _dragon.Pause();
        _dragon.AnimFrame       = 0;
        // The frame range comes from the result's master motion tables, indexed by the enum value.
        // PlayCount 1 plays the range once, after which AnimationFinished calls FA.
        _dragon._startAnimeFrame = DApiReceiverData.dinosaurMasters[_resultDraginId-1].motion.startFlame[(int)number];
        _dragon._endAnimeFrame   = DApiReceiverData.dinosaurMasters[_resultDraginId-1].motion.endFlame[(int)number];
        _dragon.ResetAnimationStatus();
        _dragon.PlayCount       = 1;
        _dragon.Play();
        oldMotion               = number;
       	_dragon.AnimationFinished = FA;
    }

    private void FA(SsSprite sprite)
    {
        // SimDiaWait is followed by SimDiaMove, and any other motion by SimDiaWait, so the preview
        // keeps alternating wait and move.
        EnumMotionDinosaur next = DinosaurLib.EnumMotionDinosaur.SimDiaWait;
        switch(oldMotion)
        {
        case DinosaurLib.EnumMotionDinosaur.SimDiaWait :
            next = DinosaurLib.EnumMotionDinosaur.SimDiaMove;
            break;
        default:
            next = DinosaurLib.EnumMotionDinosaur.SimDiaWait;
            break;
        }
        SetMotionData(next);
    }
}
