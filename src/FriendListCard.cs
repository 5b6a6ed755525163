/*
 * Drives one row of the friend list: name, levels, icons and time since last login, plus gift,
 * visit and guild-invite buttons. Initalize must come first, since it stores the friend data and
 * root object every handler uses, decides whether the invite button appears, and fills the labels.
 * Presses go to the root by SendMessage, to the SocialFriendList singleton, or to the server
 * through a DApiAccess component that answers by method name. A successful gift is added to the
 * shared friendGiftSendList, which CanSendGift reads to decide whether the gift button may come
 * back on.
 */
using UnityEngine;
using System;
using System.Collections;
using DinosaurLib;
using System.Collections.Generic;

public class FriendListCard : MonoBehaviour
{
	public GameObject _rootObj;
	public UILabel _friendName;
	public UILabel _FriendLv;
	public UILabel _loginTime;
	public UILabel _leaderLv;
	public UISprite _thumbnail;
	public UISprite _charaIcon;
	public UISprite _favoriteIcon;
	public const string PREFAB_PATH = "Prefab/Social/FriendListCard";

	private PlayerFriendData _playerFriendData;

	//友達へのフリー送信ギフトの種類				
	private SendGiftKind _sendGiftKind;
	//友達へのフリー送信ギフトのモノ
	private int _sendGiftMasterId;
	//フリー送信ギフトのボタン
	public GameObject _freeGiftButtonObj;
	//訪問のボタン
	public GameObject _visitButtonObj;
	//ギルド招待のボタン
	public GameObject _inviteFriendButtonObj;

	//自分のプレイヤーID
	public int _playerID;
	//カードの持ち主のプレイヤーID
	public int _friendID;
	//自分が所属してるギルドのID  0ならなし
	public int _guildID;
	//招待のボタンが表示されているかどうか
	public bool showInvite;
	//ギルド招待できるかメッセージを表示するためのラベル
	[SerializeField] protected UILabel _alertMsg;
	//招待ボタンが表示されているときのボタンのオフセット
	private const float BUTTON_OFFSET = 99f;

	[SerializeField] private FreeGiftButton _freeGiftButton;


	// Use this for initialization
	private void Awake ()
	{
		// The invite button starts hidden and showInvite false; only Initalize can turn them on.
		this._inviteFriendButtonObj.SetActive (false);
		this.showInvite = false;
	}

	/// <summary>
	/// The invite button is shown only when every check passes. The player must be a guild leader
	/// and the guild must have fewer than 10 members: 9 passes, 10 fails. The friend must have no
	/// guild or only a petition, and the friend's level from total exp must reach masterGuildMinLv.
	/// </summary>
	public void Initalize (PlayerFriendData playerFriendData, int playerId, int playerGuildId, int playerRole, int memberCount, GameObject root)
	{
		this._playerFriendData = playerFriendData;
		this._playerID = playerId;
		this._friendID = playerFriendData.friendId;
		this._guildID = playerGuildId;
		this._rootObj = root;
		// 申請したプレイヤーがギルドに所属しているか

		bool inviteEnabled = false;
		if (playerRole == (int)DinosaurLib.GuildSettingParam.GuildRole.Leader && memberCount < 10) {
			// 招待する人にギルド未所属か申請中であるならば
			if(playerFriendData.guildId == 0 || playerFriendData.guildStatus == (int)DinosaurLib.GuildSettingParam.GuildStatus.Petition){
				if(DApiReceiverData.masterGuildMinLv <= CalcPlayerLv.CalcLv(playerFriendData.friendTotalExp)){
					this._inviteFriendButtonObj.SetActive (true);
					this.showInvite = true;
					inviteEnabled = true;
				}
			}
		}

		// When the invite button is hidden, the gift and visit buttons move right by BUTTON_OFFSET
		// into its space. The move is relative to their current position, so each such call adds
		// another 99.
		if (!inviteEnabled) {
			this._inviteFriendButtonObj.SetActive(false);
			Vector3 tmpVec;
			tmpVec = this._freeGiftButtonObj.transform.localPosition;
			this._freeGiftButtonObj.transform.localPosition = new Vector3(tmpVec.x + BUTTON_OFFSET, tmpVec.y, tmpVec.z);
			tmpVec = this._visitButtonObj.transform.localPosition;
			this._visitButtonObj.transform.localPosition = new Vector3(tmpVec.x + BUTTON_OFFSET, tmpVec.y, tmpVec.z);
		}

		SetFriendUnit();
	}

	public PlayerFriendData GetPlayerFriendData ()
	{
		return this._playerFriendData;
	}

	private void SetFriendUnit ()
	{
		// The gift button is switched off here. It comes back on only through
		// SetFreeGiftButtonActive, SetFreeGiftButton or a failed send.
		_freeGiftButton.SetButton(false);
		this._friendName.text = this._playerFriendData.friendName;

		// A dragon still in its first generation gets the Sim1St icon; any later generation gets
		// Sim2nd.
		Dinosaur.Generation topsirealage = Dinosaur.CalcGenerationFromExp(this._playerFriendData.dragonExp);
		Dinosaur.DinoStatus dinoStatus = Dinosaur.DinoStatus.Sim1St;
		if(topsirealage!=Dinosaur.Generation.GENERATION_1ST) dinoStatus = Dinosaur.DinoStatus.Sim2nd;

		this._charaIcon.spriteName = Dinosaur.DinosaurIconName(this._playerFriendData.dragonMasId,dinoStatus);

		int dragonMasterId = this._playerFriendData.dragonMasId;
		this._thumbnail.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId (dragonMasterId), Dinosaur.AttributeIconStatus.Thumbnail);
		this._FriendLv.text = string.Format ("{0}", CalcPlayerLv.CalcLv (this._playerFriendData.friendTotalExp));
		this._leaderLv.text = string.Format ("Lv{0}", Dinosaur.CalcDinosaurLv (this._playerFriendData.dragonExp));
		// Seconds between the current game time and the friend's last login.
		float lastLogin = (float)(DinoDateTime.GetDinosaurPstTime (false) - this._playerFriendData.friendLastLogin).TotalSeconds;
		int[] times = Util.DivideTime (lastLogin);
		if (this._playerFriendData.friendFavorite == 1) {
			this._favoriteIcon.enabled = true;
			// For favourites the name label is pushed right by the icon width plus 1 so the icon
			// does not cover it; like the button offset, the shift is relative.
			Vector3 nTmp = this._friendName.transform.localPosition;
			this._friendName.gameObject.transform.localPosition = new Vector3 (nTmp.x + this._favoriteIcon.width + 1, nTmp.y, nTmp.z);
		} else {
			this._favoriteIcon.enabled = false;
		}

		// Only the largest nonzero unit is shown, reading times[3] as days, times[2] as hours and
		// times[1] as minutes. With 0 days and 5 hours the label shows 5 Hours; with all three at
		// 0 it shows 0 Mins.
		int min = 0;
		string type = string.Empty;
		if (times [3] > 0) {
			min = times [3];
			type = Localization.Get ("Days");
		} else if (times [2] > 0) {
			min = times [2];
			type = Localization.Get ("Hours");
		} else {
			min = times [1];
			type = Localization.Get ("Mins");
		}
		this._loginTime.text = string.Format (Localization.Get ("SocialListDaysAgo"), min, type);
	}

	private void OnClick ()
	{
		SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_SELECT);
		// The root receives the card itself, so it can call GetPlayerFriendData on it.
		this._rootObj.SendMessage ("OnFriendCardClick", this);
	}

	private void ButtonMessageReceiver (string val)
	{
		// Presses are dropped while a dialog is busy, and unknown names are ignored.
		if (Dialog.BusyDialog ()) {
			return;
		}
		switch (val) {
		case "GiftBtn":
			SocialFriendList.instance.SetSendGiftPopup (this);
			break;
		case "VisitBtn":
			this._rootObj.SendMessage ("VisitPlayer", this._playerFriendData);
			break;
		case "InviteBtn":
			GuildInvite ();
			break;
		default:
			break;
		}
	}

	private void GuildInvite ()
	{
		this.InviteGuildRequest (this._playerID, this._friendID, this._guildID, string.Empty);
	}

	/// <summary>
	/// Resends the invite with the given message only when the answer is true; its parameters match
	/// the callback type SetYesNoDialogRequestJoinGuild hands to the dialog.
	/// </summary>
	private void CallBackGuildInvite (bool result, string message)
	{
		if (result) {
			this.InviteGuildRequest (this._playerID, this._friendID, this._guildID, message);
		}
	}

	public void SendFreeGift(SendGiftKind sendGiftKind, int masterId)
	{
		StartCoroutine(SendFreeGiftCoroutine(sendGiftKind, masterId));
	}

	/// <summary>
	/// ギルド招待
	/// </summary>
	private void InviteGuildRequest (int uid, int toUid, int guildId, string introduction)
	{
		// The loading indicator shown here is hidden again in InviteGuildRequestReceiver.
		NowLoading.SetLoadingDragon (true, true);
		// A new DApiAccess is added on every invite, unlike the gift path, which reuses one; the
		// reply arrives at the method named next.
		DinosaurLib.DApiAccess req = gameObject.AddComponent<DinosaurLib.DApiAccess> ();
		req.SetSendMsg (this.gameObject, "InviteGuildRequestReceiver");
		StartCoroutine (req.InviteGuild (uid, toUid, guildId, introduction));
	}
	
	private void InviteGuildRequestReceiver (DinosaurLib.DApiAccessResult p)
	{
		string str = string.Format ("InviteGuildRequestReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log (str);
		NowLoading.SetLoadingDragon (false, true);
		// Only RECEV_OK is inspected; any other code just hides the loading indicator. A datas
		// value outside the four listed kinds shows no alert.
		if (p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			DinosaurLib.GuildInviteRequest getDatas = (DinosaurLib.GuildInviteRequest)p.apiObjData;
			//0はりクエストは吐かれないはず
			if (getDatas.datas == (int)DinosaurLib.GuildSettingParam.InviteRequestReturnKind.OK) {
				//成功
				SocialMainGUI.GetSocialMainGUI ().AlertMsgPlay (Localization.Get ("InviteGuildAlertOK"),
				                                                Localization.Get ("InviteGuildFriendTitle"), Dialog.ICON_TYPE.ClanDefault);
			} else if (getDatas.datas == (int)DinosaurLib.GuildSettingParam.InviteRequestReturnKind.MaxMember) {
				//人数上限
				SocialMainGUI.GetSocialMainGUI ().AlertMsgPlay (Localization.Get ("InviteGuildAlertMaxMember"),
				                                                Localization.Get ("InviteGuildAlertMaxMemberTitle"), Dialog.ICON_TYPE.ClanDefault);
			} else if (getDatas.datas == (int)DinosaurLib.GuildSettingParam.InviteRequestReturnKind.Overlap) {
				//所属申請重複
				SocialMainGUI.GetSocialMainGUI ().AlertMsgPlay (Localization.Get ("InviteGuildAlertOverlap"),
				                                                Localization.Get ("InviteGuildAlertOtherTitle"), Dialog.ICON_TYPE.ClanDefault);
			} else if (getDatas.datas == (int)DinosaurLib.GuildSettingParam.InviteRequestReturnKind.Other) {
				//所属ギルドあり
				SocialMainGUI.GetSocialMainGUI ().AlertMsgPlay (Localization.Get ("InviteGuildAlertOther"),
				                                                Localization.Get ("InviteGuildAlertOtherTitle"), Dialog.ICON_TYPE.ClanDefault);
			}
		}
	}
	
	/// <summary>
	/// Opens the guild request dialog under the root at panel depth 15 on the root's layer, at
	/// local origin with identity rotation and unit scale; the callback receives the answer and the
	/// text.
	/// </summary>
	public void SetYesNoDialogRequestJoinGuild (string title, string message, System.Action<bool, string> callback = null)
	{
		GameObject dialogObj = (GameObject)Instantiate (Resources.Load ("Prefab/Guild/GuildRequestDialog"));
		dialogObj.GetComponent<UIPanel> ().depth = 15;
		dialogObj.layer = _rootObj.layer;
		dialogObj.transform.parent = _rootObj.transform;
		dialogObj.transform.localPosition = new Vector3 (0, 0, 0);
		dialogObj.transform.localRotation = Quaternion.identity;
		dialogObj.transform.localScale = Vector3.one;
		GuildRequestDialog mAlert = dialogObj.GetComponent<GuildRequestDialog> ();
		mAlert.Initalize (Dialog.ICON_TYPE.Exclamation, title, message, Dialog.Page_Kind.MAIN, callback);
	}

	private void CreateAlertDialog (Dialog.ICON_TYPE type, string title, string ward, System.Action action = null)
	{
		GameObject dialogObj = (GameObject)Instantiate (Resources.Load ("Prefab/AlertDialog/AlertBt1Dialog"));
		// The alert is parented to the root's parent, not to the root itself.
		dialogObj.transform.parent = _rootObj.transform.parent.gameObject.transform;
		dialogObj.transform.localPosition = new Vector3 (0, 0, 0);
		dialogObj.transform.localRotation = Quaternion.identity;
		dialogObj.transform.localScale = Vector3.one;
		AlertBt1Dialog mAlert = dialogObj.GetComponent<AlertBt1Dialog> ();
		mAlert.Initalize (type, title, ward, Dialog.Page_Kind.Social, action);
	}

	/// <summary>
	/// フリー送信ギフトコール
	/// </summary>
	/// <returns>The free gift coroutine.</returns>
	private IEnumerator SendFreeGiftCoroutine(SendGiftKind sendGiftKind, int masterId)
	{
		
		// Kind and master id are kept in fields because SendFreeGiftCallback reads them to record
		// the send. The button stays off while the request runs.
		_sendGiftKind = sendGiftKind;
		_sendGiftMasterId = masterId;
		_freeGiftButton.SetButton(false);
		
		ActionManager.Start();
		
		// Reuses a DApiAccess already on this object, otherwise adds one.
		var apiManager = this.gameObject.GetComponent<DinosaurLib.DApiAccess>() ?? this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		apiManager.SetSendMsg(this.gameObject, "SendFreeGiftCallback");
		yield return StartCoroutine(apiManager.SetSendGift(DApiReceiverData.playerData.playerNo, _playerFriendData.friendId, sendGiftKind, masterId));
		
		ActionManager.Finish();
		
	}
	
	private void SendFreeGiftCallback (DinosaurLib.DApiAccessResult p)
	{
		string str = string.Format ("MFailReceiver code:{0} p:{1}", p.code, p.msg);

		switch (p.code)
		{
			// On success the game time, kind and master id are written into the object taken from
			// _playerFriendData, which is then appended to friendGiftSendList. The button stays
			// off, so CanSendGift decides next time.
			case DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK :
				DateTime lastSendCalenderday = DinoDateTime.GetDinosaurPstTime(false);
				var g = _playerFriendData;
				g.giftLastSendDateTime = lastSendCalenderday;
				g.giftSendKind = (int)_sendGiftKind;
				g.giftSendMasterId = _sendGiftMasterId;
				DApiReceiverData.playerData.friendGiftSendList.Add(g);
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.SEND_A_GIFT_FOR_FRIEND);
				
				SocialFriendList.instance.CheckGiftCount();
				break;
			
			// Any other result code turns the button back on so the gift can be retried.
			default:
				_freeGiftButton.SetButton(true);
				break;
		}
		
		DebugPlayMode.Log (str);
	}
	
	/// <summary>
	/// フリー送信ギフトコール
	/// </summary>
	/// <returns>The free gift coroutine.</returns>
	private IEnumerator SendFreeGiftOld()
	{
		
		_sendGiftKind = SendGiftKind.Jewel;
		_sendGiftMasterId = 1;
		_freeGiftButton.SetButton(false);

		ActionManager.Start();
		
		var apiManager = this.gameObject.GetComponent<DinosaurLib.DApiAccess>() ?? this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		apiManager.SetSendMsg(this.gameObject, "SendFreeGiftCallback");
		yield return StartCoroutine(apiManager.SetSendGift(DApiReceiverData.playerData.playerNo, _playerFriendData.friendId, _sendGiftKind, 1));

		
		ActionManager.Finish();

	}
	
	/// <summary>
	/// Creates the list when null, then looks only at the first entry with this friend's id. The
	/// same game day gives false, a day change removes the entry and gives true, and no entry gives
	/// true. Returning right after Remove matters, because continuing the foreach over a changed
	/// list would throw.
	/// </summary>
	private bool CanSendGift()
	{
		if (DApiReceiverData.playerData.friendGiftSendList == null)
		{
			DApiReceiverData.playerData.friendGiftSendList = new List<PlayerFriendData>();
		}
		
		if (DApiReceiverData.playerData.friendGiftSendList.Count == 0) return true;
		
		DateTime currentTime = DinoDateTime.GetDinosaurPstTime(false);
		foreach(var friend in DApiReceiverData.playerData.friendGiftSendList)
		{
			if (friend != null && _playerFriendData.friendId == friend.friendId)
			{
				// 日付をまたいでいたら削除
				if (DinoDateTime.DayChange(currentTime, friend.giftLastSendDateTime) == false)
				{
					return false;
				}
				else
				{
					DApiReceiverData.playerData.friendGiftSendList.Remove(friend);
					return true;
				}
			}
		}

		return true;
	}
	
	public void SetFreeGiftButtonActive()
	{
		if (CanSendGift())
		{
			_freeGiftButton.SetButton(true);
		}
		else
		{
			_freeGiftButton.SetButton(false);
		}
	}
	
	public void SetFreeGiftButton(bool push)
	{
		_freeGiftButton.SetButton(push);
	}
}
