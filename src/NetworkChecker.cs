using UnityEngine;
using DinosaurLib;

public class NetworkChecker : MonoBehaviour {

	public delegate void TryAgain();
    public static event TryAgain tryAgainEvent = () => { };

    private static NetworkChecker networkChecker;

    public static bool openAlertView = false;

    private static readonly float NetworkInterval = 60.0f;
    private float netWorkUpdateCount;

    void Awake()
    {
        if (networkChecker == null)
        {
            networkChecker = gameObject.GetComponent<NetworkChecker>();
        }
        else
        {
            Destroy(this);
        }

        netWorkUpdateCount = 0;
    }

    void Update()
    {
        if (TipsGUI.GetTipsGUI() != null)
        {
            netWorkUpdateCount = 0;
        }

        if (NetworkInterval <= netWorkUpdateCount)
        {
            networkChecker.NetworkServerCheck();
            netWorkUpdateCount = 0;
        }

        netWorkUpdateCount += Time.deltaTime; 
    }

	private void NetworkServerCheck()
	{

        DApiAccess plugin = null;
        plugin = networkChecker.gameObject.AddComponent<DApiAccess>();
        plugin.SetSendMsg(networkChecker.gameObject, "GetApiVersionReceiver");
        StartCoroutine(plugin.GetDinosaurApiVersion());
        DebugPlayMode.Log("NetworkServerCheck begin");
	}

    private void GetApiVersionReceiver(DApiAccessResult p)
    {
        if (p.code != DApiAccessResult.EnumResult.RECEV_OK)
        {
            DebugPlayMode.Log("NetworkServerCheck Result:接続エラー");
            

            if (AccountManager.GetCheckResume() == true)
            {
                AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.NetworkServerCheck);

            }

        }
        else
        {
            DebugPlayMode.Log("NetworkServerCheck Result:接続OK"); 
        }
    }

    public static bool CheckNetwork()
    {
        DebugPlayMode.Log("CheckNetwork network check:" + Application.internetReachability);

        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                return false;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:

                return true;
        }

        DebugPlayMode.LogError("Unknown network type");
        return false;

	}

	public static void AppearAlertView()
	{
		if ( openAlertView == false )
		{
			openAlertView = true;

			PlatformManager.NetworkErrorAlert(networkChecker.gameObject.name, "TryAgainButtonAction");

#if UNITY_ANDROID
            Prime31.EtceteraAndroidManager.alertButtonClickedEvent += networkChecker.AlertViewButtonAction;
#endif
            
        }
    }

	void TryAgainButtonAction()
	{
		openAlertView = false;

		if (CheckNetwork() == false)
		{
			AppearAlertView();
        }
		else
		{
			tryAgainEvent();
			DebugPlayMode.Log("Network Connection");
        }
    }

	void AlertViewButtonAction(string buttonName)
	{
		#if UNITY_ANDROID
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= networkChecker.AlertViewButtonAction;
		#endif
		if (buttonName == "Try Again")
		{
			TryAgainButtonAction();
        }
    }
}
