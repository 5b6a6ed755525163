/*
 * Shows a completion message for the mansion or the seine-generating facility, plays a sound and
 * fires three particle effects, and the player can close it only after the show ends. Initalize
 * picks the text and starts EmitLevelUpParticle, which sets endFire when it finishes. OnClick then
 * calls Close, which destroys the effects, runs the callback and closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// チュートリアルの最後に出てくるレベルアップの様なエフェクトを出すダイアログ
/// </summary>
public class MelranorMansionBuildingFinish : Dialog
{
	public enum SelectType
	{
		MelranorMansion,
		SeineGenerating,
	}
	
	//タップした場合の飛ぶ座標
	private static Vector3[] PARTICLE_POSITION = new Vector3[] 
	{ 
		new Vector3(-148f, -50f, -100f), 
		new Vector3(-227f, 366f, -100f), 
		new Vector3(153f, 417f, -100f), 
	};

	public const string PREFAB = "Prefab/Dialog/MelranorMansionBuildingFinish";
	[SerializeField] private UILabel msg;
	const float FireworksDelay = 0.7f;
	/// <summary>
	/// 花火アニメーションしてる間の入力
	/// </summary>
	private bool endFire;
	List<GameObject> effectList = new List<GameObject>();
	private Camera particleCamera = null;
	private System.Action _callback;
	private SelectType _selectType;

	public void Initalize(SelectType selectType, System.Action callback)
	{
		SetAnchorCamera(Page_Kind.MAIN);
		_callback = callback;
		_selectType = selectType;
		if (selectType == SelectType.MelranorMansion) {
			msg.text = Localization.Get("MelranorMansionBuildingFinish");
		}
		else if (selectType == SelectType.SeineGenerating) {
			msg.text = Localization.Get("SeineGeneratingBuildingFinish");
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.TUTORIAL_END);
		StartCoroutine(EmitLevelUpParticle());
	}
	
	public void SetParticleCamera(Camera camera)
	{
		particleCamera = camera;
	}
	
	/// <summary>
	/// Makes Close run only once, so repeated clicks neither call the callback twice nor close the
	/// dialog twice.
	/// </summary>
	bool dialogBusy;
	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	private void Close()
	{
		if (!dialogBusy) {
			dialogBusy = true;
			if (effectList != null) {
				foreach(GameObject effect in effectList) {
					GameObject.Destroy(effect);
				}
			}
			//閉じたら押されたボタンのコールバックを呼ぶ
			_callback();
			this.CloseDialog(true);
		}
    }

	//あまり拡大率に影響を受けないパーティクルの再生
	IEnumerator EmitLevelUpParticle()
	{
		yield return new WaitForSeconds(FireworksDelay);
		effectList = new List<GameObject>();
		GameObject effect = null;
		effect = Resources.Load("Prefab/Particle/TutorialFinishEffect") as GameObject;
		int count = 1;
		foreach(Vector3 dir in PARTICLE_POSITION) {
			GameObject tmpObj = GameObject.Instantiate(effect) as GameObject;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.name = string.Format("LevelUpEffect_{0}", count);
			// Without a particle camera the effect stays at the scene root at its prefab position,
			// because dir is applied only under the camera.
			if (particleCamera != null)
			{
				tmpObj.transform.parent = particleCamera.transform;
				tmpObj.transform.localPosition = dir;
			}
			effectList.Add(tmpObj);
			count++;
		}
		foreach(GameObject obj in effectList) {
			if (obj == null) {
				yield break;
			}
			foreach(ParticleEmitter particle in obj.GetComponentsInChildren<ParticleEmitter>()) {
				particle.Emit();
			}
			// With the three positions, the emissions happen 0.7, 1.24 and 1.78 seconds after
			// Initalize, and endFire turns true at 2.32 seconds.
			yield return new WaitForSeconds(0.54f);
		}
		endFire = true;
	}
    
	//ダイアログの終了
	void OnClick()
	{
		if (endFire) {
			Close();
		}
	}
}
