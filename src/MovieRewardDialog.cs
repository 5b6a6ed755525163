/*
 * Shows a reward result, either jewels or a named stone, and plays level-up fireworks. Initalize
 * fills the text and icon and starts EmitParticle, which spawns one effect per position after a
 * short delay and fires them one after another. Close sets _close so the coroutine stops, destroys
 * the spawned effects and reports the count and kind to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovieRewardDialog : Dialog
{
	public enum RewardKind
	{
		Jewel = 1,
		Stone
	}

	public const string PFB_PATH = "Prefab/Dialog/MovieRewardDialog";

	private const string SPRITE_NAME_STONE_ICON = "Icon_Sim_VdR_ImageStone{0}";

	private Camera particleCamera;

	private bool _close;

	private const float FireworksDelay = 0.7f;

	[SerializeField]
	private UILabel _rewardInfo;

	[SerializeField]
	private UISprite _rewardIcon;

	private Action<int, RewardKind> _callback;

	private int _acqCount;

	private RewardKind _rewardKind;

	private List<GameObject> effectList = new List<GameObject>();

	public void Initalize(int acqCount, Dialog.Page_Kind kind, Action<int, RewardKind> callback, RewardKind rewardKind = RewardKind.Jewel, int masterId = 0)
	{
		_callback = callback;
		_acqCount = acqCount;
		_rewardKind = rewardKind;
		SetAnchorCamera(kind);
		if (_rewardKind == RewardKind.Jewel)
		{
			_rewardInfo.text = string.Format(Localization.Get("MovieRewardDialogJewelInfo"), acqCount);
		}
		else
		{
			_rewardInfo.text = string.Format(Localization.Get("MovieRewardDialogStoneInfo"), acqCount, StoneUtil.GetStoneName(masterId));
			// Stone icon sprite from the master ID, e.g. masterId 5 gives
			// 'Icon_Sim_VdR_ImageStone5'; the jewel case keeps the prefab's icon.
			_rewardIcon.spriteName = string.Format(SPRITE_NAME_STONE_ICON, masterId);
		}
		StartCoroutine(EmitParticle(kind));
	}

	private void ButtonMessageReceiver(string val)
	{
		if (!Dialog.BusyDialog())
		{
			switch (val)
			{
			case "OKButton":
				SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);
				Close();
				break;
			}
		}
	}

	private void Close()
	{
		_close = true;
		if (effectList != null)
		{
			foreach (GameObject effect in effectList)
			{
				UnityEngine.Object.Destroy(effect);
			}
		}
		if (_callback != null)
		{
			_callback(_acqCount, _rewardKind);
		}
		CloseDialog(true);
	}

	/// <summary>
	/// Must be set before EmitParticle's delay ends, since the camera is read when the effects are
	/// spawned.
	/// </summary>
	public void SetParticleCamera(Camera camera)
	{
		particleCamera = camera;
	}

	private IEnumerator EmitParticle(Dialog.Page_Kind kind)
	{
		effectList = new List<GameObject>();
		GameObject effect = null;
		// The main page uses LevelUpEffect; any other page kind uses the adventure variant.
		if (kind == Dialog.Page_Kind.MAIN)
		{
			effect = (Resources.Load("Prefab/Particle/LevelUpEffect") as GameObject);
		}
		else
		{
			effect = (Resources.Load("Prefab/Particle/LevelUpEffectAdventure") as GameObject);
		}
		yield return new WaitForSeconds(FireworksDelay);
		// Close may run during the delay. _close is checked here and in each loop, so nothing is
		// spawned or emitted after it.
		if (_close)
		{
			yield break;
		}
		int count = 1;
		foreach (Vector3 pv in PARTICLE_POSITION)
		{
			if (_close)
			{
				yield break;
			}
			GameObject tmpObj = UnityEngine.Object.Instantiate(effect);
			tmpObj.transform.parent = base.gameObject.transform;
			tmpObj.layer = base.gameObject.layer;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.transform.localPosition = pv;
			tmpObj.name = $"LevelUpEffect_{count}";
			// With a particle camera set, the effect is moved under it at the same local position.
			if (particleCamera != null)
			{
				tmpObj.transform.parent = particleCamera.transform;
				tmpObj.transform.localPosition = pv;
			}
			effectList.Add(tmpObj);
			count++;
		}
		foreach (GameObject obj in effectList)
		{
			// Effects destroyed by Close compare equal to null, which ends the emit loop.
			if (obj == null)
			{
				break;
			}
			foreach (ParticleEmitter em in obj.GetComponentsInChildren<ParticleEmitter>())
			{
				if (_close)
				{
					yield break;
				}
				em.Emit();
			}
			// Effects fire one after another, 0.24 s apart.
			yield return new WaitForSeconds(0.24f);
		}
	}
}
