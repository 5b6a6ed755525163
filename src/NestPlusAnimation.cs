/*
 * Destroys the whole plus-animation object when OnFinished is called.
 */
using UnityEngine;

public class NestPlusAnimation : MonoBehaviour
{
	public void OnFinished()
	{
		GameObject.Destroy(this.gameObject);
	}
}
