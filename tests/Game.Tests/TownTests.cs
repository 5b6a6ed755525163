using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using DinosaurLib;
using LitJson;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixtures;

namespace Game.Tests
{
	/// <summary>
	/// Jobs of the town screen: the map built from the player's lists, selecting, buying, moving,
	/// selling and speeding up objects, paths, expanding the land, the team, collection rewards,
	/// energy and visits; then the placement grid and the prices.
	/// </summary>
	public class TownTests
	{
		const int DECORATION = 1, PATH = 2;

		// ---- what the inspector and the prefabs would hold ----

		/// A map object's base prefab: a root with "Collider" (the script) and "GraphicRoot".
		static void BasePrefab<T>(string path, string tag, Action<T> extra = null) where T : ObjectCollider
		{
			var root = new GameObject(Path.GetFileName(path)) { tag = tag };
			root.SetActive(false);
			var graphic = new GameObject("GraphicRoot");
			graphic.transform.parent = root.transform;
			var col = new GameObject("Collider");
			col.transform.parent = root.transform;
			col.AddComponent<BoxCollider>();
			col.AddComponent<T>().traGraphicsRoot = graphic.transform;
			if (extra != null) extra(col.GetComponent<T>());
			Wire(col.GetComponent<T>());
			Resources.Register(path, root);
		}

		/// A page or dialog prefab: the script on a root with an anchor and a panel.
		static T UiPrefab<T>(string path) where T : Component
		{
			T ui = Prefab<T>(path);
			ui.gameObject.AddComponent<UIAnchor>();
			ui.gameObject.AddComponent<UIPanel>();
			return ui;
		}

		/// A button set of the main page: its title label on the title's background sprite.
		static void Selection<T>(string name) where T : MainSelection
		{
			T menu = UiPrefab<T>(MainGUI.MAIN_BUTTON_PATH + name);
			var titleBg = new GameObject("titleBg");
			titleBg.transform.parent = menu.transform;
			titleBg.AddComponent<UISprite>();
			var title = new GameObject("title");
			title.transform.parent = titleBg.transform;
			Set(menu, "_titleLabel", title.AddComponent<UILabel>());
			Wire(menu);
		}

		/// A button of a button set: its collider and its "Base" sprite.
		static void ButtonPrefab(string name)
		{
			var button = new GameObject(name);
			button.SetActive(false);
			button.AddComponent<BoxCollider>();
			var frame = new GameObject("Base");
			frame.transform.parent = button.transform;
			frame.AddComponent<UISprite>();
			// Its _root is found at the first click: the set two levels up.
			Wire(button.AddComponent<MainSelectButton>())._root = null;
			Resources.Register(MainGUI.MAIN_BUTTON_PATH + name, button);
		}

		static void Set(object o, string field, object value)
		{
			for (Type t = o as Type ?? o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(o is Type ? null : o, value); return; }
			}
			throw new MissingFieldException(field);
		}

		static object Get(object o, string field)
		{
			for (Type t = o as Type ?? o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(o is Type ? null : o);
			}
			throw new MissingFieldException(field);
		}

		static readonly DateTime Now = new DateTime(2024, 5, 1, 12, 0, 0);

		/// A player with 1000 coins and 50 jewels, the seed's masters with the test's own in place of
		/// some, and the game clock.
		static void NewPlayer()
		{
			EngineLoop.Reset();
			Load(api => api.GetAllMasterData());
			Dialog.SetBusy(false);
			Dialog.dialogCountReset();
			ActionManager.Finish();
			Set(typeof(DinoDateTime), "pstTime", Now);
			Set(typeof(DinoDateTime), "deltaTimeCnt", 0f);
			StageDirectorWithServer.makeMapObjectLoadEnd = false;
			StageDirectorWithServer.makeMapMiddleObjectLoadEnd = false;

			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			Option.VisitType = Option.VISIT_TYPE.NORMAL;
			var p = new PlayerData();
			p.init();
			p.statusInfo.coins = 1000;
			p.statusInfo.jewels = 50;
			p.expansionInfo = new ExpansionInfo { no = 1, status = 2 };
			p.hatchGoal = new int[0];
			p.breedingSpeedUpGoal = new int[0];
			p.expansionSpecialData = new ExpansionSpecialData { items = new ExpansionInfo[0] };
			DApiReceiverData.masterExpandSpecials = new MasterExpandSpecial { expandConditions = new ExpandCondition[0] };
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.masterPurchaseLists = new MasterPurchase { items = new PurchaseItem[0] };
			DApiReceiverData.playerData = p;
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100 } };
			DApiReceiverData.masterPlayerLevelLimitLists = new[] {
				new MasterPlayerLevelLimit { energyLimit = 10 }, new MasterPlayerLevelLimit { energyLimit = 12 } };
			DApiReceiverData.masterDecorationLists = new[] {
				new MasterDecoration { id = DECORATION, name = "Tree", mode = 0, squareSize = 2, coinsToBuy = 100, exp = 5, prefabPath = "Deco/Tree" },
				new MasterDecoration { id = PATH, name = "Road", mode = 1, squareSize = 1, coinsToBuy = 10, prefabPath = "Deco/Road" } };
			DApiReceiverData.masterEvolutionTemples = new[] { new MasterEvolutionTemple { id = 1, name = "Temple", level = 1, releaseArea = 0, squareSize = 3, buildTime = 5400, exp = 7, prefabPath = "Temple" } };
			DApiReceiverData.decorationDataLists = new List<DecorationData>();
			DApiReceiverData.evolutionTempleDataLists = null;
			ObjectCollider.goSelectedObject = null;
			StageDirectorWithServer.eState = StageDirectorWithServer.State.STATE_NORMAL;
		}

		/// Steps of the first start's loading (TipsGUI's), each run to its end on one loader.
		static void Load(params Func<DApiAccess, System.Collections.IEnumerator>[] steps)
		{
			var tips = new GameObject("Tips").AddComponent<DApiAccess>();
			foreach (var step in steps)
			{
				bool done = false;
				System.Collections.IEnumerator Run() { yield return tips.StartCoroutine(step(tips)); done = true; }
				tips.StartCoroutine(Run());
				Assert.True(EngineLoop.RunUntil(() => done, 3000), Errors());
			}
			UnityEngine.Object.Destroy(tips.gameObject);
		}

		/// A new player as the first start (TipsGUI) makes one: the seed's masters, the fresh save of
		/// DinoDataInit and the first map.
		static void SeedPlayer()
		{
			NewPlayer();
			Load(api => api.GetAllMasterData(), api => api.gameObject.AddComponent<DinoDataInit>().PlayerDataInit(1, "Rex", 0), api => api.InitMapInfoData());
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
		}

		/// A list of a page: its grid in its scroll view (a panel of its own), in its frame.
		static UIGrid List(Component page, string name)
		{
			Node<UIPanel>(page.gameObject, name + "/ScrollView");
			Node<UIScrollView>(page.gameObject, name + "/ScrollView");
			return Node<UIGrid>(page.gameObject, name + "/ScrollView/Grid");
		}

		/// The team page (Prefab/Manage/Manage): its five slots, its four tabs, the list of the
		/// dinosaurs (hidden until a slot is tapped) and the thumbnails it shows.
		internal static void ManagePrefab()
		{
			var manage = Prefab<Manage>("Prefab/Manage/Manage");
			manage.gameObject.AddComponent<UIRoot>();
			var gui = Node<ManageGUI>(manage.gameObject, "ManageGUI");
			Node(gui.gameObject, "StatusBg");
			var summary = Node<ManageSummary>(gui.gameObject, "SummaryGUI");
			summary.gameObject.SetActive(false);
			summary.manageGui = gui;
			Set(summary, "scrollView", List(summary, "Scroll").transform.parent.gameObject);
			gui.SummaryGUI = Wire(summary).gameObject;
			Node<UISprite>(gui.gameObject, "sortBg");
			gui._sortLabel = Node<UILabel>(gui.gameObject, "sortBg/_sortLabel");
			gui.tab = Wire(Node<ManageCategoryTab>(gui.gameObject, "tab"));
			gui.tab.tabToggle = new[] { "EditTeam", "LeaderChange", "Placement", "Summary" }.Select(n => Node<UIToggle>(gui.tab.gameObject, n)).ToArray();
			foreach (UIToggle toggle in gui.tab.tabToggle) toggle.group = 1;
			gui.tab.editTeamWidget = new UIWidget[] { gui.tab.tabToggle[0].gameObject.AddComponent<UISprite>() };
			gui.tab.leaderChangeWidget = new UIWidget[] { gui.tab.tabToggle[1].gameObject.AddComponent<UISprite>() };
			gui.tab.placementWidget = new UIWidget[] { gui.tab.tabToggle[2].gameObject.AddComponent<UISprite>() };
			gui.tab.summaryWidge = new UIWidget[] { gui.tab.tabToggle[3].gameObject.AddComponent<UISprite>() };
			gui.teamCharaUnit = Enumerable.Range(0, 5).Select(i =>
			{
				var slot = Node<TeamCharaUnit>(gui.gameObject, "chara" + i);
				Node(slot.gameObject, "StatusInfo/StatusBg");
				Wire(slot).chara.AddComponent<SsSprite>();
				return slot;
			}).ToArray();
			Wire(gui);
			Wire(UiPrefab<StatusPanel>("Prefab/Common/StatusPanel"));
			var thumbnail = Prefab<CharaTeamEditThumbnail>(CharaTeamEditThumbnail.PREFAB_PATH);
			Node<UIGrid>(thumbnail.gameObject, "RaraContainer/Grid");
			Wire(thumbnail);
			Wire(Prefab<RareStar>(RareStar.PREFAB_PATH));
		}

		/// The collection page and what it opens: its lists, its two tabs, the status bar's anchor.
		static void CollectionPrefab()
		{
			var page = UiPrefab<CollectionGUI>(CollectionGUI.PREFAB_PATH_COLLECTION);
			page.gameObject.AddComponent<UIRoot>();
			Node(page.gameObject, "Camera/TopLeftAnchor");
			Set(page, "collectionGrid", List(page, "Collection"));
			UIGrid rewards = List(page, "Rewards");
			Set(page, "rewardGrid", rewards);
			page.rewardGridParent = rewards.transform.parent.gameObject;
			page.tab = Wire(Node<CollectionCategoryTab>(page.gameObject, "tab"));
			page.tab.tabToggle = new[] { Node<UIToggle>(page.tab.gameObject, "collection"), Node<UIToggle>(page.tab.gameObject, "reward") };
			page.tab.collectionWidget = new UIWidget[] { page.tab.tabToggle[0].gameObject.AddComponent<UISprite>() };
			page.tab.rewardWidget = new UIWidget[] { page.tab.tabToggle[1].gameObject.AddComponent<UISprite>() };
			page.sort = Wire(Node<SortUI>(page.gameObject, "sort"));
			Node<UISprite>(page.gameObject, "badge");
			page._rewardValue = Node<UILabel>(page.gameObject, "badge/_rewardValue");
			Wire(page);
			Wire(UiPrefab<StatusPanel>("Prefab/Common/StatusPanel"));
			Wire(UiPrefab<CollectionRewardItem>(CollectionRewardItem.PREFAB_PATH));
			Wire(UiPrefab<CollectionRewardCompDialog>(CollectionRewardCompDialog.PREFAB_PATH));
		}

		/// The town as TipsGUI.MakeMap builds it: GameRoot > StageDirector and MainGUICamera, then
		/// Init's frames.
		static StageDirectorWithServer Town()
		{
			BasePrefab<CDecoration>("Prefab/Decoration/DecorationBase", "decoration");
			BasePrefab<CPath>("Prefab/Decoration/PathBase", "path");
			// The temple's and the lab's collider covers their square, which their Init leaves as is.
			BasePrefab<EvolutionTemple>("Prefab/Factory/EvolutionTempleBase", "evolutionTemple", t => { t.goProgressBar = Bar<Unity2DProgressBar>(t); t.transform.localScale = new Vector3(3, 0.1f, 3); });
			BasePrefab<MapPortal>("Prefab/Map/MapPortal", "MapPortal");
			BasePrefab<MapGuild>("Prefab/Map/MapGuild", "MapClan");
			Selection<NoneSelection>("selectNon");
			Selection<DecorationSelection>("selectDecoration");
			Selection<EvolutionTempleSelection>("selectEvolutionTemple");
			Selection<ShopSelection>("selectShop");
			Selection<MoveSelection>("selectMove");
			var plane = new GameObject("MovePlane");
			plane.AddComponent<Renderer>();
			Resources.Register("Prefab/Object/MovePlane", plane);
			ButtonPrefab("MainSelectButton");
			ButtonPrefab("NoneSelectionButton");
			Wire(UiPrefab<SellDialog>(SellDialog.PREFAB_PATH));
			Wire(UiPrefab<FinishDialog>(FinishDialog.PREFAB_PATH));
			Wire(UiPrefab<ShortageDialog>(ShortageDialog.PREFAB_PATH));
			var splash = new GameObject("Splash");
			Wire(splash.AddComponent<SplashAnimation>());
			Resources.Register("Prefab/Item/Splash", splash);

			MainScreenPrefab();

			var goStage = new GameObject("StageDirector");
			var stage = goStage.AddComponent<StageDirectorWithServer>();
			goStage.AddComponent<InputDirector>();
			var screen = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/MainPage/MainGUICamera"));
			screen.name = "MainGUICamera";
			var root = new GameObject("GameRoot");
			goStage.transform.parent = root.transform;
			screen.transform.parent = root.transform;
			stage.StartCoroutine(stage.Init());
			Assert.True(EngineLoop.RunUntil(() => StageDirectorWithServer.makeMapObjectLoadEnd, 300), Errors());
			return stage;
		}

		/// The shop (Prefab/Shop/Shop) with its six tabs, which the main page opens.
		static void ShopPrefab()
		{
			ShopGUI shop = Prefab<ShopGUI>(ShopGUI.PREFAB_PATH_SHOP);
			shop.gameObject.AddComponent<UIRoot>();
			Node(shop.gameObject, "Camera/TopLeftAnchor");
			// The counts stand in badges, which the shop hides.
			foreach (string count in new[] { "limitNumber", "_eggValue", "_habitatValue", "_buildingValue", "_expandValue", "_decorValue" })
				Set(shop, count, Node<UILabel>(shop.gameObject, "Badges/" + count));
			// A toggle a tab, on the sprite that tab shows.
			Wire(Wire(shop).tab).tabToggle = CategoryTab.TABName.Select(name => Node<UIToggle>(shop.tab.gameObject, name)).ToArray();
			string[] widgets = { "eggWidget", "habitatWidget", "buildingWidget", "expandWidget", "decorWidget", "valuesWidget" };
			for (int i = 0; i < widgets.Length; i++)
				Set(shop.tab, widgets[i], new UIWidget[] { shop.tab.tabToggle[i].gameObject.AddComponent<UISprite>() });
			Wire(shop.sort);
			Wire(UiPrefab<StatusPanel>("Prefab/Common/StatusPanel"));
		}

		/// The progress bar a building's prefab holds.
		static GameObject Bar<T>(Component building) where T : Component { return Wire(Node<T>(building.gameObject, "bar")).gameObject; }

		/// The bases of the buildings of a new player's first map.
		static void BuildingPrefabs()
		{
			BasePrefab<Habitat>("Prefab/Habitat/HabitatBase", "habitat", h => h.goBarObject = Bar<Unity2DProgressBar>(h));
			BasePrefab<Nest>("Prefab/Factory/NestBase", "nest");
			BasePrefab<Lab>("Prefab/Factory/LabBase", "lab", l => { l.goProgressBar = Bar<Unity2DProgressBar>(l); l.transform.localScale = new Vector3(3, 0.1f, 3); });
			BasePrefab<FoodHouse>("Prefab/Factory/FoodHouseBase", "foodHouse", f => f.goProgressBar = Bar<Unity2DProgressBar>(f));
			BasePrefab<Storage>("Prefab/Factory/StorageBase", "storage", s => s.cProgressBar = Bar<DinosaurProgressBar>(s).GetComponent<DinosaurProgressBar>());
			BasePrefab<Obstacle>("Prefab/Obstacle/ObstacleBase", "obstacle", o => o.goProgressBar = Bar<Unity2DProgressBar>(o));
		}

		static CDecoration Decoration(int masterId) { return Objects<CDecoration>().First(d => d.cData.masterId == masterId); }
		static IEnumerable<T> Objects<T>() where T : ObjectCollider
		{
			return GameObjectList.decoration.Where(g => g).Select(g => g.GetComponentInChildren<T>()).Where(c => c != null);
		}

		static void AddTree() { DApiReceiverData.decorationDataLists.Add(new DecorationData { no = 1, masterId = DECORATION, posX = -6, posZ = -54, expandVer = 7, status = 2 }); }

		/// The temple begun now, an hour and a half of building left.
		static void AddTempleBeingBuilt()
		{
			DApiReceiverData.evolutionTempleDataLists = new List<EvolutionTempleData> {
				new EvolutionTempleData { no = 1, masterId = 1, posX = 4, posZ = -6, expandVer = 7, status = 1, evolution = 1, buildBeginDateTime = Now } };
		}

		static T Menu<T>() where T : MainSelection { return MainGUI._nowChoice ? MainGUI._nowChoice.GetComponent<T>() : null; }
		static IEnumerable<string> Buttons(MainSelection menu) { Assert.True(menu, MainGUI._nowChoice + Errors()); return menu.GetComponentsInChildren<MainSelectButton>().Select(b => b.name); }
		static string Errors() { return string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString()).Distinct().Where(e => !e.Contains("MainGUI.Update"))); }

		/// What the input does when the player lets go of the object, then the menu's animation.
		static void Tap(ObjectCollider o) { o.SendMessage("NyOnMouseUp"); EngineLoop.RunSeconds(1.5f); }

		/// A button of the menu showing, as NGUI clicks it.
		static void Press(string button)
		{
			MainSelectButton pressed = MainGUI._nowChoice.GetComponentsInChildren<MainSelectButton>().Single(b => b.name == button);
			Assert.True(pressed.GetComponent<Collider>().enabled, button + " is off");
			pressed.SendMessage("OnClick");
			EngineLoop.RunSeconds(1.5f);
		}

		/// The dialog open on the main page (the last opened), answered once its opening animation is over.
		static T Answer<T>(string button) where T : Dialog
		{
			var dialog = MainGUI.GetMainGUI().GetComponentsInChildren<T>().LastOrDefault();
			Assert.True(dialog, Errors());
			Assert.True(EngineLoop.RunUntil(() => !Dialog.BusyDialog(), 100));
			dialog.SendMessage("ButtonMessageReceiver", button);
			EngineLoop.RunSeconds(1);
			return dialog;
		}

		/// The loading screen builds the next town in place of this one, and goes.
		static void Travel(StageDirectorWithServer from)
		{
			Assert.True(EngineLoop.RunUntil(() => StageDirectorWithServer.stageDirectorWithServer != from && StageDirectorWithServer.makeMapObjectLoadEnd
				&& !UnityEngine.Object.FindObjectOfType<TipsGUI>(), 3000), Errors());
		}

		/// The game clock moves on as DinoDateTime.Update counts it.
		static void Pass(float seconds)
		{
			Set(typeof(DinoDateTime), "deltaTimeCnt", (float)Get(typeof(DinoDateTime), "deltaTimeCnt") + seconds);
			EngineLoop.RunFrames(1);
		}


		// ---- jobs ----

		[Fact]
		public void TownMapHasOneObjectPerEntryAtItsPosition()
		{
			SeedPlayer();
			BuildingPrefabs();
			Town();

			// The default temple is made and stored when the player has none.
			Assert.Single(DApiReceiverData.evolutionTempleDataLists);
			var town = new (IEnumerable<MapObjectData> entries, IEnumerable<GameObject> built, MapData.ObjectType kind)[] {
				(DApiReceiverData.habitatDataLists, GameObjectList.habitats, MapData.ObjectType.HABITAT),
				(DApiReceiverData.nestDataLists, new[] { GameObjectList.nest }, MapData.ObjectType.NEST),
				(DApiReceiverData.labDataLists, new[] { GameObjectList.lab }, MapData.ObjectType.LAB),
				(DApiReceiverData.foodHouseDataLists, GameObjectList.foodhouse, MapData.ObjectType.FOOD_HOUSE),
				(DApiReceiverData.obstacleDataLists, GameObjectList.obstacle, MapData.ObjectType.OBSTACLE),
				(DApiReceiverData.storageDataLists, GameObjectList.storage, MapData.ObjectType.STORAGE),
				(DApiReceiverData.evolutionTempleDataLists, new[] { GameObjectList.evolutionTemple }, MapData.ObjectType.EVOLUTION_TEMPLE) };
			foreach (var (entries, built, kind) in town)
				Assert.Equal(entries.Select(e => new Vector3((float)e.posX, 0, (float)e.posZ)), built.Select(o => o.transform.localPosition));
			// The grid under each object's whole footprint holds its kind.
			foreach (var (entries, built, kind) in town)
				foreach (GameObject o in built)
				{
					int size = (int)o.GetComponentInChildren<ObjectCollider>().transform.localScale.x;
					Vector3 corner = ObjectCollider.Calc2DPos(o.transform);
					for (int i = 0; i < size * size; i++)
						Assert.Equal(kind, StageDirectorWithServer.mapData[(int)corner.z + i / size, (int)corner.x + i % size]);
				}
		}

		[Fact]
		public void LayingAPathTakesItsPriceAndRemovingItRefundsHalf()
		{
			NewPlayer();
			Selection<PathSelection>("selectPath");
			var stage = Town();
			// Nothing tapped since the start: the road is bought from the shop at once.
			Set(typeof(StageDirectorWithServer), "cObjCol", null);

			stage.MSetObject(DApiReceiverData.masterDecorationLists[1]);
			Assert.Equal(StageDirectorWithServer.State.STATE_PATH_EDIT, StageDirectorWithServer.eState);
			stage.SendMessage("MSetPath", new Vector3(2, 0, 2));
			EngineLoop.RunFrames(2);

			var laid = Assert.Single(DApiReceiverData.decorationDataLists);
			Assert.Equal(PATH, laid.masterId);
			Assert.Equal(990, DApiReceiverData.playerData.statusInfo.coins);
			var road = Objects<CPath>().Single();
			var cell = road.position2D;
			Assert.Equal(MapData.ObjectType.PATH, StageDirectorWithServer.mapData[(int)cell.z, (int)cell.x]);

			road.MDestroy();
			EngineLoop.RunFrames(2);
			Assert.Empty(DApiReceiverData.decorationDataLists);
			Assert.Equal(995, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal(MapData.ObjectType.NONE, StageDirectorWithServer.mapData[(int)cell.z, (int)cell.x]);

			// A main page button that leaves the map (goal, expand, ranking) cancels the edit first.
			StageDirectorWithServer.MCancelObject();
			EngineLoop.RunSeconds(1.5f);
			Assert.Equal(StageDirectorWithServer.State.STATE_NORMAL, StageDirectorWithServer.eState);
			Assert.NotNull(Menu<NoneSelection>());
		}

		[Fact]
		public void EnergyComesBackOnePerUpdateTime()
		{
			NewPlayer();
			DApiReceiverData.masterEnergyUpdateTime = 30;
			DApiReceiverData.playerData.nowEnergy = 2;
			DApiReceiverData.playerData.energyUpdateTime = Now.AddSeconds(-65);
			var energy = new GameObject("MainEnergy");
			energy.SetActive(false);
			Wire(energy.AddComponent<MainEnergy>());
			energy.SetActive(true);

			EngineLoop.RunFrames(1);
			Assert.Equal(4, DApiReceiverData.playerData.nowEnergy);
			Pass(26);
			Assert.Equal(5, DApiReceiverData.playerData.nowEnergy);
			// Never past the level's limit.
			DApiReceiverData.playerData.energyUpdateTime = DinoDateTime.GetDinosaurPstTime(false).AddSeconds(-3600);
			EngineLoop.RunFrames(1);
			Assert.Equal(10, DApiReceiverData.playerData.nowEnergy);
			// A level gained meanwhile: shown against the new level's limit.
			DApiReceiverData.playerData.totalExp = 100;
			EngineLoop.RunFrames(1);
			Assert.Equal("10/12", energy.GetComponent<MainEnergy>()._Energy.text);
		}

		[Fact]
		public void TappingAnObjectOpensItsMenu()
		{
			NewPlayer();
			AddTree();
			Town();
			Assert.NotNull(Menu<NoneSelection>());

			Tap(Decoration(DECORATION));
			Assert.Equal(StageDirectorWithServer.State.STATE_DECORATION, StageDirectorWithServer.eState);
			Assert.Equal(new[] { "move", "sell", "info" }, Buttons(Menu<DecorationSelection>()));
		}

		[Fact]
		public void BuyingFromTheShopPlacesTheObjectAndTakesItsPrice()
		{
			NewPlayer();
			var stage = Town();

			// Placed at the start view, without panning: its "ok" is on.
			stage.MSetObject(DApiReceiverData.masterDecorationLists[0]);
			EngineLoop.RunSeconds(1.5f);
			Assert.Equal(new[] { "cancel", "ok" }, Buttons(Menu<ShopSelection>()));
			Press("ok");

			var bought = Assert.Single(DApiReceiverData.decorationDataLists);
			Assert.Equal(DECORATION, bought.masterId);
			Assert.Equal(900, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal(5, DApiReceiverData.playerData.totalExp);
			var tree = Decoration(DECORATION);
			Assert.Equal(tree.transform.parent.localPosition.x, bought.posX);
			Assert.Equal(tree.transform.parent.localPosition.z, bought.posZ);
			var cell = ObjectCollider.Calc2DPos(tree.transform.parent);
			Assert.Equal(MapData.ObjectType.DECORATION, StageDirectorWithServer.mapData[(int)cell.z, (int)cell.x]);
		}

		[Fact]
		public void MovingSavesTheNewPositionAndCancelPutsItBack()
		{
			NewPlayer();
			AddTree();
			Town();
			var tree = Decoration(DECORATION);
			Tap(tree);

			Press("move");
			Assert.Equal(new[] { "cancel", "ok" }, Buttons(Menu<MoveSelection>()));
			// Where the drag leaves it.
			tree.transform.parent.localPosition = new Vector3(-8, 0, -50);
			Press("ok");
			Assert.Equal(-8, tree.cData.posX);
			Assert.Equal(-50, tree.cData.posZ);

			// A second move in the same town: tapped again, the camera glides to it first.
			Tap(tree);
			Press("move");
			tree.transform.parent.localPosition = new Vector3(-10, 0, -46);
			Press("cancel");
			Assert.Equal(new Vector3(-8, 0, -50), tree.transform.parent.localPosition);
			Assert.Equal(-8, tree.cData.posX);
		}

		[Fact]
		public void SellingRemovesTheObjectAndRefundsHalfItsPrice()
		{
			NewPlayer();
			AddTree();
			DApiReceiverData.decorationDataLists.Add(new DecorationData { no = 2, masterId = DECORATION, posX = -8, posZ = -50, expandVer = 7, status = 2 });
			Town();

			// Two sold in the same town, one after the other.
			foreach (CDecoration tree in Objects<CDecoration>().ToList())
			{
				Tap(tree);
				Press("sell");
				Answer<SellDialog>("OKButton");
			}
			Assert.Empty(DApiReceiverData.decorationDataLists);
			Assert.Equal(1100, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Empty(GameObjectList.decoration.Where(g => g));
		}

		[Fact]
		public void JewelsFinishABuildingAtOnce()
		{
			NewPlayer();
			AddTempleBeingBuilt();
			Town();
			var temple = GameObjectList.evolutionTemple.GetComponentInChildren<EvolutionTemple>();
			Tap(temple);

			// Two jewels for the hour and a half left.
			Press("finish");
			Answer<FinishDialog>("OKButton");
			Assert.Equal(48, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal(2, temple.cData.status);
			Assert.Equal(7, DApiReceiverData.playerData.totalExp);
		}

		[Fact]
		public void ACompletedCollectionGivesItsJewels()
		{
			NewPlayer();
			Resident();
			var p = DApiReceiverData.playerData;
			DApiReceiverData.dinosaurMasters = new MasterDinosaur[0];
			DApiReceiverData.masterCollectionRewards = new[] {
				new MasterCollectionReward { id = 1, title = "Fire", rewardJewel = 20, needDragons = new[] { new MasterCollectionRewardNeedDragon { dragonId = 1, level = 1 } } } };
			p.dinosaurCollections = new[] { 1 };
			p.collectionReward = new[] { (int)CollectionRewardRewardFlag.NOT_GET };
			p.collectionRewardViewManages = new[] { 2 };
			p.collectionRewardViewNeedDragon = new[] { new RewardViewNeedDragon { needDragon = new RewardNeedDragon[0] } };
			p.collectionRewardComp = new[] { 1 };
			CollectionPrefab();
			Town();

			MainGUI.GetMainGUI().GoCollectionPage(CollectionCategoryTab.TAB.REWARD);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollectionRewardItem>(), 200), Errors());
			UnityEngine.Object.FindObjectOfType<CollectionRewardItem>().SendMessage("OnClick");
			EngineLoop.RunSeconds(1);
			Assert.Equal(70, p.statusInfo.jewels);
			Assert.Equal((int)CollectionRewardRewardFlag.GOT, p.collectionReward[0]);

			// OK closes it and the rebuilt list shows the reward taken.
			var dialog = UnityEngine.Object.FindObjectOfType<CollectionRewardCompDialog>();
			dialog.SendMessage("ButtonMessageReceiver", "OKButton");
			EngineLoop.RunSeconds(1);
			var item = UnityEngine.Object.FindObjectOfType<CollectionRewardItem>();
			Assert.True(item.condition3.activeSelf);
			Assert.Equal(70, p.statusInfo.jewels);
		}

		[Fact]
		public void ExpansionsBoughtInTheShopOpenInTheirTimeWithTheServersObstacles()
		{
			// A new player of level 4 who has cleared the first area and collected every kind of
			// the seed: ten, as many as the first expansion asks.
			SeedPlayer();
			Resident();
			PlayerData p = DApiReceiverData.playerData;
			p.totalExp = DApiReceiverData.masterPlayerLvUpTotalExpeLists.Single(l => l.level == 4).nesExp;
			p.clearAreaId = 1;
			p.statusInfo.coins = 10000;
			p.dinosaurCollections = p.dinosaurCollections.Select(kind => 1).ToArray();
			Assert.Equal(10, Dinosaur.CountDragonCollection());
			BuildingPrefabs();
			ShopPrefab();
			Wire(UiPrefab<ExpansionFinishDialog>(ExpansionFinishDialog.PREFAB_PATH));
			Town();
			MainGUI main = MainGUI.GetMainGUI();
			ShopGUI Shop()
			{
				main.GoShopPage(CategoryTab.TAB.EXPAND);
				Assert.True(EngineLoop.RunUntil(() => ShopGUI.GetShopGUI(), 300), Errors());
				return ShopGUI.GetShopGUI();
			}
			double Building() { return (DinoDateTime.GetDinosaurPstTime() - p.expansionInfo.buildBeginDateTime).TotalSeconds; }
			// What the main page's expansion button shows: building, or done.
			EnumDataStatus Button() { return (EnumDataStatus)typeof(MainGUI).GetMethod("CheckExpansionStatus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null); }

			// The first, then the second, each as the shop sells it once the one before is open.
			foreach (ExpandCondition land in DApiReceiverData.masterExpands.expandConditions)
			{
				long coins = p.statusInfo.coins;
				int exp = p.totalExp, released = StageDirectorWithServer.CalcNumExpansion();
				var before = DApiReceiverData.obstacleDataLists.ToList();
				var closed = Enumerable.Range(0, 120 * 120).Where(c => StageDirectorWithServer.mapData[c / 120, c % 120] == MapData.ObjectType.NO_PLACEMENT).ToList();
				// The info dialog's Buy.
				Shop().SendMessage("Buy", new ShopItem(land));
				Assert.True(EngineLoop.RunUntil(() => !ShopGUI.GetShopGUI(), 300), Errors());
				Assert.Equal(coins - land.cost, p.statusInfo.coins);
				Assert.Equal((land.no, 1), (p.expansionInfo.no, p.expansionInfo.status));

				// It takes its own time, on the main page's button and on the shop's card alike.
				Pass((float)(land.expandTime - 5 - Building()));
				Assert.Equal(EnumDataStatus.DINOSAUR_NORMAL, Button());
				ShopGUI shop = Shop();
				var card = new ShopItem(land);
				Assert.True(card.IsExpandProgress());
				Pass(10);
				Assert.Equal(EnumDataStatus.DINOSAUR_LAB_BUSY, Button());
				Assert.True(card.IsExpandFinish());

				// The card's Finish: the server's obstacles of the new land, built on the map.
				shop.SendMessage("Finish", card);
				Assert.True(EngineLoop.RunUntil(() => p.expansionInfo.status == 2, 300), Errors());
				EngineLoop.RunSeconds(2);
				var served = TestServer.Server.Seed["expandObstacles"][(land.no + 1).ToString()].AsArray();
				var added = DApiReceiverData.obstacleDataLists.Except(before).ToList();
				Assert.Equal(served.Select(o => (int)o["masterId"]), added.Select(o => o.masterId));
				Assert.All(added, o => Assert.Contains(new Vector3((float)o.posX, 0, (float)o.posZ), GameObjectList.obstacle.Select(g => g.transform.localPosition)));
				Assert.Equal(released + 1, StageDirectorWithServer.CalcNumExpansion());
				// The grid takes the new land at once: some of it is free to build on, and the new obstacles hold their cells.
				Assert.Contains(closed, c => StageDirectorWithServer.mapData[c / 120, c % 120] == MapData.ObjectType.NONE);
				Assert.All(GameObjectList.obstacle.Where(g => added.Any(o => g.transform.localPosition == new Vector3((float)o.posX, 0, (float)o.posZ))),
					g => { Vector3 cell = ObjectCollider.Calc2DPos(g.transform); Assert.Equal(MapData.ObjectType.OBSTACLE, StageDirectorWithServer.mapData[(int)cell.z, (int)cell.x]); });
				Assert.Equal(exp + land.exp, p.totalExp);
				Answer<ExpansionFinishDialog>("OKButton");
			}
		}

		[Fact]
		public void ASpecialExpansionsAnimationGivesTheMapBackAndOpensItsFinishDialog()
		{
			SeedPlayer();
			new GameObject("GiftManager").AddComponent<GiftManager>();
			BuildingPrefabs();
			Wire(UiPrefab<ExpansionFinishDialog>(ExpansionFinishDialog.PREFAB_PATH));
			var stage = Town();
			// The main page's first checks ran long before an expansion opens.
			Set(MainGUI.GetMainGUI(), "mainGuiOnceActionFlag", true);
			foreach (string anchor in new[] { "bottomRightAnchor", "topLeftAnchor", "centerAnchor/seaPanel" }) Node(Camera.main.gameObject, anchor);
			Node<UISprite>(stage.gameObject, "map/graphics/fogRoot/fogSp1/Image/bottom");
			var land = new ExpandCondition { no = 1, expansionFlag = 3, exp = 30 };
			int exp = DApiReceiverData.playerData.totalExp;

			stage.StartCoroutine(stage.MStartExpansionAnimation(land));
			EngineLoop.RunSeconds(10);
			Assert.True(GameObject.Find("Input Canceler") == null, Errors());
			Assert.True(Camera.main.transform.Find("topLeftAnchor").gameObject.activeSelf && Camera.main.transform.Find("bottomRightAnchor").gameObject.activeSelf);
			Assert.True(stage.boIsBounds, Errors());
			Assert.Null(stage.transform.Find("map/graphics/fogRoot/fogSp1"));
			// The finish dialog gives the expansion's experience; two-finger input is back once it closes.
			Answer<ExpansionFinishDialog>("OKButton");
			Assert.Equal(exp + 30, DApiReceiverData.playerData.totalExp);
			Assert.True(InputDirector.boTwoTouchEnable);
		}

		[Fact]
		public void VisitingAFriendShowsTheirTownAndGoingHomeBringsBackYours()
		{
			NewPlayer();
			Resident();
			GameServer.Player me = LoggedIn("Rex");
			AddTree();
			// The friend's town as the game saved it: a road.
			GameServer.Player friend = TestServer.Server.CreatePlayer("Tess");
			var saved = new PlayerData();
			saved.init();
			saved.playerNo = friend.Uid;
			saved.playerName = "Tess";
			saved.expansionInfo = new ExpansionInfo { no = 1, status = 2 };
			lock (TestServer.Server.Store)
			{
				friend.Data["statusInfo"] = JsonNode.Parse(JsonMapper.ToJson(saved));
				friend.Data["mapDecorationData"] = JsonNode.Parse(JsonMapper.ToJson(new List<DecorationData> {
					new DecorationData { no = 1, masterId = PATH, posX = -3, posZ = 5, expandVer = 7, status = 2 } }));
			}
			BasePrefab<CPath>("Prefab/Decoration/FriendPathBase", "path");
			BasePrefab<CDecoration>("Prefab/Decoration/FriendDecorationBase", "decoration");
			TipsPrefab();
			var home = Town();

			// The friend list's "visit" sends this.
			MainGUI.GetMainGUI().SendMessage("VisitFriendPlayer", friend.Uid);
			Travel(home);
			Assert.True(CurrentPlayer.IsFriend());
			var road = Objects<CPath>().Single();
			Assert.Equal(new Vector3(-3, 0, 5), road.transform.parent.localPosition);
			Assert.Empty(Objects<CDecoration>());
			Assert.Equal(new[] { "gohome" }, Buttons(Menu<NoneSelection>()));
			// The player's town was saved before leaving: home is built from that save.
			lock (TestServer.Server.Store) Assert.Equal(DECORATION, (int)me.Data["mapDecorationData"][0]["masterId"]);

			var away = StageDirectorWithServer.stageDirectorWithServer;
			EngineLoop.RunSeconds(1);
			Press("gohome");
			Travel(away);
			Assert.True(CurrentPlayer.IsPlayer());
			Assert.Equal(-6, Decoration(DECORATION).cData.posX);
			Assert.Empty(Objects<CPath>());
		}

		[Fact]
		public void EditingTheTeamAndItsLeaderIsSavedOnClose()
		{
			NewPlayer();
			Resident();
			GameServer.Player me = LoggedIn("Mia");
			DApiReceiverData.dinosaurMasters = new[] {
				new MasterDinosaur { id = 1, name = "Flare", dinosaurAttributeId = 1, rarity = 1 }, new MasterDinosaur { id = 2, name = "Leaf", dinosaurAttributeId = 2, rarity = 3 } };
			var flare = new DinosaurData { no = new DateTime(2020, 1, 1), dinosaurMasId = 1, status = 1, dinosaurBattleData = new DinosaurBattleData() };
			var leaf = new DinosaurData { no = new DateTime(2020, 1, 2), dinosaurMasId = 2, status = 1, dinosaurBattleData = new DinosaurBattleData() };
			DApiReceiverData.dinosaurDatas.AddRange(new[] { flare, leaf });
			DApiReceiverData.playerData.battleMemberData = Enumerable.Range(0, 6).Select(i => new BattleMemberData { dragonId = new DateTime(2000, 1, 1) }).ToArray();
			DApiReceiverData.playerData.battleMemberData[0] = new BattleMemberData { dragonId = flare.no, masterId = 1, leader = true };
			ManagePrefab();
			Town();

			MainGUI.GetMainGUI().ButtonMessageReceiver("manage");
			Assert.True(EngineLoop.RunUntil(() => ManageGUI.GetManageGUI(), 100), Errors());
			EngineLoop.RunSeconds(1);
			ManageGUI gui = ManageGUI.GetManageGUI();

			// The empty second slot, then Leaf in the list of dinosaurs.
			gui.teamCharaUnit[1].OnClick();
			EngineLoop.RunFrames(3);
			UnityEngine.Object.FindObjectsOfType<CharaTeamEditThumbnail>().Single(t => t._dinosaurData == leaf).SendMessage("OnClick");
			EngineLoop.RunFrames(3);
			// The leader tab (its toggle's onChange is the tab's ChangeTab), then Leaf's slot.
			gui.tab.tabToggle[(int)ManageCategoryTab.TAB.LeaderChange].SendMessage("OnClick");
			gui.tab.ChangeTab();
			EngineLoop.RunFrames(3);
			gui.teamCharaUnit[1].OnClick();

			// Three dinosaurs more hatched meanwhile: the list of all shows them too, and in
			// acquisition order the newest comes first after the team.
			DinosaurData[] hatched = new[] { new DateTime(2019, 12, 31), new DateTime(2020, 1, 5, 9, 0, 0), new DateTime(2020, 1, 5, 10, 0, 0) }
				.Select(no => new DinosaurData { no = no, dinosaurMasId = 1, status = 1, dinosaurBattleData = new DinosaurBattleData() }).ToArray();
			DApiReceiverData.dinosaurDatas.AddRange(hatched);
			gui.tab.tabToggle[(int)ManageCategoryTab.TAB.Summary].SendMessage("OnClick");
			gui.tab.ChangeTab();
			EngineLoop.RunFrames(3);
			ManageSummary summary = gui.SummaryGUI.GetComponent<ManageSummary>();
			while (summary.GetSortName() != "ManageViewGetOrder") summary.ButtonMessageReceiver("ChangeOrder");
			var shown = (CharaTeamEditThumbnail[])Get(summary, "_charaTeamEditThumbnail");
			Assert.Equal(new[] { leaf, flare, hatched[2], hatched[1], hatched[0] }, shown.Select(t => t._dinosaurData));
			Assert.All(shown, t => Assert.True(t.gameObject.activeSelf));
			gui.ButtonMessageReceiver("close");
			Assert.True(EngineLoop.RunUntil(() => !ManageGUI.GetManageGUI(), 300), Errors());

			JsonNode team;
			lock (TestServer.Server.Store) team = TestServer.Server.Store.Player(me.Uid).StatusInfo["battleMemberData"].DeepClone();
			Assert.Equal(2, (int)team[1]["masterId"]);
			Assert.True((bool)team[1]["leader"]);
			Assert.Equal(1, (int)team[0]["masterId"]);
			Assert.False((bool)team[0]["leader"]);
		}

		[Fact]
		public void TheTeamAndSettingsPagesHiddenAndShownAgainStillShowANetworkError()
		{
			NewPlayer();
			Wire(Prefab<AlertBt1Dialog>(AlertBt1Dialog.PB_PATH));
			ManagePrefab();
			var settings = Prefab<MainSettingUI>(MainSettingUI.PFB_PATH);
			settings.gameObject.AddComponent<UIRoot>();
			Node<UIAnchor>(settings.gameObject, "Camera/AnchorLeftTop");
			Node(settings.gameObject, "Camera/StatusBg");
			Wire(settings);
			foreach (string path in new[] { "Prefab/Manage/Manage", MainSettingUI.PFB_PATH })
			{
				var page = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
				EngineLoop.RunFrames(2);
				page.SetActive(false);
				page.SetActive(true);
				AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.CheckNetwork);
				Assert.True(page.GetComponentInChildren<AlertBt1Dialog>(), path + Errors());
			}
		}

		// ---- rules ----

		[Fact]
		public void TheShopButtonCountsASellableJewelMineNotYetBuiltAsNew()
		{
			SeedPlayer();
			BuildingPrefabs();
			MasterJewelMine mine = DApiReceiverData.masterJewelMineLists[0];
			(mine.sellFlag, mine.level, mine.releaseArea) = (1, 1, 0);
			Town();
			MainSelectButton shop = Menu<NoneSelection>().GetComponentsInChildren<MainSelectButton>().Single(b => b.name == "shop");
			int Badge() { NoneSelection.SetShopBadge(); return shop._badge.enabled ? int.Parse(shop._badgeLabel.text) : 0; }

			DApiReceiverData.playerData.playerViewManege.factory[7] = 1;
			int built = Badge();
			DApiReceiverData.playerData.playerViewManege.factory[7] = 0;
			Assert.Equal(built + 1, Badge());
		}

		[Fact]
		public void SpeedingUpCostsAJewelPerHourBegunAndWaitsForEnoughJewels()
		{
			NewPlayer();
			DApiReceiverData.playerData.statusInfo.jewels = 1;
			AddTempleBeingBuilt();
			Town();
			var temple = GameObjectList.evolutionTemple.GetComponentInChildren<EvolutionTemple>();
			Tap(temple);
			Press("finish");

			// Two jewels asked, one held: the shortage dialog, nothing spent, still building.
			var dialog = Answer<FinishDialog>("OKButton");
			Assert.NotNull(MainGUI.GetMainGUI().GetComponentInChildren<ShortageDialog>());
			Assert.Equal(1, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal(1, temple.cData.status);

			foreach (var (secondsLeft, jewels) in new[] { (0, 0), (1, 1), (3600, 1), (3601, 2), (7200, 2), (7201, 3) })
			{
				dialog.SetTimerInfo(secondsLeft);
				Assert.Equal(jewels, (int)Get(dialog, "_needJewel"));
			}
		}

		[Fact]
		public void APathIsLaidOnlyOnAFreeTileAndWithItsPrice()
		{
			NewPlayer();
			AddTree();
			DApiReceiverData.playerData.statusInfo.coins = 15;
			var stage = Town();
			stage.MSetObject(DApiReceiverData.masterDecorationLists[1]);

			stage.SendMessage("MSetPath", Decoration(DECORATION).transform.parent.position);
			Assert.Single(DApiReceiverData.decorationDataLists);
			stage.SendMessage("MSetPath", new Vector3(2, 0, 2));
			Assert.Equal(2, DApiReceiverData.decorationDataLists.Count);
			Assert.Equal(5, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Null(MainGUI.GetMainGUI().GetComponentInChildren<ShortageDialog>());
			// Ten coins a tile, five held: the shortage dialog and no road.
			stage.SendMessage("MSetPath", new Vector3(4, 0, 2));
			EngineLoop.RunFrames(2);
			Assert.Equal(2, DApiReceiverData.decorationDataLists.Count);
			Assert.Equal(5, DApiReceiverData.playerData.statusInfo.coins);
			Assert.NotNull(MainGUI.GetMainGUI().GetComponentInChildren<ShortageDialog>());
		}

		[Fact]
		public void MapDataAnswersNoPlacementOutsideTheGrid()
		{
			var map = new MapData();
			map.CreateMapData(3, 4);
			map[2, 3] = MapData.ObjectType.HABITAT;
			map[3, 0] = MapData.ObjectType.HABITAT;
			Assert.Equal(MapData.ObjectType.HABITAT, map[2, 3]);
			Assert.Equal(MapData.ObjectType.NONE, map[0, 0]);
			Assert.Equal(MapData.ObjectType.NO_PLACEMENT, map[3, 0]);
			Assert.Equal(MapData.ObjectType.NO_PLACEMENT, map[0, -1]);
			Assert.Equal(3, map.GetLength(0));
		}

		[Fact]
		public void EachExpansionReleasesMoreLandAndGridAndWorldPositionsRoundTrip()
		{
			NewPlayer();
			DApiReceiverData.playerData.expansionInfo.no = 0;
			Vector3 scale = StageDirectorWithServer.GetMapScale();
			Assert.Equal(new Vector3(120, 0, 120), scale);
			int Released()
			{
				StageDirectorWithServer.mapData = new MapData();
				GameObjectList.Init();
				StageDirectorWithServer.GetMapData();
				int n = 0;
				for (int z = 0; z < 120; z++) for (int x = 0; x < 120; x++) if (StageDirectorWithServer.mapData[z, x] == MapData.ObjectType.NONE) n++;
				return n;
			}
			int first = Released();
			// The start view (the stage's start position turned round) and the tutorial's, mansion's
			// and seed generator's spots are released from the first count, four tiles a side.
			foreach (string spot in new[] { "MAP_START_POSITION", "HABITAT_TUTORIAL_BUILD_POSITION", "HABITAT_TUTORIAL_BUILD_POSITION_2",
				"FOODHOUSE_TUTORIAL_BUILD_POSITION", "MELRANOR_MANSION_BUILD_POSITION", "SEINE_GENERATION_BUILD_POSITION" })
			{
				Vector3 point = (Vector3)Get(typeof(StageDirectorWithServer), spot);
				Vector3 corner = ObjectCollider.Calc2DPos(spot == "MAP_START_POSITION" ? -point : point, 4);
				for (int z = 0; z < 4; z++) for (int x = 0; x < 4; x++)
					Assert.Equal(MapData.ObjectType.NONE, StageDirectorWithServer.mapData[(int)corner.z + z, (int)corner.x + x]);
			}
			DApiReceiverData.playerData.expansionInfo = new ExpansionInfo { no = 1, status = 2 };
			int second = Released();
			Assert.True(first > 0 && second > first);
			// An expansion still being built does not count yet.
			DApiReceiverData.playerData.expansionInfo.status = 1;
			Assert.Equal(0, StageDirectorWithServer.CalcNumExpansion());

			Vector3 world = ObjectCollider.Calc3DPos(40, 55, 2);
			Vector3 cell = ObjectCollider.Calc2DPos(world, 2);
			Assert.Equal(40, cell.x);
			Assert.Equal(55, cell.z);
		}
	}
}
