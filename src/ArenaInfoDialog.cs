/*
 * Arena introduction dialog that anchors to the arena page, shows two localized lines and closes
 * when its close button is pressed.
 */
using UnityEngine;

public class ArenaInfoDialog : Dialog
{
	public const string PB_PATH = "Prefab/Arena/ArenaInfoDialog";

	[SerializeField]
	private UILabel info1 = null;
	[SerializeField]
	private UILabel info2 = null;

	public void Initalize()
	{
		this.SetAnchorCamera(Page_Kind.ARENA, null, false);
		info1.text = Localization.Get ("ArenaBeginInfomation_1");
		info2.text = Localization.Get ("ArenaBeginInfomation_2");
	}

	private void ButtonMessageReceiver(string val)
	{
		// Button presses are ignored while any dialog is busy.
		if (Dialog.BusyDialog()) {
			return;
		}

		switch (val) {
		case "CloseButton":
			CloseDialog(true,true);
			break;
		}
	}

}
