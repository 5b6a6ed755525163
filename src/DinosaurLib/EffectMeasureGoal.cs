/*
 * Goal record: goal id, a limited flag value and the time, on top of the shared snapshot.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureGoal : EffectMeasureBase
	{
		public int id { get; set; }
		public int limited { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
