/*
 * Shop record: kind, master id and time, with the consumed ids and costs held as strings rather
 * than numbers.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectMeasureMelranorShop : EffectMeasureBase
	{
		public int kind { get; set; }
		public int masterId { get; set; } //パノプリ本当ID
		public DateTime actDateTime { get; set; }
		public string stoneIds { get; set; } //消費したガチャID
		public string stoneCount { get; set; } //消費したコスト
	}
}
