/*
 * Controls one enemy-side arena fighter through its turn. AttackPlayer starts the turn. A
 * paralysis debuff ends it at once, a ready skill runs through SkillAttack and its SkillEffect
 * coroutines, and otherwise NormalAttack picks a random living player and either walks up for
 * melee or fires at range. Both attack paths end in the Attack coroutine, which waits out each hit
 * frame, rolls combo and critical, shows effects, calls the target's Damage and rolls drops. State
 * is shared through ArenaBattleMain.instance (both sides' lists, leader-skill status, boards) and
 * through the static oldRival used for combo detection, and Wait reports the finished action to
 * ArenaBattleMain.
 */
using UnityEngine;
using Battle;
using DinosaurLib;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace ArenaBattle
{
    /// <summary>
    /// Enemy counterpart of the player fighters; the static helpers near the end read both sides'
    /// lists from ArenaBattleMain.instance.
    /// </summary>
    public class Rival : Player
    {

        public const string PREFAB_PATH = "Prefab/Arena/rival1";

        /// <summary>
        /// Rival whose hit last went through JudgmentCheinArena; being static, it is shared by
        /// every Rival and decides whether the next hit by any rival counts as a combo.
        /// </summary>
        private static Rival oldRival = null;

        /// <summary>
        /// 死亡判定用のダメージ計算に使うプロパティ.
        /// </summary>
        [SerializeField]
        protected int preDamage = 0;

        /// <summary>
        /// クリティカル発生率.
        /// </summary>
        protected float CritRate = 10;

        /// <summary>
        /// ハートのドロップ率.
        /// </summary>
        protected float DropHeartRate = 30;

        /// <summary>
        /// バトルクリスタルのドロップ率.
        /// </summary>
        protected float DropButtleCrystalRate = 80;

        /// <summary>
        /// 与えたダメージ量の集計用プロパティ.
        /// </summary>
        public int totalDamaged { get; set; }

        /// <summary>
        /// Stores the predicted damage read by IsPreDead; Initalize resets it to 0.
        /// </summary>
        public void SetPreDamage(int value)
        {
            preDamage = value;
        }

        public int GetPreDamage()
        {
            return preDamage;
        }

        /// <summary>
        /// True once predicted damage reaches maximum HP; e.g. with maxHp 120, a preDamage of 120
        /// counts as dead and 119 does not.
        /// </summary>
        public bool IsPreDead()
        {
            return (preDamage >= status.maxHp) ? true : false;
        }

        /// <summary>
        /// 戦闘開始直後にドラゴンの情報を表示するための処理.
        /// </summary>
        private void OnClick()
        {
            DebugParameArena(this.gameObject, true);
        }

        /// <summary>
        /// HPの回復処理.
        /// </summary>
        /// <param name="heal">回復値.</param>
        public override void Heal(int heal)
        {
            // Applies the HP change first, then shows the heal number where damage numbers appear
            // and refreshes the board so its gauge reflects the new HP.
            HealOnly(heal);

            //もしHPを回復した場合はダメージ表示と同じ位置に表示する
            Vector3 effectPosition = SetAttackValuePosition(gameObject.transform.localPosition, ACT_TYPE.HEAL);
            //もしHPを回復した場合はダメージ表示と同じ表示を、EffectObjectManager側に要求で表現する
            EffectObjectManager.PlayNormalAttackValueEffect(
                effectPosition,
                heal,
                ACT_TYPE.HEAL
                );

            //ドラゴンボードのHP表示を更新する
            ArenaBattleMain.ChangeRivalStatus(this);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="status">ステータス情報.</param>
        public override void Initalize(CharaStatus status, int placeNo)
        {
            // Resets per-battle state so a reused object starts alive, active and with no
            // predicted damage.
            this.status = status;
            this.placeNo = placeNo;
            dead = false;
            gameObject.SetActive(true);
            preDamage = 0;
            // A non-positive maxHp is raised to 1; left at 0, IsPreDead would report death at
            // preDamage 0, since 0 >= 0.
            if (this.status.maxHp <= 0)
            {
                this.status.maxHp = 1;
                this.status.hp = 1;
            }

            //戦闘時に騎乗するドラゴンの右向きアニメ情報を取得する
            ButtleMotionController.SetButtleAnimation(animationFile, this.status.charaNo, status.generation, ButtleMotionController.CommandList.BattleWait, null);

            //2進化のドラゴンは拡大して表示する
            float scale = 0;
            // Second-generation dragons use SCALE_2ND enlarged by 1.2, so a SCALE_2ND of 1.0
            // becomes 1.2; every other generation uses SCALE_1ST.
            if (this.status.generation == Dinosaur.Generation.GENERATION_2ND)
            {
                scale = SCALE_2ND;

                // 2次進化 α版
                // 一時的に１．２倍拡大する
                scale *= 1.2f;
            }
            else
            {
                scale = SCALE_1ST;
            }

            // The negative x mirrors the right-facing animation so the rival faces the other way,
            // while y keeps the same size.
            gameObject.transform.localScale = new Vector3(-scale, scale, 1f);

            // Creates the buff icon holder as a child 160 units up and 100 forward on z, resets
            // the buff state, then binds the new controller to this fighter's buffDeBuffStatus.
            GameObject go = Instantiate(Resources.Load("Prefab/Battle/BuffController")) as GameObject;
            go.name = "buff";
            go.transform.parent = gameObject.transform;
            go.transform.localPosition = new Vector3(0, 160, -100);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = new Vector3(1, 1, 1);
            AllResetBuff(false);
            _buffController = go.GetComponent<BuffController>();
            _buffController.Initalize(buffDeBuffStatus);
        }

        /// <summary>
        /// 通常攻撃処理.
        /// </summary>
        /// <param name="target">ターゲットのポジション.</param>
        public void NormalAttack(Player target)
        {
            // A missing target returns before action changes, so no attack starts.
            if (target == null)
            {
                return;
            }

            action = ATTACK_STATE.ATTACK;

            //第8弾スキル用の死亡判定用です
            CalPreDamage(target, null);

            //アリーナのキャラの立ち位置を、通常攻撃の射程にあった位置に移動させる
            if (!checkRangeAttack() && attackType == ATTACK_TYPE.MELEE)
            {
                // Melee attackers first take the depth of the stand position facing the target's
                // slot, then run to 100 units right of the target; FocusOnVector3 subtracts 200,
                // so a target at x 300 gives an end point of x 200.
                Vector3 standPos = ArenaBattleMain.instance.GetBaseCharaPos(false, target.GetPlaceNo());
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
                    gameObject.transform.localPosition.y, standPos.z);
                Action<Player> callback = OnMeleeAttackMoveEndA;
                StartCoroutine(MeleeAttack(target, target.transform.localPosition + Vector3.right * 100, callback));
            }
            else
            {
                // Ranged attacks start the damage coroutine and the projectile with the same frame
                // table, so hits follow the shot's timing.
                float[] damageFrame = SetDamageFrame();
                StartCoroutine(Attack(target, null, damageFrame));
                StartCoroutine(RangeAttack(target.transform.localPosition, damageFrame));
            }
        }

        /// <summary>
        /// 攻撃者が、攻撃対象者の後方まで対象者を追っていく処理.
        /// </summary>
        /// <param name="target">攻撃対象.</param>
        /// <param name="callback">Callback.</param>
        protected IEnumerator MeleeAttack(Player targetChara, Vector3 target, Action<Player> callback)
        {
            //動き出す前に騎乗しているドラゴンの進行アニメへ切り替え
            ButtleMotionController.SetButtleAnimation(animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleMove, null);

            // Blocks until the attacker arrives; only then does the callback start damage and the
            // attack animation begin, and its end calls ReturnPostion.
            yield return StartCoroutine(FocusOnVector3(target, 1000f));

            if (callback != null)
            {
                callback(targetChara);
            }
            //戦闘開始処理に戻る時、騎乗するドラゴンを攻撃モードへ
            ButtleMotionController.SetButtleAnimation(animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack, ReturnPostion);
        }

        /// <summary>
        /// 攻撃者がクラスの攻撃位置まで歩いてきた時に呼ばれる処理.
        /// </summary>
        /// <param name="target">攻撃対象者.</param>
        protected void OnMeleeAttackMoveEndA(Player target)
        {
            // Called by MeleeAttack on arrival, so damage timing counts from here and not from
            // NormalAttack.
            float[] damageFrame = SetDamageFrame();
            StartCoroutine(Attack(target, null, damageFrame));

            action = ATTACK_STATE.ATTACK;
        }

        /// <summary>
        /// 攻撃者が攻撃ターゲットの地点に向かって行く処理.
        /// </summary>
        /// <returns>The on vector3.</returns>
        /// <param name="target">攻撃位置.</param>
        /// <param name="moveSpeed">移動スピード.</param>
        protected IEnumerator FocusOnVector3(Vector3 target, float moveSpeed)
        {
            // The stop point is 200 units left of the given x, so callers add an offset to place
            // the attacker relative to a target.
            target = new Vector3(target.x - 200, target.y, target.z);
            Vector3 direction = Vector3.zero;

            // Runs at least one frame even when the fighter already stands at the target.
            do
            {
                direction = target - transform.localPosition;
                direction.Normalize();
                // Each axis moves at the speed times its share of the direction, so x and y arrive
                // about together; direction (0.6, 0.8) at speed 1000 gives 600 and 800 units per
                // second.
                float x = Mathf.MoveTowards(transform.localPosition.x, target.x, Mathf.Abs(moveSpeed * direction.x * Time.deltaTime));
                float y = Mathf.MoveTowards(transform.localPosition.y, target.y, Mathf.Abs(moveSpeed * direction.y * Time.deltaTime));
                // Depth is taken from the new y through ArenaBattleMain rather than kept from the
                // start position.
                float z = ArenaBattleMain.GetCharaZIndex(y);

                // While a skill cut-in plays, the move waits for the pause motion before taking
                // its next step.
                if (BattleSkillController.instance.busyCutIN)
                {
                    yield return StartCoroutine(PauseMotion(this));
                }

                Vector3 vec = new Vector3(x, y, z);
                this.transform.localPosition = vec;
                // The loop ends only on exact equality, which MoveTowards reaches because it lands
                // exactly on its target.
                yield return null;
            }
            while (target.x != transform.localPosition.x || target.y != transform.localPosition.y);
        }

        /// <summary>
        /// スキルをこのプレイヤーが放った時に呼ばれる処理.
        /// </summary>
        /// <param name="detail">スキルの情報.</param>
        /// <param name="target">攻撃対象</param>
        public void SkillDamage(Skill.SkillDetial detail, Player target)
        {

            // Area-wide skills start a separate damage coroutine for every living player; other
            // skills hit only the chosen target.
            if (detail.area == Skill.Range.All)
            {
                foreach (Player p in ArenaBattleMain.instance.playeres)
                {
                    if (!p.dead)
                    {
                        StartCoroutine(Attack(p, detail, detail.hitInterval, AttackKind.SkillAll));
                    }
                }
            }
            else
            {
                StartCoroutine(Attack(target, detail, detail.hitInterval, AttackKind.SkillPerson));
            }
        }
        /// <summary>
        /// 死亡判定用のダメージ計算を行う
        /// </summary>
        public void PreSkillDamage(Skill.SkillDetial detail, Player target)
        {
            // Follows SkillDamage's choice of area so the death prediction covers the same players
            // for area skills.
            if (detail.area == Skill.Range.All)
            {
                foreach (Player p in ArenaBattleMain.instance.playeres)
                {
                    if (!p.dead)
                    {
                        CalPreDamage(p, detail);
                    }
                }
            }
            else
            {
                CalPreDamage(target, null);
            }
        }

        /// <summary>
        /// 死亡判定用のダメージ計算を行う
        /// </summary>
        protected void CalPreDamage(Player target, Skill.SkillDetial detail)
        {
            // Base damage minus the target's defence, never below 1; base 40 against defence 55
            // gives 1.
            int damage = CalBaseDamage(detail, status, ArenaBattleMain.instance.leaderSkillStatusOfRival, buffDeBuffStatus);
            damage -= target.status.def;
            if (damage < 1) { damage = 1; }
        }

        /// <summary>
        /// 実際にダメージの計算及び表示に関する処理を行う。
        /// </summary>
        /// <param name="target">攻撃対象者</param>
        /// <param name="detail">スキルの詳細情報</param>
        /// <param name="frame">ブレスのタイミング</param>
        /// <param name="attackKind">通常攻撃か単体スキル攻撃か全体攻撃か</param>
        public IEnumerator Attack(Player target, Skill.SkillDetial detail, float[] frame, AttackKind attackKind = AttackKind.Normal)
        {
            // Counts this attack toward actionCount, which the paralysis branch of AttackPlayer
            // resets to 0.
            actionCount++;
            // One hit per entry in frame, each entry being a time measured from the start of the
            // attack.
            int attckCount = frame.Length;
            // Base damage is computed once per attack; each hit's combo and critical only change
            // what CalFinalDamageArena returns.
            int baseDamage = CalBaseDamage(detail, status, ArenaBattleMain.instance.leaderSkillStatusOfRival, buffDeBuffStatus);
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            DebugBattleAttackTimesShow(status.charaNo, target.status.charaNo, target.gameObject.transform.localPosition, true);

            // 数値の表示位置を格納しておく変数（数値が重なって表示されるのを防ぐため、１文字か２文字表示位置をずらす）
            Vector3 damageBase = Vector3.zero;

            for (int i = 0; i < attckCount; i++)
            {
                // Turns the absolute frame times into gaps: {0.5, 0.8, 1.2} waits 0.5, then 0.3,
                // then 0.4 seconds.
                float waitTime = 0;
                if (i >= 1)
                {
                    waitTime = frame[i] - frame[i - 1];
                }
                else
                {
                    waitTime = frame[i]; //--wavesetの時間と合わせる
                }
                yield return new WaitForSeconds(waitTime);
                Debug.Log(string.Format("ダメージの計算入る no:{0} waitTime:{1}", status.charaNo, waitTime));

                Debug.Log(sw.Elapsed.ToString());

                // Master data is indexed by charaNo minus 1, so charaNo 1 reads the first entry.
                MasterDinosaur dino = DApiReceiverData.dinosaurMasters[status.charaNo - 1];
                SoundManager.PlayBattlePlayerAttackSE((SoundManager.SE_TYPE_PLAYER_ATTACK)dino.normalAttackSE, ATTACT_VOLUME);

                // Both flags are decided anew for every hit and feed the damage formula; combo
                // also gates the leader-skill drop bonuses in DropAction.
                bool combo = false;
                bool critical = false;

                Vector3 pos = target.gameObject.transform.localPosition;
                //コンボ処理が発動する条件をクリアしいたらコンボの表現を行う
                if (JudgmentCheinArena(this))
                {
                    SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.COMMBO, SetComboValuePosition(pos));

                    combo = true;
                }

                //クリティカル発生率の計算を行う
                float critRate = GetCharaCritRate(CritRate);
                //クリティカルの条件をクリアしていたらラッキー！の表現を行う
                if (JudgmentCritical(critRate))
                {
                    SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.LUCKY, SetLuckyValuePosition(pos));

                    critical = true;
                }

                // Combines this hit's combo and critical flags with both sides' leader-skill
                // status and the target's buffs.
                int damage = CalFinalDamageArena(baseDamage, attckCount, ATTACK_STATE.ATTACK, detail, status, target.status,
                    combo, critical, ArenaBattleMain.instance.leaderSkillStatusOfRival, ArenaBattleMain.instance.leaderSkillStatusOfPlayer,
                    target.buffDeBuffStatus);

                // Hit effects play 32 units above the target's position.
                pos = new Vector3(pos.x, pos.y + 32, pos.z);

                if (attackKind == AttackKind.Normal)
                {
                    EffectObjectManager.PlayNormalAttackEffect(pos, this.gameObject.layer, status.charaNo);
                }
                else
                {
                    EffectObjectManager.PlaySkillAttackEffect(status.charaNo, pos);
                }

                //ダメージを与えた時に、与えられた相手のアニメーションを設定する
                CharacterBoard board = ArenaBattleMain.instance.getDragonBoard(target);
                // The board is optional; without one the hit still goes ahead.
                if (board)
                {
                    board.setAnimationPlayerIcon();
                }

                // 数値を表示する位置
                if (i == 0)
                {
                    // 最初のダメージ表示位置は、ドラゴンのおなかあたり（ドラゴンの現在位置+0,+0）で表示
                    // その時のダメージ表示位置格納
                    pos = SetAttackValuePosition(target.gameObject.transform.localPosition, ACT_TYPE.DAMAGE);
                    // The first number sits at the damage position and becomes the base; each
                    // later hit moves it up 20 and shifts x by an integer from -15 to 14, so the
                    // third hit's number ends 40 above the first.
                    damageBase = pos;
                }
                else
                {
                    // 上に（ｙ＋２０）ずらす
                    damageBase.y += 20;

                    // 左右のどちらかに（ｘ＋）ずらす
                    damageBase.x += UnityEngine.Random.Range(-15, 15);

                    pos = damageBase;
                }

                EffectObjectManager.PlayNormalAttackValueEffect(
                                            pos,
                                            damage,
                                            ACT_TYPE.DAMAGE
                                            );

                DebugPlayMode.Log("エフェクト no:" + status.charaNo);
                DebugPlayMode.Log(sw.Elapsed.ToString());

                // count is 1-based (i + 1), so the first hit passes 1.
                target.Damage(damage, (i + 1));

                DebugPlayMode.Log("[DevTest]Rival chara:" + status.charaNo);
                // Drops are rolled after every hit, not once per attack.
                DropAction(target, combo);
                Debug.Log(sw.Elapsed.ToString());
            }

            sw.Stop();
            Debug.Log("タイマーオワタ" + sw.Elapsed.ToString());
        }

        /// <summary>
        /// 相手に与えたダメージによりドロップするアイテムのドロップ処理を行う。
        /// </summary>
        /// <param name="target">対象者</param>
        /// <param name="combo">コンボが成立したかのbool値</param>
        protected void DropAction(Character target, bool combo)
        {
            // Leader-skill drop bonuses apply only on a combo hit; otherwise only the character's
            // own rate counts.
            float lsBCrate;
            if (combo)
            {
                //ドロップ率UPのリーダースキルが発動してるか確認し、
                //発動時のみ、リーダースキル用のルールでドロップ率UPのアビリティを取得する。
                lsBCrate = BattleUtil.GetBCUpRate(ArenaBattleMain.instance.leaderSkillStatusOfRival);
            }
            else
            {
                lsBCrate = 0;
            }
            // The character rate starts from DropButtleCrystalRate and is adjusted by
            // GetCharaBCRate.
            float charaBCrate = GetCharaBCRate(DropButtleCrystalRate);
            String dropcall = "[DevTest]Rival Battle_DropButtleCrystal" + " count:" + status.battleCrystalDropCount +
                " rate:" + charaBCrate +
                " total:" + (status.battleCrystalDropCount * charaBCrate);
            DebugPlayMode.Log(dropcall);

            //バトルクリスタルの抽選をキャラごとに設定されているバトルクリスタルの回数文行う
            for (int i = 0; i < status.battleCrystalDropCount; i++)
            {
                //バトルクリスタルをドロップさせる抽選
                if (ButtleCrystal.JudgmentDrop(charaBCrate + lsBCrate))
                {
                    // Each of the battleCrystalDropCount rolls is separate, so a count of 3 can
                    // drop up to three crystals from one hit.
                    ButtleCrystal.Drop(target);
                }
            }

            float lsHCrate;
            if (combo)
            {
                //ドロップ率UPのリーダースキルが発動してるか確認し、
                //発動時のみ、リーダースキル用のルールでドロップ率UPのアビリティを取得する。
                lsHCrate = BattleUtil.GetHCUpRate(ArenaBattleMain.instance.leaderSkillStatusOfRival);
            }
            else
            {
                lsHCrate = 0;
            }
            float charaHCRate = GetCharaHCRate(DropHeartRate);
            DebugPlayMode.Log("[DevTest]Rival Battle_HeartCrystall" + " rate:" + charaHCRate);
            // Hearts get a single roll per hit at the character rate plus any combo bonus.
            if (HeartCrystal.JudgmentDrop(charaHCRate + lsHCrate))
            {
                HeartCrystal.Drop(target);
            }
        }

        /// <summary>
        /// 一連の戦闘を終えて、戦闘可能状態になった時に呼ばれる.
        /// </summary>
        public override void Wait(SsSprite ss)
        {
            // Restores depth from this slot's stand position before returning to the idle motion.
            Vector3 standPos = ArenaBattleMain.instance.GetBaseCharaPos(true, GetPlaceNo());
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
                gameObject.transform.localPosition.y, standPos.z);
            WaitFromFa(ss, this.gameObject);
            // Checks deaths before reporting the action finished, so the battle sees this turn's
            // results first.
            ArenaBattleMain.PlayerDeadCheck(); // 死んだかもしれないのでチェック

            ArenaBattleMain.FinishRivalActionReceiver();
        }

        /// <summary>
        /// キャラクターのHPが0になった時に呼ばれる.
        /// </summary>
        public override void Dead()
        {
            // Notifies the battle first, then deactivates the object; Initalize activates it
            // again.
            ArenaBattleMain.DeadRivalReceiver(this);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 死んでるかどうか調べて、死んでたら死ぬエフェクトとアニメーションを始める。
        /// </summary>
        public bool DeadCheck()
        {
            bool isDead = false;
            if (status == null)
            {
                return isDead;
            }
            // Acts only on the first check after death: setting Deaded makes later calls return
            // false, and Damage then ignores further hits.
            if (dead && status.abnormalStatus == AbnormalStatus.Normal) // ここはabNoMalStatusをチェックする
            {
                Vector3 pos = gameObject.transform.localPosition;
                pos = new Vector3(pos.x, pos.y + 32, pos.z);

                //死亡エフェクトの作成依頼
                EffectObjectManager.PlayEffect(
                    pos, EffectObjectManager.EffctKind.DeadEffect);

                status.abnormalStatus = AbnormalStatus.Deaded;
                Debug.Log("死亡と判定した placeNo:" + placeNo);
                Dead(); // 死ぬ処理	
                isDead = true;
            }
            return isDead;
        }

        /// <summary>
        /// 相手からのダメージを受け取る
        /// </summary>
        /// <param name="damage">呼んだ側で計算されたダメージ</param>
        /// <param name="count">攻撃の何回目にあたるか</param>
        public override void Damage(int damage, int count)
        {
            //既に相手が倒れているなら、なにもしない
            if (status.abnormalStatus == AbnormalStatus.Deaded)
            {
                //ダメージ表示/エフェクトを全て無視させるために直ですぐリターンする
                return;
            }

            //ガード中で、最初のヒット時はガードのエフェクトを出す
            if (action == ATTACK_STATE.GUARD && count == 1)
            {
                // A guarding rival shows the guard effect and the DEFEND word once per attack, on
                // hit 1, and the damage still applies.
                Vector3 pos = gameObject.transform.localPosition;
                pos = new Vector3(pos.x, pos.y + 32, pos.z);
                EffectObjectManager.PlayEffect(
                    pos, EffectObjectManager.EffctKind.GuardEffect);

                SpKillEffect.ShowSpEffect(SpKillEffect.TYPE.DEFE, pos);
            }
            // totalDamaged sums the damage this rival receives, including hits taken while
            // guarding.
            totalDamaged += damage;
            BaseDamage(damage, count);

            //HPゲージの表示を更新する
            ArenaBattleMain.ChangeRivalStatus(this);
        }

        public void AttackPlayer()
        {
            // Paralysis skips the turn: actionCount goes back to 0, the state becomes FINISH, and
            // completion is reported directly rather than through Wait.
            if (CheckBuffDebuffActive(BuffController.BuffDeBuffMark.DebuffParalysis))
            {
                DebugPlayMode.Log("[Skill8]ステータス異常:麻痺中");
                actionCount = 0;
                action = ATTACK_STATE.FINISH;
                ArenaBattleMain.PlayerDeadCheck(); // 死んだかもしれないのでチェック
                ArenaBattleMain.FinishRivalActionReceiver();
                return;
            }
            actionCount++;

            //スキル発動可能かどうか判定
            if (SkillActJudgment())
            {
                // The skill gauge is reset before the skill runs.
                ResetBB();
                SkillAttack();
            } else
            {
                action = ATTACK_STATE.ATTACK;
                Player[] target = AlivePlayerList();
                if (target.Length > 0)
                {
                    // Integer Random.Range excludes its upper bound, so any index from 0 to
                    // Length-1 can be picked.
                    int targetIndex = UnityEngine.Random.Range(0, target.Length);
                    Player targetPlayer = target[targetIndex];
                    NormalAttack(targetPlayer);
                } else
                {
                    // With no living player, the turn ends through Wait without an animation.
                    Wait(null);
                }
            }
        }

        private IEnumerator waitFor(float time)
        {
            yield return new WaitForSeconds(time);
        }

        public void SkillAttack()
        {
            action = ATTACK_STATE.ATTACK;
            // The skill comes from this dragon's master data; its hit timing and title are set
            // here before PlayerSkill uses the detail.
            MasterDinosaur masterDinosaur = Dinosaur.GetMasterData(status.charaNo);
            Skill.SkillDetial detail = Battle.Skill.instance.SetDragonSkill(masterDinosaur.battleSkill, false, false);
            detail.hitInterval = SetSkillDamageFrame();
            detail.title = this.name;

            Battle.Skill.instance.PlayerSkill(detail);

            pauseAllow = true;
            // Crystal-rate and critical-rate skills also buff every rival before the effect
            // coroutine starts.
            if (detail.kind == BattleSkillKind.SKILL_KIND_4_BC_UP)
            {
                ArenaBattleMain.instance.SetBuffRivals(detail, BuffController.BuffDeBuffMark.BuffUPBcRateUp);
            }
            else if (detail.kind == BattleSkillKind.SKILL_KIND_5_CRITICAL_UP)
            {
                ArenaBattleMain.instance.SetBuffRivals(detail, BuffController.BuffDeBuffMark.BuffCriticalRateUp);
            }
            // Team heal and attribute-add skills take the overload that acts on the rivals; every
            // other kind attacks a player.
            if (detail.kind == BattleSkillKind.SKILL_KIND_3_HEAL_ALL ||
                detail.kind == BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD)
            {
                StartCoroutine(SkillEffect(detail, detail.kind));
            }
            else
            {
                StartCoroutine(SkillEffect(detail));
            }
            pauseAllow = false;
        }

        private IEnumerator SkillEffect(Skill.SkillDetial detail)
        {
            //プレイヤー側が順番にターンが来た時に、対象者を決定

            Player target = ArenaBattleMain.instance.ChoisePlayer(null);
            // With no player to target, the turn ends at once with no cut-in or damage.
            if (target == null)
            {
                //target が null 表示しない
                Wait(null);
                yield break;
            }
            // Death prediction runs before any waiting, so it uses the state at the moment the
            // skill starts.
            PreSkillDamage(detail, target);

            // Waits 1.4 seconds for each other rival found while a cut-in is busy; two such rivals
            // give 2.8 seconds.
            foreach (Rival rival in ArenaBattleMain.instance.rivals)
            {
                if (BattleSkillController.instance.busyCutIN
                    && rival != this)
                {
                    yield return new WaitForSeconds(1.4f);
                }
            }
            yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffectEnemy(status));

            // The item drop for the skill is requested right after the cut-in and before the
            // attacker moves.
            ArenaBattleMain.instance.OnDropItem(this);

            //先に戦闘開始直後に騎乗しているドラゴンの進行アニメへ切り替え
            ButtleMotionController.SetButtleAnimation(animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleMove, null);

            Vector3 vec;
            // Area skills head for a fixed point: (230, 89) is passed, and FocusOnVector3's -200
            // gives x 30, while AttackEffect plays at (130, 89). Single-target skills stop 100
            // units left of the target.
            if (detail.area == Skill.Range.All)
            {
                vec = new Vector3(130, 89, ArenaBattleMain.GetCharaZIndex(89));
                yield return StartCoroutine(FocusOnVector3(new Vector3(vec.x + 100, vec.y, vec.z), 1000));
            }
            else
            {
                vec = target.gameObject.transform.localPosition;
                yield return StartCoroutine(FocusOnVector3(new Vector3(vec.x + 100, vec.y, vec.z), 1000));
            }

            //戦闘開始処理に戻る時、騎乗するドラゴンを攻撃モードへ
            ButtleMotionController.SetButtleAnimation(animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack, ReturnPostion);
            yield return StartCoroutine(AttackEffect(vec));

            //ステータス異常スキルを使ったとき
            if (detail.kind == BattleSkillKind.SKILL_KIND_8_STATUS)
            {
                DebugPlayMode.Log("[Skill8]ステータス異常:" + detail.status + ", 確率:" + detail.appearanceRate);
                // The status debuff lands only if the appearanceRate roll succeeds; damage follows
                // either way.
                if (Util.JudgmentProbability(detail.appearanceRate))
                {
                    target.SetBuff(detail, (BuffController.BuffDeBuffMark)detail.status);
                    DebugPlayMode.Log("[Skill8]ステータス異常付与");
                }
            }

            SkillDamage(detail, target);

            // BB-count skills raise every living rival's gauge 1.5 seconds after damage starts,
            // using appearanceRate as the amount.
            if (detail.kind == BattleSkillKind.SKILL_KIND_6_BB_UP_COUNT)
            {
                yield return new WaitForSeconds(1.5f);
                RiseBB(detail.appearanceRate);
            }
        }


        /// <summary>
        /// 敵側全員に効果を与えるスキル（体力回復・攻撃力アップ）の演出.
        /// </summary>
        /// <param name="detail">スキル詳細情報</param>
        /// <param name="kind">スキルの種類</param>
        private IEnumerator SkillEffect(Skill.SkillDetial detail, BattleSkillKind kind)
        {
            // Same cut-in wait as the attack version, but the fighter stays in place and only the
            // team effect plays.
            foreach (Rival rival in ArenaBattleMain.instance.rivals)
            {
                if (BattleSkillController.instance.busyCutIN
                    && rival != this)
                {
                    yield return new WaitForSeconds(1.4f);
                }
            }

            yield return StartCoroutine(BattleSkillController.instance.SkillCutInEffectEnemy(status));

            //スキルカットインが終わった後自キャラの進行アニメを再生
            ButtleMotionController.SetButtleAnimation(animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleMove, null);

            if (kind == BattleSkillKind.SKILL_KIND_3_HEAL_ALL)
            {
                SkillHeal(detail);
            }
            else if (kind == BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD)
            {
                SkillAttackUP(detail);
            }
            ButtleMotionController.SetButtleAnimation(animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack, ReturnPostion);

        }

        /// <summary>
        /// ブレス用の体力回復スキル(敵側全員が体力回復).
        /// </summary>
        /// <param name="detail">スキル詳細情報</param>
        public void SkillHeal(Skill.SkillDetial detail)
        {
            // Heals every living rival, this one included, by the skill rate applied to that
            // rival's own base heal.
            foreach (Rival rival in ArenaBattleMain.instance.rivals)
            {
                if (rival.dead)
                {
                    //もし倒れているなら、ここでの処理を飛ばす
                    continue;
                }

                Vector3 effectPosition = rival.transform.localPosition;
                effectPosition = new Vector3(effectPosition.x, effectPosition.y + 32, effectPosition.z);
                EffectObjectManager.PlayEffect(
                    effectPosition, EffectObjectManager.EffctKind.RecoveryEffect);

                // The heal sound plays once per living rival and once more after the loop.
                SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);

                rival.Heal(CalFinalHeal(rival.CalBaseHeal(), detail.rate));
            }

            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);
        }

        /// <summary>
        /// ブレス用の攻撃力アップのスキル(敵側全員が攻撃力アップ).
        /// </summary>
        /// <param name="detail">スキル詳細情報</param>
        public void SkillAttackUP(Skill.SkillDetial detail)
        {
            // Gives every living rival, this one included, the attack-up buff from the same
            // detail.
            foreach (Rival rival in ArenaBattleMain.instance.rivals)
            {
                if (rival.dead)
                {
                    //もし倒れているなら、ここでの処理を飛ばす
                    continue;
                }

                Vector3 effectPosition = rival.transform.localPosition;
                effectPosition = new Vector3(effectPosition.x, effectPosition.y + 32, effectPosition.z);
                EffectObjectManager.PlayEffect(
                    effectPosition, EffectObjectManager.EffctKind.AttackUPEffect);

                SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);

                rival.SetBuff(detail, BuffController.BuffDeBuffMark.BuffUPAttack);
            }

            SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_HEAL);
        }

        /// <summary>
        /// ブレス用のBBA上昇スキル（敵側全員のBBA上昇）
        /// </summary>
        /// <param name="value">スキル効果値</param>
        protected void RiseBB(int value)
        {
            foreach (Rival rival in ArenaBattleMain.instance.rivals)
            {
                if (rival.dead)
                {
                    //既に倒れている場合は以下の処理を行わない
                    continue;
                }

                // Only gauges below requestBb rise, by the absolute value, and the sum is not
                // capped: bb 8 with requestBb 10 and value 5 becomes 13.
                if (rival.status.bb < rival.status.requestBb)
                {
                    DebugPlayMode.Log("[Skill6]" + rival.status.name + "のBBゲージ上昇前:" + rival.status.bb);
                    // The board is found by this rival's index in rivals, so boardesOfRival must
                    // follow the same order.
                    rival.status.bb = rival.status.bb + Mathf.Abs(value);
                    {
                        //DragonBoardのBBA表示を更新
                        ArenaBattleMain.instance.boardesOfRival[ArenaBattleMain.instance.rivals.IndexOf(rival)].SetSkillBar(rival.status.requestBb, rival.status.bb);
                        DebugPlayMode.Log("[Skill6]" + rival.status.name + "のBBゲージ上昇後:" + rival.status.bb);
                    }
                }
                else
                {
                    DebugPlayMode.Log("[Skill6]" + rival.status.name + "のBBゲージは満タンのため上昇なし");
                }
            }
        }

        /// <summary>
        /// 死亡判定用のダメージ計算を行う
        /// </summary>
        protected void CalPreDamage(Character target, Skill.SkillDetial detail)
        {
            // Same computation for any Character; calls that pass a Player bind to the Player
            // overload instead.
            int damage = CalBaseDamage(detail, status, ArenaBattleMain.instance.leaderSkillStatusOfRival, buffDeBuffStatus);
            damage -= target.status.def;
            if (damage < 1) { damage = 1; }
        }

        /// <summary>
		/// ポーズした時、移動中に特定の条件を満たしていたら、ポーズ中のモーションを入れ、ポーズ解除後、モーションを元に戻す
		/// </summary>
		/// <returns>The motion.</returns>
		/// <param name="thisRival">This rival.</param>
        protected IEnumerator PauseMotion(Rival thisRival)
        {
            // Runs the base pause motion, then waits one more frame before movement resumes.
            yield return StartCoroutine(BasePauseMotion(thisRival));
            yield return null;
        }

        private IEnumerator BasePauseMotion(Character thisPlayer)
        {
            // Calls base.PauseMotion outside an iterator body and returns its enumerator for
            // PauseMotion to run.
            return base.PauseMotion(thisPlayer);
        }

        public static Player[] AlivePlayerList()
        {
            // Builds a fresh array of players not marked dead; it is empty when all are down,
            // which AttackPlayer checks.
            List<Player> list = new List<Player>();
            foreach (Player dragon in ArenaBattleMain.instance.playeres)
            {
                if (!dragon.dead)
                {
                    list.Add(dragon);
                }
            }
            return list.ToArray();
        }

        public static Rival[] AliveRivalList()
        {
            // Same filter, applied to the rivals.
            List<Rival> list = new List<Rival>();
            foreach (Rival rival in ArenaBattleMain.instance.rivals)
            {
                if (!rival.dead)
                {
                    list.Add(rival);
                }
            }
            return list.ToArray();
        }


        public static bool JudgmentCheinArena(Rival rival)
        {
            bool combo = false;
            // A combo needs an earlier hit from a different rival, with at most 0.035 seconds
            // elapsed on the shared timer; a rival following its own hit never gets a combo.
            if (oldRival != null && rival != oldRival && ArenaBattleMain.instance.GetPlayerAttackElapseTime() <= 0.035f)
            {
                combo = true;
            }
            // The hitter is recorded and the timer reset on every call, combo or not.
            oldRival = rival;
            ArenaBattleMain.instance.ResetPlayerAttackElapseTime();
            return combo;
        }
    }
}
