using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArenaBattle;
using DinosaurLib;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixtures;

namespace Game.Tests
{
	/// <summary>
	/// Jobs of the arena and the league: the lobby, rivals and orbs, a match fought to its end,
	/// the rankings, the prizes and the class change; then the rules they rest on.
	/// </summary>
	public class ArenaTests : IDisposable
	{
		static GameServer.Server Server { get { return TestServer.Server; } }
		static readonly DateTime Now = new DateTime(2024, 5, 1, 12, 0, 0);
		readonly Func<DateTime> serverClock;

		public ArenaTests()
		{
			serverClock = Server.Clock;
			Server.Clock = () => Now;
		}

		public void Dispose()
		{
			Server.Clock = serverClock;
		}

		// ---- what the scene, the prefabs and the inspector would hold ----

		/// Fills each empty field the inspector would set (public or [SerializeField]) with a child
		/// holding it; an array of components gets three.
		static T Wire<T>(T c) where T : Component
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
					if (type != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)) continue;
					if (f.GetValue(c) != null && (!(f.GetValue(c) is UnityEngine.Object) || (UnityEngine.Object)f.GetValue(c))) continue;
					Func<string, object> make = name =>
					{
						GameObject child = Node(c.gameObject, name);
						return type == typeof(GameObject) ? (object)child : child.GetComponent(type) ?? child.AddComponent(type);
					};
					if (f.FieldType.IsArray)
					{
						Array items = Array.CreateInstance(type, 3);
						for (int i = 0; i < 3; i++) items.SetValue(make(f.Name + "/" + f.Name + i), i);
						f.SetValue(c, items);
					}
					else f.SetValue(c, make(f.Name));
				}
			}
			return c;
		}

		/// A prefab at path: an object holding T, wired as the inspector would (and, when
		/// wire is false, only what build adds).
		static T Prefab<T>(string path, Action<T> build = null, bool wire = true) where T : Component
		{
			var go = new GameObject(System.IO.Path.GetFileName(path));
			go.SetActive(false);
			if (build == null) build = c => { };
			T added = go.AddComponent<T>();
			build(wire ? Wire(added) : added);
			Resources.Register(path, go);
			return added;
		}

		static object Get(object o, string field)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(o);
			}
			throw new MissingFieldException(field);
		}

		static void SetField(object o, string field, object value)
		{
			o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
		}

		static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
		}

		/// The screen that asked: DApiAccess reports to it through SendMessage("Received").
		class Screen : MonoBehaviour
		{
			public readonly List<DApiAccessResult> results = new List<DApiAccessResult>();
			void Received(DApiAccessResult p) { results.Add(p); }
		}

		/// Runs one API call as a screen does and returns what it reported.
		static DApiAccessResult Call(Func<DApiAccess, IEnumerator> call)
		{
			var go = new GameObject("Caller");
			Screen screen = go.AddComponent<Screen>();
			DApiAccess api = go.AddComponent<DApiAccess>();
			api.SetSendMsg(go, "Received");
			screen.StartCoroutine(call(api));
			Assert.True(EngineLoop.RunUntil(() => screen.results.Count > 0, 2000));
			UnityEngine.Object.Destroy(go);
			return screen.results[0];
		}

		/// The dinosaurs in a team: master id, battle stats (strength, attack, def, heal).
		static DinosaurData Dino(int no, int masterId, int strength, int attack, int def)
		{
			return new DinosaurData
			{
				no = new DateTime(2024, 1, 1).AddMinutes(no), dinosaurMasId = masterId, exp = 0, status = 1,
				dinosaur_name = "Dino" + no,
				dinosaurBattleData = new DinosaurBattleData { strength = strength, attack = attack, def = def, heal = 5 },
			};
		}

		GameServer.Player me;

		/// The game after its start: the clock and master data from the server, the loading
		/// cover, and a signed-in player with the given league points, a team of the given
		/// dinosaurs, 2000 coins, 50 jewels and full orbs, past the tutorial, whose town holds
		/// nothing else; then the league as the town loads it.
		void Start(int points, params DinosaurData[] team)
		{
			EngineLoop.Reset();
			SetStatic(typeof(Dialog), "dialogBusy", false);
			Dialog.dialogCountReset();

			var loading = new GameObject("NowLoading");
			loading.SetActive(false);
			Node<Camera>(loading, "Camera");
			loading.AddComponent<BoxCollider>();
			Wire(loading.AddComponent<NowLoading>());
			loading.SetActive(true);
			new GameObject("TapjoyPlacementManager").AddComponent<TapjoyPlacementManager>();
			new GameObject("AccountManager").AddComponent<AccountManager>();
			new GameObject("DinoDateTime").AddComponent<DinoDateTime>();
			Assert.Equal(DApiAccessResult.EnumResult.RECEV_OK, Call(api => api.GetAllMasterData()).code);
			Assert.True(EngineLoop.RunUntil(() => DinoDateTime.GetDinosaurPstTime().Year == Now.Year, 100));

			me = Server.CreatePlayer("Arena Me");
			lock (Server.Store) me.LeaguePoint = points;
			PlayerPrefs.SetInt("SAVE_PLAYER_ID", me.Uid);
			PlayerPrefs.SetInt(ArenaManager.ARENA_BATTLE_KEY, 0);
			PlayerPrefs.SetString(ArenaManager.ARENA_LEAGUE_BATTLE_KEY, string.Empty);
			var p = new PlayerData();
			p.init();
			p.playerNo = me.Uid;
			p.playerName = me.NickName;
			p.statusInfo.coins = 2000;
			p.statusInfo.jewels = 50;
			p.nowArenaOrb = ArenaManager.ARENA_ORB_MAX;
			p.arenaOrbUpdateTime = Now;
			p.arenaViewCount = 1;
			p.leagueViewCount = 1;
			p.battleMemberData = new BattleMemberData[6];
			for (int i = 0; i < p.battleMemberData.Length; i++)
			{
				DinosaurData d = i < team.Length ? team[i] : null;
				p.battleMemberData[i] = new BattleMemberData
				{
					dragonId = d == null ? new DateTime(2000, 1, 1) : d.no, masterId = d == null ? 0 : d.dinosaurMasId, leader = i == 0,
				};
			}
			DApiReceiverData.playerData = p;
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
			DApiReceiverData.MapObjectInit();
			DApiReceiverData.dinosaurDatas = team.ToList();
			DApiReceiverData.leagueData = new LeagueData();
			DApiReceiverData.leagueInfo = (LeagueInfo)Call(api => api.GetLeagueInfo(me.Uid)).apiObjData;
		}

		/// The town screen under GameRoot, as the scene holds it; the arena hides it, so it is not
		/// run here.
		static MainGUI Town()
		{
			var gui = Node(new GameObject("GameRoot"), "UI Root/MainGUI");
			gui.SetActive(false);
			MainGUI main = gui.AddComponent<MainGUI>();
			SetStatic(typeof(MainGUI), "_mainGUI", main);
			return main;
		}

		/// The lobby prefab (Prefab/Arena/ArenaBattle): the panels ArenaManager finds by path.
		static void LobbyPrefab()
		{
			Prefab<ArenaManager>("Prefab/Arena/ArenaBattle", arena =>
			{
				GameObject go = arena.gameObject;
				go.AddComponent<UIRoot>();
				foreach (string path in new[] { "Camera/Menu/Confirm/top/topBar", "Camera/Menu/Confirm/StatusDisplay", "Camera/Menu/Confirm/RefreshButton",
					"Camera/Menu/Confirm/BattleButton", "Camera/Menu/Confirm/LeagueBonusButton", "Camera/Menu/Confirm/ClanEventButton",
					"Camera/Menu/Confirm/top/SeasonBg", "Camera/Menu/Confirm/Manage", "Camera/Menu/Confirm/Vs", "Camera/Menu/Confirm/BelongLeague" })
					Node(go, path);
				foreach (string side in new[] { "PlayerFrame", "RivalFrame" })
				{
					foreach (string label in new[] { "NickName", "Level", "chara/OnIconLevel", "VictoryOrDefeat" })
						Node<UILabel>(go, "Camera/Menu/Confirm/StatusDisplay/" + side + "/" + label);
					Node<UISprite>(go, "Camera/Menu/Confirm/StatusDisplay/" + side + "/chara/charaIcon");
				}
			});
			Prefab<AlertBt1Dialog>("Prefab/AlertDialog/AlertBt1Dialog");
			Prefab<AlertBt2Dialog>("Prefab/AlertDialog/AlertBt2Dialog");
		}

		/// The league lobby as MainGUI.SetArenaBattle opens it, against the given opponent (0: none).
		static ArenaManager OpenLobby(MainGUI town, int opponentUid = 0)
		{
			LobbyPrefab();
			var arena = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/Arena/ArenaBattle"));
			arena.GetComponent<ArenaManager>().Init(town.transform.root.gameObject, ArenaManager.Arena_Battle_Kind.League, opponentUid);
			Loaded(ArenaManager.instance);
			return ArenaManager.instance;
		}

		/// Waits for the lobby's loading cover to go.
		static void Loaded(ArenaManager arena)
		{
			Assert.True(EngineLoop.RunUntil(() => !((GameObject)Get(arena, "loading")).activeSelf, 600), Errors());
			Assert.True(EngineLoop.Exceptions.Count == 0, Errors());
		}

		static string Errors() { return string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString())); }

		/// Presses a button as the UI does, once no dialog is opening or closing.
		static void Press(Component ui, string button)
		{
			Assert.True(EngineLoop.RunUntil(() => !Dialog.BusyDialog(), 300));
			ui.SendMessage("ButtonMessageReceiver", button);
			EngineLoop.RunFrames(2);
		}

		/// The dialog of type T that opens next (not one of those given).
		static T Opened<T>(params T[] not) where T : Component
		{
			T found = null;
			Assert.True(EngineLoop.RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(d => !not.Contains(d))) != null, 300), Errors());
			return found;
		}

		/// An arena player on the server with a team of the given master ids; a win over it takes
		/// 30 points, a loss to it gives 20.
		static GameServer.Player Rival(string name, int points, params int[] team)
		{
			GameServer.Player rival = Server.CreatePlayer(name);
			lock (Server.Store)
			{
				rival.Team = team.ToList();
				rival.LeaguePoint = points;
				rival.SnatchWin = 30;
				rival.SnatchLose = 20;
			}
			return rival;
		}

		/// The rankings dialog (Prefab/Dialog/LeagueClanRankingDialog): the league and clan
		/// pages, the league cards, and the clan page's rows.
		static void RankingPrefabs()
		{
			Prefab<LeagueClanRankingDialog>("Prefab/Dialog/LeagueClanRankingDialog", dialog =>
			{
				LeagueRankingDialog league = Wire((LeagueRankingDialog)Get(dialog, "_leagueRankingDialog"));
				foreach (string list in new[] { "_myLeagueGridParent", "_topRankingGridParent" })
					((GameObject)Get(league, list)).AddComponent<UIScrollView>();
				foreach (TabBase tab in new TabBase[] { Wire(dialog.tab), Wire(league.tab) })
				{
					tab.tabToggle = tab.tabToggle.Take(2).ToArray();
					foreach (UIToggle toggle in tab.tabToggle) toggle.group = 1 + tab.GetInstanceID();
				}
				ClanRanking clans = Wire((ClanRanking)Get(dialog, "_clanRanking"));
				var rows = (UIWrapContent)Get(clans, "con");
				for (int i = 0; i < 4; i++) Wire(Node<ClanRankingCard>(rows.gameObject, "Row" + i));
			});
			Prefab<LeagueRankingCard>("Prefab/Dialog/LeagueRankingCard");
		}

		static string Text(Component card, string label) { return ((UILabel)Get(card, label)).text; }

		/// Revenge on a rival from the defence log: the lobby opens against that player, the
		/// refresh brings it, and the battle button spends an orb on the match.
		static ArenaBattleMain Fight(GameServer.Player rival)
		{
			BattlePrefabs();
			ArenaManager arena = OpenLobby(Town(), rival.Uid);
			Press(arena, "LeagueRefreshButton");
			Loaded(arena);
			Assert.Equal(rival.Uid, arena.myRival.uid);
			Press(arena, "BattleButton");
			Press(Opened<AlertBt2Dialog>(), "OKButton");
			Assert.True(EngineLoop.RunUntil(() => ArenaBattleMain.instance != null, 600), Errors());
			return ArenaBattleMain.instance;
		}

		/// The battle prefab (Prefab/Arena/Battle) and what it makes: fighters, boards, buffs,
		/// counters and effects.
		static void BattlePrefabs()
		{
			Prefab<ArenaBattleMain>("Prefab/Arena/Battle", main =>
			{
				GameObject go = main.gameObject;
				go.AddComponent<UIRoot>();
				Node<UILabel>(go, "Camera/UIPanel/bgTopPlayerInfor/CoolDownTimer").gameObject.AddComponent<BoxCollider>();
				foreach (string path in new[] { "Camera/MainPanel/charaImage/DropItemArea", "Camera/UIPanel/charaButton", "Camera/MainPanel/charaImage/AttackEffectArea",
					"Camera/BarTop", "Camera/MainPanel/BattleAlert/arenaLabel", "Camera/MainPanel/BattleAlert/battleLabel", "Camera/MainPanel/BattleAlert/fightLabel",
					"Camera/BattleTimeUp/Label" })
					Node(go, path);
				foreach (string side in new[] { "RightUserInfo", "LeftUserInfo" })
				{
					Node<UILabel>(go, "Camera/UIPanel/bgTopPlayerInfor/" + side + "/level");
					Node<UILabel>(go, "Camera/UIPanel/bgTopPlayerInfor/" + side + "/nickName");
					Node<UISprite>(go, "Camera/UIPanel/bgTopPlayerInfor/" + side + "/charaFrame/icon");
				}
				((GameObject)Get(main, "CounterImg")).AddComponent<BoxCollider>();
				((GameObject)Get(main, "_tapScreen")).AddComponent<BoxCollider>();
				Node<ArenaBattle.EffectObjectManager>(go, "Camera/EffectObjectManager");
				GameObject skills = Node(go, "Camera/BattleSkillController");
				Wire(Node<Battle.SkillInfo>(skills, "SkillInfo"));
				Wire(Node<Battle.EnemySkillInfo>(skills, "EnemySkillInfo"));
				Wire(skills.AddComponent<Battle.BattleSkillController>());
				Wire(Node<ArenaBattle.Skill>(go, "Camera/Skill"));
			});
			Prefab<ArenaBattle.Player>("Prefab/Arena/player1", c => { }, false);
			Prefab<Rival>("Prefab/Arena/rival1", c => { }, false);
			foreach (GameObject fighter in new[] { Resources.Load("Prefab/Arena/player1"), Resources.Load("Prefab/Arena/rival1") })
				fighter.AddComponent<SsSprite>();
			Prefab<UISprite>("Prefab/Battle/BuffController", c => c.gameObject.AddComponent<Battle.BuffController>(), false);
			foreach (string board in new[] { "Prefab/Arena/CharacterBoardPlayer", "Prefab/Arena/CharacterBoardRival" })
				Prefab<UISprite>(board, c => { Wire(c.gameObject.AddComponent<ArenaBattle.CharacterBoard>()); Node<Animator>(c.gameObject, "charaInfo/charaFrame/charaIcon"); }, false);
			foreach (string counter in new[] { "Prefab/Arena/BattleAttackCounter", "Prefab/Arena/BattleRecoveryCounter" })
				Prefab<UILabel>(counter, null, false);
			foreach (string effect in new[] { "SpKillCombo", "SpKillLucky", "SpKillDefend", "SpKillEffect" })
				Prefab<UISprite>("Prefab/Arena/SpKillEffect/" + effect, c => { c.gameObject.AddComponent<TweenScale>(); c.gameObject.AddComponent<ArenaBattle.SpKillEffect>(); }, false);
		}

		/// The team editor (Prefab/Manage/Manage) as the town's tests build it, and the shop
		/// (Prefab/Shop/Shop) with its six tabs that its status bar opens.
		static void TeamEditorAndShopPrefabs()
		{
			TownTests.ManagePrefab();
			Prefab<ShopGUI>("Prefab/Shop/Shop", shop =>
			{
				shop.gameObject.AddComponent<UIRoot>();
				Node(shop.gameObject, "Camera/TopLeftAnchor");
				// The counts stand in badges, which the shop hides.
				foreach (string count in new[] { "limitNumber", "_eggValue", "_habitatValue", "_buildingValue", "_expandValue", "_decorValue" })
					SetField(shop, count, Node<UILabel>(shop.gameObject, "Badges/" + count));
				Wire(Wire(shop).tab).tabToggle = Enumerable.Range(0, 6).Select(i => Node<UIToggle>(shop.tab.gameObject, "tab" + i)).ToArray();
				Wire(shop.sort);
			}, false);
		}

		static UILabel Label(ArenaManager arena, string path)
		{
			return arena.transform.Find("Camera/Menu/Confirm/StatusDisplay/" + path).GetComponent<UILabel>();
		}

		// ---- jobs ----

		[Fact]
		public void LobbyShowsThePlayersArenaRecordAndLeagueFromTheServer()
		{
			Start(150, Dino(1, 1, 300, 40, 10), Dino(2, 2, 300, 30, 10));
			lock (Server.Store) { me.Win = 4; me.Lose = 1; me.Withdrawal = 2; }

			MainGUI town = Town();
			ArenaManager arena = OpenLobby(town);

			Assert.Equal(me.Uid, arena.myPlayer.uid);
			Assert.Equal("Arena Me", Label(arena, "PlayerFrame/NickName").text);
			Assert.Equal("W: 4   L: 3", Label(arena, "PlayerFrame/VictoryOrDefeat").text);
			Assert.Equal("150", ((UILabel)Get(arena, "_playerPoint")).text);
			// 150 points stand in the second class of the season.
			Assert.Equal(2, DApiReceiverData.leagueInfo.infoBase.leagueClassId);
			Assert.Equal("Icon_Battle_Mlt_LeagueIcon2", ((UISprite)Get(arena, "_belongLeague")).spriteName);
			// The player's team as the lobby holds it.
			Assert.Equal(new[] { 1, 2 }, arena.myPlayer.dragonInfo.Where(d => d.dragonMasId > 0).Select(d => d.dragonMasId));
			Assert.Equal(300, arena.myPlayer.dragonInfo[0].dragonStrength);
			// The town is hidden while the lobby is open.
			Assert.False(town.transform.root.gameObject.activeSelf);
		}

		[Fact]
		public void RefreshingTheRivalCostsCoinsAndJewelsRefillTheOrbs()
		{
			Rival("Refresh Rival", 0, 1, 2, 3, 4, 5);
			Start(0, Dino(1, 1, 300, 40, 10), Dino(2, 2, 300, 30, 10));
			ArenaManager arena = OpenLobby(Town());

			Press(arena, "LeagueRefreshButton");
			Loaded(arena);
			// A refresh costs the player's level (1) times 100 coins.
			Assert.Equal(1900, DApiReceiverData.playerData.statusInfo.coins);
			GameServer.Player rival = Server.Store.Player(arena.myRival.uid);
			Assert.NotEqual(me.Uid, rival.Uid);
			Assert.Equal(rival.Name, Label(arena, "RivalFrame/NickName").text);
			Assert.True(((GameObject)Get(arena, "_rivalFrame")).activeSelf);

			// With no orb left, the battle button offers a refill of all three for 10 jewels.
			DApiReceiverData.playerData.nowArenaOrb = 0;
			Press(arena, "BattleButton");
			AlertBt2Dialog useOrb = Opened<AlertBt2Dialog>();
			Press(useOrb, "OKButton");
			Press(Opened<AlertBt2Dialog>(useOrb), "OKButton");
			Assert.True(EngineLoop.RunUntil(() => DApiReceiverData.playerData.nowArenaOrb == ArenaManager.ARENA_ORB_MAX, 300), Errors());
			Assert.Equal(40, DApiReceiverData.playerData.statusInfo.jewels);
			GameServer.Request sent = Server.LastReceived("setOrbRecovery");
			Assert.Equal(new[] { me.Uid.ToString(), ((int)BattleOrbRecoveryKind.Jewel).ToString(), "3" }, sent.Args.Take(3));
			Assert.Equal(1, me.OrbRecoveries);
		}

		[Fact]
		public void TheLobbyOpensAndRefreshesWhenTheServerKnowsNeitherThePlayerNorARival()
		{
			Rival("Found Rival", 0, 1, 2, 3, 4, 5);
			Start(0, Dino(1, 1, 300, 40, 10));
			// The arena record is asked under an id the server does not know: an empty record. The
			// report of a battle left unfinished is refused too: the lobby opens all the same, and
			// the report waits for the next visit.
			PlayerPrefs.SetInt("SAVE_PLAYER_ID", -1);
			PlayerPrefs.SetString(ArenaManager.ARENA_LEAGUE_BATTLE_KEY, "{\"rivalUid\":1}");
			ArenaManager arena = OpenLobby(Town());
			Assert.True(EngineLoop.RunUntil(() => arena.myPlayer != null, 1800), Errors());
			Assert.Equal("W: 0   L: 0", Label(arena, "PlayerFrame/VictoryOrDefeat").text);
			Assert.Equal(1, arena.myPlayer.dragonInfo[0].dragonMasId);
			Assert.Equal("{\"rivalUid\":1}", PlayerPrefs.GetString(ArenaManager.ARENA_LEAGUE_BATTLE_KEY));

			// A rival is found, then a refresh fails: the lobby comes back with no rival to fight.
			PlayerPrefs.SetInt("SAVE_PLAYER_ID", me.Uid);
			Press(arena, "LeagueRefreshButton");
			Loaded(arena);
			PlayerPrefs.SetInt("SAVE_PLAYER_ID", -1);
			Press(arena, "LeagueRefreshButton");
			Loaded(arena);
			Assert.False(((GameObject)Get(arena, "_rivalFrame")).activeSelf);
			Press(arena, "BattleButton");
			Assert.NotNull(Opened<AlertBt1Dialog>());
			Assert.Equal(ArenaManager.ARENA_ORB_MAX, DApiReceiverData.playerData.nowArenaOrb);
		}

		[Fact]
		public void AMatchIsFoughtToItsEndAndTheResultAndPointsGoToTheServer()
		{
			GameServer.Player rival = Rival("Weak Rival", 50, 1, 2, 3, 4, 5);
			Start(60, Dino(1, 1, 5000, 400, 50), Dino(2, 2, 5000, 400, 50));
			ArenaBattleMain battle = Fight(rival);
			Assert.Equal(2, DApiReceiverData.playerData.nowArenaOrb);
			Assert.Equal(2, battle.playeres.Count);
			Assert.Equal(5, battle.rivals.Count);

			// It runs by itself until one side is out or the time is up, then shows the result.
			Assert.True(EngineLoop.RunUntil(() => ((GameObject)Get(battle, "leagueResultPanel")).activeSelf, 20000), Errors());
			Assert.Equal(ArenaBattleMain.BattleStatus.GameOver, battle._battleStatus);
			var fought = Server.Store.ArenaBattles.Where(b => b.Uid == me.Uid).ToList();
			Assert.Equal(new[] { (int)BattleResultKind.Begin, (int)BattleResultKind.Win }, fought.Select(b => b.Kind));
			Assert.All(fought, b => Assert.Equal(rival.Uid, b.Opponent));
			// A win takes the rival's 30 points, here and on the server.
			Assert.Equal(30, fought[1].SnatchWin);
			Assert.Equal(90, me.LeaguePoint);
			Assert.Equal(20, rival.LeaguePoint);
			Assert.Equal(90, battle.myPlayer.leaguePoint);
			Assert.Equal("+30", ((UILabel)Get(battle, "totalPoint")).text);
			Assert.True(battle.rivals.All(r => r.dead));
			Assert.Equal(string.Empty, PlayerPrefs.GetString(ArenaManager.ARENA_LEAGUE_BATTLE_KEY));
			Assert.True(EngineLoop.Exceptions.Count == 0, Errors());
		}

		[Fact]
		public void ABuyInTheTeamEditorsShopClosesTheArenaForTheTown()
		{
			Start(0, Dino(1, 1, 300, 40, 10));
			// A new player's land, ten kinds collected; the save's "seen" mark of each expansion.
			DApiReceiverData.playerData.expansionInfo = new ExpansionInfo { no = 0, status = 2 };
			DApiReceiverData.playerData.dinosaurCollections = Enumerable.Repeat(1, 10).ToArray();
			DApiReceiverData.playerData.playerViewManege.expansion = DApiReceiverData.masterExpands.expandConditions.Select(c => new PlayerViewItem { masterId = c.id }).ToArray();
			TeamEditorAndShopPrefabs();
			MainGUI town = Town();
			ArenaManager arena = OpenLobby(town);

			Press(arena, "Manage");
			Assert.True(EngineLoop.RunUntil(() => ManageGUI.GetManageGUI(), 300), Errors());
			ManageGUI.GetManageGUI().GetComponentInChildren<StatusPanel>().ButtonMessageReceiver("coinBase");
			Assert.True(EngineLoop.RunUntil(() => ShopGUI.GetShopGUI(), 300), Errors());
			// The shop's info dialog sends Buy for the next expansion.
			ExpandCondition next = DApiReceiverData.masterExpands.expandConditions.Single(c => c.no == 1);
			ShopGUI.GetShopGUI().SendMessage("Buy", new ShopItem(next));

			Assert.True(EngineLoop.RunUntil(() => !ShopGUI.GetShopGUI() && !arena, 300), Errors());
			Assert.Equal(2000 - next.cost, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal(next.no, DApiReceiverData.playerData.expansionInfo.no);
			Assert.True(town.transform.root.gameObject.activeSelf);
			Assert.True(EngineLoop.Exceptions.Count == 0, Errors());
		}

		[Fact]
		public void RankingsShowTheLeaguesTopPlayerAndTheClansByTheirPoints()
		{
			GameServer.Player top = Rival("Top Of Silver", 280, 1, 2);
			Start(150, Dino(1, 1, 300, 40, 10));
			// Level 3, the guild minimum for the clan page.
			DApiReceiverData.playerData.totalExp = 300;
			lock (Server.Store)
			{
				var strong = new GameServer.Guild { Id = 900 + me.Uid, Name = "Strong Clan " + me.Uid };
				strong.Members.Add(new GameServer.Member { Uid = top.Uid, Status = GameServer.Member.Joined });
				var small = new GameServer.Guild { Id = 901 + me.Uid, Name = "Small Clan " + me.Uid };
				small.Members.Add(new GameServer.Member { Uid = me.Uid, Status = GameServer.Member.Joined });
				Server.Store.Guilds.Add(strong.Id, strong);
				Server.Store.Guilds.Add(small.Id, small);
			}
			RankingPrefabs();
			ArenaManager arena = OpenLobby(Town());

			Press(arena, "topRightBar");
			LeagueClanRankingDialog rankings = Opened<LeagueClanRankingDialog>();
			// The tab's toggle reports its change (onChange, as the prefab wires it).
			rankings.tab.ChangeTab();
			// The league page: the top player of the player's class (Silver), from the server's league.
			LeagueRankingCard best = Opened<LeagueRankingCard>();
			EngineLoop.RunFrames(2);
			Assert.Equal("Top Of Silver", Text(best, "_nickName"));
			Assert.Equal("280", Text(best, "_point"));
			Assert.Equal("1", Text(best, "_rank"));

			// The clan page: every clan by its members' points, from the server.
			rankings.tab.tabToggle[(int)LeagueClanRankingCategoryTab.TAB.Clan].value = true;
			rankings.tab.ChangeTab();
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ClanRankingCard>().Any(c => Text(c, "_nickName") != ""), 300), Errors());
			var rows = UnityEngine.Object.FindObjectsOfType<ClanRankingCard>().Where(c => Text(c, "_nickName") != "").ToDictionary(c => Text(c, "_nickName"));
			ClanRankingCard strongRow = rows["Strong Clan " + me.Uid], smallRow = rows["Small Clan " + me.Uid];
			Assert.Equal("280", Text(strongRow, "_point"));
			Assert.Equal("150", Text(smallRow, "_point"));
			Assert.True(int.Parse(Text(strongRow, "_rank")) < int.Parse(Text(smallRow, "_rank")));
			Assert.True(EngineLoop.Exceptions.Count == 0, Errors());
		}

		[Fact]
		public void TheTownsLeagueRankingsOpenAsSeasonOffWhileNoLeagueIsLoaded()
		{
			Start(150, Dino(1, 1, 300, 40, 10));
			// The league did not load with the town.
			DApiReceiverData.leagueInfo = null;
			RankingPrefabs();
			MainGUI town = Town();

			// As the town's "leagueRanking" button opens it (MainGUI.SetLeagueRankingDialog).
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/Dialog/LeagueClanRankingDialog"));
			Dialog.SetDialogPostion(go, town.transform.parent);
			LeagueClanRankingDialog rankings = go.GetComponent<LeagueClanRankingDialog>();
			rankings.Initalize();
			rankings.tab.ChangeTab();
			EngineLoop.RunFrames(3);

			Assert.True(EngineLoop.Exceptions.Count == 0, Errors());
			LeagueRankingDialog league = go.GetComponentInChildren<LeagueRankingDialog>();
			Assert.Equal("LeagueRankingDialogInfoSeasonOff", Text(league, "_seasonOffInfo"));
			Assert.Empty(((GameObject)Get(league, "_topRankingGridParent")).GetComponentsInChildren<LeagueRankingCard>());
		}

		[Fact]
		public void APromotionRefillsTheOrbsAndShowsTheNewClassAndAPrizeIsCreditedOnOk()
		{
			Start(150, Dino(1, 1, 300, 40, 10));
			MainGUI town = Town();
			// The league as the server reports it after the classes were updated (not yet shown on
			// this device): class 1 before, the player's points now stand in class 2.
			DApiReceiverData.leagueInfo.infoBase.beforeLeagueClassId = 1;
			DApiReceiverData.playerData.nowArenaOrb = 0;

			town.CheckLeagueChange();
			Assert.Equal(ArenaManager.ARENA_ORB_MAX, DApiReceiverData.playerData.nowArenaOrb);
			Assert.True((bool)Get(town, "opneLeagueClassChangeDialogFlag"));
			// The dialog the town opens for it (over the town, which is not run here).
			Prefab<LeagueClassChangeDialog>(LeagueClassChangeDialog.PB_PATH);
			var change = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(LeagueClassChangeDialog.PB_PATH));
			Dialog.SetDialogPostion(change, town.transform.parent);
			change.GetComponent<LeagueClassChangeDialog>().Initalize();
			LeagueClassChangeDialog shown = change.GetComponent<LeagueClassChangeDialog>();
			Assert.Equal("LeagueClassChangeDialogInfoPromoted", shown.info.text);
			Assert.Equal(LeagueClassChangeDialog.BG_SPRITE_NAME_1, shown.innerBg.spriteName);
			Assert.Equal("Icon_Battle_Mlt_LeagueIcon1", shown.leagueIconLeft.spriteName);
			Assert.Equal("Icon_Battle_Mlt_LeagueIcon2", shown.leagueIconRight.spriteName);

			// A league prize in the gift list: 3rd place, 500 coins, 5 jewels and two stones.
			DApiReceiverData.playerData.stoneData = new[] { new StoneData { stoneDetail = new[] { new StoneDetailData { mStoneID = 4, count = 1 } } } };
			var gift = new GiftReceiveData
			{
				giftId = 7, kind = (int)GiftReceiveData.EnumKind.Kind_Prize, aValue = 3, acqCoin = 500, acqJewel = 5,
				acqStones = new[] { new GiftStoneData { stoneId = 4, count = 2 } },
			};
			bool closed = false;
			Prefab<LeaguePrizeDialog>(LeaguePrizeDialog.PREFAB_PATH);
			var prize = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(LeaguePrizeDialog.PREFAB_PATH));
			Dialog.SetDialogPostion(prize, town.transform.parent);
			prize.GetComponent<LeaguePrizeDialog>().Initalize(gift.aValue, gift, () => closed = true);
			Assert.Equal(new[] { "500", "5", "2" }, prize.GetComponent<LeaguePrizeDialog>()._rewardWord.Select(l => l.text));
			Press(prize.GetComponent<LeaguePrizeDialog>(), "OKButton");

			Assert.True(closed, Errors());
			Assert.Equal(2500, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal(55, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal(3, DApiReceiverData.playerData.stoneData[0].stoneDetail[0].count);
			// (Closing the dialog hands back to the town, which is not run here.)
			Assert.True(EngineLoop.Exceptions.Count == 0, Errors());
		}

		// ---- rules ----

		[Theory]
		// More survivors win, whatever the damage.
		[InlineData(4, 2000, BattleResultKind.Win, null, null)]
		// As many survivors: more damage dealt wins.
		[InlineData(3, 200, BattleResultKind.Lose, "340", "400")]
		// A tie in damage goes to the player, shown one point ahead.
		[InlineData(3, 170, BattleResultKind.Win, "341", "340")]
		public void AtTimeUpSurvivorsDecideThenTheDamageDealt(int rivalsDown, int playerDamageTaken, BattleResultKind result, string dealt, string taken)
		{
			GameServer.Player rival = Rival("Time Rival", 50, 1, 2, 3, 4, 5);
			Start(60, Dino(1, 1, 5000, 400, 50), Dino(2, 2, 5000, 400, 50));
			ArenaBattleMain battle = Fight(rival);
			// Before the first turn: the rivals' strength is 100, 110, 130, 200, 220.
			foreach (Rival down in battle.rivals.Take(rivalsDown)) down.Damage(down.status.hp, 1);
			foreach (ArenaBattle.Player hit in battle.playeres) hit.Damage(playerDamageTaken, 1);
			SetField(battle, "timerCoolDown", 0f);
			ArenaBattleMain.FinishPlayerActionReceiver();

			Assert.True(EngineLoop.RunUntil(() => ((GameObject)Get(battle, "leagueResultPanel")).activeSelf, 600), Errors());
			// The battle's start sends its begin record unawaited, beside the verdict: the verdict is
			// the one record that is not the begin, whichever reached the server last.
			lock (Server.Store) Assert.Equal((int)result, Server.Store.ArenaBattles.Single(b => b.Uid == me.Uid && b.Kind != (int)BattleResultKind.Begin).Kind);
			if (dealt != null)
			{
				Assert.Equal(dealt, ((UILabel)Get(battle, "playerTotalDamage")).text);
				Assert.Equal(taken, ((UILabel)Get(battle, "rivalTotalDamage")).text);
			}
		}

		[Fact]
		public void TheEggAcquiredWordShowsTheSpriteOfItsFirstRank()
		{
			EngineLoop.Reset();
			// The word's prefab (Prefab/Arena/SpKillEffect/SpKillEffect) as the battle holds it.
			var word = new GameObject("SpKillEffect");
			UISprite sprite = word.AddComponent<UISprite>();
			word.AddComponent<TweenScale>();
			word.AddComponent<ArenaBattle.SpKillEffect>().PlaySpEffect(ArenaBattle.SpKillEffect.TYPE.ACQU);
			Assert.Equal("Icon_Battle_Battle_WordEggAcquiered1_EN", sprite.spriteName);
		}

		/// The game clock as the server set it, and the orb period of the master data.
		static void Clock(DateTime now)
		{
			EngineLoop.Reset();
			SetStatic(typeof(DinoDateTime), "pstTime", now);
			SetStatic(typeof(DinoDateTime), "deltaTimeCnt", 0f);
			DApiReceiverData.masterArenaOrbUpdateTime = ArenaManager.ARENA_ORB_UPDATE_TIME;
			DApiReceiverData.playerData = new PlayerData { nowArenaOrb = 0 };
		}

		[Fact]
		public void OrbsComeBackOnePerWholePeriodUpToThreeAndThePartPeriodCarriesOver()
		{
			Clock(Now);
			Assert.Equal(1, ArenaManager.CalcArenaOrb(20000));
			Assert.Equal(0, ArenaManager.CalcArenaOrb(14399));

			// 30000 s: two orbs, and 1200 s of the next period already gone.
			DApiReceiverData.playerData.arenaOrbUpdateTime = Now.AddSeconds(-30000);
			ArenaManager.ArenaOrbUp();
			Assert.Equal(2, DApiReceiverData.playerData.nowArenaOrb);
			Assert.Equal(Now.AddSeconds(-1200), DApiReceiverData.playerData.arenaOrbUpdateTime);

			// Exactly one period is not yet past it.
			DApiReceiverData.playerData.arenaOrbUpdateTime = Now.AddSeconds(-14400);
			ArenaManager.ArenaOrbUp();
			Assert.Equal(2, DApiReceiverData.playerData.nowArenaOrb);

			// A long absence fills up to three; the surplus is dropped, the clock keeps running.
			DApiReceiverData.playerData.arenaOrbUpdateTime = Now.AddSeconds(-5 * 14400 - 60);
			ArenaManager.ArenaOrbUp();
			Assert.Equal(ArenaManager.ARENA_ORB_MAX, DApiReceiverData.playerData.nowArenaOrb);
			Assert.Equal(Now.AddSeconds(-60), DApiReceiverData.playerData.arenaOrbUpdateTime);
		}

		[Fact]
		public void TheSeasonRunsFromItsBeginToItsEndBothIncluded()
		{
			Clock(Now);
			DApiReceiverData.leagueInfo = null;
			Assert.False(ArenaManager.IsArenaSeason());

			DApiReceiverData.leagueInfo = new LeagueInfo { infoBase = new LeagueInfoBase { beginDatetime = Now, endDatetime = Now.AddDays(7) } };
			Assert.True(ArenaManager.IsArenaSeason());
			DApiReceiverData.leagueInfo.infoBase.endDatetime = Now;
			Assert.True(ArenaManager.IsArenaSeason());
			DApiReceiverData.leagueInfo.infoBase.endDatetime = Now.AddSeconds(-1);
			Assert.False(ArenaManager.IsArenaSeason());
			DApiReceiverData.leagueInfo.infoBase = new LeagueInfoBase { beginDatetime = Now.AddSeconds(1), endDatetime = Now.AddDays(7) };
			Assert.False(ArenaManager.IsArenaSeason());
		}
	}
}
