/*
 * Runs the device-change section of the settings screen. Button clicks arrive at
 * ButtonMessageReceiver, which either swaps which child panels are visible and sets the title
 * label on the MainSettingUI found on _root, or instantiates a dialog prefab. The device-change
 * button builds a DeviceChangeLayer first and hands it to the select-mode dialog, so every later
 * dialog in that flow works on the same layer. Start must run before any button message, because
 * _mainSettingUI is only assigned there.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// 認証情報引継.
/// </summary>
public class DeviceChange : MonoBehaviour {

	/** ルート */
	[SerializeField] private GameObject _root = null;
	/** デバイスチェンジ */
	[SerializeField] private GameObject _deviceChange = null;
	/** デバイスチェンジ案内 */
	[SerializeField] private GameObject _deviceChangeGuide = null;
	/** お知らせ */
	[SerializeField] private GameObject _announce = null;
	[SerializeField] private UILabel _deviceChangeGuideGuideLabel = null;

	/** 設定メインUI */
	private MainSettingUI _mainSettingUI;
	/** デバイスチェンジレイヤー */
	private DeviceChangeLayer _deviceChangeLayer;

	// Use this for initialization
	private void Start () {
		_mainSettingUI = _root.GetComponent<MainSettingUI>();
		// The guide label is filled only once, from master data already held in DApiReceiverData.
		_deviceChangeGuideGuideLabel.text = DApiReceiverData.masterDeviceChangeGuide.guideText; 
	}

	/** ボタンからのメッセージング */
	public void ButtonMessageReceiver(string buttonName)
	{
		// While any dialog is busy, every button here is ignored, so repeated taps cannot stack
		// duplicate dialogs.
		if(Dialog.BusyDialog() == true){
			return;
		}

		switch(buttonName){
		case "DeviceChangeButton":	// 認証情報引継
			GameObject deviceChangeLayer = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeLayer" ) as GameObject );
			Dialog.SetDialogPostion(deviceChangeLayer, _root.transform);
			_deviceChangeLayer = deviceChangeLayer.GetComponent<DeviceChangeLayer>();
			_deviceChangeLayer.Initalize();
			// Busy is set before the select-mode dialog is created, so other buttons stay blocked
			// until a later dialog clears the flag.
			Dialog.SetBusy(true);

			GameObject deviceChangeSelectModeDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeSelectModeDialog" ) as GameObject );
			Dialog.SetDialogPostion(deviceChangeSelectModeDialog, _root.transform);
			deviceChangeSelectModeDialog.GetComponent<DeviceChangeSelectModeDialog>().Initalize(_root, _deviceChangeLayer, Dialog.Page_Kind.SETTING);
			break;
		case "DeviceChangeGuideButton":	// 認証情報引継 > 認証情報引継説明
			_mainSettingUI._titleLabel.text = Localization.Get( "SettingTitleDeviceChangeGuide" );
			// The guide panel replaces the main panel and the announce panel; the BackButton case
			// below restores exactly these three.
			_deviceChange.SetActive(false);
			_deviceChangeGuide.SetActive(true);
			_announce.SetActive(false);
			break;
		case "IssueDeviceChangeCodeButton":	// 認証情報引継 > 認証情報引継コード発行
			_mainSettingUI._titleLabel.text = "Issue Device Change Code";
			GameObject issueDeviceChangeCodeDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/IssueDeviceChangeCodeDialog" ) as GameObject );
			issueDeviceChangeCodeDialog.GetComponent<IssueDeviceChangeCodeDialog>().Initalize( _announce );
			break;
		case "InputDeviceChangeCodeButton":	// 認証情報引継 > 認証情報引継コード入力
			_mainSettingUI._titleLabel.text = "Input Device Change Code";
			GameObject inputDeviceChangeCodeDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/InputDeviceChangeCodeDialog" ) as GameObject );
			inputDeviceChangeCodeDialog.GetComponent<InputDeviceChangeCodeDialog>().Initalize( _announce );
			break;
		case "BackButton":	// 認証情報引継説明 > もどる
			_mainSettingUI._titleLabel.text = Localization.Get( "SettingTitleDeviceChange" );
			_deviceChange.SetActive(true);
			_deviceChangeGuide.SetActive(false);
			_announce.SetActive(true);
			break;
		default:
			DebugPlayMode.LogError("ERROR: FriendApplication.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}

	public void BackToDeviceChange ()
	{
		_mainSettingUI._titleLabel.text = "Device Change";
	}
}
