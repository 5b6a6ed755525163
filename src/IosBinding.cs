using UnityEngine;

/// <summary>
/// The iOS side of the native bridge, beside AndroidBinding. Its native plug-in is not here and
/// the build target is Android, so on every platform each call only logs and IsIPhoneX answers
/// false.
/// </summary>
public class IosBinding {

	public static bool IsIPhoneX()
	{
		PlugInLog("IsIPhoneX called: not an iPhone");
		return false;
	}

	public static void ResizeIPhoneXSize()
	{
		PlugInLog("ResizeIPhoneXSize called: method will be ignored in simulator");
	}

	public static void ApptentiveInit()
	{
		PlugInLog("ApptentiveInit called: method will be ignored in simulator");
	}

	public static void UnitySetLocalNotification(string msg, int second, string key)
	{
		PlugInLog("UnitySetLocalNotification called: method will be ignored in simulator");
	}

	public static void UnityCancelLocalNotification(string key)
	{
		PlugInLog("UnityCancelLocalNotification called: method will be ignored in simulator");
	}

	public static void PlugInLog(string s)
	{
		DebugPlayMode.Log("UnityPlugInLog:" + s);
	}
}
