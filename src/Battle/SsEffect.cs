/*
 * Plays a one-shot sprite-studio cut-in animation; the battle warning is the only kind.
 * CreateObject instantiates the cached prefab as an inactive child of a root. Initalize loads the
 * animation for a kind and sets it to play once and destroy itself at the end. Play then activates
 * the object and starts the animation, so the calls must come in that order.
 */
using UnityEngine;
using DinosaurLib;
namespace Battle
{
    public class SsEffect : MonoBehaviour
    {
        public enum SS_KIND
        {
            BATTLE_WARNING,
        }

        public const string PRE_PATH = "Prefab/Battle/SsEffect";

        static readonly string[] SsName = new string[]
        {
            "BattleWarning_CutIn/assets/BattleWarning_ssa",
        };

        protected SsSprite _animationFile;

        static SsEffect prefab;

        void Awake()
        {
            _animationFile = GetComponent<SsSprite>();
        }

        public static SsEffect CreateObject(GameObject root, Vector3 pos)
        {
            if (prefab == null)
            {
                // The prefab is loaded once and kept in a static field for every later call.
                prefab = Resources.Load<SsEffect>(PRE_PATH);
            }
            SsEffect ssEffect = GameObject.Instantiate<SsEffect>(prefab);
            ssEffect.transform.parent = root.transform;
            ssEffect.transform.localPosition = pos;
            ssEffect.transform.localScale = Vector3.one;
            ssEffect.gameObject.SetActive(false);
            return ssEffect;
        }

        void Start()
        {
        }

        void Update()
        {
        }
        public void Initalize(SS_KIND ssKind, SsSprite.AnimationCallback finishAction)
        {
            // ssKind indexes SsName, so each SS_KIND member needs an entry at the same position.
            _animationFile.Animation = Util.MakeSsAnimation(SsName[(int)ssKind]);
            _animationFile._animeFrame = 0;
            _animationFile.PlayCount = 1;
            _animationFile.ResetAnimationStatus();
            _animationFile.DestroyAtEnd = true;
            _animationFile.AnimationFinished = finishAction;
        }

        public void Play()
        {
            this.gameObject.gameObject.SetActive(true);
            this._animationFile.Play();
        }
    }
}
