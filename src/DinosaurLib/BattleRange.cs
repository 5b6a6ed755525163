namespace DinosaurLib
{
	/// <summary>
	/// MasterDinosaur.distance: Near attacks in melee; any other value attacks from range
	/// (Battle.Player / Battle.Enemy checkRangeAttack).
	/// </summary>
	public enum BattleRange
	{
		Near = 1
	}
}
