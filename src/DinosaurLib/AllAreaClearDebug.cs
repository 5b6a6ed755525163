/*
 * Debug command that raises the player's cleared-area index by one per press and marks every area
 * below that index as cleared once, updating its button label with the new index.
 */
using UnityEngine;

namespace DinosaurLib
{
	public class AllAreaClearDebug : DebugCommander
	{
		string buttonName = string.Format( "AreaClear" );

        public override void Take()
        {
			DApiReceiverData.playerData.clearAreaId++;

			// Clamps to the area count, so with 5 areas the index stops at 5 and the loop below
			// never indexes past the array.
			if( DApiReceiverData.playerData.clearAreaId >= DApiReceiverData.playerData.battleAreaInfoDatas.Length )DApiReceiverData.playerData.clearAreaId = DApiReceiverData.playerData.battleAreaInfoDatas.Length;

            for( int i = 0; i < DApiReceiverData.playerData.clearAreaId; i++ )
            {
				DApiReceiverData.playerData.battleAreaInfoDatas[i].clearCnt = 1;
			}

			buttonName = string.Format( "AreaClear({0})", DApiReceiverData.playerData.clearAreaId );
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
