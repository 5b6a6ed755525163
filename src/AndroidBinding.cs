/*
 * Forwards push-registration and local-notification requests from C# to the current Android
 * activity through Unity's Java bridge. Each public call checks IsEnabled first. On Android it
 * reads UnityPlayer.currentActivity and calls a Java method of the same name on it. On other
 * platforms it only writes a log line, so callers need no platform checks of their own.
 */
using UnityEngine;
using System;

public class AndroidBinding {
  

	
	private static IntPtr unityApp;
	
	private static IntPtr ptr_getNickname;
	
	private static IntPtr ptr_gcmRegiste;

	public static void Init (String pkgName)
	{
		// The log is written on every platform, but Init does nothing else.
		DebugPlayMode.Log("AndroidBinding: Init");
		
		// For simulator
		if (!IsEnabled()) {
			return;
		}
	}
	
	public static void setRegistUrl(int id)
	{
		if (IsEnabled()) {
			// Each call looks up UnityPlayer.currentActivity again instead of caching it. The
			// string passed to Call must match a method name declared on that activity's Java
			// class.
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject obj = player.GetStatic<AndroidJavaObject>("currentActivity");
			// For example, id 42 gives the authentication path followed by "setGcmRegistId/42/".
			// The trailing slash is part of what the activity receives.
			string url = DinosaurLib.Setting.DINOSAUR_API_AUTHENTICATION_PATH + "setGcmRegistId/" + id  + "/";
			obj.Call("setRegistUrl", url);
			
			
		}
		else
		{
			PlugInLog("setRegisteUrl called: method will be ignored in simulator");
		}
	}
	
	public static void gcmRegiste()
	{
		if (IsEnabled()) {
		AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj = player.GetStatic<AndroidJavaObject>("currentActivity");
		obj.Call("gcmRegiste");
		
		
		}
		else
		{
			PlugInLog("gcmRegiste called: method will be ignored in simulator");
		}
	}
	
	public static void UnitySetLocalNotification(string msg,int second,string key)
	{
		if (IsEnabled()) {
		AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj = player.GetStatic<AndroidJavaObject>("currentActivity");
		// The arguments go to Java in this order (message, seconds, key), so the Java signature
		// must take a string, an int and a string.
		obj.Call("UnitySetLocalNotification",msg,second,key);
		}
		else
		{
			PlugInLog("UnitySetLocalNotification called: method will be ignored in simulator");
		}
	}

	
	public static void UnityCancelLocalNotification(string key)
	{
		if (IsEnabled()) {
		AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj = player.GetStatic<AndroidJavaObject>("currentActivity");
		// The key passed here is the one given to UnitySetLocalNotification for the notification
		// to cancel.
		obj.Call("UnityCancelLocalNotification",key);
		}
		else
		{
			PlugInLog("UnityCancelLocalNotification called: method will be ignored in simulator");
		}
	}

	/// <summary>
	/// Returns a value indicating whether device is supported.
	/// </summary>
	/// <returns><c>true</c> if device is supported; otherwise, <c>false</c>.</returns>
	public static bool IsEnabled()
	{
		// Only the Android runtime counts as enabled. The editor and every other platform take the
		// logging branch in the callers.
		if (Application.platform == RuntimePlatform.Android)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Plugins the in log.
	/// </summary>
	/// <param name="s">S.</param>
	public static void PlugInLog(string s)
	{
		DebugPlayMode.Log("UnityPlugInLog:" + s);
	}
}
