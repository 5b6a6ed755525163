// Stand-in of the game's HTTP server: player data routes (HttpRequestsPlayerdata/: save and load,
// server time, logs, analytics, billing history) and the receipt routes (HttpRequestsPayment/),
// which refuse every receipt.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		/// The form fields of a packed save (DApiAccess.PackPlayerData), stored as sent.
		static readonly string[] SaveFields =
		{
			"dinosaurData", "mapHabitatData", "mapDecorationData", "mapNestData", "mapLabData", "mapExploreCampData",
			"mapFoodHouseData", "mapObstacleData", "mapCoinPotData", "mapJewelMineData", "mapStorageData", "mapEvolutionData",
			"mapMagicTempleData", "mapMelranorMansionData", "mapVariousData", "statusInfo", "goalInfo", "leagueInfo",
		};

		/// What getAllMapData returns, besides mapVariousData.
		static readonly string[] MapFields =
		{
			"dinosaurData", "mapHabitatData", "mapDecorationData", "mapNestData", "mapLabData", "mapFoodHouseData",
			"mapObstacleData", "mapCoinPotData", "mapJewelMineData", "mapStorageData", "mapEvolutionData",
			"mapMagicTempleData", "mapMelranorMansionData",
		};

		/// The analytics queues (DApiAccess.MakeEffectMeasureDataToDinosaurApi), packed like a save.
		static readonly string[] EffectFields =
		{
			"memberShipStMeasureInTotal", "effectMeasureCoinJewels", "effectMeasureBillings", "effectMeasureDinosaurSells",
			"effectMeasureGoals", "effectMeasureEggs", "effectMeasureLabs", "effectMeasureBattleInfos", "effectMeasureFoods",
			"effectEvolutionLabs", "effectCollectionRewards", "effectMeasureTickets", "effectMeasureDailyBonuses", "effectMeasureJewelAdds",
		};

		void AddPlayerRoutes()
		{
			Route("getPstDate", r => Ok(new JsonObject { ["utcDateTime"] = Date(Now) }));

			// getPlayerData/{playerNo}/0: statusInfo is null for a player who never saved.
			Route("getPlayerData", r =>
			{
				Player p = Store.Player(r.Int(0));
				return Zipped(new JsonObject
				{
					["statusInfo"] = Copy(Saved(p, "statusInfo")),
					["goalInfo"] = Copy(Saved(p, "goalInfo")),
					["leagueInfo"] = Copy(Saved(p, "leagueInfo")),
					["billingCnt"] = p == null ? 0 : p.BillingCount,
					["billingTotalPrice"] = p == null ? 0 : p.BillingTotalPrice,
					["giftReceiveLimitTime"] = Copy(Seed["giftReceiveLimitTime"]),
				});
			});

			Route("getAllMapData", r =>
			{
				Player p = Store.Player(r.Int(0));
				var datas = new JsonObject();
				foreach (string field in MapFields) datas[field] = Copy(Saved(p, field));
				datas["mapVariousData"] = Copy(Saved(p, "mapVariousData"));
				return Zipped(datas);
			});

			// setPlayerData/{playerNo}/{mode}/{token}: refused unless the token is the player's own.
			Route("setPlayerData", r =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null || p.Token != r.Arg(2)) return Refused();
				Save(p, r);
				return Ok(1);
			});

			// setEffectMeasureData/{uid}/: the analytics queues together with a save.
			Route("setEffectMeasureData", r =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null) return Refused();
				Save(p, r);
				KeepEffects(p.Uid, r);
				return Ok(1);
			});

			// setBillingHistory/{uid}/?overlapCode=: counts the purchase once per overlap code.
			Route("setBillingHistory", r =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null) return Refused();
				return Once(r, p.Uid, () =>
				{
					JsonNode billing = r.Json("effectMeasureBillings");
					Store.Logs.Add(("billing", p.Uid, billing));
					int item = billing?["itemMstId"] == null ? 0 : (int)billing["itemMstId"];
					JsonNode product = Master["masterPurchase"]["items"].AsArray().FirstOrDefault(i => (int)i["id"] == item);
					p.BillingCount++;
					p.BillingTotalPrice += product == null ? 0 : (int)(double)product["price"];
					return 1;
				});
			});

			// setTreasureGetItemHistories/{playerNo}: a save with the guild treasure items taken.
			Route("setTreasureGetItemHistories", r =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null) return Refused();
				Save(p, r);
				Store.Logs.Add(("guildTreasureItemHistory", p.Uid, r.Packed("guildTreasureItemHistory")));
				return Ok(1);
			});

			Route("setUserActionLog", r => Log("action", r, new JsonObject { ["key"] = r.F("key"), ["message"] = r.F("message") }));
			Route("errorLogSetting", r => Log("error", r, new JsonObject { ["type"] = r.F("type"), ["message"] = r.PackedText("message") }));

			// Receipt verification always refuses: result false, status 3 when the same receipt came before.
			Route("androidVerifyReceipt", r => RefuseReceipt(r.Int(0), r.Q("signed_data")));
			Route("iosItunesVerifyReceipt", r => RefuseReceipt(r.Int(0), r.Escaped("receiptData")));
		}

		static JsonNode Saved(Player p, string field)
		{
			JsonNode n;
			return p != null && p.Data.TryGetValue(field, out n) ? n : null;
		}

		/// Keeps each field of a packed save that the request carries; one sent empty becomes null.
		static void Save(Player p, Request r)
		{
			foreach (string field in SaveFields)
				if (r.Form.ContainsKey(field)) p.Data[field] = r.Packed(field);
		}

		void KeepEffects(int uid, Request r)
		{
			foreach (string field in EffectFields)
				if (r.Form.ContainsKey(field)) Store.Logs.Add(("effect:" + field, uid, r.Packed(field)));
		}

		Reply Log(string kind, Request r, JsonNode value)
		{
			Store.Logs.Add((kind, r.Int(0), value));
			return Ok(1);
		}

		Reply RefuseReceipt(int uid, string receipt)
		{
			bool again = Store.Receipts.Any(x => x.Receipt == receipt);
			Store.Receipts.Add((uid, receipt));
			return Ok(new JsonObject { ["result"] = false, ["status"] = again ? 3 : 2 });
		}

		/// Applies a request once per overlap code (query overlapCode) and gives retries the same reply.
		Reply Once(Request r, int uid, Func<JsonNode> apply)
		{
			string code = r.Q("overlapCode");
			if (code.Length == 0) return Ok(apply());
			string key = r.Route + "/" + uid + "/" + code;
			JsonNode done;
			if (!Store.Overlaps.TryGetValue(key, out done)) Store.Overlaps[key] = done = apply();
			return Ok(Copy(done));
		}
	}
}
