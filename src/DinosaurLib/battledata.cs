/*
 * Holds plain data shapes for battle arenas, stages, skills, battle items, API versions and API
 * results, plus the container that carries a player's map layout to the server. Only
 * PlayerMapUnifyInfo and SendPlayerData have logic. SendPlayerData.Init copies the caller's lists
 * into a new PlayerMapUnifyInfo. When that object is serialized, GetObjectData turns each list
 * into an array under a fixed key. On reading back, the constructor only keeps the
 * SerializationInfo, and OnDeserialization rebuilds the lists once the whole object graph has been
 * read. The key strings used by the write and read sides must match.
 */
namespace DinosaurLib
{
    /// <summary>
    /// 競技場サブクラス
    /// </summary>
    public class BattleAreaInfo
    {
        /// <summary>
        /// Every member is an auto-property with no logic. A new instance has 0 in each number
        /// field and null in name and in each ID or rate array until a loader sets them. Each drop
        /// kind keeps its IDs and its per-entry rates in two separate arrays, and nothing here
        /// requires their lengths to match.
        /// </summary>
        public BattleAreaInfo() { }

        /// <summary>
        /// バトルエリアの番号（年号番号）
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// エリア名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 消費エナジー
        /// </summary>
        public int consumptionEnergy { get; set; }

        /// <summary>
        /// 獲得経験値
        /// </summary>
        public int exp { get; set; }

        /// <summary>
        /// 戦闘回数
        /// </summary>
        public int battleCount { get; set; }

        /// <summary>
        /// 個数ドロップ上限数
        /// </summary>
        public int coinMaxCount { get; set; }

        /// <summary>
        /// 個数ドロップ上限URセットにより増加数
        /// </summary>
        public int coinBonusMaxCount { get; set; }

        /// <summary>
        /// 個数ドロップアイコン数
        /// </summary>
        public int coinIconPerAmount { get; set; }

        /// <summary>
        /// えさドロップ上限数
        /// </summary>
        public int foodMaxCount { get; set; }

        /// <summary>
        /// えさドロップ上限URセットにより増加数
        /// </summary>
        public int foodBonusMaxCount { get; set; }

        /// <summary>
        /// えさドロップアイコン数
        /// </summary>
        public int foodIconPerAmount { get; set; }

        /// <summary>
        /// コインドロップ確率　100％とみなす
        /// </summary>
        public double coinDropRate { get; set; }

        /// <summary>
        /// アイテムのドロップ確率　100％とみなす
        /// </summary>
        public double foodDropRate { get; set; }

        /// <summary>
        /// ワンキル発動時のドロップアイテムの増加率
        /// </summary>
        public double overKillDropRate { get; set; }                    //2014/05/26 No.18
        /// <summary>
        /// ワンターン発動時のドロップアイテムの増加率
        /// </summary>
        public double oneTurnDropRate { get; set; }                     //2014/05/26 No.18

        /// <summary>
        /// 戦闘支援アイテムのドロップ確率
        /// </summary>
        public double battleCrystalDropRate { get; set; }               //2014/05/26 No.18
        /// <summary>
        /// ハートアイテムのドロップ確率
        /// </summary>
        public double heartCrystalDropRate { get; set; }                //2014/05/26 No.18
        /// <summary>
        /// ハートアイテム発動時の減少率
        /// </summary>
        public double crystalReductionRate { get; set; }                //2014/05/26 No.18

        /// <summary>
        /// アイテムのドロップ上限数
        /// </summary>
        public int itemMaxCount { get; set; }
        /// <summary>
        /// アイテムのドロップ確率
        /// </summary>
        public float itemDropRate { get; set; }
        /// <summary>
        /// アイテムのドロップIDの連搬
        /// </summary>
        public int[] itemDropIDs { get; set; }
        /// <summary>
        /// アイテムの各確率
        /// </summary>
        public int[] itemDropRates { get; set; }

        /// <summary>
        /// 卵のドロップ上限数
        /// </summary>
        public int eggMaxCount { get; set; }
        /// <summary>
        /// 卵のドロップ確率
        /// </summary>
        public float eggDropRate { get; set; }
        /// <summary>
        /// 卵のドロップIDの連搬
        /// </summary>
        public int[] eggDropIDs { get; set; }
        /// <summary>
        /// 卵の各確率
        /// </summary>
        public int[] eggDropRates { get; set; }

        /// <summary>
        /// 宝箱のドロップ上限数
        /// </summary>
        public int treasureMaxCount { get; set; }
        /// <summary>
        /// 宝箱のドロップ確率
        /// </summary>
        public float treasureDropRate { get; set; }
        /// <summary>
        /// 宝箱のドロップIDの連搬
        /// </summary>
        public int[] treasureDropIDs { get; set; }
        /// <summary>
        /// 宝箱の各確率
        /// </summary>
        public int[] treasureDropRates { get; set; }

        /// <summary>
        /// 背景Id
        /// </summary>
        public int backGroundId { get; set; }
        /// <summary>
        /// ボス戦のドラゴンID
        /// </summary>
        public int bossDragonId { get; set; }

        /// <summary>
        /// ストーンのドロップ上限数
        /// </summary>
        public int stoneMaxCount { get; set; }
        /// <summary>
        /// ストーンのドロップ確率
        /// </summary>
        public float stoneDropRate { get; set; }
        /// <summary>
        /// ストーンのドロップIDの連搬
        /// </summary>
        public int[] stoneDropIDs { get; set; }
        /// <summary>
        /// ストーンの各確率
        /// </summary>
        public int[] stoneDropRates { get; set; }

        /// <summary>
        /// ボスの配置
        /// </summary>
        public double bossPosX { get; set; }
        /// <summary>
        /// With bossPosX this gives the boss placement as two doubles. No range or unit is enforced
        /// here.
        /// </summary>
        public double bossPosY { get; set; }
        /// <summary>
        /// Kept as a plain int, with no enum or range check in this class, so any value a loader
        /// supplies is accepted.
        /// </summary>
        public int bossDirection { get; set; }

        /// <summary>
        /// 出場決定数。上限となる数。
        /// </summary>
        public int necessityDragonKindCount { get; set; }
    }

    /// <summary>
    /// 競技場のステージ情報
    /// </summary>
    public class BattleStageInfo
    {
        /// <summary>
        /// battleStageDetails stays null, not empty, until it is assigned. Code that walks the
        /// details of a freshly built instance must allow for that.
        /// </summary>
        public BattleStageInfo() { }

        /// <summary>
        /// ステージID
        /// </summary>
        public int stageNo { get; set; }

        /// <summary>
        /// 卵ドロップの上限
        /// </summary>
        public int maxEggCount { get; set; }

        /// <summary>
        /// 宝箱ドロップの上限
        /// </summary>
        public int maxTreasureCount { get; set; }                        //2014/05/21 No.12

        /// <summary>
        /// ストーンドロップの上限
        /// </summary>
        public int maxStoneCount { get; set; }                        //2014/05/21 No.12

        /// <summary>
        /// 個数ドロップの%
        /// </summary>
        public double coinDropRate { get; set; }                        //2014/05/26 No.18

        /// <summary>
        /// データドロップの%
        /// </summary>
        public double foodDropRate { get; set; }                        //2014/05/26 No.18

        /// <summary>
        /// ドラゴン詳細配列
        /// </summary>
        public BattleStageDetail[] battleStageDetails { get; set; }
    }

    /// <summary>
    /// 競技場のドラゴン詳細情報
    /// </summary>
    public class BattleStageDetail
    {
        /// <summary>
        /// Holds per-enemy values as auto-properties. Several are first-encounter counterparts of
        /// other fields: eggFirstDropID beside eggDropID, and itemFirstDropID with
        /// itemFirstDropRate beside itemDropID and itemDropRate. The class itself does not choose
        /// between them.
        /// </summary>
        public BattleStageDetail() { }

        /// <summary>
        /// ドラゴンID
        /// </summary>
        public int dinosaurId { get; set; }

        /// <summary>
        /// 攻撃力
        /// </summary>
        public int attack { get; set; }

        /// <summary>
        /// 防御力
        /// </summary>
        public int def { get; set; }

        /// <summary>
        /// 回復力
        /// </summary>
        public int heal { get; set; }

        /// <summary>
        /// 強さ
        /// </summary>
        public int strength { get; set; }

        /// <summary>
        /// 進化タイプ
        /// </summary>
        public int evolutionType { get; set; }

        /// <summary>
        /// スキル発動条件
        /// </summary>
        public int skillTriggerCondition { get; set; }

        /// <summary>
        /// スキル発動条件値
        /// </summary>
        public int skillTriggerValue { get; set; }

        /// <summary>
        /// スキル発動確立値
        /// </summary>
        public float skillActivationProbability { get; set; }

        /// <summary>
        /// 卵ドロップID
        /// </summary>
        public int eggDropID { get; set; }

        /// <summary>
        /// 卵の確率
        /// </summary>
        public float eggDropRate { get; set; }                          //2014/09/08 No.69

        /// <summary>
        /// 卵ドロップID 初回遭遇時
        /// </summary>
        public int eggFirstDropID { get; set; }

        /// <summary>
        /// 敵数がこの値以上になるとボーナスが発生する。
        /// </summary>
        public int lowestActionCount { get; set; }

        /// <summary>
        /// この値が上限になる。
        /// </summary>
        public int maxActionCount { get; set; }

        /// <summary>
        /// ボーナス発生時のレート倍率。
        /// </summary>
        public float maxActionRate { get; set; }

        /// <summary>
        /// アイテムドロップID
        /// </summary>
        public int itemDropID { get; set; }

        /// <summary>
        /// アイテムの確率
        /// </summary>
        public float itemDropRate { get; set; }

        /// <summary>
        /// アイテムドロップID 初回遭遇時
        /// </summary>
        public int itemFirstDropID { get; set; }

        /// <summary>
        /// アイテムの確率 初回遭遇時
        /// </summary>
        public float itemFirstDropRate { get; set; }

        /// <summary>
        /// 個数ドロップの%
        /// </summary>
        public double coinDropRate { get; set; }                        //2014/05/26 No.18


        /// <summary>
        /// 個数ドロップの上限
        /// </summary>
        public int coinMaxCount { get; set; }

        /// <summary>
        /// 宝箱ドロップID
        ///</summary>
        public int treasureDropID { get; set; }

        /// <summary>
        /// 宝箱の確率
        ///</summary>
        public float treasureDropRate { get; set; }

        /// <summary>
        /// ストーンドロップID
        ///</summary>
        public int stoneDropID { get; set; }

        /// <summary>
        /// ストーンの確率
        ///</summary>
        public float stoneDropRate { get; set; }
    }

    /// <summary>
    /// 競技場専用：スキルクラス
    /// </summary>
    public class BattleSkill
    {
        /// <summary>
        /// mSkillDetail is an array of the BattleSkillDetail type defined below. It is null on a
        /// new instance, so a skill with no details set has a null array rather than an empty one.
        /// </summary>
        public BattleSkill() { }

        /// <summary>
        /// バトルスキルID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// スキル名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// スキル説明
        /// </summary>
        public string info { get; set; }

        /// <summary>
        /// 詳細情報の配列
        /// </summary>
        public BattleSkillDetail[] mSkillDetail { get; set; }
    }
    /// <summary>
    /// 競技場専用：スキル詳細情報クラス
    /// </summary>
    public class BattleSkillDetail
    {
        /// <summary>
        /// Its first four fields (kind, aValue, bValue, cValue) match BattleLeaderSkillDetail. It
        /// also has dValue, eValue and fValue and the skillFrame array. The meaning of each value
        /// is not fixed by this class.
        /// </summary>
        public BattleSkillDetail() { }

        /// <summary>
        /// 挙動タイプ（ダメージ加算・最大HP内回復・バリア発動など）
        /// </summary>
        public int kind { get; set; }

        /// <summary>
        /// A値：挙動効果値
        /// </summary>
        public int aValue { get; set; }

        /// <summary>
        /// B値：レベル最小値
        /// </summary>
        public int bValue { get; set; }

        /// <summary>
        /// C値：レベル最大値
        /// </summary>
        public int cValue { get; set; }

        /// <summary>
        /// D値
        /// </summary>
        public int dValue { get; set; }

        /// <summary>
        /// E値
        /// </summary>
        public int eValue { get; set; }

        /// <summary>
        /// F値
        /// </summary>
        public int fValue { get; set; }

        /// <summary>
        /// スキルのフレーム画像（BattleSkillEffect）
        /// </summary>
        public int[] skillFrame { get; set; }
    }

    /// <summary>
    /// 競技場専用：リーダースキルクラス
    /// </summary>
    public class BattleLeaderSkill
    {
        /// <summary>
        /// Same shape as BattleSkill, but its detail array holds BattleLeaderSkillDetail, which
        /// lacks the D to F values and the frame array.
        /// </summary>
        public BattleLeaderSkill() { }

        /// <summary>
        /// バトルリーダースキルID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// スキル名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// スキル説明
        /// </summary>
        public string info { get; set; }

        /// <summary>
        /// 詳細情報の配列
        /// </summary>
        public BattleLeaderSkillDetail[] mLeaderSkillDetail { get; set; }
    }
    /// <summary>
    /// 競技場専用：リーダースキル詳細情報クラス
    /// </summary>
    public class BattleLeaderSkillDetail
    {
        /// <summary>
        /// Only kind and aValue through cValue exist here. Code that reads leader-skill details
        /// cannot use the extra fields that BattleSkillDetail carries.
        /// </summary>
        public BattleLeaderSkillDetail() { }

        /// <summary>
        /// 挙動タイプ（ダメージ加算・最大HP内回復・バリア発動など）
        /// </summary>
        public int kind { get; set; }

        /// <summary>
        /// A値：挙動効果値
        /// </summary>
        public int aValue { get; set; }

        /// <summary>
        /// B値：レベル最小値
        /// </summary>
        public int bValue { get; set; }

        /// <summary>
        /// C値：レベル最大値
        /// </summary>
        public int cValue { get; set; }
    }

    /// <summary>
    /// 競技場専用；バトルアイテムデータのクラス
    /// </summary>
    public class MasterBattleItem
    {
        /// <summary>
        /// Item data with no validation. For example, nothing here stops stackMax from exceeding
        /// haveMax, or keeps any count from being 0 or negative.
        /// </summary>
        public MasterBattleItem() { }

        /// <summary>
        /// バトルアイテムID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// アイテム名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// アイテム説明
        /// </summary>
        public string info { get; set; }

        /// <summary>
        /// 挙動タイプ（ダメージ加算・最大HP内回復・バリア発動など）
        /// </summary>
        public int kind { get; set; }

        /// <summary>
        /// A値：挙動効果値
        /// </summary>
        public int aValue { get; set; }

        /// <summary>
        /// B値：バトル開始前、付加能力効果時間
        /// </summary>
        public int bValue { get; set; }

        /// <summary>
        /// C値
        /// </summary>
        public int cValue { get; set; }

        /// <summary>
        /// 所持上限
        /// </summary>
        public int haveMax { get; set; }

        /// <summary>
        /// 個数増加可能限度
        /// </summary>
        public int stackMax { get; set; }

        /// <summary>
        /// プレイヤーの回復をする時の回復数
        /// </summary>
        public int fillUpCnt { get; set; }

    }

    /// <summary>
    /// データ配信のクラス
    /// </summary>
    public class DinosaurApiVersion
    {
        /// <summary>
        /// The two version fields are strings, while masterDataVersion is an int. Comparing them
        /// needs different handling: string comparison for the first two, numeric comparison for
        /// the last.
        /// </summary>
        public DinosaurApiVersion() { }
        /// <summary>
        /// マスターデータ配信バージョン
        /// </summary>
        public string dinosaurVersion { get; set; }

        /// <summary>
        /// 強制データ取得バージョン
        /// </summary>
        public string forceDlVersion { get; set; }

        /// <summary>
        /// 強制マスターデータ取得バージョン
        /// </summary>
        public int masterDataVersion { get; set; }
    }

    /// <summary>
    /// 通信共通のクラス
    /// </summary>
    public class DApiAccessResult
    {
        /// <summary>
        /// A new instance has code equal to RECEV_OK, because an enum field defaults to 0, and msg
        /// and apiObjData are null. apiObjData is typed object, so a reader must cast it to
        /// whatever type the particular call stored.
        /// </summary>
        public DApiAccessResult() { }

        /// <summary>
        /// 通信結果コード
        /// </summary>
        public EnumResult code { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 取得データ
        /// </summary>
        public object apiObjData { get; set; }

        /// <summary>
        /// 通信結果  0:正常 それ以外:異常
        /// </summary>
        public enum EnumResult
        {
            /// <summary>
            /// Only this member has an explicit value. Each later member takes the previous value
            /// plus one, so UTCDATE_TIME_RECEV_ERROR is 1 and DINOSAUR_ALL_MST_INFO_RECEV_ERROR is
            /// 2. Inserting or removing a member in the middle renumbers every member after it.
            /// </summary>
            RECEV_OK = 0,                                       //正常終了
            UTCDATE_TIME_RECEV_ERROR,                           //UTCDate受信時にエラー発生
            DINOSAUR_ALL_MST_INFO_RECEV_ERROR,                  //全てのマスターデータ受信時エラー発生
            DINOSAUR_MST_INFO_RECEV_ERROR,                      //ドラゴンマスターデータ受信時エラー発生
            ERA_MST_INFO_RECEV_ERROR,                           //年号マスターデータ受信時エラー発生
            NAMELISE_MST_INFO_RECEV_ERROR,                      //ネーミングリストマスターデータ受信時エラー発生
            HABITAT_MST_INFO_RECEV_ERROR,                       //ある場所マスターデータ受信時エラー発生
            DECORATION_MST_INFO_RECEV_ERROR,                    //飾り物マスターデータ受信時エラー発生
            FOOD_MST_INFO_RECEV_ERROR,                          //えさマスターデータ受信時エラー発生
            NEST_MST_INFO_RECEV_ERROR,                          //育成小屋マスターデータ受信時エラー発生
            LAB_MST_INFO_RECEV_ERROR,                           //実験室マスターデータ受信時エラー発生
            EX_CAMP_MST_INFO_RECEV_ERROR,                       //エッグキャンプマスターデータ受信時エラー発生
            OBSTACLE__MST_INFO_RECEV_ERROR,                     //障害物マスターデータ受信時エラー発生
            FOOD_HOUSE_MST_INFO_RECEV_ERROR,                    //フードハウスマスターデータ受信時エラー発生
            PLAYER_LVUP_TOTALEX_MST_INFO_RECEV_ERROR,           //プレイヤーレベル到達EXPマスターデータ受信時エラー発生
            PLAYER_LV_LIMIT_MST_RECEV_ERROR,                    //プレイヤーレベル制限値データ受信時エラー発生
            PURCHASE_MST_INFO_RECEV_ERROR,                      //購入情報マスターデータ受信時エラー発生
            DINOSAURATTRIBUTE_MST_INFO_RECEV_ERROR,             //属性情報マスターデータ受信時エラー発生
            EXPAND_MST_INFO_RECEV_ERROR,                        //拡張情報マスターデータ受信時エラー発生
            BREEDBASE_MST_INFO_RECEV_ERROR,                     //育成小屋NO別情報マスターデータ受信時エラー発生
            EX_CAMPBASE_MST_INFO_RECEV_ERROR,                   //エッグキャンプ別情報マスターデータ受信時エラー発生
            EX_BREED_SPECIAL_MST_INFO_RECEV_ERROR,              //エッグキャンプ/育成小屋拡張スペシャルマスターデータ受信時エラー発生
            DINOSAUR_MOTION_MST_INFO_RECEV_ERROR,               //ドラゴンのモーション値受信時エラー発生
            GOAL_MST_INFO_RECEV_ERROR,                          //ゴールデータ受信時エラー発生
            ACHIEVEMENT_MST_INFO_RECEV_ERROR,                   //アチーブメントデータ受信時エラー発生
            DINOSAUR_API_VERSION_RECEV_ERROR,                   //マスターデータ配信バージョンを受信できなかったときのエラー
            MASTER_ANNOUNCEMENT_RECEV_ERROR,                    //運営メッセージデータ受信にてエラー発生
            MAP_ALL_DATA_INFO_RECEV_ERROR,                      //マップ配置データ受信にエラー発生
            HABITAT_DATA_INFO_RECEV_ERROR,                      //棲家配置データ受信にエラー発生
            DECORATION_DATA_INFO_RECEV_ERROR,                   //飾り物配置データ受信にエラー発生
            FOOD_DATA_INFO_RECEV_ERROR,                         //えさデータ受信にエラー発生
            NEST_DATA_INFO_RECEV_ERROR,                         //育成小屋配置データ受信にエラー発生
            LAB_DATA_INFO_RECEV_ERROR,                          //実験室配置データ受信にエラー発生
            EX_CAMP_DATA_INFO_RECEV_ERROR,                      //エッグキャンプ配置データ受信にエラー発生
            OBSTACLE__DATA_INFO_RECEV_ERROR,                    //障害物配置データ受信にエラー発生
            STORAGE_DATA_INFO_RECEV_ERROR,                      //倉庫配置データ受信にエラー発生
            PLAYER_STATUS_INFO_RECEV_ERROR,                     //プレイヤーマスタ受信にエラー発生
            INIT_OBSTACLE_MAP_INFO_RECEV_ERROR,                 //マップ配置データ受取時の障害物マップの初期化にエラー発生
            DINOSAUR_INFO_RECEV_ERROR,                          //ドラゴンデータ受信にエラー発生
            SET_PLAYER_MAP_INFO_RECEV_ERROR,                    //プレイヤーマップ配置情報セット時にエラー発生
            AUTHENTICATION_UIID_RECEV_ERROR,                    //UUID情報照合中にエラー発生
            AUTHENTICATION_PLAYER_ID_RECEV_ERROR,               //プレイヤーID情報照合中にエラー発生
            AUTHENTICATION_LOGOUT_RECEV_ERROR,                  //ログアウト中にエラー発生
            FRIEND_LISTS_DATA_RECEV_ERROR,                      //フレンド一覧データ受信にエラー発生
            FRIEND_SEARCH_DATA_RECEV_ERROR,                     //フレンド検索データ受信にエラー発生
            FRIEND_PETITION_RECEV_ERROR,                        //フレンド申請にエラー発生
            SET_FRIEND_LISTS_RECEV_ERROR,                       //フレンド申請受諾実施にエラー発生
            RECEIVE_GIFT_DATA_RECEV_ERROR,                      //フレンドギフト受け取りにエラー発生
            SET_SEND_GIFT_RECEV_ERROR,                          //フレンドギフト送信にエラー発生
            /// <summary>
            /// Unlike its neighbours, the name of this member does not end in ERROR, but it is
            /// still a nonzero value and so counts as not RECEV_OK under the 0-means-normal rule
            /// above.
            /// </summary>
            URL_GET_PLAYER_FRIEND_LISTS,                        //再度最新の情報を取得へ
            FRIEND_PETITION_CONFIRM_RECEV_ERROR,                //フレンド申請確認にエラー発生
            FRIEND_RAMDOM_VISIT_PLAYER_ID_RECEV_ERROR,          //ランダムフレンド５名取得にエラー発生
            FRIEND_BATTLE_BRING_INFO,                           //フレンドバトル持参情報取得にエラー発生
            CHECK_TRY_ARENA_LEAGUE_ILLEGAL_ERROR,               //イベント入場の事前チェック時にエラー発生
            DEVICE_CHANGE_DATA_RECEV_ERROR,                     //デバイスチェンジデータ処理にエラー発生
            INIT_MAP_INFO_RECEV_ERROR,                          //マップ配置データ受取時の障害物マップの初期化にエラー発生
            INIT_ALL_MAP_INFO_RECEV_ERROR,                      //マップ配置確定時に障害物マップの初期化にエラー発生
            ALREADY_OTHER_DEVICE,                               //UUIDが重複したとき
            DINOSAURL_MST_BREED,                                //小屋情報マスターデータ受信時エラー発生
            PLAYER_STATUS_DATA_NOTHING,                         //プレイヤーステータスが存在しない場合
            HELPER_LISTS_DATA_RECEV_ERROR,                      //フレンドお手伝い一覧データ受信にエラー発生
            BILLING_HISTORY_DATA_RECEV_ERROR,                   //課金実績情報データ受信にエラー発生
            AUTHENTICATION_TOKEN_RECEV_ERROR,                   //TOKEN情報取得にエラー発生
            URL_GET_GUILD_INFO_ERROR,                           //ギルド情報を取得に失敗
            SET_GUILD_BASE_INFO_ERROR,                          //ギルド初回発注の情報を登録に失敗
            SET_SEARCH_GUILD_ERROR,                             //ギルド検索に失敗
            URL_GET_GUILD_PROMOTION_ERROR,                      //ギルド昇格に失敗
            URL_GET_GUILD_RELEGATION_ERROR,                     //ギルド降格に失敗
            URL_GET_GUILD_KICK_ERROR,                           //ギルド除名に失敗
            URL_GET_GUILD_RANKING_INFO_ERROR,                   //ギルド報酬一覧を取得に失敗
            URL_GET_GUILD_TIME_LINE_UPDATE_ERROR,               //ギルドタイムライン情報更新に失敗
            SET_GUILD_TREASURE_ITEM_HISTORY_ERROR,              //ギルド宝物庫アイテム履歴格納に失敗
            SET_ORB_RECOVERY_RECEV_ERROR,                       //オーブ回復消費依頼時にエラー発生
            /// <summary>
            /// Being the last of 74 members numbered from 0, this has the value 73. Appending a new
            /// member after it would give the new member 74 and leave this value unchanged.
            /// </summary>
            ERROR                                               //汎用エラー
        }
    }

    /// <summary>
    /// アリーナの参加資格チェック結果クラス
    /// </summary>
    public class CheckTryArenaLeagueResult
    {
        /// <summary>
        /// Both fields are ints defaulting to 0, so a result that was never filled in reads as 0
        /// for both the eligibility value and the bonus count.
        /// </summary>
        public CheckTryArenaLeagueResult() { }

        /// <summary>
        /// スナッチリーグの参加資格
        ///  2スナッチ以上所有
        /// </summary>
        public int arenaLeageCheckResult { get; set; }

        //スナッチボーナス取得時のスナッチ獲得数
        public int snatcBonus { get; set; }
    }

    /// <summary>
    /// プレイヤーマップ配置データクラス
    /// </summary>
    [System.Serializable]
    public class PlayerMapUnifyInfo : System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Leaves every list, mapVariousData and loadedInfo null. SendPlayerData.Init builds
        /// instances this way and then sets each property directly, so OnDeserialization is not
        /// involved on that path.
        /// </summary>
        public PlayerMapUnifyInfo()
        {
        }

        // 逆シリアル化(Generics使用不可のため配列から変換する)
        public PlayerMapUnifyInfo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            // Nothing is read here. The info is only kept, so every list property stays null until
            // OnDeserialization runs.
            loadedInfo = info;
        }

        // The arrays read back are filled only once the whole graph is read, so the lists are made then.
        private System.Runtime.Serialization.SerializationInfo loadedInfo;

        /// <summary>
        /// Rebuilds every property from loadedInfo. It reads 13 array keys and the mapVariousData
        /// key, each named exactly as its property and as in GetObjectData.
        /// SerializationInfo.GetValue throws if a name is absent, so a stream lacking any of these
        /// keys fails here. The sender argument is not used.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            // loadedInfo is set only by the deserialization constructor, so this method depends on
            // that constructor having run first.
            System.Runtime.Serialization.SerializationInfo info = loadedInfo;
            // ドラゴン配置情報
            DinosaurData[] _dinosaurDatas = (DinosaurData[])info.GetValue("dinosaurDatas", typeof(DinosaurData[]));
            // Setting null first means a stored null leaves the list null. A stored empty array
            // becomes an empty list. For example, an empty list that was saved round-trips as
            // empty and not as null.
            dinosaurDatas = null;
            // The List constructor copies the array's elements into a new list. Later changes to
            // the list do not alter the array, and the element objects are shared by both.
            if (_dinosaurDatas != null)
            {
                // List<>に変換
                dinosaurDatas = new System.Collections.Generic.List<DinosaurData>(_dinosaurDatas);
            }

            // 棲家配置情報
            HabitatData[] _habitatDataLists = (HabitatData[])info.GetValue("habitatDataLists", typeof(HabitatData[]));
            // Same array-to-list pattern as dinosaurDatas, under the habitatDataLists key.
            habitatDataLists = null;
            if (_habitatDataLists != null)
            {
                // List<>に変換
                habitatDataLists = new System.Collections.Generic.List<HabitatData>(_habitatDataLists);
            }

            // 飾り物配置情報
            DecorationData[] _decorationDataLists = (DecorationData[])info.GetValue("decorationDataLists", typeof(DecorationData[]));
            decorationDataLists = null;
            if (_decorationDataLists != null)
            {
                // List<>に変換
                decorationDataLists = new System.Collections.Generic.List<DecorationData>(_decorationDataLists);
            }

            // 育成小屋配置情報
            NestData[] _nestDataLists = (NestData[])info.GetValue("nestDataLists", typeof(NestData[]));
            nestDataLists = null;
            if (_nestDataLists != null)
            {
                // List<>に変換
                nestDataLists = new System.Collections.Generic.List<NestData>(_nestDataLists);
            }

            // 研究室配置情報
            LabData[] _labDataLists = (LabData[])info.GetValue("labDataLists", typeof(LabData[]));
            // labDataLists sits fifth in both this method and GetObjectData. The order only has to
            // match by key name, not by position, since values are looked up by name.
            labDataLists = null;
            if (_labDataLists != null)
            {
                // List<>に変換
                labDataLists = new System.Collections.Generic.List<LabData>(_labDataLists);
            }

            // フードハウス配置情報
            FoodHouseData[] _foodHouseDataLists = (FoodHouseData[])info.GetValue("foodHouseDataLists", typeof(FoodHouseData[]));
            foodHouseDataLists = null;
            if (_foodHouseDataLists != null)
            {
                // List<>に変換
                foodHouseDataLists = new System.Collections.Generic.List<FoodHouseData>(_foodHouseDataLists);
            }

            // 障害物配置情報
            ObstacleData[] _obstacleDataLists = (ObstacleData[])info.GetValue("obstacleDataLists", typeof(ObstacleData[]));
            // Obstacle entries follow the same null-or-copy rule. An empty stored array gives an
            // empty list, not null.
            obstacleDataLists = null;
            if (_obstacleDataLists != null)
            {
                // List<>に変換
                obstacleDataLists = new System.Collections.Generic.List<ObstacleData>(_obstacleDataLists);
            }

            // コインポット配置情報
            CoinPotData[] _coinPotDataLists = (CoinPotData[])info.GetValue("coinPotDataLists", typeof(CoinPotData[]));
            coinPotDataLists = null;
            if (_coinPotDataLists != null)
            {
                // List<>に変換
                coinPotDataLists = new System.Collections.Generic.List<CoinPotData>(_coinPotDataLists);
            }

            // ジュエルマイン配置情報
            JewelMineData[] _jewelMineDataLists = (JewelMineData[])info.GetValue("jewelMineDataLists", typeof(JewelMineData[]));
            jewelMineDataLists = null;
            if (_jewelMineDataLists != null)
            {
                // List<>に変換
                jewelMineDataLists = new System.Collections.Generic.List<JewelMineData>(_jewelMineDataLists);
            }

            // 倉庫配置情報
            StorageData[] _storageDataLists = (StorageData[])info.GetValue("storageDataLists", typeof(StorageData[]));
            storageDataLists = null;
            if (_storageDataLists != null)
            {
                // List<>に変換
                storageDataLists = new System.Collections.Generic.List<StorageData>(_storageDataLists);
            }

            // 進化の祭壇配置情報
            EvolutionTempleData[] _evolutionTempleDataLists = (EvolutionTempleData[])info.GetValue("evolutionTempleDataLists", typeof(EvolutionTempleData[]));
            // Key evolutionTempleDataLists must match the key written in GetObjectData, or
            // GetValue throws when this callback runs.
            evolutionTempleDataLists = null;
            if (_evolutionTempleDataLists != null)
            {
                // List<>に変換
                evolutionTempleDataLists = new System.Collections.Generic.List<EvolutionTempleData>(_evolutionTempleDataLists);
            }

            // 魔法陣配置情報
            MagicTempleData[] _magicTempleDataLists = (MagicTempleData[])info.GetValue("magicTempleDataLists", typeof(MagicTempleData[]));
            magicTempleDataLists = null;
            if (_magicTempleDataLists != null)
            {
                // List<>に変換
                magicTempleDataLists = new System.Collections.Generic.List<MagicTempleData>(_magicTempleDataLists);
            }

            // 風来さしゅの屋敷配置情報
            MelranorMansionData[] _melranorMansionDataLists = (MelranorMansionData[])info.GetValue("melranorMansionDataLists", typeof(MelranorMansionData[]));
            // The last of the 13 list keys, restored the same way as the others.
            melranorMansionDataLists = null;
            if (_melranorMansionDataLists != null)
            {
                // List<>に変換
                melranorMansionDataLists = new System.Collections.Generic.List<MelranorMansionData>(_melranorMansionDataLists);
            }

            // 共通配置情報
            MapVariousData _mapVariousData = (MapVariousData)info.GetValue("mapVariousData", typeof(MapVariousData));
            // mapVariousData is one object, not a collection, so no conversion is needed.
            // Resetting to null and then assigning only when non-null has the same effect as
            // assigning the read value directly.
            mapVariousData = null;
            if (_mapVariousData != null)
            {
                // The deserialized object is stored as is, with no copy.
                mapVariousData = _mapVariousData;
            }
        }

        /// <summary>
        /// ドラゴン配置情報
        /// </summary>
        public System.Collections.Generic.List<DinosaurData> dinosaurDatas { get; set; }

        /// <summary>
        /// 棲家配置情報
        /// </summary>
        public System.Collections.Generic.List<HabitatData> habitatDataLists { get; set; }

        /// <summary>
        /// 飾り物配置情報
        /// </summary>
        public System.Collections.Generic.List<DecorationData> decorationDataLists { get; set; }

        /// <summary>
        /// 育成小屋配置情報
        /// </summary>
        public System.Collections.Generic.List<NestData> nestDataLists { get; set; }

        /// <summary>
        /// 研究室配置情報
        /// </summary>
        public System.Collections.Generic.List<LabData> labDataLists { get; set; }

        /// <summary>
        /// フードハウス配置情報
        /// </summary>
        public System.Collections.Generic.List<FoodHouseData> foodHouseDataLists { get; set; }

        /// <summary>
        /// 障害物配置情報
        /// </summary>
        public System.Collections.Generic.List<ObstacleData> obstacleDataLists { get; set; }

        /// <summary>
        /// コインポット配置情報
        /// </summary>
        public System.Collections.Generic.List<CoinPotData> coinPotDataLists { get; set; }

        /// <summary>
        /// ジュエルマイン配置情報
        /// </summary>
        public System.Collections.Generic.List<JewelMineData> jewelMineDataLists { get; set; }

        /// <summary>
        /// 倉庫配置情報
        /// </summary>
        public System.Collections.Generic.List<StorageData> storageDataLists { get; set; }

        /// <summary>
        /// 進化の神殿配置情報
        /// </summary>
        public System.Collections.Generic.List<EvolutionTempleData> evolutionTempleDataLists { get; set; }

        /// <summary>
        /// 魔法陣配置情報
        /// </summary>
        public System.Collections.Generic.List<MagicTempleData> magicTempleDataLists { get; set; }

        /// <summary>
        /// 風来さしゅの屋敷配置情報
        /// </summary>
        public System.Collections.Generic.List<MelranorMansionData> melranorMansionDataLists { get; set; }

        /// <summary>
        /// 共通配置データ
        /// </summary>
        public MapVariousData mapVariousData { get; set; }

        /// <summary>
        /// Writes all 14 keys whether or not each property is set, so OnDeserialization can always
        /// find them. Lists are stored as arrays via ToArray, which takes a snapshot of the list's
        /// current elements. mapVariousData is stored directly, so its own type must be
        /// serializable for the formatter to write it.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            // One try covers every AddValue call. A failure partway leaves only the keys added
            // before it in info.
            try
            {
                // ドラゴン配置情報
                if (dinosaurDatas != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("dinosaurDatas", dinosaurDatas.ToArray());
                }
                else
                {
                    // Adding null, rather than skipping the key, keeps the name present.
                    // OnDeserialization's GetValue then returns null instead of throwing for a
                    // missing name.
                    info.AddValue("dinosaurDatas", null);
                }

                // 棲家配置情報
                if (habitatDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("habitatDataLists", habitatDataLists.ToArray());
                }
                else
                {
                    // Same null-keeps-key rule as dinosaurDatas, so a null habitat list reads back
                    // as null.
                    info.AddValue("habitatDataLists", null);
                }

                // 飾り物配置情報
                if (decorationDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("decorationDataLists", decorationDataLists.ToArray());
                }
                else
                {
                    info.AddValue("decorationDataLists", null);
                }

                // 育成小屋配置情報
                if (nestDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("nestDataLists", nestDataLists.ToArray());
                }
                else
                {
                    info.AddValue("nestDataLists", null);
                }

                // 研究室配置情報
                if (labDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("labDataLists", labDataLists.ToArray());
                }
                else
                {
                    info.AddValue("labDataLists", null);
                }

                // フードハウス配置情報
                if (foodHouseDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("foodHouseDataLists", foodHouseDataLists.ToArray());
                }
                else
                {
                    info.AddValue("foodHouseDataLists", null);
                }

                // 障害物配置情報
                if (obstacleDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("obstacleDataLists", obstacleDataLists.ToArray());
                }
                else
                {
                    info.AddValue("obstacleDataLists", null);
                }

                // コインポット配置情報
                if (coinPotDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("coinPotDataLists", coinPotDataLists.ToArray());
                }
                else
                {
                    // The coinPotDataLists key is written in both branches, matching the name read
                    // back in OnDeserialization.
                    info.AddValue("coinPotDataLists", null);
                }

                // ジュエルマイン配置情報
                if (jewelMineDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("jewelMineDataLists", jewelMineDataLists.ToArray());
                }
                else
                {
                    info.AddValue("jewelMineDataLists", null);
                }

                // 倉庫配置情報
                if (storageDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("storageDataLists", storageDataLists.ToArray());
                }
                else
                {
                    info.AddValue("storageDataLists", null);
                }

                // 進化の祭壇配置情報
                if (evolutionTempleDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("evolutionTempleDataLists", evolutionTempleDataLists.ToArray());
                }
                else
                {
                    info.AddValue("evolutionTempleDataLists", null);
                }

                // 魔法陣配置情報
                if (magicTempleDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("magicTempleDataLists", magicTempleDataLists.ToArray());
                }
                else
                {
                    info.AddValue("magicTempleDataLists", null);
                }

                // 風来さしゅの屋敷配置情報
                if (melranorMansionDataLists != null)
                {
                    // List<>を配列に変更して保存
                    info.AddValue("melranorMansionDataLists", melranorMansionDataLists.ToArray());
                }
                else
                {
                    info.AddValue("melranorMansionDataLists", null);
                }

                // 共通配置情報
                if (mapVariousData != null)
                {
                    // Stored by reference under its own name. The formatter writes the object's
                    // contents later, outside this try block.
                    info.AddValue("mapVariousData", mapVariousData);
                }
                else
                {
                    // Null is still added under the key, so the reading side gets null rather than
                    // a missing-name exception.
                    info.AddValue("mapVariousData", null);
                }
            }
            catch (System.Exception e)
            {
                // Any exception raised while adding values, such as AddValue rejecting a name
                // already added to the same info, is logged through DebugPlayMode.Log with its
                // full text and is not rethrown.
                DebugPlayMode.Log("PlayerMapUnifyInfo GetObjectData error e:" + e.ToString());
                // Returning here ends the method with whatever keys were added before the failure.
                // The caller sees no exception.
                return;
            }
        }
    }

    /// <summary>
    /// サーバに送信する情報を含んだオブジェクトを送る。
    /// </summary>
    [System.Serializable]
    public class SendPlayerData
    {
        //プレイヤーパラメータを送る。
        public PlayerData playerData { get; set; }

        //PlayerGoalのリスト情報
        public PlayerGoalJsonFormat[] playerGoals { get; set; }

        //プレイヤーマップ配置データ
        public PlayerMapUnifyInfo playerMapUnifyInfo { get; set; }

        //前回のリーグ戦で勝利するとポイントがもらえる
        public LeagueData leagueData { get; set; }

        /// <summary>
        /// Each call builds a new PlayerMapUnifyInfo and replaces the previous one. The lists and
        /// mapVariousData are assigned as references, not copied, so changes the caller makes to
        /// those lists before serialization are visible through playerMapUnifyInfo. Null arguments
        /// pass through unchanged and are later serialized as null.
        /// </summary>
        public void Init(PlayerData playerData, PlayerGoalJsonFormat[] playerGoals, LeagueData leagueData,
            System.Collections.Generic.List<DinosaurData> dinosaurDatas,
            System.Collections.Generic.List<HabitatData> habitatDataLists,
            System.Collections.Generic.List<DecorationData> decorationDataLists,
            System.Collections.Generic.List<NestData> nestDataLists,
            System.Collections.Generic.List<LabData> labDataLists,
            System.Collections.Generic.List<FoodHouseData> foodHouseDataLists,
            System.Collections.Generic.List<ObstacleData> obstacleDataLists,
            System.Collections.Generic.List<CoinPotData> coinPotDataLists,
            System.Collections.Generic.List<JewelMineData> jewelMineDataLists,
            System.Collections.Generic.List<StorageData> storageDataLists,
            System.Collections.Generic.List<EvolutionTempleData> evolutionTempleDataLists,
            System.Collections.Generic.List<MagicTempleData> magicTempleDataLists,
            System.Collections.Generic.List<MelranorMansionData> melranorMansionDataLists,
            MapVariousData mapVariousData)
        {
            //プレイヤーパラメータを送る。
            this.playerData = playerData;

            //PlayerGoalのリスト情報
            this.playerGoals = playerGoals;

            //前回のリーグ戦で勝利するとポイントがもらえる
            this.leagueData = leagueData;

            //マップ配置データ
            playerMapUnifyInfo = new PlayerMapUnifyInfo();
            // Assigning the caller's list shares the same List instance. GetObjectData's ToArray
            // is what later takes the snapshot.
            playerMapUnifyInfo.dinosaurDatas = dinosaurDatas;
            playerMapUnifyInfo.habitatDataLists = habitatDataLists;
            playerMapUnifyInfo.decorationDataLists = decorationDataLists;
            playerMapUnifyInfo.nestDataLists = nestDataLists;
            playerMapUnifyInfo.foodHouseDataLists = foodHouseDataLists;
            playerMapUnifyInfo.obstacleDataLists = obstacleDataLists;
            playerMapUnifyInfo.coinPotDataLists = coinPotDataLists;
            playerMapUnifyInfo.jewelMineDataLists = jewelMineDataLists;
            playerMapUnifyInfo.storageDataLists = storageDataLists;
            // labDataLists is set after storageDataLists, unlike its position in the parameter
            // list. Each assignment is independent, so the order has no effect.
            playerMapUnifyInfo.labDataLists = labDataLists;
            playerMapUnifyInfo.evolutionTempleDataLists = evolutionTempleDataLists;
            playerMapUnifyInfo.magicTempleDataLists = magicTempleDataLists;
            playerMapUnifyInfo.melranorMansionDataLists = melranorMansionDataLists;
            // The last assignment. After it, every property of the new PlayerMapUnifyInfo holds
            // the argument passed for it, null included.
            playerMapUnifyInfo.mapVariousData = mapVariousData;
        }
    }
}
