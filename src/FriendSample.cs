/*
 * Draws a column of test buttons, each of which starts one friend-related DApiAccess coroutine
 * using the inspector fields as arguments, and holds the methods whose names are handed to
 * DApiAccess as reply targets. Three handlers build a fresh DApiAccess with the target passed to
 * its constructor. The others fetch the DApiAccess component on this GameObject, add one if
 * absent, and call SetSendMsg before starting the coroutine. Several requests share
 * FriendlistsReceiver, while the search, random-visit and status requests each name their own
 * receiver.
 */
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;

public class FriendSample : MonoBehaviour {
	public GameObject _bee = null;
	public int count = 0;
	public int _beeCount = 0;
	
	/// <summary>
	/// Player id sent as the first argument of every request made from this class.
	/// </summary>
	public int playerId = 1;
	/// <summary>
	/// Game Center id of the friend asked for in SetFriendPetition.
	/// </summary>
	public string friendGameCenterId = "playerId_1";
	public string keyword = "sample_user";
	
	/// <summary>
	/// Friend id used by the search, favorite and status requests; it stays 0 unless set in the
	/// inspector.
	/// </summary>
	public int searchFriendId = 0;
	// Use this for initialization
	void Start () 
	{

    }
		
	void OnGUI () 
	{
		// Shows _beeCount in a label near the top left; nothing in this class changes it, so it
		// shows the inspector value.
		GUI.Label (new Rect(0, 100, 100, 20), "" + _beeCount);
		
		// Buttons are 17 pixels tall and stacked 20 pixels apart, leaving a 3-pixel gap; starting
		// at y 50, the eleventh and last button sits at 50 + 10 × 20 = 250.
		int diffPosY = 20;
		int posY = 50;
		int height = 17;	

		if (GUI.Button (new Rect (10, posY, 200, height), "get friend player data")) 
		{
			GetFriendPlayer();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "SetPlayerFriendLists")) 
		{
			SetPlayerFriendLists();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "GetPlayerFriendLists")) 
		{
			GetPlayerFriendLists();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "SetFriendPetition")) 
		{
			SetFriendPetition();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "SetFriendPetitionConfirm")) 
		{
			SetFriendPetitionConfirm();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "GetReceiveGift")) 
		{
			GetReceiveGift();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "SetSendGift")) 
		{
			SetSendGift();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "GetRamdomVisitPlayerId")) 
		{
			GetRamdomVisitPlayerId();
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "FriendSearch")) 
		{
			FriendSearch();
			
			DebugPlayMode.Log ("--------------------------------------------------");
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "SetFriendFavorite")) 
		{
			SetFriendFavorite();
			
			DebugPlayMode.Log ("--------------------------------------------------");
		}
		
		posY += diffPosY;
		
		if (GUI.Button (new Rect (10, posY, 200, height), "SetFriendStatus")) 
		{
			SetFriendStatus();
			
			DebugPlayMode.Log ("--------------------------------------------------");
		}
	}
	
	void SetPlayerFriendLists () 
	{
		// Ten fixed ids, game_id_21 through game_id_30, form the list sent as this player's
		// friends.
		List<string> friendGameCenterIdLists = new List<string>();
		
		friendGameCenterIdLists.Add ("game_id_21");
		friendGameCenterIdLists.Add ("game_id_22");
		friendGameCenterIdLists.Add ("game_id_23");
		friendGameCenterIdLists.Add ("game_id_24");
		friendGameCenterIdLists.Add ("game_id_25");
		
		friendGameCenterIdLists.Add ("game_id_26");
		friendGameCenterIdLists.Add ("game_id_27");
		friendGameCenterIdLists.Add ("game_id_28");
		friendGameCenterIdLists.Add ("game_id_29");
		friendGameCenterIdLists.Add ("game_id_30");
		
		// Builds a standalone DApiAccess whose reply target is given to the constructor, instead
		// of using a component on this GameObject.
		DinosaurLib.DApiAccess apiAccess = new DinosaurLib.DApiAccess (this.gameObject, "FriendlistsReceiver");
			
		StartCoroutine (apiAccess.SetPlayerFriendLists (playerId, friendGameCenterIdLists)); 
	}
	
	void GetFriendPlayer () 
	{
		DinosaurLib.DApiAccess apiAccess = new DinosaurLib.DApiAccess (this.gameObject, "FriendlistsReceiver");
			
		StartCoroutine (apiAccess.GetPlayerStatusData (playerId, true, null));
	}
	
	void GetPlayerFriendLists () 
	{
		// Reuses a DApiAccess already attached to this GameObject and adds one only when none is
		// found, so repeated presses share one component.
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		// The shared component's reply target is set again by every handler that uses it, just
		// before its coroutine starts.
		dApiAccess.SetSendMsg (this.gameObject, "FriendlistsReceiver");
			
		StartCoroutine (dApiAccess.GetPlayerFriendLists (playerId)); 
	}
	
	void SetFriendPetition () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		dApiAccess.SetSendMsg (this.gameObject, "FriendlistsReceiver");
			
		StartCoroutine (dApiAccess.SetFriendPetition (playerId, friendGameCenterId)); 
	}
	
	void SetFriendPetitionConfirm () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		dApiAccess.SetSendMsg (this.gameObject, "FriendlistsReceiver");
			
		// Two fixed Game Center ids are confirmed as petitions in one request.
		List<string> gcIdLists = new List<string>();
		
		gcIdLists.Add ("abcd_player_test");
		gcIdLists.Add ("abc");
		
		StartCoroutine (dApiAccess.SetFriendPetitionConfirm (playerId, gcIdLists)); 
	}
	
	void GetReceiveGift () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		dApiAccess.SetSendMsg (this.gameObject, "FriendlistsReceiver");
			
		StartCoroutine (dApiAccess.GetReceiveGift (playerId)); 
	}
	
	void SetSendGift () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		dApiAccess.SetSendMsg (this.gameObject, "FriendlistsReceiver");
			
		// Sends one Jewel; the literal 6 goes ahead of playerId as the first argument.
		DinosaurLib.SendGiftKind kind = DinosaurLib.SendGiftKind.Jewel;
		int itemCount = 1;
			
		StartCoroutine (dApiAccess.SetSendGift (6, playerId, kind, itemCount));
	}
	
	void GetRamdomVisitPlayerId () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		// Names GetRamdomVisitPlayerReceiver, which reads the reply payload as RandomVisitData.
		dApiAccess.SetSendMsg (this.gameObject, "GetRamdomVisitPlayerReceiver");
			
		StartCoroutine (dApiAccess.GetRamdomVisitPlayerId (playerId, 0)); 
	}
	
	void FriendSearch () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		dApiAccess.SetSendMsg (this.gameObject, "FriendSearchReceiver");
			
		StartCoroutine (dApiAccess.FriendSearch (playerId, searchFriendId)); 
	}
	
	void SetFriendFavorite () 
	{
		DApiAccess dApiAccess = this.gameObject.GetComponent<DApiAccess>();
		
		if(dApiAccess == null)
		{
			dApiAccess = this.gameObject.AddComponent<DApiAccess>();
		}
		
		// Passes a null target and an empty method name, so no receiver in this class is named for
		// this request.
		dApiAccess.SetSendMsg (null, string.Empty);
			
		StartCoroutine (dApiAccess.SetFriendFavorite (playerId, searchFriendId, true)); 
	}
	
	void SetFriendStatus () 
	{
		// Uses the public status field, which defaults to 1, as the status sent for
		// searchFriendId.
		DinosaurLib.DApiAccess apiAccess = new DinosaurLib.DApiAccess (this.gameObject, "SetFriendStatushReceiver");
			
		StartCoroutine (apiAccess.SetFriendStatus (playerId, searchFriendId, status)); 
	}
	
	public int status = 1;
	
	void FriendSearchReceiver (DApiAccessResult p)
	{
		string errorMsg = string.Format("MFailReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(errorMsg);
		
		// The code and message are logged first in every case; the payload is then cast to
		// PlayerFriendData, and the friend's id and name are logged only when it is non-null.
		PlayerFriendData playerFriendData = (PlayerFriendData)p.apiObjData;
		
		if(playerFriendData != null)
		{
			errorMsg = string.Format("playerFriendData friendId:{0} friendName:{1}", playerFriendData.friendId, playerFriendData.friendName);
			DebugPlayMode.Log(errorMsg);
		}
	}
	
	/// <summary>
	/// Shared receiver for the friend-list, player-data, petition and gift requests; it logs only
	/// the result code and message.
	/// </summary>
	void FriendlistsReceiver (DApiAccessResult p)
	{
		string errorMsg = string.Format("MFailReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(errorMsg);
	}
	
	void GetRamdomVisitPlayerReceiver (DApiAccessResult p)
	{
		string errorMsg = string.Format("MFailReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(errorMsg);
		
		// Reads the payload as RandomVisitData and logs its uid after the code and message.
		RandomVisitData visitData = (RandomVisitData)p.apiObjData;
		
		errorMsg = string.Format("GetRamdomVisitPlayerReceiver visitPlayerid:{0}", visitData.uid);
		DebugPlayMode.Log(errorMsg);
	}
	
	void SetFriendStatushReceiver (DApiAccessResult p)
	{
		// Logs the result code together with the raw payload, formatted as a string, instead of
		// the message.
		string errorMsg = string.Format("SetFriendStatushReceiver code:{0} result:{1}", p.code, p.apiObjData);
		DebugPlayMode.Log(errorMsg);
	}
}
