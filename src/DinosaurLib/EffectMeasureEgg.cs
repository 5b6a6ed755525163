/*
 * Egg record: egg master id, a kind code and the time, on top of the shared snapshot.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using System;

	[Serializable]
	public class EffectMeasureEgg : EffectMeasureBase
	{
		public int masterId { get; set; }
		public int kind { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
