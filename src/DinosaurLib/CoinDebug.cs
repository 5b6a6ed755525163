/*
 * Debug command adding 50,000,000 coins to the player's status each time it is taken.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class CoinDebug : DebugCommander
	{
        public override void Take()
        {
            DApiReceiverData.playerData.statusInfo.coins += 50000000;
        }

        public override string name
        {
            get
            {
                return "50M coin add";
            }
        }
    }
}
