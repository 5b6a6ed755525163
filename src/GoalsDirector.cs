/*
 * Tracks the player's progress on server-defined goals. SetActiveGoalList, run by Init, builds
 * activeGoalList from DApiReceiverData.masterGoals: it sorts the goals by descending priority and
 * keeps those that pass the player level, expansion tier, cleared area, league, parent-goal and
 * fail-goal checks. Game actions call CheckGoal with a goal type, attribute and value, and
 * CheckGoal routes the call to one evaluator. That evaluator walks activeGoalList, updates the
 * matching PlayerGoalInfo records in DApiReceiverData.playerGoals, sets finish to 2 on goals that
 * are met and raises rewardNumber. ExclamationAppear and ObtainedRewardNumber apply the same
 * checks again to drive the main GUI badge and the claimable reward count, and add results from
 * EggGoalManager and BreedingSpeedUpGoalManager. Evaluators only see goals already in
 * activeGoalList, so SetActiveGoalList must run again before newly unlocked goals can advance.
 */
using Battle;
using System;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

/// <summary>
/// All state is static and shared by every caller: activeGoalList, rewardNumber,
/// mainGuiGoalCheckFlag, termCheckTime and the recursion counter used by CheckReleaseGoal.
/// </summary>
public static class GoalsDirector
{
    //ロック解除のための、クリア対象であるゴールを探索する最大探索数を規定する数
    const int CheckReleaseGoalMaxDepth  = 20;

    //ゴール数に変化があったかを見る。変化があれば、メインGUIのcheckButtonに！が付く
    private static bool mainGuiGoalCheckFlag = false;
    /// <summary>
    /// Counts goals that are cleared but not yet rewarded. Each evaluator adds one per goal it
    /// clears, and SetRewardNumber replaces the value with a full recount from
    /// ObtainedRewardNumber. While it is above zero, ExclamationAppear withholds the goal badge for
    /// this class's own goals.
    /// </summary>
    public static int rewardNumber = 0;
    /// <summary>
    /// Holds the soonest future begin date among limited-term goals, capped at one year ahead by
    /// ResetTermCheckTime. Until ResetTermCheckTime first runs it keeps the DateTime default, so
    /// CheckTermCheckTimeGoal returns true right away.
    /// </summary>
    private static DateTime termCheckTime;
    
    /// <summary>
    /// Rebuilt from scratch by SetActiveGoalList in descending priority order. It holds open goals
    /// that passed every unlock check, plus goals with finish 2 whatever their checks.
    /// </summary>
    public static List<MasterGoal> activeGoalList = new List<MasterGoal>();

    /// <summary>
    /// Each value is compared with MasterGoal.type as an int. GetPlayerGoalInfoFromMasterGoal also
    /// uses it as the index into DApiReceiverData.masterGoals and playerGoals, so a member's number
    /// must match the array slot the server data uses for that type.
    /// </summary>
    public enum GOAL_TYPE
    {
        NUM_CHANGE_NAME = 0,    //名前を変更した
        NUM_BUY_EGG_ATTRIBUTE,  //～の属性を持った恐竜の卵をN個購入
        NUM_BUY_EGG_INDIVIDUAL,  //～をN個購入
        NUM_BUY_DECORATION,  //～買った
        NUM_BUY_JEWEL_MINE,  //燃料を購入
        NUM_BUY_VALUE,  //～の恐竜の価値をN個以上所持している
        NUM_USE_VALUE,  //～の恐竜の価値をN個以上使用した
        NUM_BUILD_HABITAT,  //～の属性をの住処をN個建てた
        NUM_BUILD_A_SPECIFIC_HABITAT,  //～を住処をN個建てた
        NUM_BUILD_FOOD_HOUSE,  //_の属性の飼育小屋をN個建てた
        NUM_BUILD_EVOLUTION_TEMPLE,  //進化装置をN個建てた
        NUM_EVOLUTION_DINOSAUR_ATTRIBUTE,  //_の属性を持つ恐竜を進化させた
        NUM_EVOLUTION_DINOSAUR_INDIVIDUAL,  //_恐竜をN匹進化させた
        NUM_SELL_DINOSAUR_ATTRIBUTE,  //_の属性を持つ恐竜を売った
        NUM_SELL_DINOSAUR_INDIVIDUAL,  //_を売った
        NUM_MAKE_FOOD,  //_の属性を持つ飼育小屋の食料をN回づくりました
        NUM_PLACE_DINOSAUR_ATTRIBUTE,  //_の属性を持つ恐竜を展示した
        NUM_PLACE_A_SPECIFIC_DINOSAUR,  //_を展示した(個体名)
        NUM_EXPAND,  //ニューセレクション行く
        NUM_STOCK,  //剥製解放
        NUM_COLLECT,  //食料をN回とる
        LESS_THAN_OR_EQUAL,  //特定属性未満
        FILL_A_HABITAT_WITH_SAME_DINOSAURS_INDIVIDUAL,  //特定の恐竜で住処を埋める
        FILL_A_HABITAT_WITH_SAME_DINOSAURS_HABITAT,  //住処に入ってる恐竜が全て特定の恐竜
        HATCH_TWO_DINOSAURS_ATTRIBUTE,  //特定属性ペアを連続でN回ふ化
        HATCH_TWO_DINOSAURS_INDIVIDUAL,  //特定の恐竜ペアを連続でN回ふ化
        COLLECT_DIFFERENT_DINOSAUR_A_HABITAT,  //1ヶ所の住処で異なる種類ピコーン恐竜N種類
        SEND_A_GIFT_FOR_FRIEND,  //フレンドにプレゼント
        RECEIVE_A_GIFT_FROM_FRIEND,  //フレンドからプレゼント
        NUM_FEED_DINOSAUR_ATTRIBUTE,  //特定属性の恐竜に餌N回あげる
        COLLECT_JUST_COIN_FROM_HABITAT,  //ジャストピコーン
        COLLECT_JUST_COIN_FROM_COINPOT,  //溜め込んだ石炭からジャストピコーン
        NUM_COLLECT_FULL_COIN_FROM_HABITAT,  //フルピコーン
        NUM_SPEEDUP,  //加速した
        NUM_EVOLUTION_REWARD_AWESOME,  //スペシャルな進化の卵を見つけた
        NUM_TOTAL_PLAYTIME,  //総プレイ時間
        NUM_LAUNCH,  //起動回数
        NUM_LV10_DINOSUAR,  //位階Lv10以上の恐竜をN匹持つ
        NUM_LV20_DINOSUAR,  //位階Lv20以上の恐竜をN匹持つ
        NUM_LV30_DINOSUAR,  //位階Lv30以上の恐竜をN匹持つ
        NUM_LV40_DINOSUAR,  //位階Lv40以上の恐竜をN匹持つ
        NUM_HABITAT_COLLECT,  //住処ピコーンN回回収
        NUM_COINPOT_COLLECT,  //コインポットからN個ピコーン
        NUM_BUILD_COINPOT,  //コインポットをN個建てた
        NUM_JACKPOT,  //ガチャでピコーンN個
        NUM_DESTROY_OBSTACLE,  //障害物をN回破壊
        STORAGE_LEVEL,	//上限lv
        NUM_BUY_HINT,  //育成ヒント
        NEST_UPGRADE,  //ネストをLv.Xにした
        NUM_OVER_LV4_SPECIFIC_DINOSUAR,  //位階が～以上の特定の恐竜をN匹持つ
        LV_UP,	//名誉レベル
        AREA_CLEAR,	//フィールドクリア
        ANNOUNCE_ONLY,	//決まった日付を過ぎていない場合にOKボタンのみを表示できるゴール
        REWARD_GET,	//リワード受け取り
        NUM_BREED_ATTRIBUTE, //孵化させた恐竜属性 N体
        NUM_BUY_SHOP_ITEM_ID, // 特定ショップのアイテムをN回購入
        NUM_BATTLE,//バトルN回挑戦
        NUM_BATTLE_BOSS,//ボスバトルN回挑戦
        COLLECT_REWARD,//報酬収集
        NUM_BREED_INDIVIDUAL, //孵化させた恐竜をN体
        NUM_LEAGUE_BATTLE, //リーグバトルをN回行う
        NUM_LEAGUE_BATTLE_WIN, //リーグバトルで勝利した
        NUM_LEAGUE_BATTLE_POINT,  //リーグバトルで_ポイントを達した。
        NUM_HATCH_EVOLUTION_DINOSAUR_ATTRIBUTE,  //～の属性を持つ進化の卵をふ化させた
        NUM_HATCH_EVOLUTION_DINOSAUR_INDIVIDUAL,  //～進化の卵をふ化させた
        NUM_SHRINE_ATTRIBUTE,  //_の属性を持つ恐竜を祠に入れた
        NUM_SHRINE_INDIVIDUAL,  //_恐竜を祠に入れた
        NUM_BUILD_MELRANOR_MANSION,  //アランの屋敷をN個建てた
        NUM_GUILD_JOIN,  //ギルドに加入する
        NUM_GUILD_SCORE,  //ギルド活動
        ACQ_EGG,  //egg reward goal: GoalItem keeps its egg button only for this type
        /// <summary>
        /// The explicit 73 makes the numbering jump after ACQ_EGG, which counts to 70, so 71 and 72
        /// belong to no member. The members after this one continue from 74, keeping their
        /// positions in the per-type data arrays.
        /// </summary>
        NUM_BUILD_SEINE_GENERATING = 73,  //シーネ発生ポイントをN個建てた
        NUM_ATTRIBUTE_FOOD_PLANT,  //属性を持つ食料をN回つくる
        NUM_ATTRIBUTE_FOOD_AGING,  //属性を持つ食料をN回発酵
        NUM_ATTRIBUTE_FOOD_FEED, //属性を持つ食料で恐竜に餌やりN回
    }

    /// <summary>
    /// PlayerGoalInfo.finish: 0 open, 2 cleared (CheckGoal), 1 reward taken (GoalGUI). Egg and
    /// breeding speed-up goals carry their GOAL_STATUS there instead: 1 new, 3 completed.
    /// </summary>
    public enum STATUS
    {
        /// <summary>
        /// The code in this class compares PlayerGoalInfo.finish with the raw literals 0, 1 and 2,
        /// not with these members.
        /// </summary>
        NORMAL = 0,
        NEW = 1,
        CLEAR = 2,
        REWARDED = 3,
    }

    /// <summary>
    /// Indexes GoalRewardDialog.ICON_NAME.
    /// </summary>
    public enum GOAL_STONE
    {
        COIN = 0,
        GEM = 1,
        FOOD = 2,
        EXP = 3,
    }

    /// <summary>
    /// 各ページからリンクを飛ばす際に使用する
    /// もし用途があるなら、指示された層へいかなくてはいけないので設定する
    /// </summary>
    public enum GO_LINK
    {
        /// <summary>
        /// GetGoLink returns these values. NONE means the goal offers no jump to another screen.
        /// </summary>
        NONE = 0,
        SHOP_EGG,  //ショップ卵
        SHOP_EGG_ATTRIBUTE,  //ショップ卵(属性指定)
        SHOP_HABITAT,  //ショップ住処
        SHOP_BUILDING, //ショップ建物
        SHOP_EXPAND,  //ショップ拡張
        SHOP_DECOR,  //ショップ飾り
        SHOP_VALUES,  //ショップ価値
        ADVENTURE,  //アドベンチャー
        SOCIAL,  //ソーシャル
        EVOLUTION, //進化装置
        COLLECTION_REWARD,  //図鑑報酬
        BREEDING_CAVE,  //育成洞
        BREEDING_HINT,  //育成ヒント
        OBSTACLE,  //障害物
        OVER_LV4_SPECIFIC_DINOSUAR,  //特定恐竜Lv.4以上
        EVOLVING_HINT,  //見事な卵
        LEAGUE,  //リーグ
        GUILD,  //ギルド
        SEINE_GENERATING,  //シーネ発生ポイント
    }


    //=====================================
    /// <summary>
    /// 初期化
    /// マスターゴールの初期化
    /// </summary>
    public static void Init()
    {
        //リストを更新しておく
        SetActiveGoalList();
    }

    /// <summary>
    /// mainGuiGoalCheckFlagを設定する
    /// </summary>
    /// <param name="b"></param>
    public static void SetMainGuiGoalCheckFlag(bool b)
    {
        // Only CheckCount and CheckLeaguePointGoals set this to true when a goal clears. The just,
        // stock, less-than and hatch evaluators leave it unchanged.
        mainGuiGoalCheckFlag = b;
    }

    /// <summary>
    /// mainGuiGoalCheckFlagを返す
    /// </summary>
    /// <returns></returns>
    public static bool GetMainGuiGoalCheckFlag()
    {
        return mainGuiGoalCheckFlag;
    }

    //=====================================

    /// <summary>
    /// プレイヤーの行動をチェックし、各種項目との消化したかを調べます。
    ///         引数：行動によって処理と内容が変わるのでプログラムを見てください
    /// ゴールタイプに応じて以下の処理に振り分ける
    ///      カウント制：CheckCount(ゴールタイプ,属性,値)
    ///      ジャストピコーン：CheckJustGoals(ゴールタイプ,属性,値)
    ///      剥製・上限lv：CheckStockGoals(ゴールタイプ,属性,値)
    ///      特定属性未満：CheckLessGoals(ゴールタイプ,属性,値)
    ///      連続ふ化：CheckContinuationHatch(ゴールタイプ,属性)
    ///      リーグポイント：CheckLeaguePointGoals(ゴールタイプ,属性,値)
    /// </summary>
    /// <returns>完了するゴールの数</returns>
    public static int CheckGoal(GOAL_TYPE type, int iAttribute = 0, long iValue = 1, bool firstCheck = false, bool countUp = true)
    {
        // Returns the number of goals cleared by this event. It returns -1 for the pair-hatch
        // types and for any type with no case below, such as NUM_LV20_DINOSUAR,
        // NUM_EVOLUTION_REWARD_AWESOME, ANNOUNCE_ONLY, REWARD_GET and ACQ_EGG.
        FileLog.FileWrite(FileLog.PlayrGoalInfo, string.Format("CheckGoal begin type:{0} Attribute:{1} value:{2}",(int)type,iAttribute,iValue));
        DumpPlayerGoalInfo();
        switch (type)
        {
            // Tally-style types. iValue is added to the stored count, or replaces it when countUp
            // is false, and the goal clears once the count reaches the master target.
            case GOAL_TYPE.NUM_CHANGE_NAME:
            case GOAL_TYPE.NUM_BUY_EGG_ATTRIBUTE:
            case GOAL_TYPE.NUM_BUY_EGG_INDIVIDUAL:
            case GOAL_TYPE.NUM_BUY_DECORATION:
            case GOAL_TYPE.NUM_BUY_JEWEL_MINE:
            case GOAL_TYPE.NUM_BUY_VALUE:
            case GOAL_TYPE.NUM_USE_VALUE:
            case GOAL_TYPE.NUM_BUILD_HABITAT:
            case GOAL_TYPE.NUM_BUILD_A_SPECIFIC_HABITAT:
            case GOAL_TYPE.NUM_BUILD_FOOD_HOUSE:
            case GOAL_TYPE.NUM_BUILD_EVOLUTION_TEMPLE:
            case GOAL_TYPE.NUM_EVOLUTION_DINOSAUR_ATTRIBUTE:
            case GOAL_TYPE.NUM_EVOLUTION_DINOSAUR_INDIVIDUAL:
            case GOAL_TYPE.NUM_SELL_DINOSAUR_ATTRIBUTE:
            case GOAL_TYPE.NUM_SELL_DINOSAUR_INDIVIDUAL:
            case GOAL_TYPE.NUM_MAKE_FOOD:
            case GOAL_TYPE.NUM_PLACE_DINOSAUR_ATTRIBUTE:
            case GOAL_TYPE.NUM_PLACE_A_SPECIFIC_DINOSAUR:
            case GOAL_TYPE.NUM_EXPAND:
            case GOAL_TYPE.NUM_COLLECT:
            case GOAL_TYPE.FILL_A_HABITAT_WITH_SAME_DINOSAURS_INDIVIDUAL:
            case GOAL_TYPE.FILL_A_HABITAT_WITH_SAME_DINOSAURS_HABITAT:
            case GOAL_TYPE.COLLECT_DIFFERENT_DINOSAUR_A_HABITAT:
            case GOAL_TYPE.SEND_A_GIFT_FOR_FRIEND:
            case GOAL_TYPE.RECEIVE_A_GIFT_FROM_FRIEND:
            case GOAL_TYPE.NUM_FEED_DINOSAUR_ATTRIBUTE:
            case GOAL_TYPE.NUM_COLLECT_FULL_COIN_FROM_HABITAT:
            case GOAL_TYPE.NUM_SPEEDUP:
            case GOAL_TYPE.NUM_TOTAL_PLAYTIME:
            case GOAL_TYPE.NUM_LAUNCH:
            case GOAL_TYPE.NUM_LV10_DINOSUAR:
            case GOAL_TYPE.NUM_HABITAT_COLLECT:
            case GOAL_TYPE.NUM_COINPOT_COLLECT:
            case GOAL_TYPE.NUM_BUILD_COINPOT:
            case GOAL_TYPE.NUM_JACKPOT:
            case GOAL_TYPE.NUM_DESTROY_OBSTACLE:
            case GOAL_TYPE.NUM_BUY_HINT:
            case GOAL_TYPE.NEST_UPGRADE:
            case GOAL_TYPE.NUM_OVER_LV4_SPECIFIC_DINOSUAR:
            case GOAL_TYPE.LV_UP:
            case GOAL_TYPE.AREA_CLEAR:
            case GOAL_TYPE.NUM_BREED_ATTRIBUTE:
            case GOAL_TYPE.NUM_BUY_SHOP_ITEM_ID:
            case GOAL_TYPE.NUM_BATTLE:
            case GOAL_TYPE.NUM_BATTLE_BOSS:
            case GOAL_TYPE.COLLECT_REWARD:
            case GOAL_TYPE.NUM_BREED_INDIVIDUAL:
            case GOAL_TYPE.NUM_LEAGUE_BATTLE:
            case GOAL_TYPE.NUM_LEAGUE_BATTLE_WIN:
            case GOAL_TYPE.NUM_HATCH_EVOLUTION_DINOSAUR_ATTRIBUTE:
            case GOAL_TYPE.NUM_HATCH_EVOLUTION_DINOSAUR_INDIVIDUAL:
            case GOAL_TYPE.NUM_SHRINE_ATTRIBUTE:
            case GOAL_TYPE.NUM_SHRINE_INDIVIDUAL:
            case GOAL_TYPE.NUM_BUILD_MELRANOR_MANSION:
            case GOAL_TYPE.NUM_GUILD_JOIN:
            case GOAL_TYPE.NUM_GUILD_SCORE:
            case GOAL_TYPE.NUM_BUILD_SEINE_GENERATING:
            case GOAL_TYPE.NUM_ATTRIBUTE_FOOD_PLANT:
            case GOAL_TYPE.NUM_ATTRIBUTE_FOOD_AGING:
            case GOAL_TYPE.NUM_ATTRIBUTE_FOOD_FEED:
            {
                /*  カウント制で計算できる項目
                 * 
                 *    以下ロジック
                 *         CheckCount(ゴールタイプ, 対象の属性, 変化数)
                 */

                // 該当を加算する
                return CheckCount(type, iAttribute, iValue, firstCheck, countUp);
            }
            // The just-collect types clear only when the reported value equals the target exactly.
            // The stored count is never touched.
            case GOAL_TYPE.COLLECT_JUST_COIN_FROM_HABITAT:
            case GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT:
            {
                /* ジャストコインにかかわる処理
                 *    ジャストピコーン
                 *    溜め込んだ石炭からジャストピコーン
                 * LOGIC
                 *        CheckJustGoals(ゴールタイプ, 属性値, 変化数)
                 */

                return CheckJustGoals(type, iAttribute, iValue);
            }
            // The value is an absolute level or total compared against the target, so nothing is
            // accumulated between calls.
            case GOAL_TYPE.NUM_STOCK:
            case GOAL_TYPE.STORAGE_LEVEL:
            {
                /*    剥製解放
                 *    上限lv
                 * 
                 *         LOGIC：
                 *         CheckStockGoals(ゴールタイプ, 対象の属性, 変化数);
                 */


                return CheckStockGoals(type, iAttribute, iValue);
            }
            // Clears when the reported value is at or below the target, the reverse of the other
            // comparisons.
            case GOAL_TYPE.LESS_THAN_OR_EQUAL:
            {
                /*    特定属性未満
                 * 
                 *         LOGIC：
                 *         CheckLessGoals(ゴールタイプ, 対象の属性, 変化数);
                 */

                return CheckLessGoals(type, iAttribute, iValue);
            }
            // Pair hatches are counted as a streak. A hatch that does not match resets the streak
            // of every goal of this type.
            case GOAL_TYPE.HATCH_TWO_DINOSAURS_ATTRIBUTE:
            case GOAL_TYPE.HATCH_TWO_DINOSAURS_INDIVIDUAL:
            {
                /*    条件：特定属性ペアを連続でN回ふ化
                 *    条件：特定の恐竜ペアをN回ふ化
                 * 
                 *                     
                 *         LOGIC：
                 *    CheckContinuationHatch(ゴールタイプ, 対象の属性(個体名)) 
                 */

                CheckContinuationHatch(type, iAttribute);
                // The number of goals cleared by CheckContinuationHatch is discarded. Callers
                // always get -1 for these types, even when a goal cleared.
                return -1;
            }
            // League points arrive as the current total, not a delta, so CheckLeaguePointGoals
            // overwrites the stored count.
            case GOAL_TYPE.NUM_LEAGUE_BATTLE_POINT:
            {
                /*　リーグバトルその実績ゴール
                 *  リーグバトルでポイントNに達した場合
                 */

                return CheckLeaguePointGoals(type, iAttribute, iValue);
            }
            default:
            {
                // Any type with no case lands here, gets logged as an error and falls through to
                // the -1 below.
                DebugPlayMode.LogError("ERROR: 無効な引数 CheckGoal:" + type);
                break;
            }
        }
        return -1;
    }

    /// <summary>
    /// カウント制のゴールをチェック
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iAttribute"></param>
    /// <param name="iValue"></param>
    /// <param name="firstCheck"></param>
    /// <param name="countUp"></param>
    /// <returns></returns>
    private static int CheckCount(GOAL_TYPE type, int iAttribute = 0, long iValue = 1, bool firstCheck = false, bool countUp = true)
    {
        // Shares its gate order with CheckLeaguePointGoals. The goal's finish must be 0, then come
        // player level, expansion tier, cleared area, max level, league, and the time window for
        // limited-term goals. Only after all of these does progress change.
        int completeNum = 0;

        // Only goals already in activeGoalList are visited. A goal that unlocked after the last
        // SetActiveGoalList call gains no progress from this event.
        foreach (MasterGoal mg in activeGoalList)
        {
            if (mg.type == (int)type)
            {
                // PlayerGoalInfo is a reference type taken out of the playerGoals dictionary, so
                // the count and finish writes below change the stored player record directly.
                PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);
                // A finish of 1 (rewarded) or 2 (cleared) means the goal is done, so extra events
                // never count toward it again.
                if (pginfo.finish != 0)
                    continue;

                // The level is recalculated for every matching goal, not once per call.
                int playerLv = CalcPlayerLv.CalcLv();

                //プレイヤーLVより開放したゴールLVの方が大きかったら、スキップ
                if (mg.level > playerLv)
                    continue;

                // 拡張レベル依存項目
                if (!CheckExpandGoal(mg))
                    continue;

                // フィールドが依存項目の処理
                if (mg.releaseArea > BattleInfo.CalClearAreaId())
                    continue;

                // An open goal past its maxLevel is skipped. The pass that CheckMaxLevelGoal gives
                // finished goals cannot apply here, because finish is already known to be 0.
                if (!CheckMaxLevelGoal(mg, pginfo, playerLv))
                    continue;

                // リーグ未達成依存項目の処理
                if (!CheckLeagueIdGoal(mg, pginfo))
                    continue;

                // 期間限定ゴールを依存項目にしている場合でゴールの出現時間が経っていない場合にスキップ
                if (CheckLimitedGoal(mg))
                    if (!LimitedTimeAppear(mg))
                        continue;

                // With firstCheck, a goal that already has any progress (count of 1 or more) is
                // left untouched, so repeating a first check cannot stack values.
                if (firstCheck)
                    if (pginfo.count >= 1)
                        continue;

                // 属性が一致するか、もしくは無属性の場合のみ処理する
                if (mg.attribute == iAttribute || mg.attribute == 0)
                {
                        // Worked example: a goal with attribute 3, target 5 and stored count 3
                        // receives iAttribute 3 and iValue 2. With countUp the count becomes 5,
                        // which meets the target, so finish becomes 2 and completeNum and
                        // rewardNumber each rise by one. With countUp false and iValue 4 the count
                        // becomes 4 and the goal stays open.
                        if (countUp)
                            pginfo.count += iValue;
                        else
                            pginfo.count = iValue;

                        //回数条件チェック
                        if (pginfo.count >= mg.count)
                        {
                            // Several goals of the same type and attribute can clear on one event.
                            // Each adds one here and one to rewardNumber.
                            completeNum += 1;
                            pginfo.finish = 2;
                            //報酬があるから！を表示させたい

                            rewardNumber += 1;

                            // Raising the flag here tells the main GUI that the goal count has
                            // changed.
                            SetMainGuiGoalCheckFlag(true);
                        }
                }
            }
        }

        // Logs the type, attribute and value this pass processed.
        FileLog.FileWrite(FileLog.PlayrGoalInfo, string.Format("CheckCount end type:{0} Attribute:{1} value:{2}", (int)type, iAttribute, iValue));
        DumpPlayerGoalInfo();

        // ゴールでクリア数になったゴールの数返す
        return completeNum;
    }

    /// <summary>
    /// ジャスト処理
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iAttribute"></param>
    /// <param name="iValue"></param>
    /// <returns></returns>
    private static int CheckJustGoals(GOAL_TYPE type, int iAttribute, long iValue)
    {
        // Checks only type, attribute and finish. Unlike CheckCount it skips the level, expansion,
        // area and league checks, so every goal in the list can clear. Example: a target of 100
        // clears on iValue 100 but not on 99 or 101.
        int completeNum = 0;

        // A master attribute of 0 matches every incoming attribute, in this evaluator and the ones
        // below.
        foreach (MasterGoal mg in activeGoalList)
        {
            //特定のタイプだけ確認したい
            if (mg.type == (int)type)
            {
                // pgにDict型の内容を移す
                PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);

                //データがまだ作成されていない場合
                if (pginfo == null)
                    continue;

                // 属性が合わない場合はスキップ mg.attribute == 0は全てを含む
                if (mg.attribute != iAttribute && mg.attribute != 0)
                    continue;

                //iValueの値が一致するか
                if (iValue == mg.count && pginfo.finish == 0)
                {
                    // Clears each matching open goal once, without setting mainGuiGoalCheckFlag.
                    completeNum += 1;
                    pginfo.finish = 2;

                    rewardNumber += 1;
                }
            }
        }

        return completeNum;
    }

    /// <summary>
    /// 剥製解放・上限lvの処理
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iAttribute"></param>
    /// <param name="iValue"></param>
    /// <returns></returns>
    private static int CheckStockGoals(GOAL_TYPE type, int iAttribute, long iValue)
    {
        // Example: a STORAGE_LEVEL goal with target 5 clears when called with 5 or 6 and stays
        // open at 4. The goal's count is never written, so the caller must pass the current
        // absolute value each time.
        int completeNum = 0;

        foreach (MasterGoal mg in activeGoalList)
        {
            //特定のタイプだけ確認したい
            if (mg.type == (int)type)
            {
                // pgにDict型の内容を移す
                PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);

                //データがまだ作成されていない場合
                if (pginfo == null)
                    continue;

                // 属性が合わない場合はスキップ mg.attribute == 0は全てを含む
                if (mg.attribute != iAttribute && mg.attribute != 0)
                    continue;

                //iValueの値が達しているか
                if (iValue >= mg.count)
                {
                    // Goals already cleared or rewarded are left alone even when the value still
                    // meets the target.
                    if (pginfo.finish == 0)
                    {
                        completeNum += 1;
                        pginfo.finish = 2;

                        rewardNumber += 1;
                    }
                }
            }
        }

        return completeNum;
    }

    /// <summary>
    /// 数字以下をチェックする
    /// </summary>
    /// <param name="iValue"></param>
    /// <returns></returns>
    private static int CheckLessGoals(GOAL_TYPE type, int iAttribute, long iValue)
    {
        // Example: with a target of 3, values 3, 2 or 0 clear the goal and 4 does not. Like the
        // other non-count evaluators, it skips the level and area checks.
        int completeNum = 0;

        foreach (MasterGoal mg in activeGoalList)
        {
            //特定のタイプだけ確認したい
            if (mg.type == (int)type)
            {
                // pgにDict型の内容を移す
                PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);

                //データがまだ作成されていない場合
                if (pginfo == null)
                    continue;

                // 属性が合わない場合はスキップ mg.attribute == 0は全てを含む
                if (mg.attribute != iAttribute && mg.attribute != 0)
                    continue;

                //以下かチェック
                if (iValue <= mg.count && pginfo.finish == 0)
                {
                    // Marks the goal cleared. The reported value is not stored in pginfo.count.
                    completeNum += 1;
                    pginfo.finish = 2;

                    rewardNumber += 1;
                }
            }
        }

        return completeNum;
    }

    /// <summary>
    /// 連続ふ化処理
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iAttribute"></param>
    /// <returns></returns>
    private static int CheckContinuationHatch(GOAL_TYPE type, int iAttribute = 0)
    {
        // Counts consecutive matching hatches. A matching attribute adds one to the goal's count,
        // and a mismatch resets the count to 0. Example: a goal with attribute 2 and target 3 sees
        // hatches of 2, 2, 5, 2, giving counts 1, 2, 0, 1.
        int completeNum = 0;

        foreach (MasterGoal mg in activeGoalList)
        {
            //特定のタイプだけ確認したい
            if (mg.type == (int)type)
            {
                // pgにDict型の内容を移す
                PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);

                //データがまだ作成されていない場合
                if (pginfo == null)
                    continue;

                // 注意！　連続ふ化の条件　mg.attribute == 0は全てを含む
                if (mg.attribute == iAttribute || mg.attribute == 0)
                {
                    // The count keeps moving on goals that are already finished. Only the finish
                    // check below requires finish 0.
                    pginfo.count += 1;

                    //回数条件チェック
                    if (pginfo.count >= mg.count && pginfo.finish == 0)
                    {
                        completeNum += 1;
                        pginfo.finish = 2;

                        // An attribute-0 goal matches every hatch, so its count never resets and
                        // it works as a plain hatch counter.
                        rewardNumber += 1;
                    }
                }
                else
                    pginfo.count = 0;
            }
        }
        // Logs that the hatch pass ended.
        FileLog.FileWrite(FileLog.PlayrGoalInfo, string.Format("CheckContinuationHatch end"));
        DumpPlayerGoalInfo();

        // ゴールでクリア数になったゴールの数返す
        return completeNum;
    }

    /// <summary>
    /// リーグポイントのチェック処理
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iAttribute"></param>
    /// <param name="iValue"></param>
    /// <returns></returns>
    private static int CheckLeaguePointGoals(GOAL_TYPE type, int iAttribute, long iValue)
    {
        // Applies the same gates, in the same order, as CheckCount, but has no firstCheck option
        // and always overwrites rather than adds.
        int completeNum = 0;

        foreach (MasterGoal mg in activeGoalList)
        {
            //特定のタイプだけ確認したい
            if (mg.type != (int)type)
                continue;

            // PlayerGoalInfo is a shared reference, so setting count and finish below updates the
            // stored player goal record.
            PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);
            if (pginfo.finish != 0)
                continue;

            int playerLv = CalcPlayerLv.CalcLv();

            //プレイヤーLVより開放したゴールLVの方が大きかったら、スキップ
            if (mg.level > playerLv)
                continue;

            // 拡張レベル依存項目
            if (!CheckExpandGoal(mg))
                continue;

            // フィールドが依存項目の処理
            if (mg.releaseArea > BattleInfo.CalClearAreaId())
                continue;

            // Goals past their maxLevel stay blocked here, because finish is already known to be
            // 0.
            if (!CheckMaxLevelGoal(mg, pginfo, playerLv))
                continue;

            // リーグ未達成依存項目の処理
            if (!CheckLeagueIdGoal(mg, pginfo))
                continue;

            // 期間限定ゴールを依存項目にしている場合でゴールの出現時間が経っていない場合にスキップ
            if (CheckLimitedGoal(mg))
                if (!LimitedTimeAppear(mg))
                    continue;

            // 属性が一致するか、もしくは無属性の場合のみ処理する
            if (mg.attribute == iAttribute || mg.attribute == 0)
            {
                // リーグポイントが最終状態で評価
                pginfo.count = iValue;

                //回数条件チェック
                if (pginfo.count >= mg.count)
                {
                    // Example: with a target of 1000, a call with 1200 stores 1200 and clears the
                    // goal. A later call with 800 cannot reopen it, because finished goals are
                    // skipped above.
                    completeNum += 1;
                    pginfo.finish = 2;

                    SetMainGuiGoalCheckFlag(true);
                    rewardNumber += 1;
                }
            }
        }

        // ゴールでクリア数になったゴールの数返す
        return completeNum;
    }

    //====================================================


    /// <summary>
    /// アクティブなゴールのリストを作成する
    /// マスターゴールを優先度順に並べ、条件を満たすものをactiveGoalListに入れる
    /// </summary>
    public static void SetActiveGoalList()
    {
        //ソート用の一時リスト
        List<MasterGoal> masterGoalTmp = new List<MasterGoal>();

        // The list is cleared before it is refilled, so goals that no longer qualify drop out on
        // every rebuild.
        activeGoalList.Clear();

        // Writes a header line to masterGoal.txt before each goal's id, title, priority, level and
        // area are logged below.
        FileLog.FileWrite("masterGoal.txt", "masterゴール");

        int mgCnt = 0;

        //マスターゴールを全て取り出す
        foreach (var jsonFormat in DApiReceiverData.masterGoals)
        {
            //返り値がnullの場合はスキップ
            if (jsonFormat.items == null)
                continue;

            // Goals from every type slot are merged into one list before sorting, so priority
            // decides order across types.
            foreach (var item in jsonFormat.items)
            {
                masterGoalTmp.Add(item);

                FileLog.FileWrite("masterGoal.txt", string.Format("id:{0},Name:{1},priority:{2} lv:{3} clearAreaID:{4}", item.id, item.title, item.priority, item.level, item.releaseArea));
                ++mgCnt;
            }
        }

        // Logs how many master goals were gathered across all type slots.
        FileLog.FileWrite("masterGoal.txt", "masterゴールの数:" + mgCnt);
        
        // 優先度順にソート
        masterGoalTmp.Sort(delegate (MasterGoal a, MasterGoal b)
        {
            // Returning b minus a sorts by descending priority, so a goal with priority 10 comes
            // before one with 5. List.Sort is not stable, so goals with equal priority have no
            // guaranteed order.
            return b.priority - a.priority;
        });
        
        PlayerGoalInfo info;

        //ソートが終わったリストの優先度順に回して、アクティブなゴールをアクティブリストに入れる
        foreach (var masterGoal in masterGoalTmp)
        {
            // pgにDict型の内容を移す
            info = GetPlayerGoalInfoFromMasterGoal(masterGoal);

            // nullの場合はプレイヤーゴールデータがない、次へ
            if (info == null)
                continue;

            //未達成の場合
            if (info.finish == 0)
            {
                // Open goals must pass the whole unlock chain: min and max level, expansion tier,
                // cleared area, league, all parents rewarded and the fail-link goal still open.
                // The limited-term window is not checked here; the evaluators and
                // ExclamationAppear check it later.
                int playerLv = CalcPlayerLv.CalcLv();
                // A maxLevel of 0 or less means no upper level limit.
                int maxLv = 0 < masterGoal.maxLevel ? masterGoal.maxLevel : int.MaxValue;

                if (masterGoal.level <= playerLv && playerLv <= maxLv && CheckExpandGoal(masterGoal) && masterGoal.releaseArea <= BattleInfo.CalClearAreaId() && CheckLeagueIdGoal(masterGoal, info) && CheckReleaseGoal(masterGoal.parentId) && CheckFailGoal(masterGoal))
                {
                    activeGoalList.Add(masterGoal);
                }
            }
            //取得条件を満たしている時
            else if (info.finish == 2)
            {
                // Cleared goals are kept without any checks so their rewards stay reachable.
                // Rewarded goals (finish 1) and any other value are left out.
                activeGoalList.Add(masterGoal);
            }
        }


        // Dumps the rebuilt list's ids, titles and priorities to goalActiveList.txt, then its
        // final count.
        FileLog.FileWrite("goalActiveList.txt", "アクティブなゴールとして判定");
        foreach (var mg in activeGoalList)
        {
            FileLog.FileWrite("goalActiveList.txt", string.Format("id:{0},Name:{1},priority:{2}", mg.id, mg.title, mg.priority));
        }
        FileLog.FileWrite("goalActiveList.txt", string.Format("activeGoalList Count:{0}", activeGoalList.Count));

    }

    //=====================================

    /// <summary>
    /// メインGUIのゴールボタンに！を付けるかどうか
    /// </summary>
    /// <returns></returns>
    public static bool ExclamationAppear()
    {
        // True means a goal the player has not yet seen is available. Every goal in the list must
        // pass the same level, expansion, area, max-level and league checks as the evaluators
        // before it can count.
        bool bFlag = false;  // false:！を付けない true:！を付ける

        foreach (var activeGoal in activeGoalList)
        {
            int playerLv = 0;
            playerLv = CalcPlayerLv.CalcLv();

            //プレイヤーLVより開放したゴールLVの方が大きかったら、スキップ
            if (activeGoal.level > playerLv)
                continue;

            // 拡張レベル依存項目
            if (!CheckExpandGoal(activeGoal))
                continue;

            // フィールドが依存項目の処理
            if (activeGoal.releaseArea > BattleInfo.CalClearAreaId())
                continue;

            // pgにDict型の内容を移す
            var pginfo = GetPlayerGoalInfoFromMasterGoal(activeGoal);

            // 最大レベル制限チェック
            if (!CheckMaxLevelGoal(activeGoal, pginfo, playerLv))
                continue;

            // リーグ未達成依存項目の処理
            if (!CheckLeagueIdGoal(activeGoal, pginfo))
                continue;

            // showが0（未表示）で、releaseGoal、failGoalの条件を満たす
            if (pginfo.show == 0 && CheckReleaseGoal(activeGoal.parentId) &&  CheckFailGoal(activeGoal))
            {
                if (CheckLimitedGoal(activeGoal))
                    if (!LimitedTimeAppear(activeGoal))
                        continue;

                // The first time a goal qualifies for display, its viewTime is stamped with the
                // current time. This starts the countdown that EventLimitedTimeAppear and
                // GetEventGoalRemainingTime measure, so calling this method has that side effect.
                if (pginfo.viewTime.ToBinary() == 0 )
                    pginfo.viewTime = DinoDateTime.GetDinosaurPstTime();

                if (CheckEventLimitedGoal(activeGoal))
                    if (!EventLimitedTimeAppear(activeGoal))
                        continue;

                // A goal rewarded since the list was built gets show set to 1, so it is never
                // considered again. Any other qualifying unseen goal turns the badge on.
                if (pginfo.finish == 1)
                    pginfo.show = 1;
                //ゴールクリアの条件が達成されていなかったら！を表示
                else
                    bFlag = true;
            }
        }

        // Players below level 2 never get the badge from this class's goals, though the egg and
        // breeding checks below can still raise it.
        if (CalcPlayerLv.CalcLv() < 2)
            bFlag = false;

        // Pending rewards cancel the unseen-goal badge computed above.
        if (rewardNumber>0)
        {
            bFlag = false;
        }

        // The egg goal check runs only when nothing above set the flag.
        if (!bFlag)
        {
            //月間ゴールの！判定
            bFlag = EggGoalManager.CheckNewGool();
        }

        // The breeding speed-up goal check runs last, and again only when the flag is still false.
        if (!bFlag)
        {
            //育成期間ゴールの判定
            bFlag = BreedingSpeedUpGoalManager.CheckNewGoal();
        }
        return bFlag;
    }

    /// <summary>
    /// termCheckTimeを更新する
    /// </summary>
    public static void ResetTermCheckTime()
    {
        // Starts from a ceiling of now plus 365 days, which UpdateTermCheckTime lowers for each
        // limited-term goal that begins sooner.
        DateTime nowTime =  DinoDateTime.GetDinosaurPstTime();
        termCheckTime = nowTime.AddDays(365);
        for (int i = 0; i < DApiReceiverData.masterGoals.Length; i++)
        {
            MasterGoal[] items = DApiReceiverData.masterGoals[i].items;

            if (items == null)
                continue;

            for (int j = 0; j < items.Length; j++)
            {
                // Every master goal is offered, whatever its unlock state or whether the player
                // has a record for it.
                UpdateTermCheckTime(items[j], nowTime);
            }
        }
        DebugPlayMode.Log("Set termCheckTime :" + termCheckTime.ToString());
    }

    /// <summary>
    /// Example: now is 12:00 and termCheckTime is a year away. A goal beginning at 12:10 is 600 s
    /// away, so termCheckTime becomes 12:10; a goal beginning at 12:05 then lowers it to 12:05.
    /// Begin dates less than one second ahead, or already past, are ignored.
    /// </summary>
    private static void UpdateTermCheckTime(MasterGoal mg, DateTime nowTime)
    {
        // 期間限定ゴールでゴールの出現時間が経っていない場合に一番近いゴールの出現時間を設定する
        if (CheckLimitedGoal(mg))
        {
            float secondsToBegin = (float)(mg.termGoalBeginDate - nowTime).TotalSeconds;
            if (secondsToBegin >= 1)
            {
                float secondsToCheck = (float)(termCheckTime - nowTime).TotalSeconds;
                // When termCheckTime is already in the past, secondsToCheck is not positive and no
                // goal can replace it.
                if (secondsToCheck > 0 && secondsToBegin < secondsToCheck)
                {
                    termCheckTime = mg.termGoalBeginDate;
                }
            }
        }
    }

    /// <summary>
    /// 期間限定ゴールの出現時間チェック
    /// </summary>
    /// <returns></returns>
    public static bool CheckTermCheckTimeGoal()
    {
        // Returns true once the current time has passed termCheckTime. Nothing in this class moves
        // termCheckTime forward except ResetTermCheckTime, so the result stays true until that
        // runs.
        bool bFlag = false;
        DateTime nowTime = DinoDateTime.GetDinosaurPstTime();
        // 現在時刻とtermCheckTimeの差分
        float d = (float)(termCheckTime - nowTime).TotalSeconds;
        if (d < 0)
        {
            bFlag = true;
        }
        return bFlag;
    }

    /// <summary>
    /// rewardNumberを更新する
    /// </summary>
    public static void SetRewardNumber()
    {
        // Replaces the running total that the evaluators increment with a full recount.
        rewardNumber = ObtainedRewardNumber();
    }

    /// <summary>
    /// 達成済みで未報告のゴールのNumを返す
    /// </summary>
    /// <returns></returns>
    private static int ObtainedRewardNumber()
    {
        // A goal counts as claimable when it passes the display checks, its parents are all
        // rewarded, and either finish is 2 or it is a REWARD_GET goal not yet rewarded. Example:
        // two cleared goals, one open REWARD_GET goal, one egg reward and no breeding reward give
        // 4.
        int rewardNum = 0;

        foreach (var activeGoal in activeGoalList)
        {
            int playerLv = CalcPlayerLv.CalcLv();

            //プレイヤーLVより開放したゴールLVの方が大きかったら、スキップ
            if (activeGoal.level > playerLv)
                continue;

            // 拡張レベル依存項目
            if (!CheckExpandGoal(activeGoal))
                continue;

            // フィールドが依存項目の処理
            if (activeGoal.releaseArea > BattleInfo.CalClearAreaId())
                continue;

            var pginfo = GetPlayerGoalInfoFromMasterGoal(activeGoal);

            if (pginfo == null)
                continue;

            if (!CheckMaxLevelGoal(activeGoal, pginfo, playerLv))
                continue;

            // リーグ未達成依存項目の処理
            if (!CheckLeagueIdGoal(activeGoal, pginfo))
                continue;

            // A REWARD_GET goal with finish 0 already counts as claimable; only finish 1 excludes
            // it.
            if (pginfo.finish == 2 || (activeGoal.type == (int)GOAL_TYPE.REWARD_GET && pginfo.finish != 1))
            {
                if (CheckReleaseGoal(activeGoal.parentId))
                {
                    rewardNum += 1;
                }
            }
        }

        //月間ゴールの更新
        rewardNum += EggGoalManager.ObtainedRewardNumber();

        //育成スピードアップ期間ゴールの更新
        rewardNum += BreedingSpeedUpGoalManager.ObtainedRewardNumber();

        return rewardNum;
    }

    /* ************************求めたいのはID******************************
     * ゴールの解除の仕組み↓
     *     配列の中に親ゴールのIDが入っている 
     *      
     *          ------------------ステップ１--------------
     *     引数の配列に入っているIDを持つマスターゴールを探す
     *          ------------------ステップ２--------------
     *     そのマスターゴールがさらに親IDを持っていれば、再帰的にチェックする
     *        -------------------ステップ３-------------
     *     そのマスターゴールのfinishをチェックする
     *     
     *     finishがどれか一つでも1以外だったらfalseを返す
     *********************************************/
    /// <summary>
    /// relaseGoalを持っているか確認するメソッド
    /// </summary>
    /// <param name="parentId"></param>
    /// <returns></returns>
    static int checkReleaseGoalSearchCnt = 0;   //探索回数が最大を超えたらエラーを吐くために使用する
    /// <summary>
    /// Returns true only when every listed parent id that exists in the master data, with a player
    /// record, has finish 1; the same holds recursively for their own parents. A parent that is
    /// only cleared (2) blocks. Ids missing from the master data, or without a player record, are
    /// skipped, so they never block.
    /// </summary>
    public static bool CheckReleaseGoal(int[] parentId)
    {
        //親IDがない場合は、常に消化されているとみなしtrue
        if (parentId == null || parentId.Length == 0)
        {
            // Every return resets the shared counter, so it only measures how deep the current
            // chain of nested calls is.
            checkReleaseGoalSearchCnt = 0;
            return true;
        }

        //チェックの回数がMAXを超えたときはエラーを吐く
        if (CheckReleaseGoalMaxDepth < checkReleaseGoalSearchCnt)
        {
            // The call that enters with a count above CheckReleaseGoalMaxDepth, the 22nd nested
            // level, gives up and returns false. This also stops a cycle of parent links from
            // recursing forever.
            string parentIdStr = string.Empty;

            for (int i = 0; i < parentId.Length; i++)
                parentIdStr += string.Format(" {0}", parentId[i]);

            Debug.LogError("CheckReleaseGoal SearchError " + parentIdStr);

            checkReleaseGoalSearchCnt = 0;
            return false;
        }

        // Counted before scanning, so each nested call adds one level.
        checkReleaseGoalSearchCnt += 1;

        // Every call scans all master data, so a deep parent chain costs one full scan per level.
        for (int i = 0; i < DApiReceiverData.masterGoals.Length; i++)
        {
            //マスターデータがない場合はスキップ
            if (DApiReceiverData.masterGoals[i] == null)
                continue;

            var jsonFormat = DApiReceiverData.masterGoals[i];

            //返り値がnullの場合はスキップ
            if (jsonFormat.items == null)
                continue;

            for (int j = 0; j < jsonFormat.items.Length; j++)
            {
                //マスターデータがない場合はスキップ
                if (jsonFormat.items[j] == null)
                    continue;

                //マスターから１個取り出す
                var masterGoal = jsonFormat.items[j];

                //もし、一致したら、その取り出したマスター項目が持っている親IDをチェック
                if (Array.IndexOf(parentId, masterGoal.id) != -1)
                {
                    // 親の親ID
                    if (masterGoal.parentId != null && masterGoal.parentId.Length != 0)
                    {
                        //取り出したマスター項目の親が消化されていない場合、false
                        if (!CheckReleaseGoal(masterGoal.parentId))
                        {
                            // When a nested check fails, that false is passed straight up the
                            // chain.
                            checkReleaseGoalSearchCnt = 0;
                            return false;
                        }
                    }

                    //取り出したマスター項目を使ってプレイヤー情報を取り出す
                    var pginfo = GetPlayerGoalInfoFromMasterGoal(masterGoal);

                    //プレイヤー情報にない場合はスキップ
                    if (pginfo == null)
                        continue;

                    //ここで消化しているかチェック
                    if (pginfo.finish != 1)
                    {
                        // The first parent not rewarded ends the search with false, without
                        // checking the rest.
                        checkReleaseGoalSearchCnt = 0;
                        return false;
                    }
                }
            }
        }

        // Reaching here means no listed parent blocked.
        checkReleaseGoalSearchCnt = 0;

        return true;
    }

    /// <summary>
    /// レベルアップして増えたゴールがないかチェックし、リストにして返してくれる
    /// ・同レベルの複数ゴールをリストで返してくれる
    /// </summary>
    /// <param name="level"></param>
    /// <returns>ゴールマスターのリスト</returns>
    public static List<MasterGoal> GetNewLevelGoal(int level)
    {
        // Selects goals whose level equals the given level exactly, not goals at or below it.
        // Unlike GetNewReleaseGoal, it does not check expansion, area, max level, league or the
        // goal's finish status.
        var newGoalList = new List<MasterGoal>();

        for (int i = 0; i < DApiReceiverData.masterGoals.Length; i++)
        {
            //マスターデータがない場合はスキップ
            if (DApiReceiverData.masterGoals[i] == null)
                continue;

            var jsonFormat = DApiReceiverData.masterGoals[i];

            //返り値がnullの場合はスキップ
            if (jsonFormat.items == null)
                continue;

            for (int j = 0; j < jsonFormat.items.Length; j++)
            {
                //マスターデータがない場合はスキップ
                if (jsonFormat.items[j] == null)
                    continue;

                //マスターから１個取り出す
                var masterGoal = jsonFormat.items[j];

                // レベルが一致しない時はスキップ
                if (masterGoal.level != level)
                    continue;

                // Parents must all be rewarded and the fail-link goal open before the time windows
                // are checked.
                if (CheckReleaseGoal(masterGoal.parentId) && CheckFailGoal(masterGoal))
                {
                    // 期間限定ゴールでゴールの出現時間が経っていない場合にスキップ
                    if (CheckLimitedGoal(masterGoal))
                        if (!LimitedTimeAppear(masterGoal))
                            continue;

                    if (CheckEventLimitedGoal(masterGoal))
                        if(!EventLimitedTimeAppear(masterGoal))
                            continue;

                    var pginfo = GetPlayerGoalInfoFromMasterGoal(masterGoal);
                    if (pginfo == null)
                        continue;
                    // Stamps viewTime with the current time for every goal returned, which
                    // restarts the timer of event-limited goals.
                    pginfo.viewTime = DinoDateTime.GetDinosaurPstTime();
                    newGoalList.Add(masterGoal);
                }
            }
        }

        return newGoalList;
    }

    /// <summary>
    /// ゴールをクリアして、新しく開放したゴールを見付ける
    /// </summary>
    /// <param name="finishId"></param>
    /// <returns>ゴールマスターのリスト</returns>
    public static List<MasterGoal> GetNewReleaseGoal(int finishId)
    {
        // Finds goals that list finishId among their parents. Each must also pass the level,
        // expansion, area, max-level and league checks, and CheckReleaseGoal still requires every
        // other parent to be rewarded.
        var newGoalList = new List<MasterGoal>();

        for (int i = 0; i < DApiReceiverData.masterGoals.Length; i++)
        {
            //マスターデータがない場合はスキップ
            if (DApiReceiverData.masterGoals[i] == null)
                continue;

            var jsonFormat = DApiReceiverData.masterGoals[i];

            //返り値がnullの場合はスキップ
            if (jsonFormat.items == null)
                continue;

            for (int j = 0; j < jsonFormat.items.Length; j++)
            {
                //マスターデータがない場合はスキップ
                if (jsonFormat.items[j] == null)
                    continue;

                //マスターから１個取り出す
                var masterGoal = jsonFormat.items[j];

                //親IDにクリアしたIDが見付かったら、そのマスターデータをリストに入れる
                if (masterGoal.parentId != null)
                {
                    // Array.IndexOf returns -1 when finishId is not among this goal's parents.
                    if (Array.IndexOf(masterGoal.parentId, finishId) != -1)
                    {
                        int playerLv = CalcPlayerLv.CalcLv();

                        //プレイヤーLVより開放したゴールLVの方が大きかったら、スキップ
                        if (masterGoal.level > playerLv)
                            continue;

                        // 拡張レベル依存項目
                        if (!CheckExpandGoal(masterGoal))
                            continue;

                        // フィールドが依存項目の処理
                        if (masterGoal.releaseArea > BattleInfo.CalClearAreaId())
                            continue;

                        var pginfo = GetPlayerGoalInfoFromMasterGoal(masterGoal);

                        if (pginfo == null)
                            continue;

                        if (!CheckMaxLevelGoal(masterGoal, pginfo, playerLv))
                            continue;

                        // リーグ未達成依存項目の処理
                        if (!CheckLeagueIdGoal(masterGoal, pginfo))
                            continue;

                        // 親消化チェック
                        if (CheckReleaseGoal(masterGoal.parentId) && CheckFailGoal(masterGoal))
                        {
                            // 期間限定ゴールでゴールの出現時間が経っていない場合にスキップ
                            if (CheckLimitedGoal(masterGoal))
                                if (!LimitedTimeAppear(masterGoal))
                                    continue;

                            if (CheckEventLimitedGoal(masterGoal))
                                if (!EventLimitedTimeAppear(masterGoal))
                                    continue;

                            if (pginfo == null)
                                continue;

                            // As in GetNewLevelGoal, each returned goal has its viewTime set to
                            // now, which starts its event timer.
                            pginfo.viewTime = DinoDateTime.GetDinosaurPstTime();
                            newGoalList.Add(masterGoal);
                        }
                    }
                }
            }
        }

        return newGoalList;

    }
    
    /// <summary>
    /// ゴールをクリアして、該当するゴールを見付ける
    /// </summary>
    /// <param name="finishId"></param>
    /// <returns>ゴールマスターのリスト</returns>
    public static List<MasterGoal> FailReleaseGoalList(int finishId)
    {
        // Collects goals whose limitGoalFileId points at finishId, the goals that CheckFailGoal
        // links to another goal. The goal's own fail-link state is not checked again here.
        var newGoalList = new List<MasterGoal>();

        for (int i = 0; i < DApiReceiverData.masterGoals.Length; i++)
        {
            //マスターデータがない場合はスキップ
            if (DApiReceiverData.masterGoals[i] == null)
                continue;

            var jsonFormat = DApiReceiverData.masterGoals[i];

            //返り値がnullの場合はスキップ
            if (jsonFormat.items == null)
                continue;

            for (int j = 0; j < jsonFormat.items.Length; j++)
            {
                //マスターデータがない場合はスキップ
                if (jsonFormat.items[j] == null)
                    continue;

                //マスターから１個取り出す
                var masterGoal = jsonFormat.items[j];

                //失敗ゴールIDが一致したら、そのマスターデータをリストに入れる
                if (masterGoal.limitGoalFileId == finishId)
                {
                    int playerLv = CalcPlayerLv.CalcLv();

                    //プレイヤーLVより開放したゴールLVの方が大きかったら、スキップ
                    if (masterGoal.level > playerLv)
                        continue;

                    // 拡張レベル依存項目
                    if (!CheckExpandGoal(masterGoal))
                        continue;

                    // フィールドが依存項目の処理
                    if (masterGoal.releaseArea > BattleInfo.CalClearAreaId())
                        continue;

                    // The record looked up here feeds the max-level and league checks below.
                    var pginfo = GetPlayerGoalInfoFromMasterGoal(masterGoal);
                        
                    if (!CheckMaxLevelGoal(masterGoal, pginfo, playerLv))
                        continue;

                    // リーグ未達成依存項目の処理
                    if (!CheckLeagueIdGoal(masterGoal, pginfo))
                        continue;

                    // 親消化チェック
                    if (CheckReleaseGoal(masterGoal.parentId))
                    {
                        // 期間限定ゴールでゴールの出現時間が経っていない場合にスキップ
                        if (CheckLimitedGoal(masterGoal))
                            if (!LimitedTimeAppear(masterGoal))
                                continue;

                        if (CheckEventLimitedGoal(masterGoal))
                            if (!EventLimitedTimeAppear(masterGoal))
                                continue;

                        if (pginfo == null)
                            continue;

                        // Each returned goal has its viewTime stamped with the current time.
                        pginfo.viewTime = DinoDateTime.GetDinosaurPstTime();
                        newGoalList.Add(masterGoal);
                    }
                }
            }
        }

        return newGoalList;

    }

    /// <summary>
    /// 期間限定ゴールであるかをチェック
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool CheckLimitedGoal(MasterGoal mg)
    {
        // A goal is limited-term only when it exists, both its begin and end dates are set (their
        // ToBinary is not zero) and the two dates differ.
        if (mg == null || mg.termGoalBeginDate.ToBinary() == 0L || mg.termGoalEndDate.ToBinary() == 0L || mg.termGoalEndDate == mg.termGoalBeginDate)
            return false;

        return true;
    }

    /// <summary>
    /// 期間限定ゴールの出現時間チェック
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool LimitedTimeAppear(MasterGoal mg)
    {
        if (CheckLimitedGoal(mg))
            return (mg.termGoalBeginDate < DinoDateTime.GetDinosaurPstTime() && DinoDateTime.GetDinosaurPstTime() < mg.termGoalEndDate);

        return false;

    }

    /// <summary>
    /// 制限時間付きゴールであるかをチェック
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool CheckEventLimitedGoal(MasterGoal mg)
    {
        // Only a limitGoal of exactly 1 marks an event-limited goal. Any other value, including 0,
        // does not.
        return mg.limitGoal == 1;
    }

    /// <summary>
    /// 制限時間付きゴールチェック
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool EventLimitedTimeAppear(MasterGoal mg)
    {
        if (CheckEventLimitedGoal(mg))
        {
            PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);
            // Seconds elapsed since the goal was first shown. Example: with limitGoalTime 3600 it
            // returns true 1800 s after viewTime and false at 3600 s. A viewTime never stamped
            // gives a huge elapsed time, so the result is false.
            float viewTime = (float)(DinoDateTime.GetDinosaurPstTime() - pginfo.viewTime).TotalSeconds;
            return (mg.limitGoalTime > viewTime);

        }

        return false;
    }

    /// <summary>
    /// 失敗したゴールがある場合に、対象ゴールがspawnしないようにに無効化する
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool CheckFailGoal(MasterGoal mg)
    {
        // A limitGoalFileId of 0 means the goal depends on no other goal.
        if (mg.limitGoalFileId == 0)
            return true;

        // Finds the goal this one is linked to through limitGoalFileId.
        MasterGoal check = GetMasterGoalFromId(mg.limitGoalFileId);

        // pgにDict型の内容を移す
        PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(check);

        // Example: goal A links to goal B, which is event-limited with limitGoalTime 600 and was
        // viewed 100 s ago. With 500 s left, A stays hidden. Once B's time has run out, A appears
        // only if B was never finished.
        if (CheckEventLimitedGoal(check))
        {
            if (GetEventGoalRemainingTime(check).TotalSeconds > 0)
            {
                return false;
            }
            else
            {
                return (pginfo.finish == 0);
            }
        }

        // For a linked goal that is not event-limited, this goal stays available only while the
        // linked goal is still open.
        return (pginfo.finish == 0);

    }


    /// <summary>
    /// 最大レベル制限チェック
    /// </summary>
    /// <param name="playerLv"></param>
    /// <returns></returns>
    public static bool CheckMaxLevelGoal(MasterGoal mg, PlayerGoalInfo pg, int playerLv)
    {
        // Example: with maxLevel 10 and player level 12, an open goal fails and a cleared goal
        // (finish 2) passes, so its reward can still be claimed. A maxLevel of 0 or less never
        // limits.
        int maxLv = 0 < mg.maxLevel ? mg.maxLevel : int.MaxValue;

        // プレイヤーレベルで制限を受けない、 達成済みでプレイヤーレベルで制限を受ける場合はOK
        if (playerLv <= maxLv || (playerLv > maxLv && pg.finish == 2))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 拡張レベルチェック
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool CheckExpandGoal(MasterGoal mg)
    {
        // Compares the goal's expand tier with the player's expansionInfo no and status.
        var expInfo = DApiReceiverData.playerData.expansionInfo;

        // 設定に関わらず表示
        if (mg.expand == -1)
        {
            return true;
        }
        // 1フィールド
        else if (mg.expand == 0)
        {
            // Tier k (0 to 2) shows when expansion no is k with status 2, or no is k+1 with any
            // other status; tier 0 also shows at no 0. Example: no 1 with status 1 shows tier 0,
            // and no 1 with status 2 shows tier 1 but no longer tier 0.
            if (expInfo.no == 0 || (expInfo.no == 1 && expInfo.status != 2))
                return true;
            else
                return false;
        }
        // 2フィールド
        else if (mg.expand == 1)
        {
            if ((expInfo.no == 1 && expInfo.status == 2) || (expInfo.no == 2 && expInfo.status != 2))
                return true;
            else
                return false;
        }
        // 3フィールド
        else if (mg.expand == 2)
        {
            if ((expInfo.no == 2 && expInfo.status == 2) || (expInfo.no == 3 && expInfo.status != 2))
                return true;
            else
                return false;
        }
        // 4フィールド
        else if (mg.expand == 3)
        {
            // Tier 3 shows only when no is 3 with status 2.
            if (expInfo.no == 3 && expInfo.status == 2)
                return true;
            else
                return false;
        }

        // Any tier value other than -1 to 3 is not restricted.
        return true;

    }

    /// <summary>
    /// リーグ未到達ゴールチェック
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static bool CheckLeagueIdGoal(MasterGoal mg, PlayerGoalInfo pg)
    {
        // リーグ指定がない場合はスキップ
        if (mg.leagueId == 0)
        {
            // A leagueId of 0 means the goal has no league restriction.
            return true;
        }

        // When league info is missing, the class defaults to 0, so a league-bound goal then passes
        // only if it is already cleared.
        int leagueClassId = 0;
        if (DApiReceiverData.leagueInfo != null && DApiReceiverData.leagueInfo.infoBase != null)
        {
            leagueClassId = DApiReceiverData.leagueInfo.infoBase.leagueClassId;
        }

        // リーグが一致している場合、達成済みの場合
        if (mg.leagueId == leagueClassId || pg.finish == 2)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// 期間限定ゴールの残り時間
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static TimeSpan GetGoalRemainingTime(MasterGoal mg)
    {
        // Returns zero for goals that are not limited-term. The value turns negative once the end
        // date has passed.
        if (!CheckLimitedGoal(mg))
            return TimeSpan.Zero;

        return (mg.termGoalEndDate - DinoDateTime.GetDinosaurPstTime());
    }

    /// <summary>
    /// イベント限定ゴールの残り時間
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static TimeSpan GetEventGoalRemainingTime(MasterGoal mg)
    {
        if (!CheckEventLimitedGoal(mg))
            return TimeSpan.Zero;

        PlayerGoalInfo pginfo = GetPlayerGoalInfoFromMasterGoal(mg);

        // The int cast truncates the elapsed seconds toward zero, so 250.7 s counts as 250.
        int time = (int)(DinoDateTime.GetDinosaurPstTime() - pginfo.viewTime).TotalSeconds;

        // Example: with limitGoalTime 600 and 250 s elapsed, the result is 350 s. It goes negative
        // after expiry, which CheckFailGoal reads as no time left.
        TimeSpan s = new TimeSpan(0, 0, (mg.limitGoalTime - time));

        return s;
    }

    /// <summary>
    /// プレイヤーデータから情報を取得
    /// </summary>
    /// <param name="mg"></param>
    /// <returns></returns>
    public static PlayerGoalInfo GetPlayerGoalInfoFromMasterGoal(MasterGoal mg)
    {
        // Looks up the player's record for the goal in playerGoals at index mg.type, keyed by
        // mg.id.Parse(). It returns null when that type slot, its dictionary or the key is
        // missing, so callers that tolerate null treat the goal as not yet created.
        PlayerGoalInfo info = null;
        
        MasterGoal[] arTmp = DApiReceiverData.masterGoals[mg.type].items;

        if (DApiReceiverData.playerGoals[mg.type] == null)
            return null;

        if (DApiReceiverData.playerGoals[mg.type].items == null)
            return null;

        // The same key expression is used for the presence test and the read, so both refer to one
        // entry.
        if (DApiReceiverData.playerGoals[mg.type].items.ContainsKey(mg.id.Parse()))
            info = DApiReceiverData.playerGoals[mg.type].items[mg.id.Parse()];

        return info;
    }


    public static void DumpPlayerGoalInfo()
    {
    }

    /// <summary>
    /// マスターゴールのIDからマスターゴールを探す
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static MasterGoal GetMasterGoalFromId(int id)
    {
        // Linear search across all type slots that returns the first goal with a matching id, or
        // null when none matches.
        MasterGoalJsonFormat[] list = DApiReceiverData.masterGoals;

        for (int i = 0; i < list.Length; i++)
        {
            MasterGoal[] arTmp = list[i].items;

            if (arTmp != null)
            {
                foreach (MasterGoal item in arTmp)
                {

                    if (item.id == id)
                        return item;

                }

            }
        }
        return null;
    }

    /// <summary>
    /// 達成数表示判定
    /// </summary>
    /// <param name="type"></param>
    /// <returns>mg.typeを入れてもらってtrueなら 達成数と載せる必要ない項目をfalse</returns>
    public static bool CountIsAchievedNumber(int type)
    {
        // Types listed below are reached by hitting an exact value, a level or a threshold, or
        // have no count at all, so no achieved-count figure is shown for them.
        switch (type)
        {
            case (int)GOAL_TYPE.COLLECT_JUST_COIN_FROM_HABITAT://Jc採取
            case (int)GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT://貯金箱ジャストピコーン
            case (int)GOAL_TYPE.STORAGE_LEVEL://上限lv
            case (int)GOAL_TYPE.REWARD_GET://Reward確認
            case (int)GOAL_TYPE.ANNOUNCE_ONLY://何も変化のないモノ
            case (int)GOAL_TYPE.LESS_THAN_OR_EQUAL://特定属性未満
                //上記項目は達成数を表示しないので除外する
                return false;
            default:
                //それ以外は表示が必要
                return true;
        }
    }

    /// <summary>
    /// 各発火タイプから、飛ばすリンク先を判断する
    /// </summary>
    /// <returns></returns>
    public static GO_LINK GetGoLink(int type)
    {
        // Maps a goal type to the screen its link jumps to. Types listed in no case get NONE.
        switch (type)
        {
            case (int)GOAL_TYPE.NUM_BUY_EGG_ATTRIBUTE://属性付き卵N個購入
                return GO_LINK.SHOP_EGG_ATTRIBUTE;
            case (int)GOAL_TYPE.NUM_BUY_EGG_INDIVIDUAL://卵N個購入
                return GO_LINK.SHOP_EGG;
            case (int)GOAL_TYPE.NUM_BUILD_HABITAT://属性付き住処N個建設
            case (int)GOAL_TYPE.NUM_BUILD_A_SPECIFIC_HABITAT://特定住処N個建設
                return GO_LINK.SHOP_HABITAT;
            case (int)GOAL_TYPE.NUM_BUILD_FOOD_HOUSE://飼育小屋N個建設
            case (int)GOAL_TYPE.NUM_BUILD_EVOLUTION_TEMPLE://進化装置をN個建てた
            case (int)GOAL_TYPE.NUM_SHRINE_ATTRIBUTE://属性恐竜を祠に入れた
            case (int)GOAL_TYPE.NUM_SHRINE_INDIVIDUAL://恐竜を祠に入れた
                return GO_LINK.SHOP_BUILDING;
            case (int)GOAL_TYPE.NUM_EXPAND:
            // The mansion and generating-point buildings link to the expansion shop tab rather
            // than the building tab.
            case (int)GOAL_TYPE.NUM_BUILD_MELRANOR_MANSION://アランの屋敷をN個建てた
            case (int)GOAL_TYPE.NUM_BUILD_SEINE_GENERATING://シーネ発生ポイントをN個建てた
                return GO_LINK.SHOP_EXPAND;
            case (int)GOAL_TYPE.NUM_BUY_DECORATION://飾りN個購入
                return GO_LINK.SHOP_DECOR;
            case (int)GOAL_TYPE.NUM_BUY_JEWEL_MINE://燃料購入
            case (int)GOAL_TYPE.NUM_BUY_VALUE://価値購入
            case (int)GOAL_TYPE.NUM_USE_VALUE://価値使用
            case (int)GOAL_TYPE.NUM_BUY_SHOP_ITEM_ID://特定のアイテム購入する
                return GO_LINK.SHOP_VALUES;
            case (int)GOAL_TYPE.SEND_A_GIFT_FOR_FRIEND://フレンドにプレゼント
                return GO_LINK.SOCIAL;
            case (int)GOAL_TYPE.AREA_CLEAR://フィールドクリア
            case (int)GOAL_TYPE.NUM_BATTLE://バトルN回挑戦
            case (int)GOAL_TYPE.NUM_BATTLE_BOSS://ボスバトルN回挑戦
                return GO_LINK.ADVENTURE;
            case (int)GOAL_TYPE.NUM_EVOLUTION_DINOSAUR_ATTRIBUTE://～属性の恐竜をN匹進化させる
            case (int)GOAL_TYPE.NUM_EVOLUTION_DINOSAUR_INDIVIDUAL://特定個体名恐竜N匹進化させる
            case (int)GOAL_TYPE.NUM_EVOLUTION_REWARD_AWESOME:
            case (int)GOAL_TYPE.NUM_HATCH_EVOLUTION_DINOSAUR_ATTRIBUTE:
            case (int)GOAL_TYPE.NUM_HATCH_EVOLUTION_DINOSAUR_INDIVIDUAL:
                return GO_LINK.EVOLUTION;
            case (int)GOAL_TYPE.COLLECT_REWARD://報酬収集
                return GO_LINK.COLLECTION_REWARD;
            case (int)GOAL_TYPE.NUM_BREED_ATTRIBUTE:
            case (int)GOAL_TYPE.NUM_BREED_INDIVIDUAL:
                return GO_LINK.BREEDING_CAVE;
            case (int)GOAL_TYPE.NUM_PLACE_DINOSAUR_ATTRIBUTE://～属性の恐竜N匹展示
            case (int)GOAL_TYPE.NUM_PLACE_A_SPECIFIC_DINOSAUR://特定恐竜展示
            {
                // Dinosaur-placement goals link to the breeding hint screen.
                return GO_LINK.BREEDING_HINT;
            }
            case (int)GOAL_TYPE.NUM_DESTROY_OBSTACLE:
                return GO_LINK.OBSTACLE;
            case (int)GOAL_TYPE.NUM_OVER_LV4_SPECIFIC_DINOSUAR:
                return GO_LINK.OVER_LV4_SPECIFIC_DINOSUAR;
            case (int)GOAL_TYPE.NUM_BUY_HINT:
                //ヒント購入
                return GO_LINK.EVOLVING_HINT;
            case (int)GOAL_TYPE.NUM_LEAGUE_BATTLE:
            case (int)GOAL_TYPE.NUM_LEAGUE_BATTLE_WIN:
            case (int)GOAL_TYPE.NUM_LEAGUE_BATTLE_POINT:
            // Guild score goals share the league link. Only joining a guild links to the guild
            // screen.
            case (int)GOAL_TYPE.NUM_GUILD_SCORE:
                return GO_LINK.LEAGUE;
            case (int)GOAL_TYPE.NUM_GUILD_JOIN:
                return GO_LINK.GUILD;
            case (int)GOAL_TYPE.NUM_ATTRIBUTE_FOOD_PLANT:
                return GO_LINK.SEINE_GENERATING;
			//リンク先なし
			case (int)GOAL_TYPE.NUM_CHANGE_NAME:
			case (int)GOAL_TYPE.NUM_SELL_DINOSAUR_ATTRIBUTE:
			case (int)GOAL_TYPE.NUM_SELL_DINOSAUR_INDIVIDUAL:
			case (int)GOAL_TYPE.NUM_MAKE_FOOD:
			case (int)GOAL_TYPE.NUM_STOCK:
			case (int)GOAL_TYPE.NUM_COLLECT:
			case (int)GOAL_TYPE.LESS_THAN_OR_EQUAL:
			case (int)GOAL_TYPE.FILL_A_HABITAT_WITH_SAME_DINOSAURS_INDIVIDUAL:
			case (int)GOAL_TYPE.FILL_A_HABITAT_WITH_SAME_DINOSAURS_HABITAT:
			case (int)GOAL_TYPE.HATCH_TWO_DINOSAURS_ATTRIBUTE:
			case (int)GOAL_TYPE.HATCH_TWO_DINOSAURS_INDIVIDUAL:
			case (int)GOAL_TYPE.COLLECT_DIFFERENT_DINOSAUR_A_HABITAT:
			case (int)GOAL_TYPE.RECEIVE_A_GIFT_FROM_FRIEND:
			case (int)GOAL_TYPE.NUM_FEED_DINOSAUR_ATTRIBUTE:
			case (int)GOAL_TYPE.COLLECT_JUST_COIN_FROM_HABITAT :
			case (int)GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT:
			case (int)GOAL_TYPE.NUM_COLLECT_FULL_COIN_FROM_HABITAT:
			case (int)GOAL_TYPE.NUM_SPEEDUP:
			case (int)GOAL_TYPE.NUM_TOTAL_PLAYTIME:
			case (int)GOAL_TYPE.NUM_LAUNCH:
			case (int)GOAL_TYPE.NUM_LV10_DINOSUAR:
			case (int)GOAL_TYPE.NUM_LV20_DINOSUAR:
			case (int)GOAL_TYPE.NUM_LV30_DINOSUAR:
			case (int)GOAL_TYPE.NUM_LV40_DINOSUAR:
			case (int)GOAL_TYPE.NUM_HABITAT_COLLECT:
			case (int)GOAL_TYPE.NUM_COINPOT_COLLECT:
			case (int)GOAL_TYPE.NUM_BUILD_COINPOT:
			case (int)GOAL_TYPE.NUM_JACKPOT:
			case (int)GOAL_TYPE.STORAGE_LEVEL:
			case (int)GOAL_TYPE.NEST_UPGRADE:
			case (int)GOAL_TYPE.LV_UP:
			case (int)GOAL_TYPE.ANNOUNCE_ONLY :
			case (int)GOAL_TYPE.REWARD_GET:
			case (int)GOAL_TYPE.NUM_ATTRIBUTE_FOOD_AGING:
			case (int)GOAL_TYPE.NUM_ATTRIBUTE_FOOD_FEED:
				// The explicit NONE list returns the same value as the default case.
				return GO_LINK.NONE;
            default:
                return GO_LINK.NONE;
        }
    }

}
