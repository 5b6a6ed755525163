/*
 * Shows one guild invitation row and handles the player's answer to it. Initialize fills the
 * labels, shows NEW if the message id is not yet recorded as checked, then records it. Approve and
 * reject both go through SetInviteGuild, and _paramStatus tells SetInviteGuildReceiver which
 * action the reply belongs to. A successful approval then fetches the player's guild in GuildJoin,
 * updates GuildManager, alerts, deletes the row and closes the root. The info button fetches the
 * inviting guild and passes it to the root. The loading indicator is turned on before each request
 * and turned off on every reply path.
 */
using UnityEngine;
using DinosaurLib;
using System.Linq;

/// <summary>
/// ギルド招待承認
/// </summary>
public class GuildInviteApproval : MonoBehaviour
{
    public const string PB_PATH = @"Prefab/Guild/GuildInviteApproval";

    private GameObject _root;
    private int _index;
    private int _uid;
    private FriendMessageInfo _info;

    [SerializeField]
    private UILabel _infoLabel; //情報ラベル
    [SerializeField]
    private UILabel _fromNameLabel; //招待者
    [SerializeField]
    private UILabel _clanName; //クラン名
    [SerializeField]
    private UILabel _timeLabel; //時間
    [SerializeField]
    private UISprite _cranIcon; //クランアイコン
    [SerializeField]
    private UISprite _newIcon; //NEW

    private int _paramStatus;

    private bool _delFlg;

    /// <summary>
    /// Frame count between refreshes of the elapsed-time label.
    /// </summary>
    private const int UpdateTiming = 30; 
    private int updateCounter = 0;
    private GuildSettingParam.GuildTreasureState _treasureState; //宝箱情報

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="root"></param>
    /// <param name="info"></param>
    public void Initalize(GameObject root, int index, int uid, FriendMessageInfo info)
    {
        _root = root;
        _index = index;
        _uid = uid;
        _info = info;

        _infoLabel.text = Localization.Get("InviteApprovalInfo");
        // The d3 format pads the badge number to three digits, so coatArms 7 gives
        // "Icon_Clan_Clan_Badge007".
        _cranIcon.spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}", info.coatArms);
        _fromNameLabel.text = string.Format(Localization.Get("InviteApprovalFrom"), info.friendName);
        _clanName.text = info.guildName;

        // The NEW check must come before ToMessageChecked. In the reverse order the id would
        // already be recorded and NEW would never show.
        _newIcon.gameObject.SetActive(IsNewMessage(info));
        ToMessageChecked(info);
        UpdateActTime();
    }

    private void Update()
    {
        // The counter starts at 0 and is incremented after the check. The first refresh happens on
        // the 31st Update call and then every 30 calls after that.
        if (this.updateCounter >= GuildInviteApproval.UpdateTiming)
        {
            UpdateActTime();
            this.updateCounter = 0;
        }
        this.updateCounter++;
    }

    /// <summary>
    /// 経過時間更新
    /// </summary>
    private void UpdateActTime()
    {
        // Elapsed seconds from the petition time to the time returned by DinoDateTime.
        float time = (float)(DinoDateTime.GetDinosaurPstTime(false) - _info.petitionDateTime).TotalSeconds;
        int[] timeAry = Util.DivideTime(time);
        string timeStr = string.Empty;
        // The highest non-zero element picks the format. Element 3 feeds the Day format with
        // element 2, element 2 feeds Hour with element 1, and element 1 alone feeds Min. For
        // example, {_, 15, 2, 0} shows the Hour text with 2 and 15.
        if (timeAry[3] > 0)
        {
            timeStr = string.Format(Localization.Get("GuildRemainTimeFormatDay"), timeAry[3], timeAry[2]);
        }
        else if (timeAry[2] > 0)
        {
            timeStr = string.Format(Localization.Get("GuildRemainTimeFormatHour"), timeAry[2], timeAry[1]);
        }
        else if (timeAry[1] > 0)
        {
            timeStr = string.Format(Localization.Get("GuildRemainTimeFormatMin"), timeAry[1]);
        }
        else
        {
            // When elements 1 to 3 are all zero, the label is blank.
            timeStr = string.Empty;
        }
        _timeLabel.text = timeStr;
    }

    /// <summary>
    /// メッセージレシーバ
    /// </summary>
    /// <param name="val"></param>
    private void ButtonMessageReceiver(string val)
    {
        // ビジー
        if (Dialog.BusyDialog()) { return; }

        // 各ボタン
        switch (val)
        {
            // These cases run only when no dialog reports busy.
            case "ApprovalBtn":
                GuildApproval();
                break;
            case "RejectBtn":
                GuildReject();
                break;
            case "InfoBtn":
                GuildInfo();
                break;
        }
    }

    #region 招待承認処理
    private void GuildApproval()
    {
        // Remembered so the asynchronous receiver can tell an approval reply from a rejection
        // reply.
        _paramStatus = (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_APPROVAL;
        SetInviteGuild((int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_APPROVAL);
    }
    #endregion

    #region 招待拒否処理
    private void GuildReject()
    {
        _paramStatus = (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION;
        SetInviteGuild((int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION);
    }
    #endregion

    #region 招待返答
    public void SetInviteGuild(int status)
    {
		// ローディング出す
		NowLoading.SetLoadingDragon(true);

        // Each request adds a new DApiAccess component. The reply is delivered to the method named
        // in the string, so renaming a receiver method breaks delivery.
        DApiAccess dApiAccess = gameObject.AddComponent<DApiAccess>();
        dApiAccess.SetSendMsg(this.gameObject, "SetInviteGuildReceiver");
        StartCoroutine(dApiAccess.SetInviteGuild(_uid, _info.friendId, _info.guildId, status, _info.id));
    }

    private void SetInviteGuildReceiver(DApiAccessResult p)
    {

        // Debug
        string debugStr = string.Format("SetInviteGuildReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(debugStr);

        // The cast happens before the result code is checked, but fields are read only in the
        // RECEV_OK branch.
        GuildInviteApprovalRequest response = (GuildInviteApprovalRequest)p.apiObjData;
        // レスポンス受信
        if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            // A result of 1 means success; other values are matched against the InviteRequestReturnKind codes
            // below.
            if (response.datas == (int)GuildSettingParam.InviteRequestReturnKind.OK)
            {
                // The loading indicator stays on here because GuildJoin continues the chain and
                // GuildJoinReceiver turns it off.
                if (_paramStatus == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_APPROVAL)
                {
                    GuildJoin();
                }
                else if (_paramStatus == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION)
                {
					NowLoading.SetLoadingDragon(false);
                    // A rejected invitation simply removes the row.
                    DeleteMessage();
                }
            }
            else if (response.datas == (int)GuildSettingParam.InviteRequestReturnKind.MaxMember)
            {
                // ローディング終わり
				NowLoading.SetLoadingDragon(false);
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteGuildAlertMaxMember"), Localization.Get("InviteGuildAlertMaxMemberTitle"), Dialog.ICON_TYPE.ClanDefault);
            }
            else if (response.datas == (int)GuildSettingParam.InviteRequestReturnKind.Overlap)
            {
                // ローディング終わり
				NowLoading.SetLoadingDragon(false);
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("MessageGuildJoinGuildErrorReceive"), Localization.Get("Sorry"), Dialog.ICON_TYPE.ClanDefault);
            }
            else if (response.datas == (int)GuildSettingParam.InviteRequestReturnKind.Other)
            {
                // ローディング終わり
				NowLoading.SetLoadingDragon(false);
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteGuildAlertYouOther"), Localization.Get("InviteGuildAlertYouOtherTitle"), Dialog.ICON_TYPE.ClanDefault);
            }
            else
            {
                // ローディング終わり
				NowLoading.SetLoadingDragon(false);
                // Any result not listed above shows the connection error for whichever action was
                // sent.
                if (_paramStatus == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_APPROVAL)
                {
                    GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApprovalError"), null, Dialog.ICON_TYPE.ClanConnectError);
                }
                else if (_paramStatus == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION)
                {
                    GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteRejectionError"), null, Dialog.ICON_TYPE.ClanConnectError);
                }
            }
        }
        else
        {
            // When the request itself fails, the same errors are shown as for an unrecognized
            // result.
            NowLoading.SetLoadingDragon(false);
            if (_paramStatus == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_APPROVAL)
            {
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteApprovalError"), null, Dialog.ICON_TYPE.ClanConnectError);
            }
            else if (_paramStatus == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION)
            {
                GuildDialog.GetGuildDialog().AlertMsgPlay(Localization.Get("InviteRejectionError"), null, Dialog.ICON_TYPE.ClanConnectError);
            }
        }
    }
    #endregion

    #region ギルド加入
    public void GuildJoin()
    {
        DApiAccess dApiAccess = gameObject.AddComponent<DApiAccess>();
        dApiAccess.SetSendMsg(this.gameObject, "GuildJoinReceiver");
        // Requests the player's own guild, by uid, to confirm the membership after approving.
        StartCoroutine(dApiAccess.GetGuildInfo(_uid));
    }

    private void GuildJoinReceiver(DApiAccessResult p)
    {
        // Debug
        string debugStr = string.Format("GetGuildInfoReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(debugStr);

        // A null payload clears the stored guild and marks the player as not joined.
        if (p.apiObjData != null)
        {
            GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;
            GuildManager.SetGuildBaseInfo(guildBaseInfo);
            GuildManager.CheckGoalJoin();
            // Counts as joined only if the guild id is positive and GuildManager reports a join
            // status for this uid. Only then is JOIN sent to the root.
            if (guildBaseInfo.id > 0 && GuildManager.IsStatusJoin(_uid))
            {
                // 所属中
                GuildManager.SetIsJoinGuild(true);
                GuildManager.SetOldGuildId(guildBaseInfo.id);
                _root.SendMessage("UpdateGuildDispInfo", GuildDialog.UpdateGuildInfo_Kind.JOIN);
            }
            else
            {
                // 所属していない
                GuildManager.SetIsJoinGuild(false);
            }
        }
        else
        {
            GuildManager.SetGuildBaseInfo(null);
            GuildManager.SetIsJoinGuild(false);
        }
		// The lines from here run on every path through this method, so the joined alert, row
		// deletion and root close happen whatever the membership check found.
		NowLoading.SetLoadingDragon(false);
        GuildDialog.GetGuildDialog().AlertMsgPlay(string.Format(Localization.Get("GuildYouJoined"), _info.guildName), Localization.Get("GuildYouJoinedClan"), Dialog.ICON_TYPE.ClanDefault);
        DeleteMessage();
		// Destruction queued by DeleteMessage is deferred by Unity, so this SendMessage still
		// runs.
		_root.SendMessage("Close");
    }
    #endregion

    /// <summary>
    /// ギルド情報
    /// </summary>
    private void GuildInfo()
    {
		NowLoading.SetLoadingDragon(true);

        // Captured when the request starts and passed to the root together with the guild data.
        _treasureState = GuildManager.GetGuildTreasureSeason();
 
        DApiAccess dApiAccess = gameObject.AddComponent<DApiAccess>();
        dApiAccess.SetSendMsg(this.gameObject, "GuildInfoReceiver");
        StartCoroutine(dApiAccess.GetGuildInfoForId(_info.guildId));
    }

    private void GuildInfoReceiver(DApiAccessResult p)
    {
        // Debug
        string debugStr = string.Format("GuildInfoReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(debugStr);

        GuildBaseInfo guildInfo = (GuildBaseInfo)p.apiObjData;
        // If no guild data arrives, nothing is shown, but the loading indicator is still turned
        // off.
        if(guildInfo != null)
        {
            GuildInviteParam guildInviteParam = new GuildInviteParam();
            guildInviteParam.root = this.gameObject;
            guildInviteParam.guildBaseInfo = guildInfo;
            guildInviteParam.info = _info;
            guildInviteParam.treasureState = _treasureState;
            // The row itself is passed as root, so the dialog the root opens can refer back to
            // this row.
            _root.SendMessage("SetGuildInfoDialog", guildInviteParam);
        }
        NowLoading.SetLoadingDragon(false);
    }

    /// <summary>
    /// メッセージ削除
    /// </summary>
    private void DeleteMessage()
    {
        // Set before destroying, so OnDestroy can tell a deletion from a teardown of the whole
        // list.
        _delFlg = true;
        GuildManager.DeleteGuildFriendMessageLine(_info.id);
        GameObject.DestroyObject(this.gameObject);
    }

    /// <summary>
    /// 最新データが発生しているか
    /// </summary>
    /// <returns></returns>
    private bool IsNewMessage(FriendMessageInfo info)
    {
        // 最新から確認しているメッセージか
        bool ret = true;
        if (DApiReceiverData.playerData.guildFriendCheckedMessage != null)
        {
            // The message is new unless its id is already in the checked list. A null list counts
            // as nothing checked.
            ret = !DApiReceiverData.playerData.guildFriendCheckedMessage.Any(x => x == info.id);
        }
        return ret;
    }

    /// <summary>
    /// 表示した印をつける
    /// </summary>
    /// <param name="info"></param>
    private void ToMessageChecked(FriendMessageInfo info)
    {
        if (DApiReceiverData.playerData.guildFriendCheckedMessage == null)
        {
            DApiReceiverData.playerData.guildFriendCheckedMessage = new System.Collections.Generic.List<int>();
        }

		// The Contains guard keeps each id in the list only once.
		if(!DApiReceiverData.playerData.guildFriendCheckedMessage.Contains(info.id))
		{
			DApiReceiverData.playerData.guildFriendCheckedMessage.Add(info.id);
		}
    }

    /// <summary>
    /// 破棄した時にグリッドを更新する。
    /// DestroyのためListがちゃんと消されていないのでGridReset()だと
    /// うまく動かないので遅延更新
    /// </summary>
    private void OnDestroy()
    {
        // Runs only after DeleteMessage. When the list is torn down in other ways, no messages are
        // sent to the root.
        if (_delFlg)
        {
            _root.SendMessage("GridReset");
            _root.SendMessage("CheckNoMessage");
        }
    }
}
