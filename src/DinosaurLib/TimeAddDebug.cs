/*
 * Debug command that adds 12 hours per press to a running offset, passes the total to DinoDateTime
 * and shows it in hours on the button.
 */
using UnityEngine;
namespace DinosaurLib
{
    public class TimeAddDebug : DebugCommander
    {
		private float addTime = 0f;
		private string buttonName = string.Format( "AddTime 0h" );

		public override void Take()
        {
			// The offset is cumulative and in seconds: two presses give 86400, shown as AddTime
			// 24h.
			addTime += 12 * 3600f;
            DinoDateTime.SetDebugAddTimeCnt(addTime);	
			float t = addTime / 3600f;
			buttonName = string.Format( "AddTime {0}h", t );
        }

        public override string name
        {
            get
            {
				return buttonName;
            }
        }
    }
}
