/*
 * Shows a limited single-dragon offer with its discounted and regular price, a discount
 * percentage, attribute and rarity icons, an egg sprite, a countdown and an animated preview, and
 * runs its purchase. Initalize takes the remaining seconds from the caller and reads the pack from
 * LimitedTimeManager.GetPackPriceInfo, using discountPrice.price as the dragon's price. While the
 * dialog is enabled, it listens to BillingManager.purchaseEvent and redraws the countdown every
 * half second. A successful purchase opens a LimitedPackEggDialog as a child, whose callback
 * reports true to the caller and closes this dialog.
 */
using DinosaurLib;
using System;
using System.Collections;
using UnityEngine;

public class LimitedPack3rdDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/LimitedPack3rdDialog";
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
	/// Seconds left as given to Initalize, reduced in CountDown by the time elapsed since openTime.
	/// </summary>
	private int remainingTime;
	private DateTime openTime;
	public GameObject buyButton;
	public UILabel countLabel;
	public UILabel dragonName;
	public UILabel dragonOriginalPrice;
	public UILabel dragonDiscountPrice;
	public UILabel discountPercentageLabel;
	public SsSprite ssDragon;
	public UISprite rareImage;
	public UISprite dragonAttributeIcon;
	/// <summary>
	/// {0} is the rarity as an int, so rarity 3 gives Icon_Sim_Lmt_Rarity3.
	/// </summary>
	private const string ReraFormat = "Icon_Sim_Lmt_Rarity{0}";
	[SerializeField]
	private UISprite egg;
	/// <summary>
	/// Pack dragon id, passed to the egg dialog after a successful purchase.
	/// </summary>
	private int _availbaleEgg;
	private Action<bool> _callback;
	private LimitedTimeManager.StarterPackItemInfo _itemInfo;
	private float DISCOUNT_PRICE = 0.99f;
	private int DISCOUNT_PERCENTAGE = 60;
	/// <summary>
	/// Set by the first non-success result. Afterwards only a success is handled.
	/// </summary>
	private bool paymentErrorDialog;
	/// <summary>
	/// None of these indices is read here, because the price comes from discountPrice directly.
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
		// The event is static, so any purchase result reported while the dialog is enabled arrives
		// here.
		BillingManager.purchaseEvent += new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
		base.StartCoroutine(this.Roop());
	}
	private void OnDisable()
	{
		BillingManager.purchaseEvent -= new Action<BillingManager.BillingReturn>(this.PaymentFinishCallBack);
	}
	/// <summary>
	/// remainingTime is taken as given, in seconds. Call this once after instantiation, and the
	/// callback is stored only near the end.
	/// </summary>
	public void Initalize(int remainingTime, Action<bool> callback = null)
	{
		LimitedTimeManager.StarterPackItemInfo limitedTimePackInfo = LimitedTimeManager.GetPackPriceInfo();
		this._itemInfo = limitedTimePackInfo;
		this.remainingTime = remainingTime;
		this.openTime = DinoDateTime.GetDinosaurPstTime(false);
		this.CountDown();
		// The pack price is shown as the discounted price. CalOriginalprice of it is the regular
		// price and also the base for the percentage.
		float price = limitedTimePackInfo.discountPrice.price;
		this.dragonDiscountPrice.text = BillingManager.GetLocalCurrencyText(price);
		float regularPrice = LimitedTimeManager.CalOriginalprice(price);
		this.dragonOriginalPrice.text = BillingManager.GetLocalCurrencyText(regularPrice);
		// {0:00} pads the attribute id to two digits, so attribute 5 gives Icon_Sim_Lmt_Element05.
		string attributeSuffix = string.Format("{0:00}", DApiReceiverData.dinosaurMasters[limitedTimePackInfo.AvailbaleEgg - 1].dinosaurAttributeId);
		this.dragonAttributeIcon.spriteName = "Icon_Sim_Lmt_Element" + attributeSuffix;
		this.egg.spriteName = string.Format("Egg{0:d3}", limitedTimePackInfo.AvailbaleEgg);
		this._availbaleEgg = limitedTimePackInfo.AvailbaleEgg;
		this.SetMotionData(limitedTimePackInfo.AvailbaleEgg);
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		// If CalOriginalprice returned 9.99 for 4.99, the ratio would be about 0.4995, so (1 −
		// 0.4995) × 100 ≈ 50.05, which is truncated to 50.
		float discountRate = limitedTimePackInfo.discountPrice.price / regularPrice;
		discountRate = (1f - discountRate) * 100f;
		this.DISCOUNT_PERCENTAGE = (int)discountRate;
		this.discountPercentageLabel.text = string.Empty + this.DISCOUNT_PERCENTAGE.ToString("#,0") + "%";
		BillingManager.SetBillingBusy(false);
		this._callback = callback;
		// The sprite is resized after its name changes so that it matches the new rarity sprite.
		this.rareImage.spriteName = string.Format(ReraFormat, (int)DApiReceiverData.dinosaurMasters[limitedTimePackInfo.AvailbaleEgg - 1].rarity);
		this.rareImage.MakePixelPerfect();
	}
	/// <summary>
	/// dragonID is 1-based: every dinosaurMasters lookup uses dragonID - 1 and reads motion slot 4
	/// for the frame range.
	/// </summary>
	private void SetMotionData(int dragonID)
	{
		this.ssDragon.Pause();
		this.ssDragon.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, dragonID, Dinosaur.Generation.GENERATION_2ND);
		this.ssDragon.AnimFrame = 0f;
		this.ssDragon._startAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.startFlame[4];
		this.ssDragon._endAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.endFlame[4];
		this.ssDragon.ResetAnimationStatus();
		this.ssDragon.Play();
		// Removes the English and Japanese dragon and monster words and trims trailing whitespace,
		// so Fire Dragon becomes Fire.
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
			// Checked for null before its product id and masterID are passed to BuyRequest.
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
	/// Never exits by itself. Unity stops it when the GameObject is deactivated or destroyed.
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
		// Seconds elapsed since openTime are subtracted on each tick, so 600 after 45 seconds
		// shows 555.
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
			// Updates the egg count, then adds the egg dialog as a child at scale zero and local z
			// 10 with the dragon id and the close callback.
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
			// Any non-success result, listed or not, sets the flag.
			this.paymentErrorDialog = true;
			break;
		}
	}
	/// <summary>
	/// Reports success to the caller, then closes this dialog after the egg dialog finishes.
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
