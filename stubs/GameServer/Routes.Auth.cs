// Stand-in of the game's HTTP server: account routes (HttpRequestsGameAuthentication/): new players,
// login tokens, terms, moving to another device, push tokens, logout and delete.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		static readonly Random random = new Random();

		void AddAuthRoutes()
		{
			// createPlayer/?os=&localLanguageCode=&nickName=&localCountryCode=&appVersion=
			Route("createPlayer", r =>
			{
				Player p = NewPlayer(r.Q("nickName"));
				p.Os = r.Q("os"); p.Language = r.Q("localLanguageCode"); p.Country = r.Q("localCountryCode"); p.AppVersion = r.Q("appVersion");
				return Ok(new JsonObject
				{
					["uid"] = p.Uid, ["nickName"] = p.NickName, ["status"] = 1, ["token"] = p.Token,
					["continueId"] = p.ContinueId, ["pass"] = p.ContinuePass, ["announceInfos"] = Copy(Seed["announceInfos"]),
				});
			});

			// authenticationTokenGet/{playerId}/{mode}/?token=&imei=&os=&...: uid 0 (a new game) unless
			// the token is the player's own.
			Route("authenticationTokenGet", r =>
			{
				Player p = Store.Player(r.Int(0));
				if (p == null || p.Token != r.Q("token"))
					return Ok(new JsonObject { ["uid"] = 0, ["continueId"] = "", ["continuePW"] = "", ["token"] = "", ["status"] = 0, ["contract"] = 0 });
				p.Imei = r.Q("imei"); p.Os = r.Q("os"); p.Language = r.Q("localLanguageCode"); p.Country = r.Q("localCountryCode"); p.AppVersion = r.Q("appVersion");
				p.LastLogin = Now;
				return Ok(new JsonObject
				{
					["uid"] = p.Uid, ["continueId"] = p.ContinueId, ["continuePW"] = p.ContinuePass,
					["token"] = p.Token, ["status"] = p.Status, ["contract"] = p.Contract,
				});
			});

			Route("registContract", r => WithPlayer(r, p => { p.Contract = 1; return 1; }));
			Route("authenticationPlayerIdPw", r => WithPlayer(r, p => p.ContinueId == r.F("id") && p.ContinuePass == r.F("pass") ? 1 : 0));

			// makeContinueInfo/{playerId}/?imei=&pass=&gcId=: sets the password that moves the account.
			Route("makeContinueInfo", r => WithPlayer(r, p =>
			{
				if (r.Q("pass").Length > 0) p.ContinuePass = r.Q("pass");
				return new JsonObject { ["continueId"] = p.ContinueId, ["continueDate"] = Date(Now) };
			}));

			// updateContinuePassword/{uid}/ [token, pass]: 1 when changed.
			Route("updateContinuePassword", r => WithPlayer(r, p =>
			{
				if (p.Token != r.F("token") || r.F("pass").Length == 0) return 0;
				p.ContinuePass = r.F("pass");
				return 1;
			}));

			// userContinue/{os}/{mode}/{playerId}/{token} [continueId, pass]: mode 1 finds the account
			// (status 2), mode 2 moves it to this device with a new token (status 1); status 0 when the
			// id and password match no account.
			Route("userContinue", r =>
			{
				Player p = Store.Players.Values.FirstOrDefault(x => x.ContinueId == r.F("continueId") && x.ContinuePass == r.F("pass"));
				if (p == null) return Ok(new JsonObject { ["status"] = 0, ["nickName"] = "", ["totalExp"] = 0, ["uid"] = 0, ["token"] = "" });
				bool move = r.Int(1) == 2;
				if (move) p.Token = NewToken();
				return Ok(new JsonObject { ["status"] = move ? 1 : 2, ["nickName"] = p.Name, ["totalExp"] = p.TotalExp, ["uid"] = p.Uid, ["token"] = move ? p.Token : "" });
			});

			Route("setPushNotificationToken", r => WithPlayer(r, p => { p.PushToken = r.Arg(1); return 1; }));
			Route("setFcmRegistId", r => WithPlayer(r, p => { p.FcmToken = r.Q("registrationId"); return 1; }));
			Route("setGcmRegistId", r => WithPlayer(r, p => { p.GcmRegistId = r.Q("registrationId").Length > 0 ? r.Q("registrationId") : r.F("registrationId"); return 1; }));
			Route("delDuplePlayerInfo", r => Log("delDuplePlayerInfo", r, new JsonObject { ["uiid"] = r.Arg(1), ["os"] = r.Arg(2) }));

			// logout/{playerId}/?uiid=: uploads the analytics queues.
			Route("logout", r => WithPlayer(r, p => { KeepEffects(p.Uid, r); return 1; }));

			Route("userDelete", r => WithPlayer(r, p =>
			{
				Store.Players.Remove(p.Uid);
				foreach (var link in Store.Friends.Keys.Where(k => k.Item1 == p.Uid || k.Item2 == p.Uid).ToList()) Store.Friends.Remove(link);
				foreach (Guild g in Store.Guilds.Values.ToList()) Leave(g, p.Uid, 0);
				return 1;
			}));
		}

		/// Registers a new player, as createPlayer does; tests may call it to set up accounts.
		public Player CreatePlayer(string nickName)
		{
			lock (Store) return NewPlayer(nickName);
		}

		Player NewPlayer(string nickName)
		{
			var p = new Player
			{
				Uid = Store.NewPlayerId(), NickName = nickName, Token = NewToken(),
				ContinueId = random.Next(10000000, 99999999).ToString(), ContinuePass = NewToken().Substring(0, 8),
				Created = Now, LastLogin = Now,
			};
			Store.Players.Add(p.Uid, p);
			return p;
		}

		static string NewToken() { return Guid.NewGuid().ToString("N"); }

		/// Runs a route on the player named by the first path value; refused when there is none.
		Reply WithPlayer(Request r, Func<Player, JsonNode> action)
		{
			Player p = Store.Player(r.Int(0));
			return p == null ? Refused() : Ok(action(p));
		}
	}
}
