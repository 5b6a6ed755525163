/*
 * Fills a reward item icon. Awake caches the "base" child sprite, Initalize shows the item's
 * sprite, master name, count and "new" badge, and GetWidth returns the scaled width the same way
 * the egg icon does.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
    public class RewardItmeIcon : MonoBehaviour
    {
        public const string PREFAB_PATH = "Prefab/Battle/RewardItmeIcon";

        public UISprite image;

        public UISprite newimage;

        public UILabel number;

        public UILabel name;

        UISprite bg;

        const string NUMBER_LABEL = "{0}×{1}";

        const string ItemImage = "Icon_Battle_Battle_Item{0:d2}";

        const string BG_PATH = "base";

        bool _newItem;

        void Awake()
        {
            var targetObj = this.gameObject.transform.Find(BG_PATH).gameObject;
            bg = targetObj.GetComponent<UISprite>();
        }
        public void Initalize(int itemNo, int number, bool newItem)
        {
            // Item numbers are 1-based: itemNo 5 gives sprite "Icon_Battle_Battle_Item05" and the
            // name of masterBattleItems[4]. Zero or a negative number hides the image and clears
            // the count, but leaves the name label as it was.
            if (itemNo > 0)
            {
                image.spriteName = string.Format(ItemImage, itemNo);
                name.text = DApiReceiverData.masterBattleItems[itemNo - 1].name;
                this.number.text = "×" + number;
                SetNewIcon(newItem);
            }
            else
            {
                image.enabled = false;
                this.number.text = string.Empty;
                SetNewIcon(newItem);
            }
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

        public int GetWidth()
        {   
			float width = this.bg.width * this.bg.gameObject.transform.localScale.x;
            return (int)width;
        }

    }
}
