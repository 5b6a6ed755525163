/*
 * Fills a reward egg icon for one dinosaur number. Awake caches the sprite of the child named
 * "base", Initalize sets the attribute thumbnail, egg sprite and "new" badge, and GetWidth reports
 * the icon's scaled width for layout.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
    public class RewardEggIcon : MonoBehaviour
    {
        public const string PREFAB_PATH = "Prefab/Battle/RewardEggIcon";

        public UISprite element;

        public UISprite newimage;

        public UISprite egg;

        UISprite bg;

        const string BG_PATH = "base";

        void Awake()
        {
            var targetObj = this.gameObject.transform.Find(BG_PATH).gameObject;
            bg = targetObj.GetComponent<UISprite>();
        }
        public void Initalize(int dragonNo, bool newItem)
        {
            var attributeNo = Dinosaur.GetAttributeId(dragonNo);
            element.spriteName = Dinosaur.AttributeIconName(attributeNo, Dinosaur.AttributeIconStatus.Thumbnail);
            egg.spriteName = Dinosaur.GetEggName(dragonNo);
            SetNewIcon(newItem);
        }

        void SetNewIcon(bool newItem)
        {
            if (newItem)
            {
                this.newimage.enabled = true;
            }
            else
            {
                this.newimage.enabled = false;
            }
        }


        /// <summary>
        /// Width is the base sprite's width times its local x scale, truncated: width 120 at scale
        /// 0.75 gives 90, and 101 at 0.75 gives 75.75, returned as 75. Awake must have run first.
        /// </summary>
        public int GetWidth() {
			float width = this.bg.width * this.bg.gameObject.transform.localScale.x;
            return (int)width;
        }

    }
}
