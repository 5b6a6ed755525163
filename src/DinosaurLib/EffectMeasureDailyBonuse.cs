/*
 * Daily bonus record: bonus id, day count, attribute, granted count and time, on top of the shared
 * snapshot.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureDailyBonuse : EffectMeasureBase
	{
		public int bonuseId { get; set; }
		public DateTime actDateTime { get; set; }
		public int dayCount { get; set; }
		public int attribute { get; set; }
		public int count { get; set; }
	}
}
