/*
 * Gives this object's renderer its own copy of the shared material with a set render queue, so
 * only this renderer is reordered. The copy is destroyed along with the object.
 */
using UnityEngine;
public class SetRenderQueue : MonoBehaviour
{
	private Material mMat;
	[SerializeField]
	private int renderQueue = 3000;

	void Start()
	{
		Renderer r = GetComponent<Renderer>();
		if(r == null)
		{
			ParticleSystem p = GetComponent<ParticleSystem>();
			if(p != null)
			{
				r = p.GetComponent<Renderer>();
			}
		}
		if(r != null)
		{
			// Copying leaves the shared material and its other users unchanged.
			mMat = new Material(r.sharedMaterial);
			mMat.renderQueue = renderQueue;
			r.material = mMat;
		}
	}

	void OnDestroy()
	{
		if(mMat != null)
		{
			Destroy(mMat);
		}
	}
}
