/*
 * Builds a league ranking dialog from shared league data in DinosaurLib.DApiReceiverData.
 * Initalize picks one of three views for the player's own league (season off, no battles yet, or
 * full league info) and always fills the top-players view. Each list is built by a coroutine that
 * waits a frame and swaps its UIGrid for a new one. The coroutine works out each row's rank change
 * against cached snapshots, writes new snapshots back into leagueData, then adds one card per
 * frame. Tab changes and button messages only toggle panels, reset scroll views or open the prize
 * dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Threading;
using ArenaBattle;


public class LeagueRankingDialog : MonoBehaviour
{
    public LeagueRankingCategoryTab tab;
    /// <summary>
    /// Static, so every dialog instance shares one field; each Initalize call replaces it with a
    /// new semaphore that has one slot, already free.
    /// </summary>
    public static Semaphore _pool;
    /// <summary>
    /// myLeague and topPlayers are swapped by SetActive from the selected tab; myLeagueSub,
    /// seasonOff and backButton are swapped by OpenLeagueInfo and CloseLeagueInfo.
    /// </summary>
    public GameObject myLeague;
    public GameObject topPlayers;
    public GameObject myLeagueSub;
    public GameObject seasonOff;
    public GameObject backButton;
    public GameObject infoButtonIcon;

    [SerializeField]
    private UIGrid _myLeagueGrid;

    [SerializeField]
    private GameObject _myLeagueGridParent;

    [SerializeField]
    private UIGrid _topRankingGrid;

    [SerializeField]
    private GameObject _topRankingGridParent;

    [SerializeField]
    private UISprite _myLeagueNextBg;

    [SerializeField]
    private UISprite _belongLeague;

    [SerializeField]
    private UISprite _nextLeague;

    /// <summary>
    /// The six trophy sprites pair by number with _necPoint1 to _necPoint6; SetLeagueInfoPosition
    /// uses their scaled widths to shift each point label.
    /// </summary>
    [SerializeField]
    private UISprite _necTrophy1;

    [SerializeField]
    private UISprite _necTrophy2;

    [SerializeField]
    private UISprite _necTrophy3;

    [SerializeField]
    private UISprite _necTrophy4;

    [SerializeField]
    private UISprite _necTrophy5;

    [SerializeField]
    private UISprite _necTrophy6;

    [SerializeField]
    private UILabel _leagueName;

    [SerializeField]
    private UILabel _leaguePoint;

    [SerializeField]
    private UILabel _seasonEndsIn;

    [SerializeField]
    private UILabel _nextLeagueLabel;

    [SerializeField]
    private UILabel _seasonTopName;

    [SerializeField]
    private UILabel _preSeasonTop;

    [SerializeField]
    private UILabel _seasonEndsInTop;

    [SerializeField]
    private UILabel _seasonOffInfo;

    [SerializeField]
    private UILabel _seasonOffDesc;

    [SerializeField]
    private UILabel _seasonEndsInTopCaption;

    /// <summary>
    /// Rows 1 to 6 of the league requirement table, filled by SetLeagueInfo from
    /// masterLeagueClassInfos[0] to [5].
    /// </summary>
    [SerializeField]
    private UILabel _necLeagueName1;

    [SerializeField]
    private UILabel _necLeagueName2;

    [SerializeField]
    private UILabel _necLeagueName3;

    [SerializeField]
    private UILabel _necLeagueName4;

    [SerializeField]
    private UILabel _necLeagueName5;

    [SerializeField]
    private UILabel _necLeagueName6;

    [SerializeField]
    private UILabel _necPoint1;

    [SerializeField]
    private UILabel _necPoint2;

    [SerializeField]
    private UILabel _necPoint3;

    [SerializeField]
    private UILabel _necPoint4;

    [SerializeField]
    private UILabel _necPoint5;

    [SerializeField]
    private UILabel _necPoint6;

    [SerializeField]
    private GameObject _leagueInfoprizeIcon;

    [SerializeField]
    private UISprite _decisionMark;

    [SerializeField]
    private UILabel _myRank;

    [SerializeField]
    private UILabel _TrophyValue;

    [SerializeField]
    private GameObject _rankingPrize;

    private int _playerId;

    /// <summary>
    /// LeagueDestination casts infoBase.leagueChangeKind straight to this enum, and SetMyLeagueInfo
    /// appends the numeric value to a sprite name. The values Up = 1, Down = 2 and Stay = 3 must
    /// therefore match both. Any other integer still casts without error and just produces a sprite
    /// name with that number.
    /// </summary>
    public enum Decision
    {
        Up = 1,
        Down,
        Stay
    }

    /// <summary>
    /// Formatted with a league class id, so id 3 gives "Icon_Battle_Mlt_LeagueIcon3"; the
    /// next-league icon uses id + 1.
    /// </summary>
    public const string BELONG_LEAGUE_SPRITE_NAME = "Icon_Battle_Mlt_LeagueIcon{0}";

    /// <summary>
    /// Hides the next-league parts, the prize icon, the pre-season label and the ranking prize so
    /// that they appear only when SetMyLeagueInfo or SetTopPlayersInfo turns them on.
    /// </summary>
    void Awake()
    {
        _nextLeague.gameObject.SetActive(false);
        _nextLeagueLabel.gameObject.SetActive(false);
        _leagueInfoprizeIcon.gameObject.SetActive(false);
        _myLeagueNextBg.gameObject.SetActive(false);
        _seasonTopName.text = string.Empty;
        _preSeasonTop.gameObject.SetActive(false);
        _rankingPrize.SetActive(false);
    }

    /// <summary>
    /// Parent for the prize info dialog; it stays null until Initalize runs.
    /// </summary>
    private GameObject _root;

    /// <summary>
    /// Takes exactly one of three branches for the own-league view, then fills the top-players view
    /// in every case. Only the third branch starts the own-league list coroutine. The top-players
    /// list coroutine runs after all three.
    /// </summary>
    public void Initalize(GameObject root, LeagueRankingCategoryTab.TAB catetab)
    {
        _pool = new Semaphore(1,1);    // 初期値１かつ最大値１

        _root = root;

        _playerId = AccountManager.GetStoragePlayerId();

        // ChangeTab is passed as the callback, so every tab switch reactivates the panels and
        // resets the scroll views.
        tab.Initalize(catetab, ChangeTab);
        if (!ArenaManager.IsArenaSeason())
        {
            SetSeasonOff();
        }
        else if (8 > CalcPlayerLv.CalcLv() || DinosaurLib.DApiReceiverData.leagueData.battleCount == 0)
        {
            SetNoBattle();
        }
        else
        {
            SetMyLeagueInfo();
            StartCoroutine(SetMyLeagueListView());
        }

        // Runs whatever the own-league branch was, so the top-players list is built even out of
        // season.
        SetTopPlayersInfo();
        StartCoroutine(SetTopPlayersListView());

        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MyLeagueButtonPush);
    }

    /// <summary>
    /// The scroll reset runs in a coroutine because it must come after the activation in SetActive
    /// has taken effect.
    /// </summary>
    private void ChangeTab()
    {
        SetActive();
        StartCoroutine(Reposition());
    }

    /// <summary>
    /// Shows the seasonOff panel in place of myLeagueSub, with season-off texts above the league
    /// requirement table.
    /// </summary>
    private void SetSeasonOff()
    {
        myLeagueSub.SetActive(false);
        seasonOff.SetActive(true);

        _seasonOffInfo.text = Localization.Get("LeagueRankingDialogInfoSeasonOff");
        _seasonOffDesc.text = Localization.Get("LeagueRankingDialogDescSeasonOff");
        SetLeagueInfo();
    }

    /// <summary>
    /// Same layout as SetSeasonOff, with the texts for a player who is below the level or has no
    /// battles.
    /// </summary>
    private void SetNoBattle()
    {
        myLeagueSub.SetActive(false);
        seasonOff.SetActive(true);

        _seasonOffInfo.text = Localization.Get("LeagueRankingDialogInfoNoBattle");
        _seasonOffDesc.text = Localization.Get("LeagueRankingDialogDescNoBattle");

        SetLeagueInfo();
    }

    /// <summary>
    /// Fills the player's league, rank, trophies and change mark when leagueInfo and infoBase
    /// exist. It also presets the seasonOff texts for the info view, which OpenLeagueInfo shows
    /// later.
    /// </summary>
    private void SetMyLeagueInfo()
    {
        myLeagueSub.SetActive(true);
        seasonOff.SetActive(true);

        ArenaBattle.LeagueInfo leag = DinosaurLib.DApiReceiverData.leagueInfo;
        // The class lookup is done only when infoBase exists; the block below reads minfo.name and
        // minfo.pointMin without a null check.
        MasterLeagueClassInfo minfo = (leag != null && leag.infoBase != null) ? ArenaManager.GetLeagueInfo(leag.infoBase.leagueClassId) : null;
        if (leag != null && leag.infoBase != null)
        {
            _belongLeague.spriteName = String.Format(BELONG_LEAGUE_SPRITE_NAME, leag.infoBase.leagueClassId);
            _leagueName.text = minfo.name;
            _leaguePoint.text = string.Format("{0}", minfo.pointMin);
            _seasonEndsIn.text = CalcSeasonEndsIn(leag.infoBase.endDatetime);

            int count = leag.masterLeagueClassInfos.Length;

            // Shows the next league only when the class id is below the number of master classes.
            // With 6 classes, ids 1 to 5 show an icon for id + 1 and id 6 shows none; the info
            // button icon is hidden in the same case.
            if (leag.infoBase.leagueClassId < count)
            {
                _myLeagueNextBg.gameObject.SetActive(true);
                _nextLeague.gameObject.SetActive(true);
                _nextLeagueLabel.gameObject.SetActive(true);
                _nextLeague.spriteName = String.Format(BELONG_LEAGUE_SPRITE_NAME, leag.infoBase.leagueClassId + 1);
                infoButtonIcon.gameObject.SetActive(false);
            }

            // calMyLeagueRanking returns 0 when the player's uid is not in leagueRankings, so 0 is
            // shown in that case.
            _myRank.text = DinosaurLib.Util.ReplaceValueData(calMyLeagueRanking());
            _TrophyValue.text = DinosaurLib.Util.ReplaceValueData(leag.playerLeaguePoint);

            // For example, Down (2) gives "Icon_Battle_Mlt_IconDestination2", which is then passed
            // through SetImageLanguage.
            Decision result = LeagueDestination();
            string name = string.Format("Icon_Battle_Mlt_IconDestination{0}", (int) result);
            _decisionMark.spriteName = DinosaurLib.Util.SetImageLanguage(name);
        }

        _seasonOffInfo.text = Localization.Get("LeagueRankingDialogInfoLeagueInfo");
        _seasonOffDesc.text = Localization.Get("LeagueRankingDialogDescLeagueInfo");

        _leagueInfoprizeIcon.SetActive(true);

        SetLeagueInfo();
        // seasonOff is switched off last, so myLeagueSub stays visible while the info texts set
        // above wait for OpenLeagueInfo.
        seasonOff.SetActive(false);
    }

    /// <summary>
    /// Rows 1 to 3 are filled unconditionally, so masterLeagueClassInfos needs at least three
    /// entries. Rows 4 to 6 are filled only when the array reaches that length; otherwise they keep
    /// whatever text they had.
    /// </summary>
    private void SetLeagueInfo()
    {
        ArenaBattle.LeagueInfo leag = DinosaurLib.DApiReceiverData.leagueInfo;
        if (leag != null)
        {
            MasterLeagueClassInfo[] minfo = DinosaurLib.DApiReceiverData.leagueInfo.masterLeagueClassInfos;

            _necLeagueName1.text = minfo[0].name;
            _necPoint1.text = string.Format("+{0}", minfo[0].pointMin);

            _necLeagueName2.text = minfo[1].name;
            _necPoint2.text = string.Format("+{0}", minfo[1].pointMin);

            _necLeagueName3.text = minfo[2].name;
            _necPoint3.text = string.Format("+{0}", minfo[2].pointMin);

            if (minfo.Length >= 4)
            {
                _necLeagueName4.text = minfo[3].name;
                _necPoint4.text = string.Format("+{0}", minfo[3].pointMin);
            }

            if (minfo.Length >= 5)
            {
                _necLeagueName5.text = minfo[4].name;
                _necPoint5.text = string.Format("+{0}", minfo[4].pointMin);
            }

            if (minfo.Length >= 6)
            {
                _necLeagueName6.text = minfo[5].name;
                _necPoint6.text = string.Format("+{0}", minfo[5].pointMin);
            }
        }
    }

    /// <summary>
    /// Each shift works out to (pointWidth - trophyWidth) / 2. With a 60-wide label and a 40-wide
    /// trophy at scale 1, moveX = 60 - 50 = 10, so the label moves 10 to the right. The shift is
    /// added to the current position, so a second call moves every label again.
    /// </summary>
    private void SetLeagueInfoPosition()
    {
        // ポイント右揃え
        Vector3 point   = _necPoint1.transform.localPosition;
        float trophyWidth = _necTrophy1.width * _necTrophy1.transform.localScale.x;
        float moveX = (_necPoint1.width) - (trophyWidth + _necPoint1.width) / 2;

        _necPoint1.transform.localPosition = new Vector3(point.x + moveX, point.y, point.z);

        point = _necPoint2.transform.localPosition;
        trophyWidth = _necTrophy2.width * _necTrophy2.transform.localScale.x;
        moveX = (_necPoint2.width) - (trophyWidth + _necPoint2.width) / 2;

        _necPoint2.transform.localPosition = new Vector3(point.x + moveX, point.y, point.z);

        point = _necPoint3.transform.localPosition;
        trophyWidth = _necTrophy3.width * _necTrophy3.transform.localScale.x;
        moveX = (_necPoint3.width) - (trophyWidth + _necPoint3.width) / 2;

        _necPoint3.transform.localPosition = new Vector3(point.x + moveX, point.y, point.z);

        point = _necPoint4.transform.localPosition;
        trophyWidth = _necTrophy4.width * _necTrophy4.transform.localScale.x;
        moveX = (_necPoint4.width) - (trophyWidth + _necPoint4.width) / 2;

        _necPoint4.transform.localPosition = new Vector3(point.x + moveX, point.y, point.z);

        point = _necPoint5.transform.localPosition;
        trophyWidth = _necTrophy5.width * _necTrophy5.transform.localScale.x;
        moveX = (_necPoint5.width) - (trophyWidth + _necPoint5.width) / 2;

        _necPoint5.transform.localPosition = new Vector3(point.x + moveX, point.y, point.z);

        point = _necPoint6.transform.localPosition;
        trophyWidth = _necTrophy6.width * _necTrophy6.transform.localScale.x;
        moveX = (_necPoint6.width) - (trophyWidth + _necPoint6.width) / 2;

        _necPoint6.transform.localPosition = new Vector3(point.x + moveX, point.y, point.z);
    }

    /// <summary>
    /// Shows the league info view over the own-league view; the back button is visible only in this
    /// state.
    /// </summary>
    private void OpenLeagueInfo()
    {
        myLeagueSub.SetActive(false);
        seasonOff.SetActive(true);
        backButton.SetActive(true);
    }

    private void CloseLeagueInfo()
    {
        myLeagueSub.SetActive(true);
        seasonOff.SetActive(false);
        backButton.SetActive(false);
    }

    /// <summary>
    /// The cached pre and com snapshots are read before the first yield. The copies taken here are
    /// the ones used for the rank-change comparison, even though UpdateComRankings and
    /// UpdatePreRankings replace them later.
    /// </summary>
    private IEnumerator SetMyLeagueListView()
    {
        ArenaBattle.LeagueInfo leagueInfo = DinosaurLib.DApiReceiverData.leagueInfo;
        DinosaurLib.LeagueRanking preMyLeagueRanking = DinosaurLib.DApiReceiverData.leagueData.preMyLeagueRanking;
        DinosaurLib.LeagueRanking comMyLeagueRanking = DinosaurLib.DApiReceiverData.leagueData.comMyLeagueRanking;

        // この処理に単一実行が重要で、UnityではuGUIなど処理によって不具合の原因となるので１フレーム分のリードタイムを作る
        yield return null;

        //イニシャライザでRepositionを書いて呼びこんでいる場合は、実行前かつDestroy前にUIGrid名を取得しておく
        Vector3 localpos = _myLeagueGrid.transform.localPosition;
        float width = _myLeagueGrid.cellWidth;
        float cellHeight = _myLeagueGrid.cellHeight;
        int line = _myLeagueGrid.maxPerLine;
        UIGrid.Arrangement arrangment = _myLeagueGrid.arrangement;

        // Destroying the old grid also removes every card added earlier under it; Unity carries
        // out the destruction at the end of the frame.
        Destroy(_myLeagueGrid.gameObject);

        // 生成
        _myLeagueGrid = new GameObject("Grid").AddComponent<UIGrid>();
        // 親子関係を設定
        _myLeagueGrid.transform.parent = _myLeagueGridParent.transform;
        _myLeagueGrid.transform.localScale = Vector3.one;
        _myLeagueGrid.transform.localRotation = Quaternion.identity;
        _myLeagueGrid.transform.localPosition = localpos;
        _myLeagueGrid.arrangement = arrangment;
        _myLeagueGrid.cellWidth = width;
        _myLeagueGrid.cellHeight = cellHeight;
        _myLeagueGrid.maxPerLine = line;

        // リストカードの追加
        if (leagueInfo != null && leagueInfo.leagueRankings != null)
        {
            int i = 0;
            int[] diffRank = new int[leagueInfo.leagueRankings.Length];

            // 前回戦闘リーグマッチと今回戦闘リーグマッチの比較（レーティング変動）
            bool isFluct = CheckFluctRank(leagueInfo, preMyLeagueRanking, true);
            for (i = 0; i < diffRank.Length; i++)
            {
                DinoArenaBattleData data = leagueInfo.leagueRankings[i];
                if (isFluct == true)
                {
                    diffRank[i] = GetDiffRank(leagueInfo.infoBase, preMyLeagueRanking, data.uid, data.leagueRanking);
                }
                else
                {
                    diffRank[i] = GetDiffRank(leagueInfo.infoBase, comMyLeagueRanking, data.uid, data.leagueRanking);
                }
            }

            // 前回と今回が同じIDなら前回を更新しない
            UpdateComRankings(leagueInfo.infoBase, leagueInfo.leagueRankings, isFluct, true);
            // 前回との差分ともに更新
            UpdatePreRankings(leagueInfo.infoBase, leagueInfo.leagueRankings, isFluct, true);

            //スクロール位置を最上部に持って行く
            yield return 0;
            UIScrollView myLeagueScroll = _myLeagueGridParent.GetComponent<UIScrollView>();
            UIScrollView topRankingScroll = _topRankingGridParent.GetComponent<UIScrollView>();
            myLeagueScroll.ResetPosition();
            topRankingScroll.ResetPosition();
            // Each card is added one frame after the previous one, so 30 rankings take 30 frames.
            // diffRank was filled before the caches were rewritten, so the values passed to the
            // cards are unaffected by the rewrite.
            for (i = 0; i < diffRank.Length; i++)
            {
                yield return 0;
                AddMyLeagueList(leagueInfo.leagueRankings[i], diffRank[i], i);
            }
        }
    }

    /// <summary>
    /// Adds the card under the current grid and stacks it by index. With cellHeight 120, index 3 is
    /// placed at y = -360 and named "List003". true marks it as an own-league card.
    /// </summary>
    private LeagueRankingCard AddMyLeagueList(DinoArenaBattleData battleData, int diffRank, int index)
    {
        GameObject card = Instantiate(Resources.Load("Prefab/Dialog/LeagueRankingCard")) as GameObject;
        card.transform.parent = _myLeagueGrid.gameObject.transform;
        card.name = string.Format("List{0:d3}", index);
        card.transform.localPosition = Vector3.down * _myLeagueGrid.cellHeight * index;
        card.transform.localScale = Vector3.one;
        card.transform.localRotation = Quaternion.identity;

        LeagueRankingCard rankingCard = card.GetComponent<LeagueRankingCard>();
        rankingCard.Initalize(battleData, diffRank, index, this.gameObject, true);
        Debug.Log(card + " : " + card.transform.localPosition);
        return rankingCard;
    }

    /// <summary>
    /// Does nothing without leagueInfo and infoBase. In season it shows the time left and the
    /// ranking prize; otherwise it shows the next-season caption, an empty time and the pre-season
    /// label.
    /// </summary>
    private void SetTopPlayersInfo()
    {
        ArenaBattle.LeagueInfo leag = DinosaurLib.DApiReceiverData.leagueInfo;
        MasterLeagueClassInfo leagueinfo = (leag != null && leag.infoBase != null) ? ArenaManager.GetLeagueInfo(leag.infoBase.leagueClassId) : null;
        if (leag != null && leag.infoBase != null)
        {
            if (ArenaManager.IsArenaSeason())
            {
                _seasonEndsInTopCaption.text = Localization.Get("LeagueRankingSeasonEnd");
                _seasonEndsInTop.text = CalcSeasonEndsIn(leag.infoBase.endDatetime);
                _preSeasonTop.gameObject.SetActive(false);
                _rankingPrize.SetActive(true);
            }
            else
            {
                _seasonEndsInTopCaption.text = Localization.Get("LeagueRankingSeasonNext");
                _seasonEndsInTop.text = string.Empty;
                _preSeasonTop.text = Localization.Get("LeagueRankingPreSeason");
                _preSeasonTop.gameObject.SetActive(true);
                _rankingPrize.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirrors SetMyLeagueListView for topPlayerRankings, using the top-player pre and com
    /// snapshots in leagueData. It logs instead of adding cards when there is no list.
    /// </summary>
    private IEnumerator SetTopPlayersListView()
    {
        ArenaBattle.LeagueInfo leagueInfo = DinosaurLib.DApiReceiverData.leagueInfo;
        DinosaurLib.LeagueRanking preTopPlayerRanking = DinosaurLib.DApiReceiverData.leagueData.preTopPlayerRanking;
        DinosaurLib.LeagueRanking comTopPlayerRanking = DinosaurLib.DApiReceiverData.leagueData.comTopPlayerRanking;

        MasterLeagueClassInfo leagueinfo = (leagueInfo != null && leagueInfo.infoBase != null) ? ArenaManager.GetLeagueInfo(leagueInfo.infoBase.leagueClassId) : null;

        // この処理に単一実行が重要で、UnityではuGUIなど処理によって不具合の原因となるので１フレーム分のリードタイムを作る
        yield return null;

        if (leagueInfo != null)
        {
            leagueInfo.topPlayerRankings = leagueInfo.topPlayerRankings;
        }

        //イニシャライザでRepositionを書いて呼びこんでいる場合は、実行前かつDestroy前にUIGrid名を取得しておく
        Vector3 localpos = _topRankingGrid.transform.localPosition;
        float width = _topRankingGrid.cellWidth;
        float cellHeight = _topRankingGrid.cellHeight;
        int line = _topRankingGrid.maxPerLine;
        UIGrid.Arrangement arrangment = _topRankingGrid.arrangement;

        Destroy(_topRankingGrid.gameObject);

        // 生成
        _topRankingGrid = new GameObject("Grid").AddComponent<UIGrid>();
        // 親子関係を設定
        _topRankingGrid.transform.parent = _topRankingGridParent.transform;
        _topRankingGrid.transform.localScale = Vector3.one;
        _topRankingGrid.transform.localRotation = Quaternion.identity;
        _topRankingGrid.transform.localPosition = localpos;
        _topRankingGrid.arrangement = arrangment;
        _topRankingGrid.cellWidth = width;
        _topRankingGrid.cellHeight = cellHeight;
        _topRankingGrid.maxPerLine = line;

        // カードを生成
        if (leagueInfo != null && leagueInfo.topPlayerRankings != null)
        {
            int i = 0;
            int[] diffRank = new int[leagueInfo.topPlayerRankings.Length];

            // 前回戦闘リーグマッチと今回戦闘リーグマッチの比較（レーティング変動）
            bool isFluct = CheckFluctRank(leagueInfo, preTopPlayerRanking, false);
            for (i = 0; i < diffRank.Length; i++)
            {
                DinoArenaBattleData data = leagueInfo.topPlayerRankings[i];
                if (isFluct == true)
                {
                    diffRank[i] = GetDiffRank(leagueInfo.infoBase, preTopPlayerRanking, data.uid, data.leagueRanking);
                }
                else
                {
                    diffRank[i] = GetDiffRank(leagueInfo.infoBase, comTopPlayerRanking, data.uid, data.leagueRanking);
                }
            }

            // 前回と今回が同じIDなら前回を更新しない
            UpdateComRankings(leagueInfo.infoBase, leagueInfo.topPlayerRankings, isFluct, false);
            // 前回との差分ともに更新
            UpdatePreRankings(leagueInfo.infoBase, leagueInfo.topPlayerRankings, isFluct, false);

            //スクロール位置を最上部に持って行く
            yield return 0;
            UIScrollView myLeagueScroll = _myLeagueGridParent.GetComponent<UIScrollView>();
            UIScrollView topRankingScroll = _topRankingGridParent.GetComponent<UIScrollView>();
            myLeagueScroll.ResetPosition();
            topRankingScroll.ResetPosition();
            for (i = 0; i < diffRank.Length; i++)
            {
                yield return 0;
                AddTopRankingList(leagueInfo.topPlayerRankings[i], diffRank[i], i);
            }
        }
        else
        {
            Debug.Log("Has no topRanking");
        }
    }

    private LeagueRankingCard AddTopRankingList(DinoArenaBattleData battleData, int diffRank, int index)
    {
        GameObject card = Instantiate(Resources.Load("Prefab/Dialog/LeagueRankingCard")) as GameObject;
        card.transform.parent = _topRankingGrid.gameObject.transform;
        card.name = string.Format("List{0:d3}", index);
        card.transform.localPosition = Vector3.down * _topRankingGrid.cellHeight * index;
        card.transform.localScale = Vector3.one;
        card.transform.localRotation = Quaternion.identity;

        LeagueRankingCard rankingCard = card.GetComponent<LeagueRankingCard>();
        rankingCard.Initalize(battleData, diffRank, index, this.gameObject, false);

        return rankingCard;
    }

    /// <summary>
    /// Counts the pre entries whose uid and rank both match some current entry, and reports a
    /// change when that count differs from the pre length. For example, 3 cached users of which 2
    /// keep their rank give 2 != 3, so the result is true. Only cached users are checked: new users
    /// in the current list alone do not count as a change. The result is false when infoBase or the
    /// snapshot is null or the match ids differ.
    /// </summary>
    private bool CheckFluctRank(ArenaBattle.LeagueInfo leagueInfo, DinosaurLib.LeagueRanking preLeagueRanking, bool isMyLeague)
    {
        bool result = false;

        if (leagueInfo.infoBase != null && preLeagueRanking != null &&
            leagueInfo.infoBase.id == preLeagueRanking.leagueMatchId)
        {
            DinoArenaBattleData[] rankingResult;
            if (isMyLeague == true)
            {
                rankingResult = leagueInfo.leagueRankings;
            }
            else
            {
                rankingResult = leagueInfo.topPlayerRankings;
            }
            int sameCount = 0;
            foreach (DinosaurLib.LeagueUserRanking preUserRanking in preLeagueRanking.userRankings)
            {
                foreach (DinoArenaBattleData leagueRanking in rankingResult)
                {
                    if (preUserRanking.uid == leagueRanking.uid &&
                        preUserRanking.ranking == leagueRanking.leagueRanking)
                    {
                        sameCount++;
                    }
                }
            }
            if (sameCount != preLeagueRanking.userRankings.Length)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns 0 when there is no snapshot for this match. Returns 1000 when the uid is absent from
    /// the snapshot. Otherwise it returns old rank minus new rank: rank 7 becoming 4 gives +3, and
    /// rank 2 becoming 5 gives -3. The card receives the value as is.
    /// </summary>
    private int GetDiffRank(LeagueInfoBase infoBase, DinosaurLib.LeagueRanking preLeagueRanking, int uid, int ranking)
    {
        int diffRank = 0;
        if (infoBase != null && preLeagueRanking != null &&
            infoBase.id == preLeagueRanking.leagueMatchId)
        {
            diffRank = 1000;
            foreach (DinosaurLib.LeagueUserRanking preUserRanking in preLeagueRanking.userRankings)
            {
                if (uid == preUserRanking.uid)
                {
                    diffRank = preUserRanking.ranking - ranking;
                    break;
                }
            }
        }
        return diffRank;
    }

    /// <summary>
    /// com becomes the current list when it is missing or from another match. It becomes a copy of
    /// the old pre when ranks changed, and otherwise stays as it is. For example, on the first open
    /// of a match com = pre = current. A later open with changes compares against pre, then sets
    /// com to the old pre. An open without changes compares against that com, so the change marks
    /// persist until the next change.
    /// </summary>
    private void UpdateComRankings(LeagueInfoBase infoBase, DinoArenaBattleData[] leagueRankings, bool isFluct, bool isMyLeague)
    {
        if (infoBase != null)
        {
            DinosaurLib.LeagueRanking preLeagueRanking;
            DinosaurLib.LeagueRanking comLeagueRanking;

            if (isMyLeague)
            {
                preLeagueRanking = DinosaurLib.DApiReceiverData.leagueData.preMyLeagueRanking;
                comLeagueRanking = DinosaurLib.DApiReceiverData.leagueData.comMyLeagueRanking;
            }
            else
            {
                preLeagueRanking = DinosaurLib.DApiReceiverData.leagueData.preTopPlayerRanking;
                comLeagueRanking = DinosaurLib.DApiReceiverData.leagueData.comTopPlayerRanking;
            }

            DinosaurLib.LeagueRanking insertLeagueRanking = null;
            if (comLeagueRanking == null || infoBase.id != comLeagueRanking.leagueMatchId)
            {
                insertLeagueRanking = CopyLeagueRanking(infoBase.id, leagueRankings);
            }
            else if (isFluct == true)
            {
                insertLeagueRanking = CopyLeagueRanking(preLeagueRanking);
            }

            if (insertLeagueRanking != null)
            {
                if (isMyLeague)
                {
                    DinosaurLib.DApiReceiverData.leagueData.comMyLeagueRanking = insertLeagueRanking;
                }
                else
                {
                    DinosaurLib.DApiReceiverData.leagueData.comTopPlayerRanking = insertLeagueRanking;
                }
            }
        }
    }

    /// <summary>
    /// Whenever infoBase exists, pre is overwritten with the current list, so the next open
    /// compares against what this open displayed.
    /// </summary>
    private void UpdatePreRankings(LeagueInfoBase infoBase, DinoArenaBattleData[] leagueRankings, bool isFluct, bool isMyLeague)
    {
        if (infoBase != null)
        {
            DinosaurLib.LeagueRanking progressPreLeagueRankings = CopyLeagueRanking(infoBase.id, leagueRankings);
            if (isMyLeague)
            {
                DinosaurLib.DApiReceiverData.leagueData.preMyLeagueRanking = progressPreLeagueRankings;
            }
            else
            {
                DinosaurLib.DApiReceiverData.leagueData.preTopPlayerRanking = progressPreLeagueRankings;
            }
        }
    }

    /// <summary>
    /// Builds new LeagueUserRanking objects holding only uid and rank, so the cached snapshot
    /// shares no objects with the ranking data.
    /// </summary>
    private DinosaurLib.LeagueRanking CopyLeagueRanking(int id, DinoArenaBattleData[] leagueRankings)
    {
        DinosaurLib.LeagueRanking preLeagueRanking = new DinosaurLib.LeagueRanking();
        preLeagueRanking.leagueMatchId = id;
        preLeagueRanking.userRankings = new DinosaurLib.LeagueUserRanking[leagueRankings.Length];

        for (int i = 0; i < leagueRankings.Length; i++)
        {
            preLeagueRanking.userRankings[i] = new DinosaurLib.LeagueUserRanking();
            preLeagueRanking.userRankings[i].uid = leagueRankings[i].uid;
            preLeagueRanking.userRankings[i].ranking = leagueRankings[i].leagueRanking;
        }
        return preLeagueRanking;
    }

    /// <summary>
    /// Copies entry by entry so com and pre never share LeagueUserRanking objects.
    /// </summary>
    private DinosaurLib.LeagueRanking CopyLeagueRanking(DinosaurLib.LeagueRanking leagueRankings)
    {
        DinosaurLib.LeagueRanking preLeagueRanking = new DinosaurLib.LeagueRanking();
        preLeagueRanking.leagueMatchId = leagueRankings.leagueMatchId;
        preLeagueRanking.userRankings = new DinosaurLib.LeagueUserRanking[leagueRankings.userRankings.Length];

        for (int i = 0; i < leagueRankings.userRankings.Length; i++)
        {
            preLeagueRanking.userRankings[i] = new DinosaurLib.LeagueUserRanking();
            preLeagueRanking.userRankings[i].uid = leagueRankings.userRankings[i].uid;
            preLeagueRanking.userRankings[i].ranking = leagueRankings.userRankings[i].ranking;
        }
        return preLeagueRanking;
    }

    /// <summary>
    /// Reads the static LeagueRankingCategoryTab.selectTab; any tab other than MY_LEAGUE shows the
    /// top players.
    /// </summary>
    private void SetActive()
    {
        if (LeagueRankingCategoryTab.selectTab == LeagueRankingCategoryTab.TAB.MY_LEAGUE)
        {
            myLeague.SetActive(true);
            topPlayers.SetActive(false);
        }
        else
        {
            myLeague.SetActive(false);
            topPlayers.SetActive(true);
        }
    }

    private IEnumerator Reposition()
    {
        // Grid Deactive解除後、現在選択中のアイコンを表示するようにReposition
        // Activeセット後、Gridが検知できないようだったので、1フレーム分のリードタイムを作る
        yield return null;
        UIScrollView myLeagueScroll = _myLeagueGridParent.GetComponent<UIScrollView>();
        myLeagueScroll.ResetPosition();

        UIScrollView topRankingScroll = _topRankingGridParent.GetComponent<UIScrollView>();
        topRankingScroll.ResetPosition();
    }

    /// <summary>
    /// Measures the remaining time from GetDinosaurPstTime(false) and truncates it to whole
    /// seconds. With at least one full day left, it shows days and adds hours only when they are
    /// nonzero, so an exact number of days shows days only. With less than a day left it shows
    /// hours only, and 5400 seconds show 1. A time already past gives zero or a negative count,
    /// because integer division truncates toward zero.
    /// </summary>
    private string CalcSeasonEndsIn(DateTime endDatetime)
    {
        string value = string.Empty;
        int seconds = (int)(endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
        // 1日単位の秒に満たなければ時間のみ見る
        int day = seconds / DinoDateTime.OneDaySec;
        if (0 < day)
        {
            value = string.Format(Localization.Get("BreedBoostDay"), day);
            int hour = (seconds - (day * DinoDateTime.OneDaySec)) / 3600;
            if (0 < hour)
            {
                value += " " + string.Format(Localization.Get("BreedBoostHour"), hour);
            }
        }
        else
        {
            int hour = seconds / 3600;
            value = string.Format(Localization.Get("BreedBoostHour"), hour);
        }

        return value;
    }

    /// <summary>
    /// Parents the prize dialog under _root, so it relies on Initalize having run.
    /// </summary>
    private void OpenArenaRankingPrizeInfo()
    {
        GameObject dialog = Instantiate(Resources.Load("Prefab/Arena/ArenaRankingPrizeInfo")) as GameObject;
        dialog.transform.parent = _root.transform;
        dialog.transform.localScale = new Vector3(1f, 1f, 1f);
        dialog.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
        dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
        ArenaRankingPrizeInfo arenaRankingPrizeInfo = dialog.GetComponent<ArenaRankingPrizeInfo>();
        arenaRankingPrizeInfo.Initalize();
    }

    /// <summary>
    /// Every message is ignored while Dialog.BusyDialog() is true. Unknown names and "Close" do
    /// nothing here, and both info button names open the same view.
    /// </summary>
    private void ButtonMessageReceiver(string val)
    {
        if (Dialog.BusyDialog())
        {
            return;
        }
        switch(val)
        {
            case "Close":
                break;
            // 説明
            case "InfoButton":
                OpenLeagueInfo();
                break;
            case "InfoButtonIcon":
                OpenLeagueInfo();
                break;
            // 戻る
            case "BackButton":
                CloseLeagueInfo();
                break;
            // 賞品情報
            case "PrizeInfoButton":
                OpenArenaRankingPrizeInfo();
                break;
            case "TopRankingPrize":
                Debug.Log("TopRankingPrize tapjoy");
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.TopPlayerRankingPrize);
                break;
        }
    }

    /// <summary>
    /// Reads infoBase without a null check; its only caller, SetMyLeagueInfo, calls it inside the
    /// check that leagueInfo and infoBase exist.
    /// </summary>
    private Decision LeagueDestination()
    {
        ArenaBattle.LeagueInfo leag = DinosaurLib.DApiReceiverData.leagueInfo;
        return (Decision)leag.infoBase.leagueChangeKind;
    }

    /// <summary>
    /// Linear search by the stored player id that keeps the first matching entry and returns 0 when
    /// none matches.
    /// </summary>
    private int calMyLeagueRanking()
    {
        ArenaBattle.LeagueInfo leag = DinosaurLib.DApiReceiverData.leagueInfo;

        int myRanking = 0;
        foreach (DinoArenaBattleData rank in leag.leagueRankings)
        {
            if(AccountManager.GetStoragePlayerId() == rank.uid)
            {
                myRanking = rank.leagueRanking;
                break;
            }
        }
        return myRanking;
    }
}
