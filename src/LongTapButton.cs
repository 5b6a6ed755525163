/*
 * A button that repeats its action while held. OnPress records the press state and resets a timer,
 * Update fires LongTap at fixed intervals while the button stays pressed, and a short press fires
 * it once on release. LongTap plays the select sound and sends the button's name to
 * LongTapButtonMessageReceiver on _root.
 */
using UnityEngine;

public class LongTapButton : ButtonBase
{
	[SerializeField]
	private float intervalAction = 0.1f;

	[SerializeField]
	private float initWait = 0.5f;

	private bool isLongTap;

	private float nextTime;

	private BoxCollider _collider;

	protected void OnClick()
	{
	}

	private void Update()
	{
		// realtimeSinceStartup ignores Time.timeScale, so repeats keep firing even when the time
		// scale is zero.
		if (press && nextTime < Time.realtimeSinceStartup)
		{
			nextTime = Time.realtimeSinceStartup + intervalAction;
			// Repeats fire only while the cached collider exists and is enabled.
			if (_collider != null && _collider.enabled)
			{
				isLongTap = true;
				LongTap();
			}
		}
	}

	protected void OnPress(bool isDown)
	{
		press = isDown;
		ChangeColor(isDown);
		if (isDown)
		{
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			if (boxCollider != null)
			{
				// While held the collider is enlarged by _buttonBairitsu; release restores
				// _buttonSize.
				boxCollider.size = _buttonSize * ButtonBase._buttonBairitsu;
			}
			_collider = boxCollider;
		}
		else
		{
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			if (boxCollider != null)
			{
				boxCollider.size = _buttonSize;
			}
			_collider = boxCollider;
		}
		if (isDown)
		{
			isLongTap = false;
		}
		// The first repeat comes after initWait plus one interval, 0.6 s with the defaults, then
		// one every 0.1 s.
		nextTime = Time.realtimeSinceStartup + intervalAction + initWait;
		// A release before any repeat fired counts as a tap and fires once; after repeats, release
		// fires nothing more.
		if (!isDown && !isLongTap && _collider != null && _collider.enabled)
		{
			LongTap();
		}
	}

	public void LongTap()
	{
		SelectSound();
		SendLongTapButtonMessage();
	}

	public void SendLongTapButtonMessage()
	{
		// Nothing is sent while _root is unset.
		if ((bool)_root)
		{
			UnityEngine.Debug.Log("SendLongTapButtonMessage:" + base.name);
			_root.SendMessage("LongTapButtonMessageReceiver", base.name);
		}
	}
}
