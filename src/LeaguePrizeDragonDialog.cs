/*
 * Shows a three-step message for a dragon-egg prize won by league rank. Each click moves to the
 * next message, and the third click closes the dialog. Initalize sets the egg sprite, the first
 * message and a sound, then starts a coroutine. After 0.7 s that coroutine spawns fireworks
 * effects and fires them one after another. Close sets _close, which the coroutine checks so it
 * stops early. It then destroys the effects, passes the dragon id to the callback and closes the
 * dialog. SetParticleCamera must run before the delay ends, or the effects are neither parented
 * nor positioned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class LeaguePrizeDragonDialog : Dialog
{
	public const string PREFAB = "Prefab/Dialog/LeaguePrizeDragonDialog";

	[SerializeField]
	private UISprite egg;

	[SerializeField]
	private UILabel msg;

	public enum Status
	{
		Info1,
		Info2,
		Info3,
	}

	private const float FireworksDelay = 0.7f;

	private System.Action<int> _callbackDragonNestPassDialog;
	private Camera		particleCamera;
	private List<GameObject> effectList = new List<GameObject>();
	/// <summary>
	/// Local positions under the particle camera, one effect per entry; the array length sets how
	/// many effects spawn.
	/// </summary>
	private static Vector3[] PARTICLE_POSITION = new Vector3[] {
		new Vector3(-148f,-50f,-100f),
		new Vector3(-227f,366f,-100f),
		new Vector3(153,417,-100f),
	};

	private int	_dragonId;
	private MasterDinosaur _dragon;
	private bool dialogBusy = false;
	/// <summary>
	/// Holds a Status value as an int; OnClick advances it Info1, Info2, Info3.
	/// </summary>
	private int _status;
	private bool _close;

	public void Initalize(int dragonId, int rank, System.Action<int> callbackDragonNestPassDialog)
	{
		_dragonId = dragonId;
		_callbackDragonNestPassDialog = callbackDragonNestPassDialog;
		_dragon = Dinosaur.GetMasterData (dragonId);

		_status = (int)Status.Info1;

		SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);

		// d3 zero-pads the id, e.g. dragonId 7 gives "Egg007".
		egg.spriteName = string.Format("Egg{0:d3}", dragonId);

		msg.text = string.Format (Localization.Get ("LeaguePrizeDragonInfo1"), Util.OrdinalNumber (rank));

		SoundManager.PlaySE(SoundManager.SE_TYPE.TUTORIAL_END);

		StartCoroutine (EmitLevelUpParticle ());
	}

	void OnClick()
	{
		switch (_status) {
		case (int)Status.Info1:
			msg.text = string.Format (Localization.Get ("LeaguePrizeDragonInfo2"), _dragon.name);
			_status = (int)Status.Info2;
			break;

		case (int)Status.Info2:
			msg.text = string.Format (Localization.Get ("LeaguePrizeDragonInfo3"));
			_status = (int)Status.Info3;
			break;

		case (int)Status.Info3:
			Close ();
			break;
		}
	}

	public void SetParticleCamera(Camera camera)
	{
		particleCamera = camera;
	}

	private void Close() {
		// Guards against repeated clicks, so the callback and CloseDialog run only once.
		if (!dialogBusy) {
			_close = true;
			dialogBusy = true;

			if(effectList != null){
				foreach(GameObject obj in effectList) {
					Destroy(obj);
				}
			}

			_callbackDragonNestPassDialog (_dragonId);
			this.CloseDialog( true, true );
		}
	}

	private IEnumerator EmitLevelUpParticle() {
		yield return new WaitForSeconds(FireworksDelay);
		// The list is replaced here, so Close destroys whatever this coroutine has added so far.
		effectList = new List<GameObject>();
		GameObject effect = null;

		if (_close) {
			yield break;
		}

		effect = Resources.Load("Prefab/Particle/TutorialFinishEffect") as GameObject;

		int count = 1;
		for(int n=0; n<PARTICLE_POSITION.Length; n++){
			if (_close) {
				yield break;
			}
			GameObject tmpObj = Instantiate(effect) as GameObject;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.name = string.Format("LevelUpEffect_{0}",count);

			if(particleCamera != null){
				tmpObj.transform.parent = particleCamera.transform;
				tmpObj.transform.localPosition = PARTICLE_POSITION[n];
			}

			effectList.Add(tmpObj);
			count++;
		}

		// Each effect's emitters fire, then there is a 0.54 s pause before the next effect; a
		// destroyed (null) entry ends the loop.
		foreach(GameObject obj in effectList){
			if(obj == null){
				break;
			}
			foreach(ParticleEmitter pe in obj.GetComponentsInChildren<ParticleEmitter>()){
				if (_close) {
					yield break;
				}
				pe.Emit();
			}
			yield return new WaitForSeconds(0.54f);
		}
	}
}
