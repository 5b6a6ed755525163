using UnityEngine;

public class MatUnity : MonoBehaviour {

#if UNITY_ANDROID
    private const string MAT_ADVERTISER_ID              = "YOUR_ADVERTISER_ID";
    private const string MAT_CONVERSION_KEY             = "YOUR_CONVERSION_KEY";
    private const string MAT_PACKAGE_NAME               = "jp.jalnorix.DragonDragon";
#endif

    void Awake()
    {
 
    }


    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus == false) {
        }
    }

}
