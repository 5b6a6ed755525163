/*
 * Record of a dinosaur sale: its master id, its level and the time of the sale.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureDinosaurSell : EffectMeasureBase
	{
		public int masterId { get; set; }
		public int level { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
