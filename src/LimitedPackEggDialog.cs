/*
 * Shows the bonus egg granted after a pack purchase, with a sound effect, a delayed firework and
 * the egg's dragon name in the info text. Initialize stores the egg ID and callback and starts
 * StartAnimation. OK runs the callback, which the pack dialog uses to close itself, then closes
 * this dialog.
 */
using System.Collections;
using UnityEngine;

public class LimitedPackEggDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/LimitedPackEggDialog";

	[SerializeField]
	private UISprite _bonusEgg;

	public UILabel _info;

	public UILabel title;

	public SsSprite firework;

	private int _eggId;

	private System.Action _callback;

	public Animator animator;

	public void Initialize(int eggId, System.Action callback)
	{
		_eggId = eggId;
		_callback = callback;
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		ChangeRenderQueue fireworkQueue = firework.gameObject.GetComponent<ChangeRenderQueue>();
		int sortOrder = base.gameObject.GetComponent<UIPanel>().startingRenderQueue;
		// Puts the firework 15 render-queue steps above the panel's start so it draws over the
		// panel's widgets.
		sortOrder += 15;
		fireworkQueue.ChangeQueue(sortOrder);
		StartCoroutine(StartAnimation());
		SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE, false, 1f, false);
		string dragonName = Dinosaur.GetMasterData(_eggId).name;
		_info.text = string.Format(Localization.Get("StarterPackEggDialogInfo"), dragonName);
		_bonusEgg.spriteName = Dinosaur.GetEggName(_eggId);
	}

	private void Awake()
	{
		firework.gameObject.SetActive(false);
	}

	private IEnumerator StartAnimation()
	{
		// Waits frame by frame until ActionManager.action clears, then half a second more, before
		// the firework appears.
		while (ActionManager.action)
		{
			yield return 0;
		}
		yield return new WaitForSeconds(0.5f);
		firework.gameObject.SetActive(true);
		if (firework != null)
		{
			firework.Play();
		}
		animator.SetBool("Idle", true);
	}

	private void ButtonMessageReceiver(string val)
	{
		if (!Dialog.BusyDialog())
		{
			switch (val)
			{
			case "OKButton":
				if (_callback != null)
				{
					_callback();
				}
				CloseDialog();
				break;
			}
		}
	}

	private void CloseDialog()
	{
		CloseDialog(true);
	}
}
