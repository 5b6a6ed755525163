// Stand-in of the game's HTTP server: arena and league routes (HttpRequestsPlayerdata/): opponents,
// battle results and points, rankings, the league season of seed.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// ArenaBattle.BattleResultKind and ArenaManager.Arena_Battle_Kind.
		const int BattleBegin = 1, BattleWin = 2, BattleLose = 3, BattleWithdrawal = 4, LeagueMode = 2;

		JsonObject League { get { return Seed["league"].AsObject(); } }
		bool SeasonOpen { get { return DateTime.Parse((string)League["begin"]) <= Now && Now <= DateTime.Parse((string)League["end"]); } }

		void AddArenaRoutes()
		{
			// ArenaCompetitionPlayer/{uid}/{excludedUid}/{mode}/{opponentUid}/{level}/?battleMembers=:
			// the named opponent, else another arena player nearest in level (in the same league
			// class for league battles), else a computer opponent of seed.json.
			Route("ArenaCompetitionPlayer", r => WithPlayer(r, me =>
			{
				SetTeam(me, r.Q("battleMembers"));
				int excluded = r.Int(1), mode = r.Int(2), opponent = r.Int(3), level = r.Int(4);
				int myClass = (int)LeagueClass(me.LeaguePoint)["id"];
				Player rival = opponent > 0 ? Store.Player(opponent) : ArenaPlayers()
					.Where(x => x.Uid != me.Uid && x.Uid != excluded && Dragons(x, true).Count > 0)
					.Where(x => mode != LeagueMode || (int)LeagueClass(x.LeaguePoint)["id"] == myClass)
					.OrderBy(x => Math.Abs(Level(x.TotalExp) - level)).ThenBy(x => random.Next()).FirstOrDefault();
				JsonNode data = rival != null ? ArenaData(rival)
					: Copy(SeedNearest("arenaOpponents", level).First());
				Five(data["dragonInfo"].AsArray());
				return new JsonObject { ["DinoArenaBattleData"] = data };
			}));

			Route("ArenaPlayerInfo", r => WithPlayer(r, me => new JsonObject { ["DinoArenaBattleData"] = ArenaData(me) }));

			// setArenaBattleHistory/{uid}/{opponent}/{kind}/{mode}/{exp}/{dragonId}/{opponentExp}/
			// {opponentDragonId}/{snatchWin}/{snatchLose}/{treasureSeasonKind}/{treasureId}/
			// ?battleMembers=&overlapCode=: a win takes snatchWin points from the opponent, a loss or
			// withdrawal gives snatchLose to it. A win in a treasure season adds guild treasure points.
			Route("setArenaBattleHistory", r =>
			{
				Player me = Store.Player(r.Int(0));
				if (me == null) return Refused();
				return Once(r, me.Uid, () =>
				{
					SetTeam(me, r.Q("battleMembers"));
					var battle = new ArenaBattle
					{
						Id = Store.NewEntryId(), Uid = me.Uid, Opponent = r.Int(1), Kind = r.Int(2), Mode = r.Int(3), Exp = r.Int(4), DragonId = r.Int(5),
						OpponentExp = r.Int(6), OpponentDragonId = r.Int(7), SnatchWin = r.Int(8), SnatchLose = r.Int(9), Time = Now,
					};
					Store.ArenaBattles.Add(battle);
					Player rival = Store.Player(battle.Opponent);
					if (battle.Kind == BattleWin)
					{
						me.Win++;
						me.SnatchWin += battle.SnatchWin;
						me.LeaguePoint += battle.SnatchWin;
						if (rival != null) rival.LeaguePoint = Math.Max(0, rival.LeaguePoint - battle.SnatchWin);
					}
					else if (battle.Kind == BattleLose || battle.Kind == BattleWithdrawal)
					{
						if (battle.Kind == BattleLose) me.Lose++; else me.Withdrawal++;
						me.SnatchLose += battle.SnatchLose;
						me.LeaguePoint = Math.Max(0, me.LeaguePoint - battle.SnatchLose);
						if (rival != null) rival.LeaguePoint += battle.SnatchLose;
					}
					int season = r.Int(10), treasure = r.Int(11);
					if (treasure == 0) return null;
					Guild guild = Store.GuildOf(me.Uid);
					int points = battle.Kind == BattleWin && season == 1 && guild != null ? (int)League["treasurePointPerWin"] : 0;
					if (points > 0)
					{
						guild.TreasurePoint += points;
						guild.Members.First(m => m.Uid == me.Uid).TreasurePoint += points;
					}
					return new JsonObject { ["treasureSeasonKind"] = season, ["treasureId"] = treasure, ["treasurePointGetKind"] = points > 0 ? 1 : 0, ["treasurePoint"] = points };
				});
			});

			Route("getArenaPointRankingList", r => new Reply
			{
				Shape = Shape.ZippedRaw,
				Datas = new JsonObject { ["DinoArenaBattleData"] = new JsonArray(ArenaPlayers().Select(p => (JsonNode)ArenaData(p)).ToArray()) },
			});

			// getLeagueInfo/{uid}: null outside the season.
			Route("getLeagueInfo", r =>
			{
				Player me = Store.Player(r.Int(0));
				return Zipped(new JsonObject { ["LeagueInfo"] = me == null || !SeasonOpen ? null : LeagueInfo(me) });
			});

			// setOrbRecovery/{uid}/{kind}/{value}?overlapCode=
			Route("setOrbRecovery", r =>
			{
				Player me = Store.Player(r.Int(0));
				if (me == null) return Refused();
				return Once(r, me.Uid, () =>
				{
					me.OrbRecoveries++;
					Store.Logs.Add(("orbRecovery", me.Uid, new JsonObject { ["kind"] = r.Int(1), ["value"] = r.Int(2) }));
					return 1;
				});
			});

			// checkTryArenaLeague/{uid}/{orbs}/?battleMembers=: 1 (may start) with an orb, a team and an
			// open season, else 2. This reply alone carries its payload under "data".
			Route("checkTryArenaLeague", r =>
			{
				Player me = Store.Player(r.Int(0));
				if (me == null) return Refused();
				SetTeam(me, r.Q("battleMembers"));
				bool enable = r.Int(1) > 0 && me.Team.Count > 0 && SeasonOpen;
				return new Reply { Shape = Shape.DataKey, Datas = new JsonObject { ["arenaLeageCheckResult"] = enable ? 1 : 2, ["snatcBonus"] = Copy(League["snatchBonus"]) } };
			});
		}

		/// The battle members sent as comma-separated master ids; an empty list keeps the last team.
		static void SetTeam(Player p, string members)
		{
			var ids = members.Split(',').Select(s => { int v; return int.TryParse(s, out v) ? v : 0; }).Where(v => v > 0).ToList();
			if (ids.Count > 0) p.Team = ids;
		}

		/// The entries of a list of seed.json (computer opponents, helpers), the nearest in level first.
		IEnumerable<JsonNode> SeedNearest(string list, int level)
		{
			return Seed[list].AsArray().OrderBy(n => Math.Abs((int)n["level"] - level));
		}

		/// Players who have entered the arena, best first.
		List<Player> ArenaPlayers()
		{
			return Store.Players.Values.Where(p => p.Team.Count > 0 || p.Win + p.Lose + p.Withdrawal > 0)
				.OrderByDescending(p => p.LeaguePoint).ThenBy(p => p.Uid).ToList();
		}

		/// The league class (MasterLeagueClassInfo) whose point range holds the points.
		JsonNode LeagueClass(int points)
		{
			JsonArray classes = League["classes"].AsArray();
			return classes.FirstOrDefault(c => (int)c["pointMin"] <= points && points <= (int)c["pointMax"])
				?? (points < (int)classes[0]["pointMin"] ? classes[0] : classes[classes.Count - 1]);
		}

		JsonObject ArenaData(Player p)
		{
			List<Player> ranked = ArenaPlayers();
			int myClass = (int)LeagueClass(p.LeaguePoint)["id"];
			Guild guild = Store.GuildOf(p.Uid);
			return new JsonObject
			{
				["uid"] = p.Uid, ["exp"] = p.TotalExp, ["name"] = p.Name, ["win"] = p.Win, ["lose"] = p.Lose, ["withDrawal"] = p.Withdrawal,
				["globalRanking"] = ranked.IndexOf(p) + 1,
				["leagueRanking"] = ranked.Where(x => (int)LeagueClass(x.LeaguePoint)["id"] == myClass).ToList().IndexOf(p) + 1,
				["leaguePoint"] = p.LeaguePoint, ["titleMark"] = guild == null ? 0 : guild.TitleMark,
				["snatchPoint"] = new JsonObject { ["snatchWin"] = p.SnatchWin, ["snatchLose"] = p.SnatchLose, ["snatcBonus"] = Copy(League["snatchBonus"]) },
				["dragonInfo"] = Five(Dragons(p, true)),
			};
		}

		/// The client reads a team of five places; an empty place has master id 0.
		static JsonArray Five(JsonArray team)
		{
			while (team.Count < 5) team.Add(new JsonObject { ["dragonMasId"] = 0 });
			return team;
		}

		JsonObject LeagueInfo(Player me)
		{
			JsonNode myClass = LeagueClass(me.LeaguePoint);
			var rivals = ArenaPlayers().Where(x => (int)LeagueClass(x.LeaguePoint)["id"] == (int)myClass["id"]).Select(x => (JsonNode)ArenaData(x)).ToArray();
			var mine = Store.ArenaBattles.Where(b => b.Mode == LeagueMode && b.Kind != BattleBegin);
			return new JsonObject
			{
				["playerLeaguePoint"] = me.LeaguePoint,
				["beforeLeagueRanking"] = 0,
				["infoBase"] = new JsonObject
				{
					["id"] = Copy(League["id"]), ["leagueClassId"] = Copy(myClass["id"]), ["beforeLeagueClassId"] = Copy(myClass["id"]),
					["leagueJoinCount"] = mine.Count(b => b.Uid == me.Uid), ["leaguePrizeInfo"] = Copy(League["prizes"]), ["leagueTopPrizeInfo"] = Copy(League["topPrizes"]),
					["beginDatetime"] = Copy(League["begin"]), ["endDatetime"] = Copy(League["end"]), ["leagueClassUpdate"] = Copy(League["begin"]),
					["leagueMaxPoint"] = Store.Players.Values.Select(p => p.LeaguePoint).DefaultIfEmpty(0).Max(), ["leagueChangeKind"] = 0,
				},
				["masterLeagueClassInfos"] = Copy(League["classes"]),
				["leagueRankings"] = new JsonArray(rivals),
				["topPlayerRankings"] = new JsonArray(rivals.Take(1).Select(Copy).ToArray()),
				["attackLogs"] = new JsonArray(mine.Where(b => b.Uid == me.Uid)
					.Select(b => LeagueLog(b, b.Opponent, b.OpponentExp, b.OpponentDragonId, b.Kind == BattleWin ? b.SnatchWin : -b.SnatchLose)).ToArray()),
				["defenseLogs"] = new JsonArray(mine.Where(b => b.Opponent == me.Uid)
					.Select(b => LeagueLog(b, b.Uid, b.Exp, b.DragonId, b.Kind == BattleWin ? -b.SnatchWin : b.SnatchLose)).ToArray()),
			};
		}

		JsonNode LeagueLog(ArenaBattle b, int uid, int exp, int dragonId, int points)
		{
			return new JsonObject
			{
				["id"] = b.Id, ["uid"] = uid, ["exp"] = exp, ["name"] = Store.Player(uid)?.Name ?? "", ["dragonId"] = dragonId,
				["actionDatetime"] = Date(b.Time), ["fluctuationPoint"] = points,
			};
		}
	}
}
