/*
 * Tests iOS notification calls: on start it reads and logs a device id and registers for remote
 * notifications through a DApiAccess component. Two buttons then schedule or cancel a local
 * notification, and the same key field goes to both calls, linking the cancel to what was
 * scheduled.
 */
using UnityEngine;

/*
 * IOS用のSampleです
 * */
public class IosBindSample : MonoBehaviour
{
	//--------------------------------------------------------------------
	
	private int counter = 0;
	private TextMesh tm;
	
	private DinosaurLib.DApiAccess		dapi				= null;
	/// <summary>
	/// Stays empty until Start fills it from PlatformManager; OnGUI shows it at the top.
	/// </summary>
	private string						uiid				= string.Empty;
	/// <summary>
	/// Message, seconds value and key passed to UnitySetLocalNotification; only key is passed to
	/// the cancel call.
	/// </summary>
	public string msg="oreha zyaiann";
	public string key="ab123";
	public int second=10;
	
	//--------------------------------------------------------------------
	void Start()
	{	
		uiid = PlatformManager.GetUIID();
		DebugPlayMode.Log("uiid=" + uiid);
		dapi = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		dapi.SetRegisterForRemoteNotificationTypes();
	}
	
	void ApplicationCallback(string msg)
	{
		DebugPlayMode.Log ("ApplicationCallback msg=" + msg);
	}
	
	//--------------------------------------------------------------------
	void OnGUI()
	{
		// Label at y 0, then buttons at y 45 and 90, each 40 pixels tall, leaving a 5-pixel gap
		// between them.
		int y = 45;
		int yy=0;
		GUI.Label(new Rect(10,yy, 200,40), "" + uiid);
		
		yy+=y;
		
		if(GUI.Button(new Rect(10, yy, 200, 40), "UnitySetLocalNotification")) {
			UnitySetLocalNotification();
		}
		yy+=y;
		if(GUI.Button(new Rect(10, yy, 200, 40), "UnityCancelLocalNotification")) {
			UnityCancelLocalNotification();
		}
	}
	
	void UnitySetLocalNotification () 
	{
		IosBinding.UnitySetLocalNotification(msg,second,key);
	}
	
	void UnityCancelLocalNotification () 
	{
		IosBinding.UnityCancelLocalNotification(key);
	}
	
	void OnApplicationPause(bool pause)
	{
		DebugPlayMode.Log ("OnApplicationPause pause=" + pause);
	}
	void Update()
	{
		counter++;
	}
}
