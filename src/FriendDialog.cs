using UnityEngine;

public class FriendDialog : Dialog 
{
	public static FriendDialog friendDialog;

	private float _timeOutCount = 0f;
	private bool  _timeOutFlag  = false;
	public const float TIME_OUT_LIMIT  = 10.0f;

	///<summary>
	///Gets or sets the send gift count.
	///</summary>
	/// <value>The send gift count.</value>
	public static int sendGiftCount
	{
		get{ return _sendGiftCount; }
		// Every change is logged, including resets to zero.
		set{ _sendGiftCount = value;
			DebugPlayMode.Log( "SendGiftCount = " + _sendGiftCount );
		 }
	}
	private static int _sendGiftCount = 0;

}
