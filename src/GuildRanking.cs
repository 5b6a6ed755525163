/*
 * Shows the guild ranking tab: either a season countdown or a between-seasons notice, plus a
 * recycled list of ranking cards showing each guild's change in rank. GetRankingInfo must finish
 * first, because its receiver stores the list that the first Initialize call turns into the view.
 * SetClanRankingListView works out each guild's rank change against snapshots held in
 * DApiReceiverData.leagueData and refreshes those snapshots. It then sets up a UIWrapContent that
 * fills cards on demand through OnInitializeItem. Tapping a card fetches that guild's info by id
 * and opens the guild info dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class GuildRanking : MonoBehaviour
{
    #region SERIALIZE
	[SerializeField]
	private UILabel		_seasonEndsIn;
	[SerializeField]
	private UILabel		_seasonEndsInCaption;
	[SerializeField]
	private UILabel		_presentationOfInfo;
	[SerializeField]
	private UILabel		_pleaseWaitInfo;
    [SerializeField]
    private UIGrid _rankingGrid;
    [SerializeField]
    private GameObject _rankingGridParent;
    [SerializeField]
    private GameObject _rankingPrize;
    #endregion

    #region MEMBER
    /// <summary>
    /// Filled only by GetRankingInfoReceiver, and stays null until a good reply with data arrives.
    /// </summary>
    private List<GuildTopRankInfo> _clanRankingList;
    private bool initFlag = false;
    private GameObject _root;
	private GuildSettingParam.GuildTreasureState _treasureState;
    private DApiAccess daCardTap;
    [SerializeField]
    private UIWrapContent con;
    private int _userGuildId;
    /// <summary>
    /// Holds the rank change for the guild at the same position in _clanRankingList.
    /// </summary>
    private int[] _diffRank;
    /// <summary>
    /// Becomes true once the wrap content callback is subscribed, and OnInitializeItem and
    /// OnDestroy check it.
    /// </summary>
    private bool _existsData; //ディスポーズ確認用フラグ
    #endregion

    #region UNITY_CALLBACK
    private void Awake()
	{
		// Season labels and the card list stay hidden until SetInfo and InitWrapContent decide
		// what to show.
		_seasonEndsIn.gameObject.SetActive(false);
		_seasonEndsInCaption.gameObject.SetActive(false);
		_presentationOfInfo.gameObject.SetActive(false);
		_pleaseWaitInfo.gameObject.SetActive(false);
	    con.gameObject.SetActive(false);
    }
    #endregion

    #region PUBLIC_METHOD

    //--------------------------------------
    public void Initialize(GameObject root)
    {
        if (initFlag == false)
        {
            initFlag = true;
            _root = root;
            _existsData = false;
            // The list is built only on the first call and only if ranking data is already loaded;
            // later calls refresh the season labels alone.
            if (_clanRankingList != null && 0 < _clanRankingList.Count)
            {
                StartCoroutine(SetClanRankingListView());
            }
		}
		SetInfo();
	}

	//--------------------------------------
	private void SetInfo()
	{
		MasterGuildBase guildBase = DApiReceiverData.masterGuildBase;
		// During a ranking season the countdown and prize are shown; otherwise the two info labels
		// replace them.
		if(guildBase != null && GuildManager.IsGuildRankingSeason()) {
			_seasonEndsInCaption.gameObject.SetActive(true);
			_seasonEndsIn.gameObject.SetActive(true);
			_seasonEndsIn.text = CalcSeasonEndsIn(guildBase.rankingEndDate);
			_presentationOfInfo.gameObject.SetActive(false);
			_pleaseWaitInfo.gameObject.SetActive(false);
			this._rankingPrize.SetActive(true);
			UIAnchor anchor = this._seasonEndsIn.gameObject.GetComponent<UIAnchor>();
			if(anchor != null) {
				anchor.enabled = true;
			}
		}
		else {
			_seasonEndsInCaption.gameObject.SetActive(false);
			_seasonEndsIn.gameObject.SetActive(false);
			_presentationOfInfo.gameObject.SetActive(true);
			_pleaseWaitInfo.gameObject.SetActive(true);
			this._rankingPrize.SetActive(false);
		}
	}
	
	//--------------------------------------
	private string CalcSeasonEndsIn(System.DateTime endDatetime){
		string		str;
		
		str = "";
		
		// Seconds left until the end date, measured from the game's PST clock and truncated to a
		// whole number.
		int total = (int)(endDatetime - DinoDateTime.GetDinosaurPstTime()).TotalSeconds;
		int day = total / DinoDateTime.OneDaySec;
		// Days and leftover hours are shown, and the hour part is left out when it is zero. With a
		// total of 2 days plus 9000 seconds, day is 2 and hour is 2. Under one day only hours
		// print, so 1800 seconds shows 0 hours, and an end date already past gives zero or
		// negative hours.
		if(0 < day){
			//もっぱりは日単位
			str = string.Format(Localization.Get("BreedBoostDay"), day);
			
			int hour = (total - day*DinoDateTime.OneDaySec)/3600;
			if(0 < hour){
				str = str+" "+string.Format(Localization.Get("BreedBoostHour"), hour);
			}
		}
		else{
			//時間単位
			int hour = total / 3600;
			str = string.Format(Localization.Get("BreedBoostHour"), hour);
		}
		return str;
	}

    //-------------------------------------------------
    //ギルドのランキング情報を取得
    public IEnumerator GetRankingInfo(int guildId)
    {
        // Adds a new DApiAccess and yields until its request coroutine ends, so callers can wait
        // on this before calling Initialize.
        DApiAccess act = gameObject.AddComponent<DApiAccess>();
        act.SetSendMsg(gameObject, "GetRankingInfoReceiver");
        yield return StartCoroutine(act.GetRankingInfo(guildId));
    }
    private void GetRankingInfoReceiver(DApiAccessResult p)
    {
        string str = string.Format("GetRankingInfoReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);
        // Any failure code starts the guild dialog's DBError, while a good reply without data
        // keeps the earlier list.
        if (p.code == DApiAccessResult.EnumResult.RECEV_OK)
        {
            if (p.apiObjData != null)
            {
                _clanRankingList = (List<GuildTopRankInfo>)p.apiObjData;
            }
        }
        else
        {
			GuildDialog.GetGuildDialog().StartCoroutine(GuildDialog.GetGuildDialog().DBError());
        }
    }

    //-------------------------------------------------
    #endregion

    #region PRIVATE_METHOD
    //--------------------------------------
    private IEnumerator SetClanRankingListView()
    {
        ArenaBattle.LeagueInfo leagueInfo = DApiReceiverData.leagueInfo;
        ClanMasterRanking preClanRanking = DApiReceiverData.leagueData.preClanRanking;
        ClanMasterRanking comClanRanking = DApiReceiverData.leagueData.comClanRanking;

        if (_clanRankingList != null && 0 < _clanRankingList.Count && _clanRankingList[0] != null)
        {
            

            int index = 0;
            _diffRank = new int[_clanRankingList.Count];

            _userGuildId = GuildManager.GetGuildId();

            // True when the fetched list no longer matches the previous snapshot for this league
            // match, and it picks which snapshot rank changes are measured against.
            // UpdateComRankings must run before UpdatePreRankings below, since it may copy the old
            // preClanRanking that UpdatePreRankings then replaces with the current list.
            bool isFluct = CheckFluctRank(leagueInfo, _clanRankingList, preClanRanking);

            // 前期間と現期間比較して、順位変動分の算出
            for (index = 0; index < _diffRank.Length; index++)
            {
                GuildTopRankInfo clanRankingInfo = _clanRankingList[index];
                // After a change, ranks are compared with the previous fetch. Otherwise they are
                // compared with comClanRanking, which UpdateComRankings set to the baseline used
                // at the last change, so the same changes show again. Example: a guild at 5 in the
                // baseline and at 2 now gets 3.
                if (isFluct)
                {
                    _diffRank[index] = GetDiffRank(leagueInfo.infoBase, preClanRanking, clanRankingInfo.guildId, clanRankingInfo.ranking);
                }
                else
                {
                    _diffRank[index] = GetDiffRank(leagueInfo.infoBase, comClanRanking, clanRankingInfo.guildId, clanRankingInfo.ranking);
                }
            }
            // 現期間のランキング情報を保持
            UpdateComRankings(leagueInfo.infoBase, _clanRankingList, isFluct);
            // 前期間のランキング情報を保持
            UpdatePreRankings(leagueInfo.infoBase, _clanRankingList, isFluct);

            yield return null;
            this.InitWrapContent();
        }
        // Runs even when no list was loaded, so the scroll view is reset in both cases.
        DebugPlayMode.Log("[DD-1966]itemSize:" + this.con.itemSize + ", minIndex:" + this.con.minIndex + ", maxIndex:" + this.con.maxIndex);
        yield return null;
        this._rankingGridParent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void InitWrapContent()
    {
        this._existsData = true;
        // Subscribed once here, and OnDestroy removes it only when _existsData shows it was added.
        this.con.onInitializeItem += OnInitializeItem;
        // Wrap indices run from 0 down to minIndex. For 20 guilds minIndex is -19, and realIndex
        // -7 maps to list position 7 in OnInitializeItem.
        this.con.minIndex = -1 * (this._clanRankingList.Count - 1);
        con.DisableUnuseChild();
        this.con.gameObject.SetActive(true);
    }

    private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        //ディスポーズ確認用
        if(!this._existsData) {
            return;
        }
        GuildRankingCard card = go.GetComponent<GuildRankingCard>();
        int rankIndex = -1 * realIndex;
        // Positions past the end of the list leave the item unchanged.
        if (rankIndex < this._clanRankingList.Count)
        {
            card.Initalize(_clanRankingList[rankIndex], this._userGuildId, this._diffRank[rankIndex], rankIndex
                , new System.Action<GuildTopRankInfo>(CallbackGuildRankingCard));
        }
    }

    private GuildRankingCard AddClanRankingList(GuildTopRankInfo clanRankingInfo, int userGuildId, int diffRank, int index)
    {
        GameObject list = Instantiate(Resources.Load("Prefab/Guild/GuildRankingCard")) as GameObject;
        list.transform.parent = _rankingGrid.gameObject.transform;
        list.name = string.Format("List{0:d3}", index);
        // Cards stack downward one cell height apart: index 3 sits at y = -3 × cellHeight before
        // any grid reposition.
        list.transform.localPosition = Vector3.down * _rankingGrid.cellHeight * index;
        list.transform.localScale = Vector3.one;
        list.transform.localRotation = Quaternion.identity;
        GuildRankingCard window = list.GetComponent<GuildRankingCard>();
        window.Initalize(clanRankingInfo, userGuildId, diffRank, index, new System.Action<GuildTopRankInfo>(CallbackGuildRankingCard));
        return window;
    }

    //-------------------------------------
    private IEnumerator Reposition()
    {
        _rankingGrid.Reposition();
        _rankingGrid.repositionNow = true;
        yield return null;
        // The scroll view reset waits a frame so the requested grid layout applies first.
        _rankingGridParent.GetComponent<UIScrollView>().ResetPosition();
    }

    //--------------------------------------
    private bool CheckFluctRank(ArenaBattle.LeagueInfo leagueInfo, List<GuildTopRankInfo> clanRankingList, ClanMasterRanking preClanRanking)
    {
        bool isFluct = false;

        int equalCount = 0;

        if (leagueInfo.infoBase != null && preClanRanking != null)
        {
            // Only a snapshot from the same league match is compared; in every other case no
            // change is reported.
            if (leagueInfo.infoBase.id == preClanRanking.leagueMatchId)
            {
                foreach (ClanDetailRanking clanDetailRanking in preClanRanking.detailRankings)
                {
                    foreach (GuildTopRankInfo clanRankingInfo in clanRankingList)
                    {
                        if (clanDetailRanking.guildId == clanRankingInfo.guildId
                            && clanDetailRanking.ranking == clanRankingInfo.ranking)
                        {
                            // Counts the (guild, rank) pairs found in both lists. Example: a
                            // snapshot of 3 guilds with two still at the same rank gives 2, which
                            // differs from 3 and marks a change.
                            equalCount++;
                        }
                    }
                }
                // 全てのギルドで、順位の一致が確認できない場合は、順位が変動したと認識する
                if (equalCount != preClanRanking.detailRankings.Length)
                {
                    isFluct = true;
                }
            }
        }
        return isFluct;
    }

    //--------------------------------------
    private int GetDiffRank(ArenaBattle.LeagueInfoBase infoBase, ClanMasterRanking preClanRanking, int guildId, int ranking)
    {
        int diffRank = 0;
        if (infoBase != null && preClanRanking != null)
        {
            if (infoBase.id == preClanRanking.leagueMatchId)
            {
                // 1000 equals GuildRankingCard.Rank.RankIn, so a guild absent from a snapshot of
                // the same match shows as newly ranked. A null snapshot or one from another match
                // gives 0, meaning no change.
                diffRank = 1000;
                foreach (ClanDetailRanking ranking1 in preClanRanking.detailRankings)
                {
                    if(guildId == ranking1.guildId)
                    {
                        // Old rank minus new rank, so moving up is positive: going from 8 to 5
                        // gives 3, and from 2 to 4 gives -2.
                        diffRank = ranking1.ranking - ranking;
                        break;
                    }
                }
            }
        }
        return diffRank;
    }

    //--------------------------------------
    private void UpdateComRankings(ArenaBattle.LeagueInfoBase infoBase, List<GuildTopRankInfo> clanRankingList, bool isFluct)
    {
        if (infoBase != null)
        {
            ClanMasterRanking preClanRanking = DApiReceiverData.leagueData.preClanRanking;
            ClanMasterRanking comClanRanking = DApiReceiverData.leagueData.comClanRanking;

            ClanMasterRanking clanMasterRanking = null;
            // The current snapshot is rebuilt from the fetched list when it is missing or from
            // another match. On a change it becomes a copy of the previous snapshot, and otherwise
            // it is left as is.
            if (comClanRanking == null || infoBase.id != comClanRanking.leagueMatchId)
            {
                clanMasterRanking = CopyClanRanking(infoBase.id, clanRankingList);
            }
            else if (isFluct)
            {
                clanMasterRanking = CopyClanRanking(preClanRanking);
            }
			
            if (clanMasterRanking != null)
            {
				DApiReceiverData.leagueData.comClanRanking = clanMasterRanking;
            }
        }
    }

    //--------------------------------------
    private void UpdatePreRankings(ArenaBattle.LeagueInfoBase infoBase, List<GuildTopRankInfo> clanRankingList, bool isFluct)
    {
        if (infoBase != null)
        {
            // When league info exists, the previous snapshot becomes the fetched list, ready for
            // the next comparison.
            ClanMasterRanking clanMasterRanking = CopyClanRanking(infoBase.id, clanRankingList);
			DApiReceiverData.leagueData.preClanRanking = clanMasterRanking;
        }
    }

    //--------------------------------------
    private ClanMasterRanking CopyClanRanking(int id, List<GuildTopRankInfo> clanRankingList)
    {
        // Builds new ClanDetailRanking objects holding only guild id and rank, so the snapshot
        // shares no entries with the list.
        ClanMasterRanking clanMasterRanking = new ClanMasterRanking();
        clanMasterRanking.leagueMatchId = id;
        clanMasterRanking.detailRankings = new ClanDetailRanking[clanRankingList.Count];
        for (int i = 0; i < clanRankingList.Count; i++)
        {
            clanMasterRanking.detailRankings[i] = new ClanDetailRanking();
            clanMasterRanking.detailRankings[i].guildId = clanRankingList[i].guildId;
            clanMasterRanking.detailRankings[i].ranking = clanRankingList[i].ranking;
        }
        return clanMasterRanking;
    }

    //--------------------------------------
    private ClanMasterRanking CopyClanRanking(ClanMasterRanking clanRankings)
    {
        // Does the same field-by-field copy from an existing snapshot, so the current and previous
        // snapshots hold separate arrays.
        ClanMasterRanking clanMasterRanking = new ClanMasterRanking();
        clanMasterRanking.leagueMatchId = clanRankings.leagueMatchId;
        clanMasterRanking.detailRankings = new ClanDetailRanking[clanRankings.detailRankings.Length];
        for (int i = 0; i < clanMasterRanking.detailRankings.Length; i++)
        {
            clanMasterRanking.detailRankings[i] = new ClanDetailRanking();
            clanMasterRanking.detailRankings[i].guildId = clanRankings.detailRankings[i].guildId;
            clanMasterRanking.detailRankings[i].ranking = clanRankings.detailRankings[i].ranking;
        }
        return clanMasterRanking;
    }

    //--------------------------------------
    private void CallbackGuildRankingCard(GuildTopRankInfo clanRankingInfo)
    {
        NowLoading.SetLoadingDragon(true, true);
		// Treasure state is read at tap time and used when the reply opens the dialog.
		_treasureState = GuildManager.GetGuildTreasureSeason();
        // One DApiAccess is created on the first tap and reused for later taps.
        if (daCardTap == null)
        {
            daCardTap = gameObject.AddComponent<DApiAccess>();
            daCardTap.SetSendMsg(gameObject, "GetGuildInfoForIdReceiver");
        }
        StartCoroutine(daCardTap.GetGuildInfoForId(clanRankingInfo.guildId));
    }

    //--------------------------------------
    private void GetGuildInfoForIdReceiver(DApiAccessResult p)
    {
        string str = string.Format("GetGuildInfoForIdReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(str);
        // The loading indicator is cleared when the reply arrives, whether or not guild info came
        // back. A failed request starts the guild dialog's DBError.
        GuildBaseInfo guildBaseInfo = (GuildBaseInfo)p.apiObjData;

        if (guildBaseInfo != null)
        {
			// The info dialog is opened under the guild dialog and tagged as opened from the
			// ranking.
			GuildRoom.GetGUI().SetGuildInfoDialog(GuildDialog.GetGuildDialog().gameObject, GuildInfoDialog.Parent_Kind.GUILD_RANKING, GuildManager.isJoinGuild, guildBaseInfo, _treasureState);
            NowLoading.SetLoadingDragon(false);
        }
        else
        {
            NowLoading.SetLoadingDragon(false);
            if (p.code != DApiAccessResult.EnumResult.RECEV_OK)
            {
                GuildDialog.GetGuildDialog().StartCoroutine(GuildDialog.GetGuildDialog().DBError());
            }
        }
    }

    //--------------------------------------
    private void OnDestroy()
    {
        // Unsubscribes only when InitWrapContent subscribed.
        if(this._existsData) {
            con.onInitializeItem -= OnInitializeItem;
        }
    }
    #endregion
}
