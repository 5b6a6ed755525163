/*
 * Renders one food choice for MakeFoodDialog. Initialize shows the food's icon, name, quantity,
 * build time and cost, and styles the card against the food house's research level. A click passes
 * a tutorial check first, then goes to the root by SendMessage: StartUnlockDialog for the next
 * food to unlock, StartMakeFood for an unlocked one. During tutorial event TUTORIAL_FOOD_HOUSE,
 * only food 1 shows the arrow and accepts clicks.
 */
using UnityEngine;
using DinosaurLib;

public class MakeFoodCard : MonoBehaviour 
{
	public const string PFB_PATH = "Prefab/Dialog/" + "MakeFoodCard";

	private const string	TIME_FORMAT				= "{0:00}:{1:00}:{2:00}";
	public	static string	FOOD_ICON_FORMAT 		= "Icon_Sim_Food_Fd{0}";

	public const int		FoodCorrectionValue 	= 2;

	private const int		TUTORIAL_FOOD_HOUSE		= 9;

	private GameObject			_root;
	private	FoodHouse			_fh;
	private DinosaurLib.MasterFood	_mf;

	[SerializeField]
	private UISprite			_icon;		//foodIcon

	[SerializeField]
	private UISprite			_lockIcon;		//Lock icon

	[SerializeField]
	private UILabel	_foodName;		//foodName label

	[SerializeField]
	private UILabel	_foodValue;		//foodValue label

	[SerializeField]
	private UILabel	_timeLabel;		//foodBuildTime label

	[SerializeField]
	private UILabel	_coinsToBuy;	//buildTime label

	//Tutorial
	public GameObject _arrow;

	void Awake()
	{
		_arrow.SetActive( false );
	}
	void Start () 
	{

	}

	void Update ()
	{

	}

	///<summary>
	///初期化.
	///</summary>
	public void Initialize( GameObject root, FoodHouse fh, DinosaurLib.MasterFood mf )
	{
		_root = root;
		_mf = mf;
		_fh = fh;

		//アイコン
		_icon.spriteName = string.Format( FOOD_ICON_FORMAT, _mf.id + FoodCorrectionValue );
		_icon.MakePixelPerfect();



		cardShow();

		//表示
		_foodName.text = _mf.name;
		_foodValue.text = _mf.foodQuantity.ToString();
		_timeLabel.text = convertSecondsToHours( _mf.buildTime );
		_coinsToBuy.text = Util.ChangeUnit(_mf.coinsToBuy);

		CheckTutorial();

		return;
	}


	///<summary>
	/// list of cardShow.
	///</summary>
	private void cardShow()
	{
		// Foods above the research level have every child widget dimmed to 40% of its RGB.
		if( _mf.id > _fh.cData.research ) 
		{
			//Color of card is changed.
			foreach (UIWidget Wid in this.GetComponentsInChildren<UIWidget>()) 
			{
				Wid.color *= new Vector4(0.4f,0.4f,0.4f,1.0f);
			}
			_lockIcon.enabled = false;
		}

		// Only the next food to unlock, research + 1, shows the lock icon; with research 3 it
		// shows on food 4.
		if( _mf.id == _fh.cData.research +1 )
		{
			_lockIcon.gameObject.SetActive( true );
			_lockIcon.enabled = true;
		} 
		else
		{
			_lockIcon.enabled = false;
		}
		return;
	}

	///<summary>
	///convertSecons To Hours.
	///It is put in order in hours.
	/// 23：59：59.
	///</summary>
	public string convertSecondsToHours( int time )
	{
		int resultHour		= 0;
		int resultMinutes	= 0;
		int resultSec		= 0;

		// 3725 s gives 01:02:05. Hours are not wrapped, so 90000 s gives 25:00:00.
		resultHour 			= time / 3600;
		resultMinutes 		= ( time % 3600 ) / 60;
		resultSec 			= ( ( time % 3600 ) % 60 );

		Debug.Log( time );
		Debug.Log( resultHour );
		Debug.Log( resultMinutes );
		Debug.Log( resultSec );
		return string.Format( TIME_FORMAT, resultHour, resultMinutes, resultSec );
	}

	///<summary>
	///Button Message.
	///</summary>
	private void ButtonMessageReceiver ( string val )
	{
		switch( val )
		{
		case "MakeFoodCard":
			if( !TutorialAction() )	return;
			ButtonAction();
			break;
		}

		return;
	}

	///<summary>
	///ButtonAction.
	///</summary>
	private void ButtonAction()
	{
		// Foods beyond the next unlock send nothing.
		if( _mf.id == _fh.cData.research + 1 )
		{
			_root.SendMessage( "StartUnlockDialog", _fh );
		}
		else if( _mf.id <= _fh.cData.research )
		{
			_root.SendMessage( "StartMakeFood", _mf.id );
		}
		return;
	}

	///<summary>
	///Tutorial CheckTutorial
	///</summary>
	private bool CheckTutorial()
	{
		bool ret = true;
		if( TutorialController.InTutorialNow() )
		{
			int eventNo = TutorialController.GetCurrentTutorialEvent();
			switch( eventNo )
			{
			case TUTORIAL_FOOD_HOUSE:
				if( _mf.id == 1 )
				{
					// Points the tutorial arrow at food 1's card.
					_arrow.SetActive( true );
				}
				break;

			default:							
				break;
			}
		}
		else
		{
		}
		return ret;
	}

	private bool TutorialAction()
	{
		bool ret = true;
		if( TutorialController.InTutorialNow() )
		{
			int eventNo = TutorialController.GetCurrentTutorialEvent();
			switch( eventNo )
			{
			// While this tutorial event runs, only food 1 may proceed. Other events, and no
			// tutorial at all, allow every click.
			case TUTORIAL_FOOD_HOUSE:
				if( _mf.id == 1 )
				{
					
				}
				else
				{
					ret = false;
				}
				break;

			default:							
				break;
			}
		}
		else
		{
		}
		return ret;
	}

}
