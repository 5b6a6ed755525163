// Stand-in for the AppsFlyer Unity plug-in (attribution analytics): the calls record nothing and
// no conversion or validation callback is ever sent back.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void setIsDebug(bool shouldEnable) { }
	public static void setCollectIMEI(bool shouldCollect) { }
	public static void setCollectAndroidID(bool shouldCollect) { }
	public static void setAppID(string appleAppId) { }
	public static void init(string devKey) { }
	public static void loadConversionData(string callbackObject) { }
	public static void setGCMProjectNumber(string googleGCMNumber) { }
	public static void setCustomerUserID(string id) { }
	public static void setCurrencyCode(string currencyCode) { }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod) { }
	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams) { }
}
