/*
 * Debug command that adds 50 to the Lv1 stone count and 10 to the Lv4 count in every stone data
 * entry.
 */
using UnityEngine;
namespace DinosaurLib
{
    public class StoneDebug : DebugCommander
    {
        public override void Take()
        {
            StoneData[] stoneData = DApiReceiverData.playerData.stoneData;
            // A null stone array is skipped, so the command does nothing for a player without
            // stone data.
            if (stoneData != null) {
                foreach (var sd in stoneData) {
                    sd.stoneDetail [(int)StoneManager.StoneKind.Lv1].count += 50;
                    sd.stoneDetail [(int)StoneManager.StoneKind.Lv4].count += 10;
                }
            }
        }
        public override string name
        {
            get
            {
                return "Stone Lv1 50 Lv4 10 add";
            }
        }
    }
}
