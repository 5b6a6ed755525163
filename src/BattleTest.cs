/*
 * Simulates battle-crystal drops turn by turn for one area and one dragon, and writes the results
 * to a log file as comma-separated rows, using two rules side by side. Start loads all master
 * data. The on-screen button then requests the area's stage info, and its callback runs the
 * server-driven calculation followed by the inspector-driven one. Both calculations read the
 * dragon from the shared master list by dragonId, so master data must arrive before the button is
 * pressed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 戦闘テストスクリプト<br />
/// シーンに貼り付けて使用
/// </summary>
public class BattleTest : MonoBehaviour
{
	/// <summary>
	/// Both calculations and the separator line between them write to this same file name.
	/// </summary>
	private const string FileName = "BattleCal.txt";				// 出力ファイル名
	
	public int areaId = 1;				// エリアID
	/// <summary>
	/// This is the number of data rows each calculation writes under its header; 0 writes only the
	/// headers.
	/// </summary>
	public int turnCount = 20;			// 何ターンまで計算するか
	/// <summary>
	/// This is one-based, because it is read as dinosaurMasters[dragonId - 1]. A value of 1 selects
	/// the first master entry, and 0 or a value past the list length throws.
	/// </summary>
	public int dragonId = 1;			// ドラゴンID
	
	// 新方式用
	public int	newJudgeCount = 2;		// 戦闘１回での判定回数
	public float	newDrop = 50f;		// エリアのドロップ率
	/// <summary>
	/// This is subtracted from the new drop rate after each turn. For example, 50 falls to 48.5, 47
	/// and so on; row 34 uses 0.5, and from row 35 on the rate is clamped to 0.
	/// </summary>
	public float	newCrystalReductionRate = 1.5f;		// クリスタル減算率

	// Use this for initialization
	void Start ()
	{
		DinosaurLib.DApiAccess cDApiAccess = new DinosaurLib.DApiAccess(this.gameObject, string.Empty);
		StartCoroutine(cDApiAccess.GetAllMasterData());
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
    private void OnGUI()
    {
		// テスト用モード周り
		GUI.Label(new Rect(0, 100, 100, 20), string.Empty );
		int buffY = 20;
		int posY = 0;
		int buttonH = 17;
		int buttonX = 10;
		int buttonW = 200;
		posY += buffY;
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "エリア情報取得"))
		{
			// The request runs as a coroutine so that drawing is not blocked while it waits.
			StartCoroutine(GetStageInfo());
		}
    }

	/// <summary>
    /// エリア情報取得
    /// </summary>
	private IEnumerator GetStageInfo()
	{
		// Each press adds a new access component to this object. Its result is routed by method
		// name to StageInfoReceiver.
		DinosaurLib.DApiAccess cAccess = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		cAccess.SetSendMsg(this.gameObject, "StageInfoReceiver");
		yield return StartCoroutine(cAccess.GetStageInfo(areaId));
	}
	
	/// <summary>
    /// エリア情報取得コールバック
    /// </summary>
	private void StageInfoReceiver(DinosaurLib.DApiAccessResult result)
	{
		// Any code other than RECEV_OK is ignored, and nothing is written.
		if (result.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK)
		{
			// The old calculation takes its drop and reduction rates from this info; the new one
			// uses the inspector values instead.
			Battle.BattleInfo cBattleInfo = (Battle.BattleInfo)result.apiObjData;
			
			// 従来方式
			OldStyleBattleCal(cBattleInfo);
	
			// 新方式
			FileLog.FileWrite(FileName, "ーーーーーーーー新方式ーーーーーーーー");
			NewBattleCal(cBattleInfo);

		}
	}
	
	/// <summary>
    /// 従来方式
    /// </summary>
    private void OldStyleBattleCal(Battle.BattleInfo info)
    {
		DinosaurLib.MasterDinosaur cDino = DinosaurLib.DApiReceiverData.dinosaurMasters[dragonId - 1];
		FileLog.FileWrite(FileName, string.Format("エリア:{0} ドラゴン:{1}", areaId, cDino.name));
		// The header has no placeholders, so it is written exactly as given.
		FileLog.FileWrite(FileName, string.Format("ターン数,BCエリアドロップ率,アイテムによる補正率,BCエリア減算率,減算後BC取得率,クリスタル取得数", 
			new object[] 
		{
		}));
		
		// The rate starts at the area's master drop rate. Each turn makes one check per
		// normal-attack frame, so a dragon with 3 frames gets 0 to 3 crystals per turn.
		float fDorop = (float)info.masterBattleAreaInfo.battleCrystalDropRate;
		float reductionRate = 0f;
		int crystalCount = 0;
		for(int cnt = 0; cnt < this.turnCount; cnt++)
		{
			// The count is reset so that each row holds only that turn's crystals.
			crystalCount = 0;

			for (int i = 0; i < cDino.normalAttackFrame.Length; i++)
			{
				// BC取得判定
				bool bret = Battle.ButtleCrystal.JudgmentDrop(fDorop);
				if (bret)
				{ 
					crystalCount++;
				}
			}

			string buf = string.Format("{0},{1},{2},{3},{4},{5}", 
				new object[] 
			{
				cnt+1, info.masterBattleAreaInfo.battleCrystalDropRate, 0, reductionRate, fDorop, crystalCount
			});
			FileLog.FileWrite(FileName, buf);
			
			// The rate shrinks only after the row is logged. For example, a rate of 10 with a
			// reduction of 3 logs 10, 7, 4, 1 and then 0 after the clamp.
			reductionRate += (float)info.masterBattleAreaInfo.crystalReductionRate;
			fDorop -= (float)info.masterBattleAreaInfo.crystalReductionRate;
			if (fDorop < 0)
			{
				fDorop = 0;
			}
		}
    }
	
	/// <summary>
    /// 新方式
    /// </summary>
    private void NewBattleCal(Battle.BattleInfo info)
    {
		DinosaurLib.MasterDinosaur cDino = DinosaurLib.DApiReceiverData.dinosaurMasters[dragonId - 1];
		
		FileLog.FileWrite(FileName, string.Format("エリア:{0} ドラゴン:{1}", areaId, cDino.name));
		FileLog.FileWrite(FileName, "ターン数,BCエリアドロップ率,アイテムによる補正率,BCエリア減算率,減算後BC取得率,判定回数,クリスタル取得数" );
		
		float fDorop = this.newDrop;
		float reductionRate = 0f;
		int crystalCount = 0;
		for(int cnt = 0; cnt < this.turnCount; cnt++)
		{
			crystalCount = 0;

			for (int i = 0; i < cDino.normalAttackFrame.Length; i++)
			{
				// The checks per turn are frames × newJudgeCount, so 3 frames and 2 checks give up
				// to 6 crystals per turn.
				for (int j = 0; j < this.newJudgeCount; j++)
				{
					// BC取得判定
					bool bret = Battle.ButtleCrystal.JudgmentDrop(fDorop);
					if (bret)
					{ 
						crystalCount++;
					}
				}
			}

			// Column two is always the starting rate newDrop, while column five is the rate
			// actually used this turn.
			string buf = string.Format("{0},{1},{2},{3},{4},{5},{6}", 
				new object[] 
			{
				cnt+1, this.newDrop, 0, reductionRate, fDorop, this.newJudgeCount, crystalCount
			});
			FileLog.FileWrite(FileName, buf);
			
			reductionRate += this.newCrystalReductionRate;
			fDorop -= this.newCrystalReductionRate;
			if (fDorop < 0)
			{
				fDorop = 0;
			}
		}
    }
}
