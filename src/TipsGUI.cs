/*
 * Runs the loading screen that brings the game from launch to its main map, moving a progress bar
 * through fixed stages while server data loads. Start and StartMain settle a single live instance
 * and call Init, and the ReceiveData coroutine checks the network and the API version, downloads
 * master data and logs in. The login result then branches into a returning-player transfer
 * (TransferData), a new-player registration (FirstPlay, then PlayerRegister and InitData) or a
 * terms dialog, and each branch ends in MakeMap, which builds the map objects. Update moves the
 * bar toward fPercent and starts FinishProgress at 100%, which removes this screen. Static flags
 * such as dbError, init, transactionDataLoad and tokenSend carry state across instances and scene
 * reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CielaSpike;
using DinosaurLib;
using UnityEngine;

public class TipsGUI : MonoBehaviour
{
	public UILabel tips;
	public UILabel loading;
	public UILabel connecting;
	public UILabel tenLabelConnect;
	public UILabel tenLabelLoad;
	public UILabel playerId;
	public UIProgressBar progressBar;

	/// <summary>
	/// The current instance. StartMain replaces it, OnDestroy clears it only if it still points at
	/// this object, and CreateTipsGui resets it before a scene reload.
	/// </summary>
	private static TipsGUI tipsGUI = null;
	/// <summary>
	/// Set to true by Init and back to false by MakeMap or InitData once player data is complete.
	/// </summary>
	public static bool transactionDataLoad = true;
	/// <summary>
	/// Set by every failing server callback. While it is true, every DBErrorStop call blocks its
	/// coroutine.
	/// </summary>
	public static bool dbError = false;
	/// <summary>
	/// Guards StartMain so the first-run setup and Init run once until CreateTipsGui resets it.
	/// </summary>
	public static bool init = false;
	/// <summary>
	/// Makes SendToken send the push token at most once while the static stays set.
	/// </summary>
	static bool tokenSend = false;

	public static DinosaurLib.DinosaurApiVersion apiVersion = null;

	/// <summary>
	/// Makes the iPhone X splash in Start appear only once, because the static value survives new
	/// instances.
	/// </summary>
	private static bool iPhoneXSplashShow = false;

	/// <summary>
	/// Bar targets in percent for: end of login (70), end of data transfer (85), resources ready
	/// (99.99) and map built (100). Update snaps straight to the 99.99 stage and treats 100 as the
	/// finish.
	/// </summary>
	public static readonly float[] PROGRESS_PERCENT = new float[] { 70, 85, 99.99f, 100 };
	public static readonly float PROGRESS_INIT_PERCENT = 5;
	/// <summary>
	/// Target progress in percent (0 to 100). progressBar.value is 0 to 1, so every comparison
	/// divides this by 100.
	/// </summary>
	private float fPercent;
	/// <summary>
	/// Seconds accumulated since loading began. It drives the animated dots in SettingLoadIng.
	/// </summary>
	private float waitCount = 0;
	private int transferNo = new int();
	private DinosaurLib.DApiAccess cApiAccess;
	private bool returnPrologue = false;
	/// <summary>
	/// Set as FinishProgress begins, which stops Update from starting it again on later frames
	/// while the bar stays at 1.
	/// </summary>
	private bool finishProgress = false;
	private TipsGUI.InitMode mode;
	/// <summary>
	/// Gate for the optional-update wait in ReceiveData. ContinuePlay or a non-update button in
	/// UpdateAlertButtonAction sets it.
	/// </summary>
	public bool play = false;
	public GameObject newGame;
	public GameObject newPlayArea;
	public GameObject loadingArea;
	/// <summary>
	/// True when FirstPlayMusic has started its own clip, so MakeMap switches back to the map BGM
	/// through SoundManager.
	/// </summary>
	bool isFirstPlayMusicPlay = false;

	/// <summary>
	/// Filled by the Firebase token callback and read by SendToken.
	/// </summary>
	public static string notificationToken = null;

	public UILabel version;

	public enum InitMode
	{
		INIT_MODE,
		FRIEND_MODE
	}

	/// <summary>
	/// The #,0 format adds group separators, so 1234567 shows as ID:1,234,567 under a
	/// comma-grouping culture.
	/// </summary>
	public const string UID_FORMAT = "ID:{0:#,0}";
	public const string VERSION_FORMAT = "Version  {0}";

	private const string TipsBgPaht = "Prefab/MainPage/TipsBg";
	public const string TIPS_PATH = "Prefab/MainPage/Tips";

	public SsSprite doragon;

	[SerializeField]
	UILabel loadingInfo;
	/// <summary>
	/// Number of localized TipsInfo_N hint keys that MakeMap cycles through (1 to 4).
	/// </summary>
	const int TipsInfoCont = 4;

	/// <summary>
	/// Set by MDataReceiver when an enabled system announcement is shown. ReceiveData then stops so
	/// the game goes no further.
	/// </summary>
	bool sysAnnounceFlag = false;

	private TapjoyUnity.TJPlacement directPlayPlacement;

	[SerializeField]
	UIPanel webViewPanel;
	[SerializeField]
	WebViewObject webViewObj;
	[SerializeField]
	WebViewObject webViewSwitchObj;
	[SerializeField]
	Camera camera;

	/// <summary>
	/// Resets the bar to the first stage (5 / 100 = 0.05), clears the map-load flags and hides the
	/// new-game UI and camera until Start runs.
	/// </summary>
	private void Awake()
	{
		this.progressBar.value = TipsGUI.PROGRESS_INIT_PERCENT / 100f;
		playerId.enabled = false;
		CameraRevise.Revise (GetComponent <UIRoot>());
		StageDirectorWithServer.makeMapObjectLoadEnd = false;
		StageDirectorWithServer.makeMapMiddleObjectLoadEnd = false;
		newGame.SetActive (false);
		newPlayArea.SetActive (false);
		camera.gameObject.SetActive (false);
	}

	/// <summary>
	/// Finds or creates the shared TipsBg object, shows the iPhone X splash for one second the
	/// first time only, then switches to the tips background and begins loading through StartMain.
	/// </summary>
	private IEnumerator Start()
	{
		TapjoyPlacementManager.RequestContent (TapjoyPlacementManager.PlacementTag.LoginGameStart, false, null);
		GameObject obj = GameObject.Find ("TipsBg");
		if (obj == null) {
			obj = Instantiate (Resources.Load (TipsBgPaht)) as GameObject;
			obj.name = "TipsBg";
		}
		TipsBg tipsBg = obj.GetComponent (typeof (TipsBg)) as TipsBg;
		CameraRevise.Revise (GetComponent <UIRoot> ());
		if (IosBinding.IsIPhoneX () && !iPhoneXSplashShow) {
			tipsBg.SetIPhoneXSplash (true);
			yield return new WaitForSeconds (1);
			iPhoneXSplashShow = true;
		}

		tipsBg.SetIPhoneXSplash (false);
		tipsBg.SetBgtips (true);
		camera.gameObject.SetActive (true);
		StartMain ();
		loadingInfo.text = string.Empty;
		IosBinding.ApptentiveInit ();
	}

	/// <summary>
	/// Sets the version label ("Dev " prefix outside production) and takes over the static
	/// instance. Any older instance has its coroutines stopped and its object destroyed. It then
	/// subscribes to the account return event and adds the DApiAccess component that SendToken
	/// later fetches with GetComponent.
	/// </summary>
	private void StartMain()
	{
		DebugPlayMode.BehaviorLog ("[Tips] Start");
		string str = string.Empty;
		if (!Setting.IsProd ()) {
			str = "Dev ";
		}
		version.text = str + string.Format (VERSION_FORMAT, PlatformManager.GetAppVersion ());
		playerId.enabled = false;
		if (tipsGUI == null)
			tipsGUI = this;
		else {
			tipsGUI.StopAllCoroutines ();
			GameObject go = tipsGUI.gameObject;
			tipsGUI = this;
			Destroy (go);
		}
		DataDelete();
		DinosaurLib.DApiReceiverData.MapObjectInit();
		AccountManager.returnTips += ReturnTips;
		this.cApiAccess = base.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		// First play is detected by the missing saved player id: the dragon animation is hidden
		// and the first-play track plays. Otherwise the saved id and the map BGM are shown.
		if (!TipsGUI.init) {
			if (CheckFirstPlay ()) {
				doragon.gameObject.SetActive (false);
				FirstPlayMusic ();
			} else {
				playerId.enabled = true;
				playerId.text = string.Format (UID_FORMAT, PlayerPrefs.GetInt ("SAVE_PLAYER_ID"));
				SoundManager.PlayBGM (SoundManager.MUSIC_TYPE.SIM_MAP);
			}
			Firebase.Messaging.FirebaseMessaging.TokenReceived += registrationSucceededEvent;
			Init (TipsGUI.InitMode.INIT_MODE);
			TipsGUI.init = true;
		}
	}

	/// <summary>
	/// Restarts loading on this instance after a device change. It resets the bar to 0 and calls
	/// Init again without repeating the singleton or event setup in StartMain.
	/// </summary>
	public void DeviceChangeStartMain()
	{
		loadingArea.SetActive (true);
		doragon.gameObject.SetActive (true);
		playerId.enabled = true;
		playerId.text = string.Format (UID_FORMAT, PlayerPrefs.GetInt ("SAVE_PLAYER_ID"));
		SoundManager.PlayBGM (SoundManager.MUSIC_TYPE.SIM_MAP);
		isFirstPlayMusicPlay = false;
		fPercent = 0;
		progressBar.value = 0;
		Init (TipsGUI.InitMode.INIT_MODE);
	}

	public static TipsGUI GetTipsGUI()
	{
		return TipsGUI.tipsGUI;
	}

	/// <summary>
	/// Eases the bar toward fPercent each frame until FinishProgress takes over, and keeps the
	/// Connecting/Loading label animated.
	/// </summary>
	private void Update()
	{
		if (!this.finishProgress) {
			// The bar only ever moves up. If fPercent drops below it, nothing moves until the next
			// higher target.
			if (this.progressBar.value < this.fPercent / 100f) {
				// At the 99.99 stage the bar jumps straight to the target.
				if (this.fPercent == TipsGUI.PROGRESS_PERCENT [2]) {
					this.progressBar.value = this.fPercent / 100f;
				} else if (this.progressBar.value + Time.deltaTime / 5f <= this.fPercent / 100f) {
					this.progressBar.value += Time.deltaTime / (float)((this.fPercent != 100f) ? 1 : 2);
				} else {
					this.progressBar.value = this.fPercent / 100f;
				}
			}
			else if (this.progressBar.value == 1f)
			{
				// Reached once the bar sits exactly at 1 (fPercent 100). finishProgress, set
				// inside FinishProgress, keeps this from firing again.
				base.StartCoroutine(this.FinishProgress());
			}
			SettingLoadIng ();
		}
	}

	/// <summary>
	/// Shows "Loading" from the 99.99 stage onward and "Connecting" before it. The dot label is
	/// placed at half the text label's width.
	/// </summary>
	private void SettingLoadIng()
	{
		UILabel dotsLabel,textLabel;
		if (fPercent >= PROGRESS_PERCENT [2]) {
			loading.gameObject.SetActive (true);
			connecting.gameObject.SetActive (false);
			loading.text = Localization.Get ("Loading");
			textLabel = loading;
			dotsLabel = tenLabelLoad;
		} else {
			loading.gameObject.SetActive (false);
			connecting.gameObject.SetActive (true);
			connecting.text = Localization.Get ("Connecting");
			textLabel = connecting;
			dotsLabel = tenLabelConnect;
		}
		float x = textLabel.width / 2;
		Vector3 dotsPosition = dotsLabel.gameObject.transform.localPosition;
		dotsLabel.gameObject.transform.localPosition = new Vector3 (x, dotsPosition.y, dotsPosition.z);
		// waitCount*3 mod 3 cycles every second through three thirds: at 0.2 s it gives 0 (one
		// dot), at 0.5 s it gives 1 (two dots), at 0.8 s it gives 2 (three dots).
		waitCount += Time.deltaTime;
		switch ((int)((waitCount * 3) % 3))
		{
		case 0:
			dotsLabel.text = ".";
			break;
		case 1:
			dotsLabel.text = "..";
			break;
		case 2:
			dotsLabel.text = "...";
			break;
		default:
			dotsLabel.text = string.Empty;
			break;
		}
	}

	/// <summary>
	/// Unsubscribes every AccountManager event this object may have added, so the static events do
	/// not call a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		AccountManager.returnTips -= ReturnTips;
		AccountManager.loginEvent -= NormalCheckReciver;
		AccountManager.createPlayerEvent -= InitPlayerReceiver;
		base.StopAllCoroutines();
		if (TipsGUI.tipsGUI == this) {
			TipsGUI.tipsGUI = null;
		}
	}

	/// <summary>
	/// Returns true when master (x.y.z) is newer than storage, comparing major, then minor, then
	/// patch as integers. For example, "1.2.10" against "1.2.9" gives true. A master that is not
	/// exactly three parts, or a storage with fewer than three, also gives true. Extra storage
	/// parts are ignored, and non-numeric parts make int.Parse throw.
	/// </summary>
	public static bool UpperVersion(string master, string storage)
	{
		DebugPlayMode.Log ("Master = " + master + "\nstorage=" + storage);
		string[] mAry = master.Split ('.');
		string[] sAry = storage.Split ('.');
		if (mAry.Length!=3 || sAry.Length<3) {
			DebugPlayMode.LogError("BundleVersionError");
			return true;
		}

		int[] mInt = new int[3];
		for (int i = 0; i < 3; i++) {
			mInt [i] = int.Parse (mAry [i]);
		}
		int[] sInt = new int[3];
		for (int i = 0; i < 3; i++) {
			sInt [i] = int.Parse (sAry [i]);
		}
		if (mInt [0] != sInt [0]) {
			return mInt [0] > sInt [0];
		} else if (mInt [1] != sInt [1]) {
			return mInt [1] > sInt [1];
		} else {
			return mInt [2] > sInt [2];
		}
	}

	/// <summary>
	/// Resets selection, drag and stage state, marks transaction data as loading, then runs
	/// ReceiveData for the given mode.
	/// </summary>
	public void Init(TipsGUI.InitMode mode)
	{
		this.newPlayArea.SetActive (false);
		this.mode = mode;
		TipsGUI.transactionDataLoad = true;
		ObjectCollider.goSelectedObject = null;
		StageCollider.boIsDragged = false;
		StageDirectorWithServer.eState = StageDirectorWithServer.State.STATE_NORMAL;
		DebugPlayMode.Log ("instance " + BillingManager.billingManager);
		base.StartCoroutine (ReceiveData (mode));
	}

	/// <summary>
	/// Reached when the new player returns from the prologue. It shows the loading area, registers
	/// the player (InitPlayerReceiver continues from there) and records tutorial level 1 with
	/// Tapjoy and the SDK event.
	/// </summary>
	public void ReturnFormPrologue()
	{
		loadingArea.SetActive (true);
		returnPrologue = true;
		PlayerRegister ();

		//tapjoy
		TapjoyUnity.Tapjoy.SetUserLevel(1);
		StartCoroutine (TapjoyPlacementTipsShow ());
		TapjoyUnity.Tapjoy.SetUserCohortVariable(1, string.Format("ClearArea:{0}", 0));
		SdkEvent.TutorialProgress (1);
	}

	public void SetActiveNewPlayArea(bool active)
	{
		newPlayArea.SetActive (active);
	}

	/// <summary>
	/// Main loading sequence. Each server step is bracketed by WaitNetworkConnect and DBErrorStop,
	/// so a lost connection or a server error pauses it there.
	/// </summary>
	private IEnumerator ReceiveData(TipsGUI.InitMode mode)
	{
		DebugPlayMode.BehaviorLog ("[Tips]ReceiveData Start mode:" + mode.ToString ());
		yield return (StartCoroutine (WaitNetworkConnect ()));
		yield return (StartCoroutine (DBErrorStop ()));
		// Only INIT_MODE checks the API version and downloads master data. FRIEND_MODE skips
		// straight to map loading below.
		if (mode == TipsGUI.InitMode.INIT_MODE) {
			cApiAccess.SetSendMsg(this.gameObject, "GetApiVersionReceiver");
			yield return StartCoroutine(cApiAccess.GetDinosaurApiVersion());
			// GetApiVersionReceiver fills apiVersion through the name given to SetSendMsg. On
			// failure it sets dbError instead, and this loop keeps waiting.
			while (TipsGUI.apiVersion == null) {
				yield return 0;
			}
			yield return (StartCoroutine (DBErrorStop ()));
			// A forced update shows a single-button dialog that opens the app page through the
			// Android plugin and quits. This coroutine ends there.
			if(UpperVersion(TipsGUI.apiVersion.forceDlVersion,PlatformManager.GetAppVersion()))
			{
				this.SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("ForcedUpdateTitle"), Localization.Get("ForcedUpdateWord"), delegate
				{
					AndroidJavaClass staticClass = new AndroidJavaClass("jp.jalnorix.DragonDragon.PluginManagerActivity");
					staticClass.CallStatic("GoToAppPage");
					Application.Quit();
				});
				yield break;
			}
			// An optional update shows the platform alert. The sequence waits until play is set by
			// ContinuePlay, called by name from VersionUpAlert, or by UpdateAlertButtonAction.
			if(UpperVersion(TipsGUI.apiVersion.dinosaurVersion,PlatformManager.GetAppVersion()))
			{
				this.play = false;
				PlatformManager.VersionUpAlert(gameObject, "ContinuePlay",false);
				Prime31.EtceteraAndroidManager.alertButtonClickedEvent += UpdateAlertButtonAction;
				while(play == false) {
					yield return 0;
				}
			}
			this.cApiAccess.SetSendMsg(this.gameObject, "MDataReceiver");

			DebugPlayMode.BehaviorLog ("[Tips]ReceiveData AllMasterData Start Bar:" + progressBar.value.ToString ());
			yield return (StartCoroutine (cApiAccess.GetAllMasterData ()));

			yield return new WaitForSeconds(0.1f);
			// MDataReceiver may have shown a system announcement whose OK button quits, so loading
			// stops here.
			if(sysAnnounceFlag == true){
				yield break;
			}

			// 70 / 4 = 17.5% while the network and error checks run.
			this.fPercent = TipsGUI.PROGRESS_PERCENT [0] / 4f;
			yield return (StartCoroutine (WaitNetworkConnect ()));
			yield return (StartCoroutine (DBErrorStop ()));

			DebugPlayMode.BehaviorLog ("[Tips]ReceiveData CheckFirstPlay Bar:" + progressBar.value.ToString ());
			yield return StartCoroutine(WaitNetworkConnect());
			yield return StartCoroutine(DBErrorStop());
		}
		this.fPercent = TipsGUI.PROGRESS_PERCENT [0];
		DebugPlayMode.BehaviorLog ("[Tips]ReceiveData GamCenterCheck Start Bar:" + progressBar.value.ToString ());
		DebugPlayMode.BehaviorLog ("[Tips]ReceiveData SetStorageLaunchNum Bar:" + progressBar.value.ToString ());
		// The stored launch count goes up by one on every pass through here, in either mode.
		int launch = AccountManager.GetStorageLaunchNum ();
		AccountManager.SetStorageLaunchNum (launch + 1);
		// INIT_MODE continues in NormalCheckReciver after login. The friend path loads the
		// player's or friend's map, then resources, then builds the map.
		if (mode == TipsGUI.InitMode.INIT_MODE) {
			DebugPlayMode.BehaviorLog ("[Tips]ReceiveData Login start Bar:" + progressBar.value.ToString ());
			AccountManager.loginEvent += NormalCheckReciver;
			AccountManager.Login ();
		} else {
		if (CurrentPlayer.IsPlayer ()) {
				yield return StartCoroutine (MakePlayerMap ());
			} else {
				yield return StartCoroutine (MakeFriendMap ());
			}
			yield return StartCoroutine (DBErrorStop ());
			this.fPercent = TipsGUI.PROGRESS_PERCENT [1];
			yield return StartCoroutine (ResourceSetting ());
			yield return StartCoroutine (MakeMap ());
		}
	}

	/// <summary>
	/// Begins loading a returning player's data. Player status is fetched first, and
	/// TransferDataReceptionPlayerStatus continues with the result. _playerID keeps the id for the
	/// later steps.
	/// </summary>
	private IEnumerator TransferData(int playerId)
	{
		DebugPlayMode.BehaviorLog ("[Tips]TransferData start Bar:" + progressBar.value.ToString ());
		_playerID = playerId;
		tips.text = Localization.Get ("TRANSFER_TIPS_WORD");
		DinosaurLib.GameAuthentication cAccess = base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
		float sub = TipsGUI.PROGRESS_PERCENT[1] - TipsGUI.PROGRESS_PERCENT[0];

		DebugPlayMode.BehaviorLog ("[Tips]TransferData GetPlayerStatusData start Bar:" + progressBar.value.ToString ());
		yield return StartCoroutine(cAccess.GetPlayerStatusData(playerId, false, TransferDataReceptionPlayerStatus));
	}

	/// <summary>
	/// Branches on the status fetch. Success continues the transfer. No status data means the
	/// account has no game data, so it is set up as a new player from the saved name. Any other
	/// code shows the DB error alert and sets dbError.
	/// </summary>
	void TransferDataReceptionPlayerStatus(DinosaurLib.DApiAccessResult apiResult)
	{
		if (apiResult.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			StartCoroutine (TransferDataPlayerStatusSuccess ());
		} else {
			if(apiResult.code == DinosaurLib.DApiAccessResult.EnumResult.PLAYER_STATUS_DATA_NOTHING)
			{
				DinosaurLib.DApiReceiverData.playerData.playerNo = _playerID;
				DinosaurLib.DApiReceiverData.playerData.playerName = PlayerPrefs.GetString("SAVE_PLAYER_NAME");
				// Setting the 99.99 stage here satisfies the wait at the top of InitData at once.
				fPercent = TipsGUI.PROGRESS_PERCENT [2];
				StartCoroutine (InitData ());
			}
			else
			{
				DebugPlayMode.LogError (apiResult.code);
				PlatformManager.DBErrorAlert (base.gameObject.name, "DBConnectionReceiver");
				TipsGUI.dbError = true;
			}
		}
	}

	/// <summary>
	/// Loads goals, breeds, friends, maps, dinosaur ids, appended data and guild info in order,
	/// pausing on dbError after the network steps. The player level for the goal and breed requests
	/// comes from CalcPlayerLv.CalcLv on totalExp.
	/// </summary>
	private IEnumerator TransferDataPlayerStatusSuccess()
	{
		float sub = TipsGUI.PROGRESS_PERCENT[1] - TipsGUI.PROGRESS_PERCENT[0];
		DinosaurLib.GameAuthentication cAccess = base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
		cAccess.SetSendMsg(this.gameObject, "MDataReceiver");
		GoalsDirector.DumpPlayerGoalInfo();
		// StartCoroutineAsync comes from CielaSpike; these two requests go through it, while the
		// rest use StartCoroutine.
		yield return this.StartCoroutineAsync (cAccess.GetUserMasterGoal(_playerID, DinosaurLib.DApiReceiverData.playerData.clearAreaId,
			CalcPlayerLv.CalcLv(DinosaurLib.DApiReceiverData.playerData.totalExp)));

		DebugPlayMode.Log("[MasterBreed]TipsGUI.TransferDataPlayerStatusSuccessにてGetMasterBreed呼出");
		yield return this.StartCoroutineAsync (cAccess.GetMasterBreed(DinosaurLib.DApiReceiverData.playerData.clearAreaId,
			CalcPlayerLv.CalcLv(DinosaurLib.DApiReceiverData.playerData.totalExp)));
		DebugPlayMode.BehaviorLog ("[Tips]TransferData GetPlayerFriendLists start Bar:" + progressBar.value.ToString ());
		yield return StartCoroutine(cAccess.GetPlayerFriendLists(_playerID));

		yield return new WaitForSeconds (0.5f);
		yield return (StartCoroutine (DBErrorStop ()));

		if (PlatformManager.UsedSocial()) {
			DinosaurLib.GameAuthentication.SetLoginOk ();
		}
		AccountManager.SetGameCenterAccount ();
		DebugPlayMode.Log ("[Tips]playerData transfer");
		yield return new WaitForSeconds (0.5f);
		// sub is 85 − 70 = 15, so each step adds 3: 70 → 73 after friends, 76 after maps, then 85
		// at the end of the transfer.
		this.fPercent += sub / 5;
		DebugPlayMode.BehaviorLog ("[Tips]TransferData GetMapAllLists start Bar:" + progressBar.value.ToString ());
		yield return StartCoroutine (cAccess.GetMapAllLists (_playerID));

		yield return new WaitForSeconds (0.5f);
		yield return (StartCoroutine (DBErrorStop ()));
		this.fPercent += sub / 5;
		DebugPlayMode.Log ("[Tips]era1 transfer");
		// Must run after GetMapAllLists so both dinosaur and habitat lists are loaded.
		yield return StartCoroutine(RepairDragonNo());
		DebugPlayMode.BehaviorLog ("[Tips]TransferData PlayerDataAppendInit start Bar:" + progressBar.value.ToString ());
		DinosaurLib.DinoDataInit.PlayerDataAppendInit ();
		yield return new WaitForSeconds (0.5f);
		DebugPlayMode.BehaviorLog ("[Tips]TransferData EffectMeasureData clear Bar:" + progressBar.value.ToString ());
		EffectMeasureData.dinosaurClear (DinosaurLib.DApiReceiverData.dinosaurMasters.Length);
		cAccess.SetSendMsg(gameObject, "GetGuildInfoCallback");
		yield return StartCoroutine(cAccess.GetGuildInfo(_playerID));
		yield return (StartCoroutine (DBErrorStop ()));
		TutorialController.Init();
		DebugPlayMode.Log ("[Tips]transfer Finish");
		// EraSetting then moves the bar through 99.99 and builds the map.
		fPercent = TipsGUI.PROGRESS_PERCENT [1];
		yield return (StartCoroutine (EraSetting ()));
		yield return new WaitForSeconds (0.1f);

		DebugPlayMode.BehaviorLog ("[Tips]TransferData StartCheckGoal start Bar:" + progressBar.value.ToString ());
		GameObject.Find("DinoDateTimeReceiver").GetComponent<DinoDateTime>().StartCheckGoal();
		DebugPlayMode.BehaviorLog ("[Tips]TransferData end Bar:" + progressBar.value.ToString ());
	}

	/// <summary>
	/// Gives every dinosaur whose no has year 2000 a fresh timestamp, starting from the current
	/// DinoDateTime PST time. Each match adds one second, so two matches at time T get T+1s and
	/// T+2s. The same timestamp then replaces the first year-2000 entry in the dinosaurNo list of
	/// the habitat whose no equals the dinosaur's habitatNo, keeping both lists in step.
	/// </summary>
	private IEnumerator RepairDragonNo()
	{
		if (DApiReceiverData.dinosaurDatas != null) {
			System.DateTime dt = DinoDateTime.GetDinosaurPstTime(false);
			for (int i = 0; i < DApiReceiverData.dinosaurDatas.Count; i++) {
				if (DApiReceiverData.dinosaurDatas [i].no.Year == 2000) {
					dt = dt.AddSeconds (1);
					DApiReceiverData.dinosaurDatas [i].no = dt;
					if (DApiReceiverData.habitatDataLists != null) {
						for (int m = 0; m < DApiReceiverData.habitatDataLists.Count; m++) {
							if (DApiReceiverData.dinosaurDatas [i].habitatNo == DApiReceiverData.habitatDataLists [m].no) {
								for (int j = 0; j < DApiReceiverData.habitatDataLists [m].dinosaurNo.Count; j++) {
									if (DApiReceiverData.habitatDataLists [m].dinosaurNo[j].Year == 2000) {
										DApiReceiverData.habitatDataLists[m].dinosaurNo [j] = dt;
										break;
									}
								}
								break;
							}
						}
					}
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Reloads the current player's map lists, reusing an existing GameAuthentication component if
	/// there is one.
	/// </summary>
	private IEnumerator MakePlayerMap()
	{
		DebugPlayMode.BehaviorLog ("[Tips]MakePlayerMap start Bar:" + progressBar.value.ToString ());
		CurrentPlayer.InitFriendPlayerData ();
		DinosaurLib.GameAuthentication cAccess = base.gameObject.GetComponent<DinosaurLib.GameAuthentication>() ?? base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
		cAccess.SetSendMsg(this.gameObject, "MDataReceiver");
		yield return StartCoroutine(cAccess.GetMapAllLists(DinosaurLib.DApiReceiverData.playerData.playerNo));
		DebugPlayMode.BehaviorLog ("[Tips]MakePlayerMap end Bar:" + progressBar.value.ToString ());
	}

	/// <summary>
	/// Reads friendID before InitFriendPlayerData runs, then loads that friend's status and maps.
	/// MDataReceiver receives each result.
	/// </summary>
	private IEnumerator MakeFriendMap()
	{
		int playerID_Friend = CurrentPlayer.friendID;
		CurrentPlayer.InitFriendPlayerData ();
		DinosaurLib.GameAuthentication cAccess = base.gameObject.GetComponent<DinosaurLib.GameAuthentication>() ?? base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
		cAccess.SetSendMsg(this.gameObject, "MDataReceiver");
		yield return StartCoroutine(cAccess.GetPlayerStatusData(playerID_Friend, true, null));

		yield return StartCoroutine(DBErrorStop());
		yield return StartCoroutine(cAccess.GetMapAllLists(playerID_Friend));
		yield return StartCoroutine(DBErrorStop());
	}

	/// <summary>
	/// Sends the push token once, and only after the Firebase callback has delivered it. The player
	/// number must already be loaded.
	/// </summary>
	private void SendToken()
	{
		if (!TipsGUI.tokenSend && TipsGUI.notificationToken != null) {
			DinosaurLib.DApiAccess cAccess = base.gameObject.GetComponent<DinosaurLib.DApiAccess>();
			cAccess.SetFcmToken (DApiReceiverData.playerData.playerNo, notificationToken);
			TipsGUI.tokenSend = true;
		}
	}

	/// <summary>
	/// Finishes the player's data (default name from nickName, goals, billing check), clears
	/// transactionDataLoad and sends the token. It then builds GameRoot, which holds StageDirector
	/// (stage and input directors plus MapObjMoveRoot) and MainGUICamera, and initializes the stage
	/// before input.
	/// </summary>
	private IEnumerator MakeMap()
	{
		DebugPlayMode.BehaviorLog ("[Tips]MakeMap start Bar:" + progressBar.value.ToString ());
		if (CurrentPlayer.IsPlayer ()) {
			if (string.IsNullOrEmpty (DApiReceiverData.playerData.playerName))
				DApiReceiverData.playerData.playerName = DApiReceiverData.nickName;
			GoalsDirector.Init ();
			GoalsDirector.SetRewardNumber ();
			BillingManager.billingManager.StartCheckInfo ();
			DebugPlayMode.gameInfoShow = false;

		}
		DebugPlayMode.BehaviorLog ("[Tips]MakeMap transactionDataLoad end Bar:" + progressBar.value.ToString ());
		TipsGUI.transactionDataLoad = false;
		// FirstPlayMusic started its clip outside SoundManager, so it is stopped through
		// SoundManager before the map BGM starts.
		if (isFirstPlayMusicPlay) {
			SoundManager.StopBGM ();
			SoundManager.PlayBGM (SoundManager.MUSIC_TYPE.SIM_MAP);
		}
		SendToken ();
		yield return 0;
		loadingInfo.text = Localization.Get ("TipsCreatingDragon");
		this.fPercent = TipsGUI.PROGRESS_PERCENT [2];
		yield return 0;

		DebugPlayMode.BehaviorLog ("[Tips]StageDirector making" + progressBar.value.ToString ());

		DebugPlayMode.BehaviorLog ("[Tips]MakeMap make stage begin Bar:" + progressBar.value.ToString ());
		GameObject goStageDirector = new GameObject ();
		goStageDirector.transform.position = Vector3.zero;
		goStageDirector.name = "StageDirector";
		StageDirectorWithServer stage = goStageDirector.AddComponent<StageDirectorWithServer> ();
		InputDirector input = goStageDirector.AddComponent<InputDirector> ();
		StageDirectorWithServer.mapObjMoveRoot = new GameObject {
			name = "MapObjMoveRoot",
			transform = {parent = goStageDirector.transform, position = new Vector3(2f, 2f, 0.0f)}
		};

		IosBinding.ResizeIPhoneXSize ();
			
		GameObject goMainGUICamera = Instantiate (Resources.Load ("Prefab/MainPage/MainGUICamera"), new Vector3 (0, 24, -40), Quaternion.AngleAxis (30, Vector3.right)) as GameObject;
		goMainGUICamera.name = "MainGUICamera";

		DebugPlayMode.BehaviorLog ("[Tips]GameRoot making" + progressBar.value.ToString ());
		GameObject goGameRoot = new GameObject ();
		goGameRoot.name = "GameRoot";

		goStageDirector.transform.parent = goGameRoot.transform;
		goMainGUICamera.transform.parent = goGameRoot.transform;
		// Random.Range with int bounds excludes the maximum, so index is 1 to 4. After the stage
		// loads it moves to the next hint and wraps from 4 to 1.
		int index = UnityEngine.Random.Range (1, TipsInfoCont + 1);
		string info = string.Format ("TipsInfo_{0}", index);
		loadingInfo.text = Localization.Get (info);

		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (stage.Init ());
		yield return StartCoroutine (input.Init ());

		DebugPlayMode.BehaviorLog ("[Tips]MainGUICamera making" + progressBar.value.ToString ());
		index++;
		if (index > TipsInfoCont) {
			index = 1;
		}
		info = string.Format ("TipsInfo_{0}", index);
		loadingInfo.text = Localization.Get (info);

		while (goGameRoot == null) {
			yield return new WaitForSeconds (0.5f);
		}
		// 100% lets Update finish the bar and start FinishProgress.
		this.fPercent = TipsGUI.PROGRESS_PERCENT [3];

		DebugPlayMode.BehaviorLog ("[Tips]MakeMap make stage end Bar:" + progressBar.value.ToString ());
	}

	/// <summary>
	/// Removes the loading screen. It lowers this camera's depth, destroys the TipsBg object,
	/// rechecks billing receipts, waits for the main GUI's Tapjoy placement, then destroys this
	/// object.
	/// </summary>
	public IEnumerator FinishProgress()
	{
		this.finishProgress = true;
		yield return new WaitForSeconds (0.1f);
		if (this.mode != TipsGUI.InitMode.INIT_MODE) {
			SoundManager.PlaySE (SoundManager.SE_TYPE.WORLD_SELECT, false, 1f, false);
		}
		// A depth of −2 puts this camera behind the main GUI camera.
		base.gameObject.GetComponentInChildren <Camera>().depth = -2f;
		GameObject obj = GameObject.Find ("TipsBg");
		if (obj != null) {
			Destroy (obj);
		}
		DebugPlayMode.BehaviorLog ("[Tips]FinishProgress MainPage Open Bar:" + progressBar.value.ToString ());
		BillingManager.billingManager.ReReceiptCheck ();
		yield return 0;
		yield return StartCoroutine(MainGUI.GetMainGUI().TapjoyPlacement());
		Destroy(base.gameObject);//Tipsの削除
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Letterboxes cameras narrower than 3:2. At 4:3 the aspect is 1.333, so the height is 1.333 /
	/// 1.5 = 0.889 and y = 0.056, which centers the view. At 1.5 and above the rect is left as it
	/// is.
	/// </summary>
	public static void SetRenderingRect(Camera cam)
	{
		Rect rect = cam.rect;
		float aspect = (float)Screen.width / (float)Screen.height;
		if (aspect > 1.5f) {
			return;
		}
		if (aspect < 1.5f) {
			rect.height = aspect / 1.5f;
			rect.y = (1f - rect.height) / 2f;
		} else {
			return;
		}
		cam.rect = rect;
	}

	/// <summary>
	/// Sets the bar target to the 99.99 stage after one frame. InitData waits for exactly this
	/// value.
	/// </summary>
	private IEnumerator ResourceSetting()
	{
		float diff = TipsGUI.PROGRESS_PERCENT [2] - TipsGUI.PROGRESS_PERCENT [1];
		yield return 0;
		this.fPercent = TipsGUI.PROGRESS_PERCENT [2];
	}

	public IEnumerator InitDownloadAssetbundleItem()
	{
		yield break;
	}

	/// <summary>
	/// Shows the network alert and retries every second until the connection returns.
	/// </summary>
	private IEnumerator WaitNetworkConnect()
	{
		while (!NetworkChecker.CheckNetwork()) {
			NetworkChecker.AppearAlertView();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// While dbError is set, each pass waits a million seconds, which holds the calling coroutine.
	/// The error alert's button calls DBConnectionReceiver, which quits.
	/// </summary>
	private IEnumerator DBErrorStop()
	{
		while (TipsGUI.dbError) {
			yield return new WaitForSeconds(1000000f);
		}
	}

	/// <summary>
	/// Creates a new player's data. It waits for the 99.99 stage, fetches starting goals and
	/// breeds, runs PlayerDataInit with a flag of 1 when social login is used (0 otherwise),
	/// initializes map info and the tutorial, saves, then builds the map.
	/// </summary>
	private IEnumerator InitData()
	{
		// Exact float match. Only the assignments of PROGRESS_PERCENT[2] in ResourceSetting or
		// TransferDataReceptionPlayerStatus release this loop.
		while (this.fPercent != TipsGUI.PROGRESS_PERCENT[2]) {
			yield return 0;
		}

		yield return this.StartCoroutineAsync (cApiAccess.GetUserMasterGoal(0, 1, 4));
		DebugPlayMode.Log("[MasterBreed]TipsGUI.InitDataにてGetMasterBreed呼出");
		yield return this.StartCoroutineAsync (cApiAccess.GetMasterBreed(1, 1));
		yield return StartCoroutine (base.gameObject.AddComponent<DinosaurLib.DinoDataInit> ().PlayerDataInit (DinosaurLib.DApiReceiverData.playerData.playerNo, DinosaurLib.DApiReceiverData.playerData.playerName, PlatformManager.UsedSocial () ? 1 : 0));
		DinosaurLib.GameAuthentication cAccess = base.gameObject.GetComponent<DinosaurLib.GameAuthentication>() ?? base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
		cAccess.SetSendMsg(this.gameObject, "MDataReceiver");
		yield return StartCoroutine(cAccess.InitMapInfoData());
		yield return (StartCoroutine (DBErrorStop ()));
		TutorialController.Init(0);
		// The new player's data is complete here; AccountManager sends nothing while the flag is set.
		TipsGUI.transactionDataLoad = false;
		AccountManager.SendPlayerData (null, AccountManager.PlayerDataSaveMode.Normal);

		yield return (StartCoroutine (MakeMap ()));
	}

	/// <summary>
	/// Short pauses around ResourceSetting before MakeMap, for a player whose data was transferred.
	/// </summary>
	private IEnumerator EraSetting()
	{
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(ResourceSetting());
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(MakeMap());
	}

	private void SetManga()
	{
		StartCoroutine (ResourceSetting ());
		MakePrologueDialog (PrologueDialog.Phase.SDK_CONFIRM);
	}

	/// <summary>
	/// Starts the new-player flow: the loading area is swapped for the new-play area,
	/// ResourceSetting runs and the welcome registration panel opens.
	/// </summary>
	private void FirstPlay()
	{
		newPlayArea.SetActive (true);
		loadingArea.SetActive (false);
		SetManga();
	}

	/// <summary>
	/// SDK_CONFIRM opens the NewGameRegist welcome phase. SDK_ERROR shows a caution naming the
	/// login SDK and retries the social login on OK.
	/// </summary>
	private void MakePrologueDialog(PrologueDialog.Phase type)
	{
		switch(type)
		{
		case PrologueDialog.Phase.SDK_CONFIRM:
			newGame.SetActive(true);
			NewGameRegist regist = newGame.GetComponent<NewGameRegist>();
			regist.Initalize(NewGameRegist.Phase.WELCOME, gameObject);
			break;
		case PrologueDialog.Phase.SDK_ERROR:
			SetOKDinalog(Dialog.ICON_TYPE.Exclamation,Localization.Get("CAUTION"),
				string.Format(Localization.Get("SDK_ERROR"),AccountManager.UseLoginSdkName()),
				()=>{
					OnSdkError();
				});
			break;
		}
	}

	/// <summary>
	/// Instantiates a one-button alert as a child of this UI and passes through the close flag and
	/// OK label.
	/// </summary>
	void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, System.Action act,bool needClose=true,string okLabelText="OK")
	{
		GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		SetDialogPostion (obj);
		obj.GetComponent<AlertBt1Dialog> ().Initalize (type, title, ward, Dialog.Page_Kind.TIPS, act, needClose, okLabelText);
	}

	/// <summary>
	/// Same as the other overload, but it always closes on OK and turns the close animation off.
	/// </summary>
	void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, System.Action act, string okLabel)
	{
		GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		SetDialogPostion (obj);
		obj.GetComponent<AlertBt1Dialog> ().Initalize (type, title, ward, Dialog.Page_Kind.TIPS, act, true, okLabel);
		obj.GetComponent<AlertBt1Dialog> ().SetCloseAnime (false);
	}

	void OnSdkError()
	{
		PlatformManager.FBLogin (null);
	}

	/// <summary>
	/// Keeps both uids for the callback and asks whether to switch to the account found in the
	/// database.
	/// </summary>
	void AccountChangeDialog(int storageUid, int dbUid)
	{
		this._storageUid = storageUid;
		this._dbUid = dbUid;
		CreateAlert2Dialog(Dialog.ICON_TYPE.Exclamation,Localization.Get("CAUTION"),string.Format(Localization.Get("ACCOUNT_CHANGE"),AccountManager.UseLoginSdkName()),CallBackAccountChangeDialog);
	}

	/// <summary>
	/// OK saves the database uid, transfers it and asks the server to delete the duplicate record
	/// for this social and device id. Cancel transfers the uid from local storage.
	/// </summary>
	void CallBackAccountChangeDialog(bool ok)
	{
		if (ok) {
			AccountManager.SetStoragePlayerId(_dbUid);
			StartCoroutine(TransferData(_dbUid));
			DinosaurLib.GameAuthentication cAccess = base.gameObject.GetComponent<DinosaurLib.GameAuthentication>() ?? base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
			StartCoroutine (cAccess.DelDuplePlayerInfo (PlatformManager.GetSocialID (), PlatformManager.GetUIID ()));
		} else {
			StartCoroutine (TransferData (_storageUid));
		}
	}

	/// <summary>
	/// Two-button alert placed at this UI's origin. The callback receives the chosen button as a
	/// bool.
	/// </summary>
	void CreateAlert2Dialog(Dialog.ICON_TYPE type, string title, string ward, System.Action<bool> callback = null)
	{
		GameObject obj = Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt2Dialog")) as GameObject;
		obj.layer = gameObject.layer;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3 (0, 0, 0);
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<AlertBt2Dialog> ().Initalize (type, title, ward, Dialog.Page_Kind.TIPS,gameObject,callback);
	}

	void CallBackOkButton()
	{
	}

	void CallBackNoButton()
	{
	}

	/// <summary>
	/// Puts a dialog on this UI's layer as a child at local origin with unit scale.
	/// </summary>
	void SetDialogPostion(GameObject setObject)
	{
		setObject.layer = gameObject.layer;
		setObject.transform.parent = gameObject.transform;
		setObject.transform.localScale = new Vector3(1,1,1);
		setObject.transform.localRotation = new Quaternion(0,0,0,0);
		setObject.transform.localPosition = new Vector3(0,0,0);
	}

	/// <summary>
	/// InitPlayerReceiver unsubscribes itself when the create-player result arrives.
	/// </summary>
	void PlayerRegister()
	{
		AccountManager.createPlayerEvent += this.InitPlayerReceiver;
		AccountManager.FirstPlayRegister ();
	}

	void ReturnTips(AccountManager.ActionRetureKind kind)
	{
		CreateTipsGui ();
	}

	/// <summary>
	/// Resets the static flags so that StartMain runs its first-time setup again, then reloads the
	/// Game scene. ReturnTips calls this whatever kind it receives.
	/// </summary>
	public static void CreateTipsGui()
	{
		CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
		TipsGUI.init = false;
		TipsGUI.tipsGUI = null;
		TipsGUI.dbError = false;
		Application.LoadLevel ("Game");
	}

	/// <summary>
	/// Plays the first-play track directly on the BGMObject AudioSource, looping.
	/// </summary>
	void FirstPlayMusic()
	{
		AudioSource bgm = GameObject.Find("BGMObject").GetComponent<AudioSource>();
		bgm.clip = Resources.Load("Music/bgm2") as AudioClip;
		bgm.loop = true;
		bgm.Play();
		isFirstPlayMusicPlay = true;
	}

	/// <summary>
	/// True when no player id has been saved on this device.
	/// </summary>
	bool CheckFirstPlay()
	{
		if (!PlayerPrefs.HasKey ("SAVE_PLAYER_ID")) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Called by name from the version-up alert. It releases the wait in ReceiveData.
	/// </summary>
	void ContinuePlay()
	{
		play = true;
	}

	/// <summary>
	/// "OK" or "Update" opens the app page through the Android plugin and quits. Any other button
	/// lets loading continue. The handler removes itself either way.
	/// </summary>
	void UpdateAlertButtonAction( string buttonName ){
		switch( buttonName )
		{
		case "OK":
		case "Update":
			AndroidJavaClass staticClass = new AndroidJavaClass( "jp.jalnorix.DragonDragon.PluginManagerActivity" );
			staticClass.CallStatic( "GoToAppPage" );
			Application.Quit();
			break;
		default :
			play = true;
			break;
		}
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= UpdateAlertButtonAction;
	}

	/// <summary>
	/// Handles the new-player registration result. A positive uid is saved together with the token
	/// and continue credentials, InitData starts, and terms already accepted in the web view are
	/// registered for the new uid. A zero uid or a failed result shows the DB error alert and sets
	/// dbError.
	/// </summary>
	private void InitPlayerReceiver(DinosaurLib.DApiAccessResult result)
	{
		AccountManager.createPlayerEvent -= this.InitPlayerReceiver;
		DebugPlayMode.Log("[Tips]InitPlayerReceiver code:" + result.code);
		if (result.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			DinosaurLib.AuthenticationResult authenticationResult = (DinosaurLib.AuthenticationResult)result.apiObjData;
			if (authenticationResult.uid > 0) {
				if (PlatformManager.UsedSocial ()) {
					DinosaurLib.GameAuthentication.SetLoginOk ();
				}
				AccountManager.SetGameCenterAccount ();
				AccountManager.SetStoragePlayerId (authenticationResult.uid);
				DinosaurLib.DApiReceiverData.playerData.playerNo = authenticationResult.uid;
				StartCoroutine (InitData ());
				playerId.enabled = true;
				playerId.text = string.Format (UID_FORMAT, PlayerPrefs.GetInt ("SAVE_PLAYER_ID"));
				AccountManager.SetAuthenticationToken (authenticationResult.token);
				AccountManager.SetAuthenticationContinueId (authenticationResult.continueId);
				AccountManager.SetAuthenticationContinuePW (authenticationResult.pass);
				if (contractFlag) {
					RegistContract (authenticationResult.uid, true);
				}
			} else {
				DebugPlayMode.LogError ("Player Init Register Error");
				PlatformManager.DBErrorAlert (base.gameObject.name, "DBConnectionReceiver");
				TipsGUI.dbError = true;
				return;
			}
		} else {
			DebugPlayMode.LogError ("Player Init Register Error");
			PlatformManager.DBErrorAlert (base.gameObject.name, "DBConnectionReceiver");
			TipsGUI.dbError = true;
		}
	}

	/// <summary>
	/// Handles the login result. A positive uid is checked for status 3 (ban dialog, loading stops)
	/// and for contract 0 (terms dialog, then the text dialog), and is otherwise transferred. A uid
	/// of 0 or less deletes the saved id and starts the new-player flow.
	/// </summary>
	private void NormalCheckReciver(DinosaurLib.GameAuthentication.AuthenticationTokenResult result)
	{
		DebugPlayMode.BehaviorLog ("[Tips]NormalCheckReciver end Bar:" + progressBar.value.ToString ());
		DebugPlayMode.Log("[Tips]NormalCheckReciver dinosaurApiId:" + result.uid);
		AccountManager.loginEvent -= this.NormalCheckReciver;

		if (result.uid > 0) {
			_uid = result.uid;
			if (result.status == 3) {
				this.SetOKDinalog (Dialog.ICON_TYPE.Exclamation, Localization.Get ("BanUserTitle"), Localization.Get ("BanUserWord"),
					CallbackBanUser, false,
					Localization.Get ("TipsContactBtnLabel"));
				return;
			}
			if (result.contract == 0) {
                doragon.gameObject.SetActive (false);
                this.SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get ("ContractUpdateTitle"), Localization.Get ("ContractUpdateText"),
                    () =>
                {
                        base.StartCoroutine(ShowTextDialogCoroutine());
                }, Localization.Get("ContractUpdateOKLabel"));
			} else {
				NormalLoginTransferData (result.uid);
			}
		} else {
			DebugPlayMode.LogError ("NormalCheckReciver Error result playerid:0");
			PlayerPrefs.DeleteKey("SAVE_PLAYER_ID");
			FirstPlay ();
		}
	}

	/// <summary>
	/// Shows the terms in two web views, a text area on top and a button strip below. Their pages
	/// depend on language and on production versus test. "Agree" registers the terms for the
	/// current uid, or for a new game sets contractFlag for InitPlayerReceiver, then destroys both
	/// views. "Disagree" quits.
	/// </summary>
	public void ShowContractWebView(bool newGame = false)
	{
		webViewPanel.gameObject.SetActive (true);

		webViewObj.Init ((string x) => {
			Debug.Log (x);
		}, false);

		webViewSwitchObj.Init ((string x) => {
			Debug.Log (x);
			switch (x) {
			case "Agree":
				if (!newGame) {
					this.RegistContract (_uid);
				} else {
					contractFlag = true;
				}
				GameObject.Destroy (webViewObj.gameObject);
				GameObject.Destroy (webViewSwitchObj.gameObject);
				webViewPanel.gameObject.SetActive (false);
				break;
			case "Disagree":
				Application.Quit ();
				break;
			default:
				break;
			}
		}, false);

		if (DinosaurLib.Util.GetLanguage () == DinosaurLib.Util.Language.Japanese) {
			if (Setting.IsProd ()) {
				webViewObj.LoadURL ("http://wiki.game-guide.example/?page_id=712");
				webViewSwitchObj.LoadURL ("http://wiki.game-guide.example/?page_id=714");
			} else {
				webViewObj.LoadURL ("http://stg-wiki.game-guide.example/?page_id=721");
				webViewSwitchObj.LoadURL ("http://stg-wiki.game-guide.example/?page_id=740");
			}
		} else {
			if (Setting.IsProd ()) {
				webViewObj.LoadURL ("http://wiki.game-guide.example/?page_id=716");
				webViewSwitchObj.LoadURL ("http://wiki.game-guide.example/?page_id=718");
			} else {
				webViewObj.LoadURL ("http://stg-wiki.game-guide.example/?page_id=732");
				webViewSwitchObj.LoadURL ("http://stg-wiki.game-guide.example/?page_id=743");
			}
		}

		// Margins are in screen hundredths. At 1080×1920, vw = 10 and vh = 19: the text view is
		// inset 30, 57, 30, 285 and the button strip 30, 1615, 30, 57, so they split the screen.
		int vw = UnityEngine.Screen.width / 100;
		int vh = UnityEngine.Screen.height / 100;

		webViewObj.SetMargins(vw*3, vh*3, vw*3, vh*15);
		webViewObj.SetVisibility (true);

		webViewSwitchObj.SetMargins(vw*3, vh*85, vw*3, vh*3);
		webViewSwitchObj.SetVisibility (true);
	}

	public IEnumerator ShowTextDialogCoroutine()
	{
		yield return new WaitForSeconds (0.5F);
		ShowTextDialog ();
	}

	/// <summary>
	/// Opens the terms text dialog, passing the registration panel along when there is one.
	/// </summary>
	public void ShowTextDialog(NewGameRegist registRef = null)
	{
		GameObject obj = Instantiate (Resources.Load(TextDialog.PB_PATH)) as GameObject;
		SetDialogPostion (obj);
		obj.GetComponent<TextDialog> ().Initialize(registRef);
	}

	public void ShowPrivacyDialog()
	{
		GameObject obj = Instantiate (Resources.Load(PrivacyDialog.PB_PATH)) as GameObject;
		SetDialogPostion (obj);
		obj.GetComponent<PrivacyDialog> ().Initialize();
	}
		
	/// <summary>
	/// Set when the terms are accepted before a new player has a uid. InitPlayerReceiver then
	/// registers them.
	/// </summary>
	bool contractFlag = false;

	/// <summary>
	/// For a new game no callback name is set, so CallbackRegistContract does not continue the
	/// login transfer.
	/// </summary>
	void RegistContract(int userId, bool newGame = false)
	{
		DinosaurLib.GameAuthentication cAccess = base.gameObject.AddComponent<DinosaurLib.GameAuthentication>();
		string callbackfunc = null;
		if(!newGame){
			callbackfunc = "CallbackRegistContract";
		}
		cAccess.SetSendMsg(base.gameObject,callbackfunc);
		StartCoroutine(cAccess.RegistContract(userId));
	}

	/// <summary>
	/// On success the dragon is shown again and the login transfer for _uid goes ahead. Otherwise
	/// it shows the DB error alert and sets dbError.
	/// </summary>
	void CallbackRegistContract(DinosaurLib.DApiAccessResult p){
		if (p.code == global::DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			DebugPlayMode.Log("CallbackRegistContract OK");
			doragon.gameObject.SetActive (true);
			NormalLoginTransferData (_uid);
		} else {
			DebugPlayMode.LogError (p.code);
			PlatformManager.DBErrorAlert (base.gameObject.name, "DBConnectionReceiver");
			TipsGUI.dbError = true;
		}
	}

	/// <summary>
	/// Shows the login Tapjoy placement, saves the account and uid, and starts the data transfer.
	/// </summary>
	void NormalLoginTransferData(int uid)
	{
		TapjoyPlacementManager.ShowContent (TapjoyPlacementManager.PlacementTag.LoginGameStart);
		DebugPlayMode.BehaviorLog ("[Tips]NormalCheckReciver SetGameCenterAccount start Bar:" + progressBar.value.ToString ());
		AccountManager.SetGameCenterAccount ();
		AccountManager.SetStoragePlayerId(uid);
		StartCoroutine(TransferData(uid));
	}

	/// <summary>
	/// Shared receiver for master and map data, named through SetSendMsg. On success it checks the
	/// announcement at index 1: if it is enabled, a single dialog is shown that quits on OK. On
	/// failure it registers an application quit and sets dbError.
	/// </summary>
	private void MDataReceiver(DinosaurLib.DApiAccessResult result)
	{
		if (result.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			if (DApiReceiverData.masterSystemAnnouncements != null) {
				MasterSystemAnnouncement announce = DApiReceiverData.masterSystemAnnouncements [1];
				if (announce.enable == 1 && !sysAnnounceFlag) {
					sysAnnounceFlag = true;
					this.SetOKDinalog (Dialog.ICON_TYPE.Exclamation, announce.title, announce.announce,
						CallbackApplicationQuit);
				}
			}
		} else {
			AccountManager.accountManager.RegistApplicationQuit ();
			DebugPlayMode.LogError (result.code);
			PlatformManager.DBErrorAlert (base.gameObject.name, "DBConnectionReceiver");
			TipsGUI.dbError = true;
		}
	}

	/// <summary>
	/// The player counts as in a guild only when the guild id is positive and GuildManager reports
	/// a joined status. The first such id is kept as the old guild id. Missing data or a failed
	/// call clears the guild info.
	/// </summary>
	void GetGuildInfoCallback(DinosaurLib.DApiAccessResult p)
	{
		string str = string.Format("[Debug]GetGuildInfoCallback code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(str);
		if (p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			if (p.apiObjData != null) {
				var guildBaseInfo = (GuildBaseInfo)p.apiObjData;
				GuildManager.SetGuildBaseInfo (guildBaseInfo);
				if (guildBaseInfo.id > 0 && GuildManager.IsStatusJoin (_playerID)) {
					GuildManager.SetIsJoinGuild (true);
					DebugPlayMode.Log ("[Debug]isJoinGuild:true");
					if (GuildManager.GetOldGuildId () == 0) {
						GuildManager.SetOldGuildId (guildBaseInfo.id);
					}
				} else {
					GuildManager.SetIsJoinGuild (false);
					DebugPlayMode.Log ("[Debug]isJoinGuild:false");
				}
			} else {
				GuildManager.SetGuildBaseInfo (null);
				GuildManager.SetIsJoinGuild (false);
				DebugPlayMode.Log ("[Debug]GuildBaseInfo:null, isJoinGuild:false");
			}
		} else {
			GuildManager.SetGuildBaseInfo (null);
			GuildManager.SetIsJoinGuild (false);
			DebugPlayMode.Log ("[Debug]GuildBaseInfo:null, isJoinGuild:false");
		}
	}

	private void CallbackApplicationQuit()
	{
		DebugPlayMode.LogError("maintenance Break");
		Application.Quit ();
	}

	/// <summary>
	/// Ban dialog button: it sends an error mail with a fixed code string and does not quit.
	/// </summary>
	private void CallbackBanUser()
	{
		DebugPlayMode.LogError("Ban User Break");
		Util.SendErrorMail ("119");
	}

	/// <summary>
	/// Called by name from the DB error alerts. It quits the application.
	/// </summary>
	private void DBConnectionReceiver()
	{
		DebugPlayMode.LogError("DBError ApplicationQuit");
		Application.Quit ();
	}

	private void NetworkConnectionReceiver()
	{
		DebugPlayMode.LogError("NetworkError TryAgain");
	}

	/// <summary>
	/// Stores the API version that ReceiveData is waiting for, along with the master data version.
	/// A failed call registers a quit, sets dbError and shows the alert.
	/// </summary>
	private void GetApiVersionReceiver(DinosaurLib.DApiAccessResult result)
	{
		if (result.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			TipsGUI.apiVersion = (result.apiObjData as DinosaurLib.DinosaurApiVersion);
			AccountManager.deviceMasterVer = apiVersion.masterDataVersion;
		} else {
			AccountManager.accountManager.RegistApplicationQuit ();
			DebugPlayMode.LogError(result.code);
			TipsGUI.dbError = true;
			PlatformManager.DBErrorAlert (base.gameObject.name, "DBConnectionReceiver");
		}
	}

	//プッシュ通知
	private void registrationSucceededEvent(object sender, Firebase.Messaging.TokenReceivedEventArgs token) {
		// Keeps the first token received and unsubscribes. SendToken delivers it once player data
		// is ready.
		DebugPlayMode.Log("registrationSucceededEvent: " + token.Token);
		notificationToken = token.Token;
		Firebase.Messaging.FirebaseMessaging.TokenReceived -= registrationSucceededEvent;
	}

	/// <summary>
	/// Warning dialog with no action other than closing.
	/// </summary>
	public void SetContractDeclineDialog() {
		this.SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get ("ContractWarningDialogTitle"), 
			Localization.Get ("ContractWarningDialogText"), null, true, Localization.Get("ContractPrivacyClose"));
	}

	public void RegistContractFromDialog(bool isTutorial = false) {
		// A new game has no uid yet: InitPlayerReceiver registers the terms with the new uid.
		if (isTutorial) {
			contractFlag = true;
			return;
		}
		this.RegistContract(_uid, isTutorial);
	}


	private void DataDelete(){}

	/// <summary>
	/// Polls every 1.1 s for the Tapjoy connection, then requests the Tips placement. The time
	/// counter reaches 11.0, above the 10 s limit, after ten waits, so there are up to 11 checks
	/// before the timeout is logged.
	/// </summary>
	IEnumerator TapjoyPlacementTipsShow()
	{
		yield return null;
		float timeCount = 0;
		float waitTime = 1.1f;
		while (true) {
			if (TapjoyPlacementManager.IsConnected ()) {
				TapjoyPlacementManager.RequestContent (TapjoyPlacementManager.PlacementTag.Tips, true, null);
				break;
			}
			if (timeCount > FIRST_PLAY_WORD_ROOP_TIME) {
				DebugPlayMode.LogError ("TapjoyPlacementTipsShow timeout");
				break;
			}
			timeCount += waitTime;
			yield return new WaitForSeconds (waitTime);
		}
	}
		
	const float FIRST_PLAY_WORD_ROOP_TIME = 10.0f;
	private bool _registContractFromTutorial = false;
	/// <summary>
	/// Player id being transferred. The guild callback reads it too.
	/// </summary>
	private int _playerID = 0;
	private int _storageUid = 0;
	private int _dbUid = 0;
	private int _uid = 0;
}
