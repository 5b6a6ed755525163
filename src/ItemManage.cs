/*
 * Slot list page for battle items. Initalize rebuilds each ItemButton from the setting array,
 * choosing a layout by the item tutorial's phase. Buttons call SelectItem through SendMessage; it
 * hides this page, opens the select page for the slot's item id and stores the slot index in a
 * static field that ItemNumber reads through GetPushIndex. The "reset" and "fill" buttons come
 * through ButtonMessageReceiver and are ignored during the item tutorial.
 */
using UnityEngine;

using Battle;
using DinosaurLib;

public class ItemManage : MonoBehaviour
{
	/// <summary>
	/// Static, so the chosen slot survives this page being hidden; it stays -1 until a slot is
	/// picked.
	/// </summary>
	private static int _pushedIndex = -1;

	public ItemButton[] itemes;	// itemes.
	public GameObject _battleItemFinger;
	public GameObject _battleItemArrow;

	void OnEnable()
	{
		_battleItemFinger.SetActive (false);
	}

	public void Initalize()
	{
		gameObject.SetActive (true);
		if (!TutorialController.InTutorialBattleItemSetPhaseNow ()) {
			for (int i = 0; i < itemes.Length; i++) {
				// The same i indexes both itemes and setting, so there must be no more buttons
				// than slots.
				var id = DApiReceiverData.playerData.itemData.setting [i].id;
				if (id == 0) {
					//空室
					itemes [i].Initalize (i, 0, null, 0, null, true, false, true);
				} else {
					//所持アイテム表示
					var itemData = DApiReceiverData.playerData.itemData.setting [i];
					var masItem = Item.GetMasterBattleItem (itemData.id);
					// The sprite follows the item id: id 7 gives "Icon_Battle_Battle_Item07".
					itemes [i].Initalize (i, itemData.id, masItem.name, itemData.value, string.Format (Item.ITEM_IMG_FORMAT, id), false, false, true);
				}
			}
		} else if (TutorialController.GetTutorialBattleItemSetPhase () == TutorialController.TutorialBattleItemSetPhase.PHASE_2_ITEM_PAGE_OPEN) {
			// Defaults to the first slot when no slot holds the tutorial item.
			var index = 0;
			for (int j = 0; j < itemes.Length; j++) {
				if (DApiReceiverData.playerData.itemData.setting [j].id == TutorialController.BATTLE_ITEM_TUTORIAL_ITEM_ID) {
					index = j;
					break;
				}
			}
			
			for (int i = 0; i < itemes.Length; i++) {
				// Only the target slot is clickable and arrowed; the others are disabled, and
				// isNormalColor keeps them from being dimmed.
				var arrow = i == index ? true : false;
				var id = DApiReceiverData.playerData.itemData.setting [i].id;
				if (id == 0) {
					//空室
					itemes [i].Initalize (i, 0, null, 0, null, true, false, arrow, arrow, true);
				} else {
					//所持アイテム表示
					var itemData = DApiReceiverData.playerData.itemData.setting [i];
					var masItem = Item.GetMasterBattleItem (itemData.id);
					itemes [i].Initalize (i, itemData.id, masItem.name, itemData.value, string.Format (Item.ITEM_IMG_FORMAT, id), false, false, arrow, arrow, true);
				}
			}

		} else if (TutorialController.GetTutorialBattleItemSetPhase () == TutorialController.TutorialBattleItemSetPhase.PHASE_5_ITEM_NUM_SELECT) {
			// In this phase every slot is disabled and the page arrow and tutorial text are shown
			// instead.
			_battleItemArrow.gameObject.SetActive (true);
			for (int i = 0; i < itemes.Length; i++) {
				var id = DApiReceiverData.playerData.itemData.setting [i].id;
				if (id == 0) {
					//空室
					itemes [i].Initalize (i, 0, null, 0, null, true, false, false, false, true);
				} else {
					//所持アイテム表示
					var itemData = DApiReceiverData.playerData.itemData.setting [i];
					var masItem = Item.GetMasterBattleItem (itemData.id);
					itemes [i].Initalize (i, itemData.id, masItem.name, itemData.value, string.Format (Item.ITEM_IMG_FORMAT, id), false, false, false, false, true);
				}
			}
			if (AdventureGUI.GetAdventureGUI ()._tutorial != null) {
				AdventureGUI.GetAdventureGUI ()._tutorial.gameObject.SetActive (false);
			}
			AdventureGUI.GetAdventureGUI ().OpenTutorial (false);
			AdventureGUI.GetAdventureGUI ()._tutorial.SetInfo (Localization.Get ("TutorialBattleItem1_2"));
			AdventureGUI.GetAdventureGUI ()._tutorial.SetDepth (5);
			AdventureGUI.GetAdventureGUI ()._tutorial.SetRenderQueue (4500);

		}
	}

	public void ButtonMessageReceiver(string buttonName)
	{
		switch (buttonName)
		{
		case "reset":
			if (TutorialController.InTutorialBattleItemSetPhaseNow ()) {
				return;
			}
			Reset ();
			break;
		case "fill":
			if (TutorialController.InTutorialBattleItemSetPhaseNow ()) {
				return;
			}
			FillUp ();
			break;
		default:
			break;
		}
	}

	public void SelectItem(ItemButton.ItemButtonInfo itemButtonInfo)
	{
		if (TutorialController.InTutorialBattleItemSetPhaseNow ()) {
			if (TutorialController.GetTutorialBattleItemSetPhase () == TutorialController.TutorialBattleItemSetPhase.PHASE_2_ITEM_PAGE_OPEN) {
				// Moves the tutorial from phase 2 to phase 3 only; other phases are left
				// unchanged.
				TutorialController.SetTutorialBattleItemSetPhase (TutorialController.TutorialBattleItemSetPhase.PHASE_3_ITEM_FRAME_SELECT);
			}
		}

		this.gameObject.SetActive(false);
		ItemPage.SetSelectPage(itemButtonInfo.id);
		// Stored after switching pages; ItemNumber.Initalize reads it to know which slot to fill.
		_pushedIndex = itemButtonInfo.index;
	}

	public static int GetPushIndex()
	{
		return _pushedIndex;
	}

	private void Reset()
	{
		Debug.Log("reset");
		for (int i = 0; i < itemes.Length; i++)
		{
			// Each slot's count goes back to the inventory and the slot is emptied.
			Item.ResetSettingItem(i);
			Initalize();
		}
	}

	private void FillUp()
	{
		for (int i = 0; i < DApiReceiverData.playerData.itemData.setting.Length; i++)
		{
			if (DApiReceiverData.playerData.itemData.setting[i].id > 0)
			{
				var id = DApiReceiverData.playerData.itemData.setting[i].id;
				var masItem = Item.GetMasterBattleItem(id);
				var having = Item.GetHavingItem(id);
				// An inventory entry must exist for every id that is in a slot.
				var setting = Item.GetSettingItemFromItemId(id);

				//最大まで埋める
				var total = having.value + setting.value;
				var setVal = masItem.fillUpCnt > total ? total : masItem.fillUpCnt;
				DApiReceiverData.playerData.itemData.setting[i].value = setVal; //セット
				Item.SetHavingItemValue(id, total - setVal); //持ち数
			}
		}
		// Rebuilds the buttons once all slots are updated so they show the new counts.
		Initalize();

	}
}
