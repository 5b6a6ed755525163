/*
 * FoodHouse shown without its harvest, attribute and arrow alerts or progress bar, which Awake
 * destroys. OnEnable, FixedUpdate and taps do nothing, and a drag sends its horizontal movement to
 * the grandparent's Translate.
 */
using UnityEngine;
using DinosaurLib;

public class FriendFoodHouse : FoodHouse
{
	#region Unity methods

	protected override void Awake()
	{
		Destroy(goHarbestAlert);
		Destroy(goAttributeAlert);
		// 矢印アラートはここで消さないとエラーになるので
		Destroy(goArrowAlert);

		Destroy(goProgressBar);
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
		// Zeroing y keeps the move on the ground plane, so going from vecPrevPos (1, 0, 2) to v
		// (1.5, 0.3, 2.4) sends (0.5, 0, 0.4).
		delta.y = 0f;

		transform.parent.parent.SendMessage("Translate", delta);
	}

	#endregion    // override methods
}
