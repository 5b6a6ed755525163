/*
 * Builds the scrollable support-character list each time the page is enabled. The list shows cards
 * for favorite friends, then the other friends, then the helpers returned by FriendUtil. Each card
 * is a HelpFriendUnit instantiated under a grid that is rebuilt from scratch first. A tapped card
 * calls GoToOrganizeConfirm, which stores the chosen record for GetPlayerFriendData and opens the
 * organize-confirm menu. The static instance lets other code reach the live page.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Battle;

/// <summary>
/// サポートキャラ選択ページ制御
/// </summary>
public class FriendSelectPage : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetFriendSelectPage returns null once the page is
	/// destroyed.
	/// </summary>
	static FriendSelectPage _mySelf;
	
	UIScrollView _friendListsScrollView;
	UIGrid _friendListsScrollGrid;

	const string FRIENDLISTSSCROLLVIEW_PATH 		= "FriendListsScrollView";
	const string FRIENDLISTSSCROLLVIEW_GRID_PATH 	= "FriendListsScrollView/Grid";

    /// <summary>
    /// 助っ人キャラ使用可能時間(秒)
    /// </summary>
    public const int BringFriendAllowTime = 21600;
	
	DinosaurLib.PlayerFriendData _playerFriendData;

	void Awake()
	{
		_mySelf = this;
		
		// Both children are looked up by path, so the prefab must contain FriendListsScrollView
		// with a Grid child, or these lines fail.
		GameObject wk = gameObject.transform.Find( FRIENDLISTSSCROLLVIEW_PATH ).gameObject;
		_friendListsScrollView = wk.GetComponent<UIScrollView>();
		
		wk = gameObject.transform.Find( FRIENDLISTSSCROLLVIEW_GRID_PATH ).gameObject;
		_friendListsScrollGrid = wk.GetComponent<UIGrid>();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{		
		//ボタン設置
		SetHelpFriendItem();
        if (AdventureGUI.GetAdventureGUI()  != null &&
            AdventureGUI.GetAdventureGUI()._tutorial != null)
        {
            // The tutorial hint is updated only when the adventure GUI and its tutorial object
            // both exist.
            AdventureGUI.GetAdventureGUI()._tutorial.SetInfo(Localization.Get("TutorialBattleArea_SELECT_FRIEND"));
        }		
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{		
		_mySelf = null;
	}
	
	/// <summary>
	/// Gets the friend select page.
	/// </summary>
	/// <returns> FriendSelectPage </returns>
	public static FriendSelectPage GetFriendSelectPage()
	{
		return _mySelf;
	}
	
	/// <summary>
	/// Goes to organize confirm.
	/// </summary>
	/// <param name="playerFriendData"> PlayerFriendData </param>
	public void GoToOrganizeConfirm(DinosaurLib.PlayerFriendData playerFriendData)
	{
		// The record is stored before the menu opens, so code reading GetPlayerFriendData
		// afterward sees this selection.
		_playerFriendData = playerFriendData;
		AdventerMenuGUI.GetAdventerMenuGUI().OpenMenu( AdventerMenuGUI.OpenMenuItem.OrganizeConfirm );
	}
	
	/// <summary>
	/// Gets the player friend data.
	/// </summary>
	/// <returns> PlayerFriendData </returns>
	public DinosaurLib.PlayerFriendData GetPlayerFriendData()
	{
		return _playerFriendData;
	}
	
	/// <summary>
	/// Sets the help friend item.
	/// </summary>
	void SetHelpFriendItem()
	{
		//アイテム削除
		ClearItemCards();

		// Counts cards across all three passes and names them card1, card2 and so on. It is also
		// the tutorial cap: once four cards exist, num is 5, and each later loop breaks at its
		// first eligible entry, so at most four cards appear in total.
		int num = 1;	
		//フレンド
		if( DinosaurLib.DApiReceiverData.playerFriendDatas != null &&
			0 < DinosaurLib.DApiReceiverData.playerFriendDatas.Count )
		{			
            // お気に入り登録フレンドを先に
			foreach( DinosaurLib.PlayerFriendData wk in DinosaurLib.DApiReceiverData.playerFriendDatas )
			{
				HelpFriendUnit.FriendStatus status = HelpFriendUnit.FriendStatus.NoFriend;
				
				// ドラゴンを持っていない場合は表示しない
				if ( wk.dragonMasId == 0 ) 
				{
                    continue;
				}
				
				// This pass takes only favorite friends, so they sit above the rest. Non-friends
				// and non-favorites are left to later passes.
				if ( wk.status == DinosaurLib.PlayerFriendStatus.Friend && wk.friendFavorite == 1 ) 
				{					
					// Time since the friend was last brought, in seconds. Brought two hours ago
					// gives 7200, below 21600, so the friend is skipped; seven hours ago gives
					// 25200, so the friend is shown.
					int pstTotalSeconds = (int)(DinoDateTime.GetDinosaurPstTime() - wk.battleBringDateTime).TotalSeconds;
		
					if( BringFriendAllowTime > pstTotalSeconds )
					{
						continue;
					}
					status = HelpFriendUnit.FriendStatus.Friend;
				}
				else
				{
                    continue;
				}

				if (TutorialController.InTutorialNow() && num > 4)
					break;

				//UI配置
				var prefab = Resources.Load( "Prefab/Adventure/HelpFriendItem" ) as GameObject;
				var obj    = Instantiate( prefab );			
				obj.name = "card" + num;
				
				// Each card is parented to the grid and reset to zero position, identity rotation
				// and unit scale. The grid lays the cards out later in scrollReset.
				obj.transform.parent      = _friendListsScrollGrid.transform;
				obj.transform.localPosition = new Vector3(0f,0f,0f);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale    = new Vector3(1f,1f,1f);
				
				var component = obj.gameObject.GetComponent<HelpFriendUnit>();
				component.Initalize(wk, gameObject, status);
				num++;
			}
			
			// 残りのフレンドを登録
			foreach( DinosaurLib.PlayerFriendData wk in DinosaurLib.DApiReceiverData.playerFriendDatas )
			{
				HelpFriendUnit.FriendStatus status = HelpFriendUnit.FriendStatus.NoFriend;
				
				// ドラゴンを持っていない場合は表示しない
				if ( wk.dragonMasId == 0 ) 
				{
                    continue;
				}
				
				// Same filter as the first pass, but for non-favorite friends, so each friend
				// appears in only one of the two passes.
				if ( wk.status == DinosaurLib.PlayerFriendStatus.Friend && wk.friendFavorite != 1 ) 
				{
					int pstTotalSeconds = (int)(DinoDateTime.GetDinosaurPstTime() - wk.battleBringDateTime).TotalSeconds;
					if( BringFriendAllowTime > pstTotalSeconds )
					{
						continue;
					}
						
					status = HelpFriendUnit.FriendStatus.Friend;
				}
				else
				{
                    continue;
				}

				if (TutorialController.InTutorialNow() && num > 4)
					break;

				//UI配置
				var prefab = Resources.Load( "Prefab/Adventure/HelpFriendItem" ) as GameObject;
				var obj    = Instantiate( prefab );			
				obj.name = "card" + num;
				
				obj.transform.parent      = _friendListsScrollGrid.transform;
				obj.transform.localPosition = new Vector3(0f,0f,0f);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale    = new Vector3(1f,1f,1f);
				
				var component = obj.gameObject.GetComponent<HelpFriendUnit>();
				component.Initalize(wk, gameObject, status);
				num++;
			}
		}
		
		//助っ人
		var helperLists = FriendUtil.GetPlayerHelperLists();
		if( helperLists != null &&
			0 < helperLists.Count )
		{
			foreach( DinosaurLib.PlayerFriendData wk in helperLists )
			{
				HelpFriendUnit.FriendStatus status = HelpFriendUnit.FriendStatus.NoFriend;
				
				// ドラゴンを持っていない場合は表示しない
				if ( wk.dragonMasId == 0 ) 
				{
                    continue;
				}
				
				// Helpers skip the friendship and cooldown checks and always use NoFriend styling.
				status = HelpFriendUnit.FriendStatus.NoFriend;

				if (TutorialController.InTutorialNow() && num > 4)
					break;

				//UI配置
				var prefab = Resources.Load( "Prefab/Adventure/HelpFriendItem" ) as GameObject;
				var obj    = Instantiate( prefab );			
				obj.name = "card" + num;
				
				obj.transform.parent      = _friendListsScrollGrid.transform;
				obj.transform.localPosition = new Vector3(0f,0f,0f);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale    = new Vector3(1f,1f,1f);
				
				var component = obj.gameObject.GetComponent<HelpFriendUnit>();
				component.Initalize(wk, gameObject, status);
				num++;
			}
		}

		// Layout is deferred to a coroutine rather than done right here.
		StartCoroutine(scrollReset());
	}
	
	/// <summary>
	/// Clears the item cards.
	/// </summary>
	private void ClearItemCards()
	{
		// Captures the old grid's layout settings before it is destroyed, so the replacement lays
		// out cards the same way.
		Vector3 scrollGridPos = _friendListsScrollGrid.transform.localPosition;
		float cellWidth  = _friendListsScrollGrid.cellWidth;
		float cellHeight = _friendListsScrollGrid.cellHeight;
		int maxPerLine   = _friendListsScrollGrid.maxPerLine;
		UIGrid.Arrangement arrangement = _friendListsScrollGrid.arrangement;
		
        // Destroying the grid removes every existing card with it.
        Destroy( _friendListsScrollGrid.gameObject );

        // The replacement grid is named Grid and placed under the scroll view, like the one found
        // in Awake.
        _friendListsScrollGrid                 = new GameObject( "Grid" ).AddComponent<UIGrid>();
        _friendListsScrollGrid.transform.parent      = _friendListsScrollView.transform;
        _friendListsScrollGrid.transform.localScale    = Vector3.one;
        _friendListsScrollGrid.transform.localRotation = Quaternion.identity;
        _friendListsScrollGrid.transform.localPosition = scrollGridPos;
        _friendListsScrollGrid.cellWidth     = cellWidth;
		_friendListsScrollGrid.cellHeight    = cellHeight;
		_friendListsScrollGrid.maxPerLine    = maxPerLine;
		_friendListsScrollGrid.arrangement   = arrangement;
	}
	
	/// <summary>
	/// スクロールの位置をリセットします
	/// </summary>
	/// <returns> IEnumerator </returns>
	private IEnumerator scrollReset()
	{
		// Waits one frame. Unity completes Destroy at the end of the frame, so Reposition and
		// ResetPosition then see only the new cards.
		yield return null;
		
		_friendListsScrollGrid.Reposition();
		_friendListsScrollView.GetComponent<UIScrollView>().ResetPosition();
	}
}
