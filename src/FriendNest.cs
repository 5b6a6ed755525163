/*
 * Nest whose arrow object and every bar in cStand.progressBar are destroyed in Start. OnEnable,
 * FixedUpdate and taps do nothing, and drags forward horizontal movement to the grandparent's
 * Translate.
 */
using UnityEngine;


public class FriendNest : Nest
{

	#region Unity methods

	private void Start()
	{
		Destroy(goAllowObject);
		// 他プレイヤーの為にプログレスバー消去
		foreach (Unity2DProgressBar bar in cStand.progressBar)
		{
			// Destroying bar.gameObject removes each bar's whole object, not just the bar
			// component.
			Destroy(bar.gameObject);
		}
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

		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion    // override methods
}
