/*
 * Shows a goal-complete prompt with a sound, reports the player's yes or no to the callback given
 * to Initialize, then closes.
 */
using UnityEngine;

public class FiveDragonCollectDialog : Dialog 
{
	public const string PREFAB_PATH = "Prefab/Dialog/" + "FiveDragonCollectDialog";

	private System.Action<bool>		_callback;

	void Start()
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public void Initialize( System.Action<bool> callback )
	{
		_callback = callback;
		SetAnchorCamera( Page_Kind.MAIN );
		SoundManager.PlaySE( SoundManager.SE_TYPE.GOAL_COMPLETE );
	}

	private new void ButtonMessageReceiver( string val )
	{
		if( BusyDialog() ) return;

		switch( val )
		{
		case "YesButton":
			_callback( true );
			break;
		case "NoButton":
			_callback( false );
			break;
		}

		// Any other button name closes the dialog without calling the callback.
		CloseDialog( true );

		return;
	}

}
