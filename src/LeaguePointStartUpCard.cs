/*
 * Fills one row of the start-up points list with a log entry's player level, name and the time
 * since the action; Initalize writes the labels at once.
 */
using System;
using UnityEngine;

public class LeaguePointStartUpCard : MonoBehaviour
{
	private GameObject _root;

	private ArenaBattle.DinoArenaBattleLeagueLogBase _battleData;

	private int _index;

	public const string PB_PATH = "Prefab/Dialog/LeaguePointStartUpCard";

	[SerializeField]
	private UILabel _level;

	[SerializeField]
	private UILabel _nickName;

	[SerializeField]
	private UILabel _time;

	public void Initalize(ArenaBattle.DinoArenaBattleLeagueLogBase battleData, int index, GameObject root)
	{
		_root = root;
		_battleData = battleData;
		_index = index;
		SetData();
	}

	private void SetData()
	{
		int level = CalcPlayerLv.CalcLv(_battleData.exp);
		_level.text = level.ToString();
		_nickName.text = _battleData.name;
		_time.text = CalcTime(_battleData.actionDatetime);
	}

	/// <summary>
	/// Builds the same day/hour text as the defense card: whole days from truncated seconds, plus
	/// leftover hours only when they are nonzero. Under one day only hours are shown, so 3,599
	/// seconds reads as 0 hours.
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
		if (val != null && val == "RevengeButton")
		{
		}
	}
}
