using UnityEngine;

/// <summary>
/// ボタン１つのアラートダイアログ
/// </summary>
public class AlertBt1Dialog : Dialog
{
	public const string PB_PATH = "Prefab/AlertDialog/AlertBt1Dialog";

	/// <summary>
	/// When false, the dialog closes without its animation.
	/// </summary>
	private bool closeAnime = true;
	protected System.Action _oKButton;
	private bool _needClose = true;

	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _word;
	[SerializeField] private UILabel _okLabel;

	/// <summary>
	/// 閉じるときのアニメーション有無の設定 アイテム購入後のアイテム準備未完ダイアログで活用
	/// </summary>
	public void SetCloseAnime(bool b) {
		closeAnime = b;
	}


	/// <summary>
	/// iconType indexes ALERT_ICON_NAME to choose the icon sprite; needClose set false leaves the dialog open after
	/// OK.
	/// </summary>
	public void Initalize(ICON_TYPE iconType, string title, string word, Page_Kind pageType, System.Action oKButton = null, bool needClose = true, string okLabel = "OK")
	{
		SetAnchorCamera(pageType);
		_icon.spriteName = ALERT_ICON_NAME[(int)iconType];
		_title.text = title;
		_word.text = word;
		_okLabel.text = okLabel;
		_okLabel.text = okLabel;
		_oKButton = oKButton;
		_needClose = needClose;
	}


	// OKButton ボタンが押された
	void ButtonMessageReceiver(string val)
	{
		if (BusyDialog()) {
			return;
		}

		switch(val)
		{
			// OKボタン
			case "OKButton":
				// コールバックを呼ぶ
				if (_oKButton != null) {
					_oKButton();
				}
				// 閉じる
				if (_needClose)
				{
					this.CloseDialog(closeAnime);
				}
				break;
		}
	}
}
