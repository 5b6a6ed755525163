/*
 * Lists the foods a food house can make and handles the choices its cards send back. Initalize
 * creates a MakeFoodCard for each master food whose upgrade value the house's master id meets. The
 * cards call StartMakeFood or StartUnlockDialog through SendMessage. Both of these check the
 * player's coins, open either the action or a coin shortage dialog, and then close this dialog.
 * Tutorial checks advance the food-house step and block closing during a tutorial.
 */
using UnityEngine;
using DinosaurLib;

public class MakeFoodDialog : Dialog 
{
	public const string PFB_PATH = "Prefab/Dialog/" + "MakeFoodDialog";

	private const int TUTORIAL_FOOD_HOUSE	= 9;
	private const int TUTORIAL_FOOD_MAKING	= 10;

	[SerializeField]
	private UIScrollView 	_listPanel;			//ListPanel

	[SerializeField]
	private UIGrid			_listGrid;			//scroll grid

	private FoodHouse 	_foodHouse;

	///<summary>
	///Init.
	///</summary>
	public void Initalize( FoodHouse fh )
	{
		_foodHouse = fh;

		SetAnchorCamera( Page_Kind.MAIN );

		for( int i=0; i < DApiReceiverData.masterFoods.Length; i++ )
		{
			MakefoodList( i );
		}

		// Runs once, after every card is parented, so the grid lays them all out together.
		_listGrid.Reposition();
		
		return;
	}

	///<summary>
	///MakefoodList.
	///</summary>
	private void MakefoodList( int i )
	{
		DinosaurLib.MasterFood mf = DinosaurLib.DApiReceiverData.masterFoods[ i ];
		// A food appears only when the house's master id is at least the food's upgrade value.
		if( _foodHouse.cMaster.id >= mf.upgrade )
		{
			//CreateFoodListObj
			GameObject obj =  Instantiate( Resources.Load ( MakeFoodCard.PFB_PATH )) as GameObject;
			obj.transform.parent = _listGrid.transform;
			obj.transform.localScale = new Vector3( 1.0f, 1.0f,1.0f );
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localPosition = Vector3.zero;
			obj.name = "MakeFoodCard";

			MakeFoodCard makeFoodCard = obj.GetComponent<MakeFoodCard>();
			makeFoodCard.Initialize( this.gameObject, _foodHouse, mf );
		}
	}

	///<summary>
	//Start MakeFood
	///</summary>
	public void StartMakeFood( int id )
	{
		//check.
		if( DApiReceiverData.playerData.statusInfo.coins >= DApiReceiverData.masterFoods[ id -1 ].coinsToBuy )
		{
			// The coin check above reads masterFoods[id - 1], so food ids are 1-based in array
			// order. The tutorial step advances before the treat starts growing, and its return
			// value is ignored here.
			TutorialAction( id );
			_foodHouse.MStartGrowingTreat( (uint)id , 0 );

			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectFoodHouseObject(_foodHouse));
		}
		else
		{
			//Buy coins.
			MainGUI.GetMainGUI().SetShortageDialog( 
			      ShortageDialog.Value.coin, 
			      DApiReceiverData.masterFoods[ id -1 ].coinsToBuy,
			       null
			      );
		}

		// The dialog closes whether making started or the shortage dialog opened.
		CloseDialog();

		return;
	}

	///<summary>
	///StartUnlockDialog.
	///<summary>
	public void StartUnlockDialog( FoodHouse foodhouse )
	{
		//check.
		if( DApiReceiverData.masterFoods[foodhouse.cData.research].unlockCost <= DApiReceiverData.playerData.statusInfo.coins )
		{
			//Unlock dialog
			MainGUI.GetMainGUI().SetFoodUnlockDialog(DApiReceiverData.masterFoods[foodhouse.cData.research].unlockCost ,foodhouse ,this.gameObject );
		}
		else
		{
			//Buy coins.
			MainGUI.GetMainGUI().SetShortageDialog( 
				ShortageDialog.Value.coin,  DApiReceiverData.masterFoods[foodhouse.cData.research].unlockCost ,this.gameObject );
		}
		
		// Closes after either dialog opens. The cost read above, masterFoods[research], belongs to
		// food research + 1, the next unlock: research 3 reads masterFoods[3], which is food 4.
		CloseDialog();
	}

	/************************************************/
	//Tutorial
	private bool TutorialAction( int id )
	{
		if( TutorialController.InTutorialNow() )
		{
			int eventNo = TutorialController.GetCurrentTutorialEvent();
			switch( eventNo )
			{
			case TUTORIAL_FOOD_HOUSE:
				if( id == 1 )
				{
					// In the food-house event, making food 1 moves the tutorial to
					// TUTORIAL_FOOD_MAKING and hides the tutorial arrow; any other food returns
					// false.
					TutorialController.SetNextTutorialEvent( TUTORIAL_FOOD_MAKING );
					MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive( false );

					return true;
				}
				else
				{
					return false;
				}

			default:							
				break;
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	///<summary>
	///< summary >  CheckTutorial < / summary >
	///</summary>
	private bool CheckTutorial(Button_Kind kind)
	{
		
		if (TutorialController.InTutorialNow())
		{
			// During any tutorial, the Close button is refused.
			if (kind == Button_Kind.CLOSE) {
				return false;
			}
		}
		else
		{
		}
		
		return true;
	}

	/************************************************/


	///<summary>
	///Button Message.
	///</summary>
	private void ButtonMessageReceiver ( string val )
	{
		if( BusyDialog() ) return;

		switch( val )
		{
		case "Close":
			if(!CheckTutorial(Button_Kind.CLOSE)) {
				return;
			}
			CloseDialog();
			break;
		}

		return;
	}

	//CloseDialog
	private void CloseDialog()
	{
		CloseDialog( true );
	}

	///<summary>
	///Android BackButton.
	///</summary>
	protected override void AndroidBackButton()
	{
		// Escape on Android and Backspace in the Windows or macOS editor count as back, under the
		// same tutorial check as Close.
		if( ( Input.GetKeyDown( KeyCode.Escape ) && Application.platform == RuntimePlatform.Android ) ||
		    ( Input.GetKeyDown( KeyCode.Backspace ) && Application.platform == RuntimePlatform.WindowsEditor ) ||
		    ( Input.GetKeyDown( KeyCode.Backspace ) && Application.platform == RuntimePlatform.OSXEditor ) )
		{
			if(!CheckTutorial(Button_Kind.CLOSE)) {
				return;
			}
			CloseDialog();
		}
	}
}
