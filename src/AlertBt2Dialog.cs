/*
 * Two-button confirmation dialog. Initalize fills the icon, title and text and stores an optional
 * root object and callback, and each button notifies both of them before closing with animation.
 */
using UnityEngine;

/// <summary>
/// ボタン２つ出るダイアログ
/// </summary>
public class AlertBt2Dialog : Dialog
{
	public const string PB_PATH = "Prefab/AlertDialog/AlertBt2Dialog";

	[SerializeField] protected UISprite _icon;
	[SerializeField] protected UILabel _title;
	[SerializeField] protected UILabel _word;
    private GameObject _root;
	private System.Action<bool> _callback;

	public void Initalize(ICON_TYPE iconType, string title, string word, Page_Kind pageType, GameObject root = null, System.Action<bool> callback = null)
	{
		SetAnchorCamera(pageType);
		_icon.spriteName = ALERT_ICON_NAME[(int)iconType];
		_title.text = title;
		_word.text = word;
        _root = root;
		_callback = callback;
	}

	void Start () {
		base.Start();
		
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
				// OK reports to root by SendMessage and then to the callback with true. Either may
				// be null, and both run when both are set.
				if (_root != null) {
					_root.SendMessage("CallBackOkButton");
				}
				if (_callback != null) {
					_callback(true);
				}
				this.CloseDialog(true);
				break;
			// NOボタン
			case "NoButton":
				if (_root != null) {
					_root.SendMessage("CallBackNoButton");
				}
				if (_callback != null) {
					_callback(false);
				}
				this.CloseDialog(true);
				break;
		}
	}
}
