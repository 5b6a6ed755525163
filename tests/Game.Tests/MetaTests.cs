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
			Fill(((Tutorial)Get(gui, "endTutorial")).gameObject.AddComponent<TutorialFinish>());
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

		/// The settings screen ("SettingUI" prefab): its camera anchors, text view and status bar.
		static MainSettingUI Settings()
		{
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			var go = new GameObject("SettingUI");
			go.SetActive(false);
			go.AddComponent<UIRoot>();
			var cam = new GameObject("Camera");
			cam.transform.parent = go.transform;
			new GameObject("AnchorLeftTop").AddComponent<UIAnchor>().transform.parent = cam.transform;
			new GameObject("StatusBg").transform.parent = cam.transform;
			MainSettingUI ui = Fill(go.AddComponent<MainSettingUI>());
			var text = (TextScrollView)Get(ui, "_textScrollView");
			text.gameObject.AddComponent<UIPanel>();
			Fill(text);
			TermsPage(text);
			ui.tab.tabToggle = new[] { ui.tab.gameObject.AddComponent<UIToggle>(), ui.tab.gameObject.AddComponent<UIToggle>(), ui.tab.gameObject.AddComponent<UIToggle>() };
			ui.tab.tab1Widget = new UIWidget[] { ui.tab.gameObject.AddComponent<UISprite>() };
			ui.tab.tab2Widget = new UIWidget[] { ui.tab.gameObject.AddComponent<UISprite>() };
			ui.tab.tab3Widget = new UIWidget[] { ui.tab.gameObject.AddComponent<UISprite>() };
			go.SetActive(true);
			ui.Init(new GameObject("MainGUICamera"), SettingCategoryTab.TAB.Setting);
			EngineLoop.RunFrames(2);
			return ui;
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

		/// The terms page (Resources/Files) with the privacy link in it, and the labels it is
		/// laid out with.
		static void TermsPage(Component dialog)
		{
			File.WriteAllText(Path.Combine(Resources.Root, "Files", "TermsOfContractENAndroid.txt"), "Terms of use&ExecMethod&Last words");
			File.WriteAllText(Path.Combine(Resources.Root, "Files", "PrivacyPolicyEN.txt"), "Privacy&Policy");
			((GameObject)Get(dialog, "_labelPrefab")).AddComponent<UILabel>();
			var link = Get(dialog, "_labelButtonPrefab") as GameObject;
			if (link != null) { link.AddComponent<UILabel>(); link.AddComponent<ButtonBase>(); }
		}

		[Fact]
		public void NewGameTakesTheNameAndTermsThenCreatesAndSavesThePlayer()
		{
			NewDevice(true);
			Boot();
			var textDialog = (GameObject)Resources.Load(TextDialog.PB_PATH);
			TermsPage(textDialog.GetComponent<TextDialog>());
			Assert.True(EngineLoop.RunUntil(() => TipsGUI.GetTipsGUI() && TipsGUI.GetTipsGUI().newGame.activeInHierarchy, 1000));
			var regist = TipsGUI.GetTipsGUI().newGame.GetComponent<NewGameRegist>();
			Assert.Equal(NewGameRegist.Phase.WELCOME, regist.phase);

			for (int i = 0; i < 4; i++) Press(regist, "NextBtn", 1);
			Assert.Equal(NewGameRegist.Phase.NAME_EDIT, regist.phase);
			Type("Rex");
			Assert.Equal(NewGameRegist.Phase.NAME_CONFIRM, regist.phase);
			Assert.Equal("Rex", PlayerPrefs.GetString(AccountManager.PLAYER_NAME_KEY));
			Press(regist, "YES", 1);
			Press(regist, "NextBtn");
			var terms = UnityEngine.Object.FindObjectOfType<TextDialog>();
			Assert.Equal(3, ((UITable)Get(terms, "_table")).transform.childCount);
			Press(terms, "Accept");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<TextDialog>());
			Press(terms, "CheckContainer", 1);
			Press(terms, "Accept");
			Assert.Equal(NewGameRegist.Phase.NAME_EDIT_END, regist.phase);
			Press(regist, "NextBtn", 1);

			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Tips") == null && GameObject.Find("GameRoot") != null, 3000));
			int uid = AccountManager.GetStoragePlayerId();
			GameServer.Player rex = ServerPlayer(uid);
			Assert.Equal("Rex", rex.NickName);
			Assert.Equal(rex.Token, AccountManager.GetAuthenticationToken());
			Assert.Equal(rex.ContinueId, AccountManager.GetAuthenticationContinueId());
			// The terms were agreed before the account existed: they are registered for the new uid.
			Assert.True(EngineLoop.RunUntil(() => ServerPlayer(uid).Contract == 1, 300));
			Assert.True(EngineLoop.RunUntil(() => ServerPlayer(uid).StatusInfo != null, 300));
			Assert.Equal("Rex", (string)rex.StatusInfo["playerName"]);
			Assert.NotNull(rex.Data["mapNestData"]);
			Assert.True(TutorialController.InTutorialNow());
			Assert.Equal((int)TutorialController.TutorialEvent.EVENT_GOALS, TutorialController.GetCurrentTutorialEvent());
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

		[Fact]
		public void PausingSavesAndLogsOutAndTheLogoutDialogLogsOutForGood()
		{
			NewDevice();
			GameServer.Player rex = LoggedIn("Rex");
			TutorialController.Init(28);
			StageDirectorWithServer.makeMapObjectLoadEnd = true;
			DApiReceiverData.playerData.statusInfo.coins = 77;

			EngineLoop.Pause(true);
			Assert.True(EngineLoop.RunUntil(() => Server.LastReceived("logout") != null, 300));
			Assert.Equal(77, (int)ServerPlayer(rex.Uid).StatusInfo["statusInfo"]["coins"]);
			Assert.Equal(rex.Uid, Server.LastReceived("logout").Int(0));
			EngineLoop.Pause(false);
			EngineLoop.RunFrames(30);

			// Settings > Logout > OK: the server is told, then the app closes.
			MainSettingUI settings = Settings();
			Prefab<LogoutDialog>(LogoutDialog.PREFAB_PATH);
			Press(settings, "LogoutBtn");
			Press(UnityEngine.Object.FindObjectOfType<LogoutDialog>(), "OKButton");
			Assert.False(AccountManager.already);
			Assert.Equal(2, Server.Received.Count(r => r.Route == "logout" && r.Int(0) == rex.Uid));
			Press(UnityEngine.Object.FindObjectOfType<AlertBt1Dialog>(), "OKButton");
			Assert.True(EngineLoop.QuitRequested);
		}

		[Fact]
		public void OptionButtonSwitchesTheSettingTheSavedFlagAndTheNotification()
		{
			NewDevice();
			MainSettingUI settings = Settings();
			var button = new GameObject("Eggs");
			button.SetActive(false);
			button.transform.parent = settings.transform;
			button.AddComponent<UISprite>();
			button.AddComponent<OptionButton>()._root = settings.gameObject;
			button.SetActive(true);
			EngineLoop.RunFrames(2);
			DateTime hatch = new DateTime(2030, 1, 1);

			button.SendMessage("OnClick");
			Assert.False(Option.GetOption(Option.OPTION_TYPE.EGGS_NOTIFICATION_ENABLED));
			Assert.Equal(0, DApiReceiverData.playerData.playerNotification.eggs);
			Assert.Equal("Btn_Cmm_Slice_Gray2", button.GetComponent<UISprite>().spriteName);
			NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.EGG, 60, hatch);
			Assert.Equal(0, PlayerPrefs.GetInt("NotifiCationKey;" + hatch, 0));

			button.SendMessage("OnClick");
			Assert.Equal(1, DApiReceiverData.playerData.playerNotification.eggs);
			NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.EGG, 60, hatch);
			Assert.NotEqual(0, PlayerPrefs.GetInt("NotifiCationKey;" + hatch, 0));
			NotificationSetting.CancelLocalNotification(hatch);
			Assert.Equal(0, PlayerPrefs.GetInt("NotifiCationKey;" + hatch, 0));
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void TutorialStepsAdvanceAndTheLastTapEndsIt()
		{
			NewDevice();
			LoggedIn("Rex");
			TutorialController.Init(0);
			Assert.True(TutorialController.InTutorialNow());
			TutorialController.tutorialCount = 3;
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS);
			Assert.Equal(0, TutorialController.tutorialCount);
			Assert.Equal(1, DApiReceiverData.playerData.tutorialClearId);
			Assert.True(TutorialController.InTutorialNow());

			// The finish message is tapped away: the tutorial ends and its end is recorded.
			MainGUI gui = MainScreen();
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH_MSG);
			gui.SendMessage("OnTapTutorial");
			Assert.Equal(28, TutorialController.GetCurrentTutorialEvent());
			Assert.False(TutorialController.InTutorialNow());
			Assert.Equal(1, DApiReceiverData.playerData.tutorialEnd);
			// Loading a player past the tutorial does not start it again.
			TutorialController.Init();
			Assert.False(TutorialController.InTutorialNow());
		}

		[Fact]
		public void SettingsShowTheTermsAndPrivacyPagesAndTheHelpPage()
		{
			NewDevice();
			MainSettingUI settings = Settings();
			var text = (TextScrollView)Get(settings, "_textScrollView");
			var table = (UITable)Get(text, "_table");

			Press(settings, "TermsBtn", 2);
			Assert.Equal(new[] { "Terms of use", "Last words" }, table.GetComponentsInChildren<UILabel>().Select(l => l.text).Where(t => !t.StartsWith("Contract")).ToArray());
			Assert.True(((GameObject)Get(text, "_backButton")).activeSelf);
			Press(settings, "PrivacyTextButton", 2);
			Assert.Equal(new[] { "Privacy", "Policy" }, table.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray());
			Press(settings, "Back", 2);
			Assert.False(((GameObject)Get(settings, "_textScrollViewContainer")).activeSelf);

			Press(settings, "HowToBtn", 2);
			Assert.NotNull(settings.GetComponentInChildren<WebViewObject>());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
