/*
 * Shows a time-limited bundle of coins, jewels, food and a dragon egg, with per-item prices, a
 * total, a discount percentage, a live countdown and an animated dragon preview, and runs its
 * purchase. The caller instantiates the dialog and calls Initalize, which reads prices through
 * LimitedTimeManager and fills every label. While the dialog is enabled, it listens to
 * BillingManager.purchaseEvent and a coroutine redraws the countdown every half second. A
 * successful purchase opens a LimitedPackEggDialog as a child, and when that dialog reports back,
 * the caller's callback receives true and this dialog closes.
 */
using DinosaurLib;
using System;
using System.Collections;
using UnityEngine;

public class LimitedDiscountCharaDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/LimitedDiscountCharaDialog";
	public static readonly string[] CURRECNCY_SINGS = new string[]
	{
		"$",
		"£",
		"€",
		"¥",
		"₹",
		"Kr",
		"$"
	};
	/// <summary>
	/// Seconds left at the moment Initalize ran. CountDown subtracts the seconds elapsed since
	/// openTime from this value and never rereads the end time.
	/// </summary>
	private int remainingTime;
	/// <summary>
	/// Game-clock reading taken in Initalize, used by CountDown as the base for elapsed seconds.
	/// </summary>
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
	/// Dragon id from the offer, kept so it can be passed to the egg dialog after a successful
	/// purchase.
	/// </summary>
	private int _availbaleEgg;
	/// <summary>
	/// Callback from Initalize. It is only ever called with true, after the egg dialog finishes,
	/// and a null value means nobody is notified.
	/// </summary>
	private Action<bool> _callback;
	/// <summary>
	/// {0} is the attribute id and {1} is the rarity as an int, so attribute 3 with rarity 2 gives
	/// Icon_Sim_Lmt_Element3Reality2.
	/// </summary>
	private const string ReraFormat = "Icon_Sim_Lmt_Element{0}Reality{1}";
	private MasterLimitedDiscountInfo _itemInfo;
	private float DISCOUNT_PRICE = 0.99f;
	private int DISCOUNT_PERCENTAGE = 60;
	/// <summary>
	/// Set by the first non-success purchase result. After that, further non-success results are
	/// ignored, but a success is still handled.
	/// </summary>
	private bool paymentErrorDialog;
	/// <summary>
	/// Names the positions in originalData: Initalize reads index 0 for coin, 1 for jewel, 2 for
	/// food and 3 for dragon, in this order.
	/// </summary>
	private enum ORIGINAL_DATA_KIND_INDEX
	{
		COIN,
		JEWEL,
		FOOD,
		DRAGON
	}
	private void OnEnable()
	{
		// The event is static, so the result of any purchase BillingManager reports while this
		// dialog is enabled reaches PaymentFinishCallBack. The timer coroutine starts again on
		// every enable.
		BillingManager.purchaseEvent += new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
		base.StartCoroutine(this.Roop());
	}
	private void OnDisable()
	{
		// Two delegates built from the same method on the same instance compare equal, so this new
		// Action removes the one added in OnEnable.
		BillingManager.purchaseEvent -= new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
	}
	/// <summary>
	/// Call this once after instantiation. It fixes the countdown base, fills the labels from info
	/// and stores the callback last. startTime is not read.
	/// </summary>
	public void Initalize(long startTime, long endTime, MasterLimitedDiscountInfo info, Action<bool> callback = null)
	{
		this._itemInfo = info;
		// The PST game clock is turned into whole seconds since the Unix epoch and subtracted from
		// endTime. For example, an endTime 5400 seconds ahead of now gives 5400.
		this.remainingTime = (int)(endTime - (int)(DinoDateTime.GetDinosaurPstTime(false) - new DateTime(0x7b2, 1, 1, 0, 0, 0, 0)).TotalSeconds);
		this.openTime = DinoDateTime.GetDinosaurPstTime(false);
		// Draws the countdown at once instead of waiting for the first half-second tick of Roop.
		this.CountDown();
		float coinPrice = 0f;
		float jewelPrice = 0f;
		float foodPrice = 0f;
		float dragonPrice = 0f;
		// The labels are cleared first so that, when originalData is null, no old text remains and
		// all four prices stay 0.
		this.coinDiscountPrice.text = string.Empty;
		this.coinOriginalPrice.text = string.Empty;
		this.jewelDiscountPrice.text = string.Empty;
		this.jewelOriginalPrice.text = string.Empty;
		this.foodDiscountPrice.text = string.Empty;
		this.foodOriginalPrice.text = string.Empty;
		if (this._itemInfo.originalData != null)
		{
			// Each product id's price becomes the discount price, and CalOriginalprice of that
			// price becomes the item's regular price.
			coinPrice = LimitedTimeManager.GetProductPrice(this._itemInfo.originalData[0]);
			this.coinDiscountPrice.text = BillingManager.GetLocalCurrencyText(coinPrice);
			float coinRegularPrice = LimitedTimeManager.CalOriginalprice(coinPrice);
			this.coinOriginalPrice.text = BillingManager.GetLocalCurrencyText(coinRegularPrice);
			jewelPrice = LimitedTimeManager.GetProductPrice(this._itemInfo.originalData[1]);
			this.jewelDiscountPrice.text = BillingManager.GetLocalCurrencyText(jewelPrice);
			float jewelRegularPrice = LimitedTimeManager.CalOriginalprice(jewelPrice);
			this.jewelOriginalPrice.text = BillingManager.GetLocalCurrencyText(jewelRegularPrice);
			foodPrice = LimitedTimeManager.GetProductPrice(this._itemInfo.originalData[2]);
			this.foodDiscountPrice.text = BillingManager.GetLocalCurrencyText(foodPrice);
			float foodRegularPrice = LimitedTimeManager.CalOriginalprice(foodPrice);
			this.foodOriginalPrice.text = BillingManager.GetLocalCurrencyText(foodRegularPrice);
			dragonPrice = LimitedTimeManager.GetProductPrice(this._itemInfo.originalData[3]);
			this.dragonDiscountPrice.text = BillingManager.GetLocalCurrencyText(dragonPrice);
			// The dragon's regular price is the price of the shop product for this egg, not a
			// CalOriginalprice value as with the other items.
			string shopDragonProductId = LimitedTimeManager.GetShopDragonProductId(this._itemInfo.availableEgg);
			float productPrice = LimitedTimeManager.GetProductPrice(shopDragonProductId);
			this.dragonOriginalPrice.text = BillingManager.GetLocalCurrencyText(productPrice);
		}
		// The bundle's undiscounted total is the sum of the four per-item discount prices, and it
		// is 0 when originalData is null.
		float itemPriceSum = coinPrice + jewelPrice + foodPrice + dragonPrice;
		// {0:#,0} drops decimals and adds the culture's group separators, for example 12500
		// becomes 12,500.
		this.coinLabel.text = string.Format("{0:#,0}", this._itemInfo.availableCoin);
		this.jewelLabel.text = string.Format("{0:#,0}", this._itemInfo.availableJewel);
		this.foodLabel.text = string.Format("{0:#,0}", this._itemInfo.availableFood);
		this._availbaleEgg = this._itemInfo.availableEgg;
		this.SetMotionData(this._itemInfo.availableEgg);
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		// The bundle's price, product id and masterID come from a separate lookup by masterID, not
		// from info.
		LimitedTimeManager.MasterLimitedDiscountPriceInfo limitedDiscountPriceInfo = LimitedTimeManager.GetLimitedDiscountPriceInfo(this._itemInfo.masterID);
		// If itemPriceSum is 0 the division gives infinity or NaN, and the percent cast to int is then
		// undefined. For example, 4.99 / 10.96 ≈ 0.455, which gives 54 after truncation.
		float discountRate = limitedDiscountPriceInfo.price / itemPriceSum;
		discountRate = (1f - discountRate) * 100f;
		this.DISCOUNT_PERCENTAGE = (int)discountRate;
		this.originalPriceLabel.text = BillingManager.GetLocalCurrencyText(itemPriceSum);
		this.discountPriceLabel.text = BillingManager.GetLocalCurrencyText(limitedDiscountPriceInfo.price);
		this.discountPercentageLabel.text = string.Empty + this.DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		BillingManager.SetBillingBusy(false);
		// Stored last. It is only invoked from CallbackLimitedPackEggDialog.
		this._callback = callback;
	}
	/// <summary>
	/// dragonID is 1-based: every lookup in dinosaurMasters uses dragonID - 1, so id 1 reads the
	/// first entry.
	/// </summary>
	private void SetMotionData(int dragonID)
	{
		// The sprite is paused while its animation and frame range (motion slot 4) are swapped,
		// then reset and played from frame 0.
		this.ssDragon.Pause();
		this.ssDragon.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, dragonID, Dinosaur.Generation.GENERATION_2ND);
		this.ssDragon.AnimFrame = 0f;
		this.ssDragon._startAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.startFlame[4];
		this.ssDragon._endAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.endFlame[4];
		this.ssDragon.ResetAnimationStatus();
		this.ssDragon.Play();
		// Removes every occurrence of the English and Japanese dragon and monster words, then
		// trims trailing whitespace, since an empty char array means whitespace. For example, Fire
		// Dragon becomes Fire.
		string shortName = DApiReceiverData.dinosaurMasters[dragonID - 1].name;
		shortName = shortName.Replace("Dragon", string.Empty);
		shortName = shortName.Replace("Monster", string.Empty);
		shortName = shortName.Replace("ドラゴン", string.Empty);
		shortName = shortName.Replace("モンスター", string.Empty);
		shortName = shortName.TrimEnd(new char[0]);
		this.dragonName.text = shortName;
		this.rareImage.spriteName = string.Format(ReraFormat, DApiReceiverData.dinosaurMasters[dragonID - 1].dinosaurAttributeId, (int)DApiReceiverData.dinosaurMasters[dragonID - 1].rarity);
		// The icon name depends on attribute and rarity, so the sprite is resized to match the
		// newly chosen sprite.
		this.rareImage.MakePixelPerfect();
	}
	/// <summary>
	/// Takes button names sent by the UI. Nothing happens while a dialog is busy, and names other
	/// than PurchaseButton and Close are ignored.
	/// </summary>
	public void ButtonMessageReceiver(string val)
	{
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
			LimitedTimeManager.MasterLimitedDiscountPriceInfo limitedDiscountPriceInfo = LimitedTimeManager.GetLimitedDiscountPriceInfo(this._itemInfo.masterID);
			if (this._itemInfo == null)
			{
				return;
			}
			string productId = limitedDiscountPriceInfo.productId;
			// Passes the product id, this GameObject's name and the price entry's masterID.
			BillingManager.BuyRequest(productId, base.gameObject.name, limitedDiscountPriceInfo.masterID);
		}
	}
	/// <summary>
	/// Never ends by itself. Unity stops it when the GameObject is deactivated or destroyed, and
	/// OnEnable starts a new one.
	/// </summary>
	private IEnumerator Roop()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			this.CountDown();
		}
	}
	/// <summary>
	/// Elapsed whole seconds since openTime are subtracted from remainingTime: for example, 3600
	/// with 90 seconds open sends 3510 to Util.StrRemainingTime. Reading the clock on each tick
	/// keeps the label right even when ticks run late.
	/// </summary>
	private void CountDown()
	{
		int num = (int)(DinoDateTime.GetDinosaurPstTime(false) - this.openTime).TotalSeconds;
		this.countLabel.text = Util.StrRemainingTime(this.remainingTime - num);
	}
	public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
	{
		DebugPlayMode.Log("ShopGUI PaymentFinishCallBack bill:" + bill);
		// Runs for every result, including the ones ignored below.
		PlatformManager.FinishLoading();
		if (this.paymentErrorDialog && bill != BillingManager.BillingReturn.PurchaseSucceeded)
		{
			return;
		}
		switch (bill)
		{
		case BillingManager.BillingReturn.PurchaseSucceeded:
			// Updates the main screen's egg count, then creates the egg dialog from its prefab as
			// a child at scale zero and local z 10, passing the dragon id and the close callback.
			MainGUI.GetMainGUI().SetEggStorageNumber();
			GameObject original_color = (UnityEngine.Object.Instantiate(Resources.Load("Prefab/Dialog/LimitedPackEggDialog")) as GameObject);
			original_color.transform.parent = base.gameObject.transform;
			original_color.transform.localScale = new Vector3(0f, 0f, 0f);
			original_color.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			original_color.transform.localPosition = new Vector3(0f, 0f, 10f);
			original_color.GetComponent<LimitedPackEggDialog>().Initialize(this._availbaleEgg, new Action(this.CallbackLimitedPackEggDialog));
			break;
		case BillingManager.BillingReturn.ReceiptCheckError:
		case BillingManager.BillingReturn.PlayerDataSendError:
		case BillingManager.BillingReturn.SDKError:
		default:
			// Every non-success value, whether listed or not, ends up here.
			this.paymentErrorDialog = true;
			break;
		}
	}
	/// <summary>
	/// Runs when the egg dialog is done. It reports success to the caller, then closes this dialog.
	/// </summary>
	private void CallbackLimitedPackEggDialog()
	{
		if (this._callback != null)
		{
			this._callback(true);
		}
		base.CloseDialog(true, true);
	}
}
