/*
 * Shows a league reward with the rank, a frame chosen by prize kind and up to three reward slots,
 * then grants the rewards when OK is pressed. Awake hides both frames. Initalize stores the rank,
 * prize data and a callback, then runs SetKindInfo, SetReward and ShowReward in that order, since
 * ShowReward fills slots that SetReward has already positioned or removed.
 */
using DinosaurLib;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaguePrizeDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/LeaguePrizeDialog";

	[SerializeField]
	public UISprite[] _rewardIcon;

	[SerializeField]
	public UISprite[] _rewardStoneIcon;

	[SerializeField]
	public UILabel[] _rewardWord;

	[SerializeField]
	private UISprite[] rewardFrame;

	[SerializeField]
	private UILabel _info;

	[SerializeField]
	private UILabel _rank;

	[SerializeField]
	private UILabel _rankTopPlayer;

	[SerializeField]
	private UISprite _titleMark;

	[SerializeField]
	private GameObject _leagueFrame;

	[SerializeField]
	private GameObject _topPlayerFrame;

	private Action _act;

	private int _rankValue;

	private DinosaurLib.GiftReceiveData _prizeData;

	/// <summary>
	/// ShowReward indexes this by reward type: coin 0, jewel 1, food 2, exp 3.
	/// </summary>
	private static readonly string[] ICON_NAME = new string[]
	{
		"Icon_Sim_Main_IconStatus1",
		"Icon_Sim_Main_IconStatus2",
		"Icon_Sim_Main_IconStatus3",
		"Icon_Sim_Main_IconStatus5"
	};

	private List<RewardManager.Reward> _reward = new List<RewardManager.Reward>();

	private const string TITLE_MARK_NAME = "Icon_Sim_Dialog_TitlePlayer{0}";

	private const string ICON_NAME_STONE = "Icon_Sim_Dialog_IconClanReward{0}";

	private void Awake()
	{
		_leagueFrame.SetActive(false);
		_topPlayerFrame.SetActive(false);
	}

	public void Initalize(int rank, DinosaurLib.GiftReceiveData prizeData, Action act)
	{
		SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		_info.text = string.Format(Localization.Get("LeaguePrizeDialogInfo"), DinosaurLib.Util.OrdinalNumber(rank));
		_rankValue = rank;
		_prizeData = prizeData;
		_act = act;
		SetKindInfo();
		SetReward();
		ShowReward();
		SoundManager.PlaySE(SoundManager.SE_TYPE.AREA_CLEAR, false, 1f, false);
	}

	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		if (val != null && val == "OKButton")
		{
			// Rewards are granted before the dialog closes, and the callback runs last.
			RewardManager.GetReward(_reward, EffectMeasureManager.JewelAddKind.LeagueReward, _rankValue);
			CloseDialog(true, true);
			if (_act != null)
			{
				_act();
			}
		}
	}

	private void SetKindInfo()
	{
		// Prize kind 7 shows the top-player frame with a title sprite numbered by dValue; every
		// other kind shows the league frame. Only the shown frame's rank label is set.
		if (_prizeData.kind == 7)
		{
			_topPlayerFrame.SetActive(true);
			_titleMark.spriteName = string.Format(TITLE_MARK_NAME, _prizeData.dValue);
			_rankTopPlayer.text = _rankValue.ToString();
		}
		else
		{
			_leagueFrame.SetActive(true);
			_rank.text = _rankValue.ToString();
		}
	}

	private void SetReward()
	{
		// With one reward its frame moves to the second frame's position; with two, the first two
		// frames are placed at x 106 and 302, keeping their y and z. Three keep the prefab layout.
		_reward = RewardManager.GetGoalReward(_prizeData);
		switch (_reward.Count)
		{
		case 1:
		{
			Vector3 localPosition = rewardFrame[1].gameObject.transform.localPosition;
			rewardFrame[0].gameObject.transform.localPosition = localPosition;
			break;
		}
		case 2:
		{
			Vector3 localPosition = rewardFrame[0].gameObject.transform.localPosition;
			rewardFrame[0].gameObject.transform.localPosition = new Vector3(106f, localPosition.y, localPosition.z);
			localPosition = rewardFrame[1].gameObject.transform.localPosition;
			rewardFrame[1].gameObject.transform.localPosition = new Vector3(302f, localPosition.y, localPosition.z);
			break;
		}
		}
		switch (_reward.Count)
		{
		case 1:
			// Unused slots are removed by destroying each icon's parent. Any count other than 1, 2
			// or 3, including an empty list, logs an error and removes nothing.
			UnityEngine.Object.Destroy(_rewardIcon[1].gameObject.transform.parent.gameObject);
			UnityEngine.Object.Destroy(_rewardIcon[2].gameObject.transform.parent.gameObject);
			break;
		case 2:
			UnityEngine.Object.Destroy(_rewardIcon[2].gameObject.transform.parent.gameObject);
			break;
		default:
			DebugPlayMode.LogError("League reward error!");
			return;
		case 3:
			break;
		}
	}

	private void ShowReward()
	{
		int index = 0;
		foreach (RewardManager.Reward reward in _reward)
		{
			// Only three slots exist, so any further rewards are not shown; a type with no case
			// keeps the slot's prefab sprite but still gets its scale and text set.
			if (index >= 3)
			{
				break;
			}
			switch (reward.type)
			{
			case RewardManager.Reward.Type.coin:
				_rewardIcon[index].gameObject.SetActive(true);
				_rewardStoneIcon[index].gameObject.SetActive(false);
				_rewardIcon[index].spriteName = LeaguePrizeDialog.ICON_NAME[0];
				break;
			case RewardManager.Reward.Type.food:
				_rewardIcon[index].gameObject.SetActive(true);
				_rewardStoneIcon[index].gameObject.SetActive(false);
				_rewardIcon[index].spriteName = LeaguePrizeDialog.ICON_NAME[2];
				break;
			case RewardManager.Reward.Type.exp:
				_rewardIcon[index].gameObject.SetActive(true);
				_rewardStoneIcon[index].gameObject.SetActive(false);
				_rewardIcon[index].spriteName = LeaguePrizeDialog.ICON_NAME[3];
				break;
			case RewardManager.Reward.Type.jewel:
				_rewardIcon[index].gameObject.SetActive(true);
				_rewardStoneIcon[index].gameObject.SetActive(false);
				_rewardIcon[index].spriteName = LeaguePrizeDialog.ICON_NAME[1];
				break;
			case RewardManager.Reward.Type.stone:
				_rewardIcon[index].gameObject.SetActive(false);
				_rewardStoneIcon[index].gameObject.SetActive(true);
				_rewardStoneIcon[index].spriteName = string.Format(ICON_NAME_STONE, reward.aValue);
				break;
			}
			// MakePixelPerfect resizes the widget to its sprite, and the saved scale is restored
			// afterwards.
			Vector3 localScale = _rewardIcon[index].transform.localScale;
			_rewardIcon[index].MakePixelPerfect();
			_rewardIcon[index].gameObject.transform.localScale = localScale;
			// The "#,0" format adds group separators, so 12345 shows as "12,345" with the current
			// culture's separator.
			_rewardWord[index].text = string.Empty + string.Format("{0:#,0}", reward.value);
			index++;
		}
	}
}
