/*
 * Shows one shop item's details in a dialog and forwards a purchase back to the shop screen. Init
 * must run first: it stores the item and the root object, fills the name, info, price and per-kind
 * stat rows, and adds rarity stars for dinosaurs. Button presses arrive as strings through
 * ButtonMessageReceiver; "Buy" advances tutorial state and then sends the item to the root, while
 * "Close" and the back key close the dialog. Tutorial state decides whether the guide arrow
 * survives and which tutorial counters move on a purchase.
 */
using UnityEngine;

public class ShopInfoDialog : Dialog
{
	GameObject        _root;
	
	public GameObject _arrow;
	public UILabel    _info;
	public UILabel    priceLabel;
	public UILabel    topAddInfoTitle;
	public UILabel    bottomAddInfoTitle;
	public UILabel    topAddInfoLabel;
	public UILabel    bottomAddInfolabel;
	public UILabel    itemName;
	public UILabel    limit;
	public UISprite   topAddInfoIcon;
	public UISprite   topAddInfoAttributeIcon;
	public UISprite   bottomAddInfoIcon;
	public UISprite   attributeIcon;
	public UISprite   priceIcon;
	public UISprite   item;
	public UISprite   bg;

	/// <summary>
	/// Set by Init and read by every later step; nothing is shown before Init runs.
	/// </summary>
	ShopItem          _shopItem; 	

	public GameObject addInfo; 

	[SerializeField] private UIGrid _rareGrid;

	/// <summary>
	/// Local scale applied to each rarity star instance in the grid.
	/// </summary>
	private float RareScale = 0.77f;

	public ShopInfoDialog()
	{
	}

	public void Init(ShopItem item, GameObject root)
	{
		// Outside the tutorial the arrow is destroyed outright; inside it, CheckTutorial decides
		// whether it is shown.
		if (TutorialController.InTutorialNow() == false){
			GameObject.Destroy(this._arrow);
		}

		this.CheckTutorial();

		this.limit.enabled = false;
	    SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		_root = root;

		_shopItem = item;

		_info.text = item._labeltext_info;

		itemName.text = _shopItem._labeltext_name;

		SetAnchorCamera(Page_Kind.SHOP);

		// Any jewel price wins over the coin price: the status icon with suffix 2 shows the jewel
		// cost, otherwise suffix 1 shows the coin cost.
		if (_shopItem._jewelsToBuy > 0) {
			priceIcon.spriteName = string.Format("Icon_Sim_Main_IconStatus{0}", 2);

			ShopItemCard.OutValue(priceLabel, _shopItem._jewelsToBuy);
		}else{
			priceIcon.spriteName = string.Format("Icon_Sim_Main_IconStatus{0}", 1);

			ShopItemCard.OutValue(priceLabel, _shopItem._coinsToBuy);
		}

		// Only dinosaurs and habitats keep the attribute icon; coin pots and jewel mines have it
		// destroyed while still showing both stat rows.
		if (_shopItem.IsDinosaur() || _shopItem.IsHabitat() || _shopItem.IsCoinPot() || _shopItem.IsJewelMine()) {
			this.topAddInfoTitle.text    = _shopItem._labeltext_rateOrCapacityTitle;
			this.bottomAddInfoTitle.text = _shopItem._labeltext_habitatOrCashTitle;
			this.topAddInfoLabel.text    = _shopItem._labeltext_rateOrCapacityValue;
			this.bottomAddInfolabel.text = _shopItem._labeltext_habitatOrCashValue;

			if (_shopItem.IsDinosaur() || _shopItem.IsHabitat()) {
				this.SetAttributeIcon(_shopItem.dinosaurType);
			}else{
				GameObject.Destroy(attributeIcon.gameObject);
			}

			this.SetTopBottomAddInfoIcon();
		}else if (_shopItem.IsMagicTemple()) {
			this.topAddInfoTitle.text    = Localization.Get("CapDragonLv");
			this.topAddInfoLabel.text    = "Lv"+_shopItem._releaseDragonLv;
			this.SetAttributeIcon(((SortUI.DINOSAUR_ATTRIBUTE)_shopItem._shrineAttributeId));
			this.SetTopBottomAddInfoIcon();
			GameObject.Destroy(bottomAddInfoTitle.transform.parent.gameObject);
		}else{
			delCapacityInfo();
		}
		
		SetItemAtlas(_shopItem._atlas);
		SetItemImage(_shopItem._spritename_item);

		if (_shopItem._classType == ShopItem.ClassType.MASTERFOODHOUSE) {
			limit.enabled = true;

			// The limit table is indexed by player level minus one, so level 1 reads entry 0.
			DinosaurLib.MasterPlayerLevelLimit limits = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];

			// Shows the current food house count over the cap for the player's level, for example
			// "3/5".
			limit.text = string.Format("{0}/{1}", DinosaurLib.DApiReceiverData.foodHouseDataLists.Count, limits.foodHouseLimit);
		}

		if (_shopItem.IsDinosaur()) {
			// Dinosaur masters are looked up at position item id minus one.
			DinosaurLib.MasterDinosaur master = DinosaurLib.DApiReceiverData.dinosaurMasters[_shopItem._id - 1];
           
			this.SetRare(master.rarity);
		}
	}

	void SetItemAtlas(UIAtlas atlas)
	{
		item.atlas = atlas;
		}

	protected void SetItemImage(string spriteName)
	{
		item.spriteName = spriteName;
		item.MakePixelPerfect();
	}

	protected void SetAttributeIcon(SortUI.DINOSAUR_ATTRIBUTE type)
	{
		attributeIcon.spriteName = string.Format("Card_IconElement{0}", (int)type);

		attributeIcon.MakePixelPerfect();
	}

	private void ButtonMessageReceiver(string val) {
		// Every button is ignored while another dialog reports itself busy.
		if (Dialog.BusyDialog()) {
			return;
		}

		switch (val) {
			case "Close":
				// Close does nothing during the tutorial, so the player cannot leave the guided
				// step.
				if (TutorialController.InTutorialNow() == false){
					CloseShopDialog(true);
				}
				break;
			case "Buy":
				Shopping();
				break;
		}
	}

	protected void SetTopBottomAddInfoIcon() {
		if (_shopItem.IsDinosaur()) {
			topAddInfoIcon.spriteName    = "Icon_Sim_Shop_Coin";
			// The bottom icon shows the dinosaur's attribute in its shop style and is resized to
			// match the new sprite.
			bottomAddInfoIcon.spriteName = Dinosaur.AttributeIconName((int)_shopItem.dinosaurType, Dinosaur.AttributeIconStatus.ShopIcon);
			bottomAddInfoIcon.MakePixelPerfect();
		}else if(_shopItem.IsHabitat()){
			topAddInfoIcon.spriteName    = "Icon_Sim_Shop_Capacity";
		}else if(_shopItem.IsCoinPot()){
			topAddInfoIcon.spriteName    = string.Format("Icon_Sim_Main_IconStatus{0}", 1);
		}else if(_shopItem.IsMagicTemple()){
			topAddInfoIcon.spriteName    = string.Format("Icon_Cmm_BigElement{0}", _shopItem._shrineAttributeId);
			topAddInfoIcon.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Destroys the parents of both stat rows along with the attribute icon, for items that have no
	/// stats to show.
	/// </summary>
	protected void delCapacityInfo() {
		GameObject.Destroy(topAddInfoTitle.transform.parent.gameObject);
		GameObject.Destroy(bottomAddInfoTitle.transform.parent.gameObject);
		GameObject.Destroy(attributeIcon.gameObject);
	}

	public void CloseShopDialog(bool animation = true)
	{
		this.CloseDialog(animation, true);
	}

	void Shopping()
	{
		// Tutorial counters are updated before the purchase message reaches the root.
		TutorialAction();

		// The root object is expected to handle a "Buy" message that takes the ShopItem.
		_root.SendMessage("Buy", _shopItem);	
	}

	/// <summary>
	/// Adds one full star per whole unit of rarity and one half star for any fractional part; for
	/// 2.5, stars "0" and "1" are full and star "2" is half.
	/// </summary>
	private void SetRare(double rare) {
		int trunc_num  = (int)System.Math.Truncate(rare);
		int i 		   = 0;

		float scale = this.RareScale;

		for (int s = 0; s < trunc_num; s++) {
			GameObject star = (GameObject)GameObject.Instantiate(Resources.Load("Prefab/Icon/RareStar"));

			star.name = string.Format("{0}", i);

			star.transform.parent        = this._rareGrid.transform;
			star.transform.localPosition = new Vector3(0, 0, 0);
			star.transform.localRotation = Quaternion.identity;
			star.transform.localScale    = new Vector3(scale, scale, 1);

			star.GetComponent<RareStar>().SetStar(RareStar.RareKind.Normal);

			i++;
		}

		float half = (float)(rare % 1);

		if (half > 0) {
			GameObject star = (GameObject)GameObject.Instantiate(Resources.Load("Prefab/Icon/RareStar"));
			
			star.name = string.Format("{0}", i);

			star.transform.parent        = this._rareGrid.transform;
			star.transform.localPosition = new Vector3(0, 0, 0);
			star.transform.localRotation = Quaternion.identity;
			star.transform.localScale    = new Vector3(scale, scale, 1);

			star.GetComponent<RareStar>().SetStar(RareStar.RareKind.Half);
			
			i++;
		}

		// The grid lays out the new stars only after all of them have been added.
		this._rareGrid.Reposition();
	}

	/// <summary>
	/// Shows the arrow during tutorial events 1, 4, 8 and 24 and hides it during any other tutorial
	/// event.
	/// </summary>
	private void CheckTutorial() {
		if (TutorialController.InTutorialNow()) {
			switch (TutorialController.GetCurrentTutorialEvent()) {
				case 1:
				case 4:
				case 8:
				case 24:
					_arrow.SetActive(true);

				break;
				default:
					_arrow.SetActive(false);
				break;
			}
		}
	}

	private void TutorialAction() {
		if (TutorialController.InTutorialNow()) {
			switch (TutorialController.GetCurrentTutorialEvent()) {
				case 1:
				case 24:
					// Only when the tutorial count is at the expected step does a purchase bump
					// the count and point the main screen's arrow at its next target.
					if (TutorialController.tutorialCount == 3) {
						TutorialController.tutorialCount++;
						MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION2, 0, MainGUI.ArrowBase.BottomRight);

						MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(true);
					}
				break;
				case 8:
					if (TutorialController.tutorialCount == 5) {
						TutorialController.tutorialCount++;
						MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION2, 0, MainGUI.ArrowBase.BottomRight);

						MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(true);
					}
				break;
				case 4:
					if (TutorialController.tutorialCount == 2) {
						// In event 4, buying at count 2 moves the tutorial on to event 5.
						TutorialController.SetNextTutorialEvent(5);
					}
				break;

				default:
					_arrow.SetActive(false);
				break;
			}
		}
	}
	
	protected override void AndroidBackButton()
	{
		// Escape on Android and Backspace in the Windows or macOS editor count as the back key.
		if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
		    (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
		    (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)){
			if (TutorialController.InTutorialNow()) {
				return;
			}
			
			// The back key is ignored while the shop on the root has a shortage, upgrade or finish
			// dialog open, so only the topmost dialog closes.
			if (_root.GetComponent<ShopGUI>().isShortageDialogOpen()) {
				return;
			}
			
			if (_root.GetComponent<ShopGUI>().isUpGradeDialogOpen()) {
				return;
			}
			
			if (_root.GetComponent<ShopGUI>().isFinishDialogOpen()) {
				return;
			}
			
			
			CloseShopDialog();
		}
	}
	
}
