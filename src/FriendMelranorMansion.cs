/*
 * A MelranorMansion variant in which Awake destroys goBarObject and goExpObject without calling
 * the base Awake. FixedUpdate, OnEnable and mouse-up are no-ops, and a drag pans the grandparent
 * object.
 */
using UnityEngine;

/// <summary>
/// アランオブジェクトのフレンド用継承クラス
/// </summary>
public class FriendMelranorMansion : MelranorMansion
{
    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        Destroy(goBarObject);
        Destroy(goExpObject);
    }

    /// <summary>
    /// FixedUpdate
    /// </summary>
    protected override void FixedUpdate()
    {
        return;
    }

    /// <summary>
    /// OnEnable
    /// </summary>
    protected override void OnEnable()
    {
        return;
    }

    /// <summary>
    /// マウスUP
    /// </summary>
    protected override void NyOnMouseUp()
    {
        return;
    }

    /// <summary>
    /// マウススワイプ
    /// </summary>
    protected override void NyOnMouseDrag()
    {
        // The pointer is projected at the object's screen depth. Only the x and z parts of the
        // step since vecPrevPos reach Translate, and moving more than 0.5 units from vecStartPos
        // sets boIsDragged.
        var pos = UnityEngine.Camera.main.ScreenToWorldPoint(
                new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x,
                    UnityEngine.Input.mousePosition.y,
                    UnityEngine.Camera.main.WorldToScreenPoint(transform.position).z));

        if ((pos - vecStartPos).magnitude > 0.5f) 
	{
            boIsDragged = true;
        }
        var delta = pos - vecPrevPos;
        vecPrevPos = pos;
        delta.y = 0;
        transform.parent.parent.SendMessage("Translate", delta);
    }
}
