// Stand-in for Prime31's Google Play In-App Billing plug-in. Billing answers unpaid: there is no
// store, so no call here ever raises a purchase, inventory or consume event. Only a test may raise
// one, itself, through the manager's callback methods (named as the plug-in's native callbacks).
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string priceCurrencyCode;
		public long priceAmountMicros;
	}

	public static class GoogleIAB
	{
		public static void init(string publicKey) { }
		public static void setAutoVerifySignatures(bool shouldVerify) { }
		public static void queryInventory(string[] skus) { }
		public static void purchaseProduct(string sku) { }
		public static void consumeProduct(string sku) { }
	}

	public static class GoogleIABManager
	{
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		public static void purchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
		public static void consumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
	}
}
