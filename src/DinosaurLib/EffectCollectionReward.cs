/*
 * Record of a reward disclosure: the catalogue dinosaur's master id and when the reveal happened.
 */
namespace DinosaurLib
{
	using UnityEngine;
	using LitJson;
	using System;

	[Serializable]
	public class EffectCollectionReward : EffectMeasureBase
	{
		//追加した情報（図鑑でクリックされた恐竜ID）
		public int masterId { get; set; }

		//報酬開示ボタンを押された日時
		public DateTime actDateTime { get; set; }
	}
}
