/*
 * Records analytics snapshots of player actions. Each Add method builds a typed record and fills a
 * shared context block read from DApiReceiverData.playerData at call time: player level, cleared
 * area, OS, app version, and jewel, coin and food balances. It then adds a PST timestamp and its
 * own action fields, and appends the record to a matching static list on EffectMeasureData.
 * AddTotalValueData instead adds to running totals, and AddBillingData hands its record to
 * BillingManager rather than storing it. Some recorders also forward the record or an event to
 * SdkEvent, Tapjoy or AppsFlyer after storing it. The class keeps no state of its own, and every
 * recorder dereferences playerData, so player data must be loaded before any call.
 */
using DinosaurLib;

/// <summary>
/// エフェクト効果計測管理クラス
/// </summary>
public class EffectMeasureManager
{
    /// <summary>
    /// 恐竜行動タイプ
    /// </summary>
    public enum DINOSAUR_ACTION
    {
        APPEAR,                             // 出現
        BUY,                                // 購入
        SELL,                               // 売却
    }

    /// <summary>
    /// Stored as its int value in AddJewelAddData, so member order decides the recorded number:
    /// None is 0, BillingStarterPack 1, BillingLimitedDiscount 2, and so on; inserting or
    /// reordering members changes the meaning of every later record.
    /// </summary>
    public enum JewelAddKind
    {
        None,
        BillingStarterPack,
        BillingLimitedDiscount,
        BillingItem,
        GiftMovieReward,
        CollectionReward,
        StaffGet,
        GuildTreasure,
        DailyBonus,
        ShopMovieReward,
        TapjoyVirtualCurrency,
        FriendInvite,
        GoalReward,
        LeagueReward,
    }

    /// <summary>
    /// コインジュエル増減計測データ記録
    /// </summary>
    /// <param name="valueKind">通貨種類</param>
    /// <param name="addValue">増減量</param>
    /// <param name="eraId">エリアID</param>
    public static void AddTotalValueData(EnumMasterDataParam valueKind,
                                         long addValue,
                                         int eraId = 0)
    {
        // エリアID指定無しの場合は、第1章とする
        if (eraId == 0)
        {
            eraId = 1;
        }

        // 最終的な取得量総計情報の取得
        switch (valueKind)
        {
            // The signed addValue is summed as-is with no bounds check, so adding +200 and then
            // -50 leaves a net 150 in the total.
            case EnumMasterDataParam.SELL_FLAG_ON:     // 通貨種類：コイン
                EffectMeasureData.memberShipStMeasureInTotal.coins += addValue;
                break;
            case EnumMasterDataParam.DINO_KIND_MEAT:      // 通貨種類：ジュエル
                EffectMeasureData.memberShipStMeasureInTotal.jewels += addValue;
                break;
            case EnumMasterDataParam.DINO_KIND_HERBIVOROUS:   // 通貨種類：食糧
                EffectMeasureData.memberShipStMeasureInTotal.foods += addValue;
                break;
            // Any other EnumMasterDataParam value is ignored silently, leaving all three totals
            // unchanged.
            default:
                break;
        }
    }

    /// <summary>
    /// 購入計測データ記録
    /// </summary>
    /// <param name="masterId">購入アイテムのマスターID</param>
    /// <param name="buyValue">購入量</param>
    public static void AddBillingData(int masterId,
                                      int buyValue)
    {
        // A fresh record is built on each call; unlike the other recorders it is never appended to
        // an EffectMeasureData list.
        EffectMeasureBilling effectMeasureBilling = new EffectMeasureBilling();
        // The context fields below are a snapshot of player state at the moment of the call, so
        // whether the balances already reflect this purchase depends on whether the caller invokes
        // this before or after applying it.
        effectMeasureBilling.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureBilling.nowClearArea = DApiReceiverData.playerData.clearAreaId;
        effectMeasureBilling.os = Util.osJudgment();
        effectMeasureBilling.appVersion = PlatformManager.GetAppVersion();
        effectMeasureBilling.jewels = DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureBilling.coins = DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureBilling.foods = DApiReceiverData.playerData.statusInfo.foods;
        // actDateTime comes from DinoDateTime.GetDinosaurPstTime, the same clock every recorder in
        // this class and the hatch goals use.
        effectMeasureBilling.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // itemMstId and values are the only purchase-specific fields; everything above is the
        // context block repeated in each recorder.
        effectMeasureBilling.itemMstId = masterId;
        effectMeasureBilling.values = buyValue;

        // The purchase goes only to BillingManager.SendBillingHistory, so it never shows up in the
        // local EffectMeasureData lists.
        BillingManager.SendBillingHistory(effectMeasureBilling);
    }

    /// <summary>
    /// コインジュエル消費計測データ記録
    /// </summary>
    /// <param name="category1">消費項目のカテゴリ1</param>
    /// <param name="category2">消費項目のカテゴリ2</param>
    /// <param name="valueKind">通貨種類</param>
    /// <param name="masterId">消費対象のマスターID</param>
    /// <param name="iValue">消費量</param>
    /// <param name="eraId">エリアID</param>
    public static void AddUsedValueData(EnumEffectMeasureCategory1 category1,
        EnumEffectMeasureCategory2 category2,
        EnumMasterDataParam valueKind,
        int masterId,
        int iValue,
        int eraId = 0)
    {
        // One new spend record per call; a zero or negative iValue is not filtered out, so every
        // call produces an entry.
        EffectMeasureCoinJewel effectMeasureCoinJewels = new EffectMeasureCoinJewel();

        // 汎用データ取得
        effectMeasureCoinJewels.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureCoinJewels.nowClearArea = DApiReceiverData.playerData.clearAreaId;
        effectMeasureCoinJewels.os = Util.osJudgment();
        effectMeasureCoinJewels.appVersion = PlatformManager.GetAppVersion();
        effectMeasureCoinJewels.jewels = DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureCoinJewels.coins = DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureCoinJewels.foods = DApiReceiverData.playerData.statusInfo.foods;
        effectMeasureCoinJewels.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // The masterId of what the currency was spent on is stored as buyMstId.
        effectMeasureCoinJewels.buyMstId = masterId;
        // Both categories and, below, the currency kind are stored as their enum int values, so
        // those enums' member order defines the stored codes.
        effectMeasureCoinJewels.category1 = (int)category1;
        effectMeasureCoinJewels.category2 = (int)category2;

        effectMeasureCoinJewels.currency = (int)valueKind;
        effectMeasureCoinJewels.expenditure = iValue;

        // 計測情報更新
        EffectMeasureData.effectMeasureCoinJewels.Add(effectMeasureCoinJewels);

        // The SDK call runs after the local append and receives the same record that was just
        // stored.
        SdkEvent.AddUsedValueDataTapjoyEdit(effectMeasureCoinJewels);
    }


    /// <summary>
    /// 恐竜情報記録
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    /// <param name="dinosaurLv">恐竜レベル</param>
    public static void AddDinosaurData(int characterId,
                                       int dinosaurLv = -1)
    {
        // The default of -1 stands for no level supplied; in that case nothing is recorded, so
        // callers must pass a real level to get an entry.
        if (dinosaurLv == -1)
        {
            return;
        }

        // Reached only with an explicit level; the record pairs the dinosaur's master id and level
        // with the context snapshot.
        EffectMeasureDinosaurSell effectMeasureDinosaurSell = new EffectMeasureDinosaurSell();

        // 汎用データ取得
        effectMeasureDinosaurSell.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureDinosaurSell.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        effectMeasureDinosaurSell.os = Util.osJudgment();
        effectMeasureDinosaurSell.appVersion = PlatformManager.GetAppVersion();
        effectMeasureDinosaurSell.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureDinosaurSell.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureDinosaurSell.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;


        effectMeasureDinosaurSell.masterId = characterId;
        effectMeasureDinosaurSell.level = dinosaurLv;
        effectMeasureDinosaurSell.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectMeasureDinosaurSells.Add(effectMeasureDinosaurSell);

        // The whole list is logged on every call, not just the new entry, so with n stored records
        // one call writes n log lines.
        foreach (EffectMeasureDinosaurSell log in EffectMeasureData.effectMeasureDinosaurSells)
        {
            DebugPlayMode.Log("MasterId = " + log.masterId + "," +
                              "level = " + log.level + ", " + "Time = " + log.actDateTime);
        }        
    }

    /// <summary>
    /// ゴール計測記録
    /// </summary>
    /// <param name="clearId">クリアID</param>
    /// <param name="limited">時間制限</param>
    public static void AddGoalData(int clearId,
        int limited)
    {
        // Goal records are only appended locally; no SDK event is sent for them.
        EffectMeasureGoal effectMeasureGoal = new EffectMeasureGoal();

        // 汎用データ取得
        effectMeasureGoal.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureGoal.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        effectMeasureGoal.os = Util.osJudgment();
        effectMeasureGoal.appVersion = PlatformManager.GetAppVersion();
        effectMeasureGoal.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureGoal.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureGoal.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;

        // clearId becomes the record's id, and limited is stored unchanged with no range check.
        effectMeasureGoal.id = clearId;
        effectMeasureGoal.limited = limited;
        effectMeasureGoal.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effctMeasureGoals.Add(effectMeasureGoal);
    }

    /// <summary>
    /// エッグ記録
    /// </summary>
    /// <param name="dinosaurId">恐竜ID</param>
    /// <param name="kind">恐竜状態区分</param>
    public static void AddEggData(int dinosaurId,
        EnumDataStatus kind)
    {
        // Egg events are both stored and forwarded, unlike the goal and breed records, which stay
        // local.
        EffectMeasureEgg effectMeasureEgg = new EffectMeasureEgg();

        // 汎用データ取得
        effectMeasureEgg.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureEgg.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        effectMeasureEgg.os = Util.osJudgment();
        effectMeasureEgg.appVersion = PlatformManager.GetAppVersion();
        effectMeasureEgg.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureEgg.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureEgg.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;

        effectMeasureEgg.masterId = dinosaurId;
        // kind is stored as the EnumDataStatus int value, while the unconverted enum is what
        // NestPushTapjoyEdit receives below.
        effectMeasureEgg.kind = (int)kind;
        effectMeasureEgg.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectMeasureEggs.Add(effectMeasureEgg);

        // The SDK notification is sent only after the local record has been appended.
        SdkEvent.NestPushTapjoyEdit(dinosaurId, kind);

    }

    /// <summary>
    /// 掛け合わせ結果記録
    /// </summary>
    /// <param name="baseAId">掛け合わせた恐竜Aのマスターデータから取得した恐竜ID</param>
    /// <param name="baseBId">掛け合わせた恐竜Bのマスターデータから取得した恐竜ID</param>
    /// <param name="resultId">掛け合わせ結果の恐竜IDのマスターデータから取得した恐竜ID</param>
    public static void AddBreedData(int baseAId,
                                    int baseBId,
                                    int resultId)
    {
        EffectMeasureLab effectMeasureLab = new EffectMeasureLab();

        // 汎用データ取得
        effectMeasureLab.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureLab.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        effectMeasureLab.os = Util.osJudgment();
        effectMeasureLab.appVersion = PlatformManager.GetAppVersion();
        effectMeasureLab.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureLab.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureLab.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;

        // The three ids are stored unchecked; equal parent ids, or a result equal to a parent, are
        // recorded like any other pairing.
        effectMeasureLab.baseADinosaurMasId = baseAId;
        effectMeasureLab.baseBDinosaurMasId = baseBId;
        effectMeasureLab.resultDinosaurMasId = resultId;
        effectMeasureLab.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectMeasureLabs.Add(effectMeasureLab);
    }

    /// <summary>
    /// 進化掛け合わせ結果記録
    /// </summary>
    /// <param name="baseAId">掛け合わせた恐竜Aのマスターデータから取得した恐竜ID</param>
    /// <param name="baseBId">掛け合わせた恐竜Bのマスターデータから取得した恐竜ID</param>
    /// <param name="resultId">掛け合わせ結果の恐竜IDのマスターデータから取得した恐竜ID</param>
    public static void AddEvolutionBreedData(int baseAId,
                                    int baseBId,
                                    int resultId)
    {
        // Builds the same EffectMeasureLab shape as AddBreedData; the only difference is the
        // target list, effectEvolutionLabs instead of effectMeasureLabs, which is what keeps
        // evolution pairings apart from ordinary ones.
        EffectMeasureLab effectMeasureLab = new EffectMeasureLab();

        // 汎用データ取得
        effectMeasureLab.nowLevel = CalcPlayerLv.CalcLv();
        effectMeasureLab.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        effectMeasureLab.os = Util.osJudgment();
        effectMeasureLab.appVersion = PlatformManager.GetAppVersion();
        effectMeasureLab.jewels = DApiReceiverData.playerData.statusInfo.jewels;
        effectMeasureLab.coins = DApiReceiverData.playerData.statusInfo.coins;
        effectMeasureLab.foods = DApiReceiverData.playerData.statusInfo.foods;

        effectMeasureLab.baseADinosaurMasId = baseAId;
        effectMeasureLab.baseBDinosaurMasId = baseBId;
        effectMeasureLab.resultDinosaurMasId = resultId;
        effectMeasureLab.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectEvolutionLabs.Add(effectMeasureLab);
    }


    /// <summary>
    /// Stores masId with the context snapshot and timestamp in a new EffectCollectionReward and
    /// appends it to effectCollectionRewards, with no SDK call.
    /// </summary>
    public static void AddCollectionRewardData(int masId)
    {
        EffectCollectionReward rewardData = new EffectCollectionReward();

        // 汎用データ取得
        rewardData.nowLevel = CalcPlayerLv.CalcLv();
        rewardData.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        rewardData.os = Util.osJudgment();
        rewardData.appVersion = PlatformManager.GetAppVersion();
        rewardData.jewels = DApiReceiverData.playerData.statusInfo.jewels;
        rewardData.coins = DApiReceiverData.playerData.statusInfo.coins;
        rewardData.foods = DApiReceiverData.playerData.statusInfo.foods;

        rewardData.masterId = masId;
        rewardData.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectCollectionRewards.Add(rewardData);
    }

    /// <summary>
    /// バトル情報記録
    /// </summary>
    /// <param name="battleInfo">バトル情報</param>
    public static void AddBattleInfo(EffectMeasureBattleInfo battleInfo)
    {
        // 汎用データ取得
        battleInfo.nowLevel = CalcPlayerLv.CalcLv();
        // Unlike the other recorders, the record comes from the caller and is filled in place.
        // actDateTime, areaId and clearStageNo are not set here, so the caller must supply them
        // before calling.
        battleInfo.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        battleInfo.os = Util.osJudgment();
        battleInfo.appVersion = PlatformManager.GetAppVersion();
        battleInfo.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        battleInfo.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        battleInfo.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;

        // 計測情報更新
        EffectMeasureData.effectMeasureBattleInfos.Add(battleInfo);

        // As in AddDinosaurData, the entire list is logged on each call.
        foreach (EffectMeasureBattleInfo log in EffectMeasureData.effectMeasureBattleInfos)
        {
            DebugPlayMode.Log("areaId = " + log.areaId + "," +
                              "clearStageNo = " + log.clearStageNo + ", " + "Time = " + log.actDateTime);
        }
    }

    /// <summary>
    /// 食事情報記録
    /// </summary>
    /// <param name="dragonId">食事を与えた恐竜ID</param>
    /// <param name="lv">恐竜レベル</param>
    /// <param name="foodConsumption">食糧消費量</param>
    public static void AddFoodInfo(int dragonId,
                                  int lv,
                                  int foodConsumption)
    {
        EffectMeasureFood foodInfo = new EffectMeasureFood();

        // 汎用データ取得
        foodInfo.nowLevel = CalcPlayerLv.CalcLv();
        foodInfo.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        foodInfo.os = Util.osJudgment();
        foodInfo.appVersion = PlatformManager.GetAppVersion();
        foodInfo.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        foodInfo.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        foodInfo.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;


        // dragonId and lv identify the fed dinosaur; foodConsumption is stored as given, with no
        // check against the food balance captured above.
        foodInfo.masterId = dragonId;
        foodInfo.level = lv;
        foodInfo.actDateTime = DinoDateTime.GetDinosaurPstTime();
        foodInfo.foodConsumption = foodConsumption;

        // 計測情報更新
        EffectMeasureData.effectMeasureFoods.Add(foodInfo);
    }

    /// <summary>
    /// Records a ticket event with its master id and an int kind alongside the context snapshot,
    /// then reports it to SdkEvent.Ticket.
    /// </summary>
    public static void AddTicketData(
        int masterId,
        int kind)
    {
        EffectMeasureTicket ticketInfo = new EffectMeasureTicket();

        // 汎用データ取得
        ticketInfo.nowLevel = CalcPlayerLv.CalcLv();
        ticketInfo.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        ticketInfo.os = Util.osJudgment();
        ticketInfo.appVersion = PlatformManager.GetAppVersion();
        ticketInfo.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        ticketInfo.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        ticketInfo.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;
        ticketInfo.masterId = masterId;
        ticketInfo.kind = kind;
        ticketInfo.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectMeasureTickets.Add(ticketInfo);

        // Only the master id reaches SdkEvent.Ticket; kind stays in the local record.
        SdkEvent.Ticket(ticketInfo.masterId);
    }

    /// <summary>
    /// Stores a daily bonus record with bonuseId, dayCount, attribute and count copied unchanged,
    /// then reports the day count to Tapjoy and AppsFlyer.
    /// </summary>
    public static void AddDailyBonuse(int bonuseId,
                                      int dayCount,
                                      int attribute,
                                      int count)
    {
        EffectMeasureDailyBonuse dailyBonuseInfo = new EffectMeasureDailyBonuse();

        // 汎用データ取得
        dailyBonuseInfo.nowLevel = CalcPlayerLv.CalcLv();
        dailyBonuseInfo.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        dailyBonuseInfo.os = Util.osJudgment();
        dailyBonuseInfo.appVersion = PlatformManager.GetAppVersion();
        dailyBonuseInfo.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        dailyBonuseInfo.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        dailyBonuseInfo.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;
        dailyBonuseInfo.bonuseId = bonuseId;
        dailyBonuseInfo.dayCount = dayCount;
        dailyBonuseInfo.actDateTime = DinoDateTime.GetDinosaurPstTime();
        dailyBonuseInfo.attribute = attribute;
        dailyBonuseInfo.count = count;

        // 計測情報更新
        EffectMeasureData.effectMeasureDailyBonuses.Add(dailyBonuseInfo);

        // The third Tapjoy argument is built by concatenation, so dayCount 3 sends DayCount3.
        TapjoyUnity.Tapjoy.TrackEvent("LOGIN", "Bonuse", "DayCount" + dayCount);
        // One login_bonus_days event is sent on every call, with dayCount as text, e.g. "7".
        AppsFlyerManager.TrackEvent("login_bonus_days", dayCount.ToString(), 1);
        // Milestone events fire only on exact matches, day 3 or day 20, in addition to the general
        // event; any other count, including counts past 20, sends no milestone.
        if (dayCount == 3)
        {
            AppsFlyerManager.TrackEvent("login_bonus_3days", "1", 1);
        }
        else if (dayCount == 20)
        {
            AppsFlyerManager.TrackEvent("login_bonus_20days", "1", 1);
        }
    }

    /// <summary>
    /// Records a jewel grant with its source kind and amount, appended to effectMeasureJewelAdds.
    /// </summary>
    public static void AddJewelAddData(int masterId,
                                       JewelAddKind kind,
                                       int jewel)
    {
        // NoJewelならば取らない
        if (jewel <= 0)
        {
            // Zero and negative amounts both return here, so deductions never reach
            // effectMeasureJewelAdds.
            return;
        }

        EffectMeasureJewelAdd jewelAddInfo = new EffectMeasureJewelAdd();

        // 汎用データ取得
        jewelAddInfo.nowLevel = CalcPlayerLv.CalcLv();
        jewelAddInfo.nowClearArea = DinosaurLib.DApiReceiverData.playerData.clearAreaId;
        jewelAddInfo.os = Util.osJudgment();
        jewelAddInfo.appVersion = PlatformManager.GetAppVersion();
        jewelAddInfo.jewels = DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels;
        jewelAddInfo.coins = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;
        jewelAddInfo.foods = DinosaurLib.DApiReceiverData.playerData.statusInfo.foods;
        jewelAddInfo.masterId = masterId;
        // kind is stored as the JewelAddKind int value, e.g. DailyBonus becomes 8.
        jewelAddInfo.kind = (int)kind;
        jewelAddInfo.jewel = jewel;
        jewelAddInfo.actDateTime = DinoDateTime.GetDinosaurPstTime();

        // 計測情報更新
        EffectMeasureData.effectMeasureJewelAdds.Add(jewelAddInfo);
    }


}
