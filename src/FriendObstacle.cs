/*
 * Obstacle without its experience alert, progress bar and arrow alert, which Awake destroys.
 * OnEnable, FixedUpdate and taps do nothing, and a drag forwards its horizontal movement to the
 * grandparent's Translate.
 */
using UnityEngine;

public class FriendObstacle : Obstacle
{
	#region Unity methods
	protected override void Awake()
	{
		Destroy(goExpAlert);
		Destroy(goProgressBar);
		Destroy(goArrowAlert);
	}
	protected override void OnEnable() { }

	protected override void FixedUpdate() { }

	#endregion

	protected override void NyOnMouseUp()
	{

	}
	#region override methods

	protected override void NyOnMouseDrag()
	{
		Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
		if ((v - vecStartPos).magnitude > 0.5f) {
			// ドラッグされていると判定

			boIsDragged = true;
		}
		// カメラの移動入れる

		Vector3 delta = v - vecPrevPos;
		vecPrevPos = v;
		delta.y = 0f;

		// SendMessage with default options requires a Translate receiver on the grandparent;
		// without one, Unity logs an error.
		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion	// override methods
}
