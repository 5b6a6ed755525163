/*
 * Asks the mansion manager to run Craft when the green button is clicked.
 */
using UnityEngine;

public class MelranorMansionGreenButtonEvent : MonoBehaviour {
	public void OnClickGreenButton() {
		SingletonMonoBehaviour<MelranorMansionManager>.Instance.Craft();
	}
}
