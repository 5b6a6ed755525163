/*
 * Shows the adventure-key release dialog and, after a short delay, plays a fireworks effect at
 * each position in PARTICLE_POSITION, one every 0.24 seconds. Initalize anchors the dialog and
 * starts the EmitParticle coroutine, and SetParticleCamera can move the effects onto another
 * camera. The OK button runs Close, which sets _close so the coroutine stops at its next check,
 * and destroys the effects made so far.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 冒険キー解放ダイアログ
/// </summary>
public class AdventureKeyRelease : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/AdventureKeyRelease";
	const float FireworksDelay = 0.7f;
	List<GameObject> effectList = new List<GameObject>();
	/// <summary>
	/// Set by Close. EmitParticle checks it after each wait or spawn, so a dialog closed mid-show
	/// spawns and emits nothing more.
	/// </summary>
	private bool _close;
	private Camera particleCamera = null;

	public void Initalize()
	{
		SetAnchorCamera(Page_Kind.MAIN);
		StartCoroutine(EmitParticle());
	}

	// CloseButton ボタンが押された
	void ButtonMessageReceiver(string val)
	{
		if (BusyDialog()) {
			return;
		}

		switch(val)
		{
			// OKボタン
			case "OKButton":
				Close();
				break;
		}
	}

	IEnumerator EmitParticle()
	{
		yield return new WaitForSeconds(FireworksDelay);
		effectList = new List<GameObject>();
		GameObject effect = null;
		if (_close) {
			yield break;
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.AREA_CLEAR);
		effect = Resources.Load("Prefab/Particle/LevelUpEffectAdventure") as GameObject;
		if (_close) {
			yield break;
		}
		int count = 1;
		foreach(Vector3 dir in PARTICLE_POSITION) {
			GameObject tmpObj = GameObject.Instantiate(effect);
			tmpObj.transform.parent = _anchor.transform;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.transform.localPosition = dir;
			tmpObj.name = string.Format("LevelUpEffect_{0}", count);
			// After reparenting, dir is reapplied as the local position under the camera. The
			// camera is read as each effect is made, so it must be set within the 0.7 second delay
			// to apply to all of them.
			if (particleCamera != null)
			{
				tmpObj.transform.parent = particleCamera.transform;
				tmpObj.transform.localPosition = dir;
			}
			if (_close) {
				yield break;
			}
			effectList.Add(tmpObj);
			count++;
		}
		foreach(GameObject obj in effectList) {
			// Close destroys the listed effects, and a destroyed Unity object compares equal to
			// null, so emission stops there.
			if (obj == null) {
				break;
			}
			foreach(ParticleEmitter particle in obj.GetComponentsInChildren<ParticleEmitter>()) {
				particle.Emit();
			}
			if (_close) {
				break;
			}
			yield return new WaitForSeconds(0.24f);
		}
	}
	
	public void SetParticleCamera(Camera camera)
	{
		particleCamera = camera;
	}


	private void Close()
	{
		_close = true;
		if (effectList != null) {
			foreach(GameObject effect in effectList) {
				GameObject.Destroy(effect);
			}
		}
		this.CloseDialog(true);
	}
}
