/*
 * Feeding record: dinosaur master id, level, food consumed and time, on top of the shared
 * snapshot.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureFood : EffectMeasureBase
	{
		public int masterId { get; set; }
		public int level { get; set; }
		public DateTime actDateTime { get; set; }
		public int foodConsumption { get; set; }
	}
}
