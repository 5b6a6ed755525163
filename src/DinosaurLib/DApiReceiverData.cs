/*
 * Holds, in static fields, the master data and player state that the rest of the game reads and
 * writes, such as the breed masters that GetMasterBreed stores. The static constructor creates the
 * player objects and most map lists as empty instances before any field is first used. The master
 * arrays stay null until something assigns them. MapObjectInit later swaps the map lists for fresh
 * empty ones. The private mapVariousData container is reached only through accessors that create
 * it, replace it from JSON, read its seine data, or serialize a given instance.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace DinosaurLib {
/// <summary>
/// All members are static, so every caller shares a single copy of this state.
/// </summary>
public class DApiReceiverData {

    public static MasterDinosaur[] dinosaurMasters = null;                          // 恐竜マスタ
    public static MasterNameList[] masterDinosaurNameLists = null;                  // 恐竜名簿マスタ
    public static MasterDinosaurAttribute[] masterDinosaurAttributes = null;        // 恐竜ゲノム配列マスタ
    public static MasterPurchase masterPurchaseLists = null;                        // 購入価格マスタ
    public static MasterPlayerLvUpTotalExp[] masterPlayerLvUpTotalExpeLists = null; // プレイヤーレベルアップ経験値マスタ
    public static MasterPlayerLevelLimit[] masterPlayerLevelLimitLists = null;      // プレイヤーレベル制限マスター

    public static MasterGoalJsonFormat[] masterGoals;                               // 目標マスタ

    public static MasterHabitat[] masterHabitatLists = null;                        // すみかマスタ
    public static MasterDecoration[] masterDecorationLists = null;                  // デコレーションマスタ
    public static MasterNest[] masterNestLists = null;                              // 巣マスタ
    public static MasterSeinegeneration[] masterSeinegenerations = null;            // セイン生成マスタ
    public static MasterBreedingCave[] masterLabLists = null;                       // けんきゅうじょマスタ
    public static MasterFoodHouse[] masterFoodHouseLists = null;                    // 食事処マスタ
    public static MasterObstacle[] masterObstacleLists = null;                      // おじゃまアイテムマスタ
    public static MasterCoinPot[] masterCoinPotLists = null;                        // コイン鉱山マスタ
    public static MasterJewelMine[] masterJewelMineLists = null;                    // ジュエル鉱山マスタ
    public static MasterStorage[] masterStorages = null;                            // 倉庫マスタ
    public static MasterFood[] masterFoods = null;                                  // フードマスタ
    public static MasterExpand masterExpands = null;                                // 街拡張マスタ
    public static MasterExpandSpecial masterExpandSpecials = null;                  // 特別な街拡張マスタ
    public static MasterDeleteObstacle masterDeleteObstacleLists = null;            // おじゃま削除マスタ
    public static MasterJackPot masterJackPots = null;                              // ジャックポットボタン
    public static MasterAnnouncement[] masterAnnouncements;                         // お知らせマスタ
    public static MasterSystemAnnouncement[] masterSystemAnnouncements;             // システムメンテナンスなどのお知らせマスタ
    public static MasterBreedingCave[] masterBreedingCaves = null;                  // けんきゅうじょ
    public static MasterEvolutionTemple[] masterEvolutionTemples = null;            // しんかの神殿
    public static MasterMagicTemple[] masterMagicTemples = null;                    // ★ + 魔法の神殿
    public static MasterMelranorMansion[] masterMelranorMansions = null;                    // アランの屋敷
    public static MasterBreedBase masterBreedBase = null;                           // 孵化マスタ
    public static MasterExploreCampBase masterExCampBase = null;                    // 探検キャンプマスタ
    public static MasterExBreedSpecial[] masterExBreedSpecials = null;              // 特別個体マスタ
    /// <summary>
    /// Compared against the requested level in GetMasterBreed. Because it starts at 0, the first
    /// request with any level of 1 or more downloads.
    /// </summary>
    public static int masterBreedMaxPeriod = 0;                                     // 孵化マスタレベル
    public static string[] masterWhatNewLevel = null;                               // 会話情報マスタ(レベル)
    public static string[] masterWhatNewArea = null;                                // 会話情報マスタ(エリア)
    public static EvolutionBreed[] masterEvolutionBreed = null;                     // 進化孵化マスタ
    public static MasterBattleItem[] masterBattleItems = null;                      // バトルアイテムマスタ
    public static BattleSkill[] masterBattleSkills = null;                          // バトルスキルマスタ
    public static BattleLeaderSkill[] masterLeaderBattleSkills = null;              // リーダースキルマスタ
    public static MasterCollectionReward[] masterCollectionRewards = null;          // コンプリートボーナスマスタ
    public static MasterLimitedDiscountInfo[] masterLimitedDiscountInfos = null;    // 期間限定販売スタートマスタ
    public static MasterBreedingFirstList[] masterMasterBreedingFirstLists = null;  // どきどき孵化マスタ
    public static MasterEvolutionFirstList[] masterEvolutionFirstLists = null;      // ポヨミ進化マスタ
    public static MasterBreedingBoostHint[] masterBreedingBoostHints = null;        // ヒント漏れしやすい孵化マスタ
    public static MasterBreedingHint[] masterBreedingHints = null;                  // 孵化ヒント情報マスタ
    public static MasterBreedBoostCompound[] masterBreedBoostCompounds = null;      // ブースト合成マスタ
    public static int masterArenaOrbUpdateTime;                                     // アリーナメダル更新時間（秒）
    public static MasterArenaInfoMessage masterArenaInfoMessage;                    // アリーナ案内メッセージマスタ
    public static int masterEnergyUpdateTime;                                       // エナジー更新時間（秒）
    public static float masterBottomUpRation;                                       // エキサイトアワー開始値から終了値までのブーストと加算割合の掛け合わせ値で隠し加算する、発動条件下でのブーストの中から抽選された特別個体の隠し加算処理を有効にするか判断する割合
    public static MasterDeviceChangeGuide masterDeviceChangeGuide;                  // 引継ぎガイドマスタ
    public static MasterStone[] masterStones = null;                                // ストーンマスタ
    public static MasterAttributeFood[] masterAttributeFoods = null;                // 属性フードマスタ
    public static MasterMelranorMansionItem[] masterMelranorMansionItems = null;            // アランの屋敷おじゃまマスタ
    public static MasterGuildBase masterGuildBase;                                  // ギルド基本情報マスタ
    public static int masterGuildMinLv = 0;                                         // ギルド作成に必要な最低レベルマスタ
    public static MasterGuildTreasure masterGuildTreasure;                          // ギルド宝箱マスタ
    public static DailyBonusInfo masterDailyBonusInfo;                              // デイリー報酬マスタ
    public static LeagueBonusEvent leagueBonusEvent;                                // リーグ報酬イベント
	public static int hatchSpeedUpGoalIcon;
	public static int breedSpeedUpGoalIcon;
	public static int breedSpeedUpActHatchSpeedUpOff;
	public static int[] MelranorMansionBuildingFinishItems;
	/// <summary>
	/// Always two elements, each DateTime.MinValue until something assigns them.
	/// </summary>
	public static System.DateTime[] masterGuildRankEventTermSetting = new System.DateTime[2];      // ギルドランクイベントの開催期間
	public static MasterJewelPack[] masterJewelPacks;												// ジュエルパック


	public static MasterPurchaseDragonJewelAndProductId[] masterPurchaseDragonJewelAndProductIds = null;

	/// <summary>
	/// Created empty by the static constructor, and recreated empty by MapObjectInit.
	/// </summary>
	public static List<DinosaurData> dinosaurDatas = null;                          // 恐竜データ
	public static PlayerData playerData = null;                                     // プレイヤーデータ
	public static PlayerGoalJsonFormat[] playerGoals;								// ユーザ目標

    public static LeagueData leagueData = null;                                     // リーグデータ
    public static int billingCnt = 0;                                               // 課金回数
    public static int billingTotalPrice = 0;                                        // 課金金額

	public static List<HabitatData> habitatDataLists = null;                        // すみかマスタ
	public static List<DecorationData> decorationDataLists = null;                  // デコレーションマスタ
	public static List<NestData> nestDataLists = null;                              // 巣マスタ
	public static List<LabData> labDataLists = null;                                // けんきゅうじょマスタ
	public static List<FoodHouseData> foodHouseDataLists = null;                    // 食事処マスタ
	public static List<ObstacleData> obstacleDataLists = null;                      // おじゃまアイテムマスタ
	public static List<CoinPotData> coinPotDataLists = null;                        // コイン鉱山マスタ
	public static List<JewelMineData> jewelMineDataLists = null;                    // ジュエル鉱山マスタ
	public static List<StorageData> storageDataLists = null;                        // 倉庫マスタ
	public static List<EvolutionTempleData> evolutionTempleDataLists = null;        // しんかの神殿
    public static List<MagicTempleData> magicTempleDataLists = null;                // ★＋の神殿
    public static List<MelranorMansionData> melranorMansionDataLists = null;                // アランの屋敷

    /// <summary>
    /// Null means no map data is held. Use the accessors below.
    /// </summary>
    private static MapVariousData mapVariousData = null;                            // 様々なマップデータ
	public static PlayerData friendPlayerData;                                      // プレイヤーデータ

	public static List<GiftReceiveData> giftReceiveDatas = null;                    // 受け取ったギフトデータ

    public static List<PlayerFriendData> playerFriendDatas = null;                  // プレイヤーフレンドデータ

    public static DateTime apiUtcDateTime;                                          // サーバUTCからの時刻

    public static ArenaBattle.LeagueInfo leagueInfo;                                // リーグリスト

	public static MastermTicket[] mastermTicketLists = null;						// チケットマスタ配列

	public static MastermTreasure[] mastermTreasureLists = null;					// 宝箱マスタ配列

    public static AnnounceInfo[] announceInfos;                                     // アナウンス情報

    public static int giftReceiveLimitTime;                                         // ギフト受取り制限時間

    public static string nickName;                                                  // ニックネーム

    /// <summary>
    /// Runs once, before the first use of any member. labDataLists is not created here, so it stays
    /// null until MapObjectInit runs.
    /// </summary>
    static DApiReceiverData(){
        
		DebugPlayMode.Log("DApiReceiverData static begin");

		playerData = new PlayerData();
        leagueData = new LeagueData();

		habitatDataLists = new List<HabitatData>();
		decorationDataLists = new List<DecorationData>();
		nestDataLists = new List<NestData>();
		foodHouseDataLists = new List<FoodHouseData>();
		obstacleDataLists = new List<ObstacleData>();
		coinPotDataLists = new List<CoinPotData>();
		jewelMineDataLists = new List<JewelMineData>();
		storageDataLists = new List<StorageData>();
		evolutionTempleDataLists = new List<EvolutionTempleData>();
        magicTempleDataLists = new List<MagicTempleData>();
        melranorMansionDataLists = new List<MelranorMansionData>();
		friendPlayerData = new PlayerData();

		dinosaurDatas = new List<DinosaurData>();
		giftReceiveDatas = new List<GiftReceiveData>();
    }

    /// <summary>
    /// マップ情報を全て初期化します。
    /// </summary>
    /// <remarks>
    /// ログアウト時などに使用します。
    /// </remarks>
    public static void MapObjectInit() {
		// Assigns new lists instead of clearing the old ones, so code still holding an old list
		// keeps its contents. playerData, friendPlayerData, giftReceiveDatas and mapVariousData
		// are left unchanged.
		dinosaurDatas = new List<DinosaurData>();
        habitatDataLists = new List<HabitatData>();
		decorationDataLists = new List<DecorationData>();
        nestDataLists = new List<NestData>();
        labDataLists = new List<LabData>();
        foodHouseDataLists = new List<FoodHouseData>();
        obstacleDataLists = new List<ObstacleData>();
        coinPotDataLists = new List<CoinPotData>();
        jewelMineDataLists = new List<JewelMineData>();
        storageDataLists = new List<StorageData>();
        evolutionTempleDataLists = new List<EvolutionTempleData>();
        magicTempleDataLists = new List<MagicTempleData>();
        melranorMansionDataLists = new List<MelranorMansionData>();
    }

	// 途中から保管できるように追加
	public static void UpdateMapVariousDataSeineGeneratingData(SeineGeneratingData value){
		// Creates the container on demand so seine data can be stored before any full map data is
		// loaded. Only seineGeneratingData is replaced.
		if (mapVariousData == null){
			mapVariousData = new MapVariousData();
		}
		mapVariousData.seineGeneratingData = value;

	}

    public static SeineGeneratingData GetMapVariousDataSeineGeneratingData(){
        // Returns null when the container is absent or its seine data was never set.
        SeineGeneratingData data = null;
        if (mapVariousData != null){
            data = mapVariousData.seineGeneratingData;
        }
        return data;
    }


    /// <summary>
    /// May return null when no map data is held.
    /// </summary>
    public static MapVariousData GetMapVariousData(){
        return mapVariousData;
    }
    public static void SetMapVariousDataJsonToOject(JSONObject mapObjects){
        // Only a JSON object replaces the container; any other JSON type clears it to null.
        // mapObjects itself must not be null, because its type is read first.
        if (mapObjects.type == JSONObject.Type.OBJECT){
            mapVariousData = JsonMapper.ToObject<MapVariousData>(mapObjects.ToString());
        }else{
            mapVariousData = null;
        }
    }

    /// <summary>
    /// The parameter hides the static field, so this method serializes the argument, not the stored
    /// container. A null argument returns string.Empty.
    /// </summary>
    public static string MapVariousDataToJson(MapVariousData mapVariousData){
        string json = string.Empty;
        // MapVariousData自体はMapVariousDataセットされている場合にアクセスする。
        // MapVariousDataがnullの場合、データ無しとしてnullになる。
        if (mapVariousData != null){
            // MapVariousData.SeineGeneratingData配列がからの場合、一切作成しない。
            if (mapVariousData.seineGeneratingData != null && mapVariousData.seineGeneratingData.seineDatas != null
                && mapVariousData.seineGeneratingData.seineDatas.Count == 0)
            {
                // Changes the caller's object: an empty seineDatas list, Count 0, becomes null
                // before serializing, and it stays null afterwards.
                mapVariousData.seineGeneratingData.seineDatas = null;
            }
            json = JsonMapper.ToJson(mapVariousData);
        }

        return json;
    }

}
}
