/*
 * EvolutionTemple variant whose Awake, FixedUpdate, OnDisable and tap handler do nothing. OnEnable
 * destroys the progress bar, alerts and arrows. A drag sends the horizontal mouse movement to the
 * grandparent's Translate handler.
 */
using UnityEngine;

using DinosaurLib;

public class FriendEvolutionTemple : EvolutionTemple 
{
	#region Unity methodds

	protected override void Awake() { }

	protected override void OnEnable()
	{
		Destroy(goProgressBar);
		Destroy(goExpAlert);
		Destroy(goCanAlert);
		Destroy(goArrowObject);
		Destroy(goArrowObject2);
		Destroy(goFinishAlert);
		Destroy(_alertMsg);
	}

	protected override void FixedUpdate() { }

	#endregion

	protected override void NyOnMouseUp()
	{

	}


	#region override methods

	private void OnDisable() { }

	protected override void NyOnMouseDrag()
	{
		Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
		// Moving more than 0.5 world units from vecStartPos marks the gesture as a drag.
		if ((v - vecStartPos).magnitude > 0.5f) {
			// ドラッグされていると判定

			boIsDragged = true;
		}
		// カメラの移動入れる

		Vector3 delta = v - vecPrevPos;
		vecPrevPos = v;
		delta.y = 0f;

		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion	// override methods
}
