/*
 * Draws a two-column debug menu in which each button starts one server request through DApiAccess,
 * and logs what comes back. Most handlers construct a DApiAccess that pairs this GameObject with
 * the name of a receiver method defined below. They then hand the returned enumerator either to
 * Unity's StartCoroutine or to the CielaSpike StartCoroutineAsync extension. The map-info, arena
 * and receipt handlers instead add DApiAccess as a component, and some of them set the receiver
 * afterwards through SetSendMsg. The public playerId and eraId fields feed the player and arena
 * requests. SetPlayerData packs the static DApiReceiverData lists into one upload.
 */
using UnityEngine;
using System.Collections.Generic;

using CielaSpike;
using LitJson;
using DinosaurLib;

public class JsonSampe : MonoBehaviour {
    

	public GameObject _bee;

	public int count;

	/// <summary>
	/// Shown as text by the label at the top of OnGUI. Nothing in this class changes it, so the
	/// label shows whatever the Inspector or other code sets.
	/// </summary>
	public int _beeCount;

	/// <summary>
	/// Player id sent with the map, status, player-data and arena requests. Being public, it can be
	/// changed in the Inspector before a button is pressed.
	/// </summary>
	public int playerId = 1;
    /// <summary>
    /// Sent only by SetPlayerData, together with playerId.
    /// </summary>
    public int eraId = 1;

    void Start()
    {		
			
    }

	
	/// <summary>
	/// Unity can call OnGUI several times per frame. GUI.Button returns true only for the event in
	/// which the click happens, so one click starts one request.
	/// </summary>
	void OnGUI()
	{
		GUI.Label (new Rect (0, 100, 100, 20), ""+_beeCount);
		int h = 20;	//ボタン高さ
		int y = 0;	//ボタン開始Y座標
		int th = 17; //文字高さ
		int x = 10;		//ボタン開始X座標
		int wx = 200;		//ボタン幅
        int wy = 210;		//2列目ボタン開始X座標

        // y is advanced before each button is drawn. The first button therefore sits at y = 20 and
        // the fifteenth button of this column at 15 × 20 = 300. With th = 17, each button leaves a
        // 3-pixel gap below it.
        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetDinosaurApiVersion"))
        {
            GetDinosaurApiVersion();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "getUtcDateTime"))
        {
            getUtcDateTime();
        }


        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetAllMasterData"))
        {
            GetAllMasterData();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "getDinosaurMstInfo"))
        {
            getDinosaurMstInfo();
        }
        
         y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterPlayerLevelLimit"))
        {
            GetMasterPlayerLevelLimit();
        }

        y += h;
        // The label names the API call, while the handler that runs is getHabitatMstInfo.
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterHabitatLists"))
        {
            getHabitatMstInfo();
        }
		
		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterDeco"))
		{
			getMasterDecoration();
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterGoal"))
		{
            GetMasterGoal();
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterBreed"))
		{
            GetMasterBreed();
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterFoodHouse"))
		{
            GetMasterFoodHouse();
		}


		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterFood"))
		{
            GetMasterFood();
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterNameList"))
		{
            GetMasterNameList();
		}

		y += h;
		if (GUI.Button(new Rect(x, y, wx, th), "GetMasterDinosaurAttribute"))
		{
            GetMasterDinosaurAttribute();
		}

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterNest"))
        {
            GetMasterNest();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterObstacle"))
        {
            GetMasterObstacle();
        }

        // The second column starts at x = 210, exactly where the first column ends (10 + 200). y
        // is reset so that its first button again lands at y = 20.
        x = wy;
        
        y = 0;	//ボタン開始Y座標

        
        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMapAllLists"))
        {
            GetMapAllLists();
        }
        
        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterPurchase"))
        {
            GetMasterPurchase();
        }
        
        
        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterExpand"))
        {
            GetMasterExpand();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterPlayerLvUpTotalExp"))
        {
            GetMasterPlayerLvUpTotalExp();
        }
        
        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterInitMapInfo"))
        {
            GetMasterInitMapInfo();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetMasterAnnouncement"))
        {
	        GetMasterAnnouncement();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetPlayerStatusData"))
        {
            GetPlayerStatusData();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetAllMasterInitMapInfo"))
        {
            GetAllMasterInitMapInfo();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "SetPlayerData"))
        {
            SetPlayerData();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "ValidateReceipt  IOS"))
        {
            ValidateReceiptIOS();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "ValidateReceipt ANDROID"))
        {
            ValidateReceiptAndroid();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetArenaPlayerInfo"))
        {
            GetArenaPlayerInfo();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "GetArenaCompetitionPlayerInfo"))
        {
            GetArenaCompetitionPlayerInfo();
        }

        y += h;
        if (GUI.Button(new Rect(x, y, wx, th), "SetArenaBattleHistory"))
        {
            SetArenaBattleHistory();
        }
    }

    /// <summary>
    /// APIバージョンの取得
    /// </summary>
    void GetDinosaurApiVersion()
    {
        // The string is the name of a method on this GameObject that the result is meant to reach.
        // MFailReceiver, below, only logs the result's code, message and data.
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        // Started with Unity's plain StartCoroutine, as are the version, all-master-data, UTC
        // time, map list and status requests. The master-list handlers use StartCoroutineAsync
        // instead.
        this.StartCoroutine(api.GetDinosaurApiVersion());
    }

    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void getHabitatMstInfo()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        // StartCoroutineAsync is the CielaSpike extension on MonoBehaviour, made available by the
        // using CielaSpike directive. The same construct-then-start pattern repeats for each
        // master list below.
        this.StartCoroutineAsync(api.GetMasterHabitatLists());
    }
    
    void GetAllMasterData()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutine(api.GetAllMasterData());
    }

    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void getMasterDecoration()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterDecorationLists());
    }
    
    void GetMasterFoodHouse()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterFoodHouse());
    }
    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetMasterFood()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterFood());
    }
    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetMasterNest()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterNest());
    }

    void GetMasterDinosaurMotion()
    {
    }
    
    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetMasterInitMapInfo()
    {
        // Here DApiAccess is added as a component rather than constructed, and the receiver is set
        // afterwards through SetSendMsg. Each click adds another DApiAccess component to this
        // GameObject.
        DApiAccess api = gameObject.AddComponent<DApiAccess>();
        api.SetSendMsg(this.gameObject, "MasterInitMapInfoReceiver");

        // The result goes to MasterInitMapInfoReceiver, which casts it to a dictionary and reads
        // its mapObstacleData entry.
        this.StartCoroutineAsync(api.GetMasterInitMapInfo(1));
    }
    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetMasterPlayerLevelLimit()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterPlayerLevelLimit());
    }

    void GetMasterObstacle()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterObstacle());
    }
    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetMasterExpand()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterExpand());
    }
    /// <summary>
    ///　マスターデータの取得
    /// </summary>
    void GetMasterPurchase()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        
        this.StartCoroutineAsync(api.GetMasterPurchase());
    }
    /// <summary>
    ///　マスターデータの取得
    /// </summary>
    void GetMasterPlayerLvUpTotalExp()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        
        this.StartCoroutineAsync(api.GetMasterPlayerLvUpTotalExp());
    }

    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void getDinosaurMstInfo()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetDinosaurMstInfo());
    }

    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetMasterAnnouncement()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterAnnouncement());
    }
    /// <summary>
    /// マスターデータの取得
    /// </summary>
    void GetAllMasterInitMapInfo()
    {
        // Added as a component like GetMasterInitMapInfo, but the result goes to MFailReceiver.
        // InitMapInfoData is started with the plain StartCoroutine.
        DApiAccess api = gameObject.AddComponent<DApiAccess>();
        api.SetSendMsg(this.gameObject, "MFailReceiver");
        
        this.StartCoroutine(api.InitMapInfoData());
    }

    void GetMasterNameList()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterNameList());
    }

    void GetMasterDinosaurAttribute()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");

        this.StartCoroutineAsync(api.GetMasterDinosaurAttribute());
    }

    void SetPlayerData()
    {
        // Built with no GameObject or receiver name, unlike the other handlers, so no receiver
        // method is named for this upload.
        DApiAccess api = new DApiAccess();
        // Replaces the shared static nest list with a single nest whose masterId is 1 and whose
        // dinosaur list is empty. Every other list sent below is whatever DApiReceiverData already
        // holds from earlier requests.
        DApiReceiverData.nestDataLists = new List<NestData>();
        NestData nestData = new NestData();
        nestData.masterId = 1;
        nestData.dinosaurDatas = new List<NestItem>();
        DApiReceiverData.nestDataLists.Add(nestData);
        SendPlayerData sendData = new SendPlayerData();
        // Init takes the lists in this fixed positional order, so adding or reordering a list must
        // match its parameter order. GetMapVariousData is evaluated at the moment of this call.
        sendData.Init(
            DApiReceiverData.playerData,
            DApiReceiverData.playerGoals,
            DApiReceiverData.leagueData,
            DApiReceiverData.dinosaurDatas,
            DApiReceiverData.habitatDataLists,
            DApiReceiverData.decorationDataLists,
            DApiReceiverData.nestDataLists,
            DApiReceiverData.labDataLists,
            DApiReceiverData.foodHouseDataLists,
            DApiReceiverData.obstacleDataLists,
            DApiReceiverData.coinPotDataLists, 
            DApiReceiverData.jewelMineDataLists, 
            DApiReceiverData.storageDataLists,
            DApiReceiverData.evolutionTempleDataLists,
            DApiReceiverData.magicTempleDataLists, 
            DApiReceiverData.melranorMansionDataLists,
            DApiReceiverData.GetMapVariousData()
            );
        // Calling the extension in its static form is equivalent to the this.StartCoroutineAsync
        // calls used elsewhere.
        CielaSpike.ThreadNinjaMonoBehaviourExtensions.StartCoroutineAsync(this, api.SetPlayerData(playerId, eraId, sendData, true));
    }
    /// <summary>
    /// 全データ取得  player id は1とする
    /// </summary>
    void GetMapAllLists()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        // Uses the public playerId field, so the map lists fetched follow whatever id is set in
        // the Inspector.
        StartCoroutine(api.GetMapAllLists(playerId));
    }
    
    void getUtcDateTime()
    {	
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        this.StartCoroutine(api.GetUtcDateTime());
    }
    
    void GetPlayerStatusData()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        this.StartCoroutine(api.GetPlayerStatusData(playerId,false,null));
    }
	    void GetMasterGoal()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
        this.StartCoroutineAsync(api.GetUserMasterGoal(1,2,3));

    }



    void GetMasterBreed()
    {
        DApiAccess api = new DApiAccess(this.gameObject, "MFailReceiver");
            this.StartCoroutineAsync(
                api.GetMasterBreed(30, 5)
            );

    }

		  #region ARENA

    private void GetArenaPlayerInfo()
    {
        // The arena handlers add a component and route each result to its own callback instead of
        // MFailReceiver. Like the other AddComponent handlers, each click leaves one more
        // component on the GameObject.
        DApiAccess api = this.gameObject.AddComponent<DApiAccess>();
        api.SetSendMsg(this.gameObject, "CallBackGetArenaPlayerInfo");
        
        StartCoroutine(api.GetArenaPlayerInfo(playerId,ArenaBattle.ArenaManager.Arena_Battle_Kind.Global));
    }

    void GetArenaCompetitionPlayerInfo()
    {
        DApiAccess api = this.gameObject.AddComponent<DApiAccess>();
        api.SetSendMsg(this.gameObject, "CallBackArenaCompetitionPlayerInfo");
        
        StartCoroutine(api.GetArenaCompetitionPlayerInfo(playerId,0,ArenaBattle.ArenaManager.Arena_Battle_Kind.Global,0,null));
    }
    
    void SetArenaBattleHistory()
    {
        DApiAccess api = this.gameObject.AddComponent<DApiAccess>();
        api.SetSendMsg(this.gameObject, "CallBackSetArenaBattleHistory");
        
        StartCoroutine(api.SetArenaBattleHistory(
                    playerId,
                    5001,
                    ArenaBattle.BattleResultKind.Win,
                    ArenaBattle.ArenaManager.Arena_Battle_Kind.Global,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    null,
                    0,
                    0,
                    string.Empty
                ));
    }
    
    //ArenaPlayerInfo
    void CallBackGetArenaPlayerInfo(DApiAccessResult p)
    {
        // The log line reports code, message and data for every outcome. Only a RECEV_OK result is
        // cast, and the cast throws InvalidCastException if apiObjData holds some other non-null
        // type.
        string log = string.Format("CallBackGetArenaPlayerInfo code:{0} mgs:{1} data{2}:",p.code,p.msg,p.apiObjData);
        DebugPlayMode.Log(log);
        if(p.code == DApiAccessResult.EnumResult.RECEV_OK){
            ArenaBattle.DinoArenaBattleData receiverData = (ArenaBattle.DinoArenaBattleData)p.apiObjData;
        }
    }
    //ArenaCompetitionPlayerInfo
    void CallBackArenaCompetitionPlayerInfo(DApiAccessResult p)
    {
        // Same log-then-cast pattern as CallBackGetArenaPlayerInfo, and the cast throws in the
        // same way on an unexpected type.
        string log = string.Format("CallBackArenaCompetitionPlayerInfo code:{0} mgs:{1} data{2}:",p.code,p.msg,p.apiObjData);
        DebugPlayMode.Log(log);
        if(p.code == DApiAccessResult.EnumResult.RECEV_OK){
            ArenaBattle.DinoArenaBattleData receiverData = (ArenaBattle.DinoArenaBattleData)p.apiObjData;
        }
    }

	void CallBackSetArenaBattleHistory(DApiAccessResult p)
    {
        // Logs the outcome of the battle-history upload in the same format as the other callbacks.
        string log = string.Format("CallBackSetArenaBattleHistory code:{0} mgs:{1} data{2}:",p.code,p.msg,p.apiObjData);
        DebugPlayMode.Log(log);
        if(p.code == DApiAccessResult.EnumResult.RECEV_OK){
        }
    }
#endregion

    /// <summary>
    /// Formats and logs the result's code, message and data. It neither checks the code nor stores
    /// anything, so the handlers that name it only produce console output.
    /// </summary>
    void MFailReceiver(DApiAccessResult p)
    {
        string log = string.Format("MFailReceiver code:{0} mgs:{1} data{2}:",p.code,p.msg,p.apiObjData);
        DebugPlayMode.Log(log);
    }
    
    void MasterInitMapInfoReceiver(DApiAccessResult p)
    {
        // The result is read without checking p.code. A null apiObjData throws
        // NullReferenceException at the key lookup, a missing mapObstacleData key throws
        // KeyNotFoundException, and an empty obstacle list throws ArgumentOutOfRangeException at
        // resData[0].
        Dictionary<string,object> data = (Dictionary<string,object>)p.apiObjData;
        List<ObstacleData> resData =  (List<ObstacleData>)data["mapObstacleData"];
        string log = string.Format("MasterInitMapInfoReceiver code:{0} mgs:{1} data{2}:", p.code, p.msg, resData[0].masterId);
        DebugPlayMode.Log(log);
    }

	void ValidateReceiptIOS()
	{
	}

	void ValidateReceiptAndroid()
	{
		// Added as a component, and no receiver is set through SetSendMsg before the request
		// starts.
		DApiAccess api = gameObject.AddComponent<DApiAccess>();
		AndroidValidateReceipt data = new AndroidValidateReceipt ();
		
		data.productId = "dd_starterpack14";
		data.orderId = "GPA.0000-0000-0000-00000";
		data.purchaseToken = "PURCHASE_TOKEN_PLACEHOLDER";

		// JsonMapper.ToJson serializes the public properties of AndroidValidateReceipt by name, so
		// the JSON object carries the keys orderId, productId and purchaseToken.
		string jsonDdata = JsonMapper.ToJson (data);
		
		Debug.Log (jsonDdata);
		// The product id is sent twice, once on its own and once inside the JSON string, which is
		// also written to the Unity console first.
		this.StartCoroutine(api.ValidateSignature(2100, data.productId ,jsonDdata,"sig", null));
	}

    #region Json對象定義專用 (送る値）

    /// <summary>
    /// Serialized only through JsonMapper in this class. Its property names become the JSON keys,
    /// so renaming a property changes what is sent.
    /// </summary>
    class AndroidValidateReceipt
    {
        public string orderId{ get; set; }
        public string productId{ get; set; }
        public string purchaseToken{ get; set; }
    }

    #endregion
}
