/*
 * Warning dialog for a missing resource or a full storage, with a route to the shop on OK.
 * Initalize stores the kind and the optional caller objects, then picks the icon, title and text
 * for that kind. ButtonMessageReceiver maps the kind to a shop attribute and closes the dialog.
 * Then, depending on _pageKind, it opens a shop page itself or sends a message to the caller
 * dialog or page. The caller must pass whichever object its page kind's branch messages.
 */
using UnityEngine;

///<summary>
///不足アラートダイアログ
///</summary>
public class ShortageDialog : AlertBt2Dialog {
	
	//呼び出し元ダイアログ
	[SerializeField]
	private GameObject	_otherDialog;

	//メッセージ
	//タイトル
	private const string TITLE_BASE = "Not enough";
	//文頭
	private const string WORD_1 = "You need ";
	//文末1
	private const string WORD_2 = ". Purchase";
	//文末2
	private const string WORD_3 = " in the shop.";
	
	//プレハブのパス
	public	const string PREFAB_PATH = "Prefab/AlertDialog/ShortageDialog";
	
	//-----プライベート変数-----
	//リソース
	private Value _value;

	//別ページ相手
	private GameObject _otherPage;
	
	//リソース定数
	public enum Value {
		coin,
		jewel,
		food,
		energy,
		eggStorage,
		treasureStorage,
		ticketStorage
	}

	/// <summary>
	/// ダイアログを初期化
	/// </summary>
	/// <param name="id">Kind.</param>
	/// <param name="num">値.</param>
	/// <param name="other">別ページ等.</param>
	/// <param name="pKind">戻りページ指定.</param>
	/// <param name="otherPage">別ページ.</param>
	public void Initalize(Value id, int num, GameObject other, Page_Kind pKind = Page_Kind.MAIN, GameObject otherPage = null) {
		// With a null other, the serialized _otherDialog value from the prefab is kept.
		if (other) {
			_otherDialog = other;
		}
		SetAnchorCamera (pKind);

		//状況に合わせて別ページを操作させる
		if (otherPage) {
			_otherPage = otherPage;
		}

		// _value is stored for the OK handler, which maps it to a shop attribute.
		_value = id;
		//タイトル文言
		switch (id) {
		case Value.coin:
			// The ALERT_ICON_NAME indexes pick the resource icon for each kind; the treasure and ticket
			// storage kinds share index 5.
			_icon.spriteName = ALERT_ICON_NAME[2];
			_title.text = Localization.Get("CoinShortageTitle");
			// The needed amount num fills the text's {0}; the storage kinds below use their text
			// without it.
			_word.text = string.Format(Localization.Get("CoinShortageText"), num);
			break;
		case Value.jewel:
			_icon.spriteName = ALERT_ICON_NAME[3];
			_title.text = Localization.Get("JewelShortageTitle");
			_word.text = string.Format(Localization.Get("JewelShortageText"), num);
			break;
		case Value.food:
			_icon.spriteName = ALERT_ICON_NAME[4];
			_title.text = Localization.Get("FoodShortageTitle");
			_word.text = string.Format(Localization.Get("FoodShortageText"), num);
			break;
		case Value.energy:
			_icon.spriteName = ALERT_ICON_NAME[11];
			_title.text = Localization.Get("EnergyShortageTitle");
			_word.text = string.Format(Localization.Get("EnergyShortageText"), num);
			break;
		case Value.eggStorage:
			_icon.spriteName = ALERT_ICON_NAME[12];
			_title.text = Localization.Get("EggStorageShortageTitle");
			_word.text = string.Format(Localization.Get("EggStorageShortageText"));
			break;
		case Value.treasureStorage:
			_icon.spriteName = ALERT_ICON_NAME[5];
			_title.text = Localization.Get("TreasureStorageShortageTitle");
			_word.text = Localization.Get("TreasureStorageShortageText");
			break;
		case Value.ticketStorage:
			_icon.spriteName = ALERT_ICON_NAME[5];
			_title.text = Localization.Get("TicketStorageShortageTitle");
			_word.text = Localization.Get("TicketStorageShortageText");
			break;
		default :
			break;
		}
	}

	//メッセージレシーバー
	void ButtonMessageReceiver (string buttonName) {
		if (BusyDialog())return;
		
		if (buttonName == "OKButton") {
			//開く用の値
			SortUI.VALUE_ATTRIBUTE index;
			//index入力
			switch (_value) {
			// Only the four currency kinds map to a shop attribute; the three storage kinds get
			// NO.
			case Value.coin:
				index = SortUI.VALUE_ATTRIBUTE.COIN;
				break;
			case Value.jewel:
				index = SortUI.VALUE_ATTRIBUTE.JEWEL;
				break;
			case Value.food:
				index = SortUI.VALUE_ATTRIBUTE.FOOD;
				break;
			case Value.energy:
				index = SortUI.VALUE_ATTRIBUTE.ENERGY;
				break;
			default:
				index = SortUI.VALUE_ATTRIBUTE.NO;
				break;
			}
			//別ページが存在する場合はそれも操作できるように
 			this.CloseDialog (true, true);

			// Routing depends on the page kind, not on the resource. BreedCave and Evolution
			// always send JEWEL, GUILD and MELRANOR_MANSION send COIN, and SEINE_GENERATING sends
			// FOOD, whatever _value holds. A page kind without a case only closes the dialog.
			switch (_pageKind) {
			case Page_Kind.COLLECTION_DETAIL :
				_otherPage.SendMessage("MakeShopPage");
				break;
			case Page_Kind.MAIN :
				// On MAIN the shop opens on the VALUES tab at the mapped attribute, so a coin
				// shortage opens at COIN; an optional _otherPage is told as well.
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().MakeShopPage(CategoryTab.TAB.VALUES,index));
				if(_otherPage!=null)_otherPage.SendMessage("MakeShopPage");
				break;
			case Page_Kind.SHOP:
				// This case and the ones below it message _otherDialog, so the caller must have
				// supplied it for these page kinds.
				_otherDialog.SendMessage ("OnOkShortageDialog");
				break;
			case Page_Kind.ADVENTER_TO_SHOP:
				_otherDialog.SendMessage("AdventerToShopPage",index);
				break;
			case Page_Kind.ADVENTER_EGG_STORAGE:
				_otherDialog.SendMessage("ToEggStoragePage");
				break;
			case Page_Kind.ADVENTER_TREASURE_STORAGE:
				_otherDialog.SendMessage("ToTreasureStoragePage");
				break;
			case Page_Kind.TICKET_STORAGE:
				_otherDialog.SendMessage("ToTicketStoragePage");
				break;
			
			case Page_Kind.BreedCave:
				_otherDialog.SendMessage("CallBackShop", SortUI.VALUE_ATTRIBUTE.JEWEL);
				break;
			
			case Page_Kind.Evolution:
				_otherDialog.SendMessage("CallBackShop", SortUI.VALUE_ATTRIBUTE.JEWEL);
				break;
				
			case Page_Kind.GUILD:
				_otherDialog.SendMessage("CallBackShop", SortUI.VALUE_ATTRIBUTE.COIN);
				break;
				
			case Page_Kind.MELRANOR_MANSION:
				_otherDialog.SendMessage("CallBackShop", SortUI.VALUE_ATTRIBUTE.COIN);
				break;
				
			case Page_Kind.GOAL:
				GoalGUI.GetGoalGUI().StartCoroutine(GoalGUI.GetGoalGUI().MakeShopPage(CategoryTab.TAB.VALUES,index));
				break;
				
			case Page_Kind.ARENA:
				ArenaBattle.ArenaManager.instance.StartCoroutine(ArenaBattle.ArenaManager.instance.MakeShopPage(CategoryTab.TAB.VALUES, index));
				break;
			case Page_Kind.SEINE_GENERATING:
				_otherDialog.SendMessage("CallBackShop", SortUI.VALUE_ATTRIBUTE.FOOD);
				break;
			}
		} else if (buttonName == "NoButton") {
			this.CloseDialog (true, true);
		}
	}
}
