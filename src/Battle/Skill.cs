/*
 * Turns a dinosaur's battle skill master data into a SkillDetial and shows skill titles on a
 * label. GetSkillIDFromDragon fetches the BattleSkill for a dinosaur id. SetDragonSkill unpacks
 * that skill's first detail record according to its kind, and SkillPower scales an attack value by
 * the unpacked rate. The component makes itself reachable through a static instance set in Start.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
    public class Skill : MonoBehaviour
    {
        public const string SKILL_CUTIN_DINOSAUR_1ST = "CutIn_Chr{0:d3}_1st_ssa";
        public const string SKILL_CUTIN_DINOSAUR_2ND = "CutIn_Chr{0:d3}_2nd_ssa";
        public const string SKILL_CUTIN_NAME = "CutIn_SkillNamePlate_ssa";
        public const string SKILL_SPE = "CutIn_SpeedEffect_ssa";

        /// <summary>
        /// Public Vector3 fields on a MonoBehaviour are serialized, so values set in the inspector
        /// replace these defaults. The player and enemy positions mirror each other on x.
        /// </summary>
        public Vector3 PLAYER_SKILL_POS = new Vector3(150f, 214f, -10f);
        public Vector3 ENEMY_SKILL_POS = new Vector3(-150f, 214f, -10f);


        /// <summary>
        /// Describes one use of a skill. Which fields get filled depends on the kind, and any field
        /// a kind does not set keeps its default of zero, false or null.
        /// </summary>
        public class SkillDetial
        {
            public BattleSkillKind kind;

            public bool attackSkill;

            public int attribute;

            public Range area;

            public int count;

            public string title;

            public float rate;

            public float[] hitInterval;

            public int remainCount;

            public int appearanceRate;

            public int status;
        }

        public enum Range
        {
            Normal = 1,//通常攻撃
            All,//全体
        }

        public UILabel titleLabel;

        BattleSkill _dragonSkill;

        public static Skill instance;


        public void Start()
        {
            // instance is set here and never cleared on destroy, so it keeps pointing at the last
            // Skill whose Start ran.
            instance = this;

        }

        /// <summary>
        /// Returns the dinosaur's battleSkill, or null when the master data has none. Callers must
        /// check for null before passing the result to SetDragonSkill, which reads
        /// skill.mSkillDetail[0] straight away.
        /// </summary>
        public static BattleSkill GetSkillIDFromDragon(int id)
        {
            MasterDinosaur masterDinosaur = Dinosaur.GetMasterData(id);
            if (masterDinosaur.battleSkill == null)
            {
                return null;
            }
            return masterDinosaur.battleSkill;
        }
        
        /// <summary>
        /// Only the first entry of mSkillDetail is read. For every known kind, aValue becomes the
        /// attribute, but the later values change meaning by kind: for kind 6, dValue is the
        /// appearance rate; for kind 7, bValue is skipped and cValue is the remaining count; for
        /// kind 8, fValue is the remaining count and eValue is the status.
        /// </summary>
        public SkillDetial SetDragonSkill(BattleSkill skill, bool isNormalBattle, bool isPlayer)
        {
            _dragonSkill = skill;
            var kind = (BattleSkillKind)skill.mSkillDetail[0].kind;
            var detail = new SkillDetial();
            detail.kind = kind;
            switch (kind)
            {
                case BattleSkillKind.SKILL_KIND_1_ACT_E_SG:
                    detail.area = Range.Normal;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = true;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;
                    break;
                case BattleSkillKind.SKILL_KIND_2_ACT_E_ALL:
                    detail.area = Range.All;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = true;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;
                    break;
                case BattleSkillKind.SKILL_KIND_3_HEAL_ALL:
                    detail.area = Range.All;
                    detail.attribute = skill.mSkillDetail[0].aValue; 
					detail.attackSkill = false;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;
                    break;
                case BattleSkillKind.SKILL_KIND_4_BC_UP:
                    detail.area = Range.Normal;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = true;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;
                    detail.remainCount = skill.mSkillDetail[0].dValue;
                    detail.appearanceRate = skill.mSkillDetail[0].eValue;
                    break;
                case BattleSkillKind.SKILL_KIND_5_CRITICAL_UP:
                    detail.area = Range.All;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = true;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;
                    detail.remainCount = skill.mSkillDetail[0].dValue;
			        detail.appearanceRate = skill.mSkillDetail[0].eValue;
                    break;
                case BattleSkillKind.SKILL_KIND_6_BB_UP_COUNT:             
                    detail.area = Range.All;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = true;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;
                    detail.appearanceRate = skill.mSkillDetail[0].dValue;
                    break;
                case BattleSkillKind.SKILL_KIND_7_ATTRIBUTE_ADD:
                    detail.area = Range.All;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = false;
                    detail.remainCount = skill.mSkillDetail[0].cValue;
                    detail.appearanceRate = skill.mSkillDetail[0].dValue;
                    break;
                case BattleSkillKind.SKILL_KIND_8_STATUS:
                    detail.area = Range.Normal;
                    detail.attribute = skill.mSkillDetail[0].aValue;
                    detail.attackSkill = true;
                    detail.count = skill.mSkillDetail[0].bValue;
                    detail.rate = skill.mSkillDetail[0].cValue;

                    // In a normal battle, a player's status skill lasts 1 count whatever fValue
                    // holds, while an enemy keeps fValue; outside normal battles both sides use
                    // fValue. For example, fValue 3 gives the player 1 and the enemy 3 in a normal
                    // battle.
                    var remainCount = skill.mSkillDetail[0].fValue;
                    if (isNormalBattle) {
                        remainCount = isPlayer? 1 : remainCount;
                    }
                    detail.remainCount = remainCount;

                    detail.appearanceRate = skill.mSkillDetail[0].dValue;
                    detail.status = skill.mSkillDetail[0].eValue;
                    break;
                default:
                    // An unknown kind is only logged. The returned detail still has kind set, and
                    // every other field stays at its default.
                    DebugPlayMode.LogError("SetDragonSkill 存在しないID ID:" + (int)kind);
                    break;
            }
            return detail;
            
        }

        public void EnemySkill(SkillDetial detail)
        {
            SetTitle(detail.title);
           
        }

        public void PlayerSkill(SkillDetial detail)
        {
            SetTitle(detail.title);
        }

        /// <summary>
        /// Multiplies and then truncates toward zero: rate 1.5 with attack 200 gives 300, and rate
        /// 1.25 with attack 3 gives 3.75, returned as 3.
        /// </summary>
        public static int SkillPower(SkillDetial detail, int attack)
        {
            return (int)(detail.rate * attack);
        }

        void SetCommon(string title)
        {
            SetTitle(title);
        }

        void SetTitle(string title)
        {
            titleLabel.text = title;
        }
    }
}
