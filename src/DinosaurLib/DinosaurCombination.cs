/*
 * Picks the resulting dragon for breeding, evolution and exploration-camp rewards, using the
 * master tables and player data held in DApiReceiverData and drawing every random choice from the
 * shared cRandom. Breeding tries four steps in order: a first-time list, a first-time special
 * pairing, a weighted special-combination raffle, and finally an attribute raffle, then a rarity
 * raffle, then a pick of a master dinosaur with both. Evolution tries a first-time list, then a
 * weighted evolution raffle, then one parent at random. Pair lookups ignore parent order because
 * both the parents and the table pairs are sorted with exchange or MinExchange, and several loops
 * write the sorted pair back into the master rows. Camp rewards build one rarity slot per table
 * row, may let a special reward take over one slot and rescale the others, fill any empty slots,
 * and then make a weighted draw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace DinosaurLib {
    /// <summary>
    /// All members are static and read their tables straight from DApiReceiverData at call time, so
    /// the master data and player data must be loaded before any public method is called.
    /// </summary>
    public class DinosaurCombination {
        /// <summary>
        /// 繁殖結果
        /// </summary>
        public enum BreedResultKind {
            /// <summary>
            /// Returned for the special raffle, the base raffle, the parent fallback and the
            /// exception fallback; only the first-time paths change it.
            /// </summary>
            Normal  = 0,
            /// <summary>
            /// Set by DinosaurBreed when FirstBreedJudg grants a creationFlag 3 special the player
            /// has not yet received for that parent pair and result.
            /// </summary>
            FirstBreeding = 1,
            /// <summary>
            /// Set when a first-time list supplies the id; DinosaurEvolution uses it for its own
            /// first-time list as well, so it is not specific to breeding.
            /// </summary>
            FirstBreedingList = 2,
        };

        /// <summary>
        /// 進化結果
        /// </summary>
        public enum EvolutionResultKind {
            /// <summary>
            /// Written as an int at IndexEvoResultKind by the two-dinosaur
            /// DinosaurEvolutionCandidate; None (0) is also the starting value, so it stands for no
            /// usable evolution row at the parents' levels.
            /// </summary>
            None = 0,
            CanEvolution = 1,
            AllowLeagueClass = 2,
        };

        /// <summary>
        /// 繁殖時結果テーブルにない時の値
        /// </summary>
        private const int errDragon = 3;

        /// <summary>
        /// どっちかの属性を引き継ぐ確率
        /// </summary>
        public const int AttributeId2ndRation = 50;

        /// <summary>
        /// 遠征キャンプ進化可能レアリティのインデックス
        /// </summary>
        public const int IndexEvoResultKind = 0;
        /// <summary>
        /// Position in the same array of the smallest league class that blocked a matching
        /// evolution; it stays 0 when no league gate blocked anything.
        /// </summary>
        public const int IndexEvoResultLeagueClass = 1;

        /// <summary>
        /// 結果格納
        /// </summary>
        public class ResultSpecialQuery {
            public ResultSpecialQuery() {
            }
            /// <summary>
            /// RaffleBreedSpecial and RaffleEvolution add this id to their draw list once per unit
            /// of ratio, so a ratio of 8 occupies 8 of at least 100 entries.
            /// </summary>
            public int resultDinosaurMasId { get; set; }
            public int ratio { get; set; }
        }

        /// <summary>
        /// 結果格納
        /// </summary>
        public class ResultBaseAttributeQuery {
            public ResultBaseAttributeQuery() {
            }
            /// <summary>
            /// The attribute raffles expand each entry into ratio copies of the attribute id and
            /// draw one copy uniformly.
            /// </summary>
            public int resultDinoAttributeId { get; set; }
            public int ratio { get; set; }
        }

        /// <summary>
        /// 結果格納
        /// </summary>
        public class ResultBaseLvQuery {
            public ResultBaseLvQuery() {
            }
            /// <summary>
            /// Used as a rarity weight by the rarity raffles; the explore-camp pre-detect code
            /// instead reads ratio as the appearance rate for a dinosaur of that rarity.
            /// </summary>
            public int resultDinoRareLv { get; set; }
            public int ratio { get; set; }
        }

        /// <summary>
        /// 繁殖結果格納
        /// </summary>
        public class ResultBreeding {
            /// <summary>
            /// Set to Normal at the start of each breed or evolution call and changed only when a
            /// first-time path returns early.
            /// </summary>
            public BreedResultKind kind;
            /// <summary>
            /// Master id of the result; it can be 1 when selectDinosaur finds no candidate at all,
            /// or one of the parents' ids via ErrorDragon or RaffleDinosaur.
            /// </summary>
            public int resultDragonId;
        }

        /// <summary>
        /// 遠征キャンプ結果格納
        /// </summary>
        public class ExplorecampPreDetect {
            public ExplorecampPreDetect() {
            }
            /// <summary>
            /// RaffleExploreCampSpecial fills all three fields; the pre-detect select methods set
            /// only the id and ratio, leaving rareLv at 0.
            /// </summary>
            public int resultDinosaurMasId { get; set; }
            public int rareLv { get; set; }
            public int ratio { get; set; }
        }
        /// <summary>
        /// 結果格納
        /// </summary>
        public class ExplorecampPreDetectBaseWork {
            public ExplorecampPreDetectBaseWork() {
            }
            public int dinosaurMasId { get; set; }
            public int rareLv { get; set; }
            public int rareRatio { get; set; }
            public int attributeId { get; set; }
            public int attrRatio { get; set; }
        }
        /// <summary>
        /// 結果格納
        /// </summary>
        public class ExplorecampPreBaseRewardListWork : System.IComparable {
            public ExplorecampPreBaseRewardListWork() {
            }

            /// <summary>
            /// Convenience constructor; the camp code shown builds slots with the parameterless
            /// constructor and sets dinosaurMasId to 0 to mark a slot as not yet chosen.
            /// </summary>
            public ExplorecampPreBaseRewardListWork(int dinosaurMasId, int rareLv, int rareRatio) {
                this.dinosaurMasId = dinosaurMasId;
                this.rareLv = rareLv;
                this.rareRatio = rareRatio;
            }
            /// <summary>
            /// 0 means no candidate has been picked for this slot yet; checkRewardListWork retries
            /// such slots and finally sets them to 1.
            /// </summary>
            public int dinosaurMasId { get; set; }
            public int rareLv { get; set; }
            /// <summary>
            /// Weight of the slot in FindExploreDinosaur's cumulative draw;
            /// MakeExploreCampSpRewardLists may overwrite it with the special ratio or rescale it.
            /// </summary>
            public int rareRatio { get; set; }
            /// <summary>
            /// Orders slots by ascending rareLv for List.Sort; obj must be another slot or the cast
            /// throws. Example: rareLv 2 against 4 gives -2, so the rarity-2 slot comes first.
            /// List.Sort is not stable, so slots of equal rarity may change places.
            /// </summary>
            public int CompareTo(object obj) {
                return rareLv - ((ExplorecampPreBaseRewardListWork)obj).rareLv;
            }
        }
        /// <summary>
        /// 乱数生成
        /// </summary>
        private static System.Random cRandom = new System.Random();

        /// <summary>
        /// 通常繁殖
        /// </summary>
        public static ResultBreeding DinosaurBreed(DinosaurData baseADinosaur, DinosaurData baseBDinosaur, int playerLv, bool firstBreed = true) {

            // Stays 0 unless the base path or the catch assigns it; the early returns above it
            // carry their own id in forRet.
            int resultDinoMasId = 0;
            string str;
            int listJudgedDinoMasId;

            ResultBreeding forRet = new ResultBreeding();
            forRet.kind = BreedResultKind.Normal;
            try {
                // The two first-time checks run only when firstBreed is true: an id from the
                // first-time lists wins outright, otherwise a creationFlag 3 special for this pair
                // may win its roll; either returns at once with its own kind.
                if (firstBreed) {
                    listJudgedDinoMasId = FirstBreedListJudg();
                    if (listJudgedDinoMasId > 0) {
                        forRet.resultDragonId = listJudgedDinoMasId;
                        forRet.kind = BreedResultKind.FirstBreedingList;
                        return forRet;

                    }

                    listJudgedDinoMasId = FirstBreedJudg(baseADinosaur, baseBDinosaur);
                    if (listJudgedDinoMasId > 0) {
                        forRet.resultDragonId = listJudgedDinoMasId;
                        forRet.kind = BreedResultKind.FirstBreeding;
                        return forRet;
                    }

                }


                // The special-combination raffle returns 0 when the draw lands on padding or no
                // row qualified; a positive id ends the call with kind Normal.
                listJudgedDinoMasId = RaffleBreedSpecial(baseADinosaur, baseBDinosaur, playerLv);
                if (listJudgedDinoMasId > 0) {
                    forRet.resultDragonId = listJudgedDinoMasId;
                    return forRet;
                }

                // The attribute is chosen first because the rarity raffle only offers rarities
                // that have a dinosaur with this attribute, so the two draws stay consistent with
                // each other.
                int resultAttributeId = RaffleBreedBaseDinosaurAttribute(baseADinosaur.dinosaurMasId, baseBDinosaur.dinosaurMasId);
                str = string.Format("result RaffleBreedBaseDinosaurAttribute  resultAttributeId:{0}", resultAttributeId);
                int resultRareLv = RaffleBreedBaseDinosaurRaraLv(baseADinosaur.dinosaurMasId, baseBDinosaur.dinosaurMasId
                    , resultAttributeId, playerLv);
                str = string.Format("result RaffleBreedBaseDinosaurRaraLv  resultRareLv:{0}", resultRareLv);

                // selectDinosaur repeats the candidate query used by the rarity raffle with the
                // same arguments and picks one id from it uniformly.
                resultDinoMasId = selectDinosaur(resultAttributeId, resultRareLv, playerLv);
                str = string.Format("last result DinosaurBreed  resultDinoMasId:{0}", resultDinoMasId);


            } catch (System.Exception e) {
                str = string.Format("DinosaurBreed baseADinosaur:{0} baseBDinosaur:{1} playerLv:{2}"
                    , baseADinosaur.dinosaurMasId, baseBDinosaur.dinosaurMasId, playerLv);
                Debug.Log(str);
                DebugPlayMode.LogError("DinosaurBreed error  e:" + e.ToString());

                // Any exception above, including the empty draw list thrown by the attribute or
                // rarity raffle when no table row matches, ends here and yields the lower-rarity
                // parent through ErrorDragon.
                resultDinoMasId = ErrorDragon(baseADinosaur.dinosaurMasId, baseBDinosaur.dinosaurMasId);
            }

            // Reached by both the base path and the catch; kind is still Normal in both cases.
            forRet.resultDragonId = resultDinoMasId;
            return forRet;
        }

        /// <summary>
        /// 通常進化ドラゴン
        /// </summary>
        public static ResultBreeding DinosaurEvolution(DinosaurData baseADinosaur, DinosaurData baseBDinosaur) {
            ResultBreeding forRet = new ResultBreeding();
            int resultDinoMasId;
            try {

                forRet.kind = BreedResultKind.Normal;
                // The first-time evolution list takes priority over every raffle and reports kind
                // FirstBreedingList.
                resultDinoMasId = FirstEvolutionListJudg();
                if (resultDinoMasId > 0) {
                    forRet.kind = BreedResultKind.FirstBreedingList;
                    forRet.resultDragonId = resultDinoMasId;
                    return forRet;
                }

                // A weighted draw over evolution rows for this pair; on a miss the result is one
                // of the two parents, each with equal chance, so evolution never fails to return
                // an id.
                resultDinoMasId = RaffleEvolution(baseADinosaur, baseBDinosaur);
                if (resultDinoMasId > 0) {
                    forRet.resultDragonId = resultDinoMasId;
                    return forRet;
                }

                resultDinoMasId = RaffleDinosaur(baseADinosaur.dinosaurMasId, baseBDinosaur.dinosaurMasId);
                forRet.resultDragonId = resultDinoMasId;

            } catch (System.Exception e) {
                DebugPlayMode.LogError("DinosaurEvolution error  e:" + e.ToString());

                // As in DinosaurBreed, an exception gives the lower-rarity parent, with kind reset
                // to Normal in case it was changed before the throw.
                resultDinoMasId = ErrorDragon(baseADinosaur.dinosaurMasId, baseBDinosaur.dinosaurMasId);
                forRet.kind = BreedResultKind.Normal;
                forRet.resultDragonId = resultDinoMasId;
            }
            return forRet;
        }

        /// <summary>
        /// 進化フラグを返す
        /// </summary>
        /// <returns></returns>
        public static bool IsDinosaurEvolution(int baseDragonMasId) {

            bool flag = false;

            // Returns true as soon as any evolution row with a positive ratio names the id on
            // either side; unlike the two-dinosaur DinosaurEvolutionCandidate it checks neither
            // dragon level nor league class. The flag lets the outer loop stop as soon as the
            // inner loop finds a match.
            foreach (EvolutionBreed mEvoBreed in DApiReceiverData.masterEvolutionBreed)
            {
                foreach (EvolutionBreedItem item in mEvoBreed.evolutionBreedItems)
                {
                    if(item.ratio > 0)
                    {
                        if((item.unitDinosaurMasIdA == baseDragonMasId) ||
                            (item.unitDinosaurMasIdB == baseDragonMasId))
                        {
                            flag = true;
                            break;
                        }
                    }
                }

                if(flag)
                {
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// 進化候補のリストを返す
        /// </summary>
        /// <param name="baseDragonMasId"></param>
        /// <returns></returns>
        public static List<int> DinosaurEvolutionCandidate(int baseDragonMasId)
        {

            // Collects each distinct partner that can evolve together with the given id in a
            // positive-ratio row. Example: rows (5,5), (5,9), (12,5) and (9,5) for id 5 give [5,
            // 9, 12], since a self pairing adds the id itself and 9 appears only once.
            List<int> resultDragonList = new List<int>();

            foreach (EvolutionBreed mEvoBreed in DApiReceiverData.masterEvolutionBreed)
            {
                foreach (EvolutionBreedItem item in mEvoBreed.evolutionBreedItems)
                {
                    if (item.ratio > 0)
                    {
                        if ((item.unitDinosaurMasIdA == baseDragonMasId) &&
                            (item.unitDinosaurMasIdB == baseDragonMasId))
                        {
                            if (resultDragonList.IndexOf(baseDragonMasId) == -1)
                            {
                                resultDragonList.Add(baseDragonMasId);
                            }
                        }
                        else
                        {
                            if (item.unitDinosaurMasIdA == baseDragonMasId)
                            {
                                if (resultDragonList.IndexOf(item.unitDinosaurMasIdB) == -1)
                                {
                                    resultDragonList.Add(item.unitDinosaurMasIdB);
                                }
                            }
                            else if (item.unitDinosaurMasIdB == baseDragonMasId)
                            {
                                if (resultDragonList.IndexOf(item.unitDinosaurMasIdA) == -1)
                                {
                                    resultDragonList.Add(item.unitDinosaurMasIdA);
                                }
                            }
                        }
                    }
                }
            }
            // An empty result comes back as null rather than an empty list, so callers must test
            // for null before using it.
            if(resultDragonList.Count == 0)
            {
                return null;
            }
            return resultDragonList;
        }
        /// <summary>
        /// 進化可能かどうかをチェック
        /// </summary>
        public static int[] DinosaurEvolutionCandidate(DinosaurData baseADinosaur, DinosaurData baseBDinosaur) {
            // Both slots start at 0: index IndexEvoResultKind holds an EvolutionResultKind value
            // and index IndexEvoResultLeagueClass the smallest league class that blocked a match.
            int[] forRet = new int[2];
            forRet[0] = 0;
            forRet[1] = 0;

            // Parent levels are derived from experience and gate each evolution entry against the
            // result's evoAllowDragonLv.
            int baseAARank = Dinosaur.CalcDinosaurLv(baseADinosaur.exp);
            int baseBARank = Dinosaur.CalcDinosaurLv(baseBDinosaur.exp);
            
            
            int baseDinosaurMasIdA = baseADinosaur.dinosaurMasId;
            int baseDinosaurMasIdB = baseBDinosaur.dinosaurMasId;
            // Ordering the parents larger id first lets them match a row no matter which one was
            // passed as A.
            exchange(ref baseDinosaurMasIdA, ref baseDinosaurMasIdB);

            foreach (EvolutionBreed mEvoBreed in DApiReceiverData.masterEvolutionBreed) {
                MasterDinosaur mDinosaur = DApiAccess.getMasterDinosaurFromId(mEvoBreed.resultDinosaurMasId
                    , DApiReceiverData.dinosaurMasters);
                // An evolution entry is skipped when either parent is below the result dinosaur's
                // evoAllowDragonLv.
                if(baseAARank < mDinosaur.evoAllowDragonLv
                    || baseBARank < mDinosaur.evoAllowDragonLv)

                    continue;

                foreach (EvolutionBreedItem item in mEvoBreed.evolutionBreedItems) {
                    int unitDinosaurMasIdA = item.unitDinosaurMasIdA;
                    int unitDinosaurMasIdB = item.unitDinosaurMasIdB;
                    // The row's pair is sorted larger first and written back into the master item,
                    // so the table itself is left in that order for later scans.
                    exchange(ref unitDinosaurMasIdA, ref unitDinosaurMasIdB);
                    item.unitDinosaurMasIdA = unitDinosaurMasIdA;
                    item.unitDinosaurMasIdB = unitDinosaurMasIdB;
                    if (item.unitDinosaurMasIdA == baseDinosaurMasIdA && 
                        item.unitDinosaurMasIdB == baseDinosaurMasIdB) {
                        // A league requirement counts as unmet when there is no league info or the
                        // player's class is lower; with no requirement, or when it is met, the
                        // pair can evolve.
                        if (mDinosaur.allowLeagueClass != 0) {
                            if(DApiReceiverData.leagueInfo == null || 
                                DApiReceiverData.leagueInfo.infoBase == null
                                || DApiReceiverData.leagueInfo.infoBase.leagueClassId 
                                < mDinosaur.allowLeagueClass)
                            {
                                forRet[IndexEvoResultKind] = (int)EvolutionResultKind.AllowLeagueClass;

                                if(forRet[IndexEvoResultLeagueClass] == 0 || 
                                    mDinosaur.allowLeagueClass < forRet[IndexEvoResultLeagueClass])
                                {
                                    forRet[IndexEvoResultLeagueClass] = mDinosaur.allowLeagueClass;
                                }
                                // A blocked match keeps the smallest required class seen and moves
                                // on to the next evolution entry, since another result for the
                                // same pair may be open. Example: entries needing class 3 and then
                                // class 2 with the player in class 1 give [AllowLeagueClass, 2].
                                break;
                            }
                            else
                                forRet[IndexEvoResultKind] = (int)EvolutionResultKind.CanEvolution;
                            break;
                        }
                        forRet[IndexEvoResultKind] = (int)EvolutionResultKind.CanEvolution;
                        break;
                    }
                }
                // Only CanEvolution stops the scan; a later CanEvolution overwrites
                // AllowLeagueClass while the class slot keeps whatever value was recorded before
                // it.
                if(forRet[IndexEvoResultKind] == (int)EvolutionResultKind.CanEvolution)
                    break;
            }
            return forRet;
        }

        /// <summary>
        /// バグった時のドラゴンを決定する
        /// </summary>
        /// <param name="baseADinosaurMasId"></param>
        /// <param name="baseBDinosaurMasId"></param>
        /// <returns></returns>
        public static int ErrorDragon(int baseADinosaurMasId, int baseBDinosaurMasId) {
            // Masters are read by position id - 1, so this requires dinosaurMasters to hold id n
            // at index n - 1. The result is the parent of lower rarity, with B on a tie: A rarity
            // 3 and B rarity 2 gives B; A rarity 1 and B rarity 4 gives A.
            int resultDinoMasId = baseBDinosaurMasId;
            MasterDinosaur mBaseADragon = DApiReceiverData.dinosaurMasters[baseADinosaurMasId - 1]; //データチェック済みなので,配列ループする
            MasterDinosaur mBaseBDragon = DApiReceiverData.dinosaurMasters[baseBDinosaurMasId - 1]; //データチェック済みなので,配列ループする
            if (mBaseADragon.rarity == mBaseBDragon.rarity) {
                resultDinoMasId = baseBDinosaurMasId;
            } else if (mBaseADragon.rarity > mBaseBDragon.rarity) {
                resultDinoMasId = baseBDinosaurMasId;
            } else {
                resultDinoMasId = baseADinosaurMasId;
            }
            return resultDinoMasId;
        }





        /// <summary>
        /// 探索キャンプ報酬ドラゴン
        /// </summary>
        /// <param name="baseDinosaurMasId"></param>
        /// <returns></returns>
        public static int[] DinosaurExploreCamp(int baseDinosaurMasId) {
            // Returns four ids: the dinosaurs of the first three slots after the special
            // replacement and filling, and at index 3 the one drawn by weight. Reading indexes 0
            // to 2 requires the rarity table to yield at least three slots for the base dinosaur's
            // rarity.
            int[] mRaffleRes = new int[4];
            List<ExplorecampPreBaseRewardListWork> rewardListWorks;
            MasterDinosaur mBaseDinosaur = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasId, DApiReceiverData.dinosaurMasters);
            // The order matters: slots are created, sorted and partly filled first, then the
            // special reward may take over one slot, and checkRewardListWork runs last so that
            // only slots still at 0 are refilled and every slot ends with a nonzero id.
            rewardListWorks = MakeExploreCampBaseRewardLists(baseDinosaurMasId);
            rewardListWorks = MakeExploreCampSpRewardLists(rewardListWorks, baseDinosaurMasId);
            checkRewardListWork(baseDinosaurMasId, ref rewardListWorks);
            mRaffleRes[0] = rewardListWorks[0].dinosaurMasId;
            mRaffleRes[1] = rewardListWorks[1].dinosaurMasId;
            mRaffleRes[2] = rewardListWorks[2].dinosaurMasId;
            mRaffleRes[3] = FindExploreDinosaur(rewardListWorks);

            return mRaffleRes;
        }


        /// <summary>
        /// 初回　リストから選ぶ
        /// </summary>
        /// <returns></returns>
        static int FirstBreedListJudg() {

            int resultId = 0;
            //--初回リスト
            foreach (MasterBreedingFirstList mFirst in DApiReceiverData.masterMasterBreedingFirstLists) {

                // Each first-time list is tried in table order; the first list that yields an id
                // wins.
                int[] dragonIds = mFirst.dragonIDs;

                // リストを良い感じにかき混ぜる
                if (mFirst.random) {
                    // When random is set the list's own array is shuffled in place with a
                    // Fisher-Yates pass: n walks down from the last index and swaps with a uniform
                    // k in 0..n.
                    int n = dragonIds.Length;
                    while (n > 1) {
                        n--;
                        int k = cRandom.Next(n + 1);
                        int value = dragonIds[k];
                        dragonIds[k] = dragonIds[n];
                        dragonIds[n] = value;
                    }
                }


                // The first id not in the player's firstBreedListHistories is chosen; with no
                // history at all the list's first id wins. A list whose ids are all in the history
                // yields nothing, and the next list is tried.
                foreach (int dino in dragonIds) {
                    if(DApiReceiverData.playerData.firstBreedListHistories != null) {
                        if (System.Array.IndexOf(DApiReceiverData.playerData.firstBreedListHistories.ToArray(), dino) < 0) {
                            resultId = dino;
                            break;
                        }
                    } else  {
                        resultId = dino;
                        break;
                    }
                }
                // Stops at the first list that gave an id; 0 is returned when every list is used
                // up or there are no lists.
                if (resultId > 0)
                    break;
            }

            return resultId;
        }

        /// <summary>
        /// ゲーム中の初回繁殖
        /// </summary>
        /// <returns></returns>
        static int FirstBreedJudg(DinosaurData baseADinosaur, DinosaurData baseBDinosaur) {
            int resultDinoId = 0;

            bool finishFlg = false;

            int dAId = baseADinosaur.dinosaurMasId;
            int dBId = baseBDinosaur.dinosaurMasId;

            // Both the parents and each row's pair are ordered smaller first, so the pair matches
            // a row in either order; unlike the other methods this only sorts local copies and
            // leaves the row unchanged.
            MinExchange(ref dAId, ref dBId);

            foreach(MasterExBreedSpecial mDinosaurExSp in DApiReceiverData.masterExBreedSpecials)
            {
                int resDragonId = mDinosaurExSp.resultDinosaurMasId;
                foreach (ExBreedSpecialItem item in mDinosaurExSp.exBreedSpecialItems)
                {
                    int unitDinosaurMasIdA = item.unitDinosaurMasIdA;
                    int unitDinosaurMasIdB = item.unitDinosaurMasIdB;
                    MinExchange(ref unitDinosaurMasIdA, ref unitDinosaurMasIdB);
                    // Only creationFlag 3 rows take part in first-time breeding.
                    if (item.creationFlag == 3
                        && unitDinosaurMasIdA == dAId
                        && unitDinosaurMasIdB == dBId)
                    {
                        bool foundBreedInfo = false;
                        // A history entry with the same ordered parents and the same result means
                        // this special was already granted, so the row is skipped without a roll.
                        if (DApiReceiverData.playerData.firstBreedHistories != null)
                            foreach (FirstBreeding fb in DApiReceiverData.playerData.firstBreedHistories)
                            {

                                int baseDraAId = fb.baseDraAId;
                                int baseDraBId = fb.baseDraBId;
                                MinExchange(ref baseDraAId, ref baseDraBId);
                                if (baseDraAId == dAId
                                    && baseDraBId == dBId
                                    && fb.resultDraId == resDragonId)
                                {
                                    foundBreedInfo = true;
                                    break;
                                }
                            }

                        if (foundBreedInfo)
                            continue;

                        // Next(100) gives 0..99 and the test is ratio >= roll, so a ratio r wins
                        // on r + 1 of the 100 values; ratio 30 wins 31% of the time.
                        int ratio = cRandom.Next(100);
                        if (item.ratio >= ratio)
                        {
                            resultDinoId = resDragonId;
                            finishFlg = true;
                            break;
                        }
                    }
                }
                // The first winning roll ends both loops; rows whose roll failed get no second try
                // in this call, and 0 is returned when all fail.
                if(finishFlg)
                   break;
            }
            return resultDinoId;
        }

        /// <summary>
        /// 報酬リストの未決定ドラゴンを埋める。
        /// </summary>
        /// <param name="rewardListWorks">Reward list.</param>
        static void checkRewardListWork(int baseDinosaurMasId, ref List<ExplorecampPreBaseRewardListWork> rewardListWorks) {

            MasterDinosaur mDinosaur = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasId, DApiReceiverData.dinosaurMasters);
            foreach (ExplorecampPreBaseRewardListWork mWorkData in rewardListWorks) {
                // Each slot left at 0 gets up to 1000 tries, each raffling a fresh attribute for
                // the base dinosaur and picking a random candidate of the slot's rarity; here,
                // unlike the first fill pass, rarity 5 is not mapped to attribute 8.
                if (mWorkData.dinosaurMasId == 0) {
                    for (int i = 0; i < 1000; i++) {
                        int mRaffleAttr = RaffleExploreCampBaseDinosaurAttribute(baseDinosaurMasId);
                        List<int> tempCandidacy = selectRewardBaseExploreCampDinosaur(mRaffleAttr, mWorkData.rareLv);
                        if (tempCandidacy == null || tempCandidacy.Count == 0)
                            continue;

                        int cnt = cRandom.Next(tempCandidacy.Count);
                        mWorkData.dinosaurMasId = tempCandidacy[cnt];
                        if (mWorkData.dinosaurMasId > 0) {
                            break;
                        }
                    }
                }
            }

            // 最終処理
            foreach (ExplorecampPreBaseRewardListWork mWorkData in rewardListWorks) {
                // A slot still at 0 after the retries is set to id 1, so no slot leaves this
                // method with id 0.
                if (mWorkData.dinosaurMasId == 0) {
                    mWorkData.dinosaurMasId = 1;
                }
            }
        }

        /// <summary>
        /// 遠征キャンプ　初期必須報酬リストを作成。
        /// </summary>
        /// <returns>The explorecamp pre destinations.</returns>
        static List<ExplorecampPreBaseRewardListWork> MakeExploreCampBaseRewardLists(int baseDinosaurMasId) {
            string str;
            List<ExplorecampPreBaseRewardListWork> mReturnRewardListWorkData = new List<ExplorecampPreBaseRewardListWork>();
            MasterDinosaur mBaseDinosaur = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasId, DApiReceiverData.dinosaurMasters);
            int mBaseDinosaurRare = mBaseDinosaur.rareLevel;

            //遠征キャンプマスターテーブルの遷移リストの数分ループ。
            ExploreCampRareItem[] exploreCampRares = DApiReceiverData.masterExCampBase.exploreCampRareItems;
            int exploreCampRareCount = 0;
            // One slot is created per rarity row whose source rarity equals the base dinosaur's
            // rarity and whose ratio is positive; the slot takes the row's result rarity and
            // ratio, with the id left at 0.
            foreach (ExploreCampRareItem exploreCampRare in exploreCampRares) {
                // 所持ドラゴンに対応するオプション確定済み引当テーブルを参照
                if (exploreCampRare.unitDinoRareLv == mBaseDinosaurRare) {
                    if (exploreCampRare.ratio > 0) { // 出力値
                        ExplorecampPreBaseRewardListWork mWork = new ExplorecampPreBaseRewardListWork();
                        mWork.dinosaurMasId = 0;
                        mWork.rareLv = exploreCampRare.resultDinoRareLv;
                        mWork.rareRatio = exploreCampRare.ratio;
                        mReturnRewardListWorkData.Add(mWork);
                        exploreCampRareCount++;
                    }
                }
            }

            // Sorting by rareLv puts the highest rarity in the last slot, which
            // MakeExploreCampSpRewardLists compares against and FindExploreDinosaur uses as its
            // default.
            mReturnRewardListWorkData.Sort();
            foreach (ExplorecampPreBaseRewardListWork mWorkData in mReturnRewardListWorkData) {
                int mRaffleAttr = 0;
                // レアリティ(fix分を考える)が5罠を踏むので回避
                if (mWorkData.rareLv == 5) {
                    // Rarity 5 slots always use attribute 8, the same rule selectCandidacyDinosaur
                    // applies; other slots raffle an attribute from the camp attribute table.
                    mRaffleAttr = 8;
                } else {
                    mRaffleAttr = RaffleExploreCampBaseDinosaurAttribute(baseDinosaurMasId);
                }

                List<int> tempCandidacy = selectRewardBaseExploreCampDinosaur(mRaffleAttr, mWorkData.rareLv);

                // With no candidate the slot keeps id 0 and checkRewardListWork retries it later.
                if (tempCandidacy == null || tempCandidacy.Count == 0) {
                    continue;
                }

                int cnt = cRandom.Next(tempCandidacy.Count);
                mWorkData.dinosaurMasId = tempCandidacy[cnt];
            }
            return mReturnRewardListWorkData;
        }


        /// <summary>
        /// 遠征キャンプ　プラスアルファ報酬リストを作成。
        /// </summary>
        /// <returns>The explorecamp pre destinations.</returns>
        static List<ExplorecampPreBaseRewardListWork> MakeExploreCampSpRewardLists(List<ExplorecampPreBaseRewardListWork> rewardListWorks, int baseDinosaurMasId) {

            int replaceTargetIndex = 0;
            int replaceTargetRatio;
            int normalRatioTotal = 0;
            // At most one special reward is applied; null means no special row exists for the base
            // dinosaur, and the list comes back unchanged.
            ExplorecampPreDetect mExCampSp = RaffleExploreCampSpecial(baseDinosaurMasId);

            int count = 0;
            if (mExCampSp == null)
                return rewardListWorks;

            // If the special outranks the highest slot it replaces the last slot; otherwise it
            // replaces the first slot of equal rarity, and when no slot has equal rarity the index
            // stays 0 and the first slot is replaced. The list must not be empty, since its last
            // slot is read first.
            int temp = rewardListWorks.Count - 1;
            if(rewardListWorks[temp].rareLv < mExCampSp.rareLv) {
                replaceTargetIndex = temp;
            }
            else {
                foreach (ExplorecampPreBaseRewardListWork mWorkData in rewardListWorks) {
                    if (mWorkData.rareLv == mExCampSp.rareLv) {
                        replaceTargetIndex = count;
                        break;
                    }
                    count++;
                }
            }

            

            // The special keeps its own ratio and the remaining slots share what is left of 100.
            replaceTargetRatio = (100 - mExCampSp.ratio);

            count = 0;
            // The chosen slot takes the special's id, rarity and ratio, while the other slots'
            // ratios are summed for the rescaling below.
            foreach (ExplorecampPreBaseRewardListWork mWorkData in rewardListWorks) {
                if (count == replaceTargetIndex) {
                    mWorkData.dinosaurMasId = mExCampSp.resultDinosaurMasId;
                    mWorkData.rareLv = mExCampSp.rareLv;
                    mWorkData.rareRatio = mExCampSp.ratio;
                }
                else {
                    normalRatioTotal += mWorkData.rareRatio;
                }
                count++;
            }

            count = 0;
            // 残りの確率を元の比率で按分する
            foreach (ExplorecampPreBaseRewardListWork mWorkData in rewardListWorks) {
                // Example: slots weighted 60, 30 and 10 with a special of ratio 20 replacing the
                // last slot: the others total 90 and share 80, becoming 53 (60 / 90 * 80 = 53.3)
                // and 26 (26.7 truncated), so the weights sum to 99.
                if (count != replaceTargetIndex) {
                    float temp1000 = (float)mWorkData.rareRatio / (float)normalRatioTotal;
                    mWorkData.rareRatio =(int)(temp1000 * replaceTargetRatio);
                }
                count++;
            }
            return rewardListWorks;
        }
        /// <summary>
        /// 遠征キャンプの報酬ドラゴンを決める乱数処理
        /// </summary>
        /// <returns>The explorecamp pre destinations.</returns>
        /// <param name="rewardListWorks">Reward list.</param>
        static int FindExploreDinosaur(List<ExplorecampPreBaseRewardListWork> rewardListWorks) {

            // Defaults to the last, highest-rarity slot, which is also what comes back when the
            // weights total 0, because Next(0) returns 0 and no running total exceeds it.
            int mRaffleRes = rewardListWorks[rewardListWorks.Count - 1].dinosaurMasId;
            int retRateTotal = 0;
            int oneRateTotal = 0;
            foreach (ExplorecampPreBaseRewardListWork rewardDataWork in rewardListWorks) {
                retRateTotal += rewardDataWork.rareRatio;
            }
            // Draws 0..total-1 and returns the first slot whose running total exceeds the draw.
            // Example: weights 53, 26 and 20 total 99; draws 0-52 pick the first slot, 53-78 the
            // second and 79-98 the third.
            int indexRand = cRandom.Next(retRateTotal);
            foreach (ExplorecampPreBaseRewardListWork rewardDataWork in rewardListWorks) {
                // 累積割合で早速乱数判定する。
                oneRateTotal += rewardDataWork.rareRatio;
                if (indexRand < oneRateTotal) {
                    mRaffleRes = rewardDataWork.dinosaurMasId;
                    break;
                }
            }
            return mRaffleRes;
        }


        /// <summary>
        /// 遠征キャンプ　事前準備　すべての探索候補のリストを返す
        /// </summary>
        /// <param name="baseDinosaurMasId"></param>
        /// <returns></returns>
        static List<ExplorecampPreDetect> explorecampPreDetect(
            int baseDinosaurMasId, int eraId, int playerLv
            ) {


            // Rows from the combination table are added first and base-table candidates after
            // them, so the list keeps that order.
            List<ExplorecampPreDetect> preDetectResultData = new List<ExplorecampPreDetect>();


            // 複合テーブルから確定抽選
            explorecampPreDetectSpecialSelect(ref preDetectResultData, baseDinosaurMasId, playerLv);


            // 確定テーブルから候補者探し
            explorecampPreDetectBaseSelect(ref preDetectResultData, baseDinosaurMasId, eraId, playerLv);


            return preDetectResultData;
        }


        /// <summary>
        /// 遠征キャンプ　プラスアルファ報酬を抽出。
        /// </summary>
        /// <returns></returns>
        static ExplorecampPreDetect RaffleExploreCampSpecial(int baseDinosaurMasId) {
            string str;
            ExplorecampPreDetect retResult = null;

            // Every entry is scanned and a later match replaces an earlier one, so the last
            // qualifying entry wins; the inner break only stops at the first matching row within
            // each entry.
            foreach (MasterExBreedSpecial exBreedInfo in DApiReceiverData.masterExBreedSpecials) {

                // 複合テーブル
                // creation_flag = 2 　が追加報酬確定
                if (exBreedInfo.specialCondition == 0)
                    continue;

                foreach (ExBreedSpecialItem specialItem in exBreedInfo.exBreedSpecialItems) {
                    // Only the A side of the row is compared with the base dinosaur; the B side is
                    // ignored.
                    if (specialItem.creationFlag == 2
                        && specialItem.unitDinosaurMasIdA == baseDinosaurMasId) {
                        retResult = new ExplorecampPreDetect();
                        retResult.resultDinosaurMasId = exBreedInfo.resultDinosaurMasId;
                        retResult.ratio = specialItem.ratio;
                        MasterDinosaur mDinosaur = DApiAccess.getMasterDinosaurFromId(exBreedInfo.resultDinosaurMasId, DApiReceiverData.dinosaurMasters);
                        // rareLv comes from the result dinosaur's master and decides which slot
                        // MakeExploreCampSpRewardLists replaces.
                        retResult.rareLv = mDinosaur.rareLevel;
                        break;
                    }
                }

                
            }
            return retResult;
        }

        /// <summary>
        /// 遠征キャンプ　UPドラゴンの任意の属性選出
        /// </summary>
        static int RaffleExploreCampBaseDinosaurAttribute(int baseDinosaurMasId) {
            int i;
            int j;

            string str;



            List<ResultBaseAttributeQuery> resultAttrList = new List<ResultBaseAttributeQuery>();

            MasterDinosaur mBaseDinosaur = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasId, DApiReceiverData.dinosaurMasters);
            // The draw uses only the base dinosaur's primary attribute; its second attribute plays
            // no part in camp rewards.
            int mDinosaurAttributeId = mBaseDinosaur.dinosaurAttributeId;

            str = string.Format("base mDinosaur  name:{0} dinosaurAttributeId:{1}"
                , mBaseDinosaur.name, mBaseDinosaur.dinosaurAttributeId);

            ExploreCampAttributeItem[] exploreCampAttributes = DApiReceiverData.masterExCampBase.exploreCampAttributeItems;
            int exploreCampAttributeCount = 0;
            foreach (ExploreCampAttributeItem exploreCampAttribute in exploreCampAttributes) {
                // 所持ドラゴンに対応するオプション確定済み引当テーブルを参照
                if (exploreCampAttribute.unitDinoAttributeId == mDinosaurAttributeId) {
                    ResultBaseAttributeQuery mResultDoc = new ResultBaseAttributeQuery();
                    mResultDoc.resultDinoAttributeId = exploreCampAttribute.resultDinoAttributeId;
                    mResultDoc.ratio = exploreCampAttribute.ratio;
                    resultAttrList.Add(mResultDoc);
                    exploreCampAttributeCount += exploreCampAttribute.ratio;
                }
            }

            // Returns 0 when no row matches or the matching weights add up to 0 or less.
            if (exploreCampAttributeCount <= 0)
                return 0;

            int[] resultLv = null;
            // The array holds one entry per unit of weight, so a uniform index gives a weighted
            // draw. Example: rows giving attribute 2 with ratio 30 and attribute 3 with ratio 10
            // fill 30 and then 10 entries, so attribute 2 comes back three times in four.
            resultLv = new int[exploreCampAttributeCount];
            for (i = 0; i < exploreCampAttributeCount; i++) {
                resultLv[i] = 0;
            }


            i = 0;
            foreach (ResultBaseAttributeQuery resultQuery in resultAttrList) {
                for (j = 0; j < resultQuery.ratio; j++) {
                    if (i >= exploreCampAttributeCount)
                        break;
                    resultLv[i] = resultQuery.resultDinoAttributeId;
                    i++;
                }
            }
            int ret = cRandom.Next(exploreCampAttributeCount);
            mDinosaurAttributeId = 0;
            if (resultLv[ret] > 0)
                mDinosaurAttributeId = resultLv[ret];

            return mDinosaurAttributeId;
        }


        /// <summary>
        /// 遠征キャンプ　UPドラゴンの任意のレアリティ選出
        /// </summary>
        static int RaffleExploreCampBaseDinosaurRaraLv(int baseDinosaurMasId, int eraId) {
            int i;
            int j;

            string str;
            List<ResultBaseLvQuery> resultLvList = new List<ResultBaseLvQuery>();

            MasterDinosaur mBaseDinosaur = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasId, DApiReceiverData.dinosaurMasters);
            int mDinosaurRareLv = mBaseDinosaur.rareLevel;

            str = string.Format("base mDinosaurRareLv  name:{0} dinosaurAttributeId:{1}"
                , mBaseDinosaur.name, mBaseDinosaur.rareLevel);
            
            ExploreCampRareItem[] exploreCampRares = DApiReceiverData.masterExCampBase.exploreCampRareItems;
            foreach (ExploreCampRareItem exploreCampRare in exploreCampRares) {
                // 所持ドラゴンに対応するオプション確定済み引当テーブルを参照
                if (exploreCampRare.unitDinoRareLv == mDinosaurRareLv) {
                    ResultBaseLvQuery mResultDoc = new ResultBaseLvQuery();
                    mResultDoc.resultDinoRareLv = exploreCampRare.resultDinoRareLv;
                    mResultDoc.ratio = exploreCampRare.ratio;
                    resultLvList.Add(mResultDoc);
                }
            }

            int[] resultLv = null;

            // Unlike the attribute raffle, this table has a fixed 100 entries: weight beyond 100
            // in total is cut off, and unfilled entries stay 0 and make the method return 0.
            // Example: weights 70 and 20 leave 10 entries empty, so 10% of draws return 0.
            resultLv = new int[100];

            for (i = 0; i < 100; i++) {
                resultLv[i] = 0;
            }



            i = 0;
            foreach (ResultBaseLvQuery resultQuery in resultLvList) {
                for (j = 0; j < resultQuery.ratio; j++) {
                    if (i >= 100)
                        break;
                    resultLv[i] = resultQuery.resultDinoRareLv;
                    i++;
                }
            }
            int ret = cRandom.Next(100);
            mDinosaurRareLv = 0;
            if (resultLv[ret] > 0)
                mDinosaurRareLv = resultLv[ret];

            return mDinosaurRareLv;
        }




        /// <summary>
        /// 繁殖　複合アイテムテーブルから引き当てる
        /// </summary>
        /// <returns>The breed special.</returns>
        /// <param name="baseADinosaur">Base dino a.</param>
        /// <param name="baseBDinosaur">Base dino b.</param>
        /// <param name="playerLv">Player lv.</param>
        static int RaffleBreedSpecial(DinosaurData baseADinosaur, DinosaurData baseBDinosaur, int playerLv) {
            
            int resultDinoMasId = 0;
            string str;

            // Both parents' levels feed the bottom-up bonus and the special level gate below.
            int baseDragonALv = Dinosaur.CalcDinosaurLv(baseADinosaur.exp);
            int baseDragonBLv = Dinosaur.CalcDinosaurLv(baseBDinosaur.exp);
            int bottomUpRate = BottomUpRation(baseDragonALv, baseDragonBLv);
            int baseDinosaurMasIdA = baseADinosaur.dinosaurMasId;
            int baseDinosaurMasIdB = baseBDinosaur.dinosaurMasId;
            // Parents are ordered larger id first to match rows that are sorted and written back
            // in the same order.
            exchange(ref baseDinosaurMasIdA, ref baseDinosaurMasIdB);

            List<ResultSpecialQuery> resultList = new List<ResultSpecialQuery>();

            // 複合テーブル
            foreach (MasterExBreedSpecial exBreedInfo in DApiReceiverData.masterExBreedSpecials) {

                // Entries with specialCondition 0 take no part; a result is also dropped when the
                // player level is below its breedAllowLv or either parent is below its
                // spBreedDragonLv.
                if (exBreedInfo.specialCondition == 0) continue;

                MasterDinosaur mDinosaur = DApiAccess.getMasterDinosaurFromId(exBreedInfo.resultDinosaurMasId, DApiReceiverData.dinosaurMasters);

                if (playerLv < mDinosaur.breedAllowLv) continue;
                if (baseDragonALv < mDinosaur.spBreedDragonLv || baseDragonBLv < mDinosaur.spBreedDragonLv) continue;

                float add = 0f;
                float boostRate = 0f;
                // The rate-up ticket and the hint boost are exclusive: the ticket is checked
                // first, and when it applies the hint bonus stays 0.
                if (Dinosaur.IsBreedRateUpTicketBoost(exBreedInfo.resultDinosaurMasId))
                {
                    boostRate = Dinosaur.GetBreedRateUpTicketBoostRate(exBreedInfo.resultDinosaurMasId);
                }
                else if(Dinosaur.IsBreedHintBoost(exBreedInfo.resultDinosaurMasId))
                    add = Dinosaur.GetBoostUpRate(exBreedInfo.resultDinosaurMasId);

                foreach (ExBreedSpecialItem specialItem in exBreedInfo.exBreedSpecialItems)
                {
                    int unitDinosaurMasIdA = specialItem.unitDinosaurMasIdA;
                    int unitDinosaurMasIdB = specialItem.unitDinosaurMasIdB;
                    // The row's pair is written back larger first, so the master table keeps the
                    // sorted order for later scans.
                    exchange(ref unitDinosaurMasIdA, ref unitDinosaurMasIdB);
                    specialItem.unitDinosaurMasIdA = unitDinosaurMasIdA;
                    specialItem.unitDinosaurMasIdB = unitDinosaurMasIdB;

                    // Only creationFlag 1 rows with the same ordered pair become candidates.
                    if (specialItem.creationFlag == 1 && specialItem.unitDinosaurMasIdA == baseDinosaurMasIdA && specialItem.unitDinosaurMasIdB == baseDinosaurMasIdB)
                    {

                        // A row's own leagueClassId, when nonzero, replaces the result dinosaur's
                        // allowLeagueClass as the league gate; without league info the player
                        // counts as below any required class.
                        if (specialItem.leagueClassId != 0)
                        {
                            if (DApiReceiverData.leagueInfo == null
                                || DApiReceiverData.leagueInfo.infoBase == null
                                || DApiReceiverData.leagueInfo.infoBase.leagueClassId < specialItem.leagueClassId)
                            {
                                // リーグ所属が足りない場合は候補から外す
                                continue;
                            }
                        }
                        else if (mDinosaur.allowLeagueClass != 0
                             && (DApiReceiverData.leagueInfo == null
                             || DApiReceiverData.leagueInfo.infoBase == null
                             || DApiReceiverData.leagueInfo.infoBase.leagueClassId < mDinosaur.allowLeagueClass))
                        {
                            // リーグ所属が足りない場合は候補から外す
                            continue;
                        }

                        float mVariableRatio = specialItem.ratio;

                        // A ticket boost replaces the base ratio only when it is higher; then the
                        // bottom-up bonus scaled by pitch percent and the hint bonus are added.
                        // Example: ratio 5, no ticket, bottomUpRate 4, pitch 50 and hint 1.5 give
                        // 5 + 2 + 1.5 = 8.5.
                        if( boostRate > 0f && boostRate > mVariableRatio)
                        {
                            mVariableRatio = boostRate;
                        }

                        float mtempPitch = specialItem.pitch / 100f;


                        mVariableRatio += (float)bottomUpRate * mtempPitch;
                        mVariableRatio += add;


                        ResultSpecialQuery mResultDoc = new ResultSpecialQuery();
                        mResultDoc.resultDinosaurMasId = exBreedInfo.resultDinosaurMasId;
                        // The cast truncates toward zero, so 8.5 becomes a weight of 8.
                        mResultDoc.ratio = (int)mVariableRatio;
                        resultList.Add(mResultDoc);
                    }
                }
            }

            // Each candidate fills as many entries as its weight, and zeros pad the list to 100 so
            // the unfilled share means no special. Example: weights 8 and 10 give 18 entries plus
            // 82 zeros, an 18% chance; weights over 100 get no padding, so some candidate is
            // always drawn.
            List<int> ret = new List<int>();
            foreach (ResultSpecialQuery resultQuery in resultList)
            {
                for (int j = 0; j < resultQuery.ratio; j++)
                {

                    ret.Add(resultQuery.resultDinosaurMasId);
                }
            }
            int i = ret.Count;
            for (; i < 100; i++)
            {
                ret.Add(0);
            }
            int tempCount = cRandom.Next(ret.Count);
            if (ret[tempCount] > 0)
                resultDinoMasId = ret[tempCount];

            return resultDinoMasId;
        }

        /// <summary>
        /// 繁殖　繁殖ボトムアップの計算
        /// </summary>
        /// <param name="dragonALv">Dragon a lv.</param>
        /// <param name="dragonBLv">Dragon b lv.</param>
        static int BottomUpRation(int dragonALv, int dragonBLv) {

            // The bonus grows with the parents' combined level above 8, is scaled by
            // masterBottomUpRation and is clamped at 0. Math.Round rounds halves to even: levels 6
            // and 5 with factor 0.5 give 1.5, rounded to 2; levels 6 and 7 give 2.5, also rounded
            // to 2; levels 3 and 4 give -0.5, clamped to 0.
            int val = dragonALv + dragonBLv - 8;
            float temp = (float)val;
            temp = DApiReceiverData.masterBottomUpRation * temp;
            if (temp < 0f)
                temp = 0f;
            val = (int)System.Math.Round(temp);
            return val;
        }


        /// <summary>
        /// 繁殖基本しゅ生成時属性選択
        /// </summary>
        /// <returns>The breed base dinosaur attribute.</returns>
        /// <param name="baseDinosaurMasIdA">Base dino a.</param>
        /// <param name="baseDinosaurMasIdB">Base dino b.</param>
        static int RaffleBreedBaseDinosaurAttribute(int baseDinosaurMasIdA, int baseDinosaurMasIdB) {

            int i;
            int j;

            List<ResultBaseAttributeQuery> resultAttrList = new List<ResultBaseAttributeQuery>();

            MasterDinosaur mDinosaurA = Dinosaur.GetMasterData(baseDinosaurMasIdA);
            int mDinosaurAttributeIdA = mDinosaurA.dinosaurAttributeId;

            // A parent with a second attribute uses it instead of the first when Next(100) is
            // below AttributeId2ndRation, which is 50 of the 100 values.
            if (mDinosaurA.dinosaurAttributeId2nd > 0){
                int rand = cRandom.Next(100);
                if (rand < AttributeId2ndRation) {
                    mDinosaurAttributeIdA = mDinosaurA.dinosaurAttributeId2nd;
                }
            }

            MasterDinosaur mDinosaurB = Dinosaur.GetMasterData(baseDinosaurMasIdB);
            int mDinosaurAttributeIdB = mDinosaurB.dinosaurAttributeId;
            
            if (mDinosaurB.dinosaurAttributeId2nd > 0) {
                int rand = cRandom.Next(100);
                if (rand < AttributeId2ndRation) {
                    mDinosaurAttributeIdB = mDinosaurB.dinosaurAttributeId2nd;
                }
            }

            // 必ず大きい方をA、小さい方をBにする
            exchange(ref mDinosaurAttributeIdA, ref mDinosaurAttributeIdB);


            // Each row's attribute pair is sorted larger first and written back before comparing,
            // so a row matches regardless of which parent supplied which attribute.
            BreedAttributeItem[] breedAttributes = DApiReceiverData.masterBreedBase.breedAttributeItems;
            int breedAttributeCount = 0;

            foreach (BreedAttributeItem breedAttribute in breedAttributes) {

                int unitDinoAttributeIdA = breedAttribute.unitDinoAttributeIdA;
                int unitDinoAttributeIdB = breedAttribute.unitDinoAttributeIdB;
                exchange(ref unitDinoAttributeIdA, ref unitDinoAttributeIdB);
                breedAttribute.unitDinoAttributeIdA = unitDinoAttributeIdA;
                breedAttribute.unitDinoAttributeIdB = unitDinoAttributeIdB;

                // Every matching row is a candidate, so several rows for the same pair split the
                // draw by their weights.
                if (breedAttribute.unitDinoAttributeIdA == mDinosaurAttributeIdA && breedAttribute.unitDinoAttributeIdB == mDinosaurAttributeIdB) {

                    ResultBaseAttributeQuery mResultDoc = new ResultBaseAttributeQuery();
                    mResultDoc.resultDinoAttributeId = breedAttribute.resultDinoAttributeId;
                    mResultDoc.ratio = breedAttribute.ratio;
                    resultAttrList.Add(mResultDoc);
                    breedAttributeCount += breedAttribute.ratio;
                }
            }
            

            List<int> ret = new List<int>();
            foreach (ResultBaseAttributeQuery resultQuery in resultAttrList) {
                for (j = 0; j < resultQuery.ratio; j++) {

                    ret.Add(resultQuery.resultDinoAttributeId);
                }
            }

            // If no row matches, ret is empty, Next(0) returns 0 and ret[0] throws; DinosaurBreed
            // catches that and falls back to ErrorDragon.
            int rt = cRandom.Next(ret.Count);
            int resultAttrId = ret[rt];

            return resultAttrId;
        }



        /// <summary>
        /// 繁殖基本しゅ生成時レア度選択
        /// </summary>
        /// <returns>The breed base dinosaur rare lv.</returns>
        /// <param name="baseDinosaurMasIdA">Base dino a.</param>
        /// <param name="baseDinosaurMasIdB">Base dino b.</param>
        static int RaffleBreedBaseDinosaurRaraLv(int baseDinosaurMasIdA, int baseDinosaurMasIdB, int selectedAttributeId, int playerLv) {

            int i;
            List<ResultBaseLvQuery> resultLvList = new List<ResultBaseLvQuery>();

            MasterDinosaur mDinosaurA = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasIdA, DApiReceiverData.dinosaurMasters);
            int mDinosaurRareLvA = mDinosaurA.rareLevel;
            MasterDinosaur mDinosaurB = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasIdB, DApiReceiverData.dinosaurMasters);
            int mDinosaurRareLvB = mDinosaurB.rareLevel;
            // The parents' rarities are ordered larger first, the same order the rows are written
            // back in below.
            exchange(ref mDinosaurRareLvA, ref mDinosaurRareLvB);
            BreedRareItem[] breedRares = DApiReceiverData.masterBreedBase.breedRareItems;
            foreach (BreedRareItem breedRare in breedRares) {
                int unitDinoRareLvA = breedRare.unitDinoRareLvA;
                int unitDinoRareLvB = breedRare.unitDinoRareLvB;
                exchange(ref unitDinoRareLvA, ref unitDinoRareLvB);
                breedRare.unitDinoRareLvA = unitDinoRareLvA;
                breedRare.unitDinoRareLvB = unitDinoRareLvB;
                if (breedRare.unitDinoRareLvA == mDinosaurRareLvA && breedRare.unitDinoRareLvB == mDinosaurRareLvB) {
                    // A rarity row enters the draw only if its weight is positive and
                    // selectCandidacyDinosaur finds a dinosaur with the chosen attribute at that
                    // result rarity for this player, so selectDinosaur's first query, made with
                    // the same arguments, finds a candidate.
                    if (breedRare.ratio > 0f) {
                        List<int> searchCandidancyList = selectCandidacyDinosaur(selectedAttributeId, breedRare.resultDinoRareLv, playerLv);
                        if (searchCandidancyList.Count > 0) {
                            ResultBaseLvQuery resDoc = new ResultBaseLvQuery();
                            resDoc.resultDinoRareLv = breedRare.resultDinoRareLv;
                            resDoc.ratio = breedRare.ratio;
                            resultLvList.Add(resDoc);
                        }
                    }
                }
            }


            List<int> ret = new List<int>();
            foreach (ResultBaseLvQuery resultQuery in resultLvList) {
                for (i = 0; i < resultQuery.ratio; i++) {

                    ret.Add(resultQuery.resultDinoRareLv);
                }
            }

            // An empty list throws here in the same way as in the attribute raffle, and
            // DinosaurBreed's catch handles it.
            int rt = cRandom.Next(ret.Count);
            int resultRare = ret[rt];


            return resultRare;
        }

        /// <summary>
        /// 初回　リストから選ぶ
        /// </summary>
        /// <returns></returns>
        static int FirstEvolutionListJudg() {

            int resultId = 0;
            // 初回リスト
            foreach (MasterEvolutionFirstList evolution in DApiReceiverData.masterEvolutionFirstLists) {

                // Same selection as FirstBreedListJudg, but against the evolution first-time lists
                // and the player's firstEvolutionListHistories; the shuffle also reorders the
                // list's own array.
                int[] dragonIds = evolution.dragonIDs;

                // リストを良い感じにかき混ぜる
                if (evolution.random) {
                    int n = dragonIds.Length;
                    while (n > 1) {
                        n--;
                        int k = cRandom.Next(n + 1);
                        int value = dragonIds[k];
                        dragonIds[k] = dragonIds[n];
                        dragonIds[n] = value;
                    }
                }

                
                foreach (int dino in dragonIds)
                {
                    if (DApiReceiverData.playerData.firstEvolutionListHistories != null) {
                        if (System.Array.IndexOf(DApiReceiverData.playerData.firstEvolutionListHistories.ToArray(), dino) < 0) {
                            resultId = dino;
                            break;
                        }
                    }else {
                        resultId = dino;
                        break;
                    }
                }
                if (resultId > 0)
                    break;
            }

            return resultId;
        }

        /// <summary>
        /// ゲーム中の進化
        /// </summary>
        /// <returns></returns>
        static int FirstEvolutionJudg(int baseADinosaurMasId, int baseBDinosaurMasId) {
            int resultId = 0;

            return resultId;
        }



        /// <summary>
        /// 通常進化でドラゴンをリストアップ
        /// </summary>
        static int RaffleEvolution(DinosaurData baseADinosaur, DinosaurData baseBDinosaur) {

            int resultDinoMasId = 0;

            int baseDragonALv = Dinosaur.CalcDinosaurLv(baseADinosaur.exp);
            int baseDragonBLv = Dinosaur.CalcDinosaurLv(baseBDinosaur.exp);

            int baseDinosaurMasIdA = baseADinosaur.dinosaurMasId;
            int baseDinosaurMasIdB = baseBDinosaur.dinosaurMasId;
            exchange(ref baseDinosaurMasIdA, ref baseDinosaurMasIdB);

            List<ResultSpecialQuery> resultList = new List<ResultSpecialQuery>();
            // Evolution rows are gated by the result's evoAllowDragonLv against both parents and
            // by its allowLeagueClass against the player's league; no boosts or bonuses apply.
            foreach (EvolutionBreed evoBreedInfo in DApiReceiverData.masterEvolutionBreed) {

                MasterDinosaur mDinosaur = DApiAccess.getMasterDinosaurFromId(evoBreedInfo.resultDinosaurMasId, DApiReceiverData.dinosaurMasters);
                if (baseDragonALv < mDinosaur.evoAllowDragonLv 
                    || baseDragonBLv < mDinosaur.evoAllowDragonLv)
                    continue;

                foreach (EvolutionBreedItem evoBreedItem in evoBreedInfo.evolutionBreedItems) {
                    int unitDinosaurMasIdA = evoBreedItem.unitDinosaurMasIdA;
                    int unitDinosaurMasIdB = evoBreedItem.unitDinosaurMasIdB;
                    // The row's pair is written back larger first, as in the other pair lookups,
                    // before it is compared with the ordered parents.
                    exchange(ref unitDinosaurMasIdA, ref unitDinosaurMasIdB);
                    evoBreedItem.unitDinosaurMasIdA = unitDinosaurMasIdA;
                    evoBreedItem.unitDinosaurMasIdB = unitDinosaurMasIdB;
                    if (evoBreedItem.unitDinosaurMasIdA == baseDinosaurMasIdA 
                        && evoBreedItem.unitDinosaurMasIdB == baseDinosaurMasIdB) {
                        if (mDinosaur.allowLeagueClass != 0) {

                            if(DApiReceiverData.leagueInfo == null || DApiReceiverData.leagueInfo.infoBase == null
                                || DApiReceiverData.leagueInfo.infoBase.leagueClassId < mDinosaur.allowLeagueClass) {
                                // A league-blocked row is simply skipped here; the two-dinosaur
                                // DinosaurEvolutionCandidate reports the same case as
                                // AllowLeagueClass.
                                continue;
                            }
                        }

                        ResultSpecialQuery mResultDoc = new ResultSpecialQuery();
                        mResultDoc.resultDinosaurMasId = evoBreedInfo.resultDinosaurMasId;
                        mResultDoc.ratio = evoBreedItem.ratio;
                        resultList.Add(mResultDoc);
                    }
                }
            }

            // Weighted draw padded to 100 with zeros, as in RaffleBreedSpecial: a total weight of
            // 40 gives a 40% chance of an evolution result and otherwise 0.
            List<int> ret = new List<int>();
            foreach (ResultSpecialQuery resultQuery in resultList) {
                for (int j = 0; j < resultQuery.ratio; j++) {

                    ret.Add(resultQuery.resultDinosaurMasId);
                }
            }
            int i = ret.Count;
            for (; i < 100; i++) {
                ret.Add(0);
            }
            int tempCount = cRandom.Next(ret.Count);
            if (ret[tempCount] > 0)
                resultDinoMasId = ret[tempCount];

            return resultDinoMasId;
        }


        /// <summary>
        /// ２体のドラゴンからどちらかを抽出
        /// </summary>
        /// <returns>The dinosaur.</returns>
        /// <param name="baseDinosaurMasIdA">Base dinosaur mas identifier.</param>
        /// <param name="baseDinosaurMasIdB">Base dinosaur mas identifier.</param>
        public static int RaffleDinosaur(int baseDinosaurMasIdA, int baseDinosaurMasIdB) {


            int ret = 0;

            int[] data = new int[2];
            data[0] = baseDinosaurMasIdA;
            data[1] = baseDinosaurMasIdB;
            // Next(2) returns 0 or 1, so each parent id comes back half the time.
            int tempCount = cRandom.Next(2);
            ret = data[tempCount];

            return ret;
        }


        /// <summary>
        /// 遠征キャンプの準備落を複合テーブルから抽出
        /// </summary>
        /// <param name="baseDinosaurMasId"></param>
        static void explorecampPreDetectSpecialSelect(ref List<ExplorecampPreDetect> preDetectResultData, int baseDinosaurMasId, int playerLv) {


            // Adds every creationFlag 2 row whose A side is the base dinosaur, unlike
            // RaffleExploreCampSpecial, which keeps only the last one; rareLv is left at 0.
            foreach (MasterExBreedSpecial exBreedInfo in DApiReceiverData.masterExBreedSpecials) {

                if (exBreedInfo.specialCondition == 0)
                    continue;

                foreach (ExBreedSpecialItem specialItem in exBreedInfo.exBreedSpecialItems) {
                    if (specialItem.creationFlag == 2
                        && specialItem.unitDinosaurMasIdA == baseDinosaurMasId) {
                        ExplorecampPreDetect mResultDoc = new ExplorecampPreDetect();
                        mResultDoc.resultDinosaurMasId = exBreedInfo.resultDinosaurMasId;
                        mResultDoc.ratio = specialItem.ratio;
                        preDetectResultData.Add(mResultDoc);
                    }
                }
            }
        }

        /// <summary>
        /// 遠征キャンプの準備落を基本テーブルから抽出
        /// </summary>
        /// <param name="baseDinosaurMasId">Base dinosaur mas identifier.</param>
        static void explorecampPreDetectBaseSelect(ref List<ExplorecampPreDetect> preDetectResultData, int baseDinosaurMasId, int eraId, int playerLv) {
            int i;
            int j;
            List<int> idCandidancyAttributeIdList = null;
            idCandidancyAttributeIdList = new List<int>();
            List<ResultBaseLvQuery> resultLvList = new List<ResultBaseLvQuery>();

            MasterDinosaur mBaseDinosaur = DApiAccess.getMasterDinosaurFromId(baseDinosaurMasId, DApiReceiverData.dinosaurMasters);
            int mBaseDragonAttributeId = mBaseDinosaur.dinosaurAttributeId;
            int mBaseDinosaurRareLv = mBaseDinosaur.rareLevel;

            // Allowed attributes are the camp attribute results with a positive ratio for the base
            // dinosaur's primary attribute.
            ExploreCampAttributeItem[] exploreCampAttributes = DApiReceiverData.masterExCampBase.exploreCampAttributeItems;
            foreach (ExploreCampAttributeItem exploreCampAttribute in exploreCampAttributes) {
                // 所持ドラゴンに対応するオプション確定済み引当テーブルを参照
                if (exploreCampAttribute.unitDinoAttributeId == mBaseDragonAttributeId) {
                    if (exploreCampAttribute.ratio > 0) { // 出力値
                        idCandidancyAttributeIdList.Add(exploreCampAttribute.resultDinoAttributeId);
                    }
                }
            }
            // Rarity rows are kept whatever their ratio; a rarity whose ratio is 0 is later
            // treated as not allowed.
            ExploreCampRareItem[] exploreCampRares = DApiReceiverData.masterExCampBase.exploreCampRareItems;
            foreach (ExploreCampRareItem exploreCampRare in exploreCampRares) {
                // 所持ドラゴンに対応するオプション確定済み引当テーブルを参照
                if (exploreCampRare.unitDinoRareLv == mBaseDinosaurRareLv) {
                    ResultBaseLvQuery mResultDoc = new ResultBaseLvQuery();
                    mResultDoc.resultDinoRareLv = exploreCampRare.resultDinoRareLv;
                    mResultDoc.ratio = exploreCampRare.ratio;
                    resultLvList.Add(mResultDoc);
                }
            }

            List<MasterDinosaur> idPreRequirementsList = null;
            idPreRequirementsList = explorecampPreDetectSelectCandidacyDinosaur(eraId, playerLv);

            // A non-material dinosaur becomes a candidate when its primary attribute is allowed
            // and its rarity maps to a positive ratio, and that ratio becomes its weight.
            foreach (MasterDinosaur mDino in idPreRequirementsList) {
                bool chkAttr = explorecampPreDetectBornCheckAttr(idCandidancyAttributeIdList, mDino.dinosaurAttributeId);
                int chkRareLv = explorecampPreDetectBornCheckRareLv(resultLvList, mDino.rareLevel);
                if (chkAttr == true && chkRareLv > 0) {
                    ExplorecampPreDetect mResultDoc = new ExplorecampPreDetect();
                    mResultDoc.resultDinosaurMasId = mDino.id;
                    mResultDoc.ratio = chkRareLv;
                    preDetectResultData.Add(mResultDoc);
                }
            }
        }

        /// <summary>
        /// 属性検査
        /// </summary>
        static bool explorecampPreDetectBornCheckAttr(List<int> attributeIdLists, int attriId) {
            bool mRaffleRes = false;
            foreach (int id in attributeIdLists) {
                if (id == attriId) {
                    mRaffleRes = true;
                    break;
                }
            }
            return mRaffleRes;
        }

        /// <summary>
        /// 遠征キャンプ　事前準備　生成落引きレアリティ対応時の出現率
        /// </summary>
        static int explorecampPreDetectBornCheckRareLv(List<ResultBaseLvQuery> resultBaseLvQueryDatas, int rareLv) {
            // Returns the ratio of the first row with the given result rarity, or 0 when none
            // matches.
            int mRetRatiof = 0;
            foreach (ResultBaseLvQuery mData in resultBaseLvQueryDatas) {
                if (mData.resultDinoRareLv == rareLv) {
                    mRetRatiof = mData.ratio;
                    break;
                }
            }
            return mRetRatiof;
        }


        
        /// <summary>
        /// 大きい順にする
        /// </summary>
        static void exchange(ref int a, ref int b) {
            // Example: a = 3 and b = 7 become a = 7 and b = 3; equal values are left alone.
            // Breeding, evolution and rarity pair lookups all use this larger-first order.
            if (b > a) {
                int temp = b;
                b = a;
                a = temp;
            }
        }

        /// <summary>
        /// 小さい順にする
        /// </summary>
        static void MinExchange(ref int a, ref int b) {
            // The reverse of exchange: a = 7 and b = 3 become a = 3 and b = 7. FirstBreedJudg
            // applies it to both its parents and its rows, so the two sides stay comparable.
            if (a > b)
            {
                int temp = b;
                b = a;
                a = temp;
            }
        }

        /// <summary>
        /// 引数２つを条件にドラゴンを探す
        /// </summary>
        /// <returns>The dinosaur.</returns>
        /// <param name="mDinosaurAttributeId">M dinosaur attribute identifier.</param>
        /// <param name="mDinosaurRareLv">M dinosaur rare lv.</param>
        static int selectDinosaur(int mDinosaurAttributeId, int mDinosaurRareLv, int playerLv) {

            int resultDinoMasId = 0;
            // 1 is the result when neither query below finds a candidate.
            resultDinoMasId = 1;  //候補が無い場合は１を返す
            string str;
            List<int> idCandidancyList = null;
            idCandidancyList = selectCandidacyDinosaur(mDinosaurAttributeId, mDinosaurRareLv, playerLv);
            if (idCandidancyList.Count > 0) {
                int candidateIndex = cRandom.Next(idCandidancyList.Count);
                resultDinoMasId = idCandidancyList[candidateIndex];
            } else {
                str = string.Format("nodata retry resultDinoMasId   mDinosaurAttributeId:{0} mDinosaurRareLv{1} playerLv{2}"
                    , mDinosaurAttributeId, mDinosaurRareLv, playerLv);
                idCandidancyList = null;
                // With no candidate, the search retries with attribute 1 one rarity lower.
                // Example: attribute 4 at rarity 3 retries attribute 1 at rarity 2, while rarity 6
                // retries rarity 5, which selectCandidacyDinosaur maps to attribute 8.
                idCandidancyList = selectCandidacyDinosaur(1, mDinosaurRareLv - 1, playerLv);
                if (idCandidancyList.Count > 0) {
                    int candidateIndex = cRandom.Next(idCandidancyList.Count);
                    resultDinoMasId = idCandidancyList[candidateIndex];
                }
            }
            str = string.Format("last result resultDinoMasId   id:{0}"
                , resultDinoMasId);
            return resultDinoMasId;
        }


        /// <summary>
        /// 引数２つを条件にドラゴン候補を探す
        /// </summary>
        /// <returns>The dinosaur.</returns>
        /// <param name="mDinosaurAttributeId">M dinosaur attribute identifier.</param>
        /// <param name="mDinosaurRareLv">M dinosaur rare lv.</param>
        static List<int> selectCandidacyDinosaur(int mDinosaurAttributeId, int mDinosaurRareLv, int playerLv) {
            // レアリティ５は属性が絶対ワールドになる

            if (mDinosaurRareLv == 5) {
                mDinosaurAttributeId = 8;
            }
            string str;
            List<int> ret = new List<int>();

            // Without league info the player counts as class 1, so dinosaurs whose
            // allowLeagueClass is above 1 are left out.
            int playerLeagueClass = 1;
            if(DApiReceiverData.leagueInfo != null && DApiReceiverData.leagueInfo.infoBase != null)
            {
                playerLeagueClass = DApiReceiverData.leagueInfo.infoBase.leagueClassId;
            }

            // Keeps dinosaurs with exactly this attribute and rarity that the player's level and
            // league allow, excluding material-only ones; ids come back in master order, and
            // selectDinosaur picks among them at random.
            IEnumerable<MasterDinosaur>  masters
                = DApiReceiverData.dinosaurMasters.Where(p =>
                    p.dinosaurAttributeId == mDinosaurAttributeId
                    && p.rareLevel == mDinosaurRareLv
                    && p.specialCondition != 2    // 素材専用は繁殖候補には含めない
                    && p.breedAllowLv <= playerLv
                    && p.allowLeagueClass <= playerLeagueClass
            );

            foreach (MasterDinosaur mDino in masters) {
                ret.Add(mDino.id);
                str = string.Format("result mDinosaurQuery   id:{0} name:{1}"
                    , mDino.id, mDino.name);
            }
            return ret;
        }

        /// <summary>
        /// Same attribute and rarity filter as selectCandidacyDinosaur, but without the player
        /// level and league gates and without mapping rarity 5 to attribute 8;
        /// MakeExploreCampBaseRewardLists applies that mapping itself before calling.
        /// </summary>
        static List<int> selectRewardBaseExploreCampDinosaur(int mDinosaurAttributeId, int mDinosaurRareLv) {
            string str;
            List<int> ret = new List<int>();

            IEnumerable<MasterDinosaur> masters
                = DApiReceiverData.dinosaurMasters.Where(p =>
                    p.dinosaurAttributeId == mDinosaurAttributeId
                    && p.rareLevel == mDinosaurRareLv
                    && p.specialCondition != 2    // 素材専用は繁殖候補には含めない
                );

            foreach (MasterDinosaur mDino in masters) {
                ret.Add(mDino.id);
                str = string.Format("result mDinosaurQuery   id:{0} name:{1}"
                    , mDino.id, mDino.name);
            }

            return ret;
        }


        /// <summary>
        /// 素材専用以外のドラゴン候補を探す
        /// </summary>
        /// <returns>The dinosaur.</returns>
        static List<MasterDinosaur> explorecampPreDetectSelectCandidacyDinosaur(int eraId, int playerLv) {
            List<MasterDinosaur> ret = new List<MasterDinosaur>();

            // Returns every master dinosaur except the material-only ones (specialCondition 2), in
            // master order.
            IEnumerable<MasterDinosaur> masters
                = DApiReceiverData.dinosaurMasters.Where(p =>
                    p.specialCondition != 2    // 素材専用は繁殖候補には含めない
            );

            foreach (MasterDinosaur mDino in masters) {
                ret.Add(mDino);
            }

            return ret;
        }
    }
}
