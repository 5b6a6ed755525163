/*
 * Drops eggs from defeated enemies and later flies them to the UI. DropEgg asks eggSelect for an
 * id, spawns an egg at the enemy, records the id through DropItem.SetEgg and keeps the egg in
 * eggList. MoveEgg starts MoveEggToUI on every listed egg and then empties the list. Each egg
 * flashes, tweens to the top egg effect, triggers the banner for its rarity, updates the egg label
 * and destroys itself. eggSelect applies the area and stage caps before rolling the enemy and area
 * drop rates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using UnityEngine;

namespace Battle
{
	public class Egg : DropItem
	{
		/// <summary>
		/// Loaded on the first drop and reused afterward.
		/// </summary>
		private static Egg prefab = null;
		private const string PREFAB_PATH = "Prefab/Battle/Egg";

		/// <summary>
		/// Eggs that have been spawned but not yet sent to the UI.
		/// </summary>
		private static List<Egg> eggList = new List<Egg>();
		public UISprite eggImage;
		
		private Animator animator;
		private Egg.RARE_LEVEL rare;

		protected readonly string ORIGINAL_SHADER_PATH = "Shaders/Unlit - Transparent Colored";
		protected readonly string FLASHING_SHADER_PATH = "Shaders/FlashShader";
		
		/// <summary>
		/// Indexed by AnimationKind, so this array and the enum must keep the same order.
		/// </summary>
		private readonly string[] AnimationKindName = { "EggDrop", "EggFlashes"};
		
		public enum AnimationKind
		{
			Drop,
			EggFlashes,
		}

		public enum RARE_LEVEL{
			RARE_1 = 1,
			RARE_2 = 2,	
			RARE_3 = 3,
			RARE_4 = 4,
			RARE_5 = 5,
		};

		void Awake()
		{
			animator = gameObject.GetComponent<Animator>();
			TweenPosition tp = gameObject.GetComponent<TweenPosition>();
			// The tween stays off until TweenPlay sets it up, so the egg does not slide when it
			// spawns.
			tp.enabled = false;
		}

		protected IEnumerator SetShaderNotImmediate(float delay)
		{
			yield return new WaitForSeconds(delay);
			SetShader(FLASHING_SHADER_PATH);
		}

		
		protected void SetShader(string shaderPath)
		{
			// 大量の卵ドロップがきても大丈夫なようにInstantiateなしでマテリアル付け替え
			UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>();
			// Loads the shader by path and applies it to every UIPanel under the egg. Rebuilding
			// the draw calls makes the change show.
			Shader targetShader = Resources.Load(shaderPath) as Shader;
			foreach( UIPanel panel in panels )
			{
				panel.SetShader(targetShader);
				panel.RebuildAllDrawCalls();
			}
		}

		
		/// <summary>
		/// Returns 0 without spawning anything when eggSelect picks no egg; otherwise it returns
		/// the egg id.
		/// </summary>
		public static int DropEgg(Character chara)
		{
			int eggID = eggSelect(chara);
			if(eggID == 0)
			{
				return 0;
			}
			
			if(prefab == null)
			{
				prefab = Resources.Load<Egg>(PREFAB_PATH);
			}
			
			Egg egg = Instantiate<Egg>(prefab);

			UISprite sprite = egg.eggImage.gameObject.GetComponent<UISprite>();
			sprite.spriteName = string.Format(Dinosaur.GetEggName(eggID));
			egg.transform.parent = Manager.instance.GetDropItemArea().transform;
			egg.transform.localPosition = chara.transform.localPosition;
			egg.transform.localScale = Vector3.one * 2;

			// The rarity from master data becomes a RARE_LEVEL, which SetRare later maps to a
			// banner.
			egg.rare = (Egg.RARE_LEVEL)(int)Dinosaur.GetMasterData(eggID).rarity;
			eggList.Add(egg);
            
			DropItem.SetEgg(eggID);
			
			return eggID;
		}
		
		public IEnumerator MoveEggToUI()
		{		
			// Timeline: wait 0.35 s, flash, wait 0.4 s, start the tween, wait 0.33 s, then banner,
			// sound and label update, wait 0.1 s and destroy. That is about 1.18 s per egg.
			yield return new WaitForSeconds(0.35f);
			
			PlayAnimation(AnimationKind.EggFlashes);
			
			yield return new WaitForSeconds(ReboundCoefficient);
			
			Vector3 to = Manager.instance._topEggEffect.transform.localPosition;
			TweenPlay(gameObject.transform.localPosition, to);
			
			yield return new WaitForSeconds(0.33f);
			
			Manager.instance.TopEffectPlay(Manager.TopEffect.Egg);
			this.SetRare();		
			SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET, false, 1f,false);
			// eggs holds every id recorded in this battle, so the label shows the battle total.
			DropUIBar.SetEgg(eggs.Count);
			
			yield return new WaitForSeconds(0.1f);
			
			Destroy(gameObject);
		}
		
		private void TweenPlay(Vector3 from, Vector3 to)
		{
			TweenPosition tp = gameObject.GetComponent<TweenPosition>();
			tp.enabled = true;
			tp.from = from;
			tp.to = to;
			tp.ResetToBeginning();
			tp.PlayForward();
		}

		protected void PlayAnimation(AnimationKind kind)
		{
			switch(kind)
			{
			case AnimationKind.Drop:
				animator.Play(AnimationKindName[(int)AnimationKind.Drop], -1, 0f);
				break;
			case AnimationKind.EggFlashes:
				animator.SetBool(AnimationKindName[(int)AnimationKind.EggFlashes], true);
				StartCoroutine(SetShaderNotImmediate(0.2f));
					//>> http://support.unity3d.com/entries/22973238
				break;
			}
			animator.speed = 1;
		}
		
		public static void MoveEgg()
		{
			if(eggList.Count == 0){ return; }
			
			foreach (Egg egg in eggList)
			{
				// Each egg runs its own coroutine, so all eggs move at once. Clearing the list
				// afterward sends each egg only once.
				egg.StartCoroutine(egg.MoveEggToUI());
			}
			eggList.Clear();
		}		
		
		/// <summary>
		/// RARE_1 and RARE_2 share the basic banner. RARE_5 and any value outside 1 to 4 fall
		/// through to MEGA_RARE.
		/// </summary>
		private void SetRare(){
			Acquier.Type type;
			switch(rare)
			{
                case Egg.RARE_LEVEL.RARE_1:
				case Egg.RARE_LEVEL.RARE_2:
					type = Acquier.Type.ACOQUIRED; break;
                case Egg.RARE_LEVEL.RARE_3:
	                type = Acquier.Type.RARE_ACOQUIRED; break;
                case Egg.RARE_LEVEL.RARE_4:
					type = Acquier.Type.SUPER_RARE; break;
				default:
					type = Acquier.Type.MEGA_RARE; break;
			}
			Manager.instance.CreateAcquier(type);
		}

		
		/// <summary> 卵を落とす時に、どの卵を落とすか</summary>
		public static int eggSelect(Character chara)
		{
			// Checks run in this order: an enemy first-clear egg wins outright, then the area cap,
			// then the stage cap, then the enemy's own rate, then the area's rate. A return of 0
			// means no egg.
			BattleInfo batInfo = Manager.instance.GetBattleInfo();
			int maxCount = batInfo.masterBattleAreaInfo.eggMaxCount;
			
			//初回クリア前の敵固有の卵ドロップ
			if(chara.status.enemyCharaStatus.eggFirstDropID > 0 && batInfo.battleAreaInfoData.clearCnt == 0)
			{
				return chara.status.enemyCharaStatus.eggFirstDropID;
			}
			
			//もし始めての敵なら、ドロップ卵が増える
			if(FirstEnemyJudgment(chara))
			{
				// While the area is uncleared and any stage holds a first-drop enemy, one slot is
				// held back from the cap. For example, eggMaxCount 3 then allows a random egg only
				// while fewer than 2 are recorded.
				maxCount--;//獲得量表示の為のカウント処理を修正
			}
			
			//エリアごとに定められた最大値を超えていたら何もしない
			if(maxCount <= GetBattleEggCount())
			{
				return 0;
			}
			
			// nowStage counts from 1, hence the minus one.
			BattleStageInfo stageInfo = batInfo.battleStageInfos[(Manager.instance.GetBattleStageProgressInfo().nowStage) - 1];
			maxCount = stageInfo.maxEggCount;
			//もし始めての敵なら、ドロップ卵が増える
			if(FirstEnemyStageJudgment(chara, Manager.instance.GetBattleStageProgressInfo().nowStage))
			{
				maxCount--;
			}
			
			//ステージごとに定められた最大値を超えていたら何もしない
			if(maxCount <= Manager.instance.GetBattleStageProgressInfo().eggCount)
			{
				return 0;
			}
			
			//敵固有の卵の取得判定
			int res = enemyJudgment(chara);
			if(res > 0){
				return res;
			}
			
			//エリア固有の卵かを判定		
			res = areaJudgment();
			return res;
		}
		
		/// <summary>
		/// Returns true only while the area is uncleared and some stage detail in any stage has a
		/// first-drop egg. The inner break leaves the current stage and the outer check stops the
		/// scan.
		/// </summary>
		private static bool FirstEnemyJudgment(Character chara)
		{
			BattleInfo batInfo = Manager.instance.GetBattleInfo();
			
			if(batInfo.battleAreaInfoData.clearCnt > 0)
			{
				return false;
			}
			bool result = false;
			
			for(int i = 0; i < batInfo.battleStageInfos.Length; ++i)
			{
				BattleStageDetail[] bsds = batInfo.battleStageInfos[i].battleStageDetails;
				//初回ドロップ卵を持つ敵がいるか全てのステージで確認する
				foreach (BattleStageDetail s in bsds) {
					if (s.eggFirstDropID > 0) {
						result = true;
						break;
					}
				}
				if(result)
				{
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Runs the same test limited to the stage stageId, counted from 1.
		/// </summary>
		private static bool FirstEnemyStageJudgment(Character chara,int stageId)
		{
			BattleInfo batInfo = Manager.instance.GetBattleInfo();
			
			if(batInfo.battleAreaInfoData.clearCnt > 0)
			{
				return false;
			}
			
			bool result = false;
			
			BattleStageDetail[] bsds = batInfo.battleStageInfos[stageId -1].battleStageDetails;
			//初回ドロップ卵を持つ敵がいるか指定ステージで確認する
			foreach (BattleStageDetail s in bsds) {
				if (s.eggFirstDropID > 0) {
					result = true;
					break;
				}
			}
			
			return result;
		}
		
		private static int enemyJudgment(Character chara)
		{
			// Rolls eggDropRate through Util.JudgmentProbability: a hit returns eggDropID and a
			// miss returns 0.
			return Util.JudgmentProbability(chara.status.enemyCharaStatus.eggDropRate) ? chara.status.enemyCharaStatus.eggDropID : 0;
		}
		
		private static int areaJudgment()
		{
			BattleInfo batInfo          = Manager.instance.GetBattleInfo();
			
			// Makes two rolls: the area rate decides whether any egg drops, then
			// MultipleJudgmentProbability picks an id from eggDropIDs using the parallel
			// eggDropRates.
			if(!Util.JudgmentProbability(batInfo.masterBattleAreaInfo.eggDropRate))
			{
				return 0;
			}
			
			int eggID = Util.MultipleJudgmentProbability(batInfo.masterBattleAreaInfo.eggDropIDs,batInfo.masterBattleAreaInfo.eggDropRates);
			return eggID;			
		}
		
		/// <summary>
		/// Counts every egg recorded in this battle, whereas GetEggCount counts eggs still waiting
		/// for MoveEgg.
		/// </summary>
		public static int GetBattleEggCount(){
			return eggs.Count;
		}
		
		public static int GetEggCount(){
			return eggList.Count;
		}
		
		/// <summary>
		/// Empties only the pending list. The eggs total is cleared by DropItem.ClearDropItem.
		/// </summary>
		public static void ClearEgg(){
			eggList.Clear();
		}
	}
}
