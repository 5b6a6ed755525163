/*
 * Drives one card in the shop grid, filling its NGUI widgets from a ShopItem and forwarding taps
 * to a root object by SendMessage. Initalize must run first: it stores the item and root, fills
 * labels and sprites, then shows or hides state overlays and the tutorial arrow. FixedUpdate then
 * refreshes the expansion progress bar each physics tick. Expansion timing for every card is read
 * from the single buildBeginDateTime in DApiReceiverData.playerData.expansionInfo, which
 * SpeedupExpansion also rewrites. Taps are serialized through the global ActionManager.action
 * flag, so a second tap is ignored while another action is still open.
 */
using UnityEngine;
using DinosaurLib;
using System;
using System.Collections;

public class ShopItemCard : MonoBehaviour {
	public UISprite attributeIcon;

	public UISprite itemImage;

	public UILabel itemNameLabel;

	public UILabel priceLabel;

	public UILabel complete;

	public UISprite priceIcon;

	public UISprite stateIcon;

	public UIProgressBar progressBar;

	public UILabel progressTime;

	public UILabel finishLabel;

	public UISprite transactionIcon;

	public UILabel transactionValueLabel;

	public UILabel limit;

	public UILabel unlockLv;

	public GameObject unlock;

	public GameObject finishButton;

	public GameObject bonus;

	public UILabel bonusLabel;

	public GameObject sale;

	public UISprite bg;

	public GameObject _go_arrow;

	public GameObject _root;

	private ShopItem shopItemData;

	private bool _dialogFlag;

	private const string DragonRaritySpriteFormat = "Card_Rarity{0}";

	public const string DINOSAUR_ICON_NAME_FORMAT = "Card_IconElement{0}";

	public const string DINOSAUR_ICON_BIG_NAME_FORMAT = "Icon_Cmm_BigElement{0}";

	public const string VALUE_ICON_STATUS_NAME_FORMAT = "Icon_Sim_Main_IconStatus{0}";

	/// <summary>
	/// Indexed by the numeric value of ShopItem.State; entries 2 and 3 share the lock sprite, so
	/// both lock states look the same.
	/// </summary>
	public static readonly string[] STATE_ICON_NAME = new string[6]
	{
		string.Empty,
		"Card_IconNew",
		"Card_IconLock",
		"Card_IconLock",
		"Card_IconBestDeal",
		"Card_IconGreatDeal"
	};

	[SerializeField]
	private UISprite raritySprite;

	public int GetExpandTime()
	{
		return shopItemData._expandTime;
	}

	public DateTime GetBuildBeginDateTime()
	{
		// This is shared player data, so every card in expansion reads the same start time.
		return DApiReceiverData.playerData.expansionInfo.buildBeginDateTime;
	}

	/// <summary>
	/// Order matters: limit is hidden first so that only InitProperties can re-enable it for food
	/// houses, and InitGameObjects runs after the labels exist because MakeDarkChange dims whatever
	/// widgets are present.
	/// </summary>
	public void Initalize(ShopItem itemInfo, GameObject root)
	{
		shopItemData = itemInfo;
		_root = root;
		limit.enabled = false;
		InitProperties();
		InitGameObjects();
		if (TutorialController.InTutorialNow())
		{
			CheckTutorial();
		}
		else
		{
			UnityEngine.Object.Destroy(_go_arrow);
		}
	}

	private void InitProperties()
	{
		SetItemAtlas(shopItemData._atlas);
		SetItemImage(shopItemData._spritename_item);
		if (shopItemData.sortType == SortUI.SORT_TYPE.DINOSAUR)
		{
			SetAttributeIcon(shopItemData.dinosaurType);
		}
		else
		{
			SetAttributeIcon(shopItemData.valueType);
		}
		SetValueRate();
		SetRarity();
		itemNameLabel.text = shopItemData._labeltext_name;
		// Class types other than MASTERHABITAT, MASTERDINOSAUR and 0 centre the name on the card:
		// x is half the background width, and y and z are kept.
		if (shopItemData._classType != ShopItem.ClassType.MASTERHABITAT && shopItemData._classType != ShopItem.ClassType.MASTERDINOSAUR && shopItemData._classType != 0)
		{
			Transform labelTransform = itemNameLabel.transform;
			float x = (float)(bg.width / 2);
			Vector3 localPosition = itemNameLabel.transform.localPosition;
			float y = localPosition.y;
			labelTransform.localPosition = new Vector3(x, y, localPosition.z);
		}
		if (shopItemData._classType == ShopItem.ClassType.MASTERFOODHOUSE)
		{
			limit.enabled = true;
			// Limits are indexed by player level minus one, so level 3 reads entry 2; the label
			// then shows owned food houses over that cap, for example "3/5".
			MasterPlayerLevelLimit masterPlayerLevelLimit = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];
			limit.text = $"{DApiReceiverData.foodHouseDataLists.Count}/{masterPlayerLevelLimit.foodHouseLimit}";
		}
		if (shopItemData._state == ShopItem.State.LV_LOCK)
		{
			SetUnlockLv(shopItemData._level);
		}
		else if (shopItemData._state == ShopItem.State.AREA_LOCK)
		{
			SetUnlockStage(shopItemData._clearAreaId);
		}
	}

	private void InitGameObjects()
	{
		SetStateIcon(shopItemData._state);
		SetBonus(shopItemData._bonus);
		SetSale(shopItemData._sale);
		// The unlock overlay is kept only for locked items.
		if (!shopItemData.IsStateLock())
		{
			UnityEngine.Object.Destroy(unlock.gameObject);
		}
		SetExpansionState(shopItemData.GetCurrentExpandState());
		// Locked items, and habitats or factories at their sale limit, are dimmed; only when
		// neither applies are the Melranor mansion or Seine generation states applied.
		if (shopItemData.IsStateLock() || ((shopItemData.IsHabitat() || shopItemData.IsFactory()) && shopItemData.IsSaleLimit()))
		{
			MakeDarkChange();
		}
		else if (shopItemData.IsMelranorMansion())
		{
			SetMelranorMansionState(shopItemData.GetCurrentMelranorMansionState());
		}
		else if (shopItemData.IsSeineGeneration())
		{
			SetSeineGenerationState(shopItemData.GetCurrentSeineGenerationState());
		}
	}

	private void SetItemName(string itemName)
	{
		itemNameLabel.text = itemName;
	}

	private void SetPrice(long value)
	{
		OutValue(priceLabel, value);
	}

	private void SetItemAtlas(UIAtlas atlas)
	{
		itemImage.atlas = atlas;
	}

	private void SetItemImage(string spriteName)
	{
		itemImage.spriteName = spriteName;
		itemImage.MakePixelPerfect();
	}

	private void SetUnlockLv(int lv)
	{
		unlockLv.text = string.Format(Localization.Get("ShopUnlockLv"), lv);
	}

	private void SetUnlockStage(int stage)
	{
		unlockLv.text = string.Format(Localization.Get("ShopUnlockArea"), stage);
	}

	private void SetAttributeIcon(SortUI.DINOSAUR_ATTRIBUTE type)
	{
		attributeIcon.spriteName = string.Format(DINOSAUR_ICON_NAME_FORMAT, (int)type);
	}

	private void SetAttributeIcon(SortUI.VALUE_ATTRIBUTE type)
	{
		attributeIcon.spriteName = GetValueAttributeImage(type);
	}

	private string GetValueAttributeImage(SortUI.VALUE_ATTRIBUTE type)
	{
		string result = string.Empty;
		switch (type)
		{
		case SortUI.VALUE_ATTRIBUTE.JEWEL:
			result = "Card_IconCharges2";
			break;
		case SortUI.VALUE_ATTRIBUTE.COIN:
			result = "Card_IconCharges1";
			break;
		case SortUI.VALUE_ATTRIBUTE.FOOD:
			result = "Card_IconCharges3";
			break;
		case SortUI.VALUE_ATTRIBUTE.STONE:
			result = "Card_IconCharges5";
			break;
		default:
			result = "Card_IconCharges4";
			break;
		}
		return result;
	}

	private void SetRarity()
	{
		if (shopItemData._classType != ShopItem.ClassType.MASTERDINOSAUR)
		{
			return;
		}
		raritySprite.gameObject.SetActive(true);
		raritySprite.spriteName = string.Format(DragonRaritySpriteFormat, (int)shopItemData._rarity);
	}

	private void FixedUpdate()
	{
		// Runs every physics tick, so the bar and countdown track time without any event.
		if (shopItemData.IsExpand())
		{
			ShopItem.ExpansionState currentExpandState = shopItemData.GetCurrentExpandState();
			if (currentExpandState == ShopItem.ExpansionState.PROGRESS)
			{
				SetProgressBar();
			}
			else if (currentExpandState == ShopItem.ExpansionState.FINISH && finishButton.gameObject.name != "Finish")
			{
				SetExpansionState(currentExpandState);
			}
		}
	}

	/// <summary>
	/// The button names set here are the strings ButtonMessageReceiver switches on, so the same
	/// button sends "Speedup" while in progress and "Finish" once done.
	/// </summary>
	private void SetExpansionState(ShopItem.ExpansionState state)
	{
		switch (state)
		{
		case ShopItem.ExpansionState.NORMAL:
			progressBar.gameObject.SetActive(false);
			finishLabel.gameObject.SetActive(false);
			complete.enabled = false;
			finishButton.gameObject.SetActive(false);
			break;
		case ShopItem.ExpansionState.PROGRESS:
			progressBar.gameObject.SetActive(true);
			finishLabel.gameObject.SetActive(true);
			complete.enabled = false;
			finishButton.gameObject.SetActive(true);
			finishButton.gameObject.name = "Speedup";
			finishLabel.text = Localization.Get("ShopSpeedUp");
			break;
		case ShopItem.ExpansionState.FINISH:
			progressBar.gameObject.SetActive(false);
			finishLabel.gameObject.SetActive(true);
			complete.enabled = false;
			finishButton.gameObject.SetActive(true);
			finishButton.gameObject.name = "Finish";
			finishLabel.text = Localization.Get("ShopFinish");
			break;
		case ShopItem.ExpansionState.COMPLETE:
			progressBar.gameObject.SetActive(false);
			finishLabel.gameObject.SetActive(false);
			// The price frame is the price label's parent, so hiding it removes the whole price
			// block.
			priceLabel.parent.gameObject.SetActive(false);
			complete.enabled = true;
			finishButton.gameObject.SetActive(false);
			break;
		}
	}

	private void SetProgressBar()
	{
		DateTime dinosaurPstTime = DinoDateTime.GetDinosaurPstTime();
		DateTime buildBeginDateTime = DApiReceiverData.playerData.expansionInfo.buildBeginDateTime;
		// Elapsed time is measured on the game's own clock from the shared build start. For
		// example, with an expand time of 600 and 150 seconds elapsed, progress is 0.25 and the
		// countdown shows 450 seconds.
		int elapsedSeconds = (int)(dinosaurPstTime - buildBeginDateTime).TotalSeconds;
		float progress = (float)elapsedSeconds / (float)shopItemData._expandTime;
		// Once elapsed time passes the expand time, the bar keeps its last value instead of going
		// above full.
		if ((double)progress <= 1.0)
		{
			progressBar.value = progress;
		}
		int expandTime = shopItemData._expandTime;
		// The positive check keeps a zero expand time from producing a countdown.
		if (expandTime > 0 && elapsedSeconds <= expandTime)
		{
			int time = expandTime - elapsedSeconds;
			progressTime.text = CalcDateTime.IntToString(time);
		}
	}

	/// <summary>
	/// State 1 dims the card and state 2 shows the same completed layout as
	/// ExpansionState.COMPLETE; any other value leaves the card as built.
	/// </summary>
	private void SetMelranorMansionState(int state)
	{
		switch (state)
		{
		case 1:
			MakeDarkChange();
			break;
		case 2:
			progressBar.gameObject.SetActive(false);
			finishLabel.gameObject.SetActive(false);
			priceLabel.parent.gameObject.SetActive(false);
			complete.enabled = true;
			finishButton.gameObject.SetActive(false);
			break;
		}
	}

	private void SetSeineGenerationState(int state)
	{
		switch (state)
		{
		case 1:
			MakeDarkChange();
			break;
		case 2:
			progressBar.gameObject.SetActive(false);
			finishLabel.gameObject.SetActive(false);
			priceLabel.parent.gameObject.SetActive(false);
			complete.enabled = true;
			finishButton.gameObject.SetActive(false);
			break;
		}
	}

	private void SetStateIcon(ShopItem.State state)
	{
		switch (state)
		{
		case ShopItem.State.BEST_DEAL:
		case ShopItem.State.GREAT_DEAL:
			// Deal badges go through Util.SetImageLanguage, which picks the sprite name, while the
			// other badges use the table name directly.
			stateIcon.spriteName = Util.SetImageLanguage(STATE_ICON_NAME[(int)state]);
			break;
		case ShopItem.State.NEW:
		case ShopItem.State.LV_LOCK:
		case ShopItem.State.AREA_LOCK:
			stateIcon.spriteName = STATE_ICON_NAME[(int)state];
			if (state == ShopItem.State.LV_LOCK || state == ShopItem.State.AREA_LOCK)
			{
				// Locked items show the unlock text instead of a price.
				priceLabel.parent.gameObject.SetActive(false);
			}
			break;
		default:
			// States with no badge disable the sprite instead of blanking its name.
			stateIcon.enabled = false;
			break;
		}
	}

	private void SetValueRate()
	{
		// Class type 0 shows two values: what is received, with the buy-kind icon, and what is
		// paid.
		if (shopItemData._classType == 0)
		{
			// A jewel cost shows the item's price as the received value and the jewel count as the
			// cost, using status icon 2. The "#,0" format adds group separators, so 12500 becomes
			// "12,500" under a culture that uses commas.
			if (shopItemData._jewelsToBuy > 0)
			{
				transactionIcon.spriteName = string.Format(VALUE_ICON_STATUS_NAME_FORMAT, shopItemData._buyKind);
				transactionValueLabel.text = $"{shopItemData._price:#,0}";
				priceIcon.spriteName = string.Format(VALUE_ICON_STATUS_NAME_FORMAT, 2);
				priceLabel.text = $"{shopItemData._jewelsToBuy:#,0}";
			}
			else
			{
				transactionIcon.spriteName = string.Format(VALUE_ICON_STATUS_NAME_FORMAT, shopItemData._buyKind);
				transactionValueLabel.text = $"{shopItemData._amount:#,0}";
				priceIcon.enabled = false;
				// This path shows a real-money price instead. masterPurchaseLists is indexed by
				// _id minus one, so ids start at 1. With no icon, the label is moved to the centre
				// of its parent frame.
				priceLabel.text = BillingManager.GetLocalCurrencyText(DApiReceiverData.masterPurchaseLists.items[shopItemData._id - 1].price);
				Vector3 localPosition = priceLabel.gameObject.transform.localPosition;
				UISprite priceFrame = priceLabel.gameObject.transform.parent.gameObject.GetComponent<UISprite>();
				priceLabel.gameObject.transform.localPosition = new Vector3((float)(priceFrame.width / 2), localPosition.y, localPosition.z);
			}
			// Buy kinds 4 and 5 show no received value at all.
			if (shopItemData._buyKind == 4 || shopItemData._buyKind == 5)
			{
				transactionValueLabel.enabled = false;
				transactionIcon.enabled = false;
			}
			SetTransactionItemPostion();
		}
		else
		{
			SetPrice(shopItemData._price);
			// Other class types show the short-unit price from OutValue, and switch the price icon
			// to the jewel sprite only when jewels are the cost.
			if (shopItemData._jewelsToBuy > 0)
			{
				priceIcon.spriteName = string.Format(VALUE_ICON_STATUS_NAME_FORMAT, 2);
			}
			transactionIcon.enabled = false;
			transactionValueLabel.enabled = false;
		}
	}

	private void SetBonus(int val)
	{
		// Only positive bonuses are shown, for example 1500 becomes "+1,500"; zero or a negative
		// value hides the badge.
		if (0 < val)
		{
			bonus.gameObject.SetActive(true);
			bonusLabel.text = $"+{val:#,0}";
		}
		else
		{
			bonus.gameObject.SetActive(false);
		}
	}

	private void SetSale(int val)
	{
		// Only the value 1 shows the sale badge; any other value hides it.
		if (val == 1)
		{
			sale.SetActive(true);
		}
		else
		{
			sale.SetActive(false);
		}
	}

	/// <summary>
	/// A plain tap passes an empty name, so it always takes the default branch.
	/// </summary>
	private void OnClick()
	{
		if (!ActionManager.action)
		{
			ButtonMessageReceiver(string.Empty);
		}
	}

	private void ButtonMessageReceiver(string val)
	{
		if (!ActionManager.action)
		{
			// The global action lock is taken before dispatch. The default branch releases it
			// straight away, because TapControl takes it again only on the path that actually
			// sends a purchase message.
			ActionManager.Start();
			switch (val)
			{
			case "Speedup":
				_root.SendMessage("Speedup", this);
				break;
			case "Finish":
				_root.SendMessage("Finish", shopItemData);
				break;
			default:
				ActionManager.Finish();
				TapControl();
				break;
			}
		}
	}

	/// <summary>
	/// Taps are ignored once the dialog flag is set, and for locked items, expansions and buildings
	/// already under way or finished, and factories at their sale limit. A habitat at its limit
	/// shows a notice instead.
	/// </summary>
	private void TapControl()
	{
		if (!_dialogFlag)
		{
			if (shopItemData.IsStateLock())
			{
				return;
			}
			else if (shopItemData.IsExpandProgress())
			{
				return;
			}
			else if (shopItemData.IsExpandFinish())
			{
				return;
			}
			else if (shopItemData.IsExpandComplete())
			{
				return;
			}
			else if (shopItemData.IsMelranorMansionBuilding())
			{
				return;
			}
			else if (shopItemData.IsMelranorMansionFinish())
			{
				return;
			}
			else if (shopItemData.IsSeineGenerationBuilding())
			{
				return;
			}
			else if (shopItemData.IsSeineGenerationFinish())
			{
				return;
			}
			else if (shopItemData.IsFactory() && shopItemData.IsSaleLimit())
			{
				return;
			}
			else if (shopItemData.IsHabitat() && shopItemData.IsSaleLimit())
			{
				string word = string.Format(Localization.Get("HabitatOverMaximumWord"), shopItemData._limit_bunshi, shopItemData._limit_bunshi);
				SetOKDialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), word);
			}
			else if (!ActionManager.action)
			{
				ActionManager.Start();
				// When the tutorial rejects the tap, the lock is released here. Otherwise the root
				// receives the method named by the item, with the item as the argument.
				if (!TutorialAction())
				{
					ActionManager.Finish();
				}
				else
				{
					_root.SendMessage(shopItemData.GetMethodName(), shopItemData);
				}
			}
		}
	}

	private void SetOKDialog(Dialog.ICON_TYPE type, string title, string word)
	{
		// The alert prefab is loaded from Resources, placed under the root, and marked as a shop
		// page dialog.
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		Dialog.SetDialogPostion(obj, _root.gameObject.transform);
		obj.GetComponent<AlertBt1Dialog>().Initalize(type, title, word, Dialog.Page_Kind.SHOP);
	}

	/// <summary>
	/// Nothing in this class resets the flag, so once this coroutine runs, later taps on this card
	/// are ignored.
	/// </summary>
	public IEnumerator SetDialogFlag()
	{
		_dialogFlag = true;
		yield return 0;
	}

	public void Delete()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Returns the seconds left on the shared expansion; the result goes negative once the expand
	/// time has passed.
	/// </summary>
	public int GetExpansionTotalTime()
	{
		int elapsedSeconds = (int)(DinoDateTime.GetDinosaurPstTime() - DApiReceiverData.playerData.expansionInfo.buildBeginDateTime).TotalSeconds;
		int result = shopItemData._expandTime - elapsedSeconds;
		return result;
	}

	/// <summary>
	/// Moves the shared start time back by the full expand time, so elapsed time is at least the
	/// expand time and GetExpansionTotalTime returns zero or less. For example, with 600 seconds, a
	/// start time of 10:00 becomes 9:50.
	/// </summary>
	public void SpeedupExpansion()
	{
		DateTime buildBeginDateTime = DApiReceiverData.playerData.expansionInfo.buildBeginDateTime;
		int seconds = shopItemData._expandTime * -1;
		buildBeginDateTime = buildBeginDateTime.AddSeconds((double)seconds);
		DApiReceiverData.playerData.expansionInfo.buildBeginDateTime = buildBeginDateTime;
	}

	protected void SetTransactionItemPostion()
	{
		// The shift is a quarter of icon width plus label width plus label x. For example, 40 + 60
		// + 20 = 120 moves the icon 30 units left.
		float shift = transactionIcon.width + transactionValueLabel.width + transactionValueLabel.gameObject.transform.localPosition.x;
		shift /= 4f;
		transactionIcon.gameObject.transform.localPosition = new Vector3(transactionIcon.gameObject.transform.localPosition.x - shift, transactionIcon.gameObject.transform.localPosition.y, transactionIcon.gameObject.transform.localPosition.z);
	}

	private void MakeDarkChange()
	{
		// Multiplying the colour keeps each widget's hue; white becomes 0.4 grey, and a second
		// call would darken it again to 0.16.
		Vector4 dimColor = new Vector4(0.4f, 0.4f, 0.4f, 1f);
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
		{
			widget.color *= dimColor;
		}
		// After the dimming, the state badge is restored to white and the unlock overlay's
		// children are set to black.
		stateIcon.color = Color.white;
		foreach (Transform child in unlock.transform)
		{
			UIWidget childWidget = child.gameObject.GetComponent<UIWidget>();
			childWidget.color = Color.black;
		}
	}

	private void CheckTutorial()
	{
		// The arrow stays only on item id 1 of the kind the current tutorial step is buying, and
		// is destroyed on every other card. The habitat steps also set the tutorial counter to 2
		// here.
		switch (TutorialController.GetCurrentTutorialEvent())
		{
		case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS:
		case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS_2:
			if (shopItemData.IsHabitat() && shopItemData._id == 1)
			{
				TutorialController.tutorialCount = 2;
			}
			else
			{
				UnityEngine.Object.Destroy(_go_arrow);
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUY_EGG:
			if (shopItemData.IsDinosaur() && shopItemData._id == 1)
			{
			}
			else
			{
				UnityEngine.Object.Destroy(_go_arrow);
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE:
			if (shopItemData.IsFoodHouse() && shopItemData._id == 1)
			{
			}
			else
			{
				UnityEngine.Object.Destroy(_go_arrow);
			}
			break;
		}
	}

	/// <summary>
	/// Returns false to cancel a tap during the tutorial. Each step accepts only item id 1 of its
	/// kind, and only at the expected counter: 2 for habitats, 1 for the egg and 4 for the food
	/// house. An accepted tap advances the counter, so a repeated tap on the same card is rejected.
	/// Outside the tutorial, or in other steps, every tap passes.
	/// </summary>
	private bool TutorialAction()
	{
		bool result = true;
		if (TutorialController.InTutorialNow())
		{
			switch (TutorialController.GetCurrentTutorialEvent())
			{
			case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS:
			case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS_2:
				if (TutorialController.tutorialCount == 2)
				{
					if (shopItemData.IsHabitat() && shopItemData._id == 1)
					{
						TutorialController.tutorialCount++;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
				break;
			case (int)TutorialController.TutorialEvent.EVENT_BUY_EGG:
				if (TutorialController.tutorialCount == 1)
				{
					if (shopItemData.IsDinosaur() && shopItemData._id == 1)
					{
						TutorialController.tutorialCount++;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
				break;
			case (int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE:
				if (TutorialController.tutorialCount == 4)
				{
					if (shopItemData.IsFoodHouse() && shopItemData._id == 1)
					{
						TutorialController.tutorialCount++;
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
				break;
			}
		}
		return result;
	}

	public static void OutValue(UILabel label, long value)
	{
		// The text comes from Util.ChangeUnit, so it can differ from the "#,0" formatting used
		// elsewhere on the card.
		label.text = Util.ChangeUnit(value);
	}
}
