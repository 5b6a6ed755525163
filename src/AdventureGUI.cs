/*
 * Drives the adventure map screen. Awake registers the instance as a static singleton, and Init
 * hides or destroys the screen that opened the map, attaches a status panel and starts the map
 * music. ReceiverMassFinish runs when loading ends: it hides the loading screen and queues the
 * clear-area, level-up and key-release dialogs. Button names arrive as strings in
 * ButtonMessageReceiver, pass the tutorial gate in TutorialAction, and start coroutines that open
 * the friend-select menu or the manage page, or close the map. Every route away from the map shows
 * the loading screen, builds or reactivates the destination, destroys this object and then unloads
 * unused assets.
 */
using UnityEngine;
using Battle;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using TapjoyUnity;
using System.Threading;

public class AdventureGUI : MonoBehaviour
{
	/// <summary>
	/// TutorialAction has rules only for Close, FriendSelect and ManageBtn; BattleBtn and
	/// OrganizeBtn fall to its default case and stay allowed.
	/// </summary>
	public enum Button_Kind
	{
		Close,
		FriendSelect,
		ManageBtn,
		BattleBtn,
		OrganizeBtn
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static helpers such as AdventureClose and
	/// ToEggStoragePage call through it directly, so they need a live instance.
	/// </summary>
	static AdventureGUI _adventureGUI;
	/// <summary>
	/// Screen that opened the map. Init hides it so Close and GoBreedingCaveMain can reactivate it.
	/// With delFlag it is destroyed and this stays null, and those paths instead reactivate objects
	/// reached through MainGUI.
	/// </summary>
	GameObject _rootObject;
	/// <summary>
	/// While true, FriendSelectOpen skips the dragon-collection checks for uncleared areas and
	/// opens the menu directly.
	/// </summary>
	public static bool eventFlag = true;
	/// <summary>
	/// Init replaces it with a new semaphore that has one slot, initially free.
	/// </summary>
	public static Semaphore _pool;

	public GameObject stageInfo;
	public AdventerMenuGUI menuPanel;

	/// <summary>
	/// Filled by OnMassUnit from the selected MassItem's area info.
	/// </summary>
	public UILabel		_battleCount;
	public UILabel		_energyCount;
	public UILabel		_stage;
	/// <summary>
	/// Last MassItem passed to OnMassUnit. FriendSelectOpen and TutorialAction read it, so they
	/// rely on OnMassUnit having run first.
	/// </summary>
	MassItem			_massItem;
	public UILabel		underAnnounce;

	public GameObject	_friendBtnArrow;
	public GameObject	_closeBtnArrow;
	public Tutorial		_tutorial;
	/// <summary>
	/// Y offsets for the tutorial balloon. OpenTutorial reads index 0 for the topLeft placement and
	/// index 2 for the buttomLeft placement, both at x -320.
	/// </summary>
	readonly int[]		TUTORIAL_Y = {-68,-332,300};
	[ SerializeField ]
	GameObject   topLeft;
	[ SerializeField ]
	GameObject   buttomLeft;

	// 3dスケール調整用
	[ SerializeField ]
	UIAnchor[]	_anchor;
    /// <summary>
    /// Parent for the necessity dialog, while the other dialogs are placed under this object's
    /// transform.
    /// </summary>
    public Camera _mainCamera;

	/// <summary>
	/// Copied from Init. When true, ReceiverMassFinish shows the area-clear dialog once, resets
	/// this flag and leaves the level-up check to that dialog's close callback.
	/// </summary>
	bool		_clearArea;
	/// <summary>
	/// Makes the area-2 collection check in FriendSelectOpen run at most once per instance; after
	/// that, taps on area 2 go straight to the menu.
	/// </summary>
	bool 		_noAreaFlag;

	/// <summary>
	/// PlayerPrefs key holding the area number of the last key-release dialog shown;
	/// CheckAreaKeyRelease compares entries against it.
	/// </summary>
	const string ReleaseAreaKey = "ReleaseAreaKey";
	/// <summary>
	/// Set at the end of ReceiverMassFinish, so a later OnEnable hides the loading screen itself
	/// instead of waiting for that callback.
	/// </summary>
	public bool massLoadFinish;

	//-------------------------------------------------------
	// Awake関数
	//-------------------------------------------------------
	void Awake()
	{
		// Awake runs before OnEnable, so CheckTutorial can turn the arrows back on for the
		// matching tutorial event.
		_friendBtnArrow.gameObject.SetActive(false);
		_closeBtnArrow.gameObject.SetActive(false);

		InputDirectorAdventure.InputAllow = true;

		// インスタンスを作成する
		_adventureGUI = this;

		// Clears any leftover battle-item-set tutorial phase each time the map is created.
		if (TutorialController.GetTutorialBattleItemSetPhase () != TutorialController.TutorialBattleItemSetPhase.NONE) {
			TutorialController.SetTutorialBattleItemSetPhase (TutorialController.TutorialBattleItemSetPhase.NONE);
		}
	}

	//-------------------------------------------------------
	// Start関数
	//-------------------------------------------------------
	void Start()
	{
		CameraRevise.Revise( GetComponent< UIRoot >() );
		// The menu panel is set up here but stays hidden until FriendSelectOpen activates it.
		this.menuPanel.Init( this.gameObject );
		menuPanel.gameObject.SetActive( false );
		this.gameObject.GetComponentInChildren<StageDirectorAdventure>().ViewBoss( true );
		TapjoyPlacementManager.RequestContent( TapjoyPlacementManager.PlacementTag.AdventureMapStartup, true, null );
	}

	// AlertDialog呼び出し.
	void ReturnTips( AccountManager.ActionRetureKind kind )
	{
		// Subscribed only while enabled. The OK button runs ReturnTipsGo, which replaces the map
		// with the tips screen.
		SetOKDinalog( Dialog.ICON_TYPE.Cancel, Localization.Get("ReturnTipsNetworkTitle"), Localization.Get("ReturnTipsNetworkWord"), false, ReturnTipsGo );
	}

	void ReturnTipsGo()
	{
		TipsGUI.CreateTipsGui();
		// Destroys the whole hierarchy from the transform root, not only this object.
		Destroy( this.gameObject.transform.root.gameObject );
	}
	
	//-------------------------------------------------------
	void SetOKDinalog( Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false, System.Action action = null )
	{
		GameObject dialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		Dialog.SetDialogPostion( dialog, this.gameObject.transform );
		dialog.GetComponent< AlertBt1Dialog >().Initalize( Dialog.ICON_TYPE.Exclamation, title, ward, Dialog.Page_Kind.ADVENTER_TO_SHOP, action );
	}

	void SetAdventureNesDinalog( int area, string info, string buttonCap, System.Action< AdventureNecessityDialog.ActionKind > act )
	{
		GameObject dialog = Instantiate(Resources.Load("Prefab/AlertDialog/AdventureNecessityDialog")) as GameObject;
		// Parented under the camera instead of this object.
		Dialog.SetDialogPostion( dialog, this._mainCamera.gameObject.transform );
		dialog.GetComponent< AdventureNecessityDialog >().Initalize( area, info, buttonCap, act );
	}

	//-------------------------------------------------------
	// 有効時に呼ばれる関数
	//-------------------------------------------------------
	void OnEnable()
	{
		// On the first enable the flag is still false, and ReceiverMassFinish hides the loading
		// screen instead.
		if ( massLoadFinish ) {
			StartCoroutine( DisableNowLoading() );
		}

		CheckTutorial();

		// Adding here and removing in OnDisable keeps one subscription while enabled, with none
		// doubled across re-enables.
		AccountManager.returnTips	+= ReturnTips;
	}

	//-------------------------------------------------------
	void OnDisable()
	{
		AccountManager.returnTips	-= ReturnTips;
	}

	//-------------------------------------------------------
	// 初期化
	//-------------------------------------------------------
	public void Init( GameObject rootObj, bool delFlag = false, bool clearArea = false )
	{
		// シマリアクションプール作成
		_pool =  new Semaphore(1, 1);

		AddStatusPanel();
		_rootObject = rootObj;

		// Without delFlag the caller's root is kept hidden for later reactivation. With delFlag it
		// is destroyed and _rootObject left null, which switches Close to the MainGUI fallback.
		if( !delFlag ) {
			_rootObject.SetActive(false);
		} else {
			_rootObject = null;
			Destroy( rootObj );
		}

		underAnnounce.text = Localization.Get("AdventerMap1UnderDescription");

		// BGM再生
		SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.ADVENTURE );
		_clearArea = clearArea;
		// Runs in the background; Init returns before the anchors are enabled.
		StartCoroutine( AnchorOn() );
	}

	/// <summary>
	/// Waits two frames and then enables every UIAnchor in the array. A null array is skipped.
	/// </summary>
	IEnumerator AnchorOn()
	{
		yield return null;
		yield return null;

		if( _anchor != null ) {
			foreach( var a in _anchor ) {
				a.enabled = true;
			}
		}
	}

	//-------------------------------------------------------
	void OnDestroy()
	{
		// After destruction, GetAdventureGUI returns null until another instance wakes.
		_adventureGUI = null;
	}

	//-------------------------------------------------------
	public void ReceiverMassFinish()
	{
		StartCoroutine( DisableNowLoading() );

		// Either the level-up check runs now, or it runs when the area-clear dialog closes, so the
		// two dialogs never open together.
		if( !_clearArea ) {
			CheckLvUp();
		} else {
			_clearArea = false;
			// The cleared area id becomes the dialog's level value.
			StartCoroutine( MakeClearAreaDialog( DApiReceiverData.playerData.clearAreaId ) );
		}

		// This dialog is created synchronously, whereas MakeClearAreaDialog waits two frames, so
		// the key-release dialog is instantiated first.
		if(CheckAreaKeyRelease() ) {
			SetAreaKeyReleaseDialog();
		}
		massLoadFinish = true;
	}

	/// <summary>
	/// Walks every (area, required collection count) pair. An entry qualifies when its area x is
	/// above both the cleared area and the stored key, and the collection count reaches y. Each
	/// qualifying entry overwrites the key. The stored value is read only once, so later entries
	/// are still compared with the old key. Example: cleared area 3, stored key 0, pairs (5,20) and
	/// (8,40), collection 25: only (5,20) qualifies, the key becomes 5 and the method returns true.
	/// The next call sees 5 &lt; 5 fail and returns false.
	/// </summary>
	bool CheckAreaKeyRelease()
	{
		bool retFlag = false;
		Vector2[] vectorAray = DApiAccess.GetAreaNecessityDragonKind();
		int relaseNum = PlayerPrefs.GetInt(ReleaseAreaKey,0);
		foreach( Vector2 areaNecessity in vectorAray ) {
			if( DApiReceiverData.playerData.clearAreaId < (int)areaNecessity.x && relaseNum < areaNecessity.x && areaNecessity.y <= Dinosaur.CountDragonCollection() ) {
				PlayerPrefs.SetInt( ReleaseAreaKey,(int)areaNecessity.x );
				retFlag = true;
			}
		}
		return retFlag;
	}

	void SetAreaKeyReleaseDialog()
	{
		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/AdventureKeyRelease")) as GameObject;
		Dialog.SetDialogPostion( dialog, this.gameObject.transform );
		AdventureKeyRelease comp = dialog.GetComponent< AdventureKeyRelease >();
		comp.Initalize();
	}

	IEnumerator DisableNowLoading()
	{
		yield return StartCoroutine( NowLoading.DisableNowLoading() );
	}

	//-------------------------------------------------------
	static public AdventureGUI GetAdventureGUI()
	{
		return( _adventureGUI );
	}

	//-------------------------------------------------------
	// 各パネルをインスタンス化
	//-------------------------------------------------------
	void AddStatusPanel()
	{
		// The path is resolved from this object; the status panel is placed at its origin with
		// unit scale.
		GameObject parent	 = this.gameObject.transform.Find("AdventureGUICamera/Panel/StatusBg").gameObject;
		GameObject go		 = Instantiate( Resources.Load("Prefab/Common/StatusPanel") ) as GameObject;

		go.transform.parent			= parent.transform;
		go.transform.localPosition	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= new Vector3( 1.0f, 1.0f, 1.0f );

		StatusPanel comp = go.GetComponent< StatusPanel >();
		// CallBackShop lets the status panel jump to the shop.
		comp.Initalize( _rootObject, CallBackShop );
	}

	//-------------------------------------------------------
	public void ButtonMessageReceiver( string buttonName )
	{
		// Unknown names are ignored. "TabClose" skips the tutorial gate.
		switch( buttonName )
		{
			case "close":
				if( !TutorialAction(Button_Kind.Close) )
					break;
				StartCoroutine( Close() );
				break;
			case "TabClose":
				StartCoroutine( StageInfoTabClose() );
				break;
			case "FriendBtn" :
				if( !TutorialAction(Button_Kind.FriendSelect) )
					break;
				// Map input is disabled before the coroutine starts. Every early exit
				// re-enables it itself.
				InputDirectorAdventure.InputAllow = false;
				StartCoroutine( FriendSelectOpen() );
				break;
			case "manage":
				if( !TutorialAction(Button_Kind.ManageBtn) )
					break;
				StartCoroutine( SetManagePage() );
				break;
		}
	}

	//-------------------------------------------------------
	// 育成ページを開く
	//-------------------------------------------------------
	public IEnumerator SetManagePage(ManageCategoryTab.TAB mode = ManageCategoryTab.TAB.EditTeam)
	{
		// An open child dialog is destroyed after 0.2 s. The second check is needed because a
		// Unity object destroyed during the wait compares equal to null.
		Dialog d = this.gameObject.GetComponentInChildren<Dialog>();
		if( d!=null ) {
			yield return new WaitForSeconds(0.2f);
			if( d!=null ) {
				Destroy( d.gameObject );
			}
		}

		yield return StartCoroutine( NowLoading.EnableNowLoading() );

		// Created without a parent at the world origin. CallbackManagePage runs when the page
		// reports back.
		GameObject go = Instantiate( Resources.Load("Prefab/Manage/Manage") ) as GameObject;

		go.transform.localPosition	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= Vector3.one;

		go.GetComponent< Manage >().Init( this.gameObject, CallbackManagePage, mode, true );
	}

	private void CallbackManagePage( object obj )
	{
		// Refreshes the leader dragon shown on the map after the manage page has been used.
		this.gameObject.GetComponentInChildren<StageDirectorAdventure>().SetLeaderDragonMap();
	}

	//-------------------------------------------------------
	// エリア解放ダイアログ生成.
	//-------------------------------------------------------
	private	IEnumerator MakeClearAreaDialog( int level )
	{
		// Two frames pass before the dialog is created.
		yield return null;
		yield return null;

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/AreaLevelUpDialog")) as GameObject;
		Dialog.SetDialogPostion( dialog, this.gameObject.transform );
		dialog.GetComponent< AreaLevelUpDialog >().Initalize( level, AreaLevelUpDialog.Kind.Area, AreaLevelUpDialog.Kind.Area, false );
		// Closing this dialog runs CheckLvUp, so a pending level-up dialog follows the area
		// dialog.
		dialog.GetComponent< AreaLevelUpDialog >().SetCloseCallBack( CheckLvUp );
	}

	//-------------------------------------------------------
	public void CheckLvUp()
	{
		// Only when MainPlayer.Lvup is set. The level is recomputed by CalcPlayerLv rather than
		// passed in.
		if( MainPlayer.Lvup ) {
			SetLvUpDialog( CalcPlayerLv.CalcLv() );
		}
	}

	//-------------------------------------------------------
	// レベルアップポップアップ
	//-------------------------------------------------------
	public void SetLvUpDialog( int level )
	{
		MainPlayer.LvupEnd();
		MainPlayer.SetMainGUiOthreLvInfo( true );
		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/AreaLevelUpDialog")) as GameObject;
		Dialog.SetDialogPostion( dialog, this.gameObject.transform );
		AreaLevelUpDialog areaLevelUpDialog = dialog.GetComponent< AreaLevelUpDialog >();
		// The same level feeds both tracking calls and the dialog.
		Tapjoy.SetUserLevel( level );
		AppsFlyerManager.TrackLevelEvent( level );
		// The close callback is set before Initalize.
		dialog.GetComponent< AreaLevelUpDialog >().SetCloseCallBack( CloseLvUpDialog );
		areaLevelUpDialog.Initalize( level, AreaLevelUpDialog.Kind.LvUp, AreaLevelUpDialog.Kind.Area, false );
		GoalsDirector.ExclamationAppear();
	}

	//-------------------------------------------------------------
	private void CloseLvUpDialog()
	{
		// Runs when the level-up dialog closes.
		TapjoyPlacementManager.RequestContent( TapjoyPlacementManager.PlacementTag.Lvup, true, null );
		GoalsDirector.SetMainGuiGoalCheckFlag( true );
	}

	//-------------------------------------------------------
	public void OnMassUnit( MassItem massItem )
	{
		_battleCount.text = string.Format( "{0}",	massItem.masterBattleAreaInfo.battleCount );
		_energyCount.text = string.Format( "{0}",	massItem.masterBattleAreaInfo.consumptionEnergy );
		_stage     .text  = string.Format( Localization.Get("BattleMapArea"), 		massItem.masterBattleAreaInfo.id );

		// Playing forward slides the stage tab in; StageInfoTabClose plays the same tween in
		// reverse.
		TweenPosition tPos = stageInfo.GetComponent<TweenPosition>();
		tPos.Play(true);
		_massItem = massItem;
		// The menu gets the same MassItem, so friend selection acts on this area.
		AdventerMenuGUI.GetAdventerMenuGUI().SetMassInfo( _massItem );
	}

	//-------------------------------------------------------
	// ステージ情報タブを閉じる
	//-------------------------------------------------------
	IEnumerator StageInfoTabClose()
	{
		// Waits one frame before sliding the tab out.
		yield return 0;
		TweenPosition tPos = stageInfo.GetComponent<TweenPosition>();
		tPos.Play(false);
	}

	//-------------------------------------------------------
	// 挑戦できるフレンドを選択する画面を開く
	//-------------------------------------------------------
	IEnumerator FriendSelectOpen()
	{
		// Waits one frame; map input was already disabled by the caller.
		yield return 0;

		// Checks apply only to uncleared areas, and only while eventFlag is false.
		if( !Manager.checkAreaCleared( _massItem.masterBattleAreaInfo.id ) && !eventFlag ) {
			if( !CheckNecessityDragonKindCount() ) {
				// The default range is need+1 to need+10, so a need of 20 gives 21 to 30. Needs of
				// 30, 40, 50 and 60 use the fixed ranges below; for example, 30 gives 37 to 54.
				// The three values fill the localized message.
				int min = _massItem.masterBattleAreaInfo.necessityDragonKindCount + 1;
				int max = _massItem.masterBattleAreaInfo.necessityDragonKindCount + 10;
				//種類別
				if( _massItem.masterBattleAreaInfo.necessityDragonKindCount == 30 ) {
					min = 37;
					max = 54;
				} else if( _massItem.masterBattleAreaInfo.necessityDragonKindCount == 40 ) {
					min = 55;
					max = 66;
				} else if( _massItem.masterBattleAreaInfo.necessityDragonKindCount == 50 ) {
					min = 67;
					max = 84;
				} else if( _massItem.masterBattleAreaInfo.necessityDragonKindCount == 60 ) {
					min = 85;
					max = 90;
				}
				string infoString = string.Format( 	Localization.Get("AdventureNecessityDragonKind"), _massItem.masterBattleAreaInfo.necessityDragonKindCount, min, max );
				SetAdventureNesDinalog( _massItem.no, infoString, Localization.Get( "AdventureNecessityDragonButton" ), CallBackAdventureNecessity  );
				InputDirectorAdventure.InputAllow = true;
				yield break;
			} else if( _massItem.no == 2 && DApiReceiverData.playerData.clearAreaId < 2 && !_noAreaFlag ) {
				_noAreaFlag = true;
				if( Dinosaur.CountDragonCollection() < 5 ) {
					SetAdventureNesDinalog( _massItem.no, Localization.Get("AdventureNecessityDragonStage2"), Localization.Get( "OK" ), CallBackAdventureNecessity );
					InputDirectorAdventure.InputAllow = true;
					yield break;
				}
			}
		}
		// On this path map input stays disabled until MenuCloseMessageReceiver turns it back on.
		menuPanel.gameObject.SetActive( true );
		this.gameObject.GetComponentInChildren<StageDirectorAdventure>().ViewBoss(false);
		AdventerMenuGUI.GetAdventerMenuGUI().OpenMenu( AdventerMenuGUI.OpenMenuItem.FriendSelect );
		stageInfo.SetActive(false);
	}

	//-------------------------------------------------------
	private void CallBackAdventureNecessity( AdventureNecessityDialog.ActionKind kind )
	{
		// Only the BreedingCave action leaves the map; other kinds do nothing here.
		if( kind == AdventureNecessityDialog.ActionKind.BreedingCave ) {
			StartCoroutine( GoBreedingCaveMain() );
		}
	}

	IEnumerator GoBreedingCaveMain()
	{
		// If GameObjectList.lab is null, nothing happens and the map stays open.
		if( GameObjectList.lab != null ) {
			yield return StartCoroutine( NowLoading.EnableNowLoading() );
			MainGUI.GetMainGUI().loading = true;
			if( this._rootObject == null ) {
				MainGUI.GetMainGUI().transform.root.gameObject.SetActive( true );
			} else {
				this._rootObject.gameObject.SetActive( true );
			}
			SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.SIM_MAP );
			StartCoroutine( MainGUI.GetMainGUI().MainPageEnabled( false ) );
			// Both MainGUI coroutines start without waiting. This object is handed to
			// BreedFromAdventure rather than destroyed here.
			StartCoroutine( MainGUI.GetMainGUI().BreedFromAdventure( this.gameObject ) ); // そのマップに応じたページに遷移
		}
	}

	//--------------------------------------------------------
	// 冒険MAPギミック解放判定.
	//--------------------------------------------------------
	private bool CheckNecessityDragonKindCount()
	{
		bool retFlag = false;
		int collectionCount = 0; // 図鑑数.
		collectionCount = CountDragonCollection();
		// The requirement is inclusive: a need of 30 with exactly 30 collected passes.
		if( _massItem.masterBattleAreaInfo.necessityDragonKindCount <= collectionCount ) {
			retFlag = true;
		}
		return retFlag;
	}

	//--------------------------------------------------------
	// ドラゴン図鑑数カウント.
	//--------------------------------------------------------
	private int CountDragonCollection()
	{
		return Dinosaur.CountDragonCollection();
	}

	//--------------------------------------------------------
	public void MenuCloseMessageReceiver()
	{
		// Undoes FriendSelectOpen's changes: the stage tab is shown again, input is re-enabled and
		// the boss reappears.
		stageInfo.SetActive(true);
		InputDirectorAdventure.InputAllow = true;
		this.gameObject.GetComponentInChildren<StageDirectorAdventure>().ViewBoss(true);
	}

	//--------------------------------------------------------
	public static void AdventureClose()
	{
		// Static entry that runs Close on the current instance.
		_adventureGUI.StartCoroutine( _adventureGUI.Close() );
	}

	//--------------------------------------------------------
	// たまご孵化ページに移動.
	//--------------------------------------------------------
	public static IEnumerator ToEggStoragePage()
	{
		// The loading screen is fully shown before the page build starts. The build is not
		// awaited, so the music switches immediately.
		yield return _adventureGUI.StartCoroutine( NowLoading.EnableNowLoading() );
		_adventureGUI.StartCoroutine( _adventureGUI.SetEggStorege() );
		SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.SIM_MAP );
	}

	//--------------------------------------------------------
	// たまご孵化ページ生成.
	//--------------------------------------------------------
	private IEnumerator SetEggStorege()
	{
		// Waits one frame. The page is created at the origin and given the main GUI's grandparent,
		// and the map is destroyed.
		yield return null;

		GameObject go = Instantiate( Resources.Load("Prefab/EggStorage/EggStorage") ) as GameObject;

		go.transform.localPosition	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= Vector3.one;

		go.GetComponent<EggStorage>().Init( EggStorageCategoryTab.TAB.EGGS, MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject ); // タップされたオブジェクトを渡す

		Destroy( _adventureGUI.gameObject );

		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}

	//--------------------------------------------------------
	// 宝探しページに移動.
	//--------------------------------------------------------
	public static IEnumerator ToTreasureStoragePage()
	{
		// Same flow as ToEggStoragePage, but it opens the treasure tab.
		yield return _adventureGUI.StartCoroutine( NowLoading.EnableNowLoading() );
		_adventureGUI.StartCoroutine( _adventureGUI.SetTreasureStorege() );
		SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.SIM_MAP );
	}
	
	//--------------------------------------------------------
	// 宝探しページ生成.
	//--------------------------------------------------------
	private IEnumerator SetTreasureStorege()
	{
		yield return null;
		
		// Uses the same EggStorage prefab as the egg page; only the tab passed to Init differs.
		GameObject go = Instantiate( Resources.Load("Prefab/EggStorage/EggStorage") ) as GameObject;
		
		go.transform.localPosition	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= Vector3.one;

		go.GetComponent<EggStorage>().Init( EggStorageCategoryTab.TAB.TREASURE, MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject ); // タップされたオブジェクトを渡す

		Destroy( _adventureGUI.gameObject );

		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}

	//--------------------------------------------------------
	// 冒険MAPからショップへ.
	//--------------------------------------------------------
	public static IEnumerator AdventerToShopPage( SortUI.VALUE_ATTRIBUTE attribute = SortUI.VALUE_ATTRIBUTE.JEWEL )
	{
		// JEWEL is the default sort when the caller gives none.
		yield return _adventureGUI.StartCoroutine( NowLoading.EnableNowLoading() );
		_adventureGUI.StartCoroutine( _adventureGUI.MakeShopPage( attribute ) );
		SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.SIM_MAP );
	}
	
	//--------------------------------------------------------
	// ショップページ生成.
	//--------------------------------------------------------
	private IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
	{
		// Also started directly by CallBackShop, so it shows the loading screen itself.
		SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.SIM_MAP );
		yield return StartCoroutine( NowLoading.EnableNowLoading() );
		GameObject go = Instantiate( Resources.Load("Prefab/Shop/Shop") ) as GameObject;
		
		go.transform.localPosition	= Vector3.zero;
		go.transform.localRotation	= Quaternion.identity;
		go.transform.localScale		= Vector3.one;

		//初期化
		go.GetComponent<ShopGUI>().Init( CategoryTab.TAB.VALUES, sort ,MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject, false ); // タップされたオブジェクトを渡す

		Destroy( _adventureGUI.gameObject );

		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}

	//--------------------------------------------------------
	// 冒険MAP終了
	//--------------------------------------------------------
	IEnumerator Close()
	{
		yield return StartCoroutine( NowLoading.EnableNowLoading() );
		// Restores the screen that opened the map, or the MainGUI fallback when Init destroyed it.
		if( _rootObject != null ) {
			_rootObject.SetActive(true);
		} else {
			MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive( true );
		}
		SoundManager.PlayBGM( SoundManager.MUSIC_TYPE.SIM_MAP );
		SdkEvent.TutorialProgress(5);
		Destroy( this.gameObject );

		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}

	//--------------------------------------------------------
	// チュートリアル何処の選択肢出現を可能にするメソッド
	//--------------------------------------------------------
	bool TutorialAction(Button_Kind kind)
	{
		// Returns false to block a button. In the main tutorial, ManageBtn is always blocked.
		// Close is blocked during EVENT_BATTLE_ATTACK_AREA_1 and allowed otherwise. FriendSelect
		// during AREA_1 is allowed only on MassItem no 1, and is blocked at AREA_1_FINISH. In the
		// battle-item-set phase, checked only outside the main tutorial, all three are blocked.
		bool	actionFlag = true;

		if( TutorialController.InTutorialNow() ) {
			var tutorialEvent = TutorialController.GetCurrentTutorialEvent();

			switch( kind ) {
			case Button_Kind.ManageBtn:
				actionFlag = false;
				break;
			case Button_Kind.Close:
				switch( tutorialEvent ) {
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
					actionFlag = false;
					break;
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1_FINISH:
					actionFlag = true;
					break;
				}
				break;
			case Button_Kind.FriendSelect:
				switch( tutorialEvent ) {
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
					if( this._massItem.no != 1 ) {
						actionFlag = false;
					}
					break;
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1_FINISH:
					actionFlag = false;
					break;
				}
				break;
			default:
				break;
			}
		} else if( TutorialController.InTutorialBattleItemSetPhaseNow() ) {
			var tutorialPhase = TutorialController.GetTutorialBattleItemSetPhase();
			switch( kind ) {
			case Button_Kind.ManageBtn:
				actionFlag = false;
				break;
			case Button_Kind.Close:
				actionFlag = false;
				break;
			case Button_Kind.FriendSelect:
				actionFlag = false;
				break;
			default:
				break;
			}
		}

		return actionFlag;
	}

	//--------------------------------------------------------
	// チュートリアル吹出し誘引.
	//--------------------------------------------------------
	void CheckTutorial()
	{
		// The balloon is always placed at the bottom-left first. During AREA_1 the friend arrow
		// appears only while tutorialCount is 1.
		if( TutorialController.InTutorialNow() ) {
			OpenTutorial(false);
			switch( TutorialController.GetCurrentTutorialEvent() ) {
			case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
				if( TutorialController.tutorialCount == 1 ) {
					_friendBtnArrow.gameObject.SetActive(true);
				}
				this._tutorial.gameObject.SetActive(true);
				this._tutorial.SetInfo( Localization.Get("TutorialBattleArea1_ADV_MAP") );
				break;
			case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1_FINISH:
				_closeBtnArrow.gameObject.SetActive(true);
				this._tutorial.gameObject.SetActive(true);
				this._tutorial.SetInfo( Localization.Get("TutorialBattleAreaFinish") );
				break;
			}
		}
	}

	//--------------------------------------------------------
	// チュートリアル吹出し出現位置.
	//--------------------------------------------------------
	public void OpenTutorial( bool up )
	{
		// Replaces _tutorial with the newly opened balloon. up picks topLeft and offset index 0;
		// otherwise buttomLeft and index 2.
		if( up ) {
			Vector3 pos = new Vector3(-320,TUTORIAL_Y[0],0);
			_tutorial = Tutorial.OpenTutorial( pos, topLeft);
		}else{
			Vector3 pos = new Vector3(-320,TUTORIAL_Y[2],0);
			_tutorial = Tutorial.OpenTutorial( pos, buttomLeft);
		}
	}

	//--------------------------------------------------------
	void CallBackShop( SortUI.VALUE_ATTRIBUTE sort )
	{
		// Passed to the status panel in AddStatusPanel; it opens the shop with the chosen sort.
		StartCoroutine( MakeShopPage( sort ) );
	}

	//--------------------------------------------------------
	// スマホの戻るボタンで、動くように対応.
	//--------------------------------------------------------
	protected void AndroidBackButton()
	{
		// Escape on an Android device, Backspace in the Windows or macOS editor. The tutorial gate
		// applies first, and the key is ignored while the friend-select menu is open.
		if( ( Input.GetKeyDown(KeyCode.Escape) 	&& Application.platform == RuntimePlatform.Android ) 
		||  ( Input.GetKeyDown(KeyCode.Backspace)	&& Application.platform == RuntimePlatform.WindowsEditor ) 
		||  ( Input.GetKeyDown(KeyCode.Backspace)	&& Application.platform == RuntimePlatform.OSXEditor ) ) 
		{
			if( !TutorialAction(Button_Kind.Close) ) {	// チュートリアル吹出し出現時.
				return;
			}
			if( this.menuPanel.gameObject.activeSelf ) {
				return;
			}
			SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false );
			StartCoroutine( Close() );
		}
	}

	void Update()
	{
		// Polled every frame.
		AndroidBackButton(); // Androidの戻るボタン.
	}
}
