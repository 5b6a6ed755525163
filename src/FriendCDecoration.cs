/// <summary>
/// CDecorationのフレンド用継承クラス
/// </summary>
public class FriendCDecoration : CDecoration
{
    /// <summary>
    /// Projects the pointer into the world at the object's own screen depth and flags a drag once
    /// it is more than 0.5 units from vecStartPos. It then passes the horizontal step since the
    /// last call, with y zeroed, to the grandparent's Translate instead of moving this object.
    /// </summary>
    protected override void NyOnMouseDrag()
    {
        var pos = UnityEngine.Camera.main.ScreenToWorldPoint(
                        					new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x,
                        												  UnityEngine.Input.mousePosition.y,												 
                        												  UnityEngine.Camera.main.WorldToScreenPoint( transform.position ).z ) );
                        				
                        if( ( pos - vecStartPos ).magnitude > 0.5f ) boIsDragged = true;
                        var delta = pos - vecPrevPos;
                        vecPrevPos = pos;
                        delta.y = 0;
                        transform.parent.parent.SendMessage( "Translate", delta );
    }

    protected override void NyOnMouseUp()
    {
        return;
    }
}
