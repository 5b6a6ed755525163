/*
 * Debug command that adds one storage treasure for every treasure master, each with a view count
 * of 0, then refreshes the main GUI's storage number.
 */
using UnityEngine;
using System.Collections.Generic;
namespace DinosaurLib
{
	public class TreasureDebug : DebugCommander
	{
        public override void Take()
        {
            // 宝箱倉庫への保存
            if (DApiReceiverData.playerData.havingStorageTreasures == null) {
                // The list is created only when absent; existing entries are kept, so repeated
                // presses add the same masters again.
                DApiReceiverData.playerData.havingStorageTreasures = new List<MapItemData>();
            }

            MapItemData mapItemData;
            foreach (DinosaurLib.MastermTreasure val in DApiReceiverData.mastermTreasureLists) {
                mapItemData = new MapItemData();
                mapItemData.masterId = val.id;
                mapItemData.viewCnt = 0;
                DApiReceiverData.playerData.havingStorageTreasures.Add (mapItemData);
            }

            MainGUI.GetMainGUI().SetEggStorageNumber();
        }
        public override string name
        {
            get
            {
                return "treasure add";
            }
        }
    }
}
