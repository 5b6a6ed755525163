/*
 * Debug command that marks the current expansion as ended, raises the expansion number by one up
 * to a cap of 5, and then quits the application.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace DinosaurLib
{
	public class AllExpansiondedDebug : DebugCommander
	{
        public override void Take()
        {
			DApiReceiverData.playerData.expansionInfo.status = (int)ExpansionState.End;
			// At 5 or above the method returns here, so the status change still applies but the
			// increment and the quit are skipped.
			if( DApiReceiverData.playerData.expansionInfo.no >= 5 )return;
			DApiReceiverData.playerData.expansionInfo.no++;
            Application.Quit();
		}


		IEnumerator AppendExpandObstableDataServer( int no )
		{
			MapData mapData = new MapData();
			CMapMakerWithServer mapMaker = this.gameObject.AddComponent<CMapMakerWithServer>();
			yield return StartCoroutine( mapMaker.AppendExpandObstableDataServer( no+1, appendRec ) );
		}

		private void appendRec( bool a ){}

		public override string name
        {
            get
            {
				return string.Format( "1 Expand({0})", DApiReceiverData.playerData.expansionInfo.no );
            }
        }
    }
}
