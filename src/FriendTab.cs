/*
 * Each tab button styles itself from the static _selectTab that all tabs share. The selected tab
 * is raised and can't be clicked; the others sit behind the bar and take clicks.
 */
using UnityEngine;

public class FriendTab : ButtonBase 
{
	public enum	Tab
	{
		Friends,
		Invite,
		Request
	}

	private const int	DEPTH_TOP			= 21;		//UIPanel's depth
	private const int 	DEPTH_TAB_BAR		= 19;		//UIPanel's depth

	private const int 	DEPTH_BACK			= 18;		//UIPanel's depth

	public static Tab	_selectTab;				//selected tab

	[SerializeField]
	private Tab			_thisTab;				//tab own value

	[SerializeField]
	private UISprite	_image;					//image

	[SerializeField]
	private UILabel		_label;					//label

	void Start () 
	{
		// Every tab's Start resets the shared selection to Friends.
		_selectTab = Tab.Friends;
		ColorRegister();
		SetTab();
	}

	///<summary>
	/// TabUpdate.
	///</summary>
	public void SetTab()
	{
		if( _selectTab == _thisTab )
		{
			// Image depth 20 and label depth 21 lie above the tab bar at 19; unselected tabs use
			// 17 and 18, below it.
			_image.depth = (DEPTH_TAB_BAR + 1);
			_label.depth = DEPTH_TOP;
			this.ChangeColor( false );
			this.GetComponent<Collider>().enabled = false;
		}
		else 
		{
			_image.depth = DEPTH_BACK - 1;
			_label.depth = DEPTH_BACK;
			this.ChangeColor( true );
			this.GetComponent<Collider>().enabled = true;
		}
	}

	protected void OnPress( bool isDown )
	{
		if( isDown )
		{
			BoxCollider boxCol = this.GetComponent<BoxCollider>();
			// The collider grows by _buttonBairitsu while pressed and returns to _buttonSize on
			// release.
			if( boxCol != null ) boxCol.size = _buttonSize * _buttonBairitsu;
		}
		else 
		{
			BoxCollider boxCol = this.GetComponent<BoxCollider>();
			if( boxCol != null ) boxCol.size = _buttonSize;
		}
	}

	protected void OnHover( bool hover )
	{
	}

}
