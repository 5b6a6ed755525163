/*
 * Forwards a mouse-up on the Exp alert to goCollider as CallbackExpAlertCollision once map objects
 * have finished loading.
 */
using UnityEngine;

// エボレーションテンプルのExpアラート用
public class ExpAlertCollision : MonoBehaviour {
    
    public GameObject goCollider;

    void NyOnMouseUp()
    {
        if(false == StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }
        goCollider.SendMessage("CallbackExpAlertCollision");
    }

	
}
