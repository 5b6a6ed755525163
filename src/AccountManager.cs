/*
 * Runs the game's account session: login, first-play registration, logout, uploads of player and
 * effect-measure data to the game server, and Facebook SDK startup. Init, called from Start,
 * creates six request components on this GameObject and stores them in static fields, so the
 * static entry points such as Login and SendPlayerData work only after it has run. Each request
 * reports back to a private receiver method, which fires a static event or callback. On failure
 * the receiver sets TipsGUI.dbError, shows an alert and arranges for the app to quit. Pausing the
 * app logs out, and resuming reruns CheckResume, which checks network and versions before logging
 * in again.
 */
using System.Collections;
using System.Text;
using System.Security;
using System;
using UnityEngine;
using DinosaurLib;
using Prime31;
using CielaSpike;



public class AccountManager : MonoBehaviour 
{
    public static AccountManager accountManager;

    /// <summary>
    /// One component per request kind, so each result reaches its own receiver method; all six are
    /// created in Init.
    /// </summary>
    private static GameAuthentication loginAuthentication;
    private static GameAuthentication createPlayerAuthentication;
    private static GameAuthentication logoutAuthentication;
    private static DApiAccess dApiAccess;
    private static DApiAccess verApiAccess;
    private static DApiAccess infoApiACcess;

    /// <summary>
    /// One-shot callbacks set by SendPlayerData and SendEffectMeasureData; dataSendReceiver passes
    /// every upload result to whichever of them is set.
    /// </summary>
    public static System.Action<DApiAccessResult> receptionTransactionEvent;
    public static System.Action<DApiAccessResult> receptionEffectMeasureDataEvent;


    /// <summary>
    /// Cast to int and sent along with the player data upload.
    /// </summary>
    public enum PlayerDataSaveMode
    {
        Normal = 1,
        PointLeague = 2,
    };


    public static DinosaurApiVersion apiVersion = null;

    /// <summary>
    /// Master data version the device is taken to hold; 0 means unset, and CheckResume then adopts
    /// the server's version.
    /// </summary>
    public static int deviceMasterVer = 0;


    // for Save Data
    public const string USED_GAMECENTER_ID  = "USED_GAMECENTER_ID";
    public const string PLAYER_ID_KEY       = "SAVE_PLAYER_ID";
    public const string PLAYER_NAME_KEY     = "SAVE_PLAYER_NAME";
    public const string NUM_LAUNCH_KEY = "NUM_LAUNCH";
    public const string AUTH_TOKEN_KEY = "AUTH_TOKEN";
    public const string AUTH_CONTINUE_ID_KEY = "AUTH_CONTINUE_ID";
    public const string AUTH_CONTINUE_PASS_KEY = "AUTH_CONTINUE_PASS";//caution

    public const string GameScene = "Game";
    public const string GameCenter = "GameCenter";
    public const string Facebook = "Facebook";

    /// <summary>
    /// When false, resuming the app skips CheckResume, so no version check or fresh login happens.
    /// </summary>
    private static bool isCheckResume = true;



    /******/
    /* AppLaunch Tracking */
    /******/
    private const string MAT_ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";
    private const string MAT_CONVERSION_KEY = "YOUR_MAT_CONVERSION_KEY";
    private const string MAT_PACKAGE_NAME = "jp.jalnorix.DragonDragon";

    private static Facebook.Unity.InitDelegate hcs;
    /// <summary>
    /// Initializes the Facebook SDK on first load, with InitCallback on completion and OnHideUnity
    /// for hiding; if it is already initialized, only the app activation is logged.
    /// </summary>
    private void Awake()
    {
        if (!global::Facebook.Unity.FB.IsInitialized)
        {
            global::Facebook.Unity.FB.Init(this.InitCallback, this.OnHideUnity, null);
        }
        else
        {
            global::Facebook.Unity.FB.ActivateApp();
        }

    }

    private void InitCallback()
    {
        if (global::Facebook.Unity.FB.IsInitialized)
        {
            global::Facebook.Unity.FB.ActivateApp();
            global::Facebook.Unity.FB.Mobile.FetchDeferredAppLinkData(this.DeepLinkCallback);
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Logs the deferred app link, preferring Url and falling back to TargetUrl only when Url is
    /// empty.
    /// </summary>
    private void DeepLinkCallback(Facebook.Unity.IAppLinkResult result)
    {
        Debug.Log("FB DeepLinkCallback ");
        if (!string.IsNullOrEmpty(result.Url))
        {
            Debug.Log("FB DeepLinkCallback result:" + result.Url);
        }
        else
        {
            if (!string.IsNullOrEmpty(result.TargetUrl))
            {
                Debug.Log("FB DeepLinkCallbacK TargetUrl:" + result.TargetUrl);
            }
        }
    }

    /// <summary>
    /// Called from OnApplicationPause and acts only on resume, logging activation and initializing
    /// the SDK first if it is not ready.
    /// </summary>
    private void FbApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (global::Facebook.Unity.FB.IsInitialized)
            {
                global::Facebook.Unity.FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                global::Facebook.Unity.FB.Init( () => 
                {
                // Once Facebook SDK is initialized, logging an app event
                   global::Facebook.Unity.FB.ActivateApp();
              }); 
            }
        }
    }

    /// <summary>
    /// The Facebook SDK calls this when its UI hides or shows the game; timeScale 0 freezes
    /// time-based updates while the game is hidden.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    

    public static void SetCheckResume(bool b)
    {
        isCheckResume = b;
    }

    public static bool GetCheckResume()
    {
        return isCheckResume;
    }

    /// <summary>
    /// ログイン
    /// </summary>
    public static void Login()
    {
        // Requires Init to have run; accountManager is null before that.
        accountManager.TokenLogin();
    }
        
    /// <summary>
    /// ログアウト
    /// </summary>
    public static void Logout()
    {
        accountManager.SendLogout();
    }

    /// <summary>
    /// 管理データサーバ送信
    /// </summary>
    public static void SendPlayerData(System.Action<DApiAccessResult> act = null,
                                    AccountManager.PlayerDataSaveMode mode = AccountManager.PlayerDataSaveMode.Normal)
    {
        // Replaces any earlier callback, so passing null (the default) also clears one still
        // waiting; the callback fires from dataSendReceiver.
        receptionTransactionEvent = act;
        accountManager.SendTransactionData(mode);
    }

    /// <summary>
    /// 効果測定データ送信
    /// </summary>
    public static void SendEffectMeasureData(System.Action<DApiAccessResult> act = null)
    {
        DebugPlayMode.Log("AccountManager SendEffectMeasureData begin");

        // Same replacement rule as SendPlayerData; this callback also receives player-data upload
        // results, since both uploads share one receiver.
        receptionEffectMeasureDataEvent = act;
        accountManager.SendTransactionEffectMeasureData();
    }

    /// <summary>
    /// 管理データサーバ送信コールバックの削除
    /// </summary>
    public static void ResetCallbackSendPlayerData()
    {
        receptionTransactionEvent = null;
    }

    /// <summary>
    /// 効果測定データ送信コールバックの削除
    /// </summary>
    public static void ResetCallbackEffectMeasureData()
    {
        receptionEffectMeasureDataEvent = null;
    }

    /// <summary>
    /// 初プレイ登録
    /// </summary>
    public static void FirstPlayRegister()
    {
        accountManager.SendFirstPlayRegister();
    }



    public static void SetGameCenterAccount()
    {
        // Stores the current social ID when social login is in use, otherwise clears it, for
        // StorageGameCenterAccountCheck to compare later.
        if (PlatformManager.UsedSocial())
        {
            PlayerPrefs.SetString(USED_GAMECENTER_ID, PlatformManager.GetSocialID());
        }
        else
        {
            PlayerPrefs.SetString(USED_GAMECENTER_ID, null);
        }
    }

    public static void SetStoragePlayerId(int playerId)
    {
        PlayerPrefs.SetInt(PLAYER_ID_KEY, playerId);
    }

    public static int GetStoragePlayerId()
    {
        return PlayerPrefs.GetInt(PLAYER_ID_KEY, 0);
    }

    public static void SetStorageLaunchNum(int count)
    {
        PlayerPrefs.SetInt(NUM_LAUNCH_KEY, count);
    }

    public static int GetStorageLaunchNum()
    {
        return PlayerPrefs.GetInt(NUM_LAUNCH_KEY, 0);
    }

    public static bool StorageGameCenterAccountCheck()
    {
        string gameCenterId = PlatformManager.GetSocialID();
        string storageId = PlayerPrefs.GetString(USED_GAMECENTER_ID);

        // Both absent counts as a match: no social ID and nothing stored, since GetString defaults
        // to empty. Otherwise plain string equality decides, e.g. "abc" against "abc" is true,
        // null against "abc" is false.
        if(gameCenterId == null && storageId.Length == 0)
        {
            DebugPlayMode.Log("sameCheck=" + true + "\nGameCenterId=" + gameCenterId + "\nStorageId=" + storageId);
            return true;
        }


        bool sameCheck = gameCenterId == storageId;
        DebugPlayMode.Log("sameCheck=" + sameCheck + "\nGameCenterId=" + gameCenterId + "\nStorageId=" + storageId);
        return sameCheck;
    }

    public static void SetAuthenticationToken(string token)
    {
        PlayerPrefs.SetString(AUTH_TOKEN_KEY, token);
    }

    public static string GetAuthenticationToken()
    {
        return PlayerPrefs.GetString(AUTH_TOKEN_KEY, string.Empty);
    }

    public static void SetAuthenticationContinueId(string continueId)
    {
        PlayerPrefs.SetString(AUTH_CONTINUE_ID_KEY, continueId);
    }

    public static string GetAuthenticationContinueId()
    {
        return PlayerPrefs.GetString(AUTH_CONTINUE_ID_KEY, string.Empty);
    }

    public static void SetAuthenticationContinuePW(string continuePW)
    {
        PlayerPrefs.SetString(AUTH_CONTINUE_PASS_KEY, continuePW);
    }

    public static string GetAuthenticationContinuePW()
    {
        return PlayerPrefs.GetString(AUTH_CONTINUE_PASS_KEY, string.Empty);
    }


    public static bool already = false;



    /// <summary>
    /// ログインイベントのデリゲート
    /// </summary>
    public delegate void LoginEvent(GameAuthentication.AuthenticationTokenResult result);
    /// <summary>
    /// Each event starts with an empty delegate so Invoke works with no subscribers.
    /// </summary>
    public static event LoginEvent loginEvent = delegate{};

    /// <summary>
    /// プレイヤー作成イベントのデリゲート
    /// </summary>
    public delegate void CreatePlayerEvent(DApiAccessResult result);
    public static event CreatePlayerEvent createPlayerEvent = delegate{};

    /// <summary>
    /// ログアウトイベントのデリゲート
    /// </summary>
    public delegate void LogoutEvent(DApiAccessResult result);
    public static event LogoutEvent logoutEvent = delegate{};


    /// <summary>
    /// Passed to returnTips to say where the resume or login flow stopped.
    /// </summary>
    public enum ActionRetureKind
    {
        ForceDlVersion,
        masterDataVersion,
        CheckNetwork,
        NetworkServerCheck,
        ApiVersionReceiver,
        Error,
    };

    /// <summary>
    /// リターンログイン準備イベントのデリゲート
    /// </summary>
    public delegate void ReturnTips(ActionRetureKind kind);
    public static event ReturnTips returnTips = delegate{};

    /// <summary>
    /// 管理データイベントのデリゲート
    /// </summary>
    public delegate void SendTransactionDataEvent(DApiAccessResult result);
    public static event SendTransactionDataEvent sendTransactionEvent = delegate{};

    /// <summary>
    /// Reports a stop in the flow to subscribers and ends the platform loading indicator; Error is
    /// the default used by request failures.
    /// </summary>
    public static void ActionReturnTips(ActionRetureKind kind = ActionRetureKind.Error)
    {
        DebugPlayMode.LogError("ActionReturnTips kind:" + kind);
        returnTips.Invoke(kind);
        PlatformManager.FinishLoading();
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// On pause, a logged-in player (one with a name) is logged out unless CheckSendData refuses,
    /// and after a database error the app quits. On resume, CheckResume restarts the login flow if
    /// isCheckResume allows it.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if(isPause)
        {
            if(Application.platform != RuntimePlatform.Android)
            {
            }

            if(DApiReceiverData.playerData.playerName != null)
            {
                if (CheckSendData())
                {
                    SendLogout();
                }

                if(TipsGUI.dbError)
                {
                    Application.Quit();
                }
            }

            if(TipsGUI.dbError)
            {
                Application.Quit();
            }
        }
        else if(isCheckResume)
        {
            StartCoroutine(CheckResume());
        }
        FbApplicationPause(isPause);
    }


    void OnApplicationQuit()
    {
        if(DApiReceiverData.playerData.playerName != null)
        {
            if (CheckSendData())
            {
                SendLogout();
            }
        }
    }


    bool CheckSendData()
    {
        // Both conditions are checked; sending is refused during the tutorial or before the map
        // objects finish loading.
        bool result = true;

        // tutorial now
        if(TutorialController.InTutorialNow())
        {
            result = false;
        }

        // doesn't map load
        if(!StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            result = false;
        }
        return result;
    }


    void Init()
    {
        // Only the first instance becomes accountManager and builds the request components; any
        // later instance destroys its whole GameObject, keeping a single set of static components.
        if(!accountManager)
        {
            accountManager = this.gameObject.GetComponent<AccountManager>();

            // The names passed to SetSendMsg match private receiver methods below that nothing in
            // this class calls directly, so renaming one side without the other disconnects that
            // result.
            loginAuthentication = gameObject.AddComponent<GameAuthentication>();
            loginAuthentication.SetSendMsg(gameObject, "TokenLoginReceiver");

            createPlayerAuthentication = gameObject.AddComponent<GameAuthentication>();
            createPlayerAuthentication.SetSendMsg(gameObject, "createPlayerReceiver");

            logoutAuthentication = gameObject.AddComponent<GameAuthentication>();
            logoutAuthentication.SetSendMsg(gameObject, "LogoutReceiver");

            dApiAccess = gameObject.AddComponent<DApiAccess>();
            dApiAccess.SetSendMsg(gameObject, "dataSendReceiver");

            verApiAccess = gameObject.AddComponent<DApiAccess>();
            verApiAccess.SetSendMsg(gameObject, "GetApiVersionReceiver");

            infoApiACcess = gameObject.AddComponent<DApiAccess>();
            infoApiACcess.SetSendMsg(gameObject, "GetInfoReceiver");

			// Only the code JA selects Japanese; every other code falls back to English.
			string lang = PlatformManager.GetLocalLanguageCode ();
			if(lang == "JA") { Localization.language="Japanese"; }
			else { Localization.language="English"; }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Gates the login on resume. It waits each frame for the social platform, then stops with a
    /// tip if there is no network, a forced-download version or newer master data. Only after that
    /// does it fetch announcements and log in.
    /// </summary>
    IEnumerator CheckResume()
    {
        while (!PlatformManager.SocialReady())
        {
            yield return 0;
        }

        if (!NetworkChecker.CheckNetwork())
        {
            NetworkChecker.AppearAlertView();
            CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
            ActionReturnTips(ActionRetureKind.CheckNetwork);
            yield break;
        }

        // Cleared so the loop below waits for this fetch; GetApiVersionReceiver stores a value
        // only on a successful reply.
        apiVersion = null;
        yield return StartCoroutine(verApiAccess.GetDinosaurApiVersion());
        while (apiVersion == null)
        {
            yield return 0;
        }

        if(TipsGUI.UpperVersion( apiVersion.forceDlVersion, PlatformManager.GetAppVersion() ))
        {
            CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
            ActionReturnTips(ActionRetureKind.ForceDlVersion);
            yield break;
        }

        // Example: on the first resume, a server version of 6 sets deviceMasterVer to 6 and
        // passes; if the server later reports 7, 6 < 7 stops here.
        if(deviceMasterVer == 0)
        {
            deviceMasterVer = apiVersion.masterDataVersion;
        }

        if(deviceMasterVer < apiVersion.masterDataVersion)
        {
            CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
            ActionReturnTips(ActionRetureKind.masterDataVersion);
            yield break;
        }

		// Announcements are fetched without waiting; TokenLogin starts straight after.
		this.StartCoroutineAsync (infoApiACcess.GetMasterAnnouncement ());

        TokenLogin();

        yield break;
    }

    private void TokenLogin()
    {
        // The result arrives in TokenLoginReceiver.
        StartCoroutine(loginAuthentication.AuthenticationTokenGet(GameAuthentication.ContinueAuthentication.AUTHENTICATION_TOKEN_IMEI_USER_FIND));
    }
        
    private void SendLogout()
    {
        DebugPlayMode.Log("SendLogou begin");
        // already is set by a successful login, so nothing is sent before one.
        if(already)
        {
            // begin battle item on
            if (TutorialController.InTutorialBattleItemSetPhaseNow())
            {
                return;
            }

            // Last play time is recorded only once the map has loaded.
            if(StageDirectorWithServer.makeMapObjectLoadEnd)
            {
                DinoDateTime.SetLastPlayTime();
            }

            DinoStorageDataAccess.EffectMeasureDataSaveToDevice();
            DebugPlayMode.Log("Effect Measure Save");

            var guildDialog = GuildDialog.GetGuildDialog();
            if (guildDialog != null)
            {
                guildDialog.UpdateMessageViewTimeOnChatTab();
            }
            // Uses plain StartCoroutine, so this upload starts in this call, just ahead of the
            // logout request.
            SendTransactionData(PlayerDataSaveMode.Normal, false);
            StartCoroutine(logoutAuthentication.Logout(DApiReceiverData.playerData.playerNo, PlatformManager.GetUIID()));
            
        }
    }

    private void SendTransactionEffectMeasureData()
    {
        DebugPlayMode.Log("SendEffectMeasureData begin");
        if(already)
        {
            // begin battle item on
            if (TutorialController.InTutorialBattleItemSetPhaseNow())
            {
                return;
            }

            SendPlayerData spd = SetSendPlayerData();
            this.StartCoroutineAsync(dApiAccess.SendEffectMeasureData(DApiReceiverData.playerData.playerNo, spd));
        }
    }


    private void SendTransactionData(PlayerDataSaveMode mode = PlayerDataSaveMode.Normal, bool multithread = true)
    {
        // Skipped unless the current player kind is a player and TipsGUI.transactionDataLoad is
        // false.
        if(CurrentPlayer.IsPlayer() && !TipsGUI.transactionDataLoad)
        {
            SendPlayerData spd = SetSendPlayerData();
            DebugPlayMode.Log("MakeSendData");
            // Both branches pass the multithread value on as the last argument.
            if(multithread)
            {
                this.StartCoroutineAsync(dApiAccess.SetPlayerData(DApiReceiverData.playerData.playerNo, (int)mode, spd, true));
            }
            else
            {
                StartCoroutine(dApiAccess.SetPlayerData(DApiReceiverData.playerData.playerNo, (int)mode, spd, multithread));
            }
        }
    }

    /// <summary>
    /// Bundles the current DApiReceiverData state into one SendPlayerData; shared by the data
    /// upload, the effect-measure upload and logout.
    /// </summary>
    public static SendPlayerData SetSendPlayerData()
    {
        SendPlayerData spd = new SendPlayerData();

        spd.Init(
            DApiReceiverData.playerData,
            DApiReceiverData.playerGoals,
            DApiReceiverData.leagueData,
            DApiReceiverData.dinosaurDatas,
            DApiReceiverData.habitatDataLists,
            DApiReceiverData.decorationDataLists,
            DApiReceiverData.nestDataLists,
            DApiReceiverData.labDataLists,
            DApiReceiverData.foodHouseDataLists,
            DApiReceiverData.obstacleDataLists,
            DApiReceiverData.coinPotDataLists,
            DApiReceiverData.jewelMineDataLists,
            DApiReceiverData.storageDataLists,
            DApiReceiverData.evolutionTempleDataLists,
            DApiReceiverData.magicTempleDataLists,
            DApiReceiverData.melranorMansionDataLists,
            DApiReceiverData.GetMapVariousData()
            );

		return spd;
    }

    private void SendFirstPlayRegister()
    {
        StartCoroutine(createPlayerAuthentication.CreatePlayer(DApiReceiverData.playerData.playerName));
    }

    private void DBConnectionReceiver()
    {
        DebugPlayMode.LogError("DBError ApplicationQuit");
        Application.Quit();
    }

    private void TokenLoginReceiver(DApiAccessResult result)
    {
        // Success marks the session as logged in, which SendLogout and the effect-measure upload
        // require, then notifies loginEvent subscribers.
        if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            GameAuthentication.AuthenticationTokenResult data = (GameAuthentication.AuthenticationTokenResult)result.apiObjData;
            already = true;
            loginEvent.Invoke(data);
            // Skipped when status is 3 or a gift check is already running.
            if (data.status != 3 && !GiftManager.CHECKING_GIFT_NOW)
            {
                GiftManager.GetGiftManager().CheckGiftNow();
            }
        }
        else
        {
            // Failure path shared by the receivers: flag the error, show an alert naming
            // DBConnectionReceiver (which quits), quit on an alert button, and tell subscribers.
            TipsGUI.dbError = true;
            PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
            RegistApplicationQuit();
            ActionReturnTips();
        }
    }

    private void createPlayerReceiver(DApiAccessResult result)
    {
        DebugPlayMode.Log("CreatePlayerReceiver code:" + result.code);
        if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            createPlayerEvent.Invoke(result);
        }
        else
        {
            TipsGUI.dbError = true;
            PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
            RegistApplicationQuit();
            ActionReturnTips();
        }
    }

    private void LogoutReceiver(DApiAccessResult result)
    {
        // Effect-measure data is reset for the dinosaur master count and saved only on success;
        // logoutEvent fires either way.
        if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            EffectMeasureData.dinosaurClear(DApiReceiverData.dinosaurMasters.Length);
            DinoStorageDataAccess.EffectMeasureDataSaveToDevice();
        }
        logoutEvent.Invoke(result);
    }

    private void GetApiVersionReceiver(DApiAccessResult result)
    {
        if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            // Storing the value ends the wait loop in CheckResume.
            apiVersion = result.apiObjData as DinosaurApiVersion;
        }
        else
        {
            TipsGUI.dbError = true;
            PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
            RegistApplicationQuit();
            ActionReturnTips(ActionRetureKind.ApiVersionReceiver);
        }
    }
        
    private void dataSendReceiver(DApiAccessResult result)
    {
        // One DApiAccess serves both uploads, so every result goes to sendTransactionEvent and to
        // each callback that is set; the ResetCallback methods clear them.
        sendTransactionEvent.Invoke(result);

        if(receptionTransactionEvent != null)
        {
            receptionTransactionEvent(result);
        }

        if(receptionEffectMeasureDataEvent != null)
        {
            receptionEffectMeasureDataEvent(result);
        }
    }

    private void GetInfoReceiver(DApiAccessResult result)
    {
        if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            // The announcement is applied only when a MainGUI exists.
            if( MainGUI.GetMainGUI() )
            {
                MainGUI.GetMainGUI().SetAnnounce();
            }
        }
        else
        {
            TipsGUI.dbError = true;
            PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
            RegistApplicationQuit();
            ActionReturnTips();
        }
    }

    public static string UseLoginSdkName()
    {
        // Android uses Facebook; every other platform uses GameCenter.
        string ret = AccountManager.GameCenter;
        if(Application.platform == RuntimePlatform.Android)
        {
            ret = AccountManager.Facebook;
        }
        return ret;
    }

    public void RegistApplicationQuit()
    {
        // Subscribes on every call, so each failure adds another quit handler for the alert
        // button.
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent += WaitApplicationQuit;
    }

    private void WaitApplicationQuit(string butttonName)
    {
        Application.Quit();
    }
}
