/*
 * First step after the layer opens. The old-device button opens the issue dialog and the
 * new-device button opens the input dialog, and each receives the same root, layer and page type,
 * so it can later return here or close the layer. Back closes the layer and this dialog.
 */
using UnityEngine;

public class DeviceChangeSelectModeDialog : Dialog {
	public const string PB_PATH = "Prefab/Setting/DeviceChangeSelectModeDialog";

	/** ルート */
	private GameObject _root;
	/** 認証引継レイヤー */
	private DeviceChangeLayer _deviceChangeLayer;
	/** ページの種類 */
	private Page_Kind _pageType;
	
	void Awake()
	{
		SetPupUpAni(false);
	}	
	
	// Use this for initialization
	public void Initalize (GameObject root, DeviceChangeLayer deviceChangeLayer, Page_Kind pageType) {
		_root = root;
		_deviceChangeLayer = deviceChangeLayer;
		_pageType = pageType;
		SetAnchorCamera(Page_Kind.MAIN, null, false);

		_deviceChangeLayer.SetCurrentDialog(this.gameObject);
		_deviceChangeLayer.SetTitle(Localization.Get("DeviceChangeSelectModeTitle"));
		_deviceChangeLayer.SetAnnounce(Localization.Get("DeviceChangeSelectModeAnnounce"));
	}

	/** ボタンからのメッセージング */
	public void ButtonMessageReceiver(string buttonName)
	{
		if(BusyDialog() == true){
			return;
		}

		switch(buttonName){
		case "OldDeviceButton":
			// This dialog closes before the next one is created, and busy is set so other buttons
			// stay ignored while that dialog initialises.
			CloseDialog(false, false);
			Dialog.SetBusy(true);
			GameObject deviceChangeIssueDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeIssueDialog" ) as GameObject );
			SetDialogPostion(deviceChangeIssueDialog, _root.transform);
			deviceChangeIssueDialog.GetComponent<DeviceChangeIssueDialog>().Initalize(_root, _deviceChangeLayer, _pageType);
			break;
		case "NewDeviceButton":
			CloseDialog(false, false);
			Dialog.SetBusy(true);
			GameObject deviceChangeInputDialog = (GameObject)Instantiate( Resources.Load( "Prefab/Setting/DeviceChangeInputDialog" ) as GameObject );
			SetDialogPostion(deviceChangeInputDialog, _root.transform);
			deviceChangeInputDialog.GetComponent<DeviceChangeInputDialog>().Initalize(_root, _deviceChangeLayer, _pageType);
			break;
		default:
			DebugPlayMode.LogError("ERROR: DeviceChangeSelectModeDialog.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}

	/** Backボタンアクション */
	public void BackButton()
	{
		if(BusyDialog() == true){ return; }

		// Back destroys the shared layer first, then closes this dialog, ending the flow.
		_deviceChangeLayer.Close();
		CloseDialog();
	}
}
