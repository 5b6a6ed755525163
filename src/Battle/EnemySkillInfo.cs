/*
 * Keeps the last awakened skill-name panel as a static instance and shows a battle skill's name in
 * its label.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
	public class EnemySkillInfo : MonoBehaviour
	{
		public static EnemySkillInfo instance { get; private set; }

		public UILabel name;

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			instance = null;
		}

		public static EnemySkillInfo GetInstance()
		{
			return instance;
		}

		public void Initalize( int no )
		{
			// no is one-based: skill 1 reads masterBattleSkills[0].
			BattleSkill sk = DinosaurLib.DApiReceiverData.masterBattleSkills[no-1];
			name.text = sk.name;
		}
	}
}
