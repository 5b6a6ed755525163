/*
 * Drives the team-formation screen. It shows five battle slots from
 * DApiReceiverData.playerData.battleMemberData, switches between a slot view and a dinosaur-list
 * summary view as the category tab changes, and edits the slots in place. Init must run first: it
 * stores the root object, wires ChangeTab to the tab and CallBackShop to the status panel, then
 * draws the leader skill and the slots. Slot taps arrive through TeamCharaMessageReceiver, which
 * stores the slot in _removeIndex for a later CharaChange or CharaRemove, while drags on the
 * Placement tab are read each frame in Update and swap slots. A slot whose dragonId has year 2000
 * counts as empty, and closing saves player data before the Manage screen closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// 編成画面でのGUIの振る舞い
/// </summary>
public class ManageGUI : MonoBehaviour
{
    /**
     * ManageGUIオブジェクト
     */
    private static ManageGUI _mySelf;
    /**
     * 削除するキャラの場所
     */
    private int _removeIndex;
    /// <summary>
    /// Slot index where a Placement drag began, or NO_CHANGE when the press did not start on an
    /// occupied slot; set on mouse down and read on mouse up.
    /// </summary>
    private int _changeMotoIndex;
    private const int NO_CHANGE = -1;

    /// <summary>
    /// Close button sprite; CloseButtonChange swaps its sprite between close and back together with
    /// _closeMode.
    /// </summary>
    [SerializeField]
    private UISprite _close;

    public ManageCategoryTab tab;
    public UILabel _sortLabel;
    public UILabel _rarityLabel;
    public UISprite _star;
    public UILabel _sortCap;
    private GameObject _rootObject;
    public GameObject editTeamGUI;
    public GameObject SummaryGUI;
    public UIWidget[] bg;
    public UILabel _leaderSkillName;
    public UILabel _leaderSkillInfo;

    private enum CloseMode
    {
        Close,
        Back
    }
    /// <summary>
    /// Close means the button leaves the screen; Back means the dinosaur list was opened to fill a
    /// slot and the button returns to the slot view.
    /// </summary>
    CloseMode _closeMode;

    /// <summary>
    /// Passed on to the shop screen when MakeShopPage replaces this screen.
    /// </summary>
    private bool _rootDestroyFlag;
    private ManageSummary manageSummary;
    public UILabel underAnnounce;

    public UISprite _island;
    public UIAnchor _islandAnchor;

    /// <summary>
    /// Gray tint that ChangeBg applies to the bg widgets while the LeaderChange or Placement tab is
    /// open.
    /// </summary>
    private readonly Color LEADER_SELECT_COLOR = new Color(126 / 255.0f, 126 / 255.0f, 126 / 255.0f);
    /// <summary>
    /// Local position of each slot's unit, indexed by slot; SetChara reads one entry per
    /// teamCharaUnit, so there must be no more units than these five entries.
    /// </summary>
    private Vector3[] CharaPos = new Vector3[] {
        new Vector3(-275f, -357f, 0f),
        new Vector3(-116f, -510f, 0f),
        new Vector3(-275f, -661f, 0f),
        new Vector3(54f, -357f, 0f),
        new Vector3(54f, -661f, 0f)
    };

    private const string STATUS_BAR_PATH = "StatusBg";

    public const string MANAGE_CHARADETAIL = "Prefab/Manage/CharaDetail";
    /// <summary>
    /// Slot views in slot order; loops that run to a fixed 5 index this array, so it must hold five
    /// entries.
    /// </summary>
    public TeamCharaUnit[] teamCharaUnit;

    public GameObject charaDetail;
    public GameObject manageTmp;

    /// <summary>
    /// Width/height ratio at or below which the island is pinned to the bottom: 1080x2160 gives 0.5
    /// and moves it, 1080x1920 gives 0.5625 and leaves it.
    /// </summary>
    private const float CHANGE_UI_ASPECT_RATIO = 0.5f;

    /// <summary>
    /// Awake()メソッド.
    /// </summary>
    private void Awake()
    {
        // Published for GetManageGUI and cleared again in OnDestroy, so the static does not keep
        // pointing at this screen after it is destroyed.
        _mySelf = this;
    }

    /// <summary>
    /// Init()メソッド.
    /// </summary>
    public void Init(GameObject rootObj, ManageCategoryTab.TAB mode, bool rootDestroyFlag)
    {
        // Order matters: AddStatusPanel hands _rootObject to the status panel, so the root must be
        // stored before it runs; SetLeader and SetChara then draw from the slot data.
        _rootObject = rootObj;
        _rootObject.SetActive(false);
        // 閉じるボタン
        _closeMode = CloseMode.Close;
        _rootDestroyFlag = rootDestroyFlag;
        // The tab calls ChangeTab whenever the selected tab changes.
        tab.Initalize(mode, ChangeTab);
        AddStatusPanel();
        manageSummary = SummaryGUI.GetComponent<ManageSummary>();
        SetLeader();
        SetChara();
        ChangeUIFromAspectRatio();
        StartCoroutine( DisableNowLoading() );

        // Starts with the average-rarity caption, matching the non-Summary branch of ChangeTab.
        SwitchSortAverage(true, GetAverageRarity());
    }

    /// <summary>
    /// Screens at least twice as tall as wide get the island bottom-pivoted and bottom-anchored
    /// with no offset; other ratios keep the prefab layout.
    /// </summary>
    private void ChangeUIFromAspectRatio()
    {
        float aspect = ((float)Screen.width / (float)Screen.height);
        if (aspect <= CHANGE_UI_ASPECT_RATIO)
        {
            _island.pivot = UIWidget.Pivot.Bottom;
            _islandAnchor.side = UIAnchor.Side.Bottom;
            _islandAnchor.pixelOffset = new Vector2(0.0f, 0.0f);
        }
    }

    // NowLoadingを消すのに１フレーム待たないと消さない
    private IEnumerator DisableNowLoading()
    {
        yield return null;
        yield return StartCoroutine( NowLoading.DisableNowLoading( 0f ) );
    }

    /// <summary>
    /// Update()メソッド.
    /// </summary>
    void Update()
    {
        // The back key is checked every frame; left mouse press and release feed the Placement
        // drag as two separate events.
        AndroidBackButton();
        if (Input.GetMouseButtonDown(0))
        {
            PositionChange(false);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            PositionChange(true);
        }
    }

    /// <summary>
    /// Handles one half of a Placement drag. On press it clears the source, then records the
    /// pressed slot if it holds a dinosaur and hides unit statuses. On release it shows statuses
    /// again when a drag was active and, if the ray hits a different slot, swaps the two and
    /// redraws. Example: press on slot 1 and release on slot 3 swaps entries 1 and 3. Other tabs
    /// return at once.
    /// </summary>
    private void PositionChange(bool up)
    {

        if (ManageCategoryTab.selectTab != ManageCategoryTab.TAB.Placement)
        {
            return;
        }
        if (up == false)
        {
            _changeMotoIndex = NO_CHANGE;
        }

        if (up == true)
        {
            if (_changeMotoIndex >= 0)
            {
                displayStatus(true);
            }
        }

        Vector3 tapPoint
            = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        RaycastHit hit = new RaycastHit();
        Ray ray
            = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Only colliders within 10 units count; the slot index is the number parsed from the hit
        // object's name.
        if (Physics.Raycast(ray, out hit, 10))
        {
            GameObject hitobj = hit.collider.gameObject;

            int hitIndex = Util.GetNumberFromString(hitobj.name);
            if (up == false)
            {
                BattleMemberData bmd = DApiReceiverData.playerData.battleMemberData[hitIndex];
                // Empty slots (year 2000) cannot start a drag.
                if (bmd.dragonId.Year != 2000)
                {
                    _changeMotoIndex = Util.GetNumberFromString(hitobj.name);
                    displayStatus(false);
                }
            }
            else
            {
                // Both the source and the drop slot must be non-negative, and dropping onto the
                // source slot leaves the team unchanged.
                if ((_changeMotoIndex >= 0) && (hitIndex >= 0))
                {
                    if (_changeMotoIndex != hitIndex)
                    {
                        PositionChangeMain(_changeMotoIndex, hitIndex);
                        SetChara();
                    }
                }
            }

            DebugPlayMode.Log(hitobj.name);
        }
    }
    /// <summary>
    /// Swaps the two entries of the battle member array, so every field of a slot, its leader flag
    /// included, moves with it; the caller redraws with SetChara.
    /// </summary>
    private void PositionChangeMain(int from, int to)
    {
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false);
        DebugPlayMode.Log(string.Format("PositionChangeMain from {0} to {1}", from, to));
        BattleMemberData mem = DApiReceiverData.playerData.battleMemberData[to];
        DApiReceiverData.playerData.battleMemberData[to] = DApiReceiverData.playerData.battleMemberData[from];
        DApiReceiverData.playerData.battleMemberData[from] = mem;
    }

    /// <summary>
    /// OnDestroy()メソッド.
    /// </summary>
    void OnDestroy()
    {
        _mySelf = null;
    }

    /// <summary>
    /// GetManageGUI()メソッド.
    /// 編成画面のGUIを取得.
    /// </summary>
    public static ManageGUI GetManageGUI()
    {
        return (_mySelf);
    }

    /// <summary>
    /// AddStatusPanel()メソッド.
    /// ステータスパネルを生成する処理.
    /// </summary>
    private void AddStatusPanel()
    {
        // すでにある親オブジェクトにステータスパネルを挿入する
        GameObject status = this.gameObject.transform.Find(STATUS_BAR_PATH).gameObject;


        // The status panel is parented to the StatusBg child found above and its local transform
        // is reset so it sits at that parent's origin.
        GameObject stato = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
        stato.transform.parent = status.transform;
        stato.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        stato.transform.localRotation = Quaternion.identity;
        stato.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        StatusPanel panel = stato.GetComponent<StatusPanel>();
        panel.Initalize(_rootObject, CallBackShop);
    }
    /// <summary>
    /// Escape on Android, or Backspace in the Windows or macOS editor, acts as the close button: in
    /// Back mode it returns from the dinosaur list to the slot view, otherwise it starts Close.
    /// </summary>
    private void AndroidBackButton()
    {
        if (((Input.GetKeyDown(KeyCode.Escape) == true) && (Application.platform == RuntimePlatform.Android))
            || ((Input.GetKeyDown(KeyCode.Backspace) == true) && (Application.platform == RuntimePlatform.WindowsEditor))
            || ((Input.GetKeyDown(KeyCode.Backspace) == true) && (Application.platform == RuntimePlatform.OSXEditor)))
        {
            if (_closeMode == CloseMode.Back)
            {
                SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false);
                CloseButtonChange(true);
                SummaryGUI.SetActive(false);
                editTeamGUI.SetActive(true);
            }
            else if (_closeMode == CloseMode.Close)
            {
                SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false);
                StartCoroutine( Close() );
            }
        }
    }

    /// <summary>
    /// Places each unit at its slot position and re-initialises it with its slot index so it
    /// redraws from the current slot data; called after every change to the slots.
    /// </summary>
    private void SetChara()
    {
        for (int i = 0; i < teamCharaUnit.Length; i++)
        {
            TeamCharaUnit teamChara = teamCharaUnit[i];
            teamChara.gameObject.transform.localPosition = CharaPos[i];
            teamChara.Init(base.gameObject, i);
        }
    }
    /// <summary>
    /// Shows or hides the status on every unit; hidden while a drag is in progress.
    /// </summary>
    private void displayStatus(bool display)
    {
        for (int i = 0; i < teamCharaUnit.Length; i++)
        {
            TeamCharaUnit teamChara = teamCharaUnit[i];
            teamChara.displayStatus(display);
        }
    }

    /// <summary>
    /// true restores the close sprite and Close mode; false shows the back sprite and sets Back
    /// mode, used while choosing a dinosaur for a slot.
    /// </summary>
    private void CloseButtonChange(bool b)
    {
        if (b)
        {
            _close.spriteName = "Btn_Battle_Adv_Close";
            _closeMode = CloseMode.Close;
        }
        else
        {
            _close.spriteName = "Btn_Battle_Adv_Back";
            _closeMode = CloseMode.Back;
        }
    }
    /// <summary>
    /// Tab callback. It resets the button to Close, sets the hint text, shows the summary list only
    /// on the Summary tab, tints the background, allows dragging only on Placement, and shows the
    /// summary's sort name on Summary or the team's average rarity on other tabs.
    /// </summary>
    private void ChangeTab()
    {
        CloseButtonChange(true);
        switch (ManageCategoryTab.selectTab)
        {
            case ManageCategoryTab.TAB.Summary:
                underAnnounce.text = Localization.Get("ManageViewDragons");
                break;
            case ManageCategoryTab.TAB.EditTeam:
                underAnnounce.text = Localization.Get("ManageTeam");
                break;
            case ManageCategoryTab.TAB.LeaderChange:
                underAnnounce.text = Localization.Get("ManageChangeLeader");
                break;
            default:
                // Any tab not listed above, such as Placement, gets the position-change hint.
                underAnnounce.text = Localization.Get("ManageChangePosition");
                break;
        }
        if (ManageCategoryTab.selectTab == ManageCategoryTab.TAB.Summary)
        {
            manageSummary.SetMode(ManageSummary.Mode.Summary);
            manageSummary.UpdateSummary();
            SummaryGUI.SetActive(true);
            editTeamGUI.SetActive(false);
        }
        else
        {
            SummaryGUI.SetActive(false);
            editTeamGUI.SetActive(true);
        }

        ChangeBg();
        if (ManageCategoryTab.selectTab == ManageCategoryTab.TAB.Placement)
        {
            CharaUnitDragMode(TeamCharaUnit.DragMode.Yes);
        }
        else
        {
            CharaUnitDragMode(TeamCharaUnit.DragMode.No);
        }

        if (ManageCategoryTab.selectTab == ManageCategoryTab.TAB.Summary)
        {
            SwitchSortAverage(false, manageSummary.GetSortName());
        }
        else
        {
            SwitchSortAverage(true, GetAverageRarity());
        }
    }

    /// <summary>
    /// LeaderChange and Placement tint every bg widget gray; every other tab restores white.
    /// </summary>
    private void ChangeBg()
    {
        if ((ManageCategoryTab.selectTab == ManageCategoryTab.TAB.LeaderChange) || (ManageCategoryTab.selectTab == ManageCategoryTab.TAB.Placement))
        {
            foreach (var i in bg)
            {
                i.color = LEADER_SELECT_COLOR;
            }
        }
        else
        {
            foreach (var i in bg)
            {
                i.color = Color.white;
            }
        }
    }

    /// <summary>
    /// ButtonMessageReceiver()メソッド.
    /// ボタンをクリックした時に呼ばれるメソッド.
    /// </summary>
    public void ButtonMessageReceiver(string buttonName)
    {
        // Only the "close" button is handled; any other name is logged as an error.
        switch (buttonName)
        {
            case "close":
                
                // In Back mode the button only leaves the dinosaur list and restores the
                // average-rarity caption; the screen stays open.
                if (_closeMode == CloseMode.Back)
                {
                    CloseButtonChange(true);
                    SummaryGUI.SetActive(false);
                    editTeamGUI.SetActive(true);
                    SwitchSortAverage(true, GetAverageRarity());
                }
                else
                {
                    StartCoroutine( Close() );
                }
                break;
            default:
                DebugPlayMode.LogError("ERROR: Manage.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

    /// <summary>
    /// Shows the loading overlay and waits for it, then saves player data in PointLeague mode;
    /// ReOpenManage runs when the save returns.
    /// </summary>
    private IEnumerator Close()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));
        AccountManager.SendPlayerData(ReOpenManage, AccountManager.PlayerDataSaveMode.PointLeague);
    }

    /// <summary>
    /// Save callback: clears the save callback, hands any returned API object to Manage, and closes
    /// the Manage screen whether or not an object came back.
    /// </summary>
    void ReOpenManage( DinosaurLib.DApiAccessResult act ) {
        AccountManager.ResetCallbackSendPlayerData();

        if ( act.apiObjData != null ) { Manage.GetManage().SetCallBackObject( act.apiObjData ); }
        Manage.GetManage().Close();
    }

    /// <summary>
    /// Entry point for a tapped slot. The index is kept in _removeIndex for a later CharaChange or
    /// CharaRemove. On EditTeam it opens the dinosaur list in selection mode, allowing removal only
    /// when the slot is occupied, and switches the button to Back; on LeaderChange it makes the
    /// slot leader; Placement taps do nothing here because drags are read in Update.
    /// </summary>
    public void TeamCharaMessageReceiver( int index )
    {
        _removeIndex = index;
        switch (ManageCategoryTab.selectTab)
        {
            case ManageCategoryTab.TAB.EditTeam:

                BattleMemberData bmd = DApiReceiverData.playerData.battleMemberData[index];
                // 何もいないところを押したらすべてを表示
                if (bmd.dragonId.Year == 2000)
                {
                    manageSummary.SetRemoveFlag(false);
                }
                else
                {
                    manageSummary.SetRemoveFlag(true);
                }
                SwitchSortAverage(true, GetAverageRarity());
                manageSummary.SetMode(ManageSummary.Mode.CharaSelect);
                manageSummary.SetClickIndex(index);
                SummaryGUI.SetActive(true);
                editTeamGUI.SetActive(false);
                CloseButtonChange(false);
                break;
            case ManageCategoryTab.TAB.LeaderChange:
                ChangeLeader(index);
                break;
            case ManageCategoryTab.TAB.Placement:
                break;
        }
    }

    /// <summary>
    /// Writes the chosen dinosaur's number and master id into the slot saved in _removeIndex; the
    /// leader flag is left as is, so replacing the leader keeps that slot as leader. Then it
    /// returns to the EditTeam tab and redraws.
    /// </summary>
    public void CharaChange(DinosaurData dinosaurData)
    {
        BattleMemberData battleData = DApiReceiverData.playerData.battleMemberData[_removeIndex];
        battleData.dragonId = dinosaurData.no;
        battleData.masterId = dinosaurData.dinosaurMasId;
        tab.ChangeTabCharaChangeMode(ManageCategoryTab.TAB.EditTeam);
        SetChara();
    }

    /// <summary>
    /// Removing the leader is diverted to LeaderDragonCheck's dialogs; any other slot is cleared at
    /// once.
    /// </summary>
    public void CharaRemove()
    {
        if (LeaderDragonCheck())
        {
            return;
        }
        CharaRemoveMain(_removeIndex);
    }
    /// <summary>
    /// Empties a slot by writing the year-2000 date, master id 0 and no leader, then returns to
    /// EditTeam and redraws.
    /// </summary>
    private void CharaRemoveMain(int index)
    {
        BattleMemberData battleData = DApiReceiverData.playerData.battleMemberData[index];
        battleData.dragonId = new System.DateTime(2000, 1, 1);
        battleData.masterId = 0;
        battleData.leader = false;
        tab.ChangeTabCharaChangeMode(ManageCategoryTab.TAB.EditTeam);
        SetChara();
    }

    /// <summary>
    /// Returns true whenever the slot in _removeIndex is the leader, so the caller stops. With one
    /// member left an OK dialog says the leader cannot be removed; with more, a yes/no dialog asks,
    /// and RemoveChangeLeaerDragon handles the answer.
    /// </summary>
    private bool LeaderDragonCheck()
    {
        bool retval = false;
        BattleMemberData battleData = DApiReceiverData.playerData.battleMemberData[_removeIndex];

        if (battleData.leader)
        {
            int count = Dinosaur.GetBattleMemberCount();
            if (count == 1)
            {
                string staWaad = Localization.Get("ManageNotDragon");
                SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("ManageLeaderRemoveNotTitle"), Localization.Get("ManageLeaderRemoveNotInfo"));
            }
            else
            {
                CreateAlert2Dialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("ManageLeaderRemoveConfirmationTitle"), Localization.Get("ManageLeaderRemoveConfirmationInfo"), RemoveChangeLeaerDragon);
            }
            retval = true;
        }
        return retval;
    }

    /// <summary>
    /// Builds a one-button OK dialog as a child of this screen; the callback is passed through and
    /// may be null.
    /// </summary>
    private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward,System.Action callback = null)
    {
        GameObject go = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        go.transform.parent = this.gameObject.transform;
        go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        go.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
        go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        AlertBt1Dialog dialog = go.GetComponent<AlertBt1Dialog>();
		dialog.Initalize(type, title, ward, Dialog.Page_Kind.BATTLE, callback, true, "OK");
    }
    /// <summary>
    /// Builds a two-button dialog as a child of this screen; the callback receives the choice as a
    /// bool.
    /// </summary>
    private void CreateAlert2Dialog(Dialog.ICON_TYPE type, string title, string ward, System.Action<bool> callback)
    {
        GameObject go = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt2Dialog")) as GameObject;
        go.transform.parent = this.gameObject.transform;
        go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        go.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
        go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        AlertBt2Dialog dialog = go.GetComponent<AlertBt2Dialog>();
		dialog.Initalize(type, title, ward, Dialog.Page_Kind.BATTLE, null, callback);
    }

    /// <summary>
    /// On yes, picks the first occupied slot other than the removed one as the new leader, clears
    /// the removed slot, then sets the new leader's flag and cap. Clearing comes first because
    /// CharaRemoveMain resets that slot's leader flag and redraws. Example: leader in slot 0 with
    /// members in slots 2 and 4 makes slot 2 leader. With no other member nothing changes.
    /// </summary>
    private void RemoveChangeLeaerDragon(bool yes)
    {
        if (yes)
        {
            int count = Dinosaur.GetBattleMemberCount();
            // そのままだと、0となってしまう
            if (count > 1)
            {
                int tgtIndex = -1;
                for (int i = 0; i < 5; ++i)
                {
                    // 自分以外で、ダミーデータ以外
                    if (i != _removeIndex)
                    {
                        if (DApiReceiverData.playerData.battleMemberData[i].dragonId.Year != 2000)
                        {
                            tgtIndex = i;
                            break;
                        }
                    }
                }
                if (tgtIndex >= 0)
                {
                    CharaRemoveMain(_removeIndex);
                    DApiReceiverData.playerData.battleMemberData[tgtIndex].leader = true;
                    teamCharaUnit[tgtIndex].SetLeaderCap(true);
                }
            }
        }
    }

    /// <summary>
    /// Passes the drag mode to all five units.
    /// </summary>
    private void CharaUnitDragMode(TeamCharaUnit.DragMode mode)
    {
        for (int i = 0; i < 5; ++i)
        {
            teamCharaUnit[i].SetDragMode( mode);
        }
    }

    /// <summary>
    /// Makes the slot the only leader, then sets every unit's leader cap to match the flags. Empty
    /// slots are ignored. If the first evolution temple entry has evolution other than 1 and uses
    /// this dinosaur as base A or base B, a Sorry dialog is shown and the leader stays. Example:
    /// index 3 sets slot 3's flag, clears the other four, and shows the cap only on unit 3.
    /// </summary>
    public void ChangeLeader(int index)
    {
        BattleMemberData battleData = DApiReceiverData.playerData.battleMemberData[index];
        System.DateTime day = battleData.dragonId;
        if (day.Year == 2000)
        {
            return;
        }

        // 進化中と進化の素材が含まれているかチェックする
        if (DApiReceiverData.evolutionTempleDataLists != null && 0 < DApiReceiverData.evolutionTempleDataLists.Count)
        {
            // Only the first temple entry is compared.
            EvolutionTempleData testData = DApiReceiverData.evolutionTempleDataLists[0];
            // 変身中
            if (testData.evolution != 1)
            {
                if ((battleData.dragonId == testData.baseADinosaurId) || (battleData.dragonId == testData.baseBDinosaurId))
                {
                    SetOKDinalog(Localization.Get("ManageLeaderDragon"));
                    return;
                }
            }
        }
        
        for (int i = 0; i < 5; ++i)
        {
            battleData = DApiReceiverData.playerData.battleMemberData[i];
            if (i == index)
            {
                battleData.leader = true;
            }
            else
            {
                battleData.leader = false;
            }
        }
        for (int i = 0; i < 5; ++i)
        {
            battleData = DApiReceiverData.playerData.battleMemberData[i];
            if (battleData.leader)
            {
                teamCharaUnit[i].SetLeaderCap(true);
            }
            else
            {
                teamCharaUnit[i].SetLeaderCap(false);
            }
        }
    }

    /// <summary>
    /// Shows the leader skill of the first slot flagged leader, or empty text when its master has
    /// no leader skill; it expects one slot to be flagged, since bmd stays null otherwise.
    /// </summary>
    private void SetLeader()
    {
        BattleMemberData bmd = null;
        for (int i = 0; i < 5; ++i)
        {
            if (DApiReceiverData.playerData.battleMemberData[i].leader)
            {
                bmd = DApiReceiverData.playerData.battleMemberData[i];
                break;
            }
        }
        DinosaurData data = Dinosaur.GetDinosaurData(bmd.dragonId);
        BattleLeaderSkill skillData = Dinosaur.GetLeaderSkill(data.dinosaurMasId);
        if (skillData != null)
        {
            _leaderSkillName.text = skillData.name;
            _leaderSkillInfo.text = skillData.info;
        }
        else
        {
            _leaderSkillName.text = string.Empty;
            _leaderSkillInfo.text = string.Empty;
        }
    }

    /// <summary>
    /// rarity true shows info beside a star under the average-rarity caption; false shows info as
    /// the sort name. In rarity mode the label, a 4-unit gap and the scaled star are centred as one
    /// group in the parent sprite: half the group width w is taken from half the parent width c.
    /// Example: label 40, star 20 at scale 1, parent 200 gives w 32, c 100, label x 68 and star x
    /// 112.
    /// </summary>
    public void SwitchSortAverage(bool rarity, string info)
    {
        if (rarity)
        {
            _sortCap.text = Localization.Get("AverageRarity");
            _sortLabel.enabled = false;
            _rarityLabel.enabled = true;
            _star.enabled = true;
            float w = _rarityLabel.width + 4 + _star.width * _star.transform.localScale.x;
            w /= 2.0f;
            float c = _sortLabel.parent.gameObject.GetComponent<UISprite>().width;
            c /= 2.0f;
            _rarityLabel.gameObject.transform.localPosition = new Vector3(c - w, _rarityLabel.gameObject.transform.localPosition.y, _rarityLabel.gameObject.transform.localPosition.z);
            _star.gameObject.transform.localPosition = new Vector3(c + _rarityLabel.width + 4 - w, _rarityLabel.gameObject.transform.localPosition.y, _rarityLabel.gameObject.transform.localPosition.z);
            _rarityLabel.text = info;
        }
        else
        {
            _sortCap.text = Localization.Get("ManageViewDragonSort");
            _sortLabel.enabled = true;
            _rarityLabel.enabled = false;
            _star.enabled = false;
            _sortLabel.text = info;
        }
       
    }
    /// <summary>
    /// Changes the sort text without changing which label is shown.
    /// </summary>
    public void SetSortLabel(string str)
    {
        _sortLabel.text = str;
    }
    /// <summary>
    /// Formats the team's average rarity to one decimal place, for example 3.44 becomes "3.4".
    /// </summary>
    public string GetAverageRarity()
    {
        string averageRarity;
        double buf = Dinosaur.CalAverageBattleMemberRarity();
        averageRarity = buf.ToString("0.0");
        return averageRarity;
    }

    /// <summary>
    /// Shows loading, builds the shop screen on the values tab with the chosen sort, hands it the
    /// root object and destroy flag, then destroys the top object of this screen's hierarchy.
    /// </summary>
    private IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
    {
        yield return StartCoroutine( NowLoading.EnableNowLoading(false, 0.0f) );

        GameObject go = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.GetComponent<ShopGUI>().Init(CategoryTab.TAB.VALUES, sort, _rootObject.gameObject, _rootDestroyFlag);
        GameObject.Destroy(gameObject.transform.root.gameObject);
    }

    /// <summary>
    /// Shop callback given to the status panel; runs MakeShopPage as a coroutine.
    /// </summary>
    private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
    {
        StartCoroutine(MakeShopPage(sort));
    }
    /// <summary>
    /// Public one-button dialog with a Cancel icon and Sorry title, parented to this screen's
    /// parent; ChangeLeader uses it.
    /// </summary>
    public void SetOKDinalog( string word)
    {
        GameObject go = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        go.transform.parent = base.gameObject.transform.parent;
        go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        go.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
        AlertBt1Dialog ok = go.GetComponent<AlertBt1Dialog>();
		ok.Initalize(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), word, Dialog.Page_Kind.SHOP, null, true, "OK");
    }

    /// <summary>
    /// Hides the loading overlay when returning from the character detail view.
    /// </summary>
    public void BackFromCharaDetail()
    {
        StartCoroutine( NowLoading.DisableNowLoading(0.0f) );
    }

}
