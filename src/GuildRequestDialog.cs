/*
 * A two-button alert dialog with a text field; pressing OK passes true and the typed text to the
 * caller's callback, pressing No passes false and an empty string, and either press closes the
 * dialog.
 */
using UnityEngine;
using System;

public class GuildRequestDialog : AlertBt2Dialog
{
	public const string PB_PATH = "Prefab/Guild/GuildRequestDialog";

	// プレハブ内の入力欄
	[SerializeField]UIInput _input;

	// 入力確定時のコールバック
	Action<bool,string> _callback = null;

	// 初期化
	public void Initalize( ICON_TYPE path , string title , string word, Page_Kind kind, Action<bool,string> callback = null )
	{
		SetAnchorCamera( kind , null, false );
		_icon.spriteName = ALERT_ICON_NAME[(int)path] ;
		_title.text = title ;
		_word.text = word;
		_callback = callback;
	}

	//---------------------------------------------------------------

	void ButtonMessageReceiver(string val)
	{
		// Clicks that arrive while the dialog reports itself busy are dropped, so neither the
		// callback nor CloseDialog runs for them.
		if( BusyDialog () )
			return;
		
		switch (val) 
		{
			case("OKButton"):
				if(_callback != null)
					_callback.Invoke(true,_input.value);
				
				CloseDialog(true,true);
			break;

			// The input field is ignored on this path, so a cancel never hands partial text to the
			// callback.
			case("NoButton"):
				if(_callback != null)
 					_callback.Invoke(false,string.Empty);
			
				CloseDialog(true,true);
			break;
		}
	}
}
