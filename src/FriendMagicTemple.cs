/*
 * MagicTemple without its bar and experience objects, which Awake destroys. OnEnable, FixedUpdate
 * and taps do nothing, and a drag sends its horizontal movement to the grandparent's Translate.
 */
using UnityEngine;
using DinosaurLib;

public class FriendMagicTemple : MagicTemple
{
	#region Unity methods

	protected override void Awake()
	{
		Destroy(goBarObject);
		Destroy(goExpObject);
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
		Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.WorldToScreenPoint(transform.position).z));
		if ((v - vecStartPos).magnitude > 0.5f) {
			// ドラッグされていると判定

			boIsDragged = true;
		}
		// カメラの移動入れる

		Vector3 delta = v - vecPrevPos;
		// vecPrevPos advances on every call, so each message carries only the movement since the
		// previous drag event.
		vecPrevPos = v;
		delta.y = 0f;

		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion    // override methods
}
