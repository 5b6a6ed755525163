/*
 * Enums for shop categories, authentication and device-change results, battle item, leader skill
 * and skill kinds, and an off/on switch for breed or hatch speed-up.
 */
namespace DinosaurLib
{
	public enum MelranorShopKind
	{
		Egg = 1,
		BattleItem = 2,
		MapItem = 3,
		NoChangeEgg = 4
	}

	/// <summary>
	/// FAIL is 0, so a default-initialized value reads as failed authentication.
	/// </summary>
	public enum AuthenticationStatus
	{
		AUTHENTICATION_FAIL,
		AUTHENTICATION_OK
	}

	public enum BattleItemKind
	{
		BATTLE_ITEM_KIND_NONE,
		BATTLE_ITEM_KIND_1_POTION,
		BATTLE_ITEM_KIND_2_ACT_UP,
		BATTLE_ITEM_KIND_3_DEF_UP,
		BATTLE_ITEM_KIND_4_BC_UP_SG,
		BATTLE_ITEM_KIND_5_BC_UP_ALL,
		BATTLE_ITEM_KIND_6_NO_DAMAGE,
		BATTLE_ITEM_KIND_7_BB_MAX,
		BATTLE_ITEM_KIND_8_ATTR_ACT_UP,
		BATTLE_ITEM_KIND_9_ATTR_DEF_UP,
		BATTLE_ITEM_KIND_10_BB_MAX_ALL
	}

	public enum BattleLeaderSkillKind
	{
		LEADER_SKILL_KIND_NONE,
		LEADER_SKILL_KIND_1_ACT_UP,
		LEADER_SKILL_KIND_2_DEF_UP,
		LEADER_SKILL_KIND_3_BC_UP,
		LEADER_SKILL_KIND_4_HC_UP,
		LEADER_SKILL_KIND_5_HP_UP,
		LEADER_SKILL_KIND_6_DAMAGE_UP,
		LEADER_SKILL_KIND_7_COIN_UP
	}

	/// <summary>
	/// Skill kinds start at 1 and have no zero member, unlike the item and leader skill kinds,
	/// whose 0 is NONE.
	/// </summary>
	public enum BattleSkillKind
	{
		SKILL_KIND_1_ACT_E_SG = 1,
		SKILL_KIND_2_ACT_E_ALL = 2,
		SKILL_KIND_3_HEAL_ALL = 3,
		SKILL_KIND_4_BC_UP = 4,
		SKILL_KIND_5_CRITICAL_UP = 5,
		SKILL_KIND_6_BB_UP_COUNT = 6,
		SKILL_KIND_7_ATTRIBUTE_ADD = 7,
		SKILL_KIND_8_STATUS = 8
	}

	public enum DeviceChangeStatus
	{
		AUTHENTICATION_CONTINUE_STATUS_NO,
		AUTHENTICATION_CONTINUE_STATUS_OK,
		AUTHENTICATION_CONTINUE_STATUS_CONFIRMATION
	}

	public enum EnumBreedSpeedUpActHatchSpeedUpOff
	{
		OFF,
		ON
	}
}
