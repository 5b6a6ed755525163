/*
 * Debug command adding 5 to the player's current energy per press, with no upper cap applied here.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class EnergyDebug : DebugCommander
	{
        public override void Take()
        {
            DApiReceiverData.playerData.nowEnergy += 5;
        }

        public override string name
        {
            get
            {
                return "energy add";
            }
        }
    }
}
