/*
 * Android bridge for platform services. Many methods build an AndroidJavaClass for the plugin
 * activity and call one of its static Java methods by name. Alerts and notifications go through
 * the Prime31 Etcetera Android plugin, and social queries forward to FacebookAccountManager or the
 * Facebook SDK. Local notifications pair plugin scheduling with PlayerPrefs: each returned id is
 * stored under a "NotifiCationKey;" prefix so it can later be cancelled by key. Apart from those
 * PlayerPrefs entries, the class holds no state.
 */
using UnityEngine;
using DinosaurLib;


public class PlatformManager {

	/// <summary>
	/// Fully qualified Java class whose static methods the AndroidJavaClass calls below invoke.
	/// </summary>
	private const string AndroidJavaClassRoot = "jp.jalnorix.DragonDragon.PluginManagerActivity";

	// =========================
	// Unity側から呼び出すメソッド
	// =========================




	public static string GetUIID()
	{
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		// Returns the string from the Java static GetIMEI unchanged.
		return javaClass.CallStatic<string>("GetIMEI");

    }

    public static string GetLocalCountryCode()
    {
        string countryCode = string.Empty;
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		countryCode = javaClass.CallStatic<string>("GetLocalCountryCode");





        // Normalizes case for callers, so "us" becomes "US"; a null from Java would throw here.
        countryCode = countryCode.ToUpper();

        return countryCode;
    }

    public static string GetLocalLanguageCode()
    {
        string languageCode = string.Empty;
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		languageCode = javaClass.CallStatic<string>("GetLocalLanguage");
		
	
		
		languageCode = languageCode.ToUpper();
		
		return languageCode;
	}

	public static bool UsedSocial()
	{
		return FacebookAccountManager.usedFacebook;
	}

    public static bool SocialReady()
    {
        return  FacebookAccountManager.checkStatus;
    }

    public static string GetSocialID()
    {
        return FacebookAccountManager.facebookId;
    }

    public static string GetAppVersion()
    {
    	AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
    	return javaClass.CallStatic<string>("GetPackageName");
    }


    public static string GetSystemInfo()
    {
        // The initial text is replaced by the Java result before returning.
        string info = "UnitySysInfo";
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		info = javaClass.CallStatic<string>("GetSystemInfo");
		
	
		
		return info;
	}

	public static string GetOsInfo()
	{
		string info = "UnityOsInfo";
		
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		info = javaClass.CallStatic<string>("GetOsInfo");

		return info;
    }


    public static void SetLocalNotification(string msg, int second, string key)
	{
        // scheduleNotification returns the notification id, and that id is saved as an int. Key
        // "EneryKey" stores it at "NotifiCationKey;EneryKey", replacing any earlier id for the
        // same key.
        PlayerPrefs.SetInt("NotifiCationKey;" + key,
        Prime31.EtceteraAndroid.scheduleNotification((long)second,
            Localization.Get("LocalNotificationAppTitle"),
            msg, 
            msg,
            key, 
            "small_icon",
            "large_icon",
            -1));
	}
    
	public static void CancelLocalNotification(string key)
	{

        // A stored 0 (the default for keys never scheduled) means nothing to cancel. Resetting to
        // 0 afterwards makes a repeated cancel do nothing.
        if (PlayerPrefs.GetInt("NotifiCationKey;" + key,0) != 0)
		{
			Prime31.EtceteraAndroid.cancelNotification(PlayerPrefs.GetInt("NotifiCationKey;" + key));
            PlayerPrefs.SetInt("NotifiCationKey;" + key, 0);
        }
	}

	public static void MoveReviewPage(string callObject, string method,int uid)
	{
		string title = Localization.Get("ReviewTitle");
		string text = Localization.Get("ReviewWord");
		string cancel = Localization.Get("LATER");

		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
        javaClass.CallStatic("CheckRating", uid);
	}

	/// <summary>
	/// Apptentivesの表示可否
	/// </summary>
	/// <returns><c>true</c>, if event name was apptentived, <c>false</c> otherwise.</returns>
	/// <param name="eventName">Event name.</param>
	public static bool ApptentiveCanShowInteractionForEventchar(string eventName)
	{
		// Always returns false, because the initial true is overwritten before the return.
		bool ret = true;

		//Apptentiveは使わない
		ret = false;

		return ret;
	}

	/// <summary>
	/// Apptentive表示処理
	/// </summary>
	/// <param name="uid">レビュー数計算用のユーザID</param>
	/// <param name="eventName">イベント名称　特定条件に使用可能</param>
	public static void CheckRating(int uid,string eventName)
	{
		string title = Localization.Get("ReviewTitle");
		string text = Localization.Get("ReviewWord");
		string cancel = Localization.Get("LATER");
		
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		// Only uid is passed to the Java CheckRating method.
		javaClass.CallStatic("CheckRating", uid);
		
	}

    /// <summary>
    /// アラートビュー　ネットワークエラー発生
    /// </summary>
    /// <param name="callObject"></param>
    /// <param name="method"></param>
    public static void NetworkErrorAlert(string callObject, string method)
    {
        string title = Localization.Get("NetworkTitle");
        string text = Localization.Get("NetworkWord");
        string cancel = Localization.Get("TryAgain");

        DebugPlayMode.Log("title:" + title + "\ntext"+ text);

        // Shows a single TryAgain button; clicks reach listeners of the plugin's
        // alertButtonClickedEvent, such as NetworkChecker.
        Prime31.EtceteraAndroid.showAlert(title, text, cancel);
    }

	/// <summary>
	/// アラートビュー　DBエラー発生
	/// </summary>
	/// <param name="callObject"></param>
	/// <param name="method"></param>
	public static void DBErrorAlert(string callObject, string method)
	{
		string title = Localization.Get("DBErrorTItle");
		string text = Localization.Get("DBErrorWord");
		DebugPlayMode.Log("DBErrorAlert title:" + title + "\ntext" + text+"\ncallObject:"+callObject+"\nmethod:"+method);

		Prime31.EtceteraAndroid.showAlert(title, text, Localization.Get("OK"));
	}

	/// <summary>
	/// OSバージョンアップアラート
	/// </summary>
	/// <param name="sendObject"></param>
	/// <param name="methodname"></param>
	/// <param name="forced"></param>
	public static void VersionUpAlert(GameObject sendObject, string methodname, bool forced)
	{

		string title;
		string body;
		string Left;
		string Right;

		// Forced updates get a single OK button, other updates an Update and a Later button. Both
		// forced checks must agree, because Right is empty in the forced case.
		if (forced)
		{
			title = Localization.Get("ForcedUpdateTitle");
			body = Localization.Get("ForcedUpdateWord");
			Left = Localization.Get("OK");
			Right = string.Empty;
		}
		else
		{
			title = Localization.Get("UpdateTitle");
			body = Localization.Get("UpdateWord");
			Left = Localization.Get("Update");
			Right = Localization.Get("LATER");
		}

		if (forced)
		{
			Prime31.EtceteraAndroid.showAlert(title, body, Left);
		}
		else
		{
			Prime31.EtceteraAndroid.showAlert(title, body, Left, Right);
		}
	}

	/// <summary>
	///　Xml2で使用したアラートを再利用して新規作成
	/// </summary>
	public static void WaitAlert()
	{
		string title = Localization.Get("CAUTION");
		string text = Localization.Get("DBUpdate");
		Prime31.EtceteraAndroid.showAlert(title, text, Localization.Get("OK"));
	}

    public static void CreateAlert(string title,string message)
    {
        Prime31.EtceteraAndroid.showAlert(title, message, Localization.Get("OK"));
    }

    /// <summary>
    /// アラートビュー　他の機器でログイン
    /// </summary>
    /// <param name="callObject"></param>
    /// <param name="method"></param>
    public static void OtherDeviceLoginAlert(string callObject, string method)
    {
        string title = Localization.Get("CAUTION");
        string text = Localization.Get("OtherDeviceWord");

        Prime31.EtceteraAndroid.showAlert(title, text, Localization.Get("OK"));
    }


    /// <summary>
    ///FBのアクセストークン取得
    ///</summary>
	public static string GetFBAccessToken()
	{
		return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
    }

    /// <summary>
    ///FBセッションが有効か
    ///</summary>
	public static bool CheckValidAccessToken()
	{
		// Reports the Facebook SDK's own login state.
		return Facebook.Unity.FB.IsLoggedIn;
    }
    
    /// <summary>
    ///FBのリクエスを送る
    ///</summary>
    public static void SendFBAppRequest(string[] friendIDs ,GameObject requestObject )
    {
		//Moved to Facebook Handlers
    }

    public static void OpenFBPage()
    {
        AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
        javaClass.CallStatic("OpenFBPage");
    }

	/// <summary>
	/// Facebook ログイン
	/// </summary>
	/// <param name="rcvObj">Rcv object.</param>
	public static void FBLogin(GameObject rcvObj)
	{
		FacebookAccountManager.PlaingFBLogin();
	}

	public static void FBSendAppRequest(string[] friendIDs, GameObject requestObject)
	{
		FacebookAccountManager.FBAppRequest(friendIDs);
    }

	public static void StartLoading()
	{
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		javaClass.CallStatic("ShowIndicator");
	}

	public static void FinishLoading()
	{
		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		javaClass.CallStatic("CloseIndicator");
	}

	public static NativeMemoryInfo GetNativeMemoryInfo()
	{
		NativeMemoryInfo memInfo = null;

		AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
		string val= javaClass.CallStatic<string>("GetNativeMemoryInfo");
		// LitJson fills the object by member name, so the Java JSON must use the keys deviceRam,
		// usageMemory and lowMemory.
		memInfo = LitJson.JsonMapper.ToObject<NativeMemoryInfo>(val);

		return memInfo;
    }

    public static bool IsAmazonStore()
    {
        AndroidJavaClass javaClass = new AndroidJavaClass(AndroidJavaClassRoot);
        bool val = javaClass.CallStatic<bool>("isAmazonStore");
        Debug.Log("isAmazonStore is" + val);
        return val;
    }

	
	
	/// <summary>
	/// Keyboardのsizeを計算する。
	/// </summary>
	public static int GetKeyboardSize()
	{
		// Starting value, replaced by the measured height before any use.
		int height = 340;
		using(AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// Walks currentActivity, its mUnityPlayer field and getView through JNI to reach the
			// Unity view.
			AndroidJavaObject viewRoot = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call <AndroidJavaObject>("getView");
			using(AndroidJavaObject jcRect = new AndroidJavaObject("android.graphics.Rect"))
			{
				//ウィンドウサイズを取得
				viewRoot.Call("getWindowVisibleDisplayFrame",jcRect);
				// Screen height minus the visible frame height is the part of the screen the
				// visible frame does not cover, in pixels.
				height = Screen.height - jcRect.Call<int>("height");
			}
			
		}
		
		height += 130;


		// Converts pixels to a 960-high reference. With Screen.height 1920 and a 1200-pixel
		// visible frame, 720 + 130 = 850, and 850 times 0.5 gives 425.
		float scale = 960f / Screen.height;

		// The cast truncates toward zero, so 425.9 becomes 425.
		height = (int)(height * scale);

		DebugPlayMode.Log("GetKeyboardSize Screen.height:" + Screen.height + " height:" + height);
		
		return height;
	}
}
