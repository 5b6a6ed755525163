/*
 * Storage shown without its experience balloon and progress bar, both destroyed in Awake.
 * OnEnable, FixedUpdate and taps do nothing, and a drag forwards its horizontal movement to the
 * grandparent's Translate.
 */
using UnityEngine;


public class FriendStorage : Storage
{
	#region Unity methods

	void Awake()
	{
		Destroy(goExpBalloon);
		// バーの変更も消さないとエラーになる
		Destroy(cProgressBar.gameObject);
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
		// Camera.main must exist, and the depth argument keeps the converted point at the
		// storage's distance from the camera.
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
