/*
 * Confirmation dialog for selling a dinosaur, building, habitat or egg. Initalize stores the type,
 * the price and the object to notify, and fills the localized title and text with the price. On OK
 * the dialog closes and sends a sell message to that object, and the message name depends on the
 * type.
 */
using UnityEngine;

/// <summary>
/// 売却ダイアログ
/// </summary>
public class SellDialog : AlertBt2Dialog {

	public const string PREFAB_PATH = "Prefab/AlertDialog/SellDialog";

	//売却の価格
	private int _coinValue;

	//売却アイコン
	private GameObject _selectObject;

	//-----定数-----
	//売却の種別
	public enum SellType {
		Dinosaur,
		Building,
		Habitat,
		Egg
	}
	
	//売却の種別
	private SellType _type;

	private GameObject _dialog;

	/// <summary>
	/// ダイアログの初期化
	/// </summary>
	/// <param name="type">売却の種類</param>
	/// <param name="coinValue">コイン数値</param>
	/// <param name="selectObject">SendMessage用</param>
	public void Initalize(SellType type, int coinValue, GameObject selectObject) {
		//ダイアログのタイプ
		_type = type;
		
		// This object receives MSellObject or SellDinosaur on OK; when it is gone, OK does
		// nothing.
		_selectObject = selectObject;
		
		//コインの値
		_coinValue = coinValue;
		
		SetAnchorCamera (Page_Kind.MAIN);
		
		//テキスト類
		switch (type) {
		case SellType.Building:
			
			_title.text = Localization.Get("SellDialogBuildingTitle");
			// Each localized text gets the price as its {0} argument.
			_word.text = string.Format(Localization.Get("SellDialogBuildingText"), coinValue);
			
			break;
		case SellType.Dinosaur:
			
			_title.text = Localization.Get("SellDialogDinosaurTitle");
			_word.text = string.Format(Localization.Get("SellDialogDinosaurText"), coinValue);
			
			break;
		case SellType.Habitat:
			
			_title.text = Localization.Get("SellDialogHabitatTitle");
			_word.text = string.Format(Localization.Get("SellDialogHabitatText"), coinValue);
			
			break;
		case SellType.Egg:
			
			_title.text = Localization.Get("SellDialogEggTitle");
			_word.text = string.Format(Localization.Get("SellDialogEggText"), coinValue);
			
			break;
		default:
			DebugPlayMode.LogError("No Type");
			break;
		}
	}

	void ButtonMessageReceiver (string buttonName) {
		if (BusyDialog())return;
		
		// Building and Habitat receive MSellObject, while Dinosaur and Egg receive SellDinosaur; a
		// PlaceDialog passes itself for eggs, so its SellDinosaur runs.
		if (buttonName == "OKButton" && _selectObject) {
			switch (_type) {
			case SellType.Building :
			case SellType.Habitat :
				SellObject();
				break;
			case SellType.Dinosaur:
			case SellType.Egg:
				SellDinosaur();
				break;
			default:
				DebugPlayMode.LogError("No Type");
				break;
			}
		}
		if (buttonName == "NoButton") {
			CloseDialog(true, true);
		}
	}
	
	/// <summary>
	/// アイテム販売アクション
	/// </summary>
	private void SellObject () {
		// The dialog is closed before the message is sent to the selected object.
		this.CloseDialog (true, true);
		
		//販売。
		_selectObject.SendMessage("MSellObject");
	}

	/// <summary>
	/// SendMessage用
	/// </summary>
	private void SellDinosaur () {
		//送り出しておいてもらって
		this.CloseDialog(true, true);
		
		//販売
		if (_selectObject != null)_selectObject.SendMessage ("SellDinosaur");
	}
}
