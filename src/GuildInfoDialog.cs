/*
 * Shows one guild's details in a dialog and runs the join, petition, leave and invite-approval
 * actions that can start from it. Initalize must run first: it stores the parent kind, the guild
 * data, the root object and the notice info that every later handler reads. SetGuildInfo fills the
 * labels and rebuilds the member cards, and SetButtonActive picks the action buttons from
 * membership, role, join type and league points. Each server call adds a DApiAccess component and
 * registers a private receiver by method name. The receivers update GuildManager, refetch through
 * UpdateGuildDispInfo, and pass results to the root object with SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using DinosaurLib;

/// <summary>
/// ギルド情報ダイアログ
/// </summary>
public class GuildInfoDialog : MonoBehaviour
{
    /// <summary>
    /// SetGuildInfo fills these labels from the GuildBaseInfo it is given, and rewrites all of them
    /// on every call.
    /// </summary>
    [SerializeField]
    UILabel _guildNameLabel;
    [SerializeField]
    UILabel _guildDescriptionLabel;
    [SerializeField]
    UILabel _scoreValueLabel;
    [SerializeField]
    UILabel _typeValueLabel;
    [SerializeField]
    UILabel _necTrophyValueLabel;
    [SerializeField]
    UILabel _locationValueLabel;
    [SerializeField]
    UILabel _tagValueLabel;
    [SerializeField]
    UILabel _memberValueLabel;
    [SerializeField]
    UILabel _guildRankLabel;

    /// <summary>
    /// SetGuildInfo destroys and rebuilds the grid's GuildInfoCard children each time it runs, and
    /// RepositionGrid later lays them out and scrolls the view back to its start.
    /// </summary>
    [SerializeField]
    UIScrollView _memberSearchViewScrollView;
    [SerializeField]
    UIGrid _memberSearchViewScrollGrid;
    /// <summary>
    /// Holds the badge sprite, named from the guild's coatArms; _titleMark is shown only when the
    /// stored guild's titleMark is 1 to 3.
    /// </summary>
    [SerializeField]
    UISprite _markIcon;
    [SerializeField]
    UISprite _titleMark;

    /// <summary>
    /// SetButtonActive hides every button first and then turns on only the ones the current
    /// membership state allows.
    /// </summary>
    [SerializeField]
    GameObject _requestBtn;
    [SerializeField]
    GameObject _settingBtn;
    [SerializeField]
    GameObject _joinBtn;
    [SerializeField]
    GameObject _secessionBtn;
    [SerializeField]
    GameObject _inviteJoinBtn;

    /// <summary>
    /// Shows the join-request caption by default; it switches to the pending caption once a
    /// petition exists or has just been sent.
    /// </summary>
    [SerializeField]
    UILabel _requestLabel;


    public const string PREFAB_PATH = "Prefab/Guild/GuildInfoDialog";

    /// <summary>
    /// SendGuildRequest stores the petition text here before the request goes out, because the chat
    /// petition event is only sent later, in OnSubscribed.
    /// </summary>
    string petitionMessage = string.Empty;


    // 親がどこからか
    public enum Parent_Kind
    {
        // ギルド情報 GuildInfoDialog生成
        GUILD_INFO = 0,
        // ギルド検索時ギルド選択 GuildSearchDialog生成
        GUILD_SEARCH,
        // ギルドランキングギルド選択 GuildRankingDialog生成
        GUILD_RANKING,
        // ギルドメッセージから GuildMessageBox生成
        GUILD_MESSAGE_BOX,
        // リーグランキングギルド選択 LeagueRankingManager生成
        LEAGUE_RANKING,
    }

    // パレントの種類
    private Parent_Kind _parentKind;


    // ギルド参加している
    private bool _isJoinGuild;

    // 自ギルド
    private bool _isUserGuild;

    // ユーザーの情報
    private int _playerID;

    // ギルドの情報
    private int _guildID;

    // 名前
    private string _nameGuild;

    // ギルドタイプ
    private int _guildType;

    // 親オブジェクト保持
    private GameObject _rootUsing;

    // 子オブジェクト保持
    private GameObject _subRoot;

    // 通知情報保持
    FriendMessageInfo _info;

    // 情報取得
    GuildBaseInfo _guildBaseInfo;

    // 情報取得した場合の戻り
    public enum GetGuildInfo_Kind
    {
        // 参加している
        JOIN,
        // 申請している
        PETITION,
        // ギルドの編集からきている
        EDIT,
        //ギルドから脱退している
        LEAVE,
        //他のユーザーのギルド情報からきている
        USER_INFO
    }

    /// <summary>
    /// UpdateGuildDispInfo stores the refresh reason here, so that GetGuildInfoReceiver, which runs
    /// after the server replies, knows which follow-up steps to take.
    /// </summary>
    GetGuildInfo_Kind _getGuildInfoKind;

    #region ギルド情報

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initalize(GameObject root, Parent_Kind parentKind, bool isJoinGuild, bool isUserGuild, GuildBaseInfo guildBaseInfo, GameObject subRoot = null, FriendMessageInfo info = null)
    {
        // 親の種類取得 種類によって表示する項目が変わるため
        _parentKind = parentKind;

        // データ初期化
        InitalizeMain(isJoinGuild, isUserGuild, guildBaseInfo);

        // 通知の仕組み
        InitialNotification();

        // Stored after InitalizeMain and InitialNotification, neither of which reads it; the
        // receivers later send UpdateGuildDispInfo or GetGuildInfoNoGetTimeLine to this object.
        _rootUsing = root;

        // Defaults to null; in the shown code only GuildInviteJoinReceiver uses it, sending it
        // DeleteMessage after an invite is accepted.
        _subRoot = subRoot;

        // SetInviteGuild reads friendId, guildId and id from this notice, so the invite path needs
        // it set by Initalize.
        _info = info;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void InitalizeMain(bool isJoinGuild, bool isUserGuild, GuildBaseInfo guildBaseInfo)
    {
        // 参加して入る場合ボタンを切り替えるのにとっておく
        _isJoinGuild = isJoinGuild;

        // SetButtonActive checks this together with _isJoinGuild: the leave and settings buttons
        // appear only when both are true.
        _isUserGuild = isUserGuild;

        // Must be set before SetGuildInfo runs, because SetGuildInfo reads titleMark and
        // lastRanking from this field rather than from its parameter; SetButtonActive and
        // InitialNotification read members and necTrophy from it too.
        _guildBaseInfo = guildBaseInfo;

        // ユーザーのデータ
        _playerID = AccountManager.GetStoragePlayerId();

        // 表示するギルドの情報
        _guildID = guildBaseInfo.id;
        _nameGuild = guildBaseInfo.name;

        //ギルド情報
        SetGuildInfo(guildBaseInfo);

        //ボタンのアクティブ
        SetButtonActive();
    }

    #region 通知

    /// <summary>
    /// 初期化通知
    /// </summary>
    private void InitialNotification()
    {
        // ギルドに参加していなくてランク以下のプレイヤーの場合通知
        if (!_isJoinGuild)
        {
            // ギルドメッセージからきた場合ここ入らない
            if (_parentKind == Parent_Kind.GUILD_MESSAGE_BOX)
            {
                // Opened from a guild message, nothing is announced; SetButtonActive applies the
                // same exit, so no join buttons appear there either.
                return;
            }

            // ユーザーギルドのメンバー数が10以上できない旨を表示
            if (GuildManager.GetGuildMemberCount(_guildBaseInfo.members) >= 10)
            {
                // GetGuildMemberCount of 10 or more counts as full: the full notice appears and
                // the trophy checks below are skipped, so only one notice is ever shown.
                GuildRoom.GetGUI().NotificationAnimation(Localization.Get("GuildNotificationMemberMax"));

                // From here, a missing leagueInfo counts as below necTrophy. The notice depends on
                // _guildType, which SetGuildInfo sets, so it relies on Initalize running
                // InitalizeMain before this method. Join types other than AnyOne and
                // ApplicationRequired get no notice.
                return;

            }

            // 自分のプレイヤーのランクが参加条件以下または条件が切り替わった場合の通知
            if (DApiReceiverData.leagueInfo == null || DApiReceiverData.leagueInfo.playerLeaguePoint < _guildBaseInfo.necTrophy)
            {
                // 参加条件参加条件Noneの場合
                if (_guildType == (int)GuildSettingParam.JoinType.GuildAnyOne)
                {
                    // 条件が切り替わった通知をリクエスト取得時にだすようにする
                    GuildRoom.GetGUI().NotificationAnimation(Localization.Get("GuildNotificationNecTrophyAnyone"));
                }

                // 参加条件必要の場合 
                else if (_guildType == (int)GuildSettingParam.JoinType.GuildApplicationRequired)
                {
                    // ランクに達していない通知
                    GuildRoom.GetGUI().NotificationAnimation(Localization.Get("GuildNotificationNecTrophyRequired"));
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// ギルド情報をリストに設定する
    /// </summary>
    /// <param name="guild">Guild.</param>
    public void SetGuildInfo(GuildBaseInfo guild)
    {
        //ギルドの情報をセット
        _guildNameLabel.text = guild.name.ToString();
        // The description and score labels take the guild's Introduction and guildTotalTrophy as
        // text.
        _guildDescriptionLabel.text = guild.Introduction.ToString();
        _scoreValueLabel.text = guild.guildTotalTrophy.ToString();
        string text_work = null;

        //マーク（エンブレム）セット
        _guildType = guild.type;

        // The format pads coatArms to three digits, so 7 gives Icon_Clan_Clan_Badge007 and 123
        // gives Icon_Clan_Clan_Badge123.
        _markIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", guild.coatArms);

        // メンバー最大数取得してセット
        int userCount = GuildManager.GetGuildMemberCount(guild.members);

        // ギルド寄付数量
        int allTreasure = 0;

        // Clears the cards from any earlier call, since InitalizeMain runs SetGuildInfo again
        // after each refetch and would otherwise stack duplicate cards.
        NGUITools.DestroyChildren(_memberSearchViewScrollGrid.transform);

        // プレイヤーのIDを比較するため インデックスをマイナスに
        int shownCount = 0;
        // Loops over every entry in members, including non-joined ones; userCount, shown as the
        // member total, comes from GetGuildMemberCount and not from this loop.
        for (int i = 0; i < guild.members.Length; i++)
        {
            // If building one member's card throws, the error is logged, userCount becomes 0 (so
            // the member label reads 0/10), and the loop moves on without counting that member in
            // shownCount.
            try
            {
                // Members whose status is not Join, such as pending petitioners, get no card and
                // do not move the rank number forward.
                if (guild.members[i].status != (int)GuildSettingParam.GuildStatus.Join)
                {
                    continue;
                }

                string title = null;

                // リーダー(1)・副リーダー(2)・古参(3)・一般(100)
                if (guild.members[i].role == (int)GuildSettingParam.GuildRole.Leader)
                {
                    title = Localization.Get("GuildLeader");
                }
                else if (guild.members[i].role == (int)GuildSettingParam.GuildRole.SubLeader)
                {
                    title = Localization.Get("GuildSubLeader");
                }
                else if (guild.members[i].role == (int)GuildSettingParam.GuildRole.Presbyterian)
                {
                    title = Localization.Get("GuildPresbyterian");
                }
                else
                {
                    // Any role other than Leader, SubLeader or Presbyterian gets the plain member
                    // caption.
                    title = Localization.Get("GuildMember");
                }

                // Prefab作成
                GameObject obj = NGUITools.AddChild(_memberSearchViewScrollGrid.gameObject, Resources.Load("Prefab/Guild/GuildInfoCard") as GameObject);

                GuildInfoCard card = obj.GetComponent<GuildInfoCard>();
                // Passes i, the position in guild.members, which counts hidden members; the rank
                // shown on the card is shownCount + 1 instead.
                card.Initalize(i, base.gameObject, GuildInfoCard.CardType.Trophy);
                card.setName(guild.members[i].uid.ToString());

                // Ranks run in array order among shown members only: with statuses Join, Petition,
                // Join, the two cards read 1 and 2.
                card.setData(title, (string.Empty + (shownCount + 1)), guild.members[i].trophyPoint.ToString(), guild.members[i].name.ToString()
                    , guild.members[i].playerLv, guild.members[i].uid, guild.members[i].titleMark, guild.members[i].treasurePoint.ToString());

                // The dragon icon is set from the member's dragonMasId and dragonExp.
                card.SetDragonIcon(guild.members[i].dragonMasId, guild.members[i].dragonExp);

                // 寄付総数
                allTreasure = allTreasure + guild.members[i].donation;

                // Reached only after the card is fully set up, so a member whose setup threw does
                // not take up a rank number.
                shownCount = shownCount + 1;
            }
            catch (Exception e)
            {
                // どういうときになる名分からんけどエラーのため取りあえずギルド情報を初期化する
                userCount = 0;

                // Writes the exception text to the debug log under the tag getInforGuild.
                DebugPlayMode.Log("getInforGuild:" + e);
            }
        }

        // Lays the grid out now and again after a short delay in RepositionGrid, so that cards
        // added in this frame are also placed.
        StartCoroutine(RepositionGrid());

        _memberSearchViewScrollGrid.Reposition();

        //ギルドタイプ  加入条件　// リストには表示してるけど
        GuildSettingParam.JoinType guildType1 = (GuildSettingParam.JoinType)guild.type;
        // The status label uses a separate caption for AnyOne and for ApplicationRequired; every
        // other type value falls to the third caption.
        if (guildType1 == GuildSettingParam.JoinType.GuildAnyOne)
        {
            _typeValueLabel.text = Localization.Get("GuildSelectType_1");
        }
        else if (guildType1 == GuildSettingParam.JoinType.GuildApplicationRequired)
        {
            _typeValueLabel.text = Localization.Get("GuildSelectType_2");
        }
        else
        {
            _typeValueLabel.text = Localization.Get("GuildSelectType_3");
        }

        // The required trophy count is shown as a plain number, and the country code is turned
        // into a name by GuildManager.
        _necTrophyValueLabel.text = guild.necTrophy.ToString();
        _locationValueLabel.text = GuildManager.GetCountryNameByCode(guild.localCountryCode.ToString());
        // ギルドのメンバー
        _memberValueLabel.text = userCount.ToString() + "/" + 10;
        //ギルドタグ
        _tagValueLabel.text = guild.guildTag;

        // Hidden first so that a mark from earlier guild data does not stay visible when the
        // current guild has none.
        _titleMark.gameObject.SetActive(false);

        // For titleMark 1 to 3, the rank label moves 48 units right of its current position to
        // make room, and the mark sprite takes the number, so 2 gives Icon_Clan_Clan_TitleClan2.
        if (_guildBaseInfo.titleMark >= 1 && _guildBaseInfo.titleMark <= 3)
        {
            // 現在の位置を取得
            Vector3 pos = _guildRankLabel.transform.localPosition;

            // X軸のみ右にずらす
            _guildRankLabel.transform.localPosition = new Vector3(pos.x + 48, pos.y, pos.z);

            _titleMark.gameObject.SetActive(true);

            // チャンピョンマーク
            _titleMark.spriteName = string.Format("Icon_Clan_Clan_TitleClan{0}", _guildBaseInfo.titleMark);
        }

        // Cleared before the caption and rank are appended with +=, so a lastRanking of 0 or less
        // leaves the label empty.
        _guildRankLabel.text = string.Empty;

        // In Japanese the rank is the number plus a unit caption, so 3 gives the caption, then 3,
        // then the unit; other languages use Util.OrdinalNumber.
        if (_guildBaseInfo.lastRanking > 0)
        {
            // 前回の順位取得
            Util.Language language = Util.GetLanguage();

            // 「前回の順位」
            _guildRankLabel.text += Localization.Get("GuildInfoDialogPreviousCaption");

            // 日本語
            if (language == Util.Language.Japanese)
            {
                _guildRankLabel.text += _guildBaseInfo.lastRanking.ToString() + Localization.Get("GuildRankingUnit");
            }
            else
            {
                _guildRankLabel.text += Util.OrdinalNumber(_guildBaseInfo.lastRanking);
            }
        }
    }

    /// <summary>
    /// ギルドカードを押された時受信
    /// </summary>
    /// <param name="uid"></param>
    private void OnGuildInfoCard(int uid)
    {
        // The Info view kind and the flag are passed as they are to the user detail dialog; their meaning
        // lies with that dialog.
        GuildRoom.GetGUI().SetGuildUserInfoDetailDialog(GuildInfoTreasureDialog.GetGUI().gameObject, uid, this._guildID, (int)GuildSettingParam.GuildViewType.Info, true);
    }



    /// <summary>
    /// Waits 0.1 s so cards created in SetGuildInfo exist, repositions the grid and flags
    /// repositionNow, then waits one more frame before resetting the scroll view so it measures the
    /// settled layout.
    /// </summary>
    IEnumerator RepositionGrid()
    {
        yield return new WaitForSeconds(0.1f);
        _memberSearchViewScrollGrid.Reposition();
        _memberSearchViewScrollGrid.repositionNow = true;

        yield return null;

        _memberSearchViewScrollView.ResetPosition();
    }

    /// <summary>
    /// 表示ボタンのアクティブ切り替え
    /// </summary>
    private void SetButtonActive()
    {
        _joinBtn.SetActive(false);
        _requestBtn.SetActive(false);
        _settingBtn.SetActive(false);
        _secessionBtn.SetActive(false);
        // When joined, buttons show only if this is also the player's own guild: leave always, and
        // settings as well when GetUserRole for the player's ID is Leader or SubLeader. Joined to
        // another guild shows none.
        _inviteJoinBtn.SetActive(false);

        // 参加して入る場合ボタンをすべて非表示
        if (_isJoinGuild)
        {
            // ユーザーギルドだったら 脱退表示
            if (_isUserGuild)
            {
                // 脱退表示
                _secessionBtn.SetActive(true);

                //長たったら設定表示
                if (GuildManager.GetUserRole(_playerID) == (int)GuildSettingParam.GuildRole.Leader || GuildManager.GetUserRole(_playerID) == (int)GuildSettingParam.GuildRole.SubLeader)
                {
                    // ギルド編集 リーダーだけ表示 // ダイアログから呼ぶようにする
                    _settingBtn.SetActive(true);
                }
            }
        }
        else
        {
            {
                // ギルドメッセージからきた場合ここ入らない
                if (_parentKind == Parent_Kind.GUILD_MESSAGE_BOX)
                {
                    // A message-box parent shows no join or request button, which matches
                    // InitialNotification.
                    return;
                }

                // ユーザーギルドのメンバー数が10以上の場合は何も表示しない
                if (GuildManager.GetGuildMemberCount(_guildBaseInfo.members) >= 10)
                {
                    // A guild with 10 or more members gets no join or request button at all.
                    return;

                }

                // 参加条件参加条件Noneの場合
                if (_guildType == (int)GuildSettingParam.JoinType.GuildAnyOne)
                {
                    // 自分のプレイヤーのランクが参加条件を満たしている場合
                    if (DApiReceiverData.leagueInfo != null && DApiReceiverData.leagueInfo.playerLeaguePoint >= _guildBaseInfo.necTrophy)
                    {
                        // 参加表示
                        _joinBtn.SetActive(true);
                    }
                }

                // 参加条件必要の場合 
                else if (_guildType == (int)GuildSettingParam.JoinType.GuildApplicationRequired)
                {
                    // 自分のプレイヤーのランクが参加条件を満たしている場合
                    if (DApiReceiverData.leagueInfo != null && DApiReceiverData.leagueInfo.playerLeaguePoint >= _guildBaseInfo.necTrophy)
                    {
                        // The request button appears only for ApplicationRequired guilds when the
                        // player has leagueInfo and playerLeaguePoint is at least necTrophy;
                        // AnyOne guilds show the join button under the same test.
                        _requestBtn.SetActive(true);
                        _requestLabel.text = Localization.Get("GuildJoinRequest");


                        // If GuildManager reports a petition to this guild and the player's status
                        // is Petition, the button keeps showing but gets the pending caption and
                        // cannot be tapped.
                        if (GuildManager.IsPetitionGuild(_guildID) && GuildManager.GetUserStatus(_playerID) == (int)GuildSettingParam.GuildStatus.Petition)
                        {
                            ChangeNameAndEnalbleRequestButton(Localization.Get("TitleGuildJoinGuildMessageReceiveButton_2"), false);
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Changes the request button's caption and turns its Collider on or off; with the collider off
    /// the button stays visible but takes no taps.
    /// </summary>
    private void ChangeNameAndEnalbleRequestButton(string nameButon, bool choosean)
    {
        _requestLabel.text = nameButon;
        _requestBtn.GetComponent<Collider>().enabled = choosean;
    }

    /// <summary>
    /// ボタンからのメッセージを受け取るレシーバ
    /// </summary>
    /// <param name="val"></param>
    public void ButtonMessageReceiver(string val)
    {
        // While Dialog.BusyDialog reports a dialog in progress, every button message is ignored.
        if (Dialog.BusyDialog())
            return;

        // Each val must match the message string its button sends; any other string does nothing.
        switch (val)
        {
            // 戻る
            case "Close":
                // Close shuts the enclosing GuildInfoTreasureDialog rather than this component
                // alone.
                GuildInfoTreasureDialog.GetGUI().Close();
                break;
            // 参加
            case "JoinBtn":
                GuildJoin();
                break;
            // 申請
            case "RequestBtn":
                GuildRequest();
                break;
            // 脱退
            case "SecessionBtn":
                GuildSecession();
                break;
            // ギルド編集
            case "SettingBtn":
                GuildSetting();
                break;
            // 通知参加
            case "InviteJoinBtn":
                SetInviteGuild();
                break;
        }
    }

    #region ボタンの情報
    #region 参加ボタン情報を取得して再度ギルド詳細を表示
    /// <summary>
    /// ギルド参加
    /// </summary>
    private void GuildJoin()
    {
        // 確認開始
        CallBackGuildJoin(true);
    }

    /// <summary>
    /// GuildJoin always passes true, so the join request is sent straight away with no confirmation
    /// step.
    /// </summary>
    private void CallBackGuildJoin(bool result)
    {
        if (result)
        {
            // 参加リクエスト送信
            SendGuildJoin();
        }
    }

    /// <summary>
    /// 参加のリクエストをサーバーへ送信
    /// </summary>
    public void SendGuildJoin()
    {
        // 処理開始 処理中はクリックしなくするようにする
        NowLoading.SetLoadingDragon(true, true);

        // Each request adds a new DApiAccess component and registers the receiver by method name,
        // so renaming GuildJoinReceiver would silently break the reply.
        DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
        dapiAccess.SetSendMsg(gameObject, "GuildJoinReceiver");
        // A null message makes this a direct join; SendGuildRequest uses the same call with the
        // petition text.
        StartCoroutine(dapiAccess.getGuildJoinRequest(_playerID, _guildID, null));
    }

    /// <summary>
    /// 参加のリクエストをサーバーから受け取り
    /// </summary>
    private void GuildJoinReceiver(DApiAccessResult p)
    {
        string str = string.Format("GuildJoinRequestReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);
        // The reply data is cast to GuildJoinRequest before use; datas holds a
        // JoinRequestReturnKind value.
        GuildJoinRequest guildJoinData = (GuildJoinRequest)p.apiObjData;

        // Only the NG, unknown and null branches turn the loading indicator off here; Wait and OK
        // leave it on while UpdateGuildDispInfo refetches.
        if (guildJoinData != null)
        {
            // 申請型の参加の場合
            if (guildJoinData.datas == (int)GuildSettingParam.JoinRequestReturnKind.ApprovalWait)
            {
                // 申請型の参加の場合お知らせが来たが申請あとはプレイヤーが承認して参加する必要がある
                UpdateGuildDispInfo(GetGuildInfo_Kind.PETITION);
            }
            else if (guildJoinData.datas == (int)GuildSettingParam.JoinRequestReturnKind.ApprovalOK)
            {
                // 参加
                AppsFlyerManager.TrackEvent("clan_join", "1", 1);
                // A successful join is reported to AppsFlyer, Firebase and Tapjoy before the
                // refresh starts.
                FirebaseManager.LogEvent("clan_join");
                TapjoyUnity.Tapjoy.TrackEvent("Clan", "ClanJoin", "Join Clan", null, 0L);
                UpdateGuildDispInfo(GetGuildInfo_Kind.JOIN);
            }
            else if (guildJoinData.datas == (int)GuildSettingParam.JoinRequestReturnKind.ApprovalNg)
            {
                // ApprovalNg shows the not-accepted alert with its own title.
                NowLoading.SetLoadingDragon(false, true);

                // 通知済　承認したあとみたい
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteGuildMemberNot"), Localization.Get("InviteGuildMemberNotTitle"), Dialog.ICON_TYPE.ClanDefault);
            }
            else
            {
                // Any datas value not handled above shows a general error alert.
                NowLoading.SetLoadingDragon(false, true);

                // エラー
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("TitleGuildJoinGuildMessageReceive_4"), null, Dialog.ICON_TYPE.ClanDefault);
            }
        }
        else
        {
            // A reply with no data shows the approval error alert.
            NowLoading.SetLoadingDragon(false, true);

            // データありにならんみたい
            GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApprovalError"), null, Dialog.ICON_TYPE.ClanDefault);
        }
    }
    #endregion


    #region 申請ボタン情報を取得して再度ギルド詳細を表示
    /// <summary>
    /// ギルド申請
    /// </summary>
    private void GuildRequest()
    {
        // 確認開始
        CallBackGuildRequest(true, "GuildRequest");
    }

    /// <summary>
    /// GuildRequest always passes true and the literal GuildRequest, so that text becomes
    /// petitionMessage.
    /// </summary>
    private void CallBackGuildRequest(bool result, string message)
    {
        if (result)
        {
            // Logs the petition text for debugging before sending.
            DebugPlayMode.Log("[Test]" + "CallBackGuildRequest:" + message);
            // 参加リクエスト送信
            SendGuildRequest(message);
        }
    }

    /// <summary>
    /// 参加リクエストをサーバーへ送信
    /// </summary>
    public void SendGuildRequest(string message)
    {
        // 処理開始 処理中はクリックしなくするようにする
        NowLoading.SetLoadingDragon(true, true);

        DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
        dapiAccess.SetSendMsg(gameObject, "GuildRequestReceiver");
        // Must be stored before the request, because OnSubscribed sends this text after the chat
        // connects.
        petitionMessage = message;
        StartCoroutine(dapiAccess.getGuildJoinRequest(_playerID, _guildID, message));
    }

    /// <summary>
    /// 参加リクエストをサーバーから受け取り
    /// </summary>
    private void GuildRequestReceiver(DApiAccessResult p)
    {
        string str = string.Format("GuildJoinRequestReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);
        // Handled like GuildJoinReceiver, except that an OK reply here triggers no analytics
        // events.
        GuildJoinRequest guildJoinData = (GuildJoinRequest)p.apiObjData;

        if (guildJoinData != null)
        {
            // 申請した
            if (guildJoinData.datas == (int)GuildSettingParam.JoinRequestReturnKind.ApprovalWait)
            {
                // ApprovalWait leads to the PETITION refresh, which later calls InitChat to post
                // the petition event.
                UpdateGuildDispInfo(GetGuildInfo_Kind.PETITION);
            }
            else if (guildJoinData.datas == (int)GuildSettingParam.JoinRequestReturnKind.ApprovalOK)
            {
                UpdateGuildDispInfo(GetGuildInfo_Kind.JOIN);
            }
            else if (guildJoinData.datas == (int)GuildSettingParam.JoinRequestReturnKind.ApprovalNg)
            {
                // ApprovalNg turns loading off and shows the not-accepted alert.
                NowLoading.SetLoadingDragon(false, true);

                // 通知済　承認したあとみたい
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteGuildMemberNot"), Localization.Get("InviteGuildMemberNotTitle"), Dialog.ICON_TYPE.ClanDefault);
            }
            else
            {
                // Unknown datas values turn loading off and show the general error alert.
                NowLoading.SetLoadingDragon(false, true);
                // エラー
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("TitleGuildJoinGuildMessageReceive_4"), null, Dialog.ICON_TYPE.ClanDefault);
            }
        }
        else
        {
            // Missing data turns loading off and shows the approval error alert.
            NowLoading.SetLoadingDragon(false, true);
            // データありにならんみたい
            GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApprovalError"), null, Dialog.ICON_TYPE.ClanDefault);
        }
    }
    #endregion









    #region 脱退ボタン情報を取得して再度ギルド詳細を表示
    /// <summary>
    /// ギルド脱退
    /// </summary>
    private void GuildSecession()
    {
        // The leave request is sent only after the player confirms; CallBackGuildSecession
        // receives the yes or no result.
        GuildRoom.GetGUI().SetYesNoDialog(Dialog.ICON_TYPE.ClanExclamation, Localization.Get("TitleGuildLeaveGuildMessageReceive_1"), Localization.Get("MessageGuildLeaveGuildMessageSend"), CallBackGuildSecession);
    }

    private void CallBackGuildSecession(bool result)
    {
        // Only a yes result sends the leave request.
        if (result)
        {
            // 脱退リクエスト送信
            SendGuildLeaveRequest();
        }
    }

    public void SendGuildLeaveRequest()
    {
        // 処理開始 処理中はクリックしなくするようにする
        NowLoading.SetLoadingDragon(true, true);

        // Registers SendGuildLeaveRequestReceiver by name and sends the player and guild IDs.
        DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
        dapiAccess.SetSendMsg(gameObject, "SendGuildLeaveRequestReceiver");
        StartCoroutine(dapiAccess.getGuildLeaveRequest(_playerID, _guildID));
    }

    private void SendGuildLeaveRequestReceiver(DApiAccessResult p)
    {
        string str = string.Format("SendGuildLeaveRequestReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);

        // The reply data is cast to GuildLeaveRequest; datas holds a LeaveRequestReturnKind value.
        GuildLeaveRequest guildLeaveData = (GuildLeaveRequest)p.apiObjData;

        if (guildLeaveData != null)
        {
            // Only ApprovalOK counts as a successful leave; any other code keeps the
            // player marked as joined.
            if (guildLeaveData.datas == (int)GuildSettingParam.LeaveRequestReturnKind.ApprovalOK)
            {
                // 脱退
                GuildManager.SetGuildBaseInfo(null);
                // On success, the stored guild, the join flag, the old guild ID and
                // oldTreasurePoint are all reset, and the message view time starts again.
                GuildManager.SetIsJoinGuild(false);
                GuildManager.SetOldGuildId(0);
                DApiReceiverData.playerData.guildData.oldTreasurePoint = 0;

                // メッセージ表示時間取得タイミングをリセットする
                GuildManager.InitMessageViewTime();

                // Posts a Withdrawal timeline event with the player's name and two empty strings.
                ChatManager.GetChatManager().SendEventMessage(
                    (int)GuildSettingParam.TimeLineType.Withdrawal,
                    DApiReceiverData.playerData.playerName,
                    string.Empty,
                    string.Empty);
            }
            else
            {
                GuildManager.SetIsJoinGuild(true);
            }
        }
        else
        {
            // With no reply data, the player stays marked as joined and an OK dialog shows the
            // error.
            GuildManager.SetIsJoinGuild(true);
            GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault, Localization.Get("TitleGuildJoinGuildMessageReceive_4"), Localization.Get("MessageGuildJoinGuildReceive"), null);
        }

        // Runs for every outcome, success or not, fetching this guild by ID so the dialog reopens
        // as an outsider's view before it closes.
        UpdateGuildDispInfo(GetGuildInfo_Kind.LEAVE);
    }

    #endregion

    #region ギルド編集ボタン情報を取得して再度ギルド詳細を表示
    /// <summary>
    /// ギルド設定
    /// </summary>
    private void GuildSetting()
    {
        // Passes this object to the edit dialog; UpdateGuildDispInfo with EDIT is the refresh this
        // class provides for that case.
        GuildRoom.GetGUI().SetGuildEditDialog(gameObject);
    }
    #endregion
    #endregion

    #region ギルド情報取得
    /// <summary>
    /// ギルド情報更新
    /// </summary>
    /// <param name="getGuildInfoKind"></param>
    public void UpdateGuildDispInfo(GetGuildInfo_Kind getGuildInfoKind)
    {
        // ギルドの情報更新
        _getGuildInfoKind = getGuildInfoKind;

        // サーバーからの情報取得
        // 参加・申請・編集
        if (getGuildInfoKind == GetGuildInfo_Kind.JOIN || getGuildInfoKind == GetGuildInfo_Kind.PETITION || getGuildInfoKind == GetGuildInfo_Kind.EDIT || getGuildInfoKind == GetGuildInfo_Kind.USER_INFO)
        {
            // JOIN, PETITION, EDIT and USER_INFO fetch the player's own guild by player ID, and
            // the reply goes to GetGuildInfoReceiver.
            DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
            dapiAccess.SetSendMsg(gameObject, "GetGuildInfoReceiver");
            StartCoroutine(dapiAccess.GetGuildInfo(_playerID));
        }
        // 脱退はギルドIDから取得
        else if (getGuildInfoKind == GetGuildInfo_Kind.LEAVE)
        {
            // After leaving, the player has no guild to fetch by player ID, so the guild is
            // fetched by _guildID instead.
            DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
            dapiAccess.SetSendMsg(gameObject, "GetGuildInfoForIdReceiver");
            StartCoroutine(dapiAccess.GetGuildInfoForId(_guildID));
        }
    }

    private void GetGuildInfoReceiver(DApiAccessResult p)
    {
        string str = string.Format("GetGuildInfoReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);

        // When data comes back, it is stored in GuildManager and in the treasure dialog before any
        // checks.
        if (p.apiObjData != null)
        {
            // ユーザー情報
            GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;

            // ギルド情報
            GuildManager.SetGuildBaseInfo(guildBaseInfo);

            // 宝箱ページの表示更新のためギルド情報設定
            GuildInfoTreasureDialog.GetGUI().SetGuildBaseInfo(guildBaseInfo);

            // 条件に達してるのに未参加状態の場合参加リクエスト送信
            if (_getGuildInfoKind == GetGuildInfo_Kind.JOIN)
            {
                // Only after a join does GuildManager.CheckGoalJoin run.
                GuildManager.CheckGoalJoin();
            }

            // _guildID switches to the guild the server returned.
            _guildID = guildBaseInfo.id;
            // An ID of 0 or less, or a player status other than Join, marks the player as not
            // joined and leaves the displayed info as it was.
            if (guildBaseInfo.id <= 0 || !GuildManager.IsStatusJoin(_playerID))
            {
                // 参加していない
                GuildManager.SetIsJoinGuild(false);
            }
            else
            {
                // ギルド参加中
                GuildManager.SetIsJoinGuild(true);

                // Rebuilds labels, cards and buttons as the player's own joined guild.
                InitalizeMain(true, true, guildBaseInfo);

                // LEAGUE_RANKING parents are left out, so nothing is forwarded to the root object
                // for them.
                if (_parentKind == Parent_Kind.GUILD_INFO || _parentKind == Parent_Kind.GUILD_SEARCH || _parentKind == Parent_Kind.GUILD_RANKING
                    || _parentKind == Parent_Kind.GUILD_MESSAGE_BOX)
                {
                    // JOIN maps to JOIN and records the old guild ID, EDIT maps to EDIT, USER_INFO
                    // refreshes the chest page instead, and PETITION forwards nothing.
                    GuildDialog.UpdateGuildInfo_Kind updateGuildInfo_Kind = GuildDialog.UpdateGuildInfo_Kind.NONE;

                    if (_getGuildInfoKind == GetGuildInfo_Kind.JOIN)
                    {
                        updateGuildInfo_Kind = GuildDialog.UpdateGuildInfo_Kind.JOIN;
                        GuildManager.SetOldGuildId(guildBaseInfo.id);
                    }
                    else if (_getGuildInfoKind == GetGuildInfo_Kind.EDIT)
                    {
                        updateGuildInfo_Kind = GuildDialog.UpdateGuildInfo_Kind.EDIT;
                    }
                    else if (_getGuildInfoKind == GetGuildInfo_Kind.USER_INFO)
                    {
                        // 宝箱ページの情報を更新する
                        GuildInfoTreasureDialog.GetGUI().UpdateGuildDispForChest(_getGuildInfoKind, guildBaseInfo);
                    }

                    // GuildDialogに帰して表示する
                    if (updateGuildInfo_Kind != GuildDialog.UpdateGuildInfo_Kind.NONE)
                    {
                        // The root object receives the mapped kind through SendMessage.
                        _rootUsing.SendMessage("UpdateGuildDispInfo", updateGuildInfo_Kind);
                    }
                    //他のプレイヤーのギルドダイアログを表示
                    else if (_getGuildInfoKind == GetGuildInfo_Kind.USER_INFO)
                    {
                        // USER_INFO asks the root object to refresh without fetching the timeline.
                        _rootUsing.SendMessage("GetGuildInfoNoGetTimeLine");
                    }

                }
            }
        }
        else
        {
            // ユーザーデータなしにすればいいのか
            GuildManager.SetGuildBaseInfo(null);
            // With no data, the stored guild is cleared and the player is marked as not joined.
            GuildManager.SetIsJoinGuild(false);
        }

        // Runs whether or not data came back: JOIN closes the treasure dialog, PETITION starts the
        // chat flow, EDIT turns loading off, and LEAVE and USER_INFO do nothing here.
        if (_getGuildInfoKind == GetGuildInfo_Kind.JOIN)
        {
            GuildInfoTreasureDialog.GetGUI().Close();
        }
        else if (_getGuildInfoKind == GetGuildInfo_Kind.PETITION)
        {
            InitChat();
        }
        else if (_getGuildInfoKind == GetGuildInfo_Kind.EDIT)
        {
            // 処理終了
            NowLoading.SetLoadingDragon(false, true);
        }
    }

    /// <summary>
    /// IDを渡して情報を取得したら(脱退) ギルド詳細閉じる
    /// </summary>
    /// <param name="p">The p.</param>
    private void GetGuildInfoForIdReceiver(DApiAccessResult p)
    {
        // Logs the result code and message of the fetch by ID.
        string str = string.Format("GetGuildInfoForIdReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);

        if (p.apiObjData != null)
        {
            // ギルド情報
            GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;

            // Rebuilds the dialog with both flags false, so the buttons reflect a non-member's
            // view of the guild just left.
            InitalizeMain(false, false, guildBaseInfo);

            if (_parentKind == Parent_Kind.GUILD_INFO || _parentKind == Parent_Kind.GUILD_SEARCH || _parentKind == Parent_Kind.GUILD_RANKING
                || _parentKind == Parent_Kind.GUILD_MESSAGE_BOX)
            {
                GuildDialog.UpdateGuildInfo_Kind updateGuildInfo_Kind = GuildDialog.UpdateGuildInfo_Kind.LEAVE;
                // For the same parent kinds as GetGuildInfoReceiver, the root object is told about
                // the leave.
                _rootUsing.SendMessage("UpdateGuildDispInfo", updateGuildInfo_Kind);
            }
        }

        // 処理終了
        NowLoading.SetLoadingDragon(false, true);

        // ギルド詳細を閉じる リロードしているから戻らないと
        GuildInfoTreasureDialog.GetGUI().Close();
    }


    #endregion
    #endregion

    #region 通知

    /// <summary>
    /// 招待参加ボタン押されたときの処理
    /// </summary>
    public void SetInviteGuild()
    {
        // 処理開始 処理中はクリックしなくするようにする
        NowLoading.SetLoadingDragon(true, true);

        DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
        dapiAccess.SetSendMsg(gameObject, "SetInviteGuildReceiver");

        // Sends the approval status for the invite named by _info.
        int status = (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_APPROVAL;

        // Uses the notice's friendId, guildId and id, so _info must have been passed to Initalize.
        StartCoroutine(dapiAccess.SetInviteGuild(_playerID, _info.friendId, _info.guildId, status, _info.id));
    }

    private void SetInviteGuildReceiver(DApiAccessResult p)
    {
        string str = string.Format("SetInviteGuildReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);

        // The cast happens before the code check, and datas is read only when the code is
        // RECEV_OK.
        GuildInviteApprovalRequest joinApprovalData = (GuildInviteApprovalRequest)p.apiObjData;

        // An OK result keeps loading on and goes to GuildInviteJoin; MaxMember, Other and unknown
        // values each turn loading off and show their own alert.
        if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            // 正常終了
            if (joinApprovalData.datas == (int)GuildSettingParam.InviteRequestReturnKind.OK)
            {
                // ギルド参加 ギルド詳細は各ギルド押した時に更新されるから
                GuildInviteJoin();
            }
            // 最大人数を超えている
            else if (joinApprovalData.datas == (int)GuildSettingParam.InviteRequestReturnKind.MaxMember)
            {
                // 処理終了
                NowLoading.SetLoadingDragon(false, true);

                // 通知済　承認したあとみたい
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteGuildAlertMaxMember"), Localization.Get("InviteGuildAlertMaxMemberTitle"), Dialog.ICON_TYPE.ClanDefault);
            }
            // ユーザーが既にギルドに入っている
            else if (joinApprovalData.datas == (int)GuildSettingParam.InviteRequestReturnKind.Other)
            {
                // 処理終了
                NowLoading.SetLoadingDragon(false, true);

                // 通知済　承認したあとみたい
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteGuildAlertYouOther"), Localization.Get("InviteGuildAlertYouOtherTitle"), Dialog.ICON_TYPE.ClanDefault);
            }
            else
            {
                // 処理終了
                NowLoading.SetLoadingDragon(false, true);

                // 通知済　承認したあとみたい
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApprovalError"), null, Dialog.ICON_TYPE.ClanConnectError);
            }
        }
        else
        {
            // 処理終了
            NowLoading.SetLoadingDragon(false, true);

            // 通知済　承認したあとみたい
            GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApprovalError"), null, Dialog.ICON_TYPE.ClanConnectError);
        }
    }

    /// <summary>
    /// ギルド情報を取得する
    /// </summary>
    public void GuildInviteJoin()
    {
        // Fetches the player's guild by player ID to confirm the invite join took effect.
        DApiAccess dapiAccess = gameObject.AddComponent<DApiAccess>();
        dapiAccess.SetSendMsg(gameObject, "GuildInviteJoinReceiver");
        StartCoroutine(dapiAccess.GetGuildInfo(_playerID));
    }

    private void GuildInviteJoinReceiver(DApiAccessResult p)
    {
        string str = string.Format("GuildInviteJoinReceiver code:{0} p:{1}", p.code, p.msg);

        DebugPlayMode.Log(str);

        // On data, the guild is stored and CheckGoalJoin runs before the join status is checked.
        if (p.apiObjData != null)
        {
            // ユーザー情報
            GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;

            // ギルド情報
            GuildManager.SetGuildBaseInfo(guildBaseInfo);

            // 条件に達してるのに未参加状態の場合参加リクエスト送信
            GuildManager.CheckGoalJoin();

            // An ID of 0 or less, or a status other than Join, counts as not joined; otherwise the
            // old guild ID is set and the root object gets a JOIN update.
            if (guildBaseInfo.id <= 0 || !GuildManager.IsStatusJoin(_playerID))
            {
                // 参加していない
                GuildManager.SetIsJoinGuild(false);
            }
            else
            {
                // ギルド参加中
                GuildManager.SetIsJoinGuild(true);

                // ギルド参加してから初回の状態
                GuildManager.SetOldGuildId(guildBaseInfo.id);

                // GuildDialogの更新
                _rootUsing.SendMessage("UpdateGuildDispInfo", GuildDialog.UpdateGuildInfo_Kind.JOIN);
            }
        }
        else
        {
            // ユーザーデータなしにすればいいのか
            GuildManager.SetGuildBaseInfo(null);
            // With no data, the stored guild is cleared and the player is marked as not joined.
            GuildManager.SetIsJoinGuild(false);
        }

        // 処理終了
        NowLoading.SetLoadingDragon(false, true);

        // The approval alert, the DeleteMessage call on _subRoot and the close all run whatever
        // the fetch returned.
        GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApproval"), null, Dialog.ICON_TYPE.ClanDefault);

        // 通知を削除する
        _subRoot.SendMessage("DeleteMessage");

        // 完了したらギルド詳細閉じる
        GuildInfoTreasureDialog.GetGUI().Close();
    }

    /// <summary>
    /// メンバーからギルドのキャラ取る
    /// </summary>
    public bool CheckPlayerJoinGuildByChoosean()
    {
        // Matches only on uid, whatever the status, so a pending petitioner in members also counts
        // as found.
        foreach (GuildMemberInfo guildMemberItem in _guildBaseInfo.members)
        {
            if (_playerID == guildMemberItem.uid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handlers are added before Connect so the subscription callback is not missed; the guild ID
    /// selects the chat channel.
    /// </summary>
    private void InitChat()
    {
        ChatManager.GetChatManager().OnSubscribedEvent += this.OnSubscribed;
        ChatManager.GetChatManager().OnGetMessagesEvent += this.OnGetMessages;
        ChatManager.GetChatManager().DebugReturnEvent += this.DebugReturn;

        ChatManager.GetChatManager().Connect(_guildID);
    }

    /// <summary>
    /// After subscribing, posts a Petition timeline event with the stored petitionMessage, turns
    /// loading off, locks the request button with the pending caption, and shows the petition-sent
    /// alert.
    /// </summary>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        DebugPlayMode.Log("[Debug]GuildInfoDialog OnSubscribed");

        ChatManager.GetChatManager().SendEventMessage(
            (int)GuildSettingParam.TimeLineType.Petition,
            DApiReceiverData.playerData.playerName,
            string.Empty,
            petitionMessage);

        NowLoading.SetLoadingDragon(false, true);

        ChangeNameAndEnalbleRequestButton(Localization.Get("TitleGuildJoinGuildMessageReceiveButton_2"), false);

        /*ボタンの表示を変える*/
        GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("TitleGuildJoinGuildMessageReceive_2"), Localization.Get("TitleGuildJoinGuildTitleMessageReceive_2"), Dialog.ICON_TYPE.ClanDefault);
    }

    /// <summary>
    /// Sender names are parsed as numeric player IDs; when the player's own message comes back, all
    /// three handlers are removed and the chat disconnects.
    /// </summary>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        DebugPlayMode.Log("[Debug]GuildInfoDialog OnGetMessages");

        for (int msgIndex = 0; msgIndex < senders.Length; msgIndex++)
        {
            int sender = int.Parse(senders[msgIndex]);

            if (sender == _playerID)
            {
                ChatManager.GetChatManager().OnSubscribedEvent -= this.OnSubscribed;
                ChatManager.GetChatManager().OnGetMessagesEvent -= this.OnGetMessages;
                ChatManager.GetChatManager().DebugReturnEvent -= this.DebugReturn;

                ChatManager.GetChatManager().Disconnect();

                return;
            }
        }
    }

    /// <summary>
    /// Reacts only to ERROR level: it removes the three handlers and turns loading off so the
    /// dialog is not stuck waiting, without calling Disconnect.
    /// </summary>
    public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
    {
        if (level == ExitGames.Client.Photon.DebugLevel.ERROR)
        {
            DebugPlayMode.Log("[Debug]GuildInfoDialog DebugReturn ERROR");
            ChatManager.GetChatManager().OnSubscribedEvent -= this.OnSubscribed;
            ChatManager.GetChatManager().OnGetMessagesEvent -= this.OnGetMessages;
            ChatManager.GetChatManager().DebugReturnEvent -= this.DebugReturn;

            NowLoading.SetLoadingDragon(false, true);
        }
    }

    #endregion
}
