using UnityEngine;
using System.Collections;
using DinosaurLib;

public class FriendApplication : Dialog 
{

	public UILabel					_userId;				//Friend user_Id label object
	public UILabel					_userName;				//Friend name label object
	public UILabel					_userLv;				//Friend Lv label object
	public UILabel					_charaName;				//Friend's character name label object
	public UILabel					_charaLv;				//Friend's character Lv label object
	public UILabel					_hp;					//Friend's character HP value label object
	public UILabel					_def;					//Friend's character defense value label object
	public UILabel					_rec; 					//Friend's character healing value label object
	public UILabel					_atk;					//Friend's character attack value label object
	public UISprite					_elementIcon;			//Friend's character attribute icon object
	public UISprite					_thumbnail;				//Friend's character thumbNail object
	public UISprite					_icon;				//Friend's character icon object
	public UILabel					_btn1Labal;				//BTN1 label
	public UILabel					_btn2Labal;				//BTN2 label
	public GameObject				_statusCenter;			//statusCenter

	public const string				PREFAB_PATH	= "Prefab/Dialog/" + "FriendApplication";

	private const int				FRIEND_STATUS_APPLICATION	= 1;
	private const int				REQUEST_MAX					= 2;
	private const int				FRIEND_MAX					= 3;

	//FriendApplication call back
	protected System.Action<bool> 	_oKButton;

	private bool					_busy;

	private DinosaurLib.PlayerFriendData		_friendData;

	///<summary>
	///Initalize.
	///</summary>
	public void Initalize( GameObject rootObj, DinosaurLib.PlayerFriendData friendData, System.Action<bool> oKButton )
	{
		SetAnchorCamera( Page_Kind.BATTLE ); 

		_friendData = friendData;
		_oKButton = oKButton;
		_busy = false;
		SetParam();

		return;
	}

	///<summary>
	///SetParam.
	///</summary>
	private void SetParam()
	{
		//自分のログイン画面用のデータは何も入っていない
		if( _friendData.dragonMasId == 0 ) return;		//マスターデータＩＤが正常な値かチェック

		_userId.text			= _friendData.friendId.ToString();			//Friend user_Id label object
		_userName.text			= _friendData.friendName;					//Friend name label object
		_userLv.text			= CalcPlayerLv.CalcLv( _friendData.friendTotalExp ).ToString();		//Friend Lv label object
		
		// Dinosaur master ids start at 1 and are read at index id - 1.
		MasterDinosaur master	= DApiReceiverData.dinosaurMasters[ _friendData.dragonMasId -1 ];	//masterdat check. 
		_charaName.text			= master.name;						//Friend's character name label object
		_charaLv.text			= string.Format( "Lv.{0}",  Dinosaur.CalcDinosaurLv( _friendData.dragonExp ) ); 	//Friend's character Lv label object
		_hp.text				= _friendData.dragonStrength.ToString();			//Friend's character HP value label object
		_def.text				= _friendData.dragonDef.ToString();					//Friend's character defense value label object
		_rec.text	 			= _friendData.dragonHeal.ToString();					//Friend's character healing value label object
		_atk.text				= _friendData.dragonAttack.ToString();				//Friend's character attack value label object
		int dragonId 			= _friendData.dragonMasId;							//friend's dragonID

		_thumbnail.spriteName	= Dinosaur.AttributeIconName( Dinosaur.GetAttributeId( dragonId ), Dinosaur.AttributeIconStatus.Thumbnail );
		Dinosaur.Generation	gene = Dinosaur.CalcGenerationFromExp( _friendData.dragonExp );
		Dinosaur.DinoStatus dinoStatus= Dinosaur.DinoStatus.Sim1St;
		// Every generation past the first uses the second-stage icon.
		if( gene != Dinosaur.Generation.GENERATION_1ST )
		{
			dinoStatus = Dinosaur.DinoStatus.Sim2nd;
		}
		_icon.spriteName		= Dinosaur.DinosaurIconName( _friendData.dragonMasId, dinoStatus );//Friend's character icon object
		_elementIcon.spriteName = Dinosaur.AttributeIconName( Dinosaur.GetAttributeId( master.id ), Dinosaur.AttributeIconStatus.BigIcon );//Friend's character attribute icon object
		_btn1Labal.text			= Localization.Get( "BtnFriendRequest" );					//btn1 button name
		_btn2Labal.text			= Localization.Get( "BtnDontSend" );		//btn2 button name

		return;
	}

	///<summary>
	///Button message.
	///<summary>
	///<param name="buttonName">Button name.</param>
	public void ButtonMessageReceiver( string buttonName )
	{
		if( BusyDialog() ) return;

		// _busy is never cleared, so each dialog answers only one button press.
		if( _busy ) return;
		switch( buttonName )
		{
		case "Btn1":									//btn1 is clicked
			_busy = true;
			// Status 1 sends a friend request; the result comes back through FriendStatusReceiver.
			StartCoroutine( SetFriendStatus( FRIEND_STATUS_APPLICATION ) );
			break;
		case "Btn2":										//btn2 is clicked
			_busy = true;
			if(_oKButton != null)
			{
				_oKButton(false);
			}
			CloseDialog( true );
			break;
		default:
			DebugPlayMode.LogError( "ERROR: FriendApplication.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング" );
			break;
		}
	}

	///<summary>
	///Sets the friend status.
	///<summary>
	///<returns>The friend status.</returns>
	///<param name="status">Status.</param>
	private IEnumerator SetFriendStatus( int status )
	{
		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
		// The API calls FriendStatusReceiver on this object once the request finishes.
		cAccess.SetSendMsg( this.gameObject, "FriendStatusReceiver" );
		yield return StartCoroutine( cAccess.SetFriendStatus( AccountManager.GetStoragePlayerId() ,_friendData.friendId ,status ) );

		yield break;
	}

	///<summary>
	///Sets the friend status receiver.
	///</summary>
	///<param name="p">P.</param>
	private void FriendStatusReceiver( DApiAccessResult p )
	{
		// The API result is cast to int and read as the request outcome: 2 means the player's
		// request limit, 3 means the friend limit.
		StartCoroutine( GetFriendDateFromDinosaurAPI( (int)p.apiObjData ) );

		return;
	}

	///<summary>
	///Gets the friend date from dinosaur API.
	///</summary>
	///<returns>The friend date from dinosaur API.</returns>
	private IEnumerator GetFriendDateFromDinosaurAPI( int status )
	{
		DApiAccess cApiAccess = gameObject.AddComponent<DApiAccess>();
		// The friend list is fetched again before the result is shown, so other screens see the
		// new state.
		yield return StartCoroutine( cApiAccess.GetPlayerFriendLists( AccountManager.GetStoragePlayerId() ) );

		// The status panel and both buttons are hidden, so the alert is the only way to go on.
		_statusCenter.SetActive (false);
		_btn1Labal.gameObject.transform.parent.gameObject.SetActive (false);
		_btn2Labal.gameObject.transform.parent.gameObject.SetActive (false);
		if(status == REQUEST_MAX)
		{
			CreateAlertDialog( ICON_TYPE.Exclamation, Localization.Get( "Sorry"), Localization.Get( "SocialFriendRequestFriendMySelfMax" ) ) ;
		}
		else if( status == FRIEND_MAX )
		{
			CreateAlertDialog( ICON_TYPE.Exclamation, Localization.Get( "Sorry"), Localization.Get( "SocialFriendRequestFriendMax" ) );
		}
		else
		{
			CreateAlertDialog( ICON_TYPE.Exclamation, Localization.Get( "Confirmation"), string.Format( Localization.Get( "FriendRequestSent" ), _friendData.friendName) );
			// On success the object named "beafriends" is hidden, if it is present in the scene.
			GameObject gameObj = GameObject.Find( "beafriends" );
			if( gameObj != null ) gameObj.SetActive(false);
		}
		yield break;
	}

	///<summary>
	///Creates the alert dialog.
	///<summary>
	///<param name="type">Type.</param>
	///<param name="title">Title.</param>
	///<param name="ward">Ward.</param>
	private void CreateAlertDialog( Dialog.ICON_TYPE type, string title, string ward ) 
	{
		GameObject obj =  Instantiate( Resources.Load ( "Prefab/AlertDialog/"+ "AlertBt1Dialog" )) as GameObject;
		// The alert shares this dialog's parent, so it stays up after this dialog closes.
		obj.transform.parent = this.gameObject.transform.parent.gameObject.transform;

		obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		AlertBt1Dialog alertBT1= obj.GetComponent<AlertBt1Dialog>();
		alertBT1.Initalize( type, title, ward, Page_Kind.MAIN, OnOkDialog, true,"OK" ); 
	}

	/// <summary> 
	///OnOk DialogClick.
	///</summary>
	private void OnOkDialog()
	{
		if(_oKButton != null)
		{
			// The callback gets true for every outcome, including the two limit cases.
			_oKButton(true);
		}
		CloseDialog( true );
	}
}
