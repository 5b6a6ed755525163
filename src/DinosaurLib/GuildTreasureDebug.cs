/*
 * Debug command that resets the guild data's recieveTreasureId field to 0 each time it is taken.
 */
using UnityEngine;
namespace DinosaurLib
{
    public class GuildTreasureDebug : DebugCommander
    {
        public override void Take()
        {
            DApiReceiverData.playerData.guildData.recieveTreasureId = 0;
        }
        public override string name
        {
            get
            {
                return "GuildTreasure Reset";
            }
        }
    }
}
