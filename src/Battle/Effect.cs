/*
 * Applies status effects to battle numbers. Static helpers scan an array of Status entries and
 * either derive a per-turn hp amount from a rate or scale a stat up or down. The scaling helpers
 * apply matching entries in array order and truncate to int after every step.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
	public class Effect : MonoBehaviour
	{
		
		public enum SPECIAL_EFFECT
		{
			ATTACK_UP,
			DEFENSE_UP,
			HEAL_UP,
			CRITICAL_UP,
			REGENERATE,
			ATTACK_DOWN,
			DEFFENSE_DOWN,
			HEAL_DOWN,
			CRITICAL_DOWN,
			POISON,
		}
		
		/// <summary>
		/// rate is a fraction, so 0.2 means 20 percent.
		/// </summary>
		public class Status
		{
			public SPECIAL_EFFECT type;
			public float rate;
			public int tern;
		}
		
		/// <summary>
		/// If several REGENERATE entries exist, the last one's rate decides. For example, maxHp
		/// 1000 with rate 0.05 gives 50, and no matching entry gives 0.
		/// </summary>
		public static int RegeneraeteValue(int maxHp,Status[] effects)
		{
			int val = 0;
			foreach(Status v in effects)
			{
				if(v.type == SPECIAL_EFFECT.REGENERATE)
				{
					val = (int)(maxHp * v.rate);
				}
			}
			return val;
		}
		
		/// <summary>
		/// Follows the same rule as RegeneraeteValue, but for POISON entries.
		/// </summary>
		public static int PoisonValue(int maxHp,Status[] effects)
		{
			int val = 0;
			foreach(Status v in effects)
			{
				if(v.type == SPECIAL_EFFECT.POISON)
				{
					val = (int)(maxHp * v.rate);
				}
			}
			return val;
		}
		
		/// <summary>
		/// Modifiers compound and truncate each time, so their order matters. For example, 100 with
		/// ATTACK_UP 0.5 and then ATTACK_DOWN 0.5 gives 150 and then 75. A down rate of 1 gives 0.
		/// </summary>
		public static int AttackValue(int attack,Status[] effects)
		{
			foreach(Status v in effects)
			{
				if(v.type == SPECIAL_EFFECT.ATTACK_DOWN)
				{
					attack = (int)(attack * (1f - v.rate));				
				}
				if(v.type == SPECIAL_EFFECT.ATTACK_UP)
				{
					attack = (int)(attack * (1f + v.rate));				
				}
			}			
			return attack;
		}
		

		public static int DefenseValue(int defense,Status[] effects)
		{
			foreach(Status v in effects)
			{
				if(v.type == SPECIAL_EFFECT.DEFFENSE_DOWN)		{		defense = (int)(defense * (1f - v.rate));			}
				if(v.type == SPECIAL_EFFECT.DEFENSE_UP)			{		defense = (int)(defense * (1f + v.rate));			}
			}			
			return defense;
		}

		public static int HealValue(int heal,Status[] effects)
		{
			foreach(Status v in effects)
			{
				if(v.type == SPECIAL_EFFECT.HEAL_DOWN)		{		heal = (int)(heal * (1f - v.rate));			}
				if(v.type == SPECIAL_EFFECT.HEAL_UP)		{		heal = (int)(heal * (1f + v.rate));			}
			}			
			return heal;
		}
		
		public static int CriticalValue(int critical,Status[] effects)
		{
			foreach(Status v in effects)
			{
				if(v.type == SPECIAL_EFFECT.CRITICAL_DOWN)		{		critical = (int)(critical * (1f - v.rate));			}
				if(v.type == SPECIAL_EFFECT.CRITICAL_UP)		{		critical = (int)(critical * (1f + v.rate));			}
			}			
			return critical;
		}
	}
}
