/*
 * Shows a dragon's egg sprite and a rarity message, then fires three celebration effects and
 * accepts a click to close only after the last one. Initalize sets the dialog up as a MAIN dialog
 * and starts EmitLevelUpParticle. Once that sets endFire, OnClick leads to Close, which destroys
 * the effects, reports the dragon id to the callback and runs the animated close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonNestPassDialog : Dialog
{
	public const string PREFAB = "Prefab/Dialog/DragonNestPassDialog";

	[SerializeField]
	private UISprite egg;

	[SerializeField]
	private UILabel msg;

	private const float FireworksDelay = 0.7f;

	private Action<int> _callbackDragonNestPassDialog;

	private Camera particleCamera;

	private int _dragonId;

	/// <summary>
	/// Its own three effect offsets, used here in place of Dialog.PARTICLE_POSITION.
	/// </summary>
	private static Vector3[] PARTICLE_POSITION = new Vector3[]
	{
		new Vector3(-148f, -50f, -100f),
		new Vector3(-227f, 366f, -100f),
		new Vector3(153f, 417f, -100f)
	};

	private bool endFire;

	/// <summary>
	/// Instance flag, separate from the base class's static one, that lets Close run only once.
	/// </summary>
	private bool dialogBusy;

	private List<GameObject> effectList = new List<GameObject>();

	public void Initalize(int dragonId, Action<int> callbackDragonNestPassDialog)
	{
		this._dragonId = dragonId;
		this._callbackDragonNestPassDialog = callbackDragonNestPassDialog;
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		// Egg sprite names use the id zero-padded to three digits, so id 7 gives Egg007.
		this.egg.spriteName = string.Format("Egg{0:d3}", dragonId);
		DinosaurLib.MasterDinosaur masterData = Dinosaur.GetMasterData(dragonId);
		this.msg.text = string.Format(Localization.Get("DragonNestPassDialogMsg"), (int)masterData.rarity);
		SoundManager.PlaySE(SoundManager.SE_TYPE.TUTORIAL_END, false, 1f, false);
		base.StartCoroutine(this.EmitLevelUpParticle());
	}

	private void OnClick()
	{
		if (this.endFire)
		{
			this.Close();
		}
	}

	public void SetParticleCamera(Camera camera)
	{
		this.particleCamera = camera;
	}

	private void Close()
	{
		if (!this.dialogBusy)
		{
			this.dialogBusy = true;
			if (this.effectList != null)
			{
				foreach (GameObject effect in this.effectList)
				{
					UnityEngine.Object.Destroy(effect);
				}
			}
			// The callback from Initalize is called here unconditionally, so a non-null one is
			// required.
			this._callbackDragonNestPassDialog(this._dragonId);
			base.CloseDialog(true, true);
		}
	}

	/// <summary>
	/// After a 0.7 s delay the effects emit 0.54 s apart, so with three positions endFire is set
	/// about 2.32 s after setup; effects are moved to their offsets only when a particle camera was
	/// set.
	/// </summary>
	private IEnumerator EmitLevelUpParticle()
	{
		yield return new WaitForSeconds(DragonNestPassDialog.FireworksDelay);
		this.effectList = new List<GameObject>();
		GameObject effect = null;
		effect = (Resources.Load("Prefab/Particle/TutorialFinishEffect") as GameObject);
		int count = 1;
		Vector3[] positions = DragonNestPassDialog.PARTICLE_POSITION;
		for (int i = 0; i < positions.Length; i++)
		{
			Vector3 localPosition = positions[i];
			GameObject tmpObj = UnityEngine.Object.Instantiate<GameObject>(effect);
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.name = string.Format("LevelUpEffect_{0}", count);
			if (this.particleCamera != null)
			{
				tmpObj.transform.parent = this.particleCamera.transform;
				tmpObj.transform.localPosition = localPosition;
			}
			this.effectList.Add(tmpObj);
			count++;
		}
		using (List<GameObject>.Enumerator enumerator = this.effectList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject obj = enumerator.Current;
				if (obj == null)
				{
					yield break;
				}
				ParticleEmitter[] emitters = obj.GetComponentsInChildren<ParticleEmitter>();
				for (int j = 0; j < emitters.Length; j++)
				{
					ParticleEmitter particleEmitter = emitters[j];
					particleEmitter.Emit();
				}
				yield return new WaitForSeconds(0.54f);
			}
		}
		this.endFire = true;
		yield break;
	}
}
