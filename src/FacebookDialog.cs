/*
 * Starts a Facebook SDK login that requests the public_profile, email and user_friends read
 * permissions. On success it finishes platform loading, runs the Facebook login processing,
 * creates the tips GUI and destroys itself.
 */
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// FacebookDialog.
/// </summary>
public class FacebookDialog : Dialog {
	public const string PB_PATH = "Prefab/Setting/FacebookDialog";
	
	private bool openFb = false;
	
	void OnEnable() {
		DebugPlayMode.Log("FacebookDialog Enable");
	}
	
	void OnDisable() {
		DebugPlayMode.Log("FacebookDialog Disable");
	}
	
	public void Initalize(){

		SetAnchorCamera(Page_Kind.BATTLE, null, false);
	}

	/// <summary>
	/// ボタンメッセージ
	/// </summary>
	private void ButtonMessageReceiver( string val ) {
		if( BusyDialog() ){ return; }
		
		switch(val){
		case "buttonConnectFB":		// FB接続ボタン
			ConnectFB ();
			break;
		case "Close":
			CloseDialog();
			break;
		case "buttonCancel":
			CloseDialog();
			break;
		}
	}

	private void ConnectFB ()
	{
		// openFb blocks repeated login requests until AuthCallback reports a failure or a cancel.
		if (!openFb) {
			openFb = true;
			var perms = new System.Collections.Generic.List<string>(){"public_profile", "email", "user_friends"};
			FB.LogInWithReadPermissions(perms, AuthCallback);
		}
	}
	
	/// <summary>
	/// FB認証完了後
	/// </summary>
	private void LoginSuccess(){

		PlatformManager.FinishLoading();

		FacebookAccountManager.FacebookLoginOkProcessing();

		TipsGUI.CreateTipsGui();
		Destroy(gameObject);
	}

	private void AuthCallback(ILoginResult result)
	{
		// Success needs the SDK to report a login and the result not to be cancelled; otherwise
		// the flag is reset so the button can try again.
		if (FB.IsLoggedIn && !result.Cancelled) {
			var aToken = AccessToken.CurrentAccessToken;
			Debug.Log("User ID:" + aToken.UserId);
			LoginSuccess ();
		} else {
			DebugPlayMode.Log("Facebook failed result:" + result.Error);
			openFb = false;
		}
	}
}
