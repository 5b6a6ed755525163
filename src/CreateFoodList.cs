/*
 * Builds and handles one row of a food list. InitList fills the labels and icon from a MasterFood,
 * shrinks long text to fit fixed widths, and styles the row by comparing the food id with the food
 * house's research level. Ids up to that level can be made, and a click calls
 * MakeFoodDialog.StartMakeFood on the root. The id one above it is the next unlock: its click
 * opens the research finish dialog while the timer still runs. Any higher id shows an alert.
 */
using UnityEngine;
using DinosaurLib;

public class CreateFoodList : ButtonBase
{
	[SerializeField]
	private UISprite		_foodIcon;			//FoodIcon

	[SerializeField]
	private UISprite		researchIcon;		//under of researchIcon

	[SerializeField]
	private UILabel			_foodName;			//FoodNameLabel

	[SerializeField]
	private UILabel			_quantity;			//QuantityLabel

	[SerializeField]
	private UILabel			_time;				//TimeLabel

	[SerializeField]
	private UILabel			unlockCost;			//unlockCost

	[SerializeField]
	private UILabel			_cost;				//CostLabel

	private int				_foodId;

	public FoodHouse		foodhouse{ private get; set; }

	private const int ICON_MAX_WIDTH  = 102;
	private const int ICON_MAX_HEIGHT = 90;
	public const string FOOD_SPRITENAME_FORMAT 		= "icon_make_foods{0:d2}";
	public static string ICON_PREFIX  = "icon_";

	private int _frame_size;
	private const int NAME_FRAME   = 225;
	private const int FOODS_FRAME  = 60;
	private const int COINS_FRAME  = 70;

	//==============
	// Button events
	//==============
	private void OnClick()
	{
		// Clicks are ignored while ActionManager.action is set.
		if( ActionManager.action ) 		return;

		if( _foodId < foodhouse.cData.research + 1 )
		{
			_root.GetComponent<MakeFoodDialog>().StartMakeFood( _foodId );
		}
		else if( _foodId == foodhouse.cData.research + 1 )
		{
			// Seconds left on the research timer. With fGrowthTime 600 and 450 s since
			// makingBeginDateTime, 150 remain and the finish dialog opens; at zero or below
			// nothing happens.
			int elapsedSeconds = (int)( DinoDateTime.GetDinosaurPstTime( false ) - foodhouse.cData.makingBeginDateTime).TotalSeconds;
			int remainingSeconds = (int)foodhouse.fGrowthTime - elapsedSeconds;
			if( remainingSeconds > 0 ) 
			{
				MainGUI.GetMainGUI().SetFinishDialog( FinishDialog.ObjectType.Research , (int)foodhouse.fGrowthTime,foodhouse.cData.makingBeginDateTime, foodhouse.gameObject );
			}
			else
			{
			}
		}
		else
		{
			MainGUI.GetMainGUI().SetOKDinalog( Dialog.ICON_TYPE.Cancel, Localization.Get( "OverUnlockAlertTitle" ), Localization.Get( "OverUnlockAlertText" ) );
		}
	}
	
	//==========
	// Function
	//==========
	public void InitList( GameObject root, DinosaurLib.MasterFood mf,UIScrollView sliderPanel,FoodHouse foodhouse)
	{
		_root = root;
		_foodId = mf.id;
		name = "" + _foodId;

		UIDragScrollView mScrollChild = this.GetComponent<UIDragScrollView>();
		this.foodhouse = foodhouse;
		mScrollChild.scrollView = sliderPanel;

		_foodName.text = mf.name;
		// SetNameTextSize reads _frame_size, so each width limit must be set just before its call.
		_frame_size = NAME_FRAME;
		SetNameTextSize( _foodName );

		_quantity.text = string.Format("{0:#,0}",mf.foodQuantity);
		_frame_size  = FOODS_FRAME;
		SetNameTextSize( _quantity );
		
		_time.text = CalcDateTime.IntToString( mf.buildTime );
		_cost.text = string.Format("{0:#,0}",mf.coinsToBuy);
		_frame_size  = COINS_FRAME;
		SetNameTextSize( _cost ); 
		
		_foodIcon.spriteName = string.Format( FOOD_SPRITENAME_FORMAT,mf.id );
		_foodIcon.MakePixelPerfect();

		// Rows above the research level dim every child widget to 40% of its RGB and keep alpha.
		// Unlocked rows hide the research icon and unlock cost instead.
		if( _foodId > this.foodhouse.cData.research )
		{
			//Color of LIST change.
			foreach (UIWidget w in this.GetComponentsInChildren<UIWidget>()) 
			{
				w.color *= new Vector4(0.4f,0.4f,0.4f,1.0f);
			}
		} 
		else
		{
			researchIcon.enabled = false;
			unlockCost.enabled   = false;
		}

		// Only the next unlock gets full color back on its research icon and cost label after the
		// dimming above; other rows hide the cost.
		if( _foodId == this.foodhouse.cData.research + 1 )
		{
			researchIcon.color 		= Vector4.one;
			unlockCost.color   		= Vector4.one;
			unlockCost.text 		= string.Format(Localization.Get("UnlockValueText"), mf.unlockCost );
		} 
		else
		{
			unlockCost.enabled   = false;
		}
	
		return;
	}

	private void SetNameTextSize( UILabel text )
	{
		///If Data of label    is large
		if( text.relativeSize.x * text.transform.localScale.x   > _frame_size )
		{
			// Shrinks only the x scale so the label's width equals the frame. Width 300 at scale 1
			// against 225 gives ratio 1.333 and scale 0.75.
			float  setRelation = ( text.relativeSize.x * text.transform.localScale.x) / _frame_size;

			text.transform.localScale= new Vector3( text.transform.localScale.x   / setRelation  ,
			                                        text.transform.localScale.y  ,
			                                        text.transform.localScale.z );
		}
		return;
	}

	///<summary>
	///OnPress.
	///</summary>
	private void OnPress( bool isDown )
	{
		this.ChangeColor( isDown );
	}

}
