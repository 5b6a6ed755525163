/*
 * Destroys its own GameObject as soon as the UITweener on it finishes; EventDelegate.Set replaces
 * any handlers already on onFinished.
 */
using UnityEngine;

public class StatusUpValue : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		UITweener tween = GetComponent<UITweener>();
		EventDelegate.Set(tween.onFinished, new EventDelegate.Callback(onFinishDragonMove));
	}

	void onFinishDragonMove()
	{

		Destroy (this.gameObject);
	}
}
