/*
 * Runs the old-device side of the transfer. It shows this device's stored continue ID and password
 * and lets the user choose a new password, which is sent to the server with the stored player id
 * and token. The update button is enabled only when the typed password differs from the last saved
 * one and matches the format rule, and a successful reply makes it the new current password. Back
 * returns to the select-mode dialog, and OK closes both the layer and this dialog.
 */
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;
using DinosaurLib;

public class DeviceChangeIssueDialog : Dialog {
	public const string PB_PATH = "Prefab/Setting/DeviceChangeIssueDialog";

	/** ルート */
	private GameObject _root;
	/** 認証引継レイヤー */
	private DeviceChangeLayer _deviceChangeLayer;
	/** ページの種類 */
	private Page_Kind _pageType;
	/** ID */
	[SerializeField]
	private UILabel idLabel;
	/** パスワード */
	[SerializeField]
	private UILabel passwordLabel;
	/** 説明 */
	[SerializeField]
	private UILabel instructLabel;
	/** 更新ボタン */
	[SerializeField]
	private GameObject updateButton;

	/** 現在のパスワード */
	private string currentPassword;

	/** 有効なパスワードかどうか */
	private bool isValidPassword;
	/** キーボードコントローラー */
	private KeyBoardController keyBoardController;
	/** IOS用キーボードコントローラー */
	private IosKeyBoardController iosKeyBoardController;

	void Awake()
	{
		SetPupUpAni(false);
	}

	// Update is called once per frame
	void Update () {
		if( iosKeyBoardController && iosKeyBoardController.active ) {
			passwordLabel.text = iosKeyBoardController.text;
			UpdatePasswordValid(false);
			instructLabel.text = string.Empty;
		}
	}

	/** 初期化 */
	public void Initalize(GameObject root, DeviceChangeLayer deviceChangeLayer, Page_Kind pageType) {
		_root = root;
		_deviceChangeLayer = deviceChangeLayer;
		_pageType = pageType;
		SetAnchorCamera(Page_Kind.MAIN, null, false);

		_deviceChangeLayer.SetCurrentDialog(this.gameObject);
		_deviceChangeLayer.SetTitle(Localization.Get("DeviceChangeIssueTitle"));
		_deviceChangeLayer.SetAnnounce(Localization.Get("DeviceChangeIssueAnnounce"));

		// The ID is display-only; no path in this dialog changes it.
		idLabel.text = AccountManager.GetAuthenticationContinueId();
		currentPassword = AccountManager.GetAuthenticationContinuePW();
		passwordLabel.text = currentPassword;
		instructLabel.text = string.Empty;
		// The forced refresh leaves the button disabled at first, because the label still equals
		// currentPassword.
		UpdatePasswordValid(true);
	}

	/** ボタンからのメッセージング */
	public void ButtonMessageReceiver(string buttonName)
	{
		if(BusyDialog() == true){
			return;
		}

		switch(buttonName){
		case "InputFrame":
			ShowKeyBoard(passwordLabel.text);
			break;
		case "UpdateButton":
			Dialog.SetBusy(true);
			StartCoroutine(UpdatePassword ());
			break;
		case "OKButton":
			// OK ends the whole flow by destroying the shared layer and then closing this dialog.
			_deviceChangeLayer.Close();
			CloseDialog();
			break;
		default:
			DebugPlayMode.LogError("ERROR: IssueDeviceChangeCodeDialog.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}


	/** キーボード表示 */
	private void ShowKeyBoard(string word){
		iosKeyBoardController = IosKeyBoardController.Open(word, TouchScreenKeyboardType.NamePhonePad);
	}

	/** パスワードの有効チェック */
	private void UpdatePasswordValid(bool isForceUpdate = false){
		// The password must differ from currentPassword and be 8 to 10 ASCII letters or digits.
		// For example, "abcd1234" passes if it is not the saved one, and "abc123" is too short.
		bool isValid = passwordLabel.text != currentPassword;
		if(isValid){
			isValid = Regex.Match(passwordLabel.text, @"^[a-zA-Z0-9]{8,10}$").Success;
		}

		if(isValid != isValidPassword || isForceUpdate){
			isValidPassword = isValid;
			updateButton.GetComponent<Collider>().enabled = isValidPassword;
			updateButton.GetComponent<ButtonBase>().InitColorRegister(Color.white);
			updateButton.GetComponent<ButtonBase>().ChangeColor(isValidPassword == false);
		}
	}

	/** 更新開始 */
	private IEnumerator UpdatePassword(){
		NowLoading.SetLoadingDragon(true, true);
		yield return null;

		//ユーザIDと認証トークンを取得
		int uid = AccountManager.GetStoragePlayerId();
		string token = AccountManager.GetAuthenticationToken();
		yield return null;

		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
        // The reply is routed by name to UpdatePasswordReceiver on this object.
        cAccess.SetSendMsg(gameObject, "UpdatePasswordReceiver" );
		yield return StartCoroutine(cAccess.UpdateContinuePassword(uid, token, passwordLabel.text));

		NowLoading.SetLoadingDragon(false, true);
	}

	/** 更新受信 */
	private void UpdatePasswordReceiver(DApiAccessResult result){
        // Success requires the payload to be the integer 1; null or any other value takes the
        // error branch.
        if (result.apiObjData != null && (int)result.apiObjData == 1)
        {
			// currentPassword is updated before the re-check, so the button disables until a
			// different password is typed.
			currentPassword = passwordLabel.text;
			AccountManager.SetAuthenticationContinuePW(currentPassword);
			UpdatePasswordValid(true);
			instructLabel.text = Localization.Get("DeviceChangeIssueInstructUpdateComplete");
		} else {
			// Emptying the field on failure also fails the rule, so the button is disabled.
			passwordLabel.text = string.Empty;
			UpdatePasswordValid(true);
			instructLabel.text = Localization.Get("DeviceChangeIssueInstructUpdateError");
		}

		Dialog.SetBusy(false);
		string str = string.Format("ConfirmReceiver code:{0} msg:{1}", result.code, result.msg);
		DebugPlayMode.Log(str);
	}

	/** Backボタンアクション */
	public void BackButton()
	{
		if(BusyDialog() == true){ return; }

		// Back rebuilds the select-mode dialog with the same root, layer and page type, so the
		// flow can continue from there.
		CloseDialog();
		SetBusy(true);
		GameObject deviceChangeSelectModeDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeSelectModeDialog" ) as GameObject );
		SetDialogPostion(deviceChangeSelectModeDialog, _root.transform);
		deviceChangeSelectModeDialog.GetComponent<DeviceChangeSelectModeDialog>().Initalize(_root, _deviceChangeLayer, _pageType);
	}
}
