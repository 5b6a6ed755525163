/*
 * Drives the battle item bar. BattleItemSetting builds five item buttons from the player's setting
 * items, and OnItemButton switches to item-using mode, shows the item info panel and lights the
 * thumb of each party member the chosen item can target. The back button and AllThumbCancel return
 * to normal and hide the thumbs. State is shared through a static instance set in Awake and
 * cleared in OnDestroy, and through Manager.instance's battle status, players and boards, which
 * are indexed in parallel.
 */
using UnityEngine;

namespace Battle {
public class BattleItemController : MonoBehaviour {

	private const string ITEM_AREA_PATH = "ItemArea";
	private const string ITEM_BUTTON_AREA_PATH = "ItemButtonArea";
	private const string ITEM_INFO_PATH = "ItemInfo";
		
	public enum ItemMode
	{
		Normal,
		ItemUsing
	}

	public GameObject backBar;
	public GameObject backButton;
	public GameObject backButtonInfo;
	public ItemMode itemMode;
	public DinosaurLib.BattleItemKind usedItemkind;
    public static BattleItemController instance { get; private set; }
    public DinosaurLib.MasterBattleItem _selectedItem;
    public int _selectedIndex;

	private GameObject _itemArea;
	private GameObject _itemButtonArea;
	private GameObject _itemInfoArea;
	
	private ButtleItemButton[] buttleItemButtons;
	
	/// <summary>
	/// Children are found by name, so the object must have ItemArea, ItemButtonArea and ItemInfo
	/// children; setting instance here lets the static helpers reach this controller.
	/// </summary>
	void Awake() {
		_itemArea = transform.Find(ITEM_AREA_PATH).gameObject;
		_itemButtonArea = transform.Find(ITEM_BUTTON_AREA_PATH).gameObject;
		_itemInfoArea = transform.Find(ITEM_INFO_PATH).gameObject;
        instance = this;
    }
	// Use this for initialization
	void Start()
    {
		// Starts in Normal mode, with the info panel, back bar and both back controls switched
		// off.
		SetItemUsingMode(ItemMode.Normal);
	}

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// These helpers only toggle backBar and need a live instance.
    /// </summary>
    public static void BattleItemNoActive()
    {
        instance.backBar.SetActive(true);
    }

    public static void BattleItemActive()
    {
        instance.backBar.SetActive(false);
    }

    public static BattleItemController GetInstance(){
        return instance;
    }

    /// <summary>
    /// Five fixed slots 126 units apart along y = -358, one for each button that BattleItemSetting
    /// creates.
    /// </summary>
    private Vector3[] ItemPos = new Vector3[]{new Vector3(-310f,-358f,0),new Vector3(-184f,-358f,0),new Vector3(-58f,-358f,0),new Vector3(68f,-358f,0),new Vector3(194f,-358f,0)};

	/* バトル用アイテムの設定 */
    public void BattleItemSetting(){
		// settingItems must hold at least five entries, because slots 0 to 4 are read
		// unconditionally; the clones are named button0 to button4.
		DinosaurLib.SettingItem[] settingItems = Item.GetAllSettingItem();
		buttleItemButtons = new ButtleItemButton[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject itembutton = Instantiate(Resources.Load("Prefab/Battle/ButtleItemButton")) as GameObject;
			itembutton.name = string.Format("button{0}",i);
            itembutton.transform.parent = _itemButtonArea.transform;
            itembutton.transform.localPosition = ItemPos[i];
            itembutton.transform.localRotation = Quaternion.identity;
            itembutton.transform.localScale = new Vector3(1, 1, 1);
			buttleItemButtons[i] = itembutton.GetComponent<ButtleItemButton>();
			buttleItemButtons[i].Initalize(i,settingItems[i].id,settingItems[i].value,BattleItemController.instance.gameObject);
		}
		// Resets the mode and the last used kind, so no item is pending when the bar is first
		// built.
		itemMode = ItemMode.Normal;
		usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_NONE;
    }

    public void OnItemButton(ButtleItemButton.ReturnData itemData)
    {
		// During a tutorial, TutorialActionBattleItem can refuse the press, and then nothing
		// changes.
		if (!Manager.instance.TutorialActionBattleItem (Manager.Button_Kind.Item)) {
			return ;
		}
		// The status changes to ItemUsing before the null check, so a null itemData changes only
		// the status.
		Manager.instance._battleStatus = Manager.BattleStatus.ItemUsing;
		if(itemData != null) {
			_selectedItem = itemData.item;
			SetItemUsingMode(ItemMode.ItemUsing);
			ItemInfo.GetInstance().Initalize(itemData.item.id, itemData.value);
			_selectedIndex = itemData.index;
			// The item kind decides which boards light up and is stored in usedItemkind; an
			// unknown kind lights no board and stores NONE. Example: a potion lights only living
			// players below max HP, while attack up lights every living player.
			switch(itemData.item.kind){
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_1_POTION: //HP回復　体力が減っているキャラ
				SearchRecoveryPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_1_POTION;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_2_ACT_UP: //攻撃力アップ　生きている人
				SearchNormalPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_2_ACT_UP;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_3_DEF_UP: //防御力アップ　生きている人
				SearchNormalPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_3_DEF_UP;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_4_BC_UP_SG: //BCチャージ(小)　生きている人
				SearchNormalPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_4_BC_UP_SG;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_5_BC_UP_ALL: //「BCチャージ(中)　生きている人　スキル発動したキャラには使用できない
                // This kind leaves out players whose ItemBuffUPBcRateUp buff was awakened this
                // turn.
                SearchNonBuffAwakeCurrentTurnPlayer(BuffController.BuffDeBuffMark.ItemBuffUPBcRateUp);
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_5_BC_UP_ALL;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_6_NO_DAMAGE: //無敵　生きている人
				SearchNormalPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_6_NO_DAMAGE;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_7_BB_MAX: //きらめき回復　生きている人　きらめき最大値より現在値が低い
				SearchBBMaxPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_7_BB_MAX;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_8_ATTR_ACT_UP:
				// The item's aValue is used as the attribute filter.
				SearchAttributePlayer(_selectedItem.aValue);
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_8_ATTR_ACT_UP;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_9_ATTR_DEF_UP:
				SearchAttributePlayer(_selectedItem.aValue);
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_9_ATTR_DEF_UP;
				break;
			case (int)DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_10_BB_MAX_ALL:
				SearchBBMaxPlayer();
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_10_BB_MAX_ALL;
				break;
			default :
				usedItemkind = DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_NONE;
				break;
			}
		}
    }

	/* 生きているやつを光らす */
	private void SearchNormalPlayer()
	{
		// Index i addresses both playeres and boardes, so both lists must be in the same order,
		// and boardes must be at least as long as playeres.
		for (int i = 0; i < Manager.instance.playeres.Count; i++) {
			if(Manager.instance.playeres[i].dead == false){
				CharacterBoard board = Manager.instance.boardes[i];
				board.thumb.SetActive(true);
			}
		}
	}
	
	/* 体力が最大値より小さい人 */
	private void SearchRecoveryPlayer()
	{
		for (int i = 0; i < Manager.instance.playeres.Count; i++) {
			if(Manager.instance.playeres[i].dead == false){
				CharacterBoard board = Manager.instance.boardes[i];
				if(board.GetStatus().maxHp > board.GetStatus().hp){
					board.thumb.SetActive(true);
				}
			}
		}
	}

	/* BBが最大値より小さい人 */
	private void SearchBBMaxPlayer()
	{
		for (int i = 0; i < Manager.instance.playeres.Count; i++) {
			if(Manager.instance.playeres[i].dead == false){
				CharacterBoard board = Manager.instance.boardes[i];
				// A living player whose bb has reached requestBb is not lit.
				if(board.GetStatus().requestBb > board.GetStatus().bb){
					board.thumb.SetActive(true);
				}
			}
		}
	}

	private void SearchAttributePlayer(int attributeId)
	{
		for (int i = 0; i < Manager.instance.playeres.Count; i++) {
			if(Manager.instance.playeres[i].dead == false){
				// Example: with attributeId 3, only living players whose master data has
				// dinosaurAttributeId 3 light up; with 0, every living player does.
				if(attributeId == 0 || attributeId == Dinosaur.GetMasterData(Manager.instance.playeres[i].status.charaNo).dinosaurAttributeId){
					CharacterBoard board = Manager.instance.boardes[i];
					board.thumb.SetActive(true);
				}
			}
		}
	}
	
	// 生きている　スキルを発動していない
	private void SearchNonBuffAwakeCurrentTurnPlayer(BuffController.BuffDeBuffMark mark)
	{
		for (int i = 0; i < Manager.instance.playeres.Count; i++) {
			if(Manager.instance.playeres[i].dead == false){
				CharacterBoard board = Manager.instance.boardes[i];
				// The buff table is indexed by the mark's integer value.
				BuffController.BuffDeBuffStatus status = Manager.instance.playeres[i].buffDeBuffStatus[(int)mark];
				if(status.awakeCurrentTurn == false){
					board.thumb.SetActive(true);
				}
			}
		}
	}
	
	/* もう一度ボタンを押されたときすぐにボタン選択状態から戻る */
	public void AllThumbCancel()
	{
		// Hides every board's thumb, for dead and living players alike, and returns the battle
		// status to Normal; the item mode is left for the caller to reset.
		for (int i = 0; i < Manager.instance.boardes.Count; i++) {
			CharacterBoard board = Manager.instance.boardes[i];
			board.thumb.SetActive(false);
		}
		Manager.instance._battleStatus = Manager.BattleStatus.Normal;
	}

	public void ButtonMessageReceiver(string buttonName) {
		switch(buttonName){
		// The tutorial check runs first; if it refuses, the screen stays in item-using mode.
		case "Backbutton": // アイテム使用画面にいる時のBackButton
			if (!Manager.instance.TutorialActionBattleItem (Manager.Button_Kind.ItemBack)) {
				return ;
			}
			SetItemUsingMode(ItemMode.Normal);
			AllThumbCancel();
			break;
		}
	}

	/* バトルユーザアイテムのボタンの状態を変化 */
    public void SetItemUsingMode(ItemMode mode)
    {
		// Both cases set the same four objects, on for ItemUsing and off for Normal, so the panel
		// and back controls always match itemMode.
		switch(mode)
		{
		case ItemMode.Normal :
			_itemInfoArea.SetActive(false);
			backBar.SetActive(false);
			backButton.SetActive(false);
			backButtonInfo.SetActive(false);
			break;
			
		case ItemMode.ItemUsing :
			_itemInfoArea.SetActive(true);
			backBar.SetActive(true);
			backButton.SetActive(true);
			backButtonInfo.SetActive(true);
			break;
		}
		itemMode = mode;
    }
	
	/* 消費アイテム数の更新 */
	public void UpDateItemCount(int index)
	{
		// Reads the remaining count from Item again and shows it on both the slot's button and the
		// info panel; index must be a slot from 0 to 4.
		DinosaurLib.SettingItem settingItem = Item.GetSettingItem(index);
		buttleItemButtons[index].SetValue(settingItem.value);
		ItemInfo.GetInstance().SetValue(settingItem.value);
	}

	public void InitTutorialBattleItem(int targetIndex)
	{
		// Only the target button shows the arrow and accepts clicks; the others lose their
		// colliders until ClearTutorialBattleItem runs.
		for (int i = 0; i < buttleItemButtons.Length; i++) {
			if(i == targetIndex){
				buttleItemButtons[i].SetArrow(true);
				buttleItemButtons[i].SetCollider(true);
			}else{
				buttleItemButtons[i].SetArrow(false);
				buttleItemButtons[i].SetCollider(false);
			}
		}
	}

	public void ClearTutorialBattleItem()
	{
		// Removes every arrow and turns every collider back on.
		for (int i = 0; i < buttleItemButtons.Length; i++) {
			buttleItemButtons[i].SetArrow(false);
			buttleItemButtons[i].SetCollider(true);
		}
	}
}
}
