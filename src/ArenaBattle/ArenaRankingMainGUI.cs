/*
 * Shows the arena ranking screen and keeps the player's arena orb meter current. A ranking request
 * goes out through a DApiAccess component added to this object. Its reply arrives in
 * CallBackGetArenaRankingList, which copies the list and builds one RankingCard per entry in the
 * grid. Each frame, Update credits any orbs that have come due, caps them at three, moves the
 * stored update time forward, and redraws the orb icons and countdown. The back button runs Close,
 * which shows the loading overlay, re-activates _root and runs _closeCallback when they are set,
 * then destroys this screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

namespace ArenaBattle
{
    /// <summary>
    /// ランキング画面のGUIを制御するクラス
    /// </summary>
    public class ArenaRankingMainGUI : MonoBehaviour
    {
        /// <summary>背景panel</summary>
        private UIWidget bgWidget;
        /// <summary>背景panelのパス</summary>
        private const string BGBLACK_PATH = "Camera/RankingContent/bg";
        /// <summary>ランキング画面のprefab</summary>
        public const string PREFAB_PATH = "Prefab/Arena/ArenaRanking";


        /// <summary>このPrefabのルート</summary>
        private GameObject _root;

        /// <summary>アリーナオーブ回復までの残り時間ラベル</summary>
        public UILabel leftTimeLabel;
        /// アリーナオーブ次回回復時間
        public UILabel moreInLabel;
        /// アリーナオーブ満タン
        public UILabel fullLabel;

        /// <summary>
        /// First of the three orb icons; updateArenaOrbDisplay turns on first, then second, then
        /// third as the orb count rises from 0 to 3.
        /// </summary>
        public UISprite firstOrbIcon;

        public UISprite secondOrbIcon;

        public UISprite thirdOrbIcon;

        /// <summary>ランキング情報を表示する領域</summary>
        [SerializeField]
        private UIGrid _grid;

        [SerializeField]
        UILabel underText;

        /// <summary>ランキングのキャラリスト</summary>
        private List<DinoArenaBattleData> _rankingCharas;

        /// <summary>閉じる時のコールバック</summary>
        private System.Action _closeCallback;
        
        /// <summary>
        /// Requires a child at BGBLACK_PATH, because Find's result is dereferenced before any
        /// check; the background is dimmed to half opacity only when that child has a UIWidget.
        /// </summary>
        void Awake()
        {
            // 暗くする
            bgWidget = gameObject.transform.Find(BGBLACK_PATH).gameObject.GetComponent<UIWidget>();
            if(bgWidget)
            {
                bgWidget.alpha = 0.5f;
            }
        }



        // Update is called once per frame

        void Update()
        {
            // Runs every frame so that orb credits and the countdown label stay current while the
            // screen is open.
            UpdateArenaOrb();
        }

        /// <summary>
        /// ローディングを非表示にする
        /// </summary>
        private IEnumerator DisableNowLoading()
        {
            yield return StartCoroutine(NowLoading.DisableNowLoading(0f));
        }

        /// <summary>
        /// ボタン押下時に呼ばれる
        /// </summary>
        /// <param name="buttonName">呼び出すメソッド名</param>
        public void ButtonMessageReceiver(string buttonName)
        {
            // Only "back" is handled; any other button name is ignored.
            switch (buttonName)
            {
                case "back":
                    StartCoroutine(Close());
                    break;
            }
        }
        
        /// <summary>
        /// 閉じる
        /// </summary>
        private IEnumerator Close()
        {
            // Waits one frame before showing the loading overlay.
            yield return null;
            yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0f));
            if (_root != null)
            {
                _root.SetActive(true);
            }
            if (_closeCallback != null)
            {
                _closeCallback();
            }
            Destroy(gameObject);
            StartCoroutine(ArenaManager.instance.DisableNowLoading());
        }
        
        /// <summary>
        /// ランキングを表示する
        /// </summary>
        private IEnumerator DisplayRanking()
        {
            yield return StartCoroutine(GetArenaRankingList());
        }

        /// <summary>
        /// アリーナバトルのランキングリストを取得する
        /// </summary>
        private IEnumerator GetArenaRankingList()
        {
            // Adds a new DApiAccess component on every call; the reply comes back by calling the
            // method named in SetSendMsg, so CallBackGetArenaRankingList must keep that exact
            // name.
            DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
            cAccess.SetSendMsg(gameObject, "CallBackGetArenaRankingList");

            // Sends the player id stored under the PlayerPrefs key "SAVE_PLAYER_ID"; GetInt yields
            // 0 when the key is absent.
            yield return StartCoroutine(cAccess.GetArenaRankingList(PlayerPrefs.GetInt("SAVE_PLAYER_ID")));
        }

        /// <summary>
        /// アリーナバトルランキングリストのコールバック
        /// </summary>
        /// <param name="result">APIアクセス結果</param>
        public void CallBackGetArenaRankingList(DApiAccessResult result)
        {
            // On success, _rankingCharas is replaced by a fresh copy of the received list; on
            // failure only a log line is written, and the loading overlay is hidden in both cases.
            if (result.code == DApiAccessResult.EnumResult.RECEV_OK)
            {
                // ランキングを取得
                System.Object buff = result.apiObjData;
                // apiObjData must hold a List<DinoArenaBattleData> here, otherwise the cast
                // throws.
                List<DinoArenaBattleData> rankingResult = (List<DinoArenaBattleData>)buff;
                _rankingCharas = new List<DinoArenaBattleData>();
                for (int i = 0; i < rankingResult.Count; i++)
                {
                    _rankingCharas.Add(rankingResult[i]);
                }

                MakeRankingList();
                StartCoroutine(DisableNowLoading());
            }
            else
            {
                // エラー
                DebugPlayMode.Log("Cant get ranking info from server! Pls check!");
                StartCoroutine(DisableNowLoading());
            }
        }
        
        /// <summary>
        /// ランキングリストを生成する
        /// </summary>
        private void MakeRankingList()
        {
            if (_rankingCharas != null)
            {
                // The displayed rank is just the position in the received list: the first entry is
                // 1, the second 2, and so on.
                int rank = 1;
                foreach (DinoArenaBattleData rankingChara in _rankingCharas)
                {
                    // Each card is parented to the grid and given identity local position,
                    // rotation and scale so the grid can place it.
                    GameObject card = Instantiate(Resources.Load("Prefab/Arena/RankingCard")) as GameObject;
                    card.transform.parent = _grid.gameObject.transform;
                    card.transform.localPosition = Vector3.zero;
                    card.transform.localRotation = Quaternion.identity;
                    card.transform.localScale = Vector3.one;

                    card.GetComponent<RankingCard>().Initalize(rankingChara, rank);
                    rank++;
                }
            }
            // Layout runs even when there is no data; the grid's parent object must carry a
            // UIScrollView.
            _grid.Reposition();
            _grid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
        }

        /// アリーナオーブの管理
        void UpdateArenaOrb()
        {
            // Elapsed time since the stored orb update time, measured on the game's PST clock.
            TimeSpan nowDate = DinoDateTime.GetDinosaurPstTime(false) - DApiReceiverData.playerData.arenaOrbUpdateTime;
            float nowTotalSeconds = (float)nowDate.TotalSeconds;
            // No orb is credited until more than one full masterArenaOrbUpdateTime interval has
            // passed.
            if (nowTotalSeconds > DApiReceiverData.masterArenaOrbUpdateTime)
            {
                int calcArenaOrb = ArenaManager.CalcArenaOrb(nowTotalSeconds);
                DApiReceiverData.playerData.nowArenaOrb += calcArenaOrb;
                // Caps the count at three whatever CalcArenaOrb returned.
                if (DApiReceiverData.playerData.nowArenaOrb > 3)
                {
                    DApiReceiverData.playerData.nowArenaOrb = 3;
                }

                // Keeps the leftover part of an interval so partial progress carries over: with a
                // 600 second interval and 1500 seconds elapsed, timeA is 300 and the new update
                // time is set 300 seconds before now.
                int timeA = ((int)nowTotalSeconds % DApiReceiverData.masterArenaOrbUpdateTime);
                DApiReceiverData.playerData.arenaOrbUpdateTime = DinoDateTime.GetDinosaurPstTime(false).AddSeconds(-timeA);
            }

            // Seconds until the next orb; continuing that example, 600 - 300 = 300, which is shown
            // as 00:05:00.
            int leftTime = DApiReceiverData.masterArenaOrbUpdateTime -
                (int)(DinoDateTime.GetDinosaurPstTime(false) - DApiReceiverData.playerData.arenaOrbUpdateTime).TotalSeconds;
            updateArenaOrbDisplay(leftTime);
        }

        void updateArenaOrbDisplay(int leftTime)
        {
            // At exactly three orbs the countdown labels are hidden and the full label is shown
            // instead.
            if (DApiReceiverData.playerData.nowArenaOrb == 3)
            {
                moreInLabel.gameObject.SetActive(false);
                leftTimeLabel.gameObject.SetActive(false);
                fullLabel.gameObject.SetActive(true);
            }
            else
            {
                moreInLabel.gameObject.SetActive(true);
                leftTimeLabel.gameObject.SetActive(true);
                fullLabel.gameObject.SetActive(false);
            }

            // A count outside 0 to 3 matches no case and leaves the icons as they were.
            switch (DApiReceiverData.playerData.nowArenaOrb)
            {
                case 0:
                    firstOrbIcon.gameObject.SetActive(false);
                    secondOrbIcon.gameObject.SetActive(false);
                    thirdOrbIcon.gameObject.SetActive(false);
                    break;
                case 1:
                    firstOrbIcon.gameObject.SetActive(true);
                    secondOrbIcon.gameObject.SetActive(false);
                    thirdOrbIcon.gameObject.SetActive(false);
                    break;
                case 2:
                    firstOrbIcon.gameObject.SetActive(true);
                    secondOrbIcon.gameObject.SetActive(true);
                    thirdOrbIcon.gameObject.SetActive(false);
                    break;
                case 3:
                    firstOrbIcon.gameObject.SetActive(true);
                    secondOrbIcon.gameObject.SetActive(true);
                    thirdOrbIcon.gameObject.SetActive(true);
                    break;
            }

            // Only hours, minutes and seconds are formatted, two digits each; for example, 3725
            // seconds becomes 01:02:05.
            TimeSpan arenaHitCountRecoveryTime = TimeSpan.FromSeconds(leftTime);
            leftTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", arenaHitCountRecoveryTime.Hours, arenaHitCountRecoveryTime.Minutes, arenaHitCountRecoveryTime.Seconds);
        }
    }
}
