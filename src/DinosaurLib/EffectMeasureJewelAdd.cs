/*
 * Jewel grant record: master id, kind, jewel amount and time, on top of the shared snapshot.
 */
namespace DinosaurLib
{
	using System;

	[Serializable]
	public class EffectMeasureJewelAdd : EffectMeasureBase
	{
		public int masterId { get; set; }
		public int kind { get; set; }
		public int jewel { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
