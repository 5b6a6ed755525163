/*
 * Enables the listed scripts while this renderer is visible to a camera and disables them
 * otherwise; each entry must be a Behaviour.
 */
using UnityEngine;

public class GOManager : MonoBehaviour {
	public Object[] scripts;

	void OnBecameInvisible()
	{
		foreach (Behaviour item in scripts)
		{
			item.enabled	= false;
		}
	}

	void OnBecameVisible()
	{
		foreach (Behaviour item in scripts)
		{
			item.enabled	= true;
		}
	}
}
