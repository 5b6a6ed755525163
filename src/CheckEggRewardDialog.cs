/*
 * Shows a reward dialog for a dinosaur id, with its name, rarity icon and an animated sprite, and
 * a title and text chosen by the page it opens on. Initialize must run first, because it stores
 * the id in _dragon, which the animation coroutines and SetMotionData use to look up master data.
 * SetMotionData plays one motion once and registers FA as the finish callback. FA picks the next
 * motion and calls SetMotionData again, so the sprite keeps cycling until the dialog closes.
 */
using System.Collections;
using DinosaurLib;
using UnityEngine;

public class CheckEggRewardDialog : Dialog {

    public const string PREFAB_PATH = "Prefab/Dialog/CheckEggRewardDialog";

    [SerializeField]
    protected SsSprite dinosaur;

    public UILabel info;

    public UILabel title;

    public UILabel dragonName;

    protected EnumMotionDinosaur oldMotion;

    protected int _dragon;

    [SerializeField] protected UISprite raritySprite;

    protected const string RaritySpriteStringFormat = "Icon_Sim_Dlg_CenterLineRarity{0}";

    public void Initialize( int dragon, Page_Kind pageKind = Page_Kind.GOAL, int days = 0 )
    {
        SetAnchorCamera( pageKind );

        _dragon = dragon;
        // Sets the sprite's render queue five above the panel's starting queue, so a panel
        // starting at 3000 gives 3005 and the sprite is drawn after the panel's widgets.
        ChangeRenderQueue rend = dinosaur.gameObject.GetComponent<ChangeRenderQueue>();
        int renderQueue = this.gameObject.GetComponent<UIPanel>().startingRenderQueue;
        renderQueue += 5;
        rend.ChangeQueue(renderQueue);
        // On the main page the animation starts at once; elsewhere StartAnimation waits first.
        if( pageKind == Page_Kind.MAIN )
        {
            StartCoroutine(StartAnimationNowait());
        }
        else
        { 
            StartCoroutine( StartAnimation() );
        }
        
        SoundManager.PlaySE( SoundManager.SE_TYPE.GOAL_COMPLETE );
        if( pageKind == Page_Kind.MAIN )
        {
            this.title.text = Localization.Get("DailyBonusEggInfoDialogTitle");
            // On the main page the daily bonus wording is used, with days passed through
            // OrdinalNumber into the localized format.
            this.info.text  = string.Format(Localization.Get("DailyBonusEggInfoDialogInfo"), days.OrdinalNumber());
        }
        else
        { 
            this.title.text = Localization.Get("EggRewardDialogTitle");
            this.info.text  = Localization.Get("EggRewardDialogInfo");
        }
        this.dragonName.text = Dinosaur.GetMasterData(_dragon).name;

        // The rarity sprite is optional; a prefab without one skips the icon.
        if(raritySprite != null)
        {
            raritySprite.spriteName = string.Format(RaritySpriteStringFormat, (int)Dinosaur.GetMasterData(_dragon).rarity);
        }
    }
    
    /// <summary>
    /// Waits one frame at a time while ActionManager.action is set, then loads the dragon's
    /// animation and starts the first motion.
    /// </summary>
    protected IEnumerator StartAnimation()
    {
        while (ActionManager.action) yield return 0;

        dinosaur.Pause();
        dinosaur.Animation = Util.MakeCharaSsAnimation( Util.SSFileKind.DragonRGBA, _dragon, Dinosaur.Generation.GENERATION_2ND );
        SetMotionData( EnumMotionDinosaur.SimDiaChara );

    }
    /// <summary>
    /// The same setup without waiting; the trailing yield is needed because the method is a
    /// coroutine.
    /// </summary>
    protected IEnumerator StartAnimationNowait()
    {
        dinosaur.Pause();
        dinosaur.Animation = Util.MakeCharaSsAnimation( Util.SSFileKind.DragonRGBA, _dragon, Dinosaur.Generation.GENERATION_2ND );
        SetMotionData( EnumMotionDinosaur.SimDiaChara );
        yield return null;
    }
    
    protected void CloseDialog()
    {
        CloseDialog( true, true );
    }

    protected void ButtonMessageReceiver( string val )
    {
        // The OK button is ignored while another dialog is busy.
        if (BusyDialog())
        {
            return;
        }
        switch (val)
		{
		case "OKButton":
            CloseDialog();
			break;
		}//	switch end
    }

  

    protected void SetMotionData(EnumMotionDinosaur number)
    {
        dinosaur.Pause();
        dinosaur.AnimFrame = 0f;
        // Master dinosaur data is indexed by id minus one, so dinosaur 1 reads element 0; the
        // motion's enum value indexes the start and end frame tables.
        dinosaur._startAnimeFrame = DApiReceiverData.dinosaurMasters[this._dragon-1].motion.startFlame[(int)number];
        dinosaur._endAnimeFrame = DApiReceiverData.dinosaurMasters[this._dragon-1].motion.endFlame[(int)number];
        dinosaur.ResetAnimationStatus();
        // Plays the range once, so AnimationFinished fires and FA can chain the next motion.
        dinosaur.PlayCount = 1;
        dinosaur.Play();
		ChangeRenderQueue rend = dinosaur.gameObject.GetComponent<ChangeRenderQueue>();
		rend._Change = true;

        this.oldMotion = number;
        dinosaur.AnimationFinished = FA;
    }

    protected void FA( SsSprite sprite )
    {
        EnumMotionDinosaur number;
        // Chara leads to Wait, Wait leads to Move and Move leads back to Chara; any other motion
        // restarts at Chara.
        switch (this.oldMotion)
        {
            case EnumMotionDinosaur.SimDiaChara:
                number = EnumMotionDinosaur.SimDiaWait;
                break;
            case EnumMotionDinosaur.SimDiaWait:
                number = EnumMotionDinosaur.SimDiaMove;
                break;
            case EnumMotionDinosaur.SimDiaMove:
                number = EnumMotionDinosaur.SimDiaChara;
                break;
            default:
                number = EnumMotionDinosaur.SimDiaChara;
                break;
        }

       SetMotionData(number);
    }
}
