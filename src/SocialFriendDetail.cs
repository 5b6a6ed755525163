/*
 * Shows one friend's profile and dinosaur stats in a detail panel that hides the friend list while
 * open, and lets the player remove the friend, toggle the favorite flag, or send a friend request,
 * depending on the mode. Initalize fills the labels, sets button text, clickability and tint from
 * the mode, and attaches a status panel whose shop callback replaces the screen with the shop.
 * Button presses arrive as name strings and start coroutines that add a DApiAccess component. Its
 * reply comes back by method name to FriendStatusReceiver or FriendFavoriteReceiver. Those reload
 * the friend list, then either rebuild this panel with the toggled favorite mode or go back to the
 * list. While enabled, the panel listens to AccountManager.returnTips and shows a network error
 * dialog when it fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DinosaurLib;

public class SocialFriendDetail : MonoBehaviour
{
	/// <summary>
	/// The list opens existing friends as StNoFavorites or StYesFavorites according to their
	/// favorite flag; the other two modes label the buttons for a friend request, and StYesFriend
	/// also disables both buttons.
	/// </summary>
	public enum FriendDetailMode {
		StNoFavorites	= 0,
		StYesFavorites	= 1,
		StYesFriend		= 2,
		StNoFriend		= 3,
	};
	
	public UILabel	_userId;
	public UILabel _userName;
	public UILabel _userLv;
	public UILabel _charaName;
	public UILabel _charaLv;
	public UILabel _hp;
	public UILabel _def;
	public UILabel _rec;
	public UILabel _atk;
	public UISprite _elementIcon;
	public UISprite _thumbnail;
	public UISprite _icon;
	public UILabel _underInfo;
	public UILabel _info;
	
	[SerializeField] private UISprite 	_favorite;				//あなたのお気に入りに追加されています (ブラウザでは表示されない)
	
	public UILabel _btn1Labal;
	public UILabel _btn2Labal;
	
	public const string PREFAB_PATH = "Prefab/Social/SocialFriendDetail";
	/// <summary>
	/// The screen hidden by Initalize; Back shows it again, and it is also handed to the status
	/// panel and to the shop page as their root.
	/// </summary>
	private GameObject 	_rootObject;
	/// <summary>
	/// Initalize receives this same object again after a favorite toggle, so the values shown
	/// always come from it and not from the reloaded list.
	/// </summary>
	private PlayerFriendData	_friendData;
	
	private const string STATUS_BAR_PATH = "StatusBg";
	public FriendDetailMode _mode;
	
	/// <summary>
	/// Grey tint put on a button and its label when the button is made unclickable; full white
	/// (1,1,1,1) puts it back.
	/// </summary>
	private static Vector4 pushColor = new Vector4(0.4f,0.4f,0.4f,1.0f);
	
	/// <summary>
	/// Set by SetFriendStatus before the request goes out. After the reply,
	/// GetFriendDateFromDinosaurAPI reads it to decide whether to return to the list or show the
	/// request result.
	/// </summary>
	private int	_opStatus = 0;	//0=フレンド解除 1=友達リクエスト

	void Awake()
	{
		//通常はfalse 現在は本人からのプレゼントにサムネイルを犠牲にするため、Falseとなる
		_info.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	/// <summary>
	/// Paired with the unsubscribe in OnDisable, so a disabled or destroyed panel gets no network
	/// error callbacks.
	/// </summary>
	void OnEnable()
	{
		AccountManager.returnTips += ReturnTips;
	}
	
	/// <summary>
	/// Runs when the list opens the panel and again from GetFriendDateFavorit after a favorite
	/// change. SetBtnLabel therefore has to reset every button state it may have changed before.
	/// </summary>
	public void Initalize(GameObject rootObj, PlayerFriendData friendData, FriendDetailMode mode)
	{
		_rootObject = rootObj;
		_friendData = friendData;
		_mode = mode;
		
		//リストはDetailの背景として残っているのでdestroyしない
		_rootObject.gameObject.SetActive(false);
		
		// SetParam returns early when the dinosaur master id is 0, which leaves every label as it
		// was.
		SetParam();
		SetBtnLabel();
		AddStatusPanel();
	}
	
	// バーの追加
	void AddStatusPanel()
	{
		//StatusBgのobjを取得
		GameObject parentObj = this.gameObject.transform.Find(STATUS_BAR_PATH).gameObject;
		
		// The panel is parented after it is instantiated, then its local position, rotation and
		// scale are reset so it sits at the StatusBg origin at unit scale.
		GameObject statusPanelPrefab = (GameObject)Instantiate(Resources.Load("Prefab/Common/StatusPanel"));
		statusPanelPrefab.layer = this.gameObject.layer;
		statusPanelPrefab.transform.parent 				= parentObj.transform;
		statusPanelPrefab.transform.localPosition 		= new Vector3(0, 0, 0);
		statusPanelPrefab.transform.localRotation 		= Quaternion.identity;
		statusPanelPrefab.transform.localScale 			= new Vector3(1, 1, 1);
		
		StatusPanel statusPanel = statusPanelPrefab.GetComponent<StatusPanel>();
		// Choosing a shop category on the status panel reaches CallBackShop, which opens the shop
		// through MakeShopPage.
		statusPanel.Initalize(_rootObject, CallBackShop);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void SetParam()
	{
		// An id of 0 means there is no dinosaur to show, and it would also index the master table
		// at -1 below.
		if( _friendData.dragonMasId == 0 )
			return;
			
		// Master ids start at 1 and the table starts at 0, so id 5 reads index 4.
		MasterDinosaur dinosaur = DApiReceiverData.dinosaurMasters[_friendData.dragonMasId - 1];
		
		_userId.text			= _friendData.friendId.ToString();
		_userName.text			= _friendData.friendName;
		_userLv.text			= CalcPlayerLv.CalcLv(_friendData.friendTotalExp).ToString();
		
		_charaName.text			= dinosaur.name;		//ダイノワールド名前が取得できないので youは交配した相手の恐竜の名前にする
		_charaLv.text			= string.Format("Lv.{0}", Dinosaur.CalcDinosaurLv(_friendData.dragonExp));
		
		_hp.text				= _friendData.dragonStrength.ToString();
		_def.text				= _friendData.dragonDef.ToString();
		_rec.text				= _friendData.dragonHeal.ToString();
		_atk.text				= _friendData.dragonAttack.ToString();
		
		int dinosaurMasId	= _friendData.dragonMasId;
		
		// The thumbnail shows the attribute icon in its thumbnail style, looked up from the
		// friend's master id.
		_thumbnail.spriteName	= Dinosaur.AttributeIconName( Dinosaur.GetAttributeId(dinosaurMasId), Dinosaur.AttributeIconStatus.Thumbnail );
		
		// Only a first-generation dinosaur gets the Sim1St icon; any other generation worked out
		// from the exp gets Sim2nd.
		Dinosaur.Generation	generation	= Dinosaur.CalcGenerationFromExp( _friendData.dragonExp );
		Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Sim1St;
		if( generation != Dinosaur.Generation.GENERATION_1ST)
			status = Dinosaur.DinoStatus.Sim2nd;
		
		_icon.spriteName		= Dinosaur.DinosaurIconName( _friendData.dragonMasId, status );
		_elementIcon.spriteName	= Dinosaur.AttributeIconName( Dinosaur.GetAttributeId(dinosaur.id), Dinosaur.AttributeIconStatus.BigIcon );
		
		// Both favorite modes hide _info and show the favorite hint, and both friend-request modes
		// show _info and the search hint.
		switch(_mode)
		{
			case FriendDetailMode.StNoFavorites:
				_info.gameObject.SetActive(false);
				_underInfo.text	= Localization.Get("SocialFriendFavoriteUnderDescription");
				break;

			case FriendDetailMode.StYesFavorites:
				_info.gameObject.SetActive(false);
				_underInfo.text	= Localization.Get("SocialFriendFavoriteUnderDescription");
				break;
			
			case FriendDetailMode.StYesFriend:
				_info.gameObject.SetActive(true);
				_underInfo.text	= Localization.Get("SocialFriendSearchUnderDescription");
				break;
			
			case FriendDetailMode.StNoFriend:
				_info.gameObject.SetActive(true);
				_underInfo.text	= Localization.Get("SocialFriendSearchUnderDescription");
				break;
		}
	}
	
	// エラー処理
	void ReturnTips(AccountManager.ActionRetureKind kind)
	{
		// The kind argument is not used; every kind gets the same one-button dialog, and its OK
		// runs ReturnTipsGo.
		CreateAlertDialog(Dialog.ICON_TYPE.Cancel, Localization.Get("ReturnTipsNetworkTitle"), Localization.Get("ReturnTipsNetworkWord"), ReturnTipsGo);
	}
	
	void ReturnTipsGo()
	{
		// Destroying the transform root removes the whole hierarchy that contains this panel, not
		// only the panel.
		TipsGUI.CreateTipsGui();
		Destroy( gameObject.transform.root.gameObject );
	}

	void OnDisable()
	{
		AccountManager.returnTips -= ReturnTips;		
	}
	
	void SetBtnLabel()
	{
		// The favorite marker is hidden first and only the StYesFavorites case shows it again.
		_favorite.gameObject.SetActive(false);
		
		switch(_mode)
		{
			case FriendDetailMode.StNoFavorites:
				_btn1Labal.text	= Localization.Get("BtnRemoveFriend");
				_btn2Labal.text	= Localization.Get("BtnAddFavorite");
				
				// The collider and widget sit on the label's parent, the button itself. This case
				// sets full white on purpose, because the same panel may have been greyed by an
				// earlier StYesFavorites pass.
				BoxCollider col = _btn1Labal.gameObject.transform.parent.gameObject.GetComponent<BoxCollider>();
				col.enabled = true;
			
				UIWidget widget	= _btn1Labal.gameObject.transform.parent.gameObject.GetComponent<UIWidget>();
				widget.color	= new Vector4(1.0f,1.0f,1.0f,1.0f);	
				widget			= _btn1Labal.gameObject.GetComponent<UIWidget>();
				widget.color	= new Vector4(1.0f,1.0f,1.0f,1.0f);	
				break;

			case FriendDetailMode.StYesFavorites:
				_btn1Labal.text	= Localization.Get("BtnRemoveFriend");
				_btn2Labal.text	= Localization.Get("BtnRemoveFavorite");
				
				// A favorite friend can't be removed, so the remove button is made unclickable and
				// greyed until the favorite is cleared.
				col = _btn1Labal.gameObject.transform.parent.gameObject.GetComponent<BoxCollider>();
				col.enabled = false;
				
				widget				= _btn1Labal.gameObject.transform.parent.gameObject.GetComponent<UIWidget>();
				widget.color		= pushColor;	
				widget				= _btn1Labal.gameObject.GetComponent<UIWidget>();
				widget.color		= pushColor;	
				
				_favorite.gameObject.SetActive(true);
				break;

			case FriendDetailMode.StYesFriend:
				_btn1Labal.text	= Localization.Get("BtnFriendRequest");
				_btn2Labal.text	= Localization.Get("BtnDontSend");
				
				// Both buttons are disabled and greyed, so PushBtnLeft and PushBtnRight do nothing
				// in this mode.
				col = _btn1Labal.gameObject.transform.parent.gameObject.GetComponent<BoxCollider>();
				col.enabled = false;
				
				col = _btn2Labal.gameObject.transform.parent.gameObject.GetComponent<BoxCollider>();
				col.enabled = false;
				
				
				widget				= _btn1Labal.gameObject.transform.parent.gameObject.GetComponent<UIWidget>();
				widget.color		= pushColor;	
				widget				= _btn2Labal.gameObject.transform.parent.gameObject.GetComponent<UIWidget>();
				widget.color		= pushColor;
				
				widget				= _btn1Labal.gameObject.GetComponent<UIWidget>();
				widget.color		= pushColor;	
				widget				= _btn2Labal.gameObject.GetComponent<UIWidget>();
				widget.color		= pushColor;
				break;
			
			case FriendDetailMode.StNoFriend:
				// Only the labels change here; the colliders and tints keep whatever state the
				// prefab gives them.
				_btn1Labal.text	= Localization.Get("BtnFriendRequest");
				_btn2Labal.text	= Localization.Get("BtnDontSend");
				break;
		}
	}

	public void ButtonMessageReceiver(string buttonName)
	{
		
		// Unknown button names are only logged.
		switch( buttonName )
		{
		case "back":
			StartCoroutine(Back());
			break;		
		case "Btn1":
			PushBtnLeft();
			break;
			
		case "Btn2":
			PushBtnRight();
			break;
		default:
			DebugPlayMode.LogError("ERROR: SocialFriendDetail.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
			break;
		}
	}
	
	/// <summary>
	/// 友達リクエスト ->  ブロック	フレンド解除  ->  ブロック	SENDボタン ->  ブロック
	/// 						↓					   ↓				    ↓
	/// お気に入り追加 ->   ブロック(お気に入り解除)	お気に入り解除 -> ブロック(お気に入り追加)   申し訳程度の戻る
	/// </summary>
	void PushBtnLeft()
	{
		// StNoFavorites asks to remove the friend and StNoFriend sends a request; the other modes
		// ignore the left button.
		switch(_mode)
		{
			case FriendDetailMode.StNoFavorites:
				StartCoroutine(SetFriendStatus(0));
				break;
			
			case FriendDetailMode.StYesFavorites:
				break;
			
			case FriendDetailMode.StYesFriend:
				break;
			
			case FriendDetailMode.StNoFriend:
				StartCoroutine(SetFriendStatus(1));
				break;
		}
	}
	
	void PushBtnRight()
	{
		// Favorite modes add or remove the flag, StNoFriend's don't-send button returns to the
		// list, and StYesFriend ignores the press.
		switch(_mode)
		{
			case FriendDetailMode.StNoFavorites:
				StartCoroutine(SetFriendFavorite(true));
				break;
			
			case FriendDetailMode.StYesFavorites:
				StartCoroutine(SetFriendFavorite(false));
				break;
			
			case FriendDetailMode.StYesFriend:
				break;
			
			case FriendDetailMode.StNoFriend:
				StartCoroutine(Back());
				break;
		}
	}
	
	IEnumerator SetFriendStatus(int status)
	{
		// Saved before branching so that the reply handler knows which operation it is answering.
		_opStatus	= status;
		
		// A removal (0) only opens the confirmation here. The request itself is sent by
		// SetFriendRemove, started from CallBackOkButton.
		if(status == 0)
		{
			CreateAlert2Dialog( Dialog.ICON_TYPE.Exclamation, Localization.Get("Confirmation"), string.Format(Localization.Get("FriendDetailRemoveConfirm"),_friendData.friendName));
			yield break;
		}
		
		// The loading indicator stays up until GetFriendDateFromDinosaurAPI hides it after the
		// reply.
		NowLoading.SetLoadingDragon(true, true );
		// Each request adds its own DApiAccess component, which reports its result by calling
		// FriendStatusReceiver by name.
		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
		cAccess.SetSendMsg( this.gameObject, "FriendStatusReceiver" );
		yield return StartCoroutine(cAccess.SetFriendStatus(AccountManager.GetStoragePlayerId(), _friendData.friendId, status));	
	}
	
	void CallBackOkButton()
	{
		// _opStatus is still 0 from SetFriendStatus, so the reply handler treats this as a
		// removal.
		StartCoroutine(SetFriendRemove());
	}
	
	IEnumerator SetFriendRemove()
	{				
		NowLoading.SetLoadingDragon(true, true );
		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
		cAccess.SetSendMsg( this.gameObject, "FriendStatusReceiver" );
		yield return StartCoroutine(cAccess.SetFriendStatus(AccountManager.GetStoragePlayerId(), _friendData.friendId, 0));	
	}	
	
	/// <summary>
	/// true adds the favorite and false removes it; the reply goes to FriendFavoriteReceiver.
	/// </summary>
	IEnumerator SetFriendFavorite(bool status)
	{				
		NowLoading.SetLoadingDragon(true, true );
		DApiAccess cAccess = gameObject.AddComponent<DApiAccess>();
		cAccess.SetSendMsg( this.gameObject, "FriendFavoriteReceiver" );
		yield return StartCoroutine(cAccess.SetFriendFavorite(AccountManager.GetStoragePlayerId(), _friendData.friendId, status));	
	}
	
	IEnumerator Back()
	{				
		// Waits one frame before showing the hidden root and destroying this panel.
		yield return null;
		_rootObject.gameObject.SetActive(true);
		Destroy(this.gameObject);
	}

	private void FriendStatusReceiver(DApiAccessResult p)
	{
		// The API result is cast to int and passed as the request result code used in
		// GetFriendDateFromDinosaurAPI.
		StartCoroutine( GetFriendDateFromDinosaurAPI((int)p.apiObjData) );
	}
	
	private void FriendFavoriteReceiver(DApiAccessResult p)
	{
		// Toggles the mode: StNoFavorites becomes StYesFavorites, and anything else becomes
		// StNoFavorites.
		FriendDetailMode mode = FriendDetailMode.StNoFavorites;
		
		if(_mode == FriendDetailMode.StNoFavorites)
			mode = FriendDetailMode.StYesFavorites;
		else
			mode = FriendDetailMode.StNoFavorites;
		
		StartCoroutine(GetFriendDateFavorit(mode));
		
	}

	IEnumerator GetFriendDateFavorit(FriendDetailMode mode)
	{
		DApiAccess cApiAccess = gameObject.AddComponent<DApiAccess>();			
		// The friend list is reloaded before the panel is rebuilt in the new mode, and only then
		// is the loading indicator hidden.
		yield return StartCoroutine(cApiAccess.GetPlayerFriendLists(AccountManager.GetStoragePlayerId()));
		
		Initalize(_rootObject, _friendData, mode);
		NowLoading.SetLoadingDragon(false, true);
	}

	IEnumerator GetFriendDateFromDinosaurAPI(int status = 0)
	{
		DApiAccess cApiAccess 	= gameObject.AddComponent<DApiAccess>();			
		yield return StartCoroutine(cApiAccess.GetPlayerFriendLists(AccountManager.GetStoragePlayerId()));	

		NowLoading.SetLoadingDragon(false, true);

		// A confirmed removal from StNoFavorites returns to the list; that mode is the only one
		// whose left button sends 0.
		if(_opStatus == 0 && _mode == FriendDetailMode.StNoFavorites)
			StartCoroutine(Back());

		if(_opStatus == 1)
		{
			// After a friend request, the result code picks the dialog. For example, a code of 3
			// shows the SocialFriendRequestFriendMax text; any code other than 2 or 3 shows the
			// request-sent message with the friend's name. Every case then returns to the list.
			switch(status)
			{
			case 2:
				CreateAlertDialog( Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("SocialFriendRequestFriendMySelfMax"));
				break;
			case 3:
				CreateAlertDialog( Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get("SocialFriendRequestFriendMax"));
				break;
			default:				
				CreateAlertDialog( Dialog.ICON_TYPE.Exclamation, Localization.Get("Confirmation"), string.Format( Localization.Get("FriendRequestSent"),_friendData.friendName));
				break;
			}

			StartCoroutine(Back());
		}

	}
	
	void CreateAlert2Dialog(Dialog.ICON_TYPE type, string title, string ward)
	{
		var alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt2Dialog") ) as GameObject;			
		// The dialog is parented to this panel's parent, so it stays on screen when Back destroys
		// the panel. It receives this object as its target.
		alertDialog.transform.parent 				= this.gameObject.transform.parent.gameObject.transform;			
		alertDialog.transform.localPosition 		= new Vector3(0, 0, 0);
		alertDialog.transform.localRotation 		= Quaternion.identity;
		alertDialog.transform.localScale 			= Vector3.one;
						
		alertDialog.GetComponent<AlertBt2Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.Social, this.gameObject, null);	
	}	
	/// <summary>
	/// action runs when OK is pressed; only ReturnTips passes one (ReturnTipsGo), and the other
	/// callers pass none.
	/// </summary>
	void CreateAlertDialog(Dialog.ICON_TYPE type, string title, string ward, System.Action action = null)
	{
		var alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog") ) as GameObject;			
		alertDialog.transform.parent 				= this.gameObject.transform.parent.gameObject.transform;			
		alertDialog.transform.localPosition 		= new Vector3(0, 0, 0);
		alertDialog.transform.localRotation 		= Quaternion.identity;
		alertDialog.transform.localScale 			= Vector3.one;
						
		alertDialog.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.Social, action, true, "OK");		
	}
	
	IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
	{
		// The shop is created at the scene root and given the list root. Destroying this panel's
		// parent also destroys this panel.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false, 0.0f));
		var go = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
		go.transform.localPosition 	= Vector3.zero;
		go.transform.localRotation 	= Quaternion.identity;
		go.transform.localScale 	= Vector3.one;
		go.GetComponent<ShopGUI>().Init( CategoryTab.TAB.VALUES, sort, this._rootObject.gameObject, false);
		Destroy(this.gameObject.transform.parent.gameObject);
	}

	void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
	{			
		StartCoroutine(MakeShopPage(sort));			
	}
}
