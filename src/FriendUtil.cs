/*
 * Static helpers over friend data received from the server. They count friends, read the
 * level-based friend limit, and keep `playerData.friendRequestViewList` recording which pending
 * requests have been shown. A request counts as new when its status is `REQUEST_WAITING`, its
 * `dragonMasId` is above 0 and its id is not yet in the view list; the existence check and the
 * view-list update use this rule, and pruning keeps only ids that still pass its first two parts.
 * Static flags drive the new-request dialog, and a helper list is stored for other code.
 */
using System.Collections.Generic;
using DinosaurLib;
using UnityEngine;

public class FriendUtil {

    /// <summary>
	/// 新規フレンドリンクのリストがクリアされたか
    /// </summary>
	private static bool isNewFriendRequestDialogClose = false;
	
	/// <summary>
    /// フレンドの発見したアイテム一覧取得API実行フラグ
    /// </summary>
    private static bool enableGetHelperList = false;
	
	/// <summary>
    /// フレンドの発見したアイテム一覧
	/// </summary>
	private static List<PlayerFriendData> _playerHelperLists = null;

	/// <summary>
	/// 新規リンク要請のダイアログを表示したか
	/// </summary>
	private static bool isNewFriendRequestDialogOpen = false;

	/// <summary>
	/// フレンドの数を返す
	/// [メモ]
	/// rp_playerにはフレンドの情報が含まれているが、
	/// フレンドステータスではないものも存在している
	/// そのため、フレンド一覧からステータスが「フレンド（２）」の
	/// ものだけを数える。
	/// </summary>
	/// <returns>
	/// フレンドの数
	/// </returns>
	public static int GetFriendCount() {
		// Only entries with status `FRIEND` are counted; a null list gives 0.
		int friendCount = 0;
		
		if (DApiReceiverData.playerFriendDatas != null) {
		    foreach(var playerFriend in DApiReceiverData.playerFriendDatas) {
		        // A status of FRIEND is what this method counts as an established friend.
		        if (playerFriend.status == (int)PlayerFriendStatus.FR_STATUS.FRIEND) {
					friendCount++;
		        }
		    }
		}

		return friendCount;
	}

    /// <summary>
	/// 現在のレベルで設定可能な最大フレンド数を取得する。
    /// </summary>
	/// <returns>The max friend count.</returns>
    public static int GetMaxFriendCount(int level) {
        // `level` is 1-based: level 1 reads limit element 0.
        var levelLimit = DApiReceiverData.masterPlayerLevelLimitLists[level - 1];
		return levelLimit.friendLimit;
    }


	/// <summary>
	/// 新規リンク要請のダイアログの表示
	/// </summary>
	/// <returns></returns>
	public static bool NotificationMainGUI() {
		// Returns false until the map objects have finished loading, without touching either flag.
		if (!StageDirectorWithServer.makeMapObjectLoadEnd) {
			return false;
		}

		// 新規リンク要請のリストを表示しているかのフラグがfalse
		// 新規リンク要請のリストがあるか
		if (!isNewFriendRequestDialogOpen && FriendUtil.ExistsNewFriendRequest()) {
			// 新規リンク要請の発見アイテムリストを表示
			MainGUI.GetMainGUI().SetNewFriendRequestDialog();
			// This open flag is set only here and is never cleared within `FriendUtil`.
			isNewFriendRequestDialogOpen = true;
		}
		
		// 新規リンク要請のリストを表示していて、ダイアログがクリアされていない
		if (isNewFriendRequestDialogOpen && !isNewFriendRequestDialogClose) {
			// Stays true while the dialog is open and `SetNewFriendRequestDialogClose(true)` has
			// not been called.
			return true;
		}
		
		return false;
	}

	
	/// <summary>
	/// 新規リンクの初期化処理
	/// </summary>
	/// <param name="isClose">is close.</param>
	public static void SetNewFriendRequestDialogClose(bool isClose) {
		isNewFriendRequestDialogClose = isClose;
	}
	
	/// <summary>
	/// 新規リンク要請フレンドガ存在するかを返す
	/// </summary>
	/// <returns></returns>
	public static bool ExistsNewFriendRequest() {
		bool result = false;

		if (DApiReceiverData.playerFriendDatas != null && 0 < DApiReceiverData.playerFriendDatas.Count) {
			PlayerFriendData checkFriendData;
			for(var i = 0; i < DApiReceiverData.playerFriendDatas.Count; i++) {
				checkFriendData = DApiReceiverData.playerFriendDatas[i];
				// This is the new-request rule. The search stops at the first match.
				if(checkFriendData.status == (int)PlayerFriendStatus.FR_STATUS.REQUEST_WAITING
				   && 0 < checkFriendData.dragonMasId
				   && !ExistsFriendRequestViewList(checkFriendData.id))
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// 引数のIDが新規フレンドリスト表示中リストに存在するか
	/// </summary>
	/// <param name="checkId">check identifier.</param>
	public static bool ExistsFriendRequestViewList(int checkId) {
		// Checks against the list stored in the player data.
		return FriendUtil.ExistsFriendRequestViewList(checkId, DApiReceiverData.playerData.friendRequestViewList);
	}
	
	/// <summary>
	/// 引数のIDが新規フレンドリスト表示中リストに存在するか
	/// </summary>
	/// <param name="checkId">check identifier.</param>
	public static bool ExistsFriendRequestViewList(int checkId, List<int> friendRequestViewList) {
		bool result = false;

		if(friendRequestViewList != null) {
			// A null list means no id has been shown.
			result = friendRequestViewList.Contains(checkId);
		}

		return result;
	}
	
	/// <summary>
	/// 新規フレンドリスト表示中リストのコピーを取得する。
	/// </summary>
	/// <returns>The new friend request view list copy.</returns>
	public static List<int> GetFriendRequestViewListCopy() {
		// Returns null when there is no stored list. Otherwise it returns a new list, so changes
		// to the copy leave the stored list untouched.
		List<int> result = null;

		if(DApiReceiverData.playerData.friendRequestViewList != null) {
			int id = 0;
			result = new List<int>();

			for(var i = 0; i < DApiReceiverData.playerData.friendRequestViewList.Count; i++) {
				id = DApiReceiverData.playerData.friendRequestViewList[i];
				result.Add(id);
			}
		}

		return result;
	}

	/// <summary>
	/// 新規フレンドリストを探して表示中リストに追加更新する
	/// </summary>
	public static void UpdateFriendRequestViewList() {
		if (DApiReceiverData.playerFriendDatas != null && 0 < DApiReceiverData.playerFriendDatas.Count) {
			PlayerFriendData checkFriendData;
			for(var i = 0; i < DApiReceiverData.playerFriendDatas.Count; i++) {
				checkFriendData = DApiReceiverData.playerFriendDatas[i];
				if(checkFriendData.status == (int)PlayerFriendStatus.FR_STATUS.REQUEST_WAITING
				   && 0 < checkFriendData.dragonMasId
				   && !ExistsFriendRequestViewList(checkFriendData.id))
				{
					// The check before this call also sees ids added earlier in the same loop, so
					// no id is added twice.
					AddFriendRequestView(checkFriendData.id);
				}
			}
		}
	}

	/// <summary>
	/// フレンドリスト表示中リストに引数idを追加する
	/// </summary>
	/// <param name="id">The identifier.</param>
	public static void AddFriendRequestView(int id) {
		if (DApiReceiverData.playerData.friendRequestViewList == null) {
			DApiReceiverData.playerData.friendRequestViewList = new List<int>();
		}
		DApiReceiverData.playerData.friendRequestViewList.Add(id);
	}

	/// <summary>
	/// フレンドリスト表示中リストから、削除されているidが含まれていないかを確認して削減する
	/// </summary>
	public static void ReductionFriendRequestViewList() {
		
		if (DApiReceiverData.playerData.friendRequestViewList != null
		    && 0 < DApiReceiverData.playerData.friendRequestViewList.Count) {

			// Keeps only ids that are still pending with a `dragonMasId` above 0. Example: a view
			// list [5, 7] where 5 is pending and 7 has become `FRIEND` becomes [5].
			List<int>newFriendRequestViewList = new List<int> ();
			
			for(var i = 0; i < DApiReceiverData.playerData.friendRequestViewList.Count; i++) {

				bool isContains = false;
				// With no friend data, every id is dropped and the list becomes null.
				if (DApiReceiverData.playerFriendDatas != null
				    && 0 < DApiReceiverData.playerFriendDatas.Count) {
					
					for (var j = 0; j < DApiReceiverData.playerFriendDatas.Count; j++) {
						PlayerFriendData checkFriendData = DApiReceiverData.playerFriendDatas[j];
						if(checkFriendData.status == (int)PlayerFriendStatus.FR_STATUS.REQUEST_WAITING
						   && 0 < checkFriendData.dragonMasId
						   && checkFriendData.id == DApiReceiverData.playerData.friendRequestViewList[i])
						{
							isContains = true;
							break;
						}
					}
				}

				if(isContains) {
					newFriendRequestViewList.Add(DApiReceiverData.playerData.friendRequestViewList[i]);
				}
			}
			
			if (0 < newFriendRequestViewList.Count) {
				DApiReceiverData.playerData.friendRequestViewList = newFriendRequestViewList;
			} else {
				// An empty result is stored as null, which the null checks elsewhere treat as
				// nothing shown.
				DApiReceiverData.playerData.friendRequestViewList = null;
			}
		}
	}
	
	/// <summary>
	/// フレンドの発見したアイテム一覧取得API実行フラグを返す
	/// </summary>
	/// <returns>The enable get helper list.</returns>
	public static bool GetEnableGetHelperList() {
		return enableGetHelperList;
	}
	
	/// <summary>
	/// フレンドの発見したアイテム一覧取得API実行フラグを変更
	/// </summary>
	public static void SetEnableGetHelperList(bool enable) {
		enableGetHelperList = enable;
	}
	
	/// <summary>
	/// フレンドの発見したアイテム一覧を取得
	/// </summary>
	/// <returns>The player helper lists.</returns>
	public static List<PlayerFriendData> GetPlayerHelperLists(){
		return _playerHelperLists;
	}
	
	/// <summary>
	/// フレンドの発見したアイテム一覧を登録
	/// </summary>
	public static void SetPlayerHelperLists(List<PlayerFriendData> playerHelperLists) {
		// The reference is stored as given, not copied.
		_playerHelperLists = playerHelperLists;
	}
}
