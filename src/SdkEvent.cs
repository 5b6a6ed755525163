/*
 * Holds the category, event and parameter strings used for analytics, plus static helpers that
 * turn game actions into Tapjoy.TrackEvent calls. Several helpers treat an id as a 1-based
 * position in a DApiReceiverData master list (id n reads element n-1), then label the entry with
 * MasterFormat. Those lists must already be filled before such a helper is called. The helpers
 * only read shared state and never change it, so they can be called in any order.
 */
using UnityEngine;
using DinosaurLib;
using TapjoyUnity;

public class SdkEvent : MonoBehaviour{


	/// <summary>
	/// The id is placed before the name even though it is the second argument.
	/// string.Format(MasterFormat, "Fire", 7) gives "(ID:7)Fire", so callers always pass the name
	/// first.
	/// </summary>
	public const string MasterFormat = "(ID:{1}){0}";

	public const string CATEGORY_BATTLE = "Battle";
	public const string CATEGORY_EGG = "Egg";
	public const string CATEGORY_HISTORY = "History";
	public const string CATEGORY_TUTORIAL = "Tutorial";
	public const string CATEGORY_GOAL = "Goal";
	/// <summary>
	/// CATEGORY_BREDD and EVENT_BREDD hold the same text, "Breed", which Breed and EvBreed also
	/// pass as literals.
	/// </summary>
	public const string CATEGORY_BREDD = "Breed";
	public const string CATEGORY_EVOLUTION = "EVOLUTION";
	public const string CATEGORY_COLLECTION = "COLLECTION";
	public const string CATEGORY_ARENA = "Arena";
	public const string CATEGORY_LEAGUE = "LeagueBattle";
	public const string CATEGORY_TICKET = "TICKET";
	public const string CATEGORY_LOGIN = "LOGIN";
	public const string CATEGORY_MELRANOR_MANSION = "MelranorMansion";
    public const string CATEGORY_GUILD = "Clan";

    public const string CATEGORY_SKILL_TRAINING = "SkillTraining"; // 技特訓
    public const string CATEGORY_SEINE_GENERATING = "SeineGenerating"; // 精神生成

	public const string EVENT_WIN = "Win";
	public const string EVENT_LOSE = "Lose";

	public const string EVENT_BEGIN = "Begin";
	public const string EVENT_GET = "Get";
	public const string EVENT_Push = "Push";

	public const string EVENT_NEST_SET = "Place(Nest)";

	public const string EVENT_ADVENTURE = "Adventure";
	public const string EVENT_CONSUMPTIONCOIN = "ConsumptionCoin";
	public const string EVENT_CONSUMPTIONJEWEL = "ConsumptionJewel";
	public const string EVENT_CONSUMPTIONFOOD = "ConsumptionFood";
	public const string EVENT_CONSUMPTIONENERGY = "ConsumptionEnergy";
	public const string EVENT_END_TUTORIAL = "EndTutorial";
	public const string EVENT_GET_REWARD = "GetReward";
	public const string EVENT_BREDD = "Breed";
	public const string EVENT_EGG_SELL = "Sell";
	public const string EVENT_TUTORIAL_PROGRESSION = "Progress";
	public const string EVENT_ARENA = "Arena";
	public const string EVENT_TICKET = "TicketUse";
	public const string EVENT_LOGIN_BONUSE = "Bonuse";
	public const string EVENT_BATTLE_ITEM = "BattleItem";
	public const string EVENT_MAP_ITEM = "MapItem";
	public const string EVENT_DRAGON_ITEM = "Dragon";
	public const string EVENT_STONE_CREATE = "StoneCreate";
	public const string EVENT_LIMITED_BILLING_DIALOG = "LimitedDialog";
    public const string EVENT_GUILD_JOIN = "ClanJoin";
    public const string EVENT_BUY = "Buy";
	
	/// <summary>
	/// These three are templates filled with one number; for example, area 4 gives "Area4".
	/// </summary>
	public const string PARAM_BATTLE_AREA = "Area{0}";
	public const string PARAM_BATTLE_WIN = "Win";
	public const string PARAM_BATTLE_LOSE = "Lose";
	public const string PARAM_END_TUTORIAL = "EndTutorial";
	public const string PARAM_DAY_COUNT = "DayCount{0}";
	public const string PARAM_STONE_LV = "StoneLv{0}";

	public const int CohortVariableClearAreaIndex = 1;      				
	public const int CohortVariableTutorialIndex = 2;       				
	public const int CohortVariableInstallDayIndex = 3;     				
	public const string CohortVariableIndex1 = "ClearArea:{0}";
	public const string CohortVariableTutorialing = "TutorialIng";
	public const string CohortVariableTutoriaEnd = "TutorialEnd";
	public const string CohortVariableInstallDays = "Days:{0}";
	public const int MAT_EVENT_TAPJOY_PPE = 933300492;

    public const string TapjoyPlacementTipsDev     = "Tips_dev"; // Developmentで作ったフォールバック
    public const string TapjoyPlacementTipsPro     = "Tips_pro"; // Productionで作ったフォールバック
    public const string TapjoyPlacementSimlaunchDev = "Simlaunch_dev"; // Developmentで作ったフォールバック
    public const string TapjoyPlacementSimlaunchPro = "Simlaunch_pro"; // Productionで作ったフォールバック

    public const string ReproEventAppLaunch = "App Launch";
    public const string ReproEventTutorialEnd = "Tutorial End";


    /// <summary>
    /// Sends the tutorial-end event using the short overload, with the numeric value 1.
    /// </summary>
    public static void TutorialEndTapjoyEdit(){
		//Tapjoy
		Tapjoy.TrackEvent( 
			CATEGORY_TUTORIAL,
			PARAM_END_TUTORIAL,
			PARAM_END_TUTORIAL,
			null,
			1
			);
	}

	/// <summary>
	/// Chooses the text from kind: DINOSAUR_LAB_BUSY gives Breed, the evolution-temple index gives
	/// EggStorage, the mansion index gives Melranor, and any other kind gives Shop. It then sends
	/// the dinosaur name with the label "Push Count" and the value 1.
	/// </summary>
	public static void NestPushTapjoyEdit(int dinosaurId,EnumDataStatus kind){
		string categoryName = "Shop";
		if(kind == EnumDataStatus.DINOSAUR_LAB_BUSY){
			categoryName = "Breed";
		}else if(kind == EnumDataStatus.PLAYER_VIEW_FACTORY_EVOLUTION_TEMPLE_INDEX){
			categoryName = "EggStorage";
		}else if(kind == EnumDataStatus.PLAYER_VIEW_FACTORY_MELRANOR_MANSION_INDEX){
			categoryName = "Melranor";
		}

		// Looks the dinosaur up through Dinosaur.GetMasterData rather than by list position.
		MasterDinosaur data = Dinosaur.GetMasterData( dinosaurId );
		Tapjoy.TrackEvent(
			CATEGORY_EGG, 
			EVENT_NEST_SET,
			categoryName,
			data.name,
			"Push Count",
			1,
			null,
			0,
			null,
			0
			);
	}

	/// <summary>
	/// doragonId is 1-based, so id 3 reads element 2. The level is sent as text such as "LV:12",
	/// and the food amount is the numeric value.
	/// </summary>
	public static void FoodConsumptionHistory(int doragonId, int lv, int food){
		MasterDinosaur dinosaur = DApiReceiverData.dinosaurMasters[doragonId-1];

		Tapjoy.TrackEvent( 
			CATEGORY_HISTORY,
			EVENT_CONSUMPTIONFOOD,
			dinosaur.name,
			string.Format("LV:{0}",lv),
			"Consumption",
			food,
			null,
			0,
			null,
			0
			);

	}
	
	public static void EnergyConsumptionHistory(int areaId, int energy){

		// areaId 5 gives "Area5"; the energy spent is sent as the value, with no second text.
		string areaKind = string.Format( PARAM_BATTLE_AREA, areaId );

		Tapjoy.TrackEvent( 
			CATEGORY_HISTORY,
			EVENT_CONSUMPTIONENERGY,
			areaKind,
			null,
			"Consumption",
			energy,
			null,
			0,
			null,
			0
		);
	}

	public static void LimitedPackOpen( int kind, LimitedTimeManager.StarterPackItemInfo info){

		string detailPack;
		// uiKind values 1 to 5 map to fixed pack labels, and any other value falls back to the
		// no-pack-data label.
		switch(info.uiKind){
		case 1:
			detailPack = "キャラパック1";
			break;
		case 2:
			detailPack = "街づくりパック";
			break;
		case 3:
			detailPack = "キャラパック2";
			break;
		case 4:
			detailPack = "キャラパック3";
			break;
		case 5:
			detailPack = "宝石だけ";
			break;
		default:
			detailPack = "パックデータなし";
			break;
		}

		string eventName = "(ID:{0}){1} {2}";
		// The result puts the master id first, then the label and product id; masterID 12 with
		// product p gives "(ID:12)<label> p".
		eventName = string.Format(eventName,info.discountPrice.masterID,detailPack,info.discountPrice.productId );

		string windowKind = "メイン画面";
		// Only kind 2 reports the shop window; every other kind reports the main screen.
		if( kind == 2 ){
			windowKind = "Shop";
		}

		Tapjoy.TrackEvent( 
			CATEGORY_HISTORY,
			EVENT_LIMITED_BILLING_DIALOG,
			eventName,
			windowKind,
			"Open",
			1,
			null,
			0,
			null,
			0
			);
	}
	
	public static void AddUsedValueDataTapjoyEdit(EffectMeasureCoinJewel usedValue){

		// Everything runs inside try, so any exception from a cast or lookup is logged with
		// Debug.LogError and no event is sent; the caller never sees it.
		try{
			string eventName = string.Empty;
			// Only jewel and coin spending are reported; any other currency returns with nothing
			// sent.
			switch ((EnumEffectMeasureCurrency)usedValue.currency) {
			case EnumEffectMeasureCurrency.EFFECT_MEASURE_JEWEL:
				eventName = EVENT_CONSUMPTIONJEWEL;
				break;
			case EnumEffectMeasureCurrency.EFFECT_MEASURE_COIN:
				eventName = EVENT_CONSUMPTIONCOIN;
				break;
			default:
				return;
			}
			
			string convert = string.Empty;
			string middle = string.Empty;
			// category1 decides which master list buyMstId indexes (1-based, so 4 reads element
			// 3). An unlisted category returns before anything is sent.
			switch ((EnumEffectMeasureCategory1)usedValue.category1) {
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_DINOSAUR_HOUSE_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_SEARCH_HABITAT_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_HABITAT_HOUSE_CATEGORY1:
			{
				MasterHabitat usedMaster = DApiReceiverData.masterHabitatLists[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_FOOD_HOUSE_CATEGORY1:
			{
				MasterFoodHouse usedMaster = DApiReceiverData.masterFoodHouseLists[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_MIX_FOOD:
			{
				// Mixed food uses the food list for the ingredient sub-category and the food-house
				// list for everything else.
				if (usedValue.category2 == (int)EnumEffectMeasureCategory2.EFFECT_MEASURE_FOOD_HOUSE_CATEGORY2_INGREDIENT)
				{
					MasterFood usedMaster = DApiReceiverData.masterFoods[usedValue.buyMstId - 1];
					convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				}
				else
				{
					MasterFoodHouse usedMaster = DApiReceiverData.masterFoodHouseLists[usedValue.buyMstId - 1];
					convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				}
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_ADVENTURE_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_SKILL_TRAINING_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_DINOSAUR_ADD_INVENTORY_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_GET_DINOSAUR_ADVENTURE_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_TRANSITION_DINOSAURS_ADTVENTURE_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_BUY_DINOSAUR_ADVENTURE_CATEGORY1:
			{
				MasterDinosaur usedMaster = DApiReceiverData.dinosaurMasters[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_OBSTACLE_CATEGORY1:
			{
				MasterObstacle usedMaster = DApiReceiverData.masterObstacleLists[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_DECORE_CATEGORY1:
			{
				// buyMstId 0 has no master entry, so a fixed label with id 0 is used instead of
				// reading element -1.
				if (usedValue.buyMstId == 0)
				{
					convert = string.Format(MasterFormat, "DecoRation Path", 0);
				}
				else
				{
					MasterDecoration usedMaster = DApiReceiverData.masterDecorationLists[usedValue.buyMstId - 1];
					convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				}
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_LEVEL_UP_CATEGORY1:
			{
				// No lookup is done here; the raw id is shown, so buyMstId 4 gives
				// "(ID:4)UpGreadStatus".
				convert = string.Format(MasterFormat, "UpGreadStatus", usedValue.buyMstId);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_BUY_FOOD_CATEGORY1:
			{
				MasterFood usedMaster = DApiReceiverData.masterFoods[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_BUY_SHOP_ITEM_CATEGORY1:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_BUY_SHOP_ITEM_CATEGORY1_2:
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_BUY_SHOP_ITEM_CATEGORY1_3:
			{
				PurchaseItem usedMaster = DApiReceiverData.masterPurchaseLists.items[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_EXPAND_CATEGORY1:
			{
				ExpandCondition usedMaster = DApiReceiverData.masterExpands.expandConditions[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_MAGIC_TEMPLE_CATEGORY1:
			{
				MasterMagicTemple usedMaster = DApiReceiverData.masterMagicTemples[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			case EnumEffectMeasureCategory1.EFFECT_MEASURE_MELRANOR_MANSION_CATEGORY1:
			{
				MasterMelranorMansion usedMaster = DApiReceiverData.masterMelranorMansions[usedValue.buyMstId - 1];
				convert = string.Format(MasterFormat, usedMaster.name, usedMaster.id);
				break;
			}
			default:
				return;
			}

			// Joins the two category enum names with a dash. An integer with no named enum member
			// prints as its number, so the text can read like "NAME-7".
			middle = string.Format( "{0}-{1}",
			                       ((EnumEffectMeasureCategory1)usedValue.category1).ToString(),
			                       ((EnumEffectMeasureCategory2)usedValue.category2).ToString() );

			Tapjoy.TrackEvent( CATEGORY_HISTORY,
			                  eventName,
			                  convert,
			                  middle,
			                  "Consumption",
			                  usedValue.expenditure,
			                  null,
			                  0,
			                  null,
			                  0
			                 );
		}catch(System.Exception e){
			Debug.LogError("AddUsedValueDataTapjoyEdit e:"+e);
		}
	}

	/// <summary>
	/// no is a 1-based step number into these seven labels; step 3 reads str[2].
	/// </summary>
	public static void TutorialProgress(int no){
		string[] str = { 
			"名前OKのボタン押下",
			"Firedragonが生まれた時に出るダイアログのOKボタン押下",
			"Attackボタン押下時",
			"Battleボタン押下時",
			"バトル終了時にバトルマップからシミュレーションマップに戻る",
			"BreedingCaveのBreed 2 characterボタン押下時",
			"最後のおじさんのGoodLuckの指マーク押下時(チュートリ終了時)"
		};
		// Any step above 7 is dropped.
		if( str.Length < no ){
			return;
		}

		// Steps are reported only while a tutorial is in progress. Step 1 is the exception and is
		// sent regardless.
		if( (TutorialController.InTutorialNow() == true) || (no == 1) ){

			//Tapjoy
			Tapjoy.TrackEvent( 
				CATEGORY_TUTORIAL,
				EVENT_TUTORIAL_PROGRESSION,
				str[no-1],
				null,
				0
				);
		}
	}

	public static void GoalReward( MasterGoal goal, int limited ){

		string category = string.Empty;
		string eventName = string.Format( MasterFormat , goal.title, goal.id);

		// Only limited equal to 1 is tagged "Limited"; every other value is tagged "No".
		if( limited == 1 ){
			category = "Limited";
		}else{
			category = "No";
		}

		Tapjoy.TrackEvent( 
			CATEGORY_GOAL,
			EVENT_GET_REWARD,
			eventName,
			category,
			"RewardCount",
			1,
			null,
			0,
			null,
			0
			);

		return;
	}

	/// <summary>
	/// Uses the literal "Breed" as its category, while EvBreed below sends the same event under
	/// CATEGORY_EVOLUTION. Both index the dinosaur list by id minus 1.
	/// </summary>
	public static void Breed(int resultDinosaurMasId){

		MasterDinosaur data = DApiReceiverData.dinosaurMasters[resultDinosaurMasId-1];

		Tapjoy.TrackEvent(
			"Breed",
			"Breed",
			string.Format( MasterFormat, data.name, data.id),
			null,
			1
			);
	}

	public static void EvBreed(int resultDinosaurMasId){
		MasterDinosaur data = DApiReceiverData.dinosaurMasters[resultDinosaurMasId-1];

		Tapjoy.TrackEvent(
			CATEGORY_EVOLUTION,
			"Breed",
			string.Format( MasterFormat, data.name, data.id),
			null,
			1
			);
	}

	/// <summary>
	/// Reported under the Egg category with the Sell event, with the level as text such as "LV:3".
	/// </summary>
	public static void AddDinosaurDataTapjoy(int characterId, int dinosaurLv){
		MasterDinosaur data = DApiReceiverData.dinosaurMasters[characterId-1];
		Tapjoy.TrackEvent( 
			CATEGORY_EGG,
			EVENT_EGG_SELL,
			string.Format( MasterFormat, data.name, data.id), 
			string.Format("LV:{0}",dinosaurLv), 
			1
		);
	}

	/// <summary>
	/// The jewel reward appears twice, in the text and as the value: 50 gives "jewel:50" with value
	/// 50.
	/// </summary>
	public static void CollectionReward( int masId ){

		MasterCollectionReward data = DApiReceiverData.masterCollectionRewards[masId -1];

		Tapjoy.TrackEvent(
			CATEGORY_COLLECTION, 
			EVENT_GET_REWARD, 
			string.Format( MasterFormat, data.title, data.id), 
			string.Format("jewel:{0}",data.rewardJewel), 
			data.rewardJewel
			);

	}

	/// <summary>
	/// The ticket id is 1-based into the ticket list, and each use counts 1.
	/// </summary>
	public static void Ticket( int msid){

		MastermTicket data = DApiReceiverData.mastermTicketLists[msid -1];

		Tapjoy.TrackEvent(CATEGORY_TICKET, 
		                  EVENT_TICKET, 
		                  string.Format( MasterFormat, data.name, data.id), 
		                  null, 
		                  1);

	}

	public static void MatMeasureEvent(int eventId){

	}
}
