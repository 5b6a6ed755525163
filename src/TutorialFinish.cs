/*
 * Plays the tutorial-finished popup: a TweenScale fades it in, then a finger appears after 0.2
 * seconds and three particle effects fire at fixed positions from 0.7 seconds on. FadeOut sets a
 * close flag and destroys the effects, which stops the particle coroutine, then reverses the tween
 * and deactivates the object when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialFinish : MonoBehaviour
{
	[SerializeField] private GameObject finger;
	[SerializeField] private UISprite bg;

	private TweenScale tw;
	private const float FireworksDelay = 0.7f;
	public static Vector3[] PARTICLE_POSITION = new[]{ new Vector3(226f,-102f,-100f),
														new Vector3(-227f,366f,-100f),
														new Vector3(153f,417f,-100f)};
	private bool _close = false;

	private void Awake()
	{
		finger.SetActive(false);
		tw = gameObject.GetComponent<TweenScale>();
	}

	public void Initalize()
	{
		// Set replaces any earlier onFinished handler; FadeOut later swaps it for deactivation.
		EventDelegate.Set(this.tw.onFinished, OnfadeIn);
		tw.enabled = true;
		tw.Play(true);
		SoundManager.PlaySE(SoundManager.SE_TYPE.TUTORIAL_END, false);
	}

	private void OnfadeIn()
	{
		StartCoroutine(ShowFinger());
		
		StartCoroutine(EmitLevelUpParticle());
	}
	
	private IEnumerator ShowFinger()
	{
		yield return new WaitForSeconds(0.2f);
		finger.SetActive(true);
	}

	public void FadeOut()
	{
		bg.gameObject.SetActive(false);
		Close();
		finger.SetActive(false);
		tw.Play(false);
		EventDelegate.Set(this.tw.onFinished, onFinishFadeOut);
		SoundManager.PlaySE(SoundManager.SE_TYPE.CLOSE_BUTTON, false);
	}

	private void onFinishFadeOut()
	{
		gameObject.SetActive(false);
	}

	//エフェクト発光
	private IEnumerator EmitLevelUpParticle()
	{
		yield return new WaitForSeconds(FireworksDelay);
		// The list is replaced only after the delay, so a Close during the wait finds the earlier
		// empty list and the close flag check below ends the coroutine.
		effectList = new List<GameObject>();
		
		GameObject effect = null;

		if(_close)
		{
			yield break;
		}

		effect = Resources.Load("Prefab/Particle/TutorialFinishEffect") as GameObject;

		if(_close)
		{
			yield break;
		}
		
		var count = 1;
		foreach (var position in PARTICLE_POSITION)
		{
			var tmpObj = Instantiate(effect) as GameObject;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.name = string.Format("LevelUpEffect_{0}", count);
			// Without a camera from SetParticleCamera, the effect stays unparented at its prefab
			// position.
			if (particleCamera != null)
			{
				tmpObj.transform.parent = particleCamera.transform;
				tmpObj.transform.localPosition = position;
			}

			if(_close)
			{
				yield break;
			}
			
			effectList.Add(tmpObj);
			count++;
		}
		
		
		foreach (var obj in effectList)
		{
			// Destroyed effects compare equal to null in Unity, so a Close during the sequence
			// ends this loop.
			if (obj == null)
			{
				break;
			}

			var particles = obj.GetComponentsInChildren<ParticleEmitter>();
			foreach (var particle in particles)
			{
				particle.Emit();
			}
			if(_close)
			{
				break;
			}
			yield return new WaitForSeconds(0.24f);
		}
	}

	public void SetParticleCamera(Camera camera)
	{
		particleCamera = camera;
	}


	private List<GameObject> effectList = new List<GameObject>();
	
	private Camera particleCamera;

	private void Close()
	{
		_close = true;
		
		if (effectList != null)
		{
			foreach (var item in effectList)
			{
				Destroy(item);
			}
		}
	}
}
