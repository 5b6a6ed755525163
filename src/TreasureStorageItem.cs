/*
 * Shows one stored treasure box row. Initalize keeps the root object and the map item data, then
 * shows the box's master name, an icon built from the master id and a new marker when the view
 * count is zero. Tapping OpenBtn sends OpenTreasureBtn with this item to the root, but not while a
 * dialog is busy or a tutorial runs. After a send, further taps are ignored until SetIsOpenButton
 * clears the flag.
 */
using UnityEngine;
using System;
using DinosaurLib;

public class TreasureStorageItem : MonoBehaviour {
	// Prefab のパス名
	public const string PREFAB_PATH = "Prefab/EggStorage/TreasureStorageItem";

	// スプライト画像のパス名
	private const string ITEM_ICON_NAME_FORMAT = "Icon_Sim_Str_TreasureBox{0:d2}";
	
	public UISprite newIcon;	// 新規アイコン
	public UISprite itemIcon;	// 商品アイコン
	public UILabel  name;		// 商品名

	GameObject _root = null; 	// 親オブジェクト
	MapItemData _itemData;		// 該当する宝箱の情報

	private bool isOpenButton;

	public void Initalize(MapItemData itemData, GameObject root)
	{
		_root = root;
		_itemData = itemData;
		// 商品データのセット
		SetItem();
	}

	private void SetItem()
	{
		MastermTreasure mt = DApiReceiverData.mastermTreasureLists[_itemData.masterId-1];
		name.text = mt.name;
		// The master id is zero-padded to two digits, so id 7 gives Icon_Sim_Str_TreasureBox07.
		itemIcon.spriteName = String.Format(ITEM_ICON_NAME_FORMAT, mt.id);
		UpdateNewIcon();
	}

	void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog()) {
			return;
		}
		
		switch (val)
		{
		case "OpenBtn":
			if(!TutorialAction(Button_Kind.Open))return;
			// Blocks repeated sends; the flag is cleared only through SetIsOpenButton.
			if(isOpenButton)return;
			isOpenButton = true;
			_root.SendMessage("OpenTreasureBtn",this);

			break;
    	default:
			break;
		}
	}

	public int GetItemId(){
		return _itemData.masterId;
	}

	public void SetIsOpenButton(bool val){
		isOpenButton = val;
	}

	public void UpdateNewIcon()
	{
		// 新規アイコンの表示設定
		if (_itemData.viewCnt == 0)
		{
			newIcon.enabled = true;
		}
		else
		{
			newIcon.enabled = false;
		}
	}
	private enum Button_Kind {
		Open,
	};

  /// <summary>
  /// Returns false whenever the tutorial is running, whatever the kind, which blocks the open
  /// button.
  /// </summary>
  private bool TutorialAction(Button_Kind kind)
  {
    bool ret = true;
    if (TutorialController.InTutorialNow())
    {
    	ret = false;
    }
    return ret;
  }
}
