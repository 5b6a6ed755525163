/*
 * Runs one player-side dinosaur in the arena battle. Each turn it picks a skill or a normal
 * attack, moves into range, spreads damage over timed hits, rolls combo, critical and drop
 * chances, and reacts to damage, healing and death. AttackRival starts the turn: it either empties
 * the boost gauge and calls SkillAttack, or picks a rival and calls NormalAttack. NormalAttack
 * adds predicted damage through CalPreDamage and then runs the Attack coroutine, walking to the
 * target first when the attack is melee. State is shared through ArenaBattleMain.instance (the
 * player and rival lists, leader skill statuses, boards and the attack timer) and through the
 * static oldPlayer used for combo checks. Wait ends the turn by checking for dead rivals and then
 * notifying ArenaBattleMain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using Battle;
using UnityEngine;

namespace ArenaBattle
{
    /// <summary>
    /// Arena version of Battle.Player. Heal, Wait, Dead and Damage override the base class and
    /// report each result to ArenaBattleMain's static receivers, so the arena screen stays in step
    /// with this character.
    /// </summary>
    public class Player : Battle.Player
    {
        ///<summary>
        /// プレハブのパス
        ///</summary>
        public const string PREFAB_PATH = "Prefab/Arena/player1";

        /// <summary>
        /// 全体ダメージを与えた総量
        /// </summary>
        public int totalDamaged { get; set; }

        /// <summary>
        /// クリティカルになる確率(%)
        /// </summary>
        protected float CritRate = 10f;

        /// <summary>
        /// ハートのドロップ確率(%)
        /// </summary>
        protected float DropHeartRate = 30f;

        /// <summary>
        /// バトルクリスタルのドロップ確率(%)
        /// </summary>
        protected float DropButtleCrystalRate = 80f;

        /// <summary>
        /// Shared by every Player instance: the player whose hit JudgmentCheinArena judged last. A
        /// hit counts as a combo only if a different player lands it within 0.035 on
        /// ArenaBattleMain's player attack timer.
        /// </summary>
        private static Player oldPlayer = null;	// 前回のOnTouch時のプレハブ

        /// <summary>
        /// クリック時の挙動
        /// </summary>
        private void OnClick()
        {
            // A click only passes this game object to DebugParameArena with false; it changes no
            // battle state.
            DebugParameArena(this.gameObject, false);
        }

        /// <summary>
        /// 回復
        /// </summary>
        /// <param name="heal"></param>
        public override void Heal(int heal)
        {
            // The amount is applied before the effect and the status change are shown, so
            // ChangePlayerStatus, called last, reports the HP after healing.
            HealOnly(heal);
            Vector3 pos = SetAttackValuePosition(this.gameObject.transform.localPosition, Character.ACT_TYPE.HEAL);
            EffectObjectManager.PlayNormalAttackValueEffect(pos, heal, Character.ACT_TYPE.HEAL);
            ArenaBattleMain.ChangePlayerStatus(this);
        }

        /// <summary>
        /// 通常攻撃
        /// </summary>
        /// <param name="target"></param>
        public void NormalAttack(Rival target)
        {
            DebugPlayMode.Log("Player NormalAttack Start");

            // A null target returns before action is set, so no state changes here and no
            // turn-ending Wait is called; AttackRival calls this only with a non-null target.
            if (target == null)
            {
                return;
            }

            // Changing action to ATTACK before the predicted damage and the movement start lets
            // the character's state show that it is acting while its coroutines are still waiting.
            action = ATTACK_STATE.ATTACK;

            // 予測ダメージ設定
            CalPreDamage(target, null);

            // ※遠距離アタックは、CharacterStatusの設定によって決まる。DB内の定数に依存する。
            if (this.checkRangeAttack() == false && this.attackType == 0)
            {
                // 近接アタック
                Vector3 standPos = ArenaBattleMain.instance.GetBaseCharaPos(false, target.GetPlaceNo());

                // For melee only z is snapped, to the depth of the target's place on the rival
                // side; x and y stay where they are, and FocusOnVector3 then walks them to the
                // target.
                this.gameObject.transform.localPosition = new Vector3(
                    this.gameObject.transform.localPosition.x,
                    this.gameObject.transform.localPosition.y,
                    standPos.z);

                // The callback runs when the walk ends and starts the damage coroutine;
                // MeleeAttack sets the attack animation right after it.
                var callback = new Action<Rival>(OnMeleeAttackMoveEndA);

                // The stop point is 140 units to the right of the target. With the target at (200,
                // 50) the player walks to (340, 50) at speed 1000.
                this.StartCoroutine(this.MeleeAttack(target,
                    target.transform.localPosition + UnityEngine.Vector3.right * 140f,
                    callback));
            }
            else
            {
                // 遠距離アタック
                float[] frame = this.SetDamageFrame();

                // Ranged attacks do not move. Attack and RangeAttack start in the same frame with
                // the same frame array, so the damage numbers and the projectile use the same
                // timings.
                this.StartCoroutine(this.Attack(target, null, frame));
                // RangeAttack receives only the target position, not the target, so it cannot
                // change the hit timing that Attack controls.
                this.StartCoroutine(this.RangeAttack(target.transform.localPosition, frame));
            }
        }

        /// <summary>
        /// 近接攻撃(移動してから攻撃)
        /// </summary>
        /// <param name="target">Rival</param>
        /// <returns></returns>
        protected IEnumerator MeleeAttack(Rival targetChara, Vector3 target, Action<Rival> callback)
        {
            // 移動アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleMove);

            // 対象まで移動
            yield return StartCoroutine(this.FocusOnVector3(target, 1000.0f));

            // 移動が終わったら
            if (callback != null)
            {
                // Damage starts before the attack animation is set. Attack waits frame[0] before
                // its first hit, so the hits still come after the animation begins.
                callback(targetChara);
            }

            // 攻撃アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleAttack,
                ReturnPostion);
        }

        /// <summary>
        /// 移動が終わったら
        /// </summary>
        /// <param name="target"></param>
        protected void OnMeleeAttackMoveEndA(Rival target)
        {
            float[] frame = this.SetDamageFrame();

            this.StartCoroutine(this.Attack(target, null, frame));
            this.action = ATTACK_STATE.ATTACK;
        }

        /// <summary>
        /// 近接アタック。対象まで移動
        /// </summary>
        /// <param name="target"></param>
        /// <param name="moveSpeed"></param>
        /// <returns></returns>
        protected IEnumerator FocusOnVector3(Vector3 target, float moveSpeed)
        {
            // The loop stops only when x and y exactly equal the target. Mathf.MoveTowards never
            // passes its goal, so the last step lands on the target exactly.
            Vector3 dir = Vector3.zero;
            // z is left out of the exit test because it is recomputed from y on each step and need
            // not equal target.z.
            while (target.x != this.transform.localPosition.x || target.y != this.transform.localPosition.y)
            {
                // 距離算出
                dir = target - this.transform.localPosition;
                // dir includes the z difference, so a large depth gap makes the normalized x and y
                // parts smaller and the walk slower.
                dir.Normalize();

                // Speed is split by axis. With speed 1000, dir (0.6, 0.8) and deltaTime 0.016,
                // each frame moves x by 9.6 and y by 12.8.
                float x = Mathf.MoveTowards(this.transform.localPosition.x, target.x, Mathf.Abs(moveSpeed * dir.x * Time.deltaTime));
                float y = Mathf.MoveTowards(this.transform.localPosition.y, target.y, Mathf.Abs(moveSpeed * dir.y * Time.deltaTime));
                // Depth comes from the new y, not from target.z, so draw order follows vertical
                // position as the character moves.
                float z = ArenaBattleMain.GetCharaZIndex(y);

                // While a skill cut-in plays, the position stays put and the loop waits in
                // PauseMotion; afterwards it picks up from the same point.
                if (BattleSkillController.instance.busyCutIN)
                {
                    yield return StartCoroutine(PauseMotion(this));
                }
                else
                {
                    this.transform.localPosition = new Vector3(x, y, z);
                    yield return null;
                }
            }
        }


        /// <summary>
        /// スキル攻撃(ダメージ系)
        /// ダメージ処理
        /// </summary>
        /// <param name="detail">スキル詳細</param>
        /// <param name="target">対象のキャラ</param>
        public void SkillDamage(Skill.SkillDetial detail, Rival target)
        {
            DebugPlayMode.Log("Player SkillDamage Start");

            // For an all-area skill, one Attack coroutine starts per living rival, all in the same
            // frame, each using detail.hitInterval as its hit times. Rivals that die during the
            // hits are not removed from coroutines that already started.
            if (detail.area == Skill.Range.All)
            {
                // 全体スキル
                foreach (var rival in ArenaBattleMain.instance.rivals)
                {
                    if (!rival.dead)
                    {
                        StartCoroutine(this.Attack(rival, detail, detail.hitInterval, AttackKind.SkillAll));
                    }
                }
            }
            else
            {
                // A single-target skill hits only the given target. A null target is not checked
                // here.
                StartCoroutine(this.Attack(target, detail, detail.hitInterval, AttackKind.SkillPerson));
            }
        }

        private IEnumerator SkillHealEffect(Skill.SkillDetial detail)
        {
            // 他で演出中かどうか
            foreach (var player in ArenaBattleMain.instance.playeres)
            {
                // Each other player is checked once, and the 1.4-second wait happens only if a
                // cut-in is busy at that check. With three players and a cut-in busy the whole
                // time, the wait is at most 2.8 seconds; a longer cut-in is not waited out.
                if (BattleSkillController.instance.busyCutIN && player != this)
                {
                    yield return new WaitForSeconds(1.4f);
                }
            }

            // カットインの再生
            yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffect(this.status));

            // 移動アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleMove);

            // 回復
            SkillHeal(detail);

            // アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleAttack,
                ReturnPostion);
        }

        /// <summary>
        /// 文字送りのポーズ
        /// </summary>
        /// <returns></returns>
        protected IEnumerator PauseMotion(Player thisPlayer)
        {
            // Waits for the base pause and then one more frame before the caller goes on.
            yield return StartCoroutine(base.PauseMotion(thisPlayer));
            yield return null;
        }

        #region バトル・演出用
        #region ダメージ計算
        /// <summary>
        /// 事前ダメージ計算
        /// </summary>
        /// <param name="target">攻撃対象</param>
        /// <param name="detail">攻撃に用いるスキルの情報、技を用いない場合はnull</param>
        public void PreSkillDamage(Skill.SkillDetial detail, Rival target)
        {
            // Picks targets the same way SkillDamage does, so predicted damage goes to the same
            // rivals that will be hit. A rival's dead flag is read now, not when the hits land.
            if (detail.area == Skill.Range.All)
            {
                // 全体スキル
                foreach (var rival in ArenaBattleMain.instance.rivals)
                {
                    if (!rival.dead)
                    {
                        CalPreDamage(rival, detail);
                    }
                }
            }
            else
            {
                // 対象スキル
                CalPreDamage(target, detail);
            }

        }

        #region ダメージフレーム計算

        /// <summary>
        /// ダメージ
        /// </summary>
        /// <param name="target">標的</param>
        /// <param name="detail">攻撃に用いたスキルの情報、通常攻撃の場合はnull</param>
        /// <returns></returns>
        public IEnumerator Attack(Rival target, Skill.SkillDetial detail, float[] frame, AttackKind attackKind = AttackKind.Normal)
        {
            DebugPlayMode.Log("Player Attack");

            // Each Attack coroutine adds one to actionCount, so an all-area skill adds one per
            // living rival, on top of the one AttackRival adds.
            this.actionCount++;

            // ダメージの分割計算
            int attckCount = frame.Length;

            // 基礎ダメージ計算
            int baseDamage = Character.CalBaseDamage(detail, this.status, ArenaBattleMain.instance.leaderSkillStatusOfPlayer, this.buffDeBuffStatus);

            //テスト用
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            // The stopwatch only times the log output; it has no effect on damage or waits.
            sw.Start();

            Vector3 damageBase = Vector3.zero;

            Character.DebugBattleAttackTimesShow(status.charaNo, target.status.charaNo, target.gameObject.transform.localPosition, true);

            // frame.Length hit passes are made. An empty array makes no hits, plays no effects and
            // only writes the log lines.
            for (int i = 0; i < attckCount; i++)
            {
                // 前のエフェクトと現在のエフェクトの差分が待ち時間
                float waitTime = 0;
                // frame holds times counted from the start, so each wait is the gap since the last
                // hit. Frames {0.2, 0.5, 0.9} give waits of 0.2, 0.3 and 0.4 seconds.
                if (i >= 1)
                {
                    waitTime = frame[i] - frame[i - 1];
                }
                else
                {
                    waitTime = frame[i];
                }

                // 待ち時間
                yield return new WaitForSeconds(waitTime);

                // TEST用メッセージ
                DebugPlayMode.Log(string.Format("ダメージの計算入る no:{0} waitTime:{1}", status.charaNo, waitTime));
                DebugPlayMode.Log(sw.Elapsed.ToString());

                DebugPlayMode.Log("arena player attack");

                // 効果音
                var dino = DApiReceiverData.dinosaurMasters[this.status.charaNo - 1];

                // dinosaurMasters is read at charaNo - 1, so charaNo is one-based here; charaNo 1
                // reads the first entry.
                SoundManager.PlayBattlePlayerAttackSE(
                    (SoundManager.SE_TYPE_PLAYER_ATTACK)dino.normalAttackSE,
                    Character.ATTACT_VOLUME);
                
                // コンボ、クリティカル、バトルクリスタル、回復ハートの判定
                bool combo = false;
                bool critical = false;
                Vector3 pos = target.gameObject.transform.localPosition;

                // Combo is judged on every hit. The judgment also resets the shared timer and
                // replaces oldPlayer, so every hit by any player changes the combo chance of the
                // next hit.
                if (JudgmentCheinArena(this))
                {	//コンボ判定
                    SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.COMMBO, SetComboValuePosition(pos));
                    combo = true;
                }

                // The 10% base critical rate goes through GetCharaCritRate first, so a
                // critical-rate buff changes the roll.
                float critRate = GetCharaCritRate(this.CritRate);
                // Combo and critical are rolled separately, so one hit can be both, and both flags
                // go to CalFinalDamageArena.
                if (JudgmentCritical(critRate))
                {	// クリティカル
                    SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.LUCKY, SetLuckyValuePosition(pos));
                    critical = true;
                }

                // ダメージ計算
                int damage = CalFinalDamageArena(
                    baseDamage, attckCount, ATTACK_STATE.ATTACK, detail, this.status, target.status, combo, critical,
                    ArenaBattleMain.instance.leaderSkillStatusOfPlayer,
                    ArenaBattleMain.instance.leaderSkillStatusOfRival,
                    target.buffDeBuffStatus);


                // エフェクト
                pos = new Vector3(pos.x, pos.y + 32.0f, pos.z);
                // Only calls left at the default kind show the normal hit effect. Both skill
                // kinds, single and all-area, show the character's skill effect.
                if (attackKind == AttackKind.Normal)
                {
                    EffectObjectManager.PlayNormalAttackEffect(pos, this.gameObject.layer, this.status.charaNo);
                }
                else
                {
                    EffectObjectManager.PlaySkillAttackEffect(this.status.charaNo, pos);
                }

                // The board is found from the target. The Unity object bool test skips the icon
                // animation when no board exists.
                CharacterBoard board = ArenaBattleMain.instance.getDragonBoard(target);
                // Unity's bool conversion is false for a null or destroyed board, so a missing
                // board only skips the icon animation and does not throw.
                if (board)
                {
                    board.setAnimationRivalIcon();
                }

                // ダメージ表示
                if (i == 0)
                {
                    // The first hit fixes where the damage numbers sit above the target; later
                    // hits build on that point and ignore the target's movement.
                    pos = SetAttackValuePosition(target.gameObject.transform.localPosition, Character.ACT_TYPE.DAMAGE);
                    damageBase = pos;
                }
                else
                {
                    // Each later number goes 20 higher and shifts by a random whole step from -15
                    // to 14. Both changes add up, so the third number is 40 above the first, plus
                    // two shifts.
                    damageBase.y += 20.0f;
                    damageBase.x += UnityEngine.Random.Range(-15, 15);

                    pos = damageBase;
                }
                // The damage number is shown before target.Damage applies the hit, so the number
                // shows even for a target that ignores the hit.
                EffectObjectManager.PlayNormalAttackValueEffect(pos, damage, Character.ACT_TYPE.DAMAGE);

                // TEST用メッセージ
                DebugPlayMode.Log("エフェクト no:" + status.charaNo);
                DebugPlayMode.Log(sw.Elapsed.ToString());

                // ダメージ
                target.Damage(damage, i + 1);

                // ドロップ処理
                DropAction(target, combo);

                // Logs the time after the hit and drops are handled, which closes the timing for
                // this pass of the loop.
                DebugPlayMode.Log(sw.Elapsed.ToString());
            }
            
            // Reached only after every hit pass has run; this coroutine does not call Wait or end
            // the turn itself.
            sw.Stop();

            DebugPlayMode.Log("タイマーオワタ" + sw.Elapsed.ToString());
        }



        #endregion
        #endregion


        /// <summary>
        /// スキル攻撃(状態異常系)
        /// </summary>
        public void SkillAttack()
        {
            // Marks the character as attacking before the skill is built, so the state already
            // shows an attack while the cut-in is waited for.
            action = ATTACK_STATE.ATTACK;

            // The skill comes from the character's master data, and its hit times come from
            // SetSkillDamageFrame, not from the master record.
            MasterDinosaur Parameter = Dinosaur.GetMasterData(this.status.charaNo);
            // The skill details are built from the master battle skill with the flags false and
            // true.
            Skill.SkillDetial detail = Skill.instance.SetDragonSkill(Parameter.battleSkill, false, true);
            // The skill title is set to this object's name, so the cut-in shows the character's
            // name.
            detail.title = this.name;   // キャラ名
            // These hit times are later used by SkillDamage as each Attack's frame array.
            detail.hitInterval = SetSkillDamageFrame();
            // PlayerSkill is passed the finished details, with title and hit times already set.
            Skill.instance.PlayerSkill(detail);
            // pauseAllow is true only while this method runs. That covers the part of the started
            // SkillEffect coroutine before its first yield, and the flag is cleared again before
            // the method returns.
            Battle.Player.pauseAllow = true;

            // Boost-crystal-rate and critical-rate buffs go on every player at once, before any
            // effect. These kinds then also go through the damage SkillEffect below.
            if (detail.kind == BattleSkillKind.SKILL_KIND_4_BC_UP)
            {
                // Raises the boost-crystal drop rate for every player, which GetCharaBCRate in
                // DropAction can then use.
                ArenaBattleMain.instance.SetBuffPlayers(detail, BuffController.BuffDeBuffMark.BuffUPBcRateUp);
            }
            else if (detail.kind == BattleSkillKind.SKILL_KIND_5_CRITICAL_UP)
            {
                // Raises the critical rate for every player, which GetCharaCritRate in Attack can
                // then use.
                ArenaBattleMain.instance.SetBuffPlayers(detail, BuffController.BuffDeBuffMark.BuffCriticalRateUp);
            }
            
            // Only heal-all and attribute-add use the overload with no target and no damage. Every
            // other kind, buffs, boost gauge and status included, goes through target choice and
            // damage.
            if (detail.kind == BattleSkillKind.SKILL_KIND_3_HEAL_ALL ||
                detail.kind == BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD)
            {
                //スキルエフェクト(全回復系)
                StartCoroutine(SkillEffect(detail, detail.kind));
            }
            else
            {
                // スキルエフェクト
                StartCoroutine(SkillEffect(detail));
            }

            // Cleared in the same call, so later yields of the skill coroutine run with pauseAllow
            // false.
            Battle.Player.pauseAllow = false;
        }

        /// <summary>
        /// ダメージ系スキルのエフェクト
        /// </summary>
        /// <param name="detail">スキルの詳細</param>
        /// <returns></returns>
        private IEnumerator SkillEffect(Skill.SkillDetial detail)
        {
            // With no rival left, Wait ends the turn at once, so no cut-in, predicted damage or
            // drops happen.
            Rival target = ArenaBattleMain.instance.ChoiseRival();
            if (target == null)
            {
                // Logs that no rival was found before the turn is ended.
                DebugPlayMode.Log("Arena Player SkillEffect target nothing");

                // This Wait stands in for the end-of-turn call that a finished attack would make,
                // so the battle still moves on to the next action.
                this.Wait();

                // Nothing below runs, so no damage, boost gauge rise or status effect is applied
                // this turn.
                yield break;
            }

            // ダメージ計算(※ダメージ詳細は演出後になるので、ざっくり計算でメソッドだけ分ける)
            // 予測ダメージ計算
            PreSkillDamage(detail, target);


            // 他で演出中かどうか
            foreach (var player in ArenaBattleMain.instance.playeres)
            {
                if (BattleSkillController.instance.busyCutIN && player != this)
                {
                    // Waits at most once per other player, and only while a cut-in is busy at that
                    // check; see the same loop in SkillHealEffect.
                    yield return new WaitForSeconds(1.4f);
                }
            }

            // カットインの再生
            yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffect(this.status));

            // ドロップアイテム
            ArenaBattleMain.instance.OnDropItem(this);

            // 移動アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleMove);

            // Both branches below replace this value, so the position the character walks to and
            // the effect position come from the branch taken.
            var startPos = this.gameObject.transform.localPosition;

            // 対象まで移動
            if (detail.area == Skill.Range.All)
            {
                // 全体
                startPos = new Vector3(
                    -130.0f,
                    89.0f,
                    ArenaBattleMain.GetCharaZIndex(89.0f));

                // All-area skills walk to a fixed point: x = -130 + 100 = -30 and y = 89, with
                // depth from y. The skill effect plays at (-130, 89), not at any rival.
                yield return StartCoroutine(FocusOnVector3(
                    new Vector3(startPos.x + 100, startPos.y, startPos.z),
                    800.0f));
            }
            else
            {
                // 対象単体
                startPos = target.gameObject.transform.localPosition;

                // Single-target skills stop 100 units right of the target at speed 800; normal
                // melee uses 140 and 1000.
                yield return StartCoroutine(FocusOnVector3(
                    new Vector3(startPos.x + 100, startPos.y, startPos.z),
                    800.0f));
            }

            // 攻撃アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleAttack,
                ReturnPostion);

            // スキルごとのエフェクトを表示
            yield return StartCoroutine(AttackEffect(startPos));

            // 攻撃範囲の作成
            // 状態異常
            if (detail.kind == BattleSkillKind.SKILL_KIND_8_STATUS)
            {
                // Logs the status to apply and its chance before the roll.
                DebugPlayMode.Log("[Skill8]ステータス異常:" + detail.status + ", 確率:" + detail.appearanceRate);
                // Status skills roll appearanceRate once and apply the effect only to the chosen
                // target, even when the skill's area is All.
                if (Util.JudgmentProbability(detail.appearanceRate))
                {
                    // detail.status is cast straight to a buff mark, so its value must match a
                    // BuffDeBuffMark member.
                    target.SetBuff(detail, (BuffController.BuffDeBuffMark)detail.status);
                    // Logs that the status effect was applied; nothing is logged when the roll
                    // fails.
                    DebugPlayMode.Log("[Skill8]ステータス異常付与");
                }
            }

            // ダメージ処理
            SkillDamage(detail, target);

            // BBゲージ上昇
            if (detail.kind == BattleSkillKind.SKILL_KIND_6_BB_UP_COUNT)
            {
                // The hit coroutines from SkillDamage are not awaited; the boost gauge rises 1.5
                // seconds after they start, whether or not all hits have landed.
                yield return new WaitForSeconds(1.5f);

                // For this kind appearanceRate is the boost gauge amount, not a chance; RiseBB
                // uses its absolute value.
                RiseBB(detail.appearanceRate);
            }
        }


        /// <summary>
        /// 特殊効果のあるスキルのエフェクト
        /// </summary>
        /// <param name="detail">スキルの詳細</param>
        /// <param name="kind">スキルの効果の分別</param>
        /// <returns></returns>
        private IEnumerator SkillEffect(Skill.SkillDetial detail, BattleSkillKind kind)
        {
            // 他で演出中かどうか
            foreach (var player in ArenaBattleMain.instance.playeres)
            {
                // Same one-check-per-player wait as in the damage SkillEffect.
                if (BattleSkillController.instance.busyCutIN && player != this)
                {
                    yield return new WaitForSeconds(1.4f);
                }
            }

            // カットインの再生
            yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffect(this.status));

            // 移動アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleMove);

            // kind is passed apart from detail, but SkillAttack passes detail.kind, so the two
            // match; any other kind here only plays the animations.
            if (kind == BattleSkillKind.SKILL_KIND_3_HEAL_ALL)
            {
                //回復
                SkillHeal(detail);
            }
            else if (kind == BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD)
            {
                //攻撃力アップ
                SkillAttackUP(detail);
            }

            // アニメーション
            ButtleMotionController.SetButtleAnimation(
                this.animationFile,
                this.status.charaNo,
                this.status.generation,
                ButtleMotionController.CommandList.BattleAttack,
                ReturnPostion);
        }

        /// <summary>
        /// 回復
        /// </summary>
        /// <param name="detail"></param>
        public void SkillHeal(Skill.SkillDetial detail)
        {
            // Walks over the players, even though the loop variable is named rival. Each living
            // player gets an effect, a heal sound and a heal.
            foreach (var rival in ArenaBattleMain.instance.playeres)
            {
                if (!rival.dead)
                {
                    Vector3 pos = rival.transform.localPosition;

                    pos = new Vector3(pos.x, pos.y + 32.0f, pos.z);

                    // The effect is placed 32 above the player's position, the same offset used
                    // for the other effects in this file.
                    EffectObjectManager.PlayEffect(pos, EffectObjectManager.EffctKind.RecoveryEffect);
                    // The heal sound plays once per living player here and once more after the
                    // loop, so with three living players it plays four times.
                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);

                    // Heal amount = CalFinalHeal of the player's own base heal and the skill rate.
                    // The overridden Heal then shows the number and refreshes the status.
                    rival.Heal(CalFinalHeal(rival.CalBaseHeal(), detail.rate));
                }
            }
            // Plays the heal sound one more time, even when no player is alive.
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);
        }

        /// <summary>
        /// Gives every living player the attack-up buff from the same skill details, with the
        /// attack-up effect and the heal sound.
        /// </summary>
        public void SkillAttackUP(Skill.SkillDetial detail)
        {
            // Uses the same player loop as SkillHeal, so the same players are covered.
            foreach (var rival in ArenaBattleMain.instance.playeres)
            {
                // Dead players are skipped, so they get no effect, sound or buff.
                if (!rival.dead)
                {
                    Vector3 pos = rival.transform.localPosition;

                    pos = new Vector3(pos.x, pos.y + 32.0f, pos.z);

                    // Shows the attack-up effect 32 above each living player.
                    EffectObjectManager.PlayEffect(pos, EffectObjectManager.EffctKind.AttackUPEffect);
                    // The heal sound plays per living player and once more after the loop, as in
                    // SkillHeal.
                    SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);

                    // Each buff is set from the same skill details, so all players get the same
                    // strength and length.
                    rival.SetBuff(detail, BuffController.BuffDeBuffMark.BuffUPAttack);
                }
            }
            // The sound plays once more even when no player is alive.
            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);
        }

        /// <summary>
        /// ブーストゲージ上昇
        /// </summary>
        /// <param name="value">数値</param>
        protected void RiseBB(int value)
        {
            // Only living players below their requested gauge gain; a player at or above it is
            // skipped.
            foreach (var player in ArenaBattleMain.instance.playeres)
            {
                if (!player.dead)
                {
                    //最大BBの100%に満たない場合のみ
                    if (player.status.bb < player.status.requestBb)
                    {
                        // Logs the gauge value before the rise.
                        DebugPlayMode.Log("[Skill6]" + player.status.name + "のBBゲージ上昇前:" + player.status.bb);
                        // There is no upper clamp. With bb 90, requestBb 100 and value 30, bb
                        // becomes 120.
                        player.status.bb += Mathf.Abs(value);
                        // The board is found by the player's index in playeres, so boardesOfPlayer
                        // must be in the same order as playeres.
                        ArenaBattleMain.instance.boardesOfPlayer[ArenaBattleMain.instance.playeres.IndexOf(player)].SetSkillBar(player.status.requestBb, player.status.bb);
                        // Logs the gauge value after the rise.
                        DebugPlayMode.Log("[Skill6]" + player.status.name + "のBBゲージ上昇後:" + player.status.bb);
                    }
                    else
                    {
                        // Logs that the gauge was already full, so nothing was added.
                        DebugPlayMode.Log("[Skill6]" + player.status.name + "のBBゲージは満タンのため上昇なし");
                    }
                }
            }
        }

        /// <summary>
        /// ドロップ処理
        /// </summary>
        /// <param name="target">攻撃対象</param>
        /// <param name="combo">combo</param>
        protected void DropAction(Character target, bool combo)
        {
            // コンボ時のドロップ上昇値
            float comboDropBCUpValue = combo ? BattleUtil.GetBCUpRate(ArenaBattleMain.instance.leaderSkillStatusOfPlayer) : 0;

            // バトルクリスタルのドロップ判定
            float bcupvalue = GetCharaBCRate(this.DropButtleCrystalRate);
            // The next lines only log the drop inputs; the expected total is count times rate.
            DebugPlayMode.Log("[DevTest]My chara:" + status.charaNo);
            // The total in this log is count times rate and is never used in a drop roll.
            string log = string.Format("[DevTest]My Battle_DropButtleCrystal count:{0} rate:{1} total:{2}", status.battleCrystalDropCount, bcupvalue, status.battleCrystalDropCount * bcupvalue);
            // Writes the drop log line built above.
            DebugPlayMode.Log(log);
            // One crystal roll per battleCrystalDropCount, each at the rate plus any combo bonus.
            // A count of 0 drops none, and a count of 3 can drop up to three crystals in one hit.
            for (int i = 0; i < status.battleCrystalDropCount; i++)
            {
                // The combo bonus is 0 when the hit was not a combo, so the roll then uses the
                // rate alone.
                if (ButtleCrystal.JudgmentDrop(bcupvalue + comboDropBCUpValue))
                {
                    // 座標の変換はEffctKind側に任せるので、-320してない
                    ButtleCrystal.Drop(target);
                }
            }

            // コンボ時のドロップ上昇値
            float comboDropHCUpValue = combo ? BattleUtil.GetHCUpRate(ArenaBattleMain.instance.leaderSkillStatusOfPlayer) : 0;

            // ハートの出現確率
            float hcupvalue = GetCharaHCRate(this.DropHeartRate);
            // Logs the heart chance before the combo bonus is added.
            DebugPlayMode.Log("[DevTest]MY Battle_JudgmentDropHeart rate:" + hcupvalue);
            // Only one heart roll is made per hit, unlike the crystal rolls.
            if (HeartCrystal.JudgmentDrop(hcupvalue + comboDropHCUpValue))
            {
                // 座標の変換はEffctKind側に任せるので、-320してない
                HeartCrystal.Drop(target);
            }
        }

        private IEnumerator waitFor(float time)
        {
            // Waits the given number of seconds and does nothing else.
            yield return new WaitForSeconds(time);
        }

        #endregion

        #region 離脱（待機状態へ推移）
        /// <summary>
        /// 待機状態
        /// </summary>
        /// <param name="ss"></param>
        public override void Wait(SsSprite ss = null)
        {
            // Logs that the player is going back to waiting.
            DebugPlayMode.Log("Arena Player Wait");

            // Only depth is reset, to this player's base place on the player side; x and y stay as
            // they are when Wait runs.
            Vector3 standPos = ArenaBattleMain.instance.GetBaseCharaPos(true, this.GetPlaceNo());

            // Uses the z from the player's base place, with x and y left unchanged.
            this.gameObject.transform.localPosition =
                new Vector3(this.gameObject.transform.localPosition.x,
                    this.gameObject.transform.localPosition.y,
                    standPos.z);

            // Passes the optional sprite and this object on to WaitFromFa.
            WaitFromFa(ss, this.gameObject);  // ドクロマーク

            // Dead rivals are checked before the finish receiver is told, so deaths from this turn
            // are handled before the next action.
            ArenaBattleMain.RivalDeadCheck();

            // This is what lets ArenaBattleMain move on to the next action; a path that never
            // reaches it leaves the turn open.
            ArenaBattleMain.FinishPlayerActionReceiver();
        }

        /// <summary>
        /// 死亡
        /// </summary>
        public override void Dead()
        {
            // ArenaBattleMain is told before the object is turned off.
            ArenaBattleMain.DeadPlayerReceiver(this);
            // An inactive object stops any coroutines this character still has running.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 死亡しているかのチェック
        /// </summary>
        /// <returns>死亡していたらtrue</returns>
        public bool DeadCheck()
        {
            var ret = false;

            // A missing status counts as not dead and plays no effects.
            if (this.status == null)
            {
                return ret;
            }

            // Death effects play only once: abnormalStatus goes from Normal to Deaded before Dead is
            // called, so later calls return false. A dead player with any other status is not
            // handled here.
            if (this.dead && this.status.abnormalStatus == Character.AbnormalStatus.Normal)
            {
                Vector3 pos = this.gameObject.transform.localPosition;

                pos = new Vector3(pos.x, pos.y + 32.0f, pos.z);

                EffectObjectManager.PlayEffect(pos, EffectObjectManager.EffctKind.DeadEffect);

                this.status.abnormalStatus = Character.AbnormalStatus.Deaded;

                // Logs the place number of the player found dead.
                DebugPlayMode.Log("死亡と判定した placeNo:" + this.placeNo);
                this.Dead();
                // Returns true only for the call that found the death.
                ret = true;
            }

            return ret;
        }

        #endregion

        #region アクション
        /// <summary>
        /// Rivalへの攻撃
        /// </summary>
        public void AttackRival()
        {
            // ステータス異常:麻痺状態の場合はスキップ
            if (CheckBuffDebuffActive(BuffController.BuffDeBuffMark.DebuffParalysis))
            {
                // A paralyzed player loses the turn: actionCount resets to 0, the state is FINISH,
                // and the turn ends through the same receivers Wait uses, without Wait's depth
                // reset or WaitFromFa.
                DebugPlayMode.Log("[Skill8]ステータス異常:麻痺中");
                // The action count is set to 0 instead of being raised, so the skipped turn adds
                // no action.
                this.actionCount = 0;
                // The state becomes FINISH, not ATTACK, because no attack is made this turn.
                this.action = ATTACK_STATE.FINISH;
                // Dead rivals are still checked, just as Wait does.
                ArenaBattleMain.RivalDeadCheck();
                // Ends the turn so the battle moves on to the next action.
                ArenaBattleMain.FinishPlayerActionReceiver();
                // Returns so no target is picked and no skill or attack starts.
                return;
            }

            // Raised before the choice between skill and normal attack, so it is counted for both.
            this.actionCount++;

            // スキル攻撃の場合は、ブーストゲージを空にしてスキル攻撃
            if (this.SkillActJudgment() == true)
            {
                // The gauge is emptied before the skill runs, so what the skill does to the gauge
                // is added from zero.
                this.ResetBB();
                this.SkillAttack();
            }
            else
            {
                // 近接
                this.action = ATTACK_STATE.ATTACK;

                // 攻撃対象決定
                var choiseTarget = ArenaBattleMain.instance.ChoiseRival();

                // とりあえずここで
                if (choiseTarget != null && choiseTarget.IsPreDead())
                {
                    // If the chosen rival is already expected to die, a new pick is tried. If that
                    // pick is null, the first rival is still attacked.
                    var ret = ArenaBattleMain.instance.RetryChoiseRival();

                    // A null retry keeps the first choice, even though it is expected to die.
                    if (ret != null)
                    {
                        // Replaces the target with the retried rival.
                        choiseTarget = ret;
                    }
                }

                // If no rival can be chosen, the turn still ends through Wait.
                if (choiseTarget != null)
                {
                    // NormalAttack takes over from here; the turn then ends through Wait after the
                    // attack.
                    this.NormalAttack(choiseTarget);
                }
                else
                {
                    // NullReferenceException回避
                    this.Wait();
                }
            }
        }

        #endregion

        #region リアクション


        /// <summary>
        /// count is the hit number within an attack sequence, starting at 1.
        /// </summary>
        public override void Damage(int damage, int count)
        {
            // Hits on a player whose death has already been handled are ignored, so no effects
            // play and totalDamaged does not grow.
            if (this.status.abnormalStatus == Character.AbnormalStatus.Deaded)
            {
                // Leaves before any effect, count or status refresh.
                return;
            }


            // ガードの場合はガードエフェクト
            if (this.action == ATTACK_STATE.GUARD && count == 1)
            {
                // The guard effect plays only on the first hit of a sequence, so a multi-hit
                // attack shows it once.
                Vector3 pos = this.gameObject.transform.localPosition;

                // Raises the guard effect 32 above the player.
                pos = new Vector3(pos.x, pos.y + 32.0f, pos.z);

                // ガードエフェクト
                EffectObjectManager.PlayEffect(pos, EffectObjectManager.EffctKind.GuardEffect);
                // Shows the defence label at the same spot as the guard effect.
                SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.DEFE, pos);
            }

            // 受けたダメージの総量
            this.totalDamaged += damage;

            // totalDamaged adds up the damage taken, counted before BaseDamage applies the hit.
            BaseDamage(damage, count);

            // Refreshes the status after the damage is applied, so the arena screen shows the new
            // HP.
            ArenaBattleMain.ChangePlayerStatus(this);
        }


        #region ダメージ計算

        /// <summary>
        /// カット
        /// </summary>
        /// <param name="target"></param>
        /// <param name="detail"></param>
        protected void CalPreDamage(Rival target, Skill.SkillDetial detail)
        {
            // 基礎ダメージ計算
            var baseDamage = Character.CalBaseDamage(detail, this.status, ArenaBattleMain.instance.leaderSkillStatusOfPlayer, this.buffDeBuffStatus);

            // 防御値分のダメージカット
            baseDamage -= target.status.def;

            // 属性相性計算
            EnumDinosaurAttribute playerAttribute = (EnumDinosaurAttribute)Dinosaur.GetMasterData(this.status.charaNo).dinosaurAttributeId;
            // Both attributes come from master data looked up by charaNo, for the attacker and the
            // target.
            EnumDinosaurAttribute enemyAttribute = (EnumDinosaurAttribute)Dinosaur.GetMasterData(target.status.charaNo).dinosaurAttributeId;
            // Defence is taken off before the attribute rate is applied, and the cast drops any
            // fraction. With base 120, defence 40 and rate 1.5 the result is 120; with 81 after
            // defence and rate 0.5 it is 40.
            baseDamage = (int)((float)baseDamage * Battle.Attribute.AttackRate(playerAttribute, enemyAttribute));

            // 下限
            if (baseDamage < 1)
            {
                // Any result below 1, such as when defence is higher than the base, is raised to
                // 1, so every hit adds at least 1.
                baseDamage = 1;
            }

            // 設定されている値を保存
            int oldPreDamage = target.GetPreDamage();

            // とりあえずここで
            int newPreDamage = target.GetPreDamage() + baseDamage;

            // 値の設定
            target.SetPreDamage(newPreDamage);

            // 実際の値
            DebugPlayMode.Log(string.Format("[CalPreDamage]charaNo:{0}, HP:{1}/{2}, 計算前preDamage:{3}, 計算後preDamage:{4}",
                target.status.charaNo, target.status.hp, target.status.maxHp, oldPreDamage, target.GetPreDamage()));
        }

        #endregion
        #endregion

        #region 状態取得

        /// <summary>
        /// Playerのステータスが存在する配列
        /// </summary>
        /// <returns></returns>
        public static Player[] AlivePlayerList()
        {
            // プレイヤーが生存しているか
            List<Player> players = new List<Player>();
            // Builds a new array on each call from the dead flags as they are now; later deaths do
            // not change an array already returned.
            foreach (Player p in ArenaBattleMain.instance.playeres)
            {
                if (!p.dead)
                {
                    // Only players not marked dead are added.
                    players.Add(p);
                }
            }

            // Returns an empty array when no player is alive.
            return players.ToArray();
        }

        /// <summary>
        /// Rivalのステータスが存在する配列
        /// </summary>
        ///
        public static Rival[] AliveRivalList()
        {
            // プレイヤーが生存しているか
            List<Rival> players = new List<Rival>();
            // Same snapshot as AlivePlayerList, over the rivals; the local list is named players
            // but holds rivals.
            foreach (Rival r in ArenaBattleMain.instance.rivals)
            {
                if (!r.dead)
                {
                    // Only rivals not marked dead are added.
                    players.Add(r);
                }
            }

            // Returns an empty array when no rival is alive.
            return players.ToArray();
        }

        #endregion

        #region 判定
        /// <summary>
        /// コンボ判定
        /// </summary>
        /// <returns></returns>
        public static bool JudgmentCheinArena(Player player)
        {
            // The first hit in a battle, with oldPlayer still null, and a hit by the same player
            // as last time are never combos.
            bool combo = false;

            //前回の攻撃対象とは違うか
            if (oldPlayer != null && player != oldPlayer && ArenaBattleMain.instance.GetPlayerAttackElapseTime() <= 0.035f)
            {
                // For example, if player A hits and player B hits before the timer passes 0.035,
                // B's hit is a combo.
                combo = true;
            }

            // oldPlayer and the timer are updated on every call, combo or not, so the next hit is
            // measured from this one.
            oldPlayer = player;
            // Resets the timer so the next hit's elapsed time is measured from this hit.
            ArenaBattleMain.instance.ResetPlayerAttackElapseTime();

            // The result is found before oldPlayer and the timer change, so it reflects the
            // previous hit.
            return combo;
        }
        #endregion
    }
}
