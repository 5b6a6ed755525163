/*
 * Menu button with labels, an icon and a badge that also runs a finish countdown. SetFinishTimer
 * stores the required seconds, the start time and the speed-up, and FixedUpdate redraws the up
 * label from them. Clicks are forwarded by name the same way as in MainChoiseButton, always with
 * the select sound.
 */
using UnityEngine;

public class MainSelectButton : ButtonBase
{
	public UILabel _underLabel;
	public UILabel _upLabel;
	public UILabel _badgeLabel;
	public UISprite _icon;
	public UISprite _badge;
	/// <summary>
	/// Required seconds. While this is 0 (the default), FixedUpdate does nothing, so a button
	/// without a timer keeps the label that Awake hid.
	/// </summary>
	int 		_nesSec;
	System.DateTime _beginData;
	int 		_speedUpTime;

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
		
		if (GetComponents<MainSelectButton>().Length == 1) {
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		_root.SendMessage("ButtonMessageReceiver", name);
	}

	// Use this for initialization
	void Awake () 
	{
		if (_upLabel) {
			_upLabel.enabled = false;
		}
		if (_badgeLabel) {
			_badgeLabel.enabled = false;
		}
		if (_badge) {
			_badge.enabled = false;
		}
		base.Awake();
	}

	public void AdjustmentLabel ()
	{
		// Places both labels above the icon. With the depth of 5 that SetButtonImage sets, the
		// under label goes to 7 and the up label to 8.
		int depth = _icon.depth;

		if (_underLabel) {
			_underLabel.depth = depth + 2;
		}
		if (_upLabel) {
			_upLabel.depth = depth + 3;
		}
	}

	void FixedUpdate()
	{
		if ( _nesSec > 0) {
			// テストをしやすくするためPSTにしている
			int useSec = (int)(DinoDateTime.GetDinosaurPstTime() - _beginData).TotalSeconds + _speedUpTime;
			// Elapsed seconds plus the speed-up count as used time. For example, a need of 600
			// that started 100 s ago with a speed-up of 200 gives 300 used, so the label shows 300
			// remaining. Once used time exceeds the need, the label hides.
			if ( useSec > _nesSec)
			{
				_upLabel.enabled = false;
			}
			else {
				int lastSec = _nesSec - useSec;

				_upLabel.text = CalcDateTime.IntToString (lastSec);

				_upLabel.enabled = true;
			}
		}
	}

	public void SetFinishTimer (int nesSec, System.DateTime beginData, int speedUpTime = 0) 
	{
		_nesSec = nesSec;
		_beginData = beginData;
		_speedUpTime = speedUpTime;
	}

	public void MoveChnageButtonColor(bool apply)
	{
		ChangeColor(apply);
	}
}
