// Stand-in of the game's HTTP server: guild routes (HttpRequestsGuild/): create, search, join by
// request or invitation, roles, leave and kick, the time line and chat, rankings, treasure points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// GuildSettingParam.GuildRole and GuildType.
		const int RoleLeader = 1, RoleSubLeader = 2, RoleSenior = 3, RoleMember = 4;
		const int OpenGuild = 1, ApprovalGuild = 2, ClosedGuild = 3;
		// GuildSettingParam.TimeLineType.
		const int LineJoin = 1, LineWithdrawal = 2, LineKick = 3, LineApproval = 4, LineRejection = 5, LinePetition = 6,
			LinePromotion = 7, LineRelegation = 8, LineChat = 11;
		// Join replies (DApiAccess.GuildJoinReturnValue / JoinRequestReturnKind): joined, request
		// recorded, already a member or already asked, refused.
		const int JoinDone = 1, JoinRecorded = 2, JoinDuplicate = 3, JoinRefused = 4;
		// Invitation replies (GuildInviteRequest / GuildInviteApprovalRequest): done, guild full,
		// invitation already sent or no longer open, already in a guild.
		const int InviteDone = 1, InviteFull = 2, InviteDuplicate = 3, InviteInGuild = 4;

		int MemberMax { get { return (int)Seed["guild"]["memberMax"]; } }

		void AddGuildRoutes()
		{
			Route("getGuildInfo", r =>
			{
				int uid = r.Int(0);
				Guild g = Store.GuildOf(uid) ?? Store.Guilds.Values.FirstOrDefault(x => x.Members.Any(m => m.Uid == uid));
				return Ok(g == null ? null : GuildData(g));
			});
			Route("getGuildInfoForId", r => WithGuild(r.Int(0), GuildData));

			// createGuild/{uid} [createGuild]: 1 made, 2 refused (already in a guild, or no or a taken name).
			Route("createGuild", r => WithPlayer(r, p =>
			{
				JsonNode info = r.Json("createGuild");
				string name = (string)info?["name"] ?? "";
				if (Store.GuildOf(p.Uid) != null || name.Trim().Length == 0 || Store.Guilds.Values.Any(x => x.Name == name)) return 2;
				var g = new Guild { Id = Store.NewGuildId(), Name = name };
				Edit(g, info);
				Store.Guilds.Add(g.Id, g);
				Join(g, p.Uid, RoleLeader);
				return 1;
			}));

			// editGuildSetting/{guildId} [editGuild]: by the leader or a sub-leader.
			Route("editGuildSetting", r => WithGuild(r.Int(0), g =>
			{
				JsonNode edit = r.Json("editGuild");
				Member editor = Joined(g, edit?["editted_by"] == null ? 0 : (int)edit["editted_by"]);
				if (editor == null || editor.Role > RoleSubLeader) return null;
				Edit(g, edit["guild_info"]);
				return 1;
			}, g => true));

			// searchGuild/{uid} [searchGuild]: guilds matching name, tag, country, member count and points.
			Route("searchGuild", r =>
			{
				JsonNode s = r.Json("searchGuild");
				string name = (string)s?["guildName"] ?? "", tag = (string)s?["guildTag"] ?? "", country = (string)s?["localCountryCode"] ?? "";
				int min = (int?)s?["memberMin"] ?? 0, max = (int?)s?["memberMax"] ?? 0, points = (int?)s?["necPointMin"] ?? 0;
				bool openOnly = (bool?)s?["type"] ?? false;
				var found = Store.Guilds.Values.Where(g =>
					(name.Length == 0 || g.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
					&& (tag.Length == 0 || string.Equals(g.Tag, tag, StringComparison.OrdinalIgnoreCase))
					&& (country.Length == 0 || country == "all" || g.Country == country)
					&& Count(g) >= min && (max == 0 || Count(g) <= max) && g.NecTrophy >= points
					&& (!openOnly || g.Type == OpenGuild));
				return Ok(new JsonArray(found.Take(20).Select(g => (JsonNode)GuildData(g)).ToArray()));
			});

			// searchFeaturedGuilds/{uid} [searchGuild]: guilds with room that take members, strongest first.
			Route("searchFeaturedGuilds", r =>
			{
				JsonNode s = r.Json("searchGuild");
				string country = (string)s?["localCountryCode"] ?? "";
				var found = Store.Guilds.Values.Where(g => g.Type != ClosedGuild && Count(g) < MemberMax && Joined(g, r.Int(0)) == null
					&& (country.Length == 0 || country == "all" || g.Country == country)).OrderByDescending(Trophy);
				return Ok(new JsonArray(found.Take(10).Select(g => (JsonNode)GuildData(g)).ToArray()));
			});

			// getRankingInfo/{guildId}: all guilds by total trophy points.
			Route("getRankingInfo", r =>
			{
				var ranked = Store.Guilds.Values.OrderByDescending(Trophy).ThenBy(g => g.Id).Take(50).ToList();
				return Ok(new JsonArray(ranked.Select((g, i) => (JsonNode)new JsonObject
				{
					["guildId"] = g.Id, ["ranking"] = i + 1, ["name"] = g.Name, ["totalPoint"] = Trophy(g), ["coatArms"] = g.CoatArms,
					["memberCount"] = Count(g), ["lastRanking"] = g.LastRanking, ["titleMark"] = g.TitleMark,
				}).ToArray()));
			});

			// guildJoinRequest/{uid}/{guildId} [petitionMessage]: an open guild takes the player at
			// once, an approval guild records the request.
			Route("guildJoinRequest", r => WithGuild(r.Int(1), g =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null) return JoinRefused;
				if (Store.GuildOf(p.Uid) != null || g.Members.Any(m => m.Uid == p.Uid)) return JoinDuplicate;
				if (g.Type == ClosedGuild || Count(g) >= MemberMax || p.LeaguePoint < g.NecTrophy) return JoinRefused;
				if (g.Type == OpenGuild)
				{
					Join(g, p.Uid, RoleMember);
					return JoinDone;
				}
				string message = r.Escaped("petitionMessage");
				g.Members.Add(new Member { Uid = p.Uid, Role = RoleMember, Status = Member.Petition, Approval = Now, PetitionMessage = message });
				Line(g, p.Uid, LinePetition, p.Name, "", message);
				return JoinRecorded;
			}));

			// guildJoinApproval/{guildId}/{approverUid}/{requestUid}/{JoinRequestReturnKind}: 1 takes the
			// player in, 3 refuses; by a senior member or above. result is 1 when done, 0 if not.
			Route("guildJoinApproval", r => WithGuild(r.Int(0), g =>
			{
				Member approver = Joined(g, r.Int(1));
				Member asked = g.Members.FirstOrDefault(m => m.Uid == r.Int(2) && m.Status == Member.Petition);
				string target = Store.Player(r.Int(2))?.Name ?? "";
				int kind = r.Int(3), result = 0;
				if (approver != null && approver.Role <= RoleSenior && asked != null)
				{
					if (kind == 1 && Count(g) < MemberMax && Store.GuildOf(asked.Uid) == null)
					{
						g.Members.Remove(asked);
						Join(g, asked.Uid, RoleMember, LineApproval);
						result = 1;
					}
					else if (kind == 3)
					{
						g.Members.Remove(asked);
						Line(g, approver.Uid, LineRejection, target, "", "");
						result = 1;
					}
				}
				return new JsonObject { ["result"] = result, ["targetName"] = target };
			}));

			Route("guildLeaveRequest", r => WithGuild(r.Int(1), g => Leave(g, r.Int(0), LineWithdrawal) ? 1 : 0));

			// guildKickRequest/{uid}/{leaderUid}/{guildId}: by the leader or a sub-leader, of a lower role.
			Route("guildKickRequest", r => WithGuild(r.Int(2), g =>
			{
				Member leader = Joined(g, r.Int(1)), member = Joined(g, r.Int(0));
				string target = Store.Player(r.Int(0))?.Name ?? "";
				bool done = leader != null && member != null && leader.Role <= RoleSubLeader && leader.Role < member.Role && Leave(g, member.Uid, LineKick, leader.Uid);
				return new JsonObject { ["result"] = done ? 1 : 0, ["targetName"] = target };
			}));

			// guildMemberPromotion/{uid}/{leaderUid}/{guildId}/{7 promote | 8 demote}: as the client's
			// GuildManager rules: a member is promoted to sub-leader, a sub-leader to leader (by the
			// leader, who steps down to sub-leader); a sub-leader is demoted to member.
			Route("guildMemberPromotion", r => WithGuild(r.Int(2), g =>
			{
				Member leader = Joined(g, r.Int(1)), member = Joined(g, r.Int(0));
				int option = r.Int(3);
				string target = Store.Player(r.Int(0))?.Name ?? "";
				int role = member == null ? 0
					: option == LinePromotion ? (member.Role == RoleMember ? RoleSubLeader : member.Role == RoleSubLeader ? RoleLeader : 0)
					: option == LineRelegation && member.Role == RoleSubLeader ? RoleMember : 0;
				bool done = leader != null && member != null && role != 0 && (leader.Role < Math.Min(role, member.Role) || (role == RoleLeader && leader.Role == RoleLeader));
				if (done)
				{
					if (role == RoleLeader) leader.Role = RoleSubLeader;
					member.Role = role;
					Line(g, leader.Uid, option, target, "", "", role);
				}
				return new JsonObject { ["result"] = done ? 1 : 0, ["targetName"] = target };
			}));

			// guildUserInfoDetail/{uid}/{guildId}/{playerId}
			Route("guildUserInfoDetail", r =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null) return Refused();
				Guild now = Store.GuildOf(p.Uid);
				Member member = Store.Guilds.ContainsKey(r.Int(1)) ? Joined(Store.Guilds[r.Int(1)], p.Uid) : null;
				JsonNode cls = LeagueClass(p.LeaguePoint);
				JsonArray team = Dragons(p, true);
				JsonObject leader = team.Count > 0 ? (JsonObject)team[0] : Leader(p);
				return Ok(new JsonObject
				{
					["uid"] = p.Uid, ["name"] = p.Name, ["trophy"] = p.LeaguePoint, ["leagueRanking"] = (int)ArenaData(p)["leagueRanking"],
					["level"] = Level(p.TotalExp), ["dragonMasId"] = Copy(leader["dragonMasId"]), ["dragonExp"] = Copy(leader["dragonExp"]),
					["battleMemberData"] = new JsonArray(team.Select(d => (JsonNode)new JsonObject { ["dragonMasId"] = Copy(d["dragonMasId"]), ["dragonExp"] = Copy(d["dragonExp"]) }).ToArray()),
					["role"] = member == null ? 0 : member.Role, ["guildIdNow"] = now == null ? 0 : now.Id, ["guildName"] = now == null ? "" : now.Name,
					["coatArms"] = now == null ? 0 : now.CoatArms, ["leagueClassId"] = Copy(cls["id"]), ["leagueName"] = Copy(cls["name"]),
					["totalWinCount"] = p.Win, ["titleMark"] = now == null ? 0 : now.TitleMark, ["maxTotalPoint"] = p.LeaguePoint,
					["maxLeagueClassId"] = Copy(cls["id"]), ["maxLeagueName"] = Copy(cls["name"]),
					["dragonCount"] = (Saved(p, "dinosaurData") as JsonArray)?.Count ?? 0,
					["beforeTopPlayerRanking"] = 0, ["beforeLeagueRanking"] = 0, ["beforeTotalPoint"] = 0, ["beforeLeagueClassId"] = 0,
				});
			});

			// getGuildTimeLine/{guildId}/{mode}/{chatId}/{eventId}: mode 1 the latest entries, 2 those
			// older and 3 those newer than the chat and event ids given.
			Route("getGuildTimeLine", r => WithGuild(r.Int(0), g =>
			{
				int mode = r.Int(1), chat = r.Int(2), other = r.Int(3);
				Func<TimeLineEntry, int, bool> keep = (e, id) => mode == 2 ? e.Id < id : mode == 3 ? e.Id > id : true;
				var entries = g.TimeLine.Where(e => e.Type == LineChat ? keep(e, chat) : keep(e, other)).OrderBy(e => e.Id).ToList();
				if (mode != 3) entries = entries.Skip(Math.Max(0, entries.Count - 50)).ToList();
				return new JsonArray(entries.Select(e => (JsonNode)new JsonObject
				{
					["id"] = e.Id, ["uid"] = e.Uid,
					["timeLineData"] = new JsonObject
					{
						["sendType"] = e.SendType, ["timeLineType"] = e.Type, ["targetName"] = e.TargetName, ["optionName"] = e.OptionName,
						["role"] = e.Role, ["actDateTime"] = Date(e.Time), ["message"] = e.Message,
					},
				}).ToArray());
			}));

			Route("setChatLog", r => WithGuild(r.Int(1), g =>
			{
				Member m = Joined(g, r.Int(0));
				if (m == null) return null;
				Line(g, m.Uid, LineChat, Store.Player(m.Uid)?.Name ?? "", "", r.F("value_a"), m.Role);
				return 1;
			}, g => true));

			Route("getTimeLineUpdate", r =>
			{
				Guild g;
				if (!Store.Guilds.TryGetValue(r.Int(0), out g)) return Ok(null);
				DateTime last = g.TimeLine.Select(e => e.Time).DefaultIfEmpty(DateTime.MinValue).Max();
				DateTime admin = g.TimeLine.Where(e => e.Type != LineChat).Select(e => e.Time).DefaultIfEmpty(DateTime.MinValue).Max();
				return Ok(new JsonObject { ["id"] = g.Id, ["timeLineUpdate"] = Date(last), ["timeLineAdminUpdate"] = Date(admin) });
			});

			// getGuildTreasureInfo/{uid}: the treasure points of the player's guild and its own.
			Route("getGuildTreasureInfo", r =>
			{
				Guild g = Store.GuildOf(r.Int(0));
				Member m = g == null ? null : Joined(g, r.Int(0));
				return Ok(new JsonObject
				{
					["guildId"] = g == null ? 0 : g.Id, ["guildTreasurePoint"] = g == null ? 0 : g.TreasurePoint,
					["userTreasurePoint"] = m == null ? 0 : m.TreasurePoint, ["approvalDateTime"] = Date(m == null ? DateTime.MinValue : m.Approval),
				});
			});

			// inviteGuild/{uid}/{toUid}/{guildId} [introduction]: by a member, to a player in no guild.
			Route("inviteGuild", r => WithGuild(r.Int(2), g =>
			{
				int from = r.Int(0), to = r.Int(1);
				if (Joined(g, from) == null || Store.Player(to) == null) return null;
				if (Store.GuildOf(to) != null) return InviteInGuild;
				if (Count(g) >= MemberMax) return InviteFull;
				if (Store.Invites.Any(i => i.To == to && i.GuildId == g.Id && i.Status == 1)) return InviteDuplicate;
				Store.Invites.Add(new GuildInvite { Id = Store.NewEntryId(), From = from, To = to, GuildId = g.Id, Status = 1, Message = r.Escaped("introduction"), Time = Now });
				return InviteDone;
			}, g => true));

			// getFriendMessage/{uid}: the guild invitations waiting for the player.
			Route("getFriendMessage", r => Ok(new JsonArray(Store.Invites.Where(i => i.To == r.Int(0) && i.Status == 1 && Store.Guilds.ContainsKey(i.GuildId))
				.Select(i => (JsonNode)new JsonObject
				{
					["id"] = i.Id, ["friendId"] = i.From, ["friendName"] = Store.Player(i.From)?.Name ?? "", ["guildId"] = i.GuildId,
					["guildName"] = Store.Guilds[i.GuildId].Name, ["coatArms"] = Store.Guilds[i.GuildId].CoatArms, ["status"] = i.Status,
					["petitionMessage"] = i.Message, ["petitionDateTime"] = Date(i.Time),
				}).ToArray())));

			// setInviteGuild/{uid}/{fromUid}/{guildId} [status 2 accept | 3 refuse, inviteId]
			Route("setInviteGuild", r =>
			{
				int me = r.Int(0), status = int.Parse(r.Escaped("status"));
				GuildInvite invite = Store.Invites.FirstOrDefault(i => i.Id.ToString() == r.Escaped("inviteId") && i.To == me);
				Guild g = invite == null ? null : Store.Guilds.GetValueOrDefault(invite.GuildId);
				if (invite == null || invite.Status != 1 || g == null || (status != 2 && status != 3)) return Ok(InviteDuplicate);
				if (status == 3)
				{
					invite.Status = 3;
					return Ok(InviteDone);
				}
				if (Store.GuildOf(me) != null) return Ok(InviteInGuild);
				if (Count(g) >= MemberMax) return Ok(InviteFull);
				invite.Status = 2;
				g.Members.RemoveAll(m => m.Uid == me);
				Join(g, me, RoleMember);
				return Ok(InviteDone);
			});
		}

		/// Runs a route on a guild; refused when the guild does not exist, or when the action gives
		/// null and refuseOnNull says so.
		Reply WithGuild(int id, Func<Guild, JsonNode> action, Func<Guild, bool> refuseOnNull = null)
		{
			Guild g;
			if (!Store.Guilds.TryGetValue(id, out g)) return Refused();
			JsonNode result = action(g);
			return result == null && refuseOnNull != null ? Refused() : Ok(result);
		}

		static Member Joined(Guild g, int uid) { return g.Members.FirstOrDefault(m => m.Uid == uid && m.Status == Member.Joined); }
		static int Count(Guild g) { return g.Members.Count(m => m.Status == Member.Joined); }
		int Trophy(Guild g) { return g.Members.Where(m => m.Status == Member.Joined).Sum(m => Store.Player(m.Uid)?.LeaguePoint ?? 0); }

		void Edit(Guild g, JsonNode info)
		{
			if (info == null) return;
			if (!string.IsNullOrEmpty((string)info["name"])) g.Name = (string)info["name"];
			g.Tag = (string)info["guildTag"] ?? g.Tag ?? "";
			g.Introduction = (string)info["Introduction"] ?? g.Introduction ?? "";
			g.Country = (string)info["localCountryCode"] ?? g.Country ?? "";
			g.Type = (int?)info["type"] is int t && t >= OpenGuild && t <= ClosedGuild ? t : (g.Type == 0 ? OpenGuild : g.Type);
			g.NecTrophy = (int?)info["necTrophy"] ?? g.NecTrophy;
			g.CoatArms = (int?)info["coatArms"] ?? g.CoatArms;
			g.TitleMark = (int?)info["titleMark"] ?? g.TitleMark;
		}

		void Join(Guild g, int uid, int role, int line = LineJoin)
		{
			foreach (Guild other in Store.Guilds.Values) other.Members.RemoveAll(m => m.Uid == uid && m.Status == Member.Petition);
			g.Members.Add(new Member { Uid = uid, Role = role, Status = Member.Joined, Approval = Now });
			Line(g, uid, line, Store.Player(uid)?.Name ?? "", "", "", role);
		}

		/// Takes a member out; a leader who leaves hands the lead to the highest, longest member,
		/// and a guild left with no member is closed.
		bool Leave(Guild g, int uid, int line, int by = 0)
		{
			Member m = Joined(g, uid);
			g.Members.RemoveAll(x => x.Uid == uid);
			if (m == null) return false;
			if (line != 0) Line(g, by == 0 ? uid : by, line, Store.Player(uid)?.Name ?? "", "", "", m.Role);
			Member next = g.Members.Where(x => x.Status == Member.Joined).OrderBy(x => x.Role).ThenBy(x => x.Approval).FirstOrDefault();
			if (next == null) Store.Guilds.Remove(g.Id);
			else if (m.Role == RoleLeader) next.Role = RoleLeader;
			return true;
		}

		void Line(Guild g, int uid, int type, string target, string option, string message, int role = 0)
		{
			g.TimeLine.Add(new TimeLineEntry { Id = Store.NewEntryId(), Uid = uid, SendType = 2, Type = type, TargetName = target, OptionName = option, Message = message, Role = role, Time = Now });
		}

		JsonObject GuildData(Guild g)
		{
			return new JsonObject
			{
				["id"] = g.Id, ["name"] = g.Name, ["necTrophy"] = g.NecTrophy, ["coatArms"] = g.CoatArms, ["Introduction"] = g.Introduction,
				["type"] = g.Type, ["localCountryCode"] = g.Country, ["guildTotalTrophy"] = Trophy(g), ["guildTreasurePoint"] = g.TreasurePoint,
				["memberCount"] = Count(g), ["guildTag"] = g.Tag, ["lastRanking"] = g.LastRanking, ["titleMark"] = g.TitleMark,
				["members"] = new JsonArray(g.Members.Select(m =>
				{
					Player p = Store.Player(m.Uid);
					JsonObject leader = Leader(p);
					return (JsonNode)new JsonObject
					{
						["uid"] = m.Uid, ["name"] = p?.Name ?? "", ["role"] = m.Role, ["status"] = m.Status, ["approvalDateTime"] = Date(m.Approval),
						["trophyPoint"] = p == null ? 0 : p.LeaguePoint, ["titleMark"] = g.TitleMark, ["playerLv"] = Level(p == null ? 0 : p.TotalExp),
						["donation"] = m.Donation, ["dragonMasId"] = Copy(leader["dragonMasId"]), ["dragonExp"] = Copy(leader["dragonExp"]),
						["actionPoint"] = m.ActionPoint, ["treasurePoint"] = m.TreasurePoint,
					};
				}).ToArray()),
			};
		}
	}
}
