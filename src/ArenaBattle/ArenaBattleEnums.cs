/*
 * Numeric kinds for arena battles: how orbs are recovered, how a battle ended, and guild treasure
 * point and season state.
 */
namespace ArenaBattle
{
	public enum BattleOrbRecoveryKind
	{
		Ticket = 1,
		Jewel = 2
	}

	public enum BattleResultKind
	{
		Begin = 1,
		Win = 2,
		Lose = 3,
		Withdrawal = 4
	}

	public enum GuildTreasurePointGetKind
	{
		None,
		Get
	}

	public enum GuildTreasureSeasonKind
	{
		SeasonOff,
		InSession
	}
}
