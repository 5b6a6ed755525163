/*
 * Builds and swaps the context button panel that MainGUI shows when the player taps a map object,
 * and opens a few full pages. Most Select coroutines first run ObjectButtonAnimation(false) on the
 * panel held in the shared field _nowChoice. They then pick a prefab from Resources by the
 * object's eState (shop placement, move, or normal use), parent it to _mainPanel, give its
 * UIAnchor this object's Camera, and pass the object to the panel's own component.
 * ObjectButtonAnimation(true) then runs on the new panel. Breed and Evolution update a building
 * first, rebuild its panel, then save player data outside the tutorial. Portal and guild taps open
 * the arena or guild page only when player-level checks pass.
 */
using System.Collections;
using UnityEngine;

public partial class MainGUI : MonoBehaviour {

	/// <summary>
	/// Opens the shop prefab for one egg: eggId and showDetail are passed straight to ShopGUI.Init,
	/// along with this object's root GameObject.
	/// </summary>
	IEnumerator MakeShopPageEggDetail( int eggId, bool showDetail ) {
		// Returns before doing anything if the map objects have not finished loading, so no shop
		// can open over a half-built map.
		if( StageDirectorWithServer.makeMapObjectLoadEnd == false ) yield break;
		// Waits for the main page to be fully disabled before the shop is created, so the two
		// pages are never set up at the same time.
		yield return StartCoroutine( MainPageDisabled() );
		// The prefab is instantiated without a parent, so the local transform values set next are
		// also its world values.
		GameObject	go	= Instantiate( Resources.Load( "Prefab/Shop/Shop" ) ) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		// Init runs after the transform reset, so the shop starts from a zeroed position, identity
		// rotation and unit scale whatever the prefab held.
		go.GetComponent<ShopGUI>().Init( eggId, transform.root.gameObject, showDetail );
	}




	/// <summary>
	/// Gives other classes access to the static _mainGUI instance; by C# rules it is null until
	/// something assigns that field.
	/// </summary>
	public static MainGUI	GetMainGUI() {
		return _mainGUI;
	}


	/// <summary>
	/// Picks a placement name from DebugPlayMode: the dev name in debug mode, otherwise the
	/// production name. It then yields one frame.
	/// </summary>
	public IEnumerator	TapjoyPlacement() {
		
		string placement = string.Empty;
		
		if( DebugPlayMode.IsDebugMode() == true ){
			placement = "Simlaunch_dev";
		}
		else{
			placement = "Simlaunch_pro";
		}
		
		// The single yield makes this a valid coroutine; it finishes on the next frame.
		yield return null;
	}


	/// <summary>
	/// Replaces the current panel with the empty "selectNon" panel, used when nothing is selected.
	/// </summary>
	public	IEnumerator	NonSelectObject(){
		// Resets the dialog counter before the panel swap so every deselection starts from a fresh
		// count.
		Dialog.dialogCountReset();
		// Only this coroutine guards the out-animation; when no panel exists yet, the old-panel
		// step is skipped and only the new one animates in. Unity's object test is also false for
		// a destroyed panel.
		if( _nowChoice ){
			yield return StartCoroutine( ObjectButtonAnimation( false ) );
		}
		// _nowChoice is overwritten here without being destroyed in this code, so whatever
		// ObjectButtonAnimation(false) does to the old panel is all that happens to it.
		_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectNon" ) ) as GameObject;
		_nowChoice.transform.parent			= _mainPanel.transform;
		// Every panel in this file is spawned at local x = 1000 under _mainPanel, and
		// ObjectButtonAnimation(true) runs after it is set up.
		_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
		_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
		_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
		
		// The anchor must use this object's Camera, or it would lay the panel out against a
		// different camera than the main page.
		_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
		// Only this path enables UIAnchor explicitly; the other Select coroutines leave its
		// enabled state as the prefab has it.
		_nowChoice.GetComponent<UIAnchor>().enabled	= true;
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}


	/// <summary>
	/// Chooses the habitat panel by state. With STATE_SHOP the shop placement panel gets the
	/// GameObject; with STATE_MOVE the move panel gets the GameObject plus BuildType.HABITAT; in
	/// any other state HabitatSelection receives the Habitat component itself.
	/// </summary>
	public	IEnumerator	SelectHabitatObject( Habitat selection ){
		// Unlike NonSelectObject, the out-animation runs even if no panel exists yet, so
		// ObjectButtonAnimation(false) must cope with an empty _nowChoice.
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			// ShopSelection only needs the GameObject, so one shop panel serves every building
			// type in this file.
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			// MoveSelection is shared by all building kinds; the BuildType argument is the only
			// thing that tells it which kind it is moving.
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.HABITAT );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectHabitat" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			// Only the normal-state panel receives the typed Habitat, so habitat-specific data is
			// read only when the object is neither being placed nor moved.
			_nowChoice.GetComponent<HabitatSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Same three-way choice as the habitat case, but for a CoinPot: move mode passes
	/// BuildType.COINPOT, and the normal panel is CoinPotSelection.
	/// </summary>
	public	IEnumerator	SelectCoinPotObject( CoinPot selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			// A wrong BuildType here would make the move panel treat the coin pot as another kind
			// of building.
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.COINPOT );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectCoinPot" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<CoinPotSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Three-way choice for a JewelMine, with BuildType.JEWEL_MINE in move mode and
	/// JewelMineSelection otherwise.
	/// </summary>
	public	IEnumerator	SelectJewelMineObject( JewelMine selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.JEWEL_MINE );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectJewelMine" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<JewelMineSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Three-way choice for a Storage, with BuildType.STORAGE in move mode and StorageSelection
	/// otherwise.
	/// </summary>
	public	IEnumerator	SelectStorageObject( Storage selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.STORAGE );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectStorage" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<StorageSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Three-way choice for a CDecoration, with BuildType.DECORATION in move mode and
	/// DecorationSelection otherwise.
	/// </summary>
	public	IEnumerator	SelectDecorationObject( CDecoration selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.DECORATION );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectDecoration" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<DecorationSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Nest has only two branches: there is no STATE_SHOP test, so a nest in STATE_SHOP, or any
	/// state but STATE_MOVE, gets the normal selectNest panel.
	/// </summary>
	public	IEnumerator	SelectNestObject( Nest selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		// STATE_MOVE gives the shared move panel with BuildType.NEST; every other state falls to
		// NestSelection below.
		if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.NEST );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectNest" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<NestSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Three-way choice for a FoodHouse, with BuildType.FOODHOUSE in move mode and
	/// FoodHouseSelection otherwise.
	/// </summary>
	public	IEnumerator	SelectFoodHouseObject( FoodHouse selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.FOODHOUSE );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectFoodHouse" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<FoodHouseSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Stores the two parent dragon values on the lab, then rebuilds the lab panel so it is created
	/// from the updated lab.
	/// </summary>
	public	IEnumerator	Breed( Lab selection , System.DateTime dino1 , System.DateTime dino2 ){
		// This must come before SelectLabObject; reversed, LabSelection.Initalize would read the
		// lab before the dragons are set.
		selection.MSetDragon( dino1 , dino2 );
		yield return StartCoroutine( SelectLabObject( selection ) );

		// tutorial
		if( false == TutorialController.InTutorialNow() ){
			AccountManager.SendPlayerData( null , AccountManager.PlayerDataSaveMode.Normal );
		}
	}

	/// <summary>
	/// Three-way choice for a Lab, with BuildType.LAB in move mode and LabSelection otherwise;
	/// Breed also uses it to refresh the panel.
	/// </summary>
	public	IEnumerator	SelectLabObject( Lab selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.LAB );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectLab" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<LabSelection>().Initalize( selection );
		}
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}
	
	/// <summary>
	/// Obstacles ignore eState: whatever their state, they always get the selectObstacle panel with
	/// the Obstacle passed in.
	/// </summary>
	public	IEnumerator	SelectObstacleObject( Obstacle	selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectObstacle" ) ) as GameObject;
		_nowChoice.transform.parent			= _mainPanel.transform;
		_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
		_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
		_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
		
		_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
		_nowChoice.GetComponent<ObstacleSelection>().Initalize( selection );
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Waits one frame, then opens a league arena battle only when four checks all pass: a current
	/// player, a leader dragon, an arena season and player level 8 or more. At level 7, for
	/// example, nothing opens.
	/// </summary>
	public	IEnumerator	SelectMapPortal( MapPortal selection ){
		yield return null;
		if( CurrentPlayer.IsPlayer() && null != Dinosaur.GetLeaderDragon() && ArenaBattle.ArenaManager.IsArenaSeason() ){
			if( 8 <= CalcPlayerLv.CalcLv() ){
				// SetArenaBattle is started, not yielded, so this coroutine ends without waiting
				// for the arena page to load.
				StartCoroutine( SetArenaBattle( ArenaBattle.ArenaManager.Arena_Battle_Kind.League, 0 ) );
			}
		}
	}
	/// <summary>
	/// After one frame, opens the guild page only for a current player whose level is at least the
	/// master minimum guild level. With a minimum of 10 and level 9, nothing happens.
	/// </summary>
	public	IEnumerator	SelectMapGuild( MapGuild selection ){
		yield return null;
		if( CurrentPlayer.IsPlayer() && DinosaurLib.DApiReceiverData.masterGuildMinLv <= CalcPlayerLv.CalcLv() ){
			// Like the portal case, the guild page coroutine is started without waiting, and the
			// current button panel is left as it is.
			StartCoroutine( SetGuildPage() );
		}
	}

	/// <summary>
	/// Shows the path panel from a decoration master entry instead of a placed object; master and
	/// mode are passed through to PathSelection.Initalize unchanged.
	/// </summary>
	public	IEnumerator	SelectPathObject( DinosaurLib.MasterDecoration master , bool mode ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectPath" ) ) as GameObject;
		_nowChoice.transform.parent			= _mainPanel.transform;
		_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
		_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
		_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
		
		_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
		_nowChoice.GetComponent<PathSelection>().Initalize( master , mode );
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

	/// <summary>
	/// Like Breed, but the temple also stores the resulting dragon id with the two source dragon
	/// values before its panel is rebuilt.
	/// </summary>
	public IEnumerator	Evolution( EvolutionTemple selection , System.DateTime dino1 , System.DateTime dino2 , int resultDragonId ){
		// The temple state must be set before SelectEvolutionTempleObject, so that
		// EvolutionTempleSelection is initialised from the new values.
		selection.MSetDragon( dino1 , dino2 , resultDragonId );
		yield return StartCoroutine( SelectEvolutionTempleObject( selection ) );

		// tutorial
		if( false == TutorialController.InTutorialNow() ){
			AccountManager.SendPlayerData( null , AccountManager.PlayerDataSaveMode.Normal );
		}
	}

	/// <summary>
	/// Three-way choice for an EvolutionTemple, with BuildType.EVOLUTION_TEMPLE in move mode and
	/// EvolutionTempleSelection otherwise.
	/// </summary>
	public IEnumerator	SelectEvolutionTempleObject( EvolutionTemple selection ){
		yield return StartCoroutine( ObjectButtonAnimation( false ) );
		if( selection.eState	== ObjectCollider.State.STATE_SHOP ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectShop" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<ShopSelection>().Initalize( selection.gameObject );
		}
		else if( selection.eState	== ObjectCollider.State.STATE_MOVE ){
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectMove" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<MoveSelection>().Initalize( selection.gameObject , MoveSelection.BuildType.EVOLUTION_TEMPLE );
		}
		else{
			_nowChoice	= Instantiate( Resources.Load( "Prefab/MainPage/Button/selectEvolutionTemple" ) ) as GameObject;
			_nowChoice.transform.parent			= _mainPanel.transform;
			_nowChoice.transform.localPosition	= new Vector3( 1000, 0, 0 );
			_nowChoice.transform.localScale		= new Vector3( 1, 1, 1 );
			_nowChoice.transform.localRotation	= new Quaternion( 0, 0, 0, 0 );
			
			_nowChoice.GetComponent<UIAnchor>().uiCamera	= GetComponent<Camera>();
			_nowChoice.GetComponent<EvolutionTempleSelection>().Initalize( selection );
		}
		// The in-animation runs after the component is initialised, so the panel animates in
		// already filled from the temple.
		yield return StartCoroutine( ObjectButtonAnimation( true ) );
	}

}
