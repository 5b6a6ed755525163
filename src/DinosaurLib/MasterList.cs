/*
 * Declares master-data classes for dinosaurs, map buildings, food, shop items, level limits, area
 * expansion and goals, each a plain set of properties. Several int properties keep their value
 * XOR-combined with one fixed constant in a private member and undo the XOR on read: level,
 * releaseArea, coinsToBuy, jewelsToBuy, buildTime and PurchaseItem.amount. Because the constant is
 * not zero, the stored member never equals the value in use. Building types derive from
 * MasterMapObject and inherit those properties. Container classes such as MasterPurchase,
 * MasterExpand and MasterGoalJsonFormat wrap arrays of the item types.
 */
using UnityEngine;
using System;

namespace DinosaurLib
{
	[Serializable]
	public class AtlasImage
	{
		public string AtlasPath{get;set;}
		public string imageName{get;set;}
	}
	
	[Serializable]
	public class MasterDinosaur
	{
		public int id{get;set;}
		public int dinosaurAttributeId{get;set;}					//属性
		public int dinosaurAttributeId2nd{get;set;}					//属性２
		public string name{get;set;}

		/// <summary>
		/// _level is a private auto-property rather than a field, but level uses it the same way as
		/// the XOR-backed fields below.
		/// </summary>
		private int _level{get;set;}
		public int level{
			// The getter and setter apply the same XOR, and (v ^ k) ^ k == v, so reading returns
			// exactly what was written. A new object holds 0 in the backing member, so before any
			// assignment the getter returns the constant itself rather than 0.
			get{ return _level ^ 792469950; }
			set{ _level = value ^ 792469950; }
		}
		
		/// <summary>
		/// maxLevel is a plain property, so of the two level values only level goes through the
		/// XOR.
		/// </summary>
		public int maxLevel{get;set;}
		private int _releaseArea;
		public int releaseArea {
			get { return _releaseArea ^ 792469950; }
			set { _releaseArea = value ^ 792469950; }
		}

		public int initFeedValue{get;set;}
		public int[] lvUpNecFoodLV{get;set;}
		public double[] lvUpNecFoodValue{get;set;}
		public int foodKind{get;set;}
		public string info{get;set;}
		public int rareLevel{get;set;}
		private int _coinsToBuy;

		public int coinsToBuy {
			get { return _coinsToBuy ^ 792469950; }
			set { _coinsToBuy = value ^ 792469950; }
		}

		private int _jewelsToBuy;
		public int jewelsToBuy {
			get { return _jewelsToBuy ^ 792469950; }
			set { _jewelsToBuy = value ^ 792469950; }
		}

		public int sellFlag{get;set;}
		public int hatchingTime{get;set;}
		public int breedingTime{get;set;}
		public int evolvingTime{get;set;}
		public int hatchingXP{get;set;}
		public int totalLength{get;set;}
		public string habits{get;set;}
		public string hint{get;set;}
		public int specialCondition{get;set;}
		public int sound{get;set;}
		
		/// <summary>
		/// Motion holds the startFlame and endFlame frame arrays. It stays null until it is
		/// assigned.
		/// </summary>
		public Motion motion{get;set;}
		public int[] normalAttackFrame{get;set;}
		
		//孵化レートを可変させるための持続時間
		public int[] rateMinites{get;set;}
		
		//孵化ヒント詳細クリスタル表示数
		public int hintDetailJewel{get;set;}

		// 収集
		public int[] collectId{get;set;}

		// リアルタイムバトル専用報酬
		public int rewardCoin{get;set;}
		public int rewardJewel{get;set;}
		public int rewardFood{get;set;}
		public int rewardExp{get;set;}
		public int rewardTimeRate{get;set;}

		// チーム対戦専用報酬
		public bool brRewardEnable {get;set;}
		/// <summary>
		/// The br-prefixed rewards mirror rewardCoin through rewardTimeRate for team battles.
		/// brRewardEnable is a separate bool, and nothing here links it to the amounts.
		/// </summary>
		public int brRewardCoin{get;set;}
		public int brRewardJewel{get;set;}
		public int brRewardFood{get;set;}
		public int brRewardExp{get;set;}
		public int brRewardTimeRate{get;set;}


		public double rarity{get;set;}
		public int order{ get ; set ;}

		// アタッカー・タンク・ウインドアタッカー・ヒーラー
		public int distance{ get; set ;}

		// バトルスキル
		public int battleSkillId{ get; set ;}

		// リーダースキル
		public int battleLeaderSkillId{ get; set ;}
		
		/// <summary>
		/// These object references sit beside battleSkillId and battleLeaderSkillId. Nothing in
		/// this class keeps an object and its ID in step.
		/// </summary>
		public BattleSkill battleSkill{ get; set ;}
		public BattleLeaderSkill battleLeaderSkill{ get; set ;}
		
		// 初期能力値
		public int attack{get;set;}
		public int def{get;set;}
		public int heal{get;set;}
		public int strength{get;set;}

		// 能力値成長量
		public int lvUpAttack{get;set;}
		public int lvUpDef{get;set;}
		public int lvUpHeal{get;set;}
		public int lvUpStrength{get;set;}
		
		// 通常技SE
		public int normalAttackSE { get; set;	}

		// リーダースキル解放
		public int leaderSkillAllowLv{get;set;}

		// 能力値レート ( 0.0～1.0 なんだが、何らかの意図で 0.5～1.0 になっている可能性もあり… )
		public double lvUpParamRateMin{get; set;}
		public double lvUpParamRateMax{get; set;}

		// 孵化室でのブリード可能ドラゴンレベル
		public int breedAllowLv{ get; set; }
		
		// 時空の扉でのブリード100%成功レベル
		public int spBreedDragonLv{ get; set; }
		
		// バトルで出撃可能なリーグクラス ( LeagueClassType と照合すること )
		public int allowLeagueClass	{ get ; set ; }
		
		public int evoAllowDragonLv { get; set; }

		// バトルでの獲得できるクリスタル基礎値
		public int battleCrystalDropCount { get; set; }
	}

	[Serializable]
	public class MasterDinosaurAttribute
	{
		public int id{get;set;}
		public string name{get;set;}
	}
	
	[Serializable]
	public class MasterMapObject
	{
		public int id{get;set;}
		public string name{get;set;}
		/// <summary>
		/// Uses the same XOR scheme as MasterDinosaur. level, releaseArea, coinsToBuy, jewelsToBuy
		/// and buildTime all store value ^ constant, so reading one of them on a new object before
		/// it is set yields the constant.
		/// </summary>
		private int _level;
		public int level {
			get { return _level ^ 792469950; }
			set { _level = value ^ 792469950; }
		}

		private int _releaseArea;

		public int releaseArea {
			get { return _releaseArea ^ 792469950; }
			set { _releaseArea = value ^ 792469950; }
		}

		private int _coinsToBuy;

		public int coinsToBuy {
			get { return _coinsToBuy ^ 792469950; }
			set { _coinsToBuy = value ^ 792469950; }
		}

		private int _jewelsToBuy;
		public int jewelsToBuy {
			get { return _jewelsToBuy ^ 792469950; }
			set { _jewelsToBuy = value ^ 792469950; }
		}

		/// <summary>
		/// squareSize, exp, sellFlag and order are plain properties, stored as written.
		/// </summary>
		public int squareSize{get;set;}
		public string info{get;set;}

		private int _buildTime;
		public int buildTime {
			get { return _buildTime ^ 792469950; }
			set { _buildTime = value ^ 792469950; }
		}

		public string prefabPath{get;set;}
		public int exp{get;set;}
		public int sellFlag{get;set;}
		public int order{ get; set;}
	}
	
	/// <summary>
	/// Each derived type inherits the XOR-backed properties of MasterMapObject and adds only plain
	/// properties of its own.
	/// </summary>
	[Serializable]
	public class MasterHabitat : MasterMapObject
	{
		public int dinosaurCapacity{get;set;}
		public int upgradeId{get;set;}
		public int coinCapacity { get; set; }
		public int allowDinosaurAttributeId { get; set;}
	}

	[Serializable]
	public class MasterDecoration : MasterMapObject
	{
		public int mode{get;set;}
		public int dinosaurAttributeId{get;set;}
	}
	

	[Serializable]
	public class MasterNest : MasterMapObject
	{
		public int upgrade{get;set;}
	}
	
	[Serializable]
	public class MasterSeinegeneration : MasterMapObject
	{
		public int upgrade{get;set;}
	}
	
	[Serializable]
	public class MasterFoodHouse : MasterMapObject
	{
		public int attributeFood{get;set;}
	}
	
	/// <summary>
	/// MasterObstacle, MasterBreedingCave, MasterEvolutionTemple and MasterMelranorMansion add no
	/// members. They differ from MasterMapObject only by their type.
	/// </summary>
	[Serializable]
	public class MasterObstacle : MasterMapObject
    {
    }

	[Serializable]
	public class MasterCoinPot : MasterMapObject
	{
		public int upgradeId{get;set;}
		public int coinCapacity{get;set;}
		public int rate{get;set;}
	}

	[Serializable]
	public class MasterJewelMine : MasterMapObject
	{
		public int jewelCapacity{get;set;}
		public int rate { get;set;	}
	}

	[Serializable]
	public class MasterStorage : MasterMapObject
	{
		public int maxUpgrade{get;set;}
		/// <summary>
		/// maxUpgrade is a separate int, and nothing here ties it to the length of this array.
		/// </summary>
		public MasterStorageStatus[] masterStorageStatus{get;set;}
	}
	
	[Serializable]
	public class MasterBreedingCave : MasterMapObject
	{

	}
	
	[Serializable]
	public class MasterEvolutionTemple : MasterMapObject
	{
	}

	[Serializable]
	public class MasterMagicTemple : MasterMapObject
	{
		public int releaseDragonLv{get;set;}
		public int dinosaurAttributeId{get;set;}
		public int grade{get;set;}
		public int upgrade{get;set;}
		public int upgradeLv{get;set;}
		public int upgradeAttributeId{get;set;}
		public int upgradeCount{get;set;}
	}
	
	[Serializable]
	public class MasterMelranorMansion : MasterMapObject
	{
	}
	
	[Serializable]
	public class MasterStorageStatus
	{
		public int boostRate{get;set;}
		public int buildingTime{get;set;}
		public int cost{get;set;}
	}
	
	[Serializable]
	public class MasterNameList
	{
		public int id{get;set;}
		public string name{get;set;}
	}
	
	[Serializable]
	public class MasterFood
	{
		public int id{get;set;}
		public string name{get;set;}
		public int upgrade{get;set;}
		public int foodQuantity{get;set;}
		/// <summary>
		/// MasterFood does not derive from MasterMapObject. Its coinsToBuy, buildTime and
		/// releaseArea are plain properties, stored as written.
		/// </summary>
		public int coinsToBuy{get;set;}
		public int buildTime{get;set;}
		public int exp{get;set;}
		public string prefabPath{get;set;}
		public int unlockCost{get;set;}
		public int releaseArea{get;set;}
	}

	[Serializable]
	public class PurchaseItem
	{
		/// <summary>os: 1 iOS, 2 Android (Util.osJudgment), 0 both</summary>
		public enum OS_TYPE { BOTH = 0 }
		public int id{get;set;}
		public string name{get;set;}
		public int appkind{get;set;}
		public int buyKind{get;set;}
		private int _amount;
		/// <summary>
		/// amount is the only XOR-backed property of PurchaseItem. price and the other fields are
		/// stored as written.
		/// </summary>
		public int amount {
			get { return _amount ^ 792469950; }
			set { _amount = value ^ 792469950; }
		}

		public string productID{get;set;}
		public float price{get;set;}
		public int sellFlag{get;set;}
		public int order{get;set;}
		public int deal{get;set;}
		public int bonus{get;set;}
		public int sale{get;set;}
		public string localCountryCode{get;set;}
		public double valueRate{get;set;}
		public int[] valueRateLV{get;set;}
		public double[] valueRateValue{get;set;}
		public string aValue{get;set;}

		/// <summary>
		/// Only BOTH = 0 is named in OS_TYPE, so the 1 and 2 listed in its comment appear only as
		/// raw ints in os.
		/// </summary>
		public int os{get;set;}
		public int uiKind{get;set;}

		public int countMin{get;set;}
		public int remainTime{get;set;}
		public string[] originalData{get;set;}
		public int[] appearanceCondition{get;set;}
		public string prefabPath{get;set;}
	}

	/// <summary>
	/// ショップ
	/// </summary>
	[Serializable]
	public class MasterPurchase
	{
		public PurchaseItem[] items{get;set;}
	}

	[Serializable]
	public class MasterPlayerLevelLimit
	{
		public int id{get;set;}
		public int foodHouseLimit{get;set;}
		public int habitatLimit{get;set;}
		public int coinPotLimit{get;set;}
		public int energyLimit{get;set;}
		public int friendLimit{get;set;}
		public int eggStorageLimit{get;set;}
		public int treasureStorageLimit{get;set;}
		public int ticketStorageLimit{get;set;}
	}

	[Serializable]
	public class ExpandCondition
	{
		public int id{get;set;}
		public int no{get;set;}
		public string name{get;set;}
		public int level{get;set;}
		public int releaseArea{get;set;}
		public int cost{get;set;}
		public int expandTime{get;set;}
		public int exp{get;set;}
		public int obstacleCount{get;set;}
		public int expansionFlag{get;set;}
		public string info{get;set;}
		public string completeInfo{get;set;}
		public int sellFlag{get;set;}
		public int skipJewel{get;set;}
	}
	
	[Serializable]
	public class MasterExpand
	{
		/// <summary>
		/// MasterExpand and MasterExpandSpecial have the same shape, an array of ExpandCondition.
		/// In ExpandCondition, level, releaseArea and cost are plain ints, unlike the same names in
		/// MasterMapObject.
		/// </summary>
		public ExpandCondition[]	expandConditions{get;set;}
	}
	
	[Serializable]
	public class MasterExpandSpecial
	{
		public ExpandCondition[]	expandConditions{get;set;}
	}

	public class MasterPlayerLvUpTotalExp
	{
		public int id{get;set;}
		public int level{get;set;}
		public int nesExp{get;set;}
	}

	public class Motion
	{
		/// <summary>開始から終了までのフレーム間隔</summary>
		public int[] startFlame{get;set;}

		/// <summary>終了から開始までのフレーム間隔</summary>
		public int[] endFlame{get;set;}
	}
	
	/// <summary>
	/// count is the only long among the goal values. The DateTime members read as DateTime.MinValue
	/// until they are set.
	/// </summary>
	public class MasterGoal
	{
		/// <summary>ID 1-999:表示メインゴール 1001以上:表示サブゴール</summary>
		public int id{get;set;}
		
		/// <summary>複数のゴールが同時達成した場合の優先順位</summary>
		public int priority{get;set;}

		/// <summary>特性 ゴールのリセットや、保存する猶予など細かい条件判定用</summary>
		public int feature{get;set;}
		
		/// <summary>レベル メインゴールのみで使用してID決定に使用する</summary>
		public int level{get;set;}
		
		/// <summary>複数レベルを持つメインゴールの最大レベル</summary>
		public int maxLevel{get;set;}
		
		/// <summary>リーグIDを左に下駄はき</summary>
		public int leagueId{get;set;}
		
		/// <summary>クリアしたら解放されるエリア番号</summary>
		public int expand{get;set;}
		
		/// <summary>家作るのところで、解放するときに必要なエリア番号 -1で入手方法なしとなる</summary>
		public int releaseArea{get;set;}
		
		// 外部キー
		/// <summary>ゴールサブタイトル</summary>
		public string title{get;set;}

		/// <summary>ゴール内容</summary>
		public string subject{get;set;}
		
		/// <summary>ゴールの種類</summary>
		public int type{get;set;}
		
		/// <summary>リセット属性の種類</summary>
		public int attribute{get;set;}
		
		/// <summary>目的回数</summary>
		public long count{get;set;}
		
		/// <summary>ゴールアイコン</summary>
		public int icon{get;set;}
		
		/// <summary>ゴール達成時の報酬</summary>
		public string completeCaption{get;set;}
		
		/// <summary>獲得経験値　初回１０％多くなるのは別処理で計算されます</summary>
		public int acqExp{get;set;}

		/// <summary>獲得コイン</summary>
		public int acqCoin{get;set;}

		/// <summary>獲得フード</summary>
		public int acqFood{get;set;}

		/// <summary>獲得クリスタル</summary>
		public int acqJewel{get;set;}

		/// <summary>獲得エッグ</summary>
		public int acqEgg{get;set;}

		/// <summary>獲得ヒントボール</summary>
		public int acqHint{get;set;}
		
		// 通信管理
		/// <summary>親ID根っこに行ったら-1</summary>
		public int[] parentId{get;set;}
		
		/// <summary>期間限定ゴールで使用開始日</summary>
		public DateTime termGoalBeginDate{get;set;}

		/// <summary>期間限定ゴールで使用終了日</summary>
		public DateTime termGoalEndDate{get;set;}

		/// <summary>達成したら条件が変わるゴール | 0:変動しない 1:NEC回数 2:NEC龍 3:NEC日数 4:チュートリアル</summary>
		public int limitGoal{get;set;}

		/// <summary>達成したら条件が変わるゴール | 0:変動しない 1:NEC回数 2:NEC龍 3:NEC会数</summary>
		public int limitGoalTime{get;set;}
		
		/// <summary>達成したら条件が変わるゴール | 0:変動しない 1:NEC回数 2:NEC龍 3:NEC会数</summary>
		public int limitGoalFileId{get;set;}
		
		/// <summary>ゴールスキップで使用される宝石の数</summary>
		public int skipJewel{get;set;}

		/// <summary>ゴール報酬が付与されるタイミング</summary>
		public int rewardGoalType{get;set;}

		/// <summary>報酬付与時刻</summary>
		public DateTime rewardGoalBeginTime{get;set;}
	}
	
	/// <summary>
	/// Pairs a Type number with an array of goals. items stays null until it is assigned.
	/// </summary>
	public class MasterGoalJsonFormat
	{
		public int Type{get;set;}
		public MasterGoal[]items{get;set;}
	}
}
