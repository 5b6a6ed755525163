/*
 * A test screen of immediate-mode GUI buttons, most of which start one authentication or API
 * request as a coroutine and name a method on this component to receive the reply. Start logs the
 * first-login check, marks login as done and begins a master-data fetch. Requests take their
 * identifiers from the inspector fields below. Replies land in logging callbacks: MReceiver,
 * logoutMsg, ConfirmReceiver or CallbackRegistContract. The logout button also fills the shared
 * EffectMeasureData store with sample records before sending.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;
using CielaSpike;

public class LoginSample : MonoBehaviour {

	public GameObject _bee;
	public int count = 0;
	public int _beeCount;
	public bool init = false;

    /// <summary>
    /// Sample identifiers editable in the inspector: gameCenterId and uiid go to
    /// DelDuplePlayerInfo, playerId and uiid go to Logout, and playerId goes to RegistContract.
    /// </summary>
    public string gameCenterId = "gamecenterId_719";
    public string uiid = "uiid_1";
    public string nickname = "nickname_1123";
    public int playerId = 1;

	// Use this for initialization
	void Start () {
        DebugPlayMode.Log("CheckFirstLogin  result:" + GameAuthentication.CheckFirstLogin());
		GameAuthentication.SetLoginOk();

		DApiAccess api = new DApiAccess( gameObject, "MFailReceiver");
		this.StartCoroutineAsync(api.GetDinosaurMstInfo());

		aaa ccc = new aaa();
		ccc.a1 = 100;
		ccc.a2 = "@  ' &  / \" ";

    }

    public class aaa
    {
        public int a1;
        public string a2;
    }

	void OnGUI(){

		GUI.Label( new Rect(0,100,100,20), string.Empty+_beeCount);

		// Buttons stack downward. Hspacing starts at 50 and grows by Wspacing (20) after each
		// button, so the eight buttons sit at y 50, 70, and so on up to 190, each 200 by 17
		// pixels; a new button needs its own Hspacing step after it.
		int Wspacing = 20;
		int Hspacing = 50;
		int buttonH = 17;
		// OnGUI runs for every GUI event, but GUI.Button returns true only for the event of the
		// click itself, so each handler runs once per press.
		if(GUI.Button( new Rect( 10, Hspacing,  200, buttonH), "AuthenticationUIID")){
			AuthenticationUIID();				
		}
		Hspacing += Wspacing;
		if(GUI.Button( new Rect( 10, Hspacing,  200, buttonH), "AuthenticationUIID regist")){
            AuthenticationUIID_2();
            DebugPlayMode.Log("--------------------------------------------------");
		}
		Hspacing += Wspacing;

        if (GUI.Button(new Rect(10, Hspacing, 200, buttonH), "DelDuplePlayerInfo"))
        {
			DelDuplePlayerInfo();				
            DebugPlayMode.Log("--------------------------------------------------");
		}
		Hspacing += Wspacing;

		if(GUI.Button( new Rect( 10, Hspacing, 200, buttonH), "logout")){
			logout();				
            DebugPlayMode.Log("--------------------------------------------------");
		}
		Hspacing += Wspacing;

        if (GUI.Button(new Rect(10, Hspacing, 200, buttonH), "machine test"))
        {
            StartCoroutine(ReceiveData());
            DebugPlayMode.Log("--------------------------------------------------");
        }
		Hspacing += Wspacing;

		if(GUI.Button( new Rect( 10, Hspacing, 200, buttonH), "CreatePlayer")){
			CreatePlayer();				
            DebugPlayMode.Log("--------------------------------------------------");
		}
		Hspacing += Wspacing;

		if(GUI.Button( new Rect( 10, Hspacing, 200, buttonH), "GetDeviceChange")){
			GetDeviceChange();				
            DebugPlayMode.Log("--------------------------------------------------");
		}
		Hspacing += Wspacing;

		if(GUI.Button( new Rect( 10, Hspacing, 200, buttonH), "RegistContract")){
			RegistContract();				
            DebugPlayMode.Log("--------------------------------------------------");
		}
	}

	void AuthenticationUIID(){

		// Builds the object with the MReceiver callback name but starts no request.
		GameAuthentication auth = new GameAuthentication( gameObject, "MReceiver");
	}

    void AuthenticationUIID_2()
    {
    }

	void CreatePlayer(){
		// AddComponent runs on every press, so repeated presses leave several GameAuthentication
		// components on this object. The callback string must keep matching the MReceiver method
		// name.
		GameAuthentication auth =gameObject.AddComponent<GameAuthentication>();
		auth.SetSendMsg( gameObject, "MReceiver" );
		StartCoroutine(auth.AuthenticationTokenGet(GameAuthentication.ContinueAuthentication.AUTHENTICATION_TOKEN_IMEI_USER_FIND) );
	}

    void DelDuplePlayerInfo()
    {
        GameAuthentication auth = new GameAuthentication(gameObject, "MReceiver");
        // Sends the inspector values gameCenterId and uiid; the reply goes to MReceiver.
        StartCoroutine(auth.DelDuplePlayerInfo(gameCenterId, uiid));
    }

	void logout(){
		GameAuthentication auth =gameObject.AddComponent<GameAuthentication>();
		auth.SetSendMsg( gameObject, "logoutMsg" );


		// Fills the shared measurement store before logout. Totals are set to 1000 coins, 2000
		// foods and 3001 jewels. It then adds 20 currency-1 records spending 200 to 219, 5
		// currency-2 records spending 2000 to 2004, 5 billing records of 4000 to 4004, and 10
		// dinosaur-sell records.
		EffectMeasureData.memberShipStMeasureInTotal.coins = 1000;
		EffectMeasureData.memberShipStMeasureInTotal.foods = 2000;
		EffectMeasureData.memberShipStMeasureInTotal.jewels = 3001;

		EffectMeasureCoinJewel data;

		for( int i=0; i<20; i++ ){
			data = new EffectMeasureCoinJewel();
			data.buyMstId= 2;
			data.category1= 1;
			data.category2= 3;
			data.currency= 1;
			data.expenditure= 200+i;
			data.actDateTime = System.DateTime.Now;

			EffectMeasureData.effectMeasureCoinJewels.Add(data);
		}

		for( int i=0; i<5; i++ ){
			data = new EffectMeasureCoinJewel();
			data.buyMstId= 10;
			data.category1= 2;
			data.category2= 6;
			data.currency= 2;
			data.expenditure= 2000+i;
			data.actDateTime = System.DateTime.Now;

			EffectMeasureData.effectMeasureCoinJewels.Add(data);
		}

		for( int i=0; i<5; i++ ){
			EffectMeasureBilling billingData = new EffectMeasureBilling();
			billingData.itemMstId = 3;
			billingData.values = 4000+i;
			billingData.actDateTime = System.DateTime.Now;

			EffectMeasureData.effectMeasureBillings.Add(billingData);
		}

		for( int i=0; i<10; i++ ){

			EffectMeasureDinosaurSell sellData = new EffectMeasureDinosaurSell();
			sellData.masterId =5;
			sellData.level = 2;
			sellData.actDateTime = System.DateTime.Now;

			EffectMeasureData.effectMeasureDinosaurSells.Add(sellData);
		}

		// StartCoroutine runs Logout only up to its first yield before returning. dinosaurClear
		// below therefore executes at that point, not after the request has finished.
		StartCoroutine(auth.Logout(playerId,uiid));

		EffectMeasureData.dinosaurClear();
	}

	IEnumerator ReceiveData() {
        // Waits one frame and ends without doing anything else.
        yield return null;
	}

	/// <summary>
	/// Reply for the authentication requests: logs the id, nickname, status, and the message code
	/// and text.
	/// </summary>
	void MReceiver( GameAuthentication.DinosaurApiAuthenticationResult result ){

		DebugPlayMode.Log("result id:"+result.dinosaurApiId);
		DebugPlayMode.Log("result nickName:"+result.nickName);
		DebugPlayMode.Log("result status:"+result.status);
		DebugPlayMode.Log("result msg.code:"+result.msg.code);
		DebugPlayMode.Log("result msg.msg:"+result.msg.msg);
	}

	/// <summary>
	/// Logout reply: logs the result code, message and payload object in one line.
	/// </summary>
	void logoutMsg(DApiAccessResult p){
		string data = string.Format( "MasterInitMapInfoReceiver code:{0} mgs:{1} data{2}:", p.code, p.msg ,p.apiObjData );
		DebugPlayMode.Log(data);
	}

	void GetDeviceChange(){

		DApiAccess api =gameObject.AddComponent<DApiAccess>();
		// Adds a new DApiAccess on each press and routes its reply to ConfirmReceiver by name.
		api.SetSendMsg( gameObject, "ConfirmReceiver" );

		StartCoroutine(api.GetDeviceChange(1,"YOUR_TRANSFER_CODE","YOUR_TRANSFER_PASSWORD","YOUR_DEVICE_TOKEN"));
	}

	void ConfirmReceiver(DApiAccessResult p){
		string data = string.Format( "MasterInitMapInfoReceiver code:{0} mgs:{1} data{2}:", p.code, p.msg ,p.apiObjData );
		DebugPlayMode.Log(data);
	}

	void RegistContract(){
		GameAuthentication auth =gameObject.AddComponent<GameAuthentication>();
		auth.SetSendMsg( gameObject, "CallbackRegistContract" );

		StartCoroutine(auth.RegistContract(playerId));
	}

	void CallbackRegistContract(DApiAccessResult p){
		// Only RECEV_OK counts as success; every other code logs OFF.
		if(p.code == DApiAccessResult.EnumResult.RECEV_OK){
			DebugPlayMode.Log("CallbackRegistContract OK");
		}else{
			DebugPlayMode.Log("CallbackRegistContract OFF");
		}
	}
}
