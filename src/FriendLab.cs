/*
 * Lab whose progress bar, alerts and arrows are destroyed in Start, while Awake, OnEnable,
 * FixedUpdate and taps do nothing. Drags pass their horizontal movement to the grandparent's
 * Translate.
 */
using UnityEngine;

public class FriendLab : Lab
{
	#region Unity methods

	protected override void Start()
	{
		Destroy(goProgressBar);
		Destroy(goExpAlert);
		Destroy(goArrowObject);
		Destroy(goArrowObject2);
		Destroy(goFinishAlert);
		Destroy(goCanAlert);
	}

	/// <summary>
	/// Awake is emptied and does not call the base, so Lab's own Awake does not run, and the
	/// cleanup waits for Start.
	/// </summary>
	protected override void Awake() { }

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

		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion    // override methods
}
