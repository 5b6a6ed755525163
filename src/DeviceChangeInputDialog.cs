/*
 * Runs the new-device side of the transfer. The user types an ID and password, and a first server
 * call with argument 1 checks them and returns the account for a confirm window. A second call
 * with argument 2 performs the transfer and saves the returned token and credentials. Three child
 * windows (input, confirm and result) are shown one at a time, and BackButton steps back through
 * them. Replies arrive by message at ConfirmReceiver and DeviceChangeReceiver, which clear the
 * busy flag set before each request, and _pageType decides whether the flow ends by quitting
 * (settings) or by handing over to the tips screen.
 */
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;
using DinosaurLib;

public class DeviceChangeInputDialog : Dialog {
	public const string PB_PATH = "Prefab/Setting/DeviceChangeInputDialog";

	/** ルート */
	private GameObject _root;
	/** 認証引継レイヤー */
	private DeviceChangeLayer _deviceChangeLayer;
	/** ページの種類 */
	private Page_Kind _pageType;
	/** インプットウィンドウ */
	[SerializeField]
	private GameObject inputWindow;
	/** ID */
	[SerializeField]
	private UILabel idLabel;
	/** パスワード */
	[SerializeField]
	private UILabel passwordLabel;
	/** 説明 */
	[SerializeField]
	private UILabel instructLabel;
	/** ok */
	[SerializeField]
	private GameObject inputOkButton;
	/** 確認ウィンドウ */
	[SerializeField]
	private GameObject confirmWindow;
	/** ユーザ名 */
	[SerializeField]
	private UILabel userNameViewLabel;
	/** LV */
	[SerializeField]
	private UILabel lvViewLabel;
	/** ID */
	[SerializeField]
	private UILabel idViewLabel;
	/** 結果ウィンドウ */
	[SerializeField]
	private GameObject resultWindow;
	/** 結果情報 */
	[SerializeField]
	private UILabel resultInfoLabel;
	/** 黒 */
	[SerializeField]
	private GameObject bgBlack;
	/** グレー */
	[SerializeField]
	private GameObject bgGray;


	/** inputをしているラベル */
	private UILabel inputLabel;

	/** 有効なコードとパスワードかどうか */
	private bool isValidCodeAndPassword;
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
		// While the keyboard is open, the field chosen in ButtonMessageReceiver mirrors the typed
		// text every frame and validity is rechecked. Any error message is wiped as soon as typing
		// starts.
		if( iosKeyBoardController && iosKeyBoardController.active ) {
			inputLabel.text = iosKeyBoardController.text;
			UpdateCodeAndPasswordValid(false);
			instructLabel.text = string.Empty;
		}
	}

	/** 初期化 */
	public void Initalize(GameObject root, DeviceChangeLayer deviceChangeLayer, Page_Kind pageType) {
		_root = root;
		_deviceChangeLayer = deviceChangeLayer;
		_pageType = pageType;
		// Registering with the layer lets the layer's back button forward to this dialog's
		// BackButton.
		SetAnchorCamera(Page_Kind.MAIN, null, false);

		_deviceChangeLayer.SetCurrentDialog(this.gameObject);
		_deviceChangeLayer.SetTitle(Localization.Get("DeviceChangeInputTitle"));
		_deviceChangeLayer.SetAnnounce(Localization.Get("DeviceChangeInputAnnounce"));

        idLabel.text = string.Empty;
        passwordLabel.text = string.Empty;

        instructLabel.text = string.Empty;
		// The update is forced so the OK button's collider and colour match the empty, invalid
		// fields even when the cached flag already reads false.
		UpdateCodeAndPasswordValid(true);

		inputWindow.SetActive(true);
		confirmWindow.SetActive(false);
		resultWindow.SetActive(false);
	}

	/** ボタンからのメッセージング */
	public void ButtonMessageReceiver(string buttonName)
	{
		if(BusyDialog() == true){
			return;
		}

		switch(buttonName){
		case "IDInputFrame":
			// inputLabel records which field Update should write the keyboard text into.
			inputLabel = idLabel;
			ShowKeyBoard(idLabel.text);
			break;
		case "PassInputFrame":
			inputLabel = passwordLabel;
			ShowKeyBoard(passwordLabel.text);
			break;
		case "InputOKButton":
			// Busy stays set until ConfirmReceiver runs, so no other button reacts during the
			// request.
			Dialog.SetBusy(true);
			StartCoroutine(Confirm ());
			break;
		case "ConfirmOKButton":
			Dialog.SetBusy(true);
			StartCoroutine(DeviceChange());
			break;
		case "ConfirmCancelButton":
			StartCoroutine(DeviceChangeCancel());
			break;
		case "ResultOKButton":
			StartCoroutine(DeviceChangeResultOK());
			break;
		default:
			DebugPlayMode.LogError("ERROR: InputDeviceChangeCodeDialog.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}


	/** キーボード表示 */
	private void ShowKeyBoard(string word){
		// The keyboard opens with the field's current text, so the user edits it rather than
		// starting over.
		iosKeyBoardController = IosKeyBoardController.Open(word, TouchScreenKeyboardType.NamePhonePad);
	}

	/** IDとパスワードの有効チェック */
	private void UpdateCodeAndPasswordValid(bool isForceUpdate = false){
		// Both fields must be 1 to 10 ASCII letters or digits, and the password is only checked
		// once the ID passes. For example, "abc123" passes, while "", "ab-1" or an 11-character
		// string fails.
		bool isValid = Regex.Match(idLabel.text, @"^[a-zA-Z0-9]{1,10}$").Success;
		if(isValid){
			isValid = Regex.Match(passwordLabel.text, @"^[a-zA-Z0-9]{1,10}$").Success;
		}

		// The button is only touched when validity changes or a refresh is forced, which keeps
		// Update from recolouring it every frame.
		if(isValid != isValidCodeAndPassword || isForceUpdate){
			isValidCodeAndPassword = isValid;
			inputOkButton.GetComponent<Collider>().enabled = isValidCodeAndPassword;
			inputOkButton.GetComponent<ButtonBase>().InitColorRegister(Color.white);
			inputOkButton.GetComponent<ButtonBase>().ChangeColor(isValidCodeAndPassword == false);
		}
	}

	/** 確認開始 */
	private IEnumerator Confirm(){
		NowLoading.SetLoadingDragon(true, true);
		// Yielding one frame lets the loading indicator appear before the request is built.
		yield return null;

		//認証トークンを取得
		string token = AccountManager.GetAuthenticationToken();
		yield return null;

		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
		// The result is delivered by method name to ConfirmReceiver on this object.
		cAccess.SetSendMsg(gameObject, "ConfirmReceiver" );
		// The arguments go in this order: 1, the password, the ID, then the token.
		yield return StartCoroutine(cAccess.GetDeviceChange(1, passwordLabel.text, idLabel.text, token));

		NowLoading.SetLoadingDragon(false, true);
	}

	/** 確認受信 */
	private void ConfirmReceiver(DApiAccessResult result){

		// A missing payload becomes null, which falls into the error branch below.
		DeviceChangeData deviceChangeData = result.apiObjData != null ? (DeviceChangeData)result.apiObjData : null;

		//statusが2ならば
		if(deviceChangeData != null && deviceChangeData.status == 2){
			instructLabel.text = string.Empty;
			ChangeConfirm(deviceChangeData);

		} else {
			idLabel.text = string.Empty;
			passwordLabel.text = string.Empty;

			UpdateCodeAndPasswordValid(true);

			inputWindow.SetActive(true);
			confirmWindow.SetActive(false);
			resultWindow.SetActive(false);

			instructLabel.text = Localization.Get("DeviceChangeInputInstructError");
		}

		// Busy is cleared on both paths, so the user can retry.
		Dialog.SetBusy(false);
		string str = string.Format("ConfirmReceiver code:{0} msg:{1}", result.code, result.msg);
		DebugPlayMode.Log(str);
	}

	/** 確認表示 */
	private void ChangeConfirm(DeviceChangeData deviceChangeData){
		_deviceChangeLayer.SetTitle(Localization.Get("DeviceChangeConfirmTitle"));
		_deviceChangeLayer.SetAnnounce(Localization.Get("DeviceChangeConfirmAnnounce"));

		userNameViewLabel.text = deviceChangeData.nickName;
		// The level is derived from total experience. The "#,0" format shows a uid of 1234567 as
		// "1,234,567".
		lvViewLabel.text = CalcPlayerLv.CalcLv(deviceChangeData.totalExp).ToString();
		idViewLabel.text = string.Format("{0:#,0}", deviceChangeData.uid);

		inputWindow.SetActive(false);
		confirmWindow.SetActive(true);
		resultWindow.SetActive(false);
	}

	/** デバイスチェンジ開始 */
	private IEnumerator DeviceChange(){
		// This step uses the full loading screen, while the confirm step uses only the loading
		// dragon.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));

		//認証トークンを取得
		string token = AccountManager.GetAuthenticationToken();
		yield return null;

		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
        cAccess.SetSendMsg(gameObject, "DeviceChangeReceiver" );
		// This is the same call as in Confirm with argument 2. The labels still hold the confirmed
		// values, because the confirm window hides the input window.
		yield return StartCoroutine(cAccess.GetDeviceChange(2, passwordLabel.text, idLabel.text, token));

		yield return StartCoroutine(NowLoading.DisableNowLoading(0.0f));

	}

	/** デバイスチェンジ受信 */
	private void DeviceChangeReceiver(DApiAccessResult result){

		DeviceChangeData deviceChangeData = result.apiObjData != null ? (DeviceChangeData)result.apiObjData : null;

		//statusが1ならば
		if(deviceChangeData != null && deviceChangeData.status == 1){
			//結果表示
			ChangeResult();
			//トークンを変更
			AccountManager.SetAuthenticationToken(deviceChangeData.token);
			// The new token replaces the stored one, and the entered ID and password become this
			// device's continue credentials, which DeviceChangeIssueDialog reads on open.
			AccountManager.SetAuthenticationContinueId(idLabel.text);
			AccountManager.SetAuthenticationContinuePW(passwordLabel.text);

			// The player id is stored only on the tips path; the settings path quits the
			// application after the result.
			if(_pageType == Page_Kind.TIPS){
				AccountManager.SetStoragePlayerId( deviceChangeData.uid );
			}
		} else {
			// On failure the confirm window stays open behind the alert, so the user can retry or
			// cancel.
			SetOKDinalog(ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("DeviceChangeResultError"), null);
		}

		Dialog.SetBusy(false);
		string str = string.Format("DeviceChangeReceiver code:{0} msg:{1}", result.code, result.msg);
		DebugPlayMode.Log(str);
	}

	/** 結果表示 */
	private void ChangeResult(){
		// The layer is destroyed once the result shows, so its back button no longer reaches this
		// dialog and only ResultOKButton leaves.
		_deviceChangeLayer.Close();

		if(_pageType == Page_Kind.SETTING){
			// From settings, other backgrounds are hidden and the gray backdrop is used; from
			// tips, only the black backdrop is enabled.
			FindObjectOfType<MainSettingUI>().HideOtherBg();
			bgBlack.SetActive(false);
			bgGray.SetActive(true);

			resultInfoLabel.text = Localization.Get("DeviceChangeResultInfoOfSetting");
		} else {
			bgBlack.SetActive(true);
			resultInfoLabel.text = Localization.Get("DeviceChangeResultInfoOfTips");
		}

		inputWindow.SetActive(false);
		confirmWindow.SetActive(false);
		resultWindow.SetActive(true);
	}

	/** デバイスチェンジキャンセル */
	private IEnumerator DeviceChangeCancel(){
		// Cancelling from the confirm window closes the layer and this dialog entirely instead of
		// returning to the input window.
		_deviceChangeLayer.Close();
		CloseDialog();
		if(_pageType == Page_Kind.TIPS){
			TipsGUI.GetTipsGUI().SetActiveNewPlayArea(true);
		}
		yield return null;
	}

	/** デバイスチェンジ結果OK */
	private IEnumerator DeviceChangeResultOK(){
		// The stored alert flag is reset to 0 before leaving.
		PlayerPrefs.SetInt("KEY_ALERT_DEVICECHANGE_SHOW", 0);
		if(_pageType == Page_Kind.SETTING){
			CloseDialog();
			// The settings path closes the dialog and quits the application, while the tips path
			// starts the main flow through TipsGUI.
			Application.Quit ();
		} else {
			TipsGUI.GetTipsGUI().DeviceChangeStartMain();
			CloseDialog();
		}
		yield return null;
	}

	void SetOKDinalog(ICON_TYPE type, string title, string ward, System.Action callback = null) {

		GameObject alertDialog = (GameObject)Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog") as GameObject);

		SetDialogPostion(alertDialog, _root.transform);
		alertDialog.GetComponent<AlertBt1Dialog>().Initalize(
			type,
			title,
			ward,
			Page_Kind.SETTING,
			callback,
			true,
			"OK");
		UIPanel panel = alertDialog.GetComponent<UIPanel>();
		panel.renderQueue = UIPanel.RenderQueue.StartAt;
		// Starting the alert panel's render queue at 4500 draws it above panels with lower queue
		// values.
		panel.startingRenderQueue = 4500;
	}	

	/** Backボタンアクション */
	public void BackButton()
	{
		if(BusyDialog() == true){ return; }

		// What Back does depends on the visible window. From input it closes the dialog and
		// reopens select-mode (settings) or restores the tips play area. From confirm it returns
		// to input with the typed values kept. From the result window it does nothing.
		if(inputWindow.activeSelf){
			CloseDialog();

			if(_pageType == Page_Kind.SETTING){
				// Busy is set before the replacement dialog is created, matching the way the
				// select-mode dialog opens this one.
				SetBusy(true);
				GameObject deviceChangeSelectModeDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeSelectModeDialog" ) as GameObject );
				SetDialogPostion(deviceChangeSelectModeDialog, _root.transform);
				deviceChangeSelectModeDialog.GetComponent<DeviceChangeSelectModeDialog>().Initalize(_root, _deviceChangeLayer, _pageType);
			} else {
				_deviceChangeLayer.Close();
				TipsGUI.GetTipsGUI().SetActiveNewPlayArea(true);
			}
		} else if(confirmWindow.activeSelf){
			_deviceChangeLayer.SetTitle(Localization.Get("DeviceChangeInputTitle"));
			_deviceChangeLayer.SetAnnounce(Localization.Get("DeviceChangeInputAnnounce"));
			instructLabel.text = string.Empty;
			inputWindow.SetActive(true);
			confirmWindow.SetActive(false);
			resultWindow.SetActive(false);

			SoundManager.PlaySE(SoundManager.SE_TYPE.CLOSE_BUTTON);
		} 
	}
}
