/*
 * Computes leader-skill effects for battles. The kind and value lookups read the first detail
 * entry of a dinosaur master found by `charaNo`. The two Check methods decide whether a team
 * leader or a friend helper may activate its skill. A `LeaderSkillStatus` carries kind, attribute
 * and value for both the team and the friend. Each effect method takes the value of each side
 * whose kind matches the effect, so a team skill and a friend skill of the same kind stack. The
 * effect is returned as a percentage, as a flat sum, or applied to player HP, and arena player
 * lists are cast into `Battle.Player` lists so they share the HP code.
 */
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// バトル用ユーティリティクラス
/// </summary>
public class BattleUtil {
	// リーダスキルステータス
	public class LeaderSkillStatus {

		/// <summary>
		/// リーダーエスキルの種類
		/// </summary>
		public BattleLeaderSkillKind leaderSKillKindOfTeam;

		/// <summary>
		/// 助っ人恐竜のリーダーエスキルの種類
		/// </summary>
		public BattleLeaderSkillKind leaderSKillKindOfFriend;

		/// <summary>
		/// リーダースキルの属性
		/// </summary>
		public int leaderSkillAttributeOfTeam = -1;

		/// <summary>
		/// 助っ人恐竜のリーダースキルの属性
		/// </summary>
		public int leaderSkillAttributeOfFriend = -1;

		/// <summary>
		/// リーダースキルの効果値
		/// </summary>
		public int leaderSkillCValueOfTeam;

		/// <summary>
		/// 助っ人恐竜のリーダースキルの効果値
		/// </summary>
		public int leaderSkillCValueOfFriend;

	}


	// リーダースキルの種類
	public static BattleLeaderSkillKind GetLeaderSkillKind(Battle.Character.CharaStatus status)
	{
		// `charaNo` is 1-based here: `charaNo` 1 reads master element 0.
		var playerDinosaurMaster = DApiReceiverData.dinosaurMasters[status.charaNo - 1];
		var leaderSkill = playerDinosaurMaster.battleLeaderSkill;
		// Only the first detail entry decides the kind, and a master with no leader skill yields
		// kind 0 through the cast.
		return (BattleLeaderSkillKind)(leaderSkill != null ? leaderSkill.mLeaderSkillDetail[0].kind : 0);
	}

	// リーダースキルの効果値
	public static int GetLeaderSkillCValue(Battle.Character.CharaStatus status)
	{

		int result = 0;
		// The master's `battleLeaderSkill` is dereferenced with no null check, so this expects a
		// dinosaur that has a leader skill. It reads the same first detail entry that
		// `GetLeaderSkillKind` uses.
		result = DApiReceiverData.dinosaurMasters[status.charaNo - 1].battleLeaderSkill.mLeaderSkillDetail[0].cValue;

		return result;
	}

	// ステータスから指定のLeaderスキルの種類か判定
	public static bool CheckTypeOfLeaderSkill(Battle.Character.CharaStatus status, BattleLeaderSkillKind kind)
	{
		// 恐竜マスターからリーダースキルを割り出す。
		var playerDinosaurMaster = DApiReceiverData.dinosaurMasters[status.charaNo - 1];
		var leaderSkill = playerDinosaurMaster.battleLeaderSkill;

		// A dinosaur without a leader skill matches no kind at all.
		if (leaderSkill == null)
		{
			return false;
		}

		// The enum is compared as an int against the stored kind of the first detail entry.
		if (leaderSkill.mLeaderSkillDetail[0].kind == (int)kind)
		{
			return true;
		}
		return false;
	}

	// 発動可能なリーダースキルかチェック（自キャラ）
	public static bool CheckLeaderSkill(Battle.Character.CharaStatus status) {

		bool enableLeaderSkill = false;
		// Only the leader of the player's own team, whose member kind is `Member`, can qualify.
		// The level passed to `leaderSkillAllow` is derived from the character's exp.
		if (status.leader && status.memberKind == BattleSettingParam.MemberKind.Member) {
			// 4以上でないと発動不可
			enableLeaderSkill = Dinosaur.leaderSkillAllow (status.charaNo, Dinosaur.CalcDinosaurLv (status.exp));

		}

		return enableLeaderSkill;
	}

	// 発動可能なリーダースキルかチェック（フレンドのみ）
	public static bool CheckFrLeaderSkill(Battle.Character.CharaStatus status, PlayerFriendData friendData) {

		// A helper activates its skill only when it is a `Friend` member and `friendData` has
		// status `FRIEND`; any other relationship leaves this false.
		bool enableLeaderSkill = false;

		// フレンドのみチェック
		if (status.memberKind == BattleSettingParam.MemberKind.Friend
			&& friendData.status == (int)PlayerFriendStatus.FR_STATUS.FRIEND) {
			// 4以上でないと発動不可
			enableLeaderSkill = Dinosaur.leaderSkillAllow (status.charaNo, Dinosaur.CalcDinosaurLv (status.exp));

		}

		return enableLeaderSkill;
	}
	
	// 攻撃力アップ
	public static float GetAttackUpRateForSameAttribute(LeaderSkillStatus leaderSkillStatus, Battle.Character.CharaStatus status)
	{

		// The result is a flat sum of effect values, not a multiplier.
		float attackUp = 0f;

		// リーダースキル１（同属性攻撃力アップ）を使用している場合
		int activeLeaderSKillCValue = 0;
		// Each side's value counts only when that side's skill kind is the attack-up kind.
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_1_ACT_UP)
		{
			activeLeaderSKillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}

		int activeFrLeaderSKillCValue = 0;
		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_1_ACT_UP)
		{
			activeFrLeaderSKillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}

		// リーダースキルが設定されている場合
		if (0 < activeLeaderSKillCValue + activeFrLeaderSKillCValue)
		{

			// 恐竜属性を取得
			int charaAttributeId = Dinosaur.GetAttributeId(status.charaNo);

			// プレイヤーの恐竜属性が同じキャラの属性値
			bool isSameTeamAttribute = (charaAttributeId == leaderSkillStatus.leaderSkillAttributeOfTeam);
			// Example: the team has value 20 for attribute 2 and the friend has value 10 for
			// attribute 3. A character with attribute 2 gets 20, and a character with attribute 3
			// gets 10.
			if (isSameTeamAttribute)
			{
				attackUp += activeLeaderSKillCValue;
			}

			// フレンドの恐竜属性が同じキャラの属性値
			bool isSameFriendAttribute = (charaAttributeId == leaderSkillStatus.leaderSkillAttributeOfFriend);
			if (isSameFriendAttribute)
			{
				attackUp += activeFrLeaderSKillCValue;
			}
		}

			return attackUp;
	}

	// リーダースキル２（属性防御力アップ）効果
	public static int CalcDamageReduce(LeaderSkillStatus leaderSkillStatus, int attackAttribureId, float damage) {

		// Each side counts only when its kind is defense-up and its attribute equals the attacking
		// attribute.
		int leaderSkillCValue = 0;
		int frLeaderSkillCValue = 0;

		// リーダースキル２（属性防御力アップ）を使用している場合
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_2_DEF_UP &&
			attackAttribureId == leaderSkillStatus.leaderSkillAttributeOfTeam) {

			leaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}

		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_2_DEF_UP &&
			attackAttribureId == leaderSkillStatus.leaderSkillAttributeOfFriend) {

			frLeaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}

		if (0 < leaderSkillCValue + frLeaderSkillCValue) {
			// ダメージを算出

			float activeLeaderSKillCValue = (leaderSkillCValue + frLeaderSkillCValue);
			// The combined value is a percentage cut. Example: damage 200 with values 10 and 15
			// gives 200 - 50 = 150; a combined value above 100 would make the damage negative.
			damage -= ((damage * activeLeaderSKillCValue) / (float)100);
		}

		// The int cast truncates toward zero, so 149.7 becomes 149.
		return (int)damage;
	}

	// ボンブゲージ増加量増加
	public static float GetBCUpRate(LeaderSkillStatus leaderSkillStatus) {

		int leaderSkillCValue = 0;
		int frLeaderSkillCValue = 0;

		// リーダースキル３（ボンブゲージ増加量アップ）を使用している場合
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_3_BC_UP) {

			leaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}

		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_3_BC_UP) {

			frLeaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}

		// No attribute condition applies here; the two values are summed and returned as a float.
		return leaderSkillCValue + frLeaderSkillCValue;
	}

	// ハートゲージ増加量増加
	public static float GetHCUpRate(LeaderSkillStatus leaderSkillStatus) {
		int leaderSkillCValue = 0;
		int frLeaderSkillCValue = 0;

		// リーダースキル4（ハートゲージ増加量アップ）を使用している場合
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_4_HC_UP) {

			leaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}

		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_4_HC_UP) {

			frLeaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}

		// Same as the bomb gauge case: a plain sum of the matching values, with no attribute
		// condition.
		return leaderSkillCValue + frLeaderSkillCValue;
	}

	// HP上昇
	public static void IncreaseMaxHPForAll(LeaderSkillStatus leaderSkillStatus, List<Battle.Player> players) {

		int leaderSkillCValue = 0;
		int frLeaderSkillCValue = 0;

		// リーダースキル5（HPアップ）を使用している場合
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_5_HP_UP) {
			leaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}
		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_5_HP_UP) {
			frLeaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}
		// Example: a max HP of 1000 with values 10 and 5 becomes 1000 + 150 = 1150. Each call
		// compounds on the current max HP.
		if (0 < leaderSkillCValue + frLeaderSkillCValue) {
			float activeLeaderSKillCValue = leaderSkillCValue + frLeaderSkillCValue;

			foreach (var player in players) {
				// Dead players keep their max HP and HP unchanged.
				if (!player.dead) {
					player.status.maxHp = (int)((float)player.status.maxHp + player.status.maxHp * activeLeaderSKillCValue / 100f);
					// HP is refilled to the new maximum, discarding any damage already taken.
					player.status.hp = player.status.maxHp;
				}
			}
		}
	}

	public static void IncreaseMaxHPForAll(LeaderSkillStatus leaderSkillStatus, List<ArenaBattle.Player> players) {
		// The arena list is converted into a `Battle.Player` list, then passed to the shared HP
		// increase.
		IncreaseMaxHPForAll(leaderSkillStatus, ConvertArenaBattlePlayersToBattlePlayers(players));
	}

	public static void IncreaseMaxHPForAll(LeaderSkillStatus leaderSkillStatus, List<ArenaBattle.Rival> rivals) {
		// Rivals go through the same conversion and HP increase as arena players.
		IncreaseMaxHPForAll(leaderSkillStatus, ConvertArenaBattleRivalsToBattlePlayers(rivals));
	}

	// ダメージアップ
	public static int CalcDamageUp(LeaderSkillStatus leaderSkillStatus, float damage) {

		int leaderSkillCValue = 0;
		int frLeaderSkillCValue = 0;

		// リーダースキル6（ダメージアップ）を使用している場合
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_6_DAMAGE_UP) {

			leaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}

		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_6_DAMAGE_UP) {

			frLeaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}

		if (0 < leaderSkillCValue + frLeaderSkillCValue) {
			// ダメージを算出

			float activeLeaderSKillCValue = (leaderSkillCValue + frLeaderSkillCValue);
			// The combined value is a percentage boost: damage 100 with value 30 becomes 100 × 1.3
			// = 130, then truncated by the int cast.
			damage *= 1f + (activeLeaderSKillCValue / 100f);

		}

		return (int)damage;

	}

	// コイン増加量アップ
	public static int GetCoinUpRate(LeaderSkillStatus leaderSkillStatus) {

		int leaderSkillCValue = 0;
		int frLeaderSkillCValue = 0;

		// リーダースキル７（コイン増加量アップ）を使用している場合
		if (leaderSkillStatus.leaderSKillKindOfTeam == BattleLeaderSkillKind.LEADER_SKILL_KIND_7_COIN_UP) {

			leaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfTeam;
		}

		if (leaderSkillStatus.leaderSKillKindOfFriend == BattleLeaderSkillKind.LEADER_SKILL_KIND_7_COIN_UP) {

			frLeaderSkillCValue = leaderSkillStatus.leaderSkillCValueOfFriend;
		}

		// This is a plain sum of the coin-up values from both sides.
		return leaderSkillCValue + frLeaderSkillCValue;
	}

	// ArenaBattle.Player を Battle.Player に変換
	public static List<Battle.Player> ConvertArenaBattlePlayersToBattlePlayers(List<ArenaBattle.Player> players) {
		System.Collections.Generic.List<Battle.Player> newPlayers = new List<Battle.Player>();

		for (int index=0; index < players.Count; ++index) {
			// Each element is cast in turn, so the new list keeps the input order.
			newPlayers.Add((Battle.Player)players[index]);
		}

		return newPlayers;
	}

	// ArenaBattle.Rival を Battle.Player に変換
	public static List<Battle.Player> ConvertArenaBattleRivalsToBattlePlayers(List<ArenaBattle.Rival> rivals) {
		System.Collections.Generic.List<Battle.Player> newPlayers = new List<Battle.Player>();

		for (int index=0; index < rivals.Count; ++index) {
			newPlayers.Add((Battle.Player)rivals[index]);
		}

		return newPlayers;
	}

	// 同属性の恐竜が攻撃力アップするのを確認するためのログを出すやつ
	public static void LeaderSkillDebugLogKind1(string title, List<Battle.Player> players) {
		// Every line is tagged with the same prefix so this output can be filtered. Null entries
		// are skipped.
		DebugPlayMode.Log("[BattleUtil1]" + title);
		for (int index=0; index < players.Count; ++index) {
			if (players[index] == null) {
				continue;
			}
			DebugPlayMode.Log("[BattleUtil1]" + "name:" + players[index].status.name + ", attack:" + players[index].status.attack + ", 属性:" + Dinosaur.GetAttributeId(players[index].status.charaNo));
		}
	}

	// ボンブが増加するのを確認するためのログを出すやつ
	public static void LeaderSkillDebugLogKind3(float dropRate) {
	}


	// ハートが増加するのを確認するためのログを出すやつ
	public static void LeaderSkillDebugLogKind4(float dropRate) {
	}


	// HP上昇するのを確認するためのログを出すやつ
	public static void LeaderSkillDebugLogKind5(string title, List<Battle.Player> players) {
		DebugPlayMode.Log("[BattleUtil5]" + title);
		for (int index=0; index < players.Count; ++index) {
			if (players[index] == null) {
				continue;
			}
			// Logs the name and max HP of each player, for comparison before and after
			// `IncreaseMaxHPForAll`.
			DebugPlayMode.Log("[BattleUtil5]" + "name:" + players[index].status.name + ", maxHp:" + players[index].status.maxHp);
		}
	}

	// コインが増加するのを確認するためのログを出すやつ
	public static void LeaderSkillDebugLogKind7(float dropRate) {
	}

}
