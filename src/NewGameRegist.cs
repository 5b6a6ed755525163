/*
 * Runs the first-play registration dialog as a phase machine: Initalize sets the starting phase
 * and shows the matching controls, and ButtonMessageReceiver advances the phase by button name.
 * The welcome phase pages through three tip texts before name entry. Name entry polls the
 * on-screen keyboard in Update, validates the result in CheckName and moves to confirmation. YES
 * leads to the contract step, and accepting the contract leads to a final step whose Next button
 * hides this object and returns to the prologue. The shared tips label from TipsGUI is rewritten
 * at each step.
 */
using UnityEngine;
using Firebase.Analytics;
using DinosaurLib;

/// <summary>
/// 新規登録UI
/// </summary>
public class NewGameRegist : MonoBehaviour {

	/// <summary>
	/// 表示フェーズ.
	/// </summary>
	public enum Phase{
		/// <summary>
		/// SDK操作手順説明画面.
		/// </summary>
		SDK_CONFIRM,
		/// <summary>
		/// 名前入力画面.
		/// </summary>
		NAME_EDIT,
		/// <summary>
		/// 名前確認画面.
		/// </summary>
		NAME_CONFIRM,
		/// <summary>
		/// 完了画面(defaultトリガーで使用する).
		/// </summary>
		NAME_EDIT_END,
		/// <summary>
		/// Welcome to Dino Travel 画面.
		/// </summary>
		WELCOME,
		/// <summary>
		/// SDK エラー・接続失敗 画面.
		/// </summary>
		SDK_ERROR,
		/// <summary>
		/// アカウント引き継ぎ失敗.
		/// </summary>
		ACCOUNT_CHANGE,
		/// <summary>
		/// ログアウト防止ダイアログ.
		/// </summary>
		LOGOUT_DIALOG,
		/// <summary>
		/// 初回ログイン-挑戦者待ち.
		/// </summary>
		WELCOME_CHALLENGE,
		/// <summary>
		/// 規約同意.
		/// </summary>
		CONTRACT
	}
	public enum Button{
		TYPE_ONE,
		/// <summary>
		/// YESNOのダイアログ
		/// </summary>
		TYPE_TWO
	}
	// プレイヤ－名
	[SerializeField]
	private UILabel playerName;

	// 上のNGUI Root 
	GameObject _root;

	// CONTROLLER
	public GameObject _yesBtn;
	public GameObject _noBtn;
	public GameObject _nextBtn;

	public GameObject _connectFB;
	public GameObject _deviceChangeBtn;
	public GameObject _contactBtn;

	//　ボタン
	[SerializeField] int btnCnt;

	DeviceChangeLayer _deviceChangeLayer;

	//　フェイズ情報
	public Phase phase;

	public KeyBoardController keyBoardController;

	bool openFb;

	private IosKeyBoardController iosKeyBoardController;

	/// <summary>
	/// Only the welcome phase turns the device-change and contact buttons back on; nothing in this
	/// class shows _connectFB again.
	/// </summary>
	private void Awake(){
		_connectFB.SetActive(false);
		_deviceChangeBtn.SetActive(false);
		_contactBtn.SetActive(false);
	}
	// Use this for initialization
	void Start () {}
	/// <summary>
	/// 名前作り始める処理.
	/// </summary>
	void AskNameDialog(){
		//プレイヤー名変更
		phase = Phase.NAME_EDIT;

		playerName.transform.parent.gameObject.SetActive(true);
		_yesBtn.gameObject.SetActive(false);
		_noBtn.gameObject.SetActive(false);
		_nextBtn.gameObject.SetActive(false);

		_connectFB.gameObject.SetActive(false);

		_deviceChangeBtn.SetActive(false);
		_contactBtn.SetActive(false);

		// Opens an ASCII keyboard, which Update then polls every frame while the phase stays
		// NAME_EDIT.
		iosKeyBoardController = IosKeyBoardController.Open(TouchScreenKeyboardType.ASCIICapable);
		TipsGUI.GetTipsGUI().tips.text = Localization.Get("ASK_NAME_2");
	}
	
	// Update is called once per frame
	void Update () {
		if (phase == Phase.NAME_EDIT) {
			if (iosKeyBoardController) {
				if (iosKeyBoardController.active) {
					// Text longer than 10 characters stops updating the label, which keeps the
					// last text of 10 or fewer characters.
					if (iosKeyBoardController.text.Length <= 10) {
						playerName.text = iosKeyBoardController.text;
					}
				} else {
					// Once the keyboard closes, this branch runs every frame until CheckName
					// leaves NAME_EDIT or drops the keyboard reference.
					string text = iosKeyBoardController.text;
					// When NoneWardCheck reports true, a random name from the master name list
					// replaces the typed text.
					if (iosKeyBoardController.NoneWardCheck()) {
						int number = UnityEngine.Random.Range(0, DinosaurLib.DApiReceiverData.masterDinosaurNameLists.Length);
						text = DinosaurLib.DApiReceiverData.masterDinosaurNameLists[number].name;
					}
					CheckName(text);
				}
			}
		}
	}
	/// <summary>
	///  名前変更状態を表示する. フェーズを変更する
	/// </summary>
	public void Initalize(Phase nowPhase, GameObject root){
		_root = root;

		phase = nowPhase;
		playerName.transform.parent.gameObject.SetActive(false);
		_yesBtn.gameObject.SetActive(false);
		_noBtn.gameObject.SetActive(false);
		_nextBtn.gameObject.SetActive(false);
		// Restarts the welcome paging, so the first Next press shows the second tip.
		btnCnt = 0;

		// Phases without a case here only hide the name field and the buttons.
		switch(nowPhase){
		case Phase.NAME_EDIT:
			AskNameDialog();
			break;
		case Phase.NAME_CONFIRM:
			CheckNameDialog();
			break;
		case Phase.WELCOME:
			_deviceChangeBtn.SetActive(true);
			_contactBtn.SetActive(true);
			WelcomeDialog();
			break;
		}
	}
	/// <summary>
	///  名前の問題有無を確認の後、ダイアログを開く.
	/// </summary>
	void CheckName(string name){
		if (!Util.UserInputErrorcheck(name)) {
			// Clearing both keyboard references stops Update from resubmitting the rejected name
			// every frame; CallbackCheckName later opens a fresh keyboard.
			iosKeyBoardController = null;
			keyBoardController = null;
			//不正な名前
			GameObject g = (GameObject)GameObject.Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog"));
			// The alert is parented to this object's grandparent.
			g.transform.parent=this.gameObject.transform.parent.parent;
			g.transform.localScale = new Vector3 (0, 0, 0);
			g.transform.localRotation = new Quaternion (0, 0, 0,0);
			g.transform.localPosition = new Vector3 (0, 0, 10);
			g.GetComponent<AlertBt1Dialog> ().Initalize (Dialog.ICON_TYPE.Exclamation ,Localization.Get("UserErrorInputTitle"),Localization.Get("UserErrorInputInfo") ,Dialog.Page_Kind.TIPS  ,CallbackCheckName , true , "OK");
		} else {
			// 名前を保存
			DApiReceiverData.playerData.playerName = name;
			
			//ローカル保存
			PlayerPrefs.SetString("SAVE_PLAYER_NAME", name);
			
			// The name is stored in player data and PlayerPrefs before confirmation, so choosing
			// NO reopens entry without clearing the stored name.
			CheckNameDialog();
		}
	}

	void CallbackCheckName(){
		TipsGUI.GetTipsGUI().tips.color = Color.black;
		AskNameDialog();
	}
	/// <summary>
	/// 名前の選択.
	/// </summary>
	void CheckNameDialog(){
		phase = Phase.NAME_CONFIRM;
		playerName.transform.parent.gameObject.SetActive(false);
		_yesBtn.gameObject.SetActive(true);
		_noBtn.gameObject.SetActive(true);
		_nextBtn.gameObject.SetActive(false);

		UILabelEx.ChangeLabel(TipsGUI.GetTipsGUI().tips, string.Format(Localization.Get("CHECK_NAME") , DApiReceiverData.playerData.playerName));
		Vector3 tipPosition = _yesBtn.transform.localPosition;
		// Places YES and NO two units below the bottom edge of the tips label; with the label at y
		// 100 and height 40, the buttons sit at y 78, and height/2 is integer division.
		tipPosition.y = TipsGUI.GetTipsGUI().tips.gameObject.transform.localPosition.y - TipsGUI.GetTipsGUI().tips.height/2 - 2;
		_yesBtn.transform.localPosition = tipPosition;
		tipPosition = _noBtn.transform.localPosition ;
		tipPosition.y = TipsGUI.GetTipsGUI().tips.gameObject.transform.localPosition.y - TipsGUI.GetTipsGUI().tips.height/2 - 2;
		_noBtn.transform.localPosition = tipPosition;
	}

	/// <summary>
	/// 各ボタンの処理.
	/// </summary>
	void ButtonMessageReceiver(string buttonName){
		// Button names not matched for the current phase are ignored, as is every button during
		// NAME_EDIT.
		switch(phase){
		case Phase.NAME_EDIT:
			break;
		case Phase.NAME_CONFIRM:
			if (buttonName == "YES") {
				TipsGUI.GetTipsGUI().tips.color = Color.black;
				TipsGUI.GetTipsGUI().tips.text = Localization.Get("ContractBalloon");
				_nextBtn.gameObject.SetActive(true);
				_yesBtn.gameObject.SetActive(false);
				_noBtn.gameObject.SetActive(false);
				phase = Phase.CONTRACT;
			} else if (buttonName == "NO") {
				TipsGUI.GetTipsGUI().tips.color = Color.black;
				AskNameDialog();
			}
			break;
		case Phase.WELCOME:
			if (buttonName == "NextBtn") {
				btnCnt++;
				// Three presses show tip 2, tip 3 and the name prompt; the fourth press resets the
				// count and opens name entry.
				if(btnCnt == 1 ){
					TipsGUI.GetTipsGUI().tips.text = Localization.Get("SDK_CONFIRM_2");
				} else if (btnCnt == 2 ){
					TipsGUI.GetTipsGUI().tips.text = Localization.Get("SDK_CONFIRM_3");
				} else if (btnCnt == 3 ){
					TipsGUI.GetTipsGUI().tips.text = Localization.Get("ASK_NAME_1");
				} else if (btnCnt == 4 ){
					btnCnt = 0;
					AskNameDialog();
				}
			} else if (buttonName == "buttonConnectFB") {
				OpneConnectFB();
			} else if (buttonName == "buttonChangeDevice") {
				OpenChangeDeviceInput();
			} else if (buttonName == "buttonContact") {
				Util.SendMail();
			}
			break;
		case Phase.CONTRACT:
			if (buttonName == "NextBtn") {
				// The contract text dialog receives this component; AcceptContract and
				// DeclineContract are not called anywhere within this class.
				TipsGUI.GetTipsGUI().ShowTextDialog(this);
			}
			break;
		case Phase.NAME_EDIT_END:
			if (buttonName == "NextBtn") {
				this.gameObject.SetActive(false);

				//プロローグに戻る処理
				ReturnFormPrologue();
			}
			break;
		}
	}
	void OpneConnectFB(){
		//データ復活ダイアログ
		GameObject g = (GameObject)GameObject.Instantiate(Resources.Load("Prefab/Dialog/DataRepairDialog"));
		Dialog.SetDialogPostion(g, this.gameObject.transform.parent.parent);
		g.GetComponent<DataRepairDialog>().Initalize();
	}

	void OpenChangeDeviceInput(){
		// Hides the new-play area, then builds the transfer layer first, because the input dialog
		// is initialised with it.
		_root.GetComponent<TipsGUI>().SetActiveNewPlayArea(false);
		// 引継用レイヤー作成
		GameObject deviceChangeLayerObj = (GameObject)GameObject.Instantiate (Resources.Load ("Prefab/Setting/DeviceChangeLayer"));
		Dialog.SetDialogPostion (deviceChangeLayerObj, _root.transform);
		// 引継用コントローラー取得
		_deviceChangeLayer = deviceChangeLayerObj.GetComponent<DeviceChangeLayer> ();
		
		// 引継用レイヤー初期化
		_deviceChangeLayer.Initalize();
		
		// 引き継ぎ　ダイアログを開く
		GameObject dialog = (GameObject)GameObject.Instantiate (Resources.Load ("Prefab/Setting/DeviceChangeInputDialog"));
		Dialog.SetDialogPostion (dialog, _root.transform);
		dialog.GetComponent<DeviceChangeInputDialog> ().Initalize (_root, _deviceChangeLayer, Dialog.Page_Kind.TIPS);
	}
	/// <summary>
	/// プロローグに戻る処理.
	/// </summary>
	void ReturnFormPrologue(){
		_root.GetComponent<TipsGUI>().ReturnFormPrologue();
	}
	/// <summary>
	///  ようこその表示.
	/// </summary>
	void WelcomeDialog(){
		playerName.transform.parent.gameObject.SetActive(false);
		_yesBtn.gameObject.SetActive(false);
		_noBtn.gameObject.SetActive(false);
		_nextBtn.gameObject.SetActive(true);
		TipsGUI.GetTipsGUI().tips.text = Localization.Get("SDK_CONFIRM_1");
	}
	/// <summary>
	/// 合意に成功した場合呼ばれる処理.
	/// </summary>
	void AcceptContract()
	{
		// Moves to the final phase, in which the next Next press hides this object and returns to
		// the prologue.
		phase = Phase.NAME_EDIT_END;
		
		TipsGUI.GetTipsGUI().tips.text = Localization.Get("GO_ISLAND");
		
		TipsGUI.GetTipsGUI().RegistContractFromDialog(true);
	}
	/// <summary>
	/// 合意に拒否した場合呼ばれる処理.
	/// </summary>
	void DeclineContract()
	{
		//アラート表示
		TipsGUI.GetTipsGUI().SetContractDeclineDialog();
	}
}
