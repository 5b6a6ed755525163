/*
 * A main-page button that shows the jewel pack countdown and, when some pack has a dragon, that
 * dragon's egg sprite. Clicks are forwarded by name to ButtonMessageReceiver on the grandparent
 * object.
 */
using DinosaurLib;
using System;
using UnityEngine;

public class JewelPackButton : ButtonBase
{
	public const string PrefabPath = "Prefab/MainPage/Button/JewelPackButton";

	[SerializeField]
	private UILabel remainingTimeLabel;

	[SerializeField]
	private UISprite dragonEgg;

	private DateTime startDate;

	private void OnClick()
	{
		// Clicks are dropped while ActionManager.action is set.
		if (!ActionManager.action)
		{
			SendButtonMessage();
		}
	}

	private void SendButtonMessage()
	{
		UnityEngine.Debug.Log("SendButtonMessage:" + base.name);
		// _root is resolved lazily as the button's grandparent.
		if (!_root)
		{
			_root = base.transform.parent.parent.gameObject;
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		_root.SendMessage("ButtonMessageReceiver", base.name);
	}

	protected new void Awake()
	{
		base.Awake();
	}

	public void Initialize(DateTime tutorialEndDate)
	{
		startDate = tutorialEndDate;
		bool hasDragonEgg = false;
		for (int i = 0; i < DApiReceiverData.masterJewelPacks.Length; i++)
		{
			// The first pack with a nonzero dragonButton picks the sprite, so dragonId 7 gives
			// "Egg007"; with none the egg is hidden.
			if (DApiReceiverData.masterJewelPacks[i].dragonButton != 0)
			{
				dragonEgg.spriteName = $"Egg{DApiReceiverData.masterJewelPacks[i].dragonId:D3}";
				hasDragonEgg = true;
				break;
			}
		}
		if (!hasDragonEgg)
		{
			dragonEgg.gameObject.SetActive(value: false);
		}
	}

	private void FixedUpdate()
	{
		// Refreshed every physics step from the first pack only, so masterJewelPacks must not be
		// empty.
		remainingTimeLabel.text = Util.StrRemainingTime(LimitedTimeManager.GetJewelPackRemainingTimeLeft(DApiReceiverData.masterJewelPacks[0]));
	}
}
