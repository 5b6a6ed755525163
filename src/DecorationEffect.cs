/*
 * Plays a set of particle systems in a loop on a decoration, and stops them while the decoration
 * found two levels up is in a move or shop state. Each instance first waits a staggered delay
 * taken from a counter shared by all instances, then alternates between playing its particles and
 * waiting.
 */
using UnityEngine;
using System.Collections;

public class DecorationEffect : MonoBehaviour {
	private CDecoration _dec;
	[SerializeField]
	private float minTime;
	[SerializeField]
	private float maxTime = 2f;
	[SerializeField]
	private ParticleSystem[] particles;
	private int addVal = 1;
	/// <summary>
	/// Shared by every instance, so start delays cycle: with maxTime 2, successive starts wait 1,
	/// 0, 1, 0 seconds.
	/// </summary>
	private static int effects = 0;
	private int seedAddCounter = 0;


	void Start(){
		_dec = this.transform.parent.parent.GetComponentInChildren<CDecoration> ();
		StartCoroutine (UpdateCoroutine ());
	}

	IEnumerator UpdateCoroutine()
	{
		effects++;
		
		if (effects >= maxTime)
		{
			effects = 0;
		}
		yield return new WaitForSeconds(effects);
		
		while (true)
		{
			if(_dec.eState == ObjectCollider.State.STATE_MOVE || _dec.eState == ObjectCollider.State.STATE_SHOP){
				//エフェクトを止める
				StopEffects();
				//演出止められている、もしくはショップを開いている時の処理
				yield return new WaitForSeconds(3);
				
			} else {
				//エフェクト再生
				if(particles != null)
				{
					yield return StartCoroutine(PlayEffectDelayed());
				}
			}
			
			yield return null;
		}
	}

	void OnEnable() {
		StopAllCoroutines();
		StartCoroutine(UpdateCoroutine());
	}

	/// <summary>
	/// エフェクトを止める.
	/// </summary>
	void StopEffects() {
		foreach(ParticleSystem p in particles) {
			p.Stop();
		}
	}

	/// <summary>
	/// 演出速度管理.
	/// </summary>
	IEnumerator PlayEffectDelayed(){
		
		float duration = 0f;
		
		foreach(ParticleSystem p in particles) {
			
			p.Play();
			
			if(p.duration > duration) {
				duration = p.duration;
			}
		}

		// Waits for the longest particle duration plus a random extra; durations 1.5 and 3 with a
		// range of 0 to 2 wait between 3 and 5 seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(minTime, maxTime) + duration);
	}
}
