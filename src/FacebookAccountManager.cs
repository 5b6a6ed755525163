/*
 * Runs a Facebook sign-in flow for the game and keeps its outcome in static fields that other code
 * polls. The first instance registers itself in Start and survives scene loads. It then uses the
 * SDK state and the stored launch count to decide whether to start login now or only mark the
 * check as done. The login coroutine waits for a network, may show a Yes/Later alert, then reuses
 * a session or logs in; on success it reads the user's id and name from "/me". firstCheckReceive
 * is the step marker shared by the coroutine, the alert callback and the SDK callbacks, and Reset
 * clears every flag after a failure.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;
using LitJson;
using Prime31;

public class FacebookAccountManager : MonoBehaviour {
	public static bool usedFacebook = false;
	public static bool checkStatus = false;			///< 로그인 체크 
	public static bool userCancel = false;			///< 사용자가 취소했을때
	/// <summary>
	/// Non means still waiting for an alert answer, the two dialog values hold that answer, and
	/// LoginBusy is the only state in which LoginSuccess requests profile data.
	/// </summary>
	public enum FirstReciveKind{Non, FacebookDialogOnYes, FacebookDialogOnCancel, LoginBusy};
	public static FirstReciveKind firstCheckReceive = FirstReciveKind.Non;
	public static string facebookId = null;			///< 디바이스 ID
	public static string facebookName = null;			///< 디바이스 Name 
	const string FAIL_CANCEL_MESSAGE = "User canceled log in.";
	const string HOME_CANCEL_MESSAGE = "User canceled operation.";
	
	public const int START_NO_FACEBOOK_COUNT = 0;
	/// <summary>
	/// Login starts automatically at launch count 0 and at each positive multiple of 10, e.g. 10,
	/// 20, 30; counts such as 7 or 13 only set checkStatus.
	/// </summary>
	public const int START_NO_FACEBOOK_TERM_COUNT = 10;
	
	public static bool returnTipsFlag = false;
		
		
	public const string TipsSdkLoginNoCount 		= "TipsSdkLoginNoCount";	///< 로그인 자동실행 누적 카운트 
	
	
	public class FacebookStatus {
		public Texture2D picture = null;
		public string name = null;
		public string Id = null;
		public string pictureUrl = null;
		public bool isPicture = false;
	}	
	
	public static FacebookAccountManager facebookAccountManager = null;
	
	void Start() {
		// Only the first instance becomes the singleton; a later one removes just this component,
		// not its GameObject.
		if( facebookAccountManager == null ) {
			
			facebookAccountManager = this;
			AccountManager.returnTips += new AccountManager.ReturnTips(ReturnTips);
			
			DontDestroyOnLoad(gameObject);
			Debug.Log("FacebookAccountManager FB.IsLoggedIn :" + FB.IsLoggedIn);
			Debug.Log("FacebookAccountManager FB.IsInitialized :" + FB.IsInitialized);
			Debug.Log("FacebookAccountManager AccessToken.CurrentAccessToken.TokenString :" + AccessToken.CurrentAccessToken);
			if ( FB.IsInitialized == false ) {
				StartCoroutine(startLogin());
			} else if ( FB.IsLoggedIn == true ) {
				FacebookAccountManager.firstCheckReceive = FacebookAccountManager.FirstReciveKind.LoginBusy;
				LoginSuccess();
			} else {
				int loginCount = AccountManager.GetStorageLaunchNum();
				Debug.Log("FacebookSDK loginCount:" + loginCount);
				
				// Facebook 갯수설정이 0이거나 나머지가 0이면 로그인
				if(loginCount == START_NO_FACEBOOK_COUNT || (loginCount % START_NO_FACEBOOK_TERM_COUNT == 0 && loginCount > 0)) 
				{
					StartCoroutine(LaunchFBLogin());
				}
				else 
				{
					FacebookAccountManager.checkStatus = true;	
				}
			}
		} else {
			Destroy(this);
		}
	}

	/// <summary>
	/// Same decision as in Start, run instead of it once FB.IsInitialized turns true when Start found
	/// the SDK not yet initialized, since before init
	/// FB.IsLoggedIn can still read false for an existing session.
	/// </summary>
	IEnumerator startLogin()
	{
		// Waits one frame, then polls every 0.2 seconds with no time limit.
		yield return null;
		while(FB.IsInitialized == false) {
			yield return new WaitForSeconds(0.2f);
		}
		
		Debug.Log("FacebookAccountManager FB.IsLoggedIn :" + FB.IsLoggedIn);
		Debug.Log("FacebookAccountManager FB.IsInitialized :" + FB.IsInitialized);
		if(FB.IsLoggedIn == true) 
		{
			FacebookAccountManager.firstCheckReceive = FacebookAccountManager.FirstReciveKind.LoginBusy;
			LoginSuccess();
		}
		else 
		{
			int loginCount = AccountManager.GetStorageLaunchNum();
			Debug.Log("FacebookSDK loginCount:" + loginCount);
			
			// Facebook 갯수설정이 0이거나 나머지가 0이면 로그인
			if(loginCount == START_NO_FACEBOOK_COUNT || (loginCount % START_NO_FACEBOOK_TERM_COUNT == 0 && loginCount > 0)) 
			{
				StartCoroutine(LaunchFBLogin());
			}
			else 
			{
				FacebookAccountManager.checkStatus = true;	
			}
		}
	}
	
	/// 로그인
	public void FBLogin() {		
		var perms = new List<string>(){"public_profile","email","user_friends"};
		FB.LogInWithReadPermissions(perms, AuthCallback);
	}
			
	/// 로그인 완료 후 Callback
	void AuthCallback(ILoginResult result) {	
		// Success is judged by FB.IsLoggedIn rather than by the result; any other outcome,
		// including a cancel, logs out, clears all flags through Reset and shows the tips GUI.
		if(FB.IsLoggedIn == true) {
			AccessToken aToken = AccessToken.CurrentAccessToken;
			Debug.Log("Login Success id:" + aToken.UserId);
			LoginSuccess();
		} else {
			Debug.Log("User cancelled login");
			FB.LogOut();
			PlatformManager.FinishLoading();
			Reset();
			TipsGUI.CreateTipsGui();
		}
	}
	
	/// UI 진입시 초기화
	private void OnEnable() {
		DebugPlayMode.Log("FacebookAccountManager Enable");
		
		AccountManager.returnTips += new AccountManager.ReturnTips(ReturnTips);
	}
	
	/// UI 퇴장시 초기화
	private void OnDisable() {
		DebugPlayMode.Log("FacebookAccountManager Disable");
		
		AccountManager.returnTips -= new AccountManager.ReturnTips(ReturnTips);
	}
	
	/// 리턴 
	private void ReturnTips(AccountManager.ActionRetureKind kind) {
		// The kind is ignored; the flag only records that returnTips was raised, and
		// ReFacebookLogin clears it.
		returnTipsFlag = true;
	}
	
	/// 다시 로그인
	public void ReFacebookLogin() {
		returnTipsFlag = false;
		
		// Retries only while no login has succeeded; firstCheckReceive must go back to Non because
		// LaunchFBLogin waits on the alert while it is Non.
		if(usedFacebook == false) 
		{
			checkStatus = false;
			firstCheckReceive = FirstReciveKind.Non;
			StartCoroutine(LaunchFBLogin());
		}
	}
	
	/// 계정 데이타 확인
	private void CheckAccountData() {
		// Error is reported only when no transaction data is loaded and no stored game center
		// account is found.
		if( TipsGUI.transactionDataLoad == false && AccountManager.StorageGameCenterAccountCheck() == false ) {
			AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
		}
	}
	
	/// Facebook 로그인 처리과정 
	private IEnumerator LaunchFBLogin() {
		// 네트워크가 연결될때 까지 대기 
		while( NetworkChecker.CheckNetwork() == false ) {
			// Polls once a second with no time limit, so login never starts while offline.
			yield return new WaitForSeconds(1);
		}
	
		// 페이스북 로그인/ 로그인 확인 창 
		string storageAccount = PlayerPrefs.GetString("USED_GAMECENTER_ID", string.Empty);
		// The alert is shown only when nothing is stored under this key; with a stored value the
		// flow goes straight to LoginCheck.
		if( storageAccount == null || storageAccount.Length == 0 ) {			
			// FBCheckAlertResponse removes this handler itself after the first click.
			EtceteraAndroidManager.alertButtonClickedEvent += FBCheckAlertResponse;
			var title = Localization.Get("FirstFacebookLoginAlertTitle");
			var text = Localization.Get("FirstFacebookLoginAlertText");
			var later = Localization.Get("LATER");
			EtceteraAndroid.showAlert(title, text, "Yes", later);
			while( firstCheckReceive == FirstReciveKind.Non ) {
				yield return new WaitForSeconds(1);
			}
			
			// On Later, FBCheckAlertResponse has already set userCancel and checkStatus, so the
			// coroutine just ends.
			if( firstCheckReceive == FirstReciveKind.FacebookDialogOnCancel ) {
				yield break;
			}
		}		
		// Set here because the path without an alert never passes through FBCheckAlertResponse,
		// and LoginCheck acts only on this value.
		firstCheckReceive = FirstReciveKind.FacebookDialogOnYes;
		LoginCheck();
	}
	
	/// 로그인 체크 
	private void LoginCheck() {
		if( firstCheckReceive == FirstReciveKind.FacebookDialogOnYes ) {
			// Moving to LoginBusy first stops a repeated call from starting a second login and
			// lets LoginSuccess continue to the profile request.
			firstCheckReceive = FirstReciveKind.LoginBusy;
			if( FB.IsLoggedIn == true ) {
				LoginSuccess();
			} else {
				DebugPlayMode.Log("no Session Login");
				FBLogin();
			}
		}
	}
	
	/// 로그인 성공 
	private void LoginSuccess() {
		PlatformManager.FinishLoading();
		DebugPlayMode.Log("FacebookAndroid firstCheckReceive:" + firstCheckReceive.ToString());
		// In any other state this only ends the loading indicator.
		if(firstCheckReceive == FirstReciveKind.LoginBusy) {
			DebugPlayMode.Log("Facebook Login");
			
			FB.API("/me", HttpMethod.GET, SetMeData);
		}
	}	
	
	/// 로그인 실패 
	private void LoginFailed(ILoginResult result) {
		DebugPlayMode.Log("Facebook failed :" + result.Error);
		// A cancel records a declined login and runs the account check; any other error starts the
		// same login request again.
		if(result.Cancelled) {
			DebugPlayMode.Log("Facebook Cancel");
			usedFacebook = false;
			checkStatus = true;
			userCancel = true;
			firstCheckReceive = FirstReciveKind.FacebookDialogOnYes;
			PlatformManager.FinishLoading();
			
			CheckAccountData();
		} else {			
			var perms = new List<string>(){"public_profile","email","user_friends"};
			FB.LogInWithReadPermissions(perms, AuthCallback);
		}
	}
	
	/// facebook 데이타 수신 
	private void SetMeData(IResult result) {
		try {
			DebugPlayMode.Log("Facebook SetMeData: " + result.ToString());
			// A null dictionary or a missing "id" or "name" key throws, and the catch below treats
			// that like a failed login.
			IDictionary<string, object> dict = result.ResultDictionary;
			facebookId = dict["id"] as string;
			facebookName = dict["name"] as string;
			DebugPlayMode.Log( string.Format("Facebook My Id = {0}, name = {1}", facebookId, facebookName));
		} catch( System.Exception e ) {
			DebugPlayMode.Log( string.Format("SetMeData error e:{0}", e.ToString()));
			FB.LogOut();
			PlatformManager.FinishLoading();
			Reset();
			TipsGUI.CreateTipsGui();
			return;
		}

		// Returning to FacebookDialogOnYes lets a later LoginCheck run again.
		usedFacebook = true;
		checkStatus = true;
		firstCheckReceive = FirstReciveKind.FacebookDialogOnYes;
		PlatformManager.FinishLoading();
		CheckAccountData();
	}
	
	/// 데이타 검색 
	private object GetDictionaryData(object data, string key) {
		// Returns the value for key from a KeyValuePair<string,object> or a
		// Dictionary<string,object>, and null for a null key, no match or any other type; data
		// must not be null, since GetType is called on it.
		if (key == null) {
			return null;
		}
		DebugPlayMode.Log( "GetDictionaryData datatype:" + data.GetType().ToString() + " key:" + key);
				
		if( data.GetType() == typeof(System.Collections.Generic.KeyValuePair<string,object>)) {
			System.Collections.Generic.KeyValuePair<string, object> getDataKey = (System.Collections.Generic.KeyValuePair<string, object>) data;
			if( key == getDataKey.Key ) {
				return getDataKey.Value;
			}
		} else if( data.GetType() == typeof(System.Collections.Generic.Dictionary<string,object>)) {
			System.Collections.Generic.Dictionary<string, object> getDataKey = (System.Collections.Generic.Dictionary<string,object>) data;
			foreach( KeyValuePair<string, object> keyData in getDataKey ) {
				if( key == keyData.Key ) {
					return keyData.Value;
				}
			}
		} else if( data.GetType() == typeof(JsonObject)) {
			System.Collections.Generic.Dictionary<string, object> getDataKey = (System.Collections.Generic.Dictionary<string,object>) data;
			foreach( KeyValuePair<string, object> keyData in getDataKey ) {
				if( key == keyData.Key ) {
					return keyData.Value;
				}
			}
		}
		return null;
	}
	
	/// APP REQUEST
	public static void FBAppRequest(string[] friendIDs) {
		var title = Localization.Get("AppRequestTitle");
		var text = Localization.Get("AppRequestText");
		Dictionary<string, string> data = new Dictionary<string, string>();
		if( friendIDs != null ) {
			data.Add("to", string.Join(",", friendIDs));
		} else {
			data.Add("filters", "app_non_users");
		}
		data.Add("title", title);
		data.Add("message", text);
		List<object> filters = new List<object>{"app_non_users"};
		List<string> to = new List<string>();
		if( friendIDs != null ) {
			to.AddRange( friendIDs );
		}
		// Sends text as the message to the given ids (an empty list when friendIDs is null),
		// always filtered to app_non_users.
		FB.AppRequest(text, to, filters, null, 0, string.Empty, title, null);
	}
	
	/// FriendQuest
	public static void SendFrinedRequest(string facebookId) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("id", facebookId);		
	}
	
	/// Plaing Facebook Login 
	public static void PlaingFBLogin() {
		// Forces the state to FacebookDialogOnYes so LoginCheck acts, and clears the cancel and
		// check flags; the singleton must already be set by Start.
		firstCheckReceive = FirstReciveKind.FacebookDialogOnYes;
		userCancel = false;
		checkStatus = false;
		facebookAccountManager.LoginCheck();
	}
	
	/// Dialog Yes/Cancel패턴 처리 
	private static void FBCheckAlertResponse(string buttonName) {
		// Any button other than "Yes", including the localized Later, counts as a cancel.
		if ( buttonName == "Yes" ) {
			DebugPlayMode.Log("Facebook Alert YES Push");
			firstCheckReceive = FirstReciveKind.FacebookDialogOnYes;
		} else {
			DebugPlayMode.Log("Facebook Alert No Push");
			firstCheckReceive = FirstReciveKind.FacebookDialogOnCancel;
			userCancel = true;
			checkStatus = true;
		}
		EtceteraAndroidManager.alertButtonClickedEvent -= FBCheckAlertResponse;
	}
	
	/// FacebookLogin 실행 
	public static void FacebookLoginOkProcessing() {
		PlayerPrefs.SetInt(TipsSdkLoginNoCount, 0);
	}
	
	/// 초기화 
	public static void Reset() {
		usedFacebook = false;
		checkStatus = false;
		userCancel = false;
		firstCheckReceive = FirstReciveKind.Non;
	}
	
	/// Post on Wall
	public static void PostToWall()
	{
		string text = Localization.Get("PostToWallName");
		string description = Localization.Get("PostToWallDescription");
		string caption = Localization.Get("PostToWallCaption");
		string imageURL = "http://assets.game.example/fb/Icon180.png";
		// The JP country code selects its own image.
		if (PlatformManager.GetLocalCountryCode() == "JP")
		{
			imageURL = "http://assets.game.example/fb/Icon180-jp.png";
		}
		
		string AppStoreId;
		
		// A result of 1 from osJudgment selects the first store link, and any other value the
		// second.
		if (DinosaurLib.Util.osJudgment() == 1)
		{
			AppStoreId = "https://link.game.example/store-a";
		}
		else
		{
			AppStoreId = "https://link.game.example/store-b";
		}
		
		System.Uri linkURL = new System.Uri (AppStoreId);
		
		FB.FeedShare(string.Empty, linkURL, text, caption, description, new System.Uri(imageURL), string.Empty, null);
	}
}
