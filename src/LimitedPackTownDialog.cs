/*
 * Shows a time-limited town pack of coins, jewels and food, and starts its purchase. The offer
 * shows each item's discounted and regular price, the summed total, the pack price, the discount
 * percent and a countdown. Initalize reads the pack info once, fills every label and keeps the
 * info in _itemInfo for the purchase button. While active, the dialog listens to
 * BillingManager.purchaseEvent through PaymentFinishCallBack, and Roop refreshes the countdown
 * every half second. A successful purchase closes the dialog.
 */
using UnityEngine;
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;

public class LimitedPackTownDialog : Dialog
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

	public const string PREFAB_PATH = "Prefab/Dialog/LimitedPackTownDialog";

	/// <summary>
	/// Seconds left when Initalize ran; CountDown subtracts the time elapsed since openTime.
	/// </summary>
	private int remainingTime;

	private DateTime openTime;

	public GameObject buyButton;

	public UILabel countLabel;

	public UILabel coinLabel;

	public UILabel coinOriginalPrice;

	public UILabel coinDiscountPrice;

	public UILabel jewelLabel;

	public UILabel jewelOriginalPrice;

	public UILabel jewelDiscountPrice;

	public UILabel foodLabel;

	public UILabel foodOriginalPrice;

	public UILabel foodDiscountPrice;

	public UILabel discountPercentageLabel;

	public UILabel originalPriceLabel;

	public UILabel discountPriceLabel;

	private Action<bool> _callback;

	private LimitedTimeManager.StarterPackItemInfo _itemInfo;

	/// <summary>
	/// Latches on the first non-success billing result, so later failures are skipped while a
	/// success still closes the dialog.
	/// </summary>
	private bool paymentErrorDialog;

	private float DISCOUNT_PRICE = 0.99f;

	private int DISCOUNT_PERCENTAGE = 60;

	private enum ORIGINAL_DATA_KIND_INDEX
	{
		COIN = 0,
		JEWEL = 1,
		FOOD = 2
	}

	/// <summary>
	/// The handler stays attached only between enable and disable; each enable also starts another
	/// Roop loop.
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
		// Fills the countdown immediately instead of waiting for Roop's first tick.
		CountDown();
		// originalData slots 0, 1 and 2 hold the coin, jewel and food products, matching
		// ORIGINAL_DATA_KIND_INDEX. Each price is shown as the discounted one and fed to
		// CalOriginalprice for the regular one.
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
		// The sum of the item prices is shown as the original total and used as the discount base,
		// e.g. 1.99 + 4.99 + 2.99 = 9.97.
		float itemPriceSum = coinPrice + jewelPrice + foodPrice;
		coinLabel.text = $"{packPriceInfo.AvailableCoin:#,0}";
		jewelLabel.text = $"{packPriceInfo.AvailableJewel:#,0}";
		foodLabel.text = $"{packPriceInfo.AvailableFood:#,0}";
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		// Truncated percent saved. For example, a pack price of 2.99 against 9.97 gives 2.99 /
		// 9.97 ≈ 0.2999, then (1 - 0.2999) × 100 ≈ 70.01, which is shown as 70%.
		float discountRate = packPriceInfo.discountPrice.price / itemPriceSum;
		discountRate = (1f - discountRate) * 100f;
		DISCOUNT_PERCENTAGE = (int)discountRate;
		originalPriceLabel.text = BillingManager.GetLocalCurrencyText(itemPriceSum);
		discountPriceLabel.text = BillingManager.GetLocalCurrencyText(packPriceInfo.discountPrice.price);
		discountPercentageLabel.text = string.Empty + DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		// Frees the billing busy state so the purchase button can start a request.
		BillingManager.SetBillingBusy(false);
		_callback = callback;
	}

	/// <summary>
	/// Ignored while another dialog is busy. Purchase sends the stored product ID and master ID
	/// with this object's name, and does nothing before Initalize.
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
		// Elapsed time is truncated to whole seconds; an expired offer gives a negative remainder.
		int num = (int)(DinoDateTime.GetDinosaurPstTime(false) - openTime).TotalSeconds;
		countLabel.text = Util.StrRemainingTime(remainingTime - num);
	}

	public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
	{
		DebugPlayMode.Log("ShopGUI PaymentFinishCallBack bill:" + (int)bill);
		PlatformManager.FinishLoading();
		// After an error result, only a later success is handled.
		if (!paymentErrorDialog || bill == BillingManager.BillingReturn.PurchaseSucceeded)
		{
			switch (bill)
			{
			case BillingManager.BillingReturn.PurchaseSucceeded:
				CloseDialog(true);
				break;
			case BillingManager.BillingReturn.ReceiptCheckError:
			case BillingManager.BillingReturn.PlayerDataSendError:
			case BillingManager.BillingReturn.SDKError:
			default:
				paymentErrorDialog = true;
				break;
			}
		}
	}

	private void CallbackLimitedPackEggDialog()
	{
		CloseDialog(true);
	}
}
