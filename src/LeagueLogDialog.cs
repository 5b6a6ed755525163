/*
 * Shows two scrolling lists of league battle logs, defense and attack, under a two-tab header.
 * Initalize sets up the tab with ChangeTab as its callback and starts one coroutine per list. Each
 * coroutine reads leagueInfo, waits a frame, swaps in a fresh grid, fills it with one card per log
 * and schedules a layout pass. Switching tabs shows one list root and hides the other. A revenge
 * tap on a defense card arrives here as OnRevengeButton and opens the battle page.
 */
using ArenaBattle;
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

public class LeagueLogDialog : Dialog
{
	[SerializeField]
	private UIGrid _denfenseGrid;

	[SerializeField]
	private GameObject _defenseGridParent;

	[SerializeField]
	private UIGrid _attackGrid;

	[SerializeField]
	private GameObject _attackGridParent;

	public LeagueLogCategoryTab tab;

	public static Semaphore _pool;

	public const string PB_PATH = "Prefab/Dialog/LeagueLogDialog";

	public GameObject denfense;

	public GameObject attack;

	public void Initalize(LeagueLogCategoryTab.TAB catetab)
	{
		LeagueLogDialog._pool = new Semaphore(1, 1);
		SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		tab.Initalize(catetab, new Action(ChangeTab));
		base.StartCoroutine(SetDefenseListView());
		base.StartCoroutine(SetAttackListView());
	}

	private void ChangeTab()
	{
		SetActive();
		base.StartCoroutine(Reposition());
	}

	private IEnumerator SetDefenseListView()
	{
		// leagueInfo is read before the frame wait, so the list shows the data present when the
		// dialog opened.
		LeagueInfo leagueInfo = DinosaurLib.DApiReceiverData.leagueInfo;
		yield return null;
		Vector3 localpos = _denfenseGrid.transform.localPosition;
		float width = _denfenseGrid.cellWidth;
		float cellHeight = _denfenseGrid.cellHeight;
		int maxPerLine = _denfenseGrid.maxPerLine;
		UIGrid.Arrangement arrangement = _denfenseGrid.arrangement;
		// The prefab's grid is destroyed and rebuilt with the same position, arrangement, cell
		// size and maxPerLine, so each build starts from an empty grid; Destroy takes effect at
		// the end of the frame.
		UnityEngine.Object.Destroy(_denfenseGrid.gameObject);
		_denfenseGrid = new GameObject("Grid").AddComponent<UIGrid>();
		_denfenseGrid.transform.parent = _defenseGridParent.transform;
		_denfenseGrid.transform.localScale = Vector3.one;
		_denfenseGrid.transform.localRotation = Quaternion.identity;
		_denfenseGrid.transform.localPosition = localpos;
		_denfenseGrid.arrangement = arrangement;
		_denfenseGrid.cellWidth = width;
		_denfenseGrid.cellHeight = cellHeight;
		_denfenseGrid.maxPerLine = maxPerLine;
		// A null leagueInfo or log array only logs a message; the grid stays empty but is still
		// laid out.
		if (leagueInfo != null && leagueInfo.defenseLogs != null)
		{
			int index = 0;
			foreach (DinoArenaBattleLeagueLogBase battleData in leagueInfo.defenseLogs)
			{
				LeagueDefenseLogCard card = AddDefenseList(battleData, index);
				index++;
			}
		}
		else
		{
			Debug.Log("no data from DefenseList");
		}
		base.StartCoroutine(Reposition());
		yield break;
	}

	private LeagueDefenseLogCard AddDefenseList(DinoArenaBattleLeagueLogBase battleData, int index)
	{
		GameObject cardObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Dialog/LeagueDefenseLogCard")) as GameObject;
		cardObject.transform.parent = _denfenseGrid.gameObject.transform;
		// Names are zero-padded to three digits, so index 7 gives "List007", while index 1000
		// gives "List1000".
		cardObject.name = string.Format("List{0:d3}", index);
		cardObject.transform.localPosition = Vector3.zero;
		cardObject.transform.localScale = Vector3.one;
		cardObject.transform.localRotation = Quaternion.identity;
		LeagueDefenseLogCard card = cardObject.GetComponent<LeagueDefenseLogCard>();
		// Passing this dialog's GameObject lets the card's SendMessage reach OnRevengeButton
		// below.
		card.Initalize(battleData, index, base.gameObject);
		return card;
	}

	private IEnumerator SetAttackListView()
	{
		LeagueInfo leagueInfo = DinosaurLib.DApiReceiverData.leagueInfo;
		yield return null;
		Vector3 localpos = _attackGrid.transform.localPosition;
		float width = _attackGrid.cellWidth;
		float cellHeight = _attackGrid.cellHeight;
		int maxPerLine = _attackGrid.maxPerLine;
		UIGrid.Arrangement arrangement = _attackGrid.arrangement;
		UnityEngine.Object.Destroy(_attackGrid.gameObject);
		_attackGrid = new GameObject("Grid").AddComponent<UIGrid>();
		_attackGrid.transform.parent = _attackGridParent.transform;
		_attackGrid.transform.localScale = Vector3.one;
		_attackGrid.transform.localRotation = Quaternion.identity;
		_attackGrid.transform.localPosition = localpos;
		_attackGrid.arrangement = arrangement;
		_attackGrid.cellWidth = width;
		_attackGrid.cellHeight = cellHeight;
		_attackGrid.maxPerLine = maxPerLine;
		if (leagueInfo != null && leagueInfo.attackLogs != null)
		{
			Debug.Log("attackLogs: " + leagueInfo.attackLogs.Length);
			int index = 0;
			foreach (DinoArenaBattleLeagueLogBase battleData in leagueInfo.attackLogs)
			{
				LeagueAttackLogCard card = AddAttackList(battleData, index);
				index++;
			}
		}
		else
		{
			Debug.Log("no data from attackLogs");
		}
		base.StartCoroutine(Reposition());
		yield break;
	}

	private LeagueAttackLogCard AddAttackList(DinoArenaBattleLeagueLogBase battleData, int index)
	{
		GameObject cardObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/Dialog/LeagueAttackLogCard")) as GameObject;
		cardObject.transform.parent = _attackGrid.gameObject.transform;
		cardObject.name = string.Format("List{0:d3}", index);
		cardObject.transform.localPosition = Vector3.zero;
		cardObject.transform.localScale = Vector3.one;
		cardObject.transform.localRotation = Quaternion.identity;
		LeagueAttackLogCard card = cardObject.GetComponent<LeagueAttackLogCard>();
		card.Initalize(battleData, index, base.gameObject);
		return card;
	}

	/// <summary>
	/// Reads the static tab choice, which LeagueLogCategoryTab sets before it calls ChangeTab.
	/// </summary>
	private void SetActive()
	{
		if (LeagueLogCategoryTab.selectTab == LeagueLogCategoryTab.TAB.DEFENSE)
		{
			denfense.SetActive(true);
			attack.SetActive(false);
		}
		else
		{
			denfense.SetActive(false);
			attack.SetActive(true);
		}
	}

	/// <summary>
	/// Waits a frame so cards added this frame sit under the grid, then lays out the defense grid
	/// and resets its scroll view; _defenseGridParent must carry a UIScrollView.
	/// </summary>
	private IEnumerator Reposition()
	{
		yield return null;
		_denfenseGrid.Reposition();
		UIScrollView defenseScroll = _defenseGridParent.GetComponent<UIScrollView>();
		defenseScroll.ResetPosition();
		yield break;
	}

	private void OnRevengeButton(DinoArenaBattleLeagueLogBase battleData)
	{
		// The battle page is opened with the log's uid before the dialog closes.
		MainGUI.GetMainGUI().OpenLeagueBattlePage(battleData.uid);
		CloseDialog(false, true);
	}

	protected override void AndroidBackButton()
	{
		// Escape counts only on Android; Backspace takes its place in the Windows and macOS
		// editors.
		if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) || ((Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) || (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)))
		{
			CloseDialog(true, true);
		}
	}

	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		// Only the "Close" message is handled; other messages are ignored, and so is any message
		// while a dialog is busy.
		if (val != null && val == "Close")
		{
			CloseDialog(true, true);
		}
	}
}
