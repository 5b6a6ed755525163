/*
 * Standalone jewel, coin and food totals, used by EffectMeasureData as the running client total.
 */
namespace DinosaurLib
{
	using System;

	[Serializable]
	public class EffectMeasureInTotal
	{
		public long jewels { get; set; }
		public long coins { get; set; }
		public long foods { get; set; }
	}
}
