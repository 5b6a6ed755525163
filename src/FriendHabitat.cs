/*
 * Habitat whose arrow, bar, experience and money objects are destroyed in Awake. OnEnable,
 * FixedUpdate and taps do nothing, and a drag forwards its horizontal movement to the
 * grandparent's Translate.
 */
using UnityEngine;

public class FriendHabitat : Habitat
{
	#region Unity methods

	protected override void Awake()
	{
		Destroy(goAllowObject);
		Destroy(goBarObject);
		Destroy(goExpObject);
		Destroy(goMoneyObject);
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
		// The 0.5 threshold is measured from vecStartPos, not the previous frame, so a slow drag
		// counts once its total distance passes it.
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
