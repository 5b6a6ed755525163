using System;
using System.Linq;
using System.Reflection;
using DinosaurLib;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// What the inspector, the prefabs and the start would hold, where more than one part's tests
	/// build the same objects.
	/// </summary>
	public static class Fixtures
	{
		/// Fills each empty GameObject/Component field a prefab would wire (public or
		/// [SerializeField]) with a child of its own holding it; an array of objects gets an empty
		/// array. Set first the fields that point elsewhere in the prefab.
		public static T Wire<T>(T c) where T : Component
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.GetValue(c) as UnityEngine.Object) continue;
					if (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						continue;
					}
					if (f.FieldType != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)) continue;
					var child = new GameObject(f.Name);
					child.transform.parent = c.transform;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, child);
					else if (f.FieldType == typeof(Transform)) f.SetValue(c, child.transform);
					else f.SetValue(c, child.AddComponent(f.FieldType));
				}
			}
			return c;
		}

		/// MainGUI's count labels as its prefab holds them: each in a frame inside its badge (which
		/// has an animator). The screen shows and hides a badge through label.transform.parent(.parent),
		/// so a label wired straight under MainGUI would hide the whole screen.
		public static void MainGuiBadges(MainGUI main)
		{
			foreach (FieldInfo f in typeof(MainGUI).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(UILabel)))
			{
				var badge = new GameObject(f.Name + "Badge");
				badge.transform.parent = main.transform;
				badge.AddComponent<Animator>();
				var frame = new GameObject("Frame");
				frame.transform.parent = badge.transform;
				var label = new GameObject(f.Name);
				label.transform.parent = frame.transform;
				f.SetValue(main, label.AddComponent<UILabel>());
			}
		}

		/// The object at path under root, made with its parents when it isn't there.
		public static GameObject Node(GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string name in path.Split('/'))
			{
				Transform next = t.Find(name);
				if (next == null)
				{
					next = new GameObject(name).transform;
					next.parent = t;
				}
				t = next;
			}
			return t.gameObject;
		}

		/// The component T of the object at path under root, added when it isn't there.
		public static T Node<T>(GameObject root, string path) where T : Component
		{
			GameObject go = Node(root, path);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// A prefab: built inactive, so that nothing in it wakes, then kept at path.
		public static T Prefab<T>(string path) where T : Component
		{
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.SetActive(false);
			T c = go.AddComponent<T>();
			Resources.Register(path, go);
			return c;
		}

		/// The main screen's prefab that TipsGUI.MakeMap puts under GameRoot ("MainGUICamera"): the
		/// UI root and camera, over MainGUI with its inspector fields and the tutorial window.
		public static MainGUI MainScreenPrefab()
		{
			Camera camera = Prefab<Camera>("Prefab/MainPage/MainGUICamera");
			camera.gameObject.AddComponent<UIRoot>();
			var gui = new GameObject("MainGUI");
			gui.transform.parent = camera.transform;
			new GameObject("topLeftAnchor").transform.parent = gui.transform;
			var main = gui.AddComponent<MainGUI>();
			MainGuiBadges(main);
			Wire(main);
			main._tutorialWindow.AddComponent<Tutorial>();
			return main;
		}

		/// The loading screen's prefabs (Tips and its background), which build a town anew.
		public static TipsGUI TipsPrefab()
		{
			TipsGUI tips = Prefab<TipsGUI>(TipsGUI.TIPS_PATH);
			tips.gameObject.AddComponent<UIRoot>();
			Wire(tips);
			Wire(tips.newGame.AddComponent<NewGameRegist>());
			Wire(Prefab<TipsBg>("Prefab/MainPage/TipsBg"));
			return tips;
		}

		/// The objects of the "GameObjects" prefab that GameStartUp keeps and the pages reach: the
		/// loading cover (its camera and collider) and the account manager, which saves.
		public static GameObject Resident()
		{
			var objects = new GameObject("GameObjects");
			var loading = new GameObject("NowLoading");
			loading.transform.parent = objects.transform;
			new GameObject("Camera").AddComponent<Camera>().transform.parent = loading.transform;
			new GameObject("Collider").AddComponent<BoxCollider>().transform.parent = loading.transform;
			Wire(loading.AddComponent<NowLoading>());
			new GameObject("AccountManager").AddComponent<AccountManager>().transform.parent = objects.transform;
			new GameObject("TapjoyPlacementManager").AddComponent<TapjoyPlacementManager>().transform.parent = objects.transform;
			EngineLoop.RunFrames(1);
			return objects;
		}

		/// A player of the server whose account this device holds, with the loaded player data
		/// theirs and their town's lists, as TipsGUI leaves them: every town holds its nest and lab.
		public static GameServer.Player LoggedIn(string name)
		{
			GameServer.Player p = TestServer.Server.CreatePlayer(name);
			AccountManager.SetStoragePlayerId(p.Uid);
			AccountManager.SetAuthenticationToken(p.Token);
			DApiReceiverData.playerData.playerNo = p.Uid;
			DApiReceiverData.playerData.playerName = name;
			TipsGUI.transactionDataLoad = false;
			TipsGUI.init = true;
			AccountManager.already = true;
			DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[0];
			DApiReceiverData.leagueData = new LeagueData();
			DApiReceiverData.MapObjectInit();
			DApiReceiverData.nestDataLists.Add(new NestData { no = 1, masterId = 1, status = 2, dinosaurDatas = new System.Collections.Generic.List<NestItem>() });
			DApiReceiverData.labDataLists.Add(new LabData { no = 1, masterId = 1, status = 2 });
			return p;
		}
	}
}
