using UnityEngine;

public class MoneyAlertCollision : MonoBehaviour {
    public GameObject goCollider;

    /// <summary>
    /// Ignores taps until map objects finish loading, then forwards to the owner's MCollect by
    /// name.
    /// </summary>
    private void NyOnMouseUp()
    {
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }

        goCollider.SendMessage("MCollect");
    }
}
