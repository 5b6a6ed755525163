/*
 * Builds, from plain GameObjects and reflection, the scene objects, inspector fields and
 * registered prefabs that the meta screens expect, then drives each screen by sending it button
 * messages and running engine frames. It checks the results in the static player data, in the
 * account values that AccountManager keeps on the device, and in the shared test server's store.
 * Each test starts with NewDevice, which resets the engine loop, prefs and statics. It then adds
 * only what its job needs, through LoggedIn, MainScreen, Settings, Boot or Ui, and registers any
 * prefab before the code that loads it wakes. Reads and writes of a server player lock
 * Server.Store. Type only works after a Press that brought up a keyboard.
 */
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
		/// <summary>
		/// All tests use the one TestServer.Server, so a test compares counts of received requests
		/// against a snapshot or filters them by uid rather than assuming an empty log.
		/// </summary>
		static GameServer.Server Server { get { return TestServer.Server; } }

		// ---- what the scene, the inspector and the prefabs would hold ----

		/// Gives each empty GameObject or Component field that the inspector would wire an object
		/// of its own, by field name, two levels down (a badge label sits in its badge, in its
		/// button), with a collider to be tapped.
		static T Fill<T>(T c) where T : Component
		{
			// Walks from the concrete type up to, but not including, MonoBehaviour, so T must
			// derive from MonoBehaviour; DeclaredOnly lists each declared field once, and the walk
			// also reaches private fields of base classes.
			for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Public or [SerializeField] are the fields Unity's inspector serializes, the
					// ones a prefab would have wired.
					bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField));
					// The cast gives the comparison the static type UnityEngine.Object, so Unity's
					// own null check applies; fields already set, by an earlier Fill or by hand,
					// are left alone, so filling a component twice adds nothing new.
					if (!shown || f.GetValue(c) as UnityEngine.Object != null) continue;
					Type type = f.FieldType;
					// Only GameObject and concrete Component types get an object; arrays, plain
					// data and abstract component types are left as they are.
					if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) continue;
					// Builds c / {name}Button / {name}Frame / {name}, so code that climbs from a
					// field's object through its parent to the grandparent reaches the button and
					// never c itself; for a field "_claimBtn" the object sits at
					// _claimBtnButton/_claimBtnFrame/_claimBtn.
					var child = new GameObject(f.Name);
					var frame = new GameObject(f.Name + "Frame");
					frame.transform.parent = new GameObject(f.Name + "Button").transform;
					// The frame's parent is already the new button object, so this hangs the
					// button under c.
					frame.transform.parent.parent = c.transform;
					child.transform.parent = frame.transform;
					// Every wired object gets a collider, which tests read through
					// GetComponent<Collider>().enabled to see whether a button is enabled.
					child.AddComponent<BoxCollider>();
					// A Transform field takes the child's own transform, since every GameObject
					// already has one; any other component type is added to the child.
					f.SetValue(c, type == typeof(GameObject) ? (object)child : type == typeof(Transform) ? child.transform : child.AddComponent(type));
				}
			return c;
		}

		/// A UI object as its prefab holds it: anchor and panel, and the script with its fields
		/// wired.
		static T Ui<T>(string name, Transform parent = null) where T : Component
		{
			// Built inactive so that Awake and OnEnable of the added scripts wait until Fill has
			// wired their fields; the SetActive(true) below then wakes it with everything in
			// place.
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.parent = parent;
			go.AddComponent<UIAnchor>();
			go.AddComponent<UIPanel>();
			T c = Fill(go.AddComponent<T>());
			go.SetActive(true);
			return c;
		}

		/// <summary>
		/// Like Ui, but left inactive and registered under path, so that Resources.Load returns it;
		/// the object takes the last path segment as its name, e.g. "Prefab/Item/IosKeyBoard" gives
		/// "IosKeyBoard".
		/// </summary>
		static void Prefab<T>(string path) where T : Component
		{
			var go = new GameObject(Path.GetFileName(path));
			go.SetActive(false);
			go.AddComponent<UIAnchor>();
			go.AddComponent<UIPanel>();
			Fill(go.AddComponent<T>());
			Resources.Register(path, go);
		}

		/// <summary>
		/// Looks only at non-public instance fields declared on the object's own type; a public
		/// field or one declared on a base class gives null here and SetValue then throws.
		/// </summary>
		static void Set(object o, string field, object value)
		{
			o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
		}

		/// <summary>
		/// Unlike Set, searches the whole base chain and public fields too; throws
		/// MissingFieldException with the field name when no type in the chain declares it.
		/// </summary>
		static object Get(object o, string field)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(o);
			}
			throw new MissingFieldException(field);
		}

		/// <summary>
		/// The screens route button taps through a "ButtonMessageReceiver" method taking the
		/// button's name; the frames that follow (30 unless given) let coroutines, tweens and
		/// server replies finish before the test checks anything.
		/// </summary>
		static void Press(Component ui, string button, int frames = 30)
		{
			ui.SendMessage("ButtonMessageReceiver", button);
			EngineLoop.RunFrames(frames);
		}

		/// Types into the keyboard that the last Open brought up, then closes it.
		static void Type(string text)
		{
			// Takes the last active controller found, the one the latest Press opened; with none
			// active, Last throws InvalidOperationException.
			var keyboard = UnityEngine.Object.FindObjectsOfType<IosKeyBoardController>().Last(k => k.active);
			// The controller's private TouchScreenKeyboard is the device keyboard; setting its
			// text stands for what the user typed.
			var device = (TouchScreenKeyboard)Get(keyboard, "keyboard");
			device.text = text;
			// Two frames let the controller read the text before the close; the one frame after it
			// lets the screen act on the result, e.g. NewGameRegist moving from NAME_EDIT to
			// NAME_CONFIRM.
			EngineLoop.RunFrames(2);
			IosKeyBoardController.CloseKeyBoard();
			EngineLoop.RunFrames(1);
		}

		/// A fresh device: no saved prefs, no dialogs, the statics of the last run cleared, and the
		/// objects that stay from the start (loading cover, clock, sound, account manager).
		static void NewDevice()
		{
			// Static state survives from one test to the next in the same process, so every static
			// a screen reads is reset here before any object is built.
			EngineLoop.Reset();
			PlayerPrefs.DeleteAll();
			Dialog.SetBusy(false);
			Dialog.dialogCountReset();
			ActionManager.Finish();
			// The package version the start's version check reads; the forced-update test lowers
			// it to "0.9.9".
			AndroidJavaObject.Answers["GetPackageName"] = "1.0.0";
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			TipsGUI.init = false;
			TipsGUI.dbError = false;
			TipsGUI.apiVersion = null;
			AccountManager.already = false;
			StageDirectorWithServer.makeMapObjectLoadEnd = false;
			// No native alert waits for an answer.
			typeof(Prime31.EtceteraAndroidManager).GetField("alertButtonClickedEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			// A blank player with empty hatch and speed-up goal lists and expansion no 1 in status
			// 2; tests that need more set it on this object after NewDevice.
			var p = new PlayerData();
			p.init();
			p.hatchGoal = new int[0];
			p.breedingSpeedUpGoal = new int[0];
			p.expansionInfo = new ExpansionInfo { no = 1, status = 2 };
			DApiReceiverData.playerData = p;
			// The device starts past the tutorial; tests that exercise it call
			// TutorialController.Init again.
			TutorialController.Init((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
			// Level thresholds: level 2 from 100 exp, level 3 from 300; a saved totalExp of 150
			// therefore gives CalcLv() == 2.
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100 },
				new MasterPlayerLvUpTotalExp { level = 3, nesExp = 300 } };
			DApiReceiverData.dinosaurMasters = new MasterDinosaur[0];
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[0];
			DApiReceiverData.leagueData = new LeagueData();
			// Energy limits for levels 1, 2 and 3.
			DApiReceiverData.masterPlayerLevelLimitLists = new[] {
				new MasterPlayerLevelLimit { energyLimit = 10 }, new MasterPlayerLevelLimit { energyLimit = 12 }, new MasterPlayerLevelLimit { energyLimit = 14 } };

			// The keyboard and the one-button alert are prefabs that several screens instantiate,
			// so they are registered before any screen exists.
			Prefab<IosKeyBoardController>("Prefab/Item/IosKeyBoard");
			Prefab<AlertBt1Dialog>(AlertBt1Dialog.PB_PATH);
			// The "GameObjects" prefab's objects, and what else of it these pages reach: the server
			// clock, the sound sources, the network check and the gift check at login.
			GameObject objects = Fixtures.Resident();
			new GameObject("DinoDateTimeReceiver").AddComponent<DinoDateTime>().transform.parent = objects.transform;
			new GameObject("BGMObject").AddComponent<AudioSource>().transform.parent = objects.transform;
			new GameObject("SEObject").AddComponent<AudioSource>().transform.parent = objects.transform;
			new GameObject("NetworkChecker").AddComponent<NetworkChecker>().transform.parent = objects.transform;
			new GameObject("GiftManager").AddComponent<GiftManager>().transform.parent = objects.transform;
			// One frame wakes the resident objects; then up to 300 frames wait for
			// DinoDateTime.getFlag, so the server clock is known before tests read
			// GetDinosaurPstTime. The result is not checked: if the flag never comes the test goes
			// on.
			EngineLoop.RunFrames(1);
			EngineLoop.RunUntil(() => DinoDateTime.getFlag, 300);
		}

		/// The layer a dialog sits on: a UI camera object, as SetDialogPostion expects.
		static Transform UiCamera()
		{
			// A plain object with a Camera, used as the parent of dialogs.
			var go = new GameObject("Camera");
			go.AddComponent<Camera>();
			return go.transform;
		}

		/// <summary>
		/// Holds the same lock the tests use when they change a server player directly.
		/// </summary>
		static GameServer.Player ServerPlayer(int uid) { lock (Server.Store) return Server.Store.Player(uid); }

		/// A player of the server whose account this device holds, loaded as TipsGUI leaves it.
		static GameServer.Player LoggedIn(string name)
		{
			// Fixtures.LoggedIn stores the uid and token on the device and fills the player and
			// town lists; the object lists are then re-initialised and the nest and lab entries
			// added after that, in the same order as in Fixtures.LoggedIn.
			GameServer.Player p = Fixtures.LoggedIn(name);
			// Every town holds its nest and its lab, and the lists of its objects.
			GameObjectList.Init();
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
			// As a prefab the camera stays inactive so nothing under it wakes until the game
			// instantiates it; otherwise it is a live screen.
			cam.SetActive(!prefab);
			cam.AddComponent<UIRoot>();
			cam.AddComponent<Camera>();
			var go = new GameObject("MainGUI");
			// MainGUI is inactive while it is filled, so its Awake sees wired fields.
			go.SetActive(false);
			go.transform.parent = cam.transform;
			// The topLeftAnchor child is made by name before Fill, which adds only the objects
			// behind fields.
			new GameObject("topLeftAnchor").transform.parent = go.transform;
			// The prefabs that MainGUI loads itself: the empty-selection button and the status
			// panel.
			Prefab<NoneSelection>("Prefab/MainPage/Button/selectNon");
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			MainGUI gui = Fill(go.AddComponent<MainGUI>());
			// The tutorial window object gets a Tutorial, and Fill wires that Tutorial's own
			// fields, among them endTutorial.
			Fill(((GameObject)Get(gui, "_tutorialWindow")).AddComponent<Tutorial>());
			// endTutorial's object gets the tween and the TutorialFinish script, whose fields are
			// wired too.
			var end = ((Tutorial)Get(gui, "endTutorial")).gameObject;
			end.AddComponent<TweenScale>();
			Fill(end.AddComponent<TutorialFinish>());
			((GameObject)Get(gui, "_battleBtnGroup")).AddComponent<TweenPosition>();
			// With prefab set, MainGUI is active only in itself, because its inactive camera
			// parent keeps it asleep.
			go.SetActive(true);
			if (prefab) Resources.Register("Prefab/MainPage/MainGUICamera", cam);
			else EngineLoop.RunFrames(2);
			return gui;
		}

		/// The "Tips" prefab (TipsGUI, its new-game panel) and the prefabs that the start loads
		/// after it, then GameStartUp as the first scene holds it.
		static void Boot()
		{
			// The Tips object is built inactive and stays so when registered, so TipsGUI only
			// wakes where the start instantiates it.
			var tips = new GameObject("Tips");
			tips.SetActive(false);
			tips.AddComponent<UIRoot>();
			TipsGUI gui = Fill(tips.AddComponent<TipsGUI>());
			// newGame is filled as a GameObject by the Fill above, so it exists here to take the
			// new-game panel script.
			Fill(gui.newGame.AddComponent<NewGameRegist>());
			Resources.Register(TipsGUI.TIPS_PATH, tips);
			Prefab<TipsBg>("Prefab/MainPage/TipsBg");
			Prefab<TextDialog>(TextDialog.PB_PATH);
			// The main screen is registered as the "MainGUICamera" prefab that the flow after
			// login loads.
			MainScreen(true);
			// GameStartUp goes on an active object and wakes at once, so it must come after every
			// prefab it leads to is registered.
			new GameObject("GameStartUp").AddComponent<GameStartUp>();
		}

		/// A tab bar of three tabs: a toggle and a sprite each.
		static void Tabs(TabBase tab)
		{
			// Three toggles on the tab's own object; GetFields() without flags returns the public
			// fields, and each UIWidget[] among them gets a one-sprite array.
			tab.tabToggle = new[] { tab.gameObject.AddComponent<UIToggle>(), tab.gameObject.AddComponent<UIToggle>(), tab.gameObject.AddComponent<UIToggle>() };
			foreach (FieldInfo f in tab.GetType().GetFields().Where(f => f.FieldType == typeof(UIWidget[])))
				f.SetValue(tab, new UIWidget[] { tab.gameObject.AddComponent<UISprite>() });
		}

		/// The labels a terms page is laid out with: plain text, and the privacy link.
		static void TermsPage(Component dialog)
		{
			((GameObject)Get(dialog, "_labelPrefab")).AddComponent<UILabel>();
			// The link prefab carries ButtonBase as well as its label, since the link is tapped;
			// the test asserts show a terms page's labels as "Terms of Service" then
			// "ContractPrivacyPolicyLink".
			var link = (GameObject)Get(dialog, "_labelButtonPrefab");
			link.AddComponent<UILabel>();
			link.AddComponent<ButtonBase>();
		}

		/// The settings screen ("SettingUI" prefab): its camera anchors, text view and status bar.
		static MainSettingUI Settings()
		{
			// The settings screen shows the status panel, so its prefab is registered before the
			// screen wakes.
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			var go = new GameObject("SettingUI");
			go.SetActive(false);
			go.AddComponent<UIRoot>();
			var cam = new GameObject("Camera");
			cam.transform.parent = go.transform;
			// AnchorLeftTop and StatusBg are made by name under the camera, before Fill adds the
			// objects behind fields.
			new GameObject("AnchorLeftTop").AddComponent<UIAnchor>().transform.parent = cam.transform;
			new GameObject("StatusBg").transform.parent = cam.transform;
			MainSettingUI ui = Fill(go.AddComponent<MainSettingUI>());
			// Fill gave _textScrollView its own object; the text view needs a UIPanel, its fields
			// and its scroll bar's fields wired, and the terms labels before the screen wakes.
			var text = (TextScrollView)Get(ui, "_textScrollView");
			text.gameObject.AddComponent<UIPanel>();
			Fill(text);
			Fill((UIScrollBar)Get(text, "_scrollBar"));
			TermsPage(text);
			Tabs(ui.tab);
			go.SetActive(true);
			// Init gets a fresh "MainGUICamera" object and opens on the Setting tab; two frames
			// let it lay out.
			ui.Init(new GameObject("MainGUICamera"), SettingCategoryTab.TAB.Setting);
			EngineLoop.RunFrames(2);
			return ui;
		}

		// ---- jobs ----

		[Fact]
		public void LoginChecksTheVersionLoadsThePlayerAndBuildsTheTown()
		{
			NewDevice();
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
			// Sized to the server seed's master dinosaur count, one collection slot per dinosaur.
			saved.dinosaurCollections = new int[Server.Seed["master"]["masterDinosaurInfo"].AsArray().Count];
			lock (Server.Store)
			{
				// Contract 1 marks the terms as agreed; the saved data goes through LitJson, as
				// the game packs it, then into a System.Text.Json node in the server store.
				rex.Contract = 1;
				rex.Data["statusInfo"] = System.Text.Json.Nodes.JsonNode.Parse(LitJson.JsonMapper.ToJson(saved));
			}
			// Uid and token are on the device before Boot, so the start logs in instead of opening
			// the new-game panel.
			AccountManager.SetStoragePlayerId(rex.Uid);
			AccountManager.SetAuthenticationToken(rex.Token);
			Boot();

			// Done when the Tips object is gone and GameRoot exists, waiting up to 3000 frames.
			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Tips") == null && GameObject.Find("GameRoot") != null, 3000));
			Assert.Equal("Rex", DApiReceiverData.playerData.playerName);
			Assert.Equal(1234, DApiReceiverData.playerData.statusInfo.coins);
			// totalExp 150 lies between 100 (level 2) and 300 (level 3) in NewDevice's table.
			Assert.Equal(2, CalcPlayerLv.CalcLv());
			Assert.Equal(1, AccountManager.GetStorageLaunchNum());
			Assert.NotNull(GameObject.Find("GameRoot/StageDirector").GetComponent<StageDirectorWithServer>());
			Assert.NotNull(GameObject.Find("GameRoot/MainGUICamera"));
			Assert.False(TutorialController.InTutorialNow());
		}

		[Fact]
		public void NewGameTakesTheNameAndTermsThenCreatesAndSavesThePlayer()
		{
			NewDevice();
			Boot();
			// The registered TextDialog prefab gets its terms labels before the flow instantiates
			// it.
			var textDialog = (GameObject)Resources.Load(TextDialog.PB_PATH);
			TermsPage(textDialog.GetComponent<TextDialog>());
			Assert.True(EngineLoop.RunUntil(() => TipsGUI.GetTipsGUI() && TipsGUI.GetTipsGUI().newGame.activeInHierarchy, 1000));
			var regist = TipsGUI.GetTipsGUI().newGame.GetComponent<NewGameRegist>();
			Assert.Equal(NewGameRegist.Phase.WELCOME, regist.phase);

			// From WELCOME, four NextBtn presses of one frame each reach NAME_EDIT.
			for (int i = 0; i < 4; i++) Press(regist, "NextBtn", 1);
			Assert.Equal(NewGameRegist.Phase.NAME_EDIT, regist.phase);
			Type("Rex");
			Assert.Equal(NewGameRegist.Phase.NAME_CONFIRM, regist.phase);
			// Typing the name stores it in PlayerPrefs before the player exists on the server.
			Assert.Equal("Rex", PlayerPrefs.GetString(AccountManager.PLAYER_NAME_KEY));
			Press(regist, "YES", 1);
			Press(regist, "NextBtn");
			var terms = UnityEngine.Object.FindObjectOfType<TextDialog>();
			Assert.Equal(new[] { "Terms of Service", "ContractPrivacyPolicyLink" }, ((UITable)Get(terms, "_table")).GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray());
			// Accepting before CheckContainer is ticked leaves the terms dialog open; only after
			// the tick does Accept move on to NAME_EDIT_END.
			Press(terms, "Accept");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<TextDialog>());
			Press(terms, "CheckContainer", 1);
			Press(terms, "Accept");
			Assert.Equal(NewGameRegist.Phase.NAME_EDIT_END, regist.phase);
			Press(regist, "NextBtn", 1);

			Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Tips") == null && GameObject.Find("GameRoot") != null, 3000));
			// The new uid is read from the device, where the new game stored it.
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
			// Each named field has been filled as a GameObject; the collider and ButtonBase let
			// the dialog switch and colour the button.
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
			// The issue dialog, opened from settings, shows the code and takes a new password.
			var issue = DeviceChangeDialog<DeviceChangeIssueDialog>(cam, "updateButton");
			issue.Initalize(cam.gameObject, Ui<DeviceChangeLayer>("DeviceChangeLayer", cam), Dialog.Page_Kind.SETTING);
			EngineLoop.RunFrames(2);
			Assert.Equal(rex.ContinueId, ((UILabel)Get(issue, "idLabel")).text);
			Press(issue, "InputFrame");
			Type("short");
			// The update button's collider stays off for "short" and turns on for "newpass12".
			Assert.False(((GameObject)Get(issue, "updateButton")).GetComponent<Collider>().enabled);
			Press(issue, "InputFrame");
			Type("newpass12");
			Assert.True(((GameObject)Get(issue, "updateButton")).GetComponent<Collider>().enabled);
			Press(issue, "UpdateButton");
			// Update changes the password on the server and on the device.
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
			// A wrong password keeps the input window open, clears the password label and stores
			// no uid.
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
			// The move gives the account a new token, the one the server now holds.
			Assert.NotEqual(oldToken, AccountManager.GetAuthenticationToken());
			Assert.Equal("newpass12", AccountManager.GetAuthenticationContinuePW());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void ClaimingTheDailyBonusAddsTodaysRewardCountsTheDayAndSaves()
		{
			NewDevice();
			GameServer.Player rex = LoggedIn("Rex");
			// Three bonus days: 100 of attribute 1, 4 of attribute 2, 50 of attribute 3, valid
			// from 2000 to 2099.
			DApiReceiverData.masterDailyBonusInfo = new DailyBonusInfo
			{
				id = 3, beginDatetime = new DateTime(2000, 1, 1), endDatetime = new DateTime(2099, 12, 31),
				infoDetails = new[] {
					new DailyBonusInfoDetail { attribute = 1, count = 100 }, new DailyBonusInfoDetail { attribute = 2, count = 4 },
					new DailyBonusInfoDetail { attribute = 3, count = 50 } },
			};
			// Yesterday the first day's coins were taken.
			DateTime now = DinoDateTime.GetDinosaurPstTime();
			// count 1 received yesterday means day one is taken and day two is due, whose reward
			// is 4 of attribute 2.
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
			// Pressed twice; jewels still go from 10 only to 14, one day's 4, and the count from 1
			// to 2.
			Press(dialog, "ClaimBtn");
			Press(dialog, "ClaimBtn");

			Assert.Equal(14, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal(2, DApiReceiverData.playerData.dailyBonusData.count);
			Assert.True(DApiReceiverData.playerData.dailyBonusData.receiveDateTime >= now);
			Press(UnityEngine.Object.FindObjectOfType<DailyBonusRewardDialog>(), "OKButton");
			// The save reaches the server later, so its status info is polled before the count is
			// read.
			EngineLoop.RunUntil(() => ServerPlayer(rex.Uid).StatusInfo != null, 300);
			Assert.Equal(2, (int)ServerPlayer(rex.Uid).StatusInfo["dailyBonusData"]["count"]);
			Assert.Null(UnityEngine.Object.FindObjectOfType<DailyBonusDialog>());
		}

		[Fact]
		public void PausingSavesAndLogsOutAndTheLogoutDialogLogsOutForGood()
		{
			NewDevice();
			GameServer.Player rex = LoggedIn("Rex");
			// 28 is past the tutorial, and a loaded map lets the pause save the town.
			TutorialController.Init(28);
			StageDirectorWithServer.makeMapObjectLoadEnd = true;
			DApiReceiverData.playerData.statusInfo.coins = 77;
			// The first launch asks whether to sign in with Facebook.
			FacebookAccountManager.Reset();
			new GameObject("FacebookAccountManager").AddComponent<FacebookAccountManager>();

			// Pausing saves and logs out; the saved coins, 77, show up in the server's stored
			// status.
			EngineLoop.Pause(true);
			Assert.True(EngineLoop.RunUntil(() => Server.LastReceived("logout") != null, 300));
			Assert.Equal(77, (int)ServerPlayer(rex.Uid).StatusInfo["statusInfo"]["coins"]);
			Assert.Equal(rex.Uid, Server.LastReceived("logout").Int(0));
			// The resume logs in again once the question is answered, "later" too.
			Func<int> logins = () => Server.Received.Count(r => r.Route == "authenticationTokenGet" && r.Int(0) == rex.Uid);
			EngineLoop.Pause(false);
			EngineLoop.RunFrames(30);
			// Thirty frames after the resume, no login has gone out while the question is
			// unanswered.
			Assert.Equal(0, logins());
			// Answering "later" through the native alert callback lets the resume log in once.
			Prime31.EtceteraAndroidManager.alertButtonClicked(Localization.Get("LATER"));
			Assert.True(EngineLoop.RunUntil(() => logins() == 1, 300));
			EngineLoop.RunFrames(30);

			// Settings > Logout > OK: the server is told, then the app closes.
			MainSettingUI settings = Settings();
			Prefab<LogoutDialog>(LogoutDialog.PREFAB_PATH);
			Press(settings, "LogoutBtn");
			Press(UnityEngine.Object.FindObjectOfType<LogoutDialog>(), "OKButton");
			Assert.False(AccountManager.already);
			// Two logouts for this uid: one from the pause, one from the logout dialog.
			Assert.Equal(2, Server.Received.Count(r => r.Route == "logout" && r.Int(0) == rex.Uid));
			// The closing alert's OK sets the quit request.
			Press(UnityEngine.Object.FindObjectOfType<AlertBt1Dialog>(), "OKButton");
			Assert.True(EngineLoop.QuitRequested);
		}

		[Fact]
		public void OptionButtonSwitchesTheSettingTheSavedFlagAndTheNotification()
		{
			NewDevice();
			MainSettingUI settings = Settings();
			// The object named "Eggs" under the settings root carries the option button; the
			// asserts below check the eggs option.
			var button = new GameObject("Eggs");
			button.SetActive(false);
			button.transform.parent = settings.transform;
			button.AddComponent<UISprite>();
			button.AddComponent<OptionButton>()._root = settings.gameObject;
			button.SetActive(true);
			EngineLoop.RunFrames(2);
			DateTime hatch = new DateTime(2030, 1, 1);

			// The first click turns the option off: the option flag false, playerNotification.eggs
			// 0 and the grey sprite.
			button.SendMessage("OnClick");
			Assert.False(Option.GetOption(Option.OPTION_TYPE.EGGS_NOTIFICATION_ENABLED));
			Assert.Equal(0, DApiReceiverData.playerData.playerNotification.eggs);
			Assert.Equal("Btn_Cmm_Slice_Gray2", button.GetComponent<UISprite>().spriteName);
			// While off, scheduling an egg notification stores nothing under "NotifiCationKey;"
			// plus the hatch time.
			NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.EGG, 60, hatch);
			Assert.Equal(0, PlayerPrefs.GetInt("NotifiCationKey;" + hatch, 0));

			// The second click turns it on again, so the notification is stored and the cancel
			// removes it.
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
			// Init(0) starts the tutorial; moving to EVENT_BUY_HABITATS resets tutorialCount from
			// 3 to 0 and records tutorialClearId 1.
			TutorialController.Init(0);
			Assert.True(TutorialController.InTutorialNow());
			TutorialController.tutorialCount = 3;
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS);
			Assert.Equal(0, TutorialController.tutorialCount);
			Assert.Equal(1, DApiReceiverData.playerData.tutorialClearId);
			Assert.True(TutorialController.InTutorialNow());

			// The finish message is tapped away: the tutorial ends and its end is recorded.
			MainGUI gui = MainScreen();
			StageDirectorWithServer.makeMapObjectLoadEnd = true;
			// Jumping to the finish message and letting MainGUI check the tutorial id brings up
			// the message that the tap then closes.
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH_MSG);
			gui.CheckTutorialID();
			EngineLoop.RunFrames(2);
			gui.SendMessage("OnTapTutorial");
			// After the tap the current event is 28 and playerData.tutorialEnd is 1.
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
			Assert.Equal(new[] { "Terms of Service", "ContractPrivacyPolicyLink" }, table.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray());
			Assert.True(((GameObject)Get(text, "_backButton")).activeSelf);
			Press(settings, "PrivacyTextButton", 2);
			Assert.Equal(new[] { "Privacy Policy" }, table.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray());
			Press(settings, "Back", 2);
			Assert.False(((GameObject)Get(settings, "_textScrollViewContainer")).activeSelf);

			Press(settings, "HowToBtn", 2);
			Assert.NotNull(settings.GetComponentInChildren<WebViewObject>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AGoalIsCheckedItsRewardClaimedAndAnotherSkippedForJewels()
		{
			NewDevice();
			LoggedIn("Rex");
			// Two goals of "buy decorations": build two (rewards 100 coins, 20 exp), build five
			// (skippable for 10 jewels). Both tables hold one slot a goal type.
			const int type = (int)GoalsDirector.GOAL_TYPE.NUM_BUY_DECORATION;
			// Both goals count decorations built: "two" needs 2, "five" needs 5.
			var two = new MasterGoal { id = 1, type = type, level = 1, expand = -1, count = 2, acqCoin = 100, acqExp = 20 };
			var five = new MasterGoal { id = 2, type = type, level = 1, expand = -1, count = 5, skipJewel = 10 };
			// Goal tables are indexed by type, length type + 1; only the slot for the decoration
			// type holds items, the master slots of other types stay null.
			DApiReceiverData.masterGoals = Enumerable.Range(0, type + 1).Select(t => new MasterGoalJsonFormat { Type = t, items = t == type ? new[] { two, five } : null }).ToArray();
			DApiReceiverData.playerGoals = Enumerable.Range(0, type + 1).Select(t => new PlayerGoalJsonFormat { Type = t, items = new Dictionary<string, PlayerGoalInfo>() }).ToArray();
			DApiReceiverData.playerGoals[type].items["1"] = new PlayerGoalInfo { id = 1 };
			DApiReceiverData.playerGoals[type].items["2"] = new PlayerGoalInfo { id = 2 };
			DApiReceiverData.playerData.statusInfo.jewels = 30;
			DApiReceiverData.playerData.statusInfo.coins = 0;
			GoalsDirector.Init();

			// First check: count 1 of 2, still NORMAL; the second check clears "two", returns 1
			// and brings "five" to 2 of 5.
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_DECORATION);
			Assert.Equal((int)GoalsDirector.STATUS.NORMAL, two.GetPlayerData().finish);
			Assert.Equal(1, GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_DECORATION));
			Assert.Equal((int)GoalsDirector.STATUS.CLEAR, two.GetPlayerData().finish);
			Assert.Equal(2, five.GetPlayerData().count);

			// The cleared goal's reward dialog pays it as it shows.
			Transform cam = UiCamera();
			var reward = Ui<GoalRewardDialog>("GoalRewardDialog", cam);
			// Three reward frames, each holding its icon and amount.
			var frames = Enumerable.Range(0, 3).Select(n => new GameObject("rewardFrame" + n).AddComponent<UISprite>()).ToArray();
			foreach (UISprite f in frames) f.transform.parent = reward.transform;
			reward._rewardIcon = frames.Select(f => { var g = new GameObject("icon"); g.transform.parent = f.transform; return g.AddComponent<UISprite>(); }).ToArray();
			reward._rewardWord = frames.Select(f => { var g = new GameObject("word"); g.transform.parent = f.transform; return g.AddComponent<UILabel>(); }).ToArray();
			Set(reward, "rewardFrame", frames);
			// Initalize pays the reward at once: coins 0 to 100 and exp 0 to 20.
			reward.Initalize(two, null);
			Assert.Equal(100, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal(20, DApiReceiverData.playerData.totalExp);
			Assert.Equal(GoalRewardDialog.ICON_NAME[(int)GoalsDirector.GOAL_STONE.COIN], reward._rewardIcon[0].spriteName);

			// The other is skipped from its row: the goal screen asks for the jewels of what is left.
			var goals = Ui<GoalGUI>("GoalDialog", cam);
			Prefab<FinishDialog>("Prefab/AlertDialog/FinishDialog");
			var row = Ui<GoalItem>("GoalItem", goals.transform);
			Set(row, "_masterGoal", five);
			Set(row, "_root", goals.gameObject);
			Set(row, "m_playerGoalInfo", five.GetPlayerData());
			// No term time, so the row is not limited by time.
			row.termTime = null;
			EngineLoop.RunFrames(30);
			Press(row, "skipBtn");
			Press(UnityEngine.Object.FindObjectOfType<FinishDialog>(), "OKButton");
			// 3 of 5 builds remain, so the skip costs 10 * 3 / 5 = 6 jewels in integer arithmetic,
			// leaving 30 - 6 = 24.
			Assert.Equal(30 - 10 * 3 / 5, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal((int)GoalsDirector.STATUS.CLEAR, five.GetPlayerData().finish);
			// A skipped goal is cleared and its row shows the reward button.
			Assert.True(((GameObject)Get(row, "m_rewardButton")).activeSelf);
		}

		[Fact]
		public void UsingAnEnergyTicketFillsEnergyAndTheTicketIsGone()
		{
			NewDevice();
			LoggedIn("Rex");
			// An ENERGY_UP ticket with aValue 5, held once; energy starts at 2.
			DApiReceiverData.mastermTicketLists = new[] { new MastermTicket { id = 1, name = "Energy", kind = (int)EnumPickData.Ticket.ENERGY_UP, aValue = 5 } };
			DApiReceiverData.playerData.havingStorageTickets = new List<MapItemData> { new MapItemData { masterId = 1 } };
			DApiReceiverData.playerData.nowEnergy = 2;
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			Prefab<TicketStorageItem>("Prefab/EggStorage/TicketStorageItem");
			Prefab<TicketUseDialog>("Prefab/Dialog/TicketUseDialog");
			// The storage screen: its status bar, list views and tabs, and the ticket manager.
			var go = new GameObject("EggStorage");
			go.SetActive(false);
			var cam = new GameObject("Camera");
			cam.transform.parent = go.transform;
			new GameObject("StatusBg").transform.parent = cam.transform;
			go.AddComponent<TicketManager>();
			EggStorage storage = Fill(go.AddComponent<EggStorage>());
			// Each grid's parent, the Frame object from Fill, gets the scroll view the storage
			// list expects.
			foreach (string grid in new[] { "eggsGrid", "treasureGrid", "ticketGrid" })
				((UIGrid)Get(storage, grid)).transform.parent.gameObject.AddComponent<UIScrollView>();
			Tabs(storage.tab);
			go.SetActive(true);
			storage.Init(EggStorageCategoryTab.TAB.TICKET, new GameObject("MainGUICamera"));
			storage.SendMessage("ChangeTab");
			EngineLoop.RunFrames(5);

			Press(UnityEngine.Object.FindObjectOfType<TicketStorageItem>(), "UseBtn");
			// Energy goes from 2 to 2 + 5 = 7, and using the last ticket leaves the held list
			// null.
			Assert.Equal(7, DApiReceiverData.playerData.nowEnergy);
			Assert.Null(DApiReceiverData.playerData.havingStorageTickets);
			Assert.Equal("StorageEnergyUseDialogTitle", UnityEngine.Object.FindObjectOfType<TicketUseDialog>().title.text);
			Press(UnityEngine.Object.FindObjectOfType<TicketUseDialog>(), "OKButton");
			Assert.Null(UnityEngine.Object.FindObjectOfType<TicketUseDialog>());
		}

		// ---- rules ----

		[Fact]
		public void AnAppOlderThanTheForcedVersionStopsAtTheUpdateDialog()
		{
			NewDevice();
			// Below the version the server forces, so the start stops at the update dialog.
			AndroidJavaObject.Answers["GetPackageName"] = "0.9.9";
			// Snapshot of logins so far; after the dialog the count must not have grown.
			int logins = Server.Received.Count(r => r.Route == "authenticationTokenGet");
			Boot();
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<AlertBt1Dialog>() != null, 600));
			EngineLoop.RunFrames(60);
			Assert.Equal("ForcedUpdateTitle", ((UILabel)Get(UnityEngine.Object.FindObjectOfType<AlertBt1Dialog>(), "_title")).text);
			Assert.Equal(logins, Server.Received.Count(r => r.Route == "authenticationTokenGet"));
			// Versions compare part by part as numbers: "1.2.10" is above "1.2.9", though as a
			// string it sorts lower.
			Assert.True(TipsGUI.UpperVersion("1.2.10", "1.2.9"));
			Assert.False(TipsGUI.UpperVersion("1.2.9", "1.3.0"));
		}

		[Fact]
		public void ACodeTheServerRefusesToIssueLeavesThePasswordInputOpen()
		{
			NewDevice();
			// This device's account is not on the server, which refuses to issue its code.
			var go = new GameObject("IssueDeviceChangeCodeDialog");
			go.SetActive(false);
			go.AddComponent<UIRoot>();
			var issue = Fill(go.AddComponent<IssueDeviceChangeCodeDialog>());
			((GameObject)Get(issue, "inputOkButton")).AddComponent<ButtonBase>();
			issue.Initalize(new GameObject("Announce").AddComponent<UILabel>().gameObject);
			EngineLoop.RunFrames(2);
			Press(issue, "InputFrame");
			Type("pass1234");
			Press(issue, "InputOkButton");

			var input = (GameObject)Get(issue, "inputWindow");
			var result = (GameObject)Get(issue, "resultWindow");
			// Waits for either window, so the test sees which one the server's answer opened.
			Assert.True(EngineLoop.RunUntil(() => input.activeSelf || result.activeSelf, 3000));
			Assert.True(input.activeSelf);
			Assert.False(result.activeSelf);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void ATransferTheServerRefusesAtTheLastStepGoesBackToTheCodeInput()
		{
			NewDevice();
			// Settings are open behind the dialog, with an empty list of other background objects.
			Set(Settings(), "_otherBgGameObjects", new GameObject[0]);
			GameServer.Player rex = Server.CreatePlayer("Rex");
			var go = new GameObject("InputDeviceChangeCodeDialog");
			go.SetActive(false);
			go.AddComponent<UIRoot>();
			var dialog = Fill(go.AddComponent<InputDeviceChangeCodeDialog>());
			((GameObject)Get(dialog, "inputOkButton")).AddComponent<ButtonBase>();
			dialog.Initalize(new GameObject("Announce").AddComponent<UILabel>().gameObject);
			EngineLoop.RunFrames(2);
			Press(dialog, "CodeInputFrame");
			Type(rex.ContinueId);
			Press(dialog, "PassInputFrame");
			Type(rex.ContinuePass);
			Press(dialog, "InputOkButton");
			var confirm = (GameObject)Get(dialog, "confirmWindow");
			Assert.True(EngineLoop.RunUntil(() => confirm.activeSelf, 3000));

			// The old device sets a new password before this one confirms: the move is refused.
			lock (Server.Store) rex.ContinuePass = "newpass12";
			Press(dialog, "ConfirmOkButton");
			var input = (GameObject)Get(dialog, "inputWindow");
			var result = (GameObject)Get(dialog, "resultWindow");
			Assert.True(EngineLoop.RunUntil(() => input.activeSelf || result.activeSelf, 3000));
			// The refused move shows no result; the test then goes through the code input again
			// with the new password.
			Assert.False(result.activeSelf);

			// The new password is taken, and the move shows the result.
			Press(dialog, "CodeInputFrame");
			Type(rex.ContinueId);
			Press(dialog, "PassInputFrame");
			Type("newpass12");
			Press(dialog, "InputOkButton");
			Assert.True(EngineLoop.RunUntil(() => confirm.activeSelf, 3000));
			Press(dialog, "ConfirmOkButton");
			Assert.True(EngineLoop.RunUntil(() => result.activeSelf, 3000));
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AClearedGoalIsNotCountedAgainAndAChildWithoutRecordIsNotReleased()
		{
			NewDevice();
			LoggedIn("Rex");
			DApiReceiverData.playerData.totalExp = 100;
			// Storage level 3, and exactly 50 coins from a coin pot; a child of the first, capped
			// at level 1, that has no player record yet.
			const int storage = (int)GoalsDirector.GOAL_TYPE.STORAGE_LEVEL, just = (int)GoalsDirector.GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT;
			// Goal 1 needs storage level 3, goal 2 is its child capped at level 1 with no player
			// record, goal 3 needs exactly 50 coins from one pot.
			var level = new MasterGoal { id = 1, type = storage, level = 1, expand = -1, count = 3 };
			var child = new MasterGoal { id = 2, type = storage, level = 1, maxLevel = 1, expand = -1, parentId = new[] { 1 } };
			var coins = new MasterGoal { id = 3, type = just, level = 1, expand = -1, count = 50 };
			int types = Math.Max(storage, just) + 1;
			DApiReceiverData.masterGoals = Enumerable.Range(0, types).Select(t => new MasterGoalJsonFormat { Type = t, items = t == storage ? new[] { level, child } : t == just ? new[] { coins } : null }).ToArray();
			DApiReceiverData.playerGoals = Enumerable.Range(0, types).Select(t => new PlayerGoalJsonFormat { Type = t, items = new Dictionary<string, PlayerGoalInfo>() }).ToArray();
			DApiReceiverData.playerGoals[storage].items["1"] = new PlayerGoalInfo { id = 1 };
			DApiReceiverData.playerGoals[just].items["3"] = new PlayerGoalInfo { id = 3 };
			GoalsDirector.Init();

			// Level 3 clears goal 1 and returns 1; level 4 afterwards returns 0 because it is
			// already cleared.
			Assert.Equal(1, GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.STORAGE_LEVEL, 0, 3));
			Assert.Equal(0, GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.STORAGE_LEVEL, 0, 4));
			// 50 coins clear goal 3 once; the same 50 again count nothing.
			Assert.Equal(1, GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT, 1, 50));
			Assert.Equal(0, GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT, 1, 50));
			// Goal 2 has goal 1 as parent but no player record, so nothing is released.
			Assert.Empty(GoalsDirector.GetNewReleaseGoal(1));
		}

		[Fact]
		public void TheGoalScreenHiddenAndShownAgainStillShowsANetworkError()
		{
			NewDevice();
			LoggedIn("Rex");
			var goals = Ui<GoalGUI>("GoalDialog", UiCamera());
			// Its tab bar holds two tabs: features and events.
			Tabs(goals.tab);
			// Only the first two toggles are kept, for the two tabs.
			goals.tab.tabToggle = goals.tab.tabToggle.Take(2).ToArray();
			EngineLoop.RunFrames(2);
			// Hidden and shown again, so the error below is raised on a re-enabled screen.
			goals.gameObject.SetActive(false);
			goals.gameObject.SetActive(true);
			// The network error puts its alert under the goal screen.
			AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.CheckNetwork);
			Assert.True(goals.GetComponentInChildren<AlertBt1Dialog>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void TheDailyBonusTakenTodayCannotBeTakenAgain()
		{
			NewDevice();
			LoggedIn("Rex");
			DApiReceiverData.masterDailyBonusInfo = new DailyBonusInfo
			{
				id = 3, beginDatetime = new DateTime(2000, 1, 1), endDatetime = new DateTime(2099, 12, 31),
				infoDetails = new[] { new DailyBonusInfoDetail { attribute = 1, count = 100 }, new DailyBonusInfoDetail { attribute = 2, count = 4 } },
			};
			// Received today, so the claim button's collider is off and its label reads done.
			DApiReceiverData.playerData.dailyBonusData = new DailyBonusData { bonusId = 3, count = 1, receiveDateTime = DinoDateTime.GetDinosaurPstTime() };
			Prefab<DailyBonusDialog>(DailyBonusDialog.PB_PATH);
			Prefab<DailyBonusCard>(DailyBonusCard.PB_PATH);
			MainScreen().SetDailyBonusDialog();
			EngineLoop.RunFrames(30);

			var dialog = UnityEngine.Object.FindObjectOfType<DailyBonusDialog>();
			Assert.False(((GameObject)Get(dialog, "_claimBtn")).GetComponent<Collider>().enabled);
			Assert.Equal("DailyBonusDialogClaimBtnDoneLabel", ((UILabel)Get(dialog, "_claimBtnLabel")).text);
		}
	}
}
