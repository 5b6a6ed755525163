// Stand-in for the Tapjoy SDK for Unity (ads, offer wall, virtual currency, event tracking). Ads
// are not rebuilt: there is never any content, the currency balance is zero, events record
// nothing, and no connection is made. The answers that the SDK would send are raised at once.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		const string CurrencyName = "";

		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;
		public static event Action OnVideoStart;
		public static event Action<string> OnVideoError;
		public static event Action OnVideoComplete;

		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int userLevel) { }
		public static void SetUserFriendCount(int friendCount) { }
		public static void SetUserCohortVariable(int variableIndex, string value) { }

		public static void TrackEvent(string category, string name, string parameter1, string parameter2 = null, long value = 0) { }
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1name, long value1, string value2name = null, long value2 = 0, string value3name = null, long value3 = 0) { }
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null) { }
		public static void TrackPurchaseInAppleAppStore(string productId, string currencyCode, double productPrice, string transactionId, string campaignId = null) { }

		/// The balance is zero.
		public static void GetCurrencyBalance()
		{
			if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse(CurrencyName, 0);
		}

		/// Nothing can be spent from a zero balance.
		public static void SpendCurrency(int amount)
		{
			if (OnSpendCurrencyResponseFailure != null) OnSpendCurrencyResponseFailure("Balance too low");
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;

		readonly string name;

		TJPlacement(string name) { this.name = name; }

		public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

		public string GetName() { return name; }

		/// The request succeeds with no content to show.
		public void RequestContent()
		{
			if (OnRequestSuccess != null) OnRequestSuccess(this);
		}

		public bool IsContentAvailable() { return false; }

		public void ShowContent() { }
	}

	public class TapjoyRuntimeCallbacks
	{
		public virtual string GetFyberUserId() { return null; }
	}
}

namespace TapjoyUnity.Internal
{
	using TapjoyUnity.Internal.UnityCompat;

	/// Installs the Android binding of the SDK: there is no device, so there is nothing to bind.
	public static class ApiBindingAndroid
	{
		public static void Install() { }
	}

	/// The engine's scene information handed to the SDK, which keeps it and does nothing with it.
	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<SceneCompat> GetActiveScene;
		public static Func<int, SceneCompat> GetSceneAt;
		public static Func<object, string> ToJson;

		public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene) { }
		public static void OnSceneLoaded(SceneCompat scene, int mode) { }
		public static void OnSceneUnloaded(SceneCompat scene) { }
	}
}

namespace TapjoyUnity.Internal.UnityCompat
{
	public sealed class SceneCompat
	{
		public readonly object scene;
		public readonly bool isValid;
		public readonly int buildIndex;
		public readonly string name;
		public readonly string path;

		public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
		{
			this.scene = scene; this.isValid = isValid; this.buildIndex = buildIndex; this.name = name; this.path = path;
		}
	}
}
