using UnityEngine;

/// <summary>
/// Relays a balloon release to goCollider as MSelectObject(true), but only after map loading ends
/// and ObjectCollider.MObjectUnlockState allows it.
/// </summary>
public class CanBalloonCollision : MonoBehaviour {
    public GameObject goCollider;

    private void NyOnMouseUp()
    {
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }

        if (!ObjectCollider.MObjectUnlockState())
        {
            return;
        }

        goCollider.SendMessage("MSelectObject", true);
    }
}
