/*
 * Fills a treasure reward icon from a 1-based treasure id: id 3 reads entry 2 of the treasure
 * master list for the name and shows sprite "Icon_Battle_Battle_TreasureBox03".
 */
using UnityEngine;
using DinosaurLib;
namespace Battle
{
    public class RewardTreasureIcon : MonoBehaviour
    {
        public const string PREFAB_PATH = "Prefab/Battle/RewardTreasureIcon";

        public UISprite image;

        public UILabel name;

        const string TreasureImage = "Icon_Battle_Battle_TreasureBox{0:d2}";
        public void Initalize(int id)
        {
            var data = DApiReceiverData.mastermTreasureLists[id-1];
            image.spriteName = string.Format(TreasureImage, id);
            name.text = data.name;            
        }

    }




}
