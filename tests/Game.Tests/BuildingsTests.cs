using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DinosaurLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Jobs of the buildings: building and upgrading over time, collecting, food, the nest and its
	/// eggs, the dinosaurs, breeding, evolution, obstacles, seeds, the mansion and the egg storage.
	/// The town is made as TipsGUI makes it (StageDirectorWithServer.Init over the player's lists)
	/// from base prefabs that hold each building's script with its inspector fields filled.
	/// </summary>
	public class BuildingsTests
	{
		// ---- prefabs ----

		/// Gives every inspector field (public or [SerializeField]) that is still empty an object of
		/// its own under the component, as a saved prefab holds them.
		static T Inspector<T>(T script) where T : Component
		{
			for (Type type = script.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type kind = field.FieldType;
					bool shown = field.IsPublic || field.IsDefined(typeof(SerializeField));
					if (!shown || field.GetValue(script) as UnityEngine.Object) continue;
					if (kind.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(kind.GetElementType()))
					{
						if (field.GetValue(script) == null) field.SetValue(script, Array.CreateInstance(kind.GetElementType(), 0));
						continue;
					}
					if (kind != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(kind) && !kind.IsAbstract)) continue;
					// Each two boxes deep, so that hiding its parents hides only it.
					var holder = new GameObject(field.Name);
					holder.transform.parent = new GameObject("box").transform;
					holder.transform.parent.parent = new GameObject("box").transform;
					holder.transform.parent.parent.parent = script.transform;
					if (kind == typeof(GameObject)) field.SetValue(script, holder);
					else if (kind == typeof(Transform)) field.SetValue(script, holder.transform);
					else field.SetValue(script, holder.AddComponent(kind));
				}
			}
			return script;
		}

		/// A prefab's root: made inactive so that nothing in it wakes before it is saved.
		static GameObject Template(string name)
		{
			var root = new GameObject(name);
			root.SetActive(false);
			return root;
		}

		/// "Prefab/<folder>/<name>": a root holding "GraphicRoot" and "Collider" (the building).
		static void BasePrefab<T>(string folder, string name, Action<T> extra = null) where T : ObjectCollider
		{
			var root = Template(name);
			var graphicRoot = new GameObject("GraphicRoot");
			graphicRoot.transform.parent = root.transform;
			var collider = new GameObject("Collider");
			collider.transform.parent = root.transform;
			T building = collider.AddComponent<T>();
			building.traGraphicsRoot = graphicRoot.transform;
			if (extra != null) extra(building);
			Inspector(building);
			Resources.Register("Prefab/" + folder + "/" + name, root);
		}

		/// A part of a prefab: a child of owner holding T.
		static T Part<T>(GameObject owner) where T : Component
		{
			var part = new GameObject(typeof(T).Name);
			part.transform.parent = owner.transform;
			return part.GetComponent<T>() ?? part.AddComponent<T>();
		}

		/// A progress bar (Unity2DProgressBar or DinosaurProgressBar) as the buildings hold it.
		static GameObject Bar<T>(Component owner) where T : Component
		{
			return Inspector(Part<T>(owner.gameObject)).gameObject;
		}

		static void UiPrefab<T>(string path, Action<T> extra = null) where T : Component
		{
			var go = Template(path.Substring(path.LastIndexOf('/') + 1));
			go.AddComponent<UIPanel>();
			T script = go.AddComponent<T>();
			if (extra != null) extra(script);
			Inspector(script);
			Resources.Register(path, go);
		}

		static object Field(object o, string name, object value = null)
		{
			for (Type t = o as Type ?? o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null) continue;
				if (value != null) f.SetValue(o is Type ? null : o, value);
				return f.GetValue(o is Type ? null : o);
			}
			throw new MissingFieldException(name);
		}

		/// A master as the server sends it: the values that masters keep hidden (XOR'ed in a
		/// private "_name") are 0 where the test gives none.
		static T Master<T>(T master)
		{
			const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
			foreach (PropertyInfo shown in typeof(T).GetProperties())
			{
				object raw = null;
				for (Type t = typeof(T); raw == null && t != null; t = t.BaseType)
					raw = (object)t.GetField("_" + shown.Name, hidden | BindingFlags.DeclaredOnly) ?? t.GetProperty("_" + shown.Name, hidden | BindingFlags.DeclaredOnly);
				object value = raw is FieldInfo ? ((FieldInfo)raw).GetValue(master) : raw is PropertyInfo ? ((PropertyInfo)raw).GetValue(master) : null;
				if (value != null && Convert.ToInt64(value) == 0) shown.SetValue(master, Convert.ChangeType(0, shown.PropertyType));
			}
			return master;
		}

		// ---- the player and the town ----

		/// A fire dinosaur: 60 coins a minute at level 1, 10 food for its first level, 30 s to
		/// hatch, 60 s to breed or evolve.
		static MasterDinosaur Dino(int id, string name)
		{
			return Master(new MasterDinosaur { id = id, name = name, dinosaurAttributeId = 1, maxLevel = 10, rateMinites = new[] { 60, 90, 120 },
				initFeedValue = 10, lvUpNecFoodLV = new[] { 1 }, lvUpNecFoodValue = new double[] { 1.5 }, foodKind = 1, coinsToBuy = 100,
				hatchingTime = 30, breedingTime = 60, evolvingTime = 60, hatchingXP = 5, rarity = 1, sellFlag = 1, lvUpParamRateMin = 1, lvUpParamRateMax = 1,
				lvUpAttack = 2, lvUpDef = 2, lvUpHeal = 2, lvUpStrength = 2, attack = 10, def = 10, heal = 10, strength = 10,
				motion = new Motion { startFlame = new int[11], endFlame = new int[11] } });
		}

		static DateTime Clock { get { return DinoDateTime.GetDinosaurPstTime(false); } }

		/// A player with 10000 coins, 100 jewels and 1000 food; the clock running from the server
		/// stand-in's time.
		static PlayerData NewPlayer()
		{
			EngineLoop.Reset();
			// The resident objects (GameStartUp's "GameObjects"): the clock, the ad placements and
			// the saves.
			var resident = new GameObject("GameObjects");
			resident.AddComponent<DinoDateTime>();
			resident.AddComponent<TapjoyPlacementManager>();
			resident.AddComponent<AccountManager>();
			Assert.True(EngineLoop.RunUntil(() => DinoDateTime.getFlag, 100000));
			// The master data as TipsGUI loads it at the start, from the server stand-in's seed; the
			// tables set below stand in for the rest.
			var api = resident.AddComponent<DApiAccess>();
			bool loaded = false;
			System.Collections.IEnumerator Load() { yield return api.StartCoroutine(api.GetAllMasterData()); loaded = true; }
			api.StartCoroutine(Load());
			Assert.True(EngineLoop.RunUntil(() => loaded, 1000));

			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			Option.VisitType = Option.VISIT_TYPE.NORMAL;
			var p = new PlayerData();
			p.init();
			p.statusInfo.coins = 10000;
			p.statusInfo.jewels = 100;
			p.statusInfo.foods = 1000;
			p.expansionInfo = new ExpansionInfo { no = 0, status = 2 };
			DApiReceiverData.playerData = p;
			TutorialController.Init((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
			DApiReceiverData.dinosaurDatas = new List<DinosaurData>();
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100000 } };
			DApiReceiverData.masterPlayerLevelLimitLists = new[] { new MasterPlayerLevelLimit { energyLimit = 10, eggStorageLimit = 10 } };
			DApiReceiverData.masterEvolutionTemples = new[] { Master(new MasterEvolutionTemple { id = 1, name = "Temple", squareSize = 3, prefabPath = "Temple", buildTime = 60, exp = 7 }) };
			DApiReceiverData.masterHabitatLists = new[] {
				Master(new MasterHabitat { id = 1, name = "Fire", squareSize = 2, buildTime = 60, exp = 10, coinsToBuy = 100, dinosaurCapacity = 2, upgradeId = 2, coinCapacity = 300, allowDinosaurAttributeId = 1, prefabPath = "Fire1" }),
				Master(new MasterHabitat { id = 2, name = "Fire+", squareSize = 2, buildTime = 120, exp = 20, coinsToBuy = 500, dinosaurCapacity = 3, coinCapacity = 600, allowDinosaurAttributeId = 1, prefabPath = "Fire2" }) };
			DApiReceiverData.masterStorages = new[] { Master(new MasterStorage { id = 1, name = "Storage", squareSize = 2, maxUpgrade = 3, prefabPath = "Prefab/Storage/Storage", masterStorageStatus = new[] {
				new MasterStorageStatus { buildingTime = 0, cost = 0 }, new MasterStorageStatus { buildingTime = 30, cost = 250 }, new MasterStorageStatus { buildingTime = 60, cost = 500 } } }) };
			DApiReceiverData.masterJewelMineLists = new[] { Master(new MasterJewelMine { id = 1, name = "Mine", squareSize = 2, jewelsToBuy = 50, jewelCapacity = 5, rate = 120, prefabPath = "Mine" }) };
			DApiReceiverData.masterObstacleLists = new[] { Master(new MasterObstacle { id = 1, name = "Rock", level = 1, squareSize = 2, coinsToBuy = 50, buildTime = 10, exp = 2, prefabPath = "Rock" }) };
			DApiReceiverData.UpdateMapVariousDataSeineGeneratingData(null);
			DApiReceiverData.masterLabLists = new[] { Master(new MasterBreedingCave { id = 1, name = "Cave", squareSize = 3, prefabPath = "Cave" }) };
			DApiReceiverData.masterDinosaurAttributes = new[] { new MasterDinosaurAttribute { id = 1, name = "Fire" } };
			DApiReceiverData.masterDinosaurNameLists = new[] { new MasterNameList { id = 1, name = "Rex" } };
			// Two fire dinosaurs of the test's in place of the seed's first two; its others follow.
			DApiReceiverData.dinosaurMasters = new[] { Dino(1, "Flare"), Dino(2, "Blaze") }.Concat(DApiReceiverData.dinosaurMasters.Skip(2)).ToArray();
			foreach (string list in new[] { "habitatDataLists", "decorationDataLists", "nestDataLists", "labDataLists", "foodHouseDataLists", "obstacleDataLists",
				"coinPotDataLists", "jewelMineDataLists", "storageDataLists", "evolutionTempleDataLists", "magicTempleDataLists", "melranorMansionDataLists" })
				Field(typeof(DApiReceiverData), list, Activator.CreateInstance(typeof(DApiReceiverData).GetField(list).FieldType));
			// The player's per-dinosaur tables, one entry a master as a new player has them.
			int kinds = DApiReceiverData.dinosaurMasters.Length;
			p.dinosaurCollections = new int[kinds];
			p.dinosaurCollectionDetails = new DinosaurData[kinds];
			p.hatchGoal = new int[kinds];
			p.breedingSpeedUpGoal = new int[kinds];
			p.dinosaurCollectionViewManages = new int[kinds];
			p.collectionRewardViewNeedDragon = new RewardViewNeedDragon[0];
			p.expansionSpecialData = new ExpansionSpecialData { items = new ExpansionInfo[0] };
			DApiReceiverData.masterExpandSpecials = new MasterExpandSpecial { expandConditions = new ExpandCondition[0] };
			DApiReceiverData.masterCollectionRewards = new MasterCollectionReward[0];
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			// No goals to count or check.
			GoalsDirector.activeGoalList.Clear();
			GoalsDirector.SetMainGuiGoalCheckFlag(false);
			GoalsDirector.ResetTermCheckTime();
			p.battleMemberData = Enumerable.Range(0, 6).Select(i => new BattleMemberData()).ToArray();
			ObjectCollider.goSelectedObject = null;
			Field(typeof(Dialog), "dialogBusy", false);
			StageDirectorWithServer.makeMapObjectLoadEnd = StageDirectorWithServer.makeMapMiddleObjectLoadEnd = false;
			StageDirectorWithServer.eState = StageDirectorWithServer.State.STATE_NORMAL;
			return p;
		}

		/// The town as TipsGUI.MakeMap builds it: MainGUI, then GameRoot > StageDirector and Init.
		static StageDirectorWithServer Town()
		{
			var splash = Template("Splash");
			splash.AddComponent<SplashAnimation>();
			Resources.Register("Prefab/Item/Splash", splash);
			BasePrefab<MapPortal>("Map", "MapPortal");
			BasePrefab<MapGuild>("Map", "MapGuild");
			BasePrefab<EvolutionTemple>("Factory", "EvolutionTempleBase", t => t.goProgressBar = Bar<Unity2DProgressBar>(t));
			BasePrefab<Habitat>("Habitat", "HabitatBase", h => h.goBarObject = Bar<Unity2DProgressBar>(h));
			BasePrefab<CoinPot>("Factory", "CoinPotBase", c => c.goProgressBar = Bar<DinosaurProgressBar>(c));
			BasePrefab<MagicTemple>("Factory", "MagicTempleBase", t => t.goBarObject = Bar<Unity2DProgressBar>(t));
			BasePrefab<Storage>("Factory", "StorageBase", t => t.cProgressBar = Bar<DinosaurProgressBar>(t).GetComponent<DinosaurProgressBar>());
			BasePrefab<JewelMine>("Factory", "JewelMineBase", t => t.goProgressBar = Bar<DinosaurProgressBar>(t));
			BasePrefab<FoodHouse>("Factory", "FoodHouseBase", t => { t.goProgressBar = Bar<Unity2DProgressBar>(t); t.goAttributeAlert = Part<UISprite>(t.gameObject).gameObject; });
			UiPrefab<AttributeFoodAgingDialog>("Prefab/Dialog/AttributeFoodAgingDialog");
			UiPrefab<AlertBtPlace>("Prefab/AlertDialog/AlertBtPlace");
			UiPrefab<CharaDetailDialog>("Prefab/Dialog/CharaDetailDialog", d => {
				var bg = new GameObject("bg");
				bg.transform.parent = new GameObject("Anchor").transform;
				bg.transform.parent.parent = d.transform;
				bg.AddComponent<UISprite>();
				foreach (string animation in new[] { "_animationFile", "_effectFile" })
				{
					var motion = new GameObject(animation);
					motion.transform.parent = d.transform;
					motion.AddComponent<ChangeRenderQueue>();
					Field(d, animation, motion.AddComponent<SsSprite>());
				}
			});
			UiPrefab<FeedAnimation>("Prefab/Item/feedAnimation", f => f.gameObject.AddComponent<TweenPosition>());
			Inspector(new GameObject("Value").AddComponent<MainValue>());
			UiPrefab<SellDialog>("Prefab/AlertDialog/SellDialog");
			UiPrefab<BuyBreedingBoostHintDialog>("Prefab/Dialog/BuyBreedingBoostHintDialog");
			BasePrefab<Nest>("Factory", "NestBase");
			BasePrefab<SeineGeneratingFacility>("Factory", "SeineGeneratingFacilityBase", t => t.goBarObject = Bar<Unity2DProgressBar>(t));
			var seine = Template("Seine");
			var seedPoints = seine.AddComponent<SeineGeneratingSeedPoint>();
			seedPoints.seeds = new[] { Part<UISprite>(seine), Part<UISprite>(seine) };
			seedPoints.stands = new[] { Part<Transform>(seine).gameObject, Part<Transform>(seine).gameObject };
			seedPoints.backGrounds = new[] { Part<UISprite>(seine), Part<UISprite>(seine) };
			seedPoints.progressBar = new[] { Part<Unity2DProgressBar>(seine), Part<Unity2DProgressBar>(seine) };
			Inspector(seedPoints);
			Resources.Register("Prefab/Seine/Generator", seine);
			BasePrefab<Obstacle>("Obstacle", "ObstacleBase", t => t.goProgressBar = Bar<Unity2DProgressBar>(t));
			BasePrefab<Lab>("Factory", "LabBase", t => t.goProgressBar = Bar<Unity2DProgressBar>(t));
			var nest = Template("Nest");
			var points = nest.AddComponent<NestEggPoint>();
			new GameObject("BackGround").transform.parent = nest.transform;
			points.eggs = new[] { Part<UISprite>(nest), Part<UISprite>(nest) };
			points.stands = new[] { Part<Transform>(nest).gameObject, Part<Transform>(nest).gameObject };
			points.progressBar = new[] { Part<Unity2DProgressBar>(nest), Part<Unity2DProgressBar>(nest) };
			Resources.Register("Prefab/Nest/Nest", nest);
			foreach (string bar in Unity2DProgressBar.PROGRESBAR_FORGROUND_SPRITE_NAME) Resources.Register(bar, new Texture2D(4, 4));
			var plane = Template("MovePlane");
			plane.AddComponent<Renderer>();
			Resources.Register("Prefab/Object/MovePlane", plane);
			var storageGraphics = Template("Storage");
			Inspector(storageGraphics.AddComponent<StorageUpgrader>());
			Resources.Register("Prefab/Storage/Storage", storageGraphics);
			var walk = Template("Fire1");
			walk.AddComponent<MoveLineRoot>().goWalkMoveLine = new[] { Part<TargetPoint>(Part<Transform>(walk).gameObject).transform.parent.gameObject };
			Resources.Register("Fire1", walk);
			var dinosaur = Template("Dinosaur");
			dinosaur.AddComponent<SsSprite>();
			dinosaur.AddComponent<DinosaurAnimation>();
			Resources.Register("Prefab/Dragon/SsDragon", dinosaur);

			var loading = Template("NowLoading");
			Part<Camera>(loading);
			Part<BoxCollider>(loading);
			Inspector(loading.AddComponent<NowLoading>());
			loading.SetActive(true);

			var gui = new GameObject("MainGUI");
			gui.SetActive(false);
			gui.transform.parent = new GameObject("Camera").transform;
			gui.transform.parent.parent = new GameObject("UI Root").transform;
			// Only its Awake runs: the screen's own updates are not these jobs'.
			MainGUI main = gui.AddComponent<MainGUI>();
			var tutorial = new GameObject("tutorial");
			tutorial.transform.parent = gui.transform;
			Inspector(tutorial.AddComponent<Tutorial>());
			Field(main, "_tutorialWindow", tutorial);
			Inspector(main).enabled = false;
			((Component)Field(main, "goalsRewardNumber")).transform.parent.parent.gameObject.AddComponent<Animator>();
			// The screen's one-time start (announcements, league, guild...) has run.
			Field(main, "mainGuiOnceActionFlag", true);
			gui.SetActive(true);

			var root = new GameObject("GameRoot");
			var director = new GameObject("StageDirector");
			director.transform.parent = root.transform;
			var stage = director.AddComponent<StageDirectorWithServer>();
			director.AddComponent<InputDirector>();
			stage.StartCoroutine(stage.Init());
			Assert.True(EngineLoop.RunUntil(() => StageDirectorWithServer.makeMapObjectLoadEnd, 300), Errors());
			return stage;
		}

		/// The first scripts' exceptions, for a failure's message.
		static string Errors() { return string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString()).Distinct().Take(4)); }

		static T Built<T>(List<GameObject> list) where T : ObjectCollider
		{
			return list.Select(g => g.GetComponentInChildren<T>()).Single();
		}

		/// The seed's farm that takes seeds and grows attribute food.
		static int SeedFarm() { return DApiReceiverData.masterFoodHouseLists.First(f => f.attributeFood == 1).id; }

		/// The habitat's dinosaur button: the details of one of its dinosaurs (the habitat stands
		/// where the camera starts, so selecting it needs no camera glide).
		static CharaDetailDialog Details(Habitat home, Dinosaur dinosaur)
		{
			home.MSleepObject();
			Tap(home);
			var button = Inspector(new GameObject("dinoDetail").AddComponent<DinosaurButton>());
			button._dinosaur = dinosaur;
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetDragonDetailDaialog(button, home.transform.parent.gameObject));
			EngineLoop.RunFrames(2);
			return UnityEngine.Object.FindObjectOfType<CharaDetailDialog>();
		}

		/// What the input does when the player lets go of the object.
		static void Tap(Component building) { building.SendMessage("NyOnMouseUp"); EngineLoop.RunFrames(2); }

		/// A button of a dialog or menu, once its pop-up has ended; then the dialog closes.
		static void Press(Component ui, string button)
		{
			EngineLoop.RunSeconds(1);
			ui.SendMessage("ButtonMessageReceiver", button);
			EngineLoop.RunSeconds(1);
		}

		// ---- jobs ----

		[Fact]
		public void BuildingsFinishOverTimeAndUpgradesTakeTheNextMaster()
		{
			PlayerData player = NewPlayer();
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 1, buildBeginDateTime = Clock.AddSeconds(-58) });
			DApiReceiverData.coinPotDataLists.Add(new CoinPotData { no = 2, masterId = 1, posX = 0, posZ = -20, expandVer = 7, status = 2 });
			DApiReceiverData.storageDataLists.Add(new StorageData { no = 3, masterId = 1, posX = 20, posZ = -20, expandVer = 7, status = 2, upgradeLevel = 1 });
			DApiReceiverData.magicTempleDataLists.Add(new MagicTempleData { no = 4, masterId = 1, posX = -20, posZ = 0, expandVer = 7, status = 2 });
			Town();
			Habitat habitat = Built<Habitat>(GameObjectList.habitats);
			CoinPot pot = Built<CoinPot>(GameObjectList.coinPot);
			Storage storage = Built<Storage>(GameObjectList.storage);
			MagicTemple temple = Built<MagicTemple>(GameObjectList.magicTemples);
			MasterMagicTemple greater = DApiReceiverData.masterMagicTemples[temple.cMaster.upgrade - 1];
			MasterCoinPot bigger = DApiReceiverData.masterCoinPotLists[pot.cMaster.upgradeId - 1];

			// The habitat is done after its build time: its exp balloon shows, and a tap on it
			// ends the build.
			EngineLoop.RunSeconds(1);
			Assert.False(habitat.goExpObject.activeSelf);
			EngineLoop.RunSeconds(2);
			Assert.True(habitat.goExpObject.activeSelf);
			habitat.SendMessage("CallbackExpAlertCollision");
			Assert.Equal(2, habitat.cData.status);
			Assert.Equal(10, player.totalExp);

			// Upgrades: the dialog's "Upgrade", then the move's "ok" places the bigger building.
			pot.SendMessage("Upgrade");
			pot.MDoneMove();
			temple.SendMessage("Upgrade");
			temple.MDoneMove();
			storage.Upgrade();
			Assert.Equal(3, pot.cData.status);
			Assert.Equal(3, temple.cData.status);
			Assert.Equal(3, storage.cData.status);
			Assert.Equal(10000 - bigger.coinsToBuy - greater.coinsToBuy, player.statusInfo.coins);
			Assert.Equal(1000 - 250, player.statusInfo.foods);

			EngineLoop.RunSeconds(new[] { 30, bigger.buildTime, greater.buildTime }.Max() + 1);
			// The player leaves the placed building (a tap on the map) and taps each balloon.
			foreach (ObjectCollider building in new ObjectCollider[] { pot, temple, storage }) { building.MSleepObject(); Tap(building); }
			Assert.Equal(2, pot.cData.status);
			Assert.Equal(bigger.id, pot.cData.masterId);
			Assert.Equal(2, temple.cData.status);
			Assert.Equal(greater.id, temple.cData.masterId);
			Assert.Equal(2, storage.cData.status);
			Assert.Equal(2, storage.cData.upgradeLevel);
			Assert.Equal(10 + bigger.exp + greater.exp + 250, player.totalExp);
		}

		[Fact]
		public void CoinsGatherInHabitatsAndPotsAndJewelsInMines()
		{
			PlayerData player = NewPlayer();
			DateTime dino = new DateTime(2020, 1, 1);
			DApiReceiverData.dinosaurDatas.Add(new DinosaurData { no = dino, dinosaurMasId = 1, status = 1, exp = 0, dinosaurBattleData = new DinosaurBattleData() });
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2, dinosaurNo = new List<DateTime> { dino } });
			DApiReceiverData.coinPotDataLists.Add(new CoinPotData { no = 2, masterId = 1, posX = 0, posZ = -20, expandVer = 7, status = 2 });
			DApiReceiverData.jewelMineDataLists.Add(new JewelMineData { no = 3, masterId = 1, posX = 20, posZ = -20, expandVer = 7, status = 2, collectTime = Clock.AddSeconds(-3590) });
			Town();
			Habitat habitat = Built<Habitat>(GameObjectList.habitats);
			CoinPot pot = Built<CoinPot>(GameObjectList.coinPot);
			JewelMine mine = Built<JewelMine>(GameObjectList.jewelMine);

			// 60 coins a minute in the habitat (its dinosaur's rate at level 1), the pot's rate in
			// the pot; the mine fills its 5 jewels in an hour.
			EngineLoop.RunSeconds(60);
			Assert.InRange(habitat.cData.savingCoin, 58, 60);
			Assert.InRange(pot.cData.savingCoin, pot.cMaster.rate - 2, pot.cMaster.rate);
			Assert.True(mine.goMoneyBalloon.activeSelf);

			int habitatCoins = habitat.cData.savingCoin;
			habitat.MCollect();
			Assert.Equal(10000 + habitatCoins, player.statusInfo.coins);
			Assert.Equal(0, habitat.cData.savingCoin);
			int potCoins = pot.cData.savingCoin;
			pot.MCollect();
			Assert.Equal(10000 + habitatCoins + potCoins, player.statusInfo.coins);
			Tap(mine);
			Assert.Equal(105, player.statusInfo.jewels);
			Assert.False(mine.goMoneyBalloon.activeSelf);
		}
	
		[Fact]
		public void FoodIsMadeAndHarvestedRecipesUnlockAndAttributeFoodAges()
		{
			PlayerData player = NewPlayer();
			player.attributeFoods = new int[17];
			MasterFood first = DApiReceiverData.masterFoods[0], next = DApiReceiverData.masterFoods[1];
			MasterAttributeFoodDetail fruit = DApiReceiverData.masterAttributeFoods[0].items[0];
			DApiReceiverData.foodHouseDataLists.Add(new FoodHouseData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2, making = 1, research = 1 });
			DApiReceiverData.foodHouseDataLists.Add(new FoodHouseData { no = 2, masterId = SeedFarm(), posX = 0, posZ = -20, expandVer = 7, status = 2, making = 4, foodType = 1, foodMasId = fruit.id });
			Town();
			FoodHouse farm = GameObjectList.foodhouse[0].GetComponentInChildren<FoodHouse>();
			FoodHouse field = GameObjectList.foodhouse[1].GetComponentInChildren<FoodHouse>();

			// The recipe list's card asks its dialog to make the first food, for its coins and time.
			var make = Inspector(new GameObject("MakeFoodDialog").AddComponent<MakeFoodDialog>());
			Field(make, "_foodHouse", farm);
			make.SendMessage("StartMakeFood", first.id);
			Assert.Equal(2, farm.cData.making);
			Assert.Equal(10000 - first.coinsToBuy, player.statusInfo.coins);
			EngineLoop.RunSeconds(first.buildTime + 1);
			Assert.Equal(3, farm.cData.making);
			Tap(farm);
			Assert.Equal(1, farm.cData.making);
			Assert.Equal(1000 + first.foodQuantity, player.statusInfo.foods);
			Assert.Equal(first.exp, player.totalExp);

			// Unlocking the next recipe of the selected farm (research 1 is the second food).
			Tap(farm);
			var unlock = Inspector(new GameObject("FoodUnlockDialog").AddComponent<FoodUnlockDialog>());
			Field(unlock, "_foodhouse", farm);
			Press(unlock, "OKButton");
			Assert.Equal(2, farm.cData.research);
			Assert.Equal(10000 - first.coinsToBuy - next.unlockCost, player.statusInfo.coins);

			// The grown attribute food: a tap asks whether to age it, "AgingBtn" ages it, and
			// once aged a tap brings in the aged quantity of its attribute.
			Tap(field);
			var aging = UnityEngine.Object.FindObjectOfType<AttributeFoodAgingDialog>();
			Press(aging, "AgingBtn");
			Assert.Equal(5, field.cData.making);
			EngineLoop.RunSeconds(fruit.agingFoodMakingTime + 1);
			Assert.Equal(3, field.cData.making);
			Tap(field);
			EngineLoop.RunSeconds(1);
			Assert.Equal(fruit.agingFoodQuantity, player.attributeFoods[fruit.attribute - 1]);
			Assert.Equal(first.exp + fruit.exp, player.totalExp);
			Assert.Equal(1, field.cData.making);
		}
	
		[Fact]
		public void EggsHatchInTheNestGoToAHabitatOrAreSold()
		{
			PlayerData player = NewPlayer();
			DApiReceiverData.nestDataLists.Add(new NestData { no = 1, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 2 });
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 2, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2 });
			Town();
			Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();
			Habitat habitat = Built<Habitat>(GameObjectList.habitats);

			// Two eggs bought in the shop go into the nest and hatch after 30 s.
			Assert.True(nest.MSetEgg(1, EnumDataStatus.DINOSAUR_NORMAL));
			Assert.True(nest.MSetEgg(1, EnumDataStatus.DINOSAUR_NORMAL));
			List<NestItem> eggs = DApiReceiverData.nestDataLists[0].dinosaurDatas;
			Assert.Equal(new[] { 1, 1 }, eggs.Select(e => e.hatching));
			EngineLoop.RunSeconds(31);
			Assert.Equal(new[] { 2, 2 }, eggs.Select(e => e.hatching));

			// The first egg's button: "place", then a tap on the habitat that shows it can take it.
			nest.MSleepObject();
			Tap(nest);
			var menu = new GameObject("NestSelection").AddComponent<NestSelection>();
			Field(menu, "_nest", nest);
			menu.HatchAction(0);
			Press(UnityEngine.Object.FindObjectOfType<AlertBtPlace>(), "SetButton");
			Assert.True(habitat.goAllowObject.activeSelf);
			Tap(habitat);
			DinosaurData hatched = Assert.Single(DApiReceiverData.dinosaurDatas);
			Assert.Equal(1, hatched.dinosaurMasId);
			Assert.Equal(new List<DateTime> { hatched.no }, habitat.cData.dinosaurNo);
			Assert.Single(eggs);

			// The second is sold for half its price and its exp.
			menu.HatchAction(1);
			Press(UnityEngine.Object.FindObjectOfType<AlertBtPlace>(), "SellButton");
			Press(UnityEngine.Object.FindObjectOfType<SellDialog>(), "OKButton");
			Assert.Empty(eggs);
			Assert.Equal(10000 + 50, player.statusInfo.coins);
			Assert.Equal(5 + 5, player.totalExp);
		}
	
		[Fact]
		public void FedDinosaursLevelUpAndAreRenamedMovedAndSold()
		{
			PlayerData player = NewPlayer();
			DateTime a = new DateTime(2020, 1, 1), b = new DateTime(2020, 1, 2), c = new DateTime(2020, 1, 3);
			foreach (DateTime no in new[] { a, b })
				DApiReceiverData.dinosaurDatas.Add(new DinosaurData { no = no, dinosaurMasId = 1, status = 1, exp = 0, habitatNo = 1, dinosaur_name = "Flare",
					dinosaurBattleData = new DinosaurBattleData { strength = 10, attack = 10, def = 10, heal = 10 } });
			// The seed's first fire dinosaur that grows past level 10, at level 10 in the other
			// habitat, and its attribute's shrine, its building just begun.
			MasterDinosaur blaze = DApiReceiverData.dinosaurMasters.First(m => m.dinosaurAttributeId == 1 && m.maxLevel > 10);
			MasterMagicTemple shrine = DApiReceiverData.masterMagicTemples.First(t => t.dinosaurAttributeId == blaze.dinosaurAttributeId);
			DApiReceiverData.dinosaurDatas.Add(new DinosaurData { no = c, dinosaurMasId = blaze.id, status = 1, exp = 36, habitatNo = 2, dinosaur_name = blaze.name, dinosaurBattleData = new DinosaurBattleData() });
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 1, posX = -16.06, posZ = -45.7, expandVer = 7, status = 2, dinosaurNo = new List<DateTime> { a, b } });
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 2, masterId = 1, posX = 20, posZ = -20, expandVer = 7, status = 2, dinosaurNo = new List<DateTime> { c } });
			DApiReceiverData.magicTempleDataLists.Add(new MagicTempleData { no = 3, masterId = shrine.id, posX = -20, posZ = 0, expandVer = 7, status = 1, buildBeginDateTime = Clock });
			Town();
			Habitat home = GameObjectList.habitats[0].GetComponentInChildren<Habitat>(), other = GameObjectList.habitats[1].GetComponentInChildren<Habitat>();

			Dinosaur first = home.cDinosaur[0], second = home.cDinosaur[1];
			CharaDetailDialog detail = Details(home, first);

			// Four feeds of 10 food make level 2, and each stat grows by its level-up gain.
			for (int i = 0; i < 4; i++) Press(detail, "FoodBtn");
			Assert.Equal(4, first.cData.exp);
			Assert.Equal(2, Dinosaur.CalcDinosaurLv(first.cData.exp));
			Assert.Equal(1000 - 40, player.statusInfo.foods);
			Assert.Equal(40, player.totalExp);
			Assert.Equal(12, first.cData.dinosaurBattleData.strength);
			Assert.Equal(2, player.dinosaurCollections[0]);

			((UILabel)Field(detail, "_nickName")).text = "Spike";
			detail.OnsubmitDragonName();
			Assert.Equal("Spike", first.cData.dinosaur_name);
			Press(detail, "Close");

			// The second is sold for half its price.
			detail = Details(home, second);
			Press(detail, "SellBtn");
			Press(UnityEngine.Object.FindObjectOfType<SellDialog>(), "OKButton");
			Assert.Equal(new[] { a, c }, DApiReceiverData.dinosaurDatas.Select(d => d.no));
			Assert.Equal(new List<DateTime> { a }, home.cData.dinosaurNo);
			Assert.Equal(10000 + 50, player.statusInfo.coins);

			// "Move", then a tap on the other habitat.
			detail = Details(home, first);
			Press(detail, "MoveBtn");
			Assert.True(other.goAllowObject.activeSelf);
			Tap(other);
			Assert.Equal(2, first.cData.habitatNo);
			Assert.Equal(new List<DateTime> { c, a }, other.cData.dinosaurNo);
			Assert.Empty(home.cData.dinosaurNo);

			// The fire dinosaur can't be fed past level 10 while the shrine is being built: its
			// screen offers evolution in place of food.
			Dinosaur fire = other.cDinosaur.Single(d => d != null && d.cData.no == c);
			detail = Details(other, fire);
			Assert.False(((GameObject)Field(detail, "_feedBtn")).activeSelf);
			Press(detail, "Close");

			// Once the shrine stands (its build time, then a tap on its balloon), four feeds take
			// it past level 10 and it can still be fed.
			MagicTemple temple = Built<MagicTemple>(GameObjectList.magicTemples);
			EngineLoop.RunSeconds(shrine.buildTime);
			temple.MSleepObject();
			Tap(temple);
			Assert.Equal(2, temple.cData.status);
			detail = Details(other, fire);
			Assert.True(((GameObject)Field(detail, "_feedBtn")).activeSelf);
			player.statusInfo.foods = 4 * Dinosaur.NeedFood(blaze, 10);
			for (int i = 0; i < 4; i++) Press(detail, "FoodBtn");
			Assert.Equal(11, Dinosaur.CalcDinosaurLv(fire.cData.exp));
			Assert.Equal(0, player.statusInfo.foods);
			Assert.True(((GameObject)Field(detail, "_feedBtn")).activeSelf);
		}
	
		[Fact]
		public void TwoDinosaursBreedInTheLabBoostedAndTheirEggGoesToTheNest()
		{
			PlayerData player = NewPlayer();
			DateTime a = new DateTime(2020, 1, 1), b = new DateTime(2020, 1, 2);
			foreach (DateTime no in new[] { a, b })
				DApiReceiverData.dinosaurDatas.Add(new DinosaurData { no = no, dinosaurMasId = 1, status = 1, exp = 0, habitatNo = 1, dinosaurBattleData = new DinosaurBattleData() });
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2, dinosaurNo = new List<DateTime> { a, b } });
			DApiReceiverData.nestDataLists.Add(new NestData { no = 2, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 2 });
			DApiReceiverData.labDataLists.Add(new LabData { no = 3, masterId = 1, posX = 20, posZ = -20, expandVer = 7, status = 2, breeding = 1 });
			// Fire with fire gives fire, rarity 1 with 1 gives 1: Flare again.
			DApiReceiverData.masterBreedBase = new MasterBreedBase {
				breedAttributeItems = new[] { new BreedAttributeItem { unitDinoAttributeIdA = 1, unitDinoAttributeIdB = 1, ratio = 100, resultDinoAttributeId = 1 } },
				breedRareItems = new[] { new BreedRareItem { unitDinoRareLvA = 1, unitDinoRareLvB = 1, ratio = 100, resultDinoRareLv = 1 } } };
			player.breedHintBoosts = new[] { new BreedHintBoost(), new BreedHintBoost() };
			Town();
			Lab lab = GameObjectList.lab.GetComponentInChildren<Lab>();

			// A hint's boost, raised one step and bought for its 5 jewels.
			var card = new GameObject("BreedingBoostHintCard").AddComponent<BreedingBoostHintCard>();
			card._hintData = new BreedingBoostHintCard.HintData { id = 1, nesJewel = 5, maxBoostUp = 3, boostRemainTime = 3600, ratio = 10 };
			Inspector(new GameObject("BreedingBoostHintDialog").AddComponent<BreedingBoostHintDialog>()).SendMessage("OnBoostBtn", card);
			var boost = UnityEngine.Object.FindObjectOfType<BuyBreedingBoostHintDialog>();
			// It names the hint's chance by the master's band for it.
			Assert.Equal(DApiReceiverData.masterBreedBoostCompounds.First(c => c.startRatio <= card._hintData.ratio && card._hintData.ratio <= c.endRatio).name, ((UILabel)Field(boost, "_compoundLeftLabel")).text);
			Press(boost, "PlusBtn");
			Press(boost, "BoostBuyBtn");
			Assert.Equal(100 - 5, player.statusInfo.jewels);
			Assert.Equal(1, player.breedHintBoosts[0].boostUp);
			Assert.Equal(Clock, player.breedHintBoosts[0].boostBeginDateTime, TimeSpan.FromSeconds(3));

			// The cave's "breed" with the two chosen.
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().Breed(lab, a, b));
			EngineLoop.RunFrames(2);
			Assert.Equal(2, lab.cData.breeding);
			Assert.Equal(1, lab.cData.resultDinosaurMasId);
			Assert.All(DApiReceiverData.dinosaurDatas, d => Assert.Equal(2, d.status));

			// Flare breeds in 60 s; a tap on the lab then takes the egg to the nest.
			EngineLoop.RunSeconds(61);
			Assert.Equal(3, lab.cData.breeding);
			lab.MSleepObject();
			Tap(lab);
			NestItem egg = Assert.Single(DApiReceiverData.nestDataLists[0].dinosaurDatas);
			Assert.Equal(1, egg.dinosaurMasId);
			Assert.Equal((int)EnumDataStatus.DINOSAUR_LAB_BUSY, egg.getDinosaurKind);
			Assert.Equal(1, lab.cData.breeding);
			Assert.All(DApiReceiverData.dinosaurDatas, d => Assert.Equal(1, d.status));
		}
	
		[Fact]
		public void TwoDinosaursEvolveInTheTempleAndTheirEggGoesToTheNest()
		{
			PlayerData player = NewPlayer();
			// The seed's evolution, its two parents new, with the food that feeding each to the
			// highest level it can be fed to costs: its master's max level, cut to its coin rates
			// and to the shrines' cap, as the dinosaur's screen counts it.
			EvolutionBreed evolution = Assert.Single(DApiReceiverData.masterEvolutionBreed);
			EvolutionBreedItem parents = Assert.Single(evolution.evolutionBreedItems);
			DateTime a = new DateTime(2020, 1, 1), b = new DateTime(2020, 1, 2);
			var tops = new List<int>();
			player.statusInfo.foods = 0;
			foreach ((DateTime no, int id) in new[] { (a, parents.unitDinosaurMasIdA), (b, parents.unitDinosaurMasIdB) })
			{
				MasterDinosaur parent = DApiReceiverData.dinosaurMasters[id - 1];
				tops.Add(Math.Min(Math.Min(parent.maxLevel, parent.rateMinites.Length), Dinosaur.GetCapDragonLv(parent.dinosaurAttributeId)));
				player.statusInfo.foods += Enumerable.Range(1, tops.Last() - 1).Sum(level => 4 * Dinosaur.NeedFood(parent, level));
				DApiReceiverData.dinosaurDatas.Add(new DinosaurData { no = no, dinosaurMasId = id, status = 1, exp = 0, habitatNo = 1, dinosaurBattleData = new DinosaurBattleData() });
			}
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 1, posX = -16.06, posZ = -45.7, expandVer = 7, status = 2, dinosaurNo = new List<DateTime> { a, b } });
			DApiReceiverData.nestDataLists.Add(new NestData { no = 2, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 2 });
			DApiReceiverData.evolutionTempleDataLists.Add(new EvolutionTempleData { no = 3, masterId = 1, posX = 20, posZ = -20, expandVer = 7, status = 2, evolution = 1 });
			Town();
			EvolutionTemple temple = GameObjectList.evolutionTemple.GetComponentInChildren<EvolutionTemple>();
			Habitat home = Built<Habitat>(GameObjectList.habitats);

			// Each parent is fed on its screen, four feeds a level, up to its top level; the food
			// lasts exactly.
			for (int i = 0; i < 2; i++)
			{
				Dinosaur parent = home.cDinosaur[i];
				CharaDetailDialog detail = Details(home, parent);
				EngineLoop.RunSeconds(1);
				for (int feed = 0; feed < (tops[i] - 1) * 4; feed++) { detail.SendMessage("ButtonMessageReceiver", "FoodBtn"); EngineLoop.RunFrames(2); }
				Assert.Equal(tops[i], Dinosaur.CalcDinosaurLv(parent.cData.exp));
				Press(detail, "Close");
			}
			Assert.Equal(0, player.statusInfo.foods);

			// The temple screen draws the result and, once confirmed, starts the evolution.
			int result = DinosaurCombination.DinosaurEvolution(DApiReceiverData.dinosaurDatas[0], DApiReceiverData.dinosaurDatas[1]).resultDragonId;
			Assert.Equal(evolution.resultDinosaurMasId, result);
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().Evolution(temple, a, b, result));
			EngineLoop.RunFrames(2);
			Assert.Equal(2, temple.cData.evolution);
			Assert.Equal(result, temple.cData.resultDinosaurMasId);
			Assert.All(DApiReceiverData.dinosaurDatas, d => Assert.Equal(4, d.status));

			// The result's evolving time; a tap on the temple then takes the egg to the nest.
			EngineLoop.RunSeconds(DApiReceiverData.dinosaurMasters[result - 1].evolvingTime + 1);
			Assert.Equal(3, temple.cData.evolution);
			temple.MSleepObject();
			Tap(temple);
			NestItem egg = Assert.Single(DApiReceiverData.nestDataLists[0].dinosaurDatas);
			Assert.Equal(result, egg.dinosaurMasId);
			Assert.Equal((int)EnumDataStatus.PLAYER_VIEW_FACTORY_HUGE2_FOODHOUSE_INDEX, egg.getDinosaurKind);
			Assert.Equal(1, temple.cData.evolution);
		}
	
		[Fact]
		public void HabitatsLoadPastAnEmptyDinosaurEntryAndEndTheirFirstBuildOnTheirOwnTime()
		{
			NewPlayer();
			DateTime dino = new DateTime(2020, 1, 1);
			DApiReceiverData.dinosaurDatas.Add(new DinosaurData { no = dino, dinosaurMasId = 1, status = 1, exp = 0, habitatNo = 1, dinosaurBattleData = new DinosaurBattleData() });
			// A saved list with an empty entry before its dinosaur, and a first build 90 s old: past
			// its own 60 s, short of its upgrade's 120 s.
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2, dinosaurNo = new List<DateTime> { default(DateTime), dino } });
			DApiReceiverData.habitatDataLists.Add(new HabitatData { no = 2, masterId = 1, posX = 20, posZ = -20, expandVer = 7, status = 1, buildBeginDateTime = Clock.AddSeconds(-90) });
			Town();
			Habitat home = GameObjectList.habitats[0].GetComponentInChildren<Habitat>(), building = GameObjectList.habitats[1].GetComponentInChildren<Habitat>();

			Assert.Equal(dino, home.cDinosaur[0].cData.no);
			// The build tutorial asks it whether the build is done.
			Assert.True(building.CheckFinishedBuilding());
		}

		[Fact]
		public void AnObstacleIsClearedForCoinsAndGoesWithItsExp()
		{
			PlayerData player = NewPlayer();
			DApiReceiverData.obstacleDataLists.Add(new ObstacleData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2, canceling = 1 });
			Town();
			Obstacle rock = Built<Obstacle>(GameObjectList.obstacle);

			// Its menu's "eliminate": 50 coins, then 10 s of work.
			var menu = new GameObject("ObstacleSelection").AddComponent<ObstacleSelection>();
			Field(menu, "_obstacle", rock);
			menu.SendMessage("ButtonMessageReceiver", "eliminate");
			Assert.Equal(10000 - 50, player.statusInfo.coins);
			Assert.Equal(2, rock.cData.canceling);
			EngineLoop.RunSeconds(11);
			Assert.Equal(3, rock.cData.canceling);
			Assert.True(rock.goExpAlert.activeSelf);

			// Its balloon takes it away and gives its exp.
			rock.SendMessage("DestroyObstacle");
			EngineLoop.RunFrames(1);
			Assert.Empty(DApiReceiverData.obstacleDataLists);
			Assert.Empty(GameObjectList.obstacle);
			Assert.Equal(2, player.totalExp);
		}
	
		[Fact]
		public void SeedsGrowInTheGeneratorAndArePlantedInAFoodHouse()
		{
			PlayerData player = NewPlayer();
			player.attributeFoods = new int[17];
			MasterAttributeFoodDetail fruit = DApiReceiverData.masterAttributeFoods[0].items[0];
			DApiReceiverData.UpdateMapVariousDataSeineGeneratingData(new SeineGeneratingData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2 });
			DApiReceiverData.foodHouseDataLists.Add(new FoodHouseData { no = 2, masterId = SeedFarm(), posX = 20, posZ = -20, expandVer = 7, status = 2, making = 1, research = 1 });
			Town();
			SeineGeneratingFacility generator = GameObjectList.seineGeneration.GetComponentInChildren<SeineGeneratingFacility>();
			FoodHouse field = Built<FoodHouse>(GameObjectList.foodhouse);

			// The generator screen's seed change: a seed for its food, grown in its time.
			var screen = Inspector(new GameObject("SeineGeneratingGui").AddComponent<SeineGeneratingGui>());
			screen.SeedChange(1, fruit);
			EngineLoop.RunSeconds(1);
			Assert.Equal(1000 - fruit.nesSeedMakingQuantity, player.statusInfo.foods);
			SeineItem seed = Assert.Single(DApiReceiverData.GetMapVariousDataSeineGeneratingData().seineDatas);
			Assert.Equal(1, seed.generating);
			EngineLoop.RunSeconds(fruit.seedMakingTime + 1);
			Assert.Equal(2, seed.generating);

			// Its seed button, then a tap on the food house that shows it can take it.
			generator.MSleepObject();
			Tap(generator);
			var menu = new GameObject("SeineGeneratingSelection").AddComponent<SeineGeneratingSelection>();
			Field(menu, "_seinGenerating", generator);
			menu.PlantSeed(0);
			Assert.Equal(ObjectCollider.State.STATE_PLANT_SEED, generator.eState);
			Tap(field);
			Assert.Equal(2, field.cData.making);
			Assert.Equal(1, field.cData.foodType);
			Assert.Equal(fruit.id, field.cData.foodMasId);
			Assert.Empty(DApiReceiverData.GetMapVariousDataSeineGeneratingData().seineDatas);
		}
	
		[Fact]
		public void TheMansionCraftsStonesAndTradesThemForAnItemAndAnEgg()
		{
			PlayerData player = NewPlayer();
			// The seed's stones, kept as DinoDataInit keeps them (each kind's levels in master
			// order), with seven of the first red one; three of a level make one of the next.
			player.stoneData = DApiReceiverData.masterStones.Select((kind, k) => new StoneData { kind = kind.kind, stoneDetail = kind.items.Select((stone, i) =>
				new StoneDetailData { lv = i + 1, mStoneID = stone.id, count = k == 0 && i == 0 ? 7 : 0 }).ToArray() }).ToArray();
			DApiReceiverData.masterBattleItems = new[] { new MasterBattleItem { id = 1, name = "Potion" } };
			player.itemData = new ItemData { having = new[] { new HavingItem { id = 1, value = 0 } }, setting = new SettingItem[0] };
			DApiReceiverData.nestDataLists.Add(new NestData { no = 1, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 2 });
			Town();
			var mansion = Template("MelranorMansionGui");
			mansion.transform.parent = MainGUI.GetMainGUI().transform;
			MelranorMansionManager manager = mansion.AddComponent<MelranorMansionManager>();
			// The trade card prefab, and the status bar that the trade screen puts its panel in.
			var card = new GameObject("ItemCard");
			card.AddComponent<MelranorMansionButtonEvent>();
			foreach (string part in new[] { "Item/ItemIcon", "Label", "NoStoneInfo", "IconStone1", "IconStone2", "IconStone3", "IconStone4", "Label1", "Label2", "Label3", "Label4" })
				Fixtures.Node<UILabel>(card, part).gameObject.AddComponent<UISprite>();
			Field(manager, "ItemPrefab", card);
			Fixtures.Node(new GameObject("StatusBar"), "StatusBg");
			UiPrefab<StatusPanel>("Prefab/Common/StatusPanel");
			Inspector(manager);
			mansion.SetActive(true);
			Field(typeof(SingletonMonoBehaviour<MelranorMansionManager>), "instance", manager);
			StoneData red = player.stoneData[0];
			// The screen opens on its trades.
			manager.ChangeItemStart();

			// The workshop's level 2 row, selected, and the green button: three level 1 stones
			// and the level 2 stone's coins make one of level 2.
			var row = new GameObject("row");
			var line = row.AddComponent<MelranorMansionStoneListController>();
			foreach (string part in new[] { "StoneListBase", "GenerateStone", "StoneName", "StoneCount", "StoneUnit", "RequiredStones", "RequiredStonesCount", "RequiredStonesResult" })
			{
				var go = new GameObject(part);
				go.transform.parent = row.transform;
				go.AddComponent<UILabel>();
				go.AddComponent<UISprite>();
				Field(line, part, go);
			}
			line.Initialize(DApiReceiverData.masterStones[0], 1);
			line.IsSelected = true;
			Field(manager, "StoneListList", new List<GameObject> { row });
			new GameObject("GreenButton").AddComponent<MelranorMansionGreenButtonEvent>().SendMessage("OnClickGreenButton");
			Assert.Equal(4, red.stoneDetail[0].count);
			Assert.Equal(1, red.stoneDetail[1].count);
			Assert.Equal(10000 - DApiReceiverData.masterStones[0].items[1].necCoinValue, player.statusInfo.coins);

			// Back on the trades: still one card a trade.
			manager.ChangeItemStart();
			Assert.Equal(DApiReceiverData.masterMelranorMansionItems.Length, ((GameObject)Field(manager, "ScrollView")).GetComponentsInChildren<MelranorMansionButtonEvent>(true).Length);

			// The seed's trades: a level 2 stone for a potion, four level 1 stones for an egg.
			manager.FetchStoneCount();
			Assert.True(manager.Buy(1));
			Assert.Equal(0, red.stoneDetail[1].count);
			Assert.Equal(1, player.itemData.having[0].value);
			manager.StartCoroutine(manager.EggExchangeClose(2, 1, false));
			EngineLoop.RunSeconds(2);
			Assert.Equal(0, red.stoneDetail[0].count);
			NestItem egg = Assert.Single(DApiReceiverData.nestDataLists[0].dinosaurDatas);
			Assert.Equal((int)EnumDataStatus.PLAYER_VIEW_FACTORY_MELRANOR_MANSION_INDEX, egg.getDinosaurKind);
		}
	
		[Fact]
		public void StoredEggsHatchOrSellAndChestsGiveTicketsThatSpeedUpTheNest()
		{
			PlayerData player = NewPlayer();
			player.havingStorageEggs = new List<int> { 1, 1 };
			player.playerViewManege.eggStorage = new[] { new PlayerViewItem(), new PlayerViewItem() };
			// The seed's chest that holds hatch speed-up tickets only.
			MastermTreasure chest = DApiReceiverData.mastermTreasureLists.First(t => t.ticketIds.All(id =>
				DApiReceiverData.mastermTicketLists[id - 1].kind == (int)EnumPickData.Ticket.HATCH_SPEED_UP));
			MastermTicket hatch = DApiReceiverData.mastermTicketLists[chest.ticketIds[0] - 1];
			player.havingStorageTreasures = new List<MapItemData> { new MapItemData { masterId = chest.id } };
			DApiReceiverData.nestDataLists.Add(new NestData { no = 1, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 2 });
			UiPrefab<StatusPanel>("Prefab/Common/StatusPanel");
			UiPrefab<EggStorageItem>("Prefab/EggStorage/EggStorageItem");
			UiPrefab<TicketStorageItem>("Prefab/EggStorage/TicketStorageItem");
			UiPrefab<TreasureStorageItem>("Prefab/EggStorage/TreasureStorageItem");
			UiPrefab<SplashAnimation>("Prefab/EggStorage/StorageSplash");
			Town();
			Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();

			// The storage page as the main screen opens it, on its eggs tab.
			EggStorage Page(EggStorageCategoryTab.TAB tab)
			{
				var page = Template("EggStorage");
				var camera = new GameObject("Camera");
				camera.transform.parent = page.transform;
				new GameObject("StatusBg").transform.parent = camera.transform;
				var tabs = Part<EggStorageCategoryTab>(page);
				tabs.eggsWidget = new UIWidget[] { Part<UISprite>(page) };
				tabs.treasureWidget = new UIWidget[] { Part<UISprite>(page) };
				tabs.ticketWidget = new UIWidget[] { Part<UISprite>(page) };
				tabs.tabToggle = new[] { Part<UIToggle>(page), Part<UIToggle>(page), Part<UIToggle>(page) };
				page.AddComponent<TicketManager>();
				page.AddComponent<UIRoot>();
				EggStorage storage = page.AddComponent<EggStorage>();
				// The chest that opens over the page, with its parts' tweens.
				var chest = Part<TreasureOpen>(page);
				foreach (string part in new[] { "treasurechest", "ticket", "ticketNum", "badge", "badgeWhite", "title", "light" })
				{
					var go = new GameObject(part);
					go.transform.parent = chest.transform;
					go.AddComponent<TweenPosition>();
					go.AddComponent<TweenAlpha>();
					go.AddComponent<TweenScale>();
					go.AddComponent<ChangeRenderQueue>();
					go.AddComponent<LibRotaionContinuity>();
					Type kind = typeof(TreasureOpen).GetField(part, BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
					Field(chest, part, go.AddComponent(kind));
				}
				chest.rootObject = page;
				storage.treasureOpen = chest;
				foreach (string list in new[] { "eggsGrid", "treasureGrid", "ticketGrid" })
					Field(storage, list, Part<UIGrid>(Part<UIScrollView>(Part<Transform>(page).gameObject).gameObject));
				Inspector(storage);
				Field(storage, "tab", tabs);
				page.SetActive(true);
				storage.Init(tab, new GameObject("root"));
				tabs.ChangeTab();
				EngineLoop.RunFrames(3);
				return storage;
			}
			EggStorage eggs = Page(EggStorageCategoryTab.TAB.EGGS);
			EggStorageItem[] items = eggs.GetComponentsInChildren<EggStorageItem>();
			Assert.Equal(2, items.Length);

			// One is sold for half its price.
			eggs.SellBtn(items[1]);
			Press(UnityEngine.Object.FindObjectOfType<SellDialog>(), "OKButton");
			Assert.Equal(new List<int> { 1 }, player.havingStorageEggs);
			Assert.Equal(10000 + 50, player.statusInfo.coins);

			// The other goes to the nest, where it starts to hatch.
			eggs.UseBtn(items[0]);
			EngineLoop.RunSeconds(2);
			NestItem egg = Assert.Single(DApiReceiverData.nestDataLists[0].dinosaurDatas);
			Assert.Equal(1, egg.hatching);
			Assert.Null(player.havingStorageEggs);

			// The chest gives its tickets once it is open and clicked.
			EggStorage treasures = Page(EggStorageCategoryTab.TAB.TREASURE);
			treasures.OpenTreasureBtn(treasures.GetComponentInChildren<TreasureStorageItem>());
			EngineLoop.RunSeconds(2);
			treasures.treasureOpen.SendMessage("OnClick");
			EngineLoop.RunFrames(2);
			Assert.Null(player.havingStorageTreasures);
			Assert.InRange(player.havingStorageTickets.Count, 1, chest.ticketMaxCount);
			Assert.All(player.havingStorageTickets, t => Assert.Equal(hatch.id, t.masterId));
			int count = player.havingStorageTickets.Count;

			// A hatch speed-up ticket takes its seconds off the egg's time: it hatches that much
			// sooner.
			EggStorage tickets = Page(EggStorageCategoryTab.TAB.TICKET);
			tickets.UseTicketBtn(tickets.GetComponentInChildren<TicketStorageItem>());
			EngineLoop.RunSeconds(2);
			Assert.Equal(hatch.aValue, egg.hatchingSpeedUpTime);
			Assert.Equal(count - 1, player.havingStorageTickets?.Count ?? 0);
			EngineLoop.RunSeconds(Math.Max(0, DApiReceiverData.dinosaurMasters[egg.dinosaurMasId - 1].hatchingTime - hatch.aValue) + 1);
			Assert.Equal(2, egg.hatching);

			// Hidden and shown again, the page still shows a network error.
			UiPrefab<AlertBt1Dialog>("Prefab/AlertDialog/AlertBt1Dialog");
			EggStorage shown = Page(EggStorageCategoryTab.TAB.EGGS);
			shown.gameObject.SetActive(false);
			shown.gameObject.SetActive(true);
			AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.CheckNetwork);
			Assert.True(shown.GetComponentInChildren<AlertBt1Dialog>(), Errors());
		}
	
		// ---- rules ----

		[Fact]
		public void LevelsComeEveryFourFeedsAndEachLevelCostsMoreFood()
		{
			MasterDinosaur flare = new MasterDinosaur { initFeedValue = 10, lvUpNecFoodLV = new[] { 1, 3 }, lvUpNecFoodValue = new[] { 1.5, 2.0 } };
			Assert.Equal(new[] { 1, 1, 2, 3 }, new[] { 0, 3, 4, 8 }.Select(Dinosaur.CalcDinosaurLv));
			// 10 at level 1, then times 1.5 up to level 2 (rounded half up), then times 2.
			Assert.Equal(new[] { 10, 15, 30, 60 }, new[] { 1, 2, 3, 4 }.Select(level => Dinosaur.NeedFood(flare, level)));
			// Without a usable table the cost doubles each level.
			MasterDinosaur plain = new MasterDinosaur { initFeedValue = 10, lvUpNecFoodLV = new int[0], lvUpNecFoodValue = new double[0] };
			Assert.Equal(new[] { 10, 20, 40 }, new[] { 1, 2, 3 }.Select(level => Dinosaur.NeedFood(plain, level)));
			Assert.Equal(Dinosaur.Generation.GENERATION_1ST, Dinosaur.CalcGeneration(3));
			Assert.Equal(Dinosaur.Generation.GENERATION_2ND, Dinosaur.CalcGeneration(4));
		}

		[Fact]
		public void AProgressBarShowsItsValueOverTheSizeItWasGiven()
		{
			EngineLoop.Reset();
			var go = new GameObject("bar");
			go.SetActive(false);
			DinosaurProgressBar bar = Inspector(go.AddComponent<DinosaurProgressBar>());
			go.SetActive(true);
			UIPanel panel = (UIPanel)Field(bar, "_panel");

			bar.Init(new Vector2(200f, 44f), 0.25f);
			Assert.Equal(new Vector4(-46f, -22f, 200f, 44f), panel.clipRange);
			bar._finishProgress = 2f;
			Assert.Equal(1f, bar._finishProgress);
			Assert.Equal(104f, panel.clipRange.x);
		}

		[Fact]
		public void CoinsMadeWhileAwayStopAtTheCapacityAndTheNestAtItsSlots()
		{
			PlayerData player = NewPlayer();
			DApiReceiverData.coinPotDataLists.Add(new CoinPotData { no = 1, masterId = 1, posX = -20, posZ = -20, expandVer = 7, status = 2 });
			DApiReceiverData.nestDataLists.Add(new NestData { no = 2, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 2 });
			Town();
			CoinPot pot = Built<CoinPot>(GameObjectList.coinPot);
			Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();

			// Back after 2 minutes: twice its rate a minute. After twice the time it takes to fill:
			// what it holds.
			player.lastPlayTime = Clock.AddSeconds(-120);
			pot.SendMessage("OnApplicationPause", false);
			EngineLoop.RunFrames(1);
			Assert.InRange(pot.cData.savingCoin, 2 * pot.cMaster.rate, 2 * pot.cMaster.rate + 2);
			player.lastPlayTime = Clock.AddMinutes(-2.0 * pot.cMaster.coinCapacity / pot.cMaster.rate);
			pot.SendMessage("OnApplicationPause", false);
			EngineLoop.RunFrames(1);
			Assert.Equal(pot.cMaster.coinCapacity, pot.cData.savingCoin);

			Assert.True(nest.MSetEgg(1, EnumDataStatus.DINOSAUR_NORMAL));
			Assert.True(nest.MSetEgg(1, EnumDataStatus.DINOSAUR_NORMAL));
			Assert.False(nest.MSetEgg(1, EnumDataStatus.DINOSAUR_NORMAL));
			Assert.Equal(2, DApiReceiverData.nestDataLists[0].dinosaurDatas.Count);
		}
	}
}
