/*
 * Shows a summary of defense logs with their summed point change, and records in PlayerPrefs which
 * log ids have been shown so callers can filter them out. Initalize builds the list in a
 * coroutine; each added card also records its id, and the total is written after the loop. The
 * static helpers share two keys: "LEAGUE_MATCH_ID" holds the match the saved ids belong to, and
 * "ShowedDefenseLog" holds the ids as a JSON int array.
 */
using ArenaBattle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class LeaguePointStartUpDialog : Dialog
{
	[SerializeField]
	private UIGrid _pointGrid;

	[SerializeField]
	private GameObject _pointGridParent;

	[SerializeField]
	private UILabel _totalScore;

	public static Semaphore _pool;

	public const string PB_PATH = "Prefab/Dialog/LeaguePointStartupDialog";

	public const string LEAGUE_MATCH_ID = "LEAGUE_MATCH_ID";

	private LeagueInfo leagueInfo;

	public void Initalize(DinoArenaBattleLeagueLogBase[] defenseLogs)
	{
		// This new LeagueInfo serves only to pass the null check in the list build; the logs come
		// from the argument.
		leagueInfo = new LeagueInfo();
		LeaguePointStartUpDialog._pool = new Semaphore(1, 1);
		SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		base.StartCoroutine(SetLeaguePointListView(defenseLogs));
	}

	private IEnumerator SetLeaguePointListView(DinoArenaBattleLeagueLogBase[] defenseLogs)
	{
		yield return null;
		Vector3 localpos = _pointGrid.transform.localPosition;
		float width = _pointGrid.cellWidth;
		float cellHeight = _pointGrid.cellHeight;
		int maxPerLine = _pointGrid.maxPerLine;
		UIGrid.Arrangement arrangement = _pointGrid.arrangement;
		UnityEngine.Object.Destroy(_pointGrid.gameObject);
		_pointGrid = new GameObject("Grid").AddComponent<UIGrid>();
		_pointGrid.transform.parent = _pointGridParent.transform;
		_pointGrid.transform.localScale = Vector3.one;
		_pointGrid.transform.localRotation = Quaternion.identity;
		_pointGrid.transform.localPosition = localpos;
		_pointGrid.arrangement = arrangement;
		_pointGrid.cellWidth = width;
		_pointGrid.cellHeight = cellHeight;
		_pointGrid.maxPerLine = maxPerLine;
		if (leagueInfo != null && defenseLogs != null)
		{
			int index = 0;
			foreach (DinoArenaBattleLeagueLogBase battleData in defenseLogs)
			{
				LeaguePointStartUpCard card = AddLeaguePointList(battleData, index);
				// Ids are saved as their cards are built, so each log shown here is dropped by a
				// later filterDefendLog.
				saveShowedDefenseLog(battleData.id);
				index++;
			}
			_totalScore.text = calTotalPoint(defenseLogs).ToString();
		}
		else
		{
			Debug.Log("no data from DefenseList");
		}
		base.StartCoroutine(Reposition());
		yield break;
	}

	public static void InitShowedDefenseLog(int leagueMatchId)
	{
		// If the saved id is 5 and the new one is 6, the id list is cleared and 6 is stored. With
		// no saved id (-1), the new id is stored without clearing, and a saved 6 with a new 6
		// changes nothing. Clearing on a change keeps ids from an earlier match from filtering out
		// logs of the new one.
		int savedMatchId = PlayerPrefs.GetInt("LEAGUE_MATCH_ID", -1);
		if (savedMatchId != -1 && savedMatchId != leagueMatchId)
		{
			PlayerPrefs.DeleteKey("ShowedDefenseLog");
		}
		if (savedMatchId == -1 || savedMatchId != leagueMatchId)
		{
			PlayerPrefs.SetInt("LEAGUE_MATCH_ID", leagueMatchId);
		}
	}

	public static void saveShowedDefenseLog(int id)
	{
		// Each call rereads and reparses the stored JSON; an id already present returns without
		// writing, and a new one is appended and the whole array written back.
		bool alreadySaved = false;
		int[] arraySavedDefenseDialog = getArraySavedDefenseDialog();
		List<int> savedIds = new List<int>();
		for (int i = 0; i < arraySavedDefenseDialog.Length; i++)
		{
			if (arraySavedDefenseDialog[i] == id)
			{
				alreadySaved = true;
				break;
			}
			savedIds.Add(arraySavedDefenseDialog[i]);
		}
		if (alreadySaved)
		{
			return;
		}
		savedIds.Add(id);
		PlayerPrefs.SetString("ShowedDefenseLog", LitJson.JsonMapper.ToJson(savedIds.ToArray()));
	}

	public static int[] getArraySavedDefenseDialog()
	{
		string json = PlayerPrefs.GetString("ShowedDefenseLog");
		int[] savedIds = LitJson.JsonMapper.ToObject<int[]>(json);
		// A null parse result becomes an empty array so callers can loop without checks.
		if (savedIds == null)
		{
			return new int[0];
		}
		return savedIds;
	}

	public static bool checkIdDefendLogExist(int id)
	{
		bool result = false;
		int[] arraySavedDefenseDialog = getArraySavedDefenseDialog();
		for (int i = 0; i < arraySavedDefenseDialog.Length; i++)
		{
			if (arraySavedDefenseDialog[i] == id)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Keeps input order and drops logs whose id is saved, so saved [3, 4] and ids [2, 3, 5] give
	/// [2, 5]. Each check rereads PlayerPrefs.
	/// </summary>
	public static DinoArenaBattleLeagueLogBase[] filterDefendLog(DinoArenaBattleLeagueLogBase[] defen)
	{
		List<DinoArenaBattleLeagueLogBase> unseenLogs = new List<DinoArenaBattleLeagueLogBase>();
		List<DinoArenaBattleLeagueLogBase> allLogs = new List<DinoArenaBattleLeagueLogBase>(defen);
		int unseenCount = 0;
		foreach (DinoArenaBattleLeagueLogBase defenseLog in allLogs)
		{
			if (!checkIdDefendLogExist(defenseLog.id))
			{
				unseenLogs.Add(defenseLog);
				unseenCount++;
			}
		}
		return unseenLogs.ToArray();
	}

	/// <summary>
	/// Sums the signed changes, so +10 and -4 give 6, and the total can be negative.
	/// </summary>
	private int calTotalPoint(DinoArenaBattleLeagueLogBase[] defenseLogs)
	{
		int total = 0;
		foreach (DinoArenaBattleLeagueLogBase dinoArenaBattleLeagueLogBase in defenseLogs)
		{
			total += dinoArenaBattleLeagueLogBase.fluctuationPoint;
		}
		return total;
	}

	private LeaguePointStartUpCard AddLeaguePointList(DinoArenaBattleLeagueLogBase battleData, int index)
	{
		GameObject cardObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Dialog/LeaguePointStartUpCard")) as GameObject;
		cardObject.transform.parent = _pointGrid.gameObject.transform;
		cardObject.name = string.Format("List{0:d3}", index);
		cardObject.transform.localPosition = Vector3.zero;
		cardObject.transform.localScale = Vector3.one;
		cardObject.transform.localRotation = Quaternion.identity;
		LeaguePointStartUpCard card = cardObject.GetComponent<LeaguePointStartUpCard>();
		card.Initalize(battleData, index, base.gameObject);
		return card;
	}

	private IEnumerator Reposition()
	{
		yield return null;
		_pointGrid.Reposition();
		UIScrollView defenseScroll = _pointGridParent.GetComponent<UIScrollView>();
		defenseScroll.ResetPosition();
		yield break;
	}

	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		if (val != null && val == "OKButton")
		{
			CloseDialog(true, true);
		}
	}
}
