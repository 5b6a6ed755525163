/*
 * Wraps the Tapjoy SDK as a scene singleton that the rest of the game drives through static
 * methods. Awake claims the static instance and sizes the per-tag arrays from PlacementTag; Start
 * subscribes the handlers to SDK events, and OnDisable removes them. RequestContent builds a fresh
 * placement for a tag, picking the dev or pro name by debug mode, and starts a request.
 * HandlePlacementRequestSuccess then finds the tag again by searching the placement array, shows
 * the content if asked and invokes the stored callback. Video, dismiss and currency results are
 * forwarded to static events, and failed currency calls report ErrorBalance.
 */
using UnityEngine;
using TapjoyUnity;
using System;

public class TapjoyPlacementManager : MonoBehaviour
{
	/// <summary>
	/// The single live manager; every static method dereferences it, so one must have run Awake
	/// before any of them is called.
	/// </summary>
	static TapjoyPlacementManager _placementManager;
	/// <summary>
	/// Both arrays are indexed by the PlacementTag value: they hold the placement last created for
	/// a tag and whether a successful request should show it at once.
	/// </summary>
	TJPlacement[]	tJPlacements;
	bool[]			shows;
	bool _connected;
	public static event Action<bool> _movieEndEvent;
	public static event Action _contentDismissEvent;
	public static event Action<string,int> _callbackCurrencyBalance;
	public static event Action<string,int> _callbackSpendCurrency;
	
	/// <summary>
	/// Only one callback is kept: each RequestContent call replaces it, whatever the tag, and it
	/// fires for whichever request next succeeds with content.
	/// </summary>
	Action<PlacementTag> _callbackRequestContent;
		
	/// <summary>
	/// Entry n must name the placement for PlacementTag value n, so both name arrays and the enum
	/// must keep the same order and length.
	/// </summary>
	static readonly string[] PlacementTagNameDev =
	{
		"Tips_dev",
		"Simlaunch_dev",
		"Lvup_dev",
		"EvolutionTemple_dev",
		"DragonHatchRare2_dev",
		"DragonHatchRare3_dev",
		"DragonHatchRare4_dev",
		"DragonHatchRare5_dev",
		"DragonHatchRare6_dev",
		"LoginGameStart_dev",
		"Movie_dev",
		"BattleWin_dev",
		"BattleLose_dev",
		"ArenaBattleWin_dev",
		"ArenaBattleLose_dev",
		"BreedingCave_dev",
		"Arena_dev",
		"ArenaBattlePrize_dev",
		"MapPortalSeasonOFF_dev",
		"MyLeagueButtonPush_dev",
		"ArenaLeagueClass1_dev",
		"ArenaLeagueClass2_dev",
		"ArenaLeagueClass3_dev",
		"ArenaLeagueClass4_dev",
		"ArenaLeagueClass5_dev",
		"ArenaLeagueClass6_dev",
		"GiftMovie_dev",
		"BreedingCaveInit_dev",
		"OfferWall_dev",
		"ArenaLeagueBonusList_dev",
		"MelranorStoneChangeInfo_dev",
		"MelranorStoneCraftInfo_dev",
		"MelranorStoneChangeInfoButton_dev",
		"MelranorStoneCraftInfoButton_dev",
		"SocialFriendNothing_dev",
		"ClanRankingPrize_dev",
		"ClanRankingInfo_dev",
		"ClanOpenInfo_dev",
		"ClanEventInfo_dev",
		"ClanTreasureChestEventInfo_dev",
		"ClanTreasureChestEventInfo2_dev",
		"TopPlayerRankingPrize_dev",
		"JewelPackPromotion_dev",
		"ShopAngryPromotion_dev",
		"ShopJewelPackPromotion_dev",
		"SeineGeneratingGuiInfo_dev",
		"SeedChangeDialogInfo_dev",
		"AttributeFoodAgingDialogInfo_dev",
		"SeineGeneratingInto_dev",
		"MagicTempleUpgrade1_dev",
		"AdventureMapStartup_dev"
	};
	static readonly string[] PlacementTagNamePro =
	{
		"Tips_pro",
		"Simlaunch_pro",
		"Lvup_pro",
		"EvolutionTemple_pro",
		"DragonHatchRare2_pro",
		"DragonHatchRare3_pro",
		"DragonHatchRare4_pro",
		"DragonHatchRare5_pro",
		"DragonHatchRare6_pro",
		"LoginGameStart_pro",
		"Movie_pro",
		"BattleWin_pro",
		"BattleLose_pro",
		"ArenaBattleWin_pro",
		"ArenaBattleLose_pro",
		"BreedingCave_pro",
		"Arena_pro",
		"ArenaBattlePrize_pro",
		"MapPortalSeasonOFF_pro",
		"MyLeagueButtonPush_pro",
		"ArenaLeagueClass1_pro",
		"ArenaLeagueClass2_pro",
		"ArenaLeagueClass3_pro",
		"ArenaLeagueClass4_pro",
		"ArenaLeagueClass5_pro",
		"ArenaLeagueClass6_pro",
		"GiftMovie_pro",
		"BreedingCaveInit_pro",
		"OfferWall_pro",
		"ArenaLeagueBonusList_pro",
		"MelranorStoneChangeInfo_pro",
		"MelranorStoneCraftInfo_pro",
		"MelranorStoneChangeInfoButton_pro",
		"MelranorStoneCraftInfoButton_pro",
		"SocialFriendNothing_pro",
		"ClanRankingPrize_pro",
		"ClanRankingInfo_pro",
		"ClanOpenInfo_pro",
		"ClanEventInfo_pro",
		"ClanTreasureChestEventInfo_pro",
		"ClanTreasureChestEventInfo2_pro",
		"TopPlayerRankingPrize_pro",
		"JewelPackPromotion_pro",
		"ShopAngryPromotion_pro",
		"ShopJewelPackPromotion_pro",
		"SeineGeneratingGuiInfo_pro",
		"SeedChangeDialogInfo_pro",
		"AttributeFoodAgingDialogInfo_pro",
		"SeineGeneratingInto_pro",
		"MagicTempleUpgrade1_pro",
		"AdventureMapStartup_pro"
	};

	/// <summary>
	/// Each value's ordinal is the index into the name arrays, tJPlacements and shows; inserting a
	/// value shifts all later ones.
	/// </summary>
	public enum PlacementTag
	{
		Tips,
		Simlaunch,
		Lvup,
		EvolutionTemple,
		DragonHatchRare2,
		DragonHatchRare3,
		DragonHatchRare4,
		DragonHatchRare5,
		DragonHatchRare6,
		LoginGameStart,
		Movie,
		BattleWin,
		BattleLose,
		ArenaBattleWin,
		ArenaBattleLose,
		BreedingCave,
		Arena,
		ArenaBattlePrize,
		MapPortalSeasonOFF,
		MyLeagueButtonPush,
		ArenaLeagueClass1,
		ArenaLeagueClass2,
		ArenaLeagueClass3,
		ArenaLeagueClass4,
		ArenaLeagueClass5,
		ArenaLeagueClass6,
		GiftMovie,
		BreedingCaveInit,
		OfferWall,
		ArenaLeagueBonusList,
		MelranorStoneChangeInfo,
		MelranorStoneCraftInfo,
		MelranorStoneChangeInfoButton,
		MelranorStoneCraftInfoButton,
		SocialFriendNothing,
		ClanRankingPrize,
		ClanRankingInfo,
		ClanOpenInfo,
		ClanEventInfo,
		ClanTreasureChestEventInfo,
		ClanTreasureChestEventInfo2,
		TopPlayerRankingPrize,
		JewelPackPromotion,
		ShopAngryPromotion,
		ShopJewelPackPromotion,
		SeineGeneratingGuiInfo,
		SeedChangeDialogInfo,
		AttributeFoodAgingDialogInfo,
		SeineGeneratingInto,
		MagicTempleUpgrade1,
		AdventureMapStartup
	};

	// エラー。
	public const int ErrorBalance = -1;

	void Awake()
	{
		// A second manager removes only this component, which leaves the first as the static
		// instance.
		if ( _placementManager ) {
			Destroy( this );
		}
		else {
			_placementManager = gameObject.GetComponent<TapjoyPlacementManager>();
		}
		_connected = false;
		
		// Array lengths come from the enum, so a new tag needs no size change here, only matching
		// name entries.
		int length = Enum.GetValues(typeof(PlacementTag)).Length;
		tJPlacements = new TJPlacement[length];
		shows        = new bool[length];
	}
	
	// Use this for initialization
	void Start()
	{
		// Add listeners for TJConnect events. The names of the methods should be self explanatory.
		Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
		Tapjoy.OnConnectFailure += HandleOnConnectFailure;

		// Add listeners for TJPlacement events.
		TJPlacement.OnRequestSuccess  += HandlePlacementRequestSuccess;
		// These events are static on TJPlacement, so one handler serves all placements and
		// identifies the source by its placement argument.
		TJPlacement.OnRequestFailure  += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady    += HandlePlacementContentReady;
		TJPlacement.OnContentShow     += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss  += HandlePlacementContentDismiss;
		
		// Add listeners for view events.
		Tapjoy.OnGetCurrencyBalanceResponse        += HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnSpendCurrencyResponse             += HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure      += HandleSpendCurrencyResponseFailure;
		
		Tapjoy.OnVideoStart    += HandleVideoStart;
		Tapjoy.OnVideoError    += HandleVideoError;
		Tapjoy.OnVideoComplete += HandleVideoComplete;
	}

	void OnDisable()
	{
		// // Remove all event listeners. This is important to do if you have set callbacks which are contained in
		// // a object which may be destroyed when the listener is called.
		Tapjoy.OnConnectSuccess -= HandleOnConnectSuccess;
		Tapjoy.OnConnectFailure -= HandleOnConnectFailure;
		
		// Remove listeners for TJPlacement events.
		TJPlacement.OnRequestSuccess  -= HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure  -= HandlePlacementRequestFailure;
		TJPlacement.OnContentReady    -= HandlePlacementContentReady;
		TJPlacement.OnContentShow     -= HandlePlacementContentShow;
		TJPlacement.OnContentDismiss  -= HandlePlacementContentDismiss;
	
		Tapjoy.OnGetCurrencyBalanceResponse        -= HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnSpendCurrencyResponse             -= HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure      -= HandleSpendCurrencyResponseFailure;
		
		Tapjoy.OnVideoStart    -= HandleVideoStart;
		Tapjoy.OnVideoError    -= HandleVideoError;
		Tapjoy.OnVideoComplete -= HandleVideoComplete;
	}

	void OnDestroy()
	{
		// Clears the static only when this instance owns it, so destroying a rejected duplicate
		// does not unset the live manager.
		if ( _placementManager == this ) {
			_placementManager = null;
		}
	}

	public static bool IsConnected()
	{
		// Becomes true only in HandleOnConnectSuccess; no shown code sets it back to false, and a
		// connect failure only logs.
		return _placementManager._connected;
	}

	public static TJPlacement CreatePlacement( PlacementTag tag )
	{
		// Drops any earlier placement for the tag; the new object replaces it in the array and is
		// also returned.
		_placementManager.tJPlacements[(int)tag] = null;

		// The dev or pro name list is chosen on each call by DebugPlayMode.IsDebugMode() and
		// indexed by the tag's ordinal.
		if ( DebugPlayMode.IsDebugMode() == true ) {
			_placementManager.tJPlacements[(int)tag] = TJPlacement.CreatePlacement( PlacementTagNameDev[(int)tag] );
		}
		else {
			_placementManager.tJPlacements[(int)tag] = TJPlacement.CreatePlacement( PlacementTagNamePro[(int)tag] );
		}

		return _placementManager.tJPlacements[(int)tag];
	}
	
	public static void RequestContent(
			PlacementTag tag,
			bool show = true,
			Action<PlacementTag> callbackRequestContent = null )
	{
		TJPlacement tJPlacement = _placementManager.tJPlacements[(int)tag];
		DebugPlayMode.Log("TapjoyPlacementManager RequestContent tag:" + tag.ToString() );
		// Every request builds a new placement, so a previously loaded one for this tag can no
		// longer be reached through the array.
		tJPlacement = CreatePlacement( tag );

		_placementManager._callbackRequestContent = callbackRequestContent;
		// HandlePlacementRequestSuccess reads this flag; pass false to load the content now and
		// call ShowContent later.
		_placementManager.shows[(int)tag] = show;
		// The result arrives asynchronously through the TJPlacement events subscribed in Start.
		_placementManager.tJPlacements[(int)tag].RequestContent();
	}
	
	public static bool ShowContent( PlacementTag tag )
	{
		bool result = false;
		// Returns true only when a placement exists for the tag and reports content available; a
		// missing placement logs and returns false.
		TJPlacement tJPlacement = _placementManager.tJPlacements[(int)tag];
		if ( tJPlacement != null ) {
			if ( tJPlacement.IsContentAvailable() ) {
				Debug.Log("TapjoyPlacementManager:ShowContent  Content available for " + tJPlacement.GetName() );
				tJPlacement.ShowContent();
				result = true;
			}
			else {
				Debug.Log("TapjoyPlacementManager:ShowContent  No content available for " + tJPlacement.GetName() );
			}
		}
		else {
			Debug.Log("TapjoyPlacementManager:ShowContent  placement null" );
		}
		return result;
	}
	
	public static bool IsContentAvailable( PlacementTag tag )
	{
		bool result = false;
		// Makes the same checks as ShowContent without showing anything, so callers can test
		// first.
		TJPlacement tJPlacement = _placementManager.tJPlacements[(int)tag];
		if ( tJPlacement != null ) {
			if ( tJPlacement.IsContentAvailable() )
			{
				Debug.Log("TapjoyPlacementManager:IsContentAvailable  Content available for " + tJPlacement.GetName() );
				result = true;
			}
			else
			{
				Debug.Log("TapjoyPlacementManager:IsContentAvailable  No content available for " + tJPlacement.GetName() );
			}
		}
		else {
			Debug.Log("TapjoyPlacementManager:IsContentAvailable  placement null" );
		}
		return result;
	}
	
	// Connect eevnt listeners
	public void HandleOnConnectSuccess()
	{
		Debug.Log("TapjoyPlacementManager: Handle Connect Success");
		_connected = true;
	}
	
	public void HandleOnConnectFailure()
	{
		Debug.Log("TapjoyPlacementManager:  Handle Connect Failure");
	}
	
	/// <summary>
	/// TJPlacement event handlers
	/// </summary>	
	public void HandlePlacementRequestSuccess( TJPlacement placement )
	{
		if ( placement.IsContentAvailable() )
		{
			Debug.Log("TapjoyPlacementManager:  Content available for " + placement.GetName() );

			//どのプレースメントかを探す
			int i = 0;
			foreach( TJPlacement tmpPlacement in _placementManager.tJPlacements ) {
				if ( placement == tmpPlacement ) {
					break;
				}
				i++;
			}
			if ( i >= _placementManager.shows.Length ) {
				return;
			}
			// Shows the content immediately only if the request that created this placement asked
			// for it.
			if ( _placementManager.shows[i] == true ) {
				placement.ShowContent();
			}
			if ( _placementManager._callbackRequestContent != null ) {
				// The callback is told which tag succeeded, because all tags share the stored
				// delegate.
				_placementManager._callbackRequestContent( (PlacementTag)i );
			}
		}
		else
		{
			Debug.Log("TapjoyPlacementManager:  No content available for " + placement.GetName() );
		}
	}	
	
	public void HandlePlacementRequestFailure( TJPlacement placement, string error )
	{
		Debug.Log("TapjoyPlacementManager:  HandlePlacementRequestFailure");
		Debug.Log("TapjoyPlacementManager:  Request for " + placement.GetName() + " has failed because: " + error);
	}	
	
	public void HandlePlacementContentReady( TJPlacement placement )
	{
		Debug.Log("TapjoyPlacementManager: HandlePlacementContentReady placement:" + placement.GetName() );

		// Content readiness is only logged here; showing is driven from the request-success
		// handler or from ShowContent.
		if ( placement.IsContentAvailable() ) {
			Debug.Log("TapjoyPlacementManager: yes HandlePlacementContentReady");
		}
		else {
			Debug.Log("TapjoyPlacementManager: no content");
		}
	}
	
	public void HandlePlacementContentShow( TJPlacement placement )
	{
		Debug.Log("TapjoyPlacementManager: HandlePlacementContentShow");
	}
	
	public void HandleVideoStart()
	{
		Debug.Log("TapjoyPlacementManager: HandleVideoStarted");
	}
	
	public void HandleVideoError( string status )
	{
		Debug.LogError( "TapjoyPlacementManager: HandleVideoError, status: " + status );

		if ( _movieEndEvent != null )
		{
			// Subscribers get false on a video error and true on completion.
			_movieEndEvent(false);
		}
	}

	public void HandleVideoComplete()
	{
		Debug.Log("TapjoyPlacementManager: HandleVideoComplete");
		
		if ( _movieEndEvent != null )
		{
			_movieEndEvent(true);
		}
	}		
	
	public void HandlePlacementContentDismiss( TJPlacement placement )
	{
		Debug.Log("TapjoyPlacementManager: HandlePlacementContentDismiss :" + placement.GetName());
		// Dismissal passes no placement to subscribers, so they cannot tell which tag was closed.
		if ( _contentDismissEvent != null )
		{
			_contentDismissEvent();
		}
	}
	
	// CurrencyBalance view event handlers
	public void HandleGetCurrencyBalanceResponse( string currencyName, int balance )
	{
		Debug.Log("TapjoyPlacementManager: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
		if ( _callbackCurrencyBalance != null ) {
			_callbackCurrencyBalance( currencyName, balance );
		}
	}
	
	public void HandleGetCurrencyBalanceResponseFailure( string error )
	{
		Debug.Log("TapjoyPlacementManager: HandleGetCurrencyBalanceResponseFailure: " + error);
		if ( _callbackCurrencyBalance != null ) {
			// On failure the error text takes the currency-name slot and the balance is
			// ErrorBalance, so listeners must check for -1 before treating the string as a name.
			_callbackCurrencyBalance( error, ErrorBalance );
		}
	}
	
	public void HandleSpendCurrencyResponse( string currencyName, int balance )
	{
		Debug.Log("TapjoyPlacementManager: HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
		if ( _callbackSpendCurrency != null ) {
			_callbackSpendCurrency( currencyName, balance );
		}
	}
	
	public void HandleSpendCurrencyResponseFailure( string error )
	{
		Debug.LogError("TapjoyPlacementManager: HandleSpendCurrencyResponseFailure: " + error);
		if ( _callbackSpendCurrency != null ) {
			// Follows the same failure convention as the balance query: error text with
			// ErrorBalance.
			_callbackSpendCurrency( error, ErrorBalance );
		}
	}
}
