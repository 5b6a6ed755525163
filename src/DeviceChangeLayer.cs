/*
 * Shared frame for the device-change flow. It holds the title and announce labels that each dialog
 * sets on opening, and tracks the active dialog so its own back button can forward to it. Close
 * destroys the frame, and the dialogs call it when leaving the flow.
 */
using UnityEngine;

public class DeviceChangeLayer : MonoBehaviour {
	public const string PB_PATH = "Prefab/Setting/DeviceChangeLayer";
	/** 現在のダイアログ */
	private GameObject _currentDialog;
	/** タイトル表示 */
	[SerializeField]
	private UILabel _title;
	/** お知らせラベル */
	[SerializeField]
	private UILabel _announce;
	
	public void Initalize () {

	}

	/** ボタンからのメッセージング */
	public void ButtonMessageReceiver(string buttonName)
	{
		if (Dialog.BusyDialog()) { return; }

		switch (buttonName) {
		case "BackButton":
			if (_currentDialog != null) {
				// SendMessage calls BackButton on the current dialog's object; each of the three
				// dialogs that register here defines one.
				_currentDialog.SendMessage("BackButton");
			}
			break;
		default:
			DebugPlayMode.LogError ("ERROR: DeviceChangeLayer.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}

	public void SetCurrentDialog(GameObject currentDialog){
		_currentDialog = currentDialog;
	}
	
	public void SetTitle(string title){
		_title.text = title;
	}

	public void SetAnnounce(string announce){
		_announce.text = announce;
	}

	/** 閉じる */
	public void Close(){
		Destroy(gameObject);
	}
}
