/*
 * Shows the breeding hint help dialog. Initalize anchors it to the main page camera, then fills
 * the title, three text labels and three league labels from localization, plus a language-specific
 * help image.
 */
using UnityEngine;
using DinosaurLib;
/// <summary>
/// ボーナスブーストヒント説明ダイアログ
/// </summary>
public class BreedingBoostHintInfoDialog : Dialog
{
	public const string PB_PATH = "Prefab/Dialog/BreedingBoostHintInfoDialog";

	private const string SPRITE_NAME_BREED_IMAGE = "Icon_Sim_BrdH_Image1";

	[SerializeField] UILabel _title;
	[SerializeField] UILabel _word;
	[SerializeField] UILabel _word2;
	[SerializeField] UILabel _word3;
	[SerializeField] UILabel league3Label;
	[SerializeField] UILabel league4Label;
	[SerializeField] UILabel league5Label;
	[SerializeField] UISprite _info;

	/// <summary>
	/// Anchors to the main page with no close callback, then fills every label and the image.
	/// </summary>
	public void Initalize()
	{
		SetAnchorCamera(Page_Kind.MAIN, null, false);
		InitParam();
	}

	void InitParam()
	{
		_title.text = Localization.Get("BreedHintInfoTitle");
		_word.text = Localization.Get("BreedHintInfoWord");
		_word2.text = Localization.Get("BreedHintInfoWord2");
		_word3.text = Localization.Get("BreedHintInfoWord3");
		league3Label.text = Localization.Get("BreedHintInfoLeague3");
		league4Label.text = Localization.Get("BreedHintInfoLeague4");
		league5Label.text = Localization.Get("BreedHintInfoLeague5");
		_info.spriteName = Util.SetImageLanguage(SPRITE_NAME_BREED_IMAGE);
	}

	//ボタン処理
	private void ButtonMessageReceiver(string val)
	{
		// Buttons are ignored while BusyDialog is true; only Close is handled.
		if(BusyDialog()){
			return;
		}
		
		switch (val)
		{
		case "Close":
			CloseDialog();
			break;
		}
	}

}
