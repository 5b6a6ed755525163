/*
 * Fills a reward stone icon from a stone detail id. It searches every stone group in the master
 * data for that id, then uses the group's kind to choose the sprite and the detail's name for the
 * label.
 */
using UnityEngine;

namespace Battle
{
    public class RewardStoneIcon:MonoBehaviour
    {
        public const string PREFAB_PATH = "Prefab/Battle/RewardStoneIcon";

        public UISprite image;

        public UILabel number;

        public UILabel name;

        UISprite bg;

        const string NUMBER_LABEL = "{0}×{1}";
        
        const string StoneImage = "Icon_Battle_Battle_Stone{0:d2}";
        public void Initalize(int id,int count)
        {
            int kind = 0;
            DinosaurLib.MasterStoneDetail masterStoneDetail = null;
            // The inner break stops at the matching detail, but the outer loop stops only once
            // kind is positive. For example, id 12 found in a group of kind 3 makes the sprite
            // "Icon_Battle_Battle_Stone03".
            for (int i = 0; i < DinosaurLib.DApiReceiverData.masterStones.Length; i++)
            {
                DinosaurLib.MasterStone masterStone = DinosaurLib.DApiReceiverData.masterStones[i];
                for (int j = 0; j < masterStone.items.Length; j++)
                {
                    masterStoneDetail = masterStone.items[j];
                    if (id == masterStoneDetail.id)
                    {
                        kind = masterStone.kind;
                        break;
                    }
                }
                if (kind > 0)
                {
                    break;
                }
            }
            // masterStoneDetail stays null only when there are no stone groups or every group's
            // items array is empty.
            if (masterStoneDetail != null)
            {
                image.spriteName = string.Format(StoneImage, kind);
                number.text = "×" + count;
                name.text = masterStoneDetail.name;
            }
            else
            {
                image.enabled = false;
                number.enabled = false;
            }
        }

    }
}
