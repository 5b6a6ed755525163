/*
 * Runs the shop screen. It fills a scrolling grid with item cards for the selected category tab
 * and sort attribute, and shows a badge on every other tab with the count of newly unlocked items.
 * It also handles purchases, expansion finishing, nest upgrades, jewel trades, reward videos, the
 * Tapjoy offer wall and limited-time pack dialogs. A caller passes in the screen the shop covers
 * through one Init overload. InitMain hides that root, and it is shown again (or told to unload)
 * before the shop destroys itself. The tab and sort widgets call back into ChangeTab, which starts
 * SetCategoryPage again, and a static busy/endFlag pair lets the newer rebuild cut short an older
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// A single live instance is reachable through the static instance field. Every exit path
/// reactivates _rootObject and then destroys this GameObject.
/// </summary>
public class ShopGUI : MonoBehaviour
{
    /// <summary>
    /// Local positions for the tutorial arrow over the tabs. CheckTutorial moves the arrow to the
    /// habitat or build position, depending on the tutorial step.
    /// </summary>
    public static readonly Vector3 TAB_EGG_ARROW_POSITION = new Vector3(-259.0f, 90.0f, 1.0f);
    public static readonly Vector3 TAB_HABITAT_ARROW_POSITION = new Vector3(-155f, 90f, 1f);
    public static readonly Vector3 TAB_BUILD_ARROW_POSITION = new Vector3(-53f, 90f, 1f);

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetShopGUI returns null whenever no shop object
    /// exists.
    /// </summary>
    public static ShopGUI instance = null;
    /// <summary>
    /// Shows the "owned/max" habitat count. SetCategoryPage makes its parent visible only on the
    /// habitat tab.
    /// </summary>
    public UILabel limitNumber;
    public CategoryTab tab;
    public SortUI sort;
    public UILabel title;
    public UIScrollView scroll;
    public UIGrid grid;
    public GameObject gridParent;
    /// <summary>
    /// Tutorial pointer. Start hides it, SetTutorialArrow moves and rotates it, and CheckTutorial
    /// and TutorialAction hide it again.
    /// </summary>
    public GameObject _arrow;
    /// <summary>
    /// Badge labels for the five tabs. The badge shown or hidden is each label's parent object,
    /// toggled by the matching Set...BudgeNum method.
    /// </summary>
    public UILabel _eggValue;
    public UILabel _habitatValue;
    public UILabel _buildingValue;
    public UILabel _expandValue;
    public UILabel _decorValue;
    /// <summary>
    /// Screen that was active before the shop opened. InitMain hides it, and Close, BuyCoroutine,
    /// FinishCoroutine and NestUpgradeClose reactivate it before the shop destroys itself.
    /// </summary>
    private GameObject _rootObject;
    public static System.Threading.Semaphore _pool;
    /// <summary>
    /// The "Camera" child of the shop. Info, alert, finish and reward dialogs are parented under it
    /// so they render on the shop's UI camera.
    /// </summary>
    protected GameObject cameraObj;
    /// <summary>
    /// References to dialogs this shop opened. Because Unity treats a destroyed object as null,
    /// these fields compare null again once the dialog is gone, and the isXOpen methods rely on
    /// that.
    /// </summary>
    private ShopInfoDialog _shopInfoDialog;
    private FinishDialog _finishDialog;
    private ShortageDialog _shortageDialog;
    private UpgradeDialog _upgradeDialog;
    public const string PREFAB_PATH_SHOP = "Prefab/Shop/Shop";
    /// <summary>
    /// Last item passed to Buy or PurchaseByJewel. CallbackPurchaseByJewel and NestUpgradeClose
    /// take no item parameter and read this field instead.
    /// </summary>
    private ShopItem sItem;
    public UIAtlas OTHER_ITEM_ATLAS_TEXTURE;
    public UIAtlas EGG_SITEMATLAS_TEXTURE;
    public UIAtlas EGG_SITEMATLAS_TEXTURE2;
    public UIAtlas VALUES_ITEMATLAS_TEXTURE;
    public UIAtlas DECORATION_TEXTURE;
    public GameObject jewelArea;

    /// <summary>
    /// Static, so it survives shop instances: the angry-dragon promotion placement is requested at
    /// most once while the app runs.
    /// </summary>
    private static bool shownAngry = false;
    private static bool shownJewelPack = false;

    /// <summary>
    /// Passed to CheckTutorial. Close is the only kind that can make it return false; every other
    /// kind only affects the arrow.
    /// </summary>
    public enum Button_Kind
    {
        Non,
        Close,
        EggTab,
        HabitatTab,
        BuildTab,
        ExpandTab,
        DecTab,
        ValueTab
    }

    /// <summary>
    /// Static guard so the limited pack dialog opens by itself at most once while the app runs.
    /// </summary>
    private static bool directStarterOpened = false;

    /// <summary>
    /// True while a SetCategoryPage build is running. It is static, so InitMain resets it in case
    /// an earlier shop was destroyed mid-build.
    /// </summary>
    private static bool busy = false;
    /// <summary>
    /// Set by a waiting SetCategoryPage call to ask the running build to stop its item loops. The
    /// running build clears it when it ends.
    /// </summary>
    private static bool endFlag = false;
    /// <summary>
    /// Recreated with one free slot each time InitMain runs.
    /// </summary>
    private static System.Threading.Semaphore semaphore = null;

    /// <summary>
    /// Minimum player level at which StChackMovie returns true.
    /// </summary>
    private const int MovieAllowLv = 6;
    /// <summary>
    /// An item counts as new while its referCount or factory flag is below this. With a value of 1,
    /// only items with a count of 0 are new.
    /// </summary>
    private const int NEW_LIMIT = 1;

    public GameObject dragonLoading;

    /// <summary>
    /// Set only by the VALUES-tab Init. When true, the exit paths send DestroyAndUnload to the root
    /// and reactivate the object two levels above MainGUI.
    /// </summary>
    private bool _rootDestroyFlag = false;

    /// <summary>
    /// Overlay shown while video or offer wall content is up. BlackBgOff fades it out through its
    /// UITweener.
    /// </summary>
    [SerializeField] private UISprite blackBg;

    /// <summary>
    /// Number of empty balance replies received after an offer wall. CurrencyBalance polls again
    /// while this is below 3.
    /// </summary>
    private int offerWallMovieEndEventGetRetryCount;
    /// <summary>
    /// The first ChangeSort call after the shop is created plays no sound. Every later call plays
    /// the select sound.
    /// </summary>
    private bool changeSortFlag = false;

    /// <summary>
    /// Once set, later PaymentFinishCallBack calls only stop the loading indicator. It is not
    /// cleared anywhere in this class, so each shop instance shows at most one payment error
    /// dialog.
    /// </summary>
    private bool paymentErrorDialog = false;

    /// <summary>
    /// Expansion being finished. It is stored by FinishCoroutine and read again in
    /// AppendExpandObstableDataServerResult, which receives only a bool.
    /// </summary>
    private ExpandCondition _expandConditionItem;
    /// <summary>
    /// Lets only the first MovieEndEvent per shop instance grant the video reward.
    /// </summary>
    private bool movieEndEventBusy;
    /// <summary>
    /// Offer wall currency amount taken from CurrencyBalance. SpendCurrency later credits this
    /// amount as jewels.
    /// </summary>
    private int _balance;

    #region Limit Number
    private void SetLimitNumber(int haveNumber, int maxNumber)
    {
        // For example, 3 owned habitats with a cap of 5 gives "3/5".
        limitNumber.text = string.Format("{0}/{1}", haveNumber, maxNumber);
    }

    #endregion

    #region Monobehaviour
    void Awake()
    {
        // Awake runs during Instantiate, before the caller's Init, so instance is already valid
        // when Init runs.
        instance = this;
        // Stays empty until SetCategoryPage writes the selected tab's name.
        title.text = string.Empty;
    }

    void Start()
    {
        // Hides the jewel animation area, every tab badge, the limit counter and the arrow.
        // SetCategoryPage and SetBudgeNum then show only the ones that apply to the current tab.
        jewelArea.SetActive(false);
        _eggValue.gameObject.transform.parent.gameObject.SetActive(false);
        _habitatValue.gameObject.transform.parent.gameObject.SetActive(false);
        _buildingValue.gameObject.transform.parent.gameObject.SetActive(false);
        _expandValue.gameObject.transform.parent.gameObject.SetActive(false);
        _decorValue.gameObject.transform.parent.gameObject.SetActive(false);
        limitNumber.transform.parent.gameObject.SetActive(false);
        _arrow.gameObject.SetActive(false);

        CameraRevise.Revise(GetComponent<UIRoot>());

        DebugPlayMode.BehaviorLog("ShopGui Start");

        // Puts the scroll view back at its starting offset before any cards exist.
        scroll.ResetPosition();

        cameraObj = gameObject.transform.Find("Camera").gameObject;
        // Hands _rootObject to the status panel. Init must therefore run before Start, or the
        // panel receives null.
        AddStatusPanel();

        // Dismisses the loading overlay that was shown while the shop opened.
        StartCoroutine(DisableNowLoading());

        DebugPlayMode.BehaviorLog("ShopGui end");

        dragonLoading.SetActive(false);

        // Clears the billing busy flag so new purchase requests can start from the shop.
        BillingManager.SetBillingBusy(false);

    }

    void Update()
    {
        // Polled every frame because the back key is read through Input rather than through a
        // button event.
        AndroidBackButton();
    }
    #endregion

    #region Account manager

    /// <summary>
    /// Ignores kind and always shows the network error dialog. Its OK button opens the tips screen
    /// and destroys the shop.
    /// </summary>
    private void ReturnTips(AccountManager.ActionRetureKind kind)
    {
        SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("ReturnTipsNetworkTitle"), Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo);
    }

    void ReturnTipsGo()
    {
        TipsGUI.CreateTipsGui();
        Destroy(gameObject);
    }

    /// <summary>
    /// Each subscription here has a matching unsubscription in OnDisable, so a disabled or
    /// destroyed shop receives no more billing, account or Tapjoy callbacks. Resume checking stays
    /// off while the shop is enabled.
    /// </summary>
    void OnEnable()
    {
        BillingManager.purchaseEvent += PaymentFinishCallBack;
        AccountManager.returnTips += ReturnTips;
        AccountManager.SetCheckResume(false);
        TapjoyPlacementManager._callbackCurrencyBalance += CurrencyBalance;
        TapjoyPlacementManager._callbackSpendCurrency += SpendCurrency;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void OnDisable()
    {
        BillingManager.purchaseEvent -= PaymentFinishCallBack;
        AccountManager.returnTips -= ReturnTips;
        AccountManager.SetCheckResume(true);
        TapjoyPlacementManager._callbackCurrencyBalance -= CurrencyBalance;
        TapjoyPlacementManager._callbackSpendCurrency -= SpendCurrency;
    }

    #endregion

    #region Local Manager
    /// <summary>
    /// Builds the shared status panel under the Camera/TopLeftAnchor child with an identity local
    /// transform. Its callback, CallBackShop, jumps to the VALUES tab with a chosen sort.
    /// </summary>
    private void AddStatusPanel()
    {
        var parentObject = gameObject.transform.Find("Camera/TopLeftAnchor").gameObject;
        var statusPanelObject = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
        statusPanelObject.transform.parent = parentObject.transform;
        statusPanelObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        statusPanelObject.transform.localRotation = Quaternion.identity;
        statusPanelObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var statusPanel = statusPanelObject.GetComponent<StatusPanel>();
        statusPanel.Initalize(_rootObject, CallBackShop);
    }

    /// <summary>
    /// Entry point for dinosaur-sorted tabs. During the tutorial, the tab comes from
    /// TutorialTabAction and catetab is ignored.
    /// </summary>
    public void Init(CategoryTab.TAB catetab, SortUI.DINOSAUR_ATTRIBUTE attribute, GameObject rootObj)
    {
        DebugPlayMode.BehaviorLog("ShopGui Init Start");
        sort.Initalize(attribute, ChangeSort, SortUI.IMAGE_TYPE.SHOP);

        // When the current tutorial event matches none of TutorialTabAction's cases, this overload
        // does not initialise the tab.
        if (TutorialController.InTutorialNow()) TutorialTabAction();
        else tab.Initalize(catetab, ChangeTab);

        InitMain(rootObj);
        DebugPlayMode.BehaviorLog("ShopGui Init End");
    }

    /// <summary>
    /// Entry point for the VALUES-style sort. It is the only overload that can set
    /// _rootDestroyFlag; the others leave the field as it is.
    /// </summary>
    public void Init(CategoryTab.TAB catetab, SortUI.VALUE_ATTRIBUTE attribute, GameObject rootObj, bool rootDestroyFlag = false)
    {
        DebugPlayMode.BehaviorLog("ShopGui Init Start");
        sort.Initalize(attribute, ChangeSort);
        tab.Initalize(catetab, ChangeTab);
        _rootDestroyFlag = rootDestroyFlag;
        InitMain(rootObj);
        DebugPlayMode.BehaviorLog("ShopGui Init End");
    }

    /// <summary>
    /// Opens the egg tab for one egg. eggId is 1-based, so eggId 3 reads dinosaurMasters[2]. The
    /// egg tab is first initialised with no attribute and then again with the egg's own attribute,
    /// so the sort ends on that attribute. The detail dialog opens only if showDetail is set and
    /// the item is not locked.
    /// </summary>
    public void Init(int eggId, GameObject rootObj, bool showDetail = false)
    {
        SortUI.DINOSAUR_ATTRIBUTE attribute = SortUI.DINOSAUR_ATTRIBUTE.NO;
        Init(CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE.NO, rootObj);
        if (eggId > 0)
        {
            // The master's dinosaurAttributeId is cast straight to the sort enum, so the two
            // numbering schemes must agree.
            attribute = (SortUI.DINOSAUR_ATTRIBUTE)DApiReceiverData.dinosaurMasters[eggId - 1].dinosaurAttributeId;
            Init(CategoryTab.TAB.EGG, attribute, rootObj);
            if (showDetail)
            {
                MasterDinosaur assetTable = DApiReceiverData.dinosaurMasters[eggId - 1];
                ShopItem itemData = new ShopItem(assetTable);
                // Looked up again here because MakeShopInfoDialog parents under cameraObj, and
                // Start may not have run yet when Init is called.
                cameraObj = gameObject.transform.Find("Camera").gameObject;
                if (!itemData.IsStateLock())
                    MakeShopInfoDialog(itemData);
            }
        }
        else
        {
            // eggId of 0 or below only shows the egg tab with no attribute filter.
            Init(CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE.NO, rootObj);
        }
    }

    /// <summary>
    /// Shared setup after an Init overload has configured the sort and tab.
    /// </summary>
    private void InitMain(GameObject rootObj)
    {
        // Resets the static rebuild flags, since an earlier shop destroyed mid-build could have
        // left them set.
        busy = false;
        endFlag = false;
        semaphore = new System.Threading.Semaphore(1, 1);
        _rootObject = rootObj;
        // Hides the covered screen for as long as the shop is open.
        _rootObject.SetActive(false);

        // Non has no button effect; the call only places or hides the tutorial arrow for the
        // current step.
        CheckTutorial(Button_Kind.Non);

        int timeNum = 0;
        var starterPack = LimitedTimeManager.GetPackPriceInfo();
        // timeNum stays 0 when there is no pack info or the starter pack is disabled.
        if (starterPack != null && LimitedTimeManager.IsEnableStarterPack(starterPack)) timeNum = LimitedTimeManager.GetStartPackRemainingTimeLeft(starterPack);

        // The promotion is requested only when CheckForAngryDragon is false and a starter pack
        // still has time left, and shownAngry limits it to once per app run.
        if (JewelPackUtil.CheckForAngryDragon() == false && timeNum != 0)
        {
            DebugPlayMode.BehaviorLog("TapjoyAngryShop");
            if (shownAngry == false)
            {
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ShopAngryPromotion, true);
                shownAngry = true;
            }
        }

        // On the first main-screen open, the limited pack dialog opens by itself after one second.
        // During the tutorial the early return leaves directStarterOpened false, so a later shop
        // opening can still show it.
        if (MainGUI.FirstTimeOpen && directStarterOpened == false)
        {
            if (TutorialController.InTutorialNow()) return;
            directStarterOpened = true;
            StartCoroutine(DirectDialogCoroutine());
        }
    }

    /// <summary>
    /// Wraps the NowLoading coroutine so Start can run it on this component.
    /// </summary>
    private IEnumerator DisableNowLoading()
    {
        yield return StartCoroutine(NowLoading.DisableNowLoading(0f));
    }

    #endregion

    #region <<< Change Tab
    /// <summary>
    /// Make UI and Change Categories.
    /// </summary>
    private void ChangeTab()
    {
        DebugPlayMode.BehaviorLog("ChangeTab start");

        // Makes the sort widget's type fit the tab. Egg and habitat call ChangeSortType only when
        // the type is not DINOSAUR. The default case (the VALUES tab) calls it only when the type
        // is DINOSAUR. Building, expand and decor call it every time.
        switch (CategoryTab.selectTab)
        {
            case CategoryTab.TAB.EGG:
                if (sort.GetSortType() != SortUI.SORT_TYPE.DINOSAUR) sort.ChangeSortType();
                break;

            case CategoryTab.TAB.HABITAT:
                if (sort.GetSortType() != SortUI.SORT_TYPE.DINOSAUR) sort.ChangeSortType();
                // Lets the tutorial move on when the player opens the habitat tab at the expected
                // step.
                TutorialAction();
                break;

            case CategoryTab.TAB.BUILDING:
                sort.ChangeSortType();
                TutorialAction();
                break;

            case CategoryTab.TAB.EXPAND:
                sort.ChangeSortType();
                break;

            case CategoryTab.TAB.DECOR:
                sort.ChangeSortType();
                break;

            default:
                if (sort.GetSortType() == SortUI.SORT_TYPE.DINOSAUR) sort.ChangeSortType();
                break;
        }

        
        // Always starts a new build. A build that is still running is stopped through endFlag
        // inside SetCategoryPage.
        StartCoroutine(SetCategoryPage());
    }

    private void ChangeSort()
    {
        // Skips the sound on the first call and plays it on every later call, then rebuilds the
        // current tab.
        if (changeSortFlag == true) SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        changeSortFlag = true;
        ChangeTab();
    }

    /// <summary>
    /// Set UI of ShopGUI for detail item.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetCategoryPage()
    {
        
         // Example: build A is placing cards when the player taps another tab. Build B sets
         // endFlag and checks again every 0.2 s. A leaves its loop on the next frame and clears
         // busy and endFlag, and B then continues. B sets endFlag again on each pass, so a flag
         // cleared by A does not matter while busy is still true.
         while (busy)
        {
            endFlag = true;
            yield return new WaitForSeconds(0.2f);
        }
        busy = true;
        

        DebugPlayMode.BehaviorLog("SetCategoryPage start");
        // Each yield in this method spreads the work over several frames.
        yield return null;

        //Get Item datas for making UI
        ItemController itemList = new ItemController(CategoryTab.selectTab);
        // The VALUES tab sorts by value attribute; every other tab sorts by dinosaur attribute.
        List<ShopItem> itemDataList = CategoryTab.selectTab == CategoryTab.TAB.VALUES
                                          ? itemList.GetSortedList(sort.GetValueSort())
                                          : itemList.GetSortedList(sort.GetDinosaurSort());

        // Each item's view state is updated before the cards are built. A newer build request ends
        // this early.
        foreach (var itemData in itemDataList)
        {
            if (endFlag == true) break;
            itemData.UpdateViewManage();
        }

        yield return null;

        // The habitat-limit counter is shown only on the habitat tab.
        if (CategoryTab.selectTab == CategoryTab.TAB.HABITAT) limitNumber.transform.parent.gameObject.SetActive(true);
        else limitNumber.transform.parent.gameObject.SetActive(false);

        // The sort button is shown only on the habitat, egg and VALUES tabs.
        if (CategoryTab.selectTab == CategoryTab.TAB.HABITAT || CategoryTab.selectTab == CategoryTab.TAB.EGG || CategoryTab.selectTab == CategoryTab.TAB.VALUES) sort.SortBtnShow(true);
        else sort.SortBtnShow(false);

        yield return null;

        //Refresh container
        ClearItemCards();
        // The card prefab is loaded once here and instantiated once per item below.
        var itemCardPrefab = Resources.Load("Prefab/Shop/ItemCard");
        Transform makeItemCard = null;

        // SetHabitatCap updates the counter even on tabs where it is hidden, so it is current when
        // the habitat tab opens.
        title.text = tab.GetTabName();
        SetHabitatCap();
        // Runs across promotional cards and item cards, so names stay unique in the grid. For
        // example, with both a starter pack card and a movie card, the first item card is "card2".
        int cnt = 0;

        if (CategoryTab.selectTab == CategoryTab.TAB.VALUES)
        {
            // Promotional cards appear only on the VALUES tab with the NO or JEWEL sort. They are
            // placed before the regular items.
            if (sort.GetValueSort() == SortUI.VALUE_ATTRIBUTE.NO || sort.GetValueSort() == SortUI.VALUE_ATTRIBUTE.JEWEL)
            {
                var starterPack = LimitedTimeManager.GetPackPriceInfo();
                if (starterPack != null && LimitedTimeManager.IsEnableStarterPack(starterPack))
                {
                    var starterObject = Instantiate(Resources.Load("Prefab/Shop/ShopItemStarterPack")) as GameObject;
                    makeItemCard = starterObject.transform;
                    makeItemCard.name = "card" + cnt;
                    makeItemCard.parent = grid.transform;
                    makeItemCard.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    makeItemCard.transform.localRotation = Quaternion.identity;
                    makeItemCard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    makeItemCard.GetComponent<ShopItemStarterPack>().Initalize(gameObject, CallbackStarterPack);
                    cnt++;
                }

                // The movie and offer wall cards use the same prefab with different Kind values,
                // and both report to CallbackMovie.
                bool canShowPromotion = TapjoyPlacementManager.IsContentAvailable(TapjoyPlacementManager.PlacementTag.Movie);
                if (canShowPromotion)
                {
                    var movieObj = Instantiate(Resources.Load("Prefab/Shop/ShopItemMovieCard")) as GameObject;
                    makeItemCard = movieObj.transform;
                    makeItemCard.name = "card" + cnt;
                    makeItemCard.parent = grid.transform;
                    makeItemCard.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    makeItemCard.transform.localRotation = Quaternion.identity;
                    makeItemCard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    makeItemCard.GetComponent<ShopItemMovieCard>().Initalize(gameObject, ShopItemMovieCard.Kind.movie, CallbackMovie);
                    cnt++;
                }

                canShowPromotion = TapjoyPlacementManager.IsContentAvailable(TapjoyPlacementManager.PlacementTag.OfferWall);
                if (canShowPromotion)
                {
                    var offerObj = Instantiate(Resources.Load("Prefab/Shop/ShopItemMovieCard")) as GameObject;
                    makeItemCard = offerObj.transform;
                    makeItemCard.name = "card" + cnt;
                    makeItemCard.parent = grid.transform;
                    makeItemCard.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    makeItemCard.transform.localRotation = Quaternion.identity;
                    makeItemCard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    makeItemCard.GetComponent<ShopItemMovieCard>().Initalize(gameObject, ShopItemMovieCard.Kind.offerwall, CallbackMovie);
                    cnt++;
                }
            }
        }

        DebugPlayMode.BehaviorLog("SetCategoryPage  item make start");
        //Attach ShopItem each card
        foreach (var itemData in itemDataList)
        {
            // When cancelled, the remaining items get no card. The waiting build then replaces the
            // whole grid anyway.
            if (endFlag == true) break;
            GameObject itemCard = Instantiate(itemCardPrefab) as GameObject;
            makeItemCard = itemCard.transform;
            makeItemCard.name = "card" + cnt;
            makeItemCard.parent = grid.transform;
            makeItemCard.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            makeItemCard.transform.localRotation = Quaternion.identity;
            makeItemCard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            makeItemCard.GetComponent<ShopItemCard>().Initalize(itemData, gameObject);

            cnt++;
            StartCoroutine(scrollReset());

            yield return null;
        }

        // Tab badges are recounted after every build, including a cancelled one.
        SetBudgeNum();

        // Clearing both flags lets a build waiting in the loop above continue.
        endFlag = false;
        busy = false;
        DebugPlayMode.BehaviorLog("SetCategoryPage  item make end");
    }

    /// <summary>
    /// Waits one frame so the newly parented card is in the grid before Reposition and the scroll
    /// reset run.
    /// </summary>
    private IEnumerator scrollReset()
    {
        yield return null;
        grid.Reposition();
        gridParent.GetComponent<UIScrollView>().ResetPosition();
    }


    private void SetHabitatCap()
    {
        // Player level L reads masterPlayerLevelLimitLists[L - 1], so level 7 uses index 6. The
        // owned count is the number of habitat records.
        int maxCap = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1].habitatLimit;
        int nowCap = DApiReceiverData.habitatDataLists.Count;

        SetLimitNumber(nowCap, maxCap);
    }

    private void SetBudgeNum()
    {
        // Unlike SetHabitatCap, this computes the level from playerData.totalExp directly.
        int playerLevel = CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp);
        int playerArea = DApiReceiverData.playerData.clearAreaId;

        // The badge of the tab being viewed is always hidden.
        if (CategoryTab.selectTab == CategoryTab.TAB.EGG)
            _eggValue.gameObject.transform.parent.gameObject.SetActive(false);

        if (CategoryTab.selectTab == CategoryTab.TAB.HABITAT)
            _habitatValue.gameObject.transform.parent.gameObject.SetActive(false);

        if (CategoryTab.selectTab == CategoryTab.TAB.BUILDING)
            _buildingValue.gameObject.transform.parent.gameObject.SetActive(false);

        if (CategoryTab.selectTab == CategoryTab.TAB.EXPAND)
            _expandValue.gameObject.transform.parent.gameObject.SetActive(false);

        if (CategoryTab.selectTab == CategoryTab.TAB.DECOR)
            _decorValue.gameObject.transform.parent.gameObject.SetActive(false);

        // Every tab other than the selected one is recounted and shown or hidden by its own
        // method.
        if (CategoryTab.selectTab != CategoryTab.TAB.EGG)
            SetEggBudgeNum(playerLevel, playerArea);

        if (CategoryTab.selectTab != CategoryTab.TAB.HABITAT)
            SetHabitatBudgeNum(playerLevel, playerArea);

        if (CategoryTab.selectTab != CategoryTab.TAB.BUILDING)
            SetBuildingBudgeNum(playerLevel, playerArea);

        if (CategoryTab.selectTab != CategoryTab.TAB.EXPAND)
            SetExpandBudgeNum(playerLevel, playerArea);

        if (CategoryTab.selectTab != CategoryTab.TAB.DECOR)
            SetDecorBudgeNum(playerLevel, playerArea);
    }

    /// <summary>
    /// Counts egg view records that are new and available. The egg's master must be on sale, the
    /// player level must be at least the master's level, the cleared area must be at least its
    /// release area, and referCount must be below NEW_LIMIT. Example: level 5, area 2, master level
    /// 4, release area 2, referCount 0 is counted. The break ensures each view record is counted at
    /// most once.
    /// </summary>
    private void SetEggBudgeNum(int playerLevel, int playerArea)
    {
        var count = 0;
        foreach (var newEggItem in DApiReceiverData.playerData.playerViewManege.eggs)
        {
            foreach (var eggMaster in DApiReceiverData.dinosaurMasters)
            {
                if (eggMaster.sellFlag == 0) continue;
                if (newEggItem.masterId != eggMaster.id) continue;
                if (playerLevel >= eggMaster.level && playerArea >= eggMaster.releaseArea && newEggItem.referCount < NEW_LIMIT)
                {
                    count++;
                    break;
                }
            }
        }
        // Shows the badge with the count when it is positive and hides it at zero.
        if (0 < count)
        {
            _eggValue.gameObject.transform.parent.gameObject.SetActive(true);
            _eggValue.text = count.ToString();
        }
        else
        {
            _eggValue.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Same matching as the egg count, applied to habitat view records and habitat masters.
    /// </summary>
    private void SetHabitatBudgeNum(int playerLevel, int playerArea)
    {
        var count = 0;
        foreach (var newHabiItem in DApiReceiverData.playerData.playerViewManege.habitats)
        {
            foreach (var habiMaster in DApiReceiverData.masterHabitatLists)
            {
                if (habiMaster.sellFlag == 0) continue;
                if (newHabiItem.masterId != habiMaster.id) continue;
                if (playerLevel >= habiMaster.level && playerArea >= habiMaster.releaseArea && newHabiItem.referCount < NEW_LIMIT)
                {
                    count++;
                    break;
                }
            }
        }
        if (0 < count)
        {
            _habitatValue.gameObject.transform.parent.gameObject.SetActive(true);
            _habitatValue.text = count.ToString();
        }
        else
        {
            _habitatValue.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Adds up the new, available buildings across several master lists. Most lists read a flag
    /// from a fixed index of the view-manage factory array chosen by master id; for example, food
    /// house id 4 reads factory[10]. A master id with no mapped index keeps buildFlg 1, which is
    /// not below NEW_LIMIT, so it is not counted. Shrines use the referCount matching of the egg
    /// count.
    /// </summary>
    private void SetBuildingBudgeNum(int playerLevel, int playerArea)
    {
        var count = 0;
        foreach (var foodHouseMaster in DApiReceiverData.masterFoodHouseLists)
        {
            if (foodHouseMaster.sellFlag == 0) continue;
            int buildFlg = 1;
            //Same builing for master ID to player viewmanage ID.
            if (foodHouseMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[2];
            else if (foodHouseMaster.id == 2) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[3];
            else if (foodHouseMaster.id == 3) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[4];
            else if (foodHouseMaster.id == 4) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[10];
            else if (foodHouseMaster.id == 5) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[13];

            if (playerLevel >= foodHouseMaster.level && playerArea >= foodHouseMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }
        foreach (var coinPotMaster in DApiReceiverData.masterCoinPotLists)
        {
            if (coinPotMaster.sellFlag == 0) continue;
            int buildFlg = 1;
            if (coinPotMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[5];
            else if (coinPotMaster.id == 2) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[6];

            if (playerLevel >= coinPotMaster.level && playerArea >= coinPotMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }
        foreach (var jewelMineMaster in DApiReceiverData.masterJewelMineLists)
        {
            if (jewelMineMaster.sellFlag == 0) continue;
            var buildFlg = 1;
            if (jewelMineMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[7];
            else if (jewelMineMaster.id == 2) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[8];
            else continue;

            // state starts as NORMAL and becomes NEW when the factory flag is below NEW_LIMIT. The
            // level-lock and area-lock checks then overwrite it in that order, so the later one
            // wins.
            ShopItem.State state = ShopItem.State.NORMAL;
            if (buildFlg < NEW_LIMIT)
                state = ShopItem.State.NEW;

            if (playerLevel < jewelMineMaster.level)
                state = ShopItem.State.LV_LOCK;

            if (playerArea < 0)
                state = ShopItem.State.AREA_LOCK;

            // Mines whose state ends as NORMAL or NEW skip the count check below.
            if (state != ShopItem.State.LV_LOCK && state != ShopItem.State.AREA_LOCK) continue;

            if (playerLevel >= jewelMineMaster.level && playerArea >= jewelMineMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }

        // Only breeding cave id 1 is mapped, to factory[0].
        foreach (var caveMaster in DApiReceiverData.masterBreedingCaves)
        {
            if (caveMaster.sellFlag == 0) continue;
            var buildFlg = 1;
            if (caveMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[0];
            if (playerLevel >= caveMaster.level && playerArea >= caveMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }

        // Only evolution temple id 1 is mapped, to factory[9].
        foreach (var templeMaster in DApiReceiverData.masterEvolutionTemples)
        {
            if (templeMaster.sellFlag == 0) continue;
            var buildFlg = 1;
            if (templeMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[9];
            if (playerLevel >= templeMaster.level && playerArea >= templeMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }


        // Shrine view records are matched to masters by masterId, as in SetEggBudgeNum.
        foreach (var magicTempleItem in DApiReceiverData.playerData.playerViewManege.shrines)
        {
            foreach (var magicTempleMaster in DApiReceiverData.masterMagicTemples)
            {
                if (magicTempleMaster.sellFlag == 0) continue;
                if (magicTempleItem.masterId != magicTempleMaster.id) continue;
                if (playerLevel >= magicTempleMaster.level && playerArea >= magicTempleMaster.releaseArea && magicTempleItem.referCount < NEW_LIMIT)
                {
                    count++;
                    break;
                }
            }
        }

        if (0 < count)
        {
            _buildingValue.gameObject.transform.parent.gameObject.SetActive(true);
            _buildingValue.text = count.ToString();
        }
        else
        {
            _buildingValue.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds up the new, available expansion items. Regular and special expansions use referCount
    /// matching against their condition masters. The mansion and generation masters with id 1 read
    /// factory[11] and factory[12].
    /// </summary>
    private void SetExpandBudgeNum(int playerLevel, int playerArea)
    {
        var count = 0;
        foreach (var expandItem in DApiReceiverData.playerData.playerViewManege.expansion)
        {
            foreach (var expandMaster in DApiReceiverData.masterExpands.expandConditions)
            {
                if (expandMaster.sellFlag == 0) continue;
                if (expandItem.masterId != expandMaster.id) continue;
                if (playerLevel >= expandMaster.level && playerArea >= expandMaster.releaseArea && expandItem.referCount < NEW_LIMIT)
                {
                    count++;
                    break;
                }
            }
        }

        foreach (var specialExpandItem in DApiReceiverData.playerData.playerViewManege.expansionSpecial)
        {
            foreach (var specialExpandMaster in DApiReceiverData.masterExpandSpecials.expandConditions)
            {
                if (specialExpandMaster.sellFlag == 0) continue;
                if (specialExpandItem.masterId != specialExpandMaster.id) continue;
                if (playerLevel >= specialExpandMaster.level && playerArea >= specialExpandMaster.releaseArea && specialExpandItem.referCount < NEW_LIMIT)
                {
                    count++;
                    break;
                }
            }
        }

        foreach (var mansionMaster in DApiReceiverData.masterMelranorMansions)
        {
            if (mansionMaster.sellFlag == 0) continue;
            var buildFlg = 1;
            if (mansionMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[11];
            if (playerLevel >= mansionMaster.level && playerArea >= mansionMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }

        foreach (var generationMaster in DApiReceiverData.masterSeinegenerations)
        {
            if (generationMaster.sellFlag == 0) continue;
            var buildFlg = 1;
            if (generationMaster.id == 1) buildFlg = DApiReceiverData.playerData.playerViewManege.factory[12];
            if (playerLevel >= generationMaster.level && playerArea >= generationMaster.releaseArea && buildFlg < NEW_LIMIT)
            {
                count++;
            }
        }

        if (0 < count)
        {
            _expandValue.gameObject.transform.parent.gameObject.SetActive(true);
            _expandValue.text = count.ToString();
        }
        else
        {
            _expandValue.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same matching as the egg count for decorations. It also skips masters with an empty
    /// prefabPath.
    /// </summary>
    private void SetDecorBudgeNum(int playerLevel, int playerArea)
    {
        var count = 0;
        foreach (var decoItem in DApiReceiverData.playerData.playerViewManege.decorations)
        {
            foreach (var decoMaster in DApiReceiverData.masterDecorationLists)
            {
                if (decoMaster.sellFlag == 0) continue;
                if (decoMaster.prefabPath == string.Empty) continue;
                if (decoItem.masterId != decoMaster.id) continue;
                if (playerLevel >= decoMaster.level && playerArea >= decoMaster.releaseArea && decoItem.referCount < NEW_LIMIT)
                {
                    count++;
                    break;
                }
            }
        }
        if (0 < count)
        {
            _decorValue.gameObject.transform.parent.gameObject.SetActive(true);
            _decorValue.text = count.ToString();
        }
        else
        {
            _decorValue.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clear all Item cards.
    /// </summary>
    private void ClearItemCards()
    {
        // Copies the grid's position and cell layout first, because the grid object is destroyed
        // and rebuilt rather than emptied.
        Vector3 pos = grid.transform.localPosition;
        float cellWidth = grid.cellWidth;
        float cellHeight = grid.cellHeight;
        int maxPerLine = grid.maxPerLine;
        // Destroying the grid removes all of its child cards at once. From here on, the grid field
        // points to the new empty grid, and only these four settings carry over.
        Destroy(grid.gameObject);
        grid = new GameObject("Grid").AddComponent<UIGrid>();
        grid.transform.parent = gridParent.transform;
        grid.transform.localScale = Vector3.one;
        grid.transform.localRotation = Quaternion.identity;
        grid.transform.localPosition = pos;
        grid.cellWidth = cellWidth;
        grid.cellHeight = cellHeight;
        grid.maxPerLine = maxPerLine;
    }

    #endregion

    #region ShopInfoDialog
    /// <summary>
    /// The explicit render queue of 4200 sits below the finish dialog (4400) and the alert dialogs
    /// (4500), so those draw over the info dialog.
    /// </summary>
    private ShopInfoDialog MakeShopInfoDialog(ShopItem itemData)
    {
        var shopInfoDialog = Instantiate(Resources.Load("Prefab/Shop/ShopInfoDialog")) as GameObject;
        shopInfoDialog.transform.parent = cameraObj.transform;
        shopInfoDialog.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        shopInfoDialog.transform.localRotation = Quaternion.identity;
        var panel = shopInfoDialog.GetComponent<UIPanel>();
        panel.renderQueue = UIPanel.RenderQueue.Explicit;
        panel.startingRenderQueue = 4200;
        shopInfoDialog.GetComponent<ShopInfoDialog>().Init(itemData, gameObject);
        _shopInfoDialog = shopInfoDialog.GetComponent<ShopInfoDialog>();

        return _shopInfoDialog;
    }
    #endregion

    #region Item BUy/Finish/Speedup
    private void Purchase(ShopItem itemData)
    {
        // Does nothing while another dialog has Dialog marked busy.
        if (Dialog.BusyDialog()) return;

        // buyKind 2 goes through the platform billing flow with this GameObject's name. Every
        // other kind marks Dialog busy and runs the jewel trade confirmation.
        if (itemData._buyKind == 2)
        {
            BillingManager.BuyRequest(itemData._productID, gameObject.name, 0);
        }
        else
        {
            Dialog.SetBusy(true);
            StartCoroutine(PurchaseByJewel(itemData));
        }

        ActionManager.Finish();
    }

    /// <summary>
    /// Called by BillingManager.purchaseEvent. The loading indicator always stops. Success and
    /// SDKError return quietly; any other result shows a network error dialog once, and its OK
    /// reports an error to AccountManager.
    /// </summary>
    public void PaymentFinishCallBack(BillingManager.BillingReturn bill)
    {
        DebugPlayMode.Log("ShopGUI PaymentFinishCallBack bill:" + (int)bill);

        PlatformManager.FinishLoading();

        if (paymentErrorDialog == true) return;

        switch (bill)
        {
            case BillingManager.BillingReturn.PurchaseSucceeded:
                break;

            case BillingManager.BillingReturn.SDKError:
                break;

            default:
                paymentErrorDialog = true;
                SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("NetworkTitle"), Localization.Get("NetworkWord"), false, CallbackPaymentErrorDialog);
                break;
        }
    }

    void CallbackPaymentErrorDialog()
    {
        AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
    }

    /// <summary>
    /// Called when the buy button is pressed.
    /// </summary>
    /// <param name="itemData"></param>
    private void Buy(ShopItem itemData)
    {
        ActionManager.Finish();
        sItem = itemData;
        //Check now viewType.
        if (itemData.IsExpand() && !itemData.IsPreviousExpansionFinished())
        {
            SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("ExpandOverUnlockAlertTitle"), Localization.Get("ExpandOverUnlockAlertText"), false, null);
            return;
        }

        if (itemData.IsExpand() && !itemData.IsExpansionDragonCount())
        {
            SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("ExpandOverUnlockAlertTitle"),
                Localization.Get("ExpandOverUnlockCharaShortage"), false, null);
            return;
        }

        if (itemData.IsShortage())
        {
            var shortageValue = itemData.CurrentShortageValue();
            var valueType = ShortageDialog.Value.coin;
            // A shortage value of 2 selects the jewel dialog; any other value keeps the coin
            // dialog.
            if (shortageValue == 2)
            {
                valueType = ShortageDialog.Value.jewel;
            }
            CreateShortageDialog(valueType, (int)itemData.CurrentShortage());
            return;
        }

        if (itemData.IsDinosaur() && itemData.IsNestFull())
        {
            // Offers a nest upgrade while the nest can still grow. At the maximum size it shows an
            // apology instead.
            if (!itemData.IsNestMaxUpgrade()) CreateUpgradeDialog();
            else SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("OKDialogFullNestText"), false, null);
            return;
        }

        // The info dialog is closed before the purchase is carried out.
        if (_shopInfoDialog != null) _shopInfoDialog.CloseShopDialog(false);

        // Coin (1) and jewel (2) purchases share BuyCoroutine. Any other kind is only logged.
        switch (itemData._buyKind)
        {
            case 1:
            case 2:
                StartCoroutine(BuyCoroutine(itemData));
                break;
            default:
                DebugPlayMode.LogError("Unknown BuyKind : " + itemData._buyKind);
                break;
        }
    }

    public static ShopGUI GetShopGUI()
    {
        return instance;
    }

    /// <summary>
    /// Opens the finish dialog with the card's expansion time and build start time.
    /// </summary>
    private void Speedup(ShopItemCard shopItemCard)
    {
        ActionManager.Finish();
        CreateFinishDialog(shopItemCard);
    }

    private void Finish(ShopItem itemData)
    {
        ActionManager.Finish();
        StartCoroutine(FinishCoroutine(itemData));
    }

    /// <summary>
    /// The item must be an expansion, because _item is cast to ExpandCondition. The root is shown
    /// again first, the server obstacle data for expansion _no is appended, and the result callback
    /// then runs before MSetExpansion.
    /// </summary>
    private IEnumerator FinishCoroutine(ShopItem itemData)
    {
        _expandConditionItem = (ExpandCondition)itemData._item;

        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
        MainGUI.GetMainGUI().loading = true;
        _rootObject.SetActive(true);

        if (_rootDestroyFlag)
        {
            // 全般用
            _rootObject.SendMessage("DestroyAndUnload");
            MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        }

        // The map maker is added to the shop's own GameObject, so it is destroyed together with
        // the shop.
        CMapMakerWithServer mapMaker = gameObject.AddComponent<CMapMakerWithServer>();
        yield return StartCoroutine(mapMaker.AppendExpandObstableDataServer(itemData._no, AppendExpandObstableDataServerResult));
        StageDirectorWithServer.stageDirectorWithServer.MSetExpansion(_expandConditionItem);
    }

    /// <summary>
    /// Sets the expansion status to 2 without reading result. BuyCoroutine sets status 1 when the
    /// expansion starts. It then tells MainGUI that the expansion finished and closes the shop.
    /// </summary>
    private void AppendExpandObstableDataServerResult(bool result)
    {
        DApiReceiverData.playerData.expansionInfo.status = 2;

        MainGUI.GetMainGUI().SendMessage("ExpansionFinish", _expandConditionItem);

        Destroy(gameObject);
    }
    #endregion

    #region Dialog Making
    /// <summary>
    /// Single-button alert with a render queue of 4500, parented under the shop camera. The
    /// callback runs from the OK button.
    /// </summary>
    private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false, System.Action callback = null)
    {
        var okDialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        SetDialogPostion(okDialog);
        var panel = okDialog.GetComponent<UIPanel>();
        panel.renderQueue = UIPanel.RenderQueue.Explicit;
        panel.startingRenderQueue = 4500;
        okDialog.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.SHOP, callback, true, "OK");
    }

    /// <summary>
    /// Two-button alert. The callback receives true for the confirming button.
    /// </summary>
    private void SetOkNoDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false, System.Action<bool> callback = null)
    {
        var okDialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt2Dialog")) as GameObject;
        SetDialogPostion(okDialog);
        var panel = okDialog.GetComponent<UIPanel>();
        panel.renderQueue = UIPanel.RenderQueue.Explicit;
        panel.startingRenderQueue = 4500;
        okDialog.GetComponent<AlertBt2Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.SHOP, null, callback);
    }

    /// <summary>
    /// Public so item cards and other dialogs can request it. The dialog gets this GameObject so it
    /// can reach the shop, and its reference is kept for isShortageDialogOpen.
    /// </summary>
    public void CreateShortageDialog(ShortageDialog.Value type, int needValue)
    {
        var shortageDialog = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
        SetDialogPostion(shortageDialog);
        var shortageDialogPanel = shortageDialog.GetComponent<UIPanel>();
        shortageDialogPanel.renderQueue = UIPanel.RenderQueue.Explicit;
        shortageDialogPanel.startingRenderQueue = 4500;
        shortageDialog.GetComponent<ShortageDialog>().Initalize(type, needValue, gameObject, Dialog.Page_Kind.SHOP, null);
        _shortageDialog = shortageDialog.GetComponent<ShortageDialog>();
    }

    public bool isShortageDialogOpen()
    {
        return _shortageDialog != null;
    }

    private void CreateUpgradeDialog()
    {
        var upgradeDialog = Instantiate(Resources.Load("Prefab/AlertDialog/UpgradeDialog")) as GameObject;
        SetDialogPostion(upgradeDialog);
        var upgradeDialogPanel = upgradeDialog.GetComponent<UIPanel>();
        upgradeDialogPanel.renderQueue = UIPanel.RenderQueue.Explicit;
        upgradeDialogPanel.startingRenderQueue = 4500;
        upgradeDialog.GetComponent<UpgradeDialog>().Initalize(UpgradeDialog.ValueType.Jewel, 0, gameObject, UpgradeDialog.UpgradeType.FullNest, Dialog.Page_Kind.SHOP);
        _upgradeDialog = upgradeDialog.GetComponent<UpgradeDialog>();
    }

    public bool isUpGradeDialogOpen()
    {
        return _upgradeDialog != null;
    }

    /// <summary>
    /// Render queue 4400 places it over the info dialog (4200) and under the alerts (4500).
    /// </summary>
    private void CreateFinishDialog(ShopItemCard shopItemCard)
    {
        var finishDialog = Instantiate(Resources.Load("Prefab/AlertDialog/FinishDialog")) as GameObject;
        SetDialogPostion(finishDialog);
        var finishDialogPanel = finishDialog.GetComponent<UIPanel>();
        finishDialogPanel.renderQueue = UIPanel.RenderQueue.Explicit;
        finishDialogPanel.startingRenderQueue = 4400;
        _finishDialog = finishDialog.GetComponent<FinishDialog>();
        _finishDialog.Initalize(
            shopItemCard.GetExpandTime(),
            shopItemCard.GetBuildBeginDateTime(),
            shopItemCard.gameObject,
            FinishDialog.ObjectType.Expansion, 0);
    }

    public bool isFinishDialogOpen()
    {
        return _finishDialog != null;
    }

    /// <summary>
    /// Closes the info and finish dialogs, then jumps to the VALUES tab with the jewel sort so the
    /// player can buy jewels.
    /// </summary>
    public void OnOkShortageDialog()
    {
        if (_shopInfoDialog != null) _shopInfoDialog.CloseShopDialog(true);
        if (_finishDialog != null) _finishDialog.CloseFinishDialog();

        sort.Initalize(SortUI.VALUE_ATTRIBUTE.JEWEL, ChangeSort);
        tab.Initalize(CategoryTab.TAB.VALUES, ChangeTab);
    }

    /// <summary>
    /// Puts a dialog under the shop camera at the origin with unit scale.
    /// </summary>
    public void SetDialogPostion(GameObject setObject)
    {
        setObject.transform.parent = cameraObj.transform;
        setObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        setObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
        setObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }
    #endregion

    #region Buy Item

    /// <summary>
    /// The parameter hides the sItem field. Dinosaurs are charged _price in coins (kind 1) or
    /// jewels (kind 2) and placed in the nest. Expansions record a new ExpansionInfo with status 1
    /// and charge _coinsToBuy. Mansion and generation objects are completed at once, and any other
    /// item is handed to the stage director for placement.
    /// </summary>
    private IEnumerator BuyCoroutine(ShopItem sItem)
    {
        // The loading overlay is shown before the root comes back, covering the change of screen.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
        _rootObject.SetActive(true);
        if (_rootDestroyFlag)
        {
            // 全般用
            _rootObject.SendMessage("DestroyAndUnload");
            MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        }

        if (MainGUI.GetMainGUI().GetDelayFiveDragonCollectDialogFlag()) MainPlayer.SetHatch(false);

        if (sItem.IsDinosaur())
        {
            switch (sItem._buyKind)
            {
                case 1:
                    DApiReceiverData.playerData.statusInfo.coins -= sItem._price;
                    break;
                case 2:
                    DApiReceiverData.playerData.statusInfo.jewels -= sItem._price;
                    break;
            }
            // The nest component is found through the "Collider" child of the GameObjectList.nest
            // object.
            GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>().MSetEgg((uint)sItem._id, EnumDataStatus.DINOSAUR_NORMAL, true);
        }
        else if (sItem.IsExpand())
        {
            //Set buy item
            ExpansionInfo expansionInfo = new ExpansionInfo();
            expansionInfo.no = sItem._no;
            expansionInfo.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
            expansionInfo.status = 1;
            DApiReceiverData.playerData.expansionInfo = expansionInfo;

            DApiReceiverData.playerData.statusInfo.coins -= sItem._coinsToBuy;
            // Logs the coins spent on the expansion.
            EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.EXPANSION,//増減理由
                                                  EnumEffectMeasureCategory2.BUY,//増減アクション
                                                  EnumMasterDataParam.SELL_FLAG_ON,
                                                  sItem._id,
                                                  sItem._coinsToBuy,0);
        }
        else if (sItem.IsMelranorMansion() || sItem.IsSeineGeneration())
        {
            GameObject director = GameObject.Find("StageDirector");
            director.GetComponent<StageDirectorWithServer>().MSetObjectDone((MasterMapObject)sItem._item);
        }
        else
        {
            GameObject director = GameObject.Find("StageDirector");
            director.GetComponent<StageDirectorWithServer>().MSetObject((MasterMapObject)sItem._item, 0);
        }

        // The shop is destroyed once the purchase is handed off, and unused assets are then
        // unloaded.
        Destroy(gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Confirms a jewel trade. It first checks the jewel balance and, for energy, the energy cap,
    /// then builds the confirmation text. Example: a coin trade where ValueFromPlayerLv returns
    /// 2500 with a bonus of 500 gives value 3000, printed with thousands grouping.
    /// </summary>
    private IEnumerator PurchaseByJewel(ShopItem itemData)
    {
        sItem = itemData;
        yield return null;
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);

        //Check jewel lacking.
        if (DApiReceiverData.playerData.statusInfo.jewels < sItem._jewelsToBuy)
        {
            // The shortage dialog shows the missing amount: a cost of 50 with 30 owned shows 20.
            CreateShortageDialog(ShortageDialog.Value.jewel, (int)(sItem._jewelsToBuy - DApiReceiverData.playerData.statusInfo.jewels));
            yield break;
        }
        if (sItem._buyKind == 4)    //Energy
        {
            // Energy is refused when nowEnergy has reached the energy limit for the current level,
            // read from index level - 1.
            var handicap = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];
            if (DApiReceiverData.playerData.nowEnergy >= handicap.energyLimit)
            {
                SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("EnergyFull"), false, null);
                yield break;
            }
        }

        var value = 0;
        var kind = string.Empty;
        switch (sItem._buyKind)
        {
            case 1:
                kind = Localization.Get("NoCashPaymentTextCoins");
                value = (int)ShopItem.ValueFromPlayerLv(sItem._id, 100) + sItem._bonus;
                break;
            case 3:
                kind = Localization.Get("NoCashPaymentTextFoods");
                value = (int)ShopItem.ValueFromPlayerLv(sItem._id, 10) + sItem._bonus;
                break;
            case 4:
                kind = Localization.Get("NoCashPaymentTextEnergys");
                value = sItem._amount;
                break;
            case 5:
                value = sItem._amount;
                break;
        }
        var text = string.Empty;
        // Stone trades (kind 5) use a separate text that names the stone, looked up from _no - 1.
        if (sItem._buyKind != 5)
        {
            text = string.Format(Localization.Get("NoCashPaymentText"), sItem._jewelsToBuy, string.Format("{0:#,0}", value), kind);
        }
        else
        {
            text = string.Format(Localization.Get("MagicStonePurchaseText"), sItem._jewelsToBuy, string.Format("{0:#,0}", value), StoneNameById(sItem._no - 1));
        }
        SetOkNoDinalog(Dialog.ICON_TYPE.Jewel, Localization.Get("Confirmation"), text, false, CallbackPurchaseByJewel);
    }

    /// <summary>
    /// stoneId is a zero-based index into masterStones. The name comes from that entry's first
    /// item.
    /// </summary>
    string StoneNameById(int stoneId)
    {
        return DApiReceiverData.masterStones[stoneId].items[0].name;
    }

    /// <summary>
    /// Runs only for the confirming button. Each kind subtracts _jewelsToBuy and grants the same
    /// amount the confirmation text showed, recomputed the same way, then logs the trade.
    /// </summary>
    void CallbackPurchaseByJewel(bool button)
    {
        if (button == true)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);
            switch (sItem._buyKind)
            {
                case 1: // COIN
                    DApiReceiverData.playerData.statusInfo.jewels -= sItem._jewelsToBuy;
                    DApiReceiverData.playerData.statusInfo.coins += (int)ShopItem.ValueFromPlayerLv(sItem._id, 100) + sItem._bonus;
                    EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.TRADE_COIN,//増減理由
                                                          EnumEffectMeasureCategory2.BUY,//増減アクション
                                                          EnumMasterDataParam.DINO_KIND_MEAT,//対象Param
                                                          sItem._id,
                                                          sItem._jewelsToBuy,0);
                    break;
                case 3: // Food
                    DApiReceiverData.playerData.statusInfo.jewels -= sItem._jewelsToBuy;
                    DApiReceiverData.playerData.statusInfo.foods += (int)ShopItem.ValueFromPlayerLv(sItem._id, 10) + sItem._bonus;
                    EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.TRADE_FOOD,//増減理由
                                                          EnumEffectMeasureCategory2.BUY,//増減アクション
                                                          EnumMasterDataParam.DINO_KIND_MEAT,//対象Param
                                                          sItem._id,
					                                      sItem._jewelsToBuy,0);

                    break;
                case 4: // Energy
                    DApiReceiverData.playerData.statusInfo.jewels -= sItem._jewelsToBuy;
                    DApiReceiverData.playerData.nowEnergy += sItem._amount;
                    EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.TRADE_ENEGY,//増減理由
                                                          EnumEffectMeasureCategory2.BUY,//増減アクション
                                                          EnumMasterDataParam.DINO_KIND_MEAT,//対象Param
                                                          sItem._id,
                                                          sItem._jewelsToBuy, 0);
                    break;
                case 5: // Stone
                    DApiReceiverData.playerData.statusInfo.jewels -= sItem._jewelsToBuy;
                    StoneUtil.AddStone(sItem._no, sItem._amount);
                    EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.TRADE_STONE,//増減理由
                                                         EnumEffectMeasureCategory2.BUY,//増減アクション
                                                         EnumMasterDataParam.DINO_KIND_MEAT,//対象Param
                                                         sItem._id,
                                                         sItem._jewelsToBuy,0);
                    break;
            }

            // Both goal checks report the trade as one purchase of this buyKind.
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_VALUE, sItem._buyKind, 1);
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_SHOP_ITEM_ID, sItem._buyKind, 1);

        }
    }

    #endregion


    #region Upgrade Nest
    /// <summary>
    /// Public entry used when the player accepts the nest upgrade offered by Buy.
    /// </summary>
    public void NestUpgrade()
    {
        StartCoroutine(NestUpgradeClose());
    }

    /// <summary>
    /// Used when the player cannot afford the nest upgrade. It switches to the VALUES tab with the
    /// jewel sort and closes the info dialog.
    /// </summary>
    public void NestUpgradeJewelShortage()
    {
        sort.Initalize(SortUI.VALUE_ATTRIBUTE.JEWEL, ChangeSort);
        tab.Initalize(CategoryTab.TAB.VALUES, ChangeTab);
        if (_shopInfoDialog != null) _shopInfoDialog.CloseShopDialog(false);
    }

    /// <summary>
    /// Upgrades the nest and, when affordable, also buys the pending egg in sItem. The egg is
    /// bought when it is not a jewel purchase, or when the upgrade cost plus the egg's jewel cost
    /// fits the balance. Example: an upgrade of 10 and an egg of 20 with 25 jewels gives 30 &gt;
    /// 25, so only the nest is upgraded.
    /// </summary>
    public IEnumerator NestUpgradeClose()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
        _rootObject.SetActive(true);
        if (_rootDestroyFlag)
        {
            // 全般用
            _rootObject.SendMessage("DestroyAndUnload");
            MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        }

        Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
        // masterNestLists is indexed directly by the nest's masterId, with no -1 offset.
        int needValue = DApiReceiverData.masterNestLists[nest.cData.masterId].jewelsToBuy;

        yield return null;

        //If have more jewels app have, Make egg at same time app upgrade.
        if (sItem._buyKind != 2 || needValue + sItem._jewelsToBuy <= DApiReceiverData.playerData.statusInfo.jewels)
        {
            sItem.CheckTutorial();
            switch (sItem._buyKind)
            {
                case 1:
                    DApiReceiverData.playerData.statusInfo.coins -= sItem._price;
                    break;
                case 2:
                    DApiReceiverData.playerData.statusInfo.jewels -= sItem._price;
                    break;
            }
            nest.Upgrade();
            nest.MSetEgg((uint)sItem._id, EnumDataStatus.DINOSAUR_NORMAL, true);
        }
        else
        {
            nest.Upgrade();
        }

        Destroy(gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    #endregion

    #region ボタンイベント
    /// <summary>
    /// ボタンが押された時に呼ばれるメソッド
    /// SendMessageで送られる
    /// </summary>
    /// <param name="buttonName"></param>
    public void ButtonMessageReceiver(string buttonName)
    {
        switch (buttonName)
        {
            case "close":
                if (!CheckTutorial(Button_Kind.Close)) return;
                StartCoroutine(Close());
                break;

            default:
                DebugPlayMode.LogError("ERROR: MainGUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }
    #endregion

    #region Button events.
    /// <summary>
    /// ShopGUIを閉じる時に呼ばれるメソッド
    /// </summary>
    /// <returns></returns>
    private IEnumerator Close()
    {
        // ロードセット
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));

        NoneSelection.SetShopBadge();

        _rootObject.SetActive(true);
        var gui = _rootObject.gameObject.GetComponentInChildren<MainGUI>();
        if (gui != null)
            gui.CallbackCheckFiveDragonCollectDialog();

        Destroy(gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returns false only for Close during the tutorial. In every other case it returns true.
    /// During the tutorial it also places the arrow for events 1 and 24 at count 1, and for event 8
    /// at count 4. Other events hide it, and so does the state outside the tutorial.
    /// SetTutorialArrow only moves the arrow and does not change whether it is active.
    /// </summary>
    private bool CheckTutorial(Button_Kind kind)
    {
        var goNextButton = true;
        if (TutorialController.InTutorialNow())
        {
            var currentTutorialEvent = TutorialController.GetCurrentTutorialEvent();
            if (kind == Button_Kind.Close)
            {
                goNextButton = false;
            }
            else
            {
                switch (currentTutorialEvent)
                {
                    case 1:
                    case 24:
                        if (TutorialController.tutorialCount == 1)
                        {
                            SetTutorialArrow(TAB_HABITAT_ARROW_POSITION, 0);
                        }
                        break;

                    case 8:
                        if (TutorialController.tutorialCount == 4)
                        {
                            SetTutorialArrow(TAB_BUILD_ARROW_POSITION, 0);
                        }
                        break;

                    default:
                        _arrow.gameObject.SetActive(false);
                        break;
                }
            }
        }
        else
        {
            _arrow.gameObject.SetActive(false);
        }

        return goNextButton;
    }
    #endregion 

    #region Tutorial action
    /// <summary>
    /// Picks the starting tab for the tutorial: event 4 shows eggs, events 1 and 24 show habitats,
    /// and event 8 shows buildings.
    /// </summary>
    private void TutorialTabAction()
    {
        if (TutorialController.InTutorialNow())
        {
            switch (TutorialController.GetCurrentTutorialEvent())
            {
                case 4:
                    tab.Initalize(CategoryTab.TAB.EGG, ChangeTab);
                    break;

                case 1:
                case 24:
                    tab.Initalize(CategoryTab.TAB.HABITAT, ChangeTab);
                    break;

                case 8:
                    tab.Initalize(CategoryTab.TAB.BUILDING, ChangeTab);
                    break;
            }
        }
    }
    /// <summary>
    /// At events 1 and 24 with count 1, the count is raised to 2, so this fires once per step.
    /// Event 8 at count 4 only hides the arrow without advancing.
    /// </summary>
    private void TutorialAction()
    {
        if (TutorialController.InTutorialNow())
        {
            switch (TutorialController.GetCurrentTutorialEvent())
            {
                case 1:
                case 24:
                    if (TutorialController.tutorialCount == 1)
                    {
                        TutorialController.tutorialCount++;
                        _arrow.gameObject.SetActive(false);
                    }
                    break;

                case 8:
                    if (TutorialController.tutorialCount == 4)
                    {
                        _arrow.gameObject.SetActive(false);
                    }
                    break;
            }
        }
    }

    #endregion

    #region Status panel
    /// <summary>
    /// Status panel shortcut: applies the chosen value sort and opens the VALUES tab.
    /// </summary>
    private void CallBackShop(SortUI.VALUE_ATTRIBUTE sortAttri)
    {
        //Set tab value
        sort.Initalize(sortAttri, ChangeSort);
        tab.Initalize(CategoryTab.TAB.VALUES, ChangeTab);
    }


    #endregion

    #region Rival assist
    private void SetTutorialArrow(Vector3 pos, int angle)
    {
        // angle is in degrees around the Z axis; the callers pass 0.
        _arrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
        _arrow.transform.localPosition = pos;
    }
    #endregion

    #region Background back key
    // ＡＮＤＲＯＩＤ用戻るボタンチェック //
    protected void AndroidBackButton()
    {
        // Escape on Android, and Backspace in the Windows or macOS editor, acts as back. The shop
        // closes only when the tutorial allows it and neither the info dialog nor the finish
        // dialog is open.
        if (((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
            (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
			(Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)))
		{
			if (CheckTutorial(Button_Kind.Close))
			{
				if (_shopInfoDialog == null && _finishDialog == null)
				{
					SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
					StartCoroutine(Close());
				}
			}
        }
    }

    #endregion

    #region Movie and offerwall
    /// <summary>
    /// The movie card starts a rewarded video; the offer wall card starts the offer wall.
    /// </summary>
    private void CallbackMovie(ShopItemMovieCard.Kind kind)
    {
        Debug.Log("CallbackMovie");
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        if (kind == ShopItemMovieCard.Kind.movie)
        {
            StartCoroutine(IEnumCallbackMovie());
        }
        else
        {
            StartCoroutine(IEnumCallbackOfferWall());
        }
    }

    /// <summary>
    /// Shows the overlay and loading animation, waits half a second, stops the music and subscribes
    /// the end and dismiss handlers before showing the video. Each handler unsubscribes itself when
    /// it fires.
    /// </summary>
    IEnumerator IEnumCallbackMovie()
    {
        blackBg.gameObject.SetActive(true);
        dragonLoading.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        SoundManager.StopBGM();
        TapjoyPlacementManager._movieEndEvent += MovieEndEvent;
        TapjoyPlacementManager._contentDismissEvent += MovieDismissEndEvent;
        TapjoyPlacementManager.ShowContent(TapjoyPlacementManager.PlacementTag.Movie);
    }

    IEnumerator IEnumCallbackOfferWall()
    {
        blackBg.gameObject.SetActive(true);
        dragonLoading.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        // SpendCurrency grants jewels only while this award flag is 1.
        DApiReceiverData.playerData.tapjoyAwardFlag = 1;
        SoundManager.StopBGM();
        TapjoyPlacementManager._movieEndEvent += OfferWallMovieEndEvent;
        TapjoyPlacementManager._contentDismissEvent += OfferWallEndEvent;
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.OfferWall, true);
    }

    /// <summary>
    /// When the offer wall closes, this handler unsubscribes, hides the loading visuals, restores
    /// the music and requests the placement again with false.
    /// </summary>
    void OfferWallEndEvent()
    {
        TapjoyPlacementManager._contentDismissEvent -= OfferWallEndEvent;
        dragonLoading.SetActive(false);
        StartCoroutine(BlackBgOff());
        SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.OfferWall, false);

        Debug.Log("End OfferWallEndEvent");
    }

    /// <summary>
    /// Resets the retry counter and starts polling the currency balance.
    /// </summary>
    void OfferWallMovieEndEvent(bool ok)
    {
        TapjoyPlacementManager._movieEndEvent -= OfferWallMovieEndEvent;
        offerWallMovieEndEventGetRetryCount = 0;
        StartCoroutine(OfferWallMovieEndEventMain());
    }

    /// <summary>
    /// Waits 5 s, then queries the balance. The reply comes back through the CurrencyBalance
    /// handler subscribed in OnEnable.
    /// </summary>
    IEnumerator OfferWallMovieEndEventMain()
    {
        yield return new WaitForSeconds(5f);
        TapjoyUnity.Tapjoy.GetCurrencyBalance();
    }

    /// <summary>
    /// Only cleans up the visuals. The reward is handled by MovieEndEvent.
    /// </summary>
    void MovieDismissEndEvent()
    {
        
        TapjoyPlacementManager._contentDismissEvent -= MovieDismissEndEvent;
        dragonLoading.SetActive(false);
        StartCoroutine(BlackBgOff());
    }

    /// <summary>
    /// Only the first call per shop instance plays the sound, opens the reward dialog, stamps
    /// movieEndTime and restores the music. yes is only logged.
    /// </summary>
    void MovieEndEvent(bool yes)
    {
        TapjoyPlacementManager._movieEndEvent -= MovieEndEvent;
        if (movieEndEventBusy == false)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
            SetMovieRewardDialog(1);
            movieEndEventBusy = true;

            Debug.Log("MovieEndEvent yes:" + yes);
            DApiReceiverData.playerData.movieEndTime = DinoDateTime.GetDinosaurPstTime();
            SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
        }

        dragonLoading.SetActive(false);
    }

    /// <summary>
    /// The jewel value is shown by the dialog, and the jewel is granted in
    /// CallbackMovieRewardDialog. The movie card is removed and the grid reflowed, since the video
    /// has been used.
    /// </summary>
    void SetMovieRewardDialog(int jewel)
    {
        var rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/MovieRewardDialog")) as GameObject;
        SetDialogPostion(rewardDialogObject);
        rewardDialogObject.GetComponent<MovieRewardDialog>().
            Initalize(jewel, Dialog.Page_Kind.SHOP, CallbackMovieRewardDialog, MovieRewardDialog.RewardKind.Jewel);

        var movieObject = gameObject.GetComponentInChildren<ShopItemMovieCard>();
        if (movieObject != null) Destroy(movieObject.gameObject);
        StartCoroutine(scrollReset());
        StartCoroutine(BlackBgOff());
    }
    
    /// <summary>
    /// Waits half a second, then plays the overlay's tween forward to fade it.
    /// </summary>
    IEnumerator BlackBgOff()
    {
        yield return new WaitForSeconds(0.5f);
        var t = blackBg.gameObject.GetComponent<UITweener>();
        t.enabled = true;
        t.PlayForward();
    }

    /// <summary>
    /// Adds exactly one jewel and records one jewel of the ShopMovieReward kind, matching the 1
    /// passed to SetMovieRewardDialog.
    /// </summary>
    void CallbackMovieRewardDialog(int jewel, MovieRewardDialog.RewardKind rewardKind)
    {
        EnergyAnimation();
        DApiReceiverData.playerData.statusInfo.jewels ++;
        EffectMeasureManager.AddJewelAddData(0, EffectMeasureManager.JewelAddKind.ShopMovieReward, 1);
    }

    /// <summary>
    /// Replays the jewel area tween from its start on every reward.
    /// </summary>
    private void EnergyAnimation()
    {
        UITweener tween = jewelArea.GetComponent<UITweener>();
        tween.gameObject.SetActive(true);
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// True when movieEndTime is still at its zero binary value or a day change has passed since it
    /// was set, and only if the player is at least level MovieAllowLv (6).
    /// </summary>
    private bool StChackMovie()
    {
        bool result = false;
        if (DApiReceiverData.playerData.movieEndTime.ToBinary() == 0 ||
            DinoDateTime.DayChange(DApiReceiverData.playerData.movieEndTime, DinoDateTime.GetDinosaurPstTime()))
        {
            if (CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp) >= MovieAllowLv)
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// A positive balance is logged to the server, spent in full through Tapjoy and stored in
    /// _balance for SpendCurrency. An empty reply polls again: counter 0 leads to a poll and
    /// becomes 1, then 1 to 2 and 2 to 3, and at 3 polling stops, so there are at most three extra
    /// polls 5 s apart.
    /// </summary>
    void CurrencyBalance(string currencyName, int balance)
    {
        DebugPlayMode.Log(string.Format("CurrencyBalance currencyName:{0} balance:{1}",currencyName,balance));
        if(balance>0)
        {
            var dApi = gameObject.GetComponent<DApiAccess>();
            if (dApi == null) dApi = gameObject.AddComponent<DApiAccess>();
            StartCoroutine(dApi.SetUserActionLog("CurrencyBalance", "CurrencyBalance point:" + balance));
            TapjoyUnity.Tapjoy.SpendCurrency(balance);
            _balance = balance;
            offerWallMovieEndEventGetRetryCount = 0;
        }
        else
        {
            if (offerWallMovieEndEventGetRetryCount < 3)
            {
                StartCoroutine(OfferWallMovieEndEventMain());
            }
            offerWallMovieEndEventGetRetryCount++;
        }
    }

    /// <summary>
    /// Credits the stored _balance, not the balance argument, as jewels when the reply is not -1
    /// and the award flag is 1. Player data is sent outside the tutorial, and a reward dialog shows
    /// the amount.
    /// </summary>
    void SpendCurrency(string currencyName, int balance)
    {
        DebugPlayMode.Log(string.Format("SpendCurrency currencyName:{0} balance:{1}",currencyName,balance));
        var dApi = gameObject.GetComponent<DApiAccess>();
        if (dApi == null) dApi = gameObject.AddComponent<DApiAccess>();
        StartCoroutine(dApi.SetUserActionLog("CurrencyBalance", "CurrencyBalance SpendCurrency point:" + balance));

        if (balance!=-1 && DApiReceiverData.playerData.tapjoyAwardFlag == 1)
        {
            DApiReceiverData.playerData.statusInfo.jewels += _balance;
            if (!TutorialController.InTutorialNow()) AccountManager.SendPlayerData();

            var rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/MovieRewardDialog")) as GameObject;
            SetDialogPostion(rewardDialogObject);
            rewardDialogObject.GetComponent<MovieRewardDialog>().
                Initalize(_balance, Dialog.Page_Kind.SHOP, null, MovieRewardDialog.RewardKind.Jewel);
        }
    }
    #endregion

    #region Limited package
    /// <summary>
    /// Tap on the starter pack card.
    /// </summary>
    void CallbackStarterPack(int remainingTime)
    {
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        MakeLimitedPackDialog(remainingTime);
    }

    /// <summary>
    /// Opens the limited pack dialog chosen by uiKind 1 to 5. Kinds 1 and 2 set position and
    /// rotation by hand, while 3 to 5 use SetDialogPostion. The StartAt queue of 3600 puts these
    /// below the shop's other dialogs. An unknown uiKind is logged and nothing opens.
    /// </summary>
    public void MakeLimitedPackDialog(int remainingTime)
    {
        var price = LimitedTimeManager.GetPackPriceInfo();
        if (price == null)
        {
            Debug.LogError("SetLimitedDialog starterpack no data");
            return;
        }

        GameObject rewardDialogObject = null;
        switch (price.uiKind)
        {
            case 1:
                rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/LimitedPackDialog")) as GameObject;
                rewardDialogObject.transform.parent = cameraObj.transform;
                rewardDialogObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                rewardDialogObject.transform.localRotation = Quaternion.identity;
                rewardDialogObject.GetComponent<LimitedPackDialog>().Initalize(remainingTime, null);
                break;

            case 2:
                rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/LimitedPackTownDialog")) as GameObject;
                rewardDialogObject.transform.parent = cameraObj.transform;
                rewardDialogObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                rewardDialogObject.transform.localRotation = Quaternion.identity;
                rewardDialogObject.GetComponent<LimitedPackTownDialog>().Initalize(remainingTime, null);
                break;

            case 3:
                rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/LimitedPack2ndDialog")) as GameObject;
                SetDialogPostion(rewardDialogObject);
                rewardDialogObject.GetComponent<LimitedPack2ndDialog>().Initalize(remainingTime, null);
                break;

            case 4:
                rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/LimitedPack3rdDialog")) as GameObject;
                SetDialogPostion(rewardDialogObject);
                rewardDialogObject.GetComponent<LimitedPack3rdDialog>().Initalize(remainingTime, null);
                break;

            case 5:
                rewardDialogObject = Instantiate(Resources.Load("Prefab/Dialog/LimitedPackJewelOnlyDialog")) as GameObject;
                SetDialogPostion(rewardDialogObject);
                rewardDialogObject.GetComponent<LimitedPackJewelOnlyDialog>().Initalize(remainingTime, null);
                break;

            default:
                Debug.LogError("Invalid uiKind: " + price.uiKind);
                return;
        }
        var panel = rewardDialogObject.GetComponent<UIPanel>();
        panel.renderQueue = UIPanel.RenderQueue.StartAt;
        panel.startingRenderQueue = 3600;

        SdkEvent.LimitedPackOpen(2, price);
    }

    /// <summary>
    /// Opens the pack dialog only when pack info exists and its remaining time is above zero.
    /// </summary>
    void MakeLimitedDialogDirect()
    {
        var price = LimitedTimeManager.GetPackPriceInfo();
        var cnt = 0;
        if (price != null) cnt = LimitedTimeManager.GetStartPackRemainingTimeLeft(price);
        if (cnt <= 0) return;

        MakeLimitedPackDialog(cnt);
    }

    /// <summary>
    /// The one-second delay lets the shop finish opening before the automatic pack dialog appears.
    /// </summary>
    IEnumerator DirectDialogCoroutine()
    {
        yield return new WaitForSeconds(1.0f);
        MakeLimitedDialogDirect();
    }
    #endregion

    #region 
    /// <summary>
    /// Public hook that reflows the grid one frame later, after the caller's changes to the cards
    /// have taken effect.
    /// </summary>
    public void GridReset()
    {
        DebugPlayMode.Log("[Debug]ShopGUI:GridReset");
        StartCoroutine(IEnumGridReset());
    }

    IEnumerator IEnumGridReset()
    {
        yield return null;
        grid.Reposition();
    }
    #endregion
}
