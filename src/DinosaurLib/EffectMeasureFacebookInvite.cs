/*
 * Invite record with count, master id and time; it does not inherit the shared snapshot.
 */
namespace DinosaurLib
{
	using System;

	[Serializable]
	public class EffectMeasureFacebookInvite
	{
		public int count { get; set; }
		public int masterId { get; set; }
		public DateTime actDateTime { get; set; }
	}
}
