using UnityEngine;
/// <summary>
/// ダメージエフェクト用スクリプト. prefab target = SpKillCombo, SpKillLucky, SpKillDefend
/// </summary>
namespace ArenaBattle
{
    public class SpKillEffect : MonoBehaviour
    {
        private const float Z_INDEX = -30f;

        private const string PREFAB_PATH = "Prefab/Arena/SpKillEffect/SpKillEffect";

        /// <summary>
        /// These values are used as indexes into TYPE_NAME and PREFAB_PATHS, so the order of all
        /// three must stay in step.
        /// </summary>
        public enum TYPE
        {
            COMMBO = 0,
            LUCKY = 1,
            DEFE = 2,
            ACQU = 3,
        }

        /// <summary>
        /// ACQU's {0} takes the egg's rank, 1 to 4 as in Acquier, and its language suffix is added
        /// when it is shown.
        /// </summary>
        private static readonly string[] TYPE_NAME = { "Icon_Battle_Battle_WordCOMBO",
            "Icon_Battle_Battle_WordLUCKY",
            "Icon_Battle_Battle_WordDEFEND" ,
            "Icon_Battle_Battle_WordEggAcquiered{0}" };

        private static readonly string[] PREFAB_PATHS = { "Prefab/Arena/SpKillEffect/SpKillCombo",
            "Prefab/Arena/SpKillEffect/SpKillLucky",
            "Prefab/Arena/SpKillEffect/SpKillDefend",
                "Prefab/Arena/SpKillEffect/SpKillEffect" };
        private void Start()
        {
            UITweener tweener = GetComponent<UITweener>();
            if (tweener == null)
            {
                tweener = gameObject.GetComponentInChildren<UITweener>();
            }
            // The effect destroys itself when its tween ends, so each prefab needs a UITweener on
            // itself or on a child.
            EventDelegate.Set(tweener.onFinished, onFinishDragonMove);
        }

        private void onFinishDragonMove()
        {
            Destroy(gameObject);
        }

        public static void ShowSpEffect(SpKillEffect.TYPE type, Vector3 pos)
        {
            GameObject go = Instantiate(Resources.Load(PREFAB_PATHS[(int)type])) as GameObject;
            go.transform.parent = ArenaBattleMain.instance._attackEffectArea.transform;
            Vector3 spPos = new Vector3 (pos.x, pos.y, Z_INDEX);
            go.transform.localPosition = spPos;
            go.transform.localScale = Vector3.one;
            go.GetComponent<SpKillEffect>().PlaySpEffect(type);
        }

        /// <summary>
        /// 指定された種類の画像をスプライトに設定する。
        /// </summary>
        public void PlaySpEffect(SpKillEffect.TYPE type)
        {
            UISprite sprite = gameObject.GetComponent<UISprite>();
            if (sprite == null)
            {
                sprite = gameObject.GetComponentInChildren<UISprite>();
            }
            string spName = string.Empty;
            // DEFEND and the egg-acquired word (shown at rank 1) have a language-specific image;
            // the other words use the same sprite in every language.
            if (type == TYPE.DEFE || type == TYPE.ACQU)
            {
                spName = DinosaurLib.Util.SetImageLanguage(string.Format(TYPE_NAME[(int)type], 1));
            }
            else
            {
                spName = TYPE_NAME[(int)type];
            }
            sprite.spriteName = spName;
        }
    }

}
