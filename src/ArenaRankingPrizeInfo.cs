/*
 * Dialog that lists arena league prizes and shows the time left in the season. Initalize reads the
 * prize list from leagueInfo and sets the countdown. One frame later it builds the cards: the
 * first entry goes into the top grid with the top card prefab, and the rest go into the normal
 * grid. Another frame later both grids are repositioned and the scroll view is reset. Update
 * recomputes the countdown every frame, and egg prize cards call
 * SetArenaRankingPrizeEggRewardDialog to open an egg reward dialog as a child.
 */
using UnityEngine;
using System.Collections;

public class ArenaRankingPrizeInfo : Dialog
{
	public const string PB_PATH = "Prefab/Arena/ArenaRankingPrizeInfo";

	public void Initalize()
	{
		SetAnchorCamera(Dialog.Page_Kind.ARENA);
		_mastermRankingPrizeList = DinosaurLib.DApiReceiverData.leagueInfo.infoBase.leaguePrizeInfo;
		SetEventPeriod();
		StartCoroutine(setPrizeListData());
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ArenaBattlePrize);
	}

	void Update()
	{
		SetEventPeriod();
	}
	
	void SetEventPeriod()
	{
		string eventPriodStr = string.Empty;

		// Seconds left until endDatetime; at zero or below the string stays empty, so the label is
		// cleared.
		int dtTime = (int)(DinosaurLib.DApiReceiverData.leagueInfo.infoBase.endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
		if(dtTime > 0)
		{
			// With one day or more left, the label shows days plus the whole hours remaining after
			// those days.
			int day = dtTime / DinoDateTime.OneDaySec;
			if(0 < day)
			{
				int hour = (dtTime - day * DinoDateTime.OneDaySec) / 3600;
				if(hour < 0){hour = 0;}
				eventPriodStr = string.Format(Localization.Get("ArenaBattleSeasonRemainDay"), day, hour);
			}
			else
			{
				// Under one day, shows hours, minutes and seconds: 3725 seconds gives hour 1, mini
				// 2 and sec 5, formatted as 01, 02, 05.
				int hour = (dtTime / 3600);
				int mini = (dtTime - 3600 * hour) / 60;
				int sec = dtTime - 3600 * hour - mini * 60;
				eventPriodStr = string.Format(Localization.Get("ArenaBattleSeasonRemainHour"), hour.ToString("D2"), mini.ToString("D2"), sec.ToString("D2"));
			}
		}
		// The label is written only when its text changes, which matters because this runs every
		// frame.
		if(eventPriodStr != eventPriod.text)
		{
			eventPriod.text = eventPriodStr;
		}

	}
	IEnumerator setPrizeListData()
	{
		// Waits one frame before building the cards.
		yield return null;
		if(_mastermRankingPrizeList != null)
		{
			int index = 0;
			
			foreach(DinosaurLib.MastermRankingPrize mastermRankingPrize in _mastermRankingPrizeList)
			{
				ArenaRankingPrizeInfoCard acard = addPrizeList(mastermRankingPrize, index); index++;
			}

		}
		StartCoroutine(Reposition());
	}
	
	/// <summary>ランキング報酬情報を追加する</summary>
	private ArenaRankingPrizeInfoCard addPrizeList(DinosaurLib.MastermRankingPrize mastermRankingPrize, int index)
	{
		GameObject cardObject = null;

		// Index 0 is the top entry and uses the top card prefab and grid.
		if(index == 0)
		{
			cardObject = Instantiate(Resources.Load(ArenaRankingPrizeInfoCard.PREFAB_TOP_PF)) as GameObject;
			cardObject.transform.parent = _myGridTop.gameObject.transform;
		}
		else
		{
			cardObject = Instantiate(Resources.Load(ArenaRankingPrizeInfoCard.PREFAB_PF)) as GameObject;
			cardObject.transform.parent = _myGridNormal.gameObject.transform;
		}
		// Names cards by index as List000, List001, and so on.
		cardObject.name = string.Format("List{0:d3}",index);
		cardObject.transform.localPosition = Vector3.zero;
		cardObject.transform.localScale = Vector3.one;
		cardObject.transform.localRotation = Quaternion.identity;
		
		ArenaRankingPrizeInfoCard itemCard = cardObject.GetComponent<ArenaRankingPrizeInfoCard>();
		// Each card receives the dialog's egg handler, which it calls with the egg id when
		// pressed.
		itemCard.Initalize(mastermRankingPrize, SetArenaRankingPrizeEggRewardDialog);
		return itemCard;
	}

	IEnumerator Reposition()
	{
		// Waits another frame before laying out both grids; _myParentGrid must carry a
		// UIScrollView.
		yield return null;
		_myGridTop.Reposition();
		_myGridNormal.Reposition();
		UIScrollView myScroll = _myParentGrid.GetComponent<UIScrollView>();
		myScroll.ResetPosition();
	}
	/// <summary>
	/// ボタン押下時に呼ばれる
	/// </summary>
	/// <param name="val">呼び出すメソッド名</param>
	private void ButtonMessageReceiver(string val)
	{
		// Ignores presses while a dialog is busy.
		if(BusyDialog())
		{
			return;
		}
		
		switch(val)
		{
		case "Close":
			CloseDialog(true,true);
			break;
		}
	}

	private void SetArenaRankingPrizeEggRewardDialog(int dragonId)
	{
		// Opens the egg dialog as a child of this dialog, with unit scale and zero local position.
		GameObject dialogObject = Instantiate(Resources.Load(ArenaRankingPrizeEggRewardDialog.PREFAB_PATH)) as GameObject;
		dialogObject.transform.parent = this.gameObject.transform;
		dialogObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		dialogObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
		dialogObject.transform.localPosition = new Vector3(0, 0, 0);
		ArenaRankingPrizeEggRewardDialog ardlg = dialogObject.GetComponent<ArenaRankingPrizeEggRewardDialog>();
		ardlg.Initialize(dragonId);
	}

	/// <summary>ランキング報酬情報List</summary>
	private DinosaurLib.MastermRankingPrize[] _mastermRankingPrizeList;

	[SerializeField]
	private UIGrid _myGridTop;

	[SerializeField]
	private UIGrid _myGridNormal;

	[SerializeField]
	private GameObject _myParentGrid;

	[SerializeField]
	private UILabel eventPriod;
}
