/*
 * Currency-spend record: which currency, two category codes, the bought master id, the amount
 * spent and the time.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureCoinJewel : EffectMeasureBase
	{
		public int currency { get; set; }
		public DateTime actDateTime { get; set; }
		public int category1 { get; set; }
		public int category2 { get; set; }
		public int buyMstId { get; set; }
		public int expenditure { get; set; }
	}
}
