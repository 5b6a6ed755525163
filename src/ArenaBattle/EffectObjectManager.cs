/*
 * Singleton that spawns battle effects under the AttackEffectArea object found in Awake.
 * Initalize, run from Start, registers the instance and builds two maps from 1-based effect
 * numbers to prefab paths for normal and skill attacks, using the lists from
 * DinoStorageDataAccess. Each static Play method looks up paths, loads and instantiates the
 * prefab, then parents it under that area with the given local position and unit scale. The
 * counter helpers also write a number or text into the prefab's UILabel and color it. The static
 * methods rely on instance, which is set only once Initalize has run and is cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;

namespace ArenaBattle
{
	public class EffectObjectManager : MonoBehaviour
	{
		public static EffectObjectManager instance { get; private set; }

		/// <summary>
		/// Resolved from this object's parent, so the manager has to sit beside the MainPanel
		/// hierarchy.
		/// </summary>
		private const string		EFFECT_PATH						= "MainPanel/charaImage/AttackEffectArea";

		/// <summary>
		/// {0} takes the effect name, so an entry A becomes Prefab/Battle/Effect/NormalAttack/A.
		/// </summary>
		private const string		EFFECT_BATTLE_NORMAL_PF_PATH	= "Prefab/Battle/Effect/NormalAttack/{0}";
		private const string		EFFECT_BATTLE_SKILL_PF_PATH		= "Prefab/Battle/Effect/SkillAttack/{0}";
		private const string		ATTACK_COUNTER					= "Prefab/Arena/BattleAttackCounter";
		private const string		RECOVERY_COUNTER				= "Prefab/Arena/BattleRecoveryCounter";
		//エフェクト種別
		public enum EffctKind{ GuardEffect = 0, DeadEffect, RecoveryEffect , AttackUPEffect }

		//エフェクト種別と対応するパスが順番通りで良いように
		private static readonly string[]	PrefabPath		= new string[]
		{
			"Prefab/Battle/Effect/Status/CFXM2_PowerAura",
			"Prefab/Battle/Effect/Status/Smoke_CFXM_GasLeak" ,
			"Prefab/Battle/Effect/Status/CFXM2_Recovery" ,
			"Prefab/Battle/Effect/Status/CFXM2_Recovery" 
		};

		/// <summary>
		/// 通常攻撃側のダミーオブジェクト
		/// </summary>
		public Dictionary<int, List<string>>	effectNormalAttacks;

		/// <summary>
		/// 必殺技側のダミーオブジェクト
		/// </summary>
		public Dictionary<int, List<string>>	effectSkillAttacks;

		/// <summary>
		///バトル画面にエフェクトを表示するためのチャーショ
		/// </summary>
		GameObject				_charaImage;
		UIAnchor anco;

		//回復数値の色
		Color HEAL_COLOR = new Color(1.0f / 255.0f * 163.0f , 1.0f , 1.0f / 255.0f * 118f);
		/// <summary>
		/// Damage numbers are white. The heal color above uses full green, with red and blue scaled
		/// from 163 and 118 out of 255.
		/// </summary>
		Color ATTACK_COLOR = new Color( 1.0f , 1.0f , 1.0f);

		void Awake( )
		{
			//ダミーターゲットオブジェクトを呼ぶ
			//生成したキャラのアニメーション情報を呼ぶ
			_charaImage					= gameObject.transform.parent.Find(EFFECT_PATH).gameObject;
		}

		void Start()
		{
			Initalize();
		}

		void OnDestroy()
		{
			EffectObjectManager.instance = null;
		}

		public void Initalize()
		{
			// The instance is set here rather than in Awake, so static callers work only after
			// Start or an explicit Initalize.
			EffectObjectManager.instance = this;
			SetAttackNormalEffect();
			SetAttackSkillEffect();
		}

		private void SetAttackNormalEffect()
		{

			// The map is rebuilt on each call, with keys offset by one: three lists from storage
			// become keys 1, 2 and 3.
			effectNormalAttacks = new Dictionary<int, List<string>>();
			object[] normalEffects = DinoStorageDataAccess.SetAttackNormalEffect ();
			for (int i = 0; i < normalEffects.Length; i++) {
				// Each storage element has to be a List<string>, or the cast throws.
				List<string> effectPath = (List<string>)normalEffects [i];
				List<string> effects = new List<string> ();
				foreach (string effectName in effectPath) {
					string path = string.Format( EFFECT_BATTLE_NORMAL_PF_PATH ,effectName);
					effects.Add (path);
				}
				effectNormalAttacks.Add (i + 1, effects);
			}
		}

		private void SetAttackSkillEffect()
		{
			// Built the same way as the normal map, with the same 1-based keys, but under the
			// SkillAttack folder.
			effectSkillAttacks = new Dictionary<int, List<string>>();
			object[] skillEffects = DinoStorageDataAccess.SetAttackSkillEffect ();
			for (int i = 0; i < skillEffects.Length; i++) {
				List<string> effectPath = (List<string>)skillEffects [i];
				List<string> effects = new List<string>();
				foreach (string effectName in effectPath)
				{
					string path = string.Format(EFFECT_BATTLE_SKILL_PF_PATH, effectName);
					effects.Add(path);
				}
				effectSkillAttacks.Add(i + 1 , effects );
			}
		}
			

		/// <summary>
		/// 必殺技エフェクトの場合と通常攻撃とエフェクトでエフェクト登場位置を変える
		/// </summary>
		/// <returns>The normal attack effect.</returns>
		/// <param name="pos">Position.</param>
		/// <param name="layerNo">Layer no.</param>
		/// <param name="dragonId">Dragon identifier.</param>
		public static void PlayNormalAttackEffect(Vector3 pos , int layerNo, int dragonId)
		{
			//通常攻撃爪痣られた時のメソッド(薙ぐ、割る、炎弾、氷刃)
			List<string> pathArray = instance.effectNormalAttacks[dragonId];
			// The dragonId passed in is used directly as the key. An absent key throws
			// KeyNotFoundException before anything spawns.
			foreach (string path in pathArray)
			{
				GameObject effect = null;
				// A failed load or instantiation is logged and leaves effect null, so that path
				// logs again below while the remaining paths still spawn.
				try
				{
					effect = (GameObject)Instantiate(Resources.Load(path));
				}
				catch (System.Exception e)
				{
					DebugPlayMode.LogError("PlayNormalAttackEffect Error e:" + e.ToString());
				}
				if (effect != null)
				{
					effect.transform.parent = instance._charaImage.transform;
					effect.transform.localPosition = pos;
					effect.transform.localScale = Vector3.one;
					// Only normal attack effects take the caller's layer.
					effect.layer = layerNo;
				}
				else
				{
					DebugPlayMode.LogError("PlayNormalAttackEffect Error dragonId:" + dragonId);
				}
			}
		}

		//通常攻撃表示数値のエフェクト
		public static void PlayNormalAttackValueEffect(Vector3 pos , int value , Battle.Character.ACT_TYPE actType)
		{
			//通常攻撃時のメソッド攻撃(生命力)・回復(霊力)・威力(在らたー)ダメージ(体力)
			GameObject effect = null;
			// Any act type other than DAMAGE uses the recovery counter prefab.
			if( actType == Battle.Character.ACT_TYPE.DAMAGE ) effect = (GameObject)Instantiate(Resources.Load(ATTACK_COUNTER));
			else											  effect = (GameObject)Instantiate(Resources.Load(RECOVERY_COUNTER));

			// The prefab was chosen by act type: DAMAGE uses the attack counter and every other
			// type uses the recovery counter.
			effect.transform.parent = instance._charaImage.transform;
			effect.transform.localPosition = pos;
			effect.transform.localScale = Vector3.one;

			UILabel label = effect.GetComponent<UILabel>();
			label.text = value.ToString();

			//Value合わせて色を変える
			if( actType == Battle.Character.ACT_TYPE.DAMAGE ){
				label.color = instance.ATTACK_COLOR;
			}
			else{
				label.color = instance.HEAL_COLOR;
			}
		}

		//表示数値エフェクトの作成
		public static void LabelOut(Vector3 pos, string value)
		{
			//回避・無効化などで表示する
			GameObject effect = null;
			// Always uses the attack counter in white, for text such as a miss or nullified hit.
			effect = (GameObject)Instantiate(Resources.Load(ATTACK_COUNTER));

			effect.transform.parent = instance._charaImage.transform;
			effect.transform.localPosition = pos;
			effect.transform.localScale = Vector3.one;

			UILabel label = effect.GetComponent<UILabel>();
			label.text = value.ToString();

			//Value合わせて色を変える
			label.color = instance.ATTACK_COLOR;

		}

		/// <summary>
		/// 必殺技エフェクトの場合と通常攻撃とエフェクトでエフェクト登場位置を変える
		/// </summary>
		/// <param name="dragonId">Dragon identifier.</param>
		/// <param name="pos">Position.</param>
		public static void PlaySkillAttackEffect(int dragonId, Vector3 pos)
		{
			// Skill effects are keyed by the master data's battleSkillId, not by the dragon id
			// passed in.
			MasterDinosaur dinoData = Dinosaur.GetMasterData( dragonId );

			List<string> pathArray = instance.effectSkillAttacks[dinoData.battleSkillId];
			foreach (string path in pathArray)
			{
				GameObject effect = null;
				try
				{
					effect = (GameObject)Instantiate(Resources.Load(path));
				}
				catch (System.Exception e)
				{
					DebugPlayMode.LogError("PlaySkillAttackEffect Error e:" + e.ToString());
				}
				if (effect != null)
				{
					effect.transform.parent = instance._charaImage.transform;
					effect.transform.localPosition = pos;
					effect.transform.localScale = Vector3.one;
					ParticleSystem particleSystem = effect.GetComponent<ParticleSystem>();
				}
				else
				{
					DebugPlayMode.LogError("PlaySkillAttackEffect Error dragonId:" + dragonId);
				}
			}
		}
			
		/// <summary>
		/// 指定されたアニメーションを再生
		/// </summary>
		/// <returns>The effect.</returns>
		/// <param name="pos">Position.</param>
		/// <param name="kind">Kind.</param>
		public static void PlayEffect(Vector3 pos, EffctKind kind)
		{
			// The enum value indexes PrefabPath, so the enum order has to match the array order.
			// RecoveryEffect and AttackUPEffect load the same prefab.
			GameObject effect = (GameObject)Instantiate(Resources.Load(PrefabPath[(int)kind]));
			effect.transform.parent = instance._charaImage.transform;
			effect.transform.localPosition = pos;
			effect.transform.localScale = Vector3.one;
		}
	}
}
