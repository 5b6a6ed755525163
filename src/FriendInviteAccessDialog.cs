/*
 * Asks a yes/no question with a goal-complete sound, passes the answer to the stored callback, and
 * closes.
 */
using UnityEngine;

/// <summary>
/// Friend invite access dialog.
/// </summary>
public class FriendInviteAccessDialog : Dialog 
{
	public const string PREFAB_PATH = "Prefab/Dialog/" + "FriendInviteAccessDialog";

	private System.Action<bool>		_callback;

	///<summary>
	///Initialize.
	///</summary>
	public void Initialize( System.Action<bool> callback )
	{
		_callback = callback;
		SetAnchorCamera( Page_Kind.MAIN );
		SoundManager.PlaySE( SoundManager.SE_TYPE.GOAL_COMPLETE );
	}

	/// <summary>
	/// Button message.
	/// </summary>
	private new void ButtonMessageReceiver( string val )
	{
		if( BusyDialog() ) return;
		switch( val )
		{
		case "YesButton":
			_callback ( true );
			// Both answers set friendInviteAccess to true, so the flag does not record which
			// choice was made.
			DinosaurLib.DApiReceiverData.playerData.friendInviteAccess = true;
			break;
		case "NoButton":
			_callback ( false );
			DinosaurLib.DApiReceiverData.playerData.friendInviteAccess = true;
			break;
		}
		// Unmatched button names still close the dialog.
		CloseDialog( true );
		return;
	}
}
