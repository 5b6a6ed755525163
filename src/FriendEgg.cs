/*
 * Egg whose empty FixedUpdate override stops Egg's per-physics-step work.
 */
using UnityEngine;
using DinosaurLib;

public class FriendEgg : Egg
{
	#region Unity methods

	protected override void FixedUpdate() { }

	#endregion
}
