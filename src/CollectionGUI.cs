/*
 * Builds a collection screen with two tabbed lists: the dinosaurs the player has collected and the
 * collection rewards. Init hides the previous screen, adds the status panel, wires the tab and
 * sort controls and starts building the reward list. The sort control's ChangeSort callback
 * rebuilds the dinosaur grid, and the tab callback switches which grid is visible and refreshes
 * the completion label and badge. Both list builders read parallel arrays from DApiReceiverData,
 * replace their UIGrid with a fresh one, fill it with item prefabs and lay it out a frame later.
 * Taps come back to TapCollection or TapReward, which mark entries as viewed and open detail or
 * reward dialogs, and Close reactivates the previous screen and destroys this one.
 */
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class CollectionGUI : MonoBehaviour
{
    public const string
    PREFAB_PATH_COLLECTION = "Prefab/Collection/Collection";

    /// <summary>
    /// Both grid fields are reassigned to newly created objects every time a list is rebuilt, so
    /// they always refer to the current grid rather than the one assigned in the Inspector.
    /// </summary>
    [SerializeField]
    private UIGrid collectionGrid;

    [SerializeField]
    private UIGrid rewardGrid;
    /// <summary>
    /// Rebuilt grids are parented under these objects; Reposition gets the UIScrollView from a
    /// grid's parent, and ShowListView shows or hides a grid's grandparent.
    /// </summary>
    public GameObject collectionGridParent;
    public GameObject rewardGridParent;
    /// <summary>
    /// The back key is ignored while this object is inactive, and it is handed to CharaDetail when
    /// a character detail is opened.
    /// </summary>
    public GameObject camera;
    /// <summary>
    /// The screen that was showing before this one: hidden in Init, passed to the status panel and
    /// the shop, and reactivated by Close.
    /// </summary>
    GameObject _rootObject;
    public static System.Threading.Semaphore _pool;

    public CollectionCategoryTab tab;
    public UILabel _rewardValue;
    public UISprite _progress;
    public UILabel title;
    public UILabel compValue;
    public SortUI sort;
    public UILabel underAnnounce;

    /// <summary>
    /// Number of rewards found in state 1 during the last SetRewardLists pass; SetBudgeNum shows it
    /// as a number on the badge.
    /// </summary>
    int _rewardNumber;

    /// <summary>
    /// Stays false until the first ChangeSort call, so the first call makes no sound and only later
    /// sort changes play the select sound.
    /// </summary>
    bool changeSortFlag;

    public void Init(CollectionCategoryTab.TAB catetab, GameObject rootObj)
    {
        // A new semaphore with one free slot is created on every Init and stored in a static
        // field, so the newest screen replaces it.
        _pool = new System.Threading.Semaphore(1, 1);

        CameraRevise.Revise(GetComponent<UIRoot>());

        // Must be assigned before AddStatusPanel, which hands this object to the status panel.
        _rootObject = rootObj;
        _rootObject.SetActive(false);

        AddStatusPanel();
        // Badge and progress icon start hidden; SetBudgeNum decides what to show once reward data
        // has been read.
        _rewardValue.gameObject.transform.parent.gameObject.SetActive(false);
        _progress.gameObject.SetActive(false);

        tab.Initalize(catetab, ChangeTab);

        sort.Initalize(SortUI.DINOSAUR_ATTRIBUTE.NO, ChangeSort, SortUI.IMAGE_TYPE.SHOP);
        // Only when the screen opens on the reward tab is the sort control's ChangeSort called
        // here; the reward list coroutine starts whichever tab is selected.
        if (catetab == CollectionCategoryTab.TAB.REWARD)
        {
            sort.ChangeSort();
        }
        StartCoroutine(SetRewardLists());
    }

    void Start()
    {
        // Turns off the loading indicator after the screen has started.
        StartCoroutine(DisableNowLoading());
    }

    void Update()
    {
        // The back key is polled every frame.
        AndroidBackButton();
    }

    ///=========================================
    ///
    /// 通信エラー関連の処理
    ///     
    ///=========================================
    // 通信エラーだったら戻ってくるページ
    private void ReturnTips(AccountManager.ActionRetureKind kind)
    {
        // Runs on a network error while this screen is enabled, showing a one-button dialog whose
        // button leads to ReturnTipsGo.
        string title = Localization.Get("ReturnTipsNetworkTitle");
        string ward = Localization.Get("ReturnTipsNetworkWord");
        SetOKDinalog(Dialog.ICON_TYPE.Cancel, title, ward, false, ReturnTipsGo);
    }
    void ReturnTipsGo()
    {
        // Opens the tips screen and destroys this one.
        TipsGUI.CreateTipsGui();
        Destroy(this.gameObject);
    }

    private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false, System.Action action = null)
    {
        GameObject temp = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        Dialog.SetDialogPostion(temp, base.gameObject.transform);

        // The dialog is placed under this screen and its button calls ReturnTipsGo.
        temp.GetComponent<AlertBt1Dialog>().Initalize(Dialog.ICON_TYPE.Exclamation, title, ward, Dialog.Page_Kind.MAIN, ReturnTipsGo, true);
    }
    void OnEnable()
    {
        // Paired with the removal in OnDisable, so only an enabled screen receives network error
        // callbacks.
        AccountManager.returnTips += ReturnTips;
    }

    void OnDisable()
    {
        AccountManager.returnTips -= ReturnTips;
    }


    void ShowListView()
    {
        // Shows only the selected tab's grid by toggling each grid's grandparent and sets that
        // tab's completion count and bottom text, then updates the title and badge and schedules a
        // layout pass.
        if (CollectionCategoryTab.selectTab == CollectionCategoryTab.TAB.COLLECTION)
        {
            collectionGrid.gameObject.transform.parent.parent.gameObject.SetActive(true);
            rewardGrid.gameObject.transform.parent.parent.gameObject.SetActive(false);
            SetCollectionCompArea();
            underAnnounce.text = Localization.Get("CollectionUnderDescription");
        }
        else
        {
            collectionGrid.gameObject.transform.parent.parent.gameObject.SetActive(false);
            rewardGrid.gameObject.transform.parent.parent.gameObject.SetActive(true);
            SetRewardCompArea();
            underAnnounce.text = Localization.Get("CollectionRewardUnderDescription");
        }
        title.text = tab.GetTabName();
        SetBudgeNum();
        StartCoroutine(Reposition());

    }

    /// <summary>
    /// ダイナソーコレクションをセットするコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator SetCollectionLists()
    {
        yield return null;
        // The three arrays are read as parallel: entry n of dinosaurCollections and
        // dinosaurCollectionViewManages belongs to the nth master, and a collection value above 0
        // means the dinosaur is collected.
        IEnumerable<MasterDinosaur> m_viewItems = DApiReceiverData.dinosaurMasters;
        yield return null;
        var dc = DApiReceiverData.playerData.dinosaurCollections;
        yield return null;
        var dcvm = DApiReceiverData.playerData.dinosaurCollectionViewManages;
        yield return null;

        // The old grid's layout settings are saved, the grid is destroyed and a new one is created
        // with the same settings, so no items from the previous list remain; Unity destroys the
        // old object at the end of the frame.
        Vector3 localpos = this.collectionGrid.transform.localPosition;
        var width = this.collectionGrid.cellWidth;
        var cellHeight = this.collectionGrid.cellHeight;
        var line = this.collectionGrid.maxPerLine;
        UIGrid.Arrangement arrangment = this.collectionGrid.arrangement;
        // 削除
        Destroy(this.collectionGrid.gameObject);
        // 生成
        this.collectionGrid = new GameObject("Grid").AddComponent<UIGrid>();
        this.collectionGrid.transform.parent = collectionGridParent.transform;
        this.collectionGrid.transform.localScale = Vector3.one;
        this.collectionGrid.transform.localRotation = Quaternion.identity;
        this.collectionGrid.transform.localPosition = localpos;

        this.collectionGrid.arrangement = arrangment;
        this.collectionGrid.cellWidth = width;
        this.collectionGrid.cellHeight = cellHeight;
        this.collectionGrid.maxPerLine = line;

        // count is raised for every master, including those filtered out, so it stays aligned with
        // the parallel arrays.
        int count = 0;
        if (m_viewItems != null)
        {
            foreach (var chr in m_viewItems)
            {
                SortUI.DINOSAUR_ATTRIBUTE atr1 = Dinosaur.GetDinosaurAttributeFixRange((SortUI.DINOSAUR_ATTRIBUTE)chr.dinosaurAttributeId);
                SortUI.DINOSAUR_ATTRIBUTE atr2 = Dinosaur.GetDinosaurAttributeFixRange((SortUI.DINOSAUR_ATTRIBUTE)chr.dinosaurAttributeId2nd);
                // With the NO attribute every master is listed, collected or not; otherwise a
                // dinosaur is listed only if it is collected and its first or second attribute,
                // after GetDinosaurAttributeFixRange, matches the sort. For example, an entry
                // whose collection value is 0 is hidden under any attribute sort even when its
                // attributes match.
                if ((atr1 == sort.GetDinosaurSort() && 0 < dc[count]) || (atr2 == sort.GetDinosaurSort() && 0 < dc[count]) || sort.GetDinosaurSort() == SortUI.DINOSAUR_ATTRIBUTE.NO)
                {
                    var item = AddCollectionList(chr, dc[count], dcvm[count]);
                }

                ++count;
            }
        }
        // Layout runs one frame later through Reposition.
        StartCoroutine(Reposition());

    }

    /// <summary>
    /// コレクション報酬リストをセットするコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator SetRewardLists()
    {
        yield return null;
        // Without reward data nothing is built, _rewardNumber keeps its previous value and the
        // badge is not refreshed.
        if (DApiReceiverData.playerData.collectionReward == null)
        {
            yield break;
        }
        // cr, crvm, rvnd and crc are read as parallel to the reward masters, while the whole
        // dinosaurCollections array is passed to each item because a reward depends on several
        // dinosaurs.
        IEnumerable<MasterCollectionReward> m_viewItems = DApiReceiverData.masterCollectionRewards;
        yield return null;
        var dc = DApiReceiverData.playerData.dinosaurCollections;
        yield return null;
        var cr = DApiReceiverData.playerData.collectionReward;
        yield return null;
        var crvm = DApiReceiverData.playerData.collectionRewardViewManages;
        yield return null;
        var rvnd = DApiReceiverData.playerData.collectionRewardViewNeedDragon;
        yield return null;
        var crc = DApiReceiverData.playerData.collectionRewardComp;
        yield return null;

        Vector3 localpos = this.rewardGrid.transform.localPosition;
        var width = this.rewardGrid.cellWidth;
        var cellHeight = this.rewardGrid.cellHeight;
        var line = this.rewardGrid.maxPerLine;
        UIGrid.Arrangement arrangment = this.rewardGrid.arrangement;
        // 削除
        Destroy(this.rewardGrid.gameObject);
        // 生成
        this.rewardGrid = new GameObject("Grid").AddComponent<UIGrid>();
        this.rewardGrid.transform.parent = rewardGridParent.transform;
        this.rewardGrid.transform.localScale = Vector3.one;
        this.rewardGrid.transform.localRotation = Quaternion.identity;
        this.rewardGrid.transform.localPosition = localpos;
        this.rewardGrid.arrangement = arrangment;
        this.rewardGrid.cellWidth = width;
        this.rewardGrid.cellHeight = cellHeight;
        this.rewardGrid.maxPerLine = line;

        int count = 0;
        // Reset so the badge counts only this pass; reward state 1 is counted, and
        // SetRewardCompArea counts state 2 as complete.
        _rewardNumber = 0;
        if (m_viewItems != null)
        {
            foreach (var chr in m_viewItems)
            {
                var item = AddRewardList(chr, dc, cr[count], crvm[count], rvnd[count], crc[count]);
                if (cr[count] == 1)
                {
                    _rewardNumber++;
                }
                ++count;
            }
        }
        StartCoroutine(Reposition());
        // Runs after _rewardNumber has been recounted so the badge matches the new list.
        SetBudgeNum();
    }

    CollectionItem AddCollectionList(MasterDinosaur master, int dc, int dcvm)
    {
        var temp = Instantiate(Resources.Load("Prefab/Collection/CollectionItem")) as GameObject;
        temp.transform.parent = this.collectionGrid.gameObject.transform;
        if (master != null)
        {
            // Names use the master id padded to three digits, e.g. id 7 gives "List007"; without a
            // master the collection value is used instead.
            temp.name = string.Format("List{0:d3}", master.id);
        }
        else
        {
            temp.name = string.Format("List{0:d3}", dc);
        }
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = Vector3.one;
        temp.transform.localRotation = Quaternion.identity;
        var chrItem = temp.GetComponent<CollectionItem>();
        // The item receives this screen's object so its click can be sent back to TapCollection.
        chrItem.Initalize(master, dc, dcvm, this.gameObject);

        return chrItem;
    }

    CollectionRewardItem AddRewardList(MasterCollectionReward master, int[] dc, int cr, int crvm, RewardViewNeedDragon rvnd, int crc)
    {
        var temp = Instantiate(Resources.Load("Prefab/Collection/CollectionRewardItem")) as GameObject;
        temp.transform.parent = this.rewardGrid.gameObject.transform;
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = Vector3.one;
        temp.transform.localRotation = Quaternion.identity;

        var rewardItem = temp.GetComponent<CollectionRewardItem>();
        rewardItem.Initalize(master, dc, cr, crvm, rvnd, crc, this.gameObject);
        // State-1 rewards get the prefix "List0" and all others "List1", e.g. id 5 becomes
        // "List0005" or "List1005", so state-1 names sort alphabetically ahead of the rest.
        if (cr == 1)
        {
            temp.name = string.Format("List0{0:d3}", master.id);
        }
        else
        {
            temp.name = string.Format("List1{0:d3}", master.id);
        }

        return rewardItem;
    }

    void SetBudgeNum()
    {
        // The badge appears only on the collection tab, and only when there are rewards: with none
        // the reward arrays are null. A number takes priority over "!", and "!" takes priority
        // over the progress icon.
        if(CollectionCategoryTab.selectTab == CollectionCategoryTab.TAB.COLLECTION && DApiReceiverData.playerData.collectionReward != null)
        {
            // When any reward was found in state 1, the badge shows how many.
            if (0 < _rewardNumber)
            {
                _rewardValue.gameObject.transform.parent.gameObject.SetActive(true);
                _progress.gameObject.SetActive(false);

                _rewardValue.text = _rewardNumber.ToString();
            }
            else
            {
                // 受け取っていない報酬があるかどうか
                bool isOpenFlag = false;
                // First check for "!": any reward whose view flag is 1, the value that
                // SetCollectionRewardDialog and SetCollectionRewardCompDialog change to 2 when the
                // reward is opened.
                var crvm = DApiReceiverData.playerData.collectionRewardViewManages;
                for (int i = 0; i < crvm.Length; ++i)
                {
                    if (crvm[i] == 1)
                    {
                        isOpenFlag = true;
                        break;
                    }
                }
                if (!isOpenFlag)
                {
                    // 報酬アイテム1個以上ゲットできるかどうかをチェック
                    for (int i = 0; i < DApiReceiverData.playerData.collectionRewardViewNeedDragon.Length; ++i)
                    {
                        // Second check: any needed-dragon entry of any reward whose state is 1.
                        var rvnd = DApiReceiverData.playerData.collectionRewardViewNeedDragon[i];
                        for (int d = 0; d < rvnd.needDragon.Length; ++d)
                        {
                            if (rvnd.needDragon[d].state == 1)
                            {
                                isOpenFlag = true;
                                break;
                            }
                        }
                        if(isOpenFlag)
                        {
                            break;
                        }
                    }
                }
                if (!isOpenFlag)
                {
                    // アイテムゲットから、まだ制覇していない報酬があるかどうかをチェック
                    var mcr = DApiReceiverData.masterCollectionRewards;
                    // Third check: for each reward, count needed dragons that are collected at or
                    // above the required level, using dragonId as a 1-based index into
                    // dinosaurCollections, and compare with the stored count in
                    // collectionRewardComp. For example, a reward needing dragon 3 at level 2 and
                    // dragon 8 at level 1, with dc[2] = 4 and dc[7] = 0, gives comp = 1, which
                    // shows "!" if the stored count is 0.
                    var dc = DApiReceiverData.playerData.dinosaurCollections;
                    var crc = DApiReceiverData.playerData.collectionRewardComp;
                    for (int i = 0; i < crc.Length; ++i)
                    {
                        int comp = 0;
                        int collection = 0;
                        for (int d = 0; d < mcr[i].needDragons.Length; ++d)
                        {
                            collection = dc[mcr[i].needDragons[d].dragonId-1];
                            if(0 < collection && mcr[i].needDragons[d].level <= collection)
                            {
                                comp++;
                            }
                        }
                        if(crc[i] < comp)
                        {
                            isOpenFlag = true;
                            break;
                        }
                    }
                }

                if (isOpenFlag)
                {
                    _rewardValue.gameObject.transform.parent.gameObject.SetActive(true);
                    _progress.gameObject.SetActive(false);

                    _rewardValue.text = "!";
                }
                else
                {
                    // 報酬受け取り中かどうかのチェック
                    int item0Number = DApiReceiverData.playerData.collectionReward.Where(x => x == 0).Count();

                    // With no "!" the badge is hidden, and the progress icon shows only while some
                    // reward is still in state 0.
                    _rewardValue.gameObject.transform.parent.gameObject.SetActive(false);
                    if (0 < item0Number)
                    {
                        _progress.gameObject.SetActive(true);
                    }
                    else
                    {
                        _progress.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // On the reward tab, or without reward data, both indicators are hidden.
            _rewardValue.gameObject.transform.parent.gameObject.SetActive(false);
            _progress.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// グリッドパディング
    /// </summary>
    /// <returns></returns>
    IEnumerator Reposition()
    {
        // Waits one frame, then lays out both grids and resets both scroll views to their start,
        // whichever list changed.
        yield return null;
        this.collectionGrid.Reposition();
        var collectionScroll = this.collectionGrid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>();
        collectionScroll.ResetPosition();

        this.rewardGrid.Reposition();
        var rewardScroll = this.rewardGrid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>();
        rewardScroll.ResetPosition();
    }


    void AddStatusPanel()
    {
        // Needs a child at "Camera/TopLeftAnchor"; if it is missing, Find returns null and reading
        // gameObject throws.
        GameObject parentObj = this.gameObject.transform.Find("Camera/TopLeftAnchor").gameObject;
        var temp = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
        temp.transform.parent = parentObj.transform;
        temp.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        temp.transform.localRotation = Quaternion.identity;
        temp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var panel = temp.GetComponent<StatusPanel>();
        // The panel gets the previous screen and CallBackShop, which replaces this screen with the
        // shop.
        panel.Initalize(this._rootObject, CallBackShop);
    }

    void SetCollectionCompArea()
    {
        // Shows collected dinosaurs over all masters, e.g. 12 with a value above 0 out of 40
        // masters gives "12/40".
        int srowStage = DApiReceiverData.dinosaurMasters.Length;
        int compStage = DApiReceiverData.playerData.dinosaurCollections.Where(x => 0 < x).Count();
        SetCompArea(compStage, srowStage);
    }

    void SetRewardCompArea()
    {
        // Shows rewards in state 2 over all rewards, and leaves the label unchanged when there is
        // no reward data.
        if (DApiReceiverData.playerData.collectionReward == null) return;
        int showNumber = DApiReceiverData.masterCollectionRewards.Length;
        int compNumber = DApiReceiverData.playerData.collectionReward.Where(x => 2 == x).Count();
        SetCompArea(compNumber, showNumber);
    }

    void SetCompArea(int haveNumber, int maxNumber)
    {
        compValue.text = string.Format("{0}/{1}", haveNumber, maxNumber);
    }

    /// <summary>
    /// ローディング再生成無効化
    /// </summary>
    /// <returns></returns>
    IEnumerator DisableNowLoading()
    {
        yield return StartCoroutine(NowLoading.DisableNowLoading());
    }

    public void ButtonMessageReceiver(string buttonName)
    {
        // Only "close" is handled; any other button name is logged as an error.
        switch (buttonName)
        {
            case "close":
                StartCoroutine(Close());
                break;
            default:
                DebugPlayMode.LogError("ERROR: CollectionGUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

    private IEnumerator Close()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        // The previous screen is activated before the search because GetComponentInChildren
        // without includeInactive skips inactive objects, so MainGUI would not be found.
        _rootObject.SetActive(true);
        MainGUI gui = _rootObject.gameObject.GetComponentInChildren<MainGUI>();
        if(gui != null)
        {
            gui.CallbackCheckFiveDragonCollectDialog();
        }
        Destroy(this.gameObject);
    }

    protected void AndroidBackButton()
    {
        // Escape on an Android device, or Backspace in the Windows or macOS editor.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android ||
            (UnityEngine.Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
            (UnityEngine.Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor))
        {
            // A Dialog anywhere under this screen means an alert is open, so the key is ignored.
            if (this.gameObject.GetComponentInChildren<Dialog>() != null)
            {
                //  アラート表示中に押されたら何もしないで終了
                return;
            }
            if (!this.camera.gameObject.activeSelf)
            {
                //  キャラ詳細表示中に押されたら何もしないで終了
                return;
            }

            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
            StartCoroutine(Close());
        }

    }

    void ChangeTab()
    {
        ShowListView();
    }

    void ChangeSort()
    {
        // The first call only enables the sound; every call rebuilds the dinosaur list with the
        // current sort.
        if (changeSortFlag)
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        }
        changeSortFlag = true;
        StartCoroutine(SetCollectionLists());
    }

    void TapCollection(CollectionItem item)
    {
        // Only collected dinosaurs with a nonzero master id open a detail; the id is used as a
        // 1-based index into dinosaurCollectionDetails.
        if (0 < item.getDinosaurCollection())
        {
            if (item.getDinosaurMasId() == 0)
            {
                return;
            }
            DinosaurData dinosaurData = DApiReceiverData.playerData.dinosaurCollectionDetails[item.getDinosaurMasId() - 1];
            if (dinosaurData != null)
            {
                StartCoroutine(SetCharaDetail(dinosaurData, item));
                SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);

            }
        }
    }

    void TapReward(CollectionRewardItem item)
    {
        // States 0 and 2 open the reward dialog and state 1 opens the completion dialog; any other
        // value does nothing.
        if (item.getCollectionReward() == 0)
        {
            StartCoroutine(SetCollectionRewardDialog(item));
        }
        else if (item.getCollectionReward() == 1)
        {
            StartCoroutine(SetCollectionRewardCompDialog(item));
        }
        else if (item.getCollectionReward() == 2)
        {
            StartCoroutine(SetCollectionRewardDialog(item));
        }
    }

    IEnumerator SetCharaDetail(DinosaurData dinosaurData, CollectionItem item)
    {
        // The loading indicator stays on while the detail is open and BackFromCharaDetail turns it
        // off. On a first view the flag goes from 1 to 2 and the New mark is hidden.
        yield return StartCoroutine(NowLoading.EnableNowLoading(true));
        if (DApiReceiverData.playerData.dinosaurCollectionViewManages[dinosaurData.dinosaurMasId - 1] == 1)
        {
            DApiReceiverData.playerData.dinosaurCollectionViewManages[dinosaurData.dinosaurMasId - 1] = 2;
            item.SetNewImage(false);
            yield return null;
        }
        GameObject statusPanel = Instantiate(Resources.Load("Prefab/Manage/CharaDetail")) as GameObject;
        statusPanel.transform.parent = this.gameObject.transform;
        statusPanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        statusPanel.transform.localRotation = Quaternion.identity;
        statusPanel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // CharaDetail receives the camera object whose active state the back key checks.
        statusPanel.gameObject.GetComponent<CharaDetail>().Initalize(camera.gameObject, dinosaurData, CharaDetail.Mode.Collection);
    }

    public void BackFromCharaDetail()
    {
        // Turns off the loading indicator that SetCharaDetail turned on.
        StartCoroutine(NowLoading.DisableNowLoading());
    }

    IEnumerator SetCollectionRewardDialog(CollectionRewardItem item)
    {
        MasterCollectionReward master = item.getMasterCollectionReward();
        // master.id is a 1-based index into collectionRewardViewManages and collectionRewardComp.
        if (DApiReceiverData.playerData.collectionRewardViewManages[master.id - 1] == 1)
        {
            DApiReceiverData.playerData.collectionRewardViewManages[master.id - 1] = 2;
            item.SetNewImage(false);
            yield return null;
        }
        item.SetNewDragonImage(false);
        // The stored completion count is updated before the dialog opens, so the badge's third
        // check no longer fires for this reward.
        UpdateCollectionRewardComp(master, item);
        yield return null;

        var temp = Instantiate(Resources.Load("Prefab/Collection/CollectionRewardDialog")) as GameObject;
        SetDialogPostion(temp);

        temp.GetComponent<CollectionRewardDialog>().Initalize(master, item.getCollectionReward());
    }

    IEnumerator SetCollectionRewardCompDialog(CollectionRewardItem item)
    {
        MasterCollectionReward master = item.getMasterCollectionReward();
        if (DApiReceiverData.playerData.collectionRewardViewManages[master.id - 1] == 1)
        {
            DApiReceiverData.playerData.collectionRewardViewManages[master.id - 1] = 2;
            item.SetNewImage(false);
            yield return null;
        }
        item.SetNewDragonImage(false);
        UpdateCollectionRewardComp(master, item);
        yield return null;

        var temp = Instantiate(Resources.Load("Prefab/Collection/CollectionRewardCompDialog")) as GameObject;
        SetDialogPostion(temp);

        // When the dialog closes, OnCloseCollectionRewardDialog refreshes the completion label and
        // rebuilds the reward list, which also updates the badge.
        temp.GetComponent<CollectionRewardCompDialog>().Initalize(master, OnCloseCollectionRewardDialog);
    }

    void UpdateCollectionRewardComp(MasterCollectionReward master, CollectionRewardItem item)
    {
        // Counts this reward's needed dragons the same way as the third badge check and stores the
        // count only if it is higher, so the stored value never decreases; when it rises, the
        // item's new-completion mark is hidden.
        var dc = DApiReceiverData.playerData.dinosaurCollections;
        int compFlag = DApiReceiverData.playerData.collectionRewardComp[master.id - 1];
        int comp = 0;
        int collection = 0;
        for (int d = 0; d < master.needDragons.Length; ++d)
        {
            collection = dc[master.needDragons[d].dragonId - 1];
            if (0 < collection && master.needDragons[d].level <= collection)
            {
                comp++;
            }
        }
        if (compFlag < comp)
        {
            DApiReceiverData.playerData.collectionRewardComp[master.id - 1] = comp;
            item.SetNewCompImage(false);
        }
    }

    private void OnCloseCollectionRewardDialog(MasterCollectionReward master)
    {
        SetRewardCompArea();
        // Rebuilding also recounts _rewardNumber and refreshes the badge.
        StartCoroutine(SetRewardLists());
    }

    void SetDialogPostion(GameObject setObject)
    {
        // Places a dialog under this screen at the local origin with unit scale.
        setObject.transform.parent = this.gameObject.transform;
        setObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        setObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
        setObject.transform.localPosition = new Vector3(0f, 0f, 0f);
    }

    

    // ShopPage生成
    IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
    {
        // The shop opens on its VALUES tab with the chosen sort and the previous screen, which
        // stays hidden; this screen is then destroyed.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        var temp = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localRotation = Quaternion.identity;
        temp.transform.localScale = Vector3.one;

        temp.GetComponent<ShopGUI>().Init(CategoryTab.TAB.VALUES, sort, this._rootObject.gameObject, false);
        Destroy(this.gameObject);
    }

    void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
    {
        StartCoroutine(MakeShopPage(sort));
    }
}
