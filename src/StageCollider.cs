//----------------------------------------------
//
// NyaNyaStage [StageCollider.cs]
// StageのColliderアタッチスクリプト
//
//----------------------------------------------

using UnityEngine;

public class StageCollider : MonoBehaviour
{
	private Vector3 vecPrevPos;
	private Vector3 vecStartPos;
	public static bool boIsDragged = false;

	private GameObject goStageDirector;

	/* Start is called once before the first execution of Update after the MonoBehaviour is created */
	/* 初めてUpdateが呼ばれる前に一度だけ呼ばれます　*/
	void Start()
	{
		goStageDirector = GameObject.Find ("StageDirector");

	}
	
	void NyOnMouseDown()
	{
		if(ObjectCollider.goSelectedObject != null)
		{
			// Pressing the map first puts the selected object to sleep.
			ObjectCollider.goSelectedObject.SendMessage("MSleepObjectWithState");
		}
		// The collider's screen depth keeps the world point on its plane; start and previous point
		// begin equal.
		vecPrevPos = vecStartPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
	}
	
	/* This message is sent while the cursor hovers above the GUIElement or Collider while any button is held down. */
	/* このメッセージはボタンが押されてる間、GUIElementやColliderの上にカーソルが置かれてる間に送られます  */
	void NyOnMouseDrag()
	{
		Vector3 vecPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
		// Measured from the press point, not the last frame, so slow drags still count once past
		// 0.5.
		if((vecStartPos - vecPos).magnitude > 0.5f)
		{
			boIsDragged = true;
		}

		// Only the change since the last drag call is sent, so the view pans step by step.
		Vector3 vecDiffPos = vecPos - vecPrevPos;
		vecPrevPos = vecPos;
		// Y is dropped so panning stays flat.
		vecDiffPos.y = 0.0f;

		goStageDirector.SendMessage("Translate", vecDiffPos);
	}

	/* This message is sent when the user releases the mouse button while the camera hovers above the GUIElement or Collider. */
	/* このメッセージはユーザーがカメラがGUIElementやColliderの上を動いてる間に、マウスボタンから手を離した時送られます　*/

	void NyOnMouseUp(Vector3 vecPos)
	{
		// Only a plain tap on MapCollider during path edit adds a path point.
		if(!boIsDragged && StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT
			&& this.name == "MapCollider")
		{
			goStageDirector.SendMessage("MSetPath", vecPos);
		}
		boIsDragged = false;
	}
}
