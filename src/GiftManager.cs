/*
 * Fetches gifts from the server and hands them to the main GUI one at a time. CheckGiftNow starts
 * CheckGift, which stamps the date in PlayerPrefs and calls the gift API. CheckGiftCallback then
 * sorts the response: friend gold gifts go to a static list and all others onto a static stack.
 * NotificationMainGUI pops one stacked gift per call and opens the dialog for its kind, or applies
 * an event prize directly and reports it complete through SendGiftListNow. Start must run before
 * the static helpers, since it sets the instance and creates both collections.
 */
using DinosaurLib;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GiftManager : MonoBehaviour
{
	/// <summary>
	/// Set in Start rather than Awake, so giftManager and GetGiftManager return null until Start
	/// has run.
	/// </summary>
	private static GiftManager _giftManager = null;
	public static GiftManager giftManager
	{
		get
		{
			return GiftManager._giftManager;
		}
	}


	//あげれるギフトの上限
	public const int GIFT_JEWEL_LIMIT_PER_DAY = 3;


	public const int GIFT_ORANGE_STONE_LIMIT_PER_DAY = 3;
	public const int GIFT_WHITE_STONE_LIMIT_PER_DAY = 3;



	//送っていいギフトのリスト
	public const int SEND_JEWEL_MASTER_ID = 1; //ジュエル

	public const int SEND_STONE_MASTER_ID_3 = 3; //鉱石３
	public const int SEND_STONE_MASTER_ID_4 = 4; //鉱石４


	public GiftManager()
	{
	}


	public static GiftManager GetGiftManager()
	{
		return GiftManager.giftManager;
	}

	
	/**********************************/
	/***                              ***/
	/***   変数定義                   ***/
	/***                              ***/
	/**********************************/
	//PlayerPrefsに保存するキー
	private const string GIFT_KEY = "GIFTCHECKTIME";

	//デバッグメニューから消せる
	[SerializeField]
	private bool DeleteCheckTime = false;

	//チェック時間を初期化した
	private static bool _isCheckTimeInitialized = false;
	/// <summary>
	/// Becomes true once InitGiftCheckTime has found or written the stored date; until then
	/// isGiftCheckedToday returns true.
	/// </summary>
	public static bool isCheckTimeInitialized
	{ 
		get{ return _isCheckTimeInitialized; } 
	}
	

	/// <summary>
	/// Holds gifts waiting to be shown by NotificationMainGUI, last in, first out. If one response
	/// delivers gift A and then gift B, B pops first.
	/// </summary>
	private static Stack<GiftReceiveData> _giftStack = null;
	/// <summary>
	/// Holds only gifts that IsFriendGift accepts. It is rebuilt on every successful check and
	/// handed out as the live list by GetGiftList.
	/// </summary>
	private static List<GiftReceiveData> _giftList = null;


	/**********************************/
	/***                              ***/
	/***   機能メソッド                ***/
	/***                              ***/
	/**********************************/
	void Start()
	{
			// Pop, CheckGiftNow and the list helpers depend on the collections created here.
			GiftManager._giftManager = this;
			_giftStack = new Stack<GiftReceiveData> ();			
			_giftList = new List<GiftReceiveData> ();

			//デバッグメニューで機能
			if(DeleteCheckTime) 
			{
				// Removing the stored date makes InitGiftCheckTime write a fresh one.
				PlayerPrefs.DeleteKey(GIFT_KEY);		
			} else {
				DebugPlayMode.Log("Not Delete!");
			}

			StartCoroutine(InitGiftCheckTime());
	}


	//通知状態をチェック
	public static bool NotificationCheck()
	{
		// Reading the flag also clears it, so a stored 1 gives true once and then false until it
		// is set again.
		if(PlayerPrefs.GetInt("NOTIFICATION_ENABLED", 0) == 1) 
		{
			PlayerPrefs.SetInt("NOTIFICATION_ENABLED", 0);			
			return true;
		}
		return false;
	}
	
	//最初の日付を登録
	IEnumerator InitGiftCheckTime()
	{
		// The date is written only when the key is missing. The coroutine waits each frame until
		// DinoDateTime.getFlag is true before it reads the time.
		if(PlayerPrefs.HasKey(GIFT_KEY) == false) 
		{
			while(DinoDateTime.getFlag == false)
			{
				yield return 0;
			}

			//初めて保存
			DateTime dt = DinoDateTime.GetDinosaurPstTime();	
			
			string log_line = string.Format("INIT GIFT_KEY = {0}", dt.ToLongDateString());
			DebugPlayMode.Log(log_line);
			// Stored as a long date string, which isGiftCheckedToday parses back with
			// DateTime.Parse.
			PlayerPrefs.SetString(GIFT_KEY, dt.ToLongDateString());
			_isCheckTimeInitialized = true;
		}
		else 
		{
			_isCheckTimeInitialized = true;
		}
	}


	
	
	
	private static bool _CHECKING_GIFT_NOW = false;
	public static bool CHECKING_GIFT_NOW
	{
		get
		{
			return _CHECKING_GIFT_NOW;
		}
	}




	//その日最初ならtrue そうじゃないならfalse
	public static bool isGiftCheckedToday
	{
		get
		{			
			//日付が初期化されていない
			if(!isCheckTimeInitialized)
			{
				return true;
			}
			
			
			string str = PlayerPrefs.GetString(GIFT_KEY);
			
			try 
			{
				DateTime past_dt = DateTime.Parse(str);	
				
				
				DebugPlayMode.Log("Past Time = " + str);
				
				DateTime now_dt = DinoDateTime.GetDinosaurPstTime();	
				
				// The result is the negation of DinoDateTime.DayChange between the current time
				// and the stored date.
				return !(DinoDateTime.DayChange(now_dt, past_dt));
			}
			catch( Exception ex )
			{
				// When the stored text cannot be parsed, the current date is written over it and
				// true is returned.
				DebugPlayMode.LogError(ex.ToString());
				DateTime dt = DinoDateTime.GetDinosaurPstTime();	
				PlayerPrefs.SetString(GIFT_KEY, dt.ToLongDateString());
				return true;
			}
		}
	}
	
	/// <summary>
	/// While this is true, CheckGiftNow starts nothing.
	/// </summary>
	private bool _giftCheckNo = false;
	public void GiftCheckNo(bool b)
	{
		this._giftCheckNo = b;
	}
	
	
	public void CheckGiftNow ()
	{
		if(!_giftCheckNo)
		{
			// A fetch starts only when no gift is waiting and no fetch is running, so stacked
			// gifts are popped before the stack is refilled. The flag is set synchronously at the
			// start of CheckGift.
			if(_giftStack.Count == 0 && !_CHECKING_GIFT_NOW)
			{		
				StartCoroutine(CheckGift());
			}
		}
	}

	
	private IEnumerator CheckGift()
	{

		// Cleared again only in CheckGiftCallback, on both success and failure.
		_CHECKING_GIFT_NOW = true;
		
		while (_giftStack == null) {
						yield return 0;
		}
		
		while (_giftList == null) {
						yield return 0;
		}

		

		//とりあえず現在時刻登録
		DateTime dt = DinoDateTime.GetDinosaurPstTime();	
		// The check date is written before the request, whatever the request's result.
		PlayerPrefs.SetString(GIFT_KEY, dt.ToLongDateString());

		
		
		// One DApiAccess is added on first use and kept. It is registered with the method name
		// CheckGiftCallback, so that string and the method below must stay in step.
		if (_actCheckGift == null) {
			_actCheckGift = gameObject.AddComponent<DApiAccess> ();
			_actCheckGift.SetSendMsg(gameObject, "CheckGiftCallback");
		}

		yield return StartCoroutine (_actCheckGift.GetReceiveGift(AccountManager.GetStoragePlayerId()));
	


		#region レスポンス

		yield break;
		
		#endregion
	}
	
	
	void notificationReceivedEvent(Dictionary<string, object> dict)
	{
		DebugPlayMode.Log("notificationReceivedEvent");
		giftManager.CheckGiftNow();
	}
	
	
	void CheckGiftCallback(DApiAccessResult p)
	{
		DebugPlayMode.Log (string.Format("CheckGiftCallback code:{0} p:{1}", p.code, p.msg));
		switch(p.code)
		{
		// The list is cleared on each successful response, but gifts already on the stack stay
		// there.
		case DApiAccessResult.EnumResult.RECEV_OK:

			//ギフトリストの整理のためにクリア
			_giftList.Clear();


			if(DApiReceiverData.giftReceiveDatas != null && 1 <= DApiReceiverData.giftReceiveDatas.Count) 
			{

				foreach(GiftReceiveData datas in DApiReceiverData.giftReceiveDatas)
				{
					if(!IsFriendGift((datas)))
					{
						_giftStack.Push(datas);
					}
					else 
					{							
						_giftList.Add(datas);
					}
				}
				

			}
			
			_CHECKING_GIFT_NOW = false;
			break;
		// On failure the stack and list stay as they were, and the shared database error alert is
		// shown.
		default:
			
			_CHECKING_GIFT_NOW = false;

			PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
			TipsGUI.dbError = true;

			AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
			break;
		}
	}
	
	public static GiftReceiveData Pop()
	{
		// Returns null when nothing is stacked.
		if(_giftStack.Count != 0) 
		{
			GiftReceiveData info = _giftStack.Pop();
			return info;
		}
		return null;
	}
	
	public static bool NotificationMainGUI()
	{
		// Nothing is popped until the map has finished loading, so gifts wait on the stack.
		if(StageDirectorWithServer.makeMapObjectLoadEnd) // if the map is loaded
		{
			var giftRecieveData = Pop();
			if(giftRecieveData != null)
			{
				if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_FriendGive)
				{
					MainGUI.GetMainGUI().SetGiftDialog(giftRecieveData);
					Debug.Log("gift from friend!");
				}
				else if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_Prize && giftRecieveData.acqEgg > 0)
				{
                        // A Prize with an egg gets the dragon dialog. A Prize without an egg falls
                        // through to the next branch, along with Coop_Bonus.
                        MainGUI.GetMainGUI().SetLeaguePrizeDragonDialog(giftRecieveData);
				} 
				else if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_Prize || giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_Coop_Bonus)
				{
					MainGUI.GetMainGUI().SetLeaguePrizeDialog(giftRecieveData);
				}
					else if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_Event_Prize)
				{
					// Event prizes open no dialog. Coins, food, jewels, experience, an egg, stones
					// and attribute foods are added to local player data, and then the gift is
					// reported complete.
					DApiReceiverData.playerData.statusInfo.coins += giftRecieveData.acqCoin;
					DApiReceiverData.playerData.statusInfo.foods += giftRecieveData.acqFood;
					DApiReceiverData.playerData.statusInfo.jewels += giftRecieveData.acqJewel;
					DApiReceiverData.playerData.totalExp += giftRecieveData.acqExp;
					//卵の獲得
					if(giftRecieveData.acqEgg > 0)
					{
						if(DApiReceiverData.playerData.havingStorageEggs == null) DApiReceiverData.playerData.havingStorageEggs = new List<int>();
						DApiReceiverData.playerData.havingStorageEggs.Add(giftRecieveData.acqEgg);
					}
					EffectMeasureManager.AddJewelAddData(0, EffectMeasureManager.JewelAddKind.StaffGet, giftRecieveData.acqJewel);
					
					AddStoneGift(giftRecieveData.acqStones);
					AddAttributeFood(giftRecieveData.acqAttributeFoods);

					// The callback is set before the send so that SendGiftListCallback can pass
					// the server result to it.
					GetGiftManager().SetSendGiftListCallBack(GetGiftManager().CallBackSendGiftListNow);
					GetGiftManager().SendGiftListNow(giftRecieveData.giftId);
				}
				else if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_InviteFriendReward )	//友達を紹介したら紹介者にプレゼント
				{
					MainGUI.GetMainGUI().SetInviteFriendRewardDialog(giftRecieveData,1);
				}
				else if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_InviteFriendReward2 )  //紹介されたら被紹介者へプレゼント
				{
					MainGUI.GetMainGUI().SetInviteFriendRewardDialog(giftRecieveData,2);
				}
				else if(giftRecieveData.kind == (int)GiftReceiveData.EnumKind.Kind_Guild_Prize)
				{
					// A guild prize with a nonzero egg gets the dragon dialog; any other guild
					// prize gets the guild league dialog.
					if(giftRecieveData.acqEgg!=0)
						MainGUI.GetMainGUI().SetGuildPrizeDragonDialog(giftRecieveData);
					else
						MainGUI.GetMainGUI().SetGuildLeaguePrizeDialog(giftRecieveData);
				}
				else
				{
					// The popped gift is not pushed back, so an unmatched kind leaves the stack.
					return false;
				}

				return true;
			}
		}

		return false;
	}
	
	
	public void CallBackSendGiftListNow(bool b)
	{
		// Player data is sent only when completion succeeded and no tutorial is running. The
		// callback is cleared in either case.
		if( b == true && !TutorialController.InTutorialNow() )
		{
			AccountManager.SendPlayerData();
		}
		
		GetGiftManager().DeleteSendGiftListCallBack();
	}
	
	System.Action<bool> _callBack = null;
	public void SetSendGiftListCallBack(System.Action<bool> callBack)
	{
		this._callBack = callBack;
	}
	
	public void DeleteSendGiftListCallBack()
	{
		this._callBack = null;
	}
	
	
	public void SendGiftListNow(int giftId)
	{
		// Removes the first list entry with this giftId, if there is one. Completion is reported
		// to the server even when nothing matched.
		int  removeIndex = -1;
		for (int i = 0; i < _giftList.Count; i++) 
		{
			GiftReceiveData data = _giftList [i];
			
			if (data.giftId == giftId) {
				removeIndex = i;
				break;
			}
		}
		
		if (removeIndex >= 0) {
			_giftList.RemoveAt (removeIndex);
		}
		
		
		
		
		StartCoroutine(SendGiftList(giftId));
	}
	
	private IEnumerator SendGiftList(int giftId)
	{
		
		// A separate DApiAccess from the check one, registered with the method name
		// SendGiftListCallback.
		if (_actSendGift == null) {
			_actSendGift = gameObject.AddComponent<DApiAccess> ();
			_actSendGift.SetSendMsg(gameObject, "SendGiftListCallback");
		}
		
		yield return StartCoroutine (_actSendGift.SetCompleteGift (DApiReceiverData.playerData.playerNo, giftId));
#region レスポンス
		
		yield break;
		
#endregion
	}
	
	
	void SendGiftListCallback(DApiAccessResult p)
	{
		
		DebugPlayMode.Log (string.Format("SendGiftListCallback code:{0} p:{1}", p.code, p.msg));
		switch(p.code)
		{
		// The stored callback receives true on success and false on failure; failure also shows
		// the database error alert.
		case DApiAccessResult.EnumResult.RECEV_OK:
			if(_callBack != null)
			{
				this._callBack(true);
			}
			break;
		default:
			if(_callBack != null)
			{
				this._callBack(false);
			}

			PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
			TipsGUI.dbError = true;

			AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
			break;
		}
	}
	
	
	/**********************************/
	/***                              ***/
	/***   変数定義                   ***/
	/***                              ***/
	/**********************************/
	
	//Web Api
	DApiAccess _actCheckGift = null;
	
	DApiAccess _actSendGift = null;
	
	
	
	
	
	public static List<GiftReceiveData> GetGiftList()
	{
		return _giftList;
	}
	
	
	public static bool ExistsGiftList()
	{
		if(_giftList == null)
		{
			return false;
		}
		
		// Returns false when the list is missing or empty.
		if(_giftList.Count <= 0)
		{
			return false;
		}
		
		return true;
	}
	
	public static bool ExistsActiveGiftList()
	{
		if(!ExistsGiftList())
		{
			return false;
		}
		
		bool b = false;
		
		// Stops at the first gift still inside its receive window.
		for(int i = 0; i < _giftList.Count; i++)
		{
			if(CheckGiftReceiveLimitDays(_giftList[i].giftSendTime))
			{
				b = true;
				break;
			}
		}

		return b;
	}

	public static bool CheckGiftReceiveLimitDays(DateTime giftSendTime)
	{
		DateTime now_dt = DinoDateTime.GetDinosaurPstTime();

		// A gift stays receivable for giftReceiveLimitTime seconds after it was sent. Sent at
		// 10:00 with a limit of 3600, it is valid until 11:00; at exactly 11:00 the remainder is 0
		// and the result is false.
		DateTime limitTime = giftSendTime.AddSeconds(DApiReceiverData.giftReceiveLimitTime);

		float sub = (float)(limitTime - now_dt).TotalSeconds;
		
		return (sub <= 0) ? false : true;
	}



	//友達から送られたかチェック
	public static bool IsFriendGift(GiftReceiveData data)
	{
		// Both conditions must hold, so a FriendGive gift with any other attribute goes to the
		// stack.
		if(data.kind == (int)GiftReceiveData.EnumKind.Kind_FriendGive && data.attribute == (int)GiftReceiveData.EnumAttribute.Attribute_Gold ) 
		{
			return true;
		}
		
		return false;
	}

	public static void AddStoneGift(int stoneId, int count)
	{
		// Adds count to the first stone detail whose mStoneID matches, searching stone groups in
		// order and stopping at the first hit. An unknown id changes nothing.
		if( DApiReceiverData.playerData.stoneData != null && 0 < DApiReceiverData.playerData.stoneData.Length )
		{
			bool end = false;
			
			for( int i = 0; i < DApiReceiverData.playerData.stoneData.Length; i++)
			{
				StoneDetailData[] stone_detail = DApiReceiverData.playerData.stoneData[i].stoneDetail;
				
				if(stone_detail != null && 0 < stone_detail.Length)
				{
					for(int j = 0; j < stone_detail.Length; j++)
					{
						if( stoneId == stone_detail[j].mStoneID)
						{
							stone_detail[j].count += count;
							end = true;
							break;
						}
					}
				}
				
				if(end)
				{
					break;
				}	
			}
		}
	}
	
	public static void AddStoneGift(GiftStoneData[] acqStones)
	{
		if( acqStones != null ){
			for( int j = 0; j < acqStones.Length; j++)
			{
				AddStoneGift(acqStones[j].stoneId, acqStones[j].count);
			}
		}
	}
	public static void AddAttributeFood(GiftAttributeFoodData[] acqAttributeFoods)
	{
		if( acqAttributeFoods != null ){
			for( int j = 0; j < acqAttributeFoods.Length; j++)
			{
				// attributeFoodId is 1-based: id 1 updates attributeFoods[0].
				DApiReceiverData.playerData.attributeFoods[(acqAttributeFoods[j].attributeFoodId)-1] += acqAttributeFoods[j].count;
			}
		}
	}
	
	
}
