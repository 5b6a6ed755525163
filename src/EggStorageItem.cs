/*
 * Shows one stored egg as a list row and passes its sell and use button presses to a parent
 * object. Initalize must be called first: it stores the egg id and parent, fills the element icon,
 * name, egg sprite and new marker from master and player data, and may show a tutorial arrow.
 * Button messages arrive as strings and are dropped while a dialog is busy. The rest go through
 * the tutorial gate and are then sent to the parent with this item as the argument.
 */
using UnityEngine;

public class EggStorageItem : MonoBehaviour
{
	public const string PREFAB_PATH = "Prefab/EggStorage/EggStorageItem";
	private const string DINOSAUR_ICON_NAME_FORMAT = "Card_IconElement{0}";

	public UISprite element;
	public UISprite newIcon;
	public UISprite eggIcon;
	public UILabel name;

    private GameObject _root = null;
	private int _egg = 0;

	public GameObject _arrow;
	
	//ボタンの種類
	private enum Button_Kind
	{
		Use,
		Other,
	}

	private void Awake()
	{
		// The arrow starts hidden and is shown only by TutorialCheck.
		_arrow.gameObject.SetActive(false);
	}

	 /// <summary>
	/// 初期化します
	/// </summary>
	/// <param name="egg">卵情報</param>
	/// <param name="root">親オブジェクト</param>
	public void Initalize(int egg, GameObject root)
	{
		_root = root;
		_egg = egg;

		SetItem();
		TutorialCheck();
	}

	/// <summary>
	/// アイテムの表示を設定します
	/// </summary>
	private void SetItem()
	{
		DinosaurLib.MasterDinosaur master = Dinosaur.GetMasterData(_egg);
		
		element.spriteName = string.Format(DINOSAUR_ICON_NAME_FORMAT, master.dinosaurAttributeId);
		name.text = master.name;
		// The egg id is zero-padded to three digits, so egg 7 gives sprite Egg007.
		eggIcon.spriteName = string.Format("Egg{0:d3}", _egg);

		UpdateNewIcon();
	}

	/// <summary>
	/// アイテムリストで発生したボタンメッセージを受け取ります
	/// </summary>
	/// <param name="val">メッセージ内容</param>
	private void ButtonMessageReceiver(string val)
	{
		if(Dialog.BusyDialog())
			return;
		
		switch(val)
		{
		// 売却
		case "SellBtn":	
			if(!TutorialAction(Button_Kind.Other))
				return;
			_root.SendMessage("SellBtn", this);
		      break;

		// 使用
		case "UseBtn":
			if(!TutorialAction(Button_Kind.Use))
				return;
		      _root.SendMessage("UseBtn", this);
		      break;

		default:
		    break;
		}
	}

	/// <summary>
	/// 卵のIDを取得する
	/// </summary>
	public int GetEggId()
	{
		return _egg;
	}

	/// <summary>
	/// newアイコンを更新
	/// </summary>
	public void UpdateNewIcon()
	{
		// Storage entries are indexed from zero while egg ids start at one, so egg 1 reads entry
		// 0; a referCount of zero marks the egg as not yet viewed.
		if(DinosaurLib.DApiReceiverData.playerData.playerViewManege.eggStorage[_egg-1].referCount == 0)
		{
			newIcon.enabled = true;
		}
		else
		{
			newIcon.enabled = false;
		}
	}

	//条件により矢印を表示する
	private void TutorialCheck()
	{
		if(TutorialController.InTutorialNow())
		{
			int currentTutorial = TutorialController.GetCurrentTutorialEvent();
			switch(currentTutorial)
			{
			case 17:
				TutorialController.tutorialCount++;
				_arrow.gameObject.SetActive(true);
			break;
			default:
			break;
			}
		}
	}

	//チュートリアル中のアクション
	private bool TutorialAction(Button_Kind kind)
	{
		bool nextAction = true;
		
		if(TutorialController.InTutorialNow())
		{
			switch(kind)
			{
			case Button_Kind.Use:
                    	TutorialController.SetNextTutorialEvent(18);
                    	nextAction = true;
				break;
			default:
				nextAction = false;
				break;
			}
		}
		return nextAction;
	}
}
