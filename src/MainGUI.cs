/*
 * Runs the main game screen's UI: status panel, menu and battle buttons, count badges, the energy
 * and refill readout, and the dialogs and sub-pages opened from it. Awake calls Init, which stores
 * this instance in a static field, resets the static dialog flags and collapses the menu panel;
 * OnEnable then refreshes badges and server checks only when the viewed map is the player's own,
 * while Start builds the status panel and buttons. Update polls CheckStatus every few frames while
 * no dialog is open. Button presses arrive as names in ButtonMessageReceiver, which checks map
 * loading and tutorial state before opening a page. Events hooked in Awake are released in
 * OnDestroy, and those hooked in OnEnable are released in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public partial class MainGUI : MonoBehaviour
{
	public GameObject				_mainPanel;
	/// <summary>
	/// One-shot flag read by OnEnable: when true, the loading-screen fade-out coroutine is skipped,
	/// the input-blocking collider is turned off directly and the flag is cleared.
	/// </summary>
	public bool						loading;

	public GameObject				_tutorialWindow;

	#region[MainPanelOnly]
	
	#region[オプションメニュー関係]
	// エクスペンションボタン
	public GameObject				_expansionButton;
	// ゴールボタン
	public GameObject				_goalsButton;
	// リーグランキング
	public GameObject				_leagueRankingButton;
	// ペットの戦歴
	public GameObject				_battleLogButton;

	public GameObject				_leagueRankingPoint;

	public GameObject				collectionExclamation;
	public UISprite					goalStartArrow;
	public UILabel					goalsRewardNumber;

	/// <summary>
	/// Count badges; setLeagueBadge hides the parent of leagueLogNumber whenever its count is zero
	/// or below.
	/// </summary>
	public UILabel					collectionNumber;
	public UILabel					eggStorageNumber;
	public UILabel					leagueLogNumber;
	public UILabel					menuNumber;
	public UILabel					socialNumber;
	public UILabel					guildExclamation;

	public UISlicedSprite			mapBackground;
	public GameObject				tutorialArrow;

	/// <summary>
	/// Enabled while the main page is covered by the loading screen so taps cannot reach the map,
	/// and disabled again once the page returns.
	/// </summary>
	public BoxCollider				inputCollider;
	/// <summary>
	/// Init records this panel's starting local y in menuMaxY and then moves the panel to y = 0.
	/// </summary>
	public GameObject				menuPanel;
	public GameObject 				closeMenu;

	public UILabel					refillLabel;
	[SerializeField]
	private Tutorial				endTutorial;
	private StatusPanel				_statusPanel;
	public  GameObject				energyArea;

    [SerializeField]
	private Camera					particleCamera;
	[SerializeField]
	private Camera					particleCameraSize1;
	public	Camera					mainGuiCamera;

	[SerializeField]
	private UILabel					goalText;
	[SerializeField]
	private UILabel					socialText;
	[SerializeField]
	private UILabel					breedText;
	[SerializeField]
	private UILabel					AttackText;
	[SerializeField]
	private UILabel					settingText;

	[SerializeField]
	private UILabel					leaguePointText;

	public GameObject               _battleBtnGroup;
	public GameObject[]             _battleIcons;
	public GameObject               _eggStorage;
	public UILabel                  _friendName;
	public UISprite					_energyIcon;
	public UISprite					_timeEIcon;
	public UISprite					_jewelIcon;
	/// <summary>
	/// Enabled two frames after Start by AnchorOn; MenuButtonShow toggles every anchor here except
	/// those named topLeftAnchor and centerAnchor.
	/// </summary>
	public UIAnchor[]				_anchor;
	public GameObject[]				_ArrowBases;

	#endregion

	#endregion

	private const string			PARAM_GOAL_ANIMATOR = "isPlayAnimation";

	/// <summary>
	/// Update runs CheckStatus once the counter reaches 3, resets it to 0 and then increments it,
	/// so the counter reads 1, 2, 3 and the check runs every third frame. While a dialog is open
	/// the counter keeps rising, so the check runs on the first frame after the dialog closes.
	/// </summary>
	private const int UpdateTiming = 3;	// インジケーター表示タイミング更新（frame）
	private int updateCounter;					// インジケーター表示タイミングカウンター

	/// <summary>
	/// Set when a reward transition came from a hatch; CallbackCheckFiveDragonCollectDialog reads
	/// it to decide whether to call MainPlayer.SetHatch.
	/// </summary>
	private bool					delayFiveDragonCollectDialogFlag = false;
	private bool					opneLeagueClassChangeDialogFlag = false;
	

	public static GameObject		_nowChoice						= null;

	/// <summary>
	/// Static, so the flags outlive any one instance; Init resets both to false, and while either
	/// is true Update skips status polling.
	/// </summary>
	public static bool				OpenDialog			{ get; protected set; }
	public static bool				OpenSlideDialog		{ get; protected set; }
	public const string				MAIN_BUTTON_PATH				= "Prefab/MainPage/Button/";
	public const string				MAIN_DIALOG_PATH				= "Prefab/Dialog/old/";
	public const string				MAIN_ALERT_DIALOG_PATH			= "Prefab/AlertDialog/old/";

	public const int				ANCHOR_DEPTH					= 2;

	/// <summary>
	/// OnEnable passes only the first entry, -68, to SetTutorialLocation.
	/// </summary>
	private readonly int[]			TUTORIAL_Y = new int[] {-68, -332, -300};

	private const float				MAIN_PANEL_SPEED				= 20.0f;
	private const float				AMBIENT_WIND_TIME				= 30.0f;
	private const float				AMBIENT_BIRD1_TIME				= 15.0f;
	private const float				AMBIENT_BIRD2_TIME				= 35.0f;
	private const float				AMBIENT_BIRD3_TIME				= 20.0f;
	private const float				AMBIENT_START_TIME				= 0.0f;
	
	/// <summary>
	/// Set in Init and cleared in OnDestroy only when it still points at this object, so a newer
	/// instance is not wiped by an older one being destroyed.
	/// </summary>
	private static MainGUI			_mainGUI					= null;
	/// <summary>
	/// Static value reset to ANCHOR_DEPTH in every Init, so depth left over from an earlier screen
	/// does not carry over.
	/// </summary>
	private static int				_anchorDepth						= ANCHOR_DEPTH;
	private Vector2					_screenSize						= Vector2.zero;

	public const string             KEY_ALERT_DEVICECHANGE_SHOW     = "KEY_ALERT_DEVICECHANGE_SHOW";
	public const string				ARIAL_BLACK_FONT64_PATH			= "Atlas/Font/ArialBlackFont64";
	public const string				ARIAL_BLACK_FONT32_PATH			= "Atlas/Font/ArialBlackFont32";
	/// <summary>
	/// Loaded from PlayerPrefs in Awake; PlayerPrefs.GetInt returns 0 when the key has never been
	/// saved.
	/// </summary>
	private int						isAlertDeviceChangeShowFlag		= 0;
	private float					alertDeviceChangeShowDelay		= 0;
	private const float				ALERT_DEVICE_CHANGE_SHOW_DELAY	= 0.5f;			// 機種変更案内ダイアログ表示時に入るディレイ時間

	private bool 					isRightIconFlag					= false;		// ダウンロードリワードのアイコンポジションが右側に表示されているか？　true:右側　false:左側

	private DApiAccess				daCommon;										// 共通処理
	private DApiAccess				daCheckCanOpenTreasure;							// 宝箱開放チェック
	private DApiAccess				daCheckNewTimeLineMessage;						//	タイムラインの新規メッセージの有無のチェック
	private DApiAccess				daCheckNewFriendMessage;						//	新規フレンドメッセージの有無のチェック



	private const string            GoalArrowReward	= "Btn_Sim_Main_GoaslArrowReward";
	/// <summary>
	/// Init picks Start when the active goal list has entries and Reward when it is empty.
	/// </summary>
	private GoalStartIcon			_goalStartIconKind = GoalStartIcon.Start;

	private float					menuMaxY						= 0.0f;
	private const float				JACKPOT_MOTION_TIME				= 2.0f;		// ジャックポットモーションにかける時間(秒)
	private bool					mainGuiOnceActionFlag			= false;

	private bool					leagueLoaded;
	private int						_balance;
	private GiftReceiveData			_leagueGift;
	private GiftReceiveData			_inviteGift;
	private static Dictionary<string, int>	ggu;

	public void SetDelayFiveDragonCollectDialogFlag(bool b)
	{
		delayFiveDragonCollectDialogFlag = b;
	}

	public bool GetDelayFiveDragonCollectDialogFlag()
	{
		return delayFiveDragonCollectDialogFlag;
	}

	/// <summary>
	/// Acts only when the hatch flag is set; the flag is left as it is after the call.
	/// </summary>
	public void CallbackCheckFiveDragonCollectDialog()
	{
		if (delayFiveDragonCollectDialogFlag)
		{
			MainPlayer.SetHatch(true);
		}
	}
	
	void Awake()
	{
		Debug.Log("MainGUI Awake");
		// Init runs before any event is hooked, and it reads menuPanel and the goal list, so those
		// must be ready by Awake.
		Init();
		AccountManager.sendTransactionEvent += RecieveSendTransactionData;

		_tutorialWindow.GetComponent<Tutorial>().onTapTutorial	+= OnTapTutorial;
		endTutorial.onTapTutorial								+= OnTapTutorial;
		endTutorial.gameObject.SetActive(false);

		particleCameraSize1.enabled = false;
		_jewelIcon.enabled = false;

		// A count of 0 clears the league log badge text and hides the badge.
		setLeagueBadge(0);
		energyArea.gameObject.SetActive(false);
		// A saved value of 0, or no saved value at all, gives 0.
		isAlertDeviceChangeShowFlag		= PlayerPrefs.GetInt(KEY_ALERT_DEVICECHANGE_SHOW);
	}
	
	void Update()
	{
        // Status is only refreshed when no dialog or slide dialog is open and the frame counter
        // has reached UpdateTiming.
        if(!OpenDialog && !OpenSlideDialog && updateCounter >= UpdateTiming){
    		CheckStatus();
    		updateCounter = 0;
        }
        updateCounter++;
	}

	/// <summary>
	/// Exactly one of the three icons is shown. At full energy the energy icon and a plain label
	/// appear; otherwise the clock icon and a countdown. For example, 125 seconds left gives min 2
	/// and sec 5, which are formatted into the localized MainRefill text.
	/// </summary>
	void SetRemainTime()
	{
		if(MainEnergy.IsEnergyMax()) {
			_timeEIcon.enabled = false;
			_energyIcon.enabled = true;
			_jewelIcon.enabled = false;
			refillLabel.text = Localization.Get("MainEnergy");
		} else {
			_timeEIcon.enabled = true;
			_energyIcon.enabled = false;
			_jewelIcon.enabled = false;

			int totalSeconds = MainEnergy.GetRemainTime() ;
			int min = totalSeconds / 60 ;
			int sec = totalSeconds % 60 ;
			refillLabel.text = string.Format(Localization.Get("MainRefill"), min, sec);
		}
	}

	/// <summary>
	/// Shows the jewel icon with a "+N Jewel" label, defaulting to +1, and then plays the
	/// energy-area tween.
	/// </summary>
	void SetMovieEndJewelGet(int jewel=1){
		_jewelIcon.enabled = true;
		_timeEIcon.enabled = false;
		_energyIcon.enabled = false;
		refillLabel.text = string.Format("+{0}Jewel", jewel);
		EnergyAnimation();
	}

	void OnEnable()
	{
		Debug.Log("MainGUI OnEnable");

		_screenSize = CameraRevise.GetGameScreenSize();
		AccountManager.returnTips += ReturnTips;

		// Owner-only work (goal badges, counts, league and treasure checks, message checks, goal
		// timers) runs only in the else branch; a visited friend's map only gets its expansion and
		// goal controls hidden.
		if (!CurrentPlayer.IsPlayer())
		{
			_expansionButton.SetActive(false);
			_goalsButton.SetActive(false);
			_tutorialWindow.SetActive(false);
			tutorialArrow.gameObject.SetActive(false);
			goalStartArrow.enabled = false;
		} else {
			_tutorialWindow.SetActive(false);
			tutorialArrow.gameObject.SetActive(false);
			GoalsDirector.SetActiveGoalList();
			CheckGoalsExclamation();
			SetCollectionNumber();
			SetEggStorageNumber();
			SetMenuNumber();
			SetSocialNumber();
			SetLeaguePoint();
			LeagueEntryCheck(); // リーグ参加チェック
			CheckCanOpenTreasure();  // 宝箱開放チェック
			CheckTreasureEventInSession();	// セッション宝箱取得チェック
			CheckNewTimeLineMessage();		// タイムライン上の新規メッセージ有無チェック
			CheckNewFriendMessage();		// 新規フレンドメッセージの有無のチェック
			GoalsDirector.ResetTermCheckTime();		// ゴールチェック時刻の更新
			GoalsDirector.SetMainGuiGoalCheckFlag(true);		// メインゲームフレグ更新許可
			CheckStatus();
		}

        // When loading is set, another flow owns the loading screen, so only the input collider is
        // reset here.
        if(!loading){
			StartCoroutine(MainPageEnabled(true));
		}else{
			loading = false;
			InputCollider(false);
		}
		AmbientSound();
		SetTutorialLocation(TUTORIAL_Y[0]);
		TapjoyPlacementManager._callbackCurrencyBalance += CurrencyBalance;
		TapjoyPlacementManager._callbackSpendCurrency	+= SpendCurrency;

		// The balance is requested only on Android, and only after map objects have finished
		// loading.
		if(StageDirectorWithServer.makeMapObjectLoadEnd && Application.platform == RuntimePlatform.Android){
			TapjoyUnity.Tapjoy.GetCurrencyBalance();
		}
		StartCoroutine(AutoStarterPack());
	}


	/// <summary>
	/// Rewinds the tween before playing it forward, so a second call restarts the animation from
	/// the beginning instead of resuming it.
	/// </summary>
	private void EnergyAnimation()
	{
		UITweener ut =  energyArea.GetComponent<UITweener>();


		ut.gameObject.SetActive(true);
		ut.ResetToBeginning();
		ut.PlayForward();

	}




	/// <summary>
	/// Keeps only the reward-goal entries whose goal is in state 1 to 3. Each entry's id indexes
	/// the goal-state array as a 1-based position, and an id larger than the array is dropped.
	/// Example: hatchGoal {2,0,4} with entry ids 1, 2, 3 and 5 keeps only id 1 (state 2); id 2
	/// (state 0) and id 3 (state 4) are skipped, and id 5 is past the end of the array. An empty
	/// result is stored as null, not as an empty list.
	/// </summary>
	void DeleteRewardGoalInfo()
	{
		if(DApiReceiverData.playerData.hatchGoalInfo != null)
		{
			List<RewardGoalInfo> newHatchGoalInfo = new List<RewardGoalInfo>();
			int count;
			int goalState;
			for(int i = 0; i < DApiReceiverData.playerData.hatchGoalInfo.Count; i++)
			{
				count = DApiReceiverData.playerData.hatchGoalInfo[i].id;
				if(count <= DApiReceiverData.playerData.hatchGoal.Length)
				{
					goalState = DApiReceiverData.playerData.hatchGoal[count - 1];
					if(goalState == 0 || goalState >= 4)
					{
						continue;
					}
					newHatchGoalInfo.Add(DApiReceiverData.playerData.hatchGoalInfo[i]);
				}
			}

			if(0 < newHatchGoalInfo.Count)
			{
				DApiReceiverData.playerData.hatchGoalInfo = newHatchGoalInfo;
			}
			else
			{
				DApiReceiverData.playerData.hatchGoalInfo = null;
			}
		}

		// Same filter for the breeding speed-up goals, checked against breedingSpeedUpGoal.
		if(DApiReceiverData.playerData.brGoalInfo != null)
		{
			List<RewardGoalInfo> newBrGoalInfo = new List<RewardGoalInfo>();
			int count;
			int goalState;
			for(int i = 0; i < DApiReceiverData.playerData.brGoalInfo.Count; i++)
			{
				count = DApiReceiverData.playerData.brGoalInfo[i].id;
				if(count <= DApiReceiverData.playerData.breedingSpeedUpGoal.Length)
				{
					goalState = DApiReceiverData.playerData.breedingSpeedUpGoal[count - 1];
					if(goalState == 0 || goalState >= 4)
					{
						continue;
					}
					newBrGoalInfo.Add(DApiReceiverData.playerData.brGoalInfo[i]);
				}
			}
			if(0 < newBrGoalInfo.Count)
			{
				DApiReceiverData.playerData.brGoalInfo = newBrGoalInfo;
			}
			else
			{
				DApiReceiverData.playerData.brGoalInfo = null;
			}
		}
	}

	void Start()
	{
		Debug.Log("MainGUI Start");
		// Expects this object's parent to carry the UIRoot that the screen-size correction
		// adjusts.
		CameraRevise.Revise(gameObject.transform.parent.gameObject.GetComponent<UIRoot>());
		//  ステータスパネル
		AddStatusPanel();

		SetAnnounce();

		SetButton();

		StartCoroutine(AnchorOn());

		// The menu anchors stay hidden until MenuButtonTimer sees the map's middle objects loaded.
		MenuButtonShow(false);

		StartCoroutine(MenuButtonTimer());

		FiveRocksSetPlayerData();

		// 起動ダライアログを出せるかリクエスト
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.Simlaunch, true, null);
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.Movie, false, null);
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.OfferWall, false, null);

		ArenaLocalNotification();
	}

	/// <summary>
	/// Releases the callbacks hooked in OnEnable so that repeated enables do not subscribe the same
	/// handlers twice.
	/// </summary>
	private void OnDisable(){
		TapjoyPlacementManager._callbackCurrencyBalance	-= CurrencyBalance;
		TapjoyPlacementManager._callbackSpendCurrency	-= SpendCurrency;
		AccountManager.returnTips						-= ReturnTips;
	}

	void MenuButtonShow(bool b)
	{
		foreach(UIAnchor a in _anchor)
		{
			if(a.name == "topLeftAnchor" || a.name == "centerAnchor")
			{
				continue;
			}
			a.gameObject.SetActive(b);
		}

	}

	/// <summary>
	/// Waits two frames before enabling the anchors, so they are positioned after the first layout
	/// passes.
	/// </summary>
	IEnumerator AnchorOn()
	{
		yield return null;
		yield return null;
		if(_anchor != null)
		{
			foreach(UIAnchor a in _anchor)
			{
				a.enabled = true;
			}
		}
	}

	/// <summary>
	/// Polls the map-load flag every 0.1 seconds, then shows the menu anchors and starts
	/// NonSelectObject again.
	/// </summary>
	IEnumerator MenuButtonTimer()
	{
		yield return null;
		while(!StageDirectorWithServer.makeMapMiddleObjectLoadEnd)
		{
			yield return new WaitForSeconds(0.1f);
		}
		MenuButtonShow(true);
		StartCoroutine(NonSelectObject());
	}

	/// <summary>
	/// Needs a child named topLeftAnchor. The local position, rotation and scale are reset after
	/// parenting so the panel sits at the anchor's origin at scale 1. The panel is given this
	/// object and the shop callback.
	/// </summary>
	void AddStatusPanel()
	{
		GameObject topLeftAnchor = gameObject.transform.Find("topLeftAnchor").gameObject;
		GameObject box;

		box = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
		box.transform.parent = topLeftAnchor.transform;
		box.transform.localPosition = new Vector3(0f, 0f, 0f);
		box.transform.localRotation = Quaternion.identity;
		box.transform.localScale = new Vector3(1f, 1f, 1f);
		_statusPanel = box.GetComponent<StatusPanel>();
		_statusPanel.Initalize(gameObject, CallBackShop);
	}

	void OnDestroy()
	{
		if(_mainGUI == this)
		{
			_mainGUI = null;
		}
		AccountManager.sendTransactionEvent -= RecieveSendTransactionData;
		_tutorialWindow.GetComponent<Tutorial>().onTapTutorial -= OnTapTutorial;
		endTutorial.onTapTutorial -= OnTapTutorial;

	}

	/// <summary>
	/// Reached from Awake. Besides resetting static state, it sets the goal arrow, fetches friend
	/// data only when none is cached yet, and starts loading the collections.
	/// </summary>
	void Init()
	{
		_anchorDepth		= ANCHOR_DEPTH;
		OpenDialog			= false;
		OpenSlideDialog		= false;

		InputDirector.boTwoTouchEnable = true; // ２指入力有効化

		_mainGUI			= this;

		StartCoroutine(NonSelectObject());

		menuMaxY                			= menuPanel.transform.localPosition.y;
		Vector3 v							= menuPanel.transform.localPosition;
		v.y									= 0;
		menuPanel.transform.localPosition	= v;
		if (GoalsDirector.activeGoalList.Count > 0) {
			goalStartArrow.enabled = true;
			_goalStartIconKind = GoalStartIcon.Start;
		} else {
			goalStartArrow.enabled = false;
			_goalStartIconKind = GoalStartIcon.Reward;
		}

		if (DApiReceiverData.playerFriendDatas == null) {
			StartCoroutine(GetFriendDateFromDinosaurAPI());
		}
		StartCoroutine(SetDinosaurCollections());
	}

	void RankingButtonSetActive(bool b)
	{
		_leagueRankingButton.SetActive(b);
	}

	/// <summary>
	/// On the player's own map the ranking button is turned on only from level 8 and is left as it
	/// is below that; on a friend's map the battle, goal, storage, ranking and battle-log controls
	/// are hidden and the friend's name is shown.
	/// </summary>
	void SetButton()
	{
		if (CurrentPlayer.IsPlayer())
		{
			_battleBtnGroup.SetActive(true);
			_goalsButton.SetActive(true);
			_eggStorage.SetActive(true);
			_friendName.gameObject.SetActive(false);
			if (8 <= CalcPlayerLv.CalcLv())
				RankingButtonSetActive(true);
		}else{
			_battleBtnGroup.SetActive(false);
			_goalsButton.SetActive(false);
			_eggStorage.SetActive(false);
			_friendName.gameObject.SetActive(true);
			RankingButtonSetActive(false);
			_battleLogButton.SetActive(false);
			_friendName.text = DApiReceiverData.friendPlayerData.playerName;
		}

		goalText.text	= Localization.Get("MainGoals");
		socialText.text	= Localization.Get ("MainSocial");
		breedText.text	= Localization.Get("MainBreedBtn");
		AttackText.text	= Localization.Get("MainAttckBtn");
		settingText.text= Localization.Get("MainSetting");
	}
	

	/// <summary>
	/// The kind argument is not read. When the root object is inactive it is destroyed at once with
	/// no dialog; otherwise an OK dialog opens and its callback, ReturnTipsGo, builds the tips
	/// screen and then destroys the root.
	/// </summary>
	void ReturnTips(AccountManager.ActionRetureKind kind)
	{
		if(!transform.root.gameObject.activeSelf){
			Destroy(transform.root.gameObject);
			return;
		}

		SetOKDinalog(Dialog.ICON_TYPE.Cancel,Localization.Get("ReturnTipsNetworkTitle"),Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo);
	}

	void ReturnTipsGo(){
		TipsGUI.CreateTipsGui();
		Destroy(transform.root.gameObject);
	}

	void PlayerDataSendErrorReturnTips()
	{
		ReturnTips(AccountManager.ActionRetureKind.Error);
	}
	
	/// <summary>
	/// The badge is the label's grandparent object. It is shown with "!" and animated when the
	/// exclamation applies, and hidden with its animation stopped only when it is currently active.
	/// </summary>
	public void CheckGoalsExclamation()
	{
		bool active = goalsRewardNumber.transform.parent.parent.gameObject.activeSelf;
		if (GoalsDirector.ExclamationAppear()) {
			if(!active){
				goalsRewardNumber.transform.parent.parent.gameObject.SetActive(true);
			}
			goalsRewardNumber.text = "!";
			GoalsRewardNumberAnimation(true);
		}else{
			if (active) {
				GoalsRewardNumberAnimation(false);
				goalsRewardNumber.transform.parent.parent.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A positive reward count takes priority over the exclamation mark: the count is shown without
	/// animation. At zero it falls back to CheckGoalsExclamation. Returns the count.
	/// </summary>
	private int SetGoalRewardNumber()
	{
		GoalsDirector.SetRewardNumber();
		if(GoalsDirector.rewardNumber > 0){
			goalsRewardNumber.transform.parent.parent.gameObject.SetActive(true);
			goalsRewardNumber.text = GoalsDirector.rewardNumber.ToString();
			GoalsRewardNumberAnimation(false);
		}else{
			CheckGoalsExclamation();
		}

		return GoalsDirector.rewardNumber;
	}


	/// <summary>
	/// Waits for the loading overlay to be hidden before input is allowed through to the page
	/// again.
	/// </summary>
	public IEnumerator MainPageEnabled(bool dateCollectionReward = false)
	{
		yield return StartCoroutine(NowLoading.DisableNowLoading(0f));
		InputCollider(false);
	}

	/// <summary>
	/// Blocks input first, then shows the loading overlay, and then waits a further 0.3 seconds
	/// before the caller builds its page.
	/// </summary>
	public IEnumerator MainPageDisabled()
	{
		InputCollider(true);
		yield return StartCoroutine(NowLoading.EnableNowLoading());
		yield return new WaitForSeconds(0.3f);
	}

	public IEnumerator MainPageDisabledTips()
	{
		InputCollider(true);
		yield return StartCoroutine(NowLoading.EnableNowLoading(true,0.1f));
	}

	void InputCollider(bool active)
	{
		inputCollider.enabled = active;
	}
	
	/// <summary>
	/// Opens the collection page on its reward tab; a hatch source also sets the flag that
	/// CallbackCheckFiveDragonCollectDialog reads later.
	/// </summary>
	public void CallBackRewardTransitionDialog(bool isHatch){
		StartCoroutine(MakeCollectionPage(CollectionCategoryTab.TAB.REWARD));
		if(isHatch){
			delayFiveDragonCollectDialogFlag = true;
		}

	}

	/// <summary>
	/// Does nothing until map objects are loaded. The main page is covered before the collection
	/// prefab is created, and the root object is handed to CollectionGUI.
	/// </summary>
	IEnumerator MakeCollectionPage(CollectionCategoryTab.TAB catetab)
	{
		if(!StageDirectorWithServer.makeMapObjectLoadEnd){
			yield break;
		}
		yield return StartCoroutine(MainPageDisabled());
		GameObject box = Instantiate(Resources.Load("Prefab/Collection/Collection")) as GameObject;
		box.transform.localPosition = Vector3.zero;
		box.transform.localRotation = Quaternion.identity;
		box.transform.localScale    = Vector3.one;
		box.GetComponent<CollectionGUI>().Init(catetab, gameObject.transform.root.gameObject);
	}

	void MakeDialog(string dialogName)
	{
		switch(dialogName)
		{
		case "goal":
			if(!CheckTutorial(Button_Kind.GOAL)){
				return;
			}
			break;
		}
	}

	/// <summary>
	/// Buttons the message receiver.
	/// </summary>
	/// <param name="buttonName">Button name.</param>
	public void ButtonMessageReceiver(string buttonName)
	{
		// Every button is ignored until map objects have finished loading. Most cases then must
		// pass CheckTutorial for their own button kind before anything opens.
		if(!StageDirectorWithServer.makeMapObjectLoadEnd){
			return;
		}
		switch(buttonName)
		{
		case "coin":
		case "jewel":
		case "food":
			// The currency and food buttons do nothing on a friend's map.
			if (!CurrentPlayer.IsPlayer())
				return;
			if(!CheckTutorial(Button_Kind.VALUE)){
				return;
			}
			SelectValueButton(buttonName);
			break;
		case "Collection":
			if(!CheckTutorial(Button_Kind.COLLECTION)){
				return;
			}
			// Collection also needs the map object unlock state to pass.
			if(!ObjectCollider.MObjectUnlockState()){
				return;
			}
			StartCoroutine(MakeCollectionPage(CollectionCategoryTab.TAB.COLLECTION));
			break;
		case "goal":
			if(!CheckTutorial(Button_Kind.GOAL)){
				return;
			}
			// Any selected map object is cancelled before the goal page opens.
			StageDirectorWithServer.MCancelObject();
			StartCoroutine(SetGoalPage());
			break;
		case "manage":
			if(!CheckTutorial(Button_Kind.MANAGE)){
				return;
			}
			StartCoroutine(SetManagePage());
			break;
		case "attack":
			if(!CheckTutorial(Button_Kind.ATTACK)){
				return;
			}
			StartCoroutine(SetAdventurePage());
			break;
		case "guild":
			if(!CheckTutorial(Button_Kind.GUILD)){
				return;
			}
			StartCoroutine(SetGuildPage());
			break;
		case "storage":
			if(!CheckTutorial(Button_Kind.STORAGE)){
				return;
			}
			StartCoroutine(SetEggStorege());
			break;
		case "breed":
		case "explore":
		case "make foods":
			if(!ObjectCollider.MObjectUnlockState()){
				return;
			}
			MakeDialog(buttonName);
			break;
		case "breedFromMainGui":
			if(!CheckTutorial(Button_Kind.BREED)){
				return;
			}
			StartCoroutine(BreedFromMainGui(BreedingCave.OpenMode.Normal, SortUI.DINOSAUR_ATTRIBUTE.FIRE, 0));
			break;
		// Expand, menuButton and spin open without a tutorial check.
		case "Expand":
			StageDirectorWithServer.MCancelObject();
			GoShopPage(CategoryTab.TAB.EXPAND, SortUI.DINOSAUR_ATTRIBUTE.NO);
			break;
		case "Setting":
			if(!CheckTutorial(Button_Kind.SETTING)){
				return;
			}
			StartCoroutine(SetSettingPage(SettingCategoryTab.TAB.Setting));
			break;
		case "social":
			if(!CheckTutorial(Button_Kind.SOCIAL)){
				return;
			}

            StartCoroutine(SetSocialPage(SocialCategoryTab.TAB.FrinedList));
			break;
		case "menuButton":
			StartCoroutine(MenuButton());
			break;
		case "leagueRanking":
			if(!CheckTutorial(Button_Kind.LEAGUE_RANKING)){
				return;
			}
			StageDirectorWithServer.MCancelObject();	
			SetLeagueRankingDialog();
			break;
		case "battleLog":
			if(!CheckTutorial(Button_Kind.LEAGUE_LOG)){
				return;
			}

			SetLeagueLogDialog();
			break;
		case "spin":
			SetSpinDialog();
			break;

		// Logs an error for any button name not handled above.
		default:
			DebugPlayMode.LogError("ERROR: MainGUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}


	public void setLeagueBadge(int number){
		if(number <= 0)
		{
			leagueLogNumber.text = string.Empty;
			leagueLogNumber.transform.parent.gameObject.SetActive(false);
		} else {
			leagueLogNumber.text = number.ToString();
			leagueLogNumber.transform.parent.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Every dialog opener below calls SetOpenDialog before creating its prefab from Resources and
	/// positioning it with SetDialogPostion.
	/// </summary>
	public void SetGoalRewardDialog(MasterGoal mg)
	{
		SetOpenDialog();
		
		GameObject box			= Instantiate(Resources.Load ("Prefab/Dialog/GoalRewardDialog")) as GameObject;
		SetDialogPostion(box);
		box.GetComponent<GoalRewardDialog>().Initalize(mg, null);
	}

	public void SetAppearDialog()
	{
		SetOpenDialog();
		
		GameObject box		= Instantiate (Resources.Load ("Prefab/Dialog/AppearDialog")) as GameObject;
		SetDialogPostion(box);
		ActionManager.Start();
		box.GetComponent<AppearDialog>().Initialize();
	}

	/// <summary>
	/// Only attribute 4 creates a dialog. It shows data.count in the appear dialog, then adds that
	/// value to the stored egg list, creating the list if it is null, and refreshes the storage
	/// badge.
	/// </summary>
	public void SetGiftDialog(GiftReceiveData data) {
		SetOpenDialog();
		switch(data.attribute) {
		case 4:
			GameObject box		= Instantiate (Resources.Load ("Prefab/Dialog/AppearDialog")) as GameObject;
			SetDialogPostion(box);
			ActionManager.Start();
			box.GetComponent<AppearDialog>().Initialize(data.count, AppearDialog.View_Kind.GIFT);
			if (DApiReceiverData.playerData.havingStorageEggs == null) {
				DApiReceiverData.playerData.havingStorageEggs					= new System.Collections.Generic.List<int>();
			}

			DApiReceiverData.playerData.havingStorageEggs.Add(data.count);
			SetEggStorageNumber();
			break;
		default:
			break;
		}

	}

	void CallbackOldGiftReceiveDialog() {
		SetMovieEndJewelGet();
	}

	void CallbackGiftReceiveDialog(bool result) {
		if(result) {
			SetGiftMovieDialog();
		}
	}

	public void SetNewFriendRequestDialog() {
		SetOpenDialog();

		GameObject go = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		SetDialogPostion(go);

		go.GetComponent<AlertBt1Dialog>().Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("NewFriendRequestTitle"),
		                                                Localization.Get("NewFriendRequestInfo"), Dialog.Page_Kind.MAIN, CallbackNewFriendRequestDialog, true, "OK");
	}

	public void CallbackNewFriendRequestDialog() {
		FriendUtil.SetNewFriendRequestDialogClose(true);
	}

	public void SetHabitatBuyDialog(int attributeId, bool full)
	{
		SetOpenDialog();
		
		GameObject box = Instantiate(Resources.Load("Prefab/AlertDialog/HabitatBuyDialog")) as GameObject;
		SetDialogPostion(box);
		box.GetComponent<HabitatBuyDialog>().Initalize(attributeId, full);
	}

	/// <summary>
	/// The optional callback is passed as the dialog's last argument, after a null.
	/// </summary>
	public void SetEvolutionTempleBuyDialog(System.Action<bool> callback = null)
	{
		SetOpenDialog();
		GameObject box = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt2Dialog")) as GameObject;
		SetDialogPostion(box);
		AlertBt2Dialog ad = box.GetComponent<AlertBt2Dialog>();
		ad.Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"),
		             Localization.Get("EvolutionTempleBuyNoText"), Dialog.Page_Kind.MAIN, null, callback);
	}


	/// <summary>
	/// Waits JACKPOT_MOTION_TIME (2 seconds) after marking the dialog open, so the jackpot motion
	/// plays before the dialog and its sound appear.
	/// </summary>
	public IEnumerator SetJackPotDialog()
	{
		SetOpenDialog();
		
		yield return new WaitForSeconds(JACKPOT_MOTION_TIME);
		
		GameObject box = Instantiate(Resources.Load("Prefab/Dialog/JackpotDialog")) as GameObject;
		SetDialogPostion(box);
		box.GetComponent<JackpotDialog>().Initalize();

		SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
	}

	public void SetLvUpDialog(int level)
	{
		SetOpenDialog();
		
		GameObject box = Instantiate(Resources.Load("Prefab/Dialog/AreaLevelUpDialog")) as GameObject;
		SetDialogPostion(box);
		AreaLevelUpDialog AD = box.GetComponent<AreaLevelUpDialog>();
		AD.SetParticleCamera(particleCamera);
		
		// The new level is reported to the ad and attribution services before the dialog
		// initializes.
		TapjoyUnity.Tapjoy.SetUserLevel(level);
		AppsFlyerManager.TrackLevelEvent(level);

		box.GetComponent<AreaLevelUpDialog>().SetCloseCallBack(CloseLvUpDialog);
		AD.Initalize(level, AreaLevelUpDialog.Kind.LvUp, AreaLevelUpDialog.Kind.LvUp, true);
		
		GoalsDirector.ExclamationAppear();
	}

	void CloseLvUpDialog()
	{
		DestroyFireWork();

		// At levels 5, 6 and 7 closing the dialog also offers the first expand condition from the
		// master data.
		if(CalcPlayerLv.CalcLv() == 5 || CalcPlayerLv.CalcLv() == 6 || CalcPlayerLv.CalcLv() == 7)
		{
			ExpandCondition condition = DApiReceiverData.masterExpands.expandConditions[0];
			SetMakeUnlockExpandDialog(condition);
		}

		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.Lvup, true, null);

		// Re-enables goal checking on the main screen once the level-up dialog has closed.
		GoalsDirector.SetMainGuiGoalCheckFlag(true);
	}

	public void DestroyFireWork()
	{
		StartCoroutine(DestroyFireWorkMain());
	}

	/// <summary>
	/// Removes the fireworks on the next frame and again after one second, which also clears any
	/// fireworks created in between.
	/// </summary>
	IEnumerator DestroyFireWorkMain()
	{
		yield return null;
		DelFireWork();
		yield return new WaitForSeconds(1f);
		DelFireWork();
	}
}
