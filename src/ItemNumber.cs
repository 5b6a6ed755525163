/*
 * Count picker for one battle item. Initalize adds the inventory count to any count already in a
 * slot with that id, caps it at the master fillUpCnt, and sets up the slider and labels. On "OK"
 * the chosen count is written into the slot picked on ItemManage through Item.SetItemHaving, and
 * the page switches back to the manage page.
 */
using UnityEngine;
using DinosaurLib;
using Battle;

public class ItemNumber : MonoBehaviour
{
	public UISlider slider;	// slider.
	public UISprite itemImage;	// itemImage.
	public UILabel itemNameLabel;	// itemName.
	public UILabel itemInfoLabel;	// itemInfo.
	public UILabel totalValueLabel;	// totalValue.
	public UILabel setValueLabel;	// setValue.
	public UILabel maxValueLabel;	// maxValue.
	private int arrayId;	// arrayId.
	private int _selectedId;	// _selectedId.

	public GameObject _battleItemFinger;
	public GameObject _battleItemArrow;

	public void Initalize(int id)
	{
		gameObject.SetActive(true);
		arrayId = ItemManage.GetPushIndex ();
		_selectedId = id;
		var currVal = 0;
		// Takes the count from the first slot holding this id, which may not be the slot picked.
		var setting = Item.GetSettingItemFromItemId (id);
		if (setting != null) {
			currVal = setting.value;
		}
		var master = Item.GetMasterBattleItem (_selectedId);
		var having = Item.GetHavingItem (_selectedId);
		// An inventory entry must exist for the id.
		var haveVal = having.value;
		var totalV = haveVal + currVal;
		SetTotalValue (totalV); //合計数

		var masterVal = setMaxValue(master.fillUpCnt, totalV);

		SetSlider (masterVal);
		SetItemInfo ();

		_battleItemFinger.gameObject.SetActive (false);
		_battleItemArrow.gameObject.SetActive (false);

		if (TutorialController.InTutorialBattleItemSetPhaseNow ()) {
			_battleItemArrow.gameObject.SetActive (true);
			slider.GetComponent<Collider> ().enabled = false;
		}
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	private void SetItemInfo()
	{
		itemImage.spriteName = string.Format (Item.ITEM_IMG_FORMAT, _selectedId);
		MasterBattleItem item = Item.GetMasterBattleItem (_selectedId);
		if (item != null) {
			itemNameLabel.text = item.name;
			itemInfoLabel.text = item.info;
		}

	}

	private void SetSlider(int maxValue)
	{
		// With a maximum of 1 or less the slider is locked at one step, and the value formula
		// gives 0 + 1 = 1.
		if (maxValue <= 1) {
			slider.numberOfSteps = 1;
			slider.GetComponent<Collider>().enabled = false;
		} else {
			slider.numberOfSteps = maxValue;
			slider.GetComponent<Collider>().enabled = true;
		}
		// Starts at the right end, so the default choice is the maximum count.
		slider.value = 1;
		setValueLabel.text = maxValue.ToString();
	}

	public void ChangeValue()
	{
		// Maps the slider onto 1 to numberOfSteps: 5 steps at 0.5 gives RoundToInt(2) + 1 = 3.
		int value = Mathf.RoundToInt ((slider.numberOfSteps - 1) * slider.value) + 1;
		Debug.Log ("value:" + value);
		setValueLabel.text = value.ToString ();
	}

	private void SetTotalValue(int totalValue)
	{
		totalValueLabel.text = totalValue.ToString ();
	}

	private int setMaxValue(int maxValue, int haveValue)
	{
		// Takes the smaller of fillUpCnt and the total: fillUpCnt 10 with a total of 7 gives 7.
		var masterVal = maxValue > haveValue ? haveValue : maxValue;
		maxValueLabel.text = string.Format (Localization.Get("ItemNumberMax"), masterVal);
		return masterVal;
	}

	private void SetItemNumber()
	{
		int value = Mathf.RoundToInt ((slider.numberOfSteps - 1) * slider.value) + 1;
		Item.SetItemHaving (arrayId, _selectedId, value);
		this.gameObject.SetActive (false);
		ItemPage.SetManagePage ();
	}

	public void ButtonMessageReceiver(string buttonName)
	{
		switch (buttonName)
		{
		case "OK":
			if (TutorialController.InTutorialBattleItemSetPhaseNow ()) {
				// Moves the tutorial from phase 4 to phase 5 before the count is saved.
				if (TutorialController.GetTutorialBattleItemSetPhase () == TutorialController.TutorialBattleItemSetPhase.PHASE_4_ITEM_SELECT) {
					TutorialController.SetTutorialBattleItemSetPhase (TutorialController.TutorialBattleItemSetPhase.PHASE_5_ITEM_NUM_SELECT);
				}
			}
			SetItemNumber ();
			break;
		default:
			break;
		}
	}
}
