/*
 * Spawns and plays short battle word effects: combo, lucky, defend and egg acquired. ShowSpEffect
 * loads the prefab for a TYPE, places it under the manager's attack effect area, and calls
 * PlaySpEffect to pick the word sprite. Start then hooks the object's tween so the object destroys
 * itself when that tween ends.
 */
using UnityEngine;
using DinosaurLib;
namespace Battle
{
    public class SpKillEffect : MonoBehaviour
    {
        /// <summary>
        /// Indexed by (int)TYPE, as PREFAB_PATHS is, so the order of entries here, in PREFAB_PATHS
        /// and in the enum must stay the same.
        /// </summary>
        private static readonly string[] TYPE_NAME = new string[]
        {
            "Icon_Battle_Battle_WordCOMBO",
            "Icon_Battle_Battle_WordLUCKY",
            "Icon_Battle_Battle_WordDEFEND",
            "Icon_Battle_Battle_WordEggAcquiered{0}",
        };

        private static readonly string[] PREFAB_PATHS = new string[]
        {
            "Prefab/Battle/SpKillEffect/SpKillCombo",
            "Prefab/Battle/SpKillEffect/SpKillLucky",
            "Prefab/Battle/SpKillEffect/SpKillDefend",
            "Prefab/Battle/SpKillEffect/SpKillEffect",
        };

        public enum TYPE
        {
            COMMBO,
            LUCKY,
            DEFE,
            ACQU,
        }
        const float Z_INDEX = -30;
        const string PREFAB_PATH = "Prefab/Battle/SpKillEffect/SpKillEffect";

        void Start()
        {


			// A UITweener must exist on this object or on a child. Its onFinished is set to
			// destroy the whole effect, so the effect is removed when the tween finishes.
			UITweener targetAnimation = this.GetComponent<UITweener>();
            if (targetAnimation == null)
            {
				targetAnimation = this.gameObject.GetComponentInChildren<UITweener>();
            }
			EventDelegate.Set(targetAnimation.onFinished, onFinishDragonMove);


        }

		void onFinishDragonMove()
		{
			Destroy(this.gameObject);
		}

        public static void DropEgg(Egg.RARE_LEVEL rareLevel, Vector3 pos)
        {

        }

        public static void ShowSpEffect(TYPE type, Vector3 pos)
        {
            GameObject prefab = Instantiate(Resources.Load(PREFAB_PATHS[(int)type])) as GameObject;
            prefab.transform.parent = Manager.instance._attackEffectArea.transform;
            // Only x and y come from pos; z is always set to Z_INDEX (-30), whatever pos holds.
            Vector3 spEffectPos = new Vector3(pos.x, pos.y, Z_INDEX);
            prefab.transform.localPosition = spEffectPos;
            prefab.transform.localScale = Vector3.one;
            var sp = prefab.GetComponent<SpKillEffect>();
            sp.PlaySpEffect(type);
        }

        public void PlaySpEffect(TYPE type)
        {
            var sprite = gameObject.GetComponent<UISprite>();
            if (sprite == null)
            {
                sprite = gameObject.GetComponentInChildren<UISprite>();
            }

            //TECH:スプライト名設定
            string spriteName = string.Empty;
            // DEFEND and ACQU get a per-language sprite name; ACQU shows the plain "acquired"
            // word, number 1 (as Acquier.Type.ACOQUIRED).
            if (type == TYPE.DEFE || type == TYPE.ACQU)
            {
                // The DEFEND name has no placeholder, so formatting it with 1 leaves it unchanged
                // before the language lookup.
                spriteName = DinosaurLib.Util.SetImageLanguage(string.Format(TYPE_NAME[(int)type], 1));
            }
            else
            {
                spriteName = TYPE_NAME[(int)type];
            }
            sprite.spriteName = spriteName;
        }

    }

}
