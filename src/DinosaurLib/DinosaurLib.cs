/*
 * Plain data classes for master and event data, holding only public auto-properties or fields and
 * no logic. Several form trees: a top-level class holds arrays of item classes, as MasterJackPot
 * over JackPotItem, MasterAttributeFood and MasterStone over their detail rows, and
 * MasterGuildTreasure over infos, patterns and items. Members start at the language defaults of
 * zero, false and null.
 */
namespace DinosaurLib
{
	public class MasterAchievementItem
	{
		public int id{ get; set;}
		public string achievementId{ get; set;}
		public long count{ get; set;}
	}

	[System.Serializable]
	public class JackPotItem
	{
		/// <summary>
		/// Rates come in pairs, one Half and one Sec30 value for each of four groups.
		/// </summary>
		public int rateHalf{ get; set;}
		public int rateSec30{ get; set;}
		public int normalFoodRateHalf{ get; set;}
		public int normalFoodRateSec30{ get; set;}
		public int attributeFoodRateHalf{ get; set;}
		public int attributeFoodRateSec30{ get; set;}
		public int attributeAgingFoodRateHalf{ get; set;}
		public int attributeAgingFoodRateSec30{ get; set;}
	}

	[System.Serializable]
	public class MasterJackPot{
		public JackPotItem[] jackPotItems{ get; set;}

	}

	/// <summary>
	/// Public fields rather than properties, which Unity's serializer and JsonUtility read; they do
	/// not serialize auto-properties.
	/// </summary>
	[System.Serializable]
	public class MasterAnnouncement
	{
		public int id;
		public int visible;
		public string announce;
	}

	[System.Serializable]
	public class MasterSystemAnnouncement
	{
		public string title;
		public string announce;
		/// <summary>
		/// enable and visible are ints here, unlike the bool enable in the hint classes.
		/// </summary>
		public int enable;
	}

	/// <summary>
	/// Each row pairs two attribute ids, A and B, with a ratio and a result attribute id;
	/// BreedRareItem has the same shape for rare levels.
	/// </summary>
	public class BreedAttributeItem
	{
		public int unitDinoAttributeIdA{ get; set;}
		public int unitDinoAttributeIdB{ get; set;}
		public int ratio{ get; set;}
		public int resultDinoAttributeId{ get; set;}
	}

	public class BreedRareItem
	{
		public int unitDinoRareLvA{ get; set;}
		public int unitDinoRareLvB{ get; set;}
		public int ratio{ get; set;}
		public int resultDinoRareLv{ get; set;}
	}
	
	public class MasterBreedBase{
	
		/// <summary>
		/// Two separate tables, one over attribute pairs and one over rare level pairs.
		/// </summary>
		public BreedAttributeItem[] breedAttributeItems{ get; set;}
		public BreedRareItem[] breedRareItems{ get; set;}
	}

	public class MasterBreedEpicException
	{
		public int unitDinoMasIdA{ get; set;}
		public int unitDinoMasIdB{ get; set;}
	}

	/// <summary>
	/// Single-input counterparts of the breed rows: one attribute id or rare level in, a ratio and
	/// a result out.
	/// </summary>
	public class ExploreCampAttributeItem
	{
		public int unitDinoAttributeId{ get; set;}
		public int ratio{ get; set;}
		public int resultDinoAttributeId{ get; set;}
	}

	public class ExploreCampRareItem
	{
		public int unitDinoRareLv{ get; set;}
		public int ratio{ get; set;}
		public int resultDinoRareLv{ get; set;}
	}
	
	public class MasterExploreCampBase{
		
		public ExploreCampAttributeItem[] exploreCampAttributeItems{ get; set;}
		public ExploreCampRareItem[] exploreCampRareItems{ get; set;}
	}

	public class ExBreedSpecialItem
	{
		public int creationFlag{ get; set;}
		public int unitDinosaurMasIdA{ get; set;}
		public int unitDinosaurMasIdB{ get; set;}
		public int ratio{ get; set;}
		public int pitch{ get; set;}
		public int leagueClassId{ get; set;}
	}

	/// <summary>
	/// One result master id with the array of parent pairs for it, each pair carrying its own
	/// ratio, pitch, creationFlag and leagueClassId.
	/// </summary>
	public class MasterExBreedSpecial
	{
		public int resultDinosaurMasId{ get; set;}
		public int specialCondition{ get; set;}
		public ExBreedSpecialItem[] exBreedSpecialItems{ get; set;}

	}

	public class EvolutionBreedItem
	{
		public int unitDinosaurMasIdA{ get; set;}
		public int unitDinosaurMasIdB{ get; set;}
		public int ratio{ get; set;}
	}

	/// <summary>
	/// Same layout as MasterExBreedSpecial, with each item reduced to a parent pair and a ratio.
	/// </summary>
	public class EvolutionBreed
	{

		public int resultDinosaurMasId{ get; set;}
		public int specialCondition{ get; set;}
		public EvolutionBreedItem[] evolutionBreedItems{ get; set;}
	}

	[System.Serializable]
	public class MasterDeleteObstacle{
		/// <summary>
		/// A public field, not a property, holding the ids as one array.
		/// </summary>
		public int[] deleteId;
	}

	public class MasterCollectionReward{
		public int id{ get; set;}
		public string title{ get; set; }
		public string info{ get; set; }
		public int iconNo{ get; set; }
		public int rewardJewel{ get; set; }
		/// <summary>
		/// Nested rows of a dragon id and a level.
		/// </summary>
		public MasterCollectionRewardNeedDragon[] needDragons{ get; set; }
	}

	public class MasterCollectionRewardNeedDragon{
		public int dragonId{ get; set; }
		public int level{ get; set; }
	}

	public class MasterLimitedDiscountInfo
	{
		public int id{ get; set; }
		public int masterID{ get; set; }
		/// <summary>
		/// Count and price come as min and max pairs; startTime and endTime are longs, not the
		/// DateTime values used in DailyBonusInfo.
		/// </summary>
		public int countMin{ get; set; }
		public int countMax{ get; set; }
		public int priceMin{ get; set; }
		public int priceMax{ get; set; }
		public int type{ get; set; }
		public int uiKind{ get; set; }
		public long startTime{ get; set; }
		public long endTime{ get; set; }
		public int availableCoin{ get; set; }
		public int availableJewel{ get; set; }
		public int availableFood{ get; set; }
		public int availableEgg{ get; set; }
		public int tutorialElapsedSec {get;set;}
		public string[] originalData{ get; set; }
	}

	public class MasterBreedingFirstList
	{
		public bool random{ get; set; }
		public int[] dragonIDs{ get; set; }
	}

	/// <summary>
	/// Adds no members, so it has exactly the shape of MasterBreedingFirstList.
	/// </summary>
	public class MasterEvolutionFirstList : MasterBreedingFirstList
	{
	}

	[System.Serializable]
	public class MasterBreedingBoostHint
	{
		/// <summary>
		/// Shares enable, resultDragonId, unitDragonIdA and B, kind and jewel with
		/// MasterBreedingHint and adds the boost fields.
		/// </summary>
		public bool enable{ get; set;}
		public int resultDragonId{ get; set;}
		public int unitDragonIdA{ get; set;}
		public int unitDragonIdB{ get; set;}
		public int jewel{ get; set;}
		public int kind{ get; set;}
		public int boostRemainTime{ get; set;}
		public int boostUpRate{ get; set;}
		public int maxBoostUp{ get; set;}
		public int boostUpgradeRate{ get; set;}
	}

	[System.Serializable]
	public class MasterBreedingHint
	{
		public bool enable{ get; set;}
		public int resultDragonId{ get; set;}
		public int unitDragonIdA{ get; set;}
		public int unitDragonIdB{ get; set;}
		public int kind{ get; set;}
		public int buy{ get; set;}
		public int jewel{ get; set;}
	}

	[System.Serializable]
	public class MasterBreedBoostCompound{
		public string name{ get; set;}
		public int startRatio{ get; set;}
		public int endRatio{ get; set;}
	}

	public class MasterArenaInfoMessage
	{
		public string seasonOffMessage{ get; set; }
		public string noLevelMessage{ get; set; }
		public string noLevelSeasonOff{ get; set; }
	}

	public class MasterDeviceChangeGuide
	{
		public string guideText{ get; set; }
	}

	[System.Serializable]
	public class MastermRankingPrize
	{
		/// <summary>
		/// Each row covers the ranks from rankMin to rankMax and lists one amount per resource.
		/// </summary>
		public int rankMin{ get; set; }
		public int rankMax{ get; set; }
		public int acqExp{ get; set; }
		public int acqCoin{ get; set; }
		public int acqFood{ get; set; }
		public int acqJewel{ get; set; }
		public int acqEgg{ get; set; }
	}

	[System.Serializable]
	public class MasterAttributeFood
	{
		public int kind{ get; set; }
		public MasterAttributeFoodDetail[] items{ get; set; }
	}

	public class MasterAttributeFoodDetail
	{
		public int id{ get; set; }
		public string name{ get; set; }
		public string seedName{ get; set; }
		public int attribute{ get; set; }
		public int foodQuantity{ get; set; }
		public int nesSeedMakingQuantity{ get; set; }
		public int agingFoodQuantity{ get; set; }
		public int seedMakingTime{ get; set; }
		public int foodMakingTime{ get; set; }
		public int agingFoodMakingTime{ get; set; }
		public int exp{ get; set; }
		public int enable{ get; set; }
	}

	public class MastermTicket
	{
		public int id{ get; set; }
		public string name{ get; set; }
		public string info{ get; set; }
		public int kind{ get; set; }
		public int aValue{ get; set; }
		public int bValue{ get; set; }
		public int cValue{ get; set; }
	}

	public class MastermTreasure
	{
		public int id{ get; set; }
		public string name{ get; set; }
		public string info{ get; set; }
		/// <summary>
		/// ticketIds and ticketRates are two separate int arrays.
		/// </summary>
		public int[] ticketIds{ get; set; }
		public int[] ticketRates{ get; set; }
		public int ticketMaxCount{ get; set; }
	}

	public class DailyBonusInfo
	{
		public int id{ get; set; }
		public System.DateTime beginDatetime{ get; set; }
		public System.DateTime endDatetime{ get; set; }
		/// <summary>
		/// A public field, while the other members of this class are properties.
		/// </summary>
		public DailyBonusInfoDetail[] infoDetails;
	}

	public class DailyBonusInfoDetail
	{
		public int attribute{ get; set; }
		public int count{ get; set; }
	}

	public class LeagueBonusEvent
	{
		public System.DateTime begin{ get; set; }
		public System.DateTime end{ get; set; }
		public int rate{ get; set; }
	}

	public class MasterStone
	{
		public int kind{ get; set; }
		public MasterStoneDetail[] items{ get; set; }
	}

	public class MasterStoneDetail
	{
		public int id{ get; set; }
		public string name{ get; set; }
		public int level{ get; set; }
		public int necStoneId{ get; set; }
		public int necCount{ get; set; }
		public int necCoinValue{ get; set; }
	}

	public class MasterMelranorMansionItem
	{
		public int id{ get; set;}
		public int itemKind{ get; set;}
		public int itemId{ get; set;}
		public int[] nesStoneIDs{ get; set;}
		public int[] nesStoneCount{ get; set;}
	}

	public class MasterGuildBase
	{
		public int rankingMatchId{get;set;}
		public System.DateTime rankingBeginDate{get;set;}
		public System.DateTime rankingEndDate{get;set;}
	}

	public class MasterGuildTreasure
	{
		public int id{get;set;}
		public int oldId{get;set;}
		public System.DateTime beginDate{get;set;}
		public System.DateTime endDate{get;set;}
		public System.DateTime nextBeginDate{get;set;}
		public int countdownBegin{get;set;}
		/// <summary>
		/// Top of a four-level tree: treasure, per-level info with point thresholds, patterns, then
		/// items with min and max value rates held as doubles.
		/// </summary>
		public MasterGuildTreasureInfo[] masterGuildTreasureInfos{get;set;}
	}

	public class MasterGuildTreasureInfo
	{
		public int level{get;set;}
		public int necPoint{get;set;}
		public int necTotalPoint{get;set;}
		public MasterGuildTreasurePattern[] masterGuildTreasurePatterns{get;set;}
	}

	public class MasterGuildTreasurePattern
	{
		public int pattern{get;set;}
		public MasterGuildTreasureItem[] masterGuildTreasureItems{get;set;}
	}

	public class MasterGuildTreasureItem
	{
		public int id{get;set;}
		public int kind{get;set;}
		public int masterID{get;set;}
		public int value{get;set;}
		public double minValueRate{get;set;}
		public double maxValueRate{get;set;}
	}

	public class MasterJewelPack
	{
		public int id{get;set;}
		public int jewelCost{get;set;}
		public int dragonId{get;set;}
		public int coinAmount{get;set;}
		public int foodAmount{get;set;}
		public int activeTime{get;set;}
		public int packValue{get;set;}
		public int dragonButton{get;set;}
		public int grade{get;set;}
	}
	
	public class MasterPurchaseDragonJewelAndProductId
	{
		public int id{get;set;}
		public int shopDragonSellJewelMin {get;set;}
		public int shopDragonSellJewelMax {get;set;}
		/// <summary>
		/// The product id is a string, unlike the int ids beside it.
		/// </summary>
		public string productID{get;set;}
	}
}
