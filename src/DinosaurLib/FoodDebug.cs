/*
 * Debug command adding 500,000 foods to the player's status info each time it is taken.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class FoodDebug : DebugCommander
	{
        public override void Take()
        {
            DApiReceiverData.playerData.statusInfo.foods += 500000;
        }

        public override string name
        {
            get
            {
                return "foods add";
            }
        }
    }
}
