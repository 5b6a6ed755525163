/*
 * Builds the scrolling friend list from the cached friend data each time the screen is enabled,
 * with one card for each friend whose status is 2 and who has a dinosaur. Clicking a card opens a
 * SocialFriendDetail over the list. After the cards are built, it counts today's sent gifts into
 * static counters and switches each card's free-gift button on or off. The random-visit button
 * hands control to MainGUI and destroys the social screen. A static instance points to the live
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DinosaurLib;

public class SocialFriendList : MonoBehaviour
{
	/// <summary>
	/// The anchor is enabled only two frames after Start, by SetAnchor.
	/// </summary>
	private UIAnchor	_topAnchor;
	
	private const string TOP_ANCHOR_PATH	= "TopAnchor";
	
	// 閲覧はscrollView
	private const string GRID_PATH 			= "TopAnchor/Scroll/ScrollView/Grid";
	private UIGrid 	_friendListsScrollGrid;
	
	/// <summary>
	/// Counts of gifts sent since the last day change. CheckGiftCount resets and recounts them, and
	/// each setter logs the new value.
	/// </summary>
	private static int _sendGiftJewelCount;
	private static int _sendGiftOrangeStoneCount;
	private static int _sendGiftWhiteStoneCount;
	public static int sendGiftJewelCount
	{
		get {
			return _sendGiftJewelCount;
		}
		set {
			_sendGiftJewelCount = value;				
			DebugPlayMode.Log("SendGiftJewelCount = " + _sendGiftJewelCount);
		}
	}
	public static int sendGiftOrangeStoneCount
	{
		get {
			return _sendGiftOrangeStoneCount;
		}
		set {
			_sendGiftOrangeStoneCount = value;				
			DebugPlayMode.Log("SendGiftOrangeStoneCount = " + _sendGiftOrangeStoneCount);
		}
	}
	public static int sendGiftWhiteStoneCount
	{
		get {
			return _sendGiftWhiteStoneCount;
		}
		set {
			_sendGiftWhiteStoneCount = value;				
			DebugPlayMode.Log("SendGiftWhiteStoneCount = " + _sendGiftWhiteStoneCount);
		}
	}
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no list exists.
	/// </summary>
	public static SocialFriendList instance;	
	
	private int		_playerId;
	
	void Awake()
	{
		var obj 			= this.gameObject.transform.Find( TOP_ANCHOR_PATH ).gameObject;
		_topAnchor			= obj.GetComponent<UIAnchor>();
		
						
		obj 				= this.gameObject.transform.Find( GRID_PATH ).gameObject;
		_friendListsScrollGrid	= obj.GetComponent<UIGrid>();
		
		instance = this;
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(SetAnchor());
	}
	
	/// <summary>
	/// Removes the cards so that the next OnEnable rebuilds them from fresh data.
	/// </summary>
	void OnDisable()
	{
		print("FriendRequest  OnDisable");
		DelItemObject();
	}
	
	IEnumerator SetAnchor()
	{
		yield return null;
		yield return null;
		_topAnchor.enabled = true;
	}
	
	void OnEnable()
	{
		StartCoroutine(SetFriendLists());
	}
	
	/// <summary>
	/// Runs on every enable; the scroll view is reset to its start before the old cards are
	/// cleared.
	/// </summary>
	IEnumerator SetFriendLists()
	{
		_friendListsScrollGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		
		DelItemObject();
		
		int	playerId 	= AccountManager.GetStoragePlayerId();
		int guildId		= GuildManager.GetGuildId();
		// The guild values are read once and passed to every card.
		int userRole		= GuildManager.GetUserRole(playerId);
		int memberCount	= GuildManager.GetMemberCount();
		
		Object resFriendListCard = Resources.Load("Prefab/Social/FriendListCard");
		int cardCount		= 0;
		if( DApiReceiverData.playerFriendDatas != null && 0 < DApiReceiverData.playerFriendDatas.Count )
		{
			for( int i = 0; i < DApiReceiverData.playerFriendDatas.Count; i++ )
			{
				PlayerFriendData pf	= DApiReceiverData.playerFriendDatas[i];
					
				// Only entries with status 2 and a positive dinosaur master id get a card. The
				// loop waits one frame before each card, so a long list is built over several
				// frames.
				if( pf.status == 2 && 0 < pf.dragonMasId )
				{
					yield return null;
					GameObject borned 	= (Instantiate(resFriendListCard) as GameObject);
									borned.GetComponent<FriendListCard>().Initalize(
											pf,
											playerId,
											guildId,
											userRole,
											memberCount,
											this.gameObject
											);
									borned.transform.parent			= _friendListsScrollGrid.gameObject.transform;
									// The name uses the source index i, so names can skip numbers
									// where entries were filtered out.
									borned.name						= "list" + i;
									// Cards are stacked downward by cardCount, not by i. For
									// example, with a cellHeight of 120 the third card shown sits
									// at y = -240.
									borned.transform.localPosition	= Vector3.zero + Vector3.down * _friendListsScrollGrid.cellHeight * cardCount;
									borned.transform.localScale		= Vector3.one;
									borned.transform.localRotation	= Quaternion.identity;
					cardCount++;
				}
			}
		}
		// Runs after the loop so that every card exists when its gift button is set.
		CheckGiftCount();
	}

	void DelItemObject()
	{
		// Destroy takes effect at the end of the frame, so childCount stays the same during the
		// loop and every child is reached.
		for(int i=0; i < _friendListsScrollGrid.transform.childCount; ++i)
		{	
			var obj = _friendListsScrollGrid.transform.GetChild(i).gameObject;				
			Destroy(obj);
		}
	}

	void OnFriendCardClick(FriendListCard card)
	{
		SetSocialDetail(card.GetPlayerFriendData());
	}

	/// <summary>
	/// The detail panel is placed under the list's grandparent and receives the list's parent as
	/// the root it hides. A favorite flag of 1 opens it as StYesFavorites, and any other value as
	/// StNoFavorites.
	/// </summary>
	void SetSocialDetail(PlayerFriendData frindData)
	{	
		GameObject friendRequestDetail = (GameObject)Instantiate(Resources.Load("Prefab/Social/SocialFriendDetail"));
		friendRequestDetail.transform.parent		= gameObject.transform.parent.parent;
		friendRequestDetail.transform.localPosition	= Vector3.zero;
		friendRequestDetail.transform.localRotation	= Quaternion.identity;
		friendRequestDetail.transform.localScale	= Vector3.one;

		SocialFriendDetail.FriendDetailMode mode = SocialFriendDetail.FriendDetailMode.StNoFavorites;
		if(frindData.friendFavorite == 1)
			mode = SocialFriendDetail.FriendDetailMode.StYesFavorites;

		friendRequestDetail.GetComponent<SocialFriendDetail>().Initalize(this.gameObject.transform.parent.gameObject, frindData, mode);
	}
	
	/// <summary>
	/// Only entries whose last send is not past a day change count. Kinds 0 and 1 count as jewels;
	/// kind 2 counts orange stones for master id 3 and white stones for master id 4; anything else
	/// is ignored. Every card's free-gift button is turned off only when all three counts reach 3.
	/// With 3, 3 and 2 the buttons stay active.
	/// </summary>
	public void CheckGiftCount()
	{
		System.DateTime nowDinosaurTime = DinoDateTime.GetDinosaurPstTime (false);
		sendGiftJewelCount = 0;
		sendGiftOrangeStoneCount = 0;
		sendGiftWhiteStoneCount = 0;
		foreach (PlayerFriendData playerData in DApiReceiverData.playerData.friendGiftSendList) {
			if (playerData == null)
				continue;
			if (!DinoDateTime.DayChange (nowDinosaurTime, playerData.giftLastSendDateTime)) {
				if (playerData.giftSendKind == 1 || playerData.giftSendKind == 0) {
					sendGiftJewelCount++;
				} else if (playerData.giftSendKind == 2) {
					if (playerData.giftSendMasterId == 3) {
						sendGiftOrangeStoneCount++;
					} else if (playerData.giftSendMasterId == 4) {
						sendGiftWhiteStoneCount++;
					}
				}
			}
		}
		if (sendGiftJewelCount >= 3 && sendGiftOrangeStoneCount >= 3 && sendGiftWhiteStoneCount >= 3) {
			for (int i = 0; i < _friendListsScrollGrid.transform.childCount; ++i) {	
				var obj = _friendListsScrollGrid.transform.GetChild (i).gameObject;
				FriendListCard comp = obj.GetComponent<FriendListCard> ();
				comp.SetFreeGiftButton (false);
			}
		} else {
			for (int i = 0; i < _friendListsScrollGrid.transform.childCount; ++i) {	
				var obj = _friendListsScrollGrid.transform.GetChild (i).gameObject;
				FriendListCard comp = obj.GetComponent<FriendListCard> ();
				comp.SetFreeGiftButtonActive();
			}
		}
	}
	
	public void ButtonMessageReceiver(string buttonName)
	{
		switch( buttonName )
		{
			// RandomVisit is the only button name handled here; any other name is logged.
			case "RandomVisit":
				VisitRandomPlayer ();
				break;
			default:
				DebugPlayMode.LogError("ERROR: SocialFriendList.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
				break;
		}
	}
	
	//　　"RandomVisit"
	private void VisitRandomPlayer()
	{
		((MainGUI.GetMainGUI()).gameObject.transform.parent.parent.gameObject).SetActive (true);
		// The main GUI's grandparent is reactivated before the message is sent, and then the
		// social screen, the list's grandparent, is destroyed.
		MainGUI.GetMainGUI().SendMessage ("VisitRandomPlayer");
		Destroy (this.gameObject.transform.parent.parent.gameObject);
	}

	private void VisitPlayer(PlayerFriendData friend)
	{
		((MainGUI.GetMainGUI()).gameObject.transform.parent.parent.gameObject).SetActive (true);
		// Works like VisitRandomPlayer, but passes the friend's id to VisitFriendPlayer.
		MainGUI.GetMainGUI ().SendMessage ("VisitFriendPlayer",friend.friendId);
		Destroy (this.gameObject.transform.parent.parent.gameObject);
	}
	
	public void SetSendGiftPopup( FriendListCard card ) {
		// The dialog is marked busy before the popup is created, and the popup's panel is put on a
		// fixed explicit render queue.
		Dialog.SetBusy(true);
		GameObject go 	= (GameObject)Instantiate(Resources.Load("Prefab/Social/SendGiftPopup"));
		Dialog.SetDialogPostion(go, this.gameObject.transform);	
		UIPanel panel = go.GetComponent<UIPanel>();
		panel.renderQueue 		= UIPanel.RenderQueue.Explicit;
		panel.startingRenderQueue 				= 4500 + 0;				//sortingOrder="4500"
		go.GetComponent<SendGiftPopup>().Initialize( card );
	}
}
