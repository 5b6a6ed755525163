/*
 * Shows, hides, labels and stacks the top-right menu buttons for the starter pack, special offer,
 * daily bonus and gift, checking each one every frame. Update runs the four visibility checks
 * first and only then lays out the column, so positions match this frame's visibility. Special
 * offer times come from LimitedTimeManager through SetLimitedDiscountInfo, called on enable, on
 * resume and from the static ResetSetLimitedDiscountInfo, which reaches the one live instance held
 * in a static field. Clicks arrive by button name in ButtonMessageReceiver, which opens the
 * matching MainGUI dialog.
 */
using System;
using DinosaurLib;
using UnityEngine;

public class TopRightButtonManager : MonoBehaviour
{
	/// <summary>
	/// Seconds left on the starter pack as of the last frame the button was shown; passed to the
	/// starter pack dialog on click.
	/// </summary>
	private int starterPackRemainingTime;

	public GameObject starterPackButton;

	public GameObject specialOfferButton;

	public GameObject dailyBonusButton;

	public UILabel starterPackReaminingTimeLabel;

	public UILabel specialOfferReaminingTimeLabel;

	public UILabel dailyBonusReaminingTimeLabel;

	public GameObject expansionButton;

	public GameObject giftButton;

	private UISprite starterPackSprite;

	private UISpriteAnimation starterPackSpriteAnimation;

	private UISprite specialOfferSprite;

	/// <summary>
	/// Selects both the special offer look and its dialog: 1 for the jewel discount, 2 for the
	/// character discount, and 0 after SetLimitedDiscountInfo finds no discount.
	/// </summary>
	public int specialOfferUiKind = 1;

	/// <summary>
	/// Offer window bounds in seconds since the Unix epoch, compared with the PST-based clock in
	/// checkSpecialOffer; both are 0 when no discount exists, which keeps the button hidden.
	/// </summary>
	public long specialOfferStartTime;

	public long specialOfferEndTime;

	public int specialOfferAvailableJewel;

	public int specialOfferAvailableEgg;

	/// <summary>
	/// Label positions under the button: Pos1 for the still sprites (uiKind 2 and 3), Pos2 for the
	/// animated ones (1, 4 and 5).
	/// </summary>
	private readonly Vector3 StarterPackLabelPos1 = new Vector3(73f, -118f, 0f);

	private readonly Vector3 StarterPackLabelPos2 = new Vector3(77f, -129f, 0f);

	/// <summary>
	/// Live instance, set in Awake and cleared in OnDestroy, used by the static
	/// ResetSetLimitedDiscountInfo.
	/// </summary>
	private static TopRightButtonManager _topRightButtonManager;

	private static DApiAccess limitedDiscountInfoAccess;

	/// <summary>
	/// Set by GiftButtonClose. Because it is static it outlasts this component, and nothing here
	/// sets it back to false.
	/// </summary>
	private static bool isGiftClose;

	/// <summary>
	/// Registers this as the static instance and caches the sprite and animation components that
	/// the per-frame checks restyle, so starterPackButton and specialOfferButton must carry them.
	/// </summary>
	private void Awake()
	{
		adjustRightButtonPosition();
		_topRightButtonManager = this;
		starterPackReaminingTimeLabel.text = string.Empty;
		starterPackSprite = starterPackButton.GetComponent<UISprite>();
		starterPackSpriteAnimation = starterPackButton.GetComponent<UISpriteAnimation>();
		specialOfferSprite = specialOfferButton.GetComponent<UISprite>();
	}

	private void OnDestroy()
	{
		_topRightButtonManager = null;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Visibility checks run before layout; in the other order, buttons would be placed for one
	/// frame by the previous frame's visibility.
	/// </summary>
	private void Update()
	{
		checkStarterPack();
		checkSpecialOffer();
		CheckDailyBonusButton();
		CheckGiftButton();
		adjustRightButtonPosition();
	}

	/// <summary>
	/// Reloads the discount window each time the object is enabled, and again below on resume from
	/// pause.
	/// </summary>
	private void OnEnable()
	{
		SetLimitedDiscountInfo();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			SetLimitedDiscountInfo();
		}
	}

	/// <summary>
	/// Ignores clicks until the map objects have loaded and while a busy dialog is up. Otherwise it
	/// calls StageDirectorWithServer.MCancelObject and then opens the dialog named by buttonName;
	/// an unknown name triggers only that cancel.
	/// </summary>
	public void ButtonMessageReceiver(string buttonName)
	{
		if (!StageDirectorWithServer.makeMapObjectLoadEnd || Dialog.BusyDialog())
		{
			return;
		}
		StageDirectorWithServer.MCancelObject();
		switch (buttonName)
		{
		case "StarterPack":
			MainGUI.GetMainGUI().SetLimitedDialog(starterPackRemainingTime);
			break;
		case "SpecialOffer":
			// A uiKind other than 1 or 2, including the 0 set when no discount is loaded, opens no
			// dialog.
			switch (specialOfferUiKind)
			{
			case 1:
				MainGUI.GetMainGUI().SetLimitedDiscountDialog(specialOfferStartTime, specialOfferEndTime, specialOfferAvailableJewel);
				break;
			case 2:
				MainGUI.GetMainGUI().SetLimitedDiscountCharaDialog(specialOfferStartTime, specialOfferEndTime);
				break;
			}
			break;
		case "DailyBonus":
			MainGUI.GetMainGUI().SetDailyBonusDialog();
			break;
		case "GiftButton":
			MainGUI.GetMainGUI().SetGiftReceiveDialog();
			break;
		}
	}

	/// <summary>
	/// Stacks the visible buttons down one column in a fixed order: special offer, daily bonus,
	/// expansion, gift. The first one takes y -122, or y -258 when the starter pack shows, and each
	/// later one sits about 136 lower. The gift sits only about 102 below an expansion button. For
	/// example, with only daily bonus and gift active, daily bonus goes to y -122 and gift to y
	/// -258. The starter pack itself is never moved, and the gift is positioned even while hidden.
	/// </summary>
	private void adjustRightButtonPosition()
	{
		if (starterPackButton.activeSelf)
		{
			if (specialOfferButton.activeSelf)
			{
				specialOfferButton.transform.localPosition = new Vector3(-146f, -258f, 0f);
				if (dailyBonusButton.activeSelf)
				{
					dailyBonusButton.transform.localPosition = new Vector3(-146f, -394f, 0f);
					if (expansionButton.activeSelf)
					{
						expansionButton.transform.localPosition = new Vector3(-140f, -529f, 0f);
						giftButton.transform.localPosition = new Vector3(-137f, -631f, 0f);
					}
					else
					{
						giftButton.transform.localPosition = new Vector3(-137f, -529f, 0f);
					}
				}
				else if (expansionButton.activeSelf)
				{
					expansionButton.transform.localPosition = new Vector3(-140f, -394f, 0f);
					giftButton.transform.localPosition = new Vector3(-137f, -496f, 0f);
				}
				else
				{
					giftButton.transform.localPosition = new Vector3(-137f, -394f, 0f);
				}
			}
			else if (dailyBonusButton.activeSelf)
			{
				dailyBonusButton.transform.localPosition = new Vector3(-146f, -258f, 0f);
				if (expansionButton.activeSelf)
				{
					expansionButton.transform.localPosition = new Vector3(-140f, -396f, 0f);
					giftButton.transform.localPosition = new Vector3(-137f, -498f, 0f);
				}
				else
				{
					giftButton.transform.localPosition = new Vector3(-137f, -396f, 0f);
				}
			}
			else if (expansionButton.activeSelf)
			{
				expansionButton.transform.localPosition = new Vector3(-140f, -258f, 0f);
				giftButton.transform.localPosition = new Vector3(-137f, -361f, 0f);
			}
			else
			{
				giftButton.transform.localPosition = new Vector3(-137f, -259f, 0f);
			}
		}
		else if (specialOfferButton.activeSelf)
		{
			specialOfferButton.transform.localPosition = new Vector3(-146f, -122f, 0f);
			if (dailyBonusButton.activeSelf)
			{
				dailyBonusButton.transform.localPosition = new Vector3(-146f, -258f, 0f);
				if (expansionButton.activeSelf)
				{
					expansionButton.transform.localPosition = new Vector3(-140f, -394f, 0f);
					giftButton.transform.localPosition = new Vector3(-137f, -496f, 0f);
				}
				else
				{
					giftButton.transform.localPosition = new Vector3(-137f, -394f, 0f);
				}
			}
			else if (expansionButton.activeSelf)
			{
				expansionButton.transform.localPosition = new Vector3(-140f, -258f, 0f);
				giftButton.transform.localPosition = new Vector3(-137f, -361f, 0f);
			}
			else
			{
				giftButton.transform.localPosition = new Vector3(-137f, -259f, 0f);
			}
		}
		else if (dailyBonusButton.activeSelf)
		{
			dailyBonusButton.transform.localPosition = new Vector3(-146f, -122f, 0f);
			if (expansionButton.activeSelf)
			{
				expansionButton.transform.localPosition = new Vector3(-140f, -258f, 0f);
				giftButton.transform.localPosition = new Vector3(-137f, -360f, 0f);
			}
			else
			{
				giftButton.transform.localPosition = new Vector3(-137f, -258f, 0f);
			}
		}
		else if (expansionButton.activeSelf)
		{
			expansionButton.transform.localPosition = new Vector3(-140f, -122f, 0f);
			giftButton.transform.localPosition = new Vector3(-137f, -224f, 0f);
		}
		else
		{
			// When it is alone in the column, the gift button takes its own spot instead of the
			// -122 slot.
			giftButton.transform.localPosition = new Vector3(-110f, -104f, 0f);
		}
	}

	/// <summary>
	/// Shows the starter pack button only while LimitedTimeManager reports an enabled pack, styling
	/// it by the pack's uiKind and refreshing the remaining-time label each frame; otherwise it
	/// hides the button.
	/// </summary>
	private void checkStarterPack()
	{
		LimitedTimeManager.StarterPackItemInfo packPriceInfo = LimitedTimeManager.GetPackPriceInfo();
		if (packPriceInfo != null && LimitedTimeManager.IsEnableStarterPack(packPriceInfo))
		{
			// uiKind 1 and 4 animate the LimitedPack4_ frames at 10 fps, 5 animates the
			// LimitedPack3_ frames at 20 fps, and 2 and 3 stop the animation and show one fixed
			// sprite. Any other value keeps the previous frame's styling.
			switch (packPriceInfo.uiKind)
			{
			case 1:
				starterPackSpriteAnimation.enabled = true;
				starterPackSpriteAnimation.framesPerSecond = 10;
				starterPackSpriteAnimation.namePrefix = "Btn_Sim_Main_LimitedPack4_";
				starterPackReaminingTimeLabel.gameObject.transform.localPosition = StarterPackLabelPos2;
				break;
			case 3:
				starterPackSpriteAnimation.enabled = false;
				starterPackSpriteAnimation.namePrefix = string.Empty;
				// Assigns the sprite only when it changes, since this runs every frame.
				if (starterPackSprite.spriteName != "Btn_Sim_Main_LimitedPack1")
				{
					starterPackSprite.spriteName = "Btn_Sim_Main_LimitedPack1";
				}
				starterPackReaminingTimeLabel.gameObject.transform.localPosition = StarterPackLabelPos1;
				break;
			case 4:
				starterPackSpriteAnimation.enabled = true;
				starterPackSpriteAnimation.framesPerSecond = 10;
				starterPackSpriteAnimation.namePrefix = "Btn_Sim_Main_LimitedPack4_";
				starterPackReaminingTimeLabel.gameObject.transform.localPosition = StarterPackLabelPos2;
				break;
			case 2:
				starterPackSpriteAnimation.enabled = false;
				starterPackSpriteAnimation.namePrefix = string.Empty;
				if (starterPackSprite.spriteName != "Btn_Sim_Main_LimitedPack2")
				{
					starterPackSprite.spriteName = "Btn_Sim_Main_LimitedPack2";
				}
				starterPackReaminingTimeLabel.gameObject.transform.localPosition = StarterPackLabelPos1;
				break;
			case 5:
				starterPackSpriteAnimation.enabled = true;
				starterPackSpriteAnimation.framesPerSecond = 20;
				starterPackSpriteAnimation.namePrefix = "Btn_Sim_Main_LimitedPack3_";
				starterPackReaminingTimeLabel.gameObject.transform.localPosition = StarterPackLabelPos2;
				break;
			}
			if (!starterPackButton.activeSelf)
			{
				starterPackButton.SetActive(true);
			}
			// Kept for ButtonMessageReceiver, which hands it to the starter pack dialog.
			starterPackRemainingTime = LimitedTimeManager.GetStartPackRemainingTimeLeft(packPriceInfo);
			starterPackReaminingTimeLabel.text = Util.StrRemainingTime(starterPackRemainingTime);
		}
		else if (starterPackButton.activeSelf)
		{
			starterPackButton.SetActive(false);
		}
	}

	/// <summary>
	/// now is whole seconds since the Unix epoch on the PST clock, and both ends of the window are
	/// excluded. With start 1000 and end 4600, now 1000 hides the button and now 1001 shows 3599
	/// seconds left. The button also stays hidden during the tutorial and when
	/// CurrentPlayer.IsPlayer() is false.
	/// </summary>
	private void checkSpecialOffer()
	{
		long now = (long)(DinoDateTime.GetDinosaurPstTime(false) - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
		if (now > specialOfferStartTime && now < specialOfferEndTime && !TutorialController.InTutorialNow() && CurrentPlayer.IsPlayer())
		{
			specialOfferButton.SetActive(true);
			switch (specialOfferUiKind)
			{
			case 1:
				specialOfferSprite.spriteName = "Btn_Sim_Main_LimitedDiscount1";
				break;
			case 2:
				SetSpecialOfferCharaSprite();
				break;
			}
			long remaining = specialOfferEndTime - now;
			specialOfferReaminingTimeLabel.text = Util.StrRemainingTime((int)remaining);
		}
		else
		{
			specialOfferButton.SetActive(false);
		}
	}

	/// <summary>
	/// Builds the sprite name from the egg id padded to at least three digits, so egg 7 gives
	/// Btn_Sim_Main_LimitedDiscount007. An egg of 0, or a name not found in the loaded atlas, falls
	/// back to Btn_Sim_Main_LimitedDiscount2. The atlas is assigned before the name so the name
	/// resolves against it.
	/// </summary>
	private void SetSpecialOfferCharaSprite()
	{
		UIAtlas atlas = Resources.Load<UIAtlas>("Atlas/Icon/SpecialOfferDragonIconAtlas");
		string spriteName = $"Btn_Sim_Main_LimitedDiscount{specialOfferAvailableEgg:000}";
		if (specialOfferAvailableEgg == 0 || atlas.GetSprite(spriteName) == null)
		{
			spriteName = "Btn_Sim_Main_LimitedDiscount2";
		}
		specialOfferSprite.atlas = atlas;
		specialOfferSprite.spriteName = spriteName;
	}

	/// <summary>
	/// IsEnableDailyBonus is checked first in the condition, so masterDailyBonusInfo is known to be
	/// non-null below. From one day left, the label shows days and hours; below one day it shows
	/// two-digit hours, minutes and seconds, so 3725 s gives 01, 02, 05.
	/// </summary>
	private void CheckDailyBonusButton()
	{
		if (IsEnableDailyBonus() && !TutorialController.InTutorialNow() && CurrentPlayer.IsPlayer())
		{
			dailyBonusButton.SetActive(true);
			string remainingText = string.Empty;
			DailyBonusInfo masterDailyBonusInfo = DApiReceiverData.masterDailyBonusInfo;
			// The cast truncates toward zero, so 0.9 s left already counts as 0 and the label
			// shows all zeros.
			int remainingSec = (int)(masterDailyBonusInfo.endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
			if (remainingSec > 0)
			{
				int days = remainingSec / DinoDateTime.OneDaySec;
				if (0 < days)
				{
					int hours = (remainingSec - days * DinoDateTime.OneDaySec) / 3600;
					if (hours < 0)
					{
						hours = 0;
					}
					remainingText = string.Format(Localization.Get("ArenaBattleSeasonInfoDay"), days, hours);
				}
				else
				{
					int hours = remainingSec / 3600;
					int minutes = (remainingSec - 3600 * hours) / 60;
					int seconds = remainingSec - 3600 * hours - minutes * 60;
					remainingText = string.Format(Localization.Get("ArenaBattleSeasonInfoHour"), hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
				}
			}
			else
			{
				remainingText = string.Format(Localization.Get("ArenaBattleSeasonInfoHour"), "00", "00", "00");
			}
			// Writes the label only when the text changes.
			if (dailyBonusReaminingTimeLabel.text != remainingText)
			{
				dailyBonusReaminingTimeLabel.text = remainingText;
			}
		}
		else
		{
			dailyBonusButton.SetActive(false);
		}
	}

	/// <summary>
	/// True only when the master info and its details exist and the current time lies within begin
	/// and end, with both ends included.
	/// </summary>
	private bool IsEnableDailyBonus()
	{
		DailyBonusInfo masterDailyBonusInfo = DApiReceiverData.masterDailyBonusInfo;
		DailyBonusData dailyBonusData = DApiReceiverData.playerData.dailyBonusData;
		DateTime dinosaurPstTime = DinoDateTime.GetDinosaurPstTime(false);
		if (masterDailyBonusInfo == null || masterDailyBonusInfo.infoDetails == null)
		{
			return false;
		}
		if (dinosaurPstTime < masterDailyBonusInfo.beginDatetime || masterDailyBonusInfo.endDatetime < dinosaurPstTime)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shows the gift button while active gifts exist, unless GiftButtonClose was called, the
	/// tutorial is running or CurrentPlayer.IsPlayer() is false.
	/// </summary>
	private void CheckGiftButton()
	{
		if (GiftManager.ExistsActiveGiftList() && !isGiftClose && !TutorialController.InTutorialNow() && CurrentPlayer.IsPlayer())
		{
			giftButton.SetActive(true);
		}
		else
		{
			giftButton.SetActive(false);
		}
	}

	/// <summary>
	/// Static entry that reloads discount info on the live instance stored in Awake.
	/// </summary>
	public static void ResetSetLimitedDiscountInfo()
	{
		_topRightButtonManager.SetLimitedDiscountInfo();
	}

	/// <summary>
	/// Copies the enabled discount into the offer fields and passes it to
	/// LimitedTimeManager.SetDiscountPackDiscountInfo. With no discount, it zeroes every field, so
	/// checkSpecialOffer hides the button and clicks on it open nothing.
	/// </summary>
	private void SetLimitedDiscountInfo()
	{
		MasterLimitedDiscountInfo enableLimitedDiscountInfo = LimitedTimeManager.GetEnableLimitedDiscountInfo();
		if (enableLimitedDiscountInfo != null)
		{
			specialOfferStartTime = enableLimitedDiscountInfo.startTime;
			specialOfferEndTime = enableLimitedDiscountInfo.endTime;
			specialOfferAvailableJewel = enableLimitedDiscountInfo.availableJewel;
			specialOfferUiKind = enableLimitedDiscountInfo.uiKind;
			specialOfferAvailableEgg = enableLimitedDiscountInfo.availableEgg;
			LimitedTimeManager.SetDiscountPackDiscountInfo(enableLimitedDiscountInfo);
		}
		else
		{
			specialOfferStartTime = 0L;
			specialOfferEndTime = 0L;
			specialOfferAvailableJewel = 0;
			specialOfferUiKind = 0;
			specialOfferAvailableEgg = 0;
		}
	}

	/// <summary>
	/// Hides the gift button from the next Update on, for every instance, because the flag is
	/// static.
	/// </summary>
	public static void GiftButtonClose()
	{
		isGiftClose = true;
	}
}
