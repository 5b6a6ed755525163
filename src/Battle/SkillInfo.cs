/*
 * Shows the name and description of a battle skill, looked up by 1-based number (no 2 reads
 * masterBattleSkills[1]). The live instance is exposed statically from Awake until the object is
 * destroyed.
 */
using UnityEngine;

namespace Battle
{
    public class SkillInfo : MonoBehaviour
    {
        public UILabel name;
        public UILabel info;

        public static SkillInfo instance { get; private set; }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            instance = null;
        }

        public static SkillInfo GetInstance()
        {
            return instance;
        }
   

        public void Initalize(int no)
        {
            var data = DinosaurLib.DApiReceiverData.masterBattleSkills[no - 1];
            name.text = data.name;
            info.text = data.info;
        }
    }
}
