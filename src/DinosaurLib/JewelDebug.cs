/*
 * Debug command adding 5000 jewels to the player's status info, as its menu label states.
 */
using UnityEngine;
namespace DinosaurLib
{
	public class JewelDebug : DebugCommander
	{
        public override void Take()
        {
            DApiReceiverData.playerData.statusInfo.jewels += 5000;
        }
        public override string name
        {
            get
            {
                return "jewel 5000 add";
            }
        }
	}
}
