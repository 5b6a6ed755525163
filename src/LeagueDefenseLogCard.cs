/*
 * Fills one defense-log row from a league battle log entry with the attacker's level, name, point
 * change, a relative days/hours time and win or lose styling. It also passes a revenge tap back to
 * the dialog that created it. The creating dialog calls Initalize, which stores the entry and that
 * dialog's GameObject and fills the labels at once; later button messages are forwarded to that
 * GameObject.
 */
using System;
using UnityEngine;

public class LeagueDefenseLogCard : MonoBehaviour
{
	private GameObject _root;

	private ArenaBattle.DinoArenaBattleLeagueLogBase _battleData;

	private int _index;

	public const string PB_PATH = "Prefab/Dialog/LeagueDefenseLogCard";

	[SerializeField]
	private UILabel _level;

	[SerializeField]
	private UILabel _nickName;

	[SerializeField]
	private UILabel _point;

	[SerializeField]
	private UILabel _time;

	[SerializeField]
	private UISprite _cardBg;

	[SerializeField]
	private UISprite _charaFrame;

	[SerializeField]
	private UISprite _charaIcon;

	[SerializeField]
	private GameObject loseFrame;

	[SerializeField]
	private GameObject winFrame;

	[SerializeField]
	private GameObject revengeButton;

	public void Initalize(ArenaBattle.DinoArenaBattleLeagueLogBase battleData, int index, GameObject root)
	{
		_root = root;
		_battleData = battleData;
		_index = index;
		SetData();
	}

	private void SetData()
	{
		// A dragonId of zero or less returns before any field is written, so the row keeps
		// whatever the prefab shows.
		if (_battleData.dragonId <= 0)
		{
			return;
		}
		_cardBg.spriteName = "Bg_Battle_Mlt_RankinglistBase";
		_charaFrame.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(_battleData.dragonId), Dinosaur.AttributeIconStatus.Thumbnail);
		_charaIcon.spriteName = Dinosaur.DinosaurIconName(_battleData.dragonId, Dinosaur.DinoStatus.Battle1St);
		int level = CalcPlayerLv.CalcLv(_battleData.exp);
		_level.text = level.ToString();
		_nickName.text = _battleData.name;
		_time.text = CalcTime(_battleData.actionDatetime);
		_point.text = _battleData.fluctuationPoint.ToString();
		// A positive change gets full white and the win frame; zero or negative gets a grey tint
		// (228) and the lose frame, so a 0-point entry shows as a loss.
		if (_battleData.fluctuationPoint > 0)
		{
			_cardBg.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
			loseFrame.SetActive(false);
			winFrame.SetActive(true);
		}
		else
		{
			_cardBg.color = new Color32(228, 228, 228, byte.MaxValue);
			loseFrame.SetActive(true);
			winFrame.SetActive(false);
		}
	}

	/// <summary>
	/// Elapsed seconds are truncated, then divided into whole days; integer division drops
	/// remainders, so 5,400 seconds with no full day gives 5,400 / 3600 = 1 hour, and anything
	/// under an hour shows 0 hours. After whole days, the leftover hours are appended only when
	/// they are not 0.
	/// </summary>
	private string CalcTime(DateTime actionTime)
	{
		string result = string.Empty;
		DateTime dinosaurPstTime = DinoDateTime.GetDinosaurPstTime(false);
		TimeSpan timeSpan = dinosaurPstTime - actionTime;
		int diffSec = (int)timeSpan.TotalSeconds;
		int diffDay = diffSec / DinoDateTime.OneDaySec;
		if (0 < diffDay)
		{
			result = string.Format(Localization.Get("BreedBoostDay"), diffDay);
			int diffHour = (diffSec - diffDay * DinoDateTime.OneDaySec) / 3600;
			if (0 < diffHour)
			{
				result = result + " " + string.Format(Localization.Get("BreedBoostHour"), diffHour);
			}
		}
		else
		{
			int diffHour = diffSec / 3600;
			result = string.Format(Localization.Get("BreedBoostHour"), diffHour);
		}
		return result;
	}

	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		if (val != null && val == "RevengeButton")
		{
			// _root is the dialog's GameObject, so SendMessage calls its OnRevengeButton with this
			// entry.
			_root.SendMessage("OnRevengeButton", _battleData);
		}
	}
}
