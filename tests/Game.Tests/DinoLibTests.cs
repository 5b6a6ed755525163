using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DinosaurLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// DinosaurLib: the server API (DApiAccess, GameAuthentication) against the server stand-in,
	/// breeding odds, analytics and the debug commands.
	public class DinoLibTests
	{
		/// The screen that asked: DApiAccess reports to it through SendMessage("Received").
		class Screen : MonoBehaviour
		{
			public readonly List<DApiAccessResult> results = new List<DApiAccessResult>();
			void Received(DApiAccessResult p) { results.Add(p); }
		}

		static GameServer.Server Server { get { return TestServer.Server; } }

		/// A screen with the API component on it, as the callers AddComponent it.
		static T Api<T>(out Screen screen) where T : DApiAccess
		{
			EngineLoop.Reset();
			GameObject go = new GameObject("Screen");
			screen = go.AddComponent<Screen>();
			T api = go.AddComponent<T>();
			api.SetSendMsg(go, "Received");
			return api;
		}

		static DApiAccessResult Run(Screen screen, IEnumerator call)
		{
			int before = screen.results.Count;
			screen.StartCoroutine(call);
			bool answered = EngineLoop.RunUntil(() => screen.results.Count > before || EngineLoop.Exceptions.Count > 0, 100000);
			Assert.Empty(EngineLoop.Exceptions);
			Assert.True(answered);
			return screen.results.Last();
		}

		static DApiAccessResult Ok(DApiAccessResult result)
		{
			Assert.True(result.code == DApiAccessResult.EnumResult.RECEV_OK, result.code + ": " + result.msg);
			return result;
		}

		static void LoadMasters()
		{
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Ok(Run(screen, api.GetAllMasterData()));
		}

		/// A new account as the first start makes it: createPlayer, then the fresh save of
		/// DinoDataInit, with the id and token kept where TipsGUI keeps them.
		static AuthenticationResult NewPlayer(string name)
		{
			LoadMasters();
			Screen screen;
			GameAuthentication auth = Api<GameAuthentication>(out screen);
			DApiAccessResult created = Run(screen, auth.CreatePlayer(name));
			Ok(created);
			var account = (AuthenticationResult)created.apiObjData;
			AccountManager.SetStoragePlayerId(account.uid);
			AccountManager.SetAuthenticationToken(account.token);

			DinoDataInit init = screen.gameObject.AddComponent<DinoDataInit>();
			screen.StartCoroutine(init.PlayerDataInit(account.uid, name, 1));
			EngineLoop.RunFrames(2);
			return account;
		}

		[Fact]
		public void CreatePlayerInitialisesItsDataAndLogsInWithItsToken()
		{
			AuthenticationResult account = NewPlayer("Rex");
			Assert.Equal(account.uid, DApiReceiverData.playerData.playerNo);
			Assert.Equal("Rex", DApiReceiverData.playerData.playerName);
			Assert.Equal(DApiReceiverData.dinosaurMasters.Length, DApiReceiverData.playerData.dinosaurCollectionDetails.Length);

			Screen screen;
			GameAuthentication auth = Api<GameAuthentication>(out screen);
			DApiAccessResult login = Run(screen, auth.AuthenticationTokenGet());
			var token = (GameAuthentication.AuthenticationTokenResult)login.apiObjData;
			Assert.Equal(account.uid, token.uid);
			Assert.Equal(Server.Store.Player(account.uid).ContinueId, AccountManager.GetAuthenticationContinueId());
		}

		[Fact]
		public void SavedPlayerDataComesBackFromTheServer()
		{
			AuthenticationResult account = NewPlayer("Saver");
			DApiReceiverData.playerData.statusInfo.coins = 4321;
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 2, posX = 3, posZ = 4, dinosaurNo = new List<System.DateTime>() });

			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Ok(Run(screen, api.SetPlayerData(account.uid, 1, AccountManager.SetSendPlayerData(), false)));

			DApiReceiverData.playerData.statusInfo.coins = 0;
			DApiReceiverData.habitatDataLists.Clear();
			Ok(Run(screen, api.GetPlayerStatusData(account.uid, false)));
			Ok(Run(screen, api.GetMapAllLists(account.uid)));
			Assert.Equal(4321, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal("Saver", DApiReceiverData.playerData.playerName);
			Assert.Equal(3, DApiReceiverData.habitatDataLists.Single().posX);
		}

		[Fact]
		public void GetAllMasterDataFillsTheMasterTablesFromTheServer()
		{
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			DApiAccessResult result = Run(screen, api.GetAllMasterData());

			Ok(result);
			var master = Server.Seed["master"];
			Assert.Equal(master["masterDinosaurInfo"].AsArray().Count, DApiReceiverData.dinosaurMasters.Length);
			Assert.Equal((string)master["masterDinosaurInfo"][0]["name"], DApiReceiverData.dinosaurMasters[0].name);
			Assert.Equal(master["masterHabitatInfo"].AsArray().Count, DApiReceiverData.masterHabitatLists.Length);
		}
	}
}
