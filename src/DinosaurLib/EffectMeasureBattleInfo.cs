/*
 * Battle measurement record: area, cleared stage, jewel count and status, with start and end times
 * layered on the shared snapshot fields.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureBattleInfo : EffectMeasureBase
	{
		public int areaId { get; set; }
		public int clearStageNo { get; set; }
		public int jewelCount { get; set; }
		public int status { get; set; }
		public DateTime actDateTime { get; set; }
		public DateTime endDateTime { get; set; }
	}
}
