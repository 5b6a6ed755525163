/*
 * Tests the adventure map, the helper choice, the battle scene and the damage rules by building
 * each scene and prefab in code, then running the engine loop frame by frame until a condition
 * holds. Make and Child create inactive objects and Wire fills their serialized fields by
 * reflection, so scripts find what they read once Place activates them. NewPlayer must run first
 * in each test: it resets the engine loop and the Random seed, and overwrites the DApiReceiverData
 * statics that Member, the scene builders and the game code all share. Tests that need other
 * players create them on TestServer.Server, locking its Store whenever they change it. NoErrors
 * then fails a test on any exception the loop recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Battle;
using DinosaurLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Part battle: the adventure map, the team and its items, the battle itself and its rewards.
	public class BattleTests
	{
		// ---- what the scene and the prefabs hold ----

		/// Script types whose inspector fields a prefab fills with its own child objects.
		static readonly HashSet<Type> Nested = new HashSet<Type>
		{
			typeof(Tutorial), typeof(StageInfoProgress), typeof(BottomManager),
			typeof(AdventerMenuGUI), typeof(GameClear), typeof(GameOver),
		};

		/// A new object, inactive until placed or registered, so its scripts wake only once their
		/// inspector fields are set.
		static GameObject Make(string name, params Type[] scripts)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			// Each script starts wiring at depth 0; Wire stops adding Nested scripts once depth
			// reaches 2, so at most two levels of nested scripts are built under a top script.
			foreach (Type t in scripts) Wire(go.AddComponent(t), 0);
			return go;
		}

		/// <summary>
		/// True for engine types (namespace UnityEngine), for names starting with UI or Tween, and
		/// for SsSprite. Wire uses it twice: to stop climbing a script's base classes at the first
		/// such type, and to give a widget-typed field a child holding that component without
		/// wiring it further.
		/// </summary>
		static bool Widget(Type t)
		{
			return t.Namespace == "UnityEngine" || t.Name.StartsWith("UI") || t.Name.StartsWith("Tween") || t == typeof(SsSprite);
		}

		/// The child at path, made where missing.
		static GameObject Child(GameObject go, string path, params Type[] scripts)
		{
			// Path parts are separated by '/'; each part is looked up among the current
			// transform's direct children, so repeated calls with the same path reuse the same
			// objects instead of making duplicates.
			Transform t = go.transform;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.Find(part);
				// A missing part is created and parented with worldPositionStays false, keeping a
				// zero local position; under an inactive root it stays inactive in the hierarchy.
				if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
				t = next;
			}
			// An existing script is reused rather than added twice, and either way it is wired
			// again, which fills only fields that are still null.
			foreach (Type s in scripts) Wire(t.gameObject.GetComponent(s) ?? t.gameObject.AddComponent(s), 0);
			return t.gameObject;
		}

		/// Fills the null inspector fields of a script as the editor saves a prefab: empty lists,
		/// arrays and strings, and child objects holding what they name: plain objects, widgets
		/// and, for the Nested scripts, those scripts wired in turn.
		static void Wire(Component c, int depth)
		{
			// Walks from the script's own class up through its base classes and stops at a widget
			// type, so inherited engine fields (MonoBehaviour and above) are never touched;
			// DeclaredOnly makes each field come up once, on the class that declares it.
			for (Type t = c.GetType(); t != null && !Widget(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only fields the editor would serialize (public or marked SerializeField) are
					// filled, and only while null; a field already set, such as one assigned
					// before Wire is called, is kept. Value-type fields box to non-null and are
					// always skipped.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					bool widget = Widget(ft);
					// Strings become empty, arrays zero-length and List<T> fields new empty lists;
					// a GameObject field gets a child named after the field.
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (widget || (Nested.Contains(ft) && depth < 2)))
					{
						// The component lives on a child named after the field; for example a
						// field named menuPanel of a Nested type gets child "menuPanel" holding
						// that script, itself wired one level deeper.
						GameObject holder = Child(c.gameObject, f.Name);
						Component added = holder.GetComponent(ft) ?? holder.AddComponent(ft);
						if (!widget) Wire(added, depth + 1);
						f.SetValue(c, added);
					}
				}
			}
		}

		/// Puts a made object in the scene, where its scripts wake.
		static GameObject Place(GameObject go)
		{
			// Returns the same object so a call can be chained, as in Place(Make(...)).
			go.SetActive(true);
			return go;
		}

		static GameObject Prefab(string path, GameObject go)
		{
			// The object is registered still inactive under the resource path the game loads it
			// from, and is returned so setup can chain on it.
			Resources.Register(path, go);
			return go;
		}

		static void NoErrors()
		{
			// Fails with one entry per recorded exception: its type name, message and the first
			// three lines of its stack trace.
			Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", e.StackTrace.Split('\n').Take(3)))));
		}

		// ---- the game's data: master data given here, a new player ----

		/// A dinosaur of the master table: melee (distance 1) or ranged, one hit at frame 10, a
		/// skill of the kind given (its a..f values) and no leader skill.
		static MasterDinosaur Dino(int id, EnumDinosaurAttribute attribute, int distance, params int[] skill)
		{
			// skill must hold seven values: skill[0] is the kind and skill[1]..skill[6] go to
			// a..f. For example Dino(3, EARTH, 2, 4, 3, 1, 100, 2, 30, 0) gives a ranged earth
			// dinosaur with a kind-4 skill whose d and e are 2 and 30.
			var d = new MasterDinosaur();
			d.id = id;
			d.name = "dino" + id;
			d.dinosaurAttributeId = (int)attribute;
			d.distance = distance;
			d.normalAttackFrame = new[] { 10 };
			d.normalAttackSE = 1;
			d.battleCrystalDropCount = 1;
			// Eleven zero start and end frames, one per motion slot read by the fighters.
			d.motion = new Motion { startFlame = new int[11], endFlame = new int[11] };
			var detail = new BattleSkillDetail { kind = skill[0], aValue = skill[1], bValue = skill[2], cValue = skill[3], dValue = skill[4], eValue = skill[5], fValue = skill[6], skillFrame = new[] { 10 } };
			// The skill id equals the dinosaur id, so each master carries its own single-detail
			// skill.
			d.battleSkillId = id;
			d.battleSkill = new BattleSkill { id = id, name = "skill" + id, mSkillDetail = new[] { detail } };
			return d;
		}

		static void NewPlayer()
		{
			// The loop is reset before anything is made, and Random is seeded with 7 so drops and
			// damage spread repeat from run to run.
			EngineLoop.Reset();
			UnityEngine.Random.InitState(7);
			// The loading overlay that stays resident from the start.
			GameObject loading = Make("NowLoading", typeof(NowLoading));
			Child(loading, "camera", typeof(Camera));
			Child(loading, "collider", typeof(BoxCollider));
			Place(loading);
			Place(Make("AccountManager", typeof(AccountManager)));
			Place(Make("BackgroundTask", typeof(BackgroundTask)));
			Place(Make("TapjoyPlacementManager", typeof(TapjoyPlacementManager)));
			Place(Make("DinoDateTime", typeof(DinoDateTime)));
			// Helper fetching stays off and the helper list empty unless a test turns it on, as
			// the adventure-map tests do before loading.
			FriendUtil.SetEnableGetHelperList(false);
			FriendUtil.SetPlayerHelperLists(null);
			// Waits up to 600 frames for DinoDateTime to get its time; RunUntil returns false on
			// timeout and the assert fails.
			Assert.True(EngineLoop.RunUntil(() => DinoDateTime.getFlag, 600));
			// Master ids 1..5 sit at indexes 0..4; tests reach them by index, such as
			// dinosaurMasters[3] (id 4, kind 8) for the status skill and dinosaurMasters[2] (id 3,
			// kind 4, d 2, e 30) for the rate-up skill.
			DApiReceiverData.dinosaurMasters = new[]
			{
				Dino(1, EnumDinosaurAttribute.FIRE, 1, 1, 1, 1, 150, 0, 0, 0),
				Dino(2, EnumDinosaurAttribute.LEAF, 1, 3, 0, 1, 20, 0, 0, 0),
				Dino(3, EnumDinosaurAttribute.EARTH, 2, 4, 3, 1, 100, 2, 30, 0),
				Dino(4, EnumDinosaurAttribute.WATER, 2, 8, 5, 1, 100, 100, 1, 3),
				Dino(5, EnumDinosaurAttribute.LIGHTNING, 1, 1, 4, 1, 120, 0, 0, 0),
			};
			// Item 1 is the potion of the item test: with heal 10, bValue 50 and cValue 10 it
			// heals 10 + 50 + 1 = 61, taking hp 40 to 101.
			DApiReceiverData.masterBattleItems = new[]
			{
				new MasterBattleItem { id = 1, kind = 1, bValue = 50, cValue = 10 },
				new MasterBattleItem { id = 2, kind = 2, bValue = 3, cValue = 20 },
				new MasterBattleItem { id = 3, kind = 6, bValue = 1 },
			};
			// Level 2 needs 100 total exp; the two level limits give energy caps of 10 and 12.
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] { new MasterPlayerLvUpTotalExp { id = 1, level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { id = 2, level = 2, nesExp = 100 } };
			DApiReceiverData.masterPlayerLevelLimitLists = new[] { new MasterPlayerLevelLimit { id = 1, energyLimit = 10, eggStorageLimit = 5, treasureStorageLimit = 5 }, new MasterPlayerLevelLimit { id = 2, energyLimit = 12, eggStorageLimit = 5, treasureStorageLimit = 5 } };
			// What DinoDataInit gives a new player, as far as the battle reads it.
			var p = new PlayerData();
			p.playerNo = 1;
			p.nowEnergy = 10;
			p.battleItemtutorialEnd = 4;
			p.tutorialClearId = 28;
			// Six team slots, each pointing at a 2000-01-01 id that no member uses (Member ids are
			// 2020 dates), so a slot stays empty until Member fills it.
			p.battleMemberData = Enumerable.Range(0, 6).Select(i => new BattleMemberData { dragonId = new DateTime(2000, 1, 1) }).ToArray();
			p.itemData = new ItemData();
			// One owned-item record per master item, ids 1..3 in master order, each starting at
			// the default count.
			p.itemData.having = DApiReceiverData.masterBattleItems.Select((m, i) => new HavingItem { id = i + 1 }).ToArray();
			// Five empty item slots; tests fill a slot by replacing its entry.
			p.itemData.setting = Enumerable.Range(0, 5).Select(i => new SettingItem()).ToArray();
			p.statusInfo = new PlayerStatusInfo();
			p.statusInfo.gameInit();
			// Index 0 is area 1 and index 1 is area 2; tests set clear counts through these
			// indexes.
			p.battleAreaInfoDatas = new[] { new BattleAreaInfoData { areaId = 1 }, new BattleAreaInfoData { areaId = 2 } };
			p.playerViewManege = new PlayerViewManage {
				eggs = DApiReceiverData.dinosaurMasters.Select(m => new PlayerViewItem { masterId = m.id }).ToArray(),
				battleItems = DApiReceiverData.masterBattleItems.Select(m => new PlayerViewItem { masterId = m.id }).ToArray() };
			DApiReceiverData.masterStones = new MasterStone[0];
			DApiReceiverData.playerData = p;
			DApiReceiverData.dinosaurDatas = new List<DinosaurData>();
			TutorialController.Init();
			// The start's map and data load has not run: no save goes to the server, no dialog is up.
			TipsGUI.transactionDataLoad = true;
			Dialog.SetBusy(false);
		}

		/// A dinosaur of master id in the player's team slot, with the battle values given.
		static DinosaurData Member(int slot, int masterId, int attack, int def, int hp, bool leader = false)
		{
			var d = new DinosaurData();
			// The id is 2020-01-01 plus slot minutes, one per slot (slot 2 gives 00:02), and the
			// team slot is pointed at it below.
			d.no = new DateTime(2020, 1, 1).AddMinutes(slot);
			d.dinosaurMasId = masterId;
			d.dinosaur_name = "member" + slot;
			d.status = 1;
			// heal is fixed at 10, the value the potion arithmetic in the item test rests on;
			// strength is the hit points.
			d.dinosaurBattleData = new DinosaurBattleData { attack = attack, def = def, heal = 10, strength = hp };
			DApiReceiverData.dinosaurDatas.Add(d);
			DApiReceiverData.playerData.battleMemberData[slot].dragonId = d.no;
			DApiReceiverData.playerData.battleMemberData[slot].leader = leader;
			return d;
		}

		static PlayerFriendData Helper(int masterId, int attack = 20)
		{
			// A friend with friendId 2 whose dinosaur attack is given and whose other battle
			// values are fixed.
			return new PlayerFriendData { friendId = 2, dragonMasId = masterId, dragonName = "helper", dragonAttack = attack, dragonDef = 5, dragonHeal = 5, dragonStrength = 80, status = PlayerFriendStatus.Friend };
		}

		// ---- the adventure map (Prefab/Adventure/Adventure) ----

		static GameObject AdventureScene()
		{
			GameObject mass = Make("MassUnit", typeof(MassUnit));
			// MassUnit's image field was wired as a widget child; the collider goes on that child,
			// which the map test finds with GetComponentInChildren.
			mass.GetComponent<MassUnit>().image.gameObject.AddComponent<BoxCollider>();
			Prefab("Prefab/Adventure/MassUnit", mass);
			Prefab("Prefab/Adventure/AdventureObject", Make("AdventureObject", typeof(UISprite)));
			Prefab(BossMapDisplay.PB_PATH, Make("BossMapDisplay", typeof(SsSprite), typeof(BossMapDisplay)));
			Prefab("Prefab/Common/StatusPanel", Make("StatusPanel", typeof(StatusPanel)));

			GameObject root = Make("Adventure", typeof(UIRoot));
			// Tagged MainCamera so code that looks up the main camera finds this one.
			Child(root, "AdventureGUICamera", typeof(Camera)).tag = "MainCamera";
			Child(root, "AdventureGUICamera/Panel/StatusBg");
			Child(root, "AdventureGUICamera/scroll", typeof(InputDirectorAdventure));
			Child(root, "AdventureGUICamera/scroll/stage/map");
			var stage = Child(root, "AdventureGUICamera/scroll/stage", typeof(StageDirectorAdventure)).GetComponent<StageDirectorAdventure>();
			// _doragon was made by wiring StageDirectorAdventure; it gets a TweenPosition here.
			stage._doragon.gameObject.AddComponent<TweenPosition>();
			var gui = root.AddComponent<AdventureGUI>();
			// menuPanel is set before Wire, so the menu sits at this path and Wire leaves the
			// field alone while filling the rest.
			gui.menuPanel = Child(root, "AdventureGUICamera/Panel/menuPanel", typeof(AdventerMenuGUI)).GetComponent<AdventerMenuGUI>();
			Wire(gui, 0);
			gui.stageInfo.AddComponent<TweenPosition>();

			// The menu's pages: the helper list and the team and items to confirm.
			GameObject card = Make("HelpFriendItem", typeof(Battle.Manager).Assembly.GetType("Battle.HelpFriendUnit"));
			Prefab("Prefab/Adventure/HelpFriendItem", card);
			Prefab("Prefab/Icon/CharaIcon", Make("CharaIcon", typeof(CharaIcon)));
			Prefab("Prefab/Item/ItemButton", Make("ItemButton", typeof(BoxCollider), typeof(ItemButton)));
			// friendSelectPanel and organizeConfirmPanel are GameObject fields that wiring gave to
			// the menu as children named after them.
			GameObject friends = gui.menuPanel.friendSelectPanel;
			// Both the scroll view and its Grid child carry a UIGrid; the layout test removes the
			// scroll view's one.
			Child(friends, "FriendListsScrollView", typeof(UIScrollView), typeof(UIGrid));
			Child(friends, "FriendListsScrollView/Grid", typeof(UIGrid));
			friends.AddComponent<FriendSelectPage>();
			GameObject confirm = gui.menuPanel.organizeConfirmPanel;
			Child(confirm, "Manage/bg/CharaGrid");
			Child(confirm, "ManageItem/bg/ItemBg/ItemGrid", typeof(UIGrid));
			Wire(confirm.AddComponent<OrganizeConfirmPage>(), 0);
			// The pages are hidden after setup, so each shows only when the menu opens it.
			friends.SetActive(false);
			confirm.SetActive(false);
			GameObject itemPage = Make("ItemPage", typeof(ItemPage));
			ItemManage manage = itemPage.GetComponent<ItemPage>().managePage = Child(itemPage, "manage", typeof(ItemManage)).GetComponent<ItemManage>();
			// Five item buttons, one per item slot, each with a collider so it can be tapped.
			manage.itemes = Enumerable.Range(0, 5).Select(i => Child(itemPage, "manage/item" + i, typeof(BoxCollider), typeof(ItemButton)).GetComponent<ItemButton>()).ToArray();
			Prefab("Prefab/Adventure/ItemPage", itemPage);
			return root;
		}

		[Fact]
		public void AdventureMapIsBuiltFromTheServerAndATappedStageBecomesTheChoice()
		{
			NewPlayer();
			Member(0, 1, 30, 10, 100, true);
			DApiReceiverData.playerData.clearAreaId = 1;
			DApiReceiverData.playerData.battleAreaInfoDatas[0].clearCnt = 1;
			GameServer.Player helper = TestServer.Server.CreatePlayer("helper");
			// The server player's team is changed under the store lock, as every store change here
			// is.
			lock (TestServer.Server.Store) helper.Team.Add(3);
			DApiReceiverData.playerFriendDatas = new List<PlayerFriendData>();
			FriendUtil.SetEnableGetHelperList(true);
			GameObject adventure = Place(AdventureScene());
			adventure.GetComponent<AdventureGUI>().Init(new GameObject("main"));
			Assert.True(EngineLoop.RunUntil(() => adventure.GetComponent<AdventureGUI>().massLoadFinish, 600));
			NoErrors();

			// The fetched helper list holds the new server player with its team dinosaur, master
			// 3.
			Assert.Equal(3, FriendUtil.GetPlayerHelperLists().Single(h => h.friendId == helper.Uid).dragonMasId);
			Transform map = adventure.transform.Find("AdventureGUICamera/scroll/stage/map");
			int areas = TestServer.Server.Seed["areas"].AsArray().Count;
			// One map square per area in the server seed, named mass_1..mass_n in order.
			Assert.Equal(Enumerable.Range(1, areas).Select(i => "mass_" + i), map.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("mass_")));
			// Area 1 is cleared, so the colliders are on up to area 2.
			Assert.True(map.Find("mass_2").GetComponentInChildren<BoxCollider>().enabled);

			// Sends the square's tap message as its collider would.
			map.Find("mass_2").SendMessage("ButtonMessageReceiver", "MassCollider");
			NoErrors();
			MassItem chosen = AdventerMenuGUI.GetAdventerMenuGUI().GetMassInfo();
			Assert.Equal(2, chosen.no);
			// The energy label shows the chosen area's energy cost.
			Assert.Equal(chosen.masterBattleAreaInfo.consumptionEnergy.ToString(), adventure.GetComponent<AdventureGUI>()._energyCount.text);
		}

		/// The adventure map open on area 2, the leader with a leader skill, two friends (one
		/// brought an hour ago, one seven hours ago) and a player who is not a friend, all with a
		/// party on the server stand-in, which gives the helpers. Alone, the player is the only
		/// one the server holds while the map loads, and has no friend.
		static GameObject AdventureMenu(bool alone = false)
		{
			NewPlayer();
			// Masters 1 and 3 get leader skills: member 0 (master 1) leads the team, and the
			// rested friend brings master 3, so the confirm page shows both.
			DApiReceiverData.dinosaurMasters[0].battleLeaderSkill = new BattleLeaderSkill { name = "Fire Lead", info = "fire up" };
			DApiReceiverData.dinosaurMasters[2].battleLeaderSkill = new BattleLeaderSkill { name = "Earth Lead", info = "earth up" };
			Member(0, 1, 30, 10, 100, true);
			Member(2, 2, 25, 12, 110);
			DateTime now = DinoDateTime.GetDinosaurPstTime();
			GameServer.Store store = TestServer.Server.Store;
			// The players the other tests left on the server, put back once the map is loaded.
			var others = new Dictionary<int, GameServer.Player>();
			DApiReceiverData.playerFriendDatas = new List<PlayerFriendData>();
			if (alone)
			{
				// The players already on the server are copied and removed so only "alone" remains
				// while the map loads; the finally below puts them back even if the wait fails.
				lock (store) { others = new Dictionary<int, GameServer.Player>(store.Players); store.Players.Clear(); }
				GameServer.Player me = TestServer.Server.CreatePlayer("alone");
				// The stored player id and playerNo both become the new player's uid.
				AccountManager.SetStoragePlayerId(me.Uid);
				DApiReceiverData.playerData.playerNo = me.Uid;
			}
			else
			{
				GameServer.Player recent = TestServer.Server.CreatePlayer("recent"), rested = TestServer.Server.CreatePlayer("rested"), stranger = TestServer.Server.CreatePlayer("stranger");
				lock (store) { recent.Team.Add(4); rested.Team.Add(3); stranger.Team.Add(5); }
				// recent was brought an hour ago and rested seven hours ago; the friend-order test
				// expects only rested among the cards.
				DApiReceiverData.playerFriendDatas.Add(new PlayerFriendData { friendId = recent.Uid, friendName = "recent", dragonMasId = 4, status = PlayerFriendStatus.Friend, battleBringDateTime = now.AddHours(-1) });
				DApiReceiverData.playerFriendDatas.Add(new PlayerFriendData { friendId = rested.Uid, friendName = "rested", dragonMasId = 3, status = PlayerFriendStatus.Friend, battleBringDateTime = now.AddHours(-7) });
			}
			FriendUtil.SetEnableGetHelperList(true);
			GameObject adventure = Place(AdventureScene());
			adventure.GetComponent<AdventureGUI>().Init(new GameObject("main"));
			try { Assert.True(EngineLoop.RunUntil(() => adventure.GetComponent<AdventureGUI>().massLoadFinish, 600)); }
			finally { lock (store) foreach (var other in others) store.Players.Add(other.Key, other.Value); }
			// Choosing area 1, with two battles and an energy cost of 3, through the stage
			// director; the battle-button test expects energy 10 - 3 = 7 after it.
			var area = new BattleAreaInfo { id = 1, battleCount = 2, consumptionEnergy = 3 };
			var mass = new MassItem { no = 1, masterBattleAreaInfo = area, battleAreaInfoData = DApiReceiverData.playerData.battleAreaInfoDatas[0] };
			adventure.GetComponentInChildren<StageDirectorAdventure>().OnMassUnit(mass);
			AdventerMenuGUI.GetAdventerMenuGUI().gameObject.SetActive(true);
			AdventerMenuGUI.GetAdventerMenuGUI().OpenMenu(AdventerMenuGUI.OpenMenuItem.FriendSelect);
			NoErrors();
			return adventure;
		}

		/// The cards of the helper list, each with the player it shows.
		static (Transform Card, PlayerFriendData Shown)[] HelperCards()
		{
			// _playerFriendData is private, so it is read by reflection from each card under the
			// Grid.
			Type unit = typeof(Battle.Manager).Assembly.GetType("Battle.HelpFriendUnit");
			FieldInfo shown = unit.GetField("_playerFriendData", BindingFlags.Instance | BindingFlags.NonPublic);
			return FriendSelectPage.GetFriendSelectPage().transform.Find("FriendListsScrollView/Grid").Cast<Transform>()
				.Select(c => (c, (PlayerFriendData)shown.GetValue(c.GetComponent(unit)))).ToArray();
		}

		[Fact]
		public void HelperBroughtOncePerSixHoursThenTheTeamLeaderSkillsAndItemsAreSet()
		{
			GameObject adventure = AdventureMenu();
			// One frame for the helper list to fill.
			EngineLoop.RunFrames(1);
			var cards = HelperCards();
			// The friend rested for six hours first, the other not at all, and then the helpers,
			// among whom no friend comes again: the players the server holds, so none of its seed.
			int[] ids = cards.Select(c => c.Shown.friendId).ToArray();
			// playerFriendDatas[1] is rested, added second in AdventureMenu.
			int rested = DApiReceiverData.playerFriendDatas[1].friendId;
			Assert.Equal(new[] { rested }, ids.Where(id => DApiReceiverData.playerFriendDatas.Any(f => f.friendId == id)));
			Assert.Equal(rested, ids[0]);
			Assert.True(ids.Length > 1);
			Assert.DoesNotContain(0, ids);
			cards[0].Card.SendMessage("ButtonMessageReceiver", "card1");
			NoErrors();
			Assert.Equal("rested", FriendSelectPage.GetFriendSelectPage().GetPlayerFriendData().friendName);
			OrganizeConfirmPage confirm = OrganizeConfirmPage.GetOrganizeConfirmPage();
			Assert.True(confirm.gameObject.activeInHierarchy);
			Assert.Equal(new[] { "Fire Lead", "Earth Lead" }, new[] { confirm.leaderSkillName.text, confirm.friendLeaderSkillName.text });

			// Items: a potion slot holding 1 of the 4 owned fills up to the master's fill count.
			DApiReceiverData.masterBattleItems[0].fillUpCnt = 3;
			DApiReceiverData.playerData.itemData.having[0].value = 4;
			DApiReceiverData.playerData.itemData.setting[0] = new SettingItem { id = 1, value = 1 };
			AdventerMenuGUI.GetAdventerMenuGUI().ButtonMessageReceiver("OrganizeBtn");
			// Two frames for the item page to open before its fill button is pressed.
			EngineLoop.RunFrames(2);
			ItemPage.instance.managePage.ButtonMessageReceiver("fill");
			NoErrors();
			Assert.Equal(new[] { 3, 2 }, new[] { DApiReceiverData.playerData.itemData.setting[0].value, DApiReceiverData.playerData.itemData.having[0].value });
		}

		[Fact]
		public void HelperCardsAreLaidOutByTheGridThatHoldsThemWhenTheScrollViewHasNoGrid()
		{
			AdventureMenu();
			// With the scroll view's grid removed, only the UIGrid on Grid can lay out the cards;
			// distinct local positions show it did.
			UnityEngine.Object.DestroyImmediate(FriendSelectPage.GetFriendSelectPage().transform.Find("FriendListsScrollView").GetComponent<UIGrid>());
			EngineLoop.RunFrames(1);
			NoErrors();
			var cards = HelperCards();
			Assert.True(cards.Length > 1);
			Assert.Equal(cards.Length, cards.Select(c => c.Card.localPosition).Distinct().Count());
		}

		// ---- the battle scene (Prefab/Battle/Battle) ----

		static Battle.Manager BattleScene(bool place = true)
		{
			// The walking speed the inspector gives the fighters (units a second).
			Prefab(Battle.Player.PREFAB_PATH, Make("player", typeof(SsSprite), typeof(Battle.Player))).GetComponent<Character>().speed = 2000f;
			Prefab(Enemy.PREFAB_PATH, Make("enemy", typeof(SsSprite), typeof(Enemy))).GetComponent<Character>().speed = 2000f;
			// Both counter prefabs use the same script set.
			foreach (string counter in new[] { "Prefab/Battle/BattleAttackCounter", "Prefab/Battle/BattleRecoveryCounter" })
				Prefab(counter, Make("counter", typeof(UILabel), typeof(TweenAlpha), typeof(BattleAttackCounter)));
			foreach (string word in new[] { "SpKillCombo", "SpKillLucky", "SpKillDefend", "SpKillEffect" })
				Prefab("Prefab/Battle/SpKillEffect/" + word, Make(word, typeof(UISprite), typeof(TweenScale), typeof(SpKillEffect)));
			var drops = new Dictionary<string, Type>
			{
				{ "Coin", typeof(Coin) }, { "Food", typeof(Food) }, { "Egg", typeof(Battle.Egg) }, { "Treasure", typeof(Treasure) },
				{ "Stone", typeof(Stone) }, { "ButtleCrystal", typeof(ButtleCrystal) }, { "heart", typeof(HeartCrystal) }, { "Item", typeof(BattleItem) },
			};
			// Eight drop prefabs, each with a sprite, position tween, Animator and the drop's own
			// script.
			foreach (var drop in drops) Prefab("Prefab/Battle/" + drop.Key, Make(drop.Key, typeof(UISprite), typeof(TweenPosition), typeof(Animator), drop.Value));
			GameObject egg = Make("RewardEggIcon", typeof(RewardEggIcon));
			Child(egg, "base", typeof(UISprite));
			Prefab(RewardEggIcon.PREFAB_PATH, egg);
			Prefab("Prefab/Battle/Acquier", Make("Acquier", typeof(UISprite), typeof(TweenScale), typeof(Acquier)));
			GameObject item = Make("RewardItmeIcon", typeof(RewardItmeIcon));
			Child(item, "base", typeof(UISprite));
			Prefab(RewardItmeIcon.PREFAB_PATH, item);
			Prefab(RewardStoneIcon.PREFAB_PATH, Make("RewardStoneIcon", typeof(RewardStoneIcon)));
			Prefab(RewardTreasureIcon.PREFAB_PATH, Make("RewardTreasureIcon", typeof(RewardTreasureIcon)));
			foreach (string caption in WinCaption.PREFAB_PATHS)
				Prefab(caption, Make("caption", typeof(UISprite), typeof(TweenScale), typeof(WinCaption))).GetComponent<TweenScale>().delay = 0.2f;
			GameObject clear = Make("Gameclear", typeof(GameClear));
			Child(clear, "center/eggSpace");
			Child(clear, "center/itemSpace/Grid", typeof(UIGrid));
			Prefab(GameClear.PF, clear);
			GameObject over = Make("Gameover", typeof(GameOver));
			Child(over, "bottomRight", typeof(UIAnchor));
			Child(over, "bottomRight/getInfo/Grid", typeof(UIGrid));
			Prefab(GameOver.PF, over);
			GameObject bossEgg = Make("AreaBossEggDialog", typeof(UIPanel));
			Child(bossEgg, "firework", typeof(SsSprite), typeof(Renderer), typeof(ChangeRenderQueue));
			Wire(bossEgg.AddComponent<AreaBossEggDialog>(), 0);
			Prefab(AreaBossEggDialog.PREFAB_PATH, bossEgg);
			Prefab(SsEffect.PRE_PATH, Make("SsEffect", typeof(SsSprite), typeof(SsEffect)));
			Prefab("Prefab/Battle/ButtleItemButton", Make("ButtleItemButton", typeof(UISprite), typeof(ButtleItemButton)));
			Prefab("Prefab/Battle/BuffController", Make("BuffController", typeof(UISprite), typeof(BuffController)));
			GameObject board = Make("CharacterBoard", typeof(UISprite));
			// The icon child sits at the path CharacterBoard itself names.
			Child(board, CharacterBoard.ICON_PATH, typeof(UISprite), typeof(Animator));
			board.AddComponent<BoxCollider>();
			Wire(board.AddComponent<CharacterBoard>(), 0);
			Prefab(CharacterBoard.PREFAB_PATH, board);

			GameObject root = Make("Battle");
			// Empty anchor objects that the scene keeps at these paths.
			foreach (string path in new[] { "Camera/charaImage/DropItemArea", "Camera/charaImage/AttackEffectArea", "Camera/charaButton",
				"Camera/Top/bar", "Camera/Top/eggFrame/egg", "Camera/Top/eggEffect", "Camera/Top/treasureFrame/treasure",
				"Camera/Top/treasureEffect", "Camera/Top/food" })
				Child(root, path);
			Child(root, "Camera", typeof(Camera));
			Child(root, "Camera/bg", typeof(UISprite));
			Child(root, "Camera/MainCollider", typeof(BoxCollider));
			Child(root, "Camera/Top/coin/collider", typeof(BoxCollider));
			GameObject effects = Child(root, "Camera/effect", typeof(EffectObjectManager));
			Child(root, "Camera/skill/SkillInfo", typeof(SkillInfo));
			Child(root, "Camera/skill/EnemySkillInfo", typeof(EnemySkillInfo));
			var cutIn = Child(root, "Camera/skill", typeof(BattleSkillController)).GetComponent<BattleSkillController>();
			cutIn.bgblack.gameObject.AddComponent<TweenAlpha>();
			cutIn.cutINSkillName.gameObject.AddComponent<TweenAlpha>();
			Child(root, "Camera/skillTitle", typeof(Skill));
			Child(root, "Camera/Top/dropBar", typeof(DropUIBar));
			Child(root, "Camera/charaButton/cursor", typeof(Battle.Cursor));
			Child(root, "Camera/item/ItemArea");
			Child(root, "Camera/item/ItemButtonArea");
			Child(root, "Camera/item/ItemInfo", typeof(ItemInfo));
			Child(root, "Camera/item", typeof(BattleItemController));
			Child(root, "stageInfoProgress/progressBar/fg", typeof(UISprite));
			Child(root, "bottom/enemyBar", typeof(UIProgressBar));
			Child(root, "bottom/targetFrame/AttributeIcon", typeof(UISprite));
			Child(root, "bottom/targetFrame/name", typeof(UILabel));
			var manager = root.AddComponent<Battle.Manager>();
			// The effect manager is set before Wire so the field keeps the one at Camera/effect.
			manager.effectObjectManager = effects.GetComponent<EffectObjectManager>();
			Wire(manager, 0);
			// Without placing, the scene is left inactive and registered as the battle prefab, for
			// the battle button to load; the manager returned has not woken.
			if (!place) return Prefab(Battle.Manager.BATTLE_MANAGER_PFB, root).GetComponent<Battle.Manager>();
			Place(root);
			NoErrors();
			return manager;
		}

		/// A battle of area 1 (its stages from the server stand-in) with two members, in slots 1
		/// and 3, and the helper given.
		static Battle.Manager StartedBattle(int helper = 3, bool newPlayer = true, int attack = 30)
		{
			// With newPlayer false a test can change player data first, as the item test does.
			if (newPlayer) NewPlayer();
			// Slots 0 and 2 get place numbers 1 and 3; the helper takes place 6, as the
			// battle-button test checks.
			Member(0, 1, attack, 10, 100, true);
			Member(2, 2, attack, 12, 110);
			Battle.Manager manager = BattleScene();
			var info = new BattleInfo();
			info.no = 1;
			info.battleAreaInfoData = new BattleAreaInfoData { areaId = 1 };
			info.masterBattleAreaInfo = new BattleAreaInfo { id = 1, battleCount = 2 };
			// The helper gets the same attack as the members.
			manager.Initalize(info, Helper(helper, attack), null);
			Assert.True(EngineLoop.RunUntil(() => manager.enemies.Count > 0, 600));
			// Thirty frames after the enemies appear, for the fighters to take their places.
			EngineLoop.RunFrames(30);
			NoErrors();
			return manager;
		}

		static void Tap(CharacterBoard board)
		{
			// A press followed by a release, as a tap on the board.
			board.SendMessage("OnPress", true);
			board.SendMessage("OnPress", false);
		}

		/// Player turns, the move given on every board still up, until done.
		static void PlayTurns(Battle.Manager manager, Action<CharacterBoard> move, Func<bool> done)
		{
			// At most 12 turns; each waits up to 3000 frames for done or for a Normal status with
			// a board taking input.
			for (int turn = 0; turn < 12 && !done(); turn++)
			{
				EngineLoop.RunUntil(() => done() || manager._battleStatus == Battle.Manager.BattleStatus.Normal && manager.boardes.Any(b => b.GetComponent<Collider>().enabled), 3000);
				// The boards are copied first because a move can disable boards while the loop
				// runs.
				foreach (CharacterBoard board in manager.boardes.Where(b => b.GetComponent<Collider>().enabled).ToArray())
					if (!done()) move(board);
				NoErrors();
			}
			bool ok = EngineLoop.RunUntil(done, 3000);
			NoErrors();
			// On failure the message lists status, turn count and each fighter's action, hp, dead
			// and inactive marks, plus each board's collider state.
			Assert.True(ok, manager._battleStatus + " turn " + Battle.Player.countTurn + " players " + string.Join(",", manager.playeres.Select(p => p.action + ":" + p.status.hp + (p.dead ? "dead" : "") + (p.gameObject.activeSelf ? "" : "off")))
				+ " boards " + string.Join(",", manager.boardes.Select(b => b.GetComponent<Collider>().enabled)) + " enemies " + string.Join(",", manager.enemies.Select(e => e.status == null ? "-" : e.action + ":" + e.status.hp + (e.dead ? "dead" : "") + (e.gameObject.activeSelf ? "" : "off"))));
		}

		static void Swipe(CharacterBoard board, float dy)
		{
			// Only the vertical drag is set: negative swipes down to guard, positive swipes up to
			// cast.
			UICamera.currentTouch = new UICamera.MouseOrTouch { totalDelta = new Vector2(0, dy) };
			board.SendMessage("OnDragEnd");
		}

		[Fact]
		public void BattleButtonSpendsTheEnergyAndStartsTheStageFromTheServerWithTheTeamAndHelper()
		{
			GameObject adventure = AdventureMenu(true);
			EngineLoop.RunFrames(1);
			// Alone on the server, the player is offered the helpers of its seed, none a friend.
			var cards = HelperCards();
			var seed = TestServer.Server.Seed["helpers"].AsArray();
			Assert.Equal(seed.Select(h => (string)h["name"]).OrderBy(n => n), cards.Select(c => c.Shown.friendName).OrderBy(n => n));
			Assert.All(cards, c => Assert.Equal(PlayerFriendStatus.Denial, c.Shown.status));
			PlayerFriendData helper = cards[0].Shown;
			cards[0].Card.SendMessage("ButtonMessageReceiver", "card0");
			// The battle scene is registered as a prefab before the battle button loads it.
			BattleScene(false);
			AdventerMenuGUI.GetAdventerMenuGUI().ButtonMessageReceiver("BattleBtn");
			Assert.True(EngineLoop.RunUntil(() => Battle.Manager.instance != null && Battle.Manager.instance.enemies.Count > 0, 600));
			EngineLoop.RunFrames(30);
			NoErrors();
			Battle.Manager manager = Battle.Manager.instance;
			Assert.Equal(10 - 3, DApiReceiverData.playerData.nowEnergy);
			// A destroyed engine object compares as false, so the adventure map is gone.
			Assert.False(adventure);
			Assert.Equal(new[] { 1, 2, helper.dragonMasId }, manager.playeres.Select(p => p.status.charaNo));
			Assert.Equal(new[] { 1, 3, 6 }, manager.playeres.Select(p => p.GetPlaceNo()));
			Enemy[] stage1 = manager.enemies.Where(e => e.gameObject.activeSelf).ToArray();
			// The two active stage-1 enemies have the seed's hit points 50 and 55.
			Assert.Equal(new[] { 50, 55 }, stage1.Select(e => e.status.maxHp));
			Assert.Equal(helper.friendId.ToString(), TestServer.Server.LastReceived("setBattleBringInfo").Args[1]);
		}

		[Fact]
		public void FightTapAttacksSwipeDownGuardsSwipeUpCastsAndTheEnemiesAnswer()
		{
			Battle.Manager manager = StartedBattle();
			Enemy target = manager.ChoiseEnemy();
			Battle.Player skiller = manager.playeres[2];
			// A full skill gauge, so the swipe up casts and empties it.
			skiller.status.bb = skiller.status.requestBb;

			manager.boardes[0].SendMessage("OnPress", true);
			manager.boardes[0].SendMessage("OnPress", false);
			Assert.True(EngineLoop.RunUntil(() => target.status.hp < target.status.maxHp, 300));
			Swipe(manager.boardes[1], -100);
			Assert.Equal(Character.ATTACK_STATE.GUARD, manager.playeres[1].action);
			Swipe(manager.boardes[2], 100);
			Assert.Equal(0, skiller.status.bb);

			// Every player has acted: the enemies answer and the next turn begins.
			Assert.True(EngineLoop.RunUntil(() => Battle.Player.countTurn == 1 && manager._battleStatus == Battle.Manager.BattleStatus.Normal, 3000));
			NoErrors();
			// The helper (master 3) has a kind-4 skill, which leaves this rate-up buff on it.
			Assert.True(skiller.CheckBuffDebuffActive(BuffController.BuffDeBuffMark.BuffUPBcRateUp));
			Assert.Contains(manager.playeres, p => p.status.hp < p.status.maxHp);
			// The crystals fall by the area's reduction rate each player turn.
			BattleAreaInfo area = manager.GetBattleInfo().masterBattleAreaInfo;
			// Compared to three decimal places.
			Assert.Equal((float)area.battleCrystalDropRate - (float)area.crystalReductionRate, ButtleCrystal.GetDropRate(), 3);
		}

		[Fact]
		public void EggAcquiredWordIsThePlainAcquiredSpriteOfTheDevicesLanguage()
		{
			NewPlayer();
			Battle.Manager manager = BattleScene();
			// The answer is removed in finally so later tests do not get the device language.
			AndroidJavaObject.Answers["GetLocalLanguage"] = "ja";
			try { SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.ACQU, Vector3.zero); }
			finally { AndroidJavaObject.Answers.Remove("GetLocalLanguage"); }
			// The word just shown is the last child of the attack effect area.
			Transform word = manager._attackEffectArea.transform.GetChild(manager._attackEffectArea.transform.childCount - 1);
			Assert.Equal("Icon_Battle_Battle_WordEggAcquiered1_JP", word.GetComponent<UISprite>().spriteName);
		}

		[Fact]
		public void ItemUseHealsTheTappedPlayerAndSpendsOneFromItsSlot()
		{
			NewPlayer();
			// Slot 1 holds 2 potions, which gives ItemButtonArea/button1.
			DApiReceiverData.playerData.itemData.setting[1] = new SettingItem { id = 1, value = 2 };
			Battle.Manager manager = StartedBattle(3, false);
			Battle.Player hurt = manager.playeres[1];
			hurt.status.hp = 40;
			GameObject button = GameObject.Find("ItemButtonArea/button1");
			button.SendMessage("ButtonMessageReceiver", "button1");
			Assert.Equal(Battle.Manager.BattleStatus.ItemUsing, manager._battleStatus);
			manager.boardes[1].SendMessage("OnPress", true);
			NoErrors();
			// Potion: heal + bValue + heal * cValue% = 10 + 50 + 1.
			Assert.Equal(101, hurt.status.hp);
			// One of the two potions in the slot is spent.
			Assert.Equal(1, DApiReceiverData.playerData.itemData.setting[1].value);
		}

		[Fact]
		public void WinAddsTheDropsExpAndTheClearToThePlayer()
		{
			// Attack 1000 so taps alone win each stage.
			Battle.Manager manager = StartedBattle(attack: 1000);
			PlayerData p = DApiReceiverData.playerData;
			DApiReceiverData.mastermTreasureLists = LitJson.JsonMapper.ToObject<MastermTreasure[]>(TestServer.Server.Seed["master"]["masterTreasure"].ToJsonString());
			long coins = p.statusInfo.coins, foods = p.statusInfo.foods;
			PlayTurns(manager, Tap, () => GameClear.instance != null && GameClear.instance.gameObject.activeSelf);
			Assert.Equal(manager.GetBattleInfo().masterBattleAreaInfo.exp, p.totalExp);
			Assert.Equal(coins + DropItem.coin, p.statusInfo.coins);
			Assert.Equal(foods + DropItem.food, p.statusInfo.foods);
			Assert.Equal(DropItem.eggs, p.havingStorageEggs ?? new List<int>());
			// The seed's area drops one of its chests here: it goes to the storage the egg storage
			// opens chests from, and shows among the rewards.
			int chest = Assert.Single(DropItem.treasures);
			Assert.Equal(new[] { chest }, p.havingStorageTreasures.Select(t => t.masterId));
			// The master list is indexed by chest - 1, so the seed's treasure ids must run 1, 2,
			// 3... in order.
			Assert.Equal(DApiReceiverData.mastermTreasureLists[chest - 1].name, GameClear.instance.GetComponentInChildren<RewardTreasureIcon>().name.text);
			Assert.Equal(1, p.clearAreaId);
			Assert.Equal(1, p.battleAreaInfoDatas[0].clearCnt);
			// The first clear of an area shows its boss egg.
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<AreaBossEggDialog>() != null, 600));
			NoErrors();
		}

		[Fact]
		public void LoseOffersAContinueForFiveJewelsThatRevivesTheTeamOrAGiveUp()
		{
			// Attack 1 and 1 hp each, so guarding until the enemies finish the team ends in a
			// loss.
			Battle.Manager manager = StartedBattle(attack: 1);
			foreach (Battle.Player p in manager.playeres) p.status.hp = 1;
			DApiReceiverData.playerData.statusInfo.jewels = 7;
			PlayTurns(manager, b => Swipe(b, -100), () => GameOver.instance != null && GameOver.instance.gameObject.activeSelf);
			Assert.All(manager.playeres, p => Assert.True(p.dead));

			GameOver.instance.ButtonMessageReceiver("continueYes");
			// 7 jewels less 5 for the continue leaves 2.
			Assert.Equal(2, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.All(manager.playeres, p => Assert.Equal(p.status.maxHp, p.status.hp));
			Assert.Equal(Battle.Manager.BattleStatus.Normal, manager._battleStatus);

			// Without five jewels the continue sends the player to buy some.
			foreach (Battle.Player p in manager.playeres) p.status.hp = 1;
			PlayTurns(manager, b => Swipe(b, -100), () => GameOver.instance.gameObject.activeSelf);
			GameOver.instance.ButtonMessageReceiver("continueYes");
			// With 2 jewels the continue opens the buy dialog and spends nothing.
			Assert.True(GameOver.instance.payJewelDialog.activeSelf);
			Assert.Equal(2, DApiReceiverData.playerData.statusInfo.jewels);

			// Giving up records a game over and goes back to the adventure map.
			Prefab("Prefab/Adventure/Adventure", AdventureScene());
			GameOver.instance.ButtonMessageReceiver("PayJewelNo");
			GameOver.instance.ButtonMessageReceiver("continueNo");
			GameOver.instance.ButtonMessageReceiver("giveupYes");
			Assert.Equal(3, manager._effectBattleInfo.status);
			// Waits for the battle manager to be destroyed and the map to be up.
			Assert.True(EngineLoop.RunUntil(() => !manager && AdventureGUI.GetAdventureGUI() != null, 600));
			NoErrors();
		}

		// ---- the rules the fight rests on ----

		/// Character's damage rules, which only its subclasses call.
		class Rules : Character
		{
			public static int Base(Skill.SkillDetial skill, CharaStatus attacker, BuffController.BuffDeBuffStatus[] buffs)
			{
				return CalBaseDamage(skill, attacker, null, buffs);
			}

			public static int Final(int baseDamage, ATTACK_STATE targetAction, CharaStatus attacker, CharaStatus target, BuffController.BuffDeBuffStatus[] targetBuffs)
			{
				// Fixed arguments: multiplier 1 and no critical or special flags; the no-damage
				// flag comes from the target's buffs.
				return CalFinalDamage(baseDamage, 1, targetAction, null, attacker, target, false, false, null, null, targetBuffs, GetNoDamage(targetBuffs));
			}
		}

		static Character Fighter()
		{
			// A player component on a new active object, used only for its buff list and rate
			// methods.
			return new GameObject("fighter").AddComponent<Battle.Player>();
		}

		[Fact]
		public void AttackRateFollowsTheAttributeCycles()
		{
			Assert.Equal(1.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.FIRE, EnumDinosaurAttribute.LEAF));
			Assert.Equal(0.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.LEAF, EnumDinosaurAttribute.FIRE));
			Assert.Equal(1.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.WATER, EnumDinosaurAttribute.FIRE));
			Assert.Equal(1f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.FIRE, EnumDinosaurAttribute.EARTH));
			Assert.Equal(1.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.DARK, EnumDinosaurAttribute.BRIGHTNESS));
			Assert.Equal(1.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.SPRING, EnumDinosaurAttribute.WINTER));
			Assert.Equal(0.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.SPRING, EnumDinosaurAttribute.SUMMER));
			// The epic kinds beat every basic attribute, light and dark included; galaxy beats epic.
			Assert.Equal(1.2f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.EPIC, EnumDinosaurAttribute.BRIGHTNESS));
			Assert.Equal(1f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.MOON, EnumDinosaurAttribute.SUN));
			Assert.Equal(1.5f, Battle.Attribute.AttackRate(EnumDinosaurAttribute.GALAXY, EnumDinosaurAttribute.EPIC));
		}

		[Fact]
		public void DamageAddsTheAttackBuffsTakesTheBuffedDefenceAndTheAttributeGuardHalvesNoDamageBlocks()
		{
			NewPlayer();
			Character attacker = Fighter(), target = Fighter();
			var fire = new Character.CharaStatus { charaNo = 1, attack = 100 };
			var leaf = new Character.CharaStatus { charaNo = 2, def = 20 };
			attacker.SetBuff(new Item.ItemDetial { remainCount = 2, appearanceRate = 20 }, BuffController.BuffDeBuffMark.ItemBuffUPAttack);
			attacker.SetBuff(new Skill.SkillDetial { remainCount = 2, appearanceRate = 10 }, BuffController.BuffDeBuffMark.BuffUPAttack);
			// 130 is the attack 100 plus the 20 and 10 percent attack buffs.
			Assert.Equal(130, Rules.Base(null, fire, attacker.buffDeBuffStatus));
			Assert.Equal(280, Rules.Base(new Skill.SkillDetial { rate = 250 }, fire, attacker.buffDeBuffStatus));

			// (130 - 20 * 1.25) * 1.5 = 157, then about a tenth either way.
			target.SetBuff(new Item.ItemDetial { remainCount = 1, appearanceRate = 25 }, BuffController.BuffDeBuffMark.ItemBuffUPDefense);
			int hit = Rules.Final(130, Character.ATTACK_STATE.WAIT, fire, leaf, target.buffDeBuffStatus);
			Assert.InRange(hit, 142, 172);
			// Guarding halves the range above, 142..172, to 71..86.
			Assert.InRange(Rules.Final(130, Character.ATTACK_STATE.GUARD, fire, leaf, target.buffDeBuffStatus), 71, 86);
			// A hit below the buffed defence still does 1.
			Assert.Equal(1, Rules.Final(10, Character.ATTACK_STATE.WAIT, fire, leaf, target.buffDeBuffStatus));
			target.SetBuff(new Item.ItemDetial { remainCount = 1 }, BuffController.BuffDeBuffMark.ItemBuffNoDamage);
			Assert.Equal(0, Rules.Final(130, Character.ATTACK_STATE.WAIT, fire, leaf, target.buffDeBuffStatus));
		}

		[Fact]
		public void BuffLastsItsTurnsIsReplacedNotStackedAndStopsAtZero()
		{
			Character fighter = Fighter();
			var mark = BuffController.BuffDeBuffMark.BuffCriticalRateUp;
			fighter.SetBuff(new Skill.SkillDetial { remainCount = 2, appearanceRate = 30 }, mark);
			fighter.SetBuff(new Skill.SkillDetial { remainCount = 2, appearanceRate = 30 }, mark);
			// The second buff replaces the first, so the rate is 10 + 30 = 40, not 70.
			Assert.Equal(40f, fighter.GetCharaCritRate(10));
			fighter.DecrementBuff(mark);
			Assert.True(fighter.CheckBuffDebuffActive(mark));
			fighter.DecrementBuff(mark);
			// Decrementing past zero keeps the count at 0, checked below.
			fighter.DecrementBuff(mark);
			Assert.False(fighter.CheckBuffDebuffActive(mark));
			Assert.Equal(0, fighter.buffDeBuffStatus[(int)mark].remainCount);
			Assert.Equal(10f, fighter.GetCharaCritRate(10));
		}

		[Fact]
		public void DragonSkillTakesItsValuesByKindAndAPlayersStatusSkillLastsOneTurn()
		{
			NewPlayer();
			Skill skill = new GameObject("skill").AddComponent<Skill>();
			BattleSkill status = DApiReceiverData.dinosaurMasters[3].battleSkill;
			Skill.SkillDetial player = skill.SetDragonSkill(status, true, true);
			// The enemy form of the same skill lasts 3 turns, the player form 1.
			Skill.SkillDetial enemy = skill.SetDragonSkill(status, true, false);
			Assert.Equal(new object[] { BattleSkillKind.SKILL_KIND_8_STATUS, Skill.Range.Normal, 100, 1, 1 },
				new object[] { player.kind, player.area, player.appearanceRate, player.status, player.remainCount });
			Assert.Equal(3, enemy.remainCount);
			Skill.SkillDetial bcUp = skill.SetDragonSkill(DApiReceiverData.dinosaurMasters[2].battleSkill, true, true);
			Assert.Equal(new[] { 2, 30 }, new[] { bcUp.remainCount, bcUp.appearanceRate });
			// 1.5 times 101 is 151.5, and the power comes out as 151.
			Assert.Equal(151, Skill.SkillPower(new Skill.SkillDetial { rate = 1.5f }, 101));
		}

		[Fact]
		public void CoinDropIsTheAreaAmountCutAtTheStageLimit()
		{
			Battle.Manager manager = StartedBattle();
			BattleAreaInfo area = manager.GetBattleInfo().masterBattleAreaInfo;
			area.coinDropRate = 100;
			area.coinIconPerAmount = 10;
			// Limit 25: from 0 coins the full 10 drops; from 20 only 25 - 20 = 5; with a drop rate
			// of 0 nothing drops.
			Coin.SetLimitCoin(25);
			Coin.SetNowCoin(0);
			Assert.Equal(10, Coin.GetCoinDecide(0));
			Coin.SetNowCoin(20);
			Assert.Equal(5, Coin.GetCoinDecide(0));
			area.coinDropRate = 0;
			Assert.Equal(0, Coin.GetCoinDecide(0));
		}

		[Fact]
		public void BattleSelectBeforeAnyLeagueDataLocksTheLeagueButton()
		{
			NewPlayer();
			// Level 8 is reached at 100 exp, the player's total.
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] { new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { level = 8, nesExp = 100 } };
			DApiReceiverData.playerData.totalExp = 100;
			DApiReceiverData.leagueInfo = null;
			GameObject camera = new GameObject("MainGUICamera");
			camera.AddComponent<Camera>();
			GameObject dialog = Make("BattleSelectDialog", typeof(BattleSelectDialog));
			// The dialog sits under a camera named MainGUICamera.
			dialog.transform.SetParent(camera.transform, false);
			// _leagueBtn is the child Make's wiring gave the dialog; it gets a collider and a
			// button script before the dialog wakes.
			GameObject league = dialog.transform.Find("_leagueBtn").gameObject;
			league.AddComponent<BoxCollider>();
			league.AddComponent<ButtonBase>();
			Place(dialog).GetComponent<BattleSelectDialog>().Initalize();
			EngineLoop.RunFrames(2);
			NoErrors();
			Assert.False(league.GetComponent<Collider>().enabled);
		}
	}
}
