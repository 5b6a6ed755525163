using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DinosaurLib;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Jobs of the shop: buying with coins and jewels, trading jewels, buying jewels for money (the
	/// billing stand-in answers unpaid and the server stand-in refuses every receipt), the starter,
	/// limited and discount packs, jewel packs, and the video and offer-wall rewards.
	/// </summary>
	public class ShopTests
	{
		static readonly DateTime Now = new DateTime(2024, 5, 1, 12, 0, 0);

		static GameServer.Server Server { get { return TestServer.Server; } }

		static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
		}

		/// A player of level 3 (300 exp) with 1000 coins, 50 jewels and 100 food, whose tutorial
		/// ended an hour ago, on the game clock at Now.
		static PlayerData NewPlayer()
		{
			// What the last test left is destroyed as the game would destroy it, so that its
			// OnDisable unhooks it from the plug-ins' static events (Reset alone does not).
			foreach (GameObject go in EngineLoop.RootObjects.ToArray()) UnityEngine.Object.DestroyImmediate(go);
			EngineLoop.Reset();
			PlayerPrefs.DeleteAll();
			SetStatic(typeof(DinoDateTime), "pstTime", Now);
			SetStatic(typeof(DinoDateTime), "deltaTimeCnt", 0f);
			CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
			var p = new PlayerData();
			p.init();
			p.playerNo = 7;
			p.totalExp = 300;
			p.tutorialEnd = 1;
			p.tutorialClearId = (int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH;
			p.tutorialEndeTime = Now.AddHours(-1);
			p.statusInfo.coins = 1000;
			p.statusInfo.jewels = 50;
			p.statusInfo.foods = 100;
			DApiReceiverData.playerData = p;
			DApiReceiverData.masterPlayerLvUpTotalExpeLists = new[] {
				new MasterPlayerLvUpTotalExp { level = 1, nesExp = 0 },
				new MasterPlayerLvUpTotalExp { level = 2, nesExp = 100 },
				new MasterPlayerLvUpTotalExp { level = 3, nesExp = 300 } };
			DApiReceiverData.masterPurchaseLists = new MasterPurchase { items = new PurchaseItem[0] };
			DApiReceiverData.masterLimitedDiscountInfos = null;
			LimitedTimeManager._masterStarterPackItemInfos = null; // the packs read from the last test's master
			DApiReceiverData.billingCnt = 0;
			DApiReceiverData.billingTotalPrice = 0;
			return p;
		}

		/// A starter pack of the purchase master: coin, jewel, food and egg in aValue; shown to
		/// level 1 in every country for a day after the tutorial's end.
		static PurchaseItem StarterPack(int id, int uiKind, int countMin = 0)
		{
			return new PurchaseItem {
				id = id, appkind = (int)PurchaseKind.StartPack, buyKind = 2, productID = "starter" + id, price = 1.99f,
				sellFlag = 1, order = id, localCountryCode = "", aValue = "1000,30,500,0", os = 0, uiKind = uiKind,
				countMin = countMin, remainTime = 86400, appearanceCondition = new[] { 1, 1, 0, 86400 } };
		}

		static int OfferedStarterPack()
		{
			LimitedTimeManager.InitMasterStarterPackPriceInfo();
			var pack = LimitedTimeManager.GetPackPriceInfo();
			return pack == null ? 0 : pack.discountPrice.masterID;
		}

		/// Seconds since 1970 on the game's PST clock, as the discount master holds its times.
		static long Pst(DateTime t) { return (long)(t - new DateTime(1970, 1, 1)).TotalSeconds; }

		static MasterLimitedDiscountInfo Discount(int id, LimitedTimeManager.Type type, int countMin = 0, int countMax = 0, int priceMin = 0, int priceMax = 0)
		{
			return new MasterLimitedDiscountInfo {
				id = id, masterID = id, type = (int)type, countMin = countMin, countMax = countMax, priceMin = priceMin, priceMax = priceMax,
				startTime = Pst(Now.AddDays(-1)), endTime = Pst(Now.AddDays(1)), availableJewel = 100 };
		}

		static int ActionLogs(string message)
		{
			lock (Server.Store)
				return Server.Store.Logs.Count(l => l.Kind == "action" && ((string)l.Value["message"]).StartsWith(message));
		}

		static int ReceiptsSent(string receipt)
		{
			lock (Server.Store) return Server.Store.Receipts.Count(r => r.Receipt == receipt);
		}

		// ---- the screens as their prefabs would hold them ----

		/// T on an inactive object, each empty public or [SerializeField] GameObject or component
		/// field filled with an object of its own (two levels under a holder, as the prefabs nest
		/// their labels; arrays get eight). Activating it runs Awake with the fields in place.
		static T Build<T>(string name, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.parent = parent;
			T c = go.AddComponent<T>();
			Fill(c);
			return c;
		}

		static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
					bool part = e == typeof(GameObject) || (typeof(Component).IsAssignableFrom(e) && !e.IsAbstract && e != typeof(Transform));
					if (!part || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
					var holder = new GameObject(f.Name);
					holder.transform.parent = c.transform;
					var items = Array.CreateInstance(e, f.FieldType.IsArray ? 8 : 1);
					for (int i = 0; i < items.Length; i++)
					{
						var area = new GameObject(f.Name + "Area" + i);
						area.transform.parent = holder.transform;
						var go = new GameObject(f.Name + i);
						go.transform.parent = area.transform;
						items.SetValue(e == typeof(GameObject) ? (object)go : go.AddComponent(e), i);
					}
					f.SetValue(c, f.FieldType.IsArray ? items : items.GetValue(0));
				}
			}
		}

		/// A dialog prefab saved at path: the dialog on a UI panel.
		static void DialogPrefab<T>(string path) where T : Component
		{
			T dialog = Build<T>(path.Substring(path.LastIndexOf('/') + 1));
			dialog.gameObject.AddComponent<UIPanel>();
			Resources.Register(path, dialog.gameObject);
		}

		/// A new player as TipsGUI makes one at the first start: an account on the server stand-in,
		/// the master data of its seed, the fresh save of DinoDataInit and the initial map; then
		/// 1000 coins, 50 jewels and 100 food, the tutorial over an hour ago.
		static PlayerData SeedPlayer()
		{
			NewPlayer();
			GameServer.Player account = Server.CreatePlayer("Shopper");
			AccountManager.SetStoragePlayerId(account.Uid);
			AccountManager.SetAuthenticationToken(account.Token);
			var tips = new GameObject("Tips").AddComponent<MasterDataReceiver>();
			var api = tips.gameObject.AddComponent<DApiAccess>();
			api.SetSendMsg(tips.gameObject, "Received");
			tips.StartCoroutine(api.GetAllMasterData());
			Assert.True(EngineLoop.RunUntil(() => tips.result != null, 3000));
			Assert.Equal(DApiAccessResult.EnumResult.RECEV_OK, tips.result.code);
			DApiReceiverData.masterGoals = new MasterGoalJsonFormat[0]; // the login's goal list, here empty
			tips.StartCoroutine(tips.gameObject.AddComponent<DinoDataInit>().PlayerDataInit(account.Uid, "Shopper", 0));
			EngineLoop.RunFrames(2);
			tips.result = null;
			tips.StartCoroutine(api.InitMapInfoData());
			Assert.True(EngineLoop.RunUntil(() => tips.result != null, 3000));
			// TipsGUI.MakeMap then builds the town, where Nest.Init gives each nest its egg list.
			foreach (NestData nest in DApiReceiverData.nestDataLists) nest.dinosaurDatas = new List<NestItem>();
			PlayerData p = DApiReceiverData.playerData;
			p.statusInfo.coins = 1000;
			p.statusInfo.jewels = 50;
			p.statusInfo.foods = 100;
			p.tutorialEnd = 1;
			p.tutorialClearId = (int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH;
			p.tutorialEndeTime = Now.AddHours(-1);
			TipsGUI.transactionDataLoad = false; // as after TipsGUI.MakeMap: saves may go out
			return p;
		}

		class MasterDataReceiver : MonoBehaviour
		{
			public DApiAccessResult result;
			void Received(DApiAccessResult r) { result = r; }
		}

		/// What the shop reaches outside itself: the loading cover and the ads manager, which
		/// GameObjects holds, and the main page the shop opens from, whose UI camera holds its
		/// dialogs (its MainGUI is not run here, the town's tests run it: the shop only calls on
		/// its members). Returns the main page's root.
		static GameObject MainPage()
		{
			var objects = new GameObject("GameObjects");
			NowLoading loading = Build<NowLoading>("NowLoading", objects.transform);
			new GameObject("Camera", typeof(Camera)).transform.parent = loading.transform;
			new GameObject("Collider", typeof(BoxCollider)).transform.parent = loading.transform;
			loading.gameObject.SetActive(true);
			new GameObject("Tapjoy", typeof(TapjoyPlacementManager)).transform.parent = objects.transform;
			new GameObject("AccountManager", typeof(AccountManager)).transform.parent = objects.transform;

			var page = new GameObject("MainPage");
			SetStatic(typeof(MainGUI), "_mainGUI", Build<MainGUI>("MainGUI", page.transform));
			new GameObject("Camera", typeof(Camera)).transform.parent = page.transform;
			EngineLoop.RunFrames(1);
			return page;
		}

		/// A dialog of the main page, opened on its UI camera as MainGUI opens it.
		static T MainDialog<T>(GameObject page) where T : Dialog
		{
			T dialog = Build<T>(typeof(T).Name, page.transform.Find("Camera"));
			dialog.gameObject.AddComponent<UIPanel>();
			dialog.gameObject.SetActive(true);
			return dialog;
		}

		/// The shop as MainGUI.MakeShopPage opens it on the values tab, with its dialogs' prefabs.
		static ShopGUI OpenShop(GameObject page)
		{
			Resources.Register("Prefab/Common/StatusPanel", Build<StatusPanel>("StatusPanel").gameObject);
			DialogPrefab<AlertBt1Dialog>("Prefab/AlertDialog/AlertBt1Dialog");
			DialogPrefab<AlertBt2Dialog>("Prefab/AlertDialog/AlertBt2Dialog");
			DialogPrefab<ShortageDialog>("Prefab/AlertDialog/ShortageDialog");
			// An item card, its price on its frame; the item grid in its scroll view.
			ShopItemCard card = Build<ShopItemCard>("ItemCard");
			card.priceLabel.transform.parent.gameObject.AddComponent<UISprite>();
			Resources.Register("Prefab/Shop/ItemCard", card.gameObject);
			ShopGUI shop = Build<ShopGUI>("Shop");
			shop.gridParent.AddComponent<UIScrollView>();
			shop.gameObject.AddComponent<UIRoot>();
			Fill(shop.tab);
			shop.tab.tabToggle = shop.tab.tabToggle.Take(6).ToArray(); // one a tab
			Fill(shop.sort);
			var camera = new GameObject("Camera", typeof(Camera));
			camera.transform.parent = shop.transform;
			new GameObject("TopLeftAnchor").transform.parent = camera.transform;
			shop.gameObject.SetActive(true);
			shop.Init(CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE.NO, page);
			EngineLoop.RunSeconds(1);
			return shop;
		}

		/// Runs frames until a dialog of type T is open and done popping up.
		static T Opened<T>(GameObject under) where T : Dialog
		{
			T dialog = null;
			Assert.True(EngineLoop.RunUntil(() => (dialog = under.GetComponentInChildren<T>()) != null && !Dialog.BusyDialog(), 300));
			return dialog;
		}

		// ---- jobs ----

		[Fact]
		public void BuyingAnExpansionWithCoinsTakesItsPriceAndStartsIt()
		{
			PlayerData player = SeedPlayer();
			player.dinosaurCollections = player.dinosaurCollections.Select(kind => 1).ToArray();
			player.statusInfo.coins = 1500;
			GameObject page = MainPage();
			ShopGUI shop = OpenShop(page);
			Assert.False(page.activeSelf);
			ExpandCondition east = DApiReceiverData.masterExpands.expandConditions.Single(c => c.no == 1);

			// The values toggle that Init set builds its page, then the Expansion tab's toggle
			// builds the page that holds the east field's card.
			shop.tab.ChangeTab();
			EngineLoop.RunSeconds(1);
			shop.tab.tabToggle[(int)CategoryTab.TAB.VALUES].value = false;
			shop.tab.tabToggle[(int)CategoryTab.TAB.EXPAND].value = true;
			shop.tab.ChangeTab();
			Assert.True(EngineLoop.RunUntil(() => shop.grid.GetComponentsInChildren<ShopItemCard>().Any(c => c.itemNameLabel.text == east.name), 300));

			// The info dialog's Buy button sends this to the shop.
			shop.gameObject.SendMessage("Buy", new ShopItem(east));
			Assert.True(EngineLoop.RunUntil(() => !shop, 300));

			Assert.Equal(1500 - east.cost, player.statusInfo.coins);
			Assert.Equal(east.no, player.expansionInfo.no);
			Assert.Equal(1, player.expansionInfo.status);
			Assert.Equal(Now.Date, player.expansionInfo.buildBeginDateTime.Date);
			Assert.True(page.activeSelf);
			Assert.Null(ShopGUI.GetShopGUI());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void TradingJewelsForCoinsTakesTheJewelsOnceConfirmed()
		{
			PlayerData player = SeedPlayer();
			ShopGUI shop = OpenShop(MainPage());
			PurchaseItem pack = DApiReceiverData.masterPurchaseLists.items.Single(i => i.buyKind == (int)ShopCategory.COINS);

			// A tap on the pack's card.
			shop.gameObject.SendMessage("Purchase", new ShopItem(pack));
			AlertBt2Dialog confirm = Opened<AlertBt2Dialog>(shop.gameObject);
			Assert.Equal(50, player.statusInfo.jewels);
			confirm.gameObject.SendMessage("ButtonMessageReceiver", "OKButton");

			Assert.Equal(50 - (int)pack.price, player.statusInfo.jewels);
			Assert.Equal(1000 + pack.amount + pack.bonus, player.statusInfo.coins);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void JewelsBoughtForMoneyAreNotCreditedWhileTheServerRefusesTheReceipt()
		{
			PlayerData player = NewPlayer();
			DApiReceiverData.masterPurchaseLists.items = new[] {
				new PurchaseItem { id = 1, appkind = (int)PurchaseKind.Normal, buyKind = (int)ShopCategory.JEWELS, amount = 100, productID = "jewel_100", price = 4.99f } };

			BillingManager.BuyRequest("jewel_100", "Shop");
			EngineLoop.RunFrames(10);
			Assert.Equal(50, player.statusInfo.jewels);
			Assert.Null(BillingManager.readReceiptInfo());

			// The store's answers, raised by the test itself: bought, then consumed.
			var purchase = new GooglePurchase { productId = "jewel_100", originalJson = "{\"orderId\":\"" + Guid.NewGuid() + "\"}", signature = "c2lnbmF0dXJl" };
			int checks = ActionLogs("ValidateSignature end");
			GoogleIABManager.purchaseSucceeded(purchase);
			GoogleIABManager.consumePurchaseSucceeded(purchase);
			Assert.True(EngineLoop.RunUntil(() => ActionLogs("ValidateSignature end") > checks, 3000));

			Assert.Equal(50, player.statusInfo.jewels);
			Assert.Equal(1, ReceiptsSent(purchase.originalJson));
			Assert.Equal(purchase.originalJson, BillingManager.readReceiptInfo().receipt);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void StarterAndDiscountPacksAreOfferedByTheirRules()
		{
			SeedPlayer();
			// At login TipsGUI asks the store for its prices, which also reads the packs.
			BillingManager.billingManager.StartCheckInfo();
			Resources.Register(ShopItemStarterPack.PF, Build<ShopItemStarterPack>("ShopItemStarterPack").gameObject);
			GameObject page = MainPage();
			ShopGUI shop = OpenShop(page);

			// The values page that Init's toggle builds, then the Expansion tab's and the values
			// tab's again, as the player taps them.
			shop.tab.ChangeTab();
			EngineLoop.RunSeconds(1);
			foreach (CategoryTab.TAB tab in new[] { CategoryTab.TAB.EXPAND, CategoryTab.TAB.VALUES })
			{
				shop.tab.tabToggle[(int)CategoryTab.selectTab].value = false;
				shop.tab.tabToggle[(int)tab].value = true;
				shop.tab.ChangeTab();
				Assert.True(EngineLoop.RunUntil(() => shop.title.text == Localization.Get(CategoryTab.TABName[(int)tab]), 300));
			}

			// A new player, who has bought nothing, is offered the first-purchase pack, on the card
			// that leads the values page, and the discount for players who never paid.
			PurchaseItem starter = DApiReceiverData.masterPurchaseLists.items.Single(i => i.appkind == (int)PurchaseKind.StartPack && i.countMin == 0);
			Assert.Equal(starter.id, LimitedTimeManager.GetPackPriceInfo().discountPrice.masterID);
			Assert.Equal("card0", shop.grid.GetComponentInChildren<ShopItemStarterPack>().name);
			MasterLimitedDiscountInfo discount = LimitedTimeManager.GetEnableLimitedDiscountInfo();
			Assert.Equal(DApiReceiverData.masterLimitedDiscountInfos.Single(d => d.countMin == 0).id, discount.id);
			Assert.Equal("dd_limited1", LimitedTimeManager.GetLimitedDiscountPriceInfo(discount.masterID).productId);

			// A tap on the card opens the pack's dialog: coin, jewel, food and dragon at the prices
			// of the products its originalData names, their sum the regular price.
			DialogPrefab<LimitedPackDialog>("Prefab/Dialog/LimitedPackDialog");
			shop.grid.GetComponentInChildren<ShopItemStarterPack>().SendMessage("OnClick");
			LimitedPackDialog dialog = Opened<LimitedPackDialog>(shop.gameObject);
			float[] prices = starter.originalData.Select(id => DApiReceiverData.masterPurchaseLists.items.Single(i => i.productID == id).price).ToArray();
			Assert.Equal(prices.Select(BillingManager.GetLocalCurrencyText), new[] { dialog.coinDiscountPrice, dialog.jewelDiscountPrice, dialog.foodDiscountPrice, dialog.dragonDiscountPrice }.Select(l => l.text));
			Assert.Equal(BillingManager.GetLocalCurrencyText(prices.Sum()), dialog.originalPriceLabel.text);

			// Back in the loaded town, the top-right "SpecialOffer" opens the discount on sale with
			// its buy button live: the jewel offer for players who never paid, the free-character one
			// after two purchases, as the server's billing count says at login. The dialogs open
			// under MainGUI, not run here, so their handlers are called directly.
			DialogPrefab<LimitedDiscountDialog>(LimitedDiscountDialog.PREFAB_PATH);
			Resources.Load<GameObject>(LimitedDiscountDialog.PREFAB_PATH).GetComponent<LimitedDiscountDialog>().buyButton.AddComponent<BoxCollider>();
			DialogPrefab<LimitedDiscountCharaDialog>(LimitedDiscountCharaDialog.PREFAB_PATH);
			TopRightButtonManager topRight = Build<TopRightButtonManager>("TopRightButton", page.transform);
			topRight.starterPackButton.AddComponent<UISpriteAnimation>();
			topRight.specialOfferButton.AddComponent<UISprite>();
			topRight.gameObject.SetActive(true);
			shop.SendMessage("ButtonMessageReceiver", "close");
			Assert.True(EngineLoop.RunUntil(() => page.activeSelf, 300));
			EngineLoop.RunFrames(1);
			StageDirectorWithServer.makeMapObjectLoadEnd = true;
			Assert.True(topRight.specialOfferButton.activeSelf);
			Assert.NotEqual(Util.StrRemainingTime(0), topRight.specialOfferReaminingTimeLabel.text);
			topRight.SendMessage("ButtonMessageReceiver", "SpecialOffer");
			LimitedDiscountDialog jewelOffer = page.GetComponentInChildren<LimitedDiscountDialog>(true);
			Assert.True(jewelOffer.buyButton.GetComponent<Collider>().enabled);
			jewelOffer.ButtonMessageReceiver("PurchaseButton");
			Assert.True(EngineLoop.RunUntil(() => ActionLogs("BuyRequest pro:dd_limited1") == 1, 300));
			DApiReceiverData.billingCnt = 2;
			TopRightButtonManager.ResetSetLimitedDiscountInfo();
			topRight.SendMessage("ButtonMessageReceiver", "SpecialOffer");
			LimitedDiscountCharaDialog charaOffer = page.GetComponentInChildren<LimitedDiscountCharaDialog>(true);
			Assert.NotEqual(Util.StrRemainingTime(0), charaOffer.countLabel.text);
			charaOffer.ButtonMessageReceiver("PurchaseButton");
			Assert.True(EngineLoop.RunUntil(() => ActionLogs("BuyRequest pro:dd_limited3") == 1, 300));
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void BuyingAJewelPackTakesItsJewelsAndGivesItsCoinsFoodAndEgg()
		{
			PlayerData player = SeedPlayer();
			player.statusInfo.jewels = 100;
			GameObject page = MainPage();
			DialogPrefab<LimitedPackEggDialog>("Prefab/Dialog/LimitedPackEggDialog");
			GameObject firework = Resources.Load<GameObject>("Prefab/Dialog/LimitedPackEggDialog").GetComponent<LimitedPackEggDialog>().firework.gameObject;
			firework.AddComponent<Renderer>();
			firework.AddComponent<ChangeRenderQueue>();
			MasterJewelPack platinum = DApiReceiverData.masterJewelPacks.Single(p => p.grade == (int)JewelPackGrade.Platinum);

			// The selection dialog's platinum card opens it.
			JewelPackDialog dialog = MainDialog<JewelPackDialog>(page);
			dialog.GetComponentInChildren<SsSprite>().gameObject.AddComponent<Renderer>();
			dialog.Initalize(platinum);
			Opened<JewelPackDialog>(page);
			dialog.gameObject.SendMessage("ButtonMessageReceiver", "PurchaseButton");

			Assert.Equal(100 - platinum.jewelCost, player.statusInfo.jewels);
			Assert.Equal(1000 + platinum.coinAmount, player.statusInfo.coins);
			Assert.Equal(100 + platinum.foodAmount, player.statusInfo.foods);
			Assert.Equal(new[] { platinum.dragonId }, player.havingStorageEggs);
			// Sold out as the selection dialog reads it: platinum at 1, gold at 0, silver at 2.
			Assert.Equal(new[] { 0, 1, 0 }, player.jewelPackStatus);
			Assert.NotNull(Opened<LimitedPackEggDialog>(dialog.gameObject));
			// The save went to the server with the jewels taken.
			Assert.True(EngineLoop.RunUntil(() => { lock (Server.Store) return Server.Store.Player(player.playerNo).StatusInfo != null; }, 300));
			lock (Server.Store) Assert.Equal(100 - platinum.jewelCost, (int)Server.Store.Player(player.playerNo).StatusInfo["statusInfo"]["jewels"]);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AVideoGivesNoJewelWhileTheAdsHaveNoContent()
		{
			PlayerData player = NewPlayer();
			GameObject page = MainPage();
			// MainGUI.Start asks the ads for the video ahead of time.
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.Movie, false, null);

			MovieDialog dialog = MainDialog<MovieDialog>(page);
			bool? watched = null;
			dialog.Initalize(yes => watched = yes);
			Opened<MovieDialog>(page);
			dialog.gameObject.SendMessage("ButtonMessageReceiver", "OKButton");
			EngineLoop.RunSeconds(10);

			Assert.Null(watched);
			Assert.Equal(50, player.statusInfo.jewels);
			Assert.Equal(0, player.movieEndTime.ToBinary());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AVideoWatchedToItsEndAfterAFailedOneStillCounts()
		{
			PlayerData player = NewPlayer();
			GameObject page = MainPage();
			MovieDialog dialog = MainDialog<MovieDialog>(page);
			dialog.Initalize(yes => { });
			Opened<MovieDialog>(page);
			TapjoyPlacementManager ads = UnityEngine.Object.FindObjectOfType<TapjoyPlacementManager>();

			// The ads report a first video failed, then a second one watched to its end.
			ads.HandleVideoError("failed");
			EngineLoop.RunFrames(2);
			Assert.True(MovieDialog.StChackMovie());
			ads.HandleVideoComplete();
			EngineLoop.RunFrames(2);

			// Today's video is used, and the reward is asked of the ads (whose balance is zero).
			Assert.False(MovieDialog.StChackMovie());
			Assert.Equal(Now, player.movieEndTime);
			Assert.Empty(EngineLoop.Exceptions);
		}

		// ---- the rules they rest on ----

		[Fact]
		public void AStarterPackIsOfferedOnlyInItsCountryLevelWindowAndPurchaseCount()
		{
			PlayerData player = NewPlayer();
			var items = DApiReceiverData.masterPurchaseLists.items = new[] { StarterPack(10, 1) };
			Assert.Equal(10, OfferedStarterPack());

			// Country: empty is every country, "!XX" leaves out one, a list lets in only those.
			items[0].localCountryCode = "!JP";
			Assert.Equal(10, OfferedStarterPack());
			items[0].localCountryCode = "US,CA";
			Assert.Equal(0, OfferedStarterPack());
			items[0].localCountryCode = "";

			// Level 3 is needed.
			items[0].appearanceCondition = new[] { 1, 4, 0, 86400 };
			Assert.Equal(0, OfferedStarterPack());

			// Window after the tutorial's end (an hour ago): from 2 hours on, or only for half an hour.
			items[0].appearanceCondition = new[] { 1, 1, 7200, 86400 };
			Assert.Equal(0, OfferedStarterPack());
			items[0].appearanceCondition = new[] { 1, 1, 0, 86400 };
			items[0].remainTime = 1800;
			Assert.Equal(0, OfferedStarterPack());
			items[0].remainTime = 86400;

			// Bought once: a first-purchase pack is gone, one for repeat buyers appears.
			items = DApiReceiverData.masterPurchaseLists.items = new[] { StarterPack(10, 1), StarterPack(11, 2, countMin: 1) };
			Assert.Equal(10, OfferedStarterPack());
			player.starterPackStatuses["10"].hasPurchased = true;
			Assert.Equal(11, OfferedStarterPack());
		}

		[Fact]
		public void ADiscountOfferFollowsPurchaseCountsTotalsTimeAndEarlierPurchases()
		{
			PlayerData player = NewPlayer();
			var offer = Discount(3, LimitedTimeManager.Type.AND, countMin: 1, countMax: 3, priceMin: 10, priceMax: 50);
			DApiReceiverData.masterLimitedDiscountInfos = new[] { offer };
			Func<int> offered = () => { var d = LimitedTimeManager.GetEnableLimitedDiscountInfo(); return d == null ? 0 : d.id; };

			DApiReceiverData.billingCnt = 2;
			DApiReceiverData.billingTotalPrice = 20;
			Assert.Equal(3, offered());
			// AND needs both; OR either.
			DApiReceiverData.billingTotalPrice = 60;
			Assert.Equal(0, offered());
			offer.type = (int)LimitedTimeManager.Type.OR;
			Assert.Equal(3, offered());
			DApiReceiverData.billingCnt = 4;
			Assert.Equal(0, offered());
			// Players who never paid: counts and totals both zero.
			offer.countMax = offer.countMin = offer.priceMin = offer.priceMax = 0;
			offer.type = (int)LimitedTimeManager.Type.AND;
			DApiReceiverData.billingCnt = DApiReceiverData.billingTotalPrice = 0;
			Assert.Equal(3, offered());

			// Only inside its PST window, and not before the tutorial has been over long enough.
			offer.endTime = Pst(Now.AddMinutes(-1));
			Assert.Equal(0, offered());
			offer.endTime = Pst(Now.AddDays(1));
			offer.tutorialElapsedSec = 7200;
			Assert.Equal(0, offered());
			offer.tutorialElapsedSec = 1800;
			Assert.Equal(3, offered());

			// Bought once, never offered again.
			player.discountPackDiscountBillingLists = new List<int> { 3 };
			Assert.Equal(0, offered());
		}

		[Fact]
		public void AJewelPackRunsForThreeDaysFromItsStartAfterTheTutorial()
		{
			NewPlayer();
			var pack = new MasterJewelPack { id = 1, activeTime = 0 };
			// The tutorial ended an hour ago: 3 days less an hour are left.
			Assert.Equal(259200 - 3600, LimitedTimeManager.GetJewelPackRemainingTimeLeft(pack));
			pack.activeTime = 7200;
			Assert.Equal(0, LimitedTimeManager.GetJewelPackRemainingTimeLeft(pack));
			pack.activeTime = -259200;
			Assert.Equal(0, LimitedTimeManager.GetJewelPackRemainingTimeLeft(pack));
		}

		[Fact]
		public void AReceiptKeptFromAnEarlierRunIsCheckedAgainAtStartAndRefused()
		{
			PlayerData player = NewPlayer();
			string receipt = "{\"orderId\":\"" + Guid.NewGuid() + "\"}";
			BillingManager.setReceiptInfo(0, "jewel_100", receipt, "c2lnbmF0dXJl", string.Empty);

			// TipsGUI.FinishProgress, with no shop open to hear the result.
			int checks = ActionLogs("ValidateSignature end");
			BillingManager.billingManager.ReReceiptCheck();
			Assert.True(EngineLoop.RunUntil(() => ActionLogs("ValidateSignature end") > checks, 3000));

			Assert.Equal(50, player.statusInfo.jewels);
			Assert.Equal(1, ReceiptsSent(receipt));
			Assert.Equal(receipt, BillingManager.readReceiptInfo().receipt);
		}
	}
}
