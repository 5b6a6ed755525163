/*
 * Ticket record: master id, kind and time, on top of the shared snapshot.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureTicket : EffectMeasureBase
	{
		public int masterId { get; set; }
		public int kind { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
