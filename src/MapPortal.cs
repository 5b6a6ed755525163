/*
 * Drives the arena portal on the map: it scales its alert balloon and message label with camera
 * zoom, shows the balloon every few frames when the player can enter the arena, and on tap either
 * shows an arena status message or passes the tap on to ObjectCollider. A level gate of 8 and the
 * arena season decide both the balloon and the messages. Awake records initial scales for zoom
 * fitting and subscribes to the static pitch-out event that OnDestroy removes. CheckArena and
 * CheckArenaForUpdate are static and read shared player and master data.
 */
using UnityEngine;
using DinosaurLib;

public class MapPortal : ObjectCollider
{
    [SerializeField]
    private UILabel _alertMsg;

    public GameObject goCanAlert;

    private Vector3 initAlertMsgScale;
    private Vector3 initCanAlertScale;

    /// <summary>
    /// SetCanAlert first runs on the fourth Update, then every third frame, because the counter is
    /// reset to 0 and immediately incremented.
    /// </summary>
    private const int UpdateTiming = 3;
    private int updateCounter;

    /// <summary>
    /// While true, SetCanAlert keeps the balloon hidden whatever the arena state.
    /// </summary>
    public bool isOpen;

    protected virtual void Awake()
    {
        _alertMsg.gameObject.SetActive(false);

        initCanAlertScale = new Vector3(goCanAlert.transform.localScale.x, goCanAlert.transform.localScale.y, goCanAlert.transform.localScale.z);
        initAlertMsgScale = new Vector3(_alertMsg.transform.localScale.x, _alertMsg.transform.localScale.y, _alertMsg.transform.localScale.z);

        if (Camera.main != null)
        {
            CanAlertScaleChange(Camera.main.transform.localScale);
            ChangeAlertMsgScale(Camera.main.transform.localScale);
        }
        StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;
    }
    private void Update()
    {
        if (updateCounter >= UpdateTiming)
        {
            SetCanAlert();
            updateCounter = 0;
        }

        updateCounter++;
    }

    private void OnDestroy()
    {
        StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
    }

    public override void MSetStatus(ObjectCollider.State state)
    {
        //意味のないクリック
        if (!CurrentPlayer.IsPlayer())
            return;

        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
    }

    public override void Init(ref MapObjectData data)
    {
        // Registers the parent object as the shared portal reference and hides the balloon until
        // SetCanAlert shows it.
        GameObjectList.mapPortal = gameObject.transform.parent.gameObject;
        goCanAlert.SendMessage("OnDisable");
        goCanAlert.active = false;
    }

    private void AlertMsgPlay()
    {
        var anim = _alertMsg.gameObject.GetComponent<Animation>();
        anim.Rewind();
        anim.Play();
    }

    private void CanAlertScaleChange(Vector3 scale)
    {
        // Points are (min zoom, initial x times min/max) and (max zoom, initial x); with min 2,
        // max 4 and initial 0.8 they are (2, 0.4) and (4, 0.8). The fitted line is evaluated at
        // the camera's x scale and used on all three axes.
        var x = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initCanAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
        var y = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initCanAlertScale.x);
        var reslut = ObjectCollider.CalLinearfunction(x, y);
        float num = reslut.slope * scale.x + reslut.intercept;
        goCanAlert.transform.localScale = new Vector3(num, num, num);
    }

    private void SetCanAlert()
    {
        var flg = false;

        if (isOpen)
            flg = false;
        else if (CurrentPlayer.IsPlayer())
        {
            flg = CheckArenaForUpdate();
            // When the balloon is due, the message label text is cleared, though the label's
            // active state is left as it is.
            if (flg)
                _alertMsg.text = string.Empty;
        }

        goCanAlert.active = flg;
    }

    public static string CheckArena()
    {
        var msg = string.Empty;

        //意味のないクリック
        if (!CurrentPlayer.IsPlayer())
            return string.Empty;

        // Until league info has loaded the player sees a loading message, which also blocks the
        // tap.
        if (!MainGUI.GetMainGUI().IsLeagueInfoLoaded)
            return Localization.Get("ArenaInfoLoading");

        // Without server messages, localized texts are used: the level text first, and the
        // season-off text only if the level is met.
        if (DApiReceiverData.masterArenaInfoMessage == null)
        {
            if (8 > CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))
                msg = string.Format(Localization.Get("ArenaLevelEvolutionText"), 8);

            if (msg.Length == 0)
            {
                //現在シーズンで
                bool isSeasonNow = ArenaBattle.ArenaManager.IsArenaSeason();
                if (!isSeasonNow)
                {
                    msg = string.Format(Localization.Get("ArenaSeasonOFFMassage"));
					TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MapPortalSeasonOFF);
                }
            }
        }
        else
        {
            int lv = CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp);
            bool isSeasonNow = ArenaBattle.ArenaManager.IsArenaSeason();

            // Server messages cover three of the four level/season cases; level 8 or more during a
            // season leaves msg empty, which lets the tap through. Each off-season result asks
            // Tapjoy for placement content, so every such tap or CheckArenaMsg call requests it
            // again.
            if (8 > lv && !isSeasonNow)
            {
                //レベルシーズンOFF
                msg = DApiReceiverData.masterArenaInfoMessage.noLevelSeasonOff;
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MapPortalSeasonOFF);
            }
            else if (8 <= lv && !isSeasonNow)
            {
                //待機
                msg = DApiReceiverData.masterArenaInfoMessage.seasonOffMessage;
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MapPortalSeasonOFF);
            }
            else if (8 > lv && isSeasonNow)
            {
                //レベルが足りない
                msg = DApiReceiverData.masterArenaInfoMessage.noLevelMessage;
            }
        }
        return msg;
    }

    /// <summary>
    /// Balloon condition: level at least 8 and an arena season in progress; the current player and
    /// isOpen are checked by SetCanAlert, not here.
    /// </summary>
    public static bool CheckArenaForUpdate()
    {
        //レベルが足りない
        if (8 > CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))
            return false;

        //アリーナが行われているかシーズンで有るか
        if (!ArenaBattle.ArenaManager.IsArenaSeason())
            return false;

        return true;
    }

    protected override void NyOnMouseDown()
    {
        //意味のないクリック
        if (CurrentPlayer.IsPlayer() && !TutorialController.InTutorialNow())
        {
            //アドリブの為、暫定処理
            bool flag = true;
            // Same press-tint rule as the guild: no tint while editing paths or when another
            // object is selected and MObjectUnlockState is false.
            if (StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT)
            { flag = false; }
            else if (goSelectedObject != gameObject && goSelectedObject != null && !MObjectUnlockState())
            { flag = false; }

            if (flag)
            {
                var sr = gameObject.transform.parent.transform.gameObject.GetComponentInChildren<SpriteRenderer>();
                sr.color = ButtonBase.pushColor;
            }
        }
        base.NyOnMouseDown();
    }

    protected override void NyOnMouseUp()
    {
        // Taps wait for map objects to load. A message longer than one character is shown instead
        // of entering the arena; otherwise the label is cleared and the tap goes to the base
        // class.
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
            return;

        string txt = CheckArena();
        if (txt.Length > 1)
        {
            _alertMsg.gameObject.SetActive(true);
            _alertMsg.text = txt;
            AlertMsgPlay();
        }
        else
        {
            _alertMsg.text = string.Empty;
            base.NyOnMouseUp();
        }
    }

    protected override void ForcingOnMouseUp()
    {
        Debug.Log("MapPortal ForcingOnMouseUp");
        var sr = gameObject.transform.parent.transform.gameObject.GetComponentInChildren<SpriteRenderer>();
        sr.color = ButtonBase.normalColor;
    }

    private void ChangeAlertMsgScale(Vector3 scale)
    {
        var x = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initAlertMsgScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
        var y = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initAlertMsgScale.x);
        var reslut = ObjectCollider.CalLinearfunction(x, y);
        float num = reslut.slope * scale.x + reslut.intercept;
        _alertMsg.transform.localScale = new Vector3(num, num, num);
    }

    private void mainCameraPitchOutEvent(Vector3 scale)
    {
        CanAlertScaleChange(scale);
        ChangeAlertMsgScale(scale);
    }

    public void CheckArenaMsg()
    {
        // Shows the same message as a tap without forwarding anything.
        string txt = CheckArena();
        if (txt.Length > 1)
        {
            _alertMsg.gameObject.SetActive(true);
            _alertMsg.text = txt;
            AlertMsgPlay();
        }
    }
}
