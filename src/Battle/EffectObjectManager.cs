/*
 * Spawns battle visuals under the character image area: particle prefabs for normal and skill
 * attacks, floating number labels, and status effect prefabs. Initalize runs from Start, publishes
 * the static instance, and builds two tables that map an id counted from 1 to the prefab paths
 * that DinoStorageDataAccess lists. The static methods all go through instance, so they need Start
 * to have run and OnDestroy not to have cleared it since. Each spawned object is parented to the
 * area found in Awake, placed at the given local position and set to unit scale.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;

namespace Battle
{
	public class EffectObjectManager : MonoBehaviour
	{
		//バトル時パーティクル表示プレハブパス
		const string EFFECT_PATH				= "charaImage/AttackEffectArea";
		const string EFFECT_BATTLE_NORMAL_PF_PATH	= "Prefab/Battle/Effect/NormalAttack/{0}";
		const string EFFECT_BATTLE_SKILL_PF_PATH	= "Prefab/Battle/Effect/SkillAttack/{0}";
		const string ATTACK_COUNTER				= "Prefab/Battle/BattleAttackCounter";
		const string RECOVERY_COUNTER			= "Prefab/Battle/BattleRecoveryCounter";
		
		/// <summary>
		/// Keys are the list position plus 1. PlayNormalAttackEffect looks them up by dragonId and
		/// PlaySkillAttackEffect by battleSkillId, and a missing key throws KeyNotFoundException.
		/// </summary>
		public Dictionary<int, List<string>> effectNormalAttacks;
		public Dictionary<int, List<string>> effectSkillAttacks;
		GameObject _charaImage;
		UIAnchor anco;
		/// <summary>
		/// Label tints: heal counters are green-tinted and damage counters are white.
		/// </summary>
		private Color HEAL_COLOR = new Color(0.6392157f, 1f, 0.4627451f, 1);
		private Color ATTACK_COLOR  = new Color( 1f, 1f, 1f, 1);
		
		/// <summary>
		/// Indexed by EffctKind, so the array order must match the enum: GuardEffect takes the
		/// first path and BBMaxEffect the eighth.
		/// </summary>
		private static readonly string[] PrefabPath = {
			"Prefab/Battle/Effect/Status/CFXM2_PowerAura",
			"Prefab/Battle/Effect/Status/Smoke_CFXM_GasLeak",
			"Prefab/Battle/Effect/Status/CFXM2_Recovery",
			"Prefab/Battle/Effect/Status/CFXM2_Recovery",
			"Prefab/Battle/Effect/Status/CFXM2_Recovery",
			"Prefab/Battle/Effect/Status/Buff_Use",
			"Prefab/Battle/Effect/Status/CFXM2_Recovery",
			"Prefab/Battle/Effect/Status/Buff_SkillMAX",
		};
		public enum EffctKind{
			GuardEffect,
			DeadEffect,
			RecoveryEffect,
			AttackUPEffect,
			DefenseUPEffect,
			BcRateUPEffect,
			NoDamageEffect,
			BBMaxEffect,
		}
		
		public static EffectObjectManager instance{
			get;
			private set;
		}

		void Awake(){
			// Finds the effect area by path under the parent object. If Find returns null, reading
			// gameObject throws here.
			_charaImage = transform.parent.Find(EFFECT_PATH).gameObject;
		}
		
		// Use this for initialization
		void Start () {
			Initalize();
		}
		
		void OnDestroy()
		{
			instance = null;
		}

		public void Initalize()
		{
			instance = this;
			SetAttackNormalEffect();
			SetAttackSkillEffect();
		}

		private void SetAttackNormalEffect()
		{
			effectNormalAttacks = new Dictionary<int, List<string>>();
			// Each element must be a List<string> of prefab names, or the cast below throws. Each
			// name is expanded into a Resources path.
			object[] effectPaths = DinoStorageDataAccess.SetAttackNormalEffect();
			
			const int BASE_EFFECT_ID = 1;
			for (int i = 0; i < effectPaths.Length; i++)
			{
				List<string> effectPath = (List<string>)effectPaths[i];
				List<string> list = new List<string>();
				
				foreach(string s in effectPath)
				{
					string work = string.Format(EFFECT_BATTLE_NORMAL_PF_PATH, s);
					list.Add(work);
				}
				
				// For example, the first element becomes key 1 and the third becomes key 3. The
				// dictionary is recreated above, so calling Initalize again does not collide with
				// old keys.
				effectNormalAttacks.Add(i + BASE_EFFECT_ID, list);
			}
		}
		
		private void SetAttackSkillEffect()
		{
			effectSkillAttacks = new Dictionary<int, List<string>>();
			object[] effectPaths = DinoStorageDataAccess.SetAttackSkillEffect();
			
			const int BASE_EFFECT_ID = 1;
			for (int i = 0; i < effectPaths.Length; i++)
			{
				List<string> effectPath = (List<string>)effectPaths[i];
				List<string> list = new List<string>();
				
				foreach(string s in effectPath)
				{
					string work = string.Format(EFFECT_BATTLE_SKILL_PF_PATH, s);
					list.Add(work);
				}
				
				effectSkillAttacks.Add(i + BASE_EFFECT_ID, list);
			}
		}
		
		public static void PlayNormalAttackEffect(Vector3 pos,int layerNo,int dragonId)
		{
			List<string> pfPaths = instance.effectNormalAttacks[dragonId];
			
			foreach (string pfPath in pfPaths)
			{
				GameObject efo = null;
				
				// A failure is logged and the loop moves on to the next path, so one bad entry
				// does not stop the others.
				try
				{
					efo = Instantiate(Resources.Load(pfPath)) as GameObject;
				}
				catch(Exception e)
				{
					DebugPlayMode.LogError("PlayNormalAttackEffect Error e:" + e.ToString());
				}
				
				if(efo != null)
				{
					efo.transform.parent = instance._charaImage.transform;
					efo.transform.localPosition = pos;
					efo.transform.localScale = Vector3.one;
					ParticleSystem eff = efo.GetComponent<ParticleSystem>();
					// Only normal attack effects take a layer from the caller.
					efo.layer = layerNo;
				}
				else
				{
					DebugPlayMode.LogError("PlayNormalAttackEffect Error dragonId:" + dragonId);
				}
			}
		}

		public static void PlayNormalAttackValueEffect(Vector3 pos,int value,Character.ACT_TYPE actType)
		{
			GameObject attack_counter = null;
			if(actType == Character.ACT_TYPE.DAMAGE)
			{
				                                    // Any act type other than DAMAGE gets the recovery
				                                    // counter.
				                                    attack_counter = Instantiate(Resources.Load(ATTACK_COUNTER))as GameObject;
			}else{
				                                    attack_counter = Instantiate(Resources.Load(RECOVERY_COUNTER))as GameObject;
			}
			attack_counter.transform.parent = instance._charaImage.transform;
			attack_counter.transform.localPosition = pos;
			attack_counter.transform.localScale = Vector3.one;
			UILabel l = attack_counter.GetComponent<UILabel>();

			l.text = value.ToString();

			if(actType == Character.ACT_TYPE.DAMAGE)
			{
				l.color = instance.ATTACK_COLOR;
			}else{
				l.color = instance.HEAL_COLOR;
			}
		}
		
		/// <summary>
		/// Works like a damage counter but shows free text instead of a number.
		/// </summary>
		public static void LabelOut(Vector3 pos,string value)
		{
			GameObject attack_counter = Instantiate(Resources.Load(ATTACK_COUNTER))as GameObject;			
			attack_counter.transform.parent = instance._charaImage.transform;
			attack_counter.transform.localPosition = pos;
			attack_counter.transform.localScale = Vector3.one;
			UILabel l = attack_counter.GetComponent<UILabel>();
			l.text = value.ToString();
			l.color = instance.ATTACK_COLOR;
		}

		public static void PlaySkillAttackEffect(int dragonId,Vector3 pos)
		{
			// The skill effect is chosen by the master data's battleSkillId, not by dragonId,
			// which appears only in the error log.
			MasterDinosaur dragonData = Dinosaur.GetMasterData(dragonId);
			List<string> pfPaths = instance.effectSkillAttacks[dragonData.battleSkillId];
			
			foreach (string pfPath in pfPaths)
			{
				GameObject efo = null;
				
				try
				{
					efo = Instantiate(Resources.Load(pfPath)) as GameObject;
				}
				catch(Exception e)
				{
					DebugPlayMode.LogError("PlaySkillAttackEffect Error e:" + e.ToString());
				}
				
				if(efo != null)
				{
					efo.transform.parent = instance._charaImage.transform;
					efo.transform.localPosition = pos;
					efo.transform.localScale = Vector3.one;
					ParticleSystem eff = efo.GetComponent<ParticleSystem>();
				}
				else
				{
					DebugPlayMode.LogError("PlaySkillAttackEffect Error dragonId:" + dragonId);
				}
			}
		}

		public static void PlayEffect(Vector3 pos, EffctKind kind){
			
			// Casting kind to int indexes PrefabPath.
			GameObject effect_parent = Instantiate( Resources.Load(  PrefabPath[(int)kind] ) )as GameObject;
			effect_parent.transform.parent = instance._charaImage.transform;
			effect_parent.transform.localPosition = pos;
			effect_parent.transform.localScale = Vector3.one;
		}
	}
}
