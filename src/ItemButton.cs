/*
 * One battle-item slot button. Initalize fills in the name, count, sprite, empty state, equip
 * mark, clickability and tutorial arrow, and stores the slot index and item id in an
 * ItemButtonInfo. OnClick sends that info to the root's SelectItem. SetPush disables the collider
 * and dims the images, saving their original colors the first time so a later enable can restore
 * them.
 */
using UnityEngine;

using DinosaurLib;
public class ItemButton : ButtonBase
{
		public class ItemButtonInfo
		{
			public int index { get; set; }
			public int id { get; set; }
		}
		public UISprite itemImage;	// itemImage.
		public UISprite baseImage;	// baseImage.
		public UILabel itemName;	// itemName.
		public UILabel itemNumber;	// itemNumber.
		public UILabel empty;	// empty.
		public UILabel equip;	// equip.
		private int id;	// id.

		public const string ITEM_IMG_FORMAT = "Icon_Battle_Battle_Item{0:d2}";
		public const string VALUE_FORMAT = "x{0}";
		public const string PREFAB_PATH = "Prefab/Item/ItemButton";

		public GameObject _battleItemFinger;
		public GameObject _battleItemArrow;

		private ItemButtonInfo itemButtonInfo;
		private Color itemImageColor;	// itemImage color before dimming.
		private Color baseImageColor;	// baseImage color before dimming.
		/// <summary>
		/// Set on the first dimming and never cleared, so later dimmings cannot overwrite the saved
		/// colors with pushColor.
		/// </summary>
		private bool colorsSaved;

		void Awake()
		{
			// Finger and arrow start hidden; SetFinger and SetArrow turn them on later.
			base.Awake();
			if (_battleItemFinger != null) {
				_battleItemFinger.SetActive (false);
			}
			if (_battleItemArrow != null) {
				_battleItemArrow.SetActive (false);
			}
		}

		public void Initalize(int index, int setId, string name, int num, string imageName, bool empty, bool equipOn, bool push, bool isArrow = false, bool isNormalColor = false)
		{
			id = setId;
			itemButtonInfo = new ItemButtonInfo ();
			itemButtonInfo.id = id;
			itemButtonInfo.index = index;
			SetItemName (name);
			SetItemNumber (num);
			SetItemImage (imageName);
			SetEmpty (empty);
			ViewEquip (equipOn);
			SetPush(push, isNormalColor);
			SetArrow (isArrow);
		}

		public void SetFinger(bool b)
		{
			if (_battleItemFinger != null) {
				_battleItemFinger.SetActive(b);
			}
		}

		/// <summary>
		/// This overload sets _root before initializing; the shorter one leaves _root unchanged.
		/// </summary>
		public void Initalize(int index, GameObject root, int setId, string name, int num, string imageName, bool empty, bool equipOn, bool push, bool isArrow = false, bool isNormalColor = false)
		{
			_root = root;
			Initalize(index, setId, name, num, imageName, empty, equipOn, push, isArrow, isNormalColor);
		}
		protected void OnClick()
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);
			// The root must have a SelectItem method taking ItemButtonInfo, such as the one on
			// ItemManage.
			_root.SendMessage("SelectItem", itemButtonInfo);
		}
		public void SetItemName(string name)
		{
			if (itemName != null) {
				itemName.text = name;
			}
		}
		public void SetItemNumber(int num)
		{
			if (itemNumber != null) {
				// Shows the count as "x" plus the number, e.g. 3 becomes "x3".
				itemNumber.text = string.Format (VALUE_FORMAT, num);
			}
		}
		public void SetItemImage(string imageName)
		{
			if (itemImage != null) {
				itemImage.spriteName = imageName;
			}
		}

		public void SetEmpty(bool boxEmpty)
		{
			// Unlike the setters above, this touches every label and the image without null
			// checks, so they must all be assigned.
			if (!boxEmpty) {
				empty.enabled = false;
				itemImage.enabled = true;
				itemNumber.enabled = true;
				itemName.enabled = true;
			} else {
				empty.enabled = true;
				itemImage.enabled = false;
				itemNumber.enabled = false;
				itemName.enabled = false;
			}
		}

		public void ViewEquip(bool on)
		{
			if (equip) {
				equip.enabled = on;
			}
		}

		public void SetPush(bool push, bool isNormalColor)
		{
			// push=true enables the collider again and restores colors saved before dimming.
			if (!push) {
				if (GetComponent<Collider>()) {
					GetComponent<Collider>().enabled = false;
				}
				// isNormalColor still disables clicks but leaves the colors untouched.
				if (!isNormalColor) {
					if (!colorsSaved) {
						itemImageColor = itemImage.color;
						baseImageColor = baseImage.color;
						colorsSaved = true;
					}
					itemImage.color = baseImage.color = pushColor;
				}
			} else {
				if (GetComponent<Collider>()) {
					GetComponent<Collider>().enabled = true;
				}
				// Colors are restored only if they were saved; a button never dimmed keeps its
				// current colors.
				if (colorsSaved) {
					itemImage.color = itemImageColor;
					baseImage.color = baseImageColor;
				}
			}
		}

		public void SetArrow(bool isArrow)
		{
			// The arrow is hidden first, so any call without isArrow clears an arrow left from an
			// earlier call.
			if (_battleItemArrow != null) {
				_battleItemArrow.SetActive (false);
			}
			if (isArrow) {
				if (_battleItemArrow != null) {
					_battleItemArrow.SetActive (true);
				}
			}
		}
}
