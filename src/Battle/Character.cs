/*
 * Runs one battle character: its stats, movement and motion changes, damage and heal numbers, buff
 * bookkeeping and death or revival. Damage is computed in two static steps: CalBaseDamage scales
 * the attacker's attack, then CalFinalDamage applies the target's defense, hit split, multipliers,
 * jitter and leader skills. Movement coroutines such as MeleeAttack, FocusOnVector3 and
 * MeleeReturn chain into Wait, which sets the action to FINISH. The buffDeBuffStatus array is
 * created in Awake and indexed by BuffDeBuffMark. Every rate query, SetBuff, DecrementBuff and the
 * BuffController child created in Initalize share that array, so Awake must run before any of
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// ダイナソーのアクションや管理を行う
	/// </summary>
	public class Character : MonoBehaviour
	{
		/// <summary>
		/// Per-character battle numbers shared by reference with whoever built them, so hp, bb and
		/// abnormalStatus changes made here are visible to the holder.
		/// </summary>
		public class CharaStatus
		{
			public int charaNo;
			public int hp;
			public int maxHp;
			public int bb;
			public int requestBb;
			public bool bbMaxProgress;
			public int attack;
			public int def;
			public int heal;
			public Dinosaur.Generation generation;
			public EnemyCharaStatus enemyCharaStatus;
			public List<Effect.Status> effects;
			public Character.AbnormalStatus abnormalStatus;
			public string name;
			public DinosaurLib.BattleSettingParam.MemberKind memberKind;

			public bool leader;

			public int exp;

			#region バトル結果に使用する情報
			public double coinDropRate;

			public int coinDropMax;

			public int battleCrystalDropCount;
			#endregion
		}

		/// <summary>
		/// Enemy-only tuning for skill triggers, drops and action counts; it holds plain
		/// auto-properties with no logic.
		/// </summary>
		public class EnemyCharaStatus
		{
			public EnemyCharaStatus ()
			{
			}

			#region スキル発動条件

			public int skillTriggerCondition {
				get;
				set;
			}

			public int skillTriggerValue {
				get;
				set;
			}

			public float skillActivationProbability {
				get;
				set;
			}
			#endregion

			#region ドロップ条件

			public int eggDropID {
				get;
				set;
			}

			public float eggDropRate {
				get;
				set;
			}

			public int eggFirstDropID {
				get;
				set;
			}

			public int treasureDropID {
				get;
				set;
			}

			public float treasureDropRate {
				get;
				set;
			}

			public int stoneDropID {
				get;
				set;
			}

			public float stoneDropRate {
				get;
				set;
			}

			public int lowestActionCount {
				get;
				set;
			}
			//最大行動回数
			public int maxActionCount {
				get;
				set;
			}
			//♦発動率
			public float maxActionRate {
				get;
				set;
			}
			//アイテム
			public int itemDropID {
				get;
				set;
			}

			public float itemDropRate {
				get;
				set;
			}
			#endregion
		}

		/// <summary>
		/// 攻撃のタイプ
		/// </summary>
		public enum ATTACK_TYPE
		{
			MELEE,	//近接攻撃
			RANGE	//範囲攻撃
		}

		/// <summary>
		/// 行動の段階
		/// </summary>
		public enum ATTACK_STATE
		{
			WAIT,	//待機中
			ATTACK,		//攻撃中
			GUARD,	//ガード行動
			FINISH	//行動終了
		}

		/// <summary>
		/// 状態異常
		/// </summary>
		public enum AbnormalStatus
		{
			Normal,//正常
			Deaded,//死亡
		}
		
		public enum AttackKind
		{
			Normal,
			SkillAll,
			SkillPerson
		}

		/// <summary>
		/// Selects melee or range behaviour for subclasses; nothing in this class reads it.
		/// </summary>
		public ATTACK_TYPE attackType;

		/// <summary>
		/// 行動の段階を取得 または設定します
		/// </summary>
		public ATTACK_STATE action { get; protected set; }

		/// <summary>
		/// 死亡しているか
		/// </summary>
		public bool dead { get; protected set; }

		public enum ACT_TYPE
		{
			DAMAGE = 0,
			HEAL = 1
		};

		/// <summary>
		/// Movement speed in local units per second, because FocusOnVector3 multiplies it by
		/// Time.deltaTime; MeleeReturn uses 4.5 times this value.
		/// </summary>
		public float speed = 1f;
		/// <summary>
		/// Assigned by Initalize; most members dereference it, so they need Initalize to have run
		/// first.
		/// </summary>
		public CharaStatus status;

		//デバッグ表示しているスタッフ
		public UILabel debugDamage;
		
		/// <summary>
		/// Captured in Start as the home spot that MeleeReturn and MeleeReturnSemiCircle bring the
		/// character back to.
		/// </summary>
		protected Vector3 defaultPosition;

		protected SsSprite animationFile;

		public const float CHARA_ONE_MOTION_TIME = 0.0333f;//1モーションにつき秒数

		protected static readonly float ATTACT_VOLUME = 1f;
		/// <summary>
		/// Static, so one value is shared by every character; SetBattleComboAttack and
		/// SetBattleCriticalAttack replace it for all. The default 150 becomes a 1.5x factor in
		/// CalFinalDamage.
		/// </summary>
		protected static float _battleComboAttack = 150f;
		protected static float _battleCriticalAttack = 150f;

		private const int ATTACK_VALUE_MARGIN = 25;
		private readonly Vector2 ATTACK_VALUE_BASE_POSITION = new Vector2 (18, 77);

		private const int HEAL_VALUE_MARGIN = 6;
		private readonly Vector2 HEAL_VALUE_BASE_POSITION = new Vector2 (-32, 88);

		private readonly Vector2 LUCKYL_VALUE_BASE_POSITION = new Vector2 (-37, 120);
		private readonly Vector2 COMBO_VALUE_BASE_POSITION = new Vector2 (2, 64);
		private readonly Vector2 DEFEND_VALUE_BASE_POSITION = new Vector2 (0,92);
		public const int NORMAL_ATTACK_Y = 32;
		public const int ATTACK_VALUE_Y_UP = 20;
		protected int placeNo;//自軍は0～4 敵軍は0～1
		
		//スキルの攻撃の見た目はこっちを使う
		protected Vector3 attackPos = new Vector3 (-30, 185, -20);
		/// <summary>
		/// Seconds MeleeReturnSemiCircle takes to sweep back home, not counting cut-in pauses.
		/// </summary>
		protected float timeToBackPos = 0.2f;
		//固定位置
		protected Vector3 targetPos = new Vector3 (75, 260, -20);

		protected const float SCALE_1ST = 0.8f;
		protected const float SCALE_2ND = 0.6f;
		protected const float SCALE_ADD_RARE5 = 0.2f;

		/// <summary>
		/// 元の位置にもどるまでの待ち時間(MeleeReturnSemiCircle()用)
		/// </summary>
		protected const float ReturnTimeLag = 0;

		/// <summary>
		/// Time.time at which the semicircle return began; the arc fraction is measured from it.
		/// </summary>
		protected float startTimeInBack;

		/// <summary>
		/// Optional hook set by the battle owner; Wait passes the current local position through it
		/// to get a re-layered position.
		/// </summary>
		private System.Func<Vector3, Vector3> _getCharaZIndex;

		/// <summary>
		/// One entry per BuffDeBuffMark, indexed by (int)mark. Entries are reference objects, so
		/// writing through a local copy changes the stored entry. An entry counts as active only
		/// while remainCount is above 0.
		/// </summary>
		public BuffController.BuffDeBuffStatus[] buffDeBuffStatus;

		/// <summary>
		/// Set in Initalize and null before then, which is why every icon call checks it first.
		/// </summary>
		public BuffController _buffController;

		protected const float CHAIN_TIME = 0.035f;
		protected const float CHAIN_DAMAGE_RATE = 2f;

		/// <summary>
		/// Stores the z-index callback that Wait uses; passing null makes Wait leave the position
		/// unchanged.
		/// </summary>
		public void SetGetCharaZIndex(System.Func<Vector3, Vector3> action)
		{
			_getCharaZIndex = action;
		}

		/// <summary>
		/// Grabs the sprite used by every motion call and fills the buff array, so the rate getters
		/// and SetBuff work even before Initalize. Indexing by (int)mark needs the mark values to
		/// run from 0 to count-1.
		/// </summary>
		private void Awake ()
		{
			animationFile = gameObject.GetComponent<SsSprite> ();

			// ステータス異常用初期化
			buffDeBuffStatus = new BuffController.BuffDeBuffStatus[System.Enum.GetValues (typeof(BuffController.BuffDeBuffMark)).Length];
			for (int i = 0; i < buffDeBuffStatus.Length; i++) {
				buffDeBuffStatus [i] = new BuffController.BuffDeBuffStatus ();
			}
		}

		#region 基本攻撃スキル(技だけどまとめている)
		/// <summary>
		/// Attack power after percentage bonuses, which are added before multiplying. Example:
		/// attack 100, leader 10%, buff 20%, skill rate 150 gives 100 * (10+20+150)/100 = 180. With
		/// no skill the rate is 100, so buffs alone give 100 * 130/100 = 130.
		/// </summary>
		protected static int CalBaseDamage (Skill.SkillDetial skillDetial, CharaStatus attackStatus, BattleUtil.LeaderSkillStatus leaderSkillStatus, BuffController.BuffDeBuffStatus[] buffDeBuffStatus)
		{
			DebugPlayMode.Log ("[Skill7]CalBaseDamage " + attackStatus.name + ", 基本攻撃力:" + attackStatus.attack);

			int damage = 0;
			float leaderRate = 0f;

			if (leaderSkillStatus != null) {
				leaderRate = BattleUtil.GetAttackUpRateForSameAttribute (leaderSkillStatus, attackStatus);
			}

			float buffRate = GetAttackUpRate (buffDeBuffStatus);

			// とりあえず、バフは攻撃力アップバフのみ攻撃力に影響しても良い仕様
			float attackRate = 100;
			if (skillDetial != null) {
				attackRate = skillDetial.rate;
			}
							
			// The int cast truncates, so 100 * 1.555 gives 155.
			damage = (int)(attackStatus.attack * ((leaderRate + buffRate + attackRate) / 100f));

			DebugPlayMode.Log ("[Skill7]CalBaseDamage " + attackStatus.name + ", リーダースキル:" + leaderRate + "%UP, 攻撃力アップバフ:" + buffRate + "%UP, 攻撃力アップ補助スキル" + (attackRate - 100f) + "%UP");
			DebugPlayMode.Log ("[Skill7]CalBaseDamage " + attackStatus.name + ", 補正後攻撃力:" + damage);
			return damage;
		}

		/// <summary>
		/// Turns a base damage into the number applied to one hit. Example: base 200, def 50 with a
		/// 20% defense buff gives def 60, and (200-60)/2 hits = 70. Combo at 150 gives 105 at an
		/// attribute rate of 1, guarding halves it to 52.5, and jitter adds -5..4. Leader skills
		/// then adjust the result. Every path except noDamage returns at least 1.
		/// </summary>
		protected static int CalFinalDamage (int baseDamage, int attackCnt, Character.ATTACK_STATE action, Skill.SkillDetial skillDetial, CharaStatus attackStatus, CharaStatus targetStatus, bool combo, bool critical, BattleUtil.LeaderSkillStatus attackLeaderSkillStatus, BattleUtil.LeaderSkillStatus targetLeaderSkillStatus, BuffController.BuffDeBuffStatus[] targetBuffDeBuffStatus, bool noDamage)
		{
			float damage = 0f;
			// The no-damage case returns 0 before the minimum-1 rule, so it is the only way this
			// returns 0.
			if (noDamage) {
				return (int)damage;
			}
			
			DebugPlayMode.Log ("[Item3]CalFinalDamage " + targetStatus.name + ", 基本防御力:" + targetStatus.def);
			float targetDefense = targetStatus.def;

			// 防御力アップバフによる補正
			float buffRate = GetDefenseUpRate (targetBuffDeBuffStatus);
			// Defense buff is a percentage of base defense: def 50 with 20 gives 50 * 1.2 = 60.
			targetDefense *= 1 + (buffRate / 100);
			
			// Defense is subtracted before splitting over attackCnt, so a multi-hit attack pays
			// defense once in total. If defense exceeds base damage the result is negative here;
			// later clamping turns it into 1.
			damage = (baseDamage - targetDefense) / attackCnt;			
			
			DebugPlayMode.Log ("[Item3]CalFinalDamage " + targetStatus.name + ", 防御力アップバフ:" + buffRate + "%UP");
			DebugPlayMode.Log ("[Item3]CalFinalDamage " + targetStatus.name + ", 補正後防御力:" + targetDefense);

			// Combo and critical factors default to 1 and only become the shared static
			// percentages divided by 100 when their flag is set.
			float battleComboAttack = 1;
			if (combo) {
				battleComboAttack = Character._battleComboAttack;
				battleComboAttack /= 100;
			}

			float battleCriticalAttack = 1;
			if (critical) {
				battleCriticalAttack = Character._battleCriticalAttack;
				battleCriticalAttack /= 100;
			}
			// Both attributes are looked up in master data by charaNo, so each charaNo must have a
			// master entry.
			DinosaurLib.EnumDinosaurAttribute attack = (DinosaurLib.EnumDinosaurAttribute)Dinosaur.GetMasterData(attackStatus.charaNo).dinosaurAttributeId;
			DinosaurLib.EnumDinosaurAttribute target = (DinosaurLib.EnumDinosaurAttribute)Dinosaur.GetMasterData(targetStatus.charaNo).dinosaurAttributeId;
			// The int cast drops the fraction after all multipliers, so 70 * 1.5 * 1.5 = 157.5
			// becomes 157.
			damage = (int)(damage * Attribute.AttackRate (attack, target) * battleComboAttack * battleCriticalAttack);	

			// Guard halves damage after the multipliers and before jitter.
			if (action == ATTACK_STATE.GUARD) {
				damage /= 2.0f;
			}
			// ShakeDamage returns an int of at least 0, so a negative value from the defense step
			// becomes 0 here and then 1 below.
			damage = ShakeDamage (damage);

			// リーダースキルバフ
			damage = combo ? BattleUtil.CalcDamageUp (attackLeaderSkillStatus, damage) : damage;
			// Only the combo path gets the attacker's leader damage-up; the target's leader
			// reduction applies whenever the target has a leader skill status.
			damage = targetLeaderSkillStatus != null ? BattleUtil.CalcDamageReduce (targetLeaderSkillStatus, Dinosaur.GetAttributeId (attackStatus.charaNo), damage) : damage;
			
			// Floor of 1, so any hit that gets this far always does some damage.
			if (damage <= 0) {
				damage = 1;
			}
							
			return (int)damage;
		}

		protected static float CalCritRate (float baseValue, float magni)
		{
			DebugPlayMode.Log ("CalCritRate: " + (baseValue + (magni * baseValue / 100f)));
			// This adds the percentage to baseValue once. Example: base 10, magni 50 gives
			// 10 + 5 = 15, matching the log.
			return baseValue + (magni * baseValue / 100f);
		}
		#endregion
		#region 基本回復スキル
		/// <summary>
		/// Base heal is simply the character's heal stat, with no buff applied here.
		/// </summary>
		protected int CalBaseHeal ()
		{
			int healValue = 0;
			healValue = status.heal;
			DebugPlayMode.Log ("CalBaseHeal :" + healValue);
			return healValue;
		}

		/// <summary>
		/// Scales a heal by a percentage. A rate of 0 or below means no scaling, so the base is
		/// returned as is. Example: base 40 with rate 150 gives 60, and base 40 with rate 0 gives
		/// 40.
		/// </summary>
		protected int CalFinalHeal (int baseHeal, float rate)
		{
			float heal = baseHeal;

			if (rate <= 0) {
				return baseHeal;
			}

			heal *= rate / 100f;
			return (int)heal;
		}

		#endregion
		// Use this for initialization
		protected void Start ()
		{
			// Start runs after Awake and before the first frame, so the home position is the one
			// set in the scene or before activation.
			defaultPosition = gameObject.transform.localPosition;
		}

		/// <summary>
		/// Binds status and slot, revives the object and applies the wait motion and scale. It also
		/// creates a fresh BuffController child, resets all buff entries and hands the shared buff
		/// array to that controller. Each call instantiates another BuffController prefab.
		/// </summary>
		public virtual void Initalize (CharaStatus status, int placeNo)
		{
			this.status = status;
			this.placeNo = placeNo;
			dead = false;
			gameObject.SetActive (true);

			// hpの初期値が0である場合、マスターデータ（dino_details）の値異常
			if (this.status.maxHp <= 0) {
				// Keeps hp ratios and death checks from working on a max of 0.
				this.status.maxHp = 1;
				this.status.hp = 1;
			}

			// アニメーションの設定
			ButtleMotionController.SetButtleAnimation (animationFile, this.status.charaNo, status.generation, ButtleMotionController.CommandList.BattleWait);

			// サイズ変更
			float scale = 0.0f;

			// Second generation uses 0.6 * 1.2 = 0.72; every other generation uses 0.8.
			if (this.status.generation == Dinosaur.Generation.GENERATION_2ND) {
				scale = SCALE_2ND;
				scale *= 1 + SCALE_ADD_RARE5;
			} else {
				scale = SCALE_1ST;
			}

			gameObject.transform.localScale = new Vector3 (scale, scale, 1.0f);

			// The controller sits 160 units above the character and in front of it on z.
			GameObject buff = GameObject.Instantiate (Resources.Load ("Prefab/Battle/BuffController")) as GameObject;
			buff.name = "buff";
			buff.transform.parent = gameObject.transform;
			buff.transform.localPosition = new Vector3 (0f, 160f, -100f);
			buff.transform.localRotation = Quaternion.identity;
			buff.transform.localScale = new Vector3 (1f, 1f, 1f);

			// Runs before _buffController is reassigned and without icon reset, so only the status
			// values are cleared here.
			AllResetBuff (false);
			_buffController = buff.GetComponent<BuffController> ();
			_buffController.Initalize (buffDeBuffStatus);
		}

		/// <summary>
		/// パーティーモードで使用
		/// </summary>
		public virtual void SkillDamage (Skill.SkillDetial detail)
		{
		}

		/// <summary>
		/// 攻撃を行う
		/// AttackKind.Normal : Normalダメージが行われた場合の処理
		/// AttackKind.SkillDamage: SkillDamageのみ行われた場合の処理を追加
		/// </summary>
		public virtual IEnumerator Attack(Character target, Skill.SkillDetial detail, float[] frame, AttackKind attackKind = AttackKind.Normal)
		{
			yield return null;
		}



		/// <summary>
		/// 死亡判定
		/// </summary>
		public bool DeadCheck ()
		{
			// Returns true only on the call that turns a dead character into Deaded. Later calls
			// see abnormalStatus already changed and return false until Resurrection sets it back
			// to Normal.
			bool dead = false;
			if (status == null)
				return dead;

			// Requires both the dead flag set by Damage and a Normal status, so the effect and
			// Dead() fire once per death.
			if (this.dead && status.abnormalStatus == AbnormalStatus.Normal) {
				Vector3 Pos = gameObject.transform.localPosition;
				Pos = new Vector3 (Pos.x, Pos.y + NORMAL_ATTACK_Y, Pos.z);
				EffectObjectManager.PlayEffect (Pos, EffectObjectManager.EffctKind.DeadEffect);
				status.abnormalStatus = AbnormalStatus.Deaded;
				DebugPlayMode.Log ("死亡と判定した placeNo:" + placeNo);
				Dead ();
				dead = true;
			}
			
			return dead;
		}

		/// <summary>
		/// ブーストの判定
		/// ３ターン目はブーストしない
		/// </summary>
		/// <returns><c>true</c>, if BC Boost was checked, <c>false</c> otherwise.</returns>
		/// <param name="countTurn">Count turn.</param>
		private static bool checkBoostBC (int countTurn)
		{
			if (countTurn > 2)
				return false;//4ターン目以降は発動しない
			return true;
		}

		/// <summary>
		/// バトルクリスタルの出現率を取得する.
		/// </summary>
		/// <returns>The chara BCRate.</returns>
		public float GetCharaBCRate ()
		{
			// Base battle-crystal drop rate with this character's buffs added.
			float rate = ButtleCrystal.GetDropRate ();
			return GetCharaBCRate (rate);
		}

		/// <summary>
		/// バトルクリスタルの出現率を取得する.
		/// ポイントゲッター・バトルクリスタル出現率バフを反映.
		/// </summary>
		/// <returns>The chara BCRate.</returns>
		public float GetCharaBCRate (float rate)
		{
			// Negative base rates are clamped to 0 first and the buffs are added after, so buffs
			// can still lift a 0 rate. Example: base -3 with buffs 5 and 2 gives 0 + 5 + 2 = 7.
			DebugPlayMode.Log ("[Skill4]BC出現率バフ前:" + rate);

			if (rate < 0) {
				rate = 0;
			}

			BuffController.BuffDeBuffStatus baseStatus;
			// Skill buff and item buff both add when active, so they stack.
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.BuffUPBcRateUp];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}

			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.ItemBuffUPBcRateUp];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}
			DebugPlayMode.Log ("[Skill4]BC出現率バフ後:" + rate);

			return rate;
		}

		/// <summary>
		/// ハートクリスタルの出現率を取得する.
		/// </summary>
		/// <returns>The chara HCRate.</returns>
		public float GetCharaHCRate ()
		{
			float rate = HeartCrystal.GetDropRate ();
			return GetCharaHCRate (rate);
		}

		/// <summary>
		/// ハートクリスタルの出現率を取得する.
		/// </summary>
		/// <returns>The chara HCRate.</returns>
		public float GetCharaHCRate (float rate)
		{
			// Only clamps to 0; unlike the battle-crystal rate, no buff is added for heart
			// crystals.
			if (rate < 0) {
				rate = 0;
			}

			// 0以下クリスタルが出現しない。ポイントゲッターを使用しても出現をしないこととする

			return rate;
		}

		/// <summary>
		/// クリティカルの出現率を取得する.
		/// </summary>
		/// <returns>The chara crit rate.</returns>
		public float GetCharaCritRate ()
		{
			// Global critical rate from the battle settings, passed through the buff step.
			float rate = Manager.instance.GetBattleInfo ().battleSettingInfo.battleCriticalRate;
			return GetCharaCritRate (rate);
		}

		/// <summary>
		/// クリティカルの出現率を取得する.
		/// クリティカル率アップを反映
		/// </summary>
		/// <returns>The chara crit rate.</returns>
		public float GetCharaCritRate (float rate)
		{
			DebugPlayMode.Log ("[Skill5]クリティカル率バフ前:" + rate);
			BuffController.BuffDeBuffStatus baseStatus;
			// The critical buff adds its value to the rate as is; no clamping is done, so the
			// result can pass 100.
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.BuffCriticalRateUp];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}
			DebugPlayMode.Log ("[Skill5]クリティカル率バフ後:" + rate);
			
			return rate;
		}

		/// <summary>
		/// Sum of active skill and item attack buffs as a percentage, for example 20 + 10 = 30. It
		/// is static so it can be used with another character's buff array.
		/// </summary>
		public static float GetAttackUpRate (BuffController.BuffDeBuffStatus[] buffDeBuffStatus)
		{
			float rate = 0f;
			BuffController.BuffDeBuffStatus baseStatus;
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.BuffUPAttack];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}
			
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.ItemBuffUPAttack];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}

			return rate;
		}

		/// <summary>
		/// Sum of active skill and item defense buffs as a percentage, used by CalFinalDamage on
		/// the target's array.
		/// </summary>
		public static float GetDefenseUpRate (BuffController.BuffDeBuffStatus[] buffDeBuffStatus)
		{
			float rate = 0f;
			BuffController.BuffDeBuffStatus baseStatus;
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.BuffUPDefense];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}
			
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.ItemBuffUPDefense];
			if (0 < baseStatus.remainCount) {
				rate += baseStatus.value;
			}
			
			return rate;
		}

		/// <summary>
		/// True while the item no-damage buff has turns left; that matches the noDamage flag
		/// CalFinalDamage checks.
		/// </summary>
		public static bool GetNoDamage (BuffController.BuffDeBuffStatus[] buffDeBuffStatus)
		{
			bool noDamage = false;
			BuffController.BuffDeBuffStatus baseStatus;
			baseStatus = buffDeBuffStatus [(int)BuffController.BuffDeBuffMark.ItemBuffNoDamage];
			if (0 < baseStatus.remainCount) {
				noDamage = true;
			}
			
			return noDamage;
		}

		/// <summary>
		/// バトルクリスタルの増える割合
		/// インゲームで調整するので今は重要度低い
		/// </summary>
		/// <returns>The magni bc.</returns>
		/// <param name="min">Minim.</param>
		/// <param name="max">Max.</param>
		protected float randomMagniBC (float min, float max)
		{
			// Float Random.Range includes both ends, so the result lies between min and max
			// inclusive.
			float bc = Random.Range (min, max);
			
			return bc;
		}
		#region ダメージ数値表示演出
		/// <summary>
		/// 与えた与えられたダメージ,回復の数値のポジションをセットする
		/// </summary>
		/// <param name="basePos">Base position.</param>
		/// <param name="type">Type.</param>
		protected Vector3 SetAttackValuePosition (Vector3 basePos, ACT_TYPE type = ACT_TYPE.DAMAGE)
		{
			
			// Damage numbers start 18 right and 77 up from the base, then move up to 25 units
			// either way on each axis. For example base (0,0) lands between (-7,52) and (43,102).
			Vector3 pos = new Vector3 (basePos.x + ATTACK_VALUE_BASE_POSITION.x, basePos.y + ATTACK_VALUE_BASE_POSITION.y, basePos.z);
			
			float randomX = 0, randomY = 0;
			
			// Any type other than DAMAGE uses the heal anchor and the tighter margin.
			if (type == ACT_TYPE.DAMAGE) {
				randomX = Random.Range ((float)-ATTACK_VALUE_MARGIN, (float)ATTACK_VALUE_MARGIN);
				randomY = Random.Range ((float)-ATTACK_VALUE_MARGIN, (float)ATTACK_VALUE_MARGIN);
			} else {
				// Heal numbers sit 32 left and 88 up with only ±6 jitter, so they cluster more
				// tightly than damage numbers.
				pos = new Vector3 (basePos.x + HEAL_VALUE_BASE_POSITION.x, basePos.y + HEAL_VALUE_BASE_POSITION.y, basePos.z);
				randomX = Random.Range ((float)-HEAL_VALUE_MARGIN, (float)HEAL_VALUE_MARGIN);
				randomY = Random.Range ((float)-HEAL_VALUE_MARGIN, (float)HEAL_VALUE_MARGIN);
			}
			
			// z is always the base z, so the number keeps the caller's depth.
			pos = new Vector3 (pos.x + randomX, pos.y + randomY, basePos.z);
			
			return pos;
		}

		/// <summary>
		/// 運攻撃の数値のポジションをセットする
		/// </summary>
		/// <returns>The lucky value position.</returns>
		/// <param name="basePos">Base position.</param>
		protected Vector3 SetLuckyValuePosition (Vector3 basePos)
		{
			// Lucky numbers start 37 left and 120 up from the base.
			Vector3 pos = new Vector3 (basePos.x + LUCKYL_VALUE_BASE_POSITION.x, basePos.y + LUCKYL_VALUE_BASE_POSITION.y, basePos.z);
			
			float randomX = 0, randomY = 0;
			
			
			// These are integer Random.Range calls, so the max is excluded: x moves by -32..31 and
			// y by -20..19, in whole units only.
			randomX = Random.Range (-NORMAL_ATTACK_Y, NORMAL_ATTACK_Y);
			randomY = Random.Range (-ATTACK_VALUE_Y_UP, ATTACK_VALUE_Y_UP);
			
			
			pos = new Vector3 (pos.x + randomX, pos.y + randomY, basePos.z);
			return pos;
		}

		/// <summary>
		/// コンボの数値のポジションをセットする
		/// </summary>
		/// <returns>The combo value position.</returns>
		/// <param name="basePos">Base position.</param>
		protected Vector3 SetComboValuePosition (Vector3 basePos)
		{
			// Combo numbers start 2 right and 64 up.
			Vector3 pos = new Vector3 (basePos.x + COMBO_VALUE_BASE_POSITION.x, basePos.y + COMBO_VALUE_BASE_POSITION.y, basePos.z);
			
			float randomX = 0, randomY = 0;
			
			
			// Integer ranges again: x jitter is -32..31 and y jitter is -16..15.
			randomX = Random.Range (-NORMAL_ATTACK_Y, NORMAL_ATTACK_Y);
			randomY = Random.Range (-16, 16);
			
			
			pos = new Vector3 (pos.x + randomX, pos.y + randomY, basePos.z);
			
			return pos;
		}

		protected Vector3 SetDeffendValuePosition (Vector3 basePos)
		{
			// Guard numbers sit 92 up with no horizontal offset.
			Vector3 pos = new Vector3 (basePos.x + DEFEND_VALUE_BASE_POSITION.x, basePos.y + DEFEND_VALUE_BASE_POSITION.y, basePos.z);

			float randomY = 0;

			// Only y is jittered, by a whole number from -12 to 11.
			randomY = Random.Range (-12, 12);
			pos = new Vector3 (pos.x, pos.y + randomY, basePos.z);
			return pos;
		}

		#endregion
		/// <summary>
		/// 待機モーションの選択と待機.
		/// </summary>
		public virtual void Wait (SsSprite ss)
		{
			// Ends every move, attack or return chain: it restores the wait motion and marks the
			// action FINISH, so turn logic can see the character is done.
			ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleWait);
			action = ATTACK_STATE.FINISH;
			// Without the callback the position is left as it is.
			if (_getCharaZIndex != null) {
				gameObject.transform.localPosition = _getCharaZIndex (gameObject.transform.localPosition);
			}
			DebugPlayMode.Log ("Waitで行動終了になった placeNo:" + placeNo);
		}

		/// <summary>
		/// バトル終了クリアモーションを再生する
		/// このキャラクターが倒されていることは確実
		/// </summary>
		public void PlayBattleClearMotion ()
		{
			// Switches to the battle-clear motion for this character and generation.
			ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleChara);
		}

		/// <summary>
		/// キャラクターへのダメージ処理
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		public virtual void Damage (int damage, int count)
		{
			// Subtracts and clamps hp at 0. Reaching 0 only sets the dead flag; DeadCheck later
			// plays the effect and hides the object. Example: hp 30 with damage 45 gives hp 0 and
			// dead.
			DebugPlayMode.Log (name + " damage " + damage.ToString ());
			status.hp -= damage;

			if (status.hp <= 0) {//HP0以下なら
				status.hp = 0;//HPは0よりさがらない
				DebugPlayMode.Log (name + " dead");
				dead = true;//行動終了
			}
		}

		/// <summary>
		/// キャラクターのブースト中に拾ったハートによる回復
		/// </summary>
		public virtual void Heal (int heal)
		{
			// Caps hp at maxHp, so hp 90 of 100 healed by 25 gives 100.
			status.hp += heal;

			if (status.hp > status.maxHp) {
				status.hp = status.maxHp;
			}
		}

		/// <summary>
		/// ハートクリスタル獲得時の回復
		/// </summary>
		public void GetHeartCrystal ()
		{
			// Heals by the raw heal stat, without CalFinalHeal scaling.
			Heal (status.heal);
		}

		/// <summary>
		/// ドラゴンストーン獲得時のBBカウント増加
		/// </summary>
		public void GetButtleCrystal ()
		{
			// Adds one to the count that ChackDoragonStone compares with requestBb.
			status.bb++;
		}
		#region メインゲーム・アレーナ共通の汎用戦闘
		/// <summary>
		/// ガードアクション。ガード時間後WAITモードへ
		/// </summary>
		public void SetGuard ()
		{
			// GUARD is what makes CalFinalDamage halve damage for this character.
			action = ATTACK_STATE.GUARD;
		}

		/// <summary>
		/// ターンの終わりに行う状態異常の効果判定
		/// </summary>
		public void HpEffectCheck ()
		{

			// Applies only the net of regeneration and poison. With regen 10 and poison 25 the
			// character takes 15 damage. When they are equal, Damage(0) runs, which changes no hp
			// but marks the character dead if hp is already 0.
			int regenerate = 0;
			int poison = 0;

			//再生と毒の回復ダメージを算出する
			regenerate = Battle.Effect.RegeneraeteValue (status.maxHp, status.effects.ToArray ());
			poison = Battle.Effect.PoisonValue (status.maxHp, status.effects.ToArray ());

			// The strict comparison sends ties to the damage branch.
			if (regenerate > poison) {//効果の方が大きければ
				Heal (regenerate - poison);//効果値だけ回復する
			} else {
				Damage (poison - regenerate, 1);//ダメージになる
			}
		}

		/// <summary>
		/// 元の位置にもどる処理２（動画コールバック）
		/// </summary>
		protected virtual void ReturnPostion (SsSprite ss)
		{
			// Starts the straight-line return; it is handed to the motion controller as the
			// callback of the melee attack motion.
			StartCoroutine (MeleeReturn ());
		}

		public void ResetAction ()
		{
			// Puts the character back into WAIT so the turn logic treats it as not yet acted.
			action = ATTACK_STATE.WAIT;
		}

		public void FinishAction ()
		{
			action = ATTACK_STATE.FINISH;
		}

		/// <summary>
		/// (半円用)　元の位置にもどる処理２（ｈenshu）
		/// </summary>

		protected virtual void ReturnPostionSemiCircle (SsSprite ss)
		{
			// Semicircle variant of the return, with the same role as ReturnPostion.
			StartCoroutine (MeleeReturnSemiCircle ());
		}

		/// <summary>
		/// 死亡した場合バトル画面から消える
		/// 一度呼ばれたら戻せない
		/// </summary>
		public virtual void Dead ()
		{	
			// Hiding the GameObject also stops any coroutines it is running; Resurrection is what
			// reactivates it.
			gameObject.SetActive (false);
		}

		/// <summary>
		/// エンドレスモードで復活したら呼ばれる処理
		/// </summary>
		public void Resurrection ()
		{
			// Fully restores the character: hp to max, bb to requestBb so ChackDoragonStone is
			// true at once, the object active and the status Normal, so DeadCheck can fire again
			// later.
			dead = false;
			status.hp = status.maxHp;
			status.bb = status.requestBb;
			gameObject.SetActive (true);
			status.abnormalStatus = AbnormalStatus.Normal;
		}

		#endregion

	#region メレー攻撃(近距離攻撃)
	/// <summary>
	/// メレー攻撃(近距離攻撃)の動作
	/// </summary>
	protected IEnumerator MeleeAttack (Character targetChara, Vector3 target, System.Action<Character> callback)
	{
		// Melee sequence: move motion, walk to target, run callback on the target, then attack
		// motion whose callback ReturnPostion leads to MeleeReturn and then Wait.
		ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleMove);
		// Waits until the walk completes, so the callback runs only after the character arrives.
		yield return StartCoroutine (FocusOnVector3 (target, speed));

		// The callback receives the target character, not the position; null skips it.
		if (callback != null) {
			callback (targetChara);
		}

		// No yield follows, so this coroutine ends here while the return is driven through
		// ReturnPostion.
		ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack, ReturnPostion);
	}

	/// <summary>
	/// 見た目だけのダミー
	/// </summary>
	protected IEnumerator demo ()
	{
		// Plays the attack motion without moving or affecting any target.
		ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack);
		yield return new WaitForSeconds (0f);
	}

	/// <summary>
	/// 範囲攻撃に必要なフレームを実行する
	/// </summary>
	/// <returns>The attack.</returns>
	/// <param name="target">Target.</param>
	protected IEnumerator RangeAttack (Vector3 target, float[] frame)
	{
		// Range attacks don't move: the attack motion plays in place and the character waits for
		// its frame timing.
		ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack);

		// Only the last frame time is used, as the total wait. Example: frames {0.3, 0.6, 0.9}
		// give a 0.9 second wait. The frame array needs at least one entry.
		float waitTime = frame [frame.Length - 1];
		yield return StartCoroutine (WaitForRangeAttack (waitTime));

		// Wait is called with null because the sprite argument is not used by this class's Wait.
		Wait (null);//WAITモードに復帰
	}

	#endregion
		#region MeleeReturn
	/// <summary>
	/// 元の位置にもどる処理１
	/// </summary>
	private IEnumerator MeleeReturn ()
	{
		// A zero-second WaitForSeconds still defers the rest to a later frame.
		yield return new WaitForSeconds (0);
		
		// Uses the wait motion while walking home at speed * 3 * 1.5 = 4.5 times normal speed,
		// then calls Wait.
		ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleWait);

		//１回戦時は戻りが遅いので、テンポ改善の為モーションの戻りを早くする。
		yield return StartCoroutine (FocusOnVector3 (defaultPosition, speed * 3 * 1.5f));

		Wait (null);//WAITモードに復帰
	}
		#endregion
		#region 円ソテー移動用
	/// <summary>
	/// (半円用)　元の位置にもどる処理１（henshu）
	/// </summary>
	private IEnumerator MeleeReturnSemiCircle ()
	{	
		// Waits ReturnTimeLag, starts the wait motion, records the start time and sweeps home
		// along an arc before calling Wait.
		DebugPlayMode.Log ("MeleeReturnSemiCircle start chara:" + status.charaNo + " name:" + status.name);
		yield return new WaitForSeconds (ReturnTimeLag);

		ButtleMotionController.SetButtleAnimation (animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleWait);

		// The arc fraction is measured from this moment, so the return lasts timeToBackPos seconds
		// plus any cut-in time.
		startTimeInBack = getTime ();

		// The arc starts from wherever the attack left the character.
		yield return StartCoroutine (moveLikeSemiCircle (transform.localPosition, defaultPosition, startTimeInBack, timeToBackPos));

		Wait (null);
	}

	/// <summary>
	/// Moves along a spherical interpolation between two points taken relative to a shifted center,
	/// then adds the center back. Each step yields once per frame.
	/// </summary>
	private IEnumerator moveLikeSemiCircle (Vector3 startPos, Vector3 targetPos, float startTime, float timeToBack)
	{
		//アーチ
		float fracComplete = 0f;
		// Total time spent in cut-ins, subtracted from elapsed time so the arc resumes where it
		// paused instead of jumping ahead.
		float cacheTime = 0f;

		//指示 3: 毎フレームごとにターゲットに移動する
		while (true) {
			// The inner loop exits once x is at or left of target.x + 0.1; the outer loop then
			// exits if x is also at or right of target.x - 0.1. Together they end only when x is
			// within 0.1 of the target's x.
			while (true) {
				//指示 1: 値を計算する
				Vector3 center = (startPos + targetPos) * 0.01f;
				// While a cut-in plays the position is frozen and only the paused time grows.
				if (BattleSkillController.instance.busyCutIN) {
					cacheTime += Time.deltaTime;
				} else {
					center -= new Vector3 (0, 0.05f, 0);
					Vector3 riseRelCenter = startPos - center;
					Vector3 setRelCenter = targetPos - center;
					// Example: start 10.0, now 10.1, no pause, timeToBack 0.2 gives a fraction of
					// 0.5, the midpoint of the arc. Vector3.Slerp clamps the fraction to 0..1, so
					// past the end it stays on the target.
					fracComplete = (Time.time - startTime - cacheTime) / timeToBack;
					transform.localPosition = Vector3.Slerp (riseRelCenter, setRelCenter, fracComplete);
					transform.localPosition += center;
				}
				
				//指示 2: 動き全体を一定に保つ
				yield return transform.localPosition;
				// Only x is tested, so y and z simply follow the arc.
				if (transform.localPosition.x <= targetPos.x + 0.1f) {
					break;
				}
			}

			if (transform.localPosition.x >= targetPos.x - 0.1f) {
				break;
			}
		}
	}

	/// <summary>
	/// Current Time.time, used as the arc start reference.
	/// </summary>
	private float getTime ()
	{
		return Time.time;
	}
		#endregion
		#region 位置移動

	/// <summary>
	/// Walks toward target on x and y each frame, with z derived from y. It ends only when both x
	/// and y equal the target exactly, which MoveTowards reaches because it stops at the target
	/// instead of overshooting.
	/// </summary>
	protected IEnumerator FocusOnVector3 (Vector3 target, float moveSpeed)
	{
		Vector3 dir = Vector3.zero;
		
		while (true) {
			// Normalizing makes the axis speeds proportional to the remaining direction, so x and
			// y arrive together. Example: moving (3,4) at speed 10 gives axis speeds of 6 and 8
			// per second.
			dir = target - gameObject.transform.localPosition;
			dir.Normalize ();
			// Abs is needed because MoveTowards takes a non-negative step and chooses the
			// direction itself.
			float progressX = Mathf.MoveTowards (gameObject.transform.localPosition.x, target.x, Mathf.Abs (moveSpeed * dir.x * Time.deltaTime));
			float progressY = Mathf.MoveTowards (gameObject.transform.localPosition.y, target.y, Mathf.Abs (moveSpeed * dir.y * Time.deltaTime));
			// z comes from the new y, so depth ordering follows vertical position during the move.
			float progressZ = Manager.GetCharaZIndex (progressY);
			// During a cut-in the move waits in PauseMotion; the step computed before the pause is
			// applied afterwards.
			if (BattleSkillController.instance.busyCutIN) {
				yield return StartCoroutine (PauseMotion (this));
				// Ends early if the character is already on target after the pause.
				if (target.x == gameObject.transform.localPosition.x && target.y == gameObject.transform.localPosition.y) {
					break;
				}
			}
			
			// The assignment's value is yielded, which only defers to the next frame.
			yield return gameObject.transform.localPosition = new Vector3 (progressX, progressY, progressZ);
			if (target.x == gameObject.transform.localPosition.x && target.y == gameObject.transform.localPosition.y) {
				break;
			}
		}
	}


	/// <summary>
	/// Waits while a cut-in is busy, for at most about 5.5 seconds of game time, so a cut-in flag
	/// that stays set cannot stall the move forever.
	/// </summary>
	protected virtual IEnumerator PauseMotion (Character thisPlayer)
	{
		float counter = 0;
		while (BattleSkillController.instance.busyCutIN && counter <= 5.5f) {
			yield return null;
			counter += Time.deltaTime;
		}
	}

		#endregion
		#region 特殊攻撃
	public IEnumerator AttackEffect (Vector3 pos)
	{
		yield return new WaitForSeconds (0f);
	}

	/// <summary>
	/// Timed wait used by RangeAttack with the last frame time.
	/// </summary>
	public IEnumerator WaitForRangeAttack (float time)
	{
		yield return new WaitForSeconds (time);
	}
		#endregion
	/// <summary>
	/// ポジション番号の取得
	/// </summary>
	public int GetPlaceNo ()
	{
		// Slot index given to Initalize.
		return placeNo;
	}

	/// <summary>
	/// Normal-attack hit timings in seconds, from master frames times CHARA_ONE_MOTION_TIME.
	/// Example: a frame of 30 gives 30 * 0.0333 = 0.999 seconds. On any exception it logs and
	/// returns an empty array, so callers must handle length 0.
	/// </summary>
	protected float[] SetDamageFrame ()
	{
		float[] frame = null;
		
		try {
			// charaNo is 1-based here; the master list is read at charaNo - 1.
			DinosaurLib.MasterDinosaur dinosaurMaster = DinosaurLib.DApiReceiverData.dinosaurMasters [status.charaNo - 1];
			frame = new float[dinosaurMaster.normalAttackFrame.Length];
			for (int i = 0; i < frame.Length; i++) {
				frame [i] = dinosaurMaster.normalAttackFrame [i] * Character.CHARA_ONE_MOTION_TIME;
			}
		} catch (System.Exception err) {
			DebugPlayMode.LogError ("SetDamageFrame error:" + err.ToString () + "  dragonID:" + status.charaNo);
			frame = new float[0];
		}
		
		return frame;
	}

	/// <summary>
	/// Same conversion as SetDamageFrame, but it reads the frames of the first skill detail of the
	/// character's battle skill.
	/// </summary>
	protected float[] SetSkillDamageFrame ()
	{
		float[] frame = null;
		
		try {
			DinosaurLib.MasterDinosaur dinosaurMaster = DinosaurLib.DApiReceiverData.dinosaurMasters [status.charaNo - 1];
			frame = new float[dinosaurMaster.battleSkill.mSkillDetail [0].skillFrame.Length];
			for (int i = 0; i < frame.Length; i++) {
				frame [i] = dinosaurMaster.battleSkill.mSkillDetail [0].skillFrame [i] * Character.CHARA_ONE_MOTION_TIME;
			}
		} catch (System.Exception err) {
			DebugPlayMode.LogError ("SetSkillDamageFrame error:" + err.ToString () + "  dragonID:" + status.charaNo);
			frame = new float[0];
		}
		
		return frame;
	}

		#region デバッグ
	/// <summary>
	/// BBクリスタルをゼロへ
	/// </summary>
	public void ResetBB ()
	{
		// Clears the count that GetButtleCrystal raises.
		status.bb = 0;
	}

	/// <summary>
	/// ドラゴンストーンが規定値を満たすかのチェック
	/// </summary>
	public bool ChackDoragonStone ()
	{
		// True once bb reaches requestBb; equality already counts.
		return status.bb >= status.requestBb ? true : false;
	}

	/// <summary>
	/// パーセンテージでクリティカル判定の表示非表示を行う
	/// </summary>
	/// <returns>The critical.</returns>
	/// <param name="rate">Rate.</param>
	public bool JudgmentCritical (float rate)
	{
		// Hands the probability roll to DinosaurLib.Util.JudgmentProbability with the given rate.
		return DinosaurLib.Util.JudgmentProbability (rate);
	}

	/// <summary>
	/// Builds a debug text for the main battle label; the AttackCount shown is the number of
	/// normal-attack hit frames.
	/// </summary>
	protected void DebugParame (GameObject go, bool enemy)
	{
		GameObject debugObject = GameObject.Find ("DebugCommander");

		string owner = "Player";
		if (enemy) {
			owner = "Enemy";
		}

		// Calling SetDamageFrame here reads master data again and logs an error if the lookup
		// fails.
		string str = string.Format ("{0}\nCharaNo:{1} NowHP:{2} Attack{3}\nDef:{4}\nheal:{5}\nAttackCount:{6}", owner, status.charaNo, status.hp, status.attack, status.def, status.heal, SetDamageFrame ().Length);
		Manager.instance.SetDebugLabel (str);
	}

	protected void DebugParameArena (GameObject go, bool enemy)
	{
		GameObject debugObject = GameObject.Find ("DebugCommander");
		
		string owner = "Player";
		if (enemy) {
			owner = "Enemy";
		}
		
		// Arena version of the debug text, which also shows placeNo and sends it to the arena
		// battle's label.
		string str = string.Format ("{0}\nCharaNo:{1}\nNowHP:{2}\nAttack{3}\nDef:{4}\nheal:{5}\nDamage:{6}\nplaceNo:{7}", owner, status.charaNo, status.hp, status.attack, status.def, status.heal, SetDamageFrame ().Length, placeNo);
		ArenaBattle.ArenaBattleMain.instance.SetDebugLabel (str);
	}
		#endregion
		#region 状態異常
	/// <summary>
	/// Active means remainCount is above 0, the same test the rate getters use.
	/// </summary>
	public bool CheckBuffDebuffActive (BuffController.BuffDeBuffMark mark)
	{
		BuffController.BuffDeBuffStatus baseStatus;
		baseStatus = buffDeBuffStatus [(int)mark];
		
		if (0 < baseStatus.remainCount) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Overwrites the entry instead of stacking: turns and max turns come from remainCount and the
	/// value from appearanceRate. Example: a 30 attack buff for 3 turns replaces an older 10 buff
	/// with 1 turn left.
	/// </summary>
	public void SetBuff (Skill.SkillDetial detail, BuffController.BuffDeBuffMark mark)
	{
		BuffController.BuffDeBuffStatus baseStatus;
		baseStatus = buffDeBuffStatus [(int)mark];
		baseStatus.maxRemainCount = detail.remainCount;
		baseStatus.remainCount = detail.remainCount;
		baseStatus.value = detail.appearanceRate;
		
		if (_buffController != null) {
			_buffController.SetBuffIcon (mark);
		}
	}

	/// <summary>
	/// Same overwrite as the skill version, and it also sets awakeCurrentTurn.
	/// </summary>
	public void SetBuff (Item.ItemDetial detail, BuffController.BuffDeBuffMark mark)
	{
		BuffController.BuffDeBuffStatus baseStatus;
		baseStatus = buffDeBuffStatus [(int)mark];
		baseStatus.maxRemainCount = detail.remainCount;
		baseStatus.remainCount = detail.remainCount;
		baseStatus.value = detail.appearanceRate;
		// This flag stays set until ResetBuff, AllResetBuff or AllResetAwakeCurrentTurn clears it.
		baseStatus.awakeCurrentTurn = true;
		
		if (_buffController != null) {
			_buffController.SetBuffIcon (mark);
		}
	}

	/// <summary>
	/// Clears a single entry without touching its icon.
	/// </summary>
	protected void ResetBuff (BuffController.BuffDeBuffMark mark)
	{
		BuffController.BuffDeBuffStatus baseStatus;
		baseStatus = buffDeBuffStatus [(int)mark];
		baseStatus.maxRemainCount = 0;
		baseStatus.remainCount = 0;
		baseStatus.value = 0;
		baseStatus.awakeCurrentTurn = false;
	}

	/// <summary>
	/// Clears every entry. Icons are reset only when resetIcon is true and a controller exists;
	/// Initalize passes false.
	/// </summary>
	public void AllResetBuff (bool resetIcon = true)
	{
		// This loop variable shadows the status field and refers to a buff entry.
		foreach (BuffController.BuffDeBuffStatus status in buffDeBuffStatus) {
			status.maxRemainCount = 0;
			status.remainCount = 0;
			status.value = 0;			
			status.awakeCurrentTurn = false;
		}
		
		// Both conditions are required, so status values can be cleared while the icons are kept.
		if (_buffController != null && resetIcon) {
			_buffController.ResetBuffIcon ();
		}
	}

	/// <summary>
	/// Counts down one turn. The clamp keeps remainCount at 0 or above, so extra calls leave the
	/// buff inactive.
	/// </summary>
	public void DecrementBuff (BuffController.BuffDeBuffMark mark)
	{
		BuffController.BuffDeBuffStatus baseStatus;
		baseStatus = buffDeBuffStatus [(int)mark];
		baseStatus.remainCount--;
		// Without this, a repeated decrement would give negative counts.
		if (baseStatus.remainCount < 0) {
			baseStatus.remainCount = 0;
		}
	}

	/// <summary>
	/// Refreshes icons from the shared buff array; with no controller it does nothing.
	/// </summary>
	public void BuffIconUpdate ()
	{
		if (_buffController != null) {
			_buffController.BuffIconUpdateImmediate ();
		}
	}

	/// <summary>
	/// Clears the flag set by the item SetBuff on every entry, leaving turns and values alone.
	/// </summary>
	public void AllResetAwakeCurrentTurn ()
	{
		for (int i = 0; i < buffDeBuffStatus.Length; i++) {
			buffDeBuffStatus [i].awakeCurrentTurn = false;
		}
	}

		#endregion

		#region 演出関係
	/// <summary>
	/// ダメージの微調整
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="damage">Damage.</param>
	protected static int ShakeDamage (float damage)
	{
		// Jitter grows with damage: about a tenth of the value, in whole units.
		float shakeIndex = damage / 10.0f;
		
		// 0.5 ~ 0.9までは 1 になる.
		if (shakeIndex < 1.0 && shakeIndex >= 0.5) {
			// Values from 5 up to 9.99 still get jitter of -1 or 0 instead of none.
			shakeIndex = 1;
		}
		
		int refineIndex = (int)shakeIndex;
		// Integer Random.Range excludes the max. Damage 105 gives an index of 10 and an offset of
		// -10..9, so 95..114. Damage 3 gives an index of 0, and Range(0,0) returns 0.
		refineIndex = Random.Range (-1 * refineIndex, refineIndex);
		damage += refineIndex;
		
		// Clamps at 0, and the return cast drops any fraction, so 52.5 becomes 52 before the
		// offset is counted.
		if (damage < 0) {
			damage = 0;
		}
		
		return (int)damage;
	}
		#endregion

		#region コンボ・連携強化率設定
	/// <summary>
	/// Sets the shared combo percentage for every character; 150 means 1.5x.
	/// </summary>
	public static void SetBattleComboAttack (float battleComboAttack)
	{
		Character._battleComboAttack = battleComboAttack;
	}

	/// <summary>
	/// Sets the shared critical percentage for every character.
	/// </summary>
	public static void SetBattleCriticalAttack (float battleCriticalAttack)
	{
		Character._battleCriticalAttack = battleCriticalAttack;
	}
		#endregion

		#region 属性補正数値出力確認
	public static void DebugBattleAttackTimesShow (int myChara, int targetChara, Vector3 pos, bool arena = false)
	{
		// Only outside production: shows the attribute multiplier between two characters as a
		// label 20 right and 100 up from pos.
		if (!DinosaurLib.Setting.IsProd()) {
			DinosaurLib.EnumDinosaurAttribute attribute = (DinosaurLib.EnumDinosaurAttribute)Dinosaur.GetMasterData(myChara).dinosaurAttributeId;
			DinosaurLib.EnumDinosaurAttribute enemy = (DinosaurLib.EnumDinosaurAttribute)Dinosaur.GetMasterData(targetChara).dinosaurAttributeId;
			// pos is a value copy, so shifting it does not change the caller's vector.
			pos = new Vector3 (pos.x + 20, pos.y + 100, pos.z);
			string str = Attribute.AttackRate (attribute, enemy) + "倍";

			if (arena) {
				ArenaBattle.EffectObjectManager.LabelOut (pos, str);
			} else {
				EffectObjectManager.LabelOut (pos, str);
			}
		}
	}
		#endregion			
	}
}
