/*
 * Shows the jackpot notice; Start fills the message text, and the OK button closes the dialog
 * unless another dialog is busy.
 */
using UnityEngine;
using DinosaurLib;

public class JackpotDialog : Dialog {
	
	public const string PREFAB_PATH = "Prefab/Dialog/JackpotDialog";
	[SerializeField]
	private UILabel _title;
	[SerializeField]
	private UILabel _word;
	
	void Start()
	{
		_word.text = Localization.Get("JackPotWord");
	}
	
	public void Initalize()
	{
		// 自身のページの基準カメラを使用できるようにする
		SetAnchorCamera(Page_Kind.MAIN, null, false);
		
	}
	
	void ButtonMessageReceiver(string val)
    {
		// Clicks are ignored while BusyDialog reports true, so the dialog cannot close during
		// another dialog's transition.
		if (BusyDialog()) { return; }
		
		switch (val)
		{
		case "OKButton":
			CloseDialog(true, true);
			break;
		}
    }
}
