/*
 * Exercises dinosaur breeding. Start loads all master data and the breeding master for clearAreaId
 * and level. The buttons reload that breeding master, call ErrorDragon for the two base species,
 * or run DinosaurBreed many times and log how often each result species appeared. Access failures
 * are routed by name to MFailReceiver, which only logs them. The tally depends on dinosaurMasters
 * being loaded and on result ids being one-based.
 */
using UnityEngine;
using CielaSpike;
using DinosaurLib;
using DinosaurLib.Battle;

public class BreedSample : MonoBehaviour
{
	
	#region member

	public GameObject _bee;
	public int count = 0;
	public int _beeCount = 0;
	public int baseA_DinosaurMasId = (int)DinosaurID.ダイアウルフ;
	public int baseB_DinosaurMasId = (int)DinosaurID.ユーラオケラトプス;
	public int SuccessionCnt = 100;

	public int clearAreaId = 1;
	public int level = 100;
	public int leagueClass = (int)BreedCategoryID.LeagueClass_1;
	#endregion member
	
	// Use this for initialization
	void Start()
	{
		DinosaurLib.DApiAccess cDApiAccess = new DinosaurLib.DApiAccess(this.gameObject, "MFailReceiver");
		StartCoroutine(cDApiAccess.GetAllMasterData());
		// Both requests are started here without waiting on each other.
		this.StartCoroutineAsync(cDApiAccess.GetMasterBreed(clearAreaId, level));
	}
	
	private void MFailReceiver(DinosaurLib.DApiAccessResult p)
	{
		string setReceiveMsg = string.Format("MFailReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(setReceiveMsg);
	}
	
	private void OnGUI()
	{
		//外でガチャ語るため描画固定
		GUI.Label(new Rect(0,100, 100, 20), string.Empty + _beeCount);

		int buffY = 20;
		int posY = 50;
		int buttonH = 17;
		
		if (GUI.Button(new Rect(10, posY, 200, buttonH), "DinosaurBreed"))
		{
			DinosaurBreed();
		}

		posY += buffY;
		if (GUI.Button(new Rect(10, posY, 200, buttonH), "GetMasterBreed"))
		{
			GetMasterBreed();
		}
		
		posY += buffY;
		if (GUI.Button(new Rect(10, posY, 200, buttonH), "ErrorDragon"))
		{
			ErrorDragon();
		}
	}

	private void DinosaurBreed()
	{
		// There is one counter per master species, indexed by master id minus one.
		int[] result = new int[DinosaurLib.DApiReceiverData.dinosaurMasters.Length];
		
		// The shared league info is replaced by one that carries only the inspector's leagueClass,
		// before any breeding run.
		DinosaurLib.DApiReceiverData.leagueInfo = new ArenaBattle.LeagueInfo();
		DinosaurLib.DApiReceiverData.leagueInfo.infoBase = new ArenaBattle.LeagueInfoBase();
		DinosaurLib.DApiReceiverData.leagueInfo.infoBase.leagueClassId = this.leagueClass;
		
		for (int cnt = 0; cnt < this.SuccessionCnt; cnt++)
		{
			

			// New parents with exp 20 are built on every trial, so every trial starts from the
			// same inputs.
			DinosaurData baseDinoA = new DinosaurData();
			DinosaurData baseDinoB = new DinosaurData();
			baseDinoA.dinosaurMasId = this.baseA_DinosaurMasId;
			baseDinoA.exp = 20;
			baseDinoB.dinosaurMasId = this.baseB_DinosaurMasId;
			baseDinoB.exp = 20;

			DinosaurLib.DinosaurCombination.ResultBreeding  resultDinosaur = DinosaurLib.DinosaurCombination.DinosaurBreed(baseDinoA, baseDinoB, this.level, false);
			int resultMasId = resultDinosaur.resultDragonId;
			// A result id of 1 increments result[0]. An id of 0, or one above the master count,
			// throws IndexOutOfRangeException.
			result[(resultMasId-1)]++;
		}
		
		for (int i = 0; i < result.Length; i++)
		{
			// Only species seen at least once are logged. For example, 100 trials split 70/30 give
			// two lines.
			if (result[i] > 0)
			{
				MasterDinosaur masDino = DinosaurLib.DApiReceiverData.dinosaurMasters[i];
				// Placeholder {0} is the count, even though it is printed last.
				string msg = string.Format( "DinosaurBreedTotal baseA_MasId {1} baseB_MasId {2} resultMasId {3} レア度:{4} count {0} ",
					   result[i], this.baseA_DinosaurMasId,this.baseB_DinosaurMasId, i+1,masDino.rareLevel);
				DebugPlayMode.Log(msg);
			}
		}
		

		
	}
	
	private void GetMasterBreed()
	{
		DinosaurLib.DApiAccess cDApiAccess = new DinosaurLib.DApiAccess(this.gameObject, "MFailReceiver");
		this.StartCoroutineAsync(cDApiAccess.GetMasterBreed(clearAreaId, level));
	}
	
	private void ErrorDragon()
	{
		int result = DinosaurLib.DinosaurCombination.ErrorDragon(this.baseA_DinosaurMasId, this.baseB_DinosaurMasId);
		DebugPlayMode.Log("DinosaurBreed result:" + result);
	}
	
	
}
