/*
 * Drives the game's friend, guild and sign-in screens end to end inside the test process. A scene
 * is assembled from GameObjects, the screens run their own code frame by frame through EngineLoop,
 * and their requests go to the shared GameServer, whose Store the tests then read. Wire and Arrays
 * fill a script's empty serialized fields and arrays with child objects by reflection, and Prefab
 * and MapPrefab register such hierarchies under resource paths so the game's Resources.Load calls
 * find them. Start clears the game's static state and logs a fresh player in before Social or
 * Guild opens a screen, and Press and Tab act on it. Run advances frames until a condition holds
 * and fails on any exception EngineLoop recorded.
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
	/// Jobs of the social part: friends (search, requests, favourites, free gifts, visits), guilds
	/// (make, search, join, leave, edit, members, invitations, chat, ranking, treasure) and the
	/// Facebook sign-in, against the server stand-in.
	/// </summary>
	public class SocialTests
	{
		/// <summary>
		/// Every test uses this one server from TestServer. Start clears only client state, so a
		/// second Start in one test (as in the invitation and town-visit tests) leaves the first
		/// player's records on the server.
		/// </summary>
		static GameServer.Server Server { get { return TestServer.Server; } }

		// ---- what the scene, the inspector and the prefabs would hold ----

		/// Gives each empty GameObject or Component field the inspector would wire a child of its
		/// own, named after the field, with a collider (the buttons); the game's own scripts so
		/// made are wired in turn.
		static T Wire<T>(T c, int depth = 0) where T : Component
		{
			// Walks from the script's own type up to, but not including, MonoBehaviour, so private
			// serialized fields declared on the game's base classes are filled too. DeclaredOnly
			// gives each field only under the type that declares it. For a component not derived
			// from MonoBehaviour the walk ends at null instead.
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only fields the inspector would show (public, or marked SerializeField) are
					// filled, and only while empty. The value is compared as a UnityEngine.Object,
					// so Unity's equality counts a destroyed object as empty. A non-Object value
					// such as an int becomes null here and is left to the type check below.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) as UnityEngine.Object != null) continue;
					Type type = f.FieldType;
					// Only a GameObject or a concrete Component type can be made. Strings,
					// numbers, arrays, lists and abstract component types are skipped; arrays are
					// left to Arrays.
					if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) continue;
					// The child is named after the field and gets a BoxCollider, which the
					// free-gift test later reads through GetComponent<Collider>.
					var child = new GameObject(f.Name);
					child.transform.parent = c.transform;
					child.AddComponent<BoxCollider>();
					// A list sits in a scroll view; a list's parent object is one.
					if (type == typeof(UIGrid) || type == typeof(UITable)) child.transform.parent = Child(c.transform, f.Name + "ScrollView").AddComponent<UIScrollView>().transform;
					// The name match ignores case, so "giftGridParent" and "GiftGridParent" both
					// get a UIScrollView on their own child. A UIGrid or UITable field's child has
					// by now been moved under a "<field>ScrollView" object that holds a
					// UIScrollView.
					if (f.Name.EndsWith("GridParent", StringComparison.OrdinalIgnoreCase)) child.AddComponent<UIScrollView>();
					// A GameObject field takes the child itself, and a Transform field takes the
					// child's transform, since a second Transform cannot be added. Any other type
					// first reuses a component already there, so a field typed Collider gets the
					// BoxCollider added above rather than a second collider.
					Component made = type == typeof(GameObject) ? null : type == typeof(Transform) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
					f.SetValue(c, made == null ? (object)child : made);
					// Only the game's own scripts (same assembly as SocialMainGUI) are wired in
					// turn, and only while depth is 0 or 1. At most three levels of scripts get
					// their fields filled, and NGUI and Unity components are left as added.
					if (made is MonoBehaviour && type.Assembly == typeof(SocialMainGUI).Assembly && depth < 2) Wire(made, depth + 1);
				}
			return c;
		}

		/// A list panel of the social screen: the script on the panel object, over its scrolled grid.
		static T Panel<T>(GameObject panel) where T : Component
		{
			// The anchor, scroll view and grid are made along the fixed path
			// TopAnchor/Scroll/ScrollView/Grid before the panel's script is added. Child reuses
			// any segment that exists, and each segment it makes also carries a BoxCollider and a
			// UIWidget.
			Child(panel.transform, "TopAnchor").AddComponent<UIAnchor>();
			Child(panel.transform, "TopAnchor/Scroll/ScrollView").AddComponent<UIScrollView>();
			Child(panel.transform, "TopAnchor/Scroll/ScrollView/Grid").AddComponent<UIGrid>();
			return Wire(panel.AddComponent<T>());
		}

		/// Gives each empty array of objects or components n children of its own (tabs and their widgets).
		static T Arrays<T>(T c, int n) where T : Component
		{
			// Unlike Wire, only this type's fields are read, with no check for SerializeField.
			// GetFields does not return private fields declared on base classes, so those arrays
			// stay as they are.
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// GetElementType is null for anything that is not an array (a List<T> included),
				// so only arrays of GameObject or of a Component type go on.
				Type e = f.FieldType.GetElementType();
				if (e == null || !(e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e))) continue;
				// A sized array of empty slots keeps its size.
				Array a = f.GetValue(c) as Array;
				// An array whose first slot is set counts as filled and is kept whole; later slots
				// are not checked.
				if (a != null && a.Length > 0 && a.GetValue(0) != null) continue;
				// A null or zero-length array becomes n empty slots. An existing sized array keeps
				// its length, so five inspector slots give five children whatever n is.
				if (a == null || a.Length == 0) a = Array.CreateInstance(e, n);
				for (int i = 0; i < a.Length; i++)
				{
					// The child is named after the field and the slot index, such as "tabToggle0".
					// Child reuses one of that name, so a second call adds no duplicate.
					GameObject item = Child(c.transform, f.Name + i);
					a.SetValue(e == typeof(GameObject) ? (object)item : item.GetComponent(e) ?? item.AddComponent(e), i);
				}
				// A new array from CreateInstance is not yet the field's value, so it is written
				// back here; for an existing array the same array is written.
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
			// The menu's object stays inactive while its fields are filled. Unity defers Awake and
			// OnEnable on an inactive object, so MainGUI's run only at SetActive(true) below, with
			// every reference in place.
			gui.SetActive(false);
			gui.transform.parent = camera.transform;
			var main = gui.AddComponent<MainGUI>();
			// Fixtures fills the badge fields first, and Wire keeps them because it fills only
			// empty fields.
			Fixtures.MainGuiBadges(main);
			Wire(main);
			Arrays(main, 1);
			// _tutorialWindow is the GameObject Wire made for that field; the Tutorial script is
			// added to it by hand.
			main._tutorialWindow.AddComponent<Tutorial>();
			gui.SetActive(true);
			return main;
		}

		/// The social screen (Prefab/Social/Social, its four panels under a UI root), opened from the
		/// town's menu on the given tab.
		static SocialMainGUI Social(SocialCategoryTab.TAB tab)
		{
			// Each prefab the social screen may load is registered before the screen is
			// instantiated, so Resources.Load of its path finds something to copy.
			Prefab<StatusPanel>("Prefab/Common/StatusPanel");
			// The detail dialog gets a "StatusBg" child, and InButton then moves its two button
			// labels into button objects of their own.
			GameObject detail = Prefab<SocialFriendDetail>(SocialFriendDetail.PREFAB_PATH, "StatusBg");
			InButton(detail.GetComponent<SocialFriendDetail>()._btn1Labal);
			InButton(detail.GetComponent<SocialFriendDetail>()._btn2Labal);
			Prefab<FriendListCard>(FriendListCard.PREFAB_PATH);
			Prefab<FriendRequestCard>(FriendRequestCard.PREFAB_PATH);
			Prefab<SendGiftPopup>(SendGiftPopup.PB_PATH);
			var root = new GameObject("Social");
			// The template stays inactive, so its scripts never run. Unity's Instantiate gives an
			// inactive copy of an inactive object.
			root.SetActive(false);
			root.AddComponent<UIRoot>();
			var go = Child(root.transform, "SocialMainGUI");
			Child(go.transform, "StatusBg");
			var gui = go.AddComponent<SocialMainGUI>();
			// Set at the fixed path Badge/Count before Wire runs, so Wire leaves it alone.
			gui._friendRequestBadge = Child(go.transform, "Badge/Count").AddComponent<UILabel>();
			Wire(gui);
			// Four tab slots; Tab casts the SocialCategoryTab value to an index into this array.
			Arrays(gui.tab, 4);
			// Each list panel gets its scrolled grid and wired script on the object Wire made for
			// that field, and is then deactivated in the template.
			Panel<SocialFriendList>(gui._friendList).gameObject.SetActive(false);
			Panel<FriendSearch>(gui._friendSearch).gameObject.SetActive(false);
			Panel<FriendRequest>(gui._friendRequest).gameObject.SetActive(false);
			Resources.Register("Prefab/Social/Social", root);

			// What the menu's SetSocialPage does once its loading cover is up.
			MainGUI main = Town();
			// Instantiate copies the whole hierarchy, and Unity points references between objects
			// inside it at the copies. The clone's wired fields therefore refer to the clone's own
			// children.
			var social = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefab/Social/Social"));
			social.GetComponentInChildren<SocialMainGUI>().Init(main.transform.root.gameObject, tab);
			Tab(tab);
			// Returns the static SocialMainGUI.socialMainGUI, which Tab above already reads,
			// rather than a component looked up on the copy.
			return SocialMainGUI.socialMainGUI;
		}

		/// The guild room (Prefab/Guild/GuildRoom: the dialog, its views and tab bar), opened from the
		/// town's menu on the chat tab, as MainGUI does; run until its first requests are answered.
		static GuildDialog Guild()
		{
			// Made first; the chat test reads it through ChatManager.GetChatManager.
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
			// _alertMsg is set by name at GuildDialog/Alert/Message before Wire, so Wire keeps it.
			Set(dialog, "_alertMsg", Child(room.transform, "GuildDialog/Alert/Message").AddComponent<UILabel>());
			Child(room.transform, "GuildDialog/Alert").AddComponent<UIPanel>();
			Wire(dialog);
			// Three tab slots; the tests index them with GuildCategoryTab values.
			Arrays(dialog.tab, 3);
			// The ranking's wrapped list holds a few cards that it fills as they scroll in.
			var wrap = (UIWrapContent)Get(Get(dialog, "_guildRanking"), "con");
			// The cards are children of the UIWrapContent that Wire made for the ranking's "con"
			// field while recursing into _guildRanking.
			for (int i = 0; i < 3; i++) Wire(Child(wrap.transform, "Card" + i).AddComponent<GuildRankingCard>());
			Resources.Register(GuildRoom.PB_PATH, room);

			MainGUI main = Town();
			var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(GuildRoom.PB_PATH));
			go.GetComponentInChildren<GuildRoom>().Initalize(GuildCategoryTab.TAB.CHAT, main.transform.root.gameObject);
			// Runs until GuildManager.isWaitLatest turns true, then a further 60 frames so the
			// replies after it are handled too.
			Run(() => GuildManager.isWaitLatest);
			Run();
			return GuildDialog.GetGuildDialog();
		}

		/// Taps a tab of the social screen.
		static void Tab(SocialCategoryTab.TAB tab) { Tab(SocialMainGUI.socialMainGUI.tab, (int)tab); }

		/// Taps a tab: its toggle goes on, the others off, and the tab bar hears of it.
		static void Tab(TabBase bar, int tab)
		{
			// Only the toggle at index tab is on. SendMessage then calls ChangeTab on every script
			// of the bar's object, and 60 frames run.
			for (int i = 0; i < bar.tabToggle.Length; i++) bar.tabToggle[i].value = i == tab;
			bar.SendMessage("ChangeTab");
			Run();
		}

		/// The prefab at path: the script wired, and children at the given paths (each with a
		/// collider and a widget, as buttons have).
		static GameObject Prefab<T>(string path, params string[] children) where T : Component
		{
			// The object takes the path's last segment as its name, so "Prefab/Common/StatusPanel"
			// gives "StatusPanel". It stays inactive so the template's script never wakes.
			var go = new GameObject(Path.GetFileName(path));
			go.SetActive(false);
			go.AddComponent<UIAnchor>();
			go.AddComponent<UIPanel>();
			// Children are made before the script is added, so they are already in the hierarchy
			// when Wire fills the script's fields.
			foreach (string child in children) Child(go.transform, child);
			Wire(go.AddComponent<T>());
			Resources.Register(path, go);
			return go;
		}

		/// <summary>
		/// Walks a slash-separated path down from parent, making each missing segment with a
		/// BoxCollider and a UIWidget and reusing those that exist. Transform.Find with a single
		/// name looks at direct children only, so "TopAnchor/Scroll" makes two objects the first
		/// time and none the second. Returns the last segment's object.
		/// </summary>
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
			// A label named "Label" under "Row" gets a new sibling "ButtonLabel" under Row and is
			// moved into it; the button has the collider and widget Child gives.
			Transform button = Child(label.transform.parent, "Button" + label.name).transform;
			label.transform.parent = button;
		}

		/// <summary>
		/// Searches from the object's own type up through its base types, because GetField with
		/// NonPublic does not return a base class's private fields; the most derived match wins. An
		/// unknown name throws MissingFieldException, so a renamed field fails the test at once.
		/// </summary>
		static void Set(object o, string field, object value)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(o, value); return; }
			}
			throw new MissingFieldException(field);
		}

		/// <summary>
		/// Reads a field the same way Set writes one, and also finds static fields, for which the
		/// object passed to GetValue is ignored.
		/// </summary>
		static object Get(object o, string field)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(o);
			}
			throw new MissingFieldException(field);
		}

		/// <summary>
		/// Throws InvalidCastException if the field holds anything but a UILabel, and
		/// NullReferenceException if it is empty.
		/// </summary>
		static string Text(object o, string field) { return ((UILabel)Get(o, field)).text; }

		/// Presses a button as NGUI does (ButtonMessageReceiver), then lets the requests run.
		static void Press(Component ui, string button, Func<bool> until = null)
		{
			// SendMessage calls ButtonMessageReceiver, with the button's name, on every script of
			// the component's object.
			ui.SendMessage("ButtonMessageReceiver", button);
			Run(until);
		}

		/// Runs frames until the condition holds (or a while, for the server's replies), then a second
		/// more for the screen to settle (dialogs close in half a second).
		static void Run(Func<bool> until = null)
		{
			// With a condition, runs at most 100000 frames and stops early once EngineLoop has
			// recorded any exception. A failure in the game then shows as that exception in
			// Assert.Empty below; "timed out" means the condition never held and nothing was
			// thrown.
			if (until != null) Assert.True(EngineLoop.RunUntil(() => until() || EngineLoop.Exceptions.Count > 0, 100000), "timed out");
			// Adds 30 frames after a met condition and 60 when there is none, so a wait runs at
			// most 100000 plus 30 frames.
			EngineLoop.RunFrames(until == null ? 60 : 30);
			Assert.Empty(EngineLoop.Exceptions);
		}

		/// <summary>
		/// Null when none exists. FindObjectsOfType returns active objects only.
		/// </summary>
		static T Last<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

		// ---- the device, the player and the server ----

		static Friendship Link(int from, int to)
		{
			// Links are keyed by the (from, to) pair, so each direction has its own row. Null
			// means no row, which the tests read as refused or removed. The two values are copied
			// into a record so assertions run outside the lock.
			lock (Server.Store) return Server.Store.Friends.TryGetValue((from, to), out GameServer.Friendship f) ? new Friendship(f.Status, f.Favorite) : null;
		}

		record Friendship(int Status, int Favorite);

		/// A started game: the objects of the "GameObjects" prefab, the master data from the server,
		/// and a logged-in player with the given coins. Returns the server's record of the player.
		static GameServer.Player Start(string name, int coins = 0)
		{
			// The game keeps the player, dialog counts, action state, map load flag and guild in
			// static fields that outlive a test, so each is reset before the new player logs in.
			EngineLoop.Reset();
			PlayerPrefs.DeleteAll();
			Dialog.SetBusy(false);
			Dialog.dialogCountReset();
			ActionManager.Finish();
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			StageDirectorWithServer.makeMapObjectLoadEnd = false;
			GuildManager.SetGuildBaseInfo(null);
			GuildManager.SetIsJoinGuild(false);

			Fixtures.Resident();
			new GameObject("DinoDateTimeReceiver").AddComponent<DinoDateTime>();
			Prefab<AlertBt1Dialog>(AlertBt1Dialog.PB_PATH);
			Prefab<AlertBt2Dialog>(AlertBt2Dialog.PB_PATH);
			// Waits up to 300 frames for the date receiver's flag. No assertion follows, so if the
			// flag never comes the calls below go on without it.
			EngineLoop.RunUntil(() => DinoDateTime.getFlag, 300);

			// Master data comes through the same request code the game uses, and each reply must
			// be RECEV_OK.
			Ok(Call(api => api.GetAllMasterData()));
			Ok(Call(api => api.GetUserMasterGoal(0, 1, 4)));

			// The player is created on the server first. Its uid and token are then stored on the
			// device, as a logged-in device holds them.
			GameServer.Player me = Server.CreatePlayer(name);
			AccountManager.SetStoragePlayerId(me.Uid);
			AccountManager.SetAuthenticationToken(me.Token);
			var init = new GameObject("DinoDataInit").AddComponent<DinoDataInit>();
			init.StartCoroutine(init.PlayerDataInit(me.Uid, name, 1));
			// PlayerDataInit runs as a coroutine on its own object; the wait ends when the loaded
			// player data carries the new uid.
			Run(() => DApiReceiverData.playerData.playerNo == me.Uid);
			// The first map, saved, then loaded back as the login does.
			Ok(Call(api => api.InitMapInfoData()));
			// SetPlayerData saves the map InitMapInfoData built, and GetPlayerStatusData reads the
			// status back.
			Ok(Call(api => api.SetPlayerData(me.Uid, 1, AccountManager.SetSendPlayerData(), false)));
			Ok(Call(api => api.GetPlayerStatusData(me.Uid, false)));
			// Set on the client's copy after the status read, so that read does not overwrite it.
			DApiReceiverData.playerData.statusInfo.coins = coins;
			// Goals play no part here.
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[0];
			// The friend list starts empty; tests that need friends load it with
			// GetPlayerFriendLists.
			DApiReceiverData.playerFriendDatas = new List<PlayerFriendData>();
			// The town loads the league standing on opening.
			DApiReceiverData.leagueInfo = (ArenaBattle.LeagueInfo)Call(api => api.GetLeagueInfo(me.Uid)).apiObjData;
			return me;
		}

		/// A request the test makes itself (as another device, or what the login did), run to its reply.
		static DApiAccessResult Call(Func<DApiAccess, System.Collections.IEnumerator> call)
		{
			// Each request gets its own object carrying both the Receiver and the DApiAccess.
			// SetSendMsg points the reply at Receiver.Received by message name.
			var r = new GameObject("Request").AddComponent<Receiver>();
			DApiAccess api = r.gameObject.AddComponent<DApiAccess>();
			api.SetSendMsg(r.gameObject, "Received");
			r.StartCoroutine(call(api));
			// Run fails the test on a timeout or on a recorded exception, but an error reply is
			// returned as it is, which is why callers wrap the result in Ok.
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
			// The dragon's id is added to the new player's team under the store lock, as every
			// store write here is.
			lock (Server.Store) p.Team.Add(dragon);
			return p;
		}

		/// pal asks, me accepts: friends on both sides, and me's list loaded.
		static void BeFriends(GameServer.Player me, GameServer.Player pal)
		{
			// The asker's row gets status 1, the other side answers with
			// PlayerFriendStatus.Friend, and me's list is read into the client. None of the three
			// results is checked with Ok.
			Call(api => api.SetFriendStatus(pal.Uid, me.Uid, 1));
			Call(api => api.SetFriendStatus(me.Uid, pal.Uid, PlayerFriendStatus.Friend));
			Call(api => api.GetPlayerFriendLists(me.Uid));
		}

		static List<GameServer.Gift> Gifts(int from, int to)
		{
			// ToList runs inside the lock, so callers get a snapshot rather than a query over the
			// live store.
			lock (Server.Store) return Server.Store.Gifts.Where(g => g.From == from && g.To == to).ToList();
		}

		// ---- jobs: friends ----

		[Fact]
		public void FindAPlayerByIdAndSendAFriendRequest()
		{
			GameServer.Player me = Start("Finder");
			GameServer.Player pal = Other("Pal");
			// Opens the social screen on the search tab and takes the FriendSearch script of its
			// search panel; the uid typed below is the other player's.
			var search = Social(SocialCategoryTab.TAB.FriendSearch)._friendSearch.GetComponent<FriendSearch>();
			((UILabel)Get(search, "_friendId")).text = pal.Uid.ToString();
			Press(search, "BtnSearch", () => Last<SocialFriendDetail>() != null);

			SocialFriendDetail detail = Last<SocialFriendDetail>();
			Assert.Equal("Pal", Text(detail, "_userName"));
			// This mode means the found player is not a friend yet, and it is in this mode that
			// Btn1 sends the request.
			Assert.Equal(SocialFriendDetail.FriendDetailMode.StNoFriend, detail._mode);

			// Waits until the client's friend list holds an entry for the found player.
			Press(detail, "Btn1", () => DApiReceiverData.playerFriendDatas.Any(f => f.friendId == pal.Uid));
			// The server keeps both directions: status 1 on the sender's row and 3 on the
			// receiver's. The client's entry matches the sender's row.
			Assert.Equal(1, Link(me.Uid, pal.Uid).Status);
			Assert.Equal(3, Link(pal.Uid, me.Uid).Status);
			Assert.Equal(1, DApiReceiverData.playerFriendDatas.Single(f => f.friendId == pal.Uid).status);
		}

		/// <summary>
		/// Two players ask to be friends. One is accepted and one refused through the request cards
		/// and their confirmations, then the friend is made a favourite, unmarked and removed from
		/// the detail dialog.
		/// </summary>
		[Fact]
		public void AcceptOrRefuseRequestsThenFavouriteAndRemoveAFriend()
		{
			GameServer.Player me = Start("Host");
			GameServer.Player pal = Other("Pal"), cara = Other("Cara");
			Call(api => api.SetFriendStatus(pal.Uid, me.Uid, 1));
			Call(api => api.SetFriendStatus(cara.Uid, me.Uid, 1));
			Call(api => api.GetPlayerFriendLists(me.Uid));
			SocialMainGUI social = Social(SocialCategoryTab.TAB.FriendApplication);
			// Finds a request card by its friend id; Single throws if the card is missing or shown
			// twice.
			Func<GameServer.Player, FriendRequestCard> card = p => UnityEngine.Object.FindObjectsOfType<FriendRequestCard>().Single(c => c.GetPlayerFriendData().friendId == p.Uid);

			Press(card(pal), "AcceptBtn");
			// The accept reaches the server only after OK on the two-button alert; the wait ends
			// when the host's row reads status 2.
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Link(me.Uid, pal.Uid).Status == 2);
			Press(card(cara), "RemoveBtn");
			// Refusing removes the host's row entirely, so Link returns null.
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Link(me.Uid, cara.Uid) == null);
			Assert.Equal(2, Link(pal.Uid, me.Uid).Status);
			// Only the accepted player counts; the refused request is not a friend.
			Assert.Equal(1, FriendUtil.GetFriendCount());

			// The friend list: the friend's card opens the detail, which marks a favourite.
			Tab(SocialCategoryTab.TAB.FrinedList);
			Last<FriendListCard>().SendMessage("OnClick");
			SocialFriendDetail detail = Last<SocialFriendDetail>();
			// Btn2 toggles the favourite. The press waits for the server's flag, and the Run after
			// it waits until the dialog shows the new mode.
			Press(detail, "Btn2", () => Link(me.Uid, pal.Uid).Favorite == 1);
			Run(() => detail._mode == SocialFriendDetail.FriendDetailMode.StYesFavorites);

			Press(detail, "Btn2", () => Link(me.Uid, pal.Uid).Favorite == 0);
			Run(() => detail._mode == SocialFriendDetail.FriendDetailMode.StNoFavorites);
			// With favourites off, Btn1 asks to remove the friend, and the alert's OK confirms it.
			Press(detail, "Btn1");
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Link(me.Uid, pal.Uid) == null);
			// Waits until the social screen's object is active again before counting.
			Run(() => social.gameObject.activeSelf);
			Assert.Equal(0, FriendUtil.GetFriendCount());
		}

		/// <summary>
		/// Sends a free jewel gift from a friend's card, then claims a gift the friend sent through
		/// GiftManager and the gift dialog.
		/// </summary>
		[Fact]
		public void SendAFreeGiftThenClaimAFriendsGiftWithNoVideoToShow()
		{
			GameServer.Player me = Start("Giver");
			GameServer.Player pal = Other("Pal");
			BeFriends(me, pal);
			SocialMainGUI social = Social(SocialCategoryTab.TAB.FrinedList);

			FriendListCard card = Last<FriendListCard>();
			Press(card, "GiftBtn");
			// JewelBtn in the popup sends the gift; the wait ends once the server holds exactly
			// one gift from me to pal.
			Press(Last<SendGiftPopup>(), "JewelBtn", () => Gifts(me.Uid, pal.Uid).Count == 1);
			// The client records the send in friendGiftSendList, the list CheckGiftCount reads to
			// close the free-gift button.
			Run(() => DApiReceiverData.playerData.friendGiftSendList.Count == 1);
			Assert.Equal(1, Gifts(me.Uid, pal.Uid)[0].Jewel);
			Assert.Equal(1, SocialFriendList.sendGiftJewelCount);
			// After the send, the card's free-gift button has its collider disabled, so it takes
			// no more taps.
			Assert.False(((FreeGiftButton)Get(card, "_freeGiftButton")).GetComponent<Collider>().enabled);

			// The friend's gift: found by GiftManager, claimed in the gift dialog. The stand-in has no
			// video to show, so the claim goes through without one.
			Call(api => api.SetSendGift(pal.Uid, me.Uid, SendGiftKind.Jewel, 1));
			// The manager is made only after the incoming gift exists on the server, and 60 frames
			// run before it is asked to check.
			GiftManager gifts = new GameObject("GiftManager").AddComponent<GiftManager>();
			Run();
			gifts.CheckGiftNow();
			Run(() => GiftManager.ExistsActiveGiftList());
			Prefab<GiftMovieDialog>(GiftMovieDialog.PB_PATH);
			Prefab<GiftMovieCard>(GiftMovieCard.PB_PATH);
			Prefab<MovieRewardDialog>("Prefab/Dialog/MovieRewardDialog");
			// The balance before the claim; the claim must add exactly one.
			long jewels = DApiReceiverData.playerData.statusInfo.jewels;
			Press(social, "GiftButton");
			Press(Last<GiftMovieCard>(), "ReceiveButton", () => DApiReceiverData.playerData.statusInfo.jewels == jewels + 1);
			// The friend's gift record reads status 1 after the claim, and the client's gift list
			// is empty.
			Assert.Equal(1, Gifts(pal.Uid, me.Uid)[0].Status);
			Assert.False(GiftManager.ExistsGiftList());
		}

		/// <summary>
		/// A jewel and a stone gift sit in the gift dialog. The jewel's card is pressed, and while
		/// that claim still awaits its reply the stone's card is pressed too.
		/// </summary>
		[Fact]
		public void AnotherGiftCardPressedWhileAClaimIsSentLeavesThatClaimItsOwnReward()
		{
			GameServer.Player me = Start("Claimer");
			GameServer.Player pal = Other("Pal"), bea = Other("Bea");
			BeFriends(me, pal);
			BeFriends(me, bea);
			Call(api => api.SetSendGift(pal.Uid, me.Uid, SendGiftKind.Jewel, GiftManager.SEND_JEWEL_MASTER_ID));
			Call(api => api.SetSendGift(bea.Uid, me.Uid, SendGiftKind.Stone, GiftManager.SEND_STONE_MASTER_ID_3));
			GiftManager gifts = new GameObject("GiftManager").AddComponent<GiftManager>();
			Run();
			gifts.CheckGiftNow();
			// Waits for both gifts to be in GiftManager's list before the dialog opens.
			Run(() => GiftManager.GetGiftList().Count == 2);
			Prefab<GiftMovieDialog>(GiftMovieDialog.PB_PATH);
			Prefab<GiftMovieCard>(GiftMovieCard.PB_PATH);
			Prefab<MovieRewardDialog>("Prefab/Dialog/MovieRewardDialog");
			Press(Social(SocialCategoryTab.TAB.FrinedList), "GiftButton");
			GiftMovieCard[] cards = UnityEngine.Object.FindObjectsOfType<GiftMovieCard>();
			// Cards are told apart by the sender's name in their receive data; the card that is
			// not the jewel's is the stone's.
			GiftMovieCard jewel = cards.Single(c => c.GetGiftReceiveData().friendName == "Pal"), stone = cards.Single(c => c != jewel);
			long jewels = DApiReceiverData.playerData.statusInfo.jewels;

			// The jewel's claim leaves the list as it is sent; the stone's card is pressed before the
			// server answers.
			jewel.SendMessage("ButtonMessageReceiver", "ReceiveButton");
			// No Run here: frames advance only until the list drops to one, the moment the jewel's
			// claim is sent but not yet answered.
			Assert.True(EngineLoop.RunUntil(() => GiftManager.GetGiftList().Count == 1, 100000));
			stone.SendMessage("ButtonMessageReceiver", "ReceiveButton");
			// Unity's == makes a destroyed card equal null, so this waits until either card has
			// been destroyed.
			Run(() => jewel == null || stone == null);
			// Only the jewel's card is gone while the stone's stays, and jewels rose by exactly
			// one, the jewel claim's own reward.
			Assert.True(jewel == null && stone != null);
			Assert.Equal(jewels + 1, DApiReceiverData.playerData.statusInfo.jewels);
			Assert.Equal(1, Gifts(pal.Uid, me.Uid)[0].Status);
		}

		/// A guild the leader makes (open to anyone, or by approval), as GuildMake sends it.
		static GameServer.Guild MakeGuild(GameServer.Player leader, string name, GuildSettingParam.GuildType type = GuildSettingParam.GuildType.Anyone)
		{
			// The new guild has the given name and type as an int, coat of arms 1, empty
			// introduction and tag, and country code "all"; the reply must be RECEV_OK.
			Ok(Call(api => api.createGuild(leader.Uid, new GuildBaseInfo { name = name, type = (int)type, coatArms = 1, Introduction = "", guildTag = "", localCountryCode = "all" })));
			// IsType fails the test when the store has no guild for the leader, and returns the
			// guild typed.
			lock (Server.Store) return Assert.IsType<GameServer.Guild>(Server.Store.GuildOf(leader.Uid));
		}

		/// A guild made by another player.
		static GameServer.Guild OthersGuild(string name, GuildSettingParam.GuildType type) { return MakeGuild(Other(name + " leader"), name, type); }

		static GameServer.Member Member(GameServer.Guild guild, int uid)
		{
			// Null when the uid is not in the guild at all; a petitioner is still listed, with
			// Petition status.
			lock (Server.Store) return guild.Members.FirstOrDefault(m => m.Uid == uid);
		}

		/// The guild's page, opened from a search card.
		static GuildInfoDialog OpenFromSearch(GuildSearch search, string name)
		{
			((UIInput)Get(search, "_searchInputForMobile")).value = name;
			// The name goes into the mobile input field. The search waits until a card exists,
			// then that card is tapped through its own button message.
			Press(search, "SearchBtn", () => Last<GuildSearchCard>() != null);
			Last<GuildSearchCard>().SendMessage("ButtonMessageReceiver", "GuildSearchCard");
			Run(() => GuildInfoTreasureDialog.GetGUI() != null);
			Tab(GuildInfoTreasureDialog.GetGUI().tab, 0);
			return Last<GuildInfoDialog>();
		}

		static void GuildPagePrefabs()
		{
			GameObject info = Prefab<GuildInfoTreasureDialog>(GuildInfoTreasureDialog.PREFAB_PATH);
			// The page's tab bar gets two slots.
			Arrays(info.GetComponent<GuildInfoTreasureDialog>().tab, 2);
			Prefab<GuildInfoCard>("Prefab/Guild/GuildInfoCard");
			Prefab<GuildSearchCard>(GuildSearchCard.PB_PATH);
			Prefab<GuildRequestDialog>("Prefab/Guild/GuildRequestDialog");
		}

		/// A map object's prefab at path: a root holding "GraphicRoot" and "Collider" (the script).
		static T MapPrefab<T>(string path) where T : ObjectCollider
		{
			// The root is named after the path's last segment and kept inactive. The script sits
			// on a "Collider" child beside "GraphicRoot", and traGraphicsRoot points at that
			// graphic root before Wire fills the rest.
			var root = new GameObject(Path.GetFileName(path));
			root.SetActive(false);
			var graphic = Child(root.transform, "GraphicRoot");
			T building = Child(root.transform, "Collider").AddComponent<T>();
			building.traGraphicsRoot = graphic.transform;
			Wire(building);
			Resources.Register(path, root);
			return building;
		}

		/// <summary>
		/// One player saves a map with one obstacle removed, and a second player visits it. The
		/// friend versions of each building are built from the friend's lists, the visitor's own
		/// data stays, and a tap selects nothing.
		/// </summary>
		[Fact]
		public void VisitAFriendsTownBuiltReadOnlyFromTheFriendsLists()
		{
			// Pal cleared one rock of the first map.
			GameServer.Player pal = Start("Pal");
			// Taken before the removal: the entry at index 1 moves to index 0 once index 0 is
			// removed, so the saved map keeps it and drops the other.
			ObstacleData kept = DApiReceiverData.obstacleDataLists[1];
			DApiReceiverData.obstacleDataLists.RemoveAt(0);
			Ok(Call(api => api.SetPlayerData(pal.Uid, 1, AccountManager.SetSendPlayerData(), false)));
			// Start logs in a second player; the first player's saved map stays on the shared
			// server.
			GameServer.Player me = Start("Visitor");
			PlayerData mine = DApiReceiverData.playerData;
			MapPrefab<FriendHabitat>("Prefab/Habitat/FriendHabitatBase");
			// The nest's look (its master's prefab) holds its five egg stands.
			Arrays(MapPrefab<FriendNest>("Prefab/Factory/FriendNestBase").cStand, 5);
			var nestLook = new GameObject("NestLook");
			nestLook.SetActive(false);
			Arrays(nestLook.AddComponent<NestEggPoint>(), 5);
			// The nest's master record names the prefab path of its look, so a look with five egg
			// points is registered under that path.
			Resources.Register(DApiReceiverData.masterNestLists[0].prefabPath, nestLook);
			MapPrefab<FriendLab>("Prefab/Factory/FriendLabBase");
			MapPrefab<FriendFoodHouse>("Prefab/Factory/FriendFoodHouseBase");
			MapPrefab<FriendStorage>("Prefab/Factory/FriendStorageBase");
			MapPrefab<FriendEvolutionTemple>("Prefab/Factory/FriendEvolutionTempleBase");
			MapPrefab<FriendObstacle>("Prefab/Obstacle/FriendObstacleBase");
			MapPrefab<MapPortal>("Prefab/Map/MapPortal");
			MapPrefab<MapGuild>("Prefab/Map/MapGuild");

			// What MainGUI.VisitFriendPlayer sets, then what TipsGUI.MakeFriendMap loads.
			CurrentPlayer.currentEraID = 1;
			// The player kind switches to FRIEND with the friend's uid before the friend's status
			// and map lists are read.
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.FRIEND;
			CurrentPlayer.friendID = pal.Uid;
			CurrentPlayer.InitFriendPlayerData();
			Ok(Call(api => api.GetPlayerStatusData(pal.Uid, true, null)));
			Ok(Call(api => api.GetMapAllLists(pal.Uid)));

			// TipsGUI.MakeMap: the stage over the loaded lists.
			var stage = Child(new GameObject("GameRoot").transform, "StageDirector").AddComponent<StageDirectorWithServer>();
			stage.gameObject.AddComponent<InputDirector>();
			stage.StartCoroutine(stage.Init());
			// Init runs as a coroutine on the stage; the wait ends when its flag says the map
			// objects are made.
			Run(() => StageDirectorWithServer.makeMapObjectLoadEnd);

			// Single throws unless exactly one habitat holds a FriendHabitat.
			FriendHabitat habitat = GameObjectList.habitats.Select(g => g.GetComponentInChildren<FriendHabitat>()).Single();
			Assert.NotNull(GameObjectList.nest.GetComponentInChildren<FriendNest>());
			// The one obstacle on the map is the kept one, so the saved removal came through.
			Assert.Equal(kept.no, GameObjectList.obstacle.Select(g => g.GetComponentInChildren<FriendObstacle>()).Single().cData.no);
			Assert.Equal("Pal", DApiReceiverData.friendPlayerData.playerName);
			// The same reference, not just equal data: the visit left the visitor's own player
			// data in place.
			Assert.Same(mine, DApiReceiverData.playerData);
			// Read-only: its bars and coins are gone, and a tap does nothing.
			Assert.False(habitat.goBarObject);
			// Cleared first, so a tap that selected the habitat would show as non-null.
			ObjectCollider.goSelectedObject = null;
			habitat.SendMessage("NyOnMouseUp");
			Run();
			Assert.Null(ObjectCollider.goSelectedObject);
		}

		// ---- jobs: guilds ----

		[Fact]
		public void MakeAGuildForItsCoinsThenEditIt()
		{
			// The leader starts with 1500 coins. The guild must leave 500, so 1000 are taken.
			GameServer.Player me = Start("Leader", 1500);
			GuildDialog dialog = Guild();
			GuildMake make = (GuildMake)Get(dialog, "_guildMake");
			// The make view shows because the player has no guild yet.
			Assert.True(make.gameObject.activeInHierarchy);

			// Typing the name shows it in the field's label too.
			((UIInput)Get(make, "_guildNameInput")).value = "Raptors";
			((UILabel)Get(make, "_guildNameValue")).text = "Raptors";
			Press(make, "MakeBtn");
			// The request is sent on the alert's OK, and the wait ends once the client counts the
			// guild as joined.
			Press(Last<AlertBt2Dialog>(), "OKButton", () => GuildManager.isJoinGuild);
			Assert.Equal(500, DApiReceiverData.playerData.statusInfo.coins);
			Assert.Equal("Raptors", GuildManager.guildBaseInfo.name);
			GameServer.Guild guild;
			lock (Server.Store) guild = Server.Store.GuildOf(me.Uid);
			Assert.Equal(guild.Id, GuildManager.GetGuildId());
			Assert.Equal((int)GuildSettingParam.GuildRole.Leader, GuildManager.GetUserRole(me.Uid));

			// The guild's page (from the chat's info button), then its settings.
			GuildPagePrefabs();
			((GameObject)Get(Prefab<GuildEditDialog>(GuildEditDialog.PREFAB_PATH).GetComponent<GuildEditDialog>(), "_markIcon")).AddComponent<UISprite>();
			Press((GuildChat)Get(dialog, "_guildChat"), "InfoBtn", () => GuildInfoTreasureDialog.GetGUI() != null);
			Tab(GuildInfoTreasureDialog.GetGUI().tab, 0);
			GuildInfoDialog page = Last<GuildInfoDialog>();
			Assert.True(((GameObject)Get(page, "_settingBtn")).activeSelf);
			// Waits until the edit dialog shows the guild's current name.
			Press(page, "SettingBtn", () => Text(Last<GuildEditDialog>(), "_guildNameValueLabel") == "Raptors");

			GuildEditDialog edit = Last<GuildEditDialog>();
			((UIInput)Get(edit, "_descriptionInputForMobile")).value = "We hatch eggs";
			((UILabel)Get(edit, "_descriptionValueLabel")).text = "We hatch eggs";
			// One press before saving turns the server's type from Anyone to ApplicationRequired,
			// as the last assertion checks.
			Press(edit, "TypeRightEditBtn");
			// EditBtnGuild saves; the wait ends when the server's guild holds the new
			// introduction.
			Press(edit, "EditBtnGuild", () => guild.Introduction == "We hatch eggs");
			Assert.Equal((int)GuildSettingParam.GuildType.ApplicationRequired, guild.Type);
		}

		/// <summary>
		/// A player finds an open guild by part of its name and joins at once, then leaves it from
		/// its page. The player then asks to join a guild that needs approval and stays outside it
		/// as a petitioner.
		/// </summary>
		[Fact]
		public void SearchAGuildJoinItLeaveItThenAskToJoinAnother()
		{
			GameServer.Player me = Start("Joiner");
			GameServer.Guild open = OthersGuild("Stegos", GuildSettingParam.GuildType.Anyone);
			GameServer.Guild strict = OthersGuild("Herd", GuildSettingParam.GuildType.ApplicationRequired);
			GuildPagePrefabs();
			GuildDialog dialog = Guild();
			Tab(dialog.tab, (int)GuildCategoryTab.TAB.SEARCH);
			GuildSearch search = (GuildSearch)Get(dialog, "_guildSearch");

			// "Steg" is only part of the name, and the search still lists the guild.
			GuildInfoDialog page = OpenFromSearch(search, "Steg");
			Assert.Equal("Stegos", Text(page, "_guildNameLabel"));
			// The join button shows for a guild open to anyone.
			Assert.True(((GameObject)Get(page, "_joinBtn")).activeSelf);
			Press(page, "JoinBtn", () => GuildManager.isJoinGuild);
			Assert.Equal(GameServer.Member.Joined, Member(open, me.Uid).Status);
			Assert.Equal(open.Id, GuildManager.GetGuildId());

			// Its page again, from the chat tab the room turns to.
			Tab(dialog.tab, (int)GuildCategoryTab.TAB.CHAT);
			// The page opens again from the chat's info button, now as a member.
			Press((GuildChat)Get(dialog, "_guildChat"), "InfoBtn", () => GuildInfoTreasureDialog.GetGUI() != null);
			Tab(GuildInfoTreasureDialog.GetGUI().tab, 0);
			page = Last<GuildInfoDialog>();
			Assert.True(((GameObject)Get(page, "_secessionBtn")).activeSelf);
			Press(page, "SecessionBtn");
			// After the alert's OK the server has no member row for the player.
			Press(Last<AlertBt2Dialog>(), "OKButton", () => !GuildManager.isJoinGuild);
			Assert.Null(Member(open, me.Uid));

			// Closed; the wait ends when no GuildInfoTreasureDialog is left.
			Press(page, "Close", () => GuildInfoTreasureDialog.GetGUI() == null);
			Tab(dialog.tab, (int)GuildCategoryTab.TAB.SEARCH);
			page = OpenFromSearch(search, "Herd");
			Assert.True(((GameObject)Get(page, "_requestBtn")).activeSelf);
			// The press adds the player as a petitioner, and the client stays outside any guild.
			Press(page, "RequestBtn", () => Member(strict, me.Uid) != null);
			Assert.Equal(GameServer.Member.Petition, Member(strict, me.Uid).Status);
			Assert.False(GuildManager.isJoinGuild);
		}

		/// <summary>
		/// The guild is deleted on the server between listing and tapping its card. The loading
		/// cover the tap shows must go away, and no page may open.
		/// </summary>
		[Fact]
		public void AGuildGoneBeforeItsSearchCardIsTappedTakesTheLoadingCoverAway()
		{
			Start("Seeker");
			GameServer.Guild gone = OthersGuild("Ptero", GuildSettingParam.GuildType.Anyone);
			GuildPagePrefabs();
			GuildDialog dialog = Guild();
			Tab(dialog.tab, (int)GuildCategoryTab.TAB.SEARCH);
			GuildSearch search = (GuildSearch)Get(dialog, "_guildSearch");
			((UIInput)Get(search, "_searchInputForMobile")).value = "Ptero";
			Press(search, "SearchBtn", () => Last<GuildSearchCard>() != null);

			lock (Server.Store) Server.Store.Guilds.Remove(gone.Id);
			Last<GuildSearchCard>().SendMessage("ButtonMessageReceiver", "GuildSearchCard");
			// Checked before any frame runs: the tap itself puts the cover up.
			Assert.True(NowLoading.nowLoadingCamera.enabled);
			Run(() => !NowLoading.nowLoadingCamera.enabled);
			Assert.Null(GuildInfoTreasureDialog.GetGUI());
		}

		[Fact]
		public void TheLeaderTakesOrRefusesRequestsAndPromotesDemotesAndRemovesAMember()
		{
			GameServer.Player me = Start("Chief");
			GameServer.Guild guild = MakeGuild(me, "Pack", GuildSettingParam.GuildType.ApplicationRequired);
			GameServer.Player ann = Other("Ann"), bob = Other("Bob");
			// Two join requests arrive before the leader opens the room, and each must be
			// RECEV_OK.
			Ok(Call(api => api.getGuildJoinRequest(ann.Uid, guild.Id, "let me in")));
			Ok(Call(api => api.getGuildJoinRequest(bob.Uid, guild.Id, "me too")));

			// The requests show in the chat's time line.
			GuildDialog dialog = Guild();
			// Request entries in the chat time line are told apart by GetRequestUid.
			Func<GameServer.Player, GuildChatJoinRequest> request = p => UnityEngine.Object.FindObjectsOfType<GuildChatJoinRequest>().Single(r => r.GetRequestUid() == p.Uid);
			Press(request(ann), "AcceptBtn", () => Member(guild, ann.Uid).Status == GameServer.Member.Joined);
			Press(request(bob), "RejectBtn", () => Member(guild, bob.Uid) == null);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<GuildChatJoinRequest>());
			// The leader and the accepted member count; the rejected request is gone.
			Assert.Equal(2, GuildManager.GetGuildMemberCount(GuildManager.guildBaseInfo.members));

			// Ann's card on the guild's page opens her details, where the leader manages her.
			GuildPagePrefabs();
			// The user detail dialog's empty arrays get five slots each.
			Arrays(Prefab<GuildUserInfoDetailDialog>(GuildUserInfoDetailDialog.PREFAB_PATH).GetComponent<GuildUserInfoDetailDialog>(), 5);
			Press((GuildChat)Get(dialog, "_guildChat"), "InfoBtn", () => GuildInfoTreasureDialog.GetGUI() != null);
			Tab(GuildInfoTreasureDialog.GetGUI().tab, 0);
			// Info cards are named after each member's uid, which is how the accepted member's
			// card is found.
			GuildInfoCard card = UnityEngine.Object.FindObjectsOfType<GuildInfoCard>().Single(c => c.name == ann.Uid.ToString());
			Press(card, "Card", () => Last<GuildUserInfoDetailDialog>() != null);
			GuildUserInfoDetailDialog detail = Last<GuildUserInfoDetailDialog>();

			Press(detail, "PromoteBtn");
			// Each role change needs the alert's OK. The waits read the server's role: SubLeader
			// after promoting, Members after demoting.
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Member(guild, ann.Uid).Role == (int)GuildSettingParam.GuildRole.SubLeader);
			Press(detail, "DemoteBtn");
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Member(guild, ann.Uid).Role == (int)GuildSettingParam.GuildRole.Members);
			Press(detail, "KickBtn");
			// Kicking removes the member row, so Member returns null.
			Press(Last<AlertBt2Dialog>(), "OKButton", () => Member(guild, ann.Uid) == null);
		}

		/// <summary>
		/// A leader invites a friend whose level meets the guild minimum. A second player then gets
		/// an invitation from another guild's leader and accepts it from the mailbox.
		/// </summary>
		[Fact]
		public void TheLeaderInvitesAFriendAndAnInvitedPlayerAcceptsFromTheMailbox()
		{
			// The leader's friend list offers to invite a friend of the guild's level.
			GameServer.Player me = Start("Inviter");
			GameServer.Player pal = Other("Pal");
			// The total experience that the guild's minimum level needs, read from the level
			// table.
			int guildLevelExp = DApiReceiverData.masterPlayerLvUpTotalExpeLists.First(l => l.level == DApiReceiverData.masterGuildMinLv).nesExp;
			// Written into the friend's server data, so the friend's level reads as the guild
			// minimum.
			lock (Server.Store) pal.Data["statusInfo"] = new System.Text.Json.Nodes.JsonObject { ["totalExp"] = guildLevelExp };
			BeFriends(me, pal);
			MakeGuild(me, "Flock");
			// What the login loads of the guild.
			GuildManager.SetGuildBaseInfo((GuildBaseInfo)Call(api => api.GetGuildInfo(me.Uid)).apiObjData);
			GuildManager.SetIsJoinGuild(true);
			// Opened after the guild is loaded, so the friend's card can offer an invitation.
			Social(SocialCategoryTab.TAB.FrinedList);
			FriendListCard card = Last<FriendListCard>();
			Assert.True(card.showInvite);
			// SingleOrDefault is null before the invite and throws if the friend holds two.
			Func<GameServer.GuildInvite> invite = () => { lock (Server.Store) return Server.Store.Invites.SingleOrDefault(i => i.To == pal.Uid); };
			Press(card, "InviteBtn", () => invite() != null);
			Assert.Equal(GuildManager.GetGuildId(), invite().GuildId);

			// Another player is invited to another guild and takes it from the guild room's mailbox.
			me = Start("Invitee");
			GameServer.Guild pack = OthersGuild("Nest", GuildSettingParam.GuildType.ApplicationRequired);
			int chief;
			// The invitation is sent from the first member's uid, the player MakeGuild made
			// leader.
			lock (Server.Store) chief = pack.Members[0].Uid;
			Ok(Call(api => api.InviteGuild(chief, me.Uid, pack.Id, "join us")));
			Prefab<GuildMessageBoxDialog>("Prefab/Guild/GuildMessageBoxDialog");
			Prefab<GuildInviteApproval>(GuildInviteApproval.PB_PATH);
			Prefab<GuildInviteRejection>(GuildInviteRejection.PB_PATH);
			GuildDialog dialog = Guild();
			// The mail badge shows once the room has loaded the pending invitation.
			Assert.True(((GameObject)Get(dialog, "_mailBadgeIcon")).activeSelf);
			Press(dialog, "MailIcon", () => Last<GuildInviteApproval>() != null);
			// Approving joins the player: the server's row reads Joined, and the client's guild id
			// is the inviting guild's.
			Press(Last<GuildInviteApproval>(), "ApprovalBtn", () => GuildManager.isJoinGuild);
			Assert.Equal(GameServer.Member.Joined, Member(pack, me.Uid).Status);
			Assert.Equal(pack.Id, GuildManager.GetGuildId());
		}

		/// <summary>
		/// A message logged through the chat hook appears in the time line, and typed text is
		/// handed to the chat client.
		/// </summary>
		[Fact]
		public void GuildChatShowsTheTimeLineAndSendsThroughTheChatClient()
		{
			GameServer.Player me = Start("Talker");
			GameServer.Guild guild = MakeGuild(me, "Talkers");
			GameServer.Player ann = Other("Ann");
			// The request carries a null message and must still succeed.
			Ok(Call(api => api.getGuildJoinRequest(ann.Uid, guild.Id, null)));
			// What the chat server's hook records of Ann's message.
			var hook = new GameObject("ChatHook").AddComponent<DApiAccess>();
			hook.StartCoroutine(hook.SetChatLog(ann.Uid, guild.Id, "hello all"));
			// Waits, reading under the store lock, until the guild's time line holds the message.
			Run(() => { lock (Server.Store) return guild.TimeLine.Any(e => e.Message == "hello all"); });

			GuildDialog dialog = Guild();
			GuildChat chat = (GuildChat)Get(dialog, "_guildChat");
			// Three entries are loaded: two are drawn as GuildChatEvent and one as
			// GuildChatMessage.
			Assert.Equal(3, GuildManager.guildTimeLines.Count);
			Assert.Equal(2, chat.GetComponentsInChildren<GuildChatEvent>().Length);
			GuildChatMessage said = chat.GetComponentsInChildren<GuildChatMessage>().Single();
			Assert.Equal("hello all", Text(said, "_message"));
			// The highest chat id the client tracks is the last time-line entry's id.
			Assert.Equal(GuildManager.guildTimeLines.Last().id, GuildManager.GetChatMaxId());

			// The chat client reaches no server: the room stops waiting for it, and what is typed is
			// handed to it and the field cleared.
			Assert.True(ChatManager.GetChatManager().isWaitConnect);
			// Typed text lives in the mobile input field, and OnChatSubmit is called directly
			// rather than through a button.
			UIInput input = (UIInput)Get(chat, "_chatInputForMobile");
			input.value = "hi Ann";
			chat.OnChatSubmit();
			Assert.Equal("", input.value);
		}

		/// <summary>
		/// Two guilds whose leaders hold different league points. The ranking lists the higher
		/// first, and its card opens that guild's page.
		/// </summary>
		[Fact]
		public void GuildRankingListsGuildsByTheirMembersPointsAndOpensOne()
		{
			Start("Watcher");
			GameServer.Guild low = OthersGuild("Low", GuildSettingParam.GuildType.Anyone), high = OthersGuild("High", GuildSettingParam.GuildType.Anyone);
			lock (Server.Store)
			{
				// Each guild's only member is its leader, so the leader's league points are the
				// guild's.
				Server.Store.Player(low.Members[0].Uid).LeaguePoint = 800000;
				Server.Store.Player(high.Members[0].Uid).LeaguePoint = 900000;
			}
			GuildPagePrefabs();
			GuildDialog dialog = Guild();
			Tab(dialog.tab, (int)GuildCategoryTab.TAB.RANKING);

			GuildRankingCard[] cards = ((Component)Get(Get(dialog, "_guildRanking"), "con")).GetComponentsInChildren<GuildRankingCard>();
			// Only the first two of the wrap list's three cards are compared.
			Assert.Equal(new[] { "High", "Low" }, cards.Select(c => Text(c, "_nickName")).Take(2));
			// The points show as plain digits, with no separators.
			Assert.Equal("900000", Text(cards[0], "_point"));
			Press(cards[0], "Card", () => GuildInfoTreasureDialog.GetGUI() != null);
			Tab(GuildInfoTreasureDialog.GetGUI().tab, 0);
			Assert.Equal("High", Text(Last<GuildInfoDialog>(), "_guildNameLabel"));
		}

		/// <summary>
		/// A guild whose points reach the chest's first level. A tap with the server down keeps the
		/// chest claimable, and a tap with it up pays coins and jewels and sends the item history.
		/// </summary>
		[Fact]
		public void OpenTheGuildTreasureChestForItsItemsAndSendTheHistory()
		{
			GameServer.Player me = Start("Opener", 100);
			GameServer.Guild guild = MakeGuild(me, "Hoard");
			// The points the guild won in the arena this season reach the chest's first level.
			lock (Server.Store)
			{
				// The guild's points equal the first level's required total, enough to open that
				// level.
				guild.TreasurePoint = DApiReceiverData.masterGuildTreasure.masterGuildTreasureInfos[0].necTotalPoint;
				guild.Members[0].TreasurePoint = 20;
			}
			// The chest dialog's animated parts: the chest, the turning light and the tweened icons.
			var chest = Prefab<GuildTreasureOpenDialog>(GuildTreasureOpenDialog.PREFAB_PATH).GetComponent<GuildTreasureOpenDialog>();
			((Component)Get(chest, "_treasurechest")).gameObject.AddComponent<Renderer>();
			((Component)Get(chest, "_treasurechest")).gameObject.AddComponent<ChangeRenderQueue>();
			((Component)Get(chest, "_light")).gameObject.AddComponent<LibRotaionContinuity>();
			// Each of these parts gets position, alpha and scale tweens.
			foreach (string tweened in new[] { "_rewardIcon", "_eggCard", "_light", "_title", "_badge", "_badgeWhite" })
			{
				GameObject go = ((Component)Get(chest, tweened)).gameObject;
				go.AddComponent<TweenPosition>();
				go.AddComponent<TweenAlpha>();
				go.AddComponent<TweenScale>();
			}
			GuildDialog dialog = Guild();
			long jewels = DApiReceiverData.playerData.statusInfo.jewels;
			var chestView = (GuildTreasureChest)Get(dialog, "_guildTreasureChest");

			// A tap while the server can't be reached says the chest can't be opened, and keeps it
			// to claim.
			int received = DApiReceiverData.playerData.guildData.recieveTreasureId;
			// The port is kept so the server can start again on it. The finally restarts it even
			// if the press times out, so later tests still have a server.
			int port = Server.Port;
			Server.Stop();
			try { Press(chestView, "ChestOpenBtn", () => Last<AlertBt1Dialog>() != null); }
			finally { Server.Start(port); }
			// The received treasure id is unchanged, so the chest is still there to claim.
			Assert.Equal(received, DApiReceiverData.playerData.guildData.recieveTreasureId);
			// Waits until no dialog is marked busy after the alert closes.
			Press(Last<AlertBt1Dialog>(), "OKButton", () => !Dialog.BusyDialog());

			// The second tap waits until the server has the history request sent after the
			// opening.
			Press(chestView, "ChestOpenBtn", () => Server.LastReceived("setTreasureGetItemHistories") != null);
			MasterGuildTreasureItem[] items = DApiReceiverData.masterGuildTreasure.masterGuildTreasureInfos[0].masterGuildTreasurePatterns[0].masterGuildTreasureItems;
			// The first pattern of the first level holds exactly one coin item (kind 1) and one
			// jewel item (kind 2); Single throws otherwise.
			MasterGuildTreasureItem coin = items.Single(i => i.kind == 1), jewel = items.Single(i => i.kind == 2);
			// The coins gained beyond the starting 100 lie between value times the least and the
			// greatest rate, each cut to an int. With value 1000 and rates 0.5 and 1.5 that is 500
			// to 1500.
			Assert.InRange(DApiReceiverData.playerData.statusInfo.coins - 100, (int)(coin.value * coin.minValueRate), (int)(coin.value * coin.maxValueRate));
			// The jewel item adds its full value, with no rate.
			Assert.Equal(jewels + jewel.value, DApiReceiverData.playerData.statusInfo.jewels);
			// The last treasure history log of this player holds two entries.
			lock (Server.Store) Assert.Equal(2, Server.Store.Logs.Last(l => l.Kind == "guildTreasureItemHistory" && l.Uid == me.Uid).Value.AsArray().Count);
		}

		[Fact]
		public void TheSocialFriendDetailAndGuildScreensHiddenAndShownAgainStillShowANetworkError()
		{
			// Three ways to reach a screen: the social friend list, a friend's detail from search,
			// and the guild room. Each is opened in a fresh game.
			foreach (Func<MonoBehaviour> open in new Func<MonoBehaviour>[] {
				() => Social(SocialCategoryTab.TAB.FrinedList),
				() => {
					var search = Social(SocialCategoryTab.TAB.FriendSearch)._friendSearch.GetComponent<FriendSearch>();
					((UILabel)Get(search, "_friendId")).text = Other("Pal").Uid.ToString();
					Press(search, "BtnSearch", () => Last<SocialFriendDetail>() != null);
					return Last<SocialFriendDetail>();
				},
				() => { Guild(); return GuildRoom.GetGUI(); } })
			{
				Start("Offline");
				MonoBehaviour page = open();
				// Hiding and showing the screen's object runs its OnDisable and then its OnEnable.
				page.gameObject.SetActive(false);
				page.gameObject.SetActive(true);
				// A network-check tip is raised, and the screen's hierarchy must then hold a
				// one-button alert.
				AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.CheckNetwork);
				// A missing component converts to false, so the assertion fails when no alert is
				// found; the message names the screen's type.
				Assert.True(page.transform.root.GetComponentInChildren<AlertBt1Dialog>(), page.GetType().Name);
			}
		}

		// ---- jobs: Facebook ----

		[Fact]
		public void FacebookSignInIsNeverLoggedInSoTheGameRestartsWithoutIt()
		{
			Start("Launcher");
			// The first launch of a device that has an account: no first-time prompt.
			PlayerPrefs.SetString("USED_GAMECENTER_ID", "gc-1");
			var town = new GameObject("GameRoot");
			var manager = new GameObject("FacebookAccountManager").AddComponent<FacebookAccountManager>();
			// Unity's == null holds once the object is destroyed, so this waits for GameRoot to
			// go.
			Run(() => town == null);
			Assert.False(Facebook.Unity.FB.IsLoggedIn);
			Assert.False(FacebookAccountManager.usedFacebook);
			Assert.Null(FacebookAccountManager.facebookId);
			Assert.Equal(FacebookAccountManager.FirstReciveKind.Non, FacebookAccountManager.firstCheckReceive);
			// The manager itself survives the town's removal.
			Assert.True(manager != null);
		}

		// ---- the rules the jobs rest on ----

		[Fact]
		public void OnlyFriendsCountAndARequestIsNewUntilViewedAndGoneOnceAnswered()
		{
			// FriendUtil is exercised on in-memory data only, with no server and no screen.
			EngineLoop.Reset();
			var player = new PlayerData();
			player.init();
			DApiReceiverData.playerData = player;
			// Two level limits; the test expects 8, the second entry's, as the maximum at level 2.
			DApiReceiverData.masterPlayerLevelLimitLists = new[] { new MasterPlayerLevelLimit { friendLimit = 5 }, new MasterPlayerLevelLimit { friendLimit = 8 } };
			// One friend, one row with status 1, and two waiting requests, one of which has
			// dragonMasId 0.
			DApiReceiverData.playerFriendDatas = new List<PlayerFriendData> {
				new PlayerFriendData { id = 1, status = PlayerFriendStatus.Friend, dragonMasId = 1 },
				new PlayerFriendData { id = 2, status = 1, dragonMasId = 1 },
				new PlayerFriendData { id = 3, status = (int)PlayerFriendStatus.FR_STATUS.REQUEST_WAITING, dragonMasId = 1 },
				new PlayerFriendData { id = 4, status = (int)PlayerFriendStatus.FR_STATUS.REQUEST_WAITING, dragonMasId = 0 } };

			// Only the row with the Friend status counts.
			Assert.Equal(1, FriendUtil.GetFriendCount());
			Assert.Equal(8, FriendUtil.GetMaxFriendCount(2));
			Assert.True(FriendUtil.ExistsNewFriendRequest());
			FriendUtil.UpdateFriendRequestViewList();
			// Viewing records request 3 but not 4, whose dragonMasId is 0, and after that nothing
			// is new.
			Assert.Equal(new List<int> { 3 }, player.friendRequestViewList);
			Assert.False(FriendUtil.ExistsNewFriendRequest());

			// Once request 3 becomes a friend, reducing the view list drops it and leaves the list
			// null rather than empty; the friend count rises to 2.
			DApiReceiverData.playerFriendDatas[2].status = PlayerFriendStatus.Friend;
			FriendUtil.ReductionFriendRequestViewList();
			Assert.Null(player.friendRequestViewList);
			Assert.Equal(2, FriendUtil.GetFriendCount());
		}

		/// <summary>
		/// Free gifts close per friend for the day of a send, a send from yesterday is dropped, and
		/// three sends of each kind close every button.
		/// </summary>
		[Fact]
		public void AFreeGiftGoesOncePerFriendADayAndThreeOfEachKindCloseEveryOne()
		{
			GameServer.Player me = Start("Sender");
			GameServer.Player pal = Other("Pal"), bea = Other("Bea");
			BeFriends(me, pal);
			BeFriends(me, bea);
			Social(SocialCategoryTab.TAB.FrinedList);
			FriendListCard[] cards = UnityEngine.Object.FindObjectsOfType<FriendListCard>();
			// A friend's free gift is open while its button's collider is enabled.
			Func<int, bool> open = uid => ((Component)Get(cards.Single(c => c.GetPlayerFriendData().friendId == uid), "_freeGiftButton")).GetComponent<Collider>().enabled;
			Assert.True(open(pal.Uid) && open(bea.Uid));

			DateTime now = DinoDateTime.GetDinosaurPstTime(false);
			List<PlayerFriendData> sent = DApiReceiverData.playerData.friendGiftSendList;
			// A jewel sent today to one friend closes that friend's button only.
			sent.Add(new PlayerFriendData { friendId = pal.Uid, giftLastSendDateTime = now, giftSendKind = (int)SendGiftKind.Jewel, giftSendMasterId = 1 });
			SocialFriendList.instance.CheckGiftCount();
			Assert.False(open(pal.Uid));
			Assert.True(open(bea.Uid));

			// Yesterday's gift no longer counts, and is dropped.
			sent[0].giftLastSendDateTime = now.AddDays(-1);
			// A send dated yesterday no longer closes the button, and CheckGiftCount removes it
			// from the list.
			SocialFriendList.instance.CheckGiftCount();
			Assert.True(open(pal.Uid));
			Assert.Empty(sent);

			// Three jewels, three orange and three white stones today: no more gifts to anyone.
			for (int i = 0; i < 3; i++)
			{
				// Nine sends today to other uids: three jewels and three of each stone master id.
				// Both friends' buttons then close too.
				sent.Add(new PlayerFriendData { friendId = 100 + i, giftLastSendDateTime = now, giftSendKind = (int)SendGiftKind.Jewel, giftSendMasterId = GiftManager.SEND_JEWEL_MASTER_ID });
				sent.Add(new PlayerFriendData { friendId = 200 + i, giftLastSendDateTime = now, giftSendKind = (int)SendGiftKind.Stone, giftSendMasterId = GiftManager.SEND_STONE_MASTER_ID_3 });
				sent.Add(new PlayerFriendData { friendId = 300 + i, giftLastSendDateTime = now, giftSendKind = (int)SendGiftKind.Stone, giftSendMasterId = GiftManager.SEND_STONE_MASTER_ID_4 });
			}
			SocialFriendList.instance.CheckGiftCount();
			Assert.False(open(pal.Uid) || open(bea.Uid));
		}

		[Fact]
		public void AGiftCheckAskedForAgainWhileOneIsUnderwayStacksEachPrizeOnce()
		{
			GameServer.Player me = Start("Winner");
			// The prize id is offset by the player's uid so it differs between players; it carries
			// 5 jewels.
			lock (Server.Store) Server.Store.Gifts.Add(new GameServer.Gift { Id = 900000 + me.Uid, To = me.Uid, Kind = (int)GiftReceiveData.EnumKind.Kind_Prize, Jewel = 5 });
			GiftManager gifts = new GameObject("GiftManager").AddComponent<GiftManager>();
			Run();
			// A notification arrives while the first check is still waiting for its answer.
			gifts.CheckGiftNow();
			// Asked again before any frame runs, while the first check still awaits its reply.
			gifts.CheckGiftNow();
			Run(() => !GiftManager.CHECKING_GIFT_NOW);
			// The prize pops once with its 5 jewels, and a second Pop finds nothing, so the repeat
			// did not add it twice.
			Assert.Equal(5, GiftManager.Pop().acqJewel);
			Assert.Null(GiftManager.Pop());
		}

		/// <summary>
		/// Guild role steps, member counting, membership checks and unread invitations, on
		/// in-memory data only.
		/// </summary>
		[Fact]
		public void GuildRolesMoveOneStepAndOnlyJoinedMembersCount()
		{
			EngineLoop.Reset();
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0];
			DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[0];
			var player = new PlayerData();
			player.init();
			// The local player is uid 3, a joined member of the guild below.
			player.playerNo = 3;
			DApiReceiverData.playerData = player;
			int leader = (int)GuildSettingParam.GuildRole.Leader, sub = (int)GuildSettingParam.GuildRole.SubLeader, member = (int)GuildSettingParam.GuildRole.Members;
			int joined = (int)GuildSettingParam.GuildStatus.Join, asking = (int)GuildSettingParam.GuildStatus.Petition;
			// Five slots: three joined members, one null and one petitioner, with memberCount 3.
			GuildManager.SetGuildBaseInfo(new GuildBaseInfo { id = 7, memberCount = 3, members = new[] {
				new GuildMemberInfo { uid = 1, role = leader, status = joined }, new GuildMemberInfo { uid = 2, role = sub, status = joined },
				new GuildMemberInfo { uid = 3, role = member, status = joined }, null, new GuildMemberInfo { uid = 4, role = member, status = asking } } });
			GuildManager.SetIsJoinGuild(true);

			// Promoting moves one step up and stops at Leader; demoting moves one step down, and
			// demoting a leader returns Leader.
			Assert.Equal(sub, GuildManager.GetPromoteRole(member));
			Assert.Equal(leader, GuildManager.GetPromoteRole(sub));
			Assert.Equal(leader, GuildManager.GetPromoteRole(leader));
			Assert.Equal(member, GuildManager.GetDemoteRole(sub));
			Assert.Equal(leader, GuildManager.GetDemoteRole(leader));
			Assert.Equal(sub, GuildManager.GetUserRole(2));
			// A uid not in the guild gets role 0.
			Assert.Equal(0, GuildManager.GetUserRole(9));
			// The null slot and the petitioner are left out of the count.
			Assert.Equal(3, GuildManager.GetGuildMemberCount(GuildManager.guildBaseInfo.members));
			// True only for guild id 7 and a joined member; the petitioner or another guild id
			// gives false.
			Assert.True(GuildManager.CheckUserGuild(7, 3));
			Assert.False(GuildManager.CheckUserGuild(7, 4));
			Assert.False(GuildManager.CheckUserGuild(8, 3));

			// An open invitation from someone else is news until read.
			GuildManager.SetGuildFriendMessageLines(new List<FriendMessageInfo> {
				new FriendMessageInfo { id = 5, friendId = 3, status = (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_INVITED },
				new FriendMessageInfo { id = 6, friendId = 1, status = (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION } });
			// The invitation from uid 3 is the local player's own and the other is a rejection, so
			// neither is new.
			Assert.False(GuildManager.CheckNewFriendMessage());
			GuildManager.guildFriendMessageLines.Add(new FriendMessageInfo { id = 8, friendId = 1, status = (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_INVITED });
			// An invitation from another player, id 8, is new until its id is in the player's
			// checked list.
			Assert.True(GuildManager.CheckNewFriendMessage());
			player.guildFriendCheckedMessage = new List<int> { 8 };
			Assert.False(GuildManager.CheckNewFriendMessage());
		}

		[Fact]
		public void AGuildJoinEntryShowsThePlayersLeagueBadgeAndTrophies()
		{
			EngineLoop.Reset();
			GuildJoinUserData entry = Wire(new GameObject("GuildJoinUserData").AddComponent<GuildJoinUserData>());
			entry.Initialize(new GuildJoinUserData.SearchUserData { searchedPlayerName = "Ann", searchedPlayerLeagueClass = 3, searchedPlayerTrophyCount = 1250 });
			// The badge's sprite name ends in the league class, 3 here.
			Assert.Equal("Icon_Clan_Clan_LeagueIcon3", ((UISprite)Get(entry, "leagueBadge")).spriteName);
			// The trophy count shows as plain digits.
			Assert.Equal("1250", Text(entry, "trophyCountLabel"));
		}

		[Fact]
		public void ANewChestSeasonStartsTheGuildRecordOfAPlayerWhoHasNone()
		{
			var player = new PlayerData();
			player.init();
			DApiReceiverData.playerData = player;
			// A treasure master with id 4 and a fresh player with no earlier chest record.
			DApiReceiverData.masterGuildTreasure = new MasterGuildTreasure { id = 4 };
			// The reset records id 4 as the old treasure and sets the old points to zero.
			GuildManager.ResetOldTreasurePoint();
			Assert.Equal(4, GuildManager.GetOldTreasureId());
			Assert.Equal(0, player.guildData.oldTreasurePoint);
		}
	}
}
