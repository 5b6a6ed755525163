/*
 * Drives the guild building on the map: it scales its alert balloon and message label with camera
 * zoom, refreshes the balloon icon every few frames from GuildManager flags, and on tap either
 * shows a level-requirement message or passes the tap to ObjectCollider. Awake records the initial
 * scales that every later rescale starts from and subscribes to the static camera pitch-out event,
 * which OnDestroy removes. CheckClan and CheckClanForUpdate are static and read shared
 * DApiReceiverData and GuildManager state, so they need no instance.
 */
using UnityEngine;
using DinosaurLib;

public class MapGuild : ObjectCollider
{
    [SerializeField]
    private UISprite _goCanAlertSprite;

    [SerializeField]
    private UILabel _alertMsg;

    public GameObject goCanAlert;

    /// <summary>
    /// Captured once in Awake, before any rescale, so each zoom change scales from the authored
    /// size instead of compounding.
    /// </summary>
    private Vector3 initAlertMsgScale; 
    private Vector3 initCanAlertScale;

    /// <summary>
    /// Update runs SetCanAlert on the fourth frame and then every third frame: the counter reaches
    /// 3, fires, resets to 0 and is incremented straight to 1.
    /// </summary>
    private const int UpdateTiming = 3;
    private int updateCounter;

	// Use this for initialization
    protected virtual void Awake()
	{
        // The label stays hidden until NyOnMouseUp or CheckClanMsg has text to show.
        _alertMsg.gameObject.SetActive(false);

        initCanAlertScale = new Vector3(goCanAlert.transform.localScale.x, goCanAlert.transform.localScale.y, goCanAlert.transform.localScale.z);
        initAlertMsgScale = new Vector3(_alertMsg.transform.localScale.x, _alertMsg.transform.localScale.y, _alertMsg.transform.localScale.z);

        if (Camera.main != null)
        {
            CanAlertScaleChange(Camera.main.transform.localScale);
            ChangeAlertMsgScale(Camera.main.transform.localScale);
        }
        // The event is static, so OnDestroy must remove this handler or the event keeps calling
        // into the destroyed component.
        StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;
	}

    [SerializeField]
    private UISprite effectSprite;

	private void Start()
	{
        // Start and OnEnable both refresh the effect, so it matches guild membership whenever the
        // object reappears.
        UpdateEffect();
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

    private void OnEnable()
    {
        UpdateEffect();
    }

    public override void MSetStatus(ObjectCollider.State state)
    {
        //意味のないクリック
        if (!CurrentPlayer.IsPlayer())
            return;
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
    }

    public override void Init( ref MapObjectData data )
    {
        // Registers the parent object as the shared map guild reference and starts with the
        // balloon hidden until SetCanAlert finds something to show.
        GameObjectList.mapGuild = gameObject.transform.parent.gameObject;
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
        // The two points pair the minimum zoom size with the initial x scale times min/max, and
        // the maximum zoom size with the initial x scale; e.g. min 2, max 4, initial 1 gives (2,
        // 0.5) and (4, 1). The resulting slope and intercept are applied to the camera's x scale
        // and used on all three axes.
        var x = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initCanAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
        var y = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initCanAlertScale.x);
        var reslut = ObjectCollider.CalLinearfunction(x, y);
        float zoomScale = reslut.slope * scale.x + reslut.intercept;
        goCanAlert.transform.localScale = new Vector3(zoomScale, zoomScale, zoomScale);
    }

    public enum CanAlertType
    {
        NONE = 0,
        TREASURE = 1,
        TREASURE_EVENT = 2,
        CLAN = 3,
        MAIL = 4,
    }

    private void SetCanAlert()
    {
        // Non-players always get NONE, which hides the balloon; TREASURE_EVENT uses the same
        // sprite as CLAN.
        var flg = CanAlertType.NONE;
        if (CurrentPlayer.IsPlayer())
            flg = CheckClanForUpdate();

        if (flg == CanAlertType.CLAN)
        {
            _goCanAlertSprite.spriteName = "Icon_Sim_Main_Balloon8";
            goCanAlert.active = true;
        }
        else if (flg == CanAlertType.MAIL)
        {
            _goCanAlertSprite.spriteName = "Icon_Sim_Main_Balloon9";
            goCanAlert.active = true;
        }
        else if (flg == CanAlertType.TREASURE)
        {
            _goCanAlertSprite.spriteName = "Icon_Sim_Main_Balloon10";
            goCanAlert.active = true;
        }
        else if (flg == CanAlertType.TREASURE_EVENT)
        {
            _goCanAlertSprite.spriteName = "Icon_Sim_Main_Balloon8";
            goCanAlert.active = true;
        }
        else
            goCanAlert.active = false;
    }

    public static string CheckClan()
    {
        var msg = string.Empty;

        //意味のないクリック
        if (!CurrentPlayer.IsPlayer())
            return string.Empty;

        // An empty string means the guild is available; otherwise the localized text is formatted
        // with the required level.
        if (DApiReceiverData.masterGuildMinLv > CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))
            msg = string.Format(Localization.Get("GuildLevelText"), DApiReceiverData.masterGuildMinLv);

        return msg;
    }

    public static CanAlertType CheckClanForUpdate()
    {
        // The first matching flag wins, in the order treasure, treasure event, mail, clan; a
        // player below the guild minimum level gets NONE whatever the flags. The current-player
        // check is done by SetCanAlert, not here.
        var flg = CanAlertType.NONE;

        if (DApiReceiverData.masterGuildMinLv > CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))
            flg = CanAlertType.NONE;
        else if (GuildManager.canOpenTreasureFlg)
            flg = CanAlertType.TREASURE;
        else if (GuildManager.treasureEventFlg)
            flg = CanAlertType.TREASURE_EVENT;
        else if (GuildManager.newFriendMessageFlg)
            flg = CanAlertType.MAIL;
        else if (GuildManager.newTimeLineMessageFlg)
            flg = CanAlertType.CLAN;

        return flg;
    }

    protected override void NyOnMouseDown()
    {
        //意味のないクリック
        if (CurrentPlayer.IsPlayer() && !TutorialController.InTutorialNow())
        {
            //アドリブの為、暫定処理
            bool showPressTint = true;
            // Press tint is skipped while editing paths, or when a different object is selected
            // and MObjectUnlockState is false; base handling runs in every case.
            if (StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT)
            { showPressTint = false; }
            else if (goSelectedObject != gameObject && goSelectedObject != null && !MObjectUnlockState())
            { showPressTint = false; }

            if (showPressTint)
            {
                var sr = gameObject.transform.parent.transform.gameObject.GetComponentInChildren<SpriteRenderer>();
                sr.color = ButtonBase.pushColor;
            }
        }
        base.NyOnMouseDown();
    }

    protected override void NyOnMouseUp()
    {
        // Taps are ignored until map objects finish loading. A message longer than one character
        // is shown instead of opening the guild, and the tap is then not forwarded to the base
        // class.
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
            return;

        string txt = CheckClan();
        if (txt.Length > 1)
        {
            _alertMsg.gameObject.SetActive(true);
            _alertMsg.text = txt;
            AlertMsgPlay();
            return;
        }

        base.NyOnMouseUp();
    }

    protected override void ForcingOnMouseUp()
    {
        Debug.Log("MapGuild ForcingOnMouseUp");
        // Resets the tint from NyOnMouseDown on the first SpriteRenderer under the parent.
        var sr = gameObject.transform.parent.transform.gameObject.GetComponentInChildren<SpriteRenderer>();
        sr.color = ButtonBase.normalColor;
    }

    private void ChangeAlertMsgScale(Vector3 scale)
    {
        var x = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initAlertMsgScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
        var y = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initAlertMsgScale.x);
        var reslut = ObjectCollider.CalLinearfunction(x, y);
        float zoomScale = reslut.slope * scale.x + reslut.intercept;
        _alertMsg.transform.localScale = new Vector3(zoomScale, zoomScale, zoomScale);
    }

    private void mainCameraPitchOutEvent(Vector3 scale)
    {
        CanAlertScaleChange(scale);
        ChangeAlertMsgScale(scale);
    }

    public void CheckClanMsg()
    {
        // Same message display as a tap, without forwarding anything to the base class.
        string txt = CheckClan();
        if (txt.Length > 1)
        {
            _alertMsg.gameObject.SetActive(true);
            _alertMsg.text = txt;
            AlertMsgPlay();
        }
    }

    private void UpdateEffect()
    {
        // The effect is shown only when GuildManager reports a nonzero guild id.
        if (GuildManager.GetGuildId() != 0)
            effectSprite.gameObject.SetActive(true);
        else
            effectSprite.gameObject.SetActive(false);
    }
}
