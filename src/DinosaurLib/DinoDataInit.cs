/*
 * Creates and migrates the player's save state, which lives in static DApiReceiverData fields.
 * Each per-player array is sized from a loaded master table, so slot i belongs to master entry i.
 * A new player goes through the PlayerDataInit coroutine. It fills playerData and playerGoals with
 * starting values, then empties the placed-unit lists, and both steps finish before its single
 * yield. A loaded save goes through PlayerDataAppendInit instead, which keeps saved values and
 * resizes what the master has outgrown, with helpers for goals, view items, special expansions and
 * stones. Both paths need the master tables loaded first, because every size is read from them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace DinosaurLib
{

    /// <summary>
    /// Derives from MonoBehaviour so that PlayerDataInit can run as a coroutine, while the
    /// migration methods are static and need no instance. The initialisation and migration methods
    /// keep nothing on the component: they read and write the shared static DApiReceiverData
    /// fields, so calls from different places act on the same player record.
    /// </summary>
    public class DinoDataInit : MonoBehaviour
    {
        bool error = false;

        public DinoDataInit()
        {
        }

        public bool Error()
        {
            return error;
        }

        /// <summary>
        /// Runs both initialisation steps synchronously and then yields once, so a caller that
        /// yields on this coroutine resumes a frame later with the data already complete. The two
        /// steps write disjoint fields of DApiReceiverData, so their order does not change the
        /// result.
        /// </summary>
        public IEnumerator PlayerDataInit(int playerId, string playerName, int type)
        {

            PlayerStatusInit(playerId, playerName, type);
            PlayerMapInit();

            yield return null;
        }

        /// <summary>
        /// Replaces the shared player record with a fresh PlayerData and fills it with starting
        /// values; it also rebuilds DApiReceiverData.playerGoals. Arrays of PlayerViewItem get an
        /// object in each slot with the master id copied in, so index i always lines up with master
        /// entry i. Every master table read here must be non-null, since its Length is read
        /// directly and a null array throws NullReferenceException.
        /// </summary>
        void PlayerStatusInit(int playerId, string playerName, int type)
        {
            // Any previous player record on the shared field is discarded here; nothing below
            // merges with it, unlike PlayerDataAppendInit, which keeps saved values.
            DApiReceiverData.playerData = new PlayerData();

            DApiReceiverData.playerData.playerNo = playerId;
            DApiReceiverData.playerData.expansionInfo = new ExpansionInfo();
            DApiReceiverData.playerData.expansionInfo.no = 0;   //最初の開拓地
            DApiReceiverData.playerData.expansionInfo.status = (int)ExpansionState.End; //最初の開拓地
            DApiReceiverData.playerData.expansionSpecialData = new ExpansionSpecialData();
            // One ExpansionInfo per special expansion condition, in master order, carrying only
            // the condition's no. PlayerExpansionSpecialAppend later extends this same items array
            // by position when the master gains conditions.
            DApiReceiverData.playerData.expansionSpecialData.items = new ExpansionInfo[DApiReceiverData.masterExpandSpecials.expandConditions.Length];
            for (int i = 0; i < DApiReceiverData.playerData.expansionSpecialData.items.Length; i++)
            {
                DApiReceiverData.playerData.expansionSpecialData.items[i] = new ExpansionInfo();
                DApiReceiverData.playerData.expansionSpecialData.items[i].no = DApiReceiverData.masterExpandSpecials.expandConditions[i].no;
            }

            DApiReceiverData.playerData.playerName = playerName;
            DApiReceiverData.playerData.totalExp = 0;
            DApiReceiverData.playerData.type = type;
            DApiReceiverData.playerData.lastPlayTime = DinoDateTime.GetDinosaurPstTime(false);
            DApiReceiverData.playerData.friendGiftSendCount = 0;
            // friendGiftCheckTime starts at the default DateTime, the smallest value the type
            // holds, so it is earlier than any real timestamp it is compared with.
            DApiReceiverData.playerData.friendGiftCheckTime = new DateTime();
            // The send list starts empty rather than null, so entries can be added without a null
            // check.
            DApiReceiverData.playerData.friendGiftSendList = new List<PlayerFriendData>();

            DApiReceiverData.playerData.playerViewManege = new PlayerViewManage();


            // eggs and eggStorage each get one PlayerViewItem per dinosaur master holding that
            // master's id. PlayerViewManegeAppend later grows both arrays by position against the
            // same dinosaur master table.
            int count = DApiReceiverData.dinosaurMasters.Length;

            DApiReceiverData.playerData.playerViewManege.eggs = new PlayerViewItem[DApiReceiverData.dinosaurMasters.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.eggs[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.eggs[i].masterId = DApiReceiverData.dinosaurMasters[i].id;
            }

            count = DApiReceiverData.dinosaurMasters.Length;

            DApiReceiverData.playerData.playerViewManege.eggStorage = new PlayerViewItem[DApiReceiverData.dinosaurMasters.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.eggStorage[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.eggStorage[i].masterId = DApiReceiverData.dinosaurMasters[i].id;
            }

            // decorations, habitats, foods, battleItems, shrines and storages follow the same
            // pattern against their own master tables. A master table with zero entries yields an
            // empty array, not null.
            count = DApiReceiverData.masterDecorationLists.Length;

            DApiReceiverData.playerData.playerViewManege.decorations = new PlayerViewItem[DApiReceiverData.masterDecorationLists.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.decorations[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.decorations[i].masterId = DApiReceiverData.masterDecorationLists[i].id;
            }

            count = DApiReceiverData.masterHabitatLists.Length;

            DApiReceiverData.playerData.playerViewManege.habitats = new PlayerViewItem[DApiReceiverData.masterHabitatLists.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.habitats[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.habitats[i].masterId = DApiReceiverData.masterHabitatLists[i].id;
            }

            // expansion and expansionSpecial copy each condition's id field, while
            // expansionSpecialData above copies the no field of the same conditions.
            // PlayerViewManegeAppend matches these two view arrays by id rather than by position.
            count = DApiReceiverData.masterExpands.expandConditions.Length;

            DApiReceiverData.playerData.playerViewManege.expansion = new PlayerViewItem[DApiReceiverData.masterExpands.expandConditions.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.expansion[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.expansion[i].masterId = DApiReceiverData.masterExpands.expandConditions[i].id;
            }


            count = DApiReceiverData.masterExpandSpecials.expandConditions.Length;

            DApiReceiverData.playerData.playerViewManege.expansionSpecial = new PlayerViewItem[DApiReceiverData.masterExpandSpecials.expandConditions.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.expansionSpecial[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.expansionSpecial[i].masterId = DApiReceiverData.masterExpandSpecials.expandConditions[i].id;
            }

            count = DApiReceiverData.masterFoods.Length;

            DApiReceiverData.playerData.playerViewManege.foods = new PlayerViewItem[DApiReceiverData.masterFoods.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.foods[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.foods[i].masterId = DApiReceiverData.masterFoods[i].id;
            }

            count = DApiReceiverData.masterBattleItems.Length;

            DApiReceiverData.playerData.playerViewManege.battleItems = new PlayerViewItem[DApiReceiverData.masterBattleItems.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.battleItems[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.battleItems[i].masterId = DApiReceiverData.masterBattleItems[i].id;
            }

            count = DApiReceiverData.masterMagicTemples.Length;

            DApiReceiverData.playerData.playerViewManege.shrines = new PlayerViewItem[DApiReceiverData.masterMagicTemples.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.shrines[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.shrines[i].masterId = DApiReceiverData.masterMagicTemples[i].id;
            }

            // factory has a fixed length of 14 with no master table behind it.
            // PlayerViewManegeAppend grows saves to the same 14, so the two numbers must change
            // together.
            DApiReceiverData.playerData.playerViewManege.factory = new int[14];


            count = DApiReceiverData.masterStorages.Length;

            DApiReceiverData.playerData.playerViewManege.storages = new PlayerViewItem[DApiReceiverData.masterStorages.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.playerViewManege.storages[i] = new PlayerViewItem();
                DApiReceiverData.playerData.playerViewManege.storages[i].masterId = DApiReceiverData.masterStorages[i].id;
            }

            count = DApiReceiverData.dinosaurMasters.Length;

            // One flag per dinosaur master, all 0. PlayerDataAppendInit turns any nonzero value
            // here into a collection view flag of 1 when a save has no view flags.
            DApiReceiverData.playerData.dinosaurCollections = new int[DApiReceiverData.dinosaurMasters.Length];

            //プレイヤー通知情報
            DApiReceiverData.playerData.playerNotification = new PlayerNotification();


            //ヒントアイテムの個数を保持しておく為のデータ
            DApiReceiverData.playerData.hintPurchase = new int[DApiReceiverData.dinosaurMasters.Length];

            //データの掛け合わせでコレクション報酬がもらえるかどうかを保持する
            count = DApiReceiverData.masterCollectionRewards.Length;
            // When the master lists no collection rewards, collectionReward,
            // collectionRewardViewManages, collectionRewardViewNeedDragon and collectionRewardComp
            // are all left null instead of empty. PlayerDataAppendInit applies the same rule, so
            // readers must handle null. Example: with 3 master rewards each becomes a length-3
            // array of zeros.
            if (count >= 1)
            {
                DApiReceiverData.playerData.collectionReward = new int[DApiReceiverData.masterCollectionRewards.Length];
            }
            else
            {
                DApiReceiverData.playerData.collectionReward = null;
            }

            if (count >= 1)
            {
                // A new player gets 0 in every view slot, whereas PlayerDataAppendInit sets to 1
                // every slot it adds to a loaded save, and also every slot when a save has no
                // array at all.
                DApiReceiverData.playerData.collectionRewardViewManages = new int[DApiReceiverData.masterCollectionRewards.Length];

                //初期の報酬取得フラグは表示させない。
                RewardViewNeedDragon[] rewardViewNeedDragons = new RewardViewNeedDragon[count];
                // For each reward, one RewardNeedDragon per required dragon is built in master
                // order with that dragonId and state 0. Example: a reward needing dragons 5 and 9
                // yields entries (5, 0) and (9, 0). The append path builds entries for newly added
                // rewards the same way.
                for (int i = 0; i < count; i++)
                {
                    int cnt = DApiReceiverData.masterCollectionRewards[i].needDragons.Length;
                    RewardViewNeedDragon rewardViewNeedDragon = new RewardViewNeedDragon();
                    rewardViewNeedDragon.needDragon = new RewardNeedDragon[cnt];
                    for (int j = 0; j < cnt; j++)
                    {
                        rewardViewNeedDragon.needDragon[j] = new RewardNeedDragon();
                        rewardViewNeedDragon.needDragon[j].dragonId = DApiReceiverData.masterCollectionRewards[i].needDragons[j].dragonId;
                        rewardViewNeedDragon.needDragon[j].state = 0;
                    }
                    rewardViewNeedDragons[i] = rewardViewNeedDragon;
                }
                DApiReceiverData.playerData.collectionRewardViewNeedDragon = rewardViewNeedDragons;
            }
            else
            {
                DApiReceiverData.playerData.collectionRewardViewManages = null;
                DApiReceiverData.playerData.collectionRewardViewNeedDragon = null;
            }

            if (count >= 1)
            {
                DApiReceiverData.playerData.collectionRewardComp = new int[DApiReceiverData.masterCollectionRewards.Length];
            }
            else
            {
                DApiReceiverData.playerData.collectionRewardComp = null;
            }


            //孵化所のブースターを総個数で管理する
            count = DApiReceiverData.dinosaurMasters.Length;
            // Each slot holds its own BreedHintBoost object rather than null. PlayerDataAppendInit
            // keeps this true by allocating objects for any slots it adds, and by building the
            // full array when a save has none.
            DApiReceiverData.playerData.breedHintBoosts = new BreedHintBoost[DApiReceiverData.dinosaurMasters.Length];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.breedHintBoosts[i] = new BreedHintBoost();
            }



            //孵化所viewブースターの表示フラグ
            DApiReceiverData.playerData.breedHintBoostViewManages = new int[count];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerData.breedHintBoostViewManages[i] = 0;
            }

            //ブースターvn対応
            count = DApiReceiverData.dinosaurMasters.Length;
            DApiReceiverData.playerData.breedHintPurchase = new int[DApiReceiverData.dinosaurMasters.Length];

            // Both dictionaries start empty, not null. PlayerDataAppendInit likewise replaces a
            // missing dictionary with an empty one and keeps saved contents.
            DApiReceiverData.playerData.breedRateUpTicketBoosts = new Dictionary<string, BreedRateUpTicketBoost>();
            DApiReceiverData.playerData.starterPackStatuses = new Dictionary<string, StarterPackStatus>();


            DApiReceiverData.playerData.dinosaurCollectionViewManages = new int[DApiReceiverData.dinosaurMasters.Length];
            //あたらしいがんかんが見つかったパネルのダイアログ用 
            //最初のプレイヤ−のデータではすべて0にしておきます。
            //図鑑に登録されていないか、初めてゲームプレイしたとき、などに働く


            for (int i = 0; i < DApiReceiverData.dinosaurMasters.Length; i++)
                DApiReceiverData.playerData.dinosaurCollectionViewManages[i] = 0;


            // Sized per dinosaur master with every slot left null; no DinosaurData object is
            // created for a new player.
            DApiReceiverData.playerData.dinosaurCollectionDetails = new DinosaurData[DApiReceiverData.dinosaurMasters.Length];



            DApiReceiverData.playerData.statusInfo = new PlayerStatusInfo();
            DApiReceiverData.playerData.statusInfo.gameInit();


            //Goal初期化
            count = DApiReceiverData.masterGoals.Length;
            // playerGoals lives on DApiReceiverData itself, not inside playerData. It is rebuilt
            // with one entry per master goal group, in master order, each taking the group's Type.
            DApiReceiverData.playerGoals = new PlayerGoalJsonFormat[count];
            for (int i = 0; i < count; i++)
            {
                DApiReceiverData.playerGoals[i] = new PlayerGoalJsonFormat();
                DApiReceiverData.playerGoals[i].Type = DApiReceiverData.masterGoals[i].Type;
                // A master group with null items gives a null dictionary, not an empty one.
                // DelPlayerGoalInfos produces the same null shape for groups left with no items.
                if (DApiReceiverData.masterGoals[i].items == null)
                {
                    DApiReceiverData.playerGoals[i].items = null;
                }
                else
                {
                    int num = DApiReceiverData.masterGoals[i].items.Length;
                    DApiReceiverData.playerGoals[i].items = new Dictionary<string, PlayerGoalInfo>();
                    for (int j = 0; j < DApiReceiverData.masterGoals[i].items.Length; j++)
                    {
                        PlayerGoalInfo pgi = new PlayerGoalInfo();
                        pgi.id = DApiReceiverData.masterGoals[i].items[j].id;
                        // Each item is keyed by MasterGoalExtensions.Parse of its id, while the
                        // stored PlayerGoalInfo keeps the raw id. Dictionary.Add throws
                        // ArgumentException if two items parse to the same key. Nothing catches
                        // that exception here, whereas AppendPlayerGoalInfos logs such failures
                        // and carries on.
                        DApiReceiverData.playerGoals[i].items.Add(MasterGoalExtensions.Parse(DApiReceiverData.masterGoals[i].items[j].id), pgi);
                    }
                }
            }


             //アナウンケーションのあたらしい表示
            count = DApiReceiverData.masterAnnouncements.Length;

            // One seen flag per announcement, all 0; PlayerDataAppendInit pads saved flags with 0
            // when announcements are added.
            DApiReceiverData.playerData.seeAnnounces = new int[count];

            // This notification object replaces the one assigned earlier in the method. The breed,
            // eggs, explore, gift and habitats flags start at 1, and any other field keeps
            // PlayerNotification's own default.
            DApiReceiverData.playerData.playerNotification = new PlayerNotification();
            DApiReceiverData.playerData.playerNotification.breed = 1;
            DApiReceiverData.playerData.playerNotification.eggs = 1;
            DApiReceiverData.playerData.playerNotification.explore = 1;
            DApiReceiverData.playerData.playerNotification.gift = 1;
            DApiReceiverData.playerData.playerNotification.habitats = 1;


            // Both goal counters hold one 0 per dinosaur master; the append path pads them the
            // same way.
            DApiReceiverData.playerData.hatchGoal = new int[DApiReceiverData.dinosaurMasters.Length];
            DApiReceiverData.playerData.breedingSpeedUpGoal = new int[DApiReceiverData.dinosaurMasters.Length];

            // One timestamp per level entry. Every slot starts at DateTime.FromBinary(0), the
            // tick-zero value, except slot 0, which gets the current time. Writing slot 0 requires
            // the master level list to have at least one entry.
            DApiReceiverData.playerData.levelUpTime = new DateTime[DApiReceiverData.masterPlayerLvUpTotalExpeLists.Length];
            for (int i = 0; i < DApiReceiverData.playerData.levelUpTime.Length; i++)
            {
                DApiReceiverData.playerData.levelUpTime[i] = DateTime.FromBinary(0);
            }

            DApiReceiverData.playerData.levelUpTime[0] = DinoDateTime.GetDinosaurPstTime(false);


            // Six battle slots are created, each a separate BattleMemberData with leader set to
            // false, so no slot starts as leader.
            DApiReceiverData.playerData.battleMemberData = new BattleMemberData[6];

            for (int i = 0; i < 6; i++)
            {
                BattleMemberData data = new BattleMemberData();
                data.dragonId = data.dragonId = new DateTime(2000,1,1,0,0,0);

                data.leader = false;
                DApiReceiverData.playerData.battleMemberData[i] = data;
            }


            // An itemData already supplied by the PlayerData constructor is kept, but its having
            // and setting arrays are replaced below either way.
            if (DApiReceiverData.playerData.itemData == null)
            {
                DApiReceiverData.playerData.itemData = new ItemData();
            }


            DApiReceiverData.playerData.itemData.having = new HavingItem[DApiReceiverData.masterBattleItems.Length];

            // having gets one entry per battle item master, and its ids come from the position,
            // not from the master. Example: three battle items give ids 1, 2 and 3, each with
            // value 0. PlayerDataAppendInit continues the same numbering as i + 1.
            for (int j = 0; j < DApiReceiverData.playerData.itemData.having.Length; j++)
            {
                DApiReceiverData.playerData.itemData.having[j] = new HavingItem();
                DApiReceiverData.playerData.itemData.having[j].id = j + 1; //itemIDは 1が始まり
                DApiReceiverData.playerData.itemData.having[j].value = 0;
            }

            // Five setting slots, each with id 0 and value 0.
            DApiReceiverData.playerData.itemData.setting = new SettingItem[5];

            for (int k = 0; k < DApiReceiverData.playerData.itemData.setting.Length; k++)
            {
                DApiReceiverData.playerData.itemData.setting[k] = new SettingItem();
                DApiReceiverData.playerData.itemData.setting[k].id = 0;
                DApiReceiverData.playerData.itemData.setting[k].value = 0;
            }

            // CalcPlayerLv.CalcLv() is used as a 1-based level, so its result minus one indexes
            // masterPlayerLevelLimitLists. A result of 0, or one past the list's end, throws
            // IndexOutOfRangeException. Energy starts at that level's energyLimit.
            MasterPlayerLevelLimit plllm = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];
            DApiReceiverData.playerData.nowEnergy = plllm.energyLimit;
            DApiReceiverData.playerData.arenaOrbUpdateTime = DinoDateTime.GetDinosaurPstTime(false);
            DApiReceiverData.playerData.nowArenaOrb = 3;
            // Starts at 1. PlayerDataAppendInit rewrites a saved 2 to 4 and leaves every other
            // value alone.
            DApiReceiverData.playerData.battleItemtutorialEnd = 1;

            DApiReceiverData.playerData.dailyBonusData = new DailyBonusData();

            DApiReceiverData.playerData.guildData = new GuildData();
            // Both guild times start at the same fixed early timestamp, and the treasure id and
            // action point start at 0. PlayerDataAppendInit gives a save without guild data these
            // same values.
            DApiReceiverData.playerData.guildData.oldIdUpdateTime = new DateTime(2000, 1, 1);
            DApiReceiverData.playerData.guildData.messageViewTime = new DateTime(2000, 1, 1);
            DApiReceiverData.playerData.guildData.recieveTreasureId = 0;
            DApiReceiverData.playerData.actionPoint = 0;

#region アイテム追加機能の為宝石情報の初期化
            // Builds the stone list from masterStones when playerData has none. If the PlayerData
            // constructor had already set stoneData, InitStoneData extends it instead of replacing
            // it.
            InitStoneData();
#endregion

            // One counter per dinosaur attribute master, all 0.
            DApiReceiverData.playerData.attributeFoods = new int[DApiReceiverData.masterDinosaurAttributes.Length];
            for (int i = 0; i < DApiReceiverData.playerData.attributeFoods.Length; i++)
            {
                DApiReceiverData.playerData.attributeFoods[i] = 0;
            }

            // One status per jewel pack, all 0. PlayerDataAppendInit later resizes this array to
            // exactly the master length.
            DApiReceiverData.playerData.jewelPackStatus = new int[DApiReceiverData.masterJewelPacks.Length];
        }

        /// <summary>
        /// Assigns new empty lists for every kind of placed map unit, and for dinosaurs and
        /// received gifts. Anything a previous player left on these shared lists is dropped.
        /// Nothing in playerData is touched.
        /// </summary>
        void PlayerMapInit()
        {

            /****************************データ初期化*********************/
            //配置ユニットのデータリスト
            DApiReceiverData.habitatDataLists = new List<HabitatData>();
            DApiReceiverData.decorationDataLists = new List<DecorationData>();
            DApiReceiverData.nestDataLists = new List<NestData>();
            DApiReceiverData.labDataLists = new List<LabData>();
            DApiReceiverData.foodHouseDataLists = new List<FoodHouseData>();
            DApiReceiverData.obstacleDataLists = new List<ObstacleData>();
            DApiReceiverData.coinPotDataLists = new List<CoinPotData>();
            DApiReceiverData.jewelMineDataLists = new List<JewelMineData>();
            DApiReceiverData.magicTempleDataLists = new List<MagicTempleData>();
            DApiReceiverData.melranorMansionDataLists = new List<MelranorMansionData>();

            DApiReceiverData.dinosaurDatas = new List<DinosaurData>();
            DApiReceiverData.giftReceiveDatas = new List<GiftReceiveData>();
        }

        /// <summary>
        /// When no stone data exists, builds one StoneData per master kind, each with one
        /// StoneDetailData per master item. If masterStones is also null, stoneData stays null.
        /// </summary>
        private static void InitStoneData()
        {
            int cnt = 0;
            // An existing save has kinds missing from it appended in master order, and its stone
            // detail lists extended. Kinds are never removed here.
            if (DApiReceiverData.playerData.stoneData != null)
            {
                //阿蘭セットされているデータを　マスターと比較する
                AppndStoneData();
                return;
            }

            if (DApiReceiverData.masterStones != null)
            {
                DApiReceiverData.playerData.stoneData = new StoneData[DApiReceiverData.masterStones.Length];
                for (cnt = 0; cnt < DApiReceiverData.masterStones.Length; cnt++)
                {
                    //アイテム単位の初期化
                    DApiReceiverData.playerData.stoneData[cnt] = new StoneData();
                    DApiReceiverData.playerData.stoneData[cnt].kind = DApiReceiverData.masterStones[cnt].kind;
                    DApiReceiverData.playerData.stoneData[cnt].stoneDetail = new StoneDetailData[DApiReceiverData.masterStones[cnt].items.Length];
                    for (int j = 0; j < DApiReceiverData.playerData.stoneData[cnt].stoneDetail.Length; j++)
                    {
                        DApiReceiverData.playerData.stoneData[cnt].stoneDetail[j] = new StoneDetailData();
                        DApiReceiverData.playerData.stoneData[cnt].stoneDetail[j].count = 0;
                        // Levels are numbered by position starting at 1, and mStoneID is copied
                        // from the master item at the same index. Example: a kind with items A, B
                        // and C gives details (lv 1, A), (lv 2, B) and (lv 3, C), each with count
                        // 0. AppndStoneData numbers added details the same way.
                        DApiReceiverData.playerData.stoneData[cnt].stoneDetail[j].lv = j + 1;
                        DApiReceiverData.playerData.stoneData[cnt].stoneDetail[j].mStoneID = DApiReceiverData.masterStones[cnt].items[j].id;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the kinds missing from the save, then grows each kind's detail list up to the
        /// master length. A list that is already as long as the master, or longer, is left
        /// unchanged.
        /// </summary>
        private static void AppndStoneData()
        {
            // Nothing changes when masterStones is null. Kinds are matched by position: saved kind
            // k is taken to be master kind k, and only the kind field of appended entries is read
            // from the master.
            if (DApiReceiverData.masterStones != null)
            {
                int savedKinds = DApiReceiverData.playerData.stoneData.Length;
                if (DApiReceiverData.masterStones.Length > savedKinds)
                {
                    StoneData[] kindArray = new StoneData[DApiReceiverData.masterStones.Length];
                    // CopyTo moves the saved StoneData references into the larger array, so saved
                    // counts carry over untouched. Each new kind starts with an empty detail list,
                    // which the loop below then grows to the master's item count. Example: a save
                    // with 2 kinds against a 3-kind master whose third kind has 4 items ends with
                    // a third kind holding 4 details, lv 1 to 4.
                    DApiReceiverData.playerData.stoneData.CopyTo(kindArray, 0);
                    for (int k = savedKinds; k < kindArray.Length; k++)
                    {
                        kindArray[k] = new StoneData();
                        kindArray[k].kind = DApiReceiverData.masterStones[k].kind;
                        kindArray[k].stoneDetail = new StoneDetailData[0];
                    }
                    DApiReceiverData.playerData.stoneData = kindArray;
                }
                // Every master position indexes stoneData, which stays in range because the step
                // above made stoneData at least as long as masterStones. Saved kinds beyond the
                // master's count are not visited.
                for (int i = 0; i < DApiReceiverData.masterStones.Length; i++)
                {
                    int masterStone = DApiReceiverData.masterStones[i].items.Length;
                    int playerStone = DApiReceiverData.playerData.stoneData[i].stoneDetail.Length;
                    if (masterStone > playerStone)
                    {
                        StoneDetailData[] stoneArray = new StoneDetailData[masterStone];
                        DApiReceiverData.playerData.stoneData[i].stoneDetail.CopyTo(stoneArray, 0);
                        for (int j = playerStone; j < masterStone; j++)
                        {
                            StoneDetailData data = new StoneDetailData();
                            data.count = 0;
                            data.lv = j + 1;
                            data.mStoneID = DApiReceiverData.masterStones[i].items[j].id;

                            stoneArray[j] = data;
                        }

                        DApiReceiverData.playerData.stoneData[i].stoneDetail = stoneArray;
                    }
                }
            }
        }


        /// <summary>
        /// Brings a loaded save up to the current master tables. Most per-master arrays follow one
        /// rule: a null array becomes a new array of master length, and a shorter one is copied
        /// into a new array of master length with the tail filled in. An equal or longer array is
        /// left as it is. Values are matched by index, so a saved value stays with the right entry
        /// only if masters grow at the end.
        /// </summary>
        public static void PlayerDataAppendInit()
        {
            // A save without collection data gets it here, all 0. The collection view rebuild
            // further down reads this array.
            if (DApiReceiverData.playerData.dinosaurCollections != null)
            {
                // Example: a save with 40 dinosaur flags against 42 masters keeps its 40 values
                // and gains zeros at indexes 40 and 41.
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.dinosaurCollections.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.dinosaurCollections.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.dinosaurCollections = array;
                }
                //追加されているデータがあるかどうか
            }
            else
            {
                DApiReceiverData.playerData.dinosaurCollections = new int[DApiReceiverData.dinosaurMasters.Length];
            }

            if (DApiReceiverData.playerData.hintPurchase != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.hintPurchase.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.hintPurchase.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.hintPurchase = array;
                }
            }
            else
            {
                DApiReceiverData.playerData.hintPurchase = new int[DApiReceiverData.dinosaurMasters.Length];
            }

            // Saved BreedHintBoost objects are carried over by reference, and each added or
            // rebuilt slot gets its own new object, as in PlayerStatusInit.
            if (DApiReceiverData.playerData.breedHintBoosts != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.breedHintBoosts.Length;

                if (lengthMaster > lengthPlayer)
                {
                    BreedHintBoost[] array = new BreedHintBoost[lengthMaster];
                    DApiReceiverData.playerData.breedHintBoosts.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = new BreedHintBoost();
                    }

                    DApiReceiverData.playerData.breedHintBoosts = array;
                }

                //ブースター確保
            }
            else
            {
                DApiReceiverData.playerData.breedHintBoosts = new BreedHintBoost[DApiReceiverData.dinosaurMasters.Length];
                for (int i = 0; i < DApiReceiverData.dinosaurMasters.Length; i++)
                {
                    DApiReceiverData.playerData.breedHintBoosts[i] = new BreedHintBoost();
                }
            }

            if (DApiReceiverData.playerData.breedHintBoostViewManages != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.breedHintBoostViewManages.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.breedHintBoostViewManages.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.breedHintBoostViewManages = array;
                }
            }
            else
            {
                int length = DApiReceiverData.dinosaurMasters.Length;
                DApiReceiverData.playerData.breedHintBoostViewManages = new int[length];
                for (int i = 0; i < length; i++)
                {
                    DApiReceiverData.playerData.breedHintBoostViewManages[i] = 0;
                }
            }





            //ブースター個数の保持用
            if (DApiReceiverData.playerData.breedHintPurchase != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.breedHintPurchase.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.breedHintPurchase.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.breedHintPurchase = array;
                }
                //追加されているデータがあるかどうか
            }
            else
            {
                DApiReceiverData.playerData.breedHintPurchase = new int[DApiReceiverData.dinosaurMasters.Length];
            }

            // A missing dictionary is replaced with an empty one; a saved dictionary keeps its
            // entries.
            if (DApiReceiverData.playerData.breedRateUpTicketBoosts == null)
            {
                DApiReceiverData.playerData.breedRateUpTicketBoosts = new Dictionary<string, BreedRateUpTicketBoost>();
            }

            if (DApiReceiverData.playerData.starterPackStatuses == null)
            {
                DApiReceiverData.playerData.starterPackStatuses = new Dictionary<string, StarterPackStatus>();
            }

            // A null collectionReward becomes a zero array only when the master has rewards; with
            // none it stays null, as in PlayerStatusInit.
            if (DApiReceiverData.playerData.collectionReward != null)
            {
                int lengthMaster = DApiReceiverData.masterCollectionRewards.Length;
                int lengthPlayer = DApiReceiverData.playerData.collectionReward.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.collectionReward.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.collectionReward = array;
                }
            }
            else
            {
                if (DApiReceiverData.masterCollectionRewards.Length >= 1)
                {
                    DApiReceiverData.playerData.collectionReward = new int[DApiReceiverData.masterCollectionRewards.Length];
                }
                else
                {
                    DApiReceiverData.playerData.collectionReward = null;
                }
            }

            if (DApiReceiverData.playerData.collectionRewardViewManages != null)
            {
                int lengthMaster = DApiReceiverData.masterCollectionRewards.Length;
                int lengthPlayer = DApiReceiverData.playerData.collectionRewardViewManages.Length;

                // Slots added for new rewards are set to 1. Example: saved [0, 1] against 4
                // rewards becomes [0, 1, 1, 1].
                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.collectionRewardViewManages.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 1;
                    }

                    DApiReceiverData.playerData.collectionRewardViewManages = array;
                }
            }
            else
            {
                int count = DApiReceiverData.masterCollectionRewards.Length;
                if (count >= 1)
                {
                    int[] array = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        array[i] = 1;
                    }

                    DApiReceiverData.playerData.collectionRewardViewManages = array;
                }
                else
                {
                    DApiReceiverData.playerData.collectionRewardViewManages = null;
                }
            }


            if (DApiReceiverData.playerData.collectionRewardViewNeedDragon != null)
            {
                int lengthMaster = DApiReceiverData.masterCollectionRewards.Length;
                int lengthPlayer = DApiReceiverData.playerData.collectionRewardViewNeedDragon.Length;

                // New master rewards get need-dragon entries built the same way as in
                // PlayerStatusInit, with state 0. Existing entries, including their dragon lists,
                // are not compared with the master and stay as saved.
                if (lengthMaster > lengthPlayer)
                {
                    RewardViewNeedDragon[] array = new RewardViewNeedDragon[lengthMaster];
                    DApiReceiverData.playerData.collectionRewardViewNeedDragon.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        int cnt = DApiReceiverData.masterCollectionRewards[i].needDragons.Length;
                        RewardViewNeedDragon rewardViewNeedDragon = new RewardViewNeedDragon();
                        rewardViewNeedDragon.needDragon = new RewardNeedDragon[cnt];
                        for (int j = 0; j < cnt; j++)
                        {
                            rewardViewNeedDragon.needDragon[j] = new RewardNeedDragon();
                            rewardViewNeedDragon.needDragon[j].dragonId = DApiReceiverData.masterCollectionRewards[i].needDragons[j].dragonId;
                            rewardViewNeedDragon.needDragon[j].state = 0;
                        }
                        array[i] = rewardViewNeedDragon;
                    }
                    DApiReceiverData.playerData.collectionRewardViewNeedDragon = array;
                }
            }
            else
            {
                int count = DApiReceiverData.masterCollectionRewards.Length;
                if (count >= 1)
                {
                    //初期の報酬取得フラグは表示させない。
                    RewardViewNeedDragon[] rewardViewNeedDragons = new RewardViewNeedDragon[count];
                    for (int i = 0; i < count; i++)
                    {
                        int cnt = DApiReceiverData.masterCollectionRewards[i].needDragons.Length;
                        RewardViewNeedDragon rewardViewNeedDragon = new RewardViewNeedDragon();
                        rewardViewNeedDragon.needDragon = new RewardNeedDragon[cnt];
                        for (int j = 0; j < cnt; j++)
                        {
                            rewardViewNeedDragon.needDragon[j] = new RewardNeedDragon();
                            rewardViewNeedDragon.needDragon[j].dragonId = DApiReceiverData.masterCollectionRewards[i].needDragons[j].dragonId;
                            rewardViewNeedDragon.needDragon[j].state = 0;
                        }
                        rewardViewNeedDragons[i] = rewardViewNeedDragon;
                    }
                    DApiReceiverData.playerData.collectionRewardViewNeedDragon = rewardViewNeedDragons;
                }
                else
                {
                    DApiReceiverData.playerData.collectionRewardViewNeedDragon = null;
                }
            }


            // Completion flags follow the collectionReward rule: padded with 0 when the master
            // grows, a zero array when missing, null when the master has no rewards.
            if (DApiReceiverData.playerData.collectionRewardComp != null)
            {
                int lengthMaster = DApiReceiverData.masterCollectionRewards.Length;
                int lengthPlayer = DApiReceiverData.playerData.collectionRewardComp.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.collectionRewardComp.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.collectionRewardComp = array;
                }
            }
            else
            {
                if (DApiReceiverData.masterCollectionRewards.Length >= 1)
                {
                    DApiReceiverData.playerData.collectionRewardComp = new int[DApiReceiverData.masterCollectionRewards.Length];
                }
                else
                {
                    DApiReceiverData.playerData.collectionRewardComp = null;
                }
            }


            // Example: 3 saved seen flags against 5 announcements keep the 3 saved values and add
            // two zeros.
            if (DApiReceiverData.playerData.seeAnnounces != null)
            {
                int lengthMaster = DApiReceiverData.masterAnnouncements.Length;
                int lengthPlayer = DApiReceiverData.playerData.seeAnnounces.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.seeAnnounces.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.seeAnnounces = array;
                }
                //追加されているデータがあるかどうか
            }
            else
            {
                DApiReceiverData.playerData.seeAnnounces = new int[DApiReceiverData.masterAnnouncements.Length];
            }

            if (DApiReceiverData.playerData.dinosaurCollectionViewManages != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.dinosaurCollectionViewManages.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.dinosaurCollectionViewManages.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.dinosaurCollectionViewManages = array;
                }
            }
            else
            {
                // With no saved view flags, each flag is derived from dinosaurCollections: 0 stays
                // 0 and any other value becomes 1. Example: collections [0, 2, 1] give view flags
                // [0, 1, 1]. dinosaurCollections already has master length at this point, so every
                // index read is in range.
                int length = DApiReceiverData.dinosaurMasters.Length;
                DApiReceiverData.playerData.dinosaurCollectionViewManages = new int[length];

                for (int i = 0; i < length; i++)
                {
                    int state = DApiReceiverData.playerData.dinosaurCollections[i];
                    if (state == 0)
                    {
                        DApiReceiverData.playerData.dinosaurCollectionViewManages[i] = 0;
                    }
                    else
                    {
                        DApiReceiverData.playerData.dinosaurCollectionViewManages[i] = 1;
                    }
                }
            }

            if (DApiReceiverData.playerData.dinosaurCollectionDetails != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.dinosaurCollectionDetails.Length;

                // Added slots stay null, as for a new player; no DinosaurData objects are created
                // during migration.
                if (lengthMaster > lengthPlayer)
                {
                    DinosaurData[] array = new DinosaurData[lengthMaster];
                    DApiReceiverData.playerData.dinosaurCollectionDetails.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = null;
                    }

                    DApiReceiverData.playerData.dinosaurCollectionDetails = array;
                }
            }
            else
            {
                DApiReceiverData.playerData.dinosaurCollectionDetails = new DinosaurData[DApiReceiverData.dinosaurMasters.Length];
            }


            // hatchGoal and breedingSpeedUpGoal are padded with 0 per added dinosaur, or created
            // as zero arrays when missing.
            if (DApiReceiverData.playerData.hatchGoal != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.hatchGoal.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.hatchGoal.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.hatchGoal = array;
                }
            }
            else
            {
                DApiReceiverData.playerData.hatchGoal = new int[DApiReceiverData.dinosaurMasters.Length];
            }
            if (DApiReceiverData.playerData.breedingSpeedUpGoal != null)
            {
                int lengthMaster = DApiReceiverData.dinosaurMasters.Length;
                int lengthPlayer = DApiReceiverData.playerData.breedingSpeedUpGoal.Length;

                if (lengthMaster > lengthPlayer)
                {
                    int[] array = new int[lengthMaster];
                    DApiReceiverData.playerData.breedingSpeedUpGoal.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < lengthMaster; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.breedingSpeedUpGoal = array;
                }
            }
            else
            {
                DApiReceiverData.playerData.breedingSpeedUpGoal = new int[DApiReceiverData.dinosaurMasters.Length];
            }



            //Goal初期化
            AppendPlayerGoalInfos();

            // Goal groups are reconciled just before this call. Here, view items and then special
            // expansions are extended by helpers that each work only on their own part of
            // playerData.
            PlayerViewManegeAppend();

            PlayerExpansionSpecialAppend();

            // A save with no levelUpTime gets tick-zero in every slot, including slot 0, while a
            // new player's slot 0 holds the creation time. A shorter list keeps its saved times
            // and gains tick-zero slots.
            if (DApiReceiverData.playerData.levelUpTime == null)
            {
                DApiReceiverData.playerData.levelUpTime = new DateTime[DApiReceiverData.masterPlayerLvUpTotalExpeLists.Length];
                for (int i = 0; i < DApiReceiverData.playerData.levelUpTime.Length; i++)
                {
                    DApiReceiverData.playerData.levelUpTime[i] = DateTime.FromBinary(0);
                }
            }
            else
            {
                int masterCount = DApiReceiverData.masterPlayerLvUpTotalExpeLists.Length;
                int playerCount = DApiReceiverData.playerData.levelUpTime.Length;
                if (masterCount > playerCount)
                {
                    DateTime[] array = new DateTime[masterCount];
                    DApiReceiverData.playerData.levelUpTime.CopyTo(array, 0);
                    for (int i = playerCount; i < masterCount; i++)
                    {
                        //初めからFalseだが代入処理は入れておく
                        array[i] = DateTime.FromBinary(0);
                    }

                    DApiReceiverData.playerData.levelUpTime = array;
                }
            }


            // Items added to a shorter having list are numbered by position as i + 1, with value
            // 0. Example: 3 saved items against 5 masters add ids 4 and 5. When itemData is
            // missing it is rebuilt with having only, and setting is not assigned here.
            if (DApiReceiverData.playerData.itemData != null)
            {
                int masterCount = DApiReceiverData.masterBattleItems.Length;
                int haveCount = DApiReceiverData.playerData.itemData.having.Length;
                if (masterCount > haveCount)
                {
                    HavingItem[] array = new HavingItem[masterCount];
                    DApiReceiverData.playerData.itemData.having.CopyTo(array, 0);
                    for (int i = haveCount; i < masterCount; i++)
                    {
                        array[i] = new HavingItem();
                        array[i].id = i + 1;
                        array[i].value = 0;
                    }

                    DApiReceiverData.playerData.itemData.having = array;
                }
            }
            else
            {
                DApiReceiverData.playerData.itemData = new ItemData();
                DApiReceiverData.playerData.itemData.having = new HavingItem[DApiReceiverData.masterBattleItems.Length];
                for (int j = 0; j < DApiReceiverData.playerData.itemData.having.Length; j++)
                {
                    DApiReceiverData.playerData.itemData.having[j] = new HavingItem();
                    DApiReceiverData.playerData.itemData.having[j].id = j + 1; //itemIDは 1が始まり
                    DApiReceiverData.playerData.itemData.having[j].value = 0;
                }
            }

            if (DApiReceiverData.playerData.dailyBonusData == null)
            {
                DApiReceiverData.playerData.dailyBonusData = new DailyBonusData();
            }

            // A save without guild data gets the same defaults a new player receives.
            if (DApiReceiverData.playerData.guildData == null)
            {
                DApiReceiverData.playerData.guildData = new GuildData();
                DApiReceiverData.playerData.guildData.oldIdUpdateTime = new DateTime(2000, 1, 1);
                DApiReceiverData.playerData.guildData.messageViewTime = new DateTime(2000, 1, 1);
                DApiReceiverData.playerData.guildData.recieveTreasureId = 0;
            }

            // A saved value exactly equal to 792469950 is replaced with 0. Any other value passes
            // through unchanged, here and in the matching actionPoint check below.
            if (DApiReceiverData.playerData.guildData.recieveTreasureId == 792469950)
            {
                DApiReceiverData.playerData.guildData.recieveTreasureId = 0;
            }


            if (DApiReceiverData.playerData.actionPoint == 792469950)
            {
                DApiReceiverData.playerData.actionPoint = 0;
            }

            #region アイテム追加機能の為宝石情報の初期化
            // For a loaded save, this call appends missing kinds and extends each kind's detail
            // list. It only builds from scratch when no stone data was saved.
            InitStoneData();

            #endregion

            // チュートリアル終了フラグ 2だったら、4にする
            if (DApiReceiverData.playerData.battleItemtutorialEnd == 2)
            {
                DApiReceiverData.playerData.battleItemtutorialEnd = 4;
            }


            // attributeFoods follows the same rule: padded with 0 for added attributes, or created
            // as a zero array when missing.
            if (DApiReceiverData.playerData.attributeFoods != null)
            {
                int masterCount = DApiReceiverData.masterDinosaurAttributes.Length;
                int lengthPlayer = DApiReceiverData.playerData.attributeFoods.Length;
                if (masterCount > lengthPlayer)
                {
                    int[] array = new int[masterCount];
                    DApiReceiverData.playerData.attributeFoods.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < masterCount; i++)
                    {
                        array[i] = 0;
                    }

                    DApiReceiverData.playerData.attributeFoods = array;
                }
            }
            else
            {
                DApiReceiverData.playerData.attributeFoods = new int[DApiReceiverData.masterDinosaurAttributes.Length];
            }

            // Unlike the arrays above, a saved jewelPackStatus is always replaced by a new array
            // of exactly master length, which keeps the first Math.Min(saved, master) values.
            // Example: 5 saved values against 3 packs keep the first 3. Example: 2 saved values
            // against 4 packs give those 2 values followed by two zeros.
            if (DApiReceiverData.playerData.jewelPackStatus == null)
            {
                DApiReceiverData.playerData.jewelPackStatus = new int[DApiReceiverData.masterJewelPacks.Length];
            }
            else
            {
                int masterSize = DApiReceiverData.masterJewelPacks.Length;
                int lengthPlayer = DApiReceiverData.playerData.jewelPackStatus.Length;

                int[] array = new int[masterSize];

                Array.Copy(DApiReceiverData.playerData.jewelPackStatus, array, Math.Min(lengthPlayer, masterSize));

                DApiReceiverData.playerData.jewelPackStatus = array;
            }
        }


        /// <summary>
        /// プレイヤがもっている情報でマスターデータに存在しないものを除去して、
        /// マスターデータ上追加されるGoalsIDがself.Goalsに存在するかチェックして存在しない場合は足場を作ります。
        /// </summary>
        public static void AppendPlayerGoalInfos()
        {
            // Does nothing when playerGoals is null, so it never creates goal data for a save that
            // had none.
            if (DApiReceiverData.playerGoals != null)
            {
                int masterSize = DApiReceiverData.masterGoals.Length;

                //
                //  アイテムたちの末尾に追記できるか確認して処理します。保存情報はGoalの処理の最後で保存されるのでここでは保存しない
                //
                int playerSize = DApiReceiverData.playerGoals.Length;
                // When the master has more goal groups than the save, playerGoals is rebuilt in
                // master order. Each group takes the items dictionary of the first saved group
                // with the same Type, and a group with no saved match gets null items. Saved
                // groups whose Type is absent from the master are dropped. Example: saved types
                // [A, C] against master [A, B, C] become [A, B with null items, C].
                if (masterSize > playerSize)
                {
                    PlayerGoalJsonFormat[] array = new PlayerGoalJsonFormat[masterSize];

                    for (int i = 0; i < masterSize; i++)
                    {
                        int savedIndex = -1;

                        for (int j = 0; j < playerSize; j++)
                        {
                            if (DApiReceiverData.playerGoals[j].Type == DApiReceiverData.masterGoals[i].Type)
                            {
                                savedIndex = j;
                                break;
                            }
                        }
                        if (savedIndex >= 0)
                        {
                            array[i] = new PlayerGoalJsonFormat();
                            array[i].Type = DApiReceiverData.playerGoals[savedIndex].Type;
                            array[i].items = DApiReceiverData.playerGoals[savedIndex].items;
                        }
                        else
                        {
                            array[i] = new PlayerGoalJsonFormat();
                            array[i].Type = DApiReceiverData.masterGoals[i].Type;
                            array[i].items = null;
                        }
                    }
                    DApiReceiverData.playerGoals = array;
                }

                //
                //  ゴールの項目ごとにマスターデータからたりない情報をリストアップ
                //
                int goalIndex = 0;
                // goalIndex must advance in both branches so that it stays equal to the index of
                // master. The lookups into playerGoals[goalIndex] and masterGoals[goalIndex] depend on that.
                // This only holds when playerGoals is in master order, which the rebuild above
                // ensures whenever the master grew.
                foreach (MasterGoalJsonFormat master in DApiReceiverData.masterGoals)
                {
                    int itemIndex = 0;

                    if (master.items == null)
                    {
                        goalIndex++;
                    }
                    else
                    {
                        foreach (MasterGoal item in master.items)
                        {
                            //
                            //  この項目は保存データからは見つかったかどうか
                            //
                            bool found_in_userdata = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(item) != null; ;
                            
                            //
                            //  ユーザーデータから見つからなかったら。。
                            //  必要な避難場所を作成
                            //
                            if (found_in_userdata == false)
                            {
                                PlayerGoalInfo pgi = new PlayerGoalInfo();
                                pgi.id = DApiReceiverData.masterGoals[goalIndex].items[itemIndex].id;
                                // Any exception from the add, such as a parsed key already in the
                                // dictionary, is logged with the item id and skipped. One bad item
                                // therefore does not stop the remaining goals from being filled.
                                try
                                {
                                    if (DApiReceiverData.playerGoals[goalIndex].items == null)
                                    {
                                        DApiReceiverData.playerGoals[goalIndex].items = new Dictionary<string, PlayerGoalInfo>();
                                    }
                                    DApiReceiverData.playerGoals[goalIndex].items.Add(MasterGoalExtensions.Parse(DApiReceiverData.masterGoals[goalIndex].items[itemIndex].id), pgi);
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError("append error id:" + pgi.id + " e:" + e.ToString());
                                }
                            }
                            
                            // itemIndex tracks the position within master.items, so
                            // masterGoals[goalIndex].items[itemIndex] refers to the same master
                            // item as the loop variable.
                            itemIndex++;
                        }
                        goalIndex++;
                    }
                }

                // Pruning runs only after all additions, and only on this non-null path.
                DelPlayerGoalInfos();
            }
        }

        /// <summary>
        /// 持っているゴール情報でマスターデータに存在しないものを除去します。
        /// </summary>
        static void DelPlayerGoalInfos()
        {
            // Builds a new array of the same length, with new PlayerGoalJsonFormat objects
            // carrying the same Types. Only pairs whose PlayerGoalInfo id
            // GoalsDirector.GetMasterGoalFromId resolves are copied across; the rest are logged
            // and dropped. Kept keys and PlayerGoalInfo objects are the same instances as before.
            // Groups are never removed here, only items.
            PlayerGoalJsonFormat[] formats = new PlayerGoalJsonFormat[DApiReceiverData.playerGoals.Length];

            for (int i = 0; i < DApiReceiverData.playerGoals.Length; i++)
            {
                formats[i] = new PlayerGoalJsonFormat();
                formats[i].Type = DApiReceiverData.playerGoals[i].Type;
                formats[i].items = null;
                if (DApiReceiverData.playerGoals[i].items != null)
                {
                    formats[i].items = new Dictionary<string, PlayerGoalInfo>();

                    foreach (KeyValuePair<string, PlayerGoalInfo> pair in DApiReceiverData.playerGoals[i].items)
                    {
                        if (GoalsDirector.GetMasterGoalFromId(pair.Value.id) != null)
                        {
                            formats[i].items.Add(pair.Key, pair.Value);
                        }
                        else
                        { // マスターからゴールが削除された
                            DebugPlayMode.Log("ゴールデータ削除 ID:" + pair.Value.id);
                        }
                    }

                    // A group left with no items becomes null, the same shape PlayerStatusInit
                    // uses for a group whose master items are null. AppendPlayerGoalInfos creates
                    // the dictionary again when it next has to add to such a group.
                    if (formats[i].items.Count == 0)
                    {
                        formats[i].items = null;
                    }
                }
            }
            DApiReceiverData.playerGoals = formats;
        }

        /// <summary>
        /// プレイヤがもっている特殊開拓地情報でマスターデータに存在しないものを除去して、
        /// マスターデータ上追加される開拓地がself.playerDataに存在するかチェックして存在しない場合は足場を作ります。
        /// </summary>
        static void PlayerExpansionSpecialAppend()
        {
            // A save with no expansionSpecialData gets the full list, built as in
            // PlayerStatusInit. Otherwise, entries are added by position for master conditions
            // beyond the saved count, each carrying that condition's no. Saved entries are not
            // compared with the master, and a longer saved list is not trimmed.
            int masterCount = 0;
            int playerCount = 0;

            //初回生成時
            if (DApiReceiverData.playerData.expansionSpecialData == null)
            {
                DApiReceiverData.playerData.expansionSpecialData = new ExpansionSpecialData();
                DApiReceiverData.playerData.expansionSpecialData.items = new ExpansionInfo[DApiReceiverData.masterExpandSpecials.expandConditions.Length];
                for (int i = 0; i < DApiReceiverData.playerData.expansionSpecialData.items.Length; i++)
                {
                    DApiReceiverData.playerData.expansionSpecialData.items[i] = new ExpansionInfo();
                    DApiReceiverData.playerData.expansionSpecialData.items[i].no = DApiReceiverData.masterExpandSpecials.expandConditions[i].no;
                }
            }
            else
            {
                masterCount = DApiReceiverData.masterExpandSpecials.expandConditions.Length;
                playerCount = DApiReceiverData.playerData.expansionSpecialData.items.Length;
                //既存データに追加
                if (masterCount > playerCount)
                {
                    // Array.Resize allocates the larger array, copies the saved ExpansionInfo
                    // references across and stores the new array in the field through ref. The
                    // tail slots are null until the loop below fills them.
                    Array.Resize(ref DApiReceiverData.playerData.expansionSpecialData.items, masterCount);
                    for (int i = playerCount; i < masterCount; i++)
                    {
                        DApiReceiverData.playerData.expansionSpecialData.items[i] = new ExpansionInfo();
                        DApiReceiverData.playerData.expansionSpecialData.items[i].no = DApiReceiverData.masterExpandSpecials.expandConditions[i].no;
                    }
                }
            }
        }

        static void PlayerViewManegeAppend()
        {
            // Extends each PlayerViewItem array in playerViewManege to its master's length, by
            // position except for expansion and expansionSpecial, which are matched by id. A null
            // eggStorage, shrines, expansionSpecial, storages or battleItems array is built in
            // full. A null eggs, habitats, decorations, factory or expansion array is left null.
            int length = 0;
            int lengthPlayer = 0;
            //マスターデータが増える時には、加算してプレイヤーの足跡を作る記述

            if (DApiReceiverData.playerData.playerViewManege != null)
            {

                if (DApiReceiverData.playerData.playerViewManege.eggs != null)
                {
                    length = DApiReceiverData.dinosaurMasters.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.eggs.Length;
                    // Example: 10 saved egg items against 12 dinosaur masters keep the 10 items
                    // and gain items at indexes 10 and 11, each holding the id of the master at
                    // that index.
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        DApiReceiverData.playerData.playerViewManege.eggs.CopyTo(array, 0);
                        for (int i = lengthPlayer; i < length; i++)
                        {
                            PlayerViewItem newOne = new PlayerViewItem();
                            newOne.masterId = DApiReceiverData.dinosaurMasters[i].id;
                            array[i] = newOne;
                        }

                        DApiReceiverData.playerData.playerViewManege.eggs = array;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.eggStorage != null)
                {
                    length = DApiReceiverData.dinosaurMasters.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.eggStorage.Length;
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        DApiReceiverData.playerData.playerViewManege.eggStorage.CopyTo(array, 0);
                        for (int i = lengthPlayer; i < length; i++)
                        {
                            PlayerViewItem newOne = new PlayerViewItem();
                            newOne.masterId = DApiReceiverData.dinosaurMasters[i].id;
                            array[i] = newOne;
                        }

                        DApiReceiverData.playerData.playerViewManege.eggStorage = array;
                    }
                }
                else
                {
                    int count = DApiReceiverData.dinosaurMasters.Length;
                    DApiReceiverData.playerData.playerViewManege.eggStorage = new PlayerViewItem[count];
                    for (int i = 0; i < count; i++)
                    {
                        DApiReceiverData.playerData.playerViewManege.eggStorage[i] = new PlayerViewItem();
                        DApiReceiverData.playerData.playerViewManege.eggStorage[i].masterId = DApiReceiverData.dinosaurMasters[i].id;
                    }
                }


                // habitats, decorations and shrines are grown by position against their own master
                // tables, with each new item holding the id of the master at its index.
                if (DApiReceiverData.playerData.playerViewManege.habitats != null)
                {
                    length = DApiReceiverData.masterHabitatLists.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.habitats.Length;
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        DApiReceiverData.playerData.playerViewManege.habitats.CopyTo(array, 0);
                        for (int i = lengthPlayer; i < length; i++)
                        {
                            PlayerViewItem newOne = new PlayerViewItem();
                            newOne.masterId = DApiReceiverData.masterHabitatLists[i].id;
                            array[i] = newOne;
                        }

                        DApiReceiverData.playerData.playerViewManege.habitats = array;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.decorations != null)
                {
                    length = DApiReceiverData.masterDecorationLists.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.decorations.Length;
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        DApiReceiverData.playerData.playerViewManege.decorations.CopyTo(array, 0);
                        for (int i = lengthPlayer; i < length; i++)
                        {
                            PlayerViewItem newOne = new PlayerViewItem();
                            newOne.masterId = DApiReceiverData.masterDecorationLists[i].id;
                            array[i] = newOne;
                        }

                        DApiReceiverData.playerData.playerViewManege.decorations = array;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.shrines != null)
                {
                    length = DApiReceiverData.masterMagicTemples.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.shrines.Length;
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        DApiReceiverData.playerData.playerViewManege.shrines.CopyTo(array, 0);
                        for (int i = lengthPlayer; i < length; i++)
                        {
                            PlayerViewItem newOne = new PlayerViewItem();
                            newOne.masterId = DApiReceiverData.masterMagicTemples[i].id;
                            array[i] = newOne;
                        }

                        DApiReceiverData.playerData.playerViewManege.shrines = array;
                    }
                }
                else
                {
                    int count = DApiReceiverData.masterMagicTemples.Length;
                    DApiReceiverData.playerData.playerViewManege.shrines = new PlayerViewItem[count];
                    for (int i = 0; i < count; i++)
                    {
                        DApiReceiverData.playerData.playerViewManege.shrines[i] = new PlayerViewItem();
                        DApiReceiverData.playerData.playerViewManege.shrines[i].masterId = DApiReceiverData.masterMagicTemples[i].id;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.factory != null)
                {
                    length = 14;  //工房は14FIX
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.factory.Length;
                    // Only a shorter factory array is grown, copying the saved values and leaving
                    // the new slots 0. Within this branch Math.Min always picks the saved length.
                    if (length > lengthPlayer)
                    {
                        int[] array = new int[length];
                        Array.Copy(DApiReceiverData.playerData.playerViewManege.factory, array, Math.Min(lengthPlayer, length));
                        DApiReceiverData.playerData.playerViewManege.factory = array;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.expansion != null)
                {
                    length = DApiReceiverData.masterExpands.expandConditions.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.expansion.Length;
                    bool breaker = false;
                    // Each master condition whose id is not found among the saved masterIds
                    // becomes a new item. Saved items keep their positions, and the new ones
                    // follow them in master order. Example: master ids [10, 20, 30, 40] and saved
                    // [10, 30] give [10, 30, 20, 40]. The search runs only when the master has
                    // more conditions than the save has items.
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        PlayerViewItem[] addArray = new PlayerViewItem[length - lengthPlayer];
                        //追加要素はとりあえず末尾にするから順番チェックは手数がかかる
                        int count = 0;
                        for (int i = 0; i < length; i++)
                        {
                            breaker = false;
                            for (int j = 0; j < lengthPlayer; j++)
                            {
                                //マスターと一致するIDがユーザーが所収していなければ
                                if (DApiReceiverData.masterExpands.expandConditions[i].id == DApiReceiverData.playerData.playerViewManege.expansion[j].masterId)
                                {
                                    breaker = true;
                                    break;
                                }
                            }

                            if (breaker == false)
                            {
                                //ユーザーにはないものだから差分で処理
                                PlayerViewItem newOne = new PlayerViewItem();
                                newOne.masterId = DApiReceiverData.masterExpands.expandConditions[i].id;
                                addArray[count] = newOne;
                                count++;
                            }
                        }

                        DApiReceiverData.playerData.playerViewManege.expansion.CopyTo(array, 0);
                        addArray.CopyTo(array, lengthPlayer);

                        DApiReceiverData.playerData.playerViewManege.expansion = array;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.expansionSpecial != null)
                {
                    // Uses the same id-matching append as expansion, against masterExpandSpecials.
                    // A null array is instead built in full, in master order.
                    length = DApiReceiverData.masterExpandSpecials.expandConditions.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.expansionSpecial.Length;
                    bool breaker = false;
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        PlayerViewItem[] addArray = new PlayerViewItem[length - lengthPlayer];
                        //追加要素はとりあえず末尾にするから順番チェックは手数がかかる
                        int count = 0;
                        for (int i = 0; i < length; i++)
                        {
                            breaker = false;
                            for (int j = 0; j < lengthPlayer; j++)
                            {
                                //マスターと一致するIDがユーザーが所収していなければ
                                if (DApiReceiverData.masterExpandSpecials.expandConditions[i].id == DApiReceiverData.playerData.playerViewManege.expansionSpecial[j].masterId)
                                {
                                    breaker = true;
                                    break;
                                }
                            }

                            if (breaker == false)
                            {
                                //ユーザーにはないものだから差分で処理
                                PlayerViewItem newOne = new PlayerViewItem();
                                newOne.masterId = DApiReceiverData.masterExpandSpecials.expandConditions[i].id;
                                addArray[count] = newOne;
                                count++;
                            }
                        }

                        DApiReceiverData.playerData.playerViewManege.expansionSpecial.CopyTo(array, 0);
                        addArray.CopyTo(array, lengthPlayer);

                        DApiReceiverData.playerData.playerViewManege.expansionSpecial = array;
                    }
                }
                else
                {
                    //新規緒ぷん処理
                    int count = DApiReceiverData.masterExpandSpecials.expandConditions.Length;
                    DApiReceiverData.playerData.playerViewManege.expansionSpecial = new PlayerViewItem[count];
                    for (int i = 0; i < count; i++)
                    {
                        DApiReceiverData.playerData.playerViewManege.expansionSpecial[i] = new PlayerViewItem();
                        DApiReceiverData.playerData.playerViewManege.expansionSpecial[i].masterId = DApiReceiverData.masterExpandSpecials.expandConditions[i].id;
                    }
                }

                if (DApiReceiverData.playerData.playerViewManege.storages != null)
                {
                    // storages are grown by position against masterStorages; a null array is built
                    // in full.
                    length = DApiReceiverData.masterStorages.Length;
                    lengthPlayer = DApiReceiverData.playerData.playerViewManege.storages.Length;
                    if (length > lengthPlayer)
                    {
                        PlayerViewItem[] array = new PlayerViewItem[length];
                        DApiReceiverData.playerData.playerViewManege.storages.CopyTo(array, 0);
                        for (int i = lengthPlayer; i < length; i++)
                        {
                            PlayerViewItem newOne = new PlayerViewItem();
                            newOne.masterId = DApiReceiverData.masterStorages[i].id;
                            array[i] = newOne;
                        }

                        DApiReceiverData.playerData.playerViewManege.storages = array;
                    }
                }
                else
                {
                    int count = DApiReceiverData.masterStorages.Length;
                    DApiReceiverData.playerData.playerViewManege.storages = new PlayerViewItem[count];
                    for (int i = 0; i < count; i++)
                    {
                        DApiReceiverData.playerData.playerViewManege.storages[i] = new PlayerViewItem();
                        DApiReceiverData.playerData.playerViewManege.storages[i].masterId = DApiReceiverData.masterStorages[i].id;
                    }
                }

            }

            if (DApiReceiverData.playerData.playerViewManege.battleItems != null)
            {
                // Battle item view entries are grown by position, with each new item taking the id
                // of the masterBattleItems entry at the same index; a null array is built in full.
                length = DApiReceiverData.masterBattleItems.Length;
                lengthPlayer = DApiReceiverData.playerData.playerViewManege.battleItems.Length;
                if (length > lengthPlayer)
                {
                    PlayerViewItem[] array = new PlayerViewItem[length];
                    DApiReceiverData.playerData.playerViewManege.battleItems.CopyTo(array, 0);
                    for (int i = lengthPlayer; i < length; i++)
                    {
                        PlayerViewItem newOne = new PlayerViewItem();
                        newOne.masterId = DApiReceiverData.masterBattleItems[i].id;
                        array[i] = newOne;
                    }

                    DApiReceiverData.playerData.playerViewManege.battleItems = array;
                }
            }
            else
            {
                int count = DApiReceiverData.masterBattleItems.Length;
                DApiReceiverData.playerData.playerViewManege.battleItems = new PlayerViewItem[count];
                for (int i = 0; i < count; i++)
                {
                    DApiReceiverData.playerData.playerViewManege.battleItems[i] = new PlayerViewItem();
                    DApiReceiverData.playerData.playerViewManege.battleItems[i].masterId = DApiReceiverData.masterBattleItems[i].id;
                }

            }
        }

        private static void UpdateCollectionReward()
        {
            Dinosaur.UpdateCollectionReward();
        }
    }
}
