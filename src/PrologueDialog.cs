using UnityEngine;

/// <summary>
/// Holds the prologue layout data; the arrays and Phase below are meant to line up entry by entry.
/// </summary>
public class PrologueDialog : MonoBehaviour {

	//-----パブリック変数-----
	//説明UILabel
	public UILabel ward;
	//名前用UILabel
	public UILabel name;
	//ボタンの親
	public Transform[] buttones;
	//モニカ差分UI
	public UISprite monica;
	//右上のバツボタン
	public GameObject closeButton;
	//キーボード
	public KeyBoardController keyBoardController;
	//iOS用キーボード
	private IosKeyBoardController iosKeyBoardController;
	//プロローグ終了フラグ
	public bool finishInit;
	//怪しいマップ精製フラグ
	public bool makeMap;

	//-----定数-----
	//ボタンの位置
	public static Vector3[] BUTTON_POSITION = {
		new Vector3 (42, -220, 0),	//1つの位置
		new Vector3 (166, -220, 0),	//Yesの位置
		new Vector3 (-82, -220, 0)	//Noの位置
	};

	//大本ページの区別
	public enum Phase {
		/// <summary>
		/// Phase values index MONICA, so MONICA needs one entry per phase in this order (eight in
		/// all).
		/// </summary>
		SDK_CONFIRM = 0,	//SDK認証
		NAME_EDIT,			//名前決定
		NAME_CONFIRM,		//名前確認
		WELCOME,			//ようこそ
		SDK_ERROR,			//SDKのエラー
		ACCOUNT_CHANGE,		//アカウント変更
		LOGOUT_DIALOG,		//ログアウト
		WELCOME_CHALLENGE
	}
	
	//サブボタンの区別
	public enum ButtonKind {
		OK = 0,	//OKボタン
		YES,	//Yesボタン
		NO		//Noボタン
	}
	
	//ボタンの種類
	public enum Button {
		/// <summary>
		/// The numbers are zero-based, while the comments give the button count.
		/// </summary>
		TYPE_ONE = 0,	//1つのボタン type=1
		TYPE_TWO = 1,	//2つのボタン type=2
	}
	
	//ウィンドウサイズ
	private const int NAME_WIDTH = 370;
	
	/// <summary>
	/// Monica expression for each Phase, indexed by (int)Phase.
	/// </summary>
	public readonly string[] MONICA = {
		"icon_dlg_monica00", 
		"icon_dlg_monica02", 
		"icon_dlg_monica02", 
		"icon_dlg_monica00", 
		"icon_dlg_monica01",
		"icon_dlg_monica03",
		"icon_dlg_monica03",
		"icon_dlg_monica00"
	};
}
