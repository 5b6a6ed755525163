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

		/// Gives each empty GameObject or Component field that the inspector would wire a child of
		/// its own, by field name.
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
					child.transform.parent = c.transform;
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
		/// objects of the "GameObjects" prefab (loading cover, clock, sound, account manager).
		static void NewDevice()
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
			DApiReceiverData.playerData = p;
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 }, new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100 },
				new MasterPlayerLvUpTotalExp { level = 3, nesExp = 300 } };
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.masterPlayerLevelLimitLists = new[] {
				new MasterPlayerLevelLimit { energyLimit = 10 }, new MasterPlayerLevelLimit { energyLimit = 12 }, new MasterPlayerLevelLimit { energyLimit = 14 } };

			var loading = new GameObject("NowLoading");
			loading.SetActive(false);
			new GameObject("Camera").AddComponent<Camera>().transform.parent = loading.transform;
			new GameObject("Collider").AddComponent<BoxCollider>().transform.parent = loading.transform;
			Fill(loading.AddComponent<NowLoading>());
			loading.SetActive(true);
			new GameObject("DinoDateTimeReceiver").AddComponent<DinoDateTime>();
			new GameObject("BGMObject").AddComponent<AudioSource>();
			new GameObject("SEObject").AddComponent<AudioSource>();
			new GameObject("AccountManager").AddComponent<AccountManager>();
			new GameObject("NetworkChecker").AddComponent<NetworkChecker>();
			Prefab<IosKeyBoardController>("Prefab/Item/IosKeyBoard");
			Prefab<AlertBt1Dialog>(AlertBt1Dialog.PB_PATH);
			EngineLoop.RunUntil(() => DinoDateTime.getFlag, 300);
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
			return p;
		}

		/// The main screen, as the "MainGUICamera" prefab holds it.
		static MainGUI MainScreen()
		{
			var cam = new GameObject("MainGUICamera");
			cam.AddComponent<UIRoot>();
			cam.AddComponent<Camera>();
			var go = new GameObject("MainGUI");
			go.SetActive(false);
			go.transform.parent = cam.transform;
			new GameObject("topLeftAnchor").transform.parent = go.transform;
			Prefab<UIAnchor>("Prefab/MainPage/Button/selectNon");
			MainGUI gui = Fill(go.AddComponent<MainGUI>());
			Fill(((GameObject)Get(gui, "_tutorialWindow")).AddComponent<Tutorial>());
			go.SetActive(true);
			EngineLoop.RunFrames(2);
			return gui;
		}

		// ---- jobs ----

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
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
