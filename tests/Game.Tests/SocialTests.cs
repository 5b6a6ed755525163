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
	/// Jobs of the social part: friends (search, requests, favourites, free gifts, visits), guilds
	/// (make, search, join, leave, edit, members, invitations, chat, ranking, treasure) and the
	/// Facebook sign-in, against the server stand-in.
	/// </summary>
	public class SocialTests
	{
		static GameServer.Server Server { get { return TestServer.Server; } }

		// ---- what the scene, the inspector and the prefabs would hold ----

		/// Gives each empty GameObject or Component field the inspector would wire a child of its
		/// own, named after the field, with a collider (the buttons); the game's own scripts so
		/// made are wired in turn.
		static T Wire<T>(T c, int depth = 0) where T : Component
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) as UnityEngine.Object != null) continue;
					Type type = f.FieldType;
					if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) continue;
					var child = new GameObject(f.Name);
					child.transform.parent = c.transform;
					child.AddComponent<BoxCollider>();
					// A list sits in a scroll view; a list's parent object is one.
					if (type == typeof(UIGrid) || type == typeof(UITable)) child.transform.parent = Child(c.transform, f.Name + "ScrollView").AddComponent<UIScrollView>().transform;
					if (f.Name.EndsWith("GridParent", StringComparison.OrdinalIgnoreCase)) child.AddComponent<UIScrollView>();
					Component made = type == typeof(GameObject) ? null : type == typeof(Transform) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
					f.SetValue(c, made == null ? (object)child : made);
					if (made is MonoBehaviour && type.Assembly == typeof(SocialMainGUI).Assembly && depth < 2) Wire(made, depth + 1);
				}
			return c;
		}

		/// A screen object with its script wired, under parent; active once wired.
		static T Screen<T>(string name, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.parent = parent;
			go.AddComponent<UIPanel>();
			T c = Wire(go.AddComponent<T>());
			go.SetActive(true);
			return c;
		}

		/// A list panel of the social screen: the script on the panel object, over its scrolled grid.
		static T Panel<T>(GameObject panel) where T : Component
		{
			Child(panel.transform, "TopAnchor").AddComponent<UIAnchor>();
			Child(panel.transform, "TopAnchor/Scroll/ScrollView").AddComponent<UIScrollView>();
			Child(panel.transform, "TopAnchor/Scroll/ScrollView/Grid").AddComponent<UIGrid>();
			return Wire(panel.AddComponent<T>());
		}

		/// Gives each empty array of objects or components n children of its own (tabs and their widgets).
		static T Arrays<T>(T c, int n) where T : Component
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type e = f.FieldType.GetElementType();
				if (e == null || !(e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e)) || (f.GetValue(c) as Array)?.Length > 0) continue;
				Array a = Array.CreateInstance(e, n);
				for (int i = 0; i < n; i++)
				{
					GameObject item = Child(c.transform, f.Name + i);
					a.SetValue(e == typeof(GameObject) ? (object)item : item.GetComponent(e) ?? item.AddComponent(e), i);
				}
				f.SetValue(c, a);
			}
			return c;
		}

		/// The town's menu as TipsGUI.MakeMap builds it (GameRoot > MainGUICamera > MainGUI), awake;
		/// the town itself is not run here.
		static MainGUI Town()
		{
			PlayerPrefs.SetInt(MainGUI.KEY_ALERT_DEVICECHANGE_SHOW, 1);
			Prefab<NoneSelection>("Prefab/MainPage/Button/selectNon");
			var camera = new GameObject("MainGUICamera");
			camera.AddComponent<UIRoot>();
			camera.transform.parent = new GameObject("GameRoot").transform;
			var gui = new GameObject("MainGUI");
			gui.SetActive(false);
			gui.transform.parent = camera.transform;
			var main = gui.AddComponent<MainGUI>();
			// Each count sits in a frame inside its badge, as the menu shows them.
			foreach (FieldInfo f in typeof(MainGUI).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(UILabel)))
			{
				Child(gui.transform, f.Name + "Badge").AddComponent<Animator>();
				f.SetValue(main, Child(gui.transform, f.Name + "Badge/Frame/" + f.Name).AddComponent<UILabel>());
			}
			Wire(main);
			Arrays(main, 1);
			main._tutorialWindow.AddComponent<Tutorial>();
			gui.SetActive(true);
			return main;
		}

		/// The social screen (Prefab/Social/Social, its four panels under a UI root), opened from the
		/// town's menu on the given tab.
		static SocialMainGUI Social(SocialCategoryTab.TAB tab)
		{
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			GameObject detail = Prefab<SocialFriendDetail>(SocialFriendDetail.PREFAB_PATH, "StatusBg");
			InButton(detail.GetComponent<SocialFriendDetail>()._btn1Labal);
			InButton(detail.GetComponent<SocialFriendDetail>()._btn2Labal);
			Prefab<FriendListCard>(FriendListCard.PREFAB_PATH);
			Prefab<FriendRequestCard>(FriendRequestCard.PREFAB_PATH);
			Prefab<SendGiftPopup>(SendGiftPopup.PB_PATH);
			var root = new GameObject("Social");
			root.SetActive(false);
			root.AddComponent<UIRoot>();
			var go = Child(root.transform, "SocialMainGUI");
			Child(go.transform, "StatusBg");
			var gui = go.AddComponent<SocialMainGUI>();
			gui._friendRequestBadge = Child(go.transform, "Badge/Count").AddComponent<UILabel>();
			Wire(gui);
			Arrays(gui.tab, 4);
			Panel<SocialFriendList>(gui._friendList).gameObject.SetActive(false);
			Panel<FriendSearch>(gui._friendSearch).gameObject.SetActive(false);
			Panel<FriendRequest>(gui._friendRequest).gameObject.SetActive(false);
			Resources.Register("Prefab/Social/Social", root);

			// What the menu's SetSocialPage does once its loading cover is up.
			MainGUI main = Town();
			var social = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/Social/Social"));
			social.GetComponentInChildren<SocialMainGUI>().Init(main.transform.root.gameObject, tab);
			Tab(tab);
			return SocialMainGUI.socialMainGUI;
		}

		/// The guild room (Prefab/Guild/GuildRoom: the dialog, its views and tab bar), opened from the
		/// town's menu on the chat tab, as MainGUI does; run until its first requests are answered.
		static GuildDialog Guild()
		{
			new GameObject("ChatManager").AddComponent<ChatManager>();
			var room = new GameObject("GuildRoom");
			room.SetActive(false);
			room.AddComponent<UIRoot>();
			Arrays(Wire(room.AddComponent<GuildRoom>()), 1);
			Prefab<GuildChatEvent>("Prefab/Guild/GuildChatEvent");
			Prefab<GuildChatMessage>("Prefab/Guild/GuildChatMessageOwn");
			Prefab<GuildChatMessage>("Prefab/Guild/GuildChatMessageOther");
			Prefab<GuildChatJoinRequest>("Prefab/Guild/GuildChatJoinRequest");
			var dialog = Child(room.transform, "GuildDialog").AddComponent<GuildDialog>();
			Set(dialog, "_alertMsg", Child(room.transform, "GuildDialog/Alert/Message").AddComponent<UILabel>());
			Child(room.transform, "GuildDialog/Alert").AddComponent<UIPanel>();
			Wire(dialog);
			Arrays(dialog.tab, 3);
			Resources.Register(GuildRoom.PB_PATH, room);

			MainGUI main = Town();
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(GuildRoom.PB_PATH));
			go.GetComponentInChildren<GuildRoom>().Initalize(GuildCategoryTab.TAB.CHAT, main.transform.root.gameObject);
			Run(() => GuildManager.isWaitLatest);
			Run();
			return GuildDialog.GetGuildDialog();
		}

		/// Taps a tab of the social screen.
		static void Tab(SocialCategoryTab.TAB tab) { Tab(SocialMainGUI.socialMainGUI.tab, (int)tab); }

		/// Taps a tab: its toggle goes on, the others off, and the tab bar hears of it.
		static void Tab(TabBase bar, int tab)
		{
			for (int i = 0; i < bar.tabToggle.Length; i++) bar.tabToggle[i].value = i == tab;
			bar.SendMessage("ChangeTab");
			Run();
		}

		/// The prefab at path: the script wired, and children at the given paths (each with a
		/// collider and a widget, as buttons have).
		static GameObject Prefab<T>(string path, params string[] children) where T : Component
		{
			var go = new GameObject(Path.GetFileName(path));
			go.SetActive(false);
			go.AddComponent<UIAnchor>();
			go.AddComponent<UIPanel>();
			foreach (string child in children) Child(go.transform, child);
			Wire(go.AddComponent<T>());
			Resources.Register(path, go);
			return go;
		}

		static GameObject Child(Transform parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform next = parent.Find(name);
				if (next == null)
				{
					next = new GameObject(name).transform;
					next.parent = parent;
					next.gameObject.AddComponent<BoxCollider>();
					next.gameObject.AddComponent<UIWidget>();
				}
				parent = next;
			}
			return parent.gameObject;
		}

		/// Puts a button's label inside the button (with its collider and widget), as in the prefab.
		static void InButton(Component label)
		{
			Transform button = Child(label.transform.parent, "Button" + label.name).transform;
			label.transform.parent = button;
		}

		static void Set(object o, string field, object value)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(o, value); return; }
			}
			throw new MissingFieldException(field);
		}

		static object Get(object o, string field)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(o);
			}
			throw new MissingFieldException(field);
		}

		static string Text(object o, string field) { return ((UILabel)Get(o, field)).text; }

		/// Presses a button as NGUI does (ButtonMessageReceiver), then lets the requests run.
		static void Press(Component ui, string button, Func<bool> until = null)
		{
			ui.SendMessage("ButtonMessageReceiver", button);
			Run(until);
		}

		/// Runs frames until the condition holds (or a while, for the server's replies).
		static void Run(Func<bool> until = null)
		{
			if (until == null) EngineLoop.RunFrames(60);
			else Assert.True(EngineLoop.RunUntil(() => until() || EngineLoop.Exceptions.Count > 0, 100000), "timed out");
			Assert.Empty(EngineLoop.Exceptions);
		}

		static T Last<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

		// ---- the device, the player and the server ----

		static Friendship Link(int from, int to)
		{
			lock (Server.Store) return Server.Store.Friends.TryGetValue((from, to), out GameServer.Friendship f) ? new Friendship(f.Status, f.Favorite) : null;
		}

		record Friendship(int Status, int Favorite);

		/// A started game: the objects of the "GameObjects" prefab, the master data from the server,
		/// and a logged-in player with the given coins. Returns the server's record of the player.
		static GameServer.Player Start(string name, int coins = 0)
		{
			EngineLoop.Reset();
			PlayerPrefs.DeleteAll();
			Dialog.SetBusy(false);
			Dialog.dialogCountReset();
			ActionManager.Finish();
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			StageDirectorWithServer.makeMapObjectLoadEnd = false;
			GuildManager.SetGuildBaseInfo(null);
			GuildManager.SetIsJoinGuild(false);

			var loading = new GameObject("NowLoading");
			loading.SetActive(false);
			new GameObject("Camera").AddComponent<Camera>().transform.parent = loading.transform;
			new GameObject("Collider").AddComponent<BoxCollider>().transform.parent = loading.transform;
			Wire(loading.AddComponent<NowLoading>());
			loading.SetActive(true);
			new GameObject("DinoDateTimeReceiver").AddComponent<DinoDateTime>();
			new GameObject("AccountManager").AddComponent<AccountManager>();
			new GameObject("TapjoyPlacementManager").AddComponent<TapjoyPlacementManager>();
			Prefab<AlertBt1Dialog>(AlertBt1Dialog.PB_PATH);
			Prefab<AlertBt2Dialog>(AlertBt2Dialog.PB_PATH);
			EngineLoop.RunUntil(() => DinoDateTime.getFlag, 300);

			Ok(Call(api => api.GetAllMasterData()));
			Ok(Call(api => api.GetUserMasterGoal(0, 1, 4)));

			GameServer.Player me = Server.CreatePlayer(name);
			AccountManager.SetStoragePlayerId(me.Uid);
			AccountManager.SetAuthenticationToken(me.Token);
			var init = new GameObject("DinoDataInit").AddComponent<DinoDataInit>();
			init.StartCoroutine(init.PlayerDataInit(me.Uid, name, 1));
			Run(() => DApiReceiverData.playerData.playerNo == me.Uid);
			// The first map, saved, then loaded back as the login does.
			Ok(Call(api => api.InitMapInfoData()));
			Ok(Call(api => api.SetPlayerData(me.Uid, 1, AccountManager.SetSendPlayerData(), false)));
			Ok(Call(api => api.GetPlayerStatusData(me.Uid, false)));
			DApiReceiverData.playerData.statusInfo.coins = coins;
			// Goals play no part here.
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[0];
			DApiReceiverData.playerFriendDatas = new List<PlayerFriendData>();
			return me;
		}

		/// A request the test makes itself (as another device, or what the login did), run to its reply.
		static DApiAccessResult Call(Func<DApiAccess, System.Collections.IEnumerator> call)
		{
			var r = new GameObject("Request").AddComponent<Receiver>();
			DApiAccess api = r.gameObject.AddComponent<DApiAccess>();
			api.SetSendMsg(r.gameObject, "Received");
			r.StartCoroutine(call(api));
			Run(() => r.result != null);
			return r.result;
		}

		static void Ok(DApiAccessResult p) { Assert.True(p.code == DApiAccessResult.EnumResult.RECEV_OK, p.code + ": " + p.msg); }

		/// Where a request made by the test reports (through SetSendMsg), as a screen would.
		class Receiver : MonoBehaviour
		{
			public DApiAccessResult result;
			void Received(DApiAccessResult p) { result = p; }
		}

		/// Another player, with a dragon leading its team.
		static GameServer.Player Other(string name, int dragon = 1)
		{
			GameServer.Player p = Server.CreatePlayer(name);
			lock (Server.Store) p.Team.Add(dragon);
			return p;
		}

		/// pal asks, me accepts: friends on both sides, and me's list loaded.
		static void BeFriends(GameServer.Player me, GameServer.Player pal)
		{
			Call(api => api.SetFriendStatus(pal.Uid, me.Uid, 1));
			Call(api => api.SetFriendStatus(me.Uid, pal.Uid, PlayerFriendStatus.Friend));
			Call(api => api.GetPlayerFriendLists(me.Uid));
		}

		static List<GameServer.Gift> Gifts(int from, int to)
		{
			lock (Server.Store) return Server.Store.Gifts.Where(g => g.From == from && g.To == to).ToList();
		}

		// ---- jobs: friends ----

		[Fact]
		public void FindAPlayerByIdAndSendAFriendRequest()
		{
			GameServer.Player me = Start("Finder");
			GameServer.Player pal = Other("Pal");
			var search = Social(SocialCategoryTab.TAB.FriendSearch)._friendSearch.GetComponent<FriendSearch>();
			((UILabel)Get(search, "_friendId")).text = pal.Uid.ToString();
			Press(search, "BtnSearch", () => Last<SocialFriendDetail>() != null);

			SocialFriendDetail detail = Last<SocialFriendDetail>();
			Assert.Equal("Pal", Text(detail, "_userName"));
			Assert.Equal(SocialFriendDetail.FriendDetailMode.StNoFriend, detail._mode);

			Press(detail, "Btn1", () => DApiReceiverData.playerFriendDatas.Any(f => f.friendId == pal.Uid));
			Assert.Equal(1, Link(me.Uid, pal.Uid).Status);
			Assert.Equal(3, Link(pal.Uid, me.Uid).Status);
			Assert.Equal(1, DApiReceiverData.playerFriendDatas.Single(f => f.friendId == pal.Uid).status);
		}

		[Fact]
		public void AcceptOrRefuseRequestsThenFavouriteAndRemoveAFriend()
		{
			GameServer.Player me = Start("Host");
			GameServer.Player pal = Other("Pal"), cara = Other("Cara");
			Call(api => api.SetFriendStatus(pal.Uid, me.Uid, 1));
			Call(api => api.SetFriendStatus(cara.Uid, me.Uid, 1));
			Call(api => api.GetPlayerFriendLists(me.Uid));
			SocialMainGUI social = Social(SocialCategoryTab.TAB.FriendApplication);
			Func<GameServer.Player, FriendRequestCard> card = p => UnityEngine.Object.FindObjectsOfType<FriendRequestCard>().Single(c => c.GetPlayerFriendData().friendId == p.Uid);

			Press(card(pal), "AcceptBtn");
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Link(me.Uid, pal.Uid).Status == 2);
			Press(card(cara), "RemoveBtn");
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Link(me.Uid, cara.Uid) == null);
			Assert.Equal(2, Link(pal.Uid, me.Uid).Status);
			Assert.Equal(1, FriendUtil.GetFriendCount());

			// The friend list: the friend's card opens the detail, which marks a favourite.
			Tab(SocialCategoryTab.TAB.FrinedList);
			Last<FriendListCard>().SendMessage("OnClick");
			SocialFriendDetail detail = Last<SocialFriendDetail>();
			Press(detail, "Btn2", () => Link(me.Uid, pal.Uid).Favorite == 1);
			Run(() => detail._mode == SocialFriendDetail.FriendDetailMode.StYesFavorites);

			Press(detail, "Btn2", () => Link(me.Uid, pal.Uid).Favorite == 0);
			Run(() => detail._mode == SocialFriendDetail.FriendDetailMode.StNoFavorites);
			Press(detail, "Btn1");
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Link(me.Uid, pal.Uid) == null);
			Run(() => social.gameObject.activeSelf);
			Assert.Equal(0, FriendUtil.GetFriendCount());
		}

		[Fact]
		public void SendAFreeGiftThenClaimAFriendsGiftWithNoVideoToShow()
		{
			GameServer.Player me = Start("Giver");
			GameServer.Player pal = Other("Pal");
			BeFriends(me, pal);
			SocialMainGUI social = Social(SocialCategoryTab.TAB.FrinedList);

			FriendListCard card = Last<FriendListCard>();
			Press(card, "GiftBtn");
			Press(Last<SendGiftPopup>(), "JewelBtn", () => Gifts(me.Uid, pal.Uid).Count == 1);
			Run(() => DApiReceiverData.playerData.friendGiftSendList.Count == 1);
			Assert.Equal(1, Gifts(me.Uid, pal.Uid)[0].Jewel);
			Assert.Equal(1, SocialFriendList.sendGiftJewelCount);
			Assert.False(((FreeGiftButton)Get(card, "_freeGiftButton")).GetComponent<Collider>().enabled);

			// The friend's gift: found by GiftManager, claimed in the gift dialog. The stand-in has no
			// video to show, so the claim goes through without one.
			Call(api => api.SetSendGift(pal.Uid, me.Uid, SendGiftKind.Jewel, 1));
			GiftManager gifts = new GameObject("GiftManager").AddComponent<GiftManager>();
			Run();
			gifts.CheckGiftNow();
			Run(() => GiftManager.ExistsActiveGiftList());
			Prefab<GiftMovieDialog>(GiftMovieDialog.PB_PATH);
			Prefab<GiftMovieCard>(GiftMovieCard.PB_PATH);
			Prefab<MovieRewardDialog>("Prefab/Dialog/MovieRewardDialog");
			long jewels = DApiReceiverData.playerData.statusInfo.jewels;
			Press(social, "GiftButton");
			Press(Last<GiftMovieCard>(), "ReceiveButton", () => DApiReceiverData.playerData.statusInfo.jewels == jewels + 1);
			Assert.Equal(1, Gifts(pal.Uid, me.Uid)[0].Status);
			Assert.False(GiftManager.ExistsGiftList());
		}

		// ---- jobs: guilds ----

		[Fact]
		public void MakeAGuildForItsCoinsThenEditIt()
		{
			GameServer.Player me = Start("Leader", 1500);
			GuildDialog dialog = Guild();
			GuildMake make = (GuildMake)Get(dialog, "_guildMake");
			Assert.True(make.gameObject.activeInHierarchy);

			// Typing the name shows it in the field's label too.
			((UIInput)Get(make, "_guildNameInput")).value = "Raptors";
			((UILabel)Get(make, "_guildNameValue")).text = "Raptors";
			Press(make, "MakeBtn");
			Press(Last<AlertBt2Dialog>(), "OKButton", () => GuildManager.isJoinGuild);
			Assert.Equal(500, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal("Raptors", GuildManager.guildBaseInfo.name);
			GameServer.Guild guild;
			lock (Server.Store) guild = Server.Store.GuildOf(me.Uid);
			Assert.Equal(guild.Id, GuildManager.GetGuildId());
			Assert.Equal((int)GuildSettingParam.GuildRole.Leader, GuildManager.GetUserRole(me.Uid));

			// The guild's page (from the chat's info button), then its settings.
			GameObject info = Prefab<GuildInfoTreasureDialog>(GuildInfoTreasureDialog.PREFAB_PATH);
			Arrays(info.GetComponent<GuildInfoTreasureDialog>().tab, 2);
			Prefab<GuildInfoCard>("Prefab/Guild/GuildInfoCard");
			Prefab<GuildEditDialog>("Prefab/Guild/GuildEditDialog");
			Assert.False(Dialog.BusyDialog(), "busy " + string.Join(",", UnityEngine.Object.FindObjectsOfType<Dialog>().Select(d => d.name + ":" + d.gameObject.activeInHierarchy)));
			Press((GuildChat)Get(dialog, "_guildChat"), "InfoBtn", () => GuildInfoTreasureDialog.GetGUI() != null);
			Tab(GuildInfoTreasureDialog.GetGUI().tab, 0);
			GuildInfoDialog page = Last<GuildInfoDialog>();
			Assert.True(((GameObject)Get(page, "_settingBtn")).activeSelf);
			Press(page, "SettingBtn", () => Text(Last<GuildEditDialog>(), "_guildNameValueLabel") == "Raptors");

			GuildEditDialog edit = Last<GuildEditDialog>();
			((UIInput)Get(edit, "_descriptionInputForMobile")).value = "We hatch eggs";
			((UILabel)Get(edit, "_descriptionValueLabel")).text = "We hatch eggs";
			Press(edit, "TypeRightEditBtn");
			Press(edit, "EditBtnGuild", () => guild.Introduction == "We hatch eggs");
			Assert.Equal((int)GuildSettingParam.GuildType.ApplicationRequired, guild.Type);
		}
	}
}
