/*
 * Defines the save-state model: a root PlayerData holding currency, collections, map view lists,
 * goals and battle data, plus a family of map-object records deriving from MapObjectData. Types
 * with only fields and auto properties are written field by field by the formatter. Types
 * implementing ISerializable write named keys in GetObjectData and read them back in a matching
 * (SerializationInfo, StreamingContext) constructor. Several counters are kept XOR-masked in
 * private fields: the mask is applied in each setter and removed in each getter, so callers see
 * plain numbers while the fields hold masked ones.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.Serialization;

using DinosaurLib;

namespace DinosaurLib
{
	/// <summary>
	/// Holds the three currency totals, each masked with the same 64-bit constant and capped at
	/// 999999999 on write. The class is not ISerializable, so the formatter stores the masked
	/// backing fields, and reading them back through the getters restores the plain values.
	/// </summary>
	[Serializable]
	public class PlayerStatusInfo
	{
		/// <summary>
		/// These are upper caps for the setters. Only the upper bound is checked, so a negative
		/// value is stored as given.
		/// </summary>
		private const long MAX_JEWELS = 999999999L;
		private const long MAX_COINS = 999999999L;
		private const long MAX_FOODS = 999999999L;

		private long _jewels;
		public long jewels {
			get{ return _jewels ^ 6861834082971886014L; }
			// The clamp runs on the plain value before masking. For example, setting 1500000000
			// stores the masked form of 999999999, and the getter then returns 999999999.
			set {
				_jewels = value;
				if (MAX_JEWELS < _jewels) {
					_jewels = MAX_JEWELS;
				}
				// XOR is its own inverse, so applying the same constant here and in the getter
				// gives back the value that was set. The setter and getter constants must stay
				// identical, or every stored total reads back as a different number.
				_jewels = _jewels ^ 6861834082971886014L;
			}
		}
		
		private long _coins;
		/// <summary>
		/// Uses the same clamp-then-mask steps as jewels, with MAX_COINS as the cap.
		/// </summary>
		public long coins {
			get{ return _coins ^ 6861834082971886014L; }
			set {
				_coins = value;
				if (MAX_COINS < _coins) {
					_coins = MAX_COINS;
				}
				_coins = _coins ^ 6861834082971886014L;
			}
		}
		
		private long _foods;
		/// <summary>
		/// Uses the same clamp-then-mask steps as jewels, with MAX_FOODS as the cap.
		/// </summary>
		public long foods {
			get{ return _foods ^ 6861834082971886014L; }
			set {
				_foods = value;
				if (MAX_FOODS < _foods) {
					_foods = MAX_FOODS;
				}
				_foods = _foods ^ 6861834082971886014L;
			}
		}

		public PlayerStatusInfo()
		{
		}
		
		/// <summary>
		/// Sets the starting balances through the setters, so they are clamped and masked. A new
		/// instance has zero backing fields, which the getters turn into the mask constant rather
		/// than zero, so call this or set each total before reading.
		/// </summary>
		public void gameInit()
		{
			jewels = 10L;
			coins = 500L;
			foods = 300L;
		}
	}
	
	/// <summary>
	/// Pairs a master id with a count and is the element type of most PlayerViewManage arrays.
	/// </summary>
	[Serializable]
	public class PlayerViewItem
	{
		
		public PlayerViewItem()
		{
		}
		
		public int masterId { get; set; }
		
		public int referCount { get; set; }
	}
	
	/// <summary>
	/// Groups per-category arrays of PlayerViewItem; factory alone is a plain int array. Nothing is
	/// allocated here, so each array stays null until assigned, including after PlayerData.init
	/// creates an instance.
	/// </summary>
	[Serializable]
	public class PlayerViewManage
	{
		public PlayerViewManage()
		{
		}
		
		public PlayerViewItem[] eggs { get; set; }
		public PlayerViewItem[] eggStorage { get; set; }
		public PlayerViewItem[] habitats { get; set; }
		public PlayerViewItem[] decorations { get; set; }
		public PlayerViewItem[] expansion { get; set; }
		public int[] factory { get; set; }
		public PlayerViewItem[] foods { get; set; }
		public PlayerViewItem[] storages { get; set; }
		public PlayerViewItem[] expansionSpecial { get; set; }
		public PlayerViewItem[] battleItems { get; set; }
		public PlayerViewItem[] shrines { get; set; }
	}
	
	/// <summary>
	/// Holds five integer counters written and read under fixed key names. The key strings in
	/// GetObjectData and in the constructor must match exactly. SerializationInfo.GetValue throws
	/// SerializationException for a missing key, so a stream written without one of these keys
	/// cannot be read here.
	/// </summary>
	[Serializable]
	public class PlayerNotification : ISerializable
	{
		public PlayerNotification()
		{

		}

		/// <summary>
		/// The formatter calls this during deserialization. Values are looked up by name, so the
		/// order of these lines does not matter, only the key names and the types.
		/// </summary>
		public PlayerNotification(SerializationInfo info, StreamingContext ctxt)
		{
			gift = (int)info.GetValue("gift", typeof(int));
			explore = (int)info.GetValue("explore", typeof(int));
			eggs = (int)info.GetValue("eggs", typeof(int));
			habitats = (int)info.GetValue("habitats", typeof(int));
			breed = (int)info.GetValue("breed", typeof(int));
		}

		public int gift {get; set;}
		public int explore {get; set;}
		public int eggs {get; set;}
		public int habitats {get; set;}
		public int breed {get; set;}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("gift", gift);
			info.AddValue("explore", explore);
			info.AddValue("eggs", eggs);
			info.AddValue("habitats", habitats);
			info.AddValue("breed", breed);
		}
	}

	/// <summary>
	/// Holds one goal's progress entry, stored by string key inside PlayerGoalJsonFormat.items and
	/// written field by field.
	/// </summary>
	[Serializable]
	public class PlayerGoalInfo
	{
		public PlayerGoalInfo()
		{
			
		}
		
		public int id {get; set;}
		
		public int finish {get; set;}
		
		public long count { get; set; }
		
		public int show {get; set;}
		
		public DateTime viewTime {get; set;}
	}
	
	/// <summary>
	/// Holds a type number and a string-keyed map of PlayerGoalInfo. The map is null until
	/// assigned.
	/// </summary>
	[Serializable]
	public class PlayerGoalJsonFormat
	{
		public PlayerGoalJsonFormat()
		{

		}
		
		public int Type {get; set;}
		
		public Dictionary<string, PlayerGoalInfo> items { get; set; }
	}
	
	/// <summary>
	/// This type is marked [Serializable]. It is used directly from PlayerData, which is
	/// serialized by the formatter.
	/// </summary>
	[Serializable]
	public class ExpansionInfo
	{
		public ExpansionInfo()
		{
			
		}
		
		public int no {get; set;}
		
		public int status {get; set;}
		
		public DateTime buildBeginDateTime {get; set;}
	}
	
	/// <summary>
	/// Holds a public array of ExpansionInfo that stays null until assigned.
	/// </summary>
	[Serializable]
	public class ExpansionSpecialData
	{
		public ExpansionInfo[] items;
		
		public ExpansionSpecialData()
		{
			
		}
	}	
	
	/// <summary>
	/// Pairs an event number with an item number. PlayerData keeps a list of these in
	/// playerGoalsCompleteItems.
	/// </summary>
	[Serializable]
	public class GoalsItem
	{
		public GoalsItem()
		{
			
		}
		
		public int eventNo {get; set;}
		
		public int itemsNo {get; set;}
	}
	
	/// <summary>
	/// Holds an id with a timestamp. PlayerData keeps lists of these in hatchGoalInfo and
	/// brGoalInfo.
	/// </summary>
	[Serializable]
	public class RewardGoalInfo
	{
		public RewardGoalInfo()
		{
		}
		
		public int id { get; set; }
		
		public DateTime time { get; set; }
	}
	
	/// <summary>
	/// This is the root of the save state. It is not ISerializable, so the formatter writes every
	/// instance field: the auto-property backing fields, the masked private ints and the public
	/// statusInfo field. Nested types that implement ISerializable write themselves through their
	/// own GetObjectData. Renaming a field changes the names the formatter writes and expects to
	/// read.
	/// </summary>
	[Serializable]
	public class PlayerData
	{
		public PlayerData()
		{

		}

		public int playerNo { get; set; }

		public int type { get; set; }
		
		public int totalExp { get; set; }
		
		public int clearAreaId { get; set; }
		
		public int tutorialEnd {get; set; }
		
		public int battleItemtutorialEnd { get; set; }
		
		public string playerName { get; set; }
		
		public int tutorialClearId { get; set; }
		
		public PlayerViewManage playerViewManege { get; set; }
		
		public int[] dinosaurCollections { get; set; }
		
		public int[] dinosaurCollectionViewManages { get; set; }
		
		/// <summary>
		/// DinosaurData implements ISerializable, so each element here is written through its own
		/// GetObjectData even though PlayerData itself is written field by field.
		/// </summary>
		public DinosaurData[] dinosaurCollectionDetails {get; set;} 
		
		public ExpansionInfo expansionInfo {get; set;}
		
		public ExpansionSpecialData expansionSpecialData {get; set;}

		public PlayerNotification playerNotification {get; set;}
		
		public DateTime lastPlayTime {get; set;}
		
		public int friendGiftSendCount {get; set;}
		
		public DateTime friendGiftCheckTime {get; set;}
		
		public List<PlayerFriendData> friendGiftSendList {get; set;}
		
		public List<int> friendRequestViewList {get; set;}
		
		public int jackPotActionCount {get; set;}
	
		public List<GoalsItem> playerGoalsCompleteItems {get; set;}
		
		public int collectionExclamationMark {get; set;}
		
		public int purchaseFlag {get; set;}
		
		public Dictionary<string, StarterPackStatus> starterPackStatuses {get; set;}
		
		public int versionCode {get; set;}

		public int[] hintPurchase {get; set;}
		
		public int[] seeAnnounces {get; set;}
		
		public int[] collectionReward {get; set;}
		
		public int[] collectionRewardViewManages {get; set;}
		
		public RewardViewNeedDragon[] collectionRewardViewNeedDragon {get; set;}
		
		public int[] collectionRewardComp {get; set;}
		
		public int[] hatchGoal {get; set;}
		
		public int[] breedingSpeedUpGoal {get; set;}

		public List<RewardGoalInfo> hatchGoalInfo {get; set;}

		public List<RewardGoalInfo> brGoalInfo {get; set;}
		
		public BreedHintBoost[] breedHintBoosts {get; set;}
		
		public int[] breedHintBoostViewManages {get; set;}
		
		public int[] breedHintPurchase {get; set;}
		
		public Dictionary<string, BreedRateUpTicketBoost> breedRateUpTicketBoosts {get; set;}
		
		public DateTime[] levelUpTime { get; set; }
		
		public List<DinosaurData> bugRemoveDinosaurData {get; set;}	
		
		public ItemData itemData {get; set;}
		
		public BattleAreaInfoData[] battleAreaInfoDatas {get; set;}
		
		public BattleMemberData[] battleMemberData {get; set;}
		
		public DateTime energyUpdateTime {get; set;}

		/// <summary>
		/// nowEnergy, nowArenaOrb and actionPoint share one 32-bit mask applied the same way in
		/// setter and getter. Callers therefore see plain values, while the backing field, and so
		/// the serialized field, holds the masked one.
		/// </summary>
		private int _nowEnergy;
		public int nowEnergy {
			get{ return _nowEnergy ^ 792469950; }
			set { _nowEnergy = value ^ 792469950; }
		}
		
		public DateTime arenaOrbUpdateTime {get; set;}
		
		private int _nowArenaOrb;
		public int nowArenaOrb {
			get{ return _nowArenaOrb ^ 792469950; }
			set { _nowArenaOrb = value ^ 792469950; }
		}
		
		public List<int> havingStorageEggs {get; set;}
		
		public List<MapItemData> havingStorageTreasures {get; set;}
		
		public List<MapItemData> havingStorageTickets {get; set;}
		
		public List<FirstBreeding> firstBreedHistories {get; set;}
		
		public List<FirstEvolution> firstEvolutionHistories {get; set;}
		
		public List<int> firstBreedListHistories {get; set;}
		
		public List<int> firstEvolutionListHistories {get; set;}
		
		public List<int> discountPackDiscountBillingLists {get; set;}
		
		public DateTime tutorialEndeTime {get; set;}
		
		public DateTime movieEndTime {get; set;}
		
		public int[] jewelPackStatus {get; set;}
		
		public int arenaViewCount {get; set;}
		
		public int leagueViewCount {get; set;}
		
		public DailyBonusData dailyBonusData {get; set;}
		
		public int tapjoyAwardFlag {get; set;}
		
		public StoneData[] stoneData {get; set;}
		
		public GuildData guildData {get; set;}
		
		public List<int> guildFriendCheckedMessage {get; set;}
		
		public int[] attributeFoods {get; set;}

		private int _actionPoint;
		public int actionPoint {
			get{ return _actionPoint ^ 792469950; }
			set { _actionPoint = value ^ 792469950; }
		}

		public bool friendInviteAccess {get; set;}

		/// <summary>
		/// This is a public field, not a property, so it is serialized under its own name. init
		/// replaces it with a new PlayerStatusInfo whose backing fields are zero.
		/// </summary>
		public PlayerStatusInfo statusInfo;
		
		/// <summary>
		/// Assigns empty arrays and new containers to a subset of members, so code reading them
		/// gets empty collections instead of null. Members not set here keep their defaults: null
		/// references and zero numbers. DateTime.FromBinary(0) gives the zero-tick DateTime with
		/// Unspecified kind as the tutorial end time.
		/// </summary>
		public void init ()
		{
			this.dinosaurCollections = new int[0];
			this.dinosaurCollectionViewManages = new int[0];
			this.hintPurchase = new int[0];
			this.seeAnnounces = new int[0];
			this.playerNotification = new PlayerNotification ();
			this.statusInfo = new PlayerStatusInfo ();
			this.playerViewManege = new PlayerViewManage ();
			this.collectionExclamationMark = 0;
			this.tutorialEndeTime = DateTime.FromBinary(0);
			this.breedHintBoosts = new BreedHintBoost[0];
			this.breedHintBoostViewManages = new int[0];
			this.breedRateUpTicketBoosts = new Dictionary<string, BreedRateUpTicketBoost>();
			this.dailyBonusData = new DailyBonusData();
		}
	}

	/// <summary>
	/// Holds league progress: match id, class update time, battle count, and previous and current
	/// ranking snapshots for the player, top players and clans. It is written field by field.
	/// </summary>
	[Serializable]
	public class LeagueData
	{
		public LeagueData()
		{

		}

		public int leagueMatchId {get; set;}

		public DateTime leagueClassUpdateTime{get; set;}

		public int battleCount{get; set;}

		public LeagueRanking preMyLeagueRanking {get; set;}

		public LeagueRanking comMyLeagueRanking {get; set;}

		public LeagueRanking preTopPlayerRanking {get; set;}

		public LeagueRanking comTopPlayerRanking {get; set;}

		public ClanMasterRanking preClanRanking {get; set;}

		public ClanMasterRanking comClanRanking {get; set;}

	}
	
	/// <summary>
	/// Represents one dinosaur, identified by the DateTime in no rather than by an integer. It
	/// writes and reads its members under named keys.
	/// </summary>
	[Serializable]
	public class DinosaurData : ISerializable
	{
		/// <summary>
		/// These are the masked backing stores for exp and status. They are never written directly,
		/// because GetObjectData decides what is serialized.
		/// </summary>
		private int _exp;
		private int _status;

		public DinosaurData()
		{

		}

		/// <summary>
		/// exp and status pass through their setters here, so the plain values read from the stream
		/// are masked again in memory. GetObjectData writes them through the getters, so this
		/// type's stream holds plain values, unlike the masked fields written for PlayerData.
		/// </summary>
		public DinosaurData(SerializationInfo info, StreamingContext ctxt)
		{
			no = (DateTime)info.GetValue("no", typeof(DateTime));
			dinosaurMasId = (int)info.GetValue("dinosaurMasId", typeof(int));
			exp = (int)info.GetValue("exp", typeof(int));
			status = (int)info.GetValue("status", typeof(int));
			dinosaur_name = (string)info.GetValue("dinosaur_name", typeof(string));
			habitatNo = (int)info.GetValue("habitatNo", typeof(int));
			dinosaurBattleData = (DinosaurBattleData)info.GetValue("dinosaurBattleData", typeof(DinosaurBattleData));
		}
		
		public DateTime no {get; set;}
		
		public int dinosaurMasId {get; set;} 
		
		public int exp { 
			get { return _exp ^ 792469950; } 
			set { _exp = value ^ 792469950; } 
		}
		
		public int status {
			get { return _status ^ 792469950; } 
			set { _status = value ^ 792469950; } 
		}
		
		public string dinosaur_name {get; set;} 
		
		public int habitatNo {get; set;}
		
		public DinosaurBattleData dinosaurBattleData {get; set;}

		/// <summary>
		/// Writes each member under the same key the constructor reads. An exception is logged
		/// through DebugPlayMode.Log and not rethrown, so serialization continues with only the
		/// keys added before the failure. Reading that object back then throws at the first missing
		/// key.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			try {
				info.AddValue("no", no);
				info.AddValue("dinosaurMasId", dinosaurMasId);
				info.AddValue("exp", exp);
				info.AddValue("status", status);
				info.AddValue("dinosaur_name", dinosaur_name);
				info.AddValue("habitatNo", habitatNo);
				info.AddValue("dinosaurBattleData", dinosaurBattleData);

			} catch(Exception e) {
				DebugPlayMode.Log("DinosaurData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Common record for a placed map object: number, master id, X/Z position, status, jackpot,
	/// expandVer and build start time. Each subclass chains to base(info, ctxt) and
	/// base.GetObjectData before its own keys. Subclass keys must not reuse these eight names,
	/// since SerializationInfo.AddValue throws on a duplicate name.
	/// </summary>
	[Serializable]
	public class MapObjectData : ISerializable
	{
		public MapObjectData()
		{

		}

		public MapObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			no = (int)info.GetValue("no", typeof(int));
			masterId = (int)info.GetValue("masterId", typeof(int));
			posX = (double)info.GetValue("posX", typeof(double));
			posZ = (double)info.GetValue("posZ", typeof(double));
			status = (int)info.GetValue("status", typeof(int));
			jackpot = (int)info.GetValue("jackpot", typeof(int));
			expandVer = (int)info.GetValue("expandVer", typeof(int));
			buildBeginDateTime = (DateTime)info.GetValue("buildBeginDateTime", typeof(DateTime));
		}
		
		public int no {get; set;}
		public int masterId {get; set;} 
		public double posX {get; set;} 
		public double posZ {get; set;} 
		public int status {get; set;}


		public int jackpot {get; set;} 
		public int expandVer {get; set;} 
		
		public DateTime buildBeginDateTime {get; set;} 

		/// <summary>
		/// This method is not virtual, and each subclass hides it with its own public
		/// GetObjectData. Because each subclass also names ISerializable in its declaration, the
		/// interface maps to the subclass method, which is the one the formatter calls. Dropping
		/// ISerializable from a subclass declaration would leave only these base keys written.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("no", no);
			info.AddValue("masterId", masterId);
			info.AddValue("posX", posX);
			info.AddValue("posZ", posZ);
			info.AddValue("status", status);
			info.AddValue("jackpot", jackpot);
			info.AddValue("expandVer", expandVer);
			info.AddValue("buildBeginDateTime", buildBeginDateTime);
		}
	}	
	
	/// <summary>
	/// Adds a list of dinosaur DateTime numbers, a saved coin amount, an event time and a build
	/// speed-up value to the base keys.
	/// </summary>
	[Serializable]
	public class HabitatData : MapObjectData, ISerializable
	{
		public HabitatData()
		{

		}

		public HabitatData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			// The list travels as an array. A null written by GetObjectData comes back as null
			// here, so dinosaurNo stays null rather than becoming an empty list.
			DateTime[] dinosaurNoArray = (DateTime[])info.GetValue("dinosaurNo", typeof(DateTime[]));
			dinosaurNo = null;
			if (dinosaurNoArray != null) {
				dinosaurNo = new List<DateTime>(dinosaurNoArray);
			}
			savingCoin = (int)info.GetValue("savingCoin", typeof(int));
			eventTime = (DateTime)info.GetValue("eventTime", typeof(DateTime));
			buildSpeedUpTime = (int)info.GetValue("buildSpeedUpTime", typeof(int));
		}
		
		public List<DateTime> dinosaurNo {get; set;} 
		public int savingCoin {get; set;}
		public DateTime eventTime {get; set;}
		public int buildSpeedUpTime {get; set;}

		/// <summary>
		/// The base keys are written outside the try, so a failure there propagates, while a
		/// failure adding the subclass keys is logged and swallowed.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				if (dinosaurNo != null) {
					// ToArray copies the list into a new array, so later changes to dinosaurNo do
					// not alter what was handed to the formatter.
					info.AddValue("dinosaurNo", dinosaurNo.ToArray());
				} else {
					// Writing null keeps the key present, which the constructor relies on because
					// GetValue throws when a key is absent.
					info.AddValue("dinosaurNo", null);
				}
				info.AddValue("savingCoin", savingCoin);
				info.AddValue("eventTime", eventTime);
				info.AddValue("buildSpeedUpTime", buildSpeedUpTime);

			} catch(Exception e) {
				DebugPlayMode.Log("HabitatData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	[Serializable]
	public class DecorationData : MapObjectData, ISerializable
	{
		public DecorationData()
		{

		}

		/// <summary>
		/// This type adds no keys. The constructor and GetObjectData still exist because a type
		/// implementing ISerializable must provide its own deserialization constructor;
		/// constructors are not inherited.
		/// </summary>
		public DecorationData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
		}
	}

	/// <summary>
	/// One slot inside a NestData, holding hatching state, start time, speed-up value and kind. The
	/// public field neo is written and read under the key neo alongside the properties.
	/// </summary>
	[Serializable]
	public class NestItem : ISerializable
	{
		public int neo;

		public NestItem()
		{

		}

		public NestItem(SerializationInfo info, StreamingContext ctxt)
		{
			dinosaurMasId = (int)info.GetValue("dinosaurMasId", typeof(int));
			hatching = (int)info.GetValue("hatching", typeof(int));
			index = (int)info.GetValue("index", typeof(int));
			hatchingBeginDateTime = (DateTime)info.GetValue("hatchingBeginDateTime", typeof(DateTime));
			hatchingSpeedUpTime = (int)info.GetValue("hatchingSpeedUpTime", typeof(int));
			getDinosaurKind = (int)info.GetValue("getDinosaurKind", typeof(int));
			neo = (int)info.GetValue("neo", typeof(int));
		}
		
		public int dinosaurMasId {get; set;} 
		public int hatching {get; set;}
		public int index {get; set;} 
		public DateTime hatchingBeginDateTime {get; set;} 
		public int hatchingSpeedUpTime {get; set;} 
		public int getDinosaurKind {get; set;}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			try {
				info.AddValue("dinosaurMasId", dinosaurMasId);
				info.AddValue("hatching", hatching);
				info.AddValue("index", index);
				info.AddValue("hatchingBeginDateTime", hatchingBeginDateTime);
				info.AddValue("hatchingSpeedUpTime", hatchingSpeedUpTime);
				info.AddValue("getDinosaurKind", getDinosaurKind);
				info.AddValue("neo", neo);
				
			} catch(Exception e) {
				DebugPlayMode.Log("NestItem GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Adds breeding state, its start time, a speed-up value, the two base DateTime numbers and the
	/// result master id to the base keys.
	/// </summary>
	[Serializable]
	public class LabData : MapObjectData, ISerializable
	{
		public LabData()
		{

		}

		public LabData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			breeding = (int)info.GetValue("breeding", typeof(int));
			breedingBeginDateTime = (DateTime)info.GetValue("breedingBeginDateTime", typeof(DateTime));
			breedingSpeedUpTime = (int)info.GetValue("breedingSpeedUpTime", typeof(int));
			baseADinosaurId = (DateTime)info.GetValue("baseADinosaurId", typeof(DateTime));
			baseBDinosaurId = (DateTime)info.GetValue("baseBDinosaurId", typeof(DateTime));
			resultDinosaurMasId = (int)info.GetValue("resultDinosaurMasId", typeof(int));
		}
		
		public int breeding {get; set;}
		public DateTime breedingBeginDateTime {get; set;}
		public int breedingSpeedUpTime {get; set;}
		public DateTime baseADinosaurId {get; set;} 
		public DateTime baseBDinosaurId {get; set;} 
		public int resultDinosaurMasId {get; set;}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("breeding", breeding);
				info.AddValue("breedingBeginDateTime", breedingBeginDateTime);
				info.AddValue("breedingSpeedUpTime", breedingSpeedUpTime);
				info.AddValue("baseADinosaurId", baseADinosaurId);
				info.AddValue("baseBDinosaurId", baseBDinosaurId);
				info.AddValue("resultDinosaurMasId", resultDinosaurMasId);
				
			} catch(Exception e) {
				DebugPlayMode.Log("LabData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	[Serializable]
	public class NestData : MapObjectData, ISerializable
	{
		public NestData()
		{

		}

		public NestData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			// The items travel as a NestItem array, and each element is written through
			// NestItem.GetObjectData. A stored null gives a null list rather than an empty one.
			NestItem[] nestItemArray = (NestItem[])info.GetValue("dinosaurDatas", typeof(NestItem[]));
			dinosaurDatas = null;
			if (nestItemArray != null) {
				dinosaurDatas = new List<NestItem>(nestItemArray);
			}
		}
		
		public List<NestItem> dinosaurDatas {get; set;} 

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				// Null is written explicitly so the key always exists for the constructor's
				// GetValue.
				if (dinosaurDatas != null) {
					info.AddValue("dinosaurDatas", dinosaurDatas.ToArray());
				} else {
					info.AddValue("dinosaurDatas", null);
				}
			} catch(Exception e) {
				DebugPlayMode.Log("HabitatData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Adds food master id, making, research, making start time and food type. The write order
	/// differs from the read order, which does not matter because values are looked up by name.
	/// </summary>
	[Serializable]
	public class FoodHouseData : MapObjectData, ISerializable
	{
		public FoodHouseData()
		{

		}

		public FoodHouseData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			foodMasId = (int)info.GetValue("foodMasId", typeof(int));
			making = (int)info.GetValue("making", typeof(int));
			research = (int)info.GetValue("research", typeof(int));
			makingBeginDateTime = (DateTime)info.GetValue("makingBeginDateTime", typeof(DateTime));
			foodType = (int)info.GetValue("foodType", typeof(int));
		}
		
		public int foodMasId {get; set;} 
		public int making {get; set;} 
		public DateTime makingBeginDateTime {get; set;}
		public int research {get; set;} 
		public int foodType {get; set;}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("foodMasId", foodMasId);
				info.AddValue("making", making);
				info.AddValue("research", research);
				info.AddValue("makingBeginDateTime", makingBeginDateTime);
				info.AddValue("foodType", foodType);
				
			} catch(Exception e) {
				DebugPlayMode.Log("FoodHouseData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Adds a canceling state and its start time to the base keys.
	/// </summary>
	[Serializable]
	public class ObstacleData : MapObjectData, ISerializable
	{
		public ObstacleData()
		{

		}

		public ObstacleData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			canceling = (int)info.GetValue("canceling", typeof(int));
			cancelingBeginDateTime = (DateTime)info.GetValue("cancelingBeginDateTime", typeof(DateTime));
		}
		
		public int canceling {get; set;}
		public DateTime cancelingBeginDateTime {get; set;} 

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("canceling", canceling);
				info.AddValue("cancelingBeginDateTime", cancelingBeginDateTime);
			} catch(Exception e) {
				DebugPlayMode.Log("ObstacleData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Adds a saved coin count under savingCoin. HabitatData uses the same key name without
	/// conflict, because each object gets its own SerializationInfo.
	/// </summary>
	[Serializable]
	public class CoinPotData : MapObjectData, ISerializable
	{
		public CoinPotData()
		{
		}

		public CoinPotData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			savingCoin = (int)info.GetValue("savingCoin", typeof(int));
		}
		
		public int savingCoin {get; set;} 

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("savingCoin", savingCoin);
			} catch(Exception e) {
				DebugPlayMode.Log("CoinPotData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Adds the collect time to the base keys.
	/// </summary>
	[Serializable]
	public class JewelMineData : MapObjectData, ISerializable
	{
		public JewelMineData()
		{
		}

		public JewelMineData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			collectTime = (DateTime)info.GetValue("collectTime", typeof(DateTime));
		}
		
		public DateTime collectTime {get; set;} 

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("collectTime", collectTime);
			} catch(Exception e) {
				DebugPlayMode.Log("JewelMineData GetObjectData error e:" + e.ToString());
			}
		}
	}

	/// <summary>
	/// Adds an upgrade level to the base keys.
	/// </summary>
	[Serializable]
	public class StorageData : MapObjectData, ISerializable
	{
		public StorageData()
		{
		}

		public StorageData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			upgradeLevel = (int)info.GetValue("upgradeLevel", typeof(int));
		}
		
		public int upgradeLevel {get; set;} 

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("upgradeLevel", upgradeLevel);
			} catch(Exception e) {
				DebugPlayMode.Log("StorageData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Uses only the base keys and keeps the constructor that ISerializable deserialization
	/// requires.
	/// </summary>
	[Serializable]
	public class BreedingCaveData : MapObjectData, ISerializable
	{
		public BreedingCaveData()
		{
		}

		public BreedingCaveData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
		}
	}

	
	/// <summary>
	/// Adds evolution state, its start time, two base DateTime numbers and a result master id. The
	/// shared names match LabData's keys, which is allowed because the two are separate types.
	/// </summary>
	[Serializable]
	public class EvolutionTempleData : MapObjectData, ISerializable
	{
		public EvolutionTempleData()
		{
		}

		public EvolutionTempleData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			evolution = (int)info.GetValue("evolution", typeof(int));
			evolutionBeginDateTime = (DateTime)info.GetValue("evolutionBeginDateTime", typeof(DateTime));
			baseADinosaurId = (DateTime)info.GetValue("baseADinosaurId", typeof(DateTime));
			baseBDinosaurId = (DateTime)info.GetValue("baseBDinosaurId", typeof(DateTime));
			resultDinosaurMasId = (int)info.GetValue("resultDinosaurMasId", typeof(int));
		}
		
		public int evolution {get; set;}
		public DateTime evolutionBeginDateTime {get; set;}
		public DateTime baseADinosaurId {get; set;} 
		public DateTime baseBDinosaurId {get; set;} 
		public int resultDinosaurMasId {get; set;}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("evolution", evolution);
				info.AddValue("evolutionBeginDateTime", evolutionBeginDateTime);
				info.AddValue("baseADinosaurId", baseADinosaurId);
				info.AddValue("baseBDinosaurId", baseBDinosaurId);
				info.AddValue("resultDinosaurMasId", resultDinosaurMasId);
				
			} catch(Exception e) {
				DebugPlayMode.Log("EvolutionTempleData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Adds buildSpeedUpTime, the same key name HabitatData uses.
	/// </summary>
	[Serializable]
	public class MagicTempleData : MapObjectData, ISerializable
	{
		public MagicTempleData()
		{
		}

		public MagicTempleData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
			buildSpeedUpTime = (int)info.GetValue("buildSpeedUpTime", typeof(int));
		}
		
		public int buildSpeedUpTime {get; set;}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
			try {
				info.AddValue("buildSpeedUpTime", buildSpeedUpTime);
			} catch(Exception e) {
				DebugPlayMode.Log("MagicTempleData GetObjectData error e:" + e.ToString());
			}
		}
	}
	
	/// <summary>
	/// Like DecorationData and BreedingCaveData, uses only the base keys.
	/// </summary>
	[Serializable]
	public class MelranorMansionData : MapObjectData, ISerializable
	{
		public MelranorMansionData()
		{
		}

		public MelranorMansionData(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
		}
	}
}
