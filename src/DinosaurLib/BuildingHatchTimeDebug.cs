/*
 * Debug command that overwrites the hatching time of every dinosaur master and the build time of
 * every habitat master with 10, matching its 10s label.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class BuildingHatchTimeDebug : DebugCommander
	{
        public override void Take()
        {
            foreach (var item in DApiReceiverData.dinosaurMasters)
            {
                item.hatchingTime = 10;
            }
            foreach (var item in DApiReceiverData.masterHabitatLists)
            {
                item.buildTime = 10;
            }
        }

        public override string name
        {
            get
            {
                return "Timer 10s mode";
            }
        }
    }
}
