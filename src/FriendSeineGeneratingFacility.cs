/*
 * SeineGeneratingFacility whose bar and experience objects are destroyed in Awake, with every
 * cStand progress bar then destroyed in Start. FixedUpdate, OnEnable and taps do nothing, and a
 * drag passes its horizontal movement to the grandparent's Translate.
 */
using UnityEngine;

public class FriendSeineGeneratingFacility : SeineGeneratingFacility
{
	#region Unity methods

	protected override void Awake()
	{
		Destroy(goBarObject);
		Destroy(goExpObject);
	}

	/// <summary>
	/// Start is declared here rather than overridden, and it runs after Awake has already removed
	/// the bar and experience objects.
	/// </summary>
	private void Start()
	{
		// 他プレイヤーの為にプログレスバー消去
		foreach (Unity2DProgressBar bar in cStand.progressBar) {
			Destroy(bar.gameObject);
		}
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
		vecPrevPos = v;
		delta.y = 0f;

		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion    // override methods
}
