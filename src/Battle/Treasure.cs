/*
 * Rolls for and spawns treasure drops, then flies each spawned treasure to the top of the battle
 * UI. DropTreasure asks TreasureSelect for an ID, where 0 means no drop. TreasureSelect checks the
 * battle-wide cap, then the current stage's cap, then an enemy roll, and last an area roll. On a
 * hit, DropTreasure instantiates the cached prefab at the character's position and queues it in
 * the static treasureList. Later, MoveTreasure starts MoveTreasureToUI on each queued treasure and
 * empties the list. Each treasure then flashes, tweens to the top effect, triggers the effect,
 * sound and bar update, and destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

namespace Battle{
	public class Treasure : DropItem
	{
		//宝画像
		public UISprite treasureImage;
		//アニメーターの取得
		private Animator animator;
		//宝のプレハブのパス
		private const string PREFAB_PATH = "Prefab/Battle/Treasure";
		//元に戻すときのシェーダーのパス
		protected readonly string ORIGINAL_SHADER_PATH = "Shaders/Unlit - Transparent Colored";
		//宝が光るときのシェーダーのパス
		protected readonly string FLASHING_SHADER_PATH = "Shaders/FlashShader";

		//AnimationProperty
		private readonly string[] AnimationKindName = new string[]{"TreasureDrop","TreasureFlashes"} ;

		//Treasureのプレハブ
		private static Treasure prefab;

		//生成されているTreasureの管理
		private static List<Treasure> treasureList = new List<Treasure> ();

		/// <summary>
		/// AnimationKind
		/// ドロップするか光るか
		/// </summary>
		public enum AnimationKind{
			/// <summary>
			/// Values index AnimationKindName, so Drop maps to "TreasureDrop" and TreasureFlashes
			/// to "TreasureFlashes"; the two must stay in the same order or PlayAnimation uses the
			/// wrong name.
			/// </summary>
			Drop,
			TreasureFlashes
		}

		void Awake(){
			//アニメーターの取得
			animator = gameObject.GetComponent<Animator> ();
			// The tween stays off until TweenPlay gives it real from/to values, so it does not
			// move the treasure on spawn.
			TweenPosition tw = gameObject.GetComponent<TweenPosition> ();
			tw.enabled = false;
		}

		/// <summary>
		/// 光るときのラグ
		/// </summary>
		protected System.Collections.IEnumerator SetShaderNotImmediate(float delay)
		{
			yield return new WaitForSeconds(delay);
			SetShader(FLASHING_SHADER_PATH);
		}

		/// <summary>
		/// シェーダーの変更
		/// </summary>
		protected void SetShader(string shaderPath)
		{
			//UIPanelを持つ子要素を取得
			var childrenPanels = this.gameObject.GetComponentsInChildren<UIPanel>();
			//与えられたパスのシェーダーを読み込み
			Shader shader = Resources.Load(shaderPath) as Shader;

			// Each child UIPanel gets the shader and then rebuilds its draw calls, which makes the
			// new shader appear on screen.
			foreach(var childPanel in childrenPanels)
			{
				//シェーダーの変更
				childPanel.SetShader(shader);
				//シェーダーを適応
				childPanel.RebuildAllDrawCalls();
			}
		}

		/// <summary>
		/// ドロップするか否か
		/// </summary>
		public static int DropTreasure(Character chara){
			//取得した宝IDから宝を生成
			int treasureId = TreasureSelect(chara);
			// A zero ID stops here, so nothing is instantiated or queued.
			if(treasureId == 0){
				return treasureId;
			}

			// The prefab is loaded once on first use and kept in the static field for later drops.
			if(prefab == null){
				prefab = Resources.Load<Treasure>(PREFAB_PATH);
			}

			Treasure treasure = UnityEngine.Object.Instantiate (prefab);
			UISprite tex =   treasure.treasureImage.gameObject.GetComponent<UISprite>();
			tex.spriteName = string.Format(Dinosaur.GetTreasureName(treasureId));
			treasure.transform.parent = Manager.instance.GetDropItemArea ().transform;
			// The drop starts at the defeated character's local position under the drop item area,
			// at twice the prefab's scale.
			treasure.transform.localPosition = chara.transform.localPosition;
			treasure.transform.localScale = UnityEngine.Vector3.one * 2f;

			// Queued here until MoveTreasure sends it to the UI.
			treasureList.Add (treasure);
			SetTreasure (treasureId);

			return treasureId;
		}

		/// <summary>
		/// 取得した宝の移動処理
		/// </summary>
		public System.Collections.IEnumerator MoveTreasureToUI(){
			// Timeline: wait 0.35 s, flash, wait ReboundCoefficient, start the tween, wait 0.33 s,
			// play effect and sound and update the bar, wait 0.1 s, then destroy. That is 0.78 s
			// plus ReboundCoefficient in all.
			yield return new WaitForSeconds(0.35f);
			PlayAnimation (AnimationKind.TreasureFlashes);
			yield return new WaitForSeconds(ReboundCoefficient);
			Vector3 vec = Manager.instance._topTreasureEffect.transform.localPosition;
			TweenPlay (this.gameObject.transform.localPosition,vec);
			yield return new WaitForSeconds(0.33f);
			Manager.instance.TopEffectPlay (Manager.TopEffect.Treasure);
			SoundManager.PlaySE (SoundManager.SE_TYPE.BATTLE_EGG_GET,false,1,false);
			// The bar gets the count of the treasures collection, not of the pending treasureList.
			DropUIBar.SetTreasure(treasures.Count);
			yield return new WaitForSeconds(0.1f);
			Destroy(this.gameObject);
		}

		//Treasureの移動
		private void TweenPlay(Vector3 from,Vector3 to){
			TweenPosition tw = this.gameObject.GetComponent<TweenPosition>();
			tw.enabled = true;
			tw.from = from;
			tw.to = to;
			// ResetToBeginning after setting from/to makes each play start at the current
			// position.
			tw.ResetToBeginning ();
			tw.PlayForward();
		}

		//アニメーションの再生
		protected void PlayAnimation(AnimationKind kind)
		{
			switch(kind)
			{
			case AnimationKind.Drop:
				// Layer -1 with normalized time 0 restarts the drop state from its first frame.
				animator.Play(AnimationKindName[(int)kind], -1, 0f);
				break;
			case AnimationKind.TreasureFlashes:
				animator.SetBool(AnimationKindName[(int)kind],true);
				// The shader swap lags the flash animation by 0.2 s.
				StartCoroutine(SetShaderNotImmediate(0.2f));
				break;
			}

			animator.speed = 1f;
		}
			
		/// <summary>
		/// まとめて動かす用のメソッド
		/// </summary>
		public static void MoveTreasure()
		{
			if(treasureList.Count != 0){
				foreach (Treasure tresure in treasureList)
				{
					// Each coroutine runs on its own treasure, so it keeps going after the list is
					// cleared below.
					tresure.StartCoroutine(tresure.MoveTreasureToUI());
				}
			}
			// Runs whether or not the list was empty, so the next batch starts fresh.
			treasureList.Clear ();
		}

		/// <summary>
		/// バトルで出現するかの判定
		/// </summary>
		public static int TreasureSelect(Character chara){
			//バトル情報
			BattleInfo info = Manager.instance.GetBattleInfo ();
			//最大個数
			int maxCount = info.masterBattleAreaInfo.treasureMaxCount;

			//バトル内の上限に達していたら出ない
			if (maxCount <= GetBattleTreasureCount()) {
				// For example, a cap of 3 with 3 treasures already dropped returns 0.
				return 0;
			}

			// nowStage counts from 1, so stage 1 reads index 0.
			BattleStageInfo battleStageInfo = info.battleStageInfos [Manager.instance.GetBattleStageProgressInfo ().nowStage - 1];

			//エリア内上限
			int areaMax = battleStageInfo.maxTreasureCount;

			//エリア内の上限に達していたら出ない
			if (areaMax <= Manager.instance.GetBattleStageProgressInfo ().treasureCount) {
				return 0;
			}

			//敵の判定
			int enemyTreasureId =  EnemyJudgment(chara);
			// The enemy's own drop wins; the area roll happens only when the enemy roll gives no
			// positive ID.
			if(enemyTreasureId > 0){
				return enemyTreasureId;
			}

			//エリアの判定
			return AreaJudgment ();
		}

		/// <summary>
		/// 敵の判定
		/// </summary>
		/// <returns>The judgment.</returns>
		static int EnemyJudgment(Character chara){
			// On success this returns the enemy's drop ID, otherwise 0.
			return Util.JudgmentProbability (chara.status.enemyCharaStatus.treasureDropRate) ? chara.status.enemyCharaStatus.treasureDropID : 0;
		}

		/// <summary>
		/// エリアの判定
		/// </summary>
		/// <returns>The judgment.</returns>
		static int AreaJudgment(){
			BattleInfo info = Manager.instance.GetBattleInfo ();
			// Two steps: the area rate decides whether anything drops, then
			// MultipleJudgmentProbability picks one ID from the paired ID and rate lists.
			return Util.JudgmentProbability(info.masterBattleAreaInfo.treasureDropRate) ? Util.MultipleJudgmentProbability(info.masterBattleAreaInfo.treasureDropIDs,info.masterBattleAreaInfo.treasureDropRates) : 0;
		}

		/// <summary>
		/// ドロップした個数
		/// </summary>
		/// <returns>The battle treasure count.</returns>
		public static int GetBattleTreasureCount(){
			// The battle-wide cap in TreasureSelect is checked against this count.
			return treasures.Count;
		}

		/// <summary>
		/// 生成されているTreasureの管理をクリアにする
		/// </summary>
		public static void ClearTreasure(){
			// Only empties the pending queue; treasures already spawned are not destroyed here.
			treasureList.Clear ();
		}

	}
}
