/*
 * Shows a time-limited pack offer made of coins, jewels, food and a dragon, and starts its
 * purchase. The offer shows each item's discounted and regular price, the summed regular total,
 * the pack price, the discount percent and a countdown. Initalize reads the pack info once, stores
 * it in _itemInfo and _availbaleEgg, and fills every label; the purchase button later reuses
 * _itemInfo for the buy request. OnEnable hooks PaymentFinishCallBack to
 * BillingManager.purchaseEvent and starts a half-second loop that redraws the countdown from
 * openTime. A successful purchase spawns a LimitedPackEggDialog as a child, and its OK button
 * leads to CallbackLimitedPackEggDialog, which reports success to the caller and closes this
 * dialog.
 */
using UnityEngine;
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;

public class LimitedPackDialog : Dialog
{
	public static readonly string[] CURRECNCY_SINGS = new string[7]
	{
		"$",
		"£",
		"€",
		"¥",
		"₹",
		"Kr",
		"$"
	};

	public const string PREFAB_PATH = "Prefab/Dialog/LimitedPackDialog";

	/// <summary>
	/// Seconds left on the offer when Initalize ran; CountDown subtracts the time elapsed since
	/// openTime from it.
	/// </summary>
	private int remainingTime;

	private DateTime openTime;

	public GameObject buyButton;

	public UILabel countLabel;

	public UILabel dragonName;

	public UILabel coinLabel;

	public UILabel coinOriginalPrice;

	public UILabel coinDiscountPrice;

	public UILabel jewelLabel;

	public UILabel jewelOriginalPrice;

	public UILabel jewelDiscountPrice;

	public UILabel foodLabel;

	public UILabel foodOriginalPrice;

	public UILabel foodDiscountPrice;

	public UILabel dragonOriginalPrice;

	public UILabel dragonDiscountPrice;

	public UILabel discountPercentageLabel;

	public UILabel originalPriceLabel;

	public UILabel discountPriceLabel;

	public SsSprite ssDragon;

	public UISprite rareImage;

	/// <summary>
	/// Egg ID kept from Initalize; it is both the dragon shown by SetMotionData and the egg handed
	/// to LimitedPackEggDialog after purchase.
	/// </summary>
	private int _availbaleEgg;

	private Action<bool> _callback;

	private const string ReraFormat = "Icon_Sim_Lmt_Element{0}Reality{1}";

	private LimitedTimeManager.StarterPackItemInfo _itemInfo;

	/// <summary>
	/// Set after any non-success billing result; from then on only PurchaseSucceeded is acted on,
	/// so repeated error results are skipped.
	/// </summary>
	private bool paymentErrorDialog;

	private float DISCOUNT_PRICE = 0.99f;

	private int DISCOUNT_PERCENTAGE = 60;

	private enum ORIGINAL_DATA_KIND_INDEX
	{
		COIN = 0,
		JEWEL = 1,
		FOOD = 2,
		DRAGON = 3
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the handler attached only while the
	/// dialog is active; each activation also starts another Roop loop.
	/// </summary>
	private void OnEnable()
	{
		BillingManager.purchaseEvent += PaymentFinishCallBack;
		StartCoroutine(Roop());
	}

	private void OnDisable()
	{
		BillingManager.purchaseEvent -= PaymentFinishCallBack;
	}

	public void Initalize(int remainingTime, Action<bool> callback = null)
	{
		LimitedTimeManager.StarterPackItemInfo packPriceInfo = LimitedTimeManager.GetPackPriceInfo();
		_itemInfo = packPriceInfo;
		this.remainingTime = remainingTime;
		openTime = DinoDateTime.GetDinosaurPstTime(false);
		// Draws the countdown at once so the label is right before Roop's first half-second tick.
		CountDown();
		// Slots 0 to 3 of originalData follow ORIGINAL_DATA_KIND_INDEX: coin, jewel, food, dragon.
		// Each slot's price is shown as the discounted price and passed through CalOriginalprice
		// for the regular price.
		float coinPrice = LimitedTimeManager.GetProductPrice(packPriceInfo.discountPrice.originalData[0]);
		coinDiscountPrice.text = BillingManager.GetLocalCurrencyText(coinPrice);
		float coinRegularPrice = LimitedTimeManager.CalOriginalprice(coinPrice);
		coinOriginalPrice.text = BillingManager.GetLocalCurrencyText(coinRegularPrice);
		float jewelPrice = LimitedTimeManager.GetProductPrice(packPriceInfo.discountPrice.originalData[1]);
		jewelDiscountPrice.text = BillingManager.GetLocalCurrencyText(jewelPrice);
		float jewelRegularPrice = LimitedTimeManager.CalOriginalprice(jewelPrice);
		jewelOriginalPrice.text = BillingManager.GetLocalCurrencyText(jewelRegularPrice);
		float foodPrice = LimitedTimeManager.GetProductPrice(packPriceInfo.discountPrice.originalData[2]);
		foodDiscountPrice.text = BillingManager.GetLocalCurrencyText(foodPrice);
		float foodRegularPrice = LimitedTimeManager.CalOriginalprice(foodPrice);
		foodOriginalPrice.text = BillingManager.GetLocalCurrencyText(foodRegularPrice);
		float dragonPrice = LimitedTimeManager.GetProductPrice(packPriceInfo.discountPrice.originalData[3]);
		dragonDiscountPrice.text = BillingManager.GetLocalCurrencyText(dragonPrice);
		float dragonRegularPrice = LimitedTimeManager.CalOriginalprice(dragonPrice);
		dragonOriginalPrice.text = BillingManager.GetLocalCurrencyText(dragonRegularPrice);
		// The sum of the four discounted item prices is the total the pack price is compared
		// against, e.g. 2.99 + 4.99 + 1.99 + 0.99 = 10.96.
		float itemPriceSum = coinPrice + jewelPrice + foodPrice + dragonPrice;
		coinLabel.text = $"{packPriceInfo.AvailableCoin:#,0}";
		jewelLabel.text = $"{packPriceInfo.AvailableJewel:#,0}";
		foodLabel.text = $"{packPriceInfo.AvailableFood:#,0}";
		_availbaleEgg = packPriceInfo.AvailbaleEgg;
		SetMotionData(packPriceInfo.AvailbaleEgg);
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		// Percent saved against the item sum, truncated by the int cast. For example, a pack price
		// of 0.99 against 10.96 gives 0.99 / 10.96 ≈ 0.0903, then (1 - 0.0903) × 100 ≈ 90.97,
		// which is shown as 90%.
		float discountRate = packPriceInfo.discountPrice.price / itemPriceSum;
		discountRate = (1f - discountRate) * 100f;
		DISCOUNT_PERCENTAGE = (int)discountRate;
		originalPriceLabel.text = BillingManager.GetLocalCurrencyText(itemPriceSum);
		discountPriceLabel.text = BillingManager.GetLocalCurrencyText(packPriceInfo.discountPrice.price);
		discountPercentageLabel.text = string.Empty + DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		// Clears the billing busy state so a BuyRequest can start from this dialog.
		BillingManager.SetBillingBusy(false);
		_callback = callback;
	}

	/// <summary>
	/// Loads the 2nd-generation animation for the dragon and plays the frame range stored in slot 4
	/// of its motion data. It then sets the dragon's short name and its element and rarity icon.
	/// Master data is indexed by dragonID - 1, so the IDs are 1-based.
	/// </summary>
	private void SetMotionData(int dragonID)
	{
		ssDragon.Pause();
		ssDragon.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, dragonID, Dinosaur.Generation.GENERATION_2ND);
		ssDragon.AnimFrame = 0f;
		ssDragon._startAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.startFlame[4];
		ssDragon._endAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.endFlame[4];
		ssDragon.ResetAnimationStatus();
		ssDragon.Play();
		string shortName = DApiReceiverData.dinosaurMasters[dragonID - 1].name;
		// Strips the words Dragon and Monster, in English and Japanese, then trailing whitespace:
		// 'Fire Dragon' becomes 'Fire'.
		shortName = shortName.Replace("Dragon", string.Empty);
		shortName = shortName.Replace("Monster", string.Empty);
		shortName = shortName.Replace("ドラゴン", string.Empty);
		shortName = shortName.Replace("モンスター", string.Empty);
		shortName = shortName.TrimEnd(null);
		dragonName.text = shortName;
		// For example, attribute 2 and rarity 3 give the sprite 'Icon_Sim_Lmt_Element2Reality3'.
		rareImage.spriteName = string.Format(ReraFormat, DApiReceiverData.dinosaurMasters[dragonID - 1].dinosaurAttributeId, (int)DApiReceiverData.dinosaurMasters[dragonID - 1].rarity);
		rareImage.MakePixelPerfect();
	}

	/// <summary>
	/// Button names arrive as strings, and nothing happens while Dialog.BusyDialog reports a busy
	/// dialog. Purchase does nothing until Initalize has stored the pack info.
	/// </summary>
	public void ButtonMessageReceiver(string val)
	{
		if (!Dialog.BusyDialog())
		{
			switch (val)
			{
			case "PurchaseButton":
			{
				LimitedTimeManager.StarterPackItemInfo itemInfo = _itemInfo;
				if (itemInfo != null)
				{
					string productId = itemInfo.discountPrice.productId;
					BillingManager.BuyRequest(productId, base.gameObject.name, itemInfo.discountPrice.masterID);
				}
				break;
			}
			case "Close":
				CloseDialog(true);
				break;
			}
		}
	}

	private IEnumerator Roop()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			CountDown();
		}
	}

	private void CountDown()
	{
		// Whole seconds since opening, truncated. For example, remainingTime 3600 with 90.7 s
		// elapsed passes 3510 to StrRemainingTime; once the time runs out the value passed is
		// negative.
		int num = (int)(DinoDateTime.GetDinosaurPstTime(false) - openTime).TotalSeconds;
		countLabel.text = Util.StrRemainingTime(remainingTime - num);
	}

	public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
	{
		DebugPlayMode.Log("ShopGUI PaymentFinishCallBack bill:" + (int)bill);
		PlatformManager.FinishLoading();
		// After an error result has been seen, later results are skipped unless the purchase
		// succeeded.
		if (!paymentErrorDialog || bill == BillingManager.BillingReturn.PurchaseSucceeded)
		{
			switch (bill)
			{
			case BillingManager.BillingReturn.PurchaseSucceeded:
			{
				MainGUI.GetMainGUI().SetEggStorageNumber();
				// The egg dialog is parented under this one, so closing this dialog takes it
				// along; it starts at zero scale at local z 10.
				GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Dialog/LimitedPackEggDialog")) as GameObject;
				gameObject.transform.parent = base.gameObject.transform;
				gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
				gameObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
				gameObject.transform.localPosition = new Vector3(0f, 0f, 10f);
				gameObject.GetComponent<LimitedPackEggDialog>().Initialize(_availbaleEgg, CallbackLimitedPackEggDialog);
				break;
			}
			case BillingManager.BillingReturn.ReceiptCheckError:
			case BillingManager.BillingReturn.PlayerDataSendError:
			case BillingManager.BillingReturn.SDKError:
			default:
				paymentErrorDialog = true;
				break;
			}
		}
	}

	/// <summary>
	/// Runs when the egg dialog's OK is pressed: it reports success to the Initalize caller, then
	/// closes the pack dialog.
	/// </summary>
	private void CallbackLimitedPackEggDialog()
	{
		if (_callback != null)
		{
			_callback(true);
		}
		CloseDialog(true);
	}
}
