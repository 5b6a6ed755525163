/*
 * Builds the clan ranking dialog. Initalize fills the season header. It then either shows the
 * level notice or starts an API request whose result comes back by message to
 * GetRankingInfoReceiver. The receiver stores the list and starts SetClanRankingListView. That
 * coroutine works out each guild's rank change from a stored snapshot, rewrites the two snapshots
 * in DApiReceiverData.leagueData, and then enables the wrap content. Rows are filled lazily by
 * OnInitializeItem, which reads _clanRankingList, _diffRank and _userGuildId, so these must be set
 * before InitWrapContent raises _existsData.
 */
using UnityEngine;
using DinosaurLib;
using ArenaBattle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using GuildTopRankInfo = DinosaurLib.GuildTopRankInfo;
using ClanMasterRanking = DinosaurLib.ClanMasterRanking;
using ClanDetailRanking = DinosaurLib.ClanDetailRanking;

public class ClanRanking : MonoBehaviour {
		
	[SerializeField]
	private UILabel _preSeasonTop;
	
	[SerializeField]
	private UILabel _seasonEndsInTop;
	[SerializeField]
	private UILabel _seasonEndsInTopCaption;
	[SerializeField]
	private UIGrid _rankingGrid;
	[SerializeField]
	private GameObject _rankingGridParent;
	[SerializeField]
	private GameObject _rankingPrize;
	[SerializeField]
	private GameObject _clanInfoButton;
	[SerializeField]
	private GameObject _clanEventButton;
	[SerializeField]
	private GameObject _notEnoughLvNoticePanel;
	[SerializeField]
	private UILabel _notEnoughLvNoticeLabelShort;

	public static Semaphore _pool;
	private GameObject _root;
	[SerializeField]
	UIWrapContent con;
	private List<GuildTopRankInfo> _clanRankingList;
	private int _userGuildId = 0;
	private int[] _diffRank;
	/// <summary>
	/// Stays false until InitWrapContent subscribes the row callback; both OnInitializeItem and
	/// OnDestroy check it.
	/// </summary>
	bool _existsData = false;

	/// <summary>
	/// The wrap content starts hidden so no rows are built before ranking data arrives.
	/// </summary>
	void Awake(){
		_preSeasonTop.gameObject.SetActive(false);
		con.gameObject.SetActive(false);
	}

	/// <summary>
	/// Players below DApiReceiverData.masterGuildMinLv never send a request. Otherwise the loading
	/// indicator is shown here and hidden again in GetRankingInfoReceiver.
	/// </summary>
	public void Initalize(GameObject root)
	{
		_pool = new Semaphore(1, 1);		
		_root = root;
        _existsData = false;

		SetInfo();
		
		if (CalcPlayerLv.CalcLv() < DApiReceiverData.masterGuildMinLv) {
			SetupNotEnoughLvNoticePanel();
		} else {
			NowLoading.SetLoadingDragon(true, true);
			// A player with no guild info sends guild id 0.
			int guildId = 0;
			if (GuildManager.guildBaseInfo != null) {
				guildId = GuildManager.guildBaseInfo.id;
			}
			GetRankingInfo(guildId);
		}
	}
    /// <summary>
    /// Hides the prize and info buttons and fills the notice by inserting the minimum level into
    /// the localized format.
    /// </summary>
    public void SetupNotEnoughLvNoticePanel() {
        _rankingPrize.SetActive(false);
        _clanInfoButton.SetActive(false);
        _clanEventButton.SetActive(false);
        _notEnoughLvNoticePanel.SetActive(true);
        _notEnoughLvNoticeLabelShort.text = string.Format(Localization.Get("GuildRankingNotEnoughLvNotice"), DApiReceiverData.masterGuildMinLv);
    }

	/// <summary>
	/// Button names arrive as val. Input is dropped while a dialog is busy, and names not listed
	/// here do nothing. Each case requests placement content for its own tag.
	/// </summary>
	public void ButtonMessageReceiver(string val) {
		DebugPlayMode.Log("ButtonMessageReceiver val:" + val);
		if (Dialog.BusyDialog()) return;
		switch (val) {
		case "RankingPrize":
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanRankingPrize, true, null);
			break;
		case "ClanInfoBtn":
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanRankingInfo, true, null);
			break;
		case "ClanEventButton":
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.ClanEventInfo, true, null);
			break;
		}
	}

	/// <summary>
	/// During a ranking season this shows the end countdown and the prize button; otherwise it
	/// shows the pre-season text and hides the prize button.
	/// </summary>
	void SetInfo(){
		MasterGuildBase guildBase = DApiReceiverData.masterGuildBase;
		if(guildBase != null && GuildManager.IsGuildRankingSeason()) {
			_seasonEndsInTopCaption.text = Localization.Get("GuildRankingSeasonEnd");
			_seasonEndsInTop.text = CalcSeasonEndsIn(guildBase.rankingEndDate);
			
			_preSeasonTop.gameObject.SetActive(false);
			_rankingPrize.SetActive(true);
		} else {
			_seasonEndsInTopCaption.text = Localization.Get("LeagueRankingSeasonNext");
			_seasonEndsInTop.text = string.Empty;
			_preSeasonTop.text = Localization.Get("LeagueRankingPreSeason");
			
			_preSeasonTop.gameObject.SetActive(true);
			_rankingPrize.SetActive(false);
		}
	}
	
	/// <summary>
	/// Splits the remaining seconds into whole days and leftover hours using integer division. If
	/// OneDaySec is 86400, then 90000 seconds gives 1 day and (90000 - 86400) / 3600 = 1 hour. The
	/// hour part is added only when it is nonzero. Under one day only hours are shown, so 1800
	/// seconds shows 0 hours.
	/// </summary>
	private string CalcSeasonEndsIn(DateTime endDatetime) {
		string endsIn = string.Empty;
		int countSec = (int)(endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
		int countDay = countSec / DinoDateTime.OneDaySec;
		if (0 < countDay) {
			endsIn = string.Format(Localization.Get("BreedBoostDay"), countDay);
			int countHour = (countSec - countDay * DinoDateTime.OneDaySec) / 3600;				
			if (0 < countHour) {
				endsIn += " " + string.Format(Localization.Get("BreedBoostHour"), countHour);
			}
		} else {
			int countHour = countSec / 3600;
			endsIn = string.Format(Localization.Get("BreedBoostHour"), countHour);
		}
		return endsIn;
	}

	public void GetRankingInfo(int guildId) {
		// A new DApiAccess component is added on each call. SetSendMsg names the receiver method
		// as a string, so renaming GetRankingInfoReceiver breaks the callback.
		DApiAccess dApiAccess = gameObject.AddComponent<DApiAccess>();
		dApiAccess.SetSendMsg(gameObject, "GetRankingInfoReceiver");
		StartCoroutine(dApiAccess.GetRankingInfo(guildId));
	}

	private void GetRankingInfoReceiver(DApiAccessResult p) {
		string msg = string.Format("GetRankingInfoReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log (msg);
				
		// Only a successful result with data fills the list, and the cast expects a List of
		// GuildTopRankInfo. The loading indicator below is cleared in every case.
		if (p.code == DApiAccessResult.EnumResult.RECEV_OK && p.apiObjData != null) {
			_clanRankingList = (List<GuildTopRankInfo>)p.apiObjData;
                
			StartCoroutine(SetClanRankingListView());
		}
		
		NowLoading.SetLoadingDragon(false, true);
	}
	
	private IEnumerator SetClanRankingListView() {
		LeagueInfo leagueInfo = DApiReceiverData.leagueInfo;
		ClanMasterRanking preClanRanking = DApiReceiverData.leagueData.preClanRanking;
		ClanMasterRanking comClanRanking = DApiReceiverData.leagueData.comClanRanking;
		
		// An empty list or a null first entry skips all work, which leaves the wrap content
		// hidden.
		if(_clanRankingList != null && 0 < _clanRankingList.Count && _clanRankingList[0] != null) {
			int i = 0;
			// _diffRank is sized to the list so that one index addresses both a guild's entry and
			// its change.
			_diffRank = new int[_clanRankingList.Count];
			_userGuildId = GuildManager.GetGuildId();
			
			// 前回との順位の変動があるか?
			bool isFluct = CheckFluctRank(leagueInfo, _clanRankingList, preClanRanking);
			
			// When the ranking moved since the last fetch, the change is measured against
			// preClanRanking, which holds that previous fetch. Otherwise it is measured against
			// comClanRanking, which holds the ranking from before the last detected change, so the
			// arrows keep showing that change.
			for(i = 0; i < _diffRank.Length; i++) {
				GuildTopRankInfo clanRankingInfo = _clanRankingList[i];
				if(isFluct) {
					_diffRank[i] = GetDiffRank(leagueInfo.infoBase, preClanRanking, clanRankingInfo.guildId, clanRankingInfo.ranking);
				} else {
					_diffRank[i] = GetDiffRank(leagueInfo.infoBase, comClanRanking, clanRankingInfo.guildId, clanRankingInfo.ranking);
				}
			}
			
			// Order matters here: UpdateComRankings may copy the old preClanRanking into
			// comClanRanking, so it must run before UpdatePreRankings replaces it with the new
			// list.
			UpdateComRankings(leagueInfo.infoBase, _clanRankingList, isFluct);
			UpdatePreRankings(leagueInfo.infoBase, _clanRankingList, isFluct);

			// Waits one frame before setting up the wrap content.
			yield return null;
			InitWrapContent();
		}
        DebugPlayMode.Log("[DD-1966]itemSize:" + con.itemSize + ", minIndex:" + con.minIndex + ", maxIndex:" + con.maxIndex);
        yield return null;
	}
    private void InitWrapContent()
    {
        _existsData = true;
        con.onInitializeItem += OnInitializeItem;
        // Rows use negative real indexes from 0 down to -(Count - 1); with 20 guilds minIndex is
        // -19.
        con.minIndex = -1 * (_clanRankingList.Count - 1);
        con.DisableUnuseChild();
        con.gameObject.SetActive(true);
    }
    private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (!_existsData) return;

        ClanRankingCard crCard = go.GetComponent<ClanRankingCard>();
        // A realIndex of -4 maps to list entry 4; the bound check skips indexes past the end of
        // the list.
        int idx = (-1) * realIndex;
        if (idx < _clanRankingList.Count)
        {
            crCard.Initalize(_clanRankingList[idx], _userGuildId, _diffRank[idx], idx, gameObject);
        }
    }
	/// <summary>
	/// Creates a card from the prefab under the ranking grid. Cards stack downward by cellHeight
	/// per index and are named with a three-digit index, such as List007.
	/// </summary>
	private ClanRankingCard AddClanRankingList(GuildTopRankInfo clanRankingInfo, int userGuildId, int diffRank, int index) {

		GameObject gameObj = UnityEngine.Object.Instantiate(Resources.Load(ClanRankingCard.PB_PATH)) as GameObject;
		gameObj.transform.parent = _rankingGrid.gameObject.transform;
		
		gameObj.name = string.Format("List{0:d3}", index);
		gameObj.transform.localPosition = Vector3.down * _rankingGrid.cellHeight * index;
		gameObj.transform.localScale = Vector3.one;
		gameObj.transform.localRotation = Quaternion.identity;
		ClanRankingCard crCard = gameObj.GetComponent<ClanRankingCard>();
		crCard.Initalize(clanRankingInfo, userGuildId, diffRank, index, gameObject);
		
		return crCard;
	}
	
	/// <summary>
	/// Reports a change only when the snapshot belongs to the current league match and the count of
	/// exact guild-and-rank matches differs from the snapshot's length. For example, a snapshot of
	/// 3 entries with 2 exact matches gives 2 != 3, so the result is true. New guilds that are
	/// absent from the snapshot do not by themselves count as a change.
	/// </summary>
	private bool CheckFluctRank(LeagueInfo leagueInfo, List<GuildTopRankInfo> clanRankingList, ClanMasterRanking preClanRanking) {
		bool isFluctRank = false;
		if(leagueInfo.infoBase != null && preClanRanking != null && 
			   leagueInfo.infoBase.id == preClanRanking.leagueMatchId) {
			
			int sameRankCount = 0;
			foreach (ClanDetailRanking dr in preClanRanking.detailRankings) {
				foreach (GuildTopRankInfo r in clanRankingList) {
					if (dr.guildId == r.guildId && dr.ranking == r.ranking) {
						sameRankCount++;
					}
				}
			}
			
			if(sameRankCount != preClanRanking.detailRankings.Length) {
				isFluctRank = true;
			}
		}
		
		return isFluctRank;
	}
	
	/// <summary>
	/// Returns old rank minus new rank, so moving from 5 to 3 gives 2 and from 3 to 5 gives -2. A
	/// guild missing from a snapshot of the same match gets 1000, which ClanRankingCard reads as
	/// Rank.RankIn. A null snapshot, or one from another match, gives 0.
	/// </summary>
	private int GetDiffRank(LeagueInfoBase infoBase, ClanMasterRanking preClanRanking, int guildId, int ranking) {
		int diffRank = 0;
		if(infoBase != null && preClanRanking != null && 
			   infoBase.id == preClanRanking.leagueMatchId) {
			
			diffRank = 1000;
			
			foreach (ClanDetailRanking dr in preClanRanking.detailRankings) {
				if (guildId == dr.guildId) {
					diffRank = dr.ranking - ranking;
					break;
				}
			}
		}
		
		return diffRank;
	}
	
	/// <summary>
	/// The baseline is rebuilt from the new list when it is absent or belongs to another match.
	/// After a detected change it takes a copy of the previous fetch; otherwise it is left as it
	/// is.
	/// </summary>
	private void UpdateComRankings(LeagueInfoBase infoBase, List<GuildTopRankInfo> clanRankingList, bool isFluct) {
		if(infoBase != null) {
			ClanMasterRanking pre = DApiReceiverData.leagueData.preClanRanking;
			ClanMasterRanking com = DApiReceiverData.leagueData.comClanRanking;
			
			ClanMasterRanking clanRankings = null;		
			if(com == null || infoBase.id != com.leagueMatchId) {
				clanRankings = CopyClanRanking(infoBase.id, clanRankingList);
			} else if(isFluct) {
				clanRankings = CopyClanRanking(pre);
			} else {
				// 前回と同じなら変更しない
			}
			
			if(clanRankings != null) {
				DApiReceiverData.leagueData.comClanRanking = clanRankings;
			}
		}
	}
	
	/// <summary>
	/// Whenever league info exists, the previous-fetch snapshot becomes a copy of the new list.
	/// </summary>
	private void UpdatePreRankings(LeagueInfoBase infoBase, List<GuildTopRankInfo> clanRankingList, bool isFluct) {
		if(infoBase != null) {
			ClanMasterRanking clanRankings = CopyClanRanking(infoBase.id, clanRankingList);
			DApiReceiverData.leagueData.preClanRanking = clanRankings;
		}
	}
	
	/// <summary>
	/// Both overloads build new ClanDetailRanking objects, so the stored snapshots share no entries
	/// with the API list or with each other.
	/// </summary>
	private ClanMasterRanking CopyClanRanking(int id, List<GuildTopRankInfo> clanRankingList) {
		ClanMasterRanking clanRankings = new ClanMasterRanking();
		clanRankings.leagueMatchId = id;
		clanRankings.detailRankings = new ClanDetailRanking[clanRankingList.Count];
		for(int i = 0; i < clanRankingList.Count; i++) {
			clanRankings.detailRankings[i] = new ClanDetailRanking();
			clanRankings.detailRankings[i].guildId = clanRankingList[i].guildId;
			clanRankings.detailRankings[i].ranking = clanRankingList[i].ranking;
		}
		return clanRankings;
	}
	
	private ClanMasterRanking CopyClanRanking(ClanMasterRanking clanRankings) {
		ClanMasterRanking newRankings = new ClanMasterRanking();
		newRankings.leagueMatchId = clanRankings.leagueMatchId;
		newRankings.detailRankings = new ClanDetailRanking[clanRankings.detailRankings.Length];
		for(int i = 0; i < newRankings.detailRankings.Length; i++) {
			newRankings.detailRankings[i] = new ClanDetailRanking();
			newRankings.detailRankings[i].guildId = clanRankings.detailRankings[i].guildId;
			newRankings.detailRankings[i].ranking = clanRankings.detailRankings[i].ranking;
		}
		return newRankings;
	}
    /// <summary>
    /// Unsubscribes only if InitWrapContent has subscribed.
    /// </summary>
    private void OnDestroy()
    {
        if (_existsData)
        {
            con.onInitializeItem -= OnInitializeItem;
        }
    }
}
