/*
 * Holds per-battle data: BattleInfo groups the area, stage and setting records, and
 * BattleStageInfoTransaction keeps the running counters of the current stage.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle {
public class BattleInfo{

    public int no { get; set; }
    public BattleAreaInfo masterBattleAreaInfo { get; set; }
	public BattleAreaInfoData battleAreaInfoData { get; set; }
	public BattleStageInfo[] battleStageInfos { get; set; }
	public BattleSettingInfo battleSettingInfo { get; set; }

    public static int CalClearAreaId()  {
        return DApiReceiverData.playerData.clearAreaId;
    }
}

public class BattleStageInfoTransaction {
	public int nowStage  { get; set; }
	public int nowTurn  { get; set; }
	public int eggCount  { get; set; }
	public int treasureCount  { get; set; }

    /// <summary>
    /// Resets the counters for a new stage; turns count from 1, eggs and treasures from 0.
    /// </summary>
    public void Init(int stage){
        nowStage = stage;
        nowTurn = 1;
        eggCount = 0;
        treasureCount = 0;
    }
}
}
