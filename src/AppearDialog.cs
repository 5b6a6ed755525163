/*
 * Shows a dragon's appearance or gift celebration. Initialize sets render queues, loads the
 * dragon's sprite animation, plays a sound, fills the name and info text, and starts a coroutine
 * that waits for running actions to end before showing fireworks and a motion chain. Each motion
 * plays once and the finish callback picks the next, so the dragon keeps cycling. Pressing OK
 * advances the tutorial counter in the appear view and closes the dialog.
 */
using System.Collections;
using DinosaurLib;
using UnityEngine;

public class AppearDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Dialog/AppearDialog";
    
    [SerializeField]
    public SsSprite dinosaur;
    
    [SerializeField]
    public SsSprite firework;
    
    [SerializeField]
    public UILabel title;

    [SerializeField]
    public UILabel info;

    private EnumMotionDinosaur oldMotion;

    [SerializeField]
    public UILabel name;

    [SerializeField]
    public GameObject arrow;

    public enum View_Kind
    {
        APPEAR,
        GIFT,
    }

    private View_Kind _viewKind;
    private int _dragonId;

    /// <summary>
    /// 表示
    /// </summary>
    public void Initialize()
    {
        // The parameterless overload shows dragon 1 in the appear view.
        Initialize(1, View_Kind.APPEAR);
    }

    public void Initialize(int dragonId, View_Kind viewKind)
    {
        _dragonId = dragonId;
        _viewKind = viewKind;

        this.SetAnchorCamera();

        // Offsets from the panel's starting queue put the dragon 5 and the fireworks 15 above it,
        // e.g. 3000 gives 3005 and 3015, so the fireworks draw over the dragon.
        var changeQueue = dinosaur.gameObject.GetComponent<ChangeRenderQueue>();
        var startQueue = this.gameObject.GetComponent<UIPanel>().startingRenderQueue;
        startQueue += 5;
        changeQueue.ChangeQueue(startQueue);

        dinosaur.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, _dragonId,Dinosaur.Generation.GENERATION_1ST);
        dinosaur.gameObject.SetActive(true);

        changeQueue = firework.gameObject.GetComponent<ChangeRenderQueue>();
        startQueue = this.gameObject.GetComponent<UIPanel>().startingRenderQueue;
        startQueue += 15;
        changeQueue.ChangeQueue(startQueue);

        StartCoroutine(StartAnimation());

        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);

        // Only the appear view shows the arrow; the gift view keeps it hidden from Awake.
        if (_viewKind == View_Kind.APPEAR)
        {
            arrow.SetActive(true);
        }

        name.text = Dinosaur.GetMasterData(_dragonId).name;
        info.text = Localization.Get("AppearText");
    }

    /// <summary>
    /// Dragon, fireworks and arrow start hidden; Initialize reveals the dragon and, in the appear
    /// view, the arrow, while StartAnimation reveals the fireworks.
    /// </summary>
    void Awake()
    {
        dinosaur.gameObject.SetActive(false);
        firework.gameObject.SetActive(false);

        arrow.SetActive(false);
    }
    private IEnumerator StartAnimation()
    {
        // Polls every frame until ActionManager.action is false, so effects start only after the
        // running action ends.
        while (ActionManager.action)
            yield return 0;

        dinosaur.Pause();
        yield return new WaitForSeconds(0.5f);
        firework.gameObject.SetActive(true);
        if (firework != null)
        {
            firework.Play();
        }
        SetMotionData(EnumMotionDinosaur.SimDiaChara);
    }

    /// <summary>
    /// OKボタンが押された
    /// </summary>
    private void CloseDialog()
    {
        // In the appear view the tutorial counter steps from 4 to 5 only when it is exactly 4, and
        // the progress event is sent on every appear close.
        if (_viewKind == View_Kind.APPEAR)
        {
            if (TutorialController.tutorialCount == 4)
            {
                TutorialController.tutorialCount++;
            }

            SdkEvent.TutorialProgress(2);
        }

        this.CloseDialog(true, true);
    }

    private void ButtonMessageReceiver(string val)
    {
        // 他のページ入場中は行わない
        if (BusyDialog())
        {
            return;
        }

        switch (val)
        {
            case ("OKButton"):
                // Traced with CloseDialog: a count of 3 becomes 4 here and 5 in CloseDialog; a
                // count of 4 becomes 5 here and CloseDialog leaves it.
                if(_viewKind == View_Kind.APPEAR)
                {
                    TutorialAction();
                }
                this.CloseDialog();
                break;
        }
    }

    private void SetMotionData(EnumMotionDinosaur number)
    {
        dinosaur.Pause();
        dinosaur.AnimFrame = 0;
        // Dragon ids start at 1 while the master array starts at 0, so id 1 reads element 0; the
        // motion enum value selects the start and end frames.
        dinosaur._startAnimeFrame = DApiReceiverData.dinosaurMasters[_dragonId-1].motion.startFlame[(int)number];
        dinosaur._endAnimeFrame = DApiReceiverData.dinosaurMasters[_dragonId-1].motion.endFlame[(int)number];
        dinosaur.ResetAnimationStatus();
        // Playing once makes AnimationFinished fire at the end, which hands control to FA.
        dinosaur.PlayCount = 1;
        dinosaur.Play();

        ChangeRenderQueue mFunc = dinosaur.gameObject.GetComponent<ChangeRenderQueue>();
        mFunc._Change = true;

        oldMotion = number;
        dinosaur.AnimationFinished = FA;
    }

    private void FA(SsSprite sprite)
    {
        // Motions cycle SimDiaChara, SimDiaWait, SimDiaMove; SimDiaMove and any other motion fall
        // to the default and restart at SimDiaChara.
        switch(oldMotion)
        {
            case EnumMotionDinosaur.SimDiaChara:
                SetMotionData(EnumMotionDinosaur.SimDiaWait);
                break;
            case EnumMotionDinosaur.SimDiaWait:
                SetMotionData(EnumMotionDinosaur.SimDiaMove);
                break;
            default:
                SetMotionData(EnumMotionDinosaur.SimDiaChara);
                break;
        }
    }

    void TutorialAction()
    {
        TutorialController.tutorialCount++;
    }
}
