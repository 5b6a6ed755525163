/*
 * Holds process-wide static buffers of measurement records, one list per record type, plus a
 * running-total object. The static constructor creates every list empty before the type is first
 * used, so callers can add records without null checks. dinosaurClear empties the buffers, and
 * GameAuthentication.Logout calls it only after the server answers with code 1, so records survive
 * a failed logout.
 */
namespace DinosaurLib
{
	using System.Collections.Generic;

	public class EffectMeasureData
	{
		public static EffectMeasureInTotal memberShipStMeasureInTotal; //menberShip登録時に必要なクライアント合計

		public static List<EffectMeasureCoinJewel> effectMeasureCoinJewels;
		public static List<EffectMeasureBilling> effectMeasureBillings;
		public static List<EffectMeasureDinosaurSell> effectMeasureDinosaurSells;
		public static List<EffectMeasureGoal> effctMeasureGoals;
		public static List<EffectMeasureEgg> effectMeasureEggs;
		public static List<EffectMeasureLab> effectMeasureLabs;
		/// <summary>
		/// A second list of EffectMeasureLab records, kept apart from effectMeasureLabs.
		/// </summary>
		public static List<EffectMeasureLab> effectEvolutionLabs;
		public static List<EffectCollectionReward> effectCollectionRewards;
		public static List<EffectMeasureBattleInfo> effectMeasureBattleInfos;
		public static List<EffectMeasureFood> effectMeasureFoods;
		public static List<EffectMeasureTicket> effectMeasureTickets;
		public static List<EffectMeasureDailyBonuse> effectMeasureDailyBonuses;
		public static List<EffectMeasureMelranorShop> effectMeasureMelranorShops;
		public static List<EffectMeasureJewelAdd> effectMeasureJewelAdds;

		static EffectMeasureData()
		{
			// jewels is not set here and keeps the long default of 0, the same as coins and foods.
			memberShipStMeasureInTotal = new EffectMeasureInTotal();
			memberShipStMeasureInTotal.coins = 0;
			memberShipStMeasureInTotal.foods = 0;

			effectMeasureLabs = new List<EffectMeasureLab>();
			effectMeasureCoinJewels = new List<EffectMeasureCoinJewel>();
			effectMeasureBillings = new List<EffectMeasureBilling>();
			effectMeasureDinosaurSells = new List<EffectMeasureDinosaurSell>();
			effctMeasureGoals = new List<EffectMeasureGoal>();
			effectMeasureEggs = new List<EffectMeasureEgg>();
			effectMeasureBattleInfos = new List<EffectMeasureBattleInfo>();
			effectMeasureFoods = new List<EffectMeasureFood>();
			effectEvolutionLabs = new List<EffectMeasureLab>();
			effectCollectionRewards = new List<EffectCollectionReward>();
			effectMeasureTickets = new List<EffectMeasureTicket>();
			effectMeasureDailyBonuses = new List<EffectMeasureDailyBonuse>();
			effectMeasureJewelAdds = new List<EffectMeasureJewelAdd>();
			effectMeasureMelranorShops = new List<EffectMeasureMelranorShop>();
		}

		/// <summary>
		/// Clears thirteen of the fourteen lists; effectMeasureMelranorShops keeps its entries
		/// across calls, and memberShipStMeasureInTotal is left as it is.
		/// </summary>
		public static void dinosaurClear()
		{
			effectMeasureCoinJewels.Clear();
			effectMeasureBillings.Clear();
			effectMeasureDinosaurSells.Clear();
			effectMeasureLabs.Clear();
			effectEvolutionLabs.Clear();
			effctMeasureGoals.Clear();
			effectMeasureEggs.Clear();
			effectMeasureBattleInfos.Clear();
			effectMeasureFoods.Clear();
			effectCollectionRewards.Clear();
			effectMeasureTickets.Clear();
			effectMeasureDailyBonuses.Clear();
			effectMeasureJewelAdds.Clear();
		}

		/// <summary>
		/// Delegates to the parameterless overload, so the lists cleared are the same for any cnt.
		/// </summary>
		public static void dinosaurClear(int cnt)
		{
			EffectMeasureData.dinosaurClear();
		}
	}
}
