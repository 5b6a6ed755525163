/*
 * Debug command that sets the count of every held item in the player's item data to 99,
 * overwriting rather than adding.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class BattleItemMaxDebug : DebugCommander
	{
        public override void Take()
        {
            foreach (var item in DApiReceiverData.playerData.itemData.having)
            {
                item.value = 99;
            }
        }

        public override string name
        {
            get
            {
                return "BattleItemMax";
            }
        }
    }
}
