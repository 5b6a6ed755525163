/*
 * Fetches the player's guild invitation messages and lists invitations and rejections in a
 * scrolling grid inside a dialog, showing a placeholder title when no row was added. Initalize
 * anchors the dialog, then SetMessageBox sends one request and clears the mail badge and the
 * new-message flag. FriendMessageReceiver stores a good reply in GuildManager's shared list and
 * starts SetFriendMessageLine, which builds the rows, lays out the grid and hides the loading
 * indicator. The dialog closes through the Close button message or through Close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class GuildMessageBoxDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Guild/GuildMessageBoxDialog";

    #region SERIALIZE
	[SerializeField]
	private UIScrollView _scrollView;
	[SerializeField]
	private UIGrid _grid;
    [SerializeField]
    private GameObject _noMessageTitle;
    #endregion

    #region MEMBER
	private bool				initFlag = false;
	private GameObject			_root;
	private int					_uid;
    #endregion

    #region UNITY_CALLBACK
    /// <summary>
    /// The placeholder starts hidden and is shown only once the reply is processed or
    /// CheckNoMessage finds no lines.
    /// </summary>
    private void Awake()
    {
        SetNoMessage(false);
    }
    #endregion

	#region PUBLIC_METHOD
	public void Initalize(GameObject root, Dialog.Page_Kind kind, int playerId)
	{
		// Anchoring runs before the request, so the dialog is placed before any rows are built.
		SetAnchorCamera(kind, null, false);
		SetMessageBox(root, playerId);
	}

    public void ButtonMessageReceiver(string val)
	{
		// Presses that arrive while a dialog is busy are dropped, and of the button values only
		// "Close" has an effect.
		if (BusyDialog()){
			return;
		}
		
		switch(val)
		{
		case "Close":
			CloseDialog();
			break;
		}
	}
    //閉じる用
    public void Close()
    {
        // Closes without the busy check that the button path applies.
        CloseDialog();
    }

    //--------------------------------------
    public void SetMessageBox(GameObject root, int uid)
    {
        if (initFlag == false)
        {
            initFlag = true;
            _root = root;
            _uid = uid;
            GetFriendMessage(uid);
            // Badge and flag are cleared as soon as the box first opens, before the reply arrives
            // and whatever it holds.
            GuildDialog.GetGuildDialog().SetMailBadgeIcon(false);
            GuildManager.newFriendMessageFlg = false;
        }
    }

    //--------------------------------------
    private IEnumerator SetFriendMessageLine(bool loading = false)
    {
        // Rows are added one frame after the reply arrives. Entries from the player's own uid, and
        // statuses other than REJECTION or INVITED, are dropped.
        yield return null;
        // Counts added rows, and this count both numbers the row names and decides whether the
        // placeholder is shown.
        int index = 0;
        for (int i = 0; i < GuildManager.guildFriendMessageLines.Count; i++)
        {
            FriendMessageInfo info = GuildManager.guildFriendMessageLines[i];
            if (info != null)
            {
                // Logs every non-null entry, including those filtered out below.
                DebugPlayMode.Log(string.Format("[Test]id:{0}, guildId:{1}, friendId:{2}, friendName:{3}, status:{4}, petitionMessage:{5}, petitionDateTime:{6}",
                                                info.id, info.guildId, info.friendId, info.friendName, info.status, info.petitionMessage, info.petitionDateTime));
                if (info.friendId != _uid)
                {
                    if (info.status == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION)
                    {
                        AddInviteRejection(index, info);
                        index++;
                    }
                    else if (info.status == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_INVITED)
                    {
                        AddInviteApproval(index, info);
                        index++;
                    }
                }
            }
        }
        StartCoroutine(ScrollReset());
        //メッセージが無かった場合の表示
        if (index == 0)
        {
            // Also reached when the list had entries but none passed the filter, so the
            // placeholder shows in that case too.
            SetNoMessage(true);
        }

        if (loading)
        {
            NowLoading.SetLoadingDragon(false);
        }
    }

    //--------------------------------------
    private void AddInviteApproval(int index, FriendMessageInfo info)
    {
        GameObject list = Instantiate(Resources.Load("Prefab/Guild/GuildInviteApproval")) as GameObject;
        list.transform.parent = _grid.gameObject.transform;
        // Padded with zeros to three digits, e.g. index 12 gives List012.
        list.name = string.Format("List{0:d3}", index);
        list.transform.localPosition = Vector3.zero;
        list.transform.localScale = Vector3.one;
        list.transform.localRotation = Quaternion.identity;
        GuildInviteApproval window = list.GetComponent<GuildInviteApproval>();
        window.Initalize(gameObject, index, _uid, info);
    }

    //--------------------------------------
    private void AddInviteRejection(int index, FriendMessageInfo info)
    {
        GameObject list = Instantiate(Resources.Load("Prefab/Guild/GuildInviteRejection")) as GameObject;
        list.transform.parent = _grid.gameObject.transform;
        list.name = string.Format("List{0:d3}", index);
        list.transform.localPosition = Vector3.zero;
        list.transform.localScale = Vector3.one;
        list.transform.localRotation = Quaternion.identity;
        GuildInviteRejection window = list.GetComponent<GuildInviteRejection>();
        window.Initalize(gameObject, index, _uid, info);
    }

    //--------------------------------------
    private IEnumerator ScrollReset()
    {
        _grid.Reposition();
        _grid.repositionNow = true;
        // Waiting one frame lets the requested grid layout happen before the scroll view is reset.
        yield return null;
        _scrollView.ResetPosition();
    }

    //--------------------------------------
    public void GridReset()
    {
        _grid.Reposition();
        _grid.repositionNow = true;
    }

    //--------------------------------------
    //通信	
    private void GetFriendMessage(int uid)
    {
        NowLoading.SetLoadingDragon(true);
        // A new DApiAccess is added on each call and replies by calling FriendMessageReceiver on
        // this object.
        DApiAccess act = gameObject.AddComponent<DApiAccess>();
        act.SetSendMsg(gameObject, "FriendMessageReceiver");
        StartCoroutine(act.GetFriendMessage(uid));
    }
    private void FriendMessageReceiver(DApiAccessResult p)
    {
        string str = string.Format("FriendMessageReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);
        // Rows are built only when the call succeeded and returned data, and the list first
        // replaces GuildManager's shared lines.
        if (p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null)
        {
            List<FriendMessageInfo> list = (List<FriendMessageInfo>)p.apiObjData;
            GuildManager.SetGuildFriendMessageLines(list);
            StartCoroutine(SetFriendMessageLine(true));
        }
    }

    //--------------------------------------
    public void UpdateGuildDispInfo(GuildDialog.UpdateGuildInfo_Kind kind)
    {
        // Forwards by method name to the root given in SetMessageBox.
        _root.SendMessage("UpdateGuildDispInfo", kind);
    }

    //--------------------------------------
    public void SetGuildInfoDialog(GuildInviteParam param)
    {
        // Opens the guild info dialog under the root, tagged as opened from the message box and
        // passing the player's current join state.
        GuildRoom.GetGUI().SetGuildInfoDialog(_root, GuildInfoDialog.Parent_Kind.GUILD_MESSAGE_BOX, GuildManager.isJoinGuild
                                                , param.guildBaseInfo, param.treasureState, param.root, param.info);
    }

    //メッセージが無い場合の表示を行う
    public void CheckNoMessage()
    {
        // Looks at the shared list, not at the rows built, and only ever shows the placeholder. A
        // list whose entries were all filtered out does not trigger it here.
        if (GuildManager.guildFriendMessageLines == null ||
            GuildManager.guildFriendMessageLines.Count <= 0)
        {
            this.SetNoMessage(true);
        }
    }
    #endregion

	#region PRIVATE_METHOD
    //メッセージが無かった場合
    private void SetNoMessage(bool showMessage)
    {
        _noMessageTitle.SetActive(showMessage);
    }
	#endregion
}
