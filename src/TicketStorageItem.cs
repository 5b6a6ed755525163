/*
 * Shows one owned ticket as a list row and passes its trash and use button presses to the parent
 * object given to Initalize. The row's name, icon and new marker come from the ticket master entry
 * at masterId minus one and from the item's view count. A use press sets isUseButton, so further
 * use presses are ignored until SetIsUseButton(false) is called.
 */
using UnityEngine;

public class TicketStorageItem : MonoBehaviour
{
	public const string PREFAB_PATH = "Prefab/EggStorage/TicketStorageItem";
	private const string ITEM_ICON_NAME_FORMAT = "Icon_Sim_Str_Ticket{0:d2}";

	public UISprite newIcon;
	public UISprite itemIcon;
	public UILabel name;

    private GameObject _root = null;
	private DinosaurLib.MapItemData _itemData = null;
	private bool isUseButton = false;
	
	//ボタンの種類
	private enum Button_Kind
	{
		Use,
		Other,
	}

	 /// <summary>
	/// 初期化します
	/// </summary>
	/// <param name="itemData">アイテムIDと持ってる数</param>
	/// <param name="root">親オブジェクト</param>
	public void Initalize(DinosaurLib.MapItemData itemData, GameObject root)
	{
		_root = root;
		_itemData = itemData;

		SetItem();
	}

	/// <summary>
	/// アイテムの表示を設定します
	/// </summary>
	private void SetItem()
	{
		DinosaurLib.MastermTicket master =
			DinosaurLib.DApiReceiverData.mastermTicketLists[_itemData.masterId - 1];

		name.text = master.name;
		// The master id is padded to two digits, so ticket 3 uses sprite Icon_Sim_Str_Ticket03.
		itemIcon.spriteName = string.Format(ITEM_ICON_NAME_FORMAT, master.id);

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
		// 破棄
		case "TrashBtn":
			if(!TutorialAction(Button_Kind.Other))
				return;	
			_root.SendMessage("TrashTicketBtn", this);
		      break;

		// 使用
		case "UseBtn":
			if(!TutorialAction(Button_Kind.Use))
				return;
			// The flag is set before sending, so a second tap that arrives before the parent
			// responds is dropped.
			if( isUseButton )
				return;
			isUseButton = true;
		      _root.SendMessage("UseTicketBtn", this);
		      break;

		default:
		    break;
		}
	}

	/// <summary>
	/// もっているアイテムのIDを取得する
	/// </summary>
	public int GetItemId()
	{
		return _itemData.masterId;
	}

	/// <summary>
	/// 使用ボタンをタップ可能にするフラグを設定する
	/// </summary>
	public void SetIsUseButton(bool val)
	{
		isUseButton = val;
	}

	/// <summary>
	/// newアイコンを更新
	/// </summary>
	public void UpdateNewIcon()
	{
		if(_itemData.viewCnt == 0)
		{
			newIcon.enabled = true;
		}
		else
		{
			newIcon.enabled = false;
		}
	}

	//チュートリアル中のアクション
	private bool TutorialAction(Button_Kind kind)
	{
		bool nextAction = true;
		
		if(TutorialController.InTutorialNow())
		{
			// During any tutorial, both trash and use presses are refused, whatever the button
			// kind.
			nextAction = false;
		}
		return nextAction;
	}
}
