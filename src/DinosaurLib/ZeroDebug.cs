/*
 * Debug command that sets the player's jewels, coins, foods and current energy all to 0, the
 * opposite of the adding commands.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class ZeroDebug : DebugCommander
	{
        public override void Take()
        {
            DApiReceiverData.playerData.statusInfo.jewels = 0;
            DApiReceiverData.playerData.statusInfo.coins = 0;
            DApiReceiverData.playerData.statusInfo.foods = 0;
            DApiReceiverData.playerData.nowEnergy = 0;
        }

        public override string name
        {
            get
            {
                return "Zero";
            }
        }
    }
}
