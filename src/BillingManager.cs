/*
 * Runs in-app purchases on Google Play or the Amazon store through the Prime31 plugins, using one
 * persistent BillingManager instance that is created lazily and subscribes to the chosen store's
 * events when enabled. CheckItemInfo sends the product IDs to the store, and the inventory
 * callbacks write the localized prices back into the master purchase and limited-discount data.
 * BuyRequest sets a busy flag and starts a purchase. On Google, a successful purchase is consumed,
 * its receipt is saved to PlayerPrefs and sent for server signature validation; on Amazon, a
 * successful purchase goes straight to ConsumePurchase. FinishConsumeProduct adds the purchased
 * coins, jewels, food or eggs to the player data and reports the sale to analytics.
 * RecieveSendTransactionData then deletes the saved receipt, raises purchaseEvent and clears the
 * busy flag.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using LitJson;
using DinosaurLib;

/// <summary>
/// 課金api
/// </summary>
public class BillingManager : MonoBehaviour {
	/// <summary>
	/// 課金API結果
	/// </summary>
	public enum BillingReturn
	{
		/// <summary>
		/// PurchaseSucceeded and PlayerDataSendError come from RecieveSendTransactionData,
		/// ReceiptCheckError from CallBackValidateSignature and consumePurchaseFailedEvent,
		/// SDKError from the Google purchaseFailedEvent, and Error from ConsumePurchase when no
		/// product matched.
		/// </summary>
		PurchaseSucceeded = 0,	// 無事課金成功、サーバーに送信も成功
		ReceiptCheckError,		// レシートチェック失敗
		PlayerDataSendError,	// データ送信失敗
		SDKError,				// SDKの処理失敗
		Error,					// エラー(購入アイテム移動失敗など)
	}

	/// <summary>
	/// 通貨種類
	/// </summary>
	public enum CurrencyType
	{
		/// <summary>
		/// Values 0 to 5 are also indexes into CURRENCY_FORMAT; OTHER (6) has no entry there, and
		/// GetLocalCurrencyText maps it to index 0.
		/// </summary>
		DOLLAR = 0,
		POUND,
		EURO,
		YEN,
		RUPEE,
		KURONA,
		OTHER,
	}

	//**** for android
	private static BillingManager _billingManager;
	/// <summary>
	/// Name given to the GameObject that Init creates to host the single instance.
	/// </summary>
	private const string OBJECT_NAME = "BillingManager";
	// Google supply
	public const string ANDROID_IAB_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	public const int RECEIPT_OVERLAP = 3;
	
	// subscribe to this to get the event which fires when the purchase is complete
	public static event Action<BillingReturn> purchaseEvent;

	/// <summary>
	/// The getter creates the instance on first use through Singleton. Static methods that read
	/// _billingManager directly, rather than this property, expect the instance to exist already.
	/// </summary>
	public static BillingManager billingManager {
		get{return Singleton();}
		private set{_billingManager = value;}
	}

	//Google supply
	private static string _currencyCode = null;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{

		// Handlers are attached for only one store, chosen by PlatformManager.IsAmazonStore.
		// OnDisable must take the same branch so that every += has a matching -=.
		if (!PlatformManager.IsAmazonStore()) {
			DebugPlayMode.Log ("OnEnable  Google IAB");
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		} else {
			DebugPlayMode.Log ("OnEnable  AMAZON");
			//amazon
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
			// purchaseFailedEvent is overloaded; the Amazon event binds to the one-string version,
			// and the Google event binds to the (string, int) version.
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
		}
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		// Remove all event handlers
		if (!PlatformManager.IsAmazonStore()) {
			// Mirrors the Google subscriptions in OnEnable one for one.
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		} else {
			DebugPlayMode.Log ("OnDisable  AMAZON");
			//amazon
			AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
			AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
			AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
			AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
		}
	}

	/// <summary>
	/// Singleton this instance.
	/// </summary>
	private static BillingManager Singleton() {
		// UnityEngine.Object converts to false once destroyed, so a destroyed instance causes Init
		// to build a new one.
		if (_billingManager)
			return _billingManager;
		
		BillingManager.Init();
		return _billingManager;
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	private static void Init() {
		GameObject obj = new GameObject();
		
		// AddComponent runs the new component's OnEnable straight away, so the store events are
		// subscribed before GoogleIAB.init below. The private setter is what fills
		// _billingManager.
		billingManager = obj.AddComponent<BillingManager>();
		obj.name = OBJECT_NAME;
		
		// Keeps the object across scene loads, so store callbacks that arrive after a scene change
		// still find their handlers.
		DontDestroyOnLoad(obj);
		
		// Only Google needs setup here; the Amazon branch has no init step.
		if (!PlatformManager.IsAmazonStore()){
			// Begin the Google supply initialization
			GoogleIAB.init( ANDROID_IAB_KEY );
			// enable/disable auto verification
			GoogleIAB.setAutoVerifySignatures(false);	
		}
	}

	// IAP用連続処理フラグ
	private bool _billingBusy = false;

	/// <summary>
	/// 課金処理中統制
	/// </summary>
	/// <param name="busy">If set to <c>true</c> busy.</param>
	public static void SetBillingBusy(bool busy) {
		// Lets outside code clear or set the guard that BuyRequest checks.
		billingManager._billingBusy = busy;
	}

	/// <summary>
	/// チェック
	/// </summary>
	public static void CheckItemInfo() {
		List<string> productList = new List<string>();
		// Product IDs of two characters or fewer are left out of the store query.
		foreach (PurchaseItem item in DApiReceiverData.masterPurchaseLists.items)
		{
			if (item.productID.Length > 2){
				productList.Add(item.productID);
			}
		}
		// Limited-discount product IDs are added without the length filter. This depends on
		// _masterLimitedDiscountPriceInfo having been filled first, which GetItemProductInfo does
		// before calling here.
		foreach (LimitedTimeManager.MasterLimitedDiscountPriceInfo info in LimitedTimeManager._masterLimitedDiscountPriceInfo) {
			productList.Add(info.productId);
		}
		//スターターパック価格補正
		LimitedTimeManager.InitMasterStarterPackPriceInfo();

		// Results arrive later, through queryInventorySucceededEvent (Google) or
		// itemDataRequestFinishedEvent (Amazon), and those handlers write the prices back.
		if (!PlatformManager.IsAmazonStore()) {
			GoogleIAB.queryInventory (productList.ToArray ());
		} else {
			DebugPlayMode.Log ("CheckItemInfo  AMAZON");
			AmazonIAP.initiateItemDataRequest (productList.ToArray ());
		}
	}


	// Buy 
	/// <summary>
	/// Buies the request.
	/// </summary>
	/// <param name="pro">商品ID</param>
	/// <param name="objName">callback用オブジェクト名</param>
	/// <param name="masterId">マスターID</param>
	public static void BuyRequest(string pro, string objName, int masterId = 0) {
		// A call made while a purchase is pending returns without raising purchaseEvent. Reading
		// billingManager here also creates the instance, so the later _billingManager reads are
		// non-null.
		if (billingManager._billingBusy)
			return;
		billingManager._billingBusy = true;

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		// Reuses the DApiAccess on the manager's GameObject, or adds one if none exists, and runs
		// the log upload as a coroutine on the manager.
		_billingManager.StartCoroutine(dapi.SetUserActionLog("BuyRequest", "BuyRequest pro:" + pro));

		// The master ID is kept so consumePurchaseSucceededEvent can save it in the receipt.
		// FinishConsumeProduct later uses it to pick the right starter pack. It defaults to 0.
		_billingManager.SetBillingMasterId(masterId);

		if (!PlatformManager.IsAmazonStore()) {
			//google
			GoogleIAB.purchaseProduct(pro);
		} else {
			DebugPlayMode.Log ("BuyRequest  pro:" + pro);
			AmazonIAP.initiatePurchaseRequest(pro);
		}
	}

	/// <summary>
	/// 課金機能と関連づいたマスターIDを返す
	/// </summary>
	/// <returns>The billing m aster I.</returns>
	private int billingMasterId = 0;
	/// <summary>
	/// Returns the master ID from the most recent BuyRequest.
	/// </summary>
	public int GetBillingMasterId(){
		return this.billingMasterId;
	}
	public void SetBillingMasterId(int value){
		this.billingMasterId = value;
	}

	/// <summary>
	/// Google supply値段情報取得
	/// </summary>
	public void StartCheckInfo() {
		// Price refresh entry point: loads the limited-discount info, then queries the store.
		GetItemProductInfo();
	}


	/// <summary>
	/// 一時保存したレシートを再検証
	/// </summary>
	public void ReReceiptCheck() {
		// Re-sends the receipt saved by setReceiptInfo; returns without action when none is
		// stored.
		ReceiptInfo info = readReceiptInfo();
		if(info == null) return;
		// Passes a null callback, so the result does not reach CallBackValidateSignature. Each
		// call adds another DApiAccess component.
		StartCoroutine (gameObject.AddComponent<DApiAccess>().ValidateSignature(DApiReceiverData.playerData.playerNo, info.productId, info.receipt, info.signature, null));
	}

	/// <summary>
	/// アイテム値段情報取得
	/// </summary>
	private void GetItemProductInfo() {
		// Must run before CheckItemInfo, because that method reads the limited-discount list built
		// here.
		LimitedTimeManager.InitMasterLimitedDiscountPriceInfo();
		CheckItemInfo();
	}

	public void SetCurrency(string currencyCode)
	{
		// The raw code is kept for TrackPurchase and forwarded to AppsFlyer. The switch then maps
		// the ISO 4217 code to a CurrencyType, so for example "JPY" gives YEN and any unlisted
		// code gives OTHER.
		_currencyCode = currencyCode;
		AppsFlyerManager.setCurrencyCode(currencyCode);
		// Only the Google inventory handler calls this; on Amazon, localCurrency keeps its
		// previous value and localCurrencyUnit is used instead.
		switch(currencyCode){
		case "USD":
			localCurrency = CurrencyType.DOLLAR;
			break;
		case "EUR":
			localCurrency = CurrencyType.EURO;
			break;
		case "GBP":
			localCurrency = CurrencyType.POUND;
			break;
		case "JPY":
			localCurrency = CurrencyType.YEN;
			break;
		case "INR":
			localCurrency = CurrencyType.RUPEE;
			break;
		case "DKK":
			localCurrency = CurrencyType.KURONA;
			break;
		default:
			localCurrency = CurrencyType.OTHER;
			break;
		}
			
	}

	// 通貨種により通貨記号を変える
	public static CurrencyType localCurrency = CurrencyType.OTHER;

	/// <summary>
	/// ローカル通過名で表示する
	/// </summary>
	public static readonly string[] CURRENCY_FORMAT = {"${0:#,0.00}", "£{0:#,0.00}", "{0:#,0.00}€", "¥{0:#,0}", "Rs{0:#,0}", "{0:#,0}kr"};

	// アイテム対応店舗通貨名で表示
	private static string localCurrencyUnit = null;
	public static string GetLocalCurrencyText(float ammount){
		// With YEN (index 3) and 1200, the result is "¥1,200"; with OTHER, the dollar pattern
		// gives "$1,200.00". Group and decimal separators follow the current culture.
		string money = string.Format (CURRENCY_FORMAT [(localCurrency == CurrencyType.OTHER)? 0 : (int)localCurrency], ammount);
		// On Amazon, the formatted text is replaced by the store's price prefix and the raw float,
		// for example "$" and 0.99 give "$0.99".
		if (PlatformManager.IsAmazonStore ()) {
			money = localCurrencyUnit + ammount.ToString();
		}
		return money;
	}
	/// <summary>
	/// Consumes the product.
	/// </summary>
	/// <returns>The product.</returns>
	/// <param name="productId">Product identifier.</param>
	public static bool FinishConsumeProduct(string productId) {
		//マスターデータからproductIdが同じ課金アイテムを探す 購入アイテムを開す
		PurchaseItem[] purchaseLists = DApiReceiverData.masterPurchaseLists.items;

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		// Like the other static entry points, this reads _billingManager directly, so the instance
		// must already exist.
		_billingManager.StartCoroutine(dapi.SetUserActionLog("FinishConsumeProduct", "FinishConsumeProduct begin:" + productId));

		// The first master item whose kind and product ID both match decides the grant; later
		// items are not checked.
		foreach (PurchaseItem item in purchaseLists)
		{
			// Starter pack branch: the reward comes from the starter-pack tables, not from the
			// master item's own values.
			if(item.appkind == (int)PurchaseKind.StartPack && item.productID == productId){
				// スターターパックの場合
				//マスターデータを使ってスターターパックを購入

				ReceiptInfo receipt = readReceiptInfo();
				// Returns false, which makes ConsumePurchase report Error, when no starter pack
				// matches the product ID.
				LimitedTimeManager.StarterPackItemInfo sp = LimitedTimeManager.GetStarterPackDiscountPriceInfoFromProductId(productId);
				if(sp == null){
					return false;
				}

				// If the saved receipt's masterId resolves to a starter pack, that entry replaces
				// the one found by product ID.
				if (receipt != null){
					LimitedTimeManager.StarterPackItemInfo sp2 = LimitedTimeManager.GetStarterPackDiscountPriceInfo(receipt.masterId);
					if (sp2 != null) sp = sp2;
				}

				// Reward amounts are added to the existing totals on the player's status.
				DApiReceiverData.playerData.statusInfo.coins += sp.AvailableCoin;
				DApiReceiverData.playerData.statusInfo.jewels += sp.AvailableJewel;
				DApiReceiverData.playerData.statusInfo.foods += sp.AvailableFood;

				// The status dictionary is keyed by the master ID as a string; "" + int builds
				// that key, so 12 becomes "12".
				DApiReceiverData.playerData.starterPackStatuses["" + sp.discountPrice.masterID].hasPurchased = true;

				EffectMeasureManager.AddBillingData(sp.discountPrice.masterID, sp.AvailableJewel);
				// The price is rounded to two decimals before being sent to Tapjoy and AppsFlyer.
				TrackPurchase(productId, _currencyCode, Math.Round(sp.discountPrice.price , 2));

				//appsFlayer用レポート
				AppsFlyerManager.TrackEvent("starter_pack", productId, 1);
				//firebase analytics用レポート
				FirebaseManager.LogEvent("starter_pack");

				//appsFlayer用売上用レポート
				AppsFlyerManager.PurchaseEvent(productId, Math.Round(sp.discountPrice.price, 2), PurchaseKind.StartPack, 1);
				//firebaseAnltics用売上レポート
				FirebaseManager.LogEvent("value_purchase");

				//効果測定
				EffectMeasureManager.AddJewelAddData(item.id, EffectMeasureManager.JewelAddKind.BillingStarterPack, sp.AvailableJewel);

				//卵付きスターターパックの場合ストレージに卵を表示
				if(sp.uiKind == 1 || sp.uiKind == 3 || sp.uiKind == 4) {
					// Eggs are added only for uiKinds 1, 3 and 4, and only when the pack includes
					// at least one egg.
					if(sp.AvailbaleEgg > 0){
						Util.AddHavingStorageEggs(sp.AvailbaleEgg);
					}
				}
				return true;
			}
			else if(item.appkind == (int)PurchaseKind.Normal && item.productID == productId){
				// 通常課金アイテムの場合
				long billingValue = 0L;

				// A buyKind other than the three listed leaves billingValue at 0, but the goal,
				// measurement and revenue reporting below still run and true is returned.
				switch (item.buyKind) {
				// Coins and food scale with player level through ShopItem.ValueFromPlayerLv, using
				// 100 and 10 as the second argument, plus the item's flat bonus. Jewels use
				// item.amount plus the bonus.
				case (int)ShopCategory.COINS:
					// コインの場合コインを加える、ジュエル消費はない
					billingValue = ShopItem.ValueFromPlayerLv(item, 100) + item.bonus;
					DApiReceiverData.playerData.statusInfo.coins += billingValue;
					break;
				case (int)ShopCategory.FOOD:
					billingValue = ShopItem.ValueFromPlayerLv(item, 10) + item.bonus;
					DApiReceiverData.playerData.statusInfo.foods += billingValue;
					break;
				case (int)ShopCategory.JEWELS:
					// ジュエルの場合ジュエルを加える、ジュエルの消費はない
					billingValue = item.amount + item.bonus;
					DApiReceiverData.playerData.statusInfo.jewels += billingValue;
					//jewelAddKeyは課金したitemがわかるもの、同一itemの購入は1＊cntで扱われる
					EffectMeasureManager.AddJewelAddData(item.id, EffectMeasureManager.JewelAddKind.BillingItem, (int)billingValue);
					break;
				}
				//イベントによる課金アイテム購入数の追加
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_VALUE, item.buyKind, 1L, false, true);
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_SHOP_ITEM_ID, item.id, 1L, false, true);

				//効果測定
				EffectMeasureManager.AddBillingData(item.id, (int)billingValue);

				//appsFlayer用レポート
				DebugPlayMode.Log(string.Format("FinishConsumeProduct productID:{0} currencyCode:{1} price:{2}",item.productID, _currencyCode, DApiReceiverData.masterPurchaseLists.items [item.id - 1].price) );
				// The price is read at index item.id - 1, so this relies on item N sitting at
				// position N-1; for example, id 3 reads items[2].
				TrackPurchase(item.productID, _currencyCode, Math.Round(DApiReceiverData.masterPurchaseLists.items [item.id - 1].price, 2));
				//appsFlayer用売上レポート
				AppsFlyerManager.PurchaseEvent(item.productID, Math.Round(DApiReceiverData.masterPurchaseLists.items [item.id - 1].price, 2), PurchaseKind.Normal, 1);
				FirebaseManager.LogEvent("value_purchase");

				//初回課金をしてないならば
				if(DApiReceiverData.playerData.purchaseFlag == 0) {
					// Sets the first-purchase flag once; later purchases leave it at 1.
					DApiReceiverData.playerData.purchaseFlag = 1;
				}
				return true;
			}
		}
		// Reached only when no master item matched. The reward comes from the current discount
		// pack returned by GetDiscountPackDiscountInfo.
		if (LimitedTimeManager.IsLimitedDiscount(productId)){
			DApiReceiverData.playerData.statusInfo.coins += LimitedTimeManager.GetDiscountPackDiscountInfo().availableCoin;
			DApiReceiverData.playerData.statusInfo.jewels += LimitedTimeManager.GetDiscountPackDiscountInfo().availableJewel;
			DApiReceiverData.playerData.statusInfo.foods += LimitedTimeManager.GetDiscountPackDiscountInfo().availableFood;

			//卵付きスターターパックの場合ストレージに卵を表示
			if(LimitedTimeManager.GetDiscountPackDiscountInfo().uiKind == 2) {
				// For uiKind 2 an egg is added, and the storage list is created first if the
				// player has none.
				if (DApiReceiverData.playerData.havingStorageEggs == null){
					DApiReceiverData.playerData.havingStorageEggs = new List<int>();
				}
				DApiReceiverData.playerData.havingStorageEggs.Add( LimitedTimeManager.GetDiscountPackDiscountInfo().availableEgg );
			}

			// The price comes from the limited-discount entry for this product ID, which the
			// inventory handlers filled earlier.
			LimitedTimeManager.MasterLimitedDiscountPriceInfo info = LimitedTimeManager.GetLimitedDiscountPriceInfoFromProductId(productId);
			EffectMeasureManager.AddBillingData(info.masterID, LimitedTimeManager.GetDiscountPackDiscountInfo().availableJewel);
			TrackPurchase(productId, _currencyCode, Math.Round(info.price, 2));

			//appsFlayer用売上レポート
			AppsFlyerManager.PurchaseEvent(productId, Math.Round(info.price, 2), PurchaseKind.LimitedTime, 1);
			FirebaseManager.LogEvent("value_purchase");

			//効果測定
			EffectMeasureManager.AddJewelAddData(LimitedTimeManager.GetDiscountPackDiscountInfo().id, EffectMeasureManager.JewelAddKind.BillingLimitedDiscount, LimitedTimeManager.GetDiscountPackDiscountInfo().availableJewel);

			//limitedDiscountに対応する課金を記録
			if(DApiReceiverData.playerData.discountPackDiscountBillingLists == null) {
				DApiReceiverData.playerData.discountPackDiscountBillingLists = new List<int>();
			}
			// Records the discount pack's ID in the player's list of discount purchases, creating
			// the list first if needed.
			int master_id = LimitedTimeManager.GetDiscountPackDiscountInfo().id;
			DApiReceiverData.playerData.discountPackDiscountBillingLists.Add(master_id);
			return true;
		}

		// No match in any table: ConsumePurchase treats this as an internal error.
		return false;
	}

	/// <summary>
	/// Consumes the purchase.
	/// </summary>
	/// <returns>The purchase.</returns>
	/// <param name="productId">Product identifier.</param>
	private static void ConsumePurchase(string productId)
	{
		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("ConsumePurchase", "ConsumePurchase begin:" + productId));

		// On success, the busy flag stays set until RecieveSendTransactionData handles the
		// server's reply to the measurement upload.
		if (FinishConsumeProduct(productId)) {
			AccountManager.SendEffectMeasureData(_billingManager.RecieveSendTransactionData);
			_billingManager.StartCoroutine(dapi.SetUserActionLog("ConsumePurchase", "ConsumePurchase true:" + productId));
		}
		else {//internal error
			// Failure clears the busy flag at once and raises Error to subscribers.
			_billingManager._billingBusy = false;
			if (purchaseEvent != null) purchaseEvent(BillingReturn.Error);
			_billingManager.StartCoroutine(dapi.SetUserActionLog("ConsumePurchase", "ConsumePurchase false:" + productId));
		}
	}

	/// <summary>
	/// 無事課金されたのを確認
	/// </summary>
	public static void ValificationProductId(string productId)  {
		//閉じるボタンでダイアログ消失
		string title = Localization.Get("PaymentSuccessTitle");
		string msg = Localization.Get("PaymentSuccessText");

		DebugPlayMode.Log("ValificationProductId 課金成功した productId:" + productId);

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("ValificationProductId", "ValificationProductId productId:" + productId));

		// The success alert below is shown after ConsumePurchase returns, whatever the result
		// inside it.
		ConsumePurchase (productId);

		PlatformManager.FinishLoading();
		PlatformManager.CreateAlert(title, msg);
		DebugPlayMode.Log("ValificationProductId アラート表示後 productId:" + productId);
	}

	/// <summary>
	/// 購入問題は発生したが管理者チェックした結果が芳しくない
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	public static void ValificationFailed(string productId) {
		DebugPlayMode.Log("ValificationProductId  Failed productId:" + productId);

		PlatformManager.FinishLoading();

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("ValificationFailed", "ValificationFailed productId:" + productId));

		// Reuses the Google consume-failure handler, which shows the failure alert and raises
		// ReceiptCheckError.
		_billingManager.consumePurchaseFailedEvent("Valification Failed");
	}


	/// <summary>
	/// Sets the receipt info.
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	/// <param name="receipt">Receipt.</param>
	/// <param name="signature">Signature.</param>
	public static void setReceiptInfo(int id, string productId, string receipt, string signature, string transactionIdentifier) {
		// Stores one receipt as JSON under a single key, so saving a new receipt overwrites any
		// earlier one.
		string json = JsonMapper.ToJson(new ReceiptInfo() {masterId = id, productId = productId, receipt = receipt, signature = signature, transactionIdentifier = transactionIdentifier});
		PlayerPrefs.SetString("KEY_TEMP_RECEIPT", json);
	
	}
	/// <summary>
	/// 一時保存したレシート情報を得る
	/// </summary>
	/// <returns>The receipt info.</returns>
	public static ReceiptInfo readReceiptInfo() {
		ReceiptInfo info = null;
		// A missing key gives an empty string, and the method then returns null.
		string json = PlayerPrefs.GetString("KEY_TEMP_RECEIPT", string.Empty);
		if(json.Length > 0) {
			info = JsonMapper.ToObject<ReceiptInfo>(json);
		}
		return info;
	}

	/// <summary>
	/// 受け取りコールバックを一時保存したレシート情報を削除
	/// </summary>
	/// <returns>The recipet info.</returns>
	public static void dellReceiptInfo() {
		// Called only after the server confirms RECEV_OK, so a receipt whose upload failed stays
		// stored for ReReceiptCheck.
		PlayerPrefs.DeleteKey("KEY_TEMP_RECEIPT");
	}


	/// <summary>
	/// callback for send TransactionData
	/// </summary>
	/// <param name="result">Result.</param>
	private void RecieveSendTransactionData(DApiAccessResult result) {
		//callback後はリストは空にしておく
		AccountManager.ResetCallbackEffectMeasureData();

		DebugPlayMode.Log("RecieveSendTransactionData result code: " + result.code);

		// Only RECEV_OK deletes the saved receipt and reports success; any other code raises
		// PlayerDataSendError and keeps the receipt.
		if (result.code == DApiAccessResult.EnumResult.RECEV_OK) {
			//借りておいた一時保存レシートデータを削除
			dellReceiptInfo();

			DebugPlayMode.Log("RecieveSendTransactionData result ok: " + result.code);

			if(purchaseEvent != null){
				purchaseEvent (BillingReturn.PurchaseSucceeded);
			}
		} else {
			if(purchaseEvent != null){
				purchaseEvent (BillingReturn.PlayerDataSendError);
			}
		}
		// Cleared in both outcomes, which ends the purchase started by BuyRequest.
		_billingManager._billingBusy = false;
	}
	private static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null){
		// On iOS the Apple transaction ID comes from the saved receipt; if none is saved, nothing
		// is sent to Tapjoy.
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			ReceiptInfo info = readReceiptInfo();
			if (info != null) {
				string transactionID = string.Empty;
				transactionID = info.transactionIdentifier;
				DebugPlayMode.Log ("TrackPurchase transactionID:" + transactionID);
				TapjoyUnity.Tapjoy.TrackPurchaseInAppleAppStore (productId, currencyCode, productPrice, transactionID, campaignId);
			}
		}else{
			// Other platforms report without a transaction ID. The Google receipts saved in this
			// class store string.Empty in that field.
			TapjoyUnity.Tapjoy.TrackPurchase(productId, currencyCode, productPrice, campaignId);
		}
	}
	/// <summary>
	/// 購入履歴を記録する　購入アイテム効果測定によって
	/// </summary>
	/// <param name="effectMeasureBillings">Effect measure billings.</param>
	public static void SendBillingHistory(EffectMeasureBilling effectMeasureBillings) {
		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		// Uploads the billing history for the current player number as a coroutine on the manager.
		_billingManager.StartCoroutine(dapi.SetBillingHistory(DApiReceiverData.playerData.playerNo, effectMeasureBillings));
	}


	// amazon callback
	/// <summary>
	/// Raises the item data request failed event event.
	/// </summary>
	void itemDataRequestFailedEvent()
	{
		// Logs only; prices keep their earlier values.
		DebugPlayMode.Log("itemDataRequestFailedEvent");
	}

	/// <summary>
	/// Raises the item data request finished event event.
	/// </summary>
	/// <param name="unavailableSkus">Unavailable skus.</param>
	/// <param name="availableItems">Available items.</param>
	void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		DebugPlayMode.Log ("itemDataRequestFinishedEvent Begin");
		if(unavailableSkus != null)
			DebugPlayMode.Log ("itemDataRequestFinishedEvent unavailableSkus.count:" + unavailableSkus.Count);
		if(availableItems != null)
			DebugPlayMode.Log ("itemDataRequestFinishedEvent availableItems.count:" + availableItems.Count);

		string priceType = string.Empty;
		double d;
		// Takes the currency unit from the first available item, keeping the characters before the
		// first digit: "$1.99" gives "$". An empty list is not handled here.
		foreach(char c in availableItems[0].price)
		{
			if(double.TryParse (c.ToString (), out d))
			{ break; }
			else priceType += c;
		}
		localCurrencyUnit = priceType;

		PurchaseItem[] purchaseItems  = DApiReceiverData.masterPurchaseLists.items;
		DebugPlayMode.Log("itemDataRequestFinishedEvent priceType: " + priceType);

		foreach(AmazonItem item in availableItems) {
			DebugPlayMode.Log("itemDataRequestFinishedEvent. item  price: " + item.price + " sku:"+ item.sku + " title:" + item.title);

			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.]");
			// Removes everything except digits and dots, then parses with the invariant culture:
			// "$1.99" gives 1.99f.
			float f = float.Parse(regex.Replace(item.price, string.Empty), System.Globalization.CultureInfo.InvariantCulture);

			// Only the first master item with this SKU gets the price, whatever its kind.
			for (int i = 0; i < purchaseItems.Length; i++) {
				if(purchaseItems[i].productID == item.sku)
				{
					purchaseItems[i].price = f;
					break;
				}
			}
			// Limited-discount entries are also updated, as long as one exists for the SKU.
			if (LimitedTimeManager.IsLimitedDiscount(item.sku)){
				LimitedTimeManager.MasterLimitedDiscountPriceInfo limitedInfo = LimitedTimeManager.GetLimitedDiscountPriceInfoFromProductId(item.sku);
				if (limitedInfo != null){
					limitedInfo.price = f;
					DebugPlayMode.Log(string.Format ("itemDataRequestFinishedEvent. PACK_PRODUCT_ID:{0} SetPrice: {1} ", item.sku, f));
				}
			}
		}
	}
		
	/// <summary>
	/// Raises the purchase failed event event.
	/// </summary>
	/// <param name="reason">Reason.</param>
	void purchaseFailedEvent(string reason)
	{
		// Shows the failure alert only. Unlike the Google overload, it leaves _billingBusy and
		// purchaseEvent unchanged.
		AmazonIAP.Log("purchaseFailedEvent: " + reason);

		string msgTitle = Localization.Get("PaymentFailedTitle");		
		string msg = Localization.Get("PaymentFailedText");		

		DebugPlayMode.Log("purchase failed with error: " + reason);

		//販売元に確認してみます
		PlatformManager.FinishLoading();

		PlatformManager.CreateAlert(msgTitle, msg);
	}

	/// <summary>
	/// Raises the purchase successful event event.
	/// </summary>
	/// <param name="receipt">Receipt.</param>
	void purchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		AmazonIAP.Log("purchaseSuccessfulEvent: " + receipt);

		string msgTitle = Localization.Get("PaymentSuccessTitle");		
		string msg = Localization.Get("PaymentSuccessText");		

		DebugPlayMode.Log("consumePurchaseSucceededEvent: " + receipt.sku);

		// Amazon success goes straight to granting. No receipt is saved and no server validation
		// runs on this path.
		ConsumePurchase(receipt.sku);
		PlatformManager.FinishLoading();
		PlatformManager.CreateAlert(msgTitle, msg);
	}

	/// <summary>
	/// Raises the purchase updates request failed event event.
	/// </summary>
	void purchaseUpdatesRequestFailedEvent()
	{
		AmazonIAP.Log("purchaseUpdatesRequestFailedEvent");
	}
		

	/// <summary>
	/// Raises the purchase updates request successful event event.
	/// </summary>
	/// <param name="revokedSkus">Revoked skus.</param>
	/// <param name="receipts">Receipts.</param>
	void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
	{
		// Logs the revoked count and each receipt without changing player data; assumes both lists
		// are non-null.
		AmazonIAP.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);

		foreach(AmazonReceipt receipt in receipts) {
			AmazonIAP.Log(receipt.ToString());
		}
	}

	/// <summary>
	/// Raises the sdk available event event.
	/// </summary>
	/// <param name="isTestMode">If set to <c>true</c> is test mode.</param>
	void onSdkAvailableEvent( bool isTestMode )
	{
		AmazonIAP.Log("onSdkAvailableEvent. isTestMode: " + isTestMode.ToString());
	}

	/// <summary>
	/// Raises the get user identifier response event event.
	/// </summary>
	/// <param name="userId">User identifier.</param>
	void onGetUserIdResponseEvent(string userId)
	{
	}

	// Google supply
	private IEnumerator StartInAppBilling(string productId){
		// Waits half a second, then starts the Google purchase flow for the product.
		yield return new WaitForSeconds( 0.5f );
		// launch billing
		GoogleIAB.purchaseProduct( productId );
	}

	/// <summary>
	/// Raises the query inventory succeeded event event.
	/// </summary>
	/// <param name="purchases">Purchases.</param>
	/// <param name="skus">Skus.</param>
	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		DebugPlayMode.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1} priceCurrencyCode:{2} ", purchases.Count,	skus.Count, skus[0].priceCurrencyCode) );
		// The currency comes from the first SKU, so this assumes at least one SKU was returned.
		SetCurrency(skus[0].priceCurrencyCode);

		PurchaseItem[] purchaseItems  = DApiReceiverData.masterPurchaseLists.items;

		foreach (GoogleSkuInfo info in skus) {
			// Google reports prices in micros: 990000 gives 0.99.
			float price = (float)(info.priceAmountMicros/ 1000000.0);
			for (int i = 0; i < purchaseItems.Length; i++) {
				if(purchaseItems[i].productID == info.productId)
				{
					DebugPlayMode.Log (string.Format("queryInventorySucceededEvent. total productId: {0},price: {1} priceCurrencyCode:{2} ", info.productId, price, info.priceCurrencyCode));
					purchaseItems[i].price = price;
					// Normal items stop at the first match. Other kinds keep scanning, so every
					// master entry sharing the product ID gets the price.
					if(purchaseItems[i].appkind == (int)PurchaseKind.Normal) {
						break;
					}
					//スターターパックもしくは期間限定ディスカウントパックの場合は宣言したものすべてに磁気をセットしていく
				}
			}
		
			// Copies the same price into the limited-discount entry for this product, if there is
			// one.
			if (LimitedTimeManager.IsLimitedDiscount(info.productId)){
				LimitedTimeManager.MasterLimitedDiscountPriceInfo limitedInfo = LimitedTimeManager.GetLimitedDiscountPriceInfoFromProductId(info.productId);
				if (limitedInfo != null){
					limitedInfo.price = price;
					DebugPlayMode.Log (string.Format ("queryInventorySucceededEvent. PRODUCT_ID{0} SetPrice: {1} ", info.productId, price));
				}
			}
		}

		// consume all returned purchases
		foreach( GooglePurchase purchase in purchases )
		{
			// Consumes purchases the store still holds. Each one then goes through
			// consumePurchaseSucceededEvent, using whatever billing master ID is currently set.
			GoogleIAB.consumeProduct( purchase.productId );
		}
		//スターターパック価格補正
		LimitedTimeManager.InitMasterStarterPackPriceInfo();

		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
	}

	/// <summary>
	/// Raises the query inventory failed event event.
	/// </summary>
	/// <param name="error">Error.</param>
	void queryInventoryFailedEvent(string error)
	{
		DebugPlayMode.Log( "queryInventoryFailedEvent: " + error);
	}


	/// <summary>
	/// Raises the purchase complete awaiting verification event.
	/// </summary>
	/// <param name="purchaseData">Purchase data.</param>
	/// <param name="signature">Signature.</param>
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		// Logs only, since automatic signature checks were turned off in Init.
		DebugPlayMode.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}


	/// <summary>
	/// Raises the purchase succeeded event event.
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	private void purchaseSucceededEvent(GooglePurchase purchase)
	{
		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("purchaseSucceededEvent", "Google purchaseSucceededEvent productId:" + purchase.productId));

		DebugPlayMode.Log("purchaseSucceededEvent: " + purchase );
		// The loading indicator stays up until a success or failure path calls FinishLoading.
		PlatformManager.StartLoading();

		// Items are granted only after consumption succeeds and the receipt is validated, not at
		// this point.
		GoogleIAB.consumeProduct( purchase.productId );
	}

	/// <summary>
	/// Raises the purchase failed event event.
	/// </summary>
	/// <param name="error">Error.</param>
	/// <param name="no">No.</param>
	private void purchaseFailedEvent(string error, int no)
	{
		string msgTitle = Localization.Get("PaymentFailedTitle");		
		string msg = Localization.Get("PaymentFailedText");		

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("purchaseFailedEvent", "Google purchaseFailedEvent error:" + error));

		DebugPlayMode.Log("purchase failed with error: " + error);

		PlatformManager.FinishLoading();
		PlatformManager.CreateAlert(msgTitle, msg);
		//販売元に確認してみます

		billingManager._billingBusy = false;
		// Clears the busy flag before raising SDKError, so the player can try again.
		if (purchaseEvent != null) purchaseEvent(BillingReturn.SDKError);

	}

	/// <summary>
	/// Raises the consume purchase succeeded event event.
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	private void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("consumePurchaseSucceededEvent", "Google consumePurchaseSucceededEvent productId:" + purchase.productId + " masterID:" + _billingManager.GetBillingMasterId()));

		// The receipt is saved before validation, so it survives a failed validation or upload and
		// can be re-sent by ReReceiptCheck.
		setReceiptInfo(_billingManager.GetBillingMasterId(), purchase.productId, purchase.originalJson, purchase.signature, string.Empty);

		DebugPlayMode.Log("purchase.originalJson: " + purchase.originalJson);
		DebugPlayMode.Log("purchase.signature: " + purchase.signature);

		// The server check reports back through CallBackValidateSignature.
		StartCoroutine (gameObject.AddComponent<DApiAccess>().ValidateSignature(DApiReceiverData.playerData.playerNo, purchase.productId, purchase.originalJson, purchase.signature, CallBackValidateSignature));
	}

	/// <summary>
	/// Recieves the packages.
	/// </summary>
	/// <param name="code">If set to <c>true</c> code.</param>
	private void CallBackValidateSignature(bool code) {
		DebugPlayMode.Log("CallBackValidateSignature: " + code );

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("CallBackValidateSignature", "Google CallBackValidateSignature code:" + code));

		// Only a false result is handled here; a true result takes no action in this method.
		if (!code) {//サーバー側でレシートの検証に失敗したので、課金失敗扱い
			if (purchaseEvent != null) purchaseEvent (BillingReturn.ReceiptCheckError);
		}
	}


	/// <summary>
	/// Raises the consume purchase failed event event.
	/// </summary>
	/// <param name="error">Error.</param>
	private void consumePurchaseFailedEvent(string error)
	{
		string msgTitle = Localization.Get("PaymentFailedTitle");		
		string msg = Localization.Get("PaymentFailedText");		

		//ログ埋め込み
		DApiAccess dapi = _billingManager.gameObject.GetComponent<DApiAccess>()??_billingManager.gameObject.AddComponent<DApiAccess>();
		_billingManager.StartCoroutine(dapi.SetUserActionLog("consumePurchaseFailedEvent", "Google consumePurchaseFailedEvent error:" + error));

		// Raises ReceiptCheckError after the alert, without clearing the busy flag.
		DebugPlayMode.Log("purchase failed with error: " + error);
		PlatformManager.FinishLoading();
		PlatformManager.CreateAlert(msgTitle, msg);
		//販売元に確認してみます
		if (purchaseEvent != null) purchaseEvent (BillingReturn.ReceiptCheckError);
	}
}
