/*
 * Base behaviour for stacked pop-up dialogs and their open and close animations. SetAnchorCamera
 * must run once the dialog sits under an object holding a Camera. It raises every child UIPanel's
 * render queue and depth by the number of dialogs already counted, bumps the shared static count
 * and starts PopUp. PopUp and DeleteAnimation scale the root along a sine curve while holding the
 * static busy flag. Closing ends in Destroy, whose OnDestroy hands the count back, and subclasses
 * add content and effects and call CloseDialog.
 */
using DinosaurLib;
using System;
using System.Collections;
using UnityEngine;

public class Dialog : MonoBehaviour
{
	public enum Button_Kind
	{
		OK,
		NO,
		YES,
		PLACE,
		SELL,
		CLOSE,
		FOOD,
		FEED,
		NAME,
		MOVE,
		FOOD_LINK
	}

	public enum ICON_TYPE
	{
		Coin,
		Jewel,
		CoinExclamation,
		JewelExclamation,
		FoodExclamation,
		Exclamation,
		Clock,
		Gift,
		Cancel,
		UpGrade,
		Heart,
		EnergyExclamation,
		EggExclamation,
		Orb,
		OrbExclamation,
		None1,
		None2,
		TicketGarbage,
		ClanDefault,
		ClanExclamation,
		ClanConnectError,
		ClanPromoteQuestion,
		ClanDemoteQuestion,
		ClanTreasureOpenNon,
		MagicStone1,
		MagicStone2,
		MagicStone3,
		MagicStone4,
		MagicStone5,
		AttributeFoodExclamation
	}

	/// <summary>
	/// Only MAIN changes behaviour in this class: it registers through MainGUI.CreateDialog on
	/// setup and MainGUI.DeleteDialog on close, while every other kind just pops up and closes.
	/// </summary>
	public enum Page_Kind
	{
		MAIN,
		SHOP,
		COLLECTION,
		TIPS,
		COLLECTION_DETAIL,
		ADVENTER_TO_SHOP,
		ADVENTER_EGG_STORAGE,
		EGG_STORAGE,
		BATTLE,
		Social,
		ARENA,
		GOAL,
		BreedCave,
		Evolution,
		SETTING,
		GUILD,
		ADVENTER_TREASURE_STORAGE,
		TICKET_STORAGE,
		MELRANOR_MANSION,
		SEINE_GENERATING
	}

	/// <summary>
	/// Stacking constants: a panel's start queue is 3500, plus 50 per dialog already counted, plus
	/// 20 per unit of panel depth, and its depth grows by 5 per counted dialog; the second dialog's
	/// depth-2 panel gets queue 3590 and depth 7.
	/// </summary>
	public const int BaseRenderQueue = 3500;

	public const int AddRenderQueue = 50;

	public const int BaseDepth = 10;

	public const int AddDepth = 5;

	public static Vector3[] PARTICLE_POSITION = new Vector3[]
	{
		new Vector3(226f, -102f, -100f),
		new Vector3(-227f, 366f, -100f),
		new Vector3(153f, 417f, -100f)
	};

	private int m_dialogCount;

	protected Vector3 _panelPosition = new Vector3(480f, -320f, 0f);

	[SerializeField]
	protected UIAnchor _anchor;

	[SerializeField]
	protected GameObject _rootObject;

	public UISprite _bgBlack;

	/// <summary>
	/// Set by the first SetAnchorCamera call; it stops later calls from re-binding the camera or
	/// popping up again, and tells the close paths whether MainGUI was told about this dialog.
	/// </summary>
	private bool depthSet;

	public Dialog.Page_Kind _pageKind;

	public Action endPopUp;

	/// <summary>
	/// When false, the dialog shows at full scale at once, PopUp only runs its finish steps, and
	/// CloseDialog skips DeleteAnimation.
	/// </summary>
	private bool pupUpAni = true;

	/// <summary>
	/// Dialogs set up and not yet destroyed, shared by all dialogs; it drives the render queue,
	/// depth and z offset of the next one.
	/// </summary>
	public static int dialogCount = 0;

	/// <summary>
	/// True while any dialog animates in or out; subclasses read it through BusyDialog to ignore
	/// presses meanwhile.
	/// </summary>
	private static bool dialogBusy = false;

	protected readonly string[] ALERT_ICON_NAME = new string[]
	{
		"Icon_Sim_Dialog_Alert1",
		"Icon_Sim_Dialog_Alert2",
		"Icon_Sim_Dialog_Alert3",
		"Icon_Sim_Dialog_Alert4",
		"Icon_Sim_Dialog_Alert5",
		"Icon_Sim_Dialog_Alert6",
		"Icon_Sim_Dialog_Alert7",
		"Icon_Sim_Dialog_Alert8",
		"Icon_Sim_Dialog_Alert9",
		"Icon_Sim_Dialog_Alert10",
		"Icon_Sim_Dialog_Alert11",
		"Icon_Sim_Dialog_Alert12",
		"Icon_Sim_Dialog_Alert13",
		"Icon_Sim_Dialog_Alert14",
		"Icon_Sim_Dialog_Alert15",
		"Icon_Sim_Dialog_Alert16",
		"Icon_Sim_Dialog_Alert17",
		"Icon_Sim_Dialog_Alert18",
		"Icon_Sim_Dialog_Alert19",
		"Icon_Sim_Dialog_Alert20",
		"Icon_Sim_Dialog_Alert21",
		"Icon_Sim_Dialog_Alert22",
		"Icon_Sim_Dialog_Alert23",
		"Icon_Sim_Dialog_Alert25",
		"Icon_Sim_Dialog_Alert26",
		"Icon_Sim_Dialog_Alert27",
		"Icon_Sim_Dialog_Alert28",
		"Icon_Sim_Dialog_Alert29",
		"Icon_Sim_Dialog_Alert30",
		"Icon_Sim_Dialog_Alert31"
	};

	public static void SetBusy(bool b)
	{
		Dialog.dialogBusy = b;
	}

	public static bool BusyDialog()
	{
		return Dialog.dialogBusy;
	}

	public static void dialogCountReset()
	{
		Dialog.dialogCount = 0;
	}

	protected void SetPupUpAni(bool b)
	{
		this.pupUpAni = b;
	}

	/// <summary>
	/// Starts the root at a tenth of its size for PopUp to grow; with the animation off it shows
	/// the background and full scale right away.
	/// </summary>
	protected void Start()
	{
		if (this._rootObject == null)
		{
			this._rootObject = base.gameObject;
		}
		if (this._bgBlack)
		{
			this._bgBlack.color = new Color(1f, 1f, 1f, 0.6862745f);
			this._bgBlack.enabled = false;
		}
		this._rootObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		if (!this.pupUpAni)
		{
			this._bgBlack.enabled = true;
			this._rootObject.transform.localScale = Vector3.one;
		}
	}

	private void Update()
	{
		this.AndroidBackButton();
	}

	/// <summary>
	/// The parent's Camera becomes the anchor's uiCamera, so the dialog must already be parented.
	/// Panels are offset using the count before it is bumped, so a dialog set up while N are
	/// counted takes slot N above them.
	/// </summary>
	protected void SetAnchorCamera(Dialog.Page_Kind pagekind = Dialog.Page_Kind.MAIN, Action popUp = null, bool includeInactive = false)
	{
		this.endPopUp = popUp;
		UIPanel[] panels = base.gameObject.GetComponentsInChildren<UIPanel>(includeInactive);
		for (int i = 0; i < panels.Length; i++)
		{
			UIPanel panel = panels[i];
			panel.renderQueue = UIPanel.RenderQueue.StartAt;
			panel.startingRenderQueue = BaseRenderQueue + Dialog.dialogCount * AddRenderQueue + panel.depth * 20;
			panel.depth += Dialog.dialogCount * AddDepth;
		}
		Dialog.dialogCount++;
		DebugPlayMode.Log("SetAnchorCamera インクリメントdialogCount:" + Dialog.dialogCount);
		this.m_dialogCount = Dialog.dialogCount;
		this._pageKind = pagekind;
		// A repeated call still offsets the panels and bumps the count again, but returns here
		// without re-binding or popping up.
		if (this.depthSet)
		{
			return;
		}
		this.depthSet = true;
		this._anchor.uiCamera = base.transform.parent.GetComponent<Camera>();
		// Every kind starts PopUp once: MAIN first registers with MainGUI and falls through, SHOP
		// falls through, the rest start it in default.
		switch (this._pageKind)
		{
		case Dialog.Page_Kind.MAIN:
			MainGUI.CreateDialog();
			break;
		case Dialog.Page_Kind.SHOP:
			break;
		default:
			base.StartCoroutine(this.PopUp());
			return;
		}
		base.StartCoroutine(this.PopUp());
	}

	/// <summary>
	/// Grows the root from nothing to full size along sin up to π/2 while fading the background in,
	/// then moves the root 5 units toward -z per counted dialog (10 with a count of 2), runs
	/// endPopUp and clears the busy flag.
	/// </summary>
	private IEnumerator PopUp()
	{
		Dialog.dialogBusy = true;
		if (!this.pupUpAni)
		{
			if (this.endPopUp != null)
			{
				this.endPopUp();
			}
			ActionManager.Finish();
			Dialog.dialogBusy = false;
			yield break;
		}
		this._bgBlack.color = new Color(1f, 1f, 1f, 0.6862745f);
		// Frame time is read once and reused, so each step is π·dt/0.5: at dt = 1/60 that is about
		// 0.105, and the pop-up takes about 15 frames.
		float dt = Time.deltaTime;
		yield return 0;
		float pi = 0f;
		Vector3 scl = new Vector3(1f, 1f, 1f);
		Vector3 loc = this._rootObject.transform.localPosition;
		Vector3 bgScl = this._bgBlack.transform.localScale;
		Vector3 bgPos = this._bgBlack.transform.position;
		Color bgColor = this._bgBlack.color;
		while (pi < 1.57079637f)
		{
			pi += Mathf.PI * dt / 0.5f;
			float sin = Mathf.Sin(pi);
			if (sin > 0f)
			{
				this._rootObject.transform.localScale = scl * sin;
				this._bgBlack.color = bgColor * sin;
				this._bgBlack.enabled = true;
				this._bgBlack.transform.localScale = bgScl / sin;
				this._bgBlack.transform.position = bgPos;
				yield return 0;
			}
		}
		this._rootObject.transform.localScale = scl;
		this._rootObject.transform.localPosition = loc + Vector3.back * (float)Dialog.dialogCount * 5f;
		this._bgBlack.color = bgColor;
		this._bgBlack.transform.localScale = bgScl;
		this._bgBlack.transform.position = bgPos;
		if (this.endPopUp != null)
		{
			this.endPopUp();
		}
		ActionManager.Finish();
		Dialog.dialogBusy = false;
		yield break;
	}

	/// <summary>
	/// Either hands off to DeleteAnimation or tears down at once: MainGUI.DeleteDialog for a set-up
	/// MAIN dialog, ActionManager.Finish, busy cleared, then Destroy, which triggers OnDestroy.
	/// </summary>
	protected void CloseDialog(bool animation = true, bool playSE = true)
	{
		if (playSE)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.CLOSE_BUTTON, false, 1f, false);
		}
		if (animation && this.pupUpAni)
		{
			base.StartCoroutine(this.DeleteAnimation());
			return;
		}
		if (this.depthSet)
		{
			switch (this._pageKind)
			{
			case Dialog.Page_Kind.MAIN:
				MainGUI.DeleteDialog();
				break;
			case Dialog.Page_Kind.SHOP:
				break;
			default:
				break;
			}
		}
		ActionManager.Finish();
		Dialog.dialogBusy = false;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Mirror of PopUp: sin runs from π/2 to π, so the root shrinks from full size toward zero and
	/// the background fades; the busy flag stays set until teardown.
	/// </summary>
	private IEnumerator DeleteAnimation()
	{
		float dt = Time.deltaTime;
		float pi = 1.57079637f;
		Vector3 scl = new Vector3(1f, 1f, 1f);
		Vector3 loc = this._rootObject.transform.localPosition;
		Vector3 bgScl = this._bgBlack.transform.localScale;
		Vector3 bgPos = this._bgBlack.transform.position;
		Color bgColor = this._bgBlack.color;
		Dialog.dialogBusy = true;
		while (pi < Mathf.PI)
		{
			pi += Mathf.PI * dt / 0.5f;
			float sin = Mathf.Sin(pi);
			if (sin > 0f)
			{
				this._rootObject.transform.localScale = scl * sin;
				this._bgBlack.color = bgColor * sin;
				this._bgBlack.transform.localScale = bgScl / sin;
				this._bgBlack.transform.position = bgPos;
				yield return 0;
			}
		}
		this._rootObject.transform.localScale = Vector3.zero;
		this._rootObject.transform.localPosition = loc + this._panelPosition;
		this._bgBlack.color = bgColor;
		this._bgBlack.transform.position = bgPos;
		if (this.depthSet)
		{
			switch (this._pageKind)
			{
			case Dialog.Page_Kind.MAIN:
				MainGUI.DeleteDialog();
				break;
			case Dialog.Page_Kind.SHOP:
				break;
			case Dialog.Page_Kind.COLLECTION:
				break;
			case Dialog.Page_Kind.TIPS:
				break;
			}
		}
		ActionManager.Finish();
		UnityEngine.Object.Destroy(base.gameObject);
		Dialog.dialogBusy = false;
		yield break;
	}

	/// <summary>
	/// Returns this dialog's slot in the shared count, clamping at zero so an extra reset or
	/// destroy cannot push it negative, and clears the busy flag whichever way the object went
	/// away.
	/// </summary>
	protected void OnDestroy()
	{
		Dialog.dialogCount--;
		DebugPlayMode.Log("SetAnchorCamera デクリメントdialogCount:" + Dialog.dialogCount);
		if (Dialog.dialogCount < 0)
		{
			Dialog.dialogCount = 0;
		}
		Dialog.dialogBusy = false;
	}

	/// <summary>
	/// Clones the template star once per storage status entry, 30 units apart for info layouts and
	/// 26 otherwise; clones with index below level are lit, so level 2 with 4 entries gives on, on,
	/// off, off.
	/// </summary>
	protected void MakeStorageLevelStar(MasterStorage ms, int level, UISprite star, bool info)
	{
		for (int i = 0; i < ms.masterStorageStatus.Length; i++)
		{
			UISprite newStar = UnityEngine.Object.Instantiate<UISprite>(star);
			newStar.transform.parent = star.transform.parent;
			if (info)
			{
				newStar.transform.localPosition = star.transform.localPosition + new Vector3((float)(i * 30), 0f, 0f);
			}
			else
			{
				newStar.transform.localPosition = star.transform.localPosition + new Vector3((float)(i * 26), 0f, 0f);
			}
			newStar.transform.localRotation = Quaternion.identity;
			newStar.spriteName = ((level <= i) ? "icon_dlg_staroff" : "icon_dlg_staron");
			newStar.MakePixelPerfect();
		}
	}

	public int GetRenderQueueSetting()
	{
		int result = 0;
		UIPanel panel = base.gameObject.GetComponent<UIPanel>();
		if (panel != null)
		{
			result = panel.startingRenderQueue;
		}
		return result;
	}

	public int GetDepthSetting()
	{
		int result = 0;
		UIPanel panel = base.gameObject.GetComponent<UIPanel>();
		if (panel != null)
		{
			result = panel.depth;
		}
		return result;
	}

	protected virtual void AndroidBackButton()
	{
	}

	public static void SetDialogPostion(GameObject setObject, Transform parent)
	{
		setObject.transform.parent = parent;
		setObject.transform.localScale = new Vector3(1f, 1f, 1f);
		setObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		setObject.transform.localPosition = new Vector3(0f, 0f, 10f);
	}

	public static bool IsOpen()
	{
		return (Dialog.dialogCount <= 0) ? false : true;
	}
}
