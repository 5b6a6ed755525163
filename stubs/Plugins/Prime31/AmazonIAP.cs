// Stand-in for Prime31's Amazon In-App Purchasing plug-in. Billing answers unpaid: there is no
// store, so no call here ever raises an event.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class AmazonItem
	{
		public string sku;
		public string price;
		public string title;
	}

	public class AmazonReceipt
	{
		public string sku;
		public override string ToString() { return "<AmazonReceipt> sku: " + sku; }
	}

	public static class AmazonIAP
	{
		/// <summary>
		/// The body is empty: the real plug-in asks the store and answers through
		/// AmazonIAPManager's events, but here no finished or failed event ever follows, so a
		/// caller waiting on one waits for ever.
		/// </summary>
		public static void initiateItemDataRequest(string[] skus) { }
		public static void initiatePurchaseRequest(string sku) { }
		public static void Log(string message) { UnityEngine.Debug.Log(message); }
	}

	public static class AmazonIAPManager
	{
		public static event Action itemDataRequestFailedEvent;
		public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
		public static event Action purchaseUpdatesRequestFailedEvent;
		public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
		public static event Action<bool> onSdkAvailableEvent;
		public static event Action<string> onGetUserIdResponseEvent;
	}
}
