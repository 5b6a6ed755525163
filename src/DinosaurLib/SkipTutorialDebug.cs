/*
 * Debug command that sets the tutorial to its first-tutorial-finished event and records the
 * tutorial as ended, stamping the end time from DinoDateTime.
 */
using UnityEngine;
namespace DinosaurLib
{
    public class SkipTutorialDebug : DebugCommander
    {
        public override void Take()
        {
            TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
            DApiReceiverData.playerData.tutorialEnd = 1;
            DApiReceiverData.playerData.tutorialEndeTime = DinoDateTime.GetDinosaurPstTime(false);
        }
        public override string name
        {
            get
            {
                return "skip tutorial";
            }
        }
    }
}
