/*
 * Handles two header buttons that each play a sound and ask the manager to switch screens: one
 * goes to the workshop after greying its label, the other to item exchange.
 */
using UnityEngine;

/// <summary>
/// 上部BarUIのボタンにつけて使用 LeftUI，RightUI両方に使う
/// </summary>
public class MelranorMansionChangeButtonEvent : MonoBehaviour {
	/// <summary>
	/// のこりスタミナの交換するボタン
	/// </summary>
	public void OnClickChange () {
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		this.GetComponentInChildren<UILabel>().color = new Color32 (64, 64, 64, 255);
		SingletonMonoBehaviour<MelranorMansionManager>.Instance.ChangeToWorkshop();
	}

	/// <summary>
	/// ギブトダイスの交換するボタン
	/// </summary>
	public void OnClickChangeItem () {
		// ストーンショップに遷移させる．
		SoundManager.PlaySE(SoundManager.SE_TYPE.CLOSE_BUTTON);
		SingletonMonoBehaviour<MelranorMansionManager>.Instance.ChangeToChangeItem();
	}
}
