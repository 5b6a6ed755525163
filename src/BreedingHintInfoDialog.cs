/*
 * Static help dialog for breeding hints. Initalize anchors it to the main page camera with no
 * popup callback, then fills every label with localized text and picks a language-specific image
 * sprite. Only the Close button message is handled, and no message is handled while the dialog is
 * busy.
 */
using UnityEngine;

public class BreedingHintInfoDialog : Dialog 
{
	public const string PB_PATH    = "Prefab/Dialog/BreedingHintInfoDialog";					//プレハブのパス

	/// <summary>
	/// Passed through DinosaurLib.Util.SetImageLanguage to get the sprite name that is actually
	/// assigned.
	/// </summary>
	private const string		SPRITE_NAME_EVO_IMAGE	= "Icon_Sim_EvoH_Image1";

	[SerializeField]
	private UILabel 	_title;
	
	[SerializeField]
	private UILabel 	_word;

	[SerializeField]
	private UILabel 	_word2;

	[SerializeField]
	private UILabel 	_word3;
	
	[SerializeField]
	private UILabel 	_lv15Label;
	
	[SerializeField]
	private UILabel 	_lv10Label;
	
	[SerializeField]
	private UILabel 	league3Label;

	[SerializeField]
	private UILabel 	league4Label;

	[SerializeField]
	private UILabel 	league5Label;

	[SerializeField]
	private UISprite	_info;
	
	// ====================================
	
	//初期化
	
	public void Initalize(){
		// The page kind is fixed to MAIN whoever opens the dialog, and with a null callback
		// nothing runs when the popup ends.
		SetAnchorCamera(Dialog.Page_Kind.MAIN,null,false);

		InitParam();
	}
	// --------------------------------------------
	
	//	初期化 : ラベル
	void InitParam(){
		//タイトル		
		_title.text	= Localization.Get("EvolvingHintInfoTitle");
		_word.text = Localization.Get("EvolvingHintInfoWord");
		_word2.text = Localization.Get("EvolvingHintInfoWord2");
		_word3.text = Localization.Get("EvolvingHintInfoWord3");
		//ボタン
		_lv15Label.text = Localization.Get("EvolvingHintInfoLv15");
		_lv10Label.text = Localization.Get("EvolvingHintInfoLv10");
		league3Label.text = Localization.Get("BreedHintInfoLeague3");
		league4Label.text = Localization.Get("BreedHintInfoLeague4");
		league5Label.text = Localization.Get("BreedHintInfoLeague5");
		
		_info.spriteName = DinosaurLib.Util.SetImageLanguage(SPRITE_NAME_EVO_IMAGE);
	}
	// ====================================
	
	void ButtonMessageReceiver(string val)
	{
		
		// Clicks that arrive while the dialog is busy are dropped.
		if( BusyDialog() )
		{
			return;
		}

		switch( val )
		{
		case "Close":
			CloseDialog( true, true );
			break;
		default:
			break;
		}
	}
}
