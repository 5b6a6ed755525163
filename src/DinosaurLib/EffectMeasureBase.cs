/*
 * Common snapshot fields carried by most measurement records: level, cleared area, OS code, app
 * version and jewel, coin and food balances.
 */
namespace DinosaurLib
{
	using System;

	[Serializable]
	public class EffectMeasureBase
	{
		public int nowLevel { get; set; }
		public int nowClearArea { get; set; }
		public int os { get; set; }
		public string appVersion { get; set; }
		public long jewels { get; set; }
		public long coins { get; set; }
		public long foods { get; set; }
	}
}
