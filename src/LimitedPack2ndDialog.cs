/*
 * Shows a limited starter pack of coins, jewels and a dragon egg, with per-item prices, a total, a
 * discount percentage, a countdown and an animated dragon preview, and runs its purchase.
 * Initalize takes the remaining seconds from the caller and the pack contents and prices from
 * LimitedTimeManager.GetPackPriceInfo. While the dialog is enabled, it listens to
 * BillingManager.purchaseEvent and redraws the countdown every half second. A successful purchase
 * opens a LimitedPackEggDialog as a child, and when it reports back, the caller's callback
 * receives true and this dialog closes.
 */
using DinosaurLib;
using System;
using System.Collections;
using UnityEngine;

public class LimitedPack2ndDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/LimitedPack2ndDialog";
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
	/// Seconds left as given to Initalize. CountDown subtracts the seconds elapsed since openTime.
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
	public UILabel dragonOriginalPrice;
	public UILabel dragonDiscountPrice;
	public UILabel discountPercentageLabel;
	public UILabel originalPriceLabel;
	public UILabel discountPriceLabel;
	public SsSprite ssDragon;
	public UISprite rareImage;
	/// <summary>
	/// {0} is the attribute id and {1} is the rarity as an int, so attribute 3 with rarity 2 gives
	/// Icon_Sim_Lmt_2Element3Reality2.
	/// </summary>
	private const string ReraFormat = "Icon_Sim_Lmt_2Element{0}Reality{1}";
	/// <summary>
	/// Both egg sprites receive the same sprite name in Initalize.
	/// </summary>
	[SerializeField]
	private UISprite egg;
	[SerializeField]
	private UISprite egg2;
	/// <summary>
	/// Dragon id of the pack, passed to the egg dialog after a successful purchase.
	/// </summary>
	private int _availbaleEgg;
	private Action<bool> _callback;
	private LimitedTimeManager.StarterPackItemInfo _itemInfo;
	private float DISCOUNT_PRICE = 0.99f;
	private int DISCOUNT_PERCENTAGE = 60;
	/// <summary>
	/// Set by the first non-success result. Later non-success results are then ignored, but a
	/// success is still handled.
	/// </summary>
	private bool paymentErrorDialog;
	/// <summary>
	/// Positions in originalData. This dialog reads COIN, JEWEL and DRAGON (0, 1, 3) and never
	/// reads FOOD.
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
		// Static event: results of any purchase BillingManager reports while this dialog is
		// enabled arrive here, and the timer restarts on each enable.
		BillingManager.purchaseEvent += new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
		base.StartCoroutine(this.Roop());
	}
	private void OnDisable()
	{
		// A delegate made from the same method and instance compares equal, so this removes the
		// OnEnable subscription.
		BillingManager.purchaseEvent -= new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
	}
	/// <summary>
	/// remainingTime is used as given, in seconds. Call this once after instantiation, and the
	/// callback is stored only after all labels are set.
	/// </summary>
	public void Initalize(int remainingTime, Action<bool> callback = null)
	{
		LimitedTimeManager.StarterPackItemInfo limitedTimePackInfo = LimitedTimeManager.GetPackPriceInfo();
		this._itemInfo = limitedTimePackInfo;
		this.remainingTime = remainingTime;
		this.openTime = DinoDateTime.GetDinosaurPstTime(false);
		// Draws the countdown immediately instead of waiting half a second for Roop.
		this.CountDown();
		// Each item's product id gives its discount price, and CalOriginalprice of that price
		// gives its regular price.
		float coinPrice = LimitedTimeManager.GetProductPrice(limitedTimePackInfo.discountPrice.originalData[0]);
		this.coinDiscountPrice.text = BillingManager.GetLocalCurrencyText(coinPrice);
		float coinRegularPrice = LimitedTimeManager.CalOriginalprice(coinPrice);
		this.coinOriginalPrice.text = BillingManager.GetLocalCurrencyText(coinRegularPrice);
		float jewelPrice = LimitedTimeManager.GetProductPrice(limitedTimePackInfo.discountPrice.originalData[1]);
		this.jewelDiscountPrice.text = BillingManager.GetLocalCurrencyText(jewelPrice);
		float jewelRegularPrice = LimitedTimeManager.CalOriginalprice(jewelPrice);
		this.jewelOriginalPrice.text = BillingManager.GetLocalCurrencyText(jewelRegularPrice);
		float dragonPrice = LimitedTimeManager.GetProductPrice(limitedTimePackInfo.discountPrice.originalData[3]);
		this.dragonDiscountPrice.text = BillingManager.GetLocalCurrencyText(dragonPrice);
		float dragonRegularPrice = LimitedTimeManager.CalOriginalprice(dragonPrice);
		this.dragonOriginalPrice.text = BillingManager.GetLocalCurrencyText(dragonRegularPrice);
		// d3 pads the id to three digits, so id 7 gives Egg007.
		this.egg.spriteName = string.Format("Egg{0:d3}", limitedTimePackInfo.AvailbaleEgg);
		this.egg2.spriteName = string.Format("Egg{0:d3}", limitedTimePackInfo.AvailbaleEgg);
		// The undiscounted total is the sum of the three item discount prices.
		float itemPriceSum = coinPrice + jewelPrice + dragonPrice;
		this.coinLabel.text = string.Format("{0:#,0}", limitedTimePackInfo.AvailableCoin);
		this.jewelLabel.text = string.Format("{0:#,0}", limitedTimePackInfo.AvailableJewel);
		this._availbaleEgg = limitedTimePackInfo.AvailbaleEgg;
		this.SetMotionData(limitedTimePackInfo.AvailbaleEgg);
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		// For example, a pack price of 4.99 over a total of 12.47 is about 0.4002, so (1 − 0.4002)
		// × 100 ≈ 59.98, which is truncated to 59.
		float discountRate = limitedTimePackInfo.discountPrice.price / itemPriceSum;
		discountRate = (1f - discountRate) * 100f;
		this.DISCOUNT_PERCENTAGE = (int)discountRate;
		this.originalPriceLabel.text = BillingManager.GetLocalCurrencyText(itemPriceSum);
		this.discountPriceLabel.text = BillingManager.GetLocalCurrencyText(limitedTimePackInfo.discountPrice.price);
		this.discountPercentageLabel.text = string.Empty + this.DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		BillingManager.SetBillingBusy(false);
		this._callback = callback;
		// The rarity icon is set here from the pack's dragon, and the sprite is then resized to
		// match the new name.
		this.rareImage.spriteName = string.Format(ReraFormat, DApiReceiverData.dinosaurMasters[limitedTimePackInfo.AvailbaleEgg - 1].dinosaurAttributeId, (int)DApiReceiverData.dinosaurMasters[limitedTimePackInfo.AvailbaleEgg - 1].rarity);
		this.rareImage.MakePixelPerfect();
	}
	/// <summary>
	/// dragonID is 1-based, and every dinosaurMasters lookup uses dragonID - 1.
	/// </summary>
	private void SetMotionData(int dragonID)
	{
		// Pauses, swaps the animation and the frame range of motion slot 4, resets, then plays
		// from frame 0.
		this.ssDragon.Pause();
		this.ssDragon.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, dragonID, Dinosaur.Generation.GENERATION_2ND);
		this.ssDragon.AnimFrame = 0f;
		this.ssDragon._startAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.startFlame[4];
		this.ssDragon._endAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.endFlame[4];
		this.ssDragon.ResetAnimationStatus();
		this.ssDragon.Play();
		// Strips the English and Japanese dragon and monster words, then trims trailing
		// whitespace: for example, Fire Dragon becomes Fire.
		string shortName = DApiReceiverData.dinosaurMasters[dragonID - 1].name;
		shortName = shortName.Replace("Dragon", string.Empty);
		shortName = shortName.Replace("Monster", string.Empty);
		shortName = shortName.Replace("ドラゴン", string.Empty);
		shortName = shortName.Replace("モンスター", string.Empty);
		shortName = shortName.TrimEnd(new char[0]);
		this.dragonName.text = shortName;
	}
	public void ButtonMessageReceiver(string val)
	{
		// Ignores all input while a dialog is busy. Names other than PurchaseButton and Close do
		// nothing.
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
			// Copied to a local and checked for null before its product id and masterID go to
			// BuyRequest.
			LimitedTimeManager.StarterPackItemInfo itemInfo = this._itemInfo;
			if (itemInfo == null)
			{
				return;
			}
			string productId = itemInfo.discountPrice.productId;
			BillingManager.BuyRequest(productId, base.gameObject.name, itemInfo.discountPrice.masterID);
		}
	}
	/// <summary>
	/// Runs until Unity stops the component's coroutines, for example when the GameObject is
	/// deactivated.
	/// </summary>
	private IEnumerator Roop()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			this.CountDown();
		}
	}
	private void CountDown()
	{
		// For example, with remainingTime 600 after 45 seconds open, Util.StrRemainingTime
		// receives 555.
		int num = (int)(DinoDateTime.GetDinosaurPstTime(false) - this.openTime).TotalSeconds;
		this.countLabel.text = Util.StrRemainingTime(this.remainingTime - num);
	}
	public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
	{
		DebugPlayMode.Log("ShopGUI PaymentFinishCallBack bill:" + bill);
		// Runs for every result, even when the result is then ignored.
		PlatformManager.FinishLoading();
		if (this.paymentErrorDialog && bill != BillingManager.BillingReturn.PurchaseSucceeded)
		{
			return;
		}
		switch (bill)
		{
		case BillingManager.BillingReturn.PurchaseSucceeded:
			// Updates the egg count, then attaches the egg dialog as a child at scale zero and
			// local z 10, passing the dragon id and the close callback.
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
			// Any result other than success lands here.
			this.paymentErrorDialog = true;
			break;
		}
	}
	/// <summary>
	/// Called when the egg dialog finishes. It tells the caller the purchase succeeded, then closes
	/// this dialog.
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
