/*
 * Runs the automatic seed facility screen. Awake publishes the static instance. Init hides the
 * scene root, adds the status panel, sets up the attribute sort and shows only the buttons for
 * enabled attributes. The sort callback rebuilds a shelf of seed cards, three to a row, with a
 * rack under each row. Cards and dialogs call back through the instance. A confirmed seed change
 * deducts food, applies the seed to the facility and destroys this screen. Closing, the back key
 * and the shop path also end by destroying it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using DinosaurLib;

/// <summary>
/// 自動種生成所GUI
/// </summary>
public class SeineGeneratingGui : MonoBehaviour {

    public const string PB_PATH = "Prefab/SeineGeneratingFacility/SeineGeneratingGui";

    private const string STATUS_BAR_PATH = "Camera/StatusBg";
    /// <summary>
    /// Set in Awake and cleared in OnDisable. Cards and dialogs reach this screen through it, so it
    /// is null after the screen is disabled.
    /// </summary>
    public static SeineGeneratingGui instance;
    public static Semaphore _pool;                          //!< pool block 内の排他処理のキー

    private GameObject _rootObject;

    [SerializeField]
    private UISprite _bgTitle;

    [SerializeField]
    private UILabel _announce;

    [SerializeField]
    private UIScrollView _scrollView;

    [SerializeField]
    private SortUI _sort;

    [SerializeField]
    private GameObject _rackPrefab;  // 棚

    // リストの座標関連
    private const int LIST_INIT_POS_X = -296;
    private const int LIST_INIT_POS_Y = 94;
    private const int LIST_OFFSET_X = 202;

    /// <summary>
    /// After each card, x moves by 202. Cards sit at -296, -94 and 108, and the next step to 310
    /// passes this limit, so each row holds three cards.
    /// </summary>
    private const int LIST_RETURN_MAX_X = 108;

    /// <summary>
    /// A rack goes at x -400, 320 below its row. For example, the first row at y 94 gets a rack at
    /// y -226, and each new row starts 356 lower.
    /// </summary>
    private const int LIST_RACK_X = -400;
    private const int LIST_RACK_OFFSET_Y = 320;
    private const int LIST_RETURN_X = -296;
    private const int LIST_RETURN_Y = 356;

    /// <summary>
    /// Pairs one master food detail with the kind of the group it came from, so all details can be
    /// sorted together.
    /// </summary>
    public class AttributeFoodMerged
    {
        public MasterAttributeFoodDetail details;       //!< 種族情報
        public int foodKind;                            //!< 結合したMasterAttributeFood.kind
    }

    /// <summary>
    /// Stays false until the first sort callback, so the first list build plays no select sound.
    /// </summary>
    private bool changeSortFlag = false;

    void Awake() {
        instance = this;
    }

    void Start() {
        StartCoroutine(DisableNowLoading());
    }

	void Update () {
        // 戻るボタン
        AndroidBackButton();
	}

    void OnEnable() {
        AccountManager.returnTips += ReturnTips;
    }

    /// <summary>
    /// ReturnTips is subscribed only while the screen is enabled; disabling also clears the static
    /// instance.
    /// </summary>
    void OnDisable() {
        AccountManager.returnTips -= ReturnTips;
        instance = null;
    }

    /// <summary>
    /// シーン層からの初期化
    /// </summary>
    /// <param name="rootObj"></param>
    public void Init(GameObject rootObj, SortUI.DINOSAUR_ATTRIBUTE sort) {
        //!< pool block 内の排他処理
        _pool = new Semaphore(1, 1);
        //!< カメラ補正
        CameraRevise.Revise(GetComponent<UIRoot>());

        // The scene root stays hidden while this screen is up. Close turns it on again, and the
        // shop path passes it on to ShopGUI.
        _rootObject = rootObj;
        _rootObject.SetActive(false);

        // Must run after _rootObject is assigned, because the status panel is given that object.
        AddStatusPanel();

        SetInfo();
        // ChangeSort is registered as the sort callback, and ChangeSort is what builds the seed
        // list.
        _sort.Initalize(sort, ChangeSort, SortUI.IMAGE_TYPE.SHOP);
        InitSortButton();
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.SeineGeneratingInto, true, null);
    }

    private void SetInfo() {
        _bgTitle.spriteName = DinosaurLib.Util.SetImageLanguage("Bg_Sim_SPF_Background2");
        _announce.text = Localization.Get("SeineGeneratingAnnounce");
    }


    private void InitSortButton() {
        SortUI.DINOSAUR_ATTRIBUTE attribute;

        _sort.IsSkipActive = true;
        // All sort buttons are hidden first. The loop below then shows only those whose attribute
        // has enabled food.
        for (int i = 0; i < _sort.sortButtonImage.Length; ++i) {
            _sort.sortButtonImage[i].gameObject.SetActive(false);
        }
        bool[] attributeFoods = Dinosaur.GetMasterAttributeFoodEnable();
        for (int i = 0; i < attributeFoods.Length; ++i) {
            if (attributeFoods[i]) {
                int attributeValue = i + 1;
                // The attribute value starts at 1 and is normalised by
                // GetDinosaurAttributeFixRange. The result, minus one, is the button index, so an
                // attribute that maps to 1 shows sortButtonImage[0].
                attribute = Dinosaur.GetDinosaurAttributeFixRange((SortUI.DINOSAUR_ATTRIBUTE)attributeValue);
                _sort.sortButtonImage[(int)attribute - 1].gameObject.SetActive(true);
            }
        }
    }

    private void ChangeSort() {
        if (changeSortFlag) {
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1);
        }
        changeSortFlag = true;

        StartCoroutine(SetSeedLists());
    }

    /// <summary>
    /// リスト設置処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetSeedLists() {
        // Removes the previous cards and racks, so each sort change rebuilds the shelf from
        // nothing.
        NGUITools.DestroyChildren(_scrollView.gameObject.transform);

        var attributeFoods = DinosaurLib.DApiReceiverData.masterAttributeFoods;

        int x = LIST_INIT_POS_X;// line position
        int y = LIST_INIT_POS_Y;
        // Only details whose enable field equals 1 are placed.
        int flagOn = 1;


        List<AttributeFoodMerged> foods = new List<AttributeFoodMerged>();

        // Every detail of every master group becomes one entry and keeps its group's kind.
        foreach(var attributeFood in DinosaurLib.DApiReceiverData.masterAttributeFoods) {
            foreach (var detail in attributeFood.items) {
                AttributeFoodMerged afm = new AttributeFoodMerged();
                afm.details = detail;
                afm.foodKind = attributeFood.kind;
                foods.Add(afm);
            }
        }

        // Sorts by attribute first and group kind second, so cards of one attribute stay together.
        // LINQ orderby is stable, so entries with equal keys keep their master order.
        foods =
            (from element in foods
             orderby element.details.attribute ascending,
                     element.foodKind ascending
             select element).ToList();

        for (int i = 0; i < foods.Count; i++) {
            MasterAttributeFoodDetail detail = foods[i].details;
            if (detail.enable != flagOn) {
                continue;
            }

            SortUI.DINOSAUR_ATTRIBUTE attribute = Dinosaur.GetDinosaurAttributeFixRange((SortUI.DINOSAUR_ATTRIBUTE)detail.attribute);
            // A selected sort of 0 shows every attribute. Otherwise only details whose normalised
            // attribute equals the selected one are placed.
            if(attribute == _sort.GetDinosaurSort() || _sort.GetDinosaurSort() == (SortUI.DINOSAUR_ATTRIBUTE)0) {
                GameObject obj = Instantiate(Resources.Load(SeineCardFlame.PB_PATH)) as GameObject;
                obj.transform.parent = _scrollView.gameObject.transform;
                // Named by the detail id padded with zeros to three digits, e.g. id 7 gives
                // "List007".
                obj.name = string.Format("List{0:d3}", detail.id);
                obj.transform.localPosition = new Vector3(x, y, 0);
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.identity;

                SeineCardFlame seineCard = obj.GetComponent<SeineCardFlame>();
                seineCard.Initialize(gameObject, foods[i].foodKind, detail);

                x += LIST_OFFSET_X;
                if (x > LIST_RETURN_MAX_X) {
                    // Passing false to SetParent makes the given coordinates local coordinates
                    // inside the scroll view.
                    GameObject shelf = Instantiate(_rackPrefab, new Vector3(LIST_RACK_X, y - LIST_RACK_OFFSET_Y, 0), Quaternion.identity) as GameObject;
                    shelf.transform.SetParent(_scrollView.gameObject.transform, false);
                    x = LIST_RETURN_X;
                    y -= LIST_RETURN_Y;
                }
            }

            
        }
        // Adds a rack under a last row that is only partly filled. After a wrap, x is back at -296
        // and the row above already has its rack. With no cards at all, x is also still -296, so
        // no rack is added.
        if(x != LIST_RETURN_X) {
            GameObject shelf = Instantiate(_rackPrefab, new Vector3(LIST_RACK_X, y - LIST_RACK_OFFSET_Y, 0), Quaternion.identity) as GameObject;
            shelf.transform.SetParent(_scrollView.gameObject.transform, false);
        }

        _scrollView.ResetPosition();
        yield return null;
    }

    public void SeedChange(int kind, MasterAttributeFoodDetail detail) {
        StartCoroutine(SeedExchangeClose( kind, detail, false));
    }

    public void SeineGeneratingUpgrade(int kind, MasterAttributeFoodDetail detail) {
        StartCoroutine(SeedExchangeClose(kind, detail, true));
    }

    /// <summary>
    /// Shows the loading overlay and turns on the object two levels above the main GUI. Food is
    /// deducted next. Only if that succeeds is the facility upgraded (when asked) and its seed
    /// switched. This screen is destroyed whether or not the deduction succeeded.
    /// </summary>
    public IEnumerator SeedExchangeClose(int kind, MasterAttributeFoodDetail detail, bool upgrade) {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
        MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        // Throws if the seine generation object has no child named Collider, because Find then
        // returns null.
        SeineGeneratingFacility sgf = GameObjectList.seineGeneration.transform.Find("Collider").GetComponent<SeineGeneratingFacility>();
        yield return null;
        if (SeedExchange(detail)) {
            if (upgrade) {
                sgf.Upgrade();
            }

            //!< SeineGeneratingの飼育処理で種切り替え
            sgf.MSetSeed(kind, detail, false);
        }

        Destroy(gameObject);
        // Unusedを紐付いている消せないリソースを消す
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Deducts the seed cost from the player's food in memory only when enough is held. For
    /// example, 500 food with a cost of 300 leaves 200 and returns true; a cost of 600 changes
    /// nothing and returns false.
    /// </summary>
    public bool SeedExchange(MasterAttributeFoodDetail detail) {
        bool result = false;

        if(detail.nesSeedMakingQuantity <= DApiReceiverData.playerData.statusInfo.foods) {
            DApiReceiverData.playerData.statusInfo.foods -= detail.nesSeedMakingQuantity;
            result = true;
        }

        return result;
    }

    public void SeineGeneratingUpgradeShortage() {
        StartCoroutine(MakeShopPage(SortUI.VALUE_ATTRIBUTE.JEWEL));
    }

    /// <summary>
    /// ボタンメッセージ受け取り
    /// </summary>
    /// <param name="buttonName"></param>
    public void ButtonMessageReceiver(string buttonName) {
        // Does nothing while any dialog is busy, so buttons behind an open dialog have no effect.
        if (Dialog.BusyDialog()) {
            return;
        }
        switch (buttonName) {
            case "CloseBtn":
                StartCoroutine(Close());
                break;
            case "InfoBtn":
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.SeineGeneratingGuiInfo, true, null);
                break;
            case "FoodStorageBtn":
                SetFoodStorageDialog();
                break;
            default:
                DebugPlayMode.LogError("ERROR: SeineGeneratingGui.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    /// <returns></returns>
    private IEnumerator Close() {
        // The loading overlay is shown before the scene root is turned on again and this screen is
        // destroyed.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));

        _rootObject.SetActive(true);
        Destroy(gameObject);

        // Unusedを紐付いている消せないリソースを消す
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// ロード画像のディセーブル化
    /// </summary>
    /// <returns></returns>
    private IEnumerator DisableNowLoading() {
        yield return StartCoroutine(NowLoading.DisableNowLoading(0f));
    }

    /// <summary>
    /// Shows a one-button notice. Its OK opens the tips screen and destroys this screen's whole
    /// root hierarchy.
    /// </summary>
    private void ReturnTips(AccountManager.ActionRetureKind kind) {
        SetOKDialog(Dialog.ICON_TYPE.Cancel, Localization.Get("ReturnTipsNetworkTitle"), Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo);
    }
    private void ReturnTipsGo() {
        TipsGUI.CreateTipsGui();
        Destroy(gameObject.transform.root.gameObject);
    }

    private void AddStatusPanel() {
        // Throws if there is no child at STATUS_BAR_PATH, because Find then returns null.
        GameObject parentObject = this.gameObject.transform.Find(STATUS_BAR_PATH).gameObject;
        GameObject obj = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
        obj.transform.parent = parentObject.transform;
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = new Vector3(1, 1, 1);

        StatusPanel status = obj.GetComponent<StatusPanel>();
        // CallBackShop is how the status panel opens the shop on the chosen values page.
        status.Initalize(_rootObject, CallBackShop);
    }

    private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort) {
        StartCoroutine(MakeShopPage(sort));
    }

    /// <summary>
    /// The shop is created with the scene root, and then this screen destroys itself. The root
    /// stays hidden until the shop deals with it.
    /// </summary>
    private IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort) {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
        GameObject go = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        go.GetComponent<ShopGUI>().Init(CategoryTab.TAB.VALUES, sort, _rootObject.gameObject, false);

        Destroy(gameObject);
    }

    /// <summary>
    /// Each dialog opener here makes the prefab a child of this screen and sets the busy flag.
    /// While that flag is set, ButtonMessageReceiver and card taps return early.
    /// </summary>
    public void SetSeedChangeDialog(int kind, MasterAttributeFoodDetail detail) {
        GameObject obj = Instantiate(Resources.Load(SeedChangeDialog.PB_PATH)) as GameObject;
        SetDialogPostion(obj);
        obj.GetComponent<SeedChangeDialog>().Initialize(Dialog.Page_Kind.SEINE_GENERATING, kind, detail);
        Dialog.SetBusy(true);
    }

    public void SetFoodStorageDialog() {
        GameObject obj = Instantiate(Resources.Load(FoodStorageDialog.PB_PATH)) as GameObject;
        SetDialogPostion(obj);
        obj.GetComponent<FoodStorageDialog>().Initialize(Dialog.Page_Kind.SEINE_GENERATING);
        Dialog.SetBusy(true);
    }

    public void SetUpgradeDialog(UpgradeDialog.ValueType type, int upgradeValue, GameObject selectObject, UpgradeDialog.UpgradeType upgradeType) {
        var obj = Instantiate(Resources.Load("Prefab/AlertDialog/UpgradeDialog")) as GameObject;
        SetDialogPostion(obj);
        obj.GetComponent<UpgradeDialog>().Initalize(type, upgradeValue, selectObject, upgradeType, Dialog.Page_Kind.SEINE_GENERATING);
        Dialog.SetBusy(true);
    }

    public void SetShortageDialog(ShortageDialog.Value type, int needValue) {
        var obj = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
        SetDialogPostion(obj);
        obj.GetComponent<ShortageDialog>().Initalize(type, needValue, gameObject, Dialog.Page_Kind.SEINE_GENERATING, null);
        Dialog.SetBusy(true);
    }

    public void SetOKDialog(Dialog.ICON_TYPE type, string title, string word, bool fireworks = false, Action action = null) {
        var obj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        SetDialogPostion(obj);
        obj.GetComponent<AlertBt1Dialog>().Initalize(type, title, word, Dialog.Page_Kind.SEINE_GENERATING, action, true, "OK");
        Dialog.SetBusy(true);
    }

    private void SetDialogPostion(GameObject setObject) {
        setObject.transform.parent = gameObject.transform;
        setObject.transform.localScale = new Vector3(1, 1, 1);
        setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
        setObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Escape on Android, or Backspace in the Windows editor or player, closes the screen like the
    /// close button. &amp;&amp; binds tighter than ||, so each key is paired with its own platform.
    /// </summary>
    protected void AndroidBackButton() {
        if (Input.GetKeyDown(KeyCode.Escape) && (Application.platform == RuntimePlatform.Android) ||
            Input.GetKeyDown(KeyCode.Backspace) && (Application.platform == RuntimePlatform.WindowsEditor) ||
            Input.GetKeyDown(KeyCode.Backspace) && (Application.platform == RuntimePlatform.WindowsPlayer)) {
            // The back key is ignored during the tutorial.
            if (TutorialController.InTutorialNow() == true) {
                return;
            }
            // Dialogs are made children of this screen, so this finds any dialog that is open and
            // the back key is ignored.
            if (gameObject.GetComponentInChildren<Dialog>() != null) {
                return;
            }

            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1);
            StartCoroutine(Close());

        }
    }
}
