/*
 * Lists incoming friend requests and handles accepting or rejecting them. Each time the object is
 * enabled it waits a few frames, enables the top anchor and rebuilds the cards; disabling it
 * destroys them. Choosing a card opens a confirm dialog and remembers the card. The confirm
 * callback sends the new status, and that reply starts a fresh friend list fetch. The fetch's
 * reply rebuilds the list, while an alert reports the accept result.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;
using System.Collections.Generic;


public class FriendRequest:MonoBehaviour
{
	
	/// <summary>
	///  定数
	/// </summary>
	private const string GRID_PATH = "TopAnchor/Scroll/ScrollView/Grid";		//　フレンド申請リストのグリッド
	private const string TOP_ANCHOR_PATH = "TopAnchor";							//　トップアンカー

	/// <summary>
	/// GUIオブジェクト
	/// </summary>
	private UIGrid _friendListsScrollGrid = null;
	private UIAnchor _topAnchor = null;
	
	private FriendRequestCard _card = null;
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake ()
	{
		// Both paths must exist under this object; a missing child makes Find return null and the
		// .gameObject access throws.
		GameObject borned = this.gameObject.transform.Find(GRID_PATH).gameObject;
		_friendListsScrollGrid = borned.GetComponent<UIGrid>();
		
		borned = this.gameObject.transform.Find(TOP_ANCHOR_PATH).gameObject;
		_topAnchor = borned.GetComponent<UIAnchor>();
	}
	
	void Start ()
	{
		
	}

	
	IEnumerator SetAnchor()
	{
		// The anchor is enabled only after two frames have passed since OnEnable, and the list is
		// built one frame later.
		yield return null;
		yield return null;
		
		// トップアンカーの位置を適正な位置に修正
		_topAnchor.enabled = true;

		yield return null;
		StartCoroutine(SetFriendLists());
	}

	
	void Update ()
	{
	}
	
	void OnEnable()
	{
		StartCoroutine(SetAnchor());
	}
	
	void OnDisable()
	{
		print("FriendRequest  OnDisable");
		DelItemObject();
	}

	IEnumerator SetFriendLists()
	{
		// The copy is taken before the view list is updated, so new entries are judged against
		// what was seen before this visit; judging after the update would mark nothing as new.
		List<int> tmpFriendRequestViewList = FriendUtil.GetFriendRequestViewListCopy();
		// 閲覧したことをクリアする
		FriendUtil.UpdateFriendRequestViewList();
		
		_friendListsScrollGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
		
		DelItemObject();
		
		if (null != DApiReceiverData.playerFriendDatas && 0 < DApiReceiverData.playerFriendDatas.Count)
		{
			int cardCount = 0;
			bool newDataFlg = false;
			for (int i = 0; i < DApiReceiverData.playerFriendDatas.Count; i++)
			{
				PlayerFriendData pf = DApiReceiverData.playerFriendDatas[i];
				
				// Only status 1 and 3 entries with a positive dragonMasId get a card; every other
				// entry is skipped.
				if (pf.status == 1 || pf.status == 3)
				{
					if (0 < pf.dragonMasId)
					{
						// Cards are created one per frame.
						yield return null;
						
						newDataFlg = false;
						
						// 新規の申請かどうかフラグ判定を作る
						if (pf.status == 3)
						{
							// Only status 3 entries can be new: those whose id was absent from the
							// earlier view list.
							newDataFlg = !FriendUtil.ExistsFriendRequestViewList(pf.id,tmpFriendRequestViewList);
						}
						
						GameObject borned = (GameObject)Instantiate(Resources.Load("Prefab/Social/FriendRequestCard"));
						borned.GetComponent<FriendRequestCard>().Initalize(pf, this.gameObject, newDataFlg);
						borned.transform.parent = _friendListsScrollGrid.gameObject.transform;
						// The name uses the index in playerFriendDatas, so skipped entries leave
						// gaps. The position uses cardCount: the third card with a cellHeight of
						// 120 sits at y -240.
						borned.name = "list" + i;
						borned.transform.localPosition = Vector3.zero + Vector3.down * _friendListsScrollGrid.cellHeight * cardCount;
						borned.transform.localScale = Vector3.one;
						borned.transform.localRotation = Quaternion.identity;
						
						cardCount++;
						if (1 == cardCount)
						{
							_friendListsScrollGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
						}
					}
				}
			}
			
		}
	}
	#region Card

	/// <summary>
	/// デリートアイテムオブジェクト
	/// </summary>
	private void DelItemObject ()
	{
		// Destroy takes effect at the end of the frame, so childCount does not shrink inside this
		// loop and every child is visited.
		for (int i = 0; i < _friendListsScrollGrid.transform.childCount; i++) {
			GameObject buf = _friendListsScrollGrid.transform.GetChild (i).gameObject;
			GameObject.Destroy (buf);
		}
	}

	public void OnFriendCard(FriendRequestCard card)
	{
		if (card.mode)
		{
			this.CreateAlert2Dialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Confirmation"), Localization.Get("SocialFriendRequestAcceptConfirmMsg"));
		}
		else
		{
			this.CreateAlert2Dialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Confirmation"), Localization.Get("SocialFriendRequestRemoveConfirmMsg"));
		}
		// CallBackOkButton acts on this stored card, which is always the most recently chosen one.
		this._card = card;
	}

	private void CallBackOkButton ()
	{
		StartCoroutine (this.SetFriendStatus (this._card));
	}

	IEnumerator SetFriendStatus(FriendRequestCard card)
	{
		NowLoading.SetLoadingDragon(true, true);
		
		//0:拒否 1:申請中 2:友達
		int status = 0;
		// mode true accepts with Friend status, and false rejects with Denial.
		if (card.mode)
		{
			status = (int)PlayerFriendStatus.Friend;
		}
		else
		{
			status = (int)PlayerFriendStatus.Denial;
		}
		
		DinosaurLib.DApiAccess cAccess = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		cAccess.SetSendMsg(this.gameObject, "FriendStatusReceiver");
		
		yield return StartCoroutine(cAccess.SetFriendStatus(AccountManager.GetStoragePlayerId(), card.GetPlayerFriendData().friendId, status));
	}
	
	void FriendStatusReceiver(DinosaurLib.DApiAccessResult p)
	{
		// apiObjData is read as an integer result code and passed on to choose the alert.
		StartCoroutine(GetFriendDateFromDinosaurAPI((int)p.apiObjData));
	}
	
	
	IEnumerator GetFriendDateFromDinosaurAPI(int status)
	{
		DinosaurLib.DApiAccess cApiAccess = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		cApiAccess.SetSendMsg(this.gameObject, "FriendListReceiver");
		yield return StartCoroutine(cApiAccess.GetPlayerFriendLists(AccountManager.GetStoragePlayerId()));
		
		// Loading stays visible until the list fetch finishes, so it covers both requests.
		NowLoading.SetLoadingDragon(false, true);
		
		// Alerts appear only for accepts. Code 2 and code 3 each report a friend limit, and any
		// other code shows the accepted message. A rejection shows no alert.
		if (_card.mode)
		{
			switch(status)
			{
				case 2 :
					// フレンド上限
					CreateAlertDialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("SocialFriendRequestFriendMySelfMax"));
					break;
					
				case 3 :
					// 相手フレンド上限
					CreateAlertDialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("SocialFriendRequestFriendMax"));
					break;
					
				default :
					CreateAlertDialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Confirmation"), Localization.Get("SocialFriendRequestAcceptedMsg"));
					break;
			}
		}
	}
	
	void FriendListReceiver(DinosaurLib.DApiAccessResult p)
	{
		// Rebuilds the cards from the fresh data and refreshes the friend count.
		StartCoroutine(SetFriendLists());
		
		SocialMainGUI.socialMainGUI.SetFriendCnt();
	}
	#endregion
	#region AlertDialog

	
	private void CreateAlert2Dialog(Dialog.ICON_TYPE type, string title, string ward)
	{
		GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt2Dialog"));
		dialogObj.transform.parent = this.gameObject.transform.parent.gameObject.transform;
		dialogObj.transform.localPosition = new Vector3(0, 0, 0);
		dialogObj.transform.localRotation = Quaternion.identity;
		dialogObj.transform.localScale = Vector3.one;
		AlertBt2Dialog mAlert = dialogObj.GetComponent<AlertBt2Dialog>();
		// This object is passed to the two-button dialog as its target.
		mAlert.Initalize(type, title, ward, Dialog.Page_Kind.BATTLE, this.gameObject);
	}
	
	private void CreateAlertDialog(Dialog.ICON_TYPE type, string title, string ward)
	{
		GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog"));
		dialogObj.transform.parent = this.gameObject.transform.parent.gameObject.transform;
		dialogObj.transform.localPosition = new Vector3(0, 0, 0);
		dialogObj.transform.localRotation = Quaternion.identity;
		dialogObj.transform.localScale = Vector3.one;
		AlertBt1Dialog mAlert = dialogObj.GetComponent<AlertBt1Dialog>();
		mAlert.Initalize(type, title, ward, Dialog.Page_Kind.MAIN);
	}
	#endregion
}
