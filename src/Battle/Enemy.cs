/*
 * Drives a battle enemy: it picks a living player at random and attacks it one or more times per
 * turn, in melee or at range, or casts its master-data skill, then reports damage, death and turn
 * end to Manager. A turn is a loop between AttackPlayer and Wait. Each attack or skill raises
 * actionCount, and when an action ends, Wait either starts the next one or, once attackNumber is
 * reached, resets the counter and calls FinishEnemyActionReceiver. The Attack coroutine paces hits
 * by a list of hit times and works out each hit's damage and popup position. On death the enemy
 * drops eggs and treasures, which are counted in the stage progress info.
 */
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using UnityEngine;
using Battle;

namespace Battle
{
	public class Enemy : Character
	{
		public static readonly Vector3 SKILL_POSITION = new Vector3( 100, 190, 0 );  //スキル画像を表示する位置
		public const string PREFAB_PATH = "Prefab/Battle/enemy";		//バトルエネミーのプレハブのパス

		[SerializeField]
		private GameObject battleArrow;
		private bool isSkillCutInEffect;
		/// <summary>
		/// Default positions for the six enemy slots. Start indexes this with placeNo-1, so placeNo
		/// runs from 1 to 6.
		/// </summary>
		private Vector3[] EnemyCharaPos = new Vector3[] { new Vector3( -130, 185, 0 ), new Vector3( -213, 121, 0 ), new Vector3( -192, 238, 0 ), 
														  new Vector3( -108, 102, 0 ), new Vector3( -75, 260, 0 ), new Vector3( -271, 176, 0 ) };
		/// <summary>
		/// Gap kept from a player when moving in to attack: melee and skill moves stop at the
		/// target's x minus 140.
		/// </summary>
		protected const int PlayerDistance = 140;
		/// <summary>
		/// Actions taken this turn. AttackPlayer and SkillAttack raise it and Wait compares it to
		/// attackNumber. It goes back to 0 when the turn ends or when paralysis skips the turn.
		/// </summary>
		private int actionCount = 0;

		public int attackNumber;            //ボスが1ターンに行動する回数
		public SkillCondition skillCondition;
		/// <summary>
		/// Lock-on state flipped by SelectTarget; it starts as NORMAL.
		/// </summary>
		public SELECT select = SELECT.NORMAL;

		[SerializeField]
		protected int preDamage = 0;

		//ボスが1ターンに、連続攻撃する回数を指定する構造体
		public class SkillCondition
		{
			public int hp;              //発動するHPの値
			public int tern;            //発動するターン
			public int count;           //発動する回数
		}

		public enum SELECT
		{
			NORMAL,
			LOCKON
		}

		public void SetPreDamage( int value )
		{
			preDamage = value;
		}

		public int GetPreDamage()
		{
			return preDamage;
		}

		//戦士詳細でダメージ計算して死んでいるかどうか判定
		public bool IsPreDead()
		{
			// The check uses maxHp, not current hp: with maxHp 500 and hp 200, a preDamage of 300
			// still returns false.
			if( preDamage >= status.maxHp ) { return true; }
			return false;
		}

		//バトル画面の矢印セット
		public void SetBattleArrow( GameObject obj )
		{
			battleArrow = obj;
		}

		//バトル画面の矢印を破壊
		public void DestroyBattleArrow()
		{
			// The null check and reset let this run more than once; only the first call destroys
			// the arrow.
			if( battleArrow != null )
			{
				Destroy( battleArrow );
				battleArrow = null;
			}
		}


		//情報窓を表示するときのターゲットを選択
		public void SelectTarget()
		{
			// Toggles between NORMAL and LOCKON. The flag passed to Manager is false when locking
			// on and true when releasing.
			if( select == SELECT.NORMAL )
			{
				select = SELECT.LOCKON;
				Manager.SetLockOnEnemyAttribute( this, false );
			}
			else
			{
				select = SELECT.NORMAL;
				Manager.SetLockOnEnemyAttribute( this, true );
			}
		}

		public void UnselectTarget()
		{
			// Always goes back to NORMAL and passes true, the same as the release branch of
			// SelectTarget.
			select = SELECT.NORMAL;
			Manager.SetLockOnEnemyAttribute( this, true );
		}

		/// <summary>
		/// Click handler: it runs the tutorial hook first, then makes this enemy the manager's
		/// target and opens its info window through DebugParame.
		/// </summary>
		private void OnClick()
		{
			// チュートリアルアクション
			TutorialAction();

			Manager.instance.SetTargetEnemy( this );

			//情報窓表示
			DebugParame( this.gameObject, true );
		}


		/// <summary>
		/// placeNo is one-based, so slot 1 takes EnemyCharaPos[0].
		/// </summary>
		protected void Start()
		{
			//ポジションデフォルト値
			defaultPosition = EnemyCharaPos[placeNo-1]; 
		} 

		//ターン終了で待機状態に移行
		public override void Wait( SsSprite ss )
		{
			// Only z is taken from the base slot position; x and y stay where the enemy currently
			// is.
			Vector3 pos = Manager.instance.GetBaseCharaPos( false, GetPlaceNo() );
			this.gameObject.transform.localPosition = new Vector3( this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, pos.z );

			// AttackPlayer and SkillAttack each raise actionCount. With attackNumber 3, once three
			// actions have run, the next Wait ends the turn instead of starting another action.
			if( actionCount < attackNumber )
			{
				AttackPlayer();
			}
			else
			{
				// The counter is reset before the manager is told, so the next turn starts from
				// zero.
				actionCount = 0;
				base.Wait( ss );
				Manager.FinishEnemyActionReceiver();
			}
		}

		//死んだ時の動作
		public override void Dead()
		{
			DebugPlayMode.Log( "敵をたおしたよ" );
			//たまごドロップ
			DropEgg();
			//宝箱ドロップ
			DropTreasure();
			// Drops are rolled before base.Dead, and the manager is told last, after the base
			// death handling has run.
			base.Dead();
			Manager.DeadEnemyReceiver( this );
		}

		//卵ドロップ処理
		public void DropEgg()
		{
			int value = Egg.DropEgg( this );
			// Only a positive drop result counts toward the stage's egg tally.
			if( value > 0 )
			{
				Manager.instance.GetBattleStageProgressInfo().eggCount++;
			}
		}

		//宝箱
		public void DropTreasure()
		{
			int value = Treasure.DropTreasure( this );
			if( value > 0 )
			{
				Manager.instance.GetBattleStageProgressInfo().treasureCount++;
			}
		}

		//ダメージ
		public override void Damage( int damage, int count )
		{
			// Hits on a missing status or on an enemy already marked Deaded are ignored, so
			// OnEnemyDamage is not called for them.
			if( status == null )
			{
				return;
			}

			if( status.abnormalStatus == AbnormalStatus.Deaded )
			{
				return;
			}

			base.Damage( damage, count );
			Manager.instance.OnEnemyDamage( this );
		}

		//なにもしない敵
		public void NoneEnemy()
		{
			// Marks the enemy dead and runs only base.Dead. This skips the egg and treasure drops
			// and the DeadEnemyReceiver call that Dead makes.
			dead = true;
			base.Dead();
		}

		//敵キャラクター攻撃
		public void NormalAttack( Character target )
		{
			// Near-range enemies walk to the target and hit on arrival; any other range hits from
			// where the enemy stands.
			if( checkRangeAttack() == false )
			{
				Vector3 pos = Manager.instance.GetBaseCharaPos( true, target.GetPlaceNo() );  //ターゲットのポジションをキャラクタの攻撃基準値にして利用
				// Only z comes from the target's base position. MeleeAttack then moves the enemy
				// to 140 units left of the target, and OnMeleeAttackMoveEnd starts the hits.
				this.gameObject.transform.localPosition = new Vector3( this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, pos.z );
				System.Action<Character> attack = new System.Action<Character>( OnMeleeAttackMoveEnd );
				StartCoroutine( MeleeAttack( target, target.transform.localPosition + Vector3.left * PlayerDistance, attack ) );
			}
			else
			{
				// The same hit times drive both the damage coroutine and the ranged projectile
				// coroutine, which run side by side.
				float[] frames = SetDamageFrame();
				StartCoroutine( Attack( target, null, frames, AttackKind.Normal ) );
				StartCoroutine( RangeAttack( target.transform.localPosition, frames ) );
			}
		}

		/// <summary>
		/// Raises each living enemy's bb by the absolute value and refreshes the board at the
		/// enemy's index in Manager.instance.enemies. The check against 10 happens before adding,
		/// so bb 9 plus 5 gives 14.
		/// </summary>
		protected void riseBB( int value )
		{
			foreach( Enemy enemy in Manager.instance.enemies )
			{
				if( enemy.dead == true ) { continue; }
				if( enemy.status.bb < 10 )
				{
					enemy.status.bb += Mathf.Abs( value );
					Manager.instance.boardes[Manager.instance.enemies.IndexOf( enemy )].SetSkillBar( enemy.status.requestBb, enemy.status.bb );
					DebugPlayMode.Log( "rise bb for id " + enemy.status.charaNo );
				}
				else
				{
					DebugPlayMode.Log( "bb of enemy " + enemy.status.charaNo + " is full. no need increase!" );
				}
			}
		}

		private void OnMeleeAttackMoveEnd( Character target )
		{
			float[] frames = SetDamageFrame();
			StartCoroutine( Attack( target, null, frames, AttackKind.Normal ) );
			action = ATTACK_STATE.ATTACK;
		}

		//攻撃時の動作
		public override IEnumerator Attack( Character target, Skill.SkillDetial detail, float[] frame, AttackKind attackKind = AttackKind.Normal )
		{
			// プレイヤーのアイテム効果[ダメージ無効]を発動
			bool noDamage = false;
			// Damage immunity is read once per Attack call, so the result covers every hit in this
			// call. The decrement below also runs once per call, whether or not immunity was
			// active, and the log shows remainCount minus 1 as the uses left after it.
			if( GetNoDamage( target.buffDeBuffStatus ) )
			{
				noDamage = true;
				DebugPlayMode.Log( "[Item6]Attack 味方ドラゴン名=" + target.status.name + ", 敵ドラゴンID=" + status.charaNo + "からのダメージ, 無効化発動 残り" + (target.buffDeBuffStatus[(int)BuffController.BuffDeBuffMark.ItemBuffNoDamage].remainCount - 1) + "回" );
			}
			else
			{
				DebugPlayMode.Log( "[Item6]Attack 味方ドラゴン名=" + target.status.name + ", 敵ドラゴンID=" + status.charaNo + "からのダメージ, 無効化なし" );
			}

			// 無効化カウントを1減らす
			target.DecrementBuff( BuffController.BuffDeBuffMark.ItemBuffNoDamage );


			// The hit count equals the number of hit times and is passed to CalFinalDamage for
			// each hit.
			int attckCount = frame.Length;
			// Base damage is computed once from this enemy's status and buffs and reused for every
			// hit.
			int baseDamage = CalBaseDamage( detail, status, null, buffDeBuffStatus );
			Vector3 damageBase = Vector3.zero;

			DebugBattleAttackTimesShow( status.charaNo, target.status.charaNo, target.gameObject.transform.localPosition );


			for( int i = 0; i < frame.Length; i++ )
			{
				float waitTime = 0;
				if( i >= 1 )
				{
					// frame holds cumulative times, so each wait is the gap since the previous
					// hit: {0.2, 0.5, 0.9} waits 0.2, then 0.3, then 0.4 seconds.
					waitTime = frame[i] - frame[i - 1];
				}
				else
				{
					waitTime = frame[i];
				}

				yield return new WaitForSeconds( waitTime );

				// Master data is indexed by charaNo - 1, so charaNo is one-based.
				MasterDinosaur dino = DApiReceiverData.dinosaurMasters[status.charaNo-1];

				//通常攻撃SEを鳴らす
				SoundManager.PlayBattlePlayerAttackSE( (SoundManager.SE_TYPE_PLAYER_ATTACK)dino.normalAttackSE );

				//通常攻撃
				{
					Vector3 pos = target.gameObject.transform.localPosition;
					pos = new Vector3( pos.x, pos.y + NORMAL_ATTACK_Y, pos.z );
					bool critical = false;
					float critRate = GetCharaCritRate();		// クリティカル率を計算（最大値に丸め込み）（スキルは未対応）
					// A critical roll shows the lucky effect above the target and is passed into
					// the damage formula.
					if( JudgmentCritical ( critRate ) )
					{
						SpKillEffect.ShowSpEffect( SpKillEffect.TYPE.LUCKY, SetLuckyValuePosition( pos ) );  //キル表示を表示させる
						critical = true;
					}
					// The immunity flag goes to CalFinalDamage together with the leader skill
					// status and the target's buffs.
					int damage = CalFinalDamage( baseDamage, attckCount, target.action, detail, status, target.status, false, critical, null,
						Manager.instance.leaderSkillStatus, target.buffDeBuffStatus, noDamage );
					if( attackKind == AttackKind.Normal ) { EffectObjectManager.PlayNormalAttackEffect( pos, gameObject.layer, status.charaNo ); }
					else { EffectObjectManager.PlaySkillAttackEffect( status.charaNo, pos ); }

					// The first popup sits at the target's damage position. Later popups stack
					// upward by ATTACK_VALUE_Y_UP, with an x jitter from -15 to 14, so three hits
					// make a rising column.
					if( i == 0 )
					{
						pos = SetAttackValuePosition( target.gameObject.transform.localPosition, ACT_TYPE.DAMAGE );
						damageBase = pos;
					}
					else
					{
						damageBase.y += ATTACK_VALUE_Y_UP;
						damageBase.x += UnityEngine.Random.Range( -15, 15 );
						pos = damageBase;
					}

					EffectObjectManager.PlayNormalAttackValueEffect( pos, damage, ACT_TYPE.DAMAGE );
					// i + 1 gives the target the 1-based hit number.
					target.Damage( damage, i + 1 );
					DebugPlayMode.Log( "[Item6]Attack 味方ドラゴン名=" + target.status.name + ", 敵ドラゴンID=" + status.charaNo + "からのダメージ:" + damage );

					// アニメーションしながら被ダメージ表現
					CharacterBoard board = Manager.instance.getDragonBoard( target );
					if( board )
					{
						board.setAnimationPlayerIcon();
					}
				}
			}
		}

		//味方複数体に攻撃の有無を確認
		public bool checkRangeAttack()
		{
			// Only Near counts as melee; every other distance value takes the ranged path in
			// NormalAttack.
			int range = DApiReceiverData.dinosaurMasters[status.charaNo - 1].distance;
			if( range == (int)DinosaurLib.BattleRange.Near )
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		//バトル用、アニメ一時停止の処理
		public void pauseAnimation()
		{
			SsSprite ss = GetComponent<SsSprite>();
			if( ss )
			{
				ss.Pause();
			}
		}
		//バトル用、アニメ再開の処理
		public void playAnimation()
		{
			SsSprite ss = GetComponent<SsSprite>();
			if( ss )
			{
				ss.Play();
			}
		}

		//プレイヤーを敵に設定した回数分攻撃させる
		public void AttackPlayer()
		{
			//ステータス異常:麻痺
			if( CheckBuffDebuffActive( BuffController.BuffDeBuffMark.DebuffParalysis ) )
			{
				// Paralysis ends the whole turn at once: the counter resets and the manager is
				// told, without running base.Wait.
				DebugPlayMode.Log( "[Skill8]ステータス異常:麻痺中" );
				actionCount = 0;
				this.action = ATTACK_STATE.FINISH;
				Manager.FinishEnemyActionReceiver();
				return;
			}

			//スキル発動判定
			if( SkillActJudgment() )
			{
				SkillAttack();
			}
			else
			{
				action = ATTACK_STATE.ATTACK;
				actionCount++;

				// The target is picked at random among living players. With none alive, Wait is
				// called directly; actionCount was already raised, so the loop still reaches
				// attackNumber and ends the turn.
				Player[] players = Player.AlivePlayerList();
				if( players.Length != 0 )
				{
					Player target = players[UnityEngine.Random.Range( 0, players.Length )];
					//移行キャラクターを引数として、攻撃
					NormalAttack( target );
				}
				else
				{
					Wait( null );
				}
			}
		}

		//スキル発動用判定
		private bool SkillActJudgment()
		{
			//魔法使えるかどうかの判定
			var master = Dinosaur.GetMasterData( status.charaNo );
			// Enemies without a battle skill never cast. Otherwise the cast depends on a roll
			// against skillActivationProbability.
			if( master.battleSkill == null )
			{
				return false;
			}

			return DinosaurLib.Util.JudgmentProbability( status.enemyCharaStatus.skillActivationProbability );
		}

		//生きているエネミーを返却
		public static Enemy[] AliveEnemyList()
		{
			// Builds a new array on every call, in the same order as Manager.instance.enemies.
			List<Enemy> retList = new List<Enemy>();
			foreach( Enemy enemy in Manager.instance.enemies )
			{
				if( enemy.dead == false )
					retList.Add( enemy );
			}
			return retList.ToArray();
		}

		//スキルの攻撃
		private void SkillAttack()
		{
			// A skill counts as one action, like a normal attack, so skills and attacks share the
			// attackNumber budget.
			action = ATTACK_STATE.ATTACK;
			actionCount++;

			var master = Dinosaur.GetMasterData( status.charaNo );
			// A normal battle (true), cast by an enemy (false).
			Skill.SkillDetial detail = Skill.instance.SetDragonSkill( master.battleSkill, true, false );
			// The display title is this GameObject's name, and the hit times come from
			// SetSkillDamageFrame; SkillDamage later feeds those times to Attack.
			detail.title = this.name;
			detail.hitInterval = SetSkillDamageFrame();
			Skill.instance.PlayerSkill( detail );
			action = ATTACK_STATE.ATTACK;

			// Kinds 4 and 5 also buff every enemy through the manager, on top of the effect
			// coroutine started below.
			if( detail.kind == DinosaurLib.BattleSkillKind.SKILL_KIND_4_BC_UP )
			{
				Manager.instance.SetBuffEnemies( detail, BuffController.BuffDeBuffMark.BuffUPBcRateUp );
			}
			if( detail.kind == DinosaurLib.BattleSkillKind.SKILL_KIND_5_CRITICAL_UP )
			{
				Manager.instance.SetBuffEnemies( detail, BuffController.BuffDeBuffMark.BuffCriticalRateUp );
			}

			// Heal-all and attribute-add use the overload that neither moves nor deals damage;
			// every other kind goes to the version that moves and deals damage.
			if( detail.kind == DinosaurLib.BattleSkillKind.SKILL_KIND_3_HEAL_ALL || detail.kind == DinosaurLib.BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD )
			{
				StartCoroutine( SkillEffect( detail, detail.kind ) );
			}
			else
			{
				StartCoroutine( SkillEffect( detail ) );
			}
		}

		//スキルが発動した時のエフェクト
		private IEnumerator SkillEffect( Skill.SkillDetial detail )
		{
			// With no living player, the coroutine ends without moving, animating or dealing
			// damage.
			Player[] playeres = Player.AlivePlayerList();  //アクティブ判定でプレイヤーをフィルタリング
			if( playeres.Length > 0 )  //フィルタリングした結果の配列にオブジェクトが何もなかったら
			{
				Player target = playeres[UnityEngine.Random.Range( 0, playeres.Length )]; //フィルタリング後のリストから、毎回ランダムでターゲットを選定
				BattleSkillController.instance.SetEnemySkillInfo( status.charaNo );//バトルスキルの名前読み込みと、表示

				//走アニメへ遷移
				ButtleMotionController.SetButtleAnimation( animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleMove, null );
				{
					var vec = target.gameObject.transform.localPosition;

					// An All-area skill moves toward PlayerCharaPosValue[1] instead of the chosen
					// target. Either way the stop point is 140 units left of that position, and
					// the effect plays there.
					if( detail.area == Skill.Range.All )
					{
						//全体攻撃モーション用移動
						vec = Manager.instance.PlayerCharaPosValue[1];
						yield return StartCoroutine( FocusOnVector3( new Vector3( vec.x - PlayerDistance, vec.y, vec.z ), speed ) );
					}
					else
					{
						//単体攻撃の時の移動場所
						yield return StartCoroutine( FocusOnVector3( new Vector3( vec.x - PlayerDistance, vec.y, vec.z ), speed ) );
					}
					// ReturnPostion is the attack animation's callback, so when the animation
					// finishes the enemy returns and the skill name is hidden.
					ButtleMotionController.SetButtleAnimation( animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack, new SsSprite.AnimationCallback( ReturnPostion ) );

					//スキルショットエフェクトを表示したら、ダメージ計算し、ダメージ用のエフェクト表示させる
					yield return StartCoroutine( AttackEffect( vec ) );
				}
				//スキル（ステータス）異常の付与
				if( detail.kind == DinosaurLib.BattleSkillKind.SKILL_KIND_8_STATUS )
				{
					DebugPlayMode.Log( "[Skill8]ステータス異常:" + detail.status + ", 確率:" + detail.appearanceRate );
					// Status skills apply the debuff to the chosen target only, after a roll
					// against appearanceRate. The detail's status value is cast straight to a buff
					// mark.
					if( DinosaurLib.Util.JudgmentProbability( detail.appearanceRate ) )
					{
						target.SetBuff( detail, (BuffController.BuffDeBuffMark)detail.status );
						DebugPlayMode.Log( "[Skill8]ステータス異常付与" );
					}
				}

				//スキルによるダメージ計算
				SkillDamage( detail, target );  
			}
		}

		/// <summary>
		/// Variant for kinds 3 and 7: the enemy plays the move and attack animations without
		/// moving, applies the effect to its own side and deals no damage.
		/// </summary>
		private IEnumerator SkillEffect( Skill.SkillDetial detail, DinosaurLib.BattleSkillKind kind )
		{
			Player[] playeres = Player.AlivePlayerList();  //アクティブ判定でプレイヤーをフィルタリング
			if( playeres.Length > 0 )  //フィルタリングした結果の配列にオブジェクトが何もなかったら
			{
				Player target = playeres[UnityEngine.Random.Range( 0, playeres.Length )]; //フィルタリング後のリストから、毎回ランダムでターゲットを選定
				BattleSkillController.instance.SetEnemySkillInfo( status.charaNo );//バトルスキルの名前読み込みと、表示

				//走アニメへ遷移
				ButtleMotionController.SetButtleAnimation( animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleMove, null );

				//特殊スキルの効果
				if( kind == DinosaurLib.BattleSkillKind.SKILL_KIND_3_HEAL_ALL )
				{
					SkillHeal( detail );
				}
				else if( kind == DinosaurLib.BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD )
				{
					SkillAttackUP( detail );
				}

				ButtleMotionController.SetButtleAnimation( animationFile, status.charaNo, status.generation, ButtleMotionController.CommandList.BattleAttack, new SsSprite.AnimationCallback( ReturnPostion ) );
			}
			// Yields once so the method stays a coroutine even when no player is alive.
			yield return null;
		}

		//スキルによる回復
		public void SkillHeal( Skill.SkillDetial detail )
		{
			foreach( Enemy enemy in Manager.instance.enemies )
			{
				if( enemy.dead == true ) { continue; }
				// Each living enemy heals by its own base heal scaled by the skill rate.
				int value = CalFinalHeal( enemy.CalBaseHeal(), detail.rate );
				enemy.Heal( value );
			}

			SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_HEAL );
		}

		//スキルによる攻撃UP
		public void SkillAttackUP( Skill.SkillDetial detail )
		{
			foreach( Enemy enemy in Manager.instance.enemies )
			{
				if( enemy.dead == true ) { continue; }

				// Every living enemy, including the caster, gets the attack-up buff from the same
				// detail.
				enemy.SetBuff( detail, BuffController.BuffDeBuffMark.BuffUPAttack );
			}
			SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_HEAL );
		}

		//スキルによるBB獲得
		protected void RiseBB( int value )
		{
			// Same as riseBB, but the limit is each enemy's requestBb. The check happens before
			// adding, so bb can end above requestBb.
			foreach( Enemy enemy in Manager.instance.enemies )
			{
				if( enemy.dead == true ) { continue; }
				if( enemy.status.bb < enemy.status.requestBb )
				{
					DebugPlayMode.Log( "[Skill6]" + enemy.status.name + "のBBゲージ上昇前:" + enemy.status.bb );
					enemy.status.bb += Mathf.Abs( value );
					Manager.instance.boardes[Manager.instance.enemies.IndexOf( enemy )].SetSkillBar( enemy.status.requestBb, enemy.status.bb );
					DebugPlayMode.Log( "[Skill6]" + enemy.status.name + "のBBゲージ上昇後:" + enemy.status.bb );
				}
				else
				{
					DebugPlayMode.Log( "[Skill6]" + enemy.status.name + "のBBゲージは満タンのため上昇なし" );
				}
			}
		}

		protected override void ReturnPostion( SsSprite ss )
		{
			// Hides the enemy skill name before the semicircle return.
			BattleSkillController.instance.NoEnemySkillInfo();
			ReturnPostionSemiCircle( ss );
		}

		//スキル攻撃時にプレイヤーに対してダメージ計算をさせる
		public void SkillDamage( Skill.SkillDetial detail, Player target )
		{
			//全体攻撃判定
			if( detail.area == Skill.Range.All )
			{
				// An All skill starts one Attack coroutine per living player, all running at the
				// same time and each with the full hit list. Otherwise only the chosen target is
				// hit.
				foreach( Player player in Manager.instance.playeres )
				{
					if( player.dead == true ) { continue; }
					StartCoroutine( Attack( player, detail, detail.hitInterval, AttackKind.SkillAll ) );
				}
			}
			//単一ターゲット攻撃
			else
			{
				StartCoroutine( Attack( target, detail, detail.hitInterval, AttackKind.SkillPerson ) );
			}
		}

		//スキル発動条件
		private bool CheckSkillCondition()
		{
			// Returns true when current hp has dropped below a positive hp threshold, for example
			// a threshold of 300 and hp 250.
			if( skillCondition.hp > 0 )
			{
				if( skillCondition.hp > status.hp )
				{
					return true;
				}
			}

			if( skillCondition.tern > 0 )
			{
				if( skillCondition.tern == 0 )
				{
					return true;
				}
			}

			return false;
		}

		//Enemyが攻撃する回数
		public int DecideAttackNumber()
		{
			// A successful roll against maxActionRate returns maxActionCount directly.
			bool judgement = DinosaurLib.Util.JudgmentProbability( status.enemyCharaStatus.maxActionRate );
			if( judgement == true )
			{
				return status.enemyCharaStatus.maxActionCount;
			}
			
			// Unity's integer Random.Range excludes the maximum, so this gives lowestActionCount
			// up to maxActionCount - 1; with 1 and 3 it gives 1 or 2. Results below 1 are raised
			// to 1, so this path always gives at least one action.
			int rndNum = UnityEngine.Random.Range( status.enemyCharaStatus.lowestActionCount, status.enemyCharaStatus.maxActionCount );
			if( rndNum < 1 )
			{
				rndNum = 1;
			}

			return rndNum;
		}

		// チュートリアルアクション
		private bool TutorialAction()
		{
			// Returns true outside the tutorial and false during the attack-area event.
			bool act = true;

			// チュートリアル中の場合
			if( TutorialController.InTutorialNow() )
			{
				int tutorialEvent = TutorialController.GetCurrentTutorialEvent();

				// 前・後衛を教えるイベント
				if( tutorialEvent == (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1 )
				{
					act = false;
					// Only the eighth tutorial step advances the counter, clears every arrow and
					// opens all thumbs; later clicks in the same event change nothing.
					if( TutorialController.tutorialCount == 8 )
					{
						TutorialController.tutorialCount++;
						Manager.instance.AllDestroyBattleArrow();
						Manager.instance.AllThumbOpen();
					}
				}
			}

			return act;
		}
	}
}
