/*
 * Announces a finished expansion. Initalize sets the dialog up, fills the title and ordinal
 * message, adds the expansion's exp to the player's total and starts EmitParticle. An OK button
 * message leads to Close, which sets _close so the effect coroutine stops at its next check,
 * destroys the effects, runs the optional callback and starts the animated close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpansionFinishDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/ExpansionFinishDialog";

	public UILabel _subject;

	public UILabel _info;

	public UILabel _reward;

	private bool _close;

	private DinosaurLib.ExpandCondition _mExpand;

	private Camera particleCamera;

	private const float FireworksDelay = 0.7f;

	private List<GameObject> effectList = new List<GameObject>();

	private Action _callback;

	public void Initalize(DinosaurLib.ExpandCondition ec, Action callback)
	{
		this._callback = callback;
		this._mExpand = ec;
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		this.ShowReward(ec);
		this.GetReward(ec);
		base.StartCoroutine(this.EmitParticle());
	}

	private void ShowReward(DinosaurLib.ExpandCondition ec)
	{
		this._subject.text = Localization.Get("ExpansionFinishDialogTitle");
		string ordinal = string.Empty;
		// Ids 1 to 6 get their own ordinal key; any other id, 0 or 9 alike, falls to the 7th key.
		switch (ec.id)
		{
		case 1:
			ordinal = Localization.Get("1st");
			break;
		case 2:
			ordinal = Localization.Get("2nd");
			break;
		case 3:
			ordinal = Localization.Get("3rd");
			break;
		case 4:
			ordinal = Localization.Get("4th");
			break;
		case 5:
			ordinal = Localization.Get("5th");
			break;
		case 6:
			ordinal = Localization.Get("6th");
			break;
		default:
			ordinal = Localization.Get("7th");
			break;
		}
		this._info.text = string.Format(Localization.Get("ExpansionFinishDialogInfo"), ordinal);
		this._reward.text = string.Empty;
	}

	private void GetReward(DinosaurLib.ExpandCondition ec)
	{
		// Added straight into the in-memory player data each time Initalize runs.
		DinosaurLib.DApiReceiverData.playerData.totalExp += ec.exp;
	}

	/// <summary>
	/// Presses are ignored while any dialog animates; the close animation sets that shared flag at
	/// once, so a second OK press during closing does nothing.
	/// </summary>
	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		string a = val;
		if (a == null)
		{
			return;
		}
		if (a != "OKButton")
		{
			return;
		}
		this.Close();
	}

	/// <summary>
	/// Waits 0.7 s, plays the sound and spawns one effect per shared offset, then emits them 0.24 s
	/// apart; _close is checked between steps so a close mid-sequence stops further spawning and
	/// emitting.
	/// </summary>
	private IEnumerator EmitParticle()
	{
		yield return new WaitForSeconds(FireworksDelay);
		this.effectList = new List<GameObject>();
		GameObject effect = null;
		if (this._close)
		{
			yield break;
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.AREA_CLEAR, false, 1f, false);
		effect = (Resources.Load("Prefab/Particle/LevelUpEffect") as GameObject);
		if (this._close)
		{
			yield break;
		}
		int count = 1;
		Vector3[] particlePositions = Dialog.PARTICLE_POSITION;
		for (int i = 0; i < particlePositions.Length; i++)
		{
			Vector3 localPosition = particlePositions[i];
			GameObject tmpObj = UnityEngine.Object.Instantiate<GameObject>(effect);
			// Effects stay under the anchor unless a particle camera was set.
			tmpObj.transform.parent = this._anchor.transform;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.transform.localPosition = localPosition;
			tmpObj.name = string.Format("LevelUpEffect_{0}", count);
			if (this.particleCamera != null)
			{
				tmpObj.transform.parent = this.particleCamera.transform;
				tmpObj.transform.localPosition = localPosition;
			}
			if (this._close)
			{
				yield break;
			}
			this.effectList.Add(tmpObj);
			count++;
		}
		foreach (GameObject obj in this.effectList)
		{
			if (obj == null)
			{
				break;
			}
			ParticleEmitter[] emitters = obj.GetComponentsInChildren<ParticleEmitter>();
			for (int j = 0; j < emitters.Length; j++)
			{
				emitters[j].Emit();
			}
			if (this._close)
			{
				break;
			}
			yield return new WaitForSeconds(0.24f);
		}
		yield break;
	}

	public void SetParticleCamera(Camera camera)
	{
		this.particleCamera = camera;
	}

	private void Close()
	{
		this._close = true;
		if (this.effectList != null)
		{
			foreach (GameObject current in this.effectList)
			{
				UnityEngine.Object.Destroy(current);
			}
		}
		if (this._callback != null)
		{
			this._callback();
		}
		base.CloseDialog(true, true);
	}
}
