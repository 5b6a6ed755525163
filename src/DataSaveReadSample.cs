/*
 * Test screen for saving and loading player data on the device and on the server. Start loads all
 * master data. The buttons record or read the game-end time locally, download or upload the whole
 * player state held in DApiReceiverData, run first-time player setup, and call the tips,
 * effect-measure and motion-data helpers. The deep-copy button builds one object of each map type
 * and clones them. Server failures reach MFailReceiver by name, which only logs them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DinosaurLib;
using CielaSpike;


/// <summary>
/// データ読み書きサンプル<br />
/// シーンに貼り付けて使用
/// </summary>
public class DataSaveReadSample : MonoBehaviour
{
	#region member
	
	public GameObject _bee;
	public int count = 0;
	public int _beeCount = 0;

	public int playerId = 1; //プレーヤーID
	public int eraId = 1; //エリアID
	
	#endregion member
	
	void Start ()
	{
		// SetMotionDinoData later passes dinosaurMasters, so master data should be loaded before
		// that button is used.
		DinosaurLib.DApiAccess cDApiAccess = new DinosaurLib.DApiAccess(this.gameObject, "MFailReceiver");
		StartCoroutine(cDApiAccess.GetAllMasterData());
	}

	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
    private void OnGUI()
    {
		// The first button sits at y = 20, and each button after it is buffY (20 px) lower.
		int buffY = 20;
		int posY = 0;
		int buttonH = 17;
		int buttonX = 10;
		int buttonW = 230;
		
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "SetGameEndDatetime"))
		{
			SetGameEndDatetime();
		}
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "GetGameEndDatetime"))
		{
			GetGameEndDatetime();
		}
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "ServerRecev"))
		{
			ServerRecev();
		}
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "ServerSend"))
		{
			 ServerSend();
		}
		posY += buffY;
		
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "game init"))
		{
			PlayerStatusInfo_init();
		}
		posY += buffY;
		
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "PlayerDataAppendInit"))
		{
			PlayerDataAppendInit();
		}
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "GetTipsInfo"))
		{
			 GetTipsInfo();
		}
		
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "EffectMeasureDataSaveToDevice"))
		{
			DinoStorageDataAccess.EffectMeasureDataSaveToDevice();
		}
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "EffectMeasureDataReadFromDevice"))
		{
			DinoStorageDataAccess.EffectMeasureDataReadFromDevice(100);
		}
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "SetMotionDinoData"))
		{
			DinoStorageDataAccess.SetMotionDinoData(DinosaurLib.DApiReceiverData.dinosaurMasters);
		}
		
		posY += buffY;
		
		if (GUI.Button(new Rect(buttonX, posY, buttonW, buttonH), "deep copy"))
		{
			// 生成
			List<HabitatData>habitatDataLists = new List<HabitatData>();
			HabitatData habi = new HabitatData();		
			habi.no = 1;
			habi.masterId = 5;
			habi.posX = 1.1f;
			habi.posZ = 1.3f;
			habi.status = MapObjectStatus.BUILD_ENDED;
			habi.buildBeginDateTime = new System.DateTime(2000,2,1);
			habi.buildSpeedUpTime = 0;
			habi.savingCoin = 100;
			habi.eventTime = new System.DateTime(2000,3,1);
			habi.dinosaurNo = new List<DateTime>();
			DateTime dinoDataTime = new System.DateTime(2000,1,1);
			habi.dinosaurNo.Add(dinoDataTime);
			habitatDataLists.Add(habi);
			
			// The clone is taken before the source's masterId changes from 5 to 0.
			HabitatData[] habitatDataListsClone = DinosaurLib.Util.CloneDeep(habitatDataLists.ToArray());
			
			// If CloneDeep copies the object graph, the log prints 5; if the clone shares the
			// source object, it prints 0.
			habi.masterId = 0;
			DebugPlayMode.Log("deep copy test habi2.masterid:" + habitatDataListsClone[0].masterId);
			
			// 生成
			List<DinosaurData> dinosaurDatas = new List<DinosaurData>();
			DinosaurData dinosaur1 = new DinosaurData();
			dinosaur1.dinosaurMasId = 5;
			dinosaur1.dinosaur_name = "dino name";
			dinosaur1.exp = 200;
			dinosaur1.habitatNo = 5;
			dinosaur1.no = new System.DateTime(2001,2,1);
			dinosaur1.status = DinosaurStatus.WakeUp;
			dinosaurDatas.Add(dinosaur1);
			
			// 生成
			List<DecorationData>decorationDataLists = new List<DecorationData>();
			DecorationData decoration1 = new DecorationData();
			decoration1.no = 1;
			decoration1.masterId = 5;
			decoration1.posX = 1.1f;
			decoration1.posZ = 1.3f;
			decoration1.status = MapObjectStatus.BUILD_ENDED;
			decoration1.buildBeginDateTime = new System.DateTime(2000,2,1);
			decorationDataLists.Add(decoration1);
			
			// 生成
			List<NestData>nestDataLists= new List<NestData>();
			NestData nest1 = new NestData();		
			nest1.no = 1;
			nest1.masterId = 5;
			nest1.posX = 1.1f;
			nest1.posZ = 1.3f;
			nest1.status = MapObjectStatus.BUILD_ENDED;
			nest1.buildBeginDateTime = new System.DateTime(2000,2,1);
			nest1.dinosaurDatas = new List<NestItem>();
			NestItem itemD = new NestItem();
			itemD.dinosaurMasId = 1;
			// The nest item carries a nested list, so the deep copy also covers lists inside list
			// elements.
			itemD.getDinosaurKind = (int)EnumDataStatus.PLAYER_VIEW_FACTORY_LAB_INDEX;
			itemD.hatching = 1;
			itemD.hatchingBeginDateTime = new System.DateTime(2000,3,1);
			itemD.index = 5;
			itemD.hatchingSpeedUpTime = 0;
			nest1.dinosaurDatas.Add(itemD);
			nestDataLists.Add(nest1);
			
			// 生成
			List<FoodHouseData>foodHouseDataLists= new List<FoodHouseData>();
			FoodHouseData food1 = new FoodHouseData();		
			food1.no = 1;
			food1.masterId = 5;
			food1.posX = 1.1f;
			food1.posZ = 1.3f;
			food1.status = MapObjectStatus.BUILD_ENDED;
			food1.buildBeginDateTime = new System.DateTime(2020,2,1);
			food1.foodMasId = 5;
			food1.making = 2;
			food1.makingBeginDateTime = new System.DateTime(2021,2,1);
			foodHouseDataLists.Add(food1);
			
			
			// 生成
			List<ObstacleData>obstacleDataLists= new List<ObstacleData>();
			ObstacleData obstacle1 = new ObstacleData();		
			obstacle1.no = 1;
			obstacle1.masterId = 5;
			obstacle1.posX = 1.1f;
			obstacle1.posZ = 1.3f;
			obstacle1.status = MapObjectStatus.BUILD_ENDED;
			obstacle1.buildBeginDateTime = new System.DateTime(2020,2,1);
			obstacle1.canceling = 3;
			obstacle1.cancelingBeginDateTime = new System.DateTime(2021,2,1);
			obstacleDataLists.Add(obstacle1);
			
			
			//clone
			PlayerMapUnifyInfo playerMapUnifyInfo = new PlayerMapUnifyInfo();
			playerMapUnifyInfo.habitatDataLists = habitatDataLists;
			playerMapUnifyInfo.decorationDataLists = decorationDataLists;
			playerMapUnifyInfo.dinosaurDatas = dinosaurDatas;
			playerMapUnifyInfo.foodHouseDataLists = foodHouseDataLists;
			playerMapUnifyInfo.nestDataLists = nestDataLists;
			playerMapUnifyInfo.obstacleDataLists = obstacleDataLists;
			
			PlayerMapUnifyInfo playerMapUnifyInfoClone = DinosaurLib.Util.CloneDeep(playerMapUnifyInfo);
		}
		posY += buffY;
	}
	
	private void SetGameEndDatetime()
	{
		// The time stored is local time from DateTime.Now, not UTC.
		System.DateTime gameEndDatetime = System.DateTime.Now;
		DinoStorageDataAccess.SetGameEndDatetime(gameEndDatetime);
	}

	private void GetGameEndDatetime()
	{
		System.DateTime gameEndDatetime = DinoStorageDataAccess.GetGameEndDatetime();
		string setReceiveMsg = string.Format("GetGameEndDatetime time:{0}", gameEndDatetime);
		DebugPlayMode.Log(setReceiveMsg);
	}




	/// <summary>
    /// サーバーデータ保存
    /// </summary>
	private void ServerSend()
	{
		DinosaurLib.DApiAccess cDApiAccess = new DinosaurLib.DApiAccess(this.gameObject, "MFailReceiver");
		SendPlayerData cSend = new SendPlayerData();
		// Init gathers every shared player list, plus extra map data, into one upload payload.
		cSend.Init(DinosaurLib.DApiReceiverData.playerData, DinosaurLib.DApiReceiverData.playerGoals
			,DinosaurLib.DApiReceiverData.leagueData
			,DinosaurLib.DApiReceiverData.dinosaurDatas, DinosaurLib.DApiReceiverData.habitatDataLists, DinosaurLib.DApiReceiverData.decorationDataLists, DinosaurLib.DApiReceiverData.nestDataLists, DinosaurLib.DApiReceiverData.labDataLists, DinosaurLib.DApiReceiverData.foodHouseDataLists, DinosaurLib.DApiReceiverData.obstacleDataLists , DinosaurLib.DApiReceiverData.coinPotDataLists , DinosaurLib.DApiReceiverData.jewelMineDataLists 
			//図鑑
			,DinosaurLib.DApiReceiverData.storageDataLists			
								,DinosaurLib.DApiReceiverData.evolutionTempleDataLists
								,DinosaurLib.DApiReceiverData.magicTempleDataLists
								,DinosaurLib.DApiReceiverData.melranorMansionDataLists
			//マップデータ補足情報
								,DinosaurLib.DApiReceiverData.GetMapVariousData()
								);
								
		// The upload is for the inspector playerId and is started with StartCoroutineAsync, while
		// ServerRecev uses plain StartCoroutine.
		this.StartCoroutineAsync(cDApiAccess.SetPlayerData(playerId, 1, cSend, true));

	}



	private void OnApplicationPause(bool pause)
	{
		if (pause == true)
		{
		}
	}




	/// <summary>
    /// サーバーデータ取得
    /// </summary>
	private void ServerRecev()
	{
		DinosaurLib.DApiAccess cDApiAccess = new DinosaurLib.DApiAccess(this.gameObject, "MFailReceiver");
		
		// This downloads the status for the inspector playerId; failures are routed to
		// MFailReceiver.
		this.StartCoroutine(cDApiAccess.GetPlayerStatusData(playerId, false));
	}


	
	private void GetTipsInfo()
	{
		DinosaurLib.DinoStorageDataAccess.GetTipsInfo();
	}


	private void PlayerStatusInfo_init()
	{
		
		DinoDataInit cOrgDinoDataInit = null;
		// Each press adds a new DinoDataInit component and runs its player setup as a coroutine on
		// this object.
		cOrgDinoDataInit = this.gameObject.AddComponent<DinoDataInit>();
		this.StartCoroutine(cOrgDinoDataInit.PlayerDataInit(1,"playName",1));
		
	}
	


	/// <summary>
	/// プレーヤーデータ追加情報の初期化
	/// </summary>
	private void PlayerDataAppendInit()
	{
		// directlyとlist確認
		DinosaurLib.DApiReceiverData.playerData.dinosaurCollections[0] = 1;
		// Index 95 is written, so dinosaurCollections must already hold at least 96 slots, or this
		// throws before PlayerDataAppendInit runs.
		DinosaurLib.DApiReceiverData.playerData.dinosaurCollections[95] = 95;
		DinoDataInit.PlayerDataAppendInit();
	}
	
    private void MFailReceiver(DinosaurLib.DApiAccessResult p)
	{
		// Only the result code and message are logged; there is no retry.
		string setReceiveMsg = string.Format("MFailReceiver code:{0} p:{1}", p.code,p.msg);
		DebugPlayMode.Log(setReceiveMsg);
	}
}
