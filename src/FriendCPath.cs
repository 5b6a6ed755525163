/// <summary>
/// CPathのフレンド用継承クラス
/// </summary>
public class FriendCPath : CPath
{
    /// <summary>
    /// Pans rather than drags: the world-space pointer step since vecPrevPos, with its height
    /// removed, goes to the grandparent's Translate. boIsDragged is set once the pointer is more
    /// than 0.5 units from vecStartPos.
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

    /// <summary>
    /// Releasing does nothing, and the base release handling is never called.
    /// </summary>
    protected override void NyOnMouseUp()
    {
        return;
    }
}
