/*
 * Sends a click by name to an already set _root, without a sound or the ActionManager check.
 */
using UnityEngine;

public class NoSEButton : ButtonBase
{
	void OnClick()
	{
		SendButtonMessage();
	}
	
	void SendButtonMessage()
	{
		if(_root)
		{
			Debug.Log("SendButtonMessage:"+ name);
			_root.SendMessage("ButtonMessageReceiver", name);
		}
		
	}
	
}
