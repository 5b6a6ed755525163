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
					var holder = new GameObject(field.Name);
					holder.transform.parent = script.transform;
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

		/// A progress bar as the buildings' bar objects hold it.
		static GameObject Bar(Component owner)
		{
			var bar = new GameObject("bar");
			bar.transform.parent = owner.transform;
			Inspector(bar.AddComponent<Unity2DProgressBar>());
			return bar;
		}

		static GameObject DinoBar(Component owner)
		{
			var bar = new GameObject("bar");
			bar.transform.parent = owner.transform;
			Inspector(bar.AddComponent<DinosaurProgressBar>());
			return bar;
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

		// ---- the player and the town ----

		static DateTime Clock { get { return DinoDateTime.GetDinosaurPstTime(false); } }

		/// A player with 10000 coins, 100 jewels and 1000 food; the clock running from the server
		/// stand-in's time.
		static PlayerData NewPlayer()
		{
			EngineLoop.Reset();
			var clock = new GameObject("DinoDateTime").AddComponent<DinoDateTime>();
			Assert.True(EngineLoop.RunUntil(() => DinoDateTime.getFlag, 100000));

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
			DApiReceiverData.masterEvolutionTemples = new[] { new MasterEvolutionTemple { id = 1, name = "Temple", squareSize = 3, prefabPath = "Temple", buildTime = 60, exp = 7 } };
			DApiReceiverData.masterHabitatLists = new[] {
				new MasterHabitat { id = 1, name = "Fire", squareSize = 2, buildTime = 60, exp = 10, coinsToBuy = 100, dinosaurCapacity = 2, upgradeId = 2, coinCapacity = 300, allowDinosaurAttributeId = 1, prefabPath = "Fire1" },
				new MasterHabitat { id = 2, name = "Fire+", squareSize = 2, buildTime = 120, exp = 20, coinsToBuy = 500, dinosaurCapacity = 3, coinCapacity = 600, allowDinosaurAttributeId = 1, prefabPath = "Fire2" } };
			foreach (string list in new[] { "habitatDataLists", "decorationDataLists", "nestDataLists", "labDataLists", "foodHouseDataLists", "obstacleDataLists",
				"coinPotDataLists", "jewelMineDataLists", "storageDataLists", "evolutionTempleDataLists", "magicTempleDataLists", "melranorMansionDataLists" })
				Field(typeof(DApiReceiverData), list, Activator.CreateInstance(typeof(DApiReceiverData).GetField(list).FieldType));
			ObjectCollider.goSelectedObject = null;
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
			BasePrefab<EvolutionTemple>("Factory", "EvolutionTempleBase", t => t.goProgressBar = Bar(t));
			BasePrefab<Habitat>("Habitat", "HabitatBase", h => h.goBarObject = Bar(h));
			BasePrefab<CoinPot>("Factory", "CoinPotBase", c => c.goProgressBar = DinoBar(c));

			var gui = new GameObject("MainGUI");
			gui.SetActive(false);
			// Only its Awake runs: the screen's own updates are not these jobs'.
			Inspector(gui.AddComponent<MainGUI>()).enabled = false;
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

		static string Errors() { return string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString()).Distinct().Take(4)); }

		static T Built<T>(List<GameObject> list) where T : ObjectCollider
		{
			return list.Select(g => g.GetComponentInChildren<T>()).Single();
		}

		// ---- jobs ----

		[Fact]
		public void BuildingsFinishOverTimeAndUpgradesTakeTheNextMaster()
		{
			PlayerData player = NewPlayer();
			var habitat = new HabitatData { no = 1, masterId = 1, posX = 0, posZ = 0, expandVer = 7, status = 1, buildBeginDateTime = Clock.AddSeconds(-58) };
			DApiReceiverData.habitatDataLists.Add(habitat);
			Town();
			Habitat building = Built<Habitat>(GameObjectList.habitats);

			EngineLoop.RunSeconds(1);
			Assert.False(building.goExpObject.activeSelf);
			EngineLoop.RunSeconds(2);
			Assert.True(building.goExpObject.activeSelf);
			building.SendMessage("CallbackExpAlertCollision");
			Assert.Equal(2, habitat.status);
			Assert.Equal(10, player.totalExp);
		}
	}
}
