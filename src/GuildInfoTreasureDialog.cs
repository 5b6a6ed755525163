/*
 * Runs a guild dialog with two tabbed views: guild info and the guild treasure chest. Initialize
 * stores the caller's context, positions the dialog and hands the tab control ChangeTab as its
 * callback. SetActive reads the static tab selection, shows the matching view and hides the other.
 * Each child view is initialized only on its first showing, using the values Initialize captured.
 * The last awoken instance is reachable through GetGUI, and the dialog closes from its Close
 * button, Close() or the back key.
 */
using UnityEngine;
using DinosaurLib;
using System.Threading;

/// <summary>
/// ギルド情報.ダイアログ
/// </summary>
public class GuildInfoTreasureDialog : Dialog
{
    /// <summary>
    /// Set in Awake. OnDestroy clears it only while it still points to this object, so destroying
    /// an older dialog does not wipe a newer one's reference.
    /// </summary>
    private static GuildInfoTreasureDialog instance; // インスタンス

    public GuildInfoDialogCategoryTab tab;

    public const string PREFAB_PATH = "Prefab/Guild/GuildInfoTreasureDialog";

    /// <summary>
    /// Static, so every Initialize call replaces it with a new semaphore that is shared by all
    /// instances.
    /// </summary>
    public static Semaphore _pool;

    [SerializeField]
    private GuildInfoDialog _guildInfoDialog; //ギルド情報
    [SerializeField]
    private GuildInfoDialogChest _guildInfoDialogChest; //ギルド情報(宝箱)
    [SerializeField]
    private GameObject _infoView; //ギルド情報
    [SerializeField]
    private GameObject _chestView; //宝箱
    /// <summary>
    /// Set by SetActive after the first showing of the info view, so that view's Initalize runs at
    /// most once per dialog.
    /// </summary>
    private bool _initGuildInfoDialog; //初期化できているかどうか
    /// <summary>
    /// Same once-only guard for the chest view.
    /// </summary>
    private bool _initGuildInfoDialogChest; //初期化できているかどうか

    private GameObject _root;
    private Page_Kind _kind;
    private GuildInfoDialog.Parent_Kind _parentKind;
    private bool _isJoinGuild;
    private bool _isUserGuild;
    private GuildBaseInfo _guildBaseInfo;
    private GameObject _subRoot;
    private FriendMessageInfo _friendMessageInfo;
    /// <summary>
    /// Only the chest view receives this value.
    /// </summary>
    private GuildSettingParam.GuildTreasureState _state;

    private void Awake()
    {
        instance = this;

        // Both views stay hidden until the tab callback reaches SetActive.
        _infoView.SetActive(false);
        _chestView.SetActive(false);

        _initGuildInfoDialog = false;
        _initGuildInfoDialogChest = false;
    }

    /// <summary>
    /// 自分のオブジェクトを返す
    /// </summary>
    /// <returns></returns>
    public static GuildInfoTreasureDialog GetGUI()
    {
        return instance;
    }

    /// <summary>
    ///  破棄
    /// </summary>
    private void OnDestroy()
    {
        if (instance == this) { instance = null; }
        base.OnDestroy();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(GameObject root, Page_Kind kind, GuildInfoDialog.Parent_Kind parentKind, bool isJoinGuild, bool isUserGuild, GuildBaseInfo guildBaseInfo, GuildSettingParam.GuildTreasureState state, GameObject subRoot = null, FriendMessageInfo friendMessageInfo = null)
    {
        _root = root;
        _kind = kind;
        _parentKind = parentKind;
        _isJoinGuild = isJoinGuild;
        _isUserGuild = isUserGuild;
        _guildBaseInfo = guildBaseInfo;
        _subRoot = subRoot;
        _friendMessageInfo = friendMessageInfo;
        _state = state;
        // Initial count 1 and maximum 1, so at most one holder at a time.
        _pool = new Semaphore(1, 1);

        // 位置
        SetAnchorCamera(kind, null, true);

        // タブの初期化
        tab.Initialize(GuildInfoDialogCategoryTab.TAB.GuildInfoTab, this.ChangeTab);
    }

    /// <summary>
    /// タブの変更
    /// </summary>
    private void ChangeTab()
    {
        SetActive();
    }

    /// <summary>
    /// アクティブ
    /// </summary>
    private void SetActive()
    {
        // Reads the static selection on GuildInfoDialogCategoryTab, not the tab field. Any other
        // tab value leaves both views unchanged.
        if (GuildInfoDialogCategoryTab.selectTab == GuildInfoDialogCategoryTab.TAB.GuildInfoTab)
        {
            _infoView.SetActive(true);
            _chestView.SetActive(false);
            // Lazy setup uses the fields as they are at this moment. A SetGuildBaseInfo call made
            // after a view is initialized never reaches that view.
            if (_initGuildInfoDialog == false)
            {
                _guildInfoDialog.Initalize(_root, _parentKind, _isJoinGuild, _isUserGuild, _guildBaseInfo, _subRoot, _friendMessageInfo);
                _initGuildInfoDialog = true;
            }
        }
        else if (GuildInfoDialogCategoryTab.selectTab == GuildInfoDialogCategoryTab.TAB.GuildInfoChestTab)
        {
            _infoView.SetActive(false);
            _chestView.SetActive(true);
            if (_initGuildInfoDialogChest == false)
            {
                _guildInfoDialogChest.Initialize(_root, _isJoinGuild, _isUserGuild, _guildBaseInfo, _state);
                _initGuildInfoDialogChest = true;
            }
        }
    }

    /// <summary>
    /// 表示更新情報
    /// </summary>
    public void UpdateGuildDispForInfo(GuildInfoDialog.GetGuildInfo_Kind getGuildInfoKind)
    {
        // Forwards straight to the info view whether or not it has been initialized.
        _guildInfoDialog.UpdateGuildDispInfo(getGuildInfoKind);
    }

    public void UpdateGuildDispForChest(GuildInfoDialog.GetGuildInfo_Kind getGuildInfoKind, GuildBaseInfo guildBaseInfo)
    {
        _guildInfoDialogChest.UpdateGuildDispInfo(getGuildInfoKind, guildBaseInfo);
    }

    /// <summary>
    /// ギルド情報更新
    /// </summary>
    /// <param name="guildBaseInfo"></param>
    public void SetGuildBaseInfo(GuildBaseInfo guildBaseInfo)
    {
        // Only updates the stored field. It affects a view only if that view is initialized later.
        _guildBaseInfo = guildBaseInfo;
    }

    /// <summary>
    ///  ボタンイベントレシーバー
    /// </summary>
    /// <param name="val"></param>
    private void ButtonMessageReceiver(string val)
    {
        // ビジー
        if (Dialog.BusyDialog()) { return; }

        // 各ボタン
        switch (val)
        {
            // Ignored while Dialog.BusyDialog() reports busy.
            case "Close":
                CloseDialog(true, true);
                break;
        }
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void Close()
    {
        CloseDialog(true, true);
    }

    /// <summary>
    /// Android専用バックボタン
    /// </summary>
    protected override void AndroidBackButton()
    {
        // Closes on Escape on Android, or on Backspace in the Windows or macOS editor.
        if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
            || ((Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) || (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)))
        {
            CloseDialog(true, true);
        }
    }
}
