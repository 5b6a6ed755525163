/*
 * Draws a small debug menu that exercises the Tapjoy SDK. One button sets the user id, friend
 * count and level, and two others each send a pair of tracked events.
 */
using UnityEngine;
using TapjoyUnity;

public class LibTapjoySample : MonoBehaviour {

	public GameObject               _bee;

	public int count;

	public int _beeCount;

	public int playerlv = 1;

	void Start()
	{		
	}

	void OnGUI()
	{
		// Shows _beeCount, which nothing in this class changes.
		GUI.Label (new Rect (0, 100, 100, 20), ""+_beeCount);
		int h = 20;	//ボタン高さ
		int y = 0;	//ボタン開始Y座標
		int th = 17; //文字高さ
		int x = 10;		//ボタン開始X座標
		int wx = 200;		//ボタン幅


		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "Init"))
		{
			Tapjoy.SetUserID ("Tapsample");
			Tapjoy.SetUserFriendCount (1);
			Tapjoy.SetUserLevel (11);
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "Battle"))
		{
			// Each click sends both the win event and the lose event, each with value 1.
			Tapjoy.TrackEvent ("Battle", "Adventure", "area1", null, "win", 1);
			Tapjoy.TrackEvent ("Battle", "Adventure", "area1", null, "lose", 1);
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "Jewel"))
		{
			Tapjoy.TrackEvent ("Jewel", "consumespend", "yoidoragon_1", null, "consum", 1);
			// Same call shape as the Battle events, but the second event carries the value 2.
			Tapjoy.TrackEvent ("Jewel", "consumespend", "yoidoragon_2", null, "consum", 2);
		}


		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "Egg"))
		{
		}
	}

}
