/*
 * Purchase record: item master id, a values amount and the time, on top of the shared snapshot.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureBilling : EffectMeasureBase
	{
		public DateTime actDateTime { get; set; }
		public int itemMstId { get; set; }
		public int values { get; set; }
	}
}
