/*
 * Debug command adding 1,000,000 to the player's total experience each time it is taken.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class ExpDebug : DebugCommander
	{
        public override void Take()
        {
            DApiReceiverData.playerData.totalExp += 1000000;
        }
        public override string name
        {
            get
            {
                return "exp add";
            }
        }
    }
}
