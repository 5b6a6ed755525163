/*
 * Shows a help page in an embedded web view that slides into view on a button press and hides
 * again on close or on any click inside the page. Awake creates the web view on the hidden inner
 * object and loads a page chosen by device language. Initialize starts a coroutine that sets up
 * the anchor camera, slide tween and title sprite before raising the init flag. Button messages
 * drive SlideIn and SlideOut, which stagger loading-screen, inner-object and browser visibility
 * with timed coroutines. Update keeps the inner object hidden while a tutorial runs.
 */
using System.Collections;
using DinosaurLib;
using UnityEngine;

/// <summary>
/// お知らせダイアログ
/// </summary>
public class AnnouncementGuildDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Dialog/HelpPageDialog";

    // 外部スプライト名
    private const string SPRITE_NAME_BG_IMAGE = "BackGround";
    private const string SPRITE_NAME_BTN_IMAGE = "Btn_AnnouncementGuild";
    private const string SPRITE_NAME_TITLE_IMAGE = "Bg_Title";
    private const string SPRITE_NAME_CLOSE_IMAGE = "Btn_Crose";

    // スライドイン・アウト開始位置定義
    private const float SLIDE_START = 0f; // 表示時はここからスタート
    private const float SLIDE_END = 0f; // 表示時の終わり位置

    public static System.Threading.Semaphore _pool;

    /// <summary>
    /// ダイアログスライドイン用アニメーション
    /// </summary>
    public TweenPosition slideDialog;

    // ダイアログスライドインスタート位置
    private float slideStart;

    // ダイアログスライドイン終了位置
    private float slideEnd;

    [SerializeField]
    private GameObject _inner;           /**< 非表示用画像 */
    [SerializeField]
    private GameObject _slides;           /**< スライドボタン置き場 */
    
    // 外部スプライト
    [SerializeField]
    private UISprite _bg;  //背景
    [SerializeField]
    private UISprite _btn; // ボタン画像
    [SerializeField]
    private UISprite _back; // バックボタン画像
    [SerializeField]
    private UISprite _title; // タイトル画像
    [SerializeField]
    private UISprite _slide; // アコーディオン

    /// <summary>
    /// Set by SlideIn and cleared by SlideOut; it only stops the open buttons from starting a
    /// second slide-in.
    /// </summary>
    bool isOpen;
    bool isInitFinish;

    private const int UpdateTiming = 3;

    // アップデートのカウント
    private int updateCounter;

    private string url;

    private WebViewObject webViewObject;

    private bool depthSet = false;

    // スライドイン時の遅延表示コルーチン
    private Coroutine delayDialogCoroutine;
    private Coroutine delayBrowserCoroutine;
    /// <summary>
    /// The web view is added to _inner, so it is only seen while that object is active; the page is
    /// loaded here once and reloaded on every slide-out.
    /// </summary>
    void Awake()
    {
        _inner.SetActive(false);
        _slides.SetActive(true);
        SetPupUpAni(false);

        webViewObject = _inner.AddComponent<WebViewObject>();
        // Messages posted from page script arrive here; "clicked" comes from the listener injected
        // in DelayBrowser and hides only the browser, leaving the dialog and isOpen unchanged.
        webViewObject.Init((msg) => {
            if (msg == "clicked")
            {
                webViewObject.SetVisibility(false);
                return;
            }
}, false, string.Empty);

        // Japanese devices get one page and every other language gets the second.
        if (Util.GetLanguage() == Util.Language.Japanese)
        {
            url = "http://wiki.example/?page_id=45"; //日本語
        }
        else
        {
            url = "http://wiki.example/?page_id=499"; //英語
        }

        webViewObject.LoadURL(url);

       // The second margin argument is one eighth of the screen width, e.g. 135 pixels on a
       // 1080-wide screen; the other three margins are 0.
       webViewObject.SetMargins(0, Screen.width / 8, 0, 0);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        _pool = new System.Threading.Semaphore( 1,1 );

        StartCoroutine(Init());
    }

    /// <summary>
    /// ロード画面を終了させる
    /// </summary>
    /// <returns></returns>
    private IEnumerator DisableNowLoading()
    {
        yield return StartCoroutine(NowLoading.DisableNowLoading());
    }

    /// <summary>
    /// 初期化コルーチン
    /// </summary>
    /// <returns>The init.</returns>
    private IEnumerator Init()
    {
        // 1フレーム待機
        yield return null;

        SetAnchorCamera();

        // 1フレーム待機
        yield return null;

        var lang = PlatformManager.GetLocalLanguageCode();

        // ダイアログ部分初期化
        InitDialog();

        // トゥイーンアニメ初期化
        InitTween();

        _title.spriteName = Util.SetImageLanguage(SPRITE_NAME_TITLE_IMAGE);

        // 各パーツの初期設定を行った後に初期化完了フラグをセット
        isInitFinish = true;
    }

    /// <summary>
    /// ダイアログ初期化
    /// </summary>
    private void InitDialog()
    {
        slideStart = SLIDE_START;
        slideEnd = SLIDE_END;

        var localPos = this.transform.localPosition;
        localPos.x = slideStart;

        // localPosition returns a Vector3 copy, so the edited value must be assigned back or the
        // move is lost.
        this.transform.localPosition = localPos;
    }

    /// <summary>
    /// トゥイーンアニメ初期化
    /// </summary>
    private void InitTween()
    {
        // Reads the position InitDialog just wrote, so InitDialog must run first; from keeps that
        // x and to takes slideEnd, and with both constants at 0 the two x values are equal.
        var from = this.transform.localPosition;
        var to = this.transform.localPosition;

        to.x = slideEnd;

        this.slideDialog.from = from;
        this.slideDialog.to = to;
    }

    /// <summary>
    /// AnchorのCamera切替処理
    /// </summary>
    protected void SetAnchorCamera(Page_Kind pagekind = Page_Kind.MAIN)
    {
        // Every child panel gets a fixed starting render queue of 3510 and its depth raised by
        // one, and this happens on each call, so repeated calls keep raising depth.
        var pChildList = base.gameObject.GetComponentsInChildren<UIPanel>();
        foreach(var child in pChildList)
        {
            child.renderQueue = UIPanel.RenderQueue.StartAt;
            child.startingRenderQueue = 3510;
            child.depth++;
        }

        this._pageKind = pagekind;
        // depthSet limits the anchor camera assignment and the ActionManager.Finish call to the
        // first call; the camera comes from the parent object's Camera component.
        if (!depthSet)
        {
            depthSet = true;
            this._anchor.uiCamera = this.transform.parent.GetComponent<Camera>();
            this._anchor.enabled = true;
            // アクションを終了させる
            ActionManager.Finish();
        }
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        // The check runs once the counter reaches 3: the counter goes 0→1→2→3 over three frames,
        // the fourth frame checks and resets it to 0 and increments it to 1, so checks fall on
        // frames 4, 7, 10 and so on.
        if (updateCounter >= UpdateTiming)
        {
            // 初期化終了後、チュートリアルのチェックを始める
            if (isInitFinish)
            {
                if(TutorialController.InTutorialNow())
                {
                    // Only the inner object is hidden; isOpen stays true, so the open buttons
                    // remain ignored until SlideOut runs.
                    if(_inner.activeSelf == true)
                    {
                        _inner.SetActive(false);
                    }
                }
            }

            updateCounter = 0;
        }
        updateCounter ++;
    }

    /// <summary>
    /// ダイアログを閉じるときはここ
    /// </summary>
    protected void CloseDialog(bool playSE = true)
    {
        // ActionManager.Finish runs whether or not the sound plays.
        if(playSE)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.CLOSE_BUTTON);
        }
        // ダイアログ終了を通達してからアクションを終了させる
        ActionManager.Finish();
    }

    /// <summary>
    /// 終了時処理
    /// </summary>
    protected void OnDestroy()
    {
    }

    private IEnumerator DelayEnableLoading(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(NowLoading.EnableNowLoading());
    }

    private IEnumerator DelayDisableLoading(float waitTime, float speed = 0f)
    {
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(NowLoading.DisableNowLoading());
    }
    
    private IEnumerator DelayBrowser(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        webViewObject.SetVisibility(true);
        // A click listener is added that calls back 'clicked'. It is injected when
        // the browser is shown, 0.5 s after the inner view becomes active.
        webViewObject.EvaluateJS(
                "window.addEventListener('click', function() {" +
                "   Unity.call('clicked');" +
                "}, false);");
    }
    private IEnumerator DelayDialog(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        _inner.SetActive(true);
    }

    /// <summary>
    /// The browser is hidden at once, the inner object goes inactive after the wait, and the page
    /// is reloaded so the next slide-in starts from the start address again.
    /// </summary>
    private IEnumerator DelayDisableDialog(float waitTime)
    {
        webViewObject.SetVisibility(false);
        yield return new WaitForSeconds(waitTime);
        _inner.SetActive(false);

        webViewObject.LoadURL(url);
    }

    /// <summary>
    /// ダイアログスライドイン
    /// </summary>
    void SlideIn()
    {
        // Timeline from this call: loading screen on at 0 s, inner object active and loading
        // screen off at 1.0 s, browser shown with its click listener at 1.5 s.
        StartCoroutine(NowLoading.EnableNowLoading());          // ローディングを何らかの形で表示する
        isOpen = true;
        // The coroutine handles are kept so SlideOut can cancel whichever of these has not fired
        // yet.
        delayDialogCoroutine = StartCoroutine(DelayDialog(1.0f));

        // ←スライドブラウザ表示を呼び出す
        MainGUI.SlideInAnnouncementGuildDialog();

        // ロード画面の終了処理
        StartCoroutine(DelayDisableLoading(1.0f));

        delayBrowserCoroutine = StartCoroutine(DelayBrowser(1.5f));
    }

    /// <summary>
    /// ダイアログスライドアウト
    /// </summary>
    public void SlideOut()
    {
        // Stopping both pending coroutines keeps a close within 1.5 s of opening from activating
        // the inner object or showing the browser afterwards.
        if (delayDialogCoroutine != null) StopCoroutine(delayDialogCoroutine);
        if (delayBrowserCoroutine != null) StopCoroutine(delayBrowserCoroutine);
        StartCoroutine(NowLoading.EnableNowLoading( false, 0.3f));            // ローディングを何らかの形で表示する
        isOpen = false;
        // ←スライドブラウザ表示を呼び出す
        MainGUI.SlideOutAnnouncementGuildDialog();

        // ロード画面の終了処理
        StartCoroutine(DelayDisableLoading(1.0f));
        // The 0.5 s wait lets the MainGUI slide-out play before the inner object is deactivated.
        StartCoroutine(DelayDisableDialog(0.5f));
    }

    /// <summary>
    /// ボタンメッセージ受信
    /// </summary>
    /// <param name="val">Value.</param>
    private void ButtonMessageReceiver(string val)
    {
        // 他のページ入場中は行わない
        if (BusyDialog())
        {
            return;
        }

        // Besides the busy check, input is ignored while any main GUI dialog is open or a tutorial
        // runs.
        if (MainGUI.OpenDialog)
        {
            return;
        }

        if(TutorialController.InTutorialNow())
        {
            return;
        }

        switch (val)
        {
            // "SlideBtn" and "GuildSlideButton" both open only when closed, so repeated presses do
            // nothing; "CloseButton" runs SlideOut with no isOpen check.
            case ("SlideBtn"):
                if (isOpen == false)
                {
                    SlideIn();
                }
                break;
            case ("CloseButton"):
                SlideOut();
                break;
            case ("GuildSlideButton"):
                if (isOpen == false)
                {
                    SlideIn();
                }
                break;
        }
    }
}
