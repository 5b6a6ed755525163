/*
 * Wraps SetButton(true) and SetButton(false) of the serialized green button in methods that take
 * no argument.
 */
using UnityEngine;

public class MelranorMansionGreenButtonController : MonoBehaviour {

    [SerializeField]
	private MelranorMansionGreenButton GreenButton;

	public void ChangeEnabled(){
		GreenButton.SetButton(true);
	}
	public void ChangeDisabled(){
		GreenButton.SetButton(false);
	}

}
