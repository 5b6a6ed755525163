/*
 * Shows a time-limited jewel offer with its original and discounted price, a discount percentage,
 * and a countdown with a progress bar covering the whole offer window, and buys the offer through
 * BillingManager. Initalize stores the window and the prices. A coroutine started on enable
 * updates the countdown every half second and disables the buy button once time runs out. A
 * successful purchase resets TopRightButtonManager's limited discount info and closes the dialog.
 */
using System;
using System.Collections;
using UnityEngine;

public class LimitedDiscountDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/LimitedDiscountDialog";
	/// <summary>
	/// Seconds left when Initalize ran. CountDown measures elapsed time against openTime.
	/// </summary>
	private long remainingTime;
	private DateTime openTime;
	/// <summary>
	/// Bounds of the offer window in epoch seconds; their difference is the full length the
	/// progress bar divides by.
	/// </summary>
	private long startTime;
	private long endTime;
	public GameObject buyButton;
	public UILabel countLabel;
	public UILabel jewelLabel;
	public UILabel discountPercentageLabel;
	public UILabel originalPriceLabel;
	public UILabel discountPriceLabel;
	public UIProgressBar progressBar;
	public int availableJewel;
	private LimitedTimeManager.MasterLimitedDiscountPriceInfo _masterPriceInfo;
	/// <summary>
	/// Replaced by masterPriceInfo.price in Initalize.
	/// </summary>
	private float DISCOUNT_PRICE = 0.99f;
	private int DISCOUNT_PERCENTAGE = 60;
	private bool paymentErrorDialog;
	private void OnEnable()
	{
		BillingManager.purchaseEvent += new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
		base.StartCoroutine(this.Roop());
		Debug.Log("LimitedDiscountDialog OnEnable");
	}
	private void OnDisable()
	{
		BillingManager.purchaseEvent -= new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
		Debug.Log("LimitedDiscountDialog OnDisable");
	}
	public void Initalize(long startTime, long endTime, int availableJewel, LimitedTimeManager.MasterLimitedDiscountPriceInfo masterPriceInfo)
	{
		this._masterPriceInfo = masterPriceInfo;
		this.DISCOUNT_PRICE = this._masterPriceInfo.price;
		this.startTime = startTime;
		this.endTime = endTime;
		// Whole seconds of the game clock since the Unix epoch are subtracted from endTime, so an
		// endTime 7200 seconds ahead gives 7200.
		this.remainingTime = endTime - (int)(DinoDateTime.GetDinosaurPstTime(false) - new DateTime(0x7b2, 1, 1, 0, 0, 0, 0)).TotalSeconds;
		this.openTime = DinoDateTime.GetDinosaurPstTime(false);
		this.CountDown();
		this.availableJewel = availableJewel;
		this.jewelLabel.text = string.Format("{0:#,0}", this.availableJewel);
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		// Fallback original price taken from the percentage field. With the initial 60 and a price
		// of 0.99, it is 0.99 / 40 * 100 = 2.475. The field keeps any value an earlier call wrote.
		float originalPrice = this.DISCOUNT_PRICE;
		if (this.DISCOUNT_PERCENTAGE < 100)
		{
			originalPrice = this.DISCOUNT_PRICE / (float)(100 - this.DISCOUNT_PERCENTAGE) * 100f;
		}
		// When CalOriginalprice returns a positive regular price, that price replaces the fallback
		// and the percentage is recomputed from the ratio rounded to one decimal: 0.99 / 4.99 ≈
		// 0.198 rounds to 0.2, which gives 80.
		float catalogRegularPrice = LimitedTimeManager.CalOriginalprice(this.DISCOUNT_PRICE);
		if (catalogRegularPrice > 0f)
		{
			float discountRate = this.DISCOUNT_PRICE / catalogRegularPrice;
			discountRate = (float)Math.Round((double)discountRate, 1);
			discountRate = (1f - discountRate) * 100f;
			this.DISCOUNT_PERCENTAGE = (int)discountRate;
			originalPrice = catalogRegularPrice;
		}
		this.originalPriceLabel.text = BillingManager.GetLocalCurrencyText(originalPrice);
		this.discountPriceLabel.text = BillingManager.GetLocalCurrencyText(this.DISCOUNT_PRICE);
		this.discountPercentageLabel.text = string.Empty + this.DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		BillingManager.SetBillingBusy(false);
	}
	public void ButtonMessageReceiver(string val)
	{
		Debug.Log("LimitedDiscountDialog ButtonMessageReceiver val:" + val);
		if (Dialog.BusyDialog())
		{
			return;
		}
		if (!(val == "PurchaseButton"))
		{
			if (val == "Close")
			{
				base.CloseDialog(true, true);
			}
		}
		else
		{
			// Passes 0 as the master id, where the pack dialogs pass the price entry's masterID.
			BillingManager.BuyRequest(this._masterPriceInfo.productId, base.gameObject.name, 0);
		}
	}
	private IEnumerator Roop()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			this.CountDown();
		}
	}
	/// <summary>
	/// A span of a day or more shows a fixed 24:00:00. Under a day, the label is HH:MM:SS when at
	/// least an hour is left and MM:SS otherwise, so 3725 seconds shows 01:02:05 and 125 seconds
	/// shows 02:05.
	/// </summary>
	private void CountDown()
	{
		int num = (int)(DinoDateTime.GetDinosaurPstTime(false) - this.openTime).TotalSeconds;
		TimeSpan timeSpan = new TimeSpan(0, 0, (int)(this.remainingTime - num));
		if (timeSpan.TotalSeconds > 0.0)
		{
			TimeSpan timeSpan2 = TimeSpan.FromSeconds(timeSpan.TotalSeconds);
			if (timeSpan2.Days > 0)
			{
				this.countLabel.text = "24:00:00";
			}
			else if (timeSpan2.Hours > 0)
			{
				this.countLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan2.Hours, timeSpan2.Minutes, timeSpan2.Seconds);
			}
			else
			{
				this.countLabel.text = string.Format("{0:00}:{1:00}", timeSpan2.Minutes, timeSpan2.Seconds);
			}
			this.updateProgressBar((int)timeSpan.TotalSeconds);
		}
		else
		{
			this.countLabel.text = "00:00";
			// Checking whether the collider is still enabled makes ChangeColor and the collider
			// shutdown happen only on the first expired tick, not every half second.
			if (this.buyButton.GetComponent<Collider>().enabled)
			{
				this.buyButton.SendMessage("ChangeColor", true);
				this.buyButton.GetComponent<Collider>().enabled = false;
			}
			this.updateProgressBar(0L);
		}
	}
	/// <summary>
	/// Fraction of the whole offer window still left: 43200 seconds remaining in an 86400-second
	/// window gives 0.5.
	/// </summary>
	private void updateProgressBar(long currentRemainingTime)
	{
		this.progressBar.value = (float)currentRemainingTime / (float)(this.endTime - this.startTime);
	}
	public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
	{
		Debug.Log("LimitedDiscountDialog PaymentFinishCallBack begin:" + bill.ToString());
		PlatformManager.FinishLoading();
		if (this.paymentErrorDialog)
		{
			return;
		}
		// Only a success does more than end the loading state, and any other result leaves the
		// dialog open.
		if (bill == BillingManager.BillingReturn.PurchaseSucceeded)
		{
			TopRightButtonManager.ResetSetLimitedDiscountInfo();
			base.CloseDialog(true, true);
			Debug.Log("LimitedDiscountDialog PaymentFinishCallBack bill:" + bill.ToString());
		}
	}
}
