// Stand-in of the game's HTTP server: master data routes (HttpRequestsMasterdata/, HttpRequests/,
// GameHelps/), served from seed.json.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		JsonObject Master { get { return Seed["master"].AsObject(); } }

		void AddMasterRoutes()
		{
			Route("getApiVersion", r => Ok(Copy(Seed["apiVersion"])));
			Route("getAllMasterData", r => Zipped(Copy(Master)));
			Route("getMasterDinosaur", r => Ok(Copy(Master["masterDinosaurInfo"])));
			Route("getMasterMapObject", r =>
			{
				string[] tables = { null, "masterHabitatInfo", "masterDecoration", "masterNest", "masterFoodHouse", "masterObstacle" };
				int kind = r.Int(0);
				if (kind < 1 || kind >= tables.Length) return Refused();
				return Ok(new JsonObject { ["MasterMapObject"] = Copy(Master[tables[kind]]) });
			});
			Route("getMasterPurchase", r => Ok(Copy(Master["masterPurchase"])));
			Route("getMasterFood", r => Ok(Copy(Master["masterFood"])));
			Route("getMasterDinosaurNameList", r => Ok(Copy(Master["masterNameList"])));
			Route("getMasterDinosaurAttribute", r => Ok(Copy(Master["masterDinosaurAttribute"])));
			Route("getMasterExpand", r => Ok(Copy(Master["masterExpand"])));
			Route("getMasterPlayerLevelLimit", r => Ok(Copy(Master["masterPlayerLevelLimit"])));
			Route("getMasterPlayerLvUpTotalExp", r => Ok(Copy(Master["masterPlayerLvUpTotalExp"])));
			Route("getMasterAnnouncement", r => Ok(Copy(Master["masterAnnouncement"])));

			// getUserMasterGoal/{uid}/{lang}/{clearAreaId}/{level}/{os}: the goals that the player's
			// cleared area and level have released, one group per goal type, the group at index N
			// holding the goals of type N (the client indexes the groups by type).
			Route("getUserMasterGoal", r =>
			{
				int clearArea = r.Int(2), level = r.Int(3);
				var released = Seed["goals"].AsArray().SelectMany(group => group["items"].AsArray())
					.Where(g => (int)g["level"] <= level && (int)g["releaseArea"] <= clearArea).ToList();
				int types = released.Count == 0 ? 0 : released.Max(g => (int)g["type"]) + 1;
				var goals = new JsonArray();
				for (int type = 0; type < types; type++)
					goals.Add(new JsonObject { ["Type"] = type, ["items"] = new JsonArray(released.Where(g => (int)g["type"] == type).Select(Copy).ToArray()) });
				return Ok(goals);
			});

			// getMasterInitMapInfo/1 is the whole first map; getMasterInitMapInfo/{n}/ gives the
			// obstacles of expansion n (expansion 1's are the first map's).
			Route("getMasterInitMapInfo", r =>
			{
				int expand = r.Int(0);
				if (expand <= 1) return Ok(Copy(Seed["initMap"]));
				return Ok(new JsonObject { ["mapObstacleData"] = Copy(Seed["expandObstacles"][expand.ToString()]) ?? new JsonArray() });
			});

			// getMasterBreedInfo/{clearAreaId}/{level}/{os}: the breeding tables of the level band the
			// player is in; masterBreedMaxPeriod is the band's top level, so the client asks again
			// only past it.
			Route("getMasterBreedInfo", r =>
			{
				int level = r.Int(1);
				JsonNode band = Seed["breed"].AsArray().FirstOrDefault(b => (int)b["maxLevel"] >= level) ?? Seed["breed"].AsArray().Last();
				return Zipped(new JsonObject
				{
					["masterBreedBase"] = Copy(band["masterBreedBase"]),
					["masterExBreedSpecial"] = Copy(band["masterExBreedSpecial"]),
					["masterBreedMaxPeriod"] = (int)band["maxLevel"],
				});
			});

			Route("getAreaInfoSummary", r => Ok(new JsonArray(Seed["areas"].AsArray().Select(a => Copy(a["area"])).ToArray())));

			// getAreaInfo/{areaId}: the area with its stages and the battle settings.
			Route("getAreaInfo", r =>
			{
				int id = r.Int(0);
				JsonNode area = Seed["areas"].AsArray().FirstOrDefault(a => (int)a["area"]["id"] == id);
				if (area == null) return Refused();
				JsonNode setting = Seed["battleSetting"];
				return Ok(new JsonObject
				{
					["mDinosaurBattleArea"] = Copy(area["area"]),
					["mDinosaurBattleStage"] = Copy(area["stages"]),
					["battleCriticalAttack"] = Copy(setting["battleCriticalAttack"]),
					["battleCriticalRate"] = Copy(setting["battleCriticalRate"]),
					["battleComboAttack"] = Copy(setting["battleComboAttack"]),
				});
			});

			Route("ddhelp", r => new Reply { Shape = Shape.Html, Html = "<html><body><h1>Help</h1><p>" + System.Net.WebUtility.HtmlEncode((string)Seed["helpText"]) + "</p></body></html>" });
		}

		/// The player level for a total experience, from masterPlayerLvUpTotalExp.
		int Level(int totalExp)
		{
			int level = 1;
			foreach (JsonNode row in Master["masterPlayerLvUpTotalExp"].AsArray())
				if ((int)row["nesExp"] <= totalExp && (int)row["level"] > level) level = (int)row["level"];
			return level;
		}

		JsonNode MasterDinosaur(int id)
		{
			return Master["masterDinosaurInfo"].AsArray().FirstOrDefault(d => (int)d["id"] == id);
		}
	}
}
