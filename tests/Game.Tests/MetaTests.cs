using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DinosaurLib;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Jobs of the meta part: login and a new game from the Tips screen, moving to another device,
	/// logout, the daily bonus, goals, tickets, settings, the tutorial and the terms pages.
	/// </summary>
	public class MetaTests
	{
		static GameServer.Server Server { get { return TestServer.Server; } }

		// ---- what the scene, the inspector and the prefabs would hold ----

		/// Gives each empty GameObject or Component field that the inspector would wire an object
		/// of its own, by field name, two levels down (a badge label sits in its badge, in its
		/// button).
		static T Fill<T>(T c) where T : Component
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField));
					if (!shown || f.GetValue(c) as UnityEngine.Object != null) continue;
					Type type = f.FieldType;
					if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) continue;
					var child = new GameObject(f.Name);
					var frame = new GameObject(f.Name + "Frame");
					frame.transform.parent = new GameObject(f.Name + "Button").transform;
					frame.transform.parent.parent = c.transform;
					child.transform.parent = frame.transform;
					child.AddComponent<BoxCollider>();
					f.SetValue(c, type == typeof(GameObject) ? (object)child : type == typeof(Transform) ? child.transform : child.AddComponent(type));
				}
			return c;
		}

		/// A UI object as its prefab holds it: anchor and panel, the script with its fields wired,
		/// a collider and a button on each GameObject field (the buttons the script enables).
		static T Ui<T>(string name, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.parent = parent;
			go.AddComponent<UIAnchor>();
			go.AddComponent<UIPanel>();
			T c = Fill(go.AddComponent<T>());
			go.SetActive(true);
			return c;
		}

		static void Prefab<T>(string path) where T : Component
		{
			var go = new GameObject(Path.GetFileName(path));
			go.SetActive(false);
			go.AddComponent<UIAnchor>();
			go.AddComponent<UIPanel>();
			Fill(go.AddComponent<T>());
			Resources.Register(path, go);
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

		static void Press(Component ui, string button, int frames = 30)
		{
			ui.SendMessage("ButtonMessageReceiver", button);
			EngineLoop.RunFrames(frames);
		}

		/// Types into the keyboard that the last Open brought up, then closes it.
		static void Type(string text)
		{
			var keyboard = UnityEngine.Object.FindObjectsOfType<IosKeyBoardController>().Last(k => k.active);
			var device = (TouchScreenKeyboard)Get(keyboard, "keyboard");
			device.text = text;
			EngineLoop.RunFrames(2);
			IosKeyBoardController.CloseKeyBoard();
			EngineLoop.RunFrames(1);
		}

		/// A fresh device: no saved prefs, no dialogs, the statics of the last run cleared, and the
		/// objects of the "GameObjects" prefab (loading cover, clock, sound, account manager), loaded
		/// here or, on boot, by GameStartUp.
		static void NewDevice(bool boot = false)
		{
			EngineLoop.Reset();
			PlayerPrefs.DeleteAll();
			Dialog.SetBusy(false);
			Dialog.dialogCountReset();
			ActionManager.Finish();
			AndroidJavaObject.Answers["GetPackageName"] = "1.0.0";
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			TipsGUI.init = false;
			TipsGUI.dbError = false;
			TipsGUI.apiVersion = null;
			AccountManager.already = false;
			StageDirectorWithServer.makeMapObjectLoadEnd = false;
			var p = new PlayerData();
			p.init();
			p.hatchGoal = new int[0];
			p.breedingSpeedUpGoal = new int[0];
			p.expansionInfo = new ExpansionInfo { no = 1, status = 2 };
			DApiReceiverData.playerData = p;
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100 },
				new MasterPlayerLvUpTotalExp { level = 3, nesExp = 300 } };
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[0];
			DApiReceiverData.leagueData = new LeagueData();
			DApiReceiverData.masterPlayerLevelLimitLists = new[] {
				new MasterPlayerLevelLimit { energyLimit = 10 }, new MasterPlayerLevelLimit { energyLimit = 12 }, new MasterPlayerLevelLimit { energyLimit = 14 } };

			Prefab<IosKeyBoardController>("Prefab/Item/IosKeyBoard");
			Prefab<AlertBt1Dialog>(AlertBt1Dialog.PB_PATH);
			// The motion tables the master data is read with (Resources/Files): none filled.
			Directory.CreateDirectory(Path.Combine(Resources.Root, "Files"));
			foreach (string table in new[] { DinoStorageDataAccess.MOTION_DINOSAUR_FILE_PATH, DinoStorageDataAccess.MOTION_NORMAL_ATTACK_DINOSAUR_FILE_PATH,
				DinoStorageDataAccess.MOTION_SKILL_ATTACK_DINOSAUR_FILE_PATH, DinoStorageDataAccess.NORMAL_ATTACK_EFFECT_FILE_PATH,
				DinoStorageDataAccess.SKILL_ATTACK_EFFECT_FILE_PATH, DinoStorageDataAccess.NORMAL_ATTACK_SE })
				if (!File.Exists(Path.Combine(Resources.Root, table + ".txt"))) File.WriteAllText(Path.Combine(Resources.Root, table + ".txt"), "");

			// The "GameObjects" prefab that GameStartUp loads.
			var objects = new GameObject("GameObjects");
			var loading = new GameObject("NowLoading");
			loading.transform.parent = objects.transform;
			new GameObject("Camera").AddComponent<Camera>().transform.parent = loading.transform;
			new GameObject("Collider").AddComponent<BoxCollider>().transform.parent = loading.transform;
			Fill(loading.AddComponent<NowLoading>());
			new GameObject("DinoDateTimeReceiver").AddComponent<DinoDateTime>().transform.parent = objects.transform;
			new GameObject("BGMObject").AddComponent<AudioSource>().transform.parent = objects.transform;
			new GameObject("SEObject").AddComponent<AudioSource>().transform.parent = objects.transform;
			new GameObject("AccountManager").AddComponent<AccountManager>().transform.parent = objects.transform;
			new GameObject("NetworkChecker").AddComponent<NetworkChecker>().transform.parent = objects.transform;
			new GameObject("TapjoyPlacementManager").AddComponent<TapjoyPlacementManager>().transform.parent = objects.transform;
			new GameObject("GiftManager").AddComponent<GiftManager>().transform.parent = objects.transform;
			Resources.Register("Prefab/GameStartUp/GameObjects", objects);
			if (!boot)
			{
				UnityEngine.Object.Instantiate(objects).name = "GameObjects";
				EngineLoop.RunUntil(() => DinoDateTime.getFlag, 300);
			}
		}

		/// The layer a dialog sits on: a UI camera object, as SetDialogPostion expects.
		static Transform UiCamera()
		{
			var go = new GameObject("Camera");
			go.AddComponent<Camera>();
			return go.transform;
		}

		static GameServer.Player ServerPlayer(int uid) { lock (Server.Store) return Server.Store.Player(uid); }

		/// A player of the server whose account this device holds, loaded as TipsGUI leaves it.
		static GameServer.Player LoggedIn(string name)
		{
			GameServer.Player p = Server.CreatePlayer(name);
			AccountManager.SetStoragePlayerId(p.Uid);
			AccountManager.SetAuthenticationToken(p.Token);
			DApiReceiverData.playerData.playerNo = p.Uid;
			DApiReceiverData.playerData.playerName = name;
			TipsGUI.transactionDataLoad = false;
			AccountManager.already = true;
			// Every town holds its nest and its lab.
			DApiReceiverData.MapObjectInit();
			DApiReceiverData.nestDataLists.Add(new NestData { no = 1, masterId = 1, status = 2, dinosaurDatas = new List<NestItem>() });
			DApiReceiverData.labDataLists.Add(new LabData { no = 1, masterId = 1, status = 2 });
			return p;
		}

		/// The main screen, as the "MainGUICamera" prefab holds it (registered as that prefab when
		/// asked).
		static MainGUI MainScreen(bool prefab = false)
		{
			var cam = new GameObject("MainGUICamera");
			cam.SetActive(!prefab);
			cam.AddComponent<UIRoot>();
			cam.AddComponent<Camera>();
			var go = new GameObject("MainGUI");
			go.SetActive(false);
			go.transform.parent = cam.transform;
			new GameObject("topLeftAnchor").transform.parent = go.transform;
			Prefab<NoneSelection>("Prefab/MainPage/Button/selectNon");
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			MainGUI gui = Fill(go.AddComponent<MainGUI>());
			Fill(((GameObject)Get(gui, "_tutorialWindow")).AddComponent<Tutorial>());
			((GameObject)Get(gui, "_battleBtnGroup")).AddComponent<TweenPosition>();
			go.SetActive(true);
			if (prefab) Resources.Register("Prefab/MainPage/MainGUICamera", cam);
			else EngineLoop.RunFrames(2);
			return gui;
		}

		/// The "Tips" prefab (TipsGUI, its new-game panel) and the prefabs that the start loads
		/// after it, then GameStartUp as the first scene holds it.
		static void Boot()
		{
			var tips = new GameObject("Tips");
			tips.SetActive(false);
			tips.AddComponent<UIRoot>();
			TipsGUI gui = Fill(tips.AddComponent<TipsGUI>());
			Fill(gui.newGame.AddComponent<NewGameRegist>());
			Resources.Register(TipsGUI.TIPS_PATH, tips);
			Prefab<TipsBg>("Prefab/MainPage/TipsBg");
			Prefab<TextDialog>(TextDialog.PB_PATH);
			MainScreen(true);
			new GameObject("GameStartUp").AddComponent<GameStartUp>();
		}

		// ---- jobs ----

		[Fact]
		public void LoginChecksTheVersionLoadsThePlayerAndBuildsTheTown()
		{
			NewDevice(true);
			GameServer.Player rex = Server.CreatePlayer("Rex");
			// What the player saved last time, as the game packs it.
			var saved = new PlayerData();
			saved.init();
			saved.playerNo = rex.Uid;
			saved.playerName = "Rex";
			saved.totalExp = 150;
			saved.tutorialClearId = 28;
			saved.statusInfo.coins = 1234;
			saved.expansionInfo = new ExpansionInfo { no = 1, status = 2 };
			saved.dinosaurCollections = new int[Server.Seed["master"]["masterDinosaurInfo"].AsArray().Count];
			lock (Server.Store)
			{
				rex.Contract = 1;
				rex.Data["statusInfo"] = System.Text.Json.Nodes.JsonNode.Parse(LitJson.JsonMapper.ToJson(saved));
			}
			AccountManager.SetStoragePlayerId(rex.Uid);
			AccountManager.SetAuthenticationToken(rex.Token);
			Boot();

			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Tips") == null && GameObject.Find("GameRoot") != null, 3000));
			Assert.Equal("Rex", DApiReceiverData.playerData.playerName);
			Assert.Equal(1234, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal(2, CalcPlayerLv.CalcLv());
			Assert.Equal(1, AccountManager.GetStorageLaunchNum());
			Assert.NotNull(GameObject.Find("GameRoot/StageDirector").GetComponent<StageDirectorWithServer>());
			Assert.NotNull(GameObject.Find("GameRoot/MainGUICamera"));
			Assert.False(TutorialController.InTutorialNow());
		}

		/// A dialog whose buttons the script enables and colours: each gets a collider and a
		/// ButtonBase, as in the prefab.
		static T DeviceChangeDialog<T>(Transform cam, params string[] buttons) where T : Dialog
		{
			var dialog = Ui<T>(typeof(T).Name, cam);
			foreach (string b in buttons)
			{
				var go = (GameObject)Get(dialog, b);
				go.AddComponent<BoxCollider>();
				go.AddComponent<ButtonBase>();
			}
			return dialog;
		}

		[Fact]
		public void DeviceChangeShowsTheCodeMovesTheAccountAndRefusesAWrongPassword()
		{
			NewDevice();
			GameServer.Player rex = Server.CreatePlayer("Rex");
			string oldToken = rex.Token;
			AccountManager.SetStoragePlayerId(rex.Uid);
			AccountManager.SetAuthenticationToken(rex.Token);
			AccountManager.SetAuthenticationContinueId(rex.ContinueId);
			AccountManager.SetAuthenticationContinuePW(rex.ContinuePass);

			// Settings of the old device: the code and password are shown, and a new password set.
			Transform cam = UiCamera();
			var issue = DeviceChangeDialog<DeviceChangeIssueDialog>(cam, "updateButton");
			issue.Initalize(cam.gameObject, Ui<DeviceChangeLayer>("DeviceChangeLayer", cam), Dialog.Page_Kind.SETTING);
			EngineLoop.RunFrames(2);
			Assert.Equal(rex.ContinueId, ((UILabel)Get(issue, "idLabel")).text);
			Press(issue, "InputFrame");
			Type("newpass12");
			Press(issue, "UpdateButton");
			Assert.Equal("newpass12", ServerPlayer(rex.Uid).ContinuePass);
			Assert.Equal("newpass12", AccountManager.GetAuthenticationContinuePW());
			Press(issue, "OKButton");

			// The new device, from the Tips screen: a wrong password is refused.
			NewDevice();
			cam = UiCamera();
			var input = DeviceChangeDialog<DeviceChangeInputDialog>(cam, "inputOkButton");
			input.Initalize(cam.gameObject, Ui<DeviceChangeLayer>("DeviceChangeLayer", cam), Dialog.Page_Kind.TIPS);
			EngineLoop.RunFrames(2);
			Press(input, "IDInputFrame");
			Type(rex.ContinueId);
			Press(input, "PassInputFrame");
			Type("wrongpass");
			Press(input, "InputOKButton");
			Assert.True(((GameObject)Get(input, "inputWindow")).activeSelf);
			Assert.Equal("", ((UILabel)Get(input, "passwordLabel")).text);
			Assert.Equal(0, AccountManager.GetStoragePlayerId());

			// The right one shows the account, and OK moves it here with a new token.
			Press(input, "IDInputFrame");
			Type(rex.ContinueId);
			Press(input, "PassInputFrame");
			Type("newpass12");
			Press(input, "InputOKButton");
			Assert.True(((GameObject)Get(input, "confirmWindow")).activeSelf);
			Assert.Equal("Rex", ((UILabel)Get(input, "userNameViewLabel")).text);
			Press(input, "ConfirmOKButton");
			Assert.True(((GameObject)Get(input, "resultWindow")).activeSelf);
			Assert.Equal(rex.Uid, AccountManager.GetStoragePlayerId());
			Assert.Equal(ServerPlayer(rex.Uid).Token, AccountManager.GetAuthenticationToken());
			Assert.NotEqual(oldToken, AccountManager.GetAuthenticationToken());
			Assert.Equal("newpass12", AccountManager.GetAuthenticationContinuePW());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void ClaimingTheDailyBonusAddsTodaysRewardCountsTheDayAndSaves()
		{
			NewDevice();
			GameServer.Player rex = LoggedIn("Rex");
			DApiReceiverData.masterDailyBonusInfo = new DailyBonusInfo
			{
				id = 3, beginDatetime = new DateTime(2000, 1, 1), endDatetime = new DateTime(2099, 12, 31),
				infoDetails = new[] {
					new DailyBonusInfoDetail { attribute = 1, count = 100 }, new DailyBonusInfoDetail { attribute = 2, count = 4 },
					new DailyBonusInfoDetail { attribute = 3, count = 50 } },
			};
			// Yesterday the first day's coins were taken.
			DateTime now = DinoDateTime.GetDinosaurPstTime();
			DApiReceiverData.playerData.dailyBonusData = new DailyBonusData { bonusId = 3, count = 1, receiveDateTime = now.AddDays(-1) };
			DApiReceiverData.playerData.statusInfo.jewels = 10;
			Prefab<DailyBonusDialog>(DailyBonusDialog.PB_PATH);
			Prefab<DailyBonusCard>(DailyBonusCard.PB_PATH);
			Prefab<DailyBonusRewardDialog>("Prefab/Dialog/DailyBonusRewardDialog");
			MainGUI gui = MainScreen();

			gui.SetDailyBonusDialog();
			EngineLoop.RunFrames(30);
			var dialog = UnityEngine.Object.FindObjectOfType<DailyBonusDialog>();
			Assert.Equal(3, ((UIGrid)Get(dialog, "_bonusGrid")).transform.childCount);
			Press(dialog, "ClaimBtn");
			Press(dialog, "ClaimBtn");

			Assert.Equal(14, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal(2, DApiReceiverData.playerData.dailyBonusData.count);
			Assert.True(DApiReceiverData.playerData.dailyBonusData.receiveDateTime >= now);
			Press(UnityEngine.Object.FindObjectOfType<DailyBonusRewardDialog>(), "OKButton");
			EngineLoop.RunUntil(() => ServerPlayer(rex.Uid).StatusInfo != null, 300);
			Assert.Equal(2, (int)ServerPlayer(rex.Uid).StatusInfo["dailyBonusData"]["count"]);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DailyBonusDialog>());
		}
	}
}
