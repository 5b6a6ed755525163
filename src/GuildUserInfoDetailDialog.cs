/*
 * Shows a guild member's profile dialog and lets a leader or sub-leader promote, demote or kick
 * that member. Initalize records the viewer's and viewed user's ids, hides the role buttons and
 * battle slots, and starts the detail request. SetUserInfoDetail receives the reply, fills the
 * labels through SetInfoText and then shows the buttons the two roles allow. Each role change goes
 * through a yes/no dialog, a server request and a result callback that share _promotionType and
 * _showUserRole with the button logic. Title effects are spawned into effectList and destroyed
 * when the dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public class GuildUserInfoDetailDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Guild/GuildUserInfoDetailDialog";

	// 名前
	[SerializeField] private UILabel _nickName;
	// プレイヤーレベル
	[SerializeField] private UILabel _userLevel;
	// 総トロフィー
	[SerializeField] private UILabel _trophy;
	// 役職
	[SerializeField] private UILabel _trophyPlayer;
	// ギルド名
	[SerializeField] private UILabel _guildName;
	// バトル編成ドラゴンの平均レア度
	[SerializeField] private UILabel _averageRare;
	// お気に入りモンスターフレーム
	[SerializeField] private UISprite _charaFrame;
	// お気に入りモンスターアイコン
	[SerializeField] private UISprite _charaIcon;
	// ギルドマーク
	[SerializeField] private UISprite _markIcon;
	/// <summary>
	/// Shown only when the user has a previous top-player ranking above zero, and hidden otherwise
	/// together with _topPlayerTitle.
	/// </summary>
	[SerializeField] private UISprite _titleMark;
	// リーグアイコン
	[SerializeField] private UISprite _currentLeagueIcon;
	[SerializeField] private UISprite _previousLeagueIcon;
	[SerializeField] private UILabel _topPlayerTitle;
	// 今クールの順位
	[SerializeField] private UILabel _currentRankTitle;
	/// <summary>
	/// Moved one frame after loading so that it sits 4 units to the right of _currentRankTitle.
	/// </summary>
	[SerializeField] private UILabel _currentRankValue;
	// 累積トロフィー数
	[SerializeField] private UILabel _currentTrophiesValue;
	// 前クールの順位
	[SerializeField] private UILabel _previousRankTitle;
	[SerializeField] private UILabel _previousRankValue;
	// 前クールのトロフィー
	[SerializeField] private UILabel _previousTrophiesValue;
	// 総バトル勝利数
	[SerializeField] private UILabel _totalWinCount;
	// 総獲得トロフィー数
	[SerializeField] private UILabel _maxTotalPoint;
	// 最高リーグ到達
	[SerializeField] private UILabel _maxLeagueName;
	// 所有ドラゴン数
	[SerializeField] private UILabel _dragonNum;
	// お気に入りドラゴン名
	[SerializeField] private UILabel _dragonFav;
	// ランキング
	[SerializeField] private UILabel _ranking;
	// バトル編成ドラゴンのLvラベル
	[SerializeField] private UILabel[] _charaLvs;
	// バトル編成ドラゴンのフレーム
	[SerializeField] private UISprite[] _charaFrames;
	// バトル編成ドラゴンのアイコン
	[SerializeField] private UISprite[] _charaIcons;
	// バトル編成ドラゴンのランク
	[SerializeField] private UISprite[] _charaStars;
	// 招待ボタン
	[SerializeField] private GameObject _buttonInvite;
	// 昇格ボタン
	[SerializeField] private GameObject _buttonPromote;
	// 降格ボタン
	[SerializeField] private GameObject _buttonDemote;
	// 追放ボタン
	[SerializeField] private GameObject _buttonKick;
	/// <summary>
	/// Hidden while the detail request is pending and shown once the data has been applied.
	/// </summary>
	[SerializeField] private GameObject _managerGuildInfo;
	// タイトルパネル
	[SerializeField]
	private UIPanel _titlePanel;
	// エフェクトプレファブの親オブジェクト
	[SerializeField]
	private GameObject _effectRoot;

	// リーグアイコンスプライト名称
	public const string BELONG_LEAGUE_SPRITE_NAME = "Icon_Clan_Clan_LeagueIcon{0}";
	// マークアイコンスプライト名称
	public const string MARK_ICON_SPRITE_NAME = "Icon_Clan_Clan_Badge{0:000}";
	// ドラゴンのレアリティアイコンスプライト名称
	public const string DRAGON_RARITY_SPRITE_NAME = "Icon_Guild_Dlg_Rarity{0}";
	// 称号アイコンスプライト名称
	public const string ICON_CLAN_PRF_TITLE_SPRITE_NAME = "Icon_Clan_Prf_TitlePlayer{0}";
	// リーグアイコンスプライト名称
	public const string ICON_CLAN_PRF_LEAGUE_SPRITE_NAME = "Icon_Clan_Prf_LeagueIcon{0}";

	/// <summary>
	/// The screen that opened this dialog, compared with GuildSettingParam.GuildViewType values;
	/// buttons appear only for Chat and Info, and it decides which parent view is refreshed after a
	/// change.
	/// </summary>
	private int _screenChoosean;
	private bool _isJoinGuild;
	private int _guildId;
	private int _playerId;
	/// <summary>
	/// The viewer's role in the shown guild, left at 0 when the viewer is not a member of it.
	/// </summary>
	private int _playerRole;
	private int _showUserId;
	private int _showUserGuildId;
	/// <summary>
	/// Role of the viewed user, taken from the server reply and then updated locally after a
	/// promotion or demotion, so the buttons can be recomputed without a new request.
	/// </summary>
	private int _showUserRole;
	private string _showUserName;

	/// <summary>
	/// Set in a confirm callback before the request is sent and read again in
	/// SendPromotionRequestCallBack to tell which kind of change the reply belongs to.
	/// </summary>
	private int _promotionType;

	// エフェクトのプレファブパス
	private const string EFFECT_TITLE_BACK_PB_PATH = "Prefab/Guild/Effect/Eff_TitleBack{0}";
	private const string EFFECT_TITLE_TOP_PB_PATH = "Prefab/Guild/Effect/Eff_TitleTop{0}";
	// エフェクトの描画優先度（パネルの描画優先度に足す）
	private const int EFFECT_TITLE_BACK_RENDERQ_OFFSET = -3;
	private const int EFFECT_TITLE_TOP_RENDERQ_OFFSET = 3;

	private GameObject _root;// root
	private const string NO_DATA_STRING = "-";

	/// <summary>
	/// Created once and reused for every detail request, while the other requests add a fresh
	/// DApiAccess component each time.
	/// </summary>
	private DApiAccess daDetailInfo;

	/// <summary>
	/// Holds the effect instances created by CreateEffect so that CloseDialog can destroy them.
	/// </summary>
	private List<GameObject> effectList = new List<GameObject>();

	// 呼び出し元
	public void Initalize(GameObject root, Dialog.Page_Kind kind, int showUserId, int guildId, int screenChoosean, bool isJoinGuild)
	{
		SetAnchorCamera(kind, null, false);

		_playerId = DApiReceiverData.playerData.playerNo;
		this._playerRole = 0;
		// The role lookup runs only when the viewer belongs to guildId, so viewing another guild's
		// member leaves the role at 0 and no management button appears.
		if(GuildManager.CheckUserGuild(guildId, _playerId))
		{
			this._playerRole = GuildManager.GetUserRole(_playerId);
		}
		this._root = root;
		this._showUserId = showUserId;
		this._guildId = guildId;
		_screenChoosean = screenChoosean;
		_isJoinGuild = isJoinGuild;
		// ユーザー情報取得通信完了待ちの初期化
		CheckActivyForWaitingLoadData(false);
		GetGuildUserInfoDetail(showUserId,guildId);
	}

	// ボタンアクション登録メソッド
	public void ButtonMessageReceiver(string val)
	{
		// While BusyDialog reports true, every button press is dropped.
		if(BusyDialog())
		{
			return;
		}
		// The strings are the button names the UI sends; an unknown name does nothing.
		switch(val)
		{
		case "PromoteBtn":
			SendPromotion();
			break;
		case "DemoteBtn":
			SendRelegation();
			break;
		case "KickBtn":
			SendKick();
			break;
		case "InviteBtn":
			GuildInvite();
			break;
		case "Close":
			CloseDialog ();
			break;
		}
	}

	//昇格リクエスト通信
	public void SendPromotion ()
	{
		// rankRole only fills the confirmation text; the request itself sends just the promotion
		// type.
		int rankRole = GuildManager.GetPromoteRole (_showUserRole);
		string roleName = GuildManager.GetRoleName (rankRole);
		GuildRoom.GetGUI ().SetYesNoDialog (Dialog.ICON_TYPE.ClanPromoteQuestion, Localization.Get ("TitleRolePromotionMemberReceive"), string.Format (Localization.Get ("GuildPromoteQuestion"), _showUserName, roleName), SendPromotionCallBack);
	}

	private void SendPromotionCallBack (bool result)
	{
		if (result) {
			// Must be set before SendPromotionRequest, because the reply handler reads it to pick
			// the timeline message and the local role update.
			this._promotionType = (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_PROMOTION;
			SendPromotionRequest ();
		}
	}
	//降格リクエスト通信
	public void SendRelegation ()
	{
		int rankRole = GuildManager.GetDemoteRole (_showUserRole);
		string roleName = GuildManager.GetRoleName (rankRole);
		GuildRoom.GetGUI ().SetYesNoDialog (Dialog.ICON_TYPE.ClanDemoteQuestion, Localization.Get ("TitleRoleRelegationMemberReceive"), string.Format (Localization.Get ("GuildDemoteQuestion"), _showUserName, roleName), CallBackSendRelegation);
	}

	private void CallBackSendRelegation (bool result)
	{
		if (result) {
			this._promotionType = (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_RELEGATION;
			SendPromotionRequest ();
		}
	}

	private void SendPromotionRequest ()
	{
		// The string given to SetSendMsg names the method on this object that receives the result,
		// so renaming SendPromotionRequestCallBack means changing this string too.
		DApiAccess daPromotion = this.gameObject.AddComponent<DApiAccess> ();
		daPromotion.SetSendMsg (gameObject, "SendPromotionRequestCallBack");
		StartCoroutine (daPromotion.getGuildPromotionRequest (_showUserId, _playerId, _guildId, _promotionType));
	}

	private void SendPromotionRequestCallBack (DApiAccessResult p)
	{
		string log = string.Format ("SendPromotionRequestCallBack code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log (log);
		if (p.code == DApiAccessResult.EnumResult.RECEV_OK) {
			GuildPromotionRequest data = (GuildPromotionRequest)p.apiObjData;
			// Only an approved result changes anything; any other result from a successful call
			// leaves the dialog as it is.
			if (data.result == (int)GuildSettingParam.PromotionRequestReturnKind.ApprovalOK ) {// ギルド結果。1：承認完了
				if (this._promotionType == (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_PROMOTION) {
					ChatManager.GetChatManager ().SendEventMessage ((int)GuildSettingParam.TimeLineType.PetitionPromotion, data.targetName, DApiReceiverData.playerData.playerName);
					// When the leader promotes a sub-leader, leadership passes over, so a second
					// timeline event records the viewer's own relegation, with the viewer's name
					// as both target and actor.
					if (this._playerRole == (int)GuildSettingParam.GuildRole.Leader && this._showUserRole == (int)GuildSettingParam.GuildRole.SubLeader) {
						ChatManager.GetChatManager ().SendEventMessage ((int)GuildSettingParam.TimeLineType.PetitionRelegation, DApiReceiverData.playerData.playerName, DApiReceiverData.playerData.playerName);
					}
				} else if (this._promotionType == (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_RELEGATION) {
					ChatManager.GetChatManager ().SendEventMessage ((int)GuildSettingParam.TimeLineType.PetitionRelegation, data.targetName, DApiReceiverData.playerData.playerName);
				}
				// Roles are updated locally and the buttons recomputed instead of fetching the
				// profile again.
				UpdateGuildPromotionRequest (_promotionType);
			}

		} else {
			// On a failed call, an error dialog matching the attempted change is shown.
			if (this._promotionType == (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_PROMOTION) {
				GuildRoom.GetGUI ().SetOKDialog (Dialog.ICON_TYPE.ClanDefault, Localization.Get ("TitleRolePromotionMemberReceive"), Localization.Get ("TitleGuildRolePromotionMemberErrorReceive"));
			} else if (this._promotionType == (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_RELEGATION) {
				GuildRoom.GetGUI ().SetOKDialog (Dialog.ICON_TYPE.ClanDefault, Localization.Get ("TitleRoleRelegationMemberReceive"), Localization.Get ("TitleRoleRelegationMemberErrorReceive"));
			}
		}

	}

	// 追放リクエスト通信
	public void SendKick ()
	{
		GuildRoom.GetGUI ().SetYesNoDialog (Dialog.ICON_TYPE.ClanExclamation, Localization.Get ("TitleGuildKickMember"), string.Format (Localization.Get ("GuildKickQuestion"), _showUserName), SendKickCallBack);
	}

	private void SendKickCallBack (bool result)
	{
		if (result) {
			SendKickRequest ();
		}
	}

	private void SendKickRequest ()
	{
		DApiAccess daKick = this.gameObject.AddComponent<DApiAccess> ();
		daKick.SetSendMsg (gameObject, "SendKickRequestCallBack");
		StartCoroutine (daKick.getGuildKickRequest (_showUserId, _playerId, _guildId));
	}

	private void SendKickRequestCallBack (DApiAccessResult p)
	{
		string log = string.Format ("SendKickRequestCallBack code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log (log);
		if (p.code == DApiAccessResult.EnumResult.RECEV_OK) {
			GuildKickRequest data = (GuildKickRequest)p.apiObjData;
			if (data.result == (int)GuildSettingParam.KickRequestReturnKind.ApprovalOK ) {//ギルド結果。1：承認完了
				// The kicked user's id is passed as an extra argument to the timeline event.
				ChatManager.GetChatManager ().SendEventMessage ((int)GuildSettingParam.TimeLineType.Kick, data.targetName, DApiReceiverData.playerData.playerName, _showUserId.ToString ());
				// The parent view is refreshed through _root first, and only then is the dialog
				// closed.
				UpdateGuildKickRequest ();
				KickClose ();
			}
		}

	}

	private void KickClose ()
	{
		CloseDialog ();
	}
	// 招待リクエスト通信
	private void GuildInvite ()
	{
		// The invite is sent at once with an empty introduction, without a confirmation dialog.
		InviteGuildRequest(_playerId, _showUserId, _guildId, string.Empty);
	}

	private void CallBackGuildInvite (bool result, string message)
	{
		if (result) {
			InviteGuildRequest (_playerId, _showUserId, _guildId, message);
		}
	}

	private void InviteGuildRequest (int uid, int toUid, int guildId, string introduction)
	{
		// The loading indicator stays up until InviteGuildRequestReceiver turns it off.
		NowLoading.SetLoadingDragon (true, true);
		DApiAccess dapi = this.gameObject.AddComponent<DApiAccess> ();
		dapi.SetSendMsg (gameObject, "InviteGuildRequestReceiver");
		StartCoroutine (dapi.InviteGuild (uid, toUid, guildId, introduction));

	}

	// 招待結果受信
	private void InviteGuildRequestReceiver (DApiAccessResult p)
	{
		string log = string.Format ("InviteGuildRequestReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log (log);
		// Cleared before the code is checked, so a failed call also removes the indicator.
		NowLoading.SetLoadingDragon (false, true);
		if (p.code == DApiAccessResult.EnumResult.RECEV_OK) {
			GuildInviteRequest data = (GuildInviteRequest)p.apiObjData;
			// datas holds the server's result kind; each known kind maps to its own alert, and an
			// unknown value shows nothing.
			if (data.datas == (int)GuildSettingParam.InviteRequestReturnKind.OK) {
				GuildDialog.GetGuildDialog ().AlertMsgPlay (Localization.Get ("InviteGuildAlertOK"), Localization.Get ("InviteGuildFriendTitle"), ICON_TYPE.ClanDefault);
			} else if (data.datas == (int)GuildSettingParam.InviteRequestReturnKind.MaxMember) {
				GuildDialog.GetGuildDialog ().AlertMsgPlay (Localization.Get ("InviteGuildAlertMaxMember"), Localization.Get ("InviteGuildAlertMaxMemberTitle"), ICON_TYPE.ClanDefault);
			} else if (data.datas == (int)GuildSettingParam.InviteRequestReturnKind.Overlap) {
				GuildDialog.GetGuildDialog ().AlertMsgPlay (Localization.Get ("InviteGuildAlertOverlap"), Localization.Get ("InviteGuildAlertOtherTitle"), ICON_TYPE.ClanDefault);
			} else if (data.datas == (int)GuildSettingParam.InviteRequestReturnKind.Other) {
				GuildDialog.GetGuildDialog ().AlertMsgPlay (Localization.Get ("InviteGuildAlertOther"), Localization.Get ("InviteGuildAlertOtherTitle"), ICON_TYPE.ClanDefault);
			}
		}
	}

	// 詳細情報取得通信
	private void GetGuildUserInfoDetail (int playerId, int guildId)
	{
		// The receiver is registered only on the first call; later calls reuse the same component.
		if (daDetailInfo == null) {
			daDetailInfo = this.gameObject.AddComponent<DApiAccess> ();
			daDetailInfo.SetSendMsg (gameObject, "SetUserInfoDetail");
		}
		// Sends the viewed user's id, the guild id and the viewer's own id.
		StartCoroutine (daDetailInfo.getGuildUserInfoDetail (playerId, guildId, _playerId));
	}

	private void SetUserInfoDetail (DApiAccessResult p)
	{
		string log = string.Format ("SetUserInfoDetail code:{0} p:{1}", p.code,p.msg);
		DebugPlayMode.Log (log);
		if (p.code == DApiAccessResult.EnumResult.RECEV_OK) {
			GuildUserDetailInfo guildUserInforDetail = (GuildUserDetailInfo)p.apiObjData;
			// battleMemberData is read here only for the debug log; SetInfoText checks it for null
			// again.
			UserDragonInfo[] battleMemberData = guildUserInforDetail != null ? guildUserInforDetail.battleMemberData : null;
			if(battleMemberData != null && battleMemberData.Length > 0)
			{
				DebugPlayMode.Log("Get Dragon first ID on battleMemberData:" + battleMemberData[0].dragonMasId);
			}

			// A successful call with no payload is handled like a network failure: an error dialog
			// is shown, then the dialog closes.
			if (guildUserInforDetail != null) {

				SetUserDetailInfo (guildUserInforDetail);
			} else {
				GuildRoom.GetGUI ().SetOKDialog (ICON_TYPE.ClanDefault, Localization.Get ("NetworkTitle"), Localization.Get ("TryAgainReceptionText"));
				CloseDialog ();
			}

		} else {
			GuildRoom.GetGUI ().SetOKDialog (ICON_TYPE.ClanDefault, Localization.Get ("NetworkTitle"), Localization.Get ("TryAgainReceptionText"));
			CloseDialog ();
		}
	}

	//取得した情報の展開。
	public void SetUserDetailInfo (GuildUserDetailInfo guildUserInforDetail)
	{
		// These three values must be stored before CheckActivyForWaitingLoadData(true), which
		// compares them with the viewer's guild and role to choose the buttons.
		this._showUserGuildId = guildUserInforDetail.guildIdNow;
		this._showUserName = guildUserInforDetail.name;
		this._showUserRole = guildUserInforDetail.role;
		SetInfoText (guildUserInforDetail);
		CheckActivyForWaitingLoadData (true);
	}

	//取得した情報をテキストそれぞれに割り振り
	private void SetInfoText (GuildUserDetailInfo guildUserInforDetail)
	{
		_nickName.text = guildUserInforDetail.name;
		_userLevel.text = guildUserInforDetail.level.ToString ();
		_trophy.text = guildUserInforDetail.trophy.ToString ();
		// A guildIdNow of 0 means no guild, so the localized NoClan text replaces the guild name.
		_guildName.text = guildUserInforDetail.guildIdNow != 0 ? guildUserInforDetail.guildName : Localization.Get ("NoClan");
		// The mark number is padded to three digits, so 7 gives Icon_Clan_Clan_Badge007.
		_markIcon.spriteName = string.Format (MARK_ICON_SPRITE_NAME, guildUserInforDetail.coatArms);

		Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp (guildUserInforDetail.dragonExp);
		// Only the second generation uses the Battle2nd sprite; every other generation falls back
		// to Battle1St.
		Dinosaur.DinoStatus status = generation == Dinosaur.Generation.GENERATION_2ND ? Dinosaur.DinoStatus.Battle2nd : Dinosaur.DinoStatus.Battle1St;

		_charaFrame.spriteName = Dinosaur.AttributeIconName (Dinosaur.GetAttributeId (guildUserInforDetail.dragonMasId), Dinosaur.AttributeIconStatus.Thumbnail);
		_charaIcon.spriteName = Dinosaur.DinosaurIconName (guildUserInforDetail.dragonMasId, status);

		// A previous top-player ranking above zero shows the title mark and the ranking; the title
		// effect also needs titleMark above zero.
		if (guildUserInforDetail.beforeTopPlayerRanking > 0) {
			_titleMark.spriteName = string.Format (ICON_CLAN_PRF_TITLE_SPRITE_NAME, guildUserInforDetail.titleMark);
			_titleMark.gameObject.SetActive (true);
			_ranking.text = guildUserInforDetail.beforeTopPlayerRanking.ToString ();

			// 称号があればエフェクトを表示
			if(guildUserInforDetail.titleMark > 0) {
				StartCoroutine(SetTitleEffect(guildUserInforDetail));
			}

			_topPlayerTitle.gameObject.SetActive (true);
		} else {
			_titleMark.gameObject.SetActive (false);
			_topPlayerTitle.gameObject.SetActive (false);
		}

		// A league class id of 0 or below means no current league, so the icon is hidden and both
		// values show the dash.
		if(guildUserInforDetail.leagueClassId > 0)
		{
			// 今期間のリーグアイコン
			_currentLeagueIcon.spriteName = string.Format(ICON_CLAN_PRF_LEAGUE_SPRITE_NAME, guildUserInforDetail.leagueClassId);
			// 今期間の順位
			_currentRankValue.text = guildUserInforDetail.leagueRanking.ReplaceValueData();
			// 今期間のトロフィー
			_currentTrophiesValue.text = guildUserInforDetail.trophy.ReplaceValueData();
		}
		else
		{
			_currentLeagueIcon.gameObject.SetActive (false);
			_currentRankValue.text = NO_DATA_STRING;
			_currentTrophiesValue.text = NO_DATA_STRING;
		}

		// The same rule applies to the previous period, using beforeLeagueClassId and
		// beforeTotalPoint as the trophy count.
		if (guildUserInforDetail.beforeLeagueClassId > 0)
		{
			// 前期間のリーグアイコン
			_previousLeagueIcon.spriteName = string.Format(ICON_CLAN_PRF_LEAGUE_SPRITE_NAME, guildUserInforDetail.beforeLeagueClassId);
			// 前期間の順位
			_previousRankValue.text = guildUserInforDetail.beforeLeagueRanking.ReplaceValueData();
			// 前期間のトロフィー
			_previousTrophiesValue.text = guildUserInforDetail.beforeTotalPoint.ReplaceValueData();
		}
		else
		{
			_previousLeagueIcon.gameObject.SetActive (false);
			_previousRankValue.text = NO_DATA_STRING;
			_previousTrophiesValue.text = NO_DATA_STRING;
		}

		_totalWinCount.text = guildUserInforDetail.totalWinCount.ToString();
		_maxTotalPoint.text = guildUserInforDetail.maxTotalPoint.ToString();
		_maxLeagueName.text = guildUserInforDetail.maxLeagueName;
		int dragonCount = guildUserInforDetail.dragonCount;
		_dragonNum.text = dragonCount.ToString();
		// dragonMasId must have master data, since its name is read directly.
		_dragonFav.text = Dinosaur.GetMasterData (guildUserInforDetail.dragonMasId).name;

		// dragonIndex counts only members with a positive master id, so slots fill from the left
		// without gaps; members with ids 12, 0 and 30 land in slots 0 and 1.
		int dragonIndex = 0;// ユーザーの出したドラゴン番号
		int rarityCount = 0;// レアリティの累積

		// The loop does nothing when battleMemberData is null; the slot arrays need at least as
		// many entries as there are valid members.
		for (int i = 0; guildUserInforDetail.battleMemberData != null && i < guildUserInforDetail.battleMemberData.Length; i++) {
			UserDragonInfo ud = guildUserInforDetail.battleMemberData[i]; // ユーザーのドラゴンデータ
			if(0 < ud.dragonMasId)
			{
				MasterDinosaur mdino = Dinosaur.GetMasterData (ud.dragonMasId); // ドラゴンの種類と進化、属性情報
				
				generation = Dinosaur.CalcGenerationFromExp (ud.dragonExp); // ドラゴンのランク
				status = generation == Dinosaur.Generation.GENERATION_2ND ? Dinosaur.DinoStatus.Battle2nd : Dinosaur.DinoStatus.Battle1St;
				
				// ドラゴン枠
				_charaFrames [dragonIndex].spriteName = Dinosaur.AttributeIconName (Dinosaur.GetAttributeId (ud.dragonMasId), Dinosaur.AttributeIconStatus.Thumbnail);
				// ドラゴンアイコン
				_charaIcons [dragonIndex].spriteName = Dinosaur.DinosaurIconName (ud.dragonMasId, status);
				// ドラゴンランク
				_charaStars [dragonIndex].spriteName = string.Format (DRAGON_RARITY_SPRITE_NAME, (int)mdino.rarity);
				// ドラゴンのレベル
				_charaLvs [dragonIndex].text = "Lv" + Dinosaur.CalcDinosaurLv (ud.dragonExp);
				
				rarityCount += (int)mdino.rarity; //レアリティカウント

				//ドラゴン情報オブジェクトを表示
				_charaFrames [dragonIndex].gameObject.SetActive (true);
				_charaIcons [dragonIndex].gameObject.SetActive (true);
				_charaStars [dragonIndex].gameObject.SetActive (true);
				_charaLvs [dragonIndex].gameObject.SetActive (true);
				dragonIndex++;
			}
		}
		
		// The average covers shown members only: rarities 3, 4 and 4 give 11 / 3 = 3.67, printed
		// as 3.7; with no member it stays 0 and prints 0.0.
		float avarageRarity = 0;
		if(0 < dragonIndex)
		{
			avarageRarity = ((float)rarityCount)/((float)dragonIndex);
		}
		_averageRare.text = string.Format("{0:f1}", avarageRarity);
		
		SetRoleInfo (guildUserInforDetail.role);
		// Started last, after every rank text has been set.
		StartCoroutine(SetRankPosition());
	}

	// タイトルエフェクトをロードして表示
	private IEnumerator SetTitleEffect(GuildUserDetailInfo guildUserInforDetail)
	{
		yield return new WaitForSeconds (0.3f);
		// パネルのrenderQueue
		int titlePanelRenderQ = _titlePanel.startingRenderQueue;
		// The list is replaced here, so CloseDialog destroys the effects created after this point.
		effectList = new List<GameObject>();

		// モッコリエフェクト(後ろ側)
		CreateEffect (string.Format (EFFECT_TITLE_BACK_PB_PATH, guildUserInforDetail.titleMark), titlePanelRenderQ, EFFECT_TITLE_BACK_RENDERQ_OFFSET);
		// チカチカエフェクト(前側)
		CreateEffect (string.Format (EFFECT_TITLE_TOP_PB_PATH, guildUserInforDetail.titleMark), titlePanelRenderQ, EFFECT_TITLE_TOP_RENDERQ_OFFSET, true);
	}

	/// <summary>
	/// front places the effect 6 units up; otherwise it sits at the root's origin, and both cases
	/// get identity rotation and unit scale.
	/// </summary>
	private void CreateEffect(string path, int baseRenderQ, int offsetRenderQ, bool front = false)
	{	
		// Resources.Load must find a prefab at path, and the title mark number is part of that
		// path.
		GameObject effectObj =  UnityEngine.Object.Instantiate (Resources.Load (path) ) as GameObject;
		effectObj.transform.parent = _effectRoot.transform;
		effectObj.transform.localPosition = new Vector3 (0, 0, 0);
		if (front) {
			effectObj.transform.localPosition = new Vector3 (0, 6, 0);
		}
		effectObj.transform.localRotation = Quaternion.identity;
		effectObj.transform.localScale = new Vector3 (1, 1, 1);
		effectList.Add (effectObj);
		// With a panel starting at queue 3000, the back effect gets 2997 and the top effect gets
		// 3003.
		ChangeRenderQueue.GameObjectChangeQueue (effectObj, baseRenderQ + offsetRenderQ);

		// Each particle system found, including one on the root itself, gets one more step: back
		// systems take 2998, 2999 and so on, top systems 3004, 3005.
		if (effectObj.transform.childCount > 0) {
			ParticleSystem[] ps = effectObj.GetComponentsInChildren<ParticleSystem>();
			int numPS = 0;
			foreach (ParticleSystem tmp in ps) {
				numPS++;
				ChangeRenderQueue.GameObjectChangeQueue (tmp.gameObject, baseRenderQ + offsetRenderQ + numPS);
			}
		}
	}
	// プレイヤーの「今クールの順位、前クールの順位」から現在のラベルサイズを取っている為、１フレーム遅らせて呼び出し、ラベルの位置調節を行う
	private IEnumerator SetRankPosition()
	{
		yield return null;

		// Gap in local units between a title label and its value.
		float offset = 4.0f;
	
		// 今回順位
		Vector3 currentPos = _currentRankValue.transform.localPosition;
		// The value's x is the title's x plus its width plus 4, so a title at x 100 with width 80
		// puts the value at 184; y and z are kept.
		float currentX = _currentRankTitle.transform.localPosition.x + _currentRankTitle.width + offset;
		_currentRankValue.transform.localPosition = new Vector3 (currentX, currentPos.y, currentPos.z);

		// 前回順位
		Vector3 previousPos = _previousRankValue.transform.localPosition;
		float previousX = _previousRankTitle.transform.localPosition.x + _previousRankTitle.width + offset;
		_previousRankValue.transform.localPosition = new Vector3 (previousX, previousPos.y, previousPos.z);
	}
	//  ユーザー情報の役職取得し、役職の文字列を表示。
	private void SetRoleInfo (int role)
	{
		// Called both on load and after a local role change.
		_trophyPlayer.text = GuildManager.GetRoleName (role);
	}
	// 権限により表示するボタンを切り替える
	public void CheckActivyForWaitingLoadData (bool choosean)
	{
		// false resets the dialog to its waiting state, and true applies permissions from the
		// loaded roles; the reset needs each slot array to have at least five entries.
		if (!choosean) {
			//通信を行っておらずまっさらなオブジェクトをデフォに
			_managerGuildInfo.SetActive (false);
			_buttonPromote.SetActive (false);
			_buttonDemote.SetActive (false);
			_buttonKick.SetActive (false);
			for(int i = 0 ; i < 5 ; i++)
			{
				_charaFrames[i].gameObject.SetActive(false);
				_charaIcons[i].gameObject.SetActive(false);
				_charaStars[i].gameObject.SetActive(false);
				_charaLvs[i].gameObject.SetActive(false);
			}

		} else if (choosean) {
			// This branch only switches buttons on and never hides them, so a caller that changes
			// roles must hide them first, as UpdateGuildPromotionRequest does.
			_managerGuildInfo.SetActive (true);

			// Management buttons appear only for a member of the viewer's guild, and only when the
			// dialog was opened from the Chat or Info screen.
			if (_guildId == _showUserGuildId) {
				if (_screenChoosean == (int)GuildSettingParam.GuildViewType.Chat || _screenChoosean == (int)GuildSettingParam.GuildViewType.Info) {
					// A leader can promote or demote a sub-leader and promote a plain member, and
					// can kick only plain members other than the viewer.
					if (this._playerRole == (int)GuildSettingParam.GuildRole.Leader) {
						//役職名チェック
						if (_showUserRole == (int)GuildSettingParam.GuildRole.SubLeader) {
							_buttonDemote.SetActive (true);
							_buttonPromote.SetActive (true);
						} else if (_showUserRole == (int)GuildSettingParam.GuildRole.Members) {
							_buttonPromote.SetActive (true);
						}

						//追放を行わせない処理
						if (_playerId != _showUserId && _showUserRole == (int)GuildSettingParam.GuildRole.Members) {
							_buttonKick.SetActive (true);
						}
					} else if (this._playerRole == (int)GuildSettingParam.GuildRole.SubLeader) {
						if (_showUserRole == (int)GuildSettingParam.GuildRole.Members) {
							_buttonKick.SetActive (true);
							_buttonPromote.SetActive (true);
						}
					}
				}
			}


		}
	}

	public void UpdateGuildPromotionRequest (int option)
	{
		// Mirrors the server change locally: a member becomes sub-leader, a sub-leader becomes
		// leader and a leader viewer drops to sub-leader, and any demotion gives member.
		if (option == (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_PROMOTION) {
			if (_showUserRole == (int)GuildSettingParam.GuildRole.Members) {
				_showUserRole = (int)GuildSettingParam.GuildRole.SubLeader;
			} else if (_showUserRole == (int)GuildSettingParam.GuildRole.SubLeader) {
				_showUserRole = (int)GuildSettingParam.GuildRole.Leader;

				if (this._playerRole == (int)GuildSettingParam.GuildRole.Leader) {
					_playerRole = (int)GuildSettingParam.GuildRole.SubLeader;
				}
			}
		} else if (option == (int)GuildSettingParam.PromotionMemberType.GUILD_ROLE_RELEGATION) {
			_showUserRole = (int)GuildSettingParam.GuildRole.Members;
		}
		SetRoleInfo (_showUserRole);
		// Hidden first because the recompute below only switches buttons on; after a leader
		// promotes a member to sub-leader, Promote and Demote return and Kick stays hidden.
		_buttonPromote.SetActive (false);
		_buttonDemote.SetActive (false);
		_buttonKick.SetActive (false);
		CheckActivyForWaitingLoadData (true);
		// After a role change, only the Info screen's parent is told to refresh.
		if (_screenChoosean == (int)GuildSettingParam.GuildViewType.Info) {
			GuildInfoTreasureDialog dialog = _root.GetComponent<GuildInfoTreasureDialog> ();

			if (dialog != null) {
				dialog.UpdateGuildDispForInfo (GuildInfoDialog.GetGuildInfo_Kind.USER_INFO);
			}
		}
	}

	public void UpdateGuildKickRequest ()
	{
		// On the Chat screen the GuildDialog on _root reloads guild info without the timeline, and
		// on the Info screen GuildInfoTreasureDialog refreshes its user info; a missing component
		// is skipped.
		if (_screenChoosean == (int)GuildSettingParam.GuildViewType.Chat) {
			GuildDialog dialog = _root.GetComponent<GuildDialog> ();
			
			if (dialog != null) {
				dialog.GetGuildInfoNoGetTimeLine ();
			}
		} 
		if (_screenChoosean == (int)GuildSettingParam.GuildViewType.Info) {
			GuildInfoTreasureDialog dialog = _root.GetComponent<GuildInfoTreasureDialog> ();
			
			if (dialog != null) {
				dialog.UpdateGuildDispForInfo (GuildInfoDialog.GetGuildInfo_Kind.USER_INFO);
			}
		}
	}

	private void CloseDialog()
	{
		// エフェクト削除
		if (effectList != null) {
			// Every tracked effect is destroyed before the base close runs.
			foreach (GameObject go in effectList) {
				GameObject.Destroy (go);
			}
		}

		// The two-argument call resolves to the Dialog overload, not back to this method.
		this.CloseDialog (true, true);
	}
}
