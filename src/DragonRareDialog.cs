/*
 * Plays a rare-dragon hatch reveal: rarity stars, ring and aura effects around the egg, then a
 * timed sequence that swaps the egg for an animated dragon sprite. Awake turns the pop-up
 * animation off, so the dialog appears at full scale and later closes without the shrink
 * animation. Initalize lays out stars, starts the opening effects and launches Animation, which
 * sets closeOk at its end. A click then reaches Close, which destroys the effects and the dragon
 * sprite, closes the dialog and reports the id and root object to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonRareDialog : Dialog
{
	public const string PREFAB = "Prefab/Dialog/DragonRareDialog";

	private const string MagicalRing = "Prefab/MainPage/Effect/CFXM4 Magical Ring";

	private const string PowerAura = "Prefab/MainPage/Effect/CFXM2_PowerAura";

	private const string Shiny = "Prefab/MainPage/Effect/CFXM4 Shiny";

	private const string ShinyItem = "Prefab/MainPage/Effect/CFXM2_ShinyItem";

	[SerializeField]
	private GameObject effectRoot;

	[SerializeField]
	private GameObject megarea;

	[SerializeField]
	private UISprite egg;

	[SerializeField]
	private SsSprite ssDragon;

	[SerializeField]
	private UILabel charaLabel;

	private DinosaurLib.MasterDinosaur masterDragon;

	private Camera particleCamera;

	private int _dragonId;

	private Action<int, GameObject> _callbackMainDragonRareDialog;

	private GameObject _root;

	private bool closeOk;

	/// <summary>
	/// Instance flag that lets Close run once; the base class's static busy flag is a separate
	/// value.
	/// </summary>
	private bool dialogBusy;

	[SerializeField]
	private GameObject bg;

	[SerializeField]
	private GameObject starPrefab;

	private const int StarMargin = 4;

	private int starSize;

	/// <summary>
	/// Per-star fade-in stagger on a 0.63 s base: star index 4 starts at 0.91 s.
	/// </summary>
	private const float StarDelayOffset = 0.07f;

	private List<GameObject> effectList = new List<GameObject>();

	private void Awake()
	{
		this.ssDragon.gameObject.SetActive(false);
		base.SetPupUpAni(false);
	}

	public void SetParticleCamera(Camera camera)
	{
		this.particleCamera = camera;
	}

	public void Initalize(int dragonId, Action<int, GameObject> callbackMainDragonRareDialog, GameObject root, int rarity = 5)
	{
		this._callbackMainDragonRareDialog = callbackMainDragonRareDialog;
		this._root = root;
		this.masterDragon = Dinosaur.GetMasterData(dragonId);
		this._dragonId = dragonId;
		base.SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		this.starSize = this.starPrefab.GetComponent<UISprite>().width;
		// Only rarity 5 or 6 requests placement content and builds stars; any other value shows
		// none.
		if (rarity == 5)
		{
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare5, false, null);
			this.StarReposition(rarity);
		}
		else if (rarity == 6)
		{
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare6, false, null);
			this.StarReposition(rarity);
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.WARP1, false, 1f, false);
		GameObject effect = UnityEngine.Object.Instantiate(Resources.Load("Prefab/MainPage/Effect/CFXM4 Magical Ring")) as GameObject;
		if (effect != null)
		{
			this.effectList.Add(effect);
			// Effects go under effectRoot, or under the particle camera when one was set, and the
			// local position is applied after parenting so it is relative to whichever parent was
			// chosen.
			effect.transform.parent = this.effectRoot.transform;
			if (this.particleCamera != null)
			{
				effect.transform.parent = this.particleCamera.transform;
			}
			effect.transform.localPosition = new Vector3(0f, -18f, 0f);
			effect.transform.localScale = Vector3.one;
		}
		effect = (UnityEngine.Object.Instantiate(Resources.Load("Prefab/MainPage/Effect/CFXM2_PowerAura")) as GameObject);
		if (effect != null)
		{
			this.effectList.Add(effect);
			effect.transform.parent = this.effectRoot.transform;
			if (this.particleCamera != null)
			{
				effect.transform.parent = this.particleCamera.transform;
			}
			effect.transform.localPosition = new Vector3(0f, -18f, 0f);
			effect.transform.localScale = Vector3.one;
		}
		this.egg.spriteName = string.Format("Egg{0:d3}", this.masterDragon.id);
		this.charaLabel.text = this.masterDragon.name;
		base.StartCoroutine(this.Animation());
	}

	/// <summary>
	/// Lays stars in a row from the first star's x, stepping by star width plus the 4-unit margin.
	/// With width 40 and rarity 5, half is 2.5, the first x is -(100 + 8) = -108, and the rest
	/// follow at -64, -20, 24 and 68.
	/// </summary>
	private void StarReposition(int rarity)
	{
		float half = (float)rarity / 2f;
		GameObject previousStar = null;
		for (int i = 0; i < rarity; i++)
		{
			GameObject star = UnityEngine.Object.Instantiate<GameObject>(this.starPrefab);
			star.transform.SetParent(this.bg.transform, false);
			if (i == 0)
			{
				star.transform.localPosition = new Vector3(-((float)this.starSize * half + StarMargin * (half - 0.5f)), this.starPrefab.transform.localPosition.y, this.starPrefab.transform.localPosition.z);
			}
			else
			{
				Vector3 localPosition = previousStar.transform.localPosition;
				localPosition.x += (float)this.starSize + StarMargin;
				star.transform.localPosition = localPosition;
			}
			previousStar = star;
			star.GetComponent<TweenAlpha>().delay = 0.63f + StarDelayOffset * (float)i;
		}
	}

	/// <summary>
	/// Timeline from setup: at 3.3 s a shine effect appears at render queue 4000, at 4.0 s the egg
	/// hides and the dragon plays its wait motion, at 5.2 s megarea shows with a second shine and
	/// the character motion, and from 7.3 s a click may close.
	/// </summary>
	private IEnumerator Animation()
	{
		yield return new WaitForSeconds(0.16f);
		yield return new WaitForSeconds(3.14f);
		GameObject effect = UnityEngine.Object.Instantiate(Resources.Load("Prefab/MainPage/Effect/CFXM4 Shiny")) as GameObject;
		if (effect != null)
		{
			this.effectList.Add(effect);
			effect.transform.parent = this.effectRoot.transform;
			if (this.particleCamera != null)
			{
				effect.transform.parent = this.particleCamera.transform;
			}
			ChangeRenderQueue.GameObjectChangeQueue(effect, 4000);
			effect.transform.localPosition = new Vector3(0f, -150f, 0f);
			effect.transform.localScale = Vector3.one;
		}
		yield return new WaitForSeconds(0.7f);
		this.egg.enabled = false;
		this.SetSSDragon();
		this.SetMotionData(DinosaurLib.EnumMotionDinosaur.SimDiaWait);
		yield return new WaitForSeconds(1.2f);
		this.megarea.SetActive(true);
		effect = (UnityEngine.Object.Instantiate(Resources.Load("Prefab/MainPage/Effect/CFXM2_ShinyItem")) as GameObject);
		if (effect != null)
		{
			this.effectList.Add(effect);
			effect.transform.parent = this.effectRoot.transform;
			if (this.particleCamera != null)
			{
				effect.transform.parent = this.particleCamera.transform;
			}
			effect.transform.localPosition = new Vector3(0f, 50f, 0f);
			effect.transform.localScale = Vector3.one;
		}
		this.SetMotionData(DinosaurLib.EnumMotionDinosaur.SimDiaChara);
		yield return new WaitForSeconds(2.1f);
		this.closeOk = true;
		yield return null;
	}

	/// <summary>
	/// SetParticleCamera must have been called, since the sprite is parented to that camera and
	/// shown at double scale.
	/// </summary>
	private void SetSSDragon()
	{
		this.ssDragon.gameObject.SetActive(true);
		this.ssDragon.gameObject.transform.parent = this.particleCamera.gameObject.transform;
		this.ssDragon.gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
		this.ssDragon.gameObject.transform.localPosition = new Vector3(0f, -85f, 38f);
	}

	/// <summary>
	/// The frame range is read from the master motion table at index id - 1 and then by motion
	/// value, so dragon 12 uses entry 11; the animation is built for the generation of 1 exp.
	/// </summary>
	private void SetMotionData(DinosaurLib.EnumMotionDinosaur number)
	{
		this.ssDragon.Pause();
		Dinosaur.Generation kind = Dinosaur.CalcGenerationFromExp(1);
		this.ssDragon.Animation = DinosaurLib.Util.MakeCharaSsAnimation(DinosaurLib.Util.SSFileKind.DragonRGBA, this.masterDragon.id, kind);
		this.ssDragon.AnimFrame = 0f;
		this.ssDragon._startAnimeFrame = DinosaurLib.DApiReceiverData.dinosaurMasters[this.masterDragon.id - 1].motion.startFlame[(int)number];
		this.ssDragon._endAnimeFrame = DinosaurLib.DApiReceiverData.dinosaurMasters[this.masterDragon.id - 1].motion.endFlame[(int)number];
		this.ssDragon.ResetAnimationStatus();
		this.ssDragon.Play();
	}

	private void Close()
	{
		if (!this.dialogBusy)
		{
			this.dialogBusy = true;
			foreach (GameObject effect in this.effectList)
			{
				UnityEngine.Object.Destroy(effect);
			}
			// The dragon sprite and effects may sit under the camera rather than the dialog, so
			// destroying the dialog alone would not remove them.
			UnityEngine.Object.Destroy(this.ssDragon.gameObject);
			base.CloseDialog(true, true);
			this._callbackMainDragonRareDialog(this._dragonId, this._root);
		}
	}

	private void OnClick()
	{
		Debug.Log("DragonRareDialog OnClick");
		if (this.closeOk)
		{
			this.Close();
		}
	}
}
