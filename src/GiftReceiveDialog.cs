using UnityEngine;
using System;

/// <summary>
/// ギフト受取完了アラートダイアログ.
/// </summary>
public class GiftReceiveDialog : Dialog {

	/// <summary>
	/// プレファブへのパス名
	/// </summary>
	public const string PB_PATH = "Prefab/AlertDialog/GiftReceiveDialog";
	
	#region IBSerialize
	/// <summary>
	/// The _icon.
	/// </summary>
	[SerializeField]
	private UISprite _icon = null;
	
	/// <summary>
	/// The _title.
	/// </summary>
	[SerializeField]
	private UILabel _title = null;
	
	/// <summary>
	/// The _word.
	/// </summary>
	[SerializeField]
	private UILabel _word = null;
	#endregion
	
	private Action<bool> _callback;
	private bool _result;


	/// <summary>
	/// Initalize the specified callback.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void Initalize(Action<bool> callback = null){
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		
		_callback = callback;
		// Defaults to false, so closing by any path other than OKButton reports false to the
		// callback.
		_result = false;
	}

	/// <summary>
	/// SendMessage受け取り
	/// </summary>
	/// <param name="val">Value.</param>
	private void ButtonMessageReceiver(string val) {
		if (BusyDialog()) {
			return;
		}
		
		switch(val) {
		case "OKButton" : //　終了のダイアログ作成
			_result = true;
			CloseDialog();
			break;
		case "NoButton" :
			_result = false;
			CloseDialog();
			break;
		}
	}
	
	/// <summary>
	/// OnDestroyダイアログ破棄時に呼ばれます.
	/// </summary>
	private void OnDestroy() {
		base.OnDestroy();
		// The gift button is closed and the callback is invoked on destroy. Every way of closing
		// the dialog therefore reaches them.
		TopRightButtonManager.GiftButtonClose();
		
		if(_callback != null)_callback(_result);
	}
}
