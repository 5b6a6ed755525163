/*
 * Destroys its own object when OnFinished is invoked.
 */
using UnityEngine;

public class ArenaPlusAnimation : MonoBehaviour
{
	public void OnFinished()
	{
		Destroy(gameObject);
	}
}
