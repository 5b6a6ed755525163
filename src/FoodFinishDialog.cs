/*
 * Asks the player to spend jewels to finish a food house's current food at once, using
 * FinishDialog's countdown and OK handling. Initalize reads the FoodHouse on the selected object.
 * It fills the title, amount, name, image and icon from either normal or attribute food master
 * data, and switches both sprites to the matching atlas. SetTimerInfo then shows the jewel price
 * and an hours:minutes:seconds countdown. Awake hides the tutorial arrow, and Initalize shows it
 * again only during a tutorial.
 */
using System;
using DinosaurLib;
using UnityEngine;

public class FoodFinishDialog : FinishDialog
{
    public const string PREFAB_PATH = "Prefab/AlertDialog/FoodFinishDialog";
	
	public static string FOOD_ICON_FORMAT = "Icon_Sim_Food_Fd{0}";
    public const string FOOD_ELEMENT_ICON_FORMAT = "Icon_Sim_Main_IconStatus3";

    public static string ATTRIBUTE_FOOD_ICON_FORMAT = "Icon_Sim_Food_ElemenFood{0}_{1}";
    public const string ATTRIBUTE_FOOD_ELEMENT_ICON_FORMAT = "Icon_Sim_Cmm_IconElementFood{0}";

    /// <summary>
    /// Offset added to a normal food's id to form its sprite name.
    /// </summary>
    private const int FoodCorrectionValue = 2;
    
    [SerializeField]
    protected UILabel _remainingTimeTitle;
	[SerializeField]
	protected UILabel _remainingTime;
    [SerializeField]
    protected UILabel _foodAmount;
    [SerializeField]
    protected UILabel _foodName;
	[SerializeField]
	protected UISprite _foodIcon;
    [SerializeField]
    protected UISprite _foodImage;
    [SerializeField]
    protected UIAtlas _foodAtlas;
    [SerializeField]
    protected UIAtlas _attributeFoodAtlas;

    [SerializeField]
    protected GameObject _arrow;
    
    private void Awake()
    {
        // Hidden before Initalize, which turns it back on only during a tutorial.
        this._arrow.SetActive(false);
    }
		
	public void Initalize(int nesSec, DateTime beginData, GameObject selectObject, ObjectType selectType)
	{
		// This overload does not set _speedUpTime, so it keeps its current value (0 on a new
		// dialog) and the countdown counts only real elapsed time.
		_type = selectType;
		_selectObject = selectObject;
		_nesSec = nesSec;
		_beginData = beginData;
		if (nesSec < 0) nesSec = 0;
		
		SetAnchorCamera( Page_Kind.MAIN );
		
        var foodHouse = _selectObject.GetComponent<FoodHouse>();

        // init data
        string title = string.Empty;
        int foodAmount = 0;
        string foodName = string.Empty;

        string feedImage = string.Empty;
        string elementImage = string.Empty;

        string timeLeftText = string.Empty;

		// A food type other than these two leaves every text and sprite name empty.
		if(foodHouse.cData.foodType == (int)FoodHouse.FoodType.NORMAL)
        {
		    // Normal food ids start at 1, so id 1 reads element 0.
		    var foodData = DApiReceiverData.masterFoods[foodHouse.cData.foodMasId-1];


            title = Localization.Get("FinishNow");
            foodAmount = foodData.foodQuantity;
            foodName = foodData.name;

            // Example: food id 1 gives "Icon_Sim_Food_Fd3".
            feedImage = string.Format(FOOD_ICON_FORMAT, foodHouse.cData.foodMasId + FoodCorrectionValue);
            this._foodImage.atlas = this._foodAtlas;

            elementImage = FOOD_ELEMENT_ICON_FORMAT;
            this._foodIcon.atlas = this._foodAtlas;

            timeLeftText = Localization.Get("Timeleft");
        }
        else if (foodHouse.cData.foodType == (int)FoodHouse.FoodType.ATTRIBUTE)
        {
            var food = Dinosaur.GetMasterAttributeFood(foodHouse.cData.foodMasId);
            // Only the first item of the attribute food is shown.
            var foodDetail = food.items[0];

            title = Localization.Get("AttributeFoodSpeedUpTitle");
            foodAmount = foodDetail.foodQuantity;
            timeLeftText = Localization.Get("AttributeFoodSpeedUpTimeLeftTitle");

            foodName = foodDetail.name;
            // The sprite name takes the food kind and the item's attribute, and the attribute food
            // atlas is used for it.
            feedImage = string.Format(ATTRIBUTE_FOOD_ICON_FORMAT, food.kind, foodDetail.attribute);
            this._foodImage.atlas = this._attributeFoodAtlas;

            elementImage = string.Format(ATTRIBUTE_FOOD_ELEMENT_ICON_FORMAT, foodDetail.attribute);
            this._foodIcon.atlas = this._attributeFoodAtlas;
        }

        _title.text = title;
        // Shown with group separators, so 12000 becomes "12,000" under English formatting.
        _foodAmount.text = foodAmount. ToString("#,0");
        _foodName.text = foodName;

        this._foodImage.spriteName = feedImage;
        this._foodImage.MakePixelPerfect();

        this._foodIcon.spriteName = elementImage;

        _remainingTimeTitle.text = timeLeftText;
		// Fills the labels once; the base FixedUpdate then replaces them with the real remaining
		// time.
		SetTimerInfo(0);
        
        // tutorial arrow
        if (TutorialController.InTutorialNow())
        {
            this._arrow.SetActive(true);
        }
    }

	public override void SetTimerInfo(int time)
	{
		// Same pricing as FinishDialog, one jewel per started hour: 59 seconds costs 1 and shows
		// "00:00:59".
		_needJewel = (time % 3600 > 0 ? 1 : 0) + time / 3600;
		_word.text = _needJewel.ToString();
        int hour = time / 3600;
        int min = (time % 3600) / 60;
        int sec = time % 60;
		_remainingTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
    }

    protected override void AndroidBackButton()
    {
        // check android button
        if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android ||
            Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor ||
            Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)   // android button == back space
        {
            // prohibit tutorial
            if (TutorialController.InTutorialNow()) return;

            // Closes without FinishDialog's tutorial step; during a tutorial the back key does
            // nothing.
            CloseDialog(true, true);
        }
    }
}
