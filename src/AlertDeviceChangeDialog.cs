/*
 * Dialog about a device change whose OK button opens the device-change tab of the settings page
 * and closes itself. The page coroutine runs on MainGUI, so closing the dialog straight afterwards
 * does not stop it.
 */
using UnityEngine;
/// <summary>
///端末変更ダイアログ
/// </summary>
public class AlertDeviceChangeDialog : Dialog
{
	public const string PB_PATH = "Prefab/AlertDialog/AlertDeviceChangeDialog";

	public void Initalize()
	{
		SetAnchorCamera(Page_Kind.MAIN);
	}

	// CloseButton ボタンが押された
	void ButtonMessageReceiver(string val)
	{
		if (BusyDialog()) {
			return;
		}

		switch(val)
		{
			// OKボタン
			case "OKButton":
				//データ移行ページに移行
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetSettingPage(SettingCategoryTab.TAB.DeviceChange,true));
				this.CloseDialog(true);
				break;
		}
	}
}
