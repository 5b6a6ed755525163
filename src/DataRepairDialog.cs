/*
 * A repair dialog that offers a Facebook login, sends a support mail through DinosaurLib.Util, or
 * closes. After a successful login, it finishes the platform loading, runs the Facebook login
 * processing, opens the tips GUI and destroys this dialog object.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using Prime31;

public class DataRepairDialog : Dialog
{

	private const string REVIEW_METHOD_NAME = "ReviewAction";

	public const string PB_PATH = "Prefab/Dialog/DataRepairDialog";

	private bool openFb = false;

	void OnEnable(){
		DebugPlayMode.Log("DataRepairDialog Enable");
	}
	void OnDisable(){
		DebugPlayMode.Log("DataRepairDialog Disable");
	}
	#region define methods

	public void Initalize()
	{
		SetAnchorCamera(Dialog.Page_Kind.BATTLE);
	}

	#endregion

	#region Button messages

	void ButtonMessageReceiver(string val)
	{
		if (BusyDialog())
		{
			return;
		}
		switch (val)
		{
		case "buttonConnectFB":
			ConnectFB();
			break;
			
		case "Close":
			CloseDialog(true, true);
			break;

		case "buttonRepair":
			SendMail();
			break;
		}
	}
	
	private void ConnectFB(){
		// openFb stops a second login request while one is open, and it is cleared on failure so
		// the player can try again.
		if(!openFb){
			openFb = true;
			List<string> permission = new List<string>();
			permission.Add("public_profile");
			permission.Add("email");
			permission.Add("user_friends");
			FB.LogInWithReadPermissions(permission, AuthCallback);
		}
	}
	
	private void AuthCallback(ILoginResult result){
		// Counts as a success only when the SDK reports a login and the result was not cancelled.
		if(FB.IsLoggedIn && !result.Cancelled) {
			// Get currently logged in user
			var token = AccessToken.CurrentAccessToken;
			Debug.Log("User ID:" + token.UserId);
			LoginSuccess();
		} else {
			DebugPlayMode.Log("Facebook failed result:" + result.Error);
			openFb = false;
		}
	}
	
	private void LoginSuccess(){
		PlatformManager.FinishLoading();
		FacebookAccountManager.FacebookLoginOkProcessing();
		TipsGUI.CreateTipsGui();
		// Destroys the object directly instead of going through CloseDialog.
		Destroy(this.gameObject);
	}
	
	private void LoginFailed(P31Error error){
		DebugPlayMode.Log("Facebook failed :" + error.message);
		DebugPlayMode.Log("error code:" + error.code + "\nerror domain:" + error.domain + "\nuser info:" + error.userInfo);
		
		openFb = false;
	}

	/// <summary>
	/// Emailを送る
	/// </summary>
	private void SendMail(){
		DinosaurLib.Util.SendMail();
	}

	/// <summary>
	/// レビューページへ移動する
	/// </summary>
	private void MoveReviewPage(){
		// Passes this object's name and REVIEW_METHOD_NAME so that PlatformManager can call back
		// to it by name.
		PlatformManager.MoveReviewPage( this.gameObject.name, REVIEW_METHOD_NAME, AccountManager.GetStoragePlayerId() );
	}

	#endregion Button messages

}
