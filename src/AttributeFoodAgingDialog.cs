/*
 * Runs the dialog for a food house object in one of two modes: starting attribute-food aging, or
 * paying jewels to finish an aging early. Initalize must run first. It stores the timing and the
 * selected object, looks up the master attribute food for that object's FoodHouse, fills the
 * labels and sprites from the first detail item, and shows the button for the chosen mode. In
 * speed-up mode, FixedUpdate counts down from _beginDate, refreshing the timer and the jewel cost,
 * and closes the dialog once the time is up. Button messages call into the same FoodHouse and then
 * close the dialog.
 */
using System;
using UnityEngine;
using DinosaurLib;

public class AttributeFoodAgingDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/AttributeFoodAgingDialog";
	/// <summary>
	/// Filled with the master food's kind and the detail's attribute.
	/// </summary>
	public const string ATTRIBUTE_FOOD_IMAGE_FORMAT = "Icon_Sim_SPF_ElementFood{0}_{1}";
	public const string ATTRIBUTE_FOOD_ELEMENT_ICON_FORMAT = "Icon_Sim_Cmm_IconElementFood{0}";

	/// <summary>
	/// The mode sets the title, which button is shown, whether the countdown runs and whether
	/// closing puts the food house to sleep.
	/// </summary>
	public enum SelectMode
	{
		Aging = 0,
		AgingSpeedUp
	};

	[SerializeField]
	private UILabel _title = null;

	[SerializeField]
	private UILabel _foodQuantity = null;

	[SerializeField]
	private UILabel _agingFoodQuantity = null;

	[SerializeField]
	private UILabel _remainingTime = null;

	[SerializeField]
	private UILabel _noAgingFoodQuantity = null;

	[SerializeField]
	private UILabel _jewel = null;

	[SerializeField]
	private UISprite _foodImage = null;

	[SerializeField]
	private UISprite _beforeFoodIcon = null;

	[SerializeField]
	private UISprite _afterFoodIcon = null;

	[SerializeField]
	private UISprite _noAgingFoodIcon = null;

	[SerializeField]
	private UISprite _agingBtn = null;

	[SerializeField]
	private UISprite _speedUpBtn = null;

	[SerializeField]
	private UISprite _jewelIcon = null;

	/// <summary>
	/// Every handler calls GetComponent&lt;FoodHouse&gt;() on this object, so it must carry that
	/// component.
	/// </summary>
	protected GameObject _selectObject = null;

	/// <summary>
	/// Total seconds the aging needs, counted from _beginDate.
	/// </summary>
	protected int _nesSec;

	protected DateTime _beginDate;

	protected SelectMode _selectMode;

	/// <summary>
	/// FixedUpdate keeps firing until the dialog is gone, so this flag makes CloseDialog run only
	/// once.
	/// </summary>
	private bool isAutoClose = false;

	private int _needJewel = 0;
	/// <summary>
	/// Starts at -1, which no cost from a non-negative time can equal, so the first countdown
	/// update always repositions the jewel icon.
	/// </summary>
	private int _oldNeedJewel = -1;

	/// <summary>
	/// Both buttons start hidden so that Initalize can enable exactly one for the mode.
	/// </summary>
	void Awake()
	{
		_agingBtn.gameObject.SetActive (false);
		_speedUpBtn.gameObject.SetActive (false);
	}

	/// <summary>
	/// Resets _oldNeedJewel on each call so a reused dialog repositions the jewel again. The first
	/// SetTimerInfo call passes no update flag, so it shows the full time but does not set the
	/// jewel label.
	/// </summary>
	public void Initalize(int nesSec, DateTime beginDate, GameObject selectObject, SelectMode selectMode)
	{
		_nesSec = nesSec;
		_beginDate = beginDate;
		_selectObject = selectObject;
		_selectMode = selectMode;

		_oldNeedJewel = -1;

		this.SetAnchorCamera(Page_Kind.MAIN, null);

		FoodHouse foodHouse = _selectObject.GetComponent<FoodHouse>();
		MasterAttributeFood masterAttributeFood = Dinosaur.GetMasterAttributeFood(foodHouse.cData.foodMasId);
		// Only the first detail entry of the master food is used.
		MasterAttributeFoodDetail masterAttributeFoodDetail = masterAttributeFood.items [0];

		if (_selectMode == SelectMode.Aging) { 
			_title.text = Localization.Get("AttributeFoodAgingDialogTitle");

			_agingBtn.gameObject.SetActive (true);

		} else if (_selectMode == SelectMode.AgingSpeedUp) {
			_title.text = Localization.Get("AttributeFoodAgingSpeedUpTitle");

			_speedUpBtn.gameObject.SetActive (true);
		}

		_foodImage.spriteName = string.Format(ATTRIBUTE_FOOD_IMAGE_FORMAT, masterAttributeFood.kind, masterAttributeFoodDetail.attribute);

		_foodQuantity.text = masterAttributeFoodDetail.foodQuantity.ToString();

		_beforeFoodIcon.spriteName = string.Format (ATTRIBUTE_FOOD_ELEMENT_ICON_FORMAT, masterAttributeFoodDetail.attribute);
		_agingFoodQuantity.text = masterAttributeFoodDetail.agingFoodQuantity.ToString();

		// The before, after and no-aging rows all use the same attribute icon; the no-aging row
		// shows the plain food quantity.
		_afterFoodIcon.spriteName = string.Format (ATTRIBUTE_FOOD_ELEMENT_ICON_FORMAT, masterAttributeFoodDetail.attribute);
		_noAgingFoodQuantity.text = masterAttributeFoodDetail.foodQuantity.ToString();
		_noAgingFoodIcon.spriteName = string.Format (ATTRIBUTE_FOOD_ELEMENT_ICON_FORMAT, masterAttributeFoodDetail.attribute);

		SetTimerInfo (_nesSec);
	}

	/// <summary>
	/// Does nothing in Aging mode or when _nesSec is zero or negative.
	/// </summary>
	void FixedUpdate()
	{
		if (_selectMode == SelectMode.Aging) { 
			return;
		}

		if (_nesSec > 0) {
			// Elapsed time is read twice: the truncated int drives the display and the float
			// drives the close test. For example, with _nesSec 100, an elapsed 99.7 shows 1 second
			// left, and an elapsed 100.4 closes the dialog.
			int intTime = (int)(DinoDateTime.GetDinosaurPstTime() - _beginDate).TotalSeconds;
			float compareTime = (float)_nesSec;
			float nowTime = (float)(DinoDateTime.GetDinosaurPstTime () - _beginDate).TotalSeconds;

			if (nowTime > compareTime) {
				if (!isAutoClose) {
					isAutoClose = true;

					CloseDialog (true, true);
				}
			} else {
				int time = _nesSec - intTime;

				SetTimerInfo (time, true);
			}
		}
	}

	/// <summary>
	/// Splits seconds into HH:MM:SS without wrapping hours, so 90000 shows 25:00:00.
	/// </summary>
	public void SetTimerInfo(int time, bool isUpdate = false)
	{
		int inputHour = time / 3600;
		int inputMiniute = (time % 3600) / 60;
		int inputSecond = time % 60;

		_remainingTime.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", inputHour, inputMiniute, inputSecond);

		if (isUpdate) {
			// The cost is one jewel per started hour: 3601 s gives 1 + 1 = 2, 3600 s gives 0 + 1 =
			// 1, and 0 s gives 0.
			_needJewel = (time % 3600) > 0 ? 1 : 0;
			_needJewel += time / 3600;
			_jewel.text = _needJewel.ToString ();

			// The label's width can change with its digit count, so the icon is moved only when
			// the cost changes.
			if (_needJewel != _oldNeedJewel) {
				SetNeedJewelPosition ();
			}

			_oldNeedJewel = _needJewel;
		}
	}

	/// <summary>
	/// Places the jewel icon from the speed-up button width and the label's offset and width. For
	/// example, with a button width of 200, an icon width of 40, a label x of 50 and a label width
	/// of 30: nowJewelPosX = 10, needWidthAtJewel = 80, and the icon x = 60.
	/// </summary>
	private void SetNeedJewelPosition()
	{
		int widgetWidth = _speedUpBtn.width;

		int nowJewelPosX = (int)_jewel.gameObject.transform.localPosition.x - _jewelIcon.width;
		int needWidthAtJewel = _jewelIcon.width + _jewel.width + nowJewelPosX;

		int nextJewelIconPosX = (widgetWidth - needWidthAtJewel) / 2;

		Vector3 jewelIconPosition = _jewelIcon.gameObject.transform.localPosition;

		if (jewelIconPosition.x != nextJewelIconPosX) {
			_jewelIcon.gameObject.transform.localPosition = new Vector3 (nextJewelIconPosX, jewelIconPosition.y, jewelIconPosition.z);
		}
	}

	void ButtonMessageReceiver(string val)
	{
		// Input is ignored while an action is running or a dialog is busy; each case that acts
		// calls ActionManager.Start first.
		if (ActionManager.action) {
			return;
		}

		if (BusyDialog ()) {
			return;
		}

		switch (val) {
		case "AgingBtn":
			ActionManager.Start ();

			FoodHouse foodHouse1 = _selectObject.GetComponent<FoodHouse>();
			foodHouse1.MAttributeFoodsAging();

			CloseDialog (true, true);

			break;

		case "HarvestBtn":
			ActionManager.Start ();

			FoodHouse foodHouse2 = _selectObject.GetComponent<FoodHouse>();
			foodHouse2.MAttributeFoodsNotAging();

			CloseDialog (true, true);

			break;

		case "SpeedUpBtn":
			ActionManager.Start ();

			// Jewels are deducted from the locally held player status. If there are too few, a
			// shortage dialog opens with this one as owner, and this dialog stays open.
			if (_needJewel <= DApiReceiverData.playerData.statusInfo.jewels) {
				GoalsDirector.CheckGoal (GoalsDirector.GOAL_TYPE.NUM_SPEEDUP, 0, 1);

				DApiReceiverData.playerData.statusInfo.jewels -= _needJewel;

				SendFinishMessage ();
				CloseDialog (true, true);
			} else {
				MainGUI.GetMainGUI().SetShortageDialog (ShortageDialog.Value.jewel, _needJewel, this.gameObject);
			}

			break;

		// Requests placement content only; it starts no action and does not close the dialog.
		case "InfoBtn":
			TapjoyPlacementManager.RequestContent (TapjoyPlacementManager.PlacementTag.AttributeFoodAgingDialogInfo);
			break;


		case "CloseBtn":
			ActionManager.Start ();
			// Only Aging mode puts the food house to sleep on close; speed-up mode just closes.
			if (_selectMode == SelectMode.Aging) {
				FoodHouse foodHouse = _selectObject.GetComponent<FoodHouse>();
				foodHouse.SleepObjectWithState();
			}

			CloseDialog (true, true);

			break;
		}
	}

	/// <summary>
	/// Finishes the food house's action, then records the jewels spent as a speed-up under food
	/// making, keyed by the food house master id.
	/// </summary>
	private void SendFinishMessage()
	{
		FoodHouse foodHouse = _selectObject.GetComponent<FoodHouse>();
		foodHouse.FinishAction();
		EffectMeasureManager.AddUsedValueData (DinosaurLib.EnumEffectMeasureCategory1.MAKE_FOODS,
			DinosaurLib.EnumEffectMeasureCategory2.SPEEDUP, DinosaurLib.EnumMasterDataParam.DINO_KIND_MEAT,
			foodHouse.cMaster.id, _needJewel);
	}

	/// <summary>
	/// Reacts to Escape or Backspace on Android and to Backspace in the Windows editor, and not
	/// during the tutorial. Unlike CloseBtn, it does not call SleepObjectWithState.
	/// </summary>
	protected override void AndroidBackButton()
	{
		if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
			(Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.Android) ||
			(Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor))
		{
			if (!TutorialController.InTutorialNow ()) {
				CloseDialog (true, true);
			}
		}
	}
}
