/*
 * Summon record holding only master id and time; it does not inherit the shared snapshot.
 */
namespace DinosaurLib
{
	using System;

	[Serializable]
	public class EffectMeasureSummonDinosaur
	{
		public int masterId { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
