/*
 * JewelMine without its money balloon and progress bar, which Awake destroys. OnEnable,
 * FixedUpdate and taps do nothing, and a drag passes its horizontal movement to the grandparent's
 * Translate.
 */
using UnityEngine;

public class FriendJewelMine : JewelMine
{
	#region Unity methods

	protected override void Awake()
	{
		Destroy(goMoneyBalloon);
		Destroy(goProgressBar);
	}

	protected override void FixedUpdate() { }

	protected override void OnEnable() { }

	#endregion

	protected override void NyOnMouseUp()
	{

	}
	#region override methods

	protected override void NyOnMouseDrag()
	{
		// The depth given to ScreenToWorldPoint is the mine's own screen depth, so the mouse maps
		// onto the plane through the mine.
		Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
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

	#endregion    // override methods
}
