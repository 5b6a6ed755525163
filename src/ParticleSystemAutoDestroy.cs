/*
 * Destroys its own GameObject once its particle effect should have finished: the system on the
 * object itself, or failing that, one found in its children.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    public ParticleSystemAutoDestroy()
    {
    }

    void Start()
    {
			//	自身になければ子にパーティクルがあるか探す。
		ParticleSystem ps = gameObject.GetComponent<ParticleSystem>();
		if( ps != null ){
	        // The delay is duration plus startLifetime, so the last emitted particles can die out
	        // first: 2 s + 1.5 s destroys the object after 3.5 s.
	        Destroy( this.gameObject, this.gameObject.GetComponent<ParticleSystem>().duration + this.gameObject.GetComponent<ParticleSystem>().startLifetime);
		}
		else{
			ps = gameObject.GetComponentInChildren<ParticleSystem>();
			if( ps == null )
			{
				// With no particle system anywhere, the object is left alive.
				return;
			}
	        Destroy( this.gameObject, ps.gameObject.GetComponent<ParticleSystem>().duration + ps.gameObject.GetComponent<ParticleSystem>().startLifetime);
		}
    }
}
