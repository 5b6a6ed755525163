/*
 * Drives the guild chat panel. It fills the header from GuildManager's guild info and loads stored
 * timeline entries through DApiAccess calls, whose results come back to receiver methods named on
 * this object. It adds live Photon messages through ChatManager events registered in OnEnable.
 * Every entry goes through AddChatMessage, which instantiates a row prefab under the chat table
 * and repositions it one entry at a time. Join request rows call back into JoinRequestAccept or
 * JoinRequestReject, and GuildJoinApprovalReceiver settles the result. The flags _isMessageAdding
 * and _newMessageAdded tie row insertion to Update's scroll button and to the single new-message
 * marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// チャット画面GUIのスクリプト
/// </summary>
public class GuildChat : MonoBehaviour
{
    /// <summary>
    /// 招待通知通知用のマジックナンバー
    /// </summary>
    private const int GUILD_INVITE_RES_OTHER = 4;
   
    #region SERIALIZE_FIELD
    /// <summary>
    /// チャットのScrollView
    /// </summary>
    [SerializeField]
    private UIScrollView _chatScrollView;
    /// <summary>
    /// チャットのScrollBar
    /// </summary>
    [SerializeField]
    private UIScrollBar _chatScrollBar;
    /// <summary>
    /// チャットのTable
    /// </summary>
    [SerializeField]
    private UITable _chatTable;
    /// <summary>
    /// チャットの入力フォーム(iphone端末用)
    /// </summary>
    [SerializeField]
    private UIInput _chatInputForMobile;
    /// <summary>
    /// チャットの入力フォーム(エディタ用)
    /// </summary>
    [SerializeField]
    private UIInput _chatInputForEditor;
    /// <summary>
    /// Guildバッジ
    /// </summary>
    [SerializeField]
    private UISprite _badgeIcon;
    /// <summary>
    /// Guild称号バッジフレーム
    /// </summary>
    [SerializeField]
    private UISprite _titleMark;
    /// <summary>
    /// Guild名
    /// </summary>
    [SerializeField]
    private UILabel _guildName;
    /// <summary>
    /// Guild得点
    /// </summary>
    [SerializeField]
    private UILabel _guildScore;
    /// <summary>
    /// オンラインの人数
    /// </summary>
    [SerializeField]
    private UILabel _chatOnline;
    /// <summary>
    /// スクロールボタン
    /// </summary>
    [SerializeField]
    private GameObject _scrollDownBtn;
    /// <summary>
    /// 参加リクエスト用ゲームオブジェクト
    /// </summary>
    private GameObject _requestObj;
    /// <summary>
    /// クランの参加承認種類
    /// </summary>
    private GuildSettingParam.JoinRequestReturnKind _guildJoinKind;
    #endregion SERIALIZE_FIELD

    /// <summary>
    /// Set from outside through SetCurrentTimeLineType. When it holds Join, the next OnSubscribed
    /// sends one Join event and resets it to None.
    /// </summary>
    private GuildSettingParam.TimeLineType currentTimeLineType;
    /// <summary>
    /// Snapshot of the treasure season taken in SetGuildInfoDialog and passed to the info dialog
    /// once the guild info arrives.
    /// </summary>
    private GuildSettingParam.GuildTreasureState _treasureState;

    #region OTHER_OBJ_DEFINE
    /// <summary>
    ///新着メッセージ管理用プレハブ
    /// </summary>
    private const string NEW_MESSAGE_PB_PATH = "Prefab/Guild/GuildChatNewMessage";
    // 新着メッセージが表示済みかどうか
    private bool _newMessageAdded;
    // メッセージ追加中
    private bool _isMessageAdding;
    #endregion OTHER_OBJ_DEFINE

    /// <summary>
    /// 全体通知の座標
    /// </summary>
    private Vector3 guildNamePos;

    /// <summary>
    /// Each DApiAccess component is added to this GameObject on first use, one per request kind,
    /// and sends its result to a receiver method by name. Keeping them in fields lets repeat
    /// requests reuse the same component.
    /// </summary>
    private DApiAccess daTimeLine;
    private DApiAccess daTimeLineCoroutine;
    private DApiAccess daGuildInfoDialog;
    private DApiAccess daJoinApproval;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // タイムライン閲覧プロパティ初期化
        currentTimeLineType = GuildSettingParam.TimeLineType.None;

        // 新着メッセージオブジェクト生成フラグ
        _newMessageAdded = false;
        // Starts false so Update may show the scroll button. AddChatMessage holds it true while a
        // row is inserted.
        _isMessageAdding = false;

        // Header labels start empty. Initialize fills them only when the player is in a guild.
        _guildName.text = string.Empty;
        _guildScore.text = string.Empty;

        // The name's design-time position is kept so Initialize can restore it before applying the
        // title offset. Without this, each call would push the name another 56 units right.
        guildNamePos = _guildName.transform.localPosition;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        // The scroll button is only evaluated while the chat view is shown in the hierarchy.
        if (_chatScrollView.gameObject.activeInHierarchy)
        {
            // The button is shown when the bar is visible (alpha above zero) and its value is
            // under 0.995, and hidden otherwise. For example, a value of 0.5 shows it and 0.998
            // hides it.
            if ((0f < _chatScrollBar.alpha) && (_chatScrollBar.value < 0.995f))
            {
                // While a row is being added the button is not switched on. It is also not
                // switched off here, so it keeps its last state.
                if (!_isMessageAdding)
                {
                    _scrollDownBtn.SetActive(true);
                }
            }
            else
            {
                _scrollDownBtn.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        // Guildに参加中なら
        if (GuildManager.isJoinGuild && (null != GuildManager.guildBaseInfo))
        {
            // バッジ表示更新
            _badgeIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", GuildManager.guildBaseInfo.coatArms);
            // Name and score come straight from guildBaseInfo. The badge set above pads coatArms
            // to three digits, so 7 becomes Icon_Clan_Clan_Badge007.
            _guildName.text = GuildManager.guildBaseInfo.name;
            _guildScore.text = GuildManager.guildBaseInfo.guildTotalTrophy.ToString();

            // The frame is hidden and the name returned to its stored position first. A guild
            // without a title therefore shows no frame or offset left over from an earlier call.
            _titleMark.gameObject.SetActive(false);
            int titleMark = GuildManager.guildBaseInfo.titleMark;
            _guildName.transform.localPosition = guildNamePos;
            // Only title values 1 to 3 get a frame. For example, 2 shows Icon_Clan_Clan_TitleClan2
            // and moves the name 56 units right to clear the frame. Any other value keeps the
            // frame hidden.
            if ((titleMark >= 1) && (titleMark <= 3))
            {
                _titleMark.gameObject.SetActive(true);
                _titleMark.spriteName = string.Format("Icon_Clan_Clan_TitleClan{0}", titleMark);
                Vector3 pos = _guildName.transform.localPosition;
                pos.x += 56;
                _guildName.transform.localPosition = pos;
            }

            // Started only for guild members, after the header has been laid out.
            StartCoroutine(NoAnchorKeyBoardUp());
        }

        // The editor input is hidden on every call; OnChatSubmit reads its text from
        // _chatInputForMobile.
        _chatInputForEditor.gameObject.SetActive(false);
    }

    /// <summary>
    /// オンラインになったイベント登録
    /// </summary>
    private void OnEnable()
    {
        DebugPlayMode.Log("[Debug]GuildChat OnEnable");
        // Each handler added here is removed in OnDisable. A disabled panel therefore gets no chat
        // callbacks, and re-enabling it does not register the handlers twice.
        ChatManager.GetChatManager().OnSubscribedEvent += OnSubscribed;
        ChatManager.GetChatManager().OnGetMessagesEvent += OnGetMessages;
        ChatManager.GetChatManager().OnStatusUpdateEvent += OnStatusUpdate;
        ChatManager.GetChatManager().OnDisconnectedEvent += OnDisconnected;
    }

    private IEnumerator NoAnchorKeyBoardUp()
    {
        //NoAnchorの更新のタイミングを待つため、2フレーム待つ
        yield return null;
        yield return null;

        GuildRoom.GetGUI().NoAnchorKeyBoardUp();
    }

    /// <summary>
    /// オフラインになったイベント登録
    /// </summary>
    private void OnDisable()
    {
        DebugPlayMode.Log("[Debug]GuildChat OnDisable");
        // Mirrors OnEnable. The same delegates must be removed, or ChatManager would keep calling
        // this disabled component.
        ChatManager.GetChatManager().OnSubscribedEvent -= OnSubscribed;
        ChatManager.GetChatManager().OnGetMessagesEvent -= OnGetMessages;
        ChatManager.GetChatManager().OnStatusUpdateEvent -= OnStatusUpdate;
        ChatManager.GetChatManager().OnDisconnectedEvent -= OnDisconnected;
    }

    /// <summary>
    /// 購読結果の受信
    /// </summary>
    /// <param name="channels">チャンネル</param>
    /// <param name="results">結果</param>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        DebugPlayMode.Log("[Debug]GuildChat OnSubscribed");

        // The subscription results are not inspected. One Join event is sent per
        // SetCurrentTimeLineType(Join), because the type returns to None afterwards and a later
        // resubscribe sends nothing.
        if (currentTimeLineType == GuildSettingParam.TimeLineType.Join)
        {
            ChatManager.GetChatManager().SendEventMessage((int)GuildSettingParam.TimeLineType.Join, DApiReceiverData.playerData.playerName);
            currentTimeLineType = GuildSettingParam.TimeLineType.None;
        }
    }

    /// <summary>
    /// チャットメッセージの受信
    /// </summary>
    /// <param name="channelName">受信チャンネル</param>
    /// <param name="senders">送信者</param>
    /// <param name="messages">メッセージ</param>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        DebugPlayMode.Log("[Debug]GuildChat OnGetMessages");

        // Each batch runs in its own coroutine, so a second batch can start while the first is
        // still adding rows.
        StartCoroutine(AddChatMessageListFromPhoton(channelName, senders, messages));
    }

    /// <summary>
    /// ステータスアップデートの受信
    /// </summary>
    /// <param name="user">ユーザー</param>
    /// <param name="status">ステータス</param>
    /// <param name="gotMessage">メッセージ受信</param>
    /// <param name="message">メッセージ</param>
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        DebugPlayMode.Log("[Debug]GuildChat OnStatusUpdate");

        int guildMemberCount = GuildManager.GetGuildMemberCount(GuildManager.guildBaseInfo.members);
        int onlineCount = ChatManager.GetChatManager().GetOnlineCount();
        if (guildMemberCount < onlineCount)
        {
            onlineCount = guildMemberCount;
        }
        if (onlineCount < 1)
        {
            onlineCount = 1;
        }
    }

    /// <summary>
    /// ボタンイベント処理
    /// </summary>
    /// <param name="val"></param>
    private void ButtonMessageReceiver(string val)
    {
        // Button presses are ignored while Dialog reports a busy dialog.
        if (Dialog.BusyDialog()) { return; }

        // val is the pressed button's name. Names with no case do nothing.
        switch (val)
        {
            // メンバーリスト画面表示
            case "InfoBtn":
                SetGuildInfoDialog();
                break;
            // 新着メッセージボタン押下
            case "ScrollDownBtn":
                StartCoroutine(ScrollDown());
                break;
        }
    }

    /// <summary>
    /// タイムライン情報取得(条件付き)
    /// </summary>
    /// <param name="guildId"></param>
    public IEnumerator GetGuildTimeLineCoroutine(int guildId)
    {
        // Cleared before the request. GuildTimeLineReceiver sets it back to true once the timeline
        // is shown or the request fails, so callers can wait on it.
        GuildManager.isWaitGetTimeLine = false;

        if (null == daTimeLineCoroutine)
        {
            // Created on first use and routed to GuildTimeLineReceiver, the same receiver
            // GetGuildTimeLine uses through its own component.
            daTimeLineCoroutine = gameObject.AddComponent<DApiAccess>();
            daTimeLineCoroutine.SetSendMsg(gameObject, "GuildTimeLineReceiver");
        }

        // 新着タイムライン(10件分)を取得
        yield return StartCoroutine(daTimeLineCoroutine.GetGuildTimeLine(guildId, 1, 0, 0));
    }

    /// <summary>
    /// タイムライン情報取得
    /// </summary>
    /// <param name="guildId"></param>
    public void GetGuildTimeLine(int guildId)
    {
        // Sends the same request as GetGuildTimeLineCoroutine, but without waiting and without
        // resetting isWaitGetTimeLine.
        if (null == daTimeLine)
        {
            daTimeLine = gameObject.AddComponent<DApiAccess>();
            daTimeLine.SetSendMsg(gameObject, "GuildTimeLineReceiver");
        }

        // 新着タイムライン(10件分)を取得
        StartCoroutine(daTimeLine.GetGuildTimeLine(guildId, 1, 0, 0));
    }

    /// <summary>
    /// タイムライン情報受信
    /// </summary>
    /// <param name="p"></param>
    private void GuildTimeLineReceiver(DApiAccessResult p)
    {
        string msg = string.Format("GuildTimeLineReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(msg);

        // チャット新着タイムライン(10件)を表示
        if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            // Even when the payload is null, the success path still renders whatever timeline
            // GuildManager already holds.
            if (null != p.apiObjData)
            {
                // Guild情報の表示
                List<GuildTimeLine> guildTimeLines = (List<GuildTimeLine>) p.apiObjData;

                // Guildタイムラインの保存
                GuildManager.SetGuildTimeLine(guildTimeLines);
            }

            // Guildタイムラインの表示
            StartCoroutine(SetGuildTimeLine());
        }
        else
        {
            // タイムライン取得失敗フラグON
            GuildDialog.GetGuildDialog().SetDBError(true);

            // Set on failure too, so anything waiting on the flag is released.
            GuildManager.isWaitGetTimeLine = true;
        }
    }

    /// <summary>
    /// 新しいタイムライン情報取得
    /// </summary>
    /// <param name="guildId"></param>
    private void GetNewerGuildTimeLine(int guildId)
    {
        // Each call adds its own DApiAccess component, routed to NewerGuildTimeLineReceiver. The
        // query passes the highest chat id and event id GuildManager currently holds.
        DApiAccess daNewerTimeLine = gameObject.AddComponent<DApiAccess>();
        daNewerTimeLine.SetSendMsg(gameObject, "NewerGuildTimeLineReceiver");

        // 新着タイムライン(最大30件分)を取得
        StartCoroutine(daNewerTimeLine.GetGuildTimeLine(guildId, 3, GuildManager.GetChatMaxId(), GuildManager.GetEventMaxId()));
    }

    /// <summary>
    /// 新しいタイムライン情報受信
    /// </summary>
    /// <param name="p"></param>
    private void NewerGuildTimeLineReceiver(DApiAccessResult p)
    {
        string msg = string.Format("NewerGuildTimeLineReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(msg);

        // チャット新着タイムライン(10件)を表示
        if ((p.code == DApiAccessResult.EnumResult.RECEV_OK) && (null != p.apiObjData))
        {
            // On any other result, or with null data, nothing is added. Successful entries are
            // appended to the stored timeline and then rendered without the new-message marker.
            List<GuildTimeLine> guildTimeLines = (List<GuildTimeLine>)p.apiObjData;

            GuildManager.AddGuildTimeLine(guildTimeLines);

            // Guildタイムラインの表示
            StartCoroutine(AddGuildTimeLine(guildTimeLines));
        }
    }

    /// <summary>
    /// Guild情報を表示
    /// </summary>
    private IEnumerator SetGuildTimeLine()
    {
        // Entries are added one after another, each waiting for its row and reposition. Passing
        // true lets the first entry newer than the last view time receive the marker. Null entries
        // are skipped.
        if (null != GuildManager.guildTimeLines)
        {
            for (int i = 0; i < GuildManager.guildTimeLines.Count; i++)
            {
                GuildTimeLine timeLine = GuildManager.guildTimeLines[i];

                if (null != timeLine)
                {
                    yield return StartCoroutine(AddChatMessage(timeLine.uid, timeLine.timeLineData, true));
                }
            }
        }

        // Signals completion to whatever started GetGuildTimeLineCoroutine.
        GuildManager.isWaitGetTimeLine = true;
    }

    /// <summary>
    /// Guild情報を表示
    /// </summary>
    private IEnumerator AddGuildTimeLine(List<GuildTimeLine> guildTimeLineList)
    {
        if (null != guildTimeLineList)
        {
            for (int i = 0; i < guildTimeLineList.Count; i++)
            {
                GuildTimeLine timeLine = guildTimeLineList[i];

                if (null != timeLine)
                {
                    yield return StartCoroutine(AddChatMessage(timeLine.uid, timeLine.timeLineData, false));
                }
            }
        }

        // Hides the loading indicator once every new entry is shown.
        NowLoading.SetLoadingDragon(false, true);
    }

    /// <summary>
    /// Guild情報を初期化
    /// </summary>
    public void ClearGuildTimeLine()
    {
        // Empties the stored timeline and destroys every row, marker included. It then clears the
        // marker flag so the next SetGuildTimeLine can add one again.
        GuildManager.SetGuildTimeLine(null);
        NGUITools.DestroyChildren(_chatTable.transform);

        _newMessageAdded = false;
    }

    /// <summary>
    /// チャット送信
    /// </summary>
    public void OnChatSubmit()
    {
        // NGUI markup symbols are stripped first, so input made only of markup counts as empty and
        // is not sent.
        string s = NGUIText.StripSymbols(_chatInputForMobile.value);
        
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        // Rejected text stays in the field. The dialog callback reselects it so the user can edit.
        if (!Util.UserInputErrorcheck(s))
        {
            GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.Exclamation, Localization.Get("UserErrorInputTitle"), Localization.Get("UserErrorInputInfo"), CallbackChatTextError);
            return;
        }

        // Newlines are removed after validation, just before sending.
        s = Util.UserInputDeleteNewLine(s);

        ChatManager.GetChatManager().SendChatMessage(s);
        // The field is cleared and deselected only after a send.
        _chatInputForMobile.value = string.Empty;
        _chatInputForMobile.isSelected = false;
        DebugPlayMode.Log("[Debug]チャット送信:" + s);

    }

    private void CallbackChatTextError()
    {
        _chatInputForMobile.isSelected = true;
    }

    /// <summary>
    /// タイムライン情報一覧Guild情報を表示
    /// </summary>
    private IEnumerator AddChatMessageListFromPhoton(string channelName, string[] senders, object[] messages)
    {
        // senders and messages are parallel arrays read by the same index. A sender that is not an
        // integer makes int.Parse throw.
        for (int i = 0; i < senders.Length; i++)
        {
            int uid = int.Parse(senders[i]);
            // Each message is JSON text mapped to GuildTimeLineData with LitJson.
            GuildTimeLineData timeLineData = LitJson.JsonMapper.ToObject<GuildTimeLineData>(messages[i].ToString());

            // 自分の場合は処理を抜けます
            if (uid == GuildDialog.playerId)
            {
                // プレイヤの入室と退室のメッセージは飛ばす
                // プレイヤがクランから退出のメッセージが来たら、チャットのコネクションを切る
                if (timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.Join)
                {
                    // Own Join and Petition entries are skipped. Any other own entry type, such as
                    // chat, falls through and is shown.
                    continue;
                }
                else if (timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.Withdrawal)
                {
                    // An own Withdrawal disconnects chat and ends the batch, so later messages in
                    // it are dropped. For example, [other's chat, own Withdrawal, other's chat]
                    // shows only the first.
                    ChatManager.GetChatManager().Disconnect();
                    yield break;
                }
                // 参加リクエストは飛ばします
                else if (timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.Petition)
                {
                    continue;
                }
            }
            // プレイヤ以外のデータ
            else
            {
                // 自分がクランに参加していたら
                if (GuildManager.isJoinGuild)
                {
                    // チャットから、プレイヤのキックの通知
                    if ((timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.Kick)
                        && (timeLineData.message == GuildDialog.playerId.ToString()))
                    {
                        // A Kick whose message carries this player's id clears the local guild
                        // state and stops the batch. It also shows the kick dialog, whose OK
                        // closes the guild dialog.
                        GuildManager.SetGuildBaseInfo(null);
                        GuildManager.SetIsJoinGuild(false);
                        GuildRoom.GetGUI().SetKickDialog(Dialog.ICON_TYPE.ClanExclamation, Localization.Get("Sorry"), Localization.Get("GuildKickWordToMain"), CallbackKickDialog);
                        GuildManager.SetOldGuildId(0);
                        DApiReceiverData.playerData.guildData.oldTreasurePoint = 0;
                        GuildManager.InitMessageViewTime();
                        yield break;
                    }
                }
                else
                {
                    // While the player is not in a guild, messages from others are skipped
                    // entirely.
                    continue;
                }
            }

            // Rows are added in arrival order, each finished before the next starts.
            yield return StartCoroutine(AddChatMessage(uid, timeLineData));
        }
        yield return null;
    }

    /// <summary>
    /// Guild情報を表示
    /// </summary>
    private IEnumerator AddChatMessage(int uid, GuildTimeLineData timeLineData, bool newMessageShow = false)
    {
        // Held true until the table has been repositioned, so Update leaves the scroll button
        // alone meanwhile.
        _isMessageAdding = true;

        // There is at most one marker between clears. Only calls with newMessageShow may add it,
        // and only until _newMessageAdded is set.
        if (newMessageShow && !_newMessageAdded)
        {
            // Seconds from the last view time to the entry's time. For example, an entry at
            // 10:00:05 against a view time of 10:00:00 gives 5, so the marker goes in before this
            // entry. Zero or a negative value means the entry was already seen.
            float sa = (float)(timeLineData.actDateTime - GuildManager.GetMessageViewTime()).TotalSeconds;

            if (0 < sa)
            {
                GameObject newMessage = Instantiate(Resources.Load(NEW_MESSAGE_PB_PATH)) as GameObject;
                // The parent is set first, then the local transform is reset so the row starts at
                // the table's origin with unit scale. The table's Reposition then places it.
                newMessage.transform.parent = _chatTable.gameObject.transform;
                newMessage.transform.localPosition = Vector3.zero;
                newMessage.transform.localScale = Vector3.one;
                newMessage.transform.localRotation = Quaternion.identity;

                _newMessageAdded = true;
            }
        }

        // ChatLog entries choose the own or other layout by comparing uid with the player id. Both
        // layouts get the same tap callback.
        if (timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.ChatLog)
        {
            GameObject tmpObj;
            GuildChatMessage.MessageType type;
            if (GuildDialog.playerId == uid)
            {
                tmpObj = Instantiate(Resources.Load("Prefab/Guild/GuildChatMessageOwn")) as GameObject;
                type = GuildChatMessage.MessageType.OWN;
            }
            else
            {
                tmpObj = Instantiate(Resources.Load("Prefab/Guild/GuildChatMessageOther")) as GameObject;
                type = GuildChatMessage.MessageType.OTHER;
            }
            tmpObj.transform.parent = _chatTable.gameObject.transform;
            tmpObj.transform.localPosition = Vector3.zero;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localRotation = Quaternion.identity;

            GuildChatMessage chatMessage = tmpObj.GetComponent<GuildChatMessage>();
            chatMessage.SetUid(uid);
            chatMessage.SetCallbackTap(CallbackChatMessageTap);
            // The role number is turned into a display name before the row is initialized.
            string name = GuildManager.GetRoleName(timeLineData.role);
            chatMessage.Initialize(timeLineData.message, timeLineData.targetName, name, timeLineData.actDateTime, type);
        }
        else if (timeLineData.timeLineType == (int)GuildSettingParam.TimeLineType.Petition)
        {
            GameObject tmpObj = Instantiate(Resources.Load("Prefab/Guild/GuildChatJoinRequest")) as GameObject;
            tmpObj.transform.parent = _chatTable.gameObject.transform;
            tmpObj.transform.localPosition = Vector3.zero;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localRotation = Quaternion.identity;
            GuildChatJoinRequest request = tmpObj.GetComponent<GuildChatJoinRequest>();
            // This GameObject is passed as the root, so the row's accept and reject buttons reach
            // JoinRequestAccept and JoinRequestReject here by SendMessage.
            request.Initialize(gameObject, GuildDialog.guildId, GuildDialog.playerId, uid, timeLineData.targetName, timeLineData.message);
        }
        else
        {
            // Every remaining type uses the event row. GuildChatEvent leaves the text empty for a
            // type it has no case for.
            GameObject tmpObj = Instantiate(Resources.Load("Prefab/Guild/GuildChatEvent")) as GameObject;
            tmpObj.transform.parent = _chatTable.gameObject.transform;
            tmpObj.transform.localPosition = Vector3.zero;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localRotation = Quaternion.identity;
            GuildChatEvent eventObj = tmpObj.GetComponent<GuildChatEvent>();
            eventObj.Initialize(timeLineData.timeLineType, timeLineData.targetName, timeLineData.optionName);
        }

        // Waiting here means the next row is not added until this layout and scroll reset are
        // done.
        yield return StartCoroutine(ChatTableReposition());

        _isMessageAdding = false;
    }

    /// <summary>
    /// メッセージタップ時のイベント
    /// </summary>
    private void CallbackChatMessageTap(int uid)
    {
        // Opens the member detail dialog for the tapped uid in chat view mode, parented to the
        // guild dialog.
        GuildRoom.GetGUI().SetGuildUserInfoDetailDialog(GuildDialog.GetGuildDialog().gameObject,
            uid, GuildDialog.guildId, (int)GuildSettingParam.GuildViewType.Chat, true);
    }

    private void CallbackKickDialog()
    {
        // ギルドダイアログを閉じる
        GuildDialog.GetGuildDialog().Close();
    }

    /// <summary>
    /// 加入リクエスト受諾
    /// </summary>
    /// <param name="requestObj"></param>
    private void JoinRequestAccept(GameObject requestObj)
    {
        // The row and kind are kept in fields because GuildJoinApprovalReceiver reads them when
        // the server answers. A second press before then replaces them.
        _requestObj = requestObj;
        _guildJoinKind = GuildSettingParam.JoinRequestReturnKind.ApprovalOK;
        CallbackGuildJoinApproval(true);
    }
    
    /// <summary>
    /// 加入リクエスト拒否
    /// </summary>
    /// <param name="requestObj"></param>
    private void JoinRequestReject(GameObject requestObj)
    {
        _requestObj = requestObj;
        _guildJoinKind = GuildSettingParam.JoinRequestReturnKind.ApprovalNg;
        CallbackGuildJoinApproval(true);
    }

    /// <summary>
    /// Both callers here pass true. The uid comes from the stored row's GuildChatJoinRequest.
    /// </summary>
    private void CallbackGuildJoinApproval(bool result)
    {
        if (result)
        {
            GuildChatJoinRequest req = _requestObj.GetComponent<GuildChatJoinRequest>();
            StartCoroutine(GuildJoinApproval(req.GetRequestUid(), _guildJoinKind));
        }
    }

    /// <summary>
    /// 参加承認確認メッセージダイアログのボタンが押されたときの処理
    /// </summary>
    /// <param name="requestUid"></param>
    /// <param name="guildJoinKind"></param>
    public IEnumerator GuildJoinApproval(int requestUid, GuildSettingParam.JoinRequestReturnKind guildJoinKind)
    {
        // Loading is shown, and one frame passes before the request. Every branch of
        // GuildJoinApprovalReceiver hides it again.
        NowLoading.SetLoadingDragon(true, true);
        yield return null;

        // Created once and routed to GuildJoinApprovalReceiver.
        if (null == daJoinApproval)
        {
            daJoinApproval = gameObject.AddComponent<DApiAccess>();
            daJoinApproval.SetSendMsg(gameObject, "GuildJoinApprovalReceiver");
        }

        yield return StartCoroutine(daJoinApproval.GuildJoinApproval(GuildDialog.guildId, GuildDialog.playerId, requestUid, guildJoinKind));
    }

    /// <summary>
    /// 参加承認、拒否処理結果受信
    /// </summary>
    /// <param name="p"></param>
    private void GuildJoinApprovalReceiver(DApiAccessResult p)
    {
        string msg = string.Format("GuildJoinApprovalReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(msg);

        if (null != p.apiObjData)
        {
            GuildJoinApproval guildJoinApproval = (GuildJoinApproval)p.apiObjData;

            // 成功
            if (guildJoinApproval.result == 1)
            {
                // ギルド情報を再取得
                GuildDialog.GetGuildDialog().SetIsNoGetTimeLine(true);
                // On result 1, guild info is reloaded with timeline fetching turned off and the
                // row is removed. The other members then get an Approval or Rejection event naming
                // the target and this player.
                GuildDialog.GetGuildDialog().GetGuildInfo();

                Destroy(_requestObj);
                
                // ソケット通信で相手ユーザーに通知
                if (_guildJoinKind == GuildSettingParam.JoinRequestReturnKind.ApprovalOK)
                {
                    // The target name and this player's name arrive as the event's targetName and
                    // optionName, which GuildChatEvent formats into its text.
                    ChatManager.GetChatManager().SendEventMessage((int)GuildSettingParam.TimeLineType.Approval, guildJoinApproval.targetName, DApiReceiverData.playerData.playerName);
                }
                else if (_guildJoinKind == GuildSettingParam.JoinRequestReturnKind.ApprovalNg)
                {
                    ChatManager.GetChatManager().SendEventMessage((int)GuildSettingParam.TimeLineType.Rejection, guildJoinApproval.targetName, DApiReceiverData.playerData.playerName);
                }

                NowLoading.SetLoadingDragon(false, true);
            }
            // 既に加入済み
            else if (guildJoinApproval.result == GUILD_INVITE_RES_OTHER)
            {
                // ギルド情報を再取得
                GuildDialog.GetGuildDialog().SetIsNoGetTimeLine(true);
                // The same refresh and removal as on success, but no chat event. Only an accept
                // shows the alert.
                GuildDialog.GetGuildDialog().GetGuildInfo();

                Destroy(_requestObj);

                if (_guildJoinKind == GuildSettingParam.JoinRequestReturnKind.ApprovalOK)
                {
                    GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanExclamation, Localization.Get("Sorry"), Localization.Get("InviteGuildAlertOther"));
                }

                NowLoading.SetLoadingDragon(false, true);
            }
            else
            {
                // Any other result keeps the row, so the action can be tried again, and shows the
                // accept or reject error text.
                NowLoading.SetLoadingDragon(false, true);
                if (_guildJoinKind == GuildSettingParam.JoinRequestReturnKind.ApprovalOK)
                {
                    GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanConnectError, Localization.Get("Sorry"), Localization.Get("InviteApprovalError"));
                }
                else
                {
                    GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanConnectError, Localization.Get("Sorry"), Localization.Get("InviteRejectionError"));
                }
            }
        }
        // ErrorCode入っているのでここには入らない算段
        else
        {
            // Null data is handled like an unrecognized result.
            NowLoading.SetLoadingDragon(false, true);
            if (_guildJoinKind == GuildSettingParam.JoinRequestReturnKind.ApprovalOK)
            {
                GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanConnectError, Localization.Get("Sorry"), Localization.Get("InviteApprovalError"));
            }
            else
            {
                GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanConnectError, Localization.Get("Sorry"), Localization.Get("InviteRejectionError"));
            }
        }
    }

    /// <summary>
    /// ギルド情報ダイアログを表示する
    /// </summary>
    private void SetGuildInfoDialog()
    {
        // The treasure state is read now and used when the info arrives.
        NowLoading.SetLoadingDragon(true, true);
        _treasureState = GuildManager.GetGuildTreasureSeason();
        if (null == daGuildInfoDialog)
        {
            daGuildInfoDialog = gameObject.AddComponent<DApiAccess>();
            daGuildInfoDialog.SetSendMsg(gameObject, "GetGuildInfoForIdReceiver");
        }

        StartCoroutine(daGuildInfoDialog.GetGuildInfoForId(GuildDialog.guildId));
    }

    /// <summary>
    /// Guild情報受信
    /// </summary>
    /// <param name="p">要求パラメータ</param>
    private void GetGuildInfoForIdReceiver(DApiAccessResult p)
    {
        string msg = string.Format("GetGuildInfoForIdReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(msg);

        if (null != p.apiObjData)
        {
            GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;

            // The dialog opens only when data came back; loading is hidden either way.
            GuildRoom.GetGUI().SetGuildInfoDialog(GuildDialog.GetGuildDialog().gameObject,
                                                    GuildInfoDialog.Parent_Kind.GUILD_INFO,
                                                    GuildManager.isJoinGuild,
                                                    guildBaseInfo,
                                                    _treasureState,
                                                    null,
                                                    null);
        }
        NowLoading.SetLoadingDragon(false, true);
    }

    /// <summary>
    /// Photonのチャットの接続が切れたら
    /// </summary>
    /// <param name="forced"></param>
    private void OnDisconnected(bool forced)
    {
        // Only a non-forced disconnect shows the dialog, and its OK closes the guild room.
        if (!forced)
        {
            GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanConnectError, Localization.Get("GuildPhotonChatTitleDisconnected"), Localization.Get("GuildPhotonChatDisconnected"), CallBackDisconnectedSetOKDialog);
        }
    }

    /// <summary>
    /// ギルド画面を落とす
    /// </summary>
    private void CallBackDisconnectedSetOKDialog()
    {
        GuildRoom.GetGUI().CloseGuildRoom();
    }

    /// <summary>
    /// ChatTableの再整列
    /// </summary>
    private IEnumerator ChatTableReposition()
    {
        // Reposition runs now, and repositionNow asks the table for another pass. One frame later,
        // with the new layout in place, the scroll view position is reset.
        _chatTable.Reposition();

        _chatTable.repositionNow = true;

        yield return null;

        _chatScrollView.ResetPosition();
    }

    public void ChatTableOnlyReposition()
    {
        StartCoroutine(ChatTableOnlyRepositionCoroutine());
    }

    private IEnumerator ChatTableOnlyRepositionCoroutine()
    {
        // Waits one frame before laying out. Unlike ChatTableReposition, it leaves the scroll
        // position as is.
        yield return null;

        _chatTable.Reposition();

        _chatTable.repositionNow = true;
    }

    public void SetCurrentTimeLineType(GuildSettingParam.TimeLineType type)
    {
        // Read by OnSubscribed. Set Join before subscribing to announce this player's entry once.
        currentTimeLineType = type;
    }

    private IEnumerator ScrollDown()
    {
        _chatScrollView.Press(true);
        yield return null;
        _chatScrollView.ResetPosition();
        yield return null;
        _chatScrollView.Press(false);
    }
}
