/*
 * A CoinPot variant that only pans. Awake destroys goExpBalloon, goMoneyBalloon and goProgressBar
 * without calling the base Awake. FixedUpdate, OnEnable and mouse-up do nothing. Dragging moves
 * the grandparent object horizontally instead of this one.
 */
using UnityEngine;

/// <summary>
/// コインポットオブジェクトのフレンド用継承クラス
/// </summary>
public class FriendCoinPot : CoinPot
{
    /// <summary>
    /// Awake
    /// </summary>
    protected override void Awake()
    {
        Destroy(goExpBalloon);
        Destroy(goMoneyBalloon);
        Destroy(goProgressBar);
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
        var pos = UnityEngine.Camera.main.ScreenToWorldPoint(
                					new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x,
                												  UnityEngine.Input.mousePosition.y,												 
                												  UnityEngine.Camera.main.WorldToScreenPoint( transform.position ).z ) );
                				
                // Moving more than 0.5 world units from vecStartPos marks the gesture as a drag;
                // the step since vecPrevPos, with y removed, goes to the grandparent's Translate.
                if( ( pos - vecStartPos ).magnitude > 0.5f ) boIsDragged = true;
                var delta = pos - vecPrevPos;
                vecPrevPos = pos;
                delta.y = 0;
                transform.parent.parent.SendMessage( "Translate", delta );
    }
}
