// Stand-in of the game's HTTP server: the in-memory store of what the clients sent (players and
// their saved data, friends, gifts, guilds, arena results, logs). Nothing is written to disk.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class Store
	{
		public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
		/// Friend links, one per direction: (from, to).
		public Dictionary<(int, int), Friendship> Friends { get; } = new Dictionary<(int, int), Friendship>();
		public List<Gift> Gifts { get; } = new List<Gift>();
		public Dictionary<int, Guild> Guilds { get; } = new Dictionary<int, Guild>();
		public List<GuildInvite> Invites { get; } = new List<GuildInvite>();
		public List<ArenaBattle> ArenaBattles { get; } = new List<ArenaBattle>();
		/// Receipts sent for verification (all refused), by uid.
		public List<(int Uid, string Receipt)> Receipts { get; } = new List<(int, string)>();
		/// Action logs, error logs, analytics uploads and other fire-and-forget records, by kind.
		public List<(string Kind, int Uid, JsonNode Value)> Logs { get; } = new List<(string, int, JsonNode)>();
		/// Replies already given by overlap code: a retry of the same request is applied once.
		public Dictionary<string, JsonNode> Overlaps { get; } = new Dictionary<string, JsonNode>();

		int nextPlayer = 1, nextLink = 1, nextGift = 1, nextGuild = 1, nextEntry = 1;
		internal int NewPlayerId() { return nextPlayer++; }
		internal int NewLinkId() { return nextLink++; }
		internal int NewGiftId() { return nextGift++; }
		internal int NewGuildId() { return nextGuild++; }
		internal int NewEntryId() { return nextEntry++; }

		public Player Player(int uid) { Player p; return Players.TryGetValue(uid, out p) ? p : null; }
		public Guild GuildOf(int uid) { return Guilds.Values.FirstOrDefault(g => g.Members.Any(m => m.Uid == uid && m.Status == Member.Joined)); }
	}

	public sealed class Player
	{
		public int Uid;
		public string NickName, Token, ContinueId, ContinuePass;
		public string Os, Language, Country, AppVersion, Imei;
		/// 0 normal, 3 banned (ContinueAuthenticationStatus).
		public int Status;
		/// 1 once the terms were accepted (registContract).
		public int Contract;
		public DateTime Created, LastLogin;
		/// The saved data as the client packed it: statusInfo (PlayerData), goalInfo, leagueInfo,
		/// dinosaurData, map*Data, mapVariousData. A field sent empty is stored as null.
		public Dictionary<string, JsonNode> Data { get; } = new Dictionary<string, JsonNode>();
		/// Social-network ids sent by setPlayerFriendLists.
		public List<string> SnsFriends = new List<string>();
		public string PushToken, FcmToken, GcmRegistId;
		public int BillingCount, BillingTotalPrice;
		// Arena
		public List<int> Team = new List<int>();
		public int Win, Lose, Withdrawal, LeaguePoint, SnatchWin, SnatchLose;
		public int OrbRecoveries;

		public JsonObject StatusInfo { get { JsonNode n; return Data.TryGetValue("statusInfo", out n) ? n as JsonObject : null; } }
		public int TotalExp { get { return StatusInfo?["totalExp"]?.GetValue<int>() ?? 0; } }
		public string Name
		{
			get
			{
				string saved = StatusInfo?["playerName"]?.GetValue<string>();
				return string.IsNullOrEmpty(saved) ? NickName : saved;
			}
		}
	}

	public sealed class Friendship
	{
		public int Id;
		/// From the owner's side: 0 denied, 1 request sent, 2 friends, 3 request received.
		public int Status;
		public int Favorite;
		public DateTime Begin, Petition, BattleBring, GiftLastSend;
		public int GiftSendKind, GiftSendMasterId;
	}

	public sealed class Gift
	{
		public int Id, From, To, Kind, Attribute, Jewel, StoneId, StoneCount;
		/// 0 waiting, 1 received.
		public int Status;
		public DateTime SendTime;
	}

	public sealed class Guild
	{
		public int Id;
		public string Name, Tag, Introduction, Country;
		/// 1 anyone may join, 2 by approval, 3 closed (GuildSettingParam.GuildType).
		public int Type;
		public int NecTrophy, CoatArms, TitleMark, LastRanking, TreasurePoint;
		public List<Member> Members { get; } = new List<Member>();
		public List<TimeLineEntry> TimeLine { get; } = new List<TimeLineEntry>();
	}

	public sealed class Member
	{
		public const int Joined = 1, Petition = 2;
		public int Uid;
		/// 1 leader, 2 sub-leader, 3 senior, 4 member (GuildSettingParam.GuildRole).
		public int Role;
		public int Status;
		public DateTime Approval;
		public int TreasurePoint, ActionPoint, Donation;
		public string PetitionMessage;
	}

	public sealed class TimeLineEntry
	{
		public int Id, Uid, SendType, Type, Role;
		public string TargetName, OptionName, Message;
		public DateTime Time;
	}

	public sealed class GuildInvite
	{
		public int Id, From, To, GuildId;
		/// 1 invited, 2 approved, 3 rejected (GuildSettingParam.InviteStatus).
		public int Status;
		public string Message;
		public DateTime Time;
	}

	public sealed class ArenaBattle
	{
		public int Id, Uid, Opponent, Kind, Mode, Exp, DragonId, OpponentExp, OpponentDragonId, SnatchWin, SnatchLose;
		public DateTime Time;
	}
}
