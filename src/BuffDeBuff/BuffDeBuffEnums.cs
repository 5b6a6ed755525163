/*
 * Codes for battle status effects, where kinds 1 to 6 are debuffs and 7 to 13 are buffs, plus the
 * source that raised an effect.
 */
namespace BuffDeBuff
{
	public enum BuffDeBuffKind
	{
		DebuffPoison = 1,
		DebuffWeak = 2,
		DebuffIllness = 3,
		DebuffInjury = 4,
		DebuffParalysis = 5,
		DebuffCurse = 6,
		BuffUPAttack = 7,
		BuffUPDefense = 8,
		BuffUPRecovery = 9,
		BuffUPMaxHp = 10,
		BuffCriticalRateUp = 11,
		BuffUPBcRateUp = 12,
		BuffUPHcRateUp = 13
	}

	public enum BuffDebuffOutbreakKind
	{
		LeaderSkill,
		FriendSkill,
		Skill,
		BattleItem
	}
}
