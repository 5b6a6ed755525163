/*
 * Sets up the AppsFlyer SDK once and wraps its event and receipt-validation calls. Start turns on
 * background running, portrait orientation and persistence across scenes. It then chooses debug
 * mode from the production setting, turns off device-ID collection and starts the SDK. The static
 * Track and Purchase methods log every call but send to AppsFlyer only in production builds. The
 * instance methods at the end are callback targets that only log what the SDK reports.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerManager : MonoBehaviour {
	/// <summary>
	/// Null until setCurrencyCode runs. PurchaseEvent passes whatever is stored here to
	/// validateReceipt.
	/// </summary>
	private static string _currencyCode = null;
	private bool tokenSent;

	/// <summary>
	/// Event-name strings that can be given to TrackEvent as eventName.
	/// </summary>
	public const string Event_DRAGON_COLLECT_5 = "dragon_collect_5"; //5匹恐竜コレクション
	public const string Event_STARTER_PACK = "starter_pack"; //スターターパック討伐数達成
	public const string Event_LOGIN_BONUS_DAYS = "login_bonus_days"; //通常ログインボーナス日数
	public const string Event_LOGIN_BONUS_3DAYS = "login_bonus_3days"; //3日ログインボーナス
	public const string Event_LOGIN_BONUS_20DAYS = "login_bonus_20days"; //20日ログインボーナス日数
	public const string Event_AREA_CLEAR = "area_clear"; //地域クリア
	public const string Event_AREA_CLEAR_10 = "area_clear_10"; //地域クリア 10
	public const string Event_MELRANOR_MANSION_FINISH = "melranor_mansion_finish"; //アランマンション経営終了
	public const string Event_EXPAND_FINISH = "expand_finish"; //施設拡張終了
	public const string Event_CLAN_JOIN = "clan_join"; //クラン加入
	public const string Event_SEINEGENERATING_FINISH = "seine_generating_finish"; //セインゲーティング終了

	// Use this for initialization
	void Start () {
		
		// These two lines must be added here.
		Application.runInBackground = true;
		Screen.orientation = ScreenOrientation.Portrait;
		
		// Passing the component keeps its whole game object across scene loads, so the callbacks
		// below stay reachable.
		DontDestroyOnLoad (this);

        //Debugモードとriliceモードの設定
        if (DinosaurLib.Setting.IsProd())
        {
            // Debug logging is on for every non-production build.
            AppsFlyer.setIsDebug(false);
        }
        else
        {
            AppsFlyer.setIsDebug(true);
        }
		


		// Neither the IMEI nor the Android ID is collected.
		AppsFlyer.setCollectIMEI(false);
		AppsFlyer.setCollectAndroidID(false);
		AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		// The argument names the game object that receives conversion callbacks, so this object
		// must keep the name AppsFlyerManager.
		AppsFlyer.loadConversionData("AppsFlyerManager");
		AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Setter CustomerUserID(管理ID)
	/// </summary>
	public static void setCustomerUserID(string uid)
	{
		AppsFlyer.setCustomerUserID(uid);
	}

	/// <summary>
	/// Setter CurrencyID(通貨)
	/// </summary>
	public static void setCurrencyCode(string code)
	{
		_currencyCode = code;
		AppsFlyer.setCurrencyCode (code);
	}

	public static void PurchaseEvent(string productId, double revenue, DinosaurLib.PurchaseKind kind, int quantity = 1)
	{
		// This log runs before the production check, so it also appears in builds that send
		// nothing.
		Debug.Log ("AppsFlyerManager PurchaseEvent");
		if (DinosaurLib.Setting.IsProd() == false)
		{
			return;
		}

        //課金アイテム種別
        string type = "normal";
        // StartPack maps to "start_pack" and LimitedTime to "limited_time". Every other kind stays
        // "normal".
        if (kind == DinosaurLib.PurchaseKind.StartPack) type = "start_pack";
        else if (kind == DinosaurLib.PurchaseKind.LimitedTime) type = "limited_time";


        // The receipt and signature sent for validation come from this stored receipt info.
        DinosaurLib.ReceiptInfo info = BillingManager.readReceiptInfo();
        //AppsFlyerの検証用に必要な情報取得
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("af_content_type", type);
        dic.Add("af_content_id", productId);
        dic.Add("af_quantity", quantity.ToString());

        // The listener is registered before validateReceipt so that the result reaches
        // onInAppBillingSuccess or onInAppBillingFailure on this object.
        AppsFlyer.createValidateInAppListener("AppsFlyerManager", "onInAppBillingSuccess", "onInAppBillingFailure");
		AppsFlyer.validateReceipt ("YOUR_GOOGLE_PLAY_LICENSE_KEY", info.receipt, info.signature, revenue.ToString (), _currencyCode, dic);
	}

    /// <summary>
    /// レベルアップイベント送信
    /// </summary>
    public static void TrackLevelEvent(int level)
    {
        Debug.Log("AppsFlyerManager TrackLevelEvent level:" + level);

        if (DinosaurLib.Setting.IsProd() == false)
        {
            return;
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("af_level", level.ToString());
        // For example, level 12 sends af_level_achieved with af_level "12".
        AppsFlyer.trackRichEvent("af_level_achieved", dic);
    }

    /// <summary>
    /// 各種イベント送信
    /// </summary>
	public static void TrackEvent(string eventName, string param, int quantity = 1)
    {
        Debug.Log("AppsFlyerManager TrackEvent event:name:" + eventName + " param:" + param);

        if (DinosaurLib.Setting.IsProd() == false)
        {
            return;
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        // For example, TrackEvent(Event_AREA_CLEAR, "3") sends area_clear with af_param_1 "3" and
        // af_quantity "1".
        dic.Add("af_param_1", param);
		dic.Add("af_quantity", quantity.ToString());
        AppsFlyer.trackRichEvent(eventName, dic);
    }

    //////////////////////////////////////////////////////////////////////
    //アプリ起動後リダイレクトした際のコールバック
    public void didReceiveConversionData(string conversionData)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData);
    }

    // iOS CODE;
    public void didReceiveConversionDataWithError(string error)
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
    }

    //Validate(検証)処理完了時コールバック
    public void onAppOpenAttribution(string validateResult)
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
    }

    public void onAppOpenAttributionFailure(string error)
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
    }

    //課金処理完了時コールバック
    public void onInAppBillingSuccess()
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got onInAppBillingSuccess succcess");
    }

    /// <summary>
    /// A failed validation is only logged. No retry and no further reporting happen here.
    /// </summary>
    public void onInAppBillingFailure(string error)
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got onInAppBillingFailure error = " + error);
    }
}
