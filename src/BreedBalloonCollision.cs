/*
 * Relays a release on this balloon to goCollider as an MBreeding message once map loading ends.
 */
using UnityEngine;

public class BreedBalloonCollision : MonoBehaviour {
    public GameObject goCollider;

    private void NyOnMouseUp()
    {
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }

        goCollider.SendMessage("MBreeding");
    }
}
