/*
 * Forwards a mouse-up to goCollider as MAttributeFoods, but only after map objects finish loading
 * and ObjectCollider.MObjectUnlockState returns true.
 */
using UnityEngine;

public class AttributeBalloonCollision : MonoBehaviour
{
    public GameObject goCollider;//親

    void NyOnMouseUp()
    {
        if (false == StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }
        if (!ObjectCollider.MObjectUnlockState())
        {
            return;
        }
        goCollider.SendMessage("MAttributeFoods");
    }
}
