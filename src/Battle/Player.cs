/*
 * Drives a player-side battle character: choosing between a skill and a normal attack, moving to
 * and hitting an enemy over timed hits, rolling combo, critical and item drops on each hit, and
 * running skill cut-in sequences. AttackEnemy is the entry point. A full BB gauge leads to
 * SkillAttack, which starts a SkillEffect coroutine that pauses the scene, plays the cut-in, moves
 * to the target and calls SkillDamage. Otherwise NormalAttack records predicted damage and starts
 * Attack, either after a melee move or alongside a ranged effect. Attack lands each hit through
 * the target's Damage method, and Wait reports the end of the action to Manager. Static fields
 * (the last attacker for chains, pauseAllow, countTurn) are shared by every Player instance.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using DinosaurLib;

namespace Battle
{
	/// <summary>
	/// Player-controlled character that adds attack, skill, drop and scene-pause behaviour on top
	/// of Character, and reports its status changes to Manager.
	/// </summary>
	[SerializeField]
	public class Player : Character
	{

		public static readonly Vector3 SKILL_POSITION		= new Vector3(-100f, 190f, 0f);

		public const string PREFAB_PATH						= "Prefab/Battle/player";

		/// <summary>
		/// Last player whose hit went through JudgmentChein. It is static, so the chain check
		/// compares attackers across all Player instances rather than per character.
		/// </summary>
		private static Player oldPlayer						= null;

		/// <summary>
		/// Incremented both when AttackEnemy starts a turn and each time an Attack coroutine
		/// starts, so it counts attack sequences, not individual hits.
		/// </summary>
		public int actionCount;

		public static int countTurn							= 0;
		/// <summary>
		/// Set true while SkillAttack starts its SkillEffect coroutine and false right after, so it
		/// is true only during the coroutine's first synchronous segment.
		/// </summary>
		public static bool pauseAllow						= false;

		/// <summary>
		/// Added to a target's x so a moving attacker stops this many units to the right of the
		/// enemy instead of on top of it.
		/// </summary>
		protected const int EnemyDistance					= 140;	//キャラ移動距離


		/// <summary>
		/// クリック処理
		/// </summary>
		public void OnClick()
		{
			//動作中キャラを設定
			Manager.SetSelectPlayer(this);
			
			// Passes false as the second argument.
			DebugParame(gameObject, false);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="status"></param>
		/// <param name="placeNo"></param>
		public override void Initalize(CharaStatus status, int placeNo)
		{
			// Initialization is left entirely to Character.
			base.Initalize(status, placeNo);
		}

		/// <summary>
		/// 自然回復
		/// </summary>
		/// <param name="ss"></param>
		public override void Wait(SsSprite ss)
		{
			// Only the z of the home slot is taken, so the character keeps its current x and y but
			// regains the depth ordering of its own place.
			Vector3 pos = Manager.instance.GetBaseCharaPos(true, GetPlaceNo());

			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, pos.z);
			// The order matters: the base wait runs first, then defeated enemies are checked, and
			// only then does Manager learn that this player's action has finished.
			base.Wait(ss);

			//EnemyにDeadはないか調査する！！！
			Manager.EnemyDeadCheck();

	
			Manager.FinishPlayerActionReceiver();
		}

		/// <summary>
		/// ふなあくから帰ってきた時の位置調整
		/// </summary>
		/// <param name="ss"></param>
		/// <param name="go"></param>
		public void WaitFromFa(SsSprite ss, GameObject go)
		{
			// Uses the arena battle's slot layout instead of Manager, and moves the given object
			// rather than this one.
			Vector3 pos = ArenaBattle.ArenaBattleMain.instance.GetBaseCharaPos(true, GetPlaceNo());

			go.gameObject.transform.localPosition = new Vector3(go.gameObject.transform.localPosition.x, go.gameObject.transform.localPosition.y, pos.z);
			// Unlike Wait, this neither checks for dead enemies nor notifies Manager, so the
			// caller must end the action itself.
			base.Wait(ss);
		}

		/// <summary>
		/// ダメージ処理
		/// </summary>
		/// <param name="damage"></param>
		/// <param name="count"></param>
		public override void Damage(int damage, int count)
		{
			// A character already marked Deaded ignores further hits, so late hits from a
			// multi-hit attack do nothing.
			if (status.abnormalStatus == AbnormalStatus.Deaded) {
				return;
			}

			//ガード中は初回ヒット時にガード演出
			if (action == ATTACK_STATE.GUARD && count == 1) {
				Vector3 hitPos = gameObject.transform.localPosition;
				hitPos = new Vector3(hitPos.x, hitPos.y + NORMAL_ATTACK_Y, hitPos.z);
				EffectObjectManager.PlayEffect(hitPos, EffectObjectManager.EffctKind.GuardEffect);
				SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.DEFE, hitPos);
			}

			// After the base damage is applied, Manager receives the new status so the UI can
			// reflect it.
			base.Damage(damage, count);
			Manager.ChangePlayerStatus(this);
		}

		/// <summary>
		/// Applies damage without the guard effect or the Manager status update in Damage.
		/// </summary>
		public void BaseDamage(int damage, int count)
		{
			base.Damage(damage, count);
		}

		/// <summary>
		/// Heals without the floating number effect or the Manager update that Heal adds.
		/// </summary>
		protected void HealOnly(int heal)
		{
			base.Heal(heal);
		}

		/// <summary>
		/// 回復処理
		/// </summary>
		/// <param name="heal"></param>
		public override void Heal(int heal)
		{
			base.Heal(heal);
			// The heal amount is shown as a floating number at a position offset for the HEAL
			// type.
			Vector3 pos = SetAttackValuePosition(gameObject.transform.localPosition, ACT_TYPE.HEAL);
			EffectObjectManager.PlayNormalAttackValueEffect(pos, heal, ACT_TYPE.HEAL);
			Manager.ChangePlayerStatus(this);
		}

		/// <summary>
		/// 死亡処理
		/// </summary>
		public override void Dead()
		{
			base.Dead();
			// Manager is told after the base death handling has run.
			Manager.DeadPlayerReceiver(this);
		}

		/// <summary>
		/// プレイヤーキャラ攻撃
		/// </summary>
		/// <param name="target"></param>
		public void NormalAttack(Character target)
		{
			// A null target ends the call before the action state changes or any damage is
			// predicted.
			if (target == null) {
				return;
			}

			action = ATTACK_STATE.ATTACK;
			
			// Predicted damage is recorded on the enemy before any animation plays, so other code
			// can read the expected damage while hits are still pending.
			CalPreDamage(target,null);
			
			// Melee characters first move next to the target and start Attack only when the move
			// callback fires. Ranged characters start Attack and the projectile effect together
			// with the same hit timings.
			if (!checkRangeAttack()) {
				
				Vector3 pos = Manager.instance.GetBaseCharaPos(false, target.GetPlaceNo());
				// Takes the z of the enemy-side slot so the attacker sorts at the target's depth
				// during the approach.
				gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, pos.z);

				Action<Character> OnBattleStart = OnMeleeAttackMoveEnd;

				StartCoroutine(MeleeAttack(target, target.transform.localPosition + Vector3.right * EnemyDistance, OnBattleStart));
			} else {
				//単発攻撃ではなく連撃の場合は攻撃回数分の演出を行う
				float[] frame			= SetDamageFrame();
				
				StartCoroutine(Attack(target, null, frame));

				StartCoroutine(RangeAttack(target.transform.localPosition, frame));
			}

		}

		protected int CalFinalDamage(int baseDamage, int attackCnt, ATTACK_STATE action, Skill.SkillDetial skillDetial, CharaStatus attackStatus, CharaStatus targetStatus, bool combo, bool critical, BuffController.BuffDeBuffStatus[] targetBuffDeBuffStatus)
		{
			float finalDamage = 0;
			// The non-arena version takes the leader skill from Manager for the attacker and
			// passes null for the target's leader skill. The float result is truncated toward
			// zero, for example 45.9 becomes 45.
			finalDamage = CalFinalDamage(baseDamage, attackCnt, action, skillDetial, attackStatus, targetStatus, combo, critical, Manager.instance.leaderSkillStatus, null, targetBuffDeBuffStatus, GetNoDamage(targetBuffDeBuffStatus));
			return (int)finalDamage;
		}

		protected int CalFinalDamageArena(int baseDamage, int attackCnt, ATTACK_STATE action, Skill.SkillDetial skillDetial, CharaStatus attackStatus, CharaStatus targetStatus, bool combo, bool critical, BattleUtil.LeaderSkillStatus attackLeaderSkillStatus, BattleUtil.LeaderSkillStatus targetLeaderSkillStatus, BuffController.BuffDeBuffStatus[] targetBuffDeBuffStatus)
		{
			float finalDamage = 0;
			finalDamage = CalFinalDamage(baseDamage, attackCnt, action, skillDetial, attackStatus, targetStatus, combo, critical, attackLeaderSkillStatus, targetLeaderSkillStatus, targetBuffDeBuffStatus, GetNoDamage(targetBuffDeBuffStatus));
			return (int)finalDamage;
		}

		/// <summary>
		/// Estimates damage as base attack minus target defence, scaled by the attribute match-up,
		/// with a floor of 1. Example: base 50, defence 20 gives 30, and a rate of 1.5 gives 45.
		/// Base 50, defence 60 gives -10, and any positive rate keeps it negative, so it is raised
		/// to 1. The estimate is added to the enemy's running preDamage, so several attackers add
		/// up. The cast below requires the target to be an Enemy.
		/// </summary>
		protected void CalPreDamage(Character target, Skill.SkillDetial detail) {
			//攻撃力と防御力を計算
			int baseDamage = CalBaseDamage(detail, status, Manager.instance.leaderSkillStatus, buffDeBuffStatus);
			baseDamage -= target.status.def;

			//相性補正
			EnumDinosaurAttribute attackAttr = (EnumDinosaurAttribute)Dinosaur.GetMasterData(this.status.charaNo).dinosaurAttributeId;
			EnumDinosaurAttribute targetAttr = (EnumDinosaurAttribute)Dinosaur.GetMasterData(target.status.charaNo).dinosaurAttributeId;
			baseDamage = (int)(baseDamage * Attribute.AttackRate(attackAttr, targetAttr));

			//計算結果が0以下の場合は1にする
			if (baseDamage < 1)
			{
				baseDamage = 1;
			}

			//PreDamageを記録する
			Enemy enemyTarget = (Enemy) target;

			int beforePreDamage = enemyTarget.GetPreDamage();
			int afterPreDamage = enemyTarget.GetPreDamage() + baseDamage;

			enemyTarget.SetPreDamage(afterPreDamage);

			DebugPlayMode.Log(string.Format("[CalPreDamage]charaNo:{0}, HP:{1}/{2}, 計算前preDamage:{3}, 計算後preDamage:{4}",
											enemyTarget.status.charaNo, enemyTarget.status.hp, enemyTarget.status.maxHp, beforePreDamage, enemyTarget.GetPreDamage()));
		}

		/// <summary>
		/// 近接攻撃移動完了
		/// </summary>
		/// <param name="target"></param>
		protected void OnMeleeAttackMoveEnd(Character target)
		{
			// Hit timings are computed only once the move has finished, then the damage coroutine
			// starts.
			float[] frame = SetDamageFrame();

			//バトルスタートアニメーション設定
			StartCoroutine(Attack(target, null, frame));

			//攻撃アニメーションにする
			action = ATTACK_STATE.ATTACK;
		}
		
		/// <summary>
		/// プレイヤーキャラ攻撃
		/// </summary>
		/// <param name="target"></param>
		/// <param name="frame"></param>
		public override IEnumerator Attack(Character target, Skill.SkillDetial detail, float[] frame, AttackKind attackKind = AttackKind.Normal)
		{
			// frame holds cumulative times in seconds from the start of the attack. Each gap is
			// waited before the matching hit, so one hit lands per entry. Example: frame {0.2,
			// 0.5, 0.9} waits 0.2, 0.3 and 0.4 seconds, giving three hits. An empty array yields
			// no hits.
			actionCount++;
			int attckCount = frame.Length;
			// Base damage is computed once per attack, so every hit starts from the same value and
			// differs only by combo and critical rolls.
			int baseDamage = CalBaseDamage(detail, status, Manager.instance.leaderSkillStatus, buffDeBuffStatus);

			Stopwatch sw = new Stopwatch();
			sw.Start();
			
			DebugBattleAttackTimesShow(status.charaNo, target.status.charaNo, target.gameObject.transform.localPosition);

			Vector3 damageBase = Vector3.zero;
			    
			for (int i = 0; i < attckCount; i++) {

				float waitTime = 0;
				if (i >= 1) {
					waitTime = frame[i] - frame[i - 1];
				} else {
					waitTime = frame[i];
				}
				
				yield return new WaitForSeconds(waitTime);
				DebugPlayMode.Log("ダメージの計算入る no:" + status.charaNo + " waitTime:" + waitTime);
				DebugPlayMode.Log(sw.Elapsed.ToString());
				DebugPlayMode.Log("battle player attack");

				// Master data is indexed by charaNo - 1, so charaNo is 1-based.
				MasterDinosaur dino = DApiReceiverData.dinosaurMasters[status.charaNo - 1];
				SoundManager.PlayBattlePlayerAttackSE(
					((SoundManager.SE_TYPE_PLAYER_ATTACK)dino.normalAttackSE),
					ATTACT_VOLUME, false, 1f, false);

				bool combo = false; 
				bool critical = false;

				Vector3 pos = target.gameObject.transform.localPosition;

				// The chain check runs on every hit, and every call records this player and resets
				// the shared timer. After the first hit of a multi-hit attack, later hits by the
				// same player cannot count as a chain.
				if (JudgmentChein(this))
				{
					SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.COMMBO, SetComboValuePosition(pos));
					combo = true;
				}

				//クリティカル判定
				float critRate = GetCharaCritRate();
				if (JudgmentCritical(critRate))
				{
					SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.LUCKY, SetLuckyValuePosition(pos));
					critical = true;
				}

				// attckCount is the total number of hits, not the current hit index, so every hit
				// of one attack is computed with the same count.
				int damage = CalFinalDamage(baseDamage, attckCount, ATTACK_STATE.ATTACK, detail, status, target.status, combo, critical, target.buffDeBuffStatus);

				pos = new Vector3(pos.x, pos.y + NORMAL_ATTACK_Y, pos.z);

				//通常、スキル攻撃するやつで分岐
				if(attackKind==AttackKind.Normal){
					//エフェクト再生
					EffectObjectManager.PlayNormalAttackEffect(pos, gameObject.layer, status.charaNo);
				}else{
					EffectObjectManager.PlaySkillAttackEffect(status.charaNo,pos);
				}


				// The first damage number appears at the standard damage offset. Each later one
				// stacks ATTACK_VALUE_Y_UP higher with an x jitter from -15 to 14, because the
				// integer Random.Range excludes its upper bound, so the numbers of a combo do not
				// overlap.
				if (i == 0) {
					pos = SetAttackValuePosition(target.gameObject.transform.localPosition, ACT_TYPE.DAMAGE);
					damageBase = pos;
				} else {
					damageBase.y += ATTACK_VALUE_Y_UP;
					damageBase.x += UnityEngine.Random.Range(-15, 15);

					pos = damageBase;
				}
				EffectObjectManager.PlayNormalAttackValueEffect(pos, damage, ACT_TYPE.DAMAGE);

				// The exact type is compared, so subclasses of Player never roll drops here.
				if (GetType() == typeof(Player)) {
					DropAction(target, combo);
				}

				// Damage goes in after the effects and drops so the target can react, for example
				// with the guard effect on hit 1.
				target.Damage(damage, i + 1);
			}

			sw.Stop();
			DebugPlayMode.Log("タイマーオワタ" + sw.Elapsed.ToString());    
		}

		//アイテムドロップ判定
		protected void DropAction(Character target, bool combo)
		{

			//ドロップ成功判定
			float bcupRate				= combo ? BattleUtil.GetBCUpRate(Manager.instance.leaderSkillStatus) : 0f;
			// Each of battleCrystalDropCount rolls is made on its own with the same rate. A combo
			// adds the leader skill bonus to every roll. Example: count 3 with rate 0.2 gives
			// three separate 0.2 chances.
			float baseRate 				= GetCharaBCRate();

			string btxt = "[DevTest]Battle_DropButtleCrystal count:" + status.battleCrystalDropCount + " rate:" + baseRate + " total:" + (status.battleCrystalDropCount * baseRate);
			DebugPlayMode.Log(btxt);

			for (int i = 0; i < status.battleCrystalDropCount; i++)
			{
				if (ButtleCrystal.JudgmentDrop(baseRate + bcupRate)) {
					ButtleCrystal.Drop(target);
				}
			}

			//ハートクリスタル
			float hcupRate				= combo ? BattleUtil.GetHCUpRate(Manager.instance.leaderSkillStatus) : 0f;
			// Heart crystals get a single roll per hit, with the same combo bonus rule.
			float hcBaseRate 			= GetCharaHCRate();
			DebugPlayMode.Log("[DevTest]Battle_DropHeartCrystal rate:" + hcBaseRate);

			if (HeartCrystal.JudgmentDrop(hcBaseRate + hcupRate) ) {
				HeartCrystal.Drop(target);
			}

			//コイン
			int coinupRate				= combo ? BattleUtil.GetCoinUpRate(Manager.instance.leaderSkillStatus) : 0;
			// The coin amount is decided with the combo bonus, or with 0 when there is no combo.
			int amount 					= Coin.GetCoinDecide(coinupRate);

			// The total is updated even when amount is zero. Only the effect depends on a non-zero
			// amount.
			Coin.SetNowCoin(Coin.GetNowCoin() + amount);

			//获取到贝币时才添加贝币特效
			if(amount > 0) {
				Coin.DropCoin(target, amount);
			}

			//food
			amount = Food.GetFoodDecide();
			// Food is decided with no combo bonus. As with coins, the total is updated even when
			// the amount is zero.
			Food.SetNowFood(Food.GetNowFood() + amount);
			//获取到食材时才添加食材特效
			if(amount > 0) {
				Food.DropFood(target, amount);
			}

			//item
			BattleItem.DropItem(target);

			//Stone（岩）
			Stone.DropStone(target);
		}

		/// <summary>
		/// 遠距離攻撃のキャラか判断
		/// </summary>
		/// <returns></returns>
		protected bool checkRangeAttack()
		{
			// Only the Near range value counts as melee. Any other distance value is treated as
			// ranged.
			int type = DApiReceiverData.dinosaurMasters[(status.charaNo - 1)].distance;
			if (type == (int)DinosaurLib.BattleRange.Near) {
				return false;
			}
			else {
				return true;
			}
		}

		//!!!Battle_Dropping!!!

		//浮遊物全体ポーズ
		public void pauseAllAnimation(Player thisPlayer) {
			// Freezes the scene while something plays over it: it sets DropItem.flag, pauses all
			// particle systems, disables all position, scale and alpha tweens, and pauses every
			// other player's sprite. This player's own sprite keeps playing.
			DropItem.flag = true;
			pauseAllPts();
			PauseAllTweens();
			foreach(Player p in Manager.instance.playeres){
				if(p!=this){
					SsSprite ss = p.GetComponent<SsSprite>();
					if (ss)
					{
						ss.Pause();
					}
				}
			}
			foreach(Enemy e in Manager.instance.enemies){
				if(e != e.dead){
					e.pauseAnimation();
				}
			}
		}

		//再生
		public void playAllAnimation(Player thisPlayer) {
			// Mirror of pauseAllAnimation. Sprites of other players restart only if they are not
			// already playing.
			DropItem.flag = false;
			playAllPts();
			UnpauseAllTweens();
			foreach(Player p in Manager.instance.playeres){
				if(p!=this){
					SsSprite ss = p.GetComponent<SsSprite>();
					if(!ss.IsPlaying()){
						ss.Play();
					}
				}
			}
			foreach(Enemy e in Manager.instance.enemies){
				if(e != e.dead){
					e.playAnimation();
				}
			}
		}
		//Battle_Dropping(PS系)
		public  void pauseAllPts() {
			// FindObjectsOfType scans the whole loaded scene on each call, so every particle
			// system is affected, not just this character's.
			ParticleSystem[] psl =  GameObject.FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
			foreach (ParticleSystem part in psl) {
				part.Pause();
			}
		}
		//Battle_Dropping
		public  void playAllPts() {
			ParticleSystem[] psl =  GameObject.FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
			foreach (ParticleSystem part in psl) {
				part.Play();
			}
		}
		
		//Battle_Dropping Tweens
		public void PauseAllTweens(){
			// Tweens are paused by disabling their components, and UnpauseAllTweens re-enables
			// them to resume.
			TweenPosition[] tp =  GameObject.FindObjectsOfType(typeof(TweenPosition)) as TweenPosition[];
			foreach (TweenPosition twp in tp) {
				twp.enabled=false;
			}
			TweenScale[] ts =  GameObject.FindObjectsOfType(typeof(TweenScale)) as TweenScale[];
			foreach (TweenScale tsp in ts) {
				tsp.enabled=false;
			}
			TweenAlpha[] ta =  GameObject.FindObjectsOfType(typeof(TweenAlpha)) as TweenAlpha[];
			foreach (TweenAlpha tap in ta) {
				tap.enabled=false;
			}
		}
		//Battle_Dropping
		public void UnpauseAllTweens(){
			TweenPosition[] tp =  GameObject.FindObjectsOfType(typeof(TweenPosition)) as TweenPosition[];
			foreach (TweenPosition twp in tp) {
				twp.enabled=true;
			}
			
			TweenScale[] ts =  GameObject.FindObjectsOfType(typeof(TweenScale)) as  TweenScale[];
			foreach (TweenScale tsp in ts) {
				tsp.enabled=true;
			}
			
			TweenAlpha[] ta =  GameObject.FindObjectsOfType(typeof(TweenAlpha)) as  TweenAlpha[];
			foreach (TweenAlpha tap in ta) {
				tap.enabled=true;
			}
		}

		//ビーストバスターズカウンター加算
		protected void riseBB(int value) {
			foreach(Player p in Manager.instance.playeres){
				if(!p.dead){
					// The fixed limit is 10, matching the threshold in SkillActJudgment. Mathf.Abs
					// means a negative value still raises the gauge. No upper clamp is applied, so
					// 8 plus 5 gives 13.
					if(p.status.bb < 10){
						p.status.bb += Mathf.Abs(value);
						// Boards are indexed in the same order as Manager's player list.
						Manager.instance.boardes[Manager.instance.playeres.IndexOf(p)].SetSkillBar(p.status.requestBb,p.status.bb);
					}else{
						DebugPlayMode.Log("bb of dragon " + p.status.charaNo + " is full. no need increase!");
					}

				}
			}
		}
		
		public void PreSkillDamage(Skill.SkillDetial detail,Enemy target){
			// Mirrors SkillDamage: an all-area skill predicts damage on every living enemy,
			// otherwise only on the given target.
			if (detail.area == Skill.Range.All) {
				
				foreach (Enemy e in Manager.instance.enemies) {
					if (!e.dead) {
						CalPreDamage(e, detail);
					}
				}
			} else {
				CalPreDamage(target, detail);
			}
		}
		
		/// <summary>
		/// スキル発動攻撃開始(開始時共通処理)
		/// </summary>
		/// <param name="detail"></param>
		/// <param name="target"></param>
		public void SkillDamage(Skill.SkillDetial detail, Enemy target)
		{
			// Each living enemy gets its own Attack coroutine, so an all-area skill hits all of
			// them in parallel with the skill's hit timings.
			if (detail.area == Skill.Range.All)
			{
				foreach (Enemy e in Manager.instance.enemies)
				{
					if (!e.dead)
					{
						StartCoroutine(Attack(e, detail, detail.hitInterval, AttackKind.SkillAll));
					}
				}
			}
			else
			{
				StartCoroutine(Attack(target, detail, detail.hitInterval, AttackKind.SkillPerson));
			}
		}
		
		/// <summary>
		/// 普通攻撃かスキル発動判定
		/// </summary>
		/// <returns></returns>
		public void AttackEnemy() {
			actionCount++;
			// A full gauge is reset before the skill starts, so the skill cannot fire again on the
			// next turn.
			if (SkillActJudgment()){
				//スキル発動
				ResetBB();
				SkillAttack();
			} else {
				//通常
				action = ATTACK_STATE.ATTACK;
				Enemy[] enemy = Enemy.AliveEnemyList();
				// If no enemy is alive, Wait ends the action at once so the turn still reports
				// completion.
				if (enemy.Length == 0) {
					Wait(null);	//バグ発生時の予防
				}
				else {
					// The integer Random.Range excludes its upper bound, so any index from 0 to
					// Length - 1 can be picked.
					Enemy target = enemy[UnityEngine.Random.Range(0, enemy.Length)];
					NormalAttack(target);
				}
			}
		}
		
		/// <summary>
		/// スキル発動判定
		/// </summary>
		public bool SkillActJudgment() {
			MasterDinosaur master = Dinosaur.GetMasterData(status.charaNo);

			//ＢＢゲージが満タンであれば発動
			if (status.bb >= 10) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// チェインの判定
		/// </summary>
		/// <param name="player"></param>
		/// <returns></returns>
		public static bool JudgmentChein(Player player){

			bool isCombo = false;

			// A chain needs a previous attacker that is a different player and an elapsed time
			// within CHAIN_TIME. The first call ever returns false, and so does the same player
			// attacking twice in a row.
			if (oldPlayer != null) {

				if (oldPlayer != player) {

					if (Manager.instance.GetPlayerAttackElapseTime() <= CHAIN_TIME) {
						isCombo = true;
					}
				}
			} 
			
			// Every call records the attacker and restarts the timer, whether or not it counted as
			// a chain.
			oldPlayer = player;
			
			Manager.instance.ResetPlayerAttackElapseTime();
			
			return isCombo;
		}
		
		/// <summary>
		/// 総攻撃回数決定
		/// </summary>
		/// <returns></returns>
		public int DecideAttackNumber(){
			// 70% of the time the maximum action count is used. Otherwise the integer Random.Range
			// excludes the maximum, giving lowest to max - 1, raised to at least 1. Example:
			// lowest 0 and max 3 gives 0, 1 or 2, where 0 becomes 1.
			bool allAttackRate = Util.JudgmentProbability(70f);
			if (allAttackRate == true) {
				return status.enemyCharaStatus.maxActionCount;
			}else {
				int result = UnityEngine.Random.Range (status.enemyCharaStatus.lowestActionCount, status.enemyCharaStatus.maxActionCount);
				if(result < 1){
					result = 1;
				}
				return result;
			}
		}
		
		
		/// <summary>
		/// 攻撃対象に近づく
		/// </summary>
		/// <param name="target"></param>
		/// <param name="moveSpeed"></param>
		/// <returns></returns>
		protected IEnumerator FocusOnVector3(Vector3 target, float moveSpeed )
		{
			Vector3 dir = Vector3.zero;
			for (;;) {
				dir = target - gameObject.transform.localPosition;
				dir.Normalize ();
				// The per-frame step on each axis is scaled by that axis's share of the normalized
				// direction, so x and y reach the target at about the same time.
				float tx = Mathf.MoveTowards (gameObject.transform.localPosition.x, target.x, Mathf.Abs (moveSpeed * dir.x * Time.deltaTime));
				float ty = Mathf.MoveTowards (gameObject.transform.localPosition.y, target.y, Mathf.Abs (moveSpeed * dir.y * Time.deltaTime));
				// z comes from the new y so depth sorting follows vertical position during the
				// move.
				float tz = Manager.GetCharaZIndex(ty);
				
				// While a cut-in is busy, the move waits on PauseMotion before taking another
				// step.
				if (BattleSkillController.instance.busyCutIN) {
					yield return StartCoroutine(PauseMotion(this));
				}
				
				// Assigning inside the yield moves the character and then waits one frame.
				yield return gameObject.transform.localPosition =  new Vector3(tx,ty,tz);
				
				// MoveTowards never overshoots and lands exactly on the target, so exact equality
				// ends the loop. z is not compared.
				if (target.x == transform.localPosition.x && target.y == transform.localPosition.y) {
					break;

				}
			}
		}

		protected IEnumerator PauseMotion(Player thisPlayer) {
			yield return StartCoroutine(base.PauseMotion(thisPlayer));
			yield return null;
		}
		
		/// <summary>
		/// スキル発動攻撃
		/// </summary>
		public void SkillAttack() {
			action = ATTACK_STATE.ATTACK;
			MasterDinosaur master = Dinosaur.GetMasterData(status.charaNo);

			
			Skill.SkillDetial detail = Skill.instance.SetDragonSkill(master.battleSkill, true, true);
			detail.title = name;
			// Hit timings are attached to the detail so SkillDamage can pass them to Attack later.
			detail.hitInterval = SetSkillDamageFrame();
			Skill.instance.PlayerSkill(detail);
			
			pauseAllow = true;
			
			// Critical-rate and battle-crystal-rate skills also buff the whole party, but still go
			// through the damaging SkillEffect.
			if (detail.kind == BattleSkillKind.SKILL_KIND_4_BC_UP) {
				Manager.instance.SetBuffPlayers(detail, BuffController.BuffDeBuffMark.BuffUPBcRateUp);
			}
			else if (detail.kind == BattleSkillKind.SKILL_KIND_5_CRITICAL_UP) {
				Manager.instance.SetBuffPlayers(detail, BuffController.BuffDeBuffMark.BuffCriticalRateUp);
			}
			
			// Heal-all and attribute-add skills take the overload that affects allies and does not
			// approach or damage enemies.
			if (detail.kind == BattleSkillKind.SKILL_KIND_3_HEAL_ALL || detail.kind == BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD) {
				StartCoroutine(SkillEffect(detail,detail.kind));
			}else{
				StartCoroutine(SkillEffect(detail));
			}
			
			pauseAllow = false;
		}
		
		/// <summary>
		/// The sequence is: pause the scene, pick a target, record predicted damage, wait while
		/// another player's cut-in is busy, play this cut-in, move to the enemy, play the attack
		/// motion, then apply status effects and damage. ReturnPostion is the attack motion's
		/// callback, which sends the character back.
		/// </summary>
		private IEnumerator SkillEffect(Skill.SkillDetial detail){
			
			pauseAllAnimation(this);
			
			//攻撃対象を取得
			Enemy target = Manager.instance.ChoiseEnemy(null);
			
			// Predicted damage is recorded before the cut-in, so it is in place while the long
			// animation plays.
			PreSkillDamage(detail,target);

			foreach(Player p in Manager.instance.playeres){
				// Waits 1.4 seconds for each other player while a cut-in is busy, so the wait
				// grows with party size.
				if (BattleSkillController.instance.busyCutIN && p != this) {
					yield return new WaitForSeconds(1.4f);
				}
			}

			//動く演出
			yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffect(status));
			
			if (BattleSkillController.instance.busyCutIN) {
				pauseAllAnimation(this);
			}else{
				playAllAnimation(this);
			}

			ButtleMotionController.SetButtleAnimation(
			                                          animationFile,
			                                          status.charaNo,
			                                          status.generation,
			                                          ButtleMotionController.CommandList.BattleMove,
			                                          null);
			
			//オチに対象が存在しない場合は攻撃演出を行わない
			if (target == null) {
				// With no target, the move animation is set but no approach, damage or BB change
				// follows.
				yield break;
			}
			
			playAllAnimation(this);
			//攻撃対象に近づく演出
			Vector3 vec;
			if (detail.area == Skill.Range.All) {
				// An all-area skill approaches the first entry of Manager's enemy list, whether or
				// not that enemy is alive.
				vec = Manager.instance.enemies[0].gameObject.transform.localPosition;
				
				yield return StartCoroutine(FocusOnVector3(new Vector3(vec.x + EnemyDistance, vec.y, vec.z), speed));
			}
			else {
				vec = target.gameObject.transform.localPosition;
				yield return StartCoroutine(FocusOnVector3(new Vector3(vec.x + EnemyDistance, vec.y, vec.z), speed));
			}
			
			//攻撃モーションセット
			ButtleMotionController.SetButtleAnimation(
			                                          animationFile,
			                                          status.charaNo,
			                                          status.generation,
			                                          ButtleMotionController.CommandList.BattleAttack,
			                                          new SsSprite.AnimationCallback(ReturnPostion));

			//攻撃演出
			yield return StartCoroutine(AttackEffect(vec));

			if (detail.kind == BattleSkillKind.SKILL_KIND_8_STATUS) {
				DebugPlayMode.Log("[Skill8]ステータス異常:" + detail.status + ", 確率:" + detail.appearanceRate);
				// appearanceRate is the chance that the status effect is applied. The effect lands
				// before the damage coroutines start.
				if (Util.JudgmentProbability(detail.appearanceRate)) {
					target.SetBuff(detail, (BuffController.BuffDeBuffMark)detail.status);
					
					DebugPlayMode.Log("[Skill8]ステータス異常付与");
				}
			}
			
			//バトルスタートアニメーション設定
			SkillDamage(detail, target);
			
			if (detail.kind == BattleSkillKind.SKILL_KIND_6_BB_UP_COUNT) {
				// The BB rise waits 1.5 seconds so it follows the skill's effect. appearanceRate
				// is reused here as the gauge amount.
				yield return new WaitForSeconds(1.5f);	// 演出が終わるまで待つ
				
				RiseBB(detail.appearanceRate);
			}
		}
		
		private IEnumerator SkillEffect(Skill.SkillDetial detail,BattleSkillKind kind){
			
			pauseAllAnimation(this);
			
			//攻撃対象を取得
			Enemy target = Manager.instance.ChoiseEnemy(null);
			
			foreach(Player p in Manager.instance.playeres){
				if (BattleSkillController.instance.busyCutIN && p != this) {
					yield return new WaitForSeconds(1.4f);
				}
			}

			//動く演出
			yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffect(status));
			
			if (BattleSkillController.instance.busyCutIN) {
				pauseAllAnimation(this);
			}else{
				playAllAnimation(this);
			}
			
			ButtleMotionController.SetButtleAnimation(
			                                          animationFile,
			                                          status.charaNo,
			                                          status.generation,
			                                          ButtleMotionController.CommandList.BattleMove,
			                                          null);
			
			//オチに対象が存在しない場合は攻撃演出を行わない
			if (target == null) {
				yield break;
			}
			
			// Only heal-all and attribute-add are handled. Any other kind passed to this overload
			// just plays the motions.
			if (kind == BattleSkillKind.SKILL_KIND_3_HEAL_ALL) {
				SkillHeal(detail);
			} else if (kind == BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD) {
				SkillAttackUP(detail);
			}
			
			playAllAnimation(this);
			
			ButtleMotionController.SetButtleAnimation(
				animationFile,
				status.charaNo,
				status.generation,
				ButtleMotionController.CommandList.BattleAttack,
				new SsSprite.AnimationCallback(ReturnPostion));
		}
		
		public void SkillHeal(Skill.SkillDetial detail){
			foreach (Player p in Manager.instance.playeres) {
				if(!p.dead){
					Vector3 hitPos = p.transform.localPosition;
					hitPos = new Vector3(hitPos.x, hitPos.y + NORMAL_ATTACK_Y, hitPos.z);
					EffectObjectManager.PlayEffect(hitPos, EffectObjectManager.EffctKind.RecoveryEffect);
					SoundManager.PlaySE (SoundManager.SE_TYPE.BATTLE_HEAL);
					// Each living player is healed by its own base heal scaled by the skill rate,
					// through Heal, so a floating number shows and Manager is updated.
					p.Heal(CalFinalHeal(p.CalBaseHeal(), detail.rate));
				}
			}
			SoundManager.PlaySE (SoundManager.SE_TYPE.BATTLE_HEAL);
		}
		
		public void SkillAttackUP(Skill.SkillDetial detail){
			foreach (Player p in Manager.instance.playeres) {
				if(!p.dead){
					Vector3 hitPos = p.transform.localPosition;
					hitPos = new Vector3(hitPos.x, hitPos.y + NORMAL_ATTACK_Y, hitPos.z);
					EffectObjectManager.PlayEffect(hitPos, EffectObjectManager.EffctKind.AttackUPEffect);
					SoundManager.PlaySE (SoundManager.SE_TYPE.BATTLE_HEAL);
					// Every living player receives the attack-up buff from the same skill detail.
					p.SetBuff(detail, BuffController.BuffDeBuffMark.BuffUPAttack);
				}
			}
			SoundManager.PlaySE (SoundManager.SE_TYPE.BATTLE_HEAL);
		}
		
		protected void RiseBB(int value){
			foreach (Player p in Manager.instance.playeres) {
				if(!p.dead){

					// Only gauges below requestBb grow, and the rise is not clamped, so requestBb
					// 10, bb 8 and value 5 gives 13.
					if (p.status.bb < p.status.requestBb) {

						DebugPlayMode.Log("[Skill6]" + p.status.name + "のBBゲージ上昇前:" + p.status.bb);
						p.status.bb += Mathf.Abs(value);
						
						Manager.instance.boardes[Manager.instance.playeres.IndexOf(p)].SetSkillBar(p.status.requestBb, p.status.bb);
						DebugPlayMode.Log("[Skill6]" + p.status.name + "のBBゲージ上昇後:" + p.status.bb);

					} else {
						DebugPlayMode.Log("[Skill6]" + p.status.name + "のBBゲージは満タンのため上昇なし");
					}
				}
			}
		}

		/// <summary>
		/// モーションを入れ替える
		/// </summary>
		/// <returns></returns>
		protected override void ReturnPostion(SsSprite ss){

			DebugPlayMode.Log("プレイヤをこれから戻す キャラID:" + status.charaNo);
			// The return path goes along a semicircle rather than straight back.
			ReturnPostionSemiCircle(ss);			
		}
		
		/// <summary>
		/// 生存中のプレイヤーリスト
		/// </summary>
		public static Player[] AlivePlayerList()
		{
			// Returns a new array, so callers can keep it while players die without the list
			// changing under them.
			List<Player> list = new List<Player>();
			
			foreach (Player p in Manager.instance.playeres)
			{
				if (!p.dead)
				{
					list.Add(p);
				}
			}
			
			return list.ToArray();
		}
		
		//Melee <=> Range
		public void ChangeAttack() {
			// Anything other than MELEE becomes MELEE, and MELEE becomes RANGE.
			attackType = attackType == ATTACK_TYPE.MELEE ? ATTACK_TYPE.RANGE : ATTACK_TYPE.MELEE;			
			Manager.SetSelectPlayer(this);
		}	
		
		// Change chara
		public void ChangeChara() {
			
			//動作中キャラを設定
			Manager.SetSelectPlayer(this);
			
		}
		
		
		//DEADしたらエフェクト入れる
		public bool DeadCheck() {
			bool check = false;
			if (status == null) {
				return check;
			}
			// Runs once per death: it needs dead to be set and the abnormal status still at its
			// default. Setting Deaded makes later calls return false, and it also makes Damage
			// ignore further hits.
			if (dead && status.abnormalStatus == default(AbnormalStatus)) {
				Vector3 hitPos = gameObject.transform.localPosition;
				hitPos = new Vector3(hitPos.x, hitPos.y + NORMAL_ATTACK_Y, hitPos.z);
				EffectObjectManager.PlayEffect(hitPos, EffectObjectManager.EffctKind.DeadEffect);
				status.abnormalStatus = AbnormalStatus.Deaded;
				DebugPlayMode.Log("死亡と判定した placeNo:" + placeNo);
				// Dead notifies Manager through the override above.
				Dead();
				check = true;
			}
			return check;
		}


	}
}
