/*
 * Shows a time-limited jewel-only offer and starts its purchase: the jewel amount, the pack price,
 * a regular price derived from it, the discount percent and a live countdown. Initalize reads the
 * pack info once and keeps it in _itemInfo for the purchase button. While the dialog is active,
 * PaymentFinishCallBack listens to BillingManager.purchaseEvent and Roop redraws the countdown
 * every half second from openTime. A successful purchase closes the dialog.
 */
using UnityEngine;
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;

public class LimitedPackJewelOnlyDialog : Dialog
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

	public const string PREFAB_PATH = "Prefab/Dialog/LimitedPackJewelOnlyDialog";

	private int remainingTime;

	private DateTime openTime;

	public GameObject buyButton;

	public UILabel countLabel;

	public UILabel jewelLabel;

	public UILabel jewelOriginalPrice;

	public UILabel jewelDiscountPrice;

	public UILabel discountPercentageLabel;

	private Action<bool> _callback;

	private LimitedTimeManager.StarterPackItemInfo _itemInfo;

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
		CountDown();
		// The pack's own price is both the shown discounted price and the base for the regular
		// price, unlike the multi-item dialogs, which sum per-item prices.
		float price = packPriceInfo.discountPrice.price;
		jewelDiscountPrice.text = BillingManager.GetLocalCurrencyText(price);
		float regularPrice = LimitedTimeManager.CalOriginalprice(price);
		jewelOriginalPrice.text = BillingManager.GetLocalCurrencyText(regularPrice);
		jewelLabel.text = $"{packPriceInfo.AvailableJewel:#,0}";
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		// Percent saved against the derived regular price, truncated by the cast. For example, if
		// a price of 1.00 gives a regular price of 2.50, then 1.00 / 2.50 = 0.4 and the label
		// shows 60%.
		float discountRate = packPriceInfo.discountPrice.price / regularPrice;
		discountRate = (1f - discountRate) * 100f;
		DISCOUNT_PERCENTAGE = (int)discountRate;
		discountPercentageLabel.text = string.Empty + DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		BillingManager.SetBillingBusy(false);
		_callback = callback;
	}

	/// <summary>
	/// Button names arrive as strings and are ignored while another dialog is busy. Purchase needs
	/// the pack info stored by Initalize.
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
		// Whole seconds elapsed since Initalize, subtracted from the starting remaining time; an
		// expired offer gives a negative remainder.
		int num = (int)(DinoDateTime.GetDinosaurPstTime(false) - openTime).TotalSeconds;
		countLabel.text = Util.StrRemainingTime(remainingTime - num);
	}

	public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
	{
		DebugPlayMode.Log("ShopGUI PaymentFinishCallBack bill:" + (int)bill);
		PlatformManager.FinishLoading();
		// Once an error result has set paymentErrorDialog, only a later success is handled.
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

	private void CallbackLimitedPackJewelOnlyDialog()
	{
		CloseDialog(true);
	}
}
