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

		/// The master data a new game loads first, as TipsGUI does: all tables, then the goals.
		static void LoadMasters()
		{
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Ok(Run(screen, api.GetAllMasterData()));
			Ok(Run(screen, api.GetUserMasterGoal(0, 1, 4)));
		}

		/// A new account as the first start (TipsGUI) makes it: createPlayer, keeping the id and
		/// token, then the fresh save of DinoDataInit and the first map.
		static AuthenticationResult NewPlayer(string name)
		{
			LoadMasters();
			Screen screen;
			GameAuthentication auth = Api<GameAuthentication>(out screen);
			var account = (AuthenticationResult)Ok(Run(screen, auth.CreatePlayer(name))).apiObjData;
			AccountManager.SetStoragePlayerId(account.uid);
			AccountManager.SetAuthenticationToken(account.token);

			DinoDataInit init = screen.gameObject.AddComponent<DinoDataInit>();
			screen.StartCoroutine(init.PlayerDataInit(account.uid, name, 1));
			EngineLoop.RunFrames(2);
			Ok(Run(screen, auth.InitMapInfoData()));
			return account;
		}

		[Fact]
		public void GetAllMasterDataFillsTheMasterTablesFromTheServer()
		{
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Ok(Run(screen, api.GetAllMasterData()));
			var master = Server.Seed["master"];
			Assert.Equal(master["masterDinosaurInfo"].AsArray().Count, DApiReceiverData.dinosaurMasters.Length);
			Assert.Equal((string)master["masterDinosaurInfo"][0]["name"], DApiReceiverData.dinosaurMasters[0].name);
			Assert.Equal(master["masterHabitatInfo"].AsArray().Count, DApiReceiverData.masterHabitatLists.Length);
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
			var token = (GameAuthentication.AuthenticationTokenResult)Ok(Run(screen, auth.AuthenticationTokenGet())).apiObjData;
			Assert.Equal(account.uid, token.uid);
			Assert.Equal(Server.Store.Player(account.uid).ContinueId, AccountManager.GetAuthenticationContinueId());
		}

		[Fact]
		public void SavedPlayerDataComesBackFromTheServer()
		{
			AuthenticationResult account = NewPlayer("Saver");
			DApiReceiverData.playerData.statusInfo.coins = 4321;
			int habitats = DApiReceiverData.habitatDataLists.Count + 1;
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 2, posX = 7.5, posZ = 4, dinosaurNo = new List<System.DateTime>() });

			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Ok(Run(screen, api.SetPlayerData(account.uid, 1, AccountManager.SetSendPlayerData(), false)));

			DApiReceiverData.playerData.statusInfo.coins = 0;
			DApiReceiverData.habitatDataLists.Clear();
			Ok(Run(screen, api.GetPlayerStatusData(account.uid, false)));
			Ok(Run(screen, api.GetMapAllLists(account.uid)));
			Assert.Equal(4321, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal("Saver", DApiReceiverData.playerData.playerName);
			Assert.Equal(habitats, DApiReceiverData.habitatDataLists.Count);
			Assert.Equal(7.5, DApiReceiverData.habitatDataLists.Last().posX);
		}

		static DinosaurData Dino(int masterId, int exp)
		{
			return new DinosaurData { dinosaurMasId = masterId, exp = exp };
		}

		/// The seed's tables: fire with fire breeds fire of rarity 1 or 2 (dinosaurs 1 and 4), and 4
		/// with 5 evolves into 6 once both parents reach its level 20 (exp 76).
		[Fact]
		public void BreedingAndEvolutionDrawFromTheMasterTables()
		{
			NewPlayer("Breeder");
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Run(screen, api.GetMasterBreed(1, 1));
			Assert.NotEmpty(DApiReceiverData.masterBreedBase.breedAttributeItems);

			// Two of id 1 breed only what the tables allow them (ids 1 and 4).
			int[] bred = Enumerable.Range(0, 200).Select(i => DinosaurCombination.DinosaurBreed(Dino(1, 0), Dino(1, 0), 1, false).resultDragonId).Distinct().ToArray();
			Assert.Contains(1, bred);
			Assert.Subset(new HashSet<int> { 1, 4 }, new HashSet<int>(bred));

			Assert.Equal(6, DinosaurCombination.DinosaurEvolution(Dino(4, 76), Dino(5, 76)).resultDragonId);
			Assert.Contains(DinosaurCombination.DinosaurEvolution(Dino(4, 0), Dino(5, 0)).resultDragonId, new[] { 4, 5 });

			DApiReceiverData.masterMasterBreedingFirstLists = new[] { new MasterBreedingFirstList { dragonIDs = new[] { 2, 3 } } };
			DApiReceiverData.playerData.firstBreedListHistories = new List<int> { 2 };
			DinosaurCombination.ResultBreeding first = DinosaurCombination.DinosaurBreed(Dino(1, 0), Dino(1, 0), 1, true);
			Assert.Equal(DinosaurCombination.BreedResultKind.FirstBreedingList, first.kind);
			Assert.Equal(3, first.resultDragonId);

			// A special result (2 from two of id 1) that asks no league class comes to a player
			// without league data.
			MasterExBreedSpecial[] specials = DApiReceiverData.masterExBreedSpecials;
			DApiReceiverData.leagueInfo = null;
			DApiReceiverData.masterExBreedSpecials = new[] { new MasterExBreedSpecial { resultDinosaurMasId = 2, specialCondition = 1,
				exBreedSpecialItems = new[] { new ExBreedSpecialItem { creationFlag = 1, unitDinosaurMasIdA = 1, unitDinosaurMasIdB = 1, ratio = 100 } } } };
			Assert.Equal(2, DinosaurCombination.DinosaurBreed(Dino(1, 0), Dino(1, 0), 1, false).resultDragonId);
			DApiReceiverData.masterExBreedSpecials = specials;
		}

		/// A save made before the stone table gained a kind gets that kind, every level at 0, when
		/// it is loaded; the counts it had stay. One made before the collection gets it, all unseen.
		[Fact]
		public void ALoadedSaveGainsTheStoneKindsAddedSince()
		{
			NewPlayer("Collector");
			StoneData red = DApiReceiverData.playerData.stoneData[0];
			red.stoneDetail[0].count = 7;
			DApiReceiverData.playerData.stoneData = new[] { red };
			DApiReceiverData.playerData.dinosaurCollections = null;
			DApiReceiverData.playerData.dinosaurCollectionViewManages = null;
			DinoDataInit.PlayerDataAppendInit();
			Assert.Equal(new int[DApiReceiverData.dinosaurMasters.Length], DApiReceiverData.playerData.dinosaurCollectionViewManages);
			Assert.Equal(DApiReceiverData.masterStones.Length, DApiReceiverData.playerData.stoneData.Length);
			Assert.Equal(7, StoneUtil.GetStoneData(1).count);
			Assert.Equal(DApiReceiverData.masterStones[1].items.Select(i => i.id), DApiReceiverData.playerData.stoneData[1].stoneDetail.Select(d => d.mStoneID));
			Assert.Equal(0, StoneUtil.GetStoneData(5).count);
		}

		/// A jewel spent is queued with its categories; SendEffectMeasureData uploads the queue with
		/// a save, and only logout, once the server took it, empties it.
		[Fact]
		public void AnalyticsAreQueuedSentAndClearedAtLogout()
		{
			AuthenticationResult account = NewPlayer("Meter");
			EffectMeasureData.dinosaurClear();
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.DINO_KIND_MEAT, 3, 25);

			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			Ok(Run(screen, api.SendEffectMeasureData(account.uid, AccountManager.SetSendPlayerData())));
			var sent = Server.Store.Logs.Last(l => l.Kind == "effect:effectMeasureCoinJewels" && l.Uid == account.uid).Value.AsArray().Single();
			Assert.Equal((int)EnumEffectMeasureCategory1.HABITATS, (int)sent["category1"]);
			Assert.Equal((int)EnumEffectMeasureCurrency.EFFECT_MEASURE_JEWEL, (int)sent["currency"]);
			Assert.Equal(25, (int)sent["expenditure"]);
			Assert.Single(EffectMeasureData.effectMeasureCoinJewels);

			GameAuthentication auth = Api<GameAuthentication>(out screen);
			Ok(Run(screen, auth.Logout(account.uid, PlatformManager.GetUIID())));
			Assert.Empty(EffectMeasureData.effectMeasureCoinJewels);
		}

		/// The old device sets a password and gets its takeover code; the new device moves the
		/// account with code and the current password, and gets a new token.
		[Fact]
		public void DeviceChangeMovesTheAccountWithCodeAndPassword()
		{
			AuthenticationResult account = NewPlayer("Mover");
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			var code = (DeviceChangeCodeData)Ok(Run(screen, api.GetDeviceChangeCode(account.uid, "first"))).apiObjData;
			Assert.Equal(Server.Store.Player(account.uid).ContinueId, code.continueId);
			Assert.Equal(1, (int)Ok(Run(screen, api.UpdateContinuePassword(account.uid, account.token, "second"))).apiObjData);

			AccountManager.SetStoragePlayerId(0);
			var refused = (DeviceChangeData)Ok(Run(screen, api.GetDeviceChange(2, "first", code.continueId, ""))).apiObjData;
			Assert.Equal(0, refused.uid);
			var moved = (DeviceChangeData)Ok(Run(screen, api.GetDeviceChange(2, "second", code.continueId, ""))).apiObjData;
			Assert.Equal(account.uid, moved.uid);
			Assert.Equal("Mover", moved.nickName);
			Assert.NotEqual(account.token, moved.token);
			Assert.Equal(Server.Store.Player(account.uid).Token, moved.token);
		}

		/// The debug menu's stone command, on its button object: 50 of each first-level stone and
		/// 10 of each fourth-level one.
		[Fact]
		public void StoneDebugCommandAddsStones()
		{
			NewPlayer("Debugger");
			DebugCommander command = new GameObject("DebugCommander").AddComponent<StoneDebug>();
			command.Take();
			Assert.Equal(50, StoneUtil.GetStoneData(1).count);
			Assert.Equal(10, StoneUtil.GetStoneData(4).count);
			Assert.Equal(50, StoneUtil.GetStoneData(5).count);
			Assert.Equal(0, StoneUtil.GetStoneData(2).count);
		}

		/// A reply whose code is not 1 is tried three times, then reported with the code it got.
		[Fact]
		public void ARefusedSaveIsTriedThreeTimesThenReportedAsAnError()
		{
			AuthenticationResult account = NewPlayer("Refused");
			AccountManager.SetAuthenticationToken("not-the-players");
			Screen screen;
			DApiAccess api = Api<DApiAccess>(out screen);
			int before = Server.Received.Count(r => r.Route == "setPlayerData");
			DApiAccessResult result = Run(screen, api.SetPlayerData(account.uid, 1, AccountManager.SetSendPlayerData(), false));
			Assert.Equal(DApiAccessResult.EnumResult.SET_PLAYER_MAP_INFO_RECEV_ERROR, result.code);
			Assert.Equal("DinosaurAPI error code:0", result.msg);
			Assert.Equal(3, Server.Received.Count(r => r.Route == "setPlayerData") - before);
		}

		/// With no answer at all (an empty body every try) the call ends in its error and leaves the
		/// tables it would have filled as they were; a new account, a new password and a demotion
		/// end in theirs too, and so does the league info, whose body is Base64 gzip.
		[Fact]
		public void NoAnswerEndsInAnErrorAndKeepsTheData()
		{
			LoadMasters();
			MasterDinosaur[] masters = DApiReceiverData.dinosaurMasters;
			int port = Server.Port;
			Server.Stop();
			try
			{
				Screen screen;
				DApiAccess api = Api<DApiAccess>(out screen);
				Assert.Equal(DApiAccessResult.EnumResult.DINOSAUR_ALL_MST_INFO_RECEV_ERROR, Run(screen, api.GetAllMasterData()).code);
				Assert.Same(masters, DApiReceiverData.dinosaurMasters);
				Assert.Equal(DApiAccessResult.EnumResult.ERROR, Run(screen, api.UpdateContinuePassword(1, "token", "pass")).code);
				Assert.Equal(DApiAccessResult.EnumResult.URL_GET_GUILD_RELEGATION_ERROR, Run(screen, api.getGuildPromotionRequest(1, 2, 3, 8)).code);
				Assert.Equal(DApiAccessResult.EnumResult.FRIEND_LISTS_DATA_RECEV_ERROR, Run(screen, api.GetLeagueInfo(1)).code);
				GameAuthentication auth = Api<GameAuthentication>(out screen);
				Assert.Equal(DApiAccessResult.EnumResult.ERROR, Run(screen, auth.CreatePlayer("Nobody")).code);
			}
			finally
			{
				Server.Start(port);
			}
		}

		/// The analytics queues kept in PlayerPrefs come back as they were saved; options are kept
		/// under their names, on by default, and the BGM option mutes the music.
		[Fact]
		public void AnalyticsAndOptionsAreKeptInPlayerPrefs()
		{
			EngineLoop.Reset();
			EffectMeasureData.dinosaurClear();
			EffectMeasureData.effectMeasureJewelAdds.Add(new EffectMeasureJewelAdd { masterId = 7, kind = 3, jewel = 40 });
			DinoStorageDataAccess.EffectMeasureDataSaveToDevice();
			EffectMeasureData.dinosaurClear();
			DinoStorageDataAccess.EffectMeasureDataReadFromDevice(0);
			EffectMeasureJewelAdd read = EffectMeasureData.effectMeasureJewelAdds.Single();
			Assert.Equal(new[] { 7, 3, 40 }, new[] { read.masterId, read.kind, read.jewel });

			PlayerPrefs.DeleteKey("BGM_ENABLED");
			Assert.True(Option.GetOption(Option.OPTION_TYPE.BGM_ENABLED));
			Option.SetOption(Option.OPTION_TYPE.BGM_ENABLED, false);
			Assert.Equal(0, PlayerPrefs.GetInt("BGM_ENABLED", 1));
			SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
			Assert.True(GameObject.Find("BGMObject").GetComponent<AudioSource>().mute);
			Option.SetOption(Option.OPTION_TYPE.BGM_ENABLED, true);
		}
	}
}
