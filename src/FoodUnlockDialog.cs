using UnityEngine;
using DinosaurLib;

public class FoodUnlockDialog : AlertBt2Dialog 
{
	public const string PREFAB_PATH = "Prefab/AlertDialog/" + "FoodUnlockDialog";

	GameObject makeFoodsDialog;
	private FoodHouse _foodhouse;

	///<summary>
	///Initalize.
	///</summary>
	public void Initalize( ICON_TYPE path, string title, string word,FoodHouse foodhouse, GameObject root )
	{
		SetAnchorCamera( Page_Kind.MAIN );
		// The icon type is used as an index into ALERT_ICON_NAME, so its values must stay within that array.
		_icon.spriteName = ALERT_ICON_NAME[ (int)path ];
		_title.text = title;
		_word.text = word;

		makeFoodsDialog = root;
		_foodhouse = foodhouse;

		return;
	}
	
	///<summary>
	///ButtonMessageReceiver.
	///</summary>
	private new void ButtonMessageReceiver ( string buttonName )
	{
		if( BusyDialog() ) return;

		if( buttonName == "OKButton" )
		{
			// The unlock is triggered first, then the parent list closes so it won't show stale
			// lock states.
			_foodhouse.UnlockFood();
			//Destroy makeFoodsDialog.
			if( makeFoodsDialog )
			{
				// makeFoodsDialog is a GameObject, so this check also skips the parent once it has
				// been destroyed.
				makeFoodsDialog.SendMessage( "CloseDialog" );
			}
			CloseDialog( true );				

			StageDirectorWithServer.MSelectedObject( "foodHouse" );
		}
		else if( buttonName == "NoButton" )
		{
			CloseDialog( true );
		}

		return;
	}
}
