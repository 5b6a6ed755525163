/*
 * Fetches a player's guild invitation messages and shows one row per relevant message in a
 * scrolling UI grid. SetMessageBox starts a single request through a DApiAccess component, which
 * reports back to FriendMessageReceiver by method name. A good reply replaces GuildManager's
 * shared message list. SetFriendMessageLine then builds rows from that list, lays out the grid,
 * resets the scroll view and hides the loading indicator. Rows get this object at setup, and
 * UpdateGuildDispInfo and SetGuildInfoDialog forward to the root passed to SetMessageBox.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class GuildMessageBox : MonoBehaviour
{
	[SerializeField]
	private UIScrollView _scrollView;
	[SerializeField]
	private UIGrid _grid;
	/// <summary>
	/// Set on the first SetMessageBox call, so later calls keep the first root and uid and send no
	/// new request.
	/// </summary>
	private bool				initFlag = false;
	private GameObject			_root;
	private int					_uid;

	public void SetMessageBox(GameObject root, int uid)
	{
		if (initFlag == false)
		{
			initFlag	= true;
			_root	= root;
			_uid = uid;
			GetFriendMessage(uid);
		}
	}
	
	//--------------------------------------
	private IEnumerator SetFriendMessageLine(bool loading=false)
	{
		yield return null;
		// Counts only rows actually added, so row names stay consecutive even when entries are
		// skipped.
		int index = 0;
		for(int i = 0; i < GuildManager.guildFriendMessageLines.Count; i++){
			FriendMessageInfo info = GuildManager.guildFriendMessageLines[i];
			if(info != null && info.friendId != _uid){
				if(info.status == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_REJECTION){
					// A rejected invitation gets a rejection row, while an open one gets an
					// approval row. Any other status adds nothing and leaves the index unchanged.
					AddInviteRejection(index, info);
					index++;
				}
				else if(info.status == (int)GuildSettingParam.InviteStatus.GUILD_INVITE_STATUS_INVITED){
					AddInviteApproval(index, info);
					index++;
				}
			}
		}
		StartCoroutine(ScrollReset());
		// Only the reply path passes true, turning off the indicator that GetFriendMessage turned
		// on.
		if(loading){
			NowLoading.SetLoadingDragon(false);
		}
	}
	
	//--------------------------------------
	private void AddInviteApproval(int index, FriendMessageInfo info)
	{
		GameObject list = Instantiate(Resources.Load("Prefab/Guild/GuildInviteApproval")) as GameObject;
		list.transform.parent = _grid.gameObject.transform;
		// Padded with zeros to three digits: index 7 gives List007, and 1000 or more prints all
		// its digits.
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
		_grid.repositionNow	= true;
		// The scroll view is reset one frame later, after the grid's layout pass has been
		// requested.
		yield return null;
		_scrollView.ResetPosition();
	}

	//--------------------------------------
	public void GridReset()
	{
		_grid.Reposition();
		_grid.repositionNow	= true;
	}

	//--------------------------------------
	//通信	
	private void GetFriendMessage(int uid)
	{
		NowLoading.SetLoadingDragon(true);
		// Each call adds a new DApiAccess component, and the reply comes back by the method name
		// given here.
		DApiAccess act = gameObject.AddComponent<DApiAccess>();
		act.SetSendMsg(gameObject, "FriendMessageReceiver");
		StartCoroutine(act.GetFriendMessage(uid));
	}
	private void FriendMessageReceiver(DApiAccessResult p)
	{
		string	str = string.Format("FriendMessageReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(str);
		// The cast runs only when the call succeeded and carried data; otherwise no rows are
		// built.
		if(p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null) {
			List<FriendMessageInfo> list = (List<FriendMessageInfo>)p.apiObjData;
			GuildManager.SetGuildFriendMessageLines(list);
			StartCoroutine(SetFriendMessageLine(true));
		}
	}
	
	//--------------------------------------
	public void UpdateGuildDispInfo(GuildDialog.UpdateGuildInfo_Kind kind)
	{
		_root.SendMessage("UpdateGuildDispInfo", kind);
	}
	
	//--------------------------------------
	public void SetGuildInfoDialog(GuildInviteParam param)
	{
		GuildRoom.GetGUI().SetGuildInfoDialog(_root, GuildInfoDialog.Parent_Kind.GUILD_MESSAGE_BOX, GuildManager.isJoinGuild
												, param.guildBaseInfo, param.treasureState,param.root,param.info);
	}
}
