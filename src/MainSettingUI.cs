/*
 * Runs the settings screen: Start adjusts the UI root, adds a status panel, fills the labels,
 * enables the top-left anchor one frame later, and shrinks the help frame while hiding the prepaid
 * button. Init, called by the opener, stores and hides the previous screen's root and wires the
 * category tab to ChangeTab, which swaps the three menu panels and can open the device-change
 * dialogs once. Button names arrive as strings, with digits trimmed from both ends. Close, the
 * back key and the shop path each reactivate or pass on the stored root and destroy this screen;
 * returnTips is subscribed only while the screen is enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using DinosaurLib;

public class MainSettingUI : MonoBehaviour
{
    public const string PFB_PATH = "Prefab/Setting/SettingUI";
    private GameObject _rootObject;
    private const string TOP_LEFT_ANCHOR_PATH = "Camera/AnchorLeftTop";
    private UIAnchor _topLeftAnchor;

    /// <summary>
    /// Passed to PlatformManager.CheckRating when the questionnaire banner is tapped; SetInfo
    /// checks the same name as a separate literal.
    /// </summary>
    public const string QuestionnaireEventName = "TanabataEvent";

    private const string STATUS_BAR_PATH = "Camera/StatusBg";

    [SerializeField]
    public UILabel _titleLabel;

    //ギフト
    public UISprite _gift;
    //ハチーチャトーク
    public UISprite _hatitat;
    //進化
    public UISprite _evolution;
    //タマゴ
    public UISprite _egg;
    //ブリード
    public UISprite _breed;
    //SE
    public UISprite _se;
    //BGM
    public UISprite _bgm;
    private bool updateFlag = false;


    public GameObject logoutRoot;

    public UILabel _uid;

    // サポート情報
    public UILabel _supportInfo;

    // ログアウト情報
    public UILabel _logoutInfo;
    /// <summary>
    /// Assigned in Awake to the most recently awakened screen.
    /// </summary>
    public static MainSettingUI instance = null;

    /// <summary>
    /// Set when the logout-finished dialog is confirmed, so any later pause event also quits the
    /// app.
    /// </summary>
    bool    applicationQuit = false;
    


    [SerializeField]
    UILabel                             _underInfo ;

    [SerializeField]
    UILabel                             _userName;



    private const string REVIEW_METHOD_NAME = "ReviewAction";

    [SerializeField]
	public UISprite						_questionnaireBanner;

    void Awake()
    {
        // Cameraオブジェクトの場所が決まっているのでFindで探している
        GameObject go = transform.Find(TOP_LEFT_ANCHOR_PATH).gameObject;
        _topLeftAnchor = go.GetComponent<UIAnchor>();
        instance = this;
		// The banner stays hidden until SetInfo learns whether the questionnaire can be shown.
		_questionnaireBanner.gameObject.SetActive(false);
    }

    void Update()
    {
        AndroidBackButton();
    }

    void Destory()
    {
        instance = null;
    }


    public void SetPlayerSettings(string settingName, bool on)
    {
        switch (settingName)
        {

            case "Gift":
                // Each case copies the stored option into the cached notification data as 1 or 0,
                // e.g. GIFT_NOTIFICATION_ENABLED true gives gift = 1.
                DApiReceiverData.playerData.playerNotification.gift = Option.GetOption(Option.OPTION_TYPE.GIFT_NOTIFICATION_ENABLED) ? 1 : 0;
                break;

            case "Explore":

                DApiReceiverData.playerData.playerNotification.explore = Option.GetOption(Option.OPTION_TYPE.EXPLORE_NOTIFICATION_ENABLED) ? 1 : 0;

                break;
            case "Eggs":

                DApiReceiverData.playerData.playerNotification.eggs = Option.GetOption(Option.OPTION_TYPE.EGGS_NOTIFICATION_ENABLED) ? 1 : 0;

                break;
            case "Habitats":


                DApiReceiverData.playerData.playerNotification.habitats = Option.GetOption(Option.OPTION_TYPE.HABITATS_NOTIFICATION_ENABLED) ? 1 : 0;

                break;
            case "Breed":

                DApiReceiverData.playerData.playerNotification.breed = Option.GetOption(Option.OPTION_TYPE.BREED_NOTIFICATION_ENABLED) ? 1 : 0;

                break;

            //BGM設定

            case "Music":
                //On/Off
                AudioSource bgmObjectAudio = GameObject.Find("BGMObject").GetComponent<AudioSource>();
                // BGM is muted by setting mute on the AudioSource of the object named BGMObject
                // whenever the BGM option is off; the SE case changes nothing here.
                bgmObjectAudio.mute = !( Option.GetOption( Option.OPTION_TYPE.BGM_ENABLED ) );

                break;
            case "SE":

                break;
            default:
                DebugPlayMode.LogError("Can't find Settings");
                break;
        }
    }

    private void OnReviseEnd()
    {
        StartCoroutine(AnchorOn());
    }

    void Start()
    {
        // Init must already have run, because AddStatusPanel passes the stored root; Start is
        // deferred to the first frame, so an Init call right after instantiation comes first.
        CameraRevise.Revise(GetComponent<UIRoot>());

        AddStatusPanel();
        SetInfo();

        // リビルド後にアンカーをアクティブ
        OnReviseEnd();


        ResizeHelpFrame();

        _textScrollView.SetReference(this);
    }

    private void ResizeHelpFrame()
    {
        // 課金ボタン非表示対応に伴い変更
        _helpFrame.height = 121;
        // Re-anchors the frame after its height changes, so anchored children follow the new size.
        _helpFrame.ResetAndUpdateAnchors();

        _prepaidButton.SetActive(false);
    }

    private void ReturnTips( AccountManager.ActionRetureKind kind ) {

		// Shown whenever AccountManager raises returnTips while this screen is enabled; its OK
		// leads to ReturnTipsGo.
		SetOKDinalog( 
			Dialog.ICON_TYPE.Cancel,
            Localization.Get("ReturnTipsNetworkTitle"),
            Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo ) ;
	}



	void ReturnTipsGo() {

		TipsGUI.CreateTipsGui();

		// Removes the whole settings hierarchy after the tips screen is created.
		Destroy( gameObject.transform.root.gameObject ) ;
	}


	void SetOKDinalog(
		Dialog.ICON_TYPE type,
		string title, string ward, bool fireworks = false, Action action = null )
	{

		// A one-button alert is positioned under this screen and initialised with the Exclamation
		// icon and ReturnTipsGo as its OK action.
		GameObject		OkDialog = Instantiate( Resources.Load( "Prefab/AlertDialog/AlertBt1Dialog") ) as GameObject ;

		Dialog.SetDialogPostion( OkDialog, gameObject.transform );

		OkDialog.GetComponent<AlertBt1Dialog>().Initalize( Dialog.ICON_TYPE.Exclamation, title, ward
			, Dialog.Page_Kind.MAIN, ReturnTipsGo, true, "OK") ;

	}

	void OnDisable()
	{
		// Paired with the += in OnEnable, so repeated enable cycles never stack handlers.
		AccountManager.returnTips -= ReturnTips;
	}


    IEnumerator AnchorOn()
    {
        // Waiting one frame lets the camera adjustment finish before the anchor is turned on.
        yield return null;
        _topLeftAnchor.enabled = true;
    }

    void SetInfo()
    {
        _userName.text = DApiReceiverData.playerData.playerName;
        // "#,0" adds group separators, e.g. id 1234567 shows as "1,234,567" under a comma-grouping
        // culture.
        _uid.text = string.Format("{0:#,0}", AccountManager.GetStoragePlayerId());
        _supportInfo.text = string.Format(Localization.Get("OptionSupportText"));
        _logoutInfo.text = string.Format(Localization.Get("OptionLoguoutText1"), Util.GetOsString());
        _underInfo.text = Localization.Get("SettingNoEggUnderDescription");
		_questionnaireBanner.spriteName = DinosaurLib.Util.SetImageLanguage("Btn_Sim_Stn_QuestionnaireBanner");
		if (PlatformManager.ApptentiveCanShowInteractionForEventchar("TanabataEvent"))
		{
			_questionnaireBanner.gameObject.SetActive(true);
		}
    }

    private void AddStatusPanel()
    {
        GameObject statusPanelRoot = transform.Find(STATUS_BAR_PATH).gameObject;

        GameObject statusPanel = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
        // The panel is put under StatusBg with an identity local transform; its callback routes
        // shop requests to MakeShopPage.
        statusPanel.transform.parent = statusPanelRoot.transform;
        statusPanel.transform.localPosition = new Vector3(0, 0, 0);
        statusPanel.transform.localRotation = Quaternion.identity;
        statusPanel.transform.localScale = new Vector3(1, 1, 1);

        StatusPanel script = statusPanel.GetComponent<StatusPanel>();
        script.Initalize(_rootObject, CallBackShop);
    }

    void OnEnable()
    {
        StartCoroutine(DisableNowLoading());
        _topLeftAnchor.enabled = true;
        // Subscribed while the screen is enabled and removed in OnDisable.
        AccountManager.returnTips += ReturnTips;
    }

    public void Init( GameObject root, SettingCategoryTab.TAB catetab, bool initDialogOpen = false )
    {
        _rootObject = root;
        // Consumed once by ChangeTab when the DeviceChange tab is selected.
        _initDialogOpen = initDialogOpen ;
        tab.Initalize( catetab, ChangeTab ) ;

        // The previous screen is hidden while settings is open; Close and the shop path hand it
        // back.
        _rootObject.SetActive(false);
        _topLeftAnchor.enabled = true;
    }

    [SerializeField]
    GameObject[]            _otherBgGameObjects ;
    /// <summary>
    /// Called when a device transfer completes, to hide the configured banner objects.
    /// </summary>
    public void HideOtherBg()
    {
        foreach( GameObject go in _otherBgGameObjects )
        {
            go.SetActive( false ) ;
        }
    }


    IEnumerator DisableNowLoading()
    {
        yield return StartCoroutine(NowLoading.DisableNowLoading(0));
    }

    public void ButtonMessageReceiver(String buttonName)
    {
        char[] temp = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        // Digits are trimmed from both ends, so "Close2" and "1TermsBtn" still match; a name made
        // only of digits trims to empty and reaches the default case.
        switch (buttonName.Trim(temp))
        {
            case "Close":
                StartCoroutine(Close());
                break;

            case "CustomerSupportBtn":
                MoveReviewPage();
                break;

            case "HowToBtn":
                OpenHelpPage();
                break;

            case "LogoutBtn":
                OpenLogout();
                break;

			case "QuestionnaireBanner":
				OpenQuestionnaire();
				break;

            

			case "Back":
                // Closes the text viewer opened by the terms, privacy or prepaid buttons.
                _textScrollView.Hide();
                _textScrollViewContainer.SetActive(false);
                break;

			case "TermsBtn":
				_textScrollViewContainer.SetActive(true);
                _textScrollView.Show(TextScrollView.TextType.TermsOfContract);
				break;

			case "PrivacyBtn":
				_textScrollViewContainer.SetActive(true);
                _textScrollView.Show(TextScrollView.TextType.PrivacyPolicy);
				break;

            case "PrepaidBtn":
            	_textScrollViewContainer.SetActive( true ) ;
                _textScrollView.Show(TextScrollView.TextType.PrepaidVirtualCurrency);
                break;

            case "PrivacyTextButton":
            	_textScrollViewContainer.SetActive( true ) ;
                _textScrollView.Show(TextScrollView.TextType.PrivacyPolicy);
                break;

            default:
                DebugPlayMode.LogError("ERROR: MainSettingUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

    IEnumerator Close()
    {
        // The loading overlay is shown before the stored root is reactivated and this screen is
        // destroyed.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
        _rootObject.SetActive(true);
        Destroy(gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

	void OpenQuestionnaire()
	{
		// The player id is read from PlayerPrefs under "SAVE_PLAYER_ID".
		PlatformManager.CheckRating(PlayerPrefs.GetInt("SAVE_PLAYER_ID"), QuestionnaireEventName);
	}

    void MoveReviewPage()
    {
        DinosaurLib.Util.SendMail();
    }

	private void OpenLogout()
	{
		GameObject LogoutOkDialog = Instantiate(Resources.Load("Prefab/AlertDialog/LogoutDialog")) as GameObject;

		Dialog.SetDialogPostion(LogoutOkDialog, transform);

		LogoutOkDialog.GetComponent<LogoutDialog>().Initalize();
	}

    /// <summary>
    /// Public entry for the logout flow; the alert's OK runs OnLogoutFinish.
    /// </summary>
    public void SetLogoutFinishDialog(String title,String word)
    {
    	GameObject		LogoutNotifyOkDialog = Instantiate( Resources.Load( "Prefab/AlertDialog/AlertBt1Dialog") ) as GameObject ;

    	Dialog.SetDialogPostion( LogoutNotifyOkDialog, transform );

    	LogoutNotifyOkDialog.GetComponent<AlertBt1Dialog>().Initalize( Dialog.ICON_TYPE.Exclamation, title, word
    		, Dialog.Page_Kind.BATTLE, OnLogoutFinish, true, "OK") ;
    }




    void OnLogoutFinish() {

        // The flag is set before quitting so OnApplicationPause keeps quitting on any later pause
        // event.
        applicationQuit = true ;

        Application.Quit();
    }


    void OnApplicationPause( bool isPause ) {
        
        if( applicationQuit ) {
            Application.Quit();
        }
    }


    IEnumerator MakeShopPage( SortUI.VALUE_ATTRIBUTE sort )
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));

        GameObject go = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        // The stored root is handed to the shop so it can restore that screen, and this settings
        // screen is then destroyed.
        go.GetComponent<ShopGUI>().Init( CategoryTab.TAB.VALUES,
            sort, _rootObject.gameObject, false);

        Destroy(gameObject);
    }

    void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
    {
        StartCoroutine(MakeShopPage(sort));
    }

    protected void AndroidBackButton()
    {
        // Escape triggers it on Android, and Backspace in the Windows or macOS editor.
        if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
            ((Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) || Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor))
        {
            if (TutorialController.InTutorialNow()) return;
            // Ignored during the tutorial or while any Dialog is open under this screen, so the
            // back key closes dialogs before the screen.
            if (gameObject.GetComponentInChildren<Dialog>() != null) return;
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
            StartCoroutine(Close());
        }
    }

    [SerializeField]
    GameObject              _textScrollViewContainer ;
    [SerializeField]
    TextScrollView          _textScrollView;


    [SerializeField]
    UIWidget                _helpFrame;
    [SerializeField]
    GameObject              _prepaidButton;

    public SettingCategoryTab                   tab;
    public GameObject                           _tabItem_setting;
    public GameObject                           _tabItem_help;
    public GameObject                           _tabItem_deviceChange;



    public enum OpenMenuItem : int {
        Setting = 0,
        Help,
        DeviceChange,
    }

    OpenMenuItem    openMenuItem ;

    bool            _initDialogOpen = false ;

    void ChangeTab() {

		// Each tab case sets the panel, title and bottom description from localisation keys.
		UILabel underInfo = _underInfo ;

		switch( SettingCategoryTab.selectTab ) {
			case SettingCategoryTab.TAB.Setting :

				OpenMenu( OpenMenuItem.Setting );

				_titleLabel.text = Localization.Get("SettingTitleSetting") ;

                underInfo.text = Localization.Get("SettingSettingUnderDescription") ;
			break ;

			case SettingCategoryTab.TAB.Help :

				OpenMenu( OpenMenuItem.Help );

				_titleLabel.text = Localization.Get("SettingTitleHelp") ;

				underInfo.text = Localization.Get("SettingHelpUnderDescription") ;
			break ;

			case SettingCategoryTab.TAB.DeviceChange :

				OpenMenu( OpenMenuItem.DeviceChange );

				_titleLabel.text = Localization.Get("SettingTitleDeviceChange") ;

				underInfo.text = Localization.Get("SettingDeviceChangeUnderDescription") ;

				// Opens a DeviceChangeLayer with a DeviceChangeIssueDialog over it and marks
				// dialogs busy; clearing the flag stops later tab switches from opening them
				// again.
				if( _initDialogOpen ) {

					GameObject		go = Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeLayer" ) ) as GameObject ;
					Dialog.SetDialogPostion( go, gameObject.transform ) ;

			        DeviceChangeLayer		layer = go.GetComponent<DeviceChangeLayer>() ;
					layer.Initalize() ;

					Dialog.SetBusy( true );



					GameObject      DeviceChangeNoticeDialog = Instantiate(Resources.Load("Prefab/Setting/DeviceChangeIssueDialog")) as GameObject;

			        Dialog.SetDialogPostion(DeviceChangeNoticeDialog, gameObject.transform);

			        DeviceChangeIssueDialog  dialog = DeviceChangeNoticeDialog.GetComponent<DeviceChangeIssueDialog >();
			        dialog.Initalize( gameObject, layer, Dialog.Page_Kind.SETTING );


			        _initDialogOpen = false ;
				}

			break;
		}

    }

    /// <summary>
    /// Records the choice and leaves only the matching panel active.
    /// </summary>
    public void OpenMenu( OpenMenuItem menuItem = OpenMenuItem.Setting ) {

    	openMenuItem = menuItem ;

        switch( menuItem ) {
        	case OpenMenuItem.Setting :
				_tabItem_setting.SetActive( true ) ;
				_tabItem_help.SetActive( false ) ;
				_tabItem_deviceChange.SetActive( false ) ;
				break ;

        	case OpenMenuItem.Help :
                _tabItem_setting.SetActive( false ) ;
                _tabItem_help.SetActive( true ) ;
                _tabItem_deviceChange.SetActive( false ) ;
                break ;

        	case OpenMenuItem.DeviceChange :
                _tabItem_setting.SetActive( false ) ;
                _tabItem_help.SetActive( false ) ;
                _tabItem_deviceChange.SetActive( true ) ;
				break ;
        }
    }


	void OpenHelpPage()
	{
		// The help page lives under ddhelp/ on the game's help path.
		var		url = DinosaurLib.Setting.DINOSAUR_API_GAME_HELP_PATH + "ddhelp/" ;

		// The web view is created once under this object and reused on later opens; the three
		// callbacks only log.
		if (webViewObject == null)
		{
			webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();

			webViewObject.transform.parent = this.gameObject.transform ;

			webViewObject.Init(
				// call back
				(string msg) => {
					Debug.Log(string.Format("CallFromJS[{0}]", msg));
				}
				// transparent
				, false
				// UA
				, string.Empty
				// err callback
				, (string msg) => {
					Debug.Log(string.Format("CallOnError[{0}]", msg));
				}
				// ld callback
				, (string msg) => {
					Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
				}
				, true
			);
		}

		webViewObject.LoadURL(url);
		// The bottom margin is a quarter of the screen height using integer division, e.g. 333 on
		// a 1334-pixel-tall screen.
		webViewObject.SetMargins( 5, 120, 5, Screen.height / 4 );

		webViewObject.SetVisibility(true);

		DebugPlayMode.Log("OpenHelpPage Begin");
	}

    /// <summary>
    /// Null until the help page is first opened.
    /// </summary>
    WebViewObject               webViewObject;

    

	[SerializeField]
	private WebViewManager		_webViewManager;
}
