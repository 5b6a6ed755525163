// Stand-in of the game's HTTP server: friend routes (HttpRequestsFriend/): requests and answers,
// favourites, search, free gifts, random visits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// Link states, from the owner's side.
		const int Denied = 0, Requested = 1, Friends = 2, RequestReceived = 3;
		// setFriendStatus replies: done, own friend limit reached, other side's limit reached.
		const int Done = 1, OwnLimit = 2, TheirLimit = 3;
		// A free gift from a friend: GiftReceiveData.EnumKind.Kind_FriendGive and EnumAttribute.Attribute_Gold.
		const int GiftKindFriend = 1, GiftAttributeGold = 1;
		// SendGiftKind.Stone (1 is Jewel).
		const int SendGiftStone = 2;

		void AddFriendRoutes()
		{
			Route("setPlayerFriendLists", r => WithPlayer(r, p =>
			{
				p.SnsFriends = r.Json("friendLists")?.AsArray().Select(x => x.ToString()).ToList() ?? new List<string>();
				return 1;
			}));

			// getPlayerFriendLists/{playerId}/{level}: friends and requests both ways.
			Route("getPlayerFriendLists", r => Ok(FriendList(r.Int(0))));

			// getPlayerHelperLists/{playerId}/{level} [friendLists]: the other players the server
			// holds who have a party, but the friends sent, each as a player who is not a friend
			// (status 0); when there is none, the helpers of seed.json, the nearest in level first.
			Route("getPlayerHelperLists", r =>
			{
				int me = r.Int(0);
				var sent = new HashSet<int>(r.Json("friendLists")?.AsArray().Select(x => (int)x) ?? Enumerable.Empty<int>());
				JsonNode[] helpers = Store.Players.Values.Where(p => p.Uid != me && !sent.Contains(p.Uid) && Dragons(p, false).Count > 0).Select(p =>
				{
					JsonObject helper = FriendData(me, p.Uid);
					helper["status"] = Denied;
					return (JsonNode)helper;
				}).ToArray();
				if (helpers.Length == 0)
					helpers = SeedNearest("helpers", r.Int(1)).Select(h => (JsonNode)FriendData(new Friendship(), (int)h["uid"], (string)h["name"],
						(int)h["exp"], h["dragonInfo"][0].AsObject(), Now, null)).ToArray();
				return Ok(new JsonArray(helpers));
			});

			Route("friendSearchFromUid", r =>
			{
				int me = r.Int(0), other = r.Int(1);
				return Ok(other != me && Store.Player(other) != null ? FriendData(me, other) : null);
			});

			// getFriendPetition/{playerId}/{otherId}/ sends a friend request, as setFriendStatus with 1.
			Route("getFriendPetition", r => WithPlayer(r, p => SetFriendStatus(p.Uid, r.Int(1), Requested)));
			Route("setFriendStatus", r => WithPlayer(r, p => SetFriendStatus(p.Uid, r.Int(1), r.Int(2))));

			// setFriendPetitionConfirm/{playerId}/{level} [friendLists]: accepts the listed requests.
			Route("setFriendPetitionConfirm", r => WithPlayer(r, p =>
			{
				foreach (JsonNode id in r.Json("friendLists")?.AsArray() ?? new JsonArray())
					SetFriendStatus(p.Uid, int.Parse(id.ToString()), Friends);
				return FriendList(p.Uid);
			}));

			Route("SetFriendFavorite", r =>
			{
				Friendship link = Link(r.Int(0), r.Int(1));
				if (link == null) return Refused();
				link.Favorite = r.Int(2);
				return Ok(1);
			});

			// checkReceiptGift/{playerId}/: the gifts not yet received.
			Route("checkReceiptGift", r => Ok(new JsonArray(Store.Gifts.Where(g => g.To == r.Int(0) && g.Status == 0).Select(GiftData).ToArray())));

			Route("setGiftComplete", r =>
			{
				Gift gift = Store.Gifts.FirstOrDefault(g => g.To == r.Int(0) && g.Id.ToString() == r.F("giftId"));
				if (gift == null) return Refused();
				gift.Status = 1;
				return Ok(1);
			});

			// setSendGift/{playerId}/{friendId}/{SendGiftKind}/{masterId}: one a day to each friend.
			Route("setSendGift", r =>
			{
				int me = r.Int(0), friend = r.Int(1), kind = r.Int(2), masterId = r.Int(3);
				Friendship link = Link(me, friend);
				if (link == null || link.Status != Friends || link.GiftLastSend.Date == Now.Date) return Refused();
				link.GiftLastSend = Now;
				link.GiftSendKind = kind;
				link.GiftSendMasterId = masterId;
				bool stone = kind == SendGiftStone;
				Store.Gifts.Add(new Gift
				{
					Id = Store.NewGiftId(), From = me, To = friend, Kind = GiftKindFriend, Attribute = GiftAttributeGold,
					Jewel = stone ? 0 : 1, StoneId = stone ? masterId : 0, StoneCount = stone ? 1 : 0, SendTime = Now,
				});
				return Ok(1);
			});

			// getRamdomVisitPlayerId/{playerId}/{totalExp}/: a saved player who is not a friend, the
			// nearest in level; uid 0 when there is none.
			Route("getRamdomVisitPlayerId", r =>
			{
				int me = r.Int(0), level = Level(r.Int(1));
				Player pick = Store.Players.Values
					.Where(p => p.Uid != me && p.StatusInfo != null && Link(me, p.Uid)?.Status != Friends)
					.OrderBy(p => Math.Abs(Level(p.TotalExp) - level)).ThenBy(p => random.Next()).FirstOrDefault();
				return Ok(new JsonObject { ["uid"] = pick == null ? 0 : pick.Uid, ["gameCenterId"] = "" });
			});

			Route("setBattleBringInfo", r => WithPlayer(r, p =>
			{
				Friendship link = Link(p.Uid, r.Int(1));
				if (link != null) link.BattleBring = Now;
				Store.Logs.Add(("battleBring", p.Uid, r.Int(1)));
				return 1;
			}));
		}

		Friendship Link(int from, int to)
		{
			Friendship f;
			return Store.Friends.TryGetValue((from, to), out f) ? f : null;
		}

		JsonArray FriendList(int me)
		{
			return new JsonArray(Store.Friends.Where(l => l.Key.Item1 == me && l.Value.Status != Denied && Store.Player(l.Key.Item2) != null)
				.OrderBy(l => l.Value.Id).Select(l => FriendData(me, l.Key.Item2)).ToArray());
		}

		/// setFriendStatus: 1 sends a request (or accepts one already received), 2 accepts, 0 refuses or
		/// removes. Replies 1 when done, 2 or 3 when one side has reached its friend limit.
		JsonNode SetFriendStatus(int me, int other, int status)
		{
			Player them = Store.Player(other);
			if (them == null || other == me || status < Denied || status > Friends) return 0;
			Friendship mine = Link(me, other), theirs = Link(other, me);
			if (status == Denied)
			{
				Store.Friends.Remove((me, other));
				Store.Friends.Remove((other, me));
				return Done;
			}
			if (mine != null && mine.Status == Friends) return Done;
			bool accept = status == Friends || (mine != null && mine.Status == RequestReceived);
			if (status == Friends && (mine == null || mine.Status != RequestReceived)) return 0;
			if (FriendCount(me) >= FriendLimit(Store.Player(me))) return OwnLimit;
			if (accept && FriendCount(other) >= FriendLimit(them)) return TheirLimit;
			mine = mine ?? (Store.Friends[(me, other)] = new Friendship { Id = Store.NewLinkId() });
			theirs = theirs ?? (Store.Friends[(other, me)] = new Friendship { Id = Store.NewLinkId() });
			if (accept)
			{
				mine.Status = theirs.Status = Friends;
				mine.Begin = theirs.Begin = Now;
			}
			else
			{
				mine.Status = Requested;
				theirs.Status = RequestReceived;
				mine.Petition = theirs.Petition = Now;
			}
			return Done;
		}

		int FriendCount(int uid) { return Store.Friends.Count(l => l.Key.Item1 == uid && l.Value.Status == Friends); }

		/// masterPlayerLevelLimit.friendLimit at the player's level.
		int FriendLimit(Player p)
		{
			JsonArray limits = Master["masterPlayerLevelLimit"].AsArray();
			int level = Level(p.TotalExp);
			JsonNode row = limits.FirstOrDefault(l => (int)l["id"] == level) ?? limits.Last();
			return (int)row["friendLimit"];
		}

		/// PlayerFriendData of another player, as seen by me.
		JsonObject FriendData(int me, int other)
		{
			Player p = Store.Player(other);
			return FriendData(Link(me, other) ?? new Friendship(), other, p.Name, p.TotalExp, Leader(p), p.LastLogin, Store.GuildOf(other));
		}

		/// PlayerFriendData of a player, by the link to them, their leading dragon (DragonInfo) and guild.
		JsonObject FriendData(Friendship link, int other, string name, int totalExp, JsonObject leader, DateTime lastLogin, Guild guild)
		{
			return new JsonObject
			{
				["id"] = link.Id, ["friendId"] = other, ["friendPlayerId"] = other.ToString(), ["friendTotalExp"] = totalExp,
				["friendName"] = name, ["friendBeginDateTime"] = Date(link.Begin), ["giftLastSendDateTime"] = Date(link.GiftLastSend),
				["status"] = link.Status, ["giftSendKind"] = link.GiftSendKind, ["giftSendMasterId"] = link.GiftSendMasterId,
				["dragonMasId"] = Copy(leader["dragonMasId"]), ["dragonName"] = Copy(leader["dragonName"]), ["dragonExp"] = Copy(leader["dragonExp"]),
				["dragonAttack"] = Copy(leader["dragonAttack"]), ["dragonDef"] = Copy(leader["dragonDef"]),
				["dragonHeal"] = Copy(leader["dragonHeal"]), ["dragonStrength"] = Copy(leader["dragonStrength"]),
				["friendFavorite"] = link.Favorite, ["friendLastLogin"] = Date(lastLogin), ["petitionPlayerDateTime"] = Date(link.Petition),
				["battleBringDateTime"] = Date(link.BattleBring), ["guildId"] = guild == null ? 0 : guild.Id, ["guildStatus"] = guild == null ? 0 : Member.Joined,
			};
		}

		JsonNode GiftData(Gift g)
		{
			JsonArray stones = g.StoneId == 0 ? new JsonArray() : new JsonArray(new JsonObject { ["stoneId"] = g.StoneId, ["count"] = g.StoneCount });
			return new JsonObject
			{
				["giftId"] = g.Id, ["friendName"] = Store.Player(g.From)?.Name ?? "", ["status"] = g.Status, ["kind"] = g.Kind,
				["attribute"] = g.Attribute, ["count"] = g.Jewel + g.StoneCount, ["aValue"] = 0, ["bValue"] = 0, ["cValue"] = 0, ["dValue"] = 0,
				["acqExp"] = 0, ["acqCoin"] = 0, ["acqFood"] = 0, ["acqJewel"] = g.Jewel, ["acqEgg"] = 0,
				["acqStones"] = stones, ["acqAttributeFoods"] = new JsonArray(), ["giftSendTime"] = Date(g.SendTime),
			};
		}

		/// The leading dragon of a player's saved battle party, as DragonInfo.
		JsonObject Leader(Player p)
		{
			JsonArray team = Dragons(p, false);
			return team.Count > 0 ? (JsonObject)team[0] : Dragon(0, 0, null, true);
		}

		/// DragonInfo of a player's party, the leader first: the saved battle members
		/// (statusInfo.battleMemberData joined with dinosaurData), or the arena team (master ids sent
		/// as battleMembers, each with the best exp the save has for it). teamFirst prefers the team.
		JsonArray Dragons(Player p, bool teamFirst)
		{
			var team = new JsonArray();
			if (p == null) return team;
			var dinosaurs = Saved(p, "dinosaurData") as JsonArray;
			var members = p.StatusInfo?["battleMemberData"] as JsonArray;
			if (members != null && !(teamFirst && p.Team.Count > 0))
			{
				foreach (JsonNode m in members.Where(m => m != null).OrderByDescending(m => (bool?)m["leader"] ?? false))
				{
					JsonNode dino = dinosaurs?.FirstOrDefault(d => d?["no"]?.ToString() == m["dragonId"]?.ToString());
					int masId = dino != null ? (int)dino["dinosaurMasId"] : (int?)m["masterId"] ?? 0;
					if (masId > 0) team.Add(Dragon(masId, dino == null ? 0 : (int?)dino["exp"] ?? 0, dino?["dinosaurBattleData"], team.Count == 0));
				}
			}
			if (team.Count == 0)
			{
				foreach (int masId in p.Team)
				{
					JsonNode best = dinosaurs?.Where(d => (int?)d?["dinosaurMasId"] == masId).OrderByDescending(d => (int?)d["exp"] ?? 0).FirstOrDefault();
					team.Add(Dragon(masId, best == null ? 0 : (int?)best["exp"] ?? 0, best?["dinosaurBattleData"], team.Count == 0));
				}
			}
			return team;
		}

		/// DragonInfo: the stats the dinosaur has in the save, else its master's.
		JsonObject Dragon(int masId, int exp, JsonNode battle, bool leader)
		{
			JsonNode master = MasterDinosaur(masId);
			JsonNode stats = battle ?? master;
			Func<string, int> stat = k => stats?[k] == null ? 0 : (int)stats[k];
			return new JsonObject
			{
				["dragonMasId"] = masId, ["dragonName"] = master == null ? "" : (string)master["name"], ["dragonExp"] = exp,
				["dragonAttack"] = stat("attack"), ["dragonDef"] = stat("def"), ["dragonHeal"] = stat("heal"), ["dragonStrength"] = stat("strength"),
				["leader"] = leader,
			};
		}
	}
}
