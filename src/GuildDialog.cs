/*
 * Runs the guild screen. It fetches the latest guild state through an API callback and waits on
 * GuildManager flags with two custom yield instructions. It then either shows the database error
 * path or sets up the tab views, the chat connection, the timeline, friend messages and rankings.
 * The static guildId, playerId and instance let other code reach this dialog, and OnDestroy clears
 * the instance. Tab changes toggle paired content and header views, and leaving the chat tab marks
 * guild messages as read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

public class GuildDialog : MonoBehaviour
{
	//プレハブリソースパス
	public const string PB_PATH = "Prefab/Guild/GuildDialog";
	public GuildCategoryTab tab;
	/// <summary>
	/// Replaced with a new single-slot semaphore on every Initialize.
	/// </summary>
	public static Semaphore _pool;
	private static GuildDialog _guildDialog;

	[SerializeField]
	private UILabel _makeChatTabName;
	[SerializeField]
	private GameObject _chatView;
	[SerializeField]
	private GameObject _makeView;
	[SerializeField]
	private GameObject _searchView;
	[SerializeField]
	private GameObject _rankingView;
	[SerializeField]
	private GameObject _topChatView;
	[SerializeField]
	private GameObject _topMakeView;
	[SerializeField]
	private GameObject _topSearchView;
	[SerializeField]
	private GameObject _topRankingView;
	[SerializeField] 
	private GameObject _mailBadgeIcon;
	[SerializeField]
	private GameObject _guildRankingPrize;
	[SerializeField]
	private GuildChat _guildChat;
	[SerializeField]
	private GuildTreasureChest _guildTreasureChest;
	[SerializeField]
	private GuildMake _guildMake;
	[SerializeField]
	private GuildSearch _guildSearch;
	[SerializeField]
	private GuildRanking _guildRanking;

	/// <summary>
	/// Set by a JOIN update so the next chat-tab view skips its table reposition once.
	/// </summary>
	private bool _isTimeLineDelay;
	/// <summary>
	/// Makes GuildlistsReceiver skip one timeline fetch. It is cleared only when the reply shows
	/// the player joined, otherwise it carries over.
	/// </summary>
	private bool _isNoGetTimeLine;
	/// <summary>
	/// One-shot request for GuildlistsReceiver to initialize the treasure chest and chat after the
	/// reply arrives.
	/// </summary>
	private bool _isChatInitialize;

	//共通データ(問い合わせで使用する)
	public static int guildId;
	/// <summary>
	/// Set from account storage at the start of InitializeMain; GetGuildInfo and OpenMail send it.
	/// </summary>
	public static int playerId;

	//アラートメッセージ
	[SerializeField]
	private UILabel _alertMsg;

	//ページの遷移を監視する
	GuildCategoryTab.TAB oldTab;

	//DBエラー
	private bool dbError;

	//アクセス用
	private DinosaurLib.DApiAccess daGuildInfo;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// Every view starts hidden; SetGuildView later shows the one matching the selected tab.
		SetViewActive(false, false, false, false);
		_mailBadgeIcon.SetActive(false);
		// Starting from CHAT means the first switch to search or ranking marks messages read.
		oldTab = GuildCategoryTab.TAB.CHAT;
		dbError = false;
	}

	/// <summary>
	/// Dialog初期化
	/// </summary>
	public void Initialize(GuildCategoryTab.TAB catetab)
	{
		_pool = new Semaphore(1, 1);
		// StartCoroutine runs InitializeMain up to its first yield, so playerId and the static
		// instance are set before this returns.
		StartCoroutine(InitializeMain(catetab));
	}
	
	private IEnumerator InitializeMain(GuildCategoryTab.TAB catetab) {
		playerId = AccountManager.GetStoragePlayerId();
		_guildDialog = this;

		// カテゴリタブ
		tab.Initalize(catetab, ChangeTab);

		// Must follow the 'using' style of setup above; it runs before any guild data is fetched.
		_guildTreasureChest.InitTreasureState();

		// 最終情報取得 要待機(イベントシーケンスとの同期用)
		GetLatestGuildInfo();
		// GetLatestGuildInfo clears isWaitLatest first and its callback sets it back, so this wait
		// ends only after the reply arrives.
		yield return new WaitForLatest();

		// dbError is set by the latest-info callback when the result code is not RECEV_OK.
		if (dbError){
			// DBエラー
			StartCoroutine( DBError() );
			yield break;
		}

		// ギルドタブ名を設定
		SetMakeChatTabName();
		// 各ビューの初期化
		SetGuildView();
		// キックされたか
		CheckGuildKick();

		// ギルド情報の取得と初期化
		if (GuildManager.isJoinGuild) {
			// The chat connection starts before the timeline request; WaitForConnect then waits
			// until both report done.
			ChatManager.GetChatManager().Connect(0);		// チャットサーバ通信開始
			guildId = GuildManager.guildBaseInfo.id;
			yield return StartCoroutine( _guildChat.GetGuildTimeLineCoroutine(guildId) );
			yield return new WaitForConnect();

			// Checked again because SetDBError can raise the flag during the chat and timeline
			// waits.
			if (dbError){
				// DBエラー
				StartCoroutine( DBError() );
				yield break;
			}

			// 既読?
			GuildManager.UpdateMessageViewTime();
		}

		// お知らせ(フレンドメッセージ)の取得
		StartCoroutine( CheckNewFriendMessage() );

		// ランキング情報の取得
		yield return StartCoroutine( _guildRanking.GetRankingInfo(guildId) );

		UIPanel panel = _alertMsg.gameObject.transform.parent.gameObject.GetComponent<UIPanel>();
		// A higher starting render queue draws this panel after panels with lower queues, keeping
		// alerts on top.
		panel.startingRenderQueue = 4000;
		// Disabled while the dialog is open; CloseDialog turns it back on.
		DebugPlayMode.enterKeyEnabled = false;

		if (GuildManager.isJoinGuild) {
			_guildTreasureChest.Initialize(GuildManager.guildBaseInfo);   //宝箱ロビー状態取得&表示
			_guildChat.Initialize();
		}

		// 宝箱開封可能通知うけてた？
		if (GuildManager.canOpenTreasureFlg) {
			GuildManager.UpdateTreasureBalloonId();
			GuildManager.canOpenTreasureFlg = false;
		}

		// 宝イベ開始通知受けてた？
		GuildManager.UpdateTreasureEventId();
		// The treasure-event flag is cleared every time, whether or not a notice was pending.
		GuildManager.treasureEventFlg = false;

		// 更新終了待ち
		yield return StartCoroutine( DisableNowLoading() );
	}
//DB error
public void SetDBError(bool val)
{
	dbError = val;
}
//ロード終了
private IEnumerator DisableNowLoading()
{
	yield return StartCoroutine( NowLoading.DisableNowLoading (0) );
}
//db error発生
public IEnumerator DBError()
{
	// Hides the loading screen first, then flags the error for TipsGUI and leaves through the
	// account error path.
	yield return StartCoroutine( NowLoading.DisableNowLoading (0) );
	TipsGUI.dbError = true;
	AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
}

	/// <summary>
	/// GuildDialogを返す
	/// </summary>
	public static GuildDialog GetGuildDialog() { return _guildDialog; }

	public void Close()
	{
		CloseDialog();
	}

	//ギルドダイアログを閉じる
	protected void CloseDialog () 
	{
		DebugPlayMode.enterKeyEnabled = true;
		UpdateMessageViewTimeOnChatTab();
		// Closing is delegated to the GuildRoom component on the root object, after messages are
		// marked read.
		GuildRoom guildRoom = gameObject.transform.root.gameObject.GetComponent<GuildRoom>();
		guildRoom.CloseGuildRoom();
	}

    /// <summary>
    /// ギルドチャットを見ていたらギルドメッセージを既読にする (閉じる前に)
    /// </summary>
    public void UpdateMessageViewTimeOnChatTab() {
        if (GuildCategoryTab.selectTab == GuildCategoryTab.TAB.CHAT){
			GuildManager.UpdateMessageViewTime();
		}
    }

	protected void OnDestroy()
	{
		// Lets GetGuildDialog return null once this dialog is destroyed.
		_guildDialog = null;
	}

	/// <summary>
	/// ダイアログ展開からの通信終了で、
	/// タイムラインを取得しない事を設定
	/// </summary>
	/// <param name="val">If set to <c>true</c> value.</param>
	public void SetIsNoGetTimeLine(bool val)
	{
		_isNoGetTimeLine = val;
	}

	/// <summary>
	/// 呼び出し元の？ ギルド取得で、ギルドメッセージを取得しない
	/// GetGuildInfoを呼び出す前に呼び出す事。
	/// ※ギルドメッセージの取得は、GuildChat.csから取得できるのが気持ち悪い
	/// </summary>
	public void GetGuildInfoNoGetTimeLine()
	{
		// Both flags must be set before GetGuildInfo, because its reply reads them.
		_isNoGetTimeLine = true;
		_isChatInitialize = true;
		GetGuildInfo();
	}

	/// <summary>
	/// ギルド情報取得
	/// </summary>
	public void GetGuildInfo()
	{
		// The access component is created once and reused. Its reply goes to the method named by
		// the string, so renaming GuildlistsReceiver breaks the link.
		if (daGuildInfo == null){
			daGuildInfo = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			daGuildInfo.SetSendMsg(gameObject, "GuildlistsReceiver");
		}
		StartCoroutine( daGuildInfo.GetGuildInfo(playerId) );
	}

	//ギルド取得戻り値
	private void GuildlistsReceiver(DinosaurLib.DApiAccessResult p)
	{
		string testString = string.Format("GuildlistsReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log( testString );

		// Only the payload is checked, not the result code; a missing payload clears the guild and
		// the joined state.
		if (p.apiObjData != null){
			DinosaurLib.GuildBaseInfo guildData = (DinosaurLib.GuildBaseInfo)p.apiObjData;
			GuildManager.SetGuildBaseInfo(guildData);

			//ギルドID保存
			guildId = guildData.id;

			//ギルド参加中
			if (guildData.id > 0 && 
					GuildManager.IsStatusJoin( playerId )){
				// Joined requires both a positive guild id and a joined status for this player.
				GuildManager.SetIsJoinGuild(true);
				if (!_isNoGetTimeLine){
					_guildChat.GetGuildTimeLine(guildId);
				}
				_isNoGetTimeLine = false;
			} else {
				GuildManager.SetIsJoinGuild(false);
			}
		} else {
			GuildManager.SetGuildBaseInfo(null);
			GuildManager.SetIsJoinGuild(false);
		}

		// レイアウトチェンジ
		SetMakeChatTabName();

		// Chat and treasure setup wait for the reply so that they see the updated guild info.
		if (_isChatInitialize){
			_guildTreasureChest.Initialize(GuildManager.guildBaseInfo);   //宝箱ロビー状態取得&表示
			_guildChat.Initialize();
			_isChatInitialize = false;
		}
	}

	/// <summary>
	/// ギルド情報最終取得
	/// </summary>
	public void GetLatestGuildInfo()
	{
		// Cleared before the request so WaitForLatest blocks until CallBackGetLatestGuildInfo sets
		// it again.
		GuildManager.isWaitLatest = false;

		// The local variable hides the field, so each call adds another access component instead
		// of reusing daGuildInfo.
		DinosaurLib.DApiAccess daGuildInfo = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		daGuildInfo.SetSendMsg(gameObject, "CallBackGetLatestGuildInfo");
		StartCoroutine( daGuildInfo.GetGuildInfo(playerId) );
	}

	// ギルド最終情報取得戻り値
	private void CallBackGetLatestGuildInfo(DinosaurLib.DApiAccessResult p)
	{
		string testString = string.Format("CallBackGetLatestGuildInfo code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log( testString );

		if (p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK){
			if (p.apiObjData != null){
				DinosaurLib.GuildBaseInfo guildData = (DinosaurLib.GuildBaseInfo)p.apiObjData;
				GuildManager.SetGuildBaseInfo(guildData);

				//参加中コードなら、参加中設定を行う( 審査中は参加となる )
				GuildManager.CheckGoalJoin();
				if (guildData.id > 0 && 
						GuildManager.IsStatusJoin( playerId )){
					GuildManager.SetIsJoinGuild(true);
					// Records the first guild seen as joined; CheckGuildKick later compares
					// against it.
					if (GuildManager.GetOldGuildId() == 0){
						GuildManager.SetOldGuildId(guildData.id);
					}
					
				} else {
					GuildManager.SetIsJoinGuild(false);
				}
			} else {
				GuildManager.SetGuildBaseInfo(null);
				GuildManager.SetIsJoinGuild(false);
			}
		} else {
			// Any non-OK code marks a database error for InitializeMain to act on.
			dbError = true;
		}

		// Set on every path, including errors, so WaitForLatest always finishes.
		GuildManager.isWaitLatest = true;
	}

	// キックされたかどうかを確認
	private void CheckGuildKick() {
		if (dbError){
			return;
		}

		// A missing guild while an old guild id is still stored means the player was removed. For
		// example, an old id of 12 with no guild shows the kick dialog once, and resetting the id
		// to 0 stops it repeating.
		if (GuildManager.guildBaseInfo == null || GuildManager.guildBaseInfo.id == 0){
			// キックされた?
            if (GuildManager.GetOldGuildId() > 0) {
                GuildRoom.GetGUI().SetKickDialog(Dialog.ICON_TYPE.ClanExclamation, 
													Localization.Get("Sorry"), 
													Localization.Get("GuildKickWordOpenInfo"),
													null
													);
                GuildManager.SetOldGuildId(0);
				DinosaurLib.DApiReceiverData.playerData.guildData.oldTreasurePoint = 0;
				// ギルドメッセージ取得時間を初期化する
				GuildManager.InitMessageViewTime();
            }
		}
	}

	//友達お知らせ情報取得
	private IEnumerator CheckNewFriendMessage()
	{
		// This local playerId comes from player data and hides the static field.
		int playerId = DinosaurLib.DApiReceiverData.playerData.playerNo;
		DinosaurLib.DApiAccess act = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		act.SetSendMsg(gameObject, "NewFriendMessageReceiver");
		yield return StartCoroutine( act.GetFriendMessage(playerId) );
	}
	private void NewFriendMessageReceiver(DinosaurLib.DApiAccessResult p)
	{
		string testString = string.Format("NewFriendMessageReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log( testString );

		// The badge stays off unless a successful reply reports a new message.
		bool newFriendMessage = false;
		if (p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null){
			List<DinosaurLib.FriendMessageInfo> friendMessageInfo = (List<DinosaurLib.FriendMessageInfo>)p.apiObjData;
			GuildManager.SetGuildFriendMessageLines(friendMessageInfo);
			newFriendMessage = GuildManager.CheckNewFriendMessage();
		}
		GuildManager.newFriendMessageFlg = newFriendMessage;
		SetMailBadgeIcon(GuildManager.newFriendMessageFlg);
	}

	/// <summary>
	/// メールのバッジ表示を切り替える
	/// </summary>
	public void SetMailBadgeIcon(bool isActive)
	{
		_mailBadgeIcon.SetActive(isActive);
	}

	// 作成、チャット タブの名前を設定
	private void SetMakeChatTabName()
	{
		_makeChatTabName.text = GuildManager.isJoinGuild ? 
								Localization.Get("GuildChat") : Localization.Get("GuildCreate");
	}

	// タブが選択された
	private void ChangeTab()
	{
		SetGuildView();
	}

	// 各ビューの初期化
	private void SetGuildView()
	{
		switch(GuildCategoryTab.selectTab)
		{
			case GuildCategoryTab.TAB.CHAT:
				// Without a guild, the chat tab shows the creation view and resets its inputs.
				if (! GuildManager.isJoinGuild){
					SetViewActive(false, true, false, false);
					_guildMake.ResetAllData();
				} else {
					SetViewActive(true, false, false, false);
					// Skips the reposition once after joining, since the join flow reloads the
					// timeline.
					if (_isTimeLineDelay){
						_isTimeLineDelay = false;
					} else {
						_guildChat.ChatTableOnlyReposition();
					}
				}
				break;

			case GuildCategoryTab.TAB.SEARCH:
				SetViewActive(false, false, true, false);
				// ギルドメッセージを取得済みのの時刻で更新
				if (oldTab == GuildCategoryTab.TAB.CHAT){
					GuildManager.UpdateMessageViewTime();
				}
				break;

			case GuildCategoryTab.TAB.RANKING:
				SetViewActive(false, false, false, true);
				_guildRanking.Initialize(gameObject);
				// ギルドメッセージを取得済みのの時刻で更新
				if (oldTab == GuildCategoryTab.TAB.CHAT){
					GuildManager.UpdateMessageViewTime();
				}
				break;
		}
		// Must run after the switch so the checks above compare against the previous tab.
		oldTab = GuildCategoryTab.selectTab;
	}

	/// <summary>
	/// 各ビューの有効化
	/// </summary>
	///<param name="chat">If set to <c>true</c> chat.</param>
	///<param name="make">If set to <c>true</c> make.</param>
	///<param name="search">If set to <c>true</c> search.</param>
	///<param name="ranking">If set to <c>true</c> ranking.</param>
	private void SetViewActive(bool chat, bool make, bool search, bool ranking)
	{
		// Each content view is paired with a header view and both take the same flag.
		_chatView.SetActive(chat);
		_makeView.SetActive(make);
		_searchView.SetActive(search);
		_rankingView.SetActive(ranking);
		_topChatView.SetActive(chat);
		_topMakeView.SetActive(make);
		_topSearchView.SetActive(search);
		_topRankingView.SetActive(ranking);
	}

	// ギルド情報更新後に呼び出される
	public void UpdateGuildDispInfo(UpdateGuildInfo_Kind kind)
	{
		// guildId drops to 0 when not joined, so later timeline and ranking calls use no guild.
		if (GuildManager.isJoinGuild){
			guildId = GuildManager.guildBaseInfo.id;
		} else {
			guildId = 0;
		}

		// 画面を書き換える
		SetMakeChatTabName();

		if (kind == UpdateGuildInfo_Kind.JOIN)
		{
			// 参加で呼ばれた
			_isTimeLineDelay = true;
			// A join selects the first tab toggle rather than calling SetGuildView here; the
			// follow-up coroutine refreshes the view.
			tab.tabToggle[0].value = true;
			_guildChat.SetCurrentTimeLineType(DinosaurLib.GuildSettingParam.TimeLineType.Join);
		} else {
			if (kind == UpdateGuildInfo_Kind.LEAVE){
				// 退会では、チャット情報を削除
				_guildChat.ClearGuildTimeLine();
			}
			SetGuildView();
		}

		if (GuildManager.isJoinGuild){
			_guildTreasureChest.Initialize(GuildManager.guildBaseInfo);   //宝箱ロビー状態取得&表示
			_guildChat.Initialize();
		}

		// 後処理
		StartCoroutine( UpdateGuildDispInfoCoroutine(kind) );
	}
	private IEnumerator UpdateGuildDispInfoCoroutine(UpdateGuildInfo_Kind kind)
	{
		// Create and join reset the read time, connect chat and load the timeline before marking
		// messages read and hiding the loading dragon.
		if (kind == UpdateGuildInfo_Kind.CREATE ||
			kind == UpdateGuildInfo_Kind.JOIN){
				SetGuildView();
				GuildManager.InitMessageViewTime();
				ChatManager.GetChatManager().Connect(0);		// チャットサーバ通信開始
				yield return StartCoroutine( _guildChat.GetGuildTimeLineCoroutine(guildId) );
				yield return new WaitForConnect();
				GuildManager.UpdateMessageViewTime();
				NowLoading.SetLoadingDragon(false, true);
		} else {
			SetGuildView();
		}
	}

	// 宝箱更新
	public void UpdateTreasureChestDisp()
	{
		_guildTreasureChest.UpdateTreasureChestDisp();
	}

	// 宝箱を開け終わったらホームの表示を切り替える
	public void FinishTreasureOpen()
	{
		_guildTreasureChest.FinishTreasureOpen();
	}

	#region 通信・UI
	private void ButtonMessageReceiver(string val)
	{
		// Button names arrive as strings and must match the cases below; taps are ignored while a
		// dialog is busy.
		DebugPlayMode.Log("ButtonMessageReceiver val:"+val);
		if (Dialog.BusyDialog()) return;

		switch(val)
		{
			case "CloseBtn":
				CloseDialog();
				break;

			case "MailIcon":
				OpenMail();
				break;

			case "RankingPrize":
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanRankingPrize, true, null);
				break;

			case "ClanInfoBtn":
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanRankingInfo, true, null);
				break;

			case "ClanEventButton":
				TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanEventInfo, true, null);
				break;
		}
	}
	//メールを開く
	private void OpenMail()
	{
		// Goes through the static instance, so it needs this dialog to still be alive.
		GuildRoom.GetGUI().SetGuildMessageBoxDialog(
			GetGuildDialog().gameObject, 
			playerId);
	}

	//アラートメッセージ表示
	public void AlertMsgPlay(string msg, string title = null, Dialog.ICON_TYPE type = Dialog.ICON_TYPE.ClanDefault)
	{
		// A null title falls back to the localized confirmation text.
		if (title == null){
			title = Localization.Get("Confirmation");
		}
		GameObject confirmAlertMsgPrefab = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		Dialog.SetDialogPostion(confirmAlertMsgPrefab, gameObject.transform);
		confirmAlertMsgPrefab.GetComponent<AlertBt1Dialog>().Initalize(type, title, msg, Dialog.Page_Kind.GUILD, null, true, "OK");
	}
	#endregion

	public enum UpdateGuildInfo_Kind
	{
		NONE,
		CREATE,		//作成
		JOIN,		//参加
		EDIT,		//編集
		LEAVE		//退会
	}

	public class WaitForLatest : CustomYieldInstruction
	{
		public override bool keepWaiting
		{
			// Keeps the coroutine paused until CallBackGetLatestGuildInfo sets isWaitLatest.
			get{ return ! GuildManager.isWaitLatest;}
		}
	}

	public class WaitForConnect : CustomYieldInstruction
	{
		public override bool keepWaiting
		{
			// Waits until both the chat connection flag and the timeline flag are true.
			get{ return (! ChatManager.GetChatManager().isWaitConnect || ! GuildManager.isWaitGetTimeLine);}
		}
	}
}
