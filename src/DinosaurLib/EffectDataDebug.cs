/*
 * Debug command that fills every effect-measurement queue in EffectMeasureData with fixed sample
 * records and then asks AccountManager to send them. Each record is first stamped by
 * InitEffectMeasureBase with the player's current level, cleared area, OS, app version and
 * currency totals, then given type-specific sample values and a timestamp offset by its loop
 * index. A StringBuilder collects the resulting size of each list for a log call before the send,
 * so the counts include any records that were already queued before the command ran.
 */
using System.Text;
using System;

namespace DinosaurLib
{
	public class EffectDataDebug : DebugCommander
	{
		/// <summary>
		/// Number of sample records added to each queue per run; with 3, the coin and jewel list
		/// gets 6 because two loops feed it.
		/// </summary>
		private const int SEND_COUNT = 3;

		public override void Take()
		{
			StringBuilder log = new StringBuilder();
			log.AppendLine( "効果測定データ送信件数" );


			// Sets fixed membership totals of 1000 coins, 2000 foods and 3001 jewels, separate
			// from the player's real status values copied into each record below.
			EffectMeasureData.memberShipStMeasureInTotal.coins = 1000;
			EffectMeasureData.memberShipStMeasureInTotal.foods = 2000;
			EffectMeasureData.memberShipStMeasureInTotal.jewels = 3001;


			for( int i = 0; i < SEND_COUNT; i++ )
			{
				// The cast back to the concrete type works because InitEffectMeasureBase returns
				// the same object it was given.
				var temp = (EffectMeasureCoinJewel)InitEffectMeasureBase( new EffectMeasureCoinJewel() );
				temp.buyMstId = 2;
				temp.category1 = 1;
				temp.category2 = 3;
				temp.currency = 1;
				// Expenditure runs 200, 201, 202 across the three iterations so the sent records
				// can be told apart.
				temp.expenditure = 200 + i;
				// Each record gets the time from GetDinosaurPstTime(false) plus i seconds, so the
				// three entries are 0, 1 and 2 seconds apart.
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureCoinJewels.Add( temp );
			}
			// Second batch into the same list uses a different master id, categories and currency,
			// with expenditure 2000 to 2002.
			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureCoinJewel)InitEffectMeasureBase( new EffectMeasureCoinJewel() );
				temp.buyMstId = 10;
				temp.category1 = 2;
				temp.category2 = 6;
				temp.currency = 2;
				temp.expenditure = 2000 + i;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureCoinJewels.Add( temp );
			}
			// The count covers both batches plus anything already in the list, so a list that
			// started empty logs 6.
			log.AppendLine( string.Format( "effectMeasureCoinJewels:{0}件", EffectMeasureData.effectMeasureCoinJewels.Count ) );


			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureBilling)InitEffectMeasureBase( new EffectMeasureBilling() );
				temp.itemMstId = 3;
				temp.values = 4000 + i;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureBillings.Add( temp );
			}

			log.AppendLine( string.Format( "effectMeasureBillings:{0}件", EffectMeasureData.effectMeasureBillings.Count ) );



			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureDinosaurSell)InitEffectMeasureBase( new EffectMeasureDinosaurSell() );
				temp.masterId = 5;
				temp.level = 2;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureDinosaurSells.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureDinosaurSells:{0}件", EffectMeasureData.effectMeasureDinosaurSells.Count ) );

			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureGoal)InitEffectMeasureBase( new EffectMeasureGoal() );
				temp.id = i + 1;
				temp.limited = 0;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effctMeasureGoals.Add( temp );
			}
			log.AppendLine( string.Format( "effctMeasureGoals:{0}件", EffectMeasureData.effctMeasureGoals.Count ) );


			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureEgg)InitEffectMeasureBase( new EffectMeasureEgg() );
				temp.masterId = i + 1;
				temp.kind = 1;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i ); ;
				EffectMeasureData.effectMeasureEggs.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureEggs:{0}件", EffectMeasureData.effectMeasureEggs.Count ) );


			for( int i = 0; i < SEND_COUNT; i++ )
			{
				// Lab samples use ids 1-3, 10-12 and 20-22 for the two bases and the result.
				var temp = (EffectMeasureLab)InitEffectMeasureBase( new EffectMeasureLab() );
				temp.baseADinosaurMasId = i + 1;
				temp.baseBDinosaurMasId = i + 10;
				temp.resultDinosaurMasId = i + 20;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i ); ;
				EffectMeasureData.effectMeasureLabs.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureLabs:{0}件", EffectMeasureData.effectMeasureLabs.Count ) );


			// Same EffectMeasureLab type, but added to effectEvolutionLabs with ids 30-32, 40-42
			// and 50-52 so the two lists' records differ.
			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureLab)InitEffectMeasureBase( new EffectMeasureLab() );
				temp.baseADinosaurMasId = i + 30;
				temp.baseBDinosaurMasId = i + 40;
				temp.resultDinosaurMasId = i + 50;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectEvolutionLabs.Add( temp );
			}
			log.AppendLine( string.Format( "effectEvolutionLabs:{0}件", EffectMeasureData.effectEvolutionLabs.Count ) );

			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectCollectionReward)InitEffectMeasureBase( new EffectCollectionReward() );
				temp.masterId = i + 1;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectCollectionRewards.Add( temp );
			}
			log.AppendLine( string.Format( "effectCollectionRewards:{0}件", EffectMeasureData.effectCollectionRewards.Count ) );

			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureBattleInfo)InitEffectMeasureBase( new EffectMeasureBattleInfo() );
				temp.areaId = i + 1;
				temp.clearStageNo = 3;
				temp.jewelCount = 1;
				temp.status = 1;
				temp.endDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureBattleInfos.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureBattleInfos:{0}件", EffectMeasureData.effectMeasureBattleInfos.Count ) );

			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureFood)InitEffectMeasureBase( new EffectMeasureFood() );
				temp.masterId = i + 1;
				temp.level = 1;
				temp.foodConsumption = 1;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureFoods.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureFoods:{0}件", EffectMeasureData.effectMeasureFoods.Count ) );

			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureTicket)InitEffectMeasureBase( new EffectMeasureTicket() );
				temp.masterId = i + 1;
				temp.kind = 1;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureTickets.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureTickets:{0}件", EffectMeasureData.effectMeasureTickets.Count ) );

			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureDailyBonuse)InitEffectMeasureBase( new EffectMeasureDailyBonuse() );
				temp.bonuseId = i + 1;
				temp.dayCount = 1;
				temp.attribute = 1;
				temp.count = 1;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureDailyBonuses.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureDailyBonuses:{0}件", EffectMeasureData.effectMeasureDailyBonuses.Count ) );


			for( int i = 0; i < SEND_COUNT; i++ )
			{
				var temp = (EffectMeasureJewelAdd)InitEffectMeasureBase( new EffectMeasureJewelAdd() );
				temp.masterId = i + 1;
				// kind is i % 13 + 1, giving 1, 2, 3 here and wrapping back to 1 only past 13
				// records; jewel is 0, 10, 20.
				temp.kind = i % 13 + 1;
				temp.jewel = i * 10;
				temp.actDateTime = DinoDateTime.GetDinosaurPstTime( false ).AddSeconds( i );
				EffectMeasureData.effectMeasureJewelAdds.Add( temp );
			}
			log.AppendLine( string.Format( "effectMeasureJewelAdds:{0}件", EffectMeasureData.effectMeasureJewelAdds.Count ) );



			// The summary goes to DebugPlayMode.Log, whose body is empty, so the text is not
			// output anywhere.
			DebugPlayMode.Log( "[EffectDataDebug]" + log.ToString() );

			// Sending comes last so that every queue filled above is included in it.
			AccountManager.SendEffectMeasureData( null );

		}

		/// <summary>
		/// Copies the player's current state into the shared base fields and returns the same
		/// instance, letting callers cast back to the concrete type.
		/// </summary>
		private EffectMeasureBase InitEffectMeasureBase( EffectMeasureBase effectMeasureBase )
		{
			// Level is computed by CalcPlayerLv.CalcLv at call time, so each record reflects the
			// state when Take runs.
			effectMeasureBase.nowLevel = CalcPlayerLv.CalcLv();
			effectMeasureBase.nowClearArea = DApiReceiverData.playerData.clearAreaId;
			effectMeasureBase.os = Util.osJudgment();
			effectMeasureBase.appVersion = PlatformManager.GetAppVersion();
			// These currency fields come from playerData.statusInfo, not from the fixed membership
			// totals set at the start of Take.
			effectMeasureBase.jewels = DApiReceiverData.playerData.statusInfo.jewels;
			effectMeasureBase.coins = DApiReceiverData.playerData.statusInfo.coins;
			effectMeasureBase.foods = DApiReceiverData.playerData.statusInfo.foods;

			return effectMeasureBase;
		}


        public override string name
        {
            get
            {
                return "効果測定データ送信";
            }
        }
    }
}
