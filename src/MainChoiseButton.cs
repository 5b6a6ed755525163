/*
 * Button component that does nothing while ActionManager.action is set. Otherwise it plays a sound
 * chosen by the object's name and sends that name to the ButtonMessageReceiver of the object two
 * levels up.
 */
using UnityEngine;

public class MainChoiseButton : ButtonBase
{
	public UILabel _buttonName;

	void OnClick()
	{
		if (ActionManager.action)
		{
			return;
		}
		
		SendButtonMessage();
	}
	
	void SendButtonMessage()
	{
		Debug.Log("SendButtonMessage:"+ name);
		if (!_root) {
			_root = transform.parent.parent.gameObject;	// 直見えには見えないが間に追加している必要がある
		}
		
		// If the object carries more than one MainChoiseButton, no sound plays, but the message is
		// still sent.
		if (GetComponents<MainChoiseButton>().Length == 1) {
			if (name == "sell") {
				SoundManager.PlaySE(SoundManager.SE_TYPE.SELL_BUTTON);
			} else if (name == "goal") {
				SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_BUTTON);
			} else {
				SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			}
		}
		_root.SendMessage("ButtonMessageReceiver", name);
	}
	
	public void MoveChnageButtonColor(bool apply)
	{
		ChangeColor(apply);
	}
}
