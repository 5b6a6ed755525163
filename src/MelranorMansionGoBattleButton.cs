/*
 * SetButton(true) turns on the collider and shows the normal color; SetButton(false) turns it off
 * and shows the pressed color.
 */
using UnityEngine;

public class MelranorMansionGoBattleButton : ButtonBase {

	void Start () {
	}

	/// <summary>
	/// ボタンをセットする
	/// </summary>
	/// <param name="push">押されたかどうか</param>
	public void SetButton(bool push) {
			
		GetComponent<Collider>().enabled = push;

		ChangeColor(!push);
	}
		

}
