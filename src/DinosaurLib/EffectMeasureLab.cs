/*
 * Lab record: two base dinosaur master ids, the resulting dinosaur's master id and the time.
 */
namespace DinosaurLib
{
	using System;

	[Serializable]
	public class EffectMeasureLab : EffectMeasureBase
	{
		public int baseADinosaurMasId { get; set; }
		public int baseBDinosaurMasId { get; set; }
		public int resultDinosaurMasId { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
