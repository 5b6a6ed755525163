/*
 * Holds static state for the player's clan and offers queries over it: whether the player has
 * joined, the current clan info, the clan timeline, and the friend-message list. Most lookups scan
 * guildBaseInfo.members by uid, and several return 0 or false unless isJoinGuild is set. Other
 * methods read and write the persisted playerData.guildData fields, such as the old clan id, the
 * message view time, and the received or viewed treasure ids. Methods that write the old ids or
 * the view time create guildData on demand with 2000-01-01 placeholder dates. The treasure methods
 * classify the current time against masterGuildTreasure into a season state, then use that state
 * to pick either the master's current id or its oldId, which is compared against the stored ids.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using System.Linq;

using DinosaurLib;

public class GuildManager
{
	public const int GUILD_MIN_LV = 8;
	public const int MAX_GUILD_MEMBER = 10;
	/// <summary>
	/// Step between candidate multipliers that GetValueRate lists from a minimum rate to a maximum
	/// rate.
	/// </summary>
	public const float TREASURE_VALUE_RATE_OFFSET = 0.1f;
	public const string NoTreasureEvent = "-";
	/// <summary>
	/// Pattern with a {0} placeholder meant for string.Format.
	/// </summary>
	public const string Icon_Clan_TitlePlayerSpriteName = "Icon_Clan_Clan_TitlePlayer{0}";

	/// <summary>
	/// クランタイムラインの取得待ち中か
	/// </summary>
	public static bool isWaitGetTimeLine = false;
	public static bool isWaitLatest = false;

	/// <summary>
	/// クランに参加しているか
	/// </summary>
	public static bool isJoinGuild
	{
		// Written only through SetIsJoinGuild. GetGuildId, GetMemberCount and the treasure point
		// getters return 0 while this is false, even if guildBaseInfo is still set.
		get;
		private set;
	}

	public static bool canOpenTreasureFlg = false;

	public static bool treasureEventFlg = false;

	public static bool newTimeLineMessageFlg = false;

	public static bool newFriendMessageFlg = false;

	/// <summary>
	/// クランの情報
	/// </summary>
	public static GuildBaseInfo guildBaseInfo
	{
		// Replaced only by SetGuildBaseInfo. The ClearTreasurePoint methods change the held object
		// in place.
		get;
		private set;
	}

	/// <summary>
	/// クランのタイムライン
	/// </summary>
	public static List<GuildTimeLine> guildTimeLines
	{
		// Null until SetGuildTimeLine or AddGuildTimeLine runs. The max-id scans treat null as
		// holding no entries.
		get;
		private set;
	}

	/// <summary>
	/// クランフレンドメッセージ
	/// </summary>
	public static List<FriendMessageInfo> guildFriendMessageLines
	{
		// Null until SetGuildFriendMessageLines runs. DeleteGuildFriendMessageLine removes entries
		// from this same list object.
		get;
		private set;
	}

	/// <summary>
	/// クラン参加済みかセット
	/// </summary>
	/// <param name="isJoin">If set to <c>true</c> is join.</param>
	public static void SetIsJoinGuild(bool isJoin)
	{
		isJoinGuild = isJoin;
	}

	/// <summary>
	/// クランの情報を更新
	/// </summary>
	/// <param name="info">Info.</param>
	public static void SetGuildBaseInfo(GuildBaseInfo info)
	{
		// The info is stored first because CheckGoalClanScore reads guildBaseInfo to report the
		// clan score goal.
		guildBaseInfo = info;
		CheckGoalClanScore();
	}

	/// <summary>
	/// 脱退前のクランID
	/// </summary>
	public static int GetOldGuildId()
	{
		// Returns 0 when the player has no guildData yet.
		return (DApiReceiverData.playerData.guildData != null) ? DApiReceiverData.playerData.guildData.oldId : 0;
	}

	/// <summary>
	/// 脱退前のクランID保存
	/// </summary>
	/// <param name="guildId"></param>
	public static void SetOldGuildId(int guildId)
	{
		// Creates guildData on demand with 2000-01-01 placeholder dates. This matches the fallback
		// that GetMessageViewTime returns when guildData is missing.
		if (DApiReceiverData.playerData.guildData == null)
		{
			DApiReceiverData.playerData.guildData = new GuildData();
			DApiReceiverData.playerData.guildData.oldIdUpdateTime = new DateTime(2000, 1, 1);
			DApiReceiverData.playerData.guildData.messageViewTime = new DateTime(2000, 1, 1);
		}

		DApiReceiverData.playerData.guildData.oldId = guildId;
		// Stamps when the old id changed, using the game's PST clock.
		DApiReceiverData.playerData.guildData.oldIdUpdateTime = DinoDateTime.GetDinosaurPstTime();
	}
	
	/// <summary>
	/// 脱退前のクラン宝箱ID
	/// </summary>
	public static int GetOldTreasureId()
	{
		return (DApiReceiverData.playerData.guildData != null) ? DApiReceiverData.playerData.guildData.oldTreasureId : 0;
	}

	/// <summary>
	/// 脱退前のクラン宝箱ID保存
	/// </summary>
	/// <param name="oldTreasureId"></param>
	public static void SetOldTreasureId(int oldTreasureId)
	{
		if (DApiReceiverData.playerData.guildData == null)
		{
			DApiReceiverData.playerData.guildData = new GuildData();
			DApiReceiverData.playerData.guildData.oldIdUpdateTime = new DateTime(2000, 1, 1);
			DApiReceiverData.playerData.guildData.messageViewTime = new DateTime(2000, 1, 1);
		}

		// Unlike SetOldGuildId, this does not record an update time.
		DApiReceiverData.playerData.guildData.oldTreasureId = oldTreasureId;
	}
	
	/// <summary>
	/// Zeroes the stored donation points once per new treasure master. For example, with a stored
	/// old treasure id of 5 and a master id of 6, it stores 6 and sets oldTreasurePoint to 0. A
	/// second call with the same master does nothing. When the master is null, nothing changes.
	/// </summary>
	public static void ResetOldTreasurePoint()
	{
		var treasureMaster = DApiReceiverData.masterGuildTreasure;
		if(treasureMaster != null)
		{
			// 寄付後、マスタデータが更新されるまでは寄付ポイントの上限が加算される処理
			//  SetOldTreasureId経由のみなのでSetOldTreasureIdしたらリセット
			if(GetOldTreasureId() < treasureMaster.id)
			{
				// SetOldTreasureId creates guildData when it is null, so it runs before the point is reset.
				SetOldTreasureId(treasureMaster.id);
				DApiReceiverData.playerData.guildData.oldTreasurePoint = 0;
			}
		}
	}

	/// <summary>
	/// クランタブのタイムラインを見た時間取得
	/// </summary>
	public static DateTime GetMessageViewTime()
	{
		// Falls back to the same 2000-01-01 placeholder used when guildData is created.
		return (DApiReceiverData.playerData.guildData != null) ? DApiReceiverData.playerData.guildData.messageViewTime : new DateTime(2000, 1, 1);
	}
	
	/// <summary>
	/// クランタブのタイムラインを見た時間初期化
	/// </summary>
	public static void InitMessageViewTime()
	{
		// Only oldIdUpdateTime is seeded here, because messageViewTime is assigned right after the
		// block.
		if (DApiReceiverData.playerData.guildData == null)
		{
			DApiReceiverData.playerData.guildData = new GuildData();
			DApiReceiverData.playerData.guildData.oldIdUpdateTime = new DateTime(2000, 1, 1);
		}

		DApiReceiverData.playerData.guildData.messageViewTime = new DateTime(2000, 1, 1);
		DebugPlayMode.Log("[Debug]GuildManager.InitMessageViewTime");
	}
	
	/// <summary>
	/// クランタブのタイムラインを見た時間を更新
	/// </summary>
	public static void UpdateMessageViewTime()
	{
		// Does nothing unless the player is in a clan, so the stored view time stays unchanged
		// while the player is outside one.
		if (isJoinGuild)
		{
			if (DApiReceiverData.playerData.guildData == null)
			{
				DApiReceiverData.playerData.guildData = new GuildData();
				DApiReceiverData.playerData.guildData.oldIdUpdateTime = new DateTime(2000, 1, 1);
			}
		
			DApiReceiverData.playerData.guildData.messageViewTime = DinoDateTime.GetDinosaurPstTime();
			DebugPlayMode.Log("[Debug]GuildManager.UpdateMessageViewTime");
		}
	}

	/// <summary>
	/// クランのタイムラインを更新
	/// </summary>
	/// <param name="timeLine">Time line.</param>
	public static void SetGuildTimeLine(List<GuildTimeLine> timeLine)
	{
		// Keeps the caller's list object itself, so later AddGuildTimeLine calls append to that
		// same list.
		guildTimeLines = timeLine;
	}

	/// <summary>
	/// クランフレンドのメッセージを更新
	/// </summary>
	/// <param name="list">Message list.</param>
	public static void SetGuildFriendMessageLines(List<FriendMessageInfo> list)
	{
		guildFriendMessageLines = list;
	}

	/// <summary>クランメッセージ削除</summary>
	/// <param name="delId">削除するメッセージID</param>
	public static void DeleteGuildFriendMessageLine(int delId)
	{
		if (guildFriendMessageLines != null)
		{
			// Removes every entry with the matching id. A null list makes this a no-op.
			guildFriendMessageLines.RemoveAll(s => s.id == delId);
		}
	}

	/// <summary>
	/// クランフレンドメッセージ内でユーザーがまだ見ていない、かつ存在中のメッセージがあるかどうか
	/// </summary>
	public static bool CheckNewFriendMessage()
	{
		// Returns true at the first message that was not sent by the player, still has the invited
		// status, and has an id absent from guildFriendCheckedMessage. For example, if messages 4
		// and 5 qualify and the checked list is [4], message 5 makes the result true. Null entries
		// are skipped.
		bool retBool = false;

		if (guildFriendMessageLines != null && 0 < guildFriendMessageLines.Count)
		{
			int playerId = DApiReceiverData.playerData.playerNo;
			List<int> watchedMessage = DApiReceiverData.playerData.guildFriendCheckedMessage;
			
			for (int i = 0; i < guildFriendMessageLines.Count; ++i)
			{
				var message = guildFriendMessageLines[i];
				if (message == null || message.friendId == playerId) continue; // 送ったメッセージはスルー
				if (message.status != (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_INVITED) continue; // バックエンドで削除された消去されたメッセージをスルー

				// With no checked history at all, the first qualifying message is enough to count
				// as unread.
				if(watchedMessage == null || watchedMessage.Count <= 0)
				{
					retBool = true; // 1件も見てないので未読メッセージがある
					break;
				}
				else
				{
					bool existWatchedMessage = false;
					for (int j = 0; j < watchedMessage.Count; ++j)
					{
						if (message.id == watchedMessage[j])
						{
							// 見たメッセージの履歴
							existWatchedMessage = true;
							break;
						}
					}

					if (!existWatchedMessage)
					{
						// 履歴にないので未読メッセージがある
						retBool = true;
						break;
					}
				}
			}
		}

		return retBool;
	}

	/// <summary>
	/// 新しいクランのタイムラインを追加
	/// </summary>
	/// <param name="timeLine">Time line.</param>
	public static void AddGuildTimeLine(List<GuildTimeLine> timeLine)
	{
		// Creates the list lazily so appending works before any SetGuildTimeLine. List.AddRange
		// throws if timeLine itself is null.
		if (guildTimeLines == null)
		{
			guildTimeLines = new List<GuildTimeLine>();
		}

		guildTimeLines.AddRange(timeLine);
	}

	/// <summary>
	/// Returns the highest id among ChatLog entries only, or 0 when there are none. For example,
	/// chat ids 3 and 7 plus an event id of 9 give 7.
	/// </summary>
	public static int GetChatMaxId()
	{
		int maxId = 0;

		if (guildTimeLines != null)
		{
			for (int i = 0; i < guildTimeLines.Count; i++)
			{
				if (guildTimeLines [i].timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.ChatLog)
				{
					if (maxId < guildTimeLines [i].id)
					{
						maxId = guildTimeLines [i].id;
					}
				}
			}
		}

		return maxId;
	}

	/// <summary>
	/// Returns the highest id among entries that are neither ChatLog nor CardRequest, or 0 when
	/// there are none. For the chat ids 3 and 7 plus event id 9 above, this gives 9.
	/// </summary>
	public static int GetEventMaxId()
	{
		int maxId = 0;

		if (guildTimeLines != null)
		{
			for (int i = 0; i < guildTimeLines.Count; i++)
			{
				if (guildTimeLines [i].timeLineData.timeLineType != (int)GuildSettingParam.TimeLineType.ChatLog
					&& guildTimeLines [i].timeLineData.timeLineType != (int)GuildSettingParam.TimeLineType.CardRequest)
				{
					if (maxId < guildTimeLines [i].id)
					{
						maxId = guildTimeLines [i].id;
					}
				}
			}
		}

		return maxId;
	}

	/// <summary>
	/// 参加しているクランか否か
	/// </summary>
	/// <returns><c>true</c> if is user guild the specified guildId; otherwise, <c>false</c>.</returns>
	/// <param name="guildId">Guild identifier.</param>
	public static bool IsUserGuild(int guildId)
	{
		// Requires isJoinGuild, so a clan the player has left no longer matches even if
		// guildBaseInfo still holds it.
		bool ret = false;

		if (isJoinGuild && guildBaseInfo != null && guildId == guildBaseInfo.id)
		{
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// 参加している or 脱退したクランか
	/// </summary>
	/// <returns><c>true</c> if is user guild the specified guildId; otherwise, <c>false</c>.</returns>
	/// <param name="guildId">Guild identifier.</param>
	public static bool IsPetitionGuild(int guildId)
	{
		// Unlike IsUserGuild, this skips the isJoinGuild check, so it stays true for the stored
		// clan after the player leaves, as long as guildBaseInfo is unchanged.
		bool ret = false;
		
		if (guildBaseInfo != null && guildId == guildBaseInfo.id)
		{
			ret = true;
		}
		
		return ret;
	}

	/// <summary>
	/// クランIDを取得
	/// </summary>
	/// <returns>The guild identifier.</returns>
	public static int GetGuildId()
	{
		// Returns 0 when the player is not joined or when no clan info is loaded.
		int guildId = 0;

		if (isJoinGuild && guildBaseInfo != null)
		{
			guildId = guildBaseInfo.id;
		}

		return guildId;
	}

	/// <summary>
	/// クランのメンバー数を取得
	/// </summary>
	/// <returns>The member count.</returns>
	public static int GetMemberCount()
	{
		int count = 0;

		if (isJoinGuild && guildBaseInfo != null)
		{
			// Uses the memberCount value from the clan info instead of counting entries.
			// GetGuildMemberCount counts only entries with Join status.
			count = guildBaseInfo.memberCount;
		}

		DebugPlayMode.Log("[Debug]クランメンバー数:" + count);
		return count;
	}

	/// <summary>
	/// クランの自身のロールを取得
	/// </summary>
	/// <returns>The user role.</returns>
	/// <param name="uid">UID.</param>
	public static int GetUserRole(int uid)
	{
		// Scans members linearly and skips null slots. The result stays 0 when there is no info or
		// the uid is not found. The loop reads members.Length, so members must be non-null
		// whenever info is set.
		int role = 0;

		if (guildBaseInfo != null)
		{
			for (int i = 0; i < guildBaseInfo.members.Length; i++)
			{
				if (guildBaseInfo.members[i] == null)
				{
					continue;
				}

				if (uid == guildBaseInfo.members[i].uid)
				{
					role = guildBaseInfo.members[i].role;
					break;
				}
			}
		}

		return role;
	}

	/// <summary>
	/// クランのロールを昇格
	/// </summary>
	/// <returns>The promote role.</returns>
	/// <param name="role">Role.</param>
	public static int GetPromoteRole(int role)
	{
		// Promotes Members to SubLeader and SubLeader to Leader. Any other role, including Leader
		// and Presbyterian, is returned unchanged.
		int newRole = role;

		switch (role)
		{
			case (int)GuildSettingParam.GuildRole.Members:
			{
				newRole = (int)GuildSettingParam.GuildRole.SubLeader;
				break;
			}
			case (int)GuildSettingParam.GuildRole.SubLeader:
			{
				newRole = (int)GuildSettingParam.GuildRole.Leader;

				break;
			}
		}

		return newRole;
	}

	/// <summary>
	/// クランのロールを降格
	/// </summary>
	/// <returns>The demote role.</returns>
	/// <param name="role">Role.</param>
	public static int GetDemoteRole(int role)
	{
		// Only SubLeader is demoted, to Members. Every other role comes back as it was passed in.
		int newRole = role;

		switch (role)
		{
         case (int)GuildSettingParam.GuildRole.SubLeader	:
			{
				newRole = (int)GuildSettingParam.GuildRole.Members;
				break;
			}
		}

		return newRole;
	}

	/// <summary>
	/// ロール名を取得
	/// </summary>
	/// <returns>The role name.</returns>
	/// <param name="role">Role.</param>
	public static string GetRoleName(int role)
	{
		// Maps each known role to its localization key. Any unrecognized value yields an empty
		// string.
		string roleName = String.Empty;

		if (role == (int)GuildSettingParam.GuildRole.Leader)
		{
			roleName = Localization.Get("GuildLeader");
		}
		else if (role == (int)GuildSettingParam.GuildRole.SubLeader)
		{
			roleName = Localization.Get("GuildSubLeader");
		}
		else if (role == (int)GuildSettingParam.GuildRole.Presbyterian)
		{
			roleName = Localization.Get("GuildPresbyterian");
		}
		else if (role == (int)GuildSettingParam.GuildRole.Members)
		{
			roleName = Localization.Get("GuildMember");
		}
		else
		{
			roleName = String.Empty;
		}

		return roleName;
	}

	/// <summary>
	/// クランへの参加をしているか
	/// </summary>
	/// <returns><c>true</c> if this instance is status join the specified uid; otherwise, <c>false</c>.</returns>
	/// <param name="uid">UID.</param>
	public static bool IsStatusJoin(int uid)
	{
		bool ret = false;

		// A uid that is not in the members array yields status 0. That counts as joined only if
		// Join itself equals 0.
		if (GetUserStatus(uid) == (int)GuildSettingParam.GuildStatus.Join)
		{
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// クランのユーザステータスを取得
	/// </summary>
	/// <returns>The user status.</returns>
	/// <param name="uid">UID.</param>
	public static int GetUserStatus(int uid)
	{
		// Returns the status of the first member with the given uid. It returns 0 when there is no
		// info or no match.
		int status = 0;

		if (guildBaseInfo != null)
		{
			for (int i = 0; i < guildBaseInfo.members.Length; i++)
			{
				if (guildBaseInfo.members[i] == null)
				{
					continue;
				}

				if (uid == guildBaseInfo.members[i].uid)
				{
					status = guildBaseInfo.members[i].status;
					break;
				}
			}
		}

		return status;
	}

	/// <summary>
	/// クランメンバー数取得
	/// </summary>
	/// <returns>The guild member count.</returns>
	/// <param name="members">Members.</param>
	public static int GetGuildMemberCount(GuildMemberInfo[] members)
	{
		int count = 0;

		for (int i = 0; i < members.Length; i++)
		{
			if (members[i] == null)
			{
				continue;
			}

			// Members with any other status, such as invited or left, are not counted.
			if (members[i].status == (int)GuildSettingParam.GuildStatus.Join)
			{
				//参加しているメンバーだけカウント
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// 参加しているクランかチェック
	/// </summary>
	/// <returns><c>true</c>, if user guild was checked, <c>false</c> otherwise.</returns>
	/// <param name="guildId">Guild identifier.</param>
	/// <param name="uid">UID.</param>
	public static bool CheckUserGuild(
		int guildId,
		int uid)
	{
		bool isCurrentGuild = false;

		// Both the clan and the user must match: the stored clan is joined with this id, and the
		// given uid has Join status in its member list.
		if (isJoinGuild && guildBaseInfo != null
		    && guildId == guildBaseInfo.id
		    && IsStatusJoin(uid))
		{
			//参加しているクランかつ参加しているユーザー
			isCurrentGuild = true;
		}

		return isCurrentGuild;
	}
	

	/// <summary> 国コードの取得 </summary>
	/// <param name="contryName">国名</param>
	public static string GetCountryCodeByName(string contryName)
	{
		// Gives one of three results: the matching country code, "all" when no name matches, or
		// null when the lookup throws. A null contryName throws inside the inner method, so it
		// takes the null path.
		string ret = String.Empty;
		
		try {
			ret = GetInnerCountryCodeByName(contryName);
			
		} catch (Exception e) {
			DebugPlayMode.Log("Exception GetCountryCodeByName" + e);
			return null;
		}
		
		return ret;
	}
	
	/// <summary> 国名の取得 </summary>
	/// <param name="contryCode">国コード</param>
	public static string GetCountryNameByCode(string contryCode)
	{
		// Gives one of three results: the matching name, the localized INTERNATIONAL label when no
		// code matches, or null on an exception such as a null code.
		string ret = String.Empty;
		
		try {
			ret = GetInnerNameContryByCode(contryCode);
			
		} catch (Exception e) {
			DebugPlayMode.Log("Exception GetCountryNameByCode" + e);
			return null;
		}
		
		return ret;
	}
	
	/// <summary> 国名のリストを取得 </summary>
	static List<ContryCodeInfos> GetContryList()
	{
		// Logs and then fetches the full country list from guildLocalCode on every call. Each name
		// or code lookup repeats this fetch.
		DebugPlayMode.Log("Init Data to mDictionary :" + guildLocalCode.Get("INTERNATIONAL"));

		List<ContryCodeInfos> ret = guildLocalCode.GetAllDataContryCode();
		
		return ret;
	}
	
	private static string GetInnerCountryCodeByName(string contryName)
	{
		string countryCode = "all";

		List<ContryCodeInfos> allContryCode  = GetContryList();
		
		for ( int i = 0 ; i < allContryCode.Count ; ++i )
		{
			// Only the input is trimmed. The list names are compared exactly with string.Equals,
			// so case and any spacing in the list entries must match.
			if ( allContryCode[i].Name.Equals ( contryName.ToString().Trim() ) )
			{
				return countryCode = allContryCode[i].Code;
			}
		}
		
		return countryCode; 
	}

	private static string GetInnerNameContryByCode(string contryCode)
	{
		// Serves as the fallback result when no entry has the given code.
		string countryName = guildLocalCode.Get("INTERNATIONAL");//"国際";
		
		List<ContryCodeInfos> allContryCode  = GetContryList();
		
		for ( int i = 0 ; i < allContryCode.Count ; ++i )
		{
			// Codes are matched exactly against the trimmed input, as in the name lookup.
			if ( allContryCode[i].Code.Equals ( contryCode.ToString().Trim() ) )
			{
				return countryName = allContryCode[i].Name;
			}
		}
		return countryName; 
	}

	/// <summary>
	/// クランランキングのシーズン中かどうか判定する(シーズン実施中:true/シーズン終了後、シーズン開始前:false)
	/// </summary>
	/// <returns>クランランキング開催中かどうかのフラグ</returns>
	public static bool IsGuildRankingSeason()
	{
		// Counts as in season when now falls between rankingBeginDate and rankingEndDate, with
		// both ends inclusive. With no master data, the result is false.
		bool isSeason = false;

		// クランランキング情報の取得
		MasterGuildBase guildRankingInfo = DApiReceiverData.masterGuildBase;
		
		if(guildRankingInfo != null)
		{
			// クランランキング期間中かどうか
			int endDiffSecond = (int)(DinoDateTime.GetDinosaurPstTime() - guildRankingInfo.rankingEndDate).TotalSeconds;
			int beginDiffSecond = (int)(DinoDateTime.GetDinosaurPstTime() - guildRankingInfo.rankingBeginDate).TotalSeconds;
			if(endDiffSecond <= 0 && beginDiffSecond >= 0)
			{
				//----------------------------------------------
				// シーズン中
				//----------------------------------------------
				isSeason = true;
			}
		}

		return isSeason;
	}


	//----------------------------------------------
	// 追加
	// ゴールシステムによる新機能が解禁される条件に
	// 該当しているかどうかのチェック
	//
	// フレンド (NUM_FRIEND)                  --> CheckGoal_Free
	// フレンドメッセージ (UNLOCK_FLAG_NUM)   --> CheckGoal_Free
	// フレンドポイント (NUM_FRIEND_POINT)    --> CheckGoal_Free
	// クランに参加している(NUM_GUILD_JOIN)   --> CheckGoal_SessionEnd
	// クラン活動で（NUM_GUILD_SCORE）         --> CheckGoal_SessionEnd
	// ヘルプ機能の完了数 (NUM_HELP_FINISH)   --> Debug / CheckGoal_Free
	// 
	// ゴールシステムの解禁機能が増える際には上記の条件も増やして下さい。
	
	public static void CheckGoalJoin()
	{
		// 現在ゲーム内で操作しているデータがプレイヤーのデータかチェック
		if(!CurrentPlayer.IsPlayer())
		{
			// Goals are only checked for the player's own data, not while other data is being
			// viewed.
			return ;
		}


		// クランへ参加をしているかどうかチェック
		int playerNo = DApiReceiverData.playerData.playerNo;
      // Reports a value of 1 for NUM_GUILD_JOIN only when the clan id is positive and the player's
      // own member entry has Join status. Otherwise nothing is reported.
      if(guildBaseInfo != null && guildBaseInfo.id > 0 && IsStatusJoin(playerNo))
      {
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_GUILD_JOIN, 
			                        0, 
			                        (long)1, 
			                        false, 
			                        true);


		   DebugPlayMode.Log("[CheckGoalClan]CheckGoalJoin");
      }
	}
	
	public static void CheckGoalClanScore()
	{
		// 現在ゲーム内で操作しているデータがプレイヤーのデータかチェック
		if(!CurrentPlayer.IsPlayer())
		{
			// Returns early when the current data is not the player's own, as CheckGoalJoin does.
			return ;
		}

		// クランへ参加をしているかどうかチェック
		int playerNo = DApiReceiverData.playerData.playerNo;
		if(guildBaseInfo != null && guildBaseInfo.id > 0 && IsStatusJoin(playerNo))
		{
			// Reports the clan's guildTotalTrophy as the score while the player is an active
			// member.
			int score = guildBaseInfo.guildTotalTrophy;
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_GUILD_SCORE, 
			                        0, 
			                        (long)score, 
			                        false, 
			                        false);


			DebugPlayMode.Log("[CheckGoalClan]CheckGoalClanScore:" + score);
		}
		else
		{
			// When the player is outside a clan, a score of 0 is still reported, so the goal check
			// runs on every call made for the player.
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_GUILD_SCORE, 
			                        0, 
			                        (long)0, 
			                        false, 
			                        false);
		}
	}
	//------------------------------------------------


	#region Guild Treaure
	
	/// <summary>
	/// 現在の宝箱マスタの宝箱IDを取得
	/// </summary>
	/// <returns>現在有効な宝箱ID</returns>
	public static int GetGuildTreasureId()
	{
		// Returns 0 when no treasure master is loaded.
		int treasureId = 0;
		
		MasterGuildTreasure gt = DApiReceiverData.masterGuildTreasure;
		if(gt != null)
		{
			treasureId = gt.id;
		}
		
		return treasureId;
	}
	
	/// <summary>
	/// クラン宝箱イベント未開催時の前回有効な宝箱ID
	/// </summary>
	/// <returns>
	/// 前回有効な宝箱ID
	/// 宝箱マスタがない場合は 0
	/// </returns>
	public static int GetGuildOldTreasureId()
	{
		int treasureId = 0;
		
		MasterGuildTreasure gt = DApiReceiverData.masterGuildTreasure;
		if(gt != null)
		{
			// The master's oldId identifies the previous event, which is used before and during
			// the countdown to the next one.
			treasureId = gt.oldId;
		}
		
		return treasureId;
	}
	
	/// <summary>
	/// クラン宝箱イベントの開催判定
	/// </summary>
	/// <returns>クラン宝箱イベント中はTrueクラン宝箱イベント中でないならFalse</returns>
	public static bool IsGuildTreasureSeason()
	{
		bool isSeason = false;
		
		var treasureEvent = GetGuildTreasureSeason ();
		// Only InSession counts. Countdown and after-event both return false.
		if (treasureEvent == GuildSettingParam.GuildTreasureState.InSession)
			isSeason = true;
		
		return isSeason;
	}
	
	/// <summary>
	/// クラン宝箱イベントの開催判定 (インターフェースで状態引きだして使うとき用 INSESSVIONはIsGuildTreasureSeasonと同義)
	/// </summary>
	/// <returns>クラン宝箱イベント状態</returns>
	public static GuildSettingParam.GuildTreasureState GetGuildTreasureSeason()
	{

		// BeforeEvent is also the answer when no treasure master is loaded.
		GuildSettingParam.GuildTreasureState isSeason = GuildSettingParam.GuildTreasureState.BeforeEvent;
		
		// クラン宝箱情報の取得
		MasterGuildTreasure guildTreasureInfo = DApiReceiverData.masterGuildTreasure;
		
		if(guildTreasureInfo != null)
		{
			// クラン宝箱イベント中かどうか
			int endDiffSecond = (int)(DinoDateTime.GetDinosaurPstTime() - guildTreasureInfo.endDate).TotalSeconds;
			int beginDiffSecond = (int)(DinoDateTime.GetDinosaurPstTime() - guildTreasureInfo.beginDate).TotalSeconds;
			// Both boundaries are inclusive, so the exact begin second and the exact end second
			// count as in session.
			if(endDiffSecond <= 0 && beginDiffSecond >= 0)
			{
				//----------------------------------------------
				// シーズン中
				//----------------------------------------------
				isSeason = GuildSettingParam.GuildTreasureState.InSession;
			}
			else if(beginDiffSecond < 0)
			{
				isSeason = GuildSettingParam.GuildTreasureState.BeforeEvent;
				// Moves the begin difference forward by countdownBegin seconds. For example, with
				// countdownBegin 3600 and now 1800 seconds before begin, -1800 + 3600 = 1800,
				// which gives BeforeEventCountDown. At 5400 seconds before begin, the sum is
				// -1800, which stays BeforeEvent.
				int countDownDiffSecond = beginDiffSecond + guildTreasureInfo.countdownBegin;
				if(0 <= countDownDiffSecond)
                {
                    isSeason = GuildSettingParam.GuildTreasureState.BeforeEventCountDown;
                }
			}
			else
			{
				// 宝箱期間終了後
				isSeason = GuildSettingParam.GuildTreasureState.AfterEvent;
			}
		}
		
		return isSeason;
	}
	
	/// <summary>
	/// クラン宝箱開催日時を取得
	/// 現在の日時から近い宝箱の開催日時を返す(開催前は今期の宝箱開始日時。開催後は来期の宝箱開始日時を返す。)
	/// </summary>
	/// <returns>開催日時</returns>
	public static DateTime GetGuildTreasureBeginDate()
	{
		// Defaults to the current time when no treasure master is loaded.
		DateTime beginDate = DinoDateTime.GetDinosaurPstTime();
		
		MasterGuildTreasure guildTreasure = DApiReceiverData.masterGuildTreasure;
		if(guildTreasure != null)
		{
			int endDiffSecond = (int)(DinoDateTime.GetDinosaurPstTime() - guildTreasure.beginDate).TotalSeconds;
			// Before the begin time the result is this event's beginDate. From the begin second
			// onward, it is nextBeginDate.
			if(endDiffSecond < 0)
			{
				beginDate = guildTreasure.beginDate;
			}
			else 
			{
				// 開始日時を過ぎているなら次の開始日時
				beginDate = guildTreasure.nextBeginDate;
			}
		}
		
		return beginDate;
	}
	
	/// <summary>
	/// クラン宝箱終了日時を取得
	/// </summary>
	/// <returns>終了日時</returns>
	public static DateTime GetGuildTreasureEndDate()
	{
		// Returns the current time when no master is loaded, and the master's endDate otherwise.
		DateTime endDate = DinoDateTime.GetDinosaurPstTime();
		
		MasterGuildTreasure guildTreasure = DApiReceiverData.masterGuildTreasure;
		if(guildTreasure != null)
		{
			endDate = guildTreasure.endDate;
		}
		
		return endDate;
	}
	
	/// <summary>
	/// クラン宝箱結果データ取得
	/// </summary>
	/// <param name="totalTreasurePoint">合計宝箱ポイント</param>
	/// <returns>クラン宝箱結果データ</returns>
	public static GuildTreasureResultData GetGuildTreasureResultData(int totalTreasurePoint)
	{
		GuildTreasureResultData gtResultData = new GuildTreasureResultData();
		// Uses a fresh result object. The overload below can reuse an existing one instead.
		return GetGuildTreasureResultData(totalTreasurePoint, gtResultData);
	}
	
	public static GuildTreasureResultData GetGuildTreasureResultData(int totalTreasurePoint, GuildTreasureResultData data)
	{
		// Resets the reused object so values from an earlier call do not carry over. The data
		// argument must be non-null.
		data.Init();
		
		MasterGuildTreasure guildTreasure = DApiReceiverData.masterGuildTreasure;
		if(guildTreasure != null)
		{
			data.treasureId = guildTreasure.id;
			// Takes the last level entry as the maximum level. This needs at least one level in
			// masterGuildTreasureInfos.
			data.maxLevel = guildTreasure.masterGuildTreasureInfos[guildTreasure.masterGuildTreasureInfos.Length-1].level;
			
			MasterGuildTreasureInfo tempInfo;
			int beforeNecTotalPoint = 0;
			// Walks the levels in array order, where necTotalPoint is cumulative. For example,
			// with necPoint values 100, 200 and 300 and necTotalPoint values 100, 300 and 600, a
			// total of 350 passes levels 1 and 2 (before = 300). At level 3 it stops with
			// currentPoint 50, necPoint 300, and progress about 0.167.
			for(int i=0; i<guildTreasure.masterGuildTreasureInfos.Length; ++i)
			{
				tempInfo = guildTreasure.masterGuildTreasureInfos[i];
				
				if(tempInfo.necTotalPoint <= totalTreasurePoint)
				{
					// レベルを通過してるのでレベル遷移処理(前レベルと今のレベル必要ポイント合計値の累積値を減算)
					data.currentLevel = tempInfo.level;
					// This is an interim value. It is overwritten on each passed level and again
					// at the first unreached level.
					data.currentPoint = totalTreasurePoint - beforeNecTotalPoint;
					data.necPoint = tempInfo.necPoint;
					// Float division, so a necPoint of 0 gives Infinity or NaN rather than an
					// exception.
					data.progress = (float)data.currentPoint / (float)data.necPoint;
					beforeNecTotalPoint = tempInfo.necTotalPoint;
				}
				else
				{
					// 未到達のレベルに来たら、そのレベルの必要量を現在の必要量とする
					data.currentPoint = totalTreasurePoint - beforeNecTotalPoint;
					data.necPoint = tempInfo.necPoint;
					data.progress = (float)data.currentPoint / (float)data.necPoint;
					break;
				}
			}
			
			// Applies once every level is passed. For example, a total of 700 with the levels
			// above leaves currentPoint at 700 - 300 = 400, which is capped to 300, while progress
			// stays at 400/300.
			if( (data.maxLevel <= data.currentLevel) && (data.necPoint < data.currentPoint) )
			{
				data.currentPoint = data.necPoint;
			}
		}
		
		return data;
	}
	
	/// <summary>
	/// クランの宝箱貢献ポイント
	/// </summary>
	/// <returns>クランの宝箱貢献ポイント合計</returns>
	public static int GetTotalTreasurePoint()
	{
		int totalTreasurePoint = 0;
		
		if(isJoinGuild && guildBaseInfo != null)
		{
			// Returns 0 unless the player is joined and clan info is loaded.
			totalTreasurePoint = GetTotalTreasurePoint(guildBaseInfo);
		}
		
		return totalTreasurePoint;
	}
	
	/// <summary>
	/// Reads the clan total from any given info without checking membership, and returns 0 for
	/// null.
	/// </summary>
	public static int GetTotalTreasurePoint(GuildBaseInfo info)
	{
		int totalTreasurePoint = 0;
		
		if(info != null)
		{
			totalTreasurePoint = info.guildTreasurePoint;
		}
		
		return totalTreasurePoint;
	}

	public static int GetUserTreasurePoint()
	{
		int treasurePoint = 0;

		if(isJoinGuild && guildBaseInfo != null)
		{
			// Returns 0 when the player is not joined or no info is loaded.
			treasurePoint = GetUserTreasurePoint(guildBaseInfo);
		}

		return treasurePoint;
	}

	public static int GetUserTreasurePoint(GuildBaseInfo info)
	{
		int treasurePoint = 0;
		// Finds the current player's member entry in the given info. The result is 0 if there is
		// no entry.
		int playerNo = DApiReceiverData.playerData.playerNo;

		if (info != null)
		{
			for (int i = 0; i < info.members.Length; i++)
			{
				if (info.members[i] == null)
				{
					continue;
				}

				if (playerNo == info.members[i].uid)
				{
					treasurePoint = info.members[i].treasurePoint;
					break;
				}
			}
		}

		return treasurePoint;
	}

    /// <summary>
    /// クラン宝箱対象期間に参加しているかどうかを判定
    /// 宝箱の開始日時より前に加入しているなら判定OK
    /// </summary>
    /// <returns></returns>
    public static bool IsJoinGuildTreasure() {
        // If the player is missing from members, the approval time falls back to 2000-01-01, which
        // passes the check for any beginDate after that date.
        var approvalDateTime = GetUserApprovalDateTime(DApiReceiverData.playerData.playerNo);
        return IsJoinGuildTreasure(isJoinGuild, approvalDateTime);
    }
    
    /// <summary>
    /// クラン宝箱対象期間に参加しているかどうかを判定
    /// </summary>
    /// <param name="isJoin">join</param>
    /// <param name="approvalDateTime">加入時間</param>
    /// <returns></returns>
    public static bool IsJoinGuildTreasure(bool isJoin, DateTime approvalDateTime)
    {
        bool isJoinTreasure = false;

        if(isJoin) {
		    var master = DApiReceiverData.masterGuildTreasure;
            if(master != null) {
    		    // Only a join strictly before beginDate qualifies. A join at the same second gives
    		    // 0 and does not qualify. Without a treasure master, the result is false.
    		    int diffSecond = (int)(approvalDateTime - master.beginDate).TotalSeconds;
    		    if ( diffSecond < 0 ) isJoinTreasure = true;
            }
        }

        return isJoinTreasure;
    }


	public static DateTime GetUserApprovalDateTime(int uid)
	{
		// Returned as-is when there is no info or no member with this uid.
		DateTime approvalDateTime = new DateTime(2000, 1, 1);

		if (guildBaseInfo != null)
		{
			for (int i = 0; i < guildBaseInfo.members.Length; i++)
			{
				if (guildBaseInfo.members[i] == null)
				{
					continue;
				}

				if (uid == guildBaseInfo.members[i].uid)
				{
					approvalDateTime = guildBaseInfo.members[i].approvalDateTime;
					break;
				}
			}
		}

		return approvalDateTime;
	}

	/// <summary>
	/// クラン宝箱レベルが最大に未達成かどうかを、クランの貢献ポイント合計から判定
	/// </summary>
	/// <returns>
	/// 最大レベルに未達成ならTrue
	/// 最大レベルに到達しているならFalse
	/// </returns>
	public static bool IsNotMaxLevel(int totalTreasurePoint)
	{
		// Defaults to true, meaning not at max, when no master is loaded.
		bool flg = true;
		var treasure = DApiReceiverData.masterGuildTreasure;
		if (treasure != null)
		{
			// The last level's cumulative necTotalPoint is the point total needed for the maximum
			// level.
			MasterGuildTreasureInfo tempInfo = treasure.masterGuildTreasureInfos [treasure.masterGuildTreasureInfos.Length-1];
			if (tempInfo.necTotalPoint <= totalTreasurePoint)
			{
				flg = false;
			}
		}
				
		return flg;
	}

	/// <summary>
	/// クランの宝箱レベルが最大に到達したかどうか
	/// 以前のポイントが最大レベルの必要ポイント未満で合計ポイントが到達しているなら最大到達
	/// </summary>
	/// <returns>最大レベルに到達してるなら Trueそうでないなら False</returns>
	public static bool IsMaxLevelNow(int oldTreasurePoint, int totalTreasurePoint)
	{
		bool flg = false;
		
		var treasure = DApiReceiverData.masterGuildTreasure;
		if (treasure != null)
		{
			MasterGuildTreasureInfo tempInfo = treasure.masterGuildTreasureInfos [treasure.masterGuildTreasureInfos.Length-1];
			// True only when the update crosses the maximum-level threshold. For example, with a
			// threshold of 600, going from 550 to 620 is true, while going from 600 to 700 is
			// false because the level was already reached.
			if (oldTreasurePoint < tempInfo.necTotalPoint && tempInfo.necTotalPoint <= totalTreasurePoint)
			{
				flg = true;
			}
		}
		
		return flg;
	}
	
	/// <summary>
	/// クランの宝箱判定
	/// </summary>
	/// <returns>The guild treasure item.</returns>
	/// <param name="data">Guild treasure result data.</param>
	public static MasterGuildTreasureItem[] JudgmentGuildTreasureItems(GuildTreasureResultData data)
	{
		MasterGuildTreasureItem[] retItems = null;

		// The master is read without a null check, so a treasure master must be loaded before this
		// is called. The result stays null if no level equals currentLevel, for example 0.
		MasterGuildTreasure guildTreasure = DApiReceiverData.masterGuildTreasure;
		for (int i = 0; i < guildTreasure.masterGuildTreasureInfos.Length; i++)
		{
			if(data.currentLevel == guildTreasure.masterGuildTreasureInfos[i].level)
			{
				//----------------------------------------------
				// 今回取れるアイテム中からパターンの抽選は行わない
				//----------------------------------------------
				MasterGuildTreasureItem[] mItems = guildTreasure.masterGuildTreasureInfos[i].masterGuildTreasurePatterns[0].masterGuildTreasureItems;

                // Builds new item objects so that scaling the value does not change the master
                // data.
                retItems = new MasterGuildTreasureItem[mItems.Length];
                for(int j=0; j<mItems.Length; j++)
                {
                    MasterGuildTreasureItem mItem = new MasterGuildTreasureItem();
                    mItem.id = mItems[j].id;
                    mItem.kind = mItems[j].kind;
                    mItem.masterID = mItems[j].masterID;
                    mItem.minValueRate = mItems[j].minValueRate;
                    mItem.maxValueRate = mItems[j].maxValueRate;                        
                    mItem.value = mItems[j].value;

                    // Each item draws its own multiplier. The int cast drops the fraction instead
                    // of rounding.
                    float valueRate = GetValueRate((float)mItem.minValueRate, (float)mItem.maxValueRate);
                    float valueRateVal = (float)mItem.value * valueRate;
                    mItem.value = (int)valueRateVal;

                    retItems[j] = mItem;
                }

				break;
			}
		}
		
		return retItems;
	}

    /// <summary>
    /// 倍率抽選用
    /// </summary>
    /// <param name="minValueRate"></param>
    /// <param name="maxValueRate"></param>
    /// <returns></returns>
    public static float GetValueRate(float minValueRate, float maxValueRate)
    {
        int cntUp = 0;
        // Counts the candidates by stepping from min to max in increments of 0.1, with max
        // included. For example, min 1.0 and max 1.0 give a single candidate, 1.0.
        for (float i = minValueRate; i <= maxValueRate; i += TREASURE_VALUE_RATE_OFFSET) {
            cntUp++;            
        }

        float[] valueList = new float[cntUp];
        int idx = 0;
        for (int i = 0; i < cntUp; ++i) {
            // Each candidate is computed from min plus i steps, rather than from the running sum
            // used for counting.
            valueList[idx] = minValueRate + ((float)i * TREASURE_VALUE_RATE_OFFSET);
            idx++;
        }

        // When min is greater than max, no candidates exist and the multiplier is 1.0.
        if (cntUp == 0) return 1.0f;

        // The int overload of Random.Range excludes the upper bound, so each of the cntUp entries
        // can be chosen.
        int ramdomIdx = UnityEngine.Random.Range(0, cntUp);
        return valueList[ramdomIdx];
    }
	
	/// <summary>
	/// クランの宝箱開催判定
	/// </summary>
	/// <returns>宝箱を開けられる環境ならTRUE、されていないならFALSE</returns>
	/// <param name="guildTreasureInfo">Guild treasure info.</param>
	public static bool CheckTreasureOpen(GuildTreasureInfo guildTreasureInfo)
	{
		bool flg = false;
		
		// Requires a real clan id and a join strictly before the event's beginDate.
		if(0 < guildTreasureInfo.guildId
		   && IsJoinGuildTreasure(true, guildTreasureInfo.approvalDateTime)) {
			if(IsGuildTreasureSeason() == true) {
				GuildTreasureResultData gtrData = GetGuildTreasureResultData(guildTreasureInfo.guildTreasurePoint);
				// guildData is read directly, so it must already exist for the player.
				int recvId = DApiReceiverData.playerData.guildData.recieveTreasureId;
				int userTreasurePoint = guildTreasureInfo.userTreasurePoint;
				DebugPlayMode.Log("[ClanTreasure]開催期間中, currentLevel:" + gtrData.currentLevel + ", ユーザ自身のtreasurePoint:" + userTreasurePoint + ", recieveTreasureId:" + recvId + ", treasureId:"+GetGuildTreasureId());

				// 最大レベルになっていてかつその宝箱IDを受け取っていなくてユーザ自身のクラン貢献ポイントが0になっていないこと
				if(gtrData.maxLevel <= gtrData.currentLevel && 0 < userTreasurePoint && recvId < GetGuildTreasureId())
				{
					flg = true;
				}
			}
			else {
				// クラン宝箱イベント外では受け取りIDの判定で宝箱の表示チェック
				GuildTreasureResultData gtrData = GetGuildTreasureResultData(guildTreasureInfo.guildTreasurePoint);
				int recvId = DApiReceiverData.playerData.guildData.recieveTreasureId;
				int treasureId = 0;
				GuildSettingParam.GuildTreasureState season = GetGuildTreasureSeason();
				int userTreasurePoint = guildTreasureInfo.userTreasurePoint;
				// Before the event or during its countdown, the previous event's oldId is the one
				// still claimable. After the event, it is the current id. Any other state leaves
				// 0, which no recvId of 0 or more is below.
				if(season == GuildSettingParam.GuildTreasureState.BeforeEvent || season == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
				{
					treasureId = GetGuildOldTreasureId();
				}
				else if(season == GuildSettingParam.GuildTreasureState.AfterEvent)
				{
					treasureId = GetGuildTreasureId();
				}
				DebugPlayMode.Log("[ClanTreasure]開催期間外, currentLevel:" + gtrData.currentLevel + ", ユーザ自身のtreasurePoint:" + userTreasurePoint + ", recieveTreasureId:" + recvId + ", treasureId:" + treasureId);
				
				// 終了後は受け取りIDを比較をして宝箱の表示チェック
				if(0 < gtrData.currentLevel && 0 < userTreasurePoint && recvId < treasureId)
				{
					// 開催期間外では最大レベル到達は判断しない
					flg = true;
				}
			}
		}
		
		return flg;
	}
	
	/// <summary>
	/// クラン宝箱の受取IDを現在有効な宝箱IDで付与
	/// </summary>
	public static void SetRecieveTreasureId()
	{
		// Uses the same state-to-id mapping as CheckTreasureOpen, so storing this id ends the
		// recvId < id condition for that event.
		GuildSettingParam.GuildTreasureState ts = GetGuildTreasureSeason();
		if(ts == GuildSettingParam.GuildTreasureState.BeforeEvent 
		||  ts == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
		{
			var pd = DApiReceiverData.playerData;
			pd.guildData.recieveTreasureId = GetGuildOldTreasureId();
		}
		else if(ts == GuildSettingParam.GuildTreasureState.InSession || ts == GuildSettingParam.GuildTreasureState.AfterEvent)
		{
			var pd = DApiReceiverData.playerData;
			pd.guildData.recieveTreasureId = GetGuildTreasureId();
		}
	}

	/// <summary>
	/// クラン宝箱イベント開催状況を現在有効な宝箱IDに基づいて確認済みデータを付与
	/// </summary>
	public static void UpdateTreasureBalloonId()
	{
		// The balloon and event confirmations use separate stored fields, so confirming one leaves
		// the other unconfirmed.
		GuildSettingParam.GuildTreasureState ts = GetGuildTreasureSeason();
		int treasureId = 0;
		if (ts == GuildSettingParam.GuildTreasureState.BeforeEvent || ts == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
		{
			treasureId = GetGuildOldTreasureId();
		}
		else if(ts == GuildSettingParam.GuildTreasureState.InSession || ts == GuildSettingParam.GuildTreasureState.AfterEvent)
		{
			treasureId = GetGuildTreasureId();
		}

		var pd = DApiReceiverData.playerData;
		pd.guildData.viewTreasureBalloonId = treasureId;
	}

	/// <summary>
	/// クラン宝箱イベント開催状況は確認済みか
	/// </summary>
	/// <returns>確認済みならTrue</returns>
	public static bool CheckTreasureBalloonConfirmed()
	{
		GuildSettingParam.GuildTreasureState ts = GetGuildTreasureSeason();
		int treasureId = 0;
		if (ts == GuildSettingParam.GuildTreasureState.BeforeEvent || ts == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
		{
			treasureId = GetGuildOldTreasureId();
		}
		else if(ts == GuildSettingParam.GuildTreasureState.InSession || ts == GuildSettingParam.GuildTreasureState.AfterEvent)
		{
			treasureId = GetGuildTreasureId();
		}

		var pd = DApiReceiverData.playerData;
		// Confirmed when the stored id is at least the id for the current state. Without a master
		// the id is 0, so any non-negative stored value counts as confirmed.
		return (treasureId <= pd.guildData.viewTreasureBalloonId);
	}

	/// <summary>
	/// クラン宝箱イベントを現在有効な宝箱IDに基づいて確認済みにする
	/// </summary>
	public static void UpdateTreasureEventId()
	{
		GuildSettingParam.GuildTreasureState ts = GetGuildTreasureSeason();
		int treasureId = 0;
		if (ts == GuildSettingParam.GuildTreasureState.BeforeEvent || ts == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
		{
			treasureId = GetGuildOldTreasureId();
		}
		else if(ts == GuildSettingParam.GuildTreasureState.InSession || ts == GuildSettingParam.GuildTreasureState.AfterEvent)
		{
			treasureId = GetGuildTreasureId();
		}

		var pd = DApiReceiverData.playerData;
		// Stores the same state-based id as UpdateTreasureBalloonId, but into viewTreasureEventId.
		pd.guildData.viewTreasureEventId = treasureId;
	}

	/// <summary>
	/// クラン宝箱イベントは確認済みか
	/// </summary>
	/// <returns>確認済みならTrue</returns>
	public static bool CheckTreasureEventConfirmed()
	{
		GuildSettingParam.GuildTreasureState ts = GetGuildTreasureSeason();
		int treasureId = 0;
		if (ts == GuildSettingParam.GuildTreasureState.BeforeEvent || ts == GuildSettingParam.GuildTreasureState.BeforeEventCountDown)
		{
			treasureId = GetGuildOldTreasureId();
		}
		else if(ts == GuildSettingParam.GuildTreasureState.InSession || ts == GuildSettingParam.GuildTreasureState.AfterEvent)
		{
			treasureId = GetGuildTreasureId();
		}

		var pd = DApiReceiverData.playerData;
		// The comparison mirrors CheckTreasureBalloonConfirmed against the separate event field.
		return (treasureId <= pd.guildData.viewTreasureEventId);
	}

	/// <summary>
	/// 集めた宝箱ポイントをゼロにする
	/// </summary>
	public static void ClearTreasurePoint()
	{
		if(guildBaseInfo != null)
		{
			// Zeroes the clan total and each member's points in place, so the point getters return
			// 0 until new info is set.
			guildBaseInfo.guildTreasurePoint = 0;

			for (int i = 0; i < guildBaseInfo.members.Length; i++)
			{
				guildBaseInfo.members[i].treasurePoint = 0;
			}
		}
	}

	/// <summary>
	/// 指定したクランの集めた宝箱ポイントをゼロにする
	/// </summary>
	/// <param name="info">Guild base info.</param>
	public static void ClearTreasurePoint(GuildBaseInfo info)
	{
		if(info != null)
		{
			// Works on the given info object, which need not be the stored guildBaseInfo.
			info.guildTreasurePoint = 0;

			for (int i = 0; i < info.members.Length; i++)
			{
				info.members[i].treasurePoint = 0;
			}
		}
	}
	#endregion
}
