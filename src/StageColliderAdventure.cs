/*
 * Turns pointer input on a stage collider into map panning and path taps for the adventure stage.
 * Start finds the StageDirectorAdventure on the object's grandparent. The down handler records the
 * start point. The drag handler moves the director by each call's world-space delta and marks a
 * drag once the pointer is more than 0.1 units from the start. The up handler sends a path point
 * only when no drag happened.
 */
using UnityEngine;

public class StageColliderAdventure : MonoBehaviour
{
    private Vector3 vecPrevPos;
    private Vector3 vecStartPos;
    /// <summary>
    /// Static, so every instance shares one drag flag, which is reset on each mouse up.
    /// </summary>
    static public bool boIsDragged;
    private GameObject goStageDirector = null;
    private StageDirectorAdventure adventerDirector = null;

    //=================================
    //名前 ： Start
    //引数 ： なし
    //内容 ： 初期化を行います
    //戻り値 ：なし
    //=================================
    private void Start()
    {
        goStageDirector = transform.parent.parent.gameObject;
        adventerDirector = goStageDirector.GetComponent<StageDirectorAdventure>();
    }


    //=================================
    //名前 ： NyOnMouseDown
    //引数 ： なし  
    //戻り値 ：なし
    //=================================
    private void NyOnMouseDown()
    {
        //マウス位置を記録する
        vecStartPos = vecPrevPos = Camera.main.ScreenToWorldPoint(new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            Camera.main.WorldToScreenPoint(transform.position).z));
    }

    //=================================
    //名前 ： NyOnMouseDrag
    //引数 ： なし  
    //戻り値 ：なし
    //=================================
    void NyOnMouseDrag()
    {
        //移動量を求める
        Vector3 vecPos = Camera.main.ScreenToWorldPoint(new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            Camera.main.WorldToScreenPoint(transform.position).z));
        //移動距離が0.1以上ならドラッグしたと判定する
        if ((vecStartPos - vecPos).magnitude > 0.1f)
        {
            //ドラッグフラグをONにする
            boIsDragged = true;
        }

        // This is the delta since the previous call, not since the start, so the map follows the
        // pointer step by step.
        Vector3 vecXY = (vecPos - vecPrevPos);
        //マウス位置を記録する
        vecPrevPos = vecPos;

        adventerDirector.Translate(vecXY);

    }
    private void NyOnMouseUp(Vector3 vecPos)
    {

        if (boIsDragged == false
            && StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT
            && this.name == "MapCollider")
        {
            goStageDirector.SendMessage("MSetPath", vecPos);
        }
        boIsDragged = false;
    }
}
