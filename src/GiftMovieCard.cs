/*
 * Displays one received gift: its reward, the sender's name and a countdown to its receive limit.
 * Update refreshes the countdown every frame. It also checks the limit through GiftManager from
 * time to time; once the gift has expired, it destroys the card and asks _root to reset its
 * scroll. The receive button passes this card to the callback once, and ResetIsReceiveButton
 * rearms it.
 */
using UnityEngine;
using DinosaurLib;

public class GiftMovieCard : MonoBehaviour {

	public const	string			PB_PATH = "Prefab/Dialog/" + "GiftMovieCard";

	private const	string			SPRITE_NAME_STONE_ICON	 = "Icon_Sim_Gft_RewardStone{0}";

	[SerializeField]
	private UILabel					_rewardValue;		//reward value

	[SerializeField]
	private UILabel					_friendName;		//friend name

	[SerializeField]
	private UILabel					_leftTime;			//left time

	[SerializeField]
	private UISprite				_rewardIcon;		//reward icon

	private DinosaurLib.GiftReceiveData			_giftReceiveData;			//gift receive data
	private System.Action<GiftMovieCard>		_callBack;					//CallBack	
	private GameObject				_root;										//gamebject of created this object
	private bool					isReceiveButton = false;					//is receive button 
	private const int 				UpdateTiming	= 3;								//UpdateTiming
	private int						updateCounter	= 0;								//updateCounter

	public DinosaurLib.GiftReceiveData GetGiftReceiveData()
	{
		return _giftReceiveData;
	}

	/// <summary>
	/// Initalize.
	/// </summary>
	public void Initalize( GameObject root, DinosaurLib.GiftReceiveData giftReceiveData, System.Action<GiftMovieCard> callBack )
	{
		_giftReceiveData = giftReceiveData;
		_callBack = callBack;
		_root = root;

		// Jewels take precedence. Otherwise only the first stone's count and icon are shown; with
		// neither, the prefab's label and icon stay as they are.
		if( 0 < giftReceiveData.acqJewel )
		{
			_rewardValue.text = string.Format("x{0}",giftReceiveData.acqJewel);
		}
		else if( ( giftReceiveData.acqStones != null ) && ( 0 < giftReceiveData.acqStones.Length ) )
		{
			_rewardValue.text = string.Format("x{0}",giftReceiveData.acqStones[0].count);
			_rewardIcon.spriteName = string.Format( SPRITE_NAME_STONE_ICON, giftReceiveData.acqStones[0].stoneId );
		}
		else
		{
			//表示するデータが何もない
		}

		_friendName.text = giftReceiveData.friendName; 

		SetLeftTime();

		return;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () 
	{
		// The counter starts at 0, so the first check runs on the fourth frame and later checks
		// every third frame.
		if( updateCounter >= UpdateTiming ) 					//under 3 times release
		{
			if( GiftManager.CheckGiftReceiveLimitDays( _giftReceiveData.giftSendTime ) == false  )
			{
				Destroy( this.gameObject );
				_root.SendMessage( "CallScrollReset" );
			}
			updateCounter = 0;
		}
		SetLeftTime();
		updateCounter ++ ;

		return;
		
	}

	///<summary>
	///SetLeftTime.
	///</summary>
	private void SetLeftTime()
	{
		string		timeText = string.Empty;
		// The deadline is the send time plus giftReceiveLimitTime seconds, measured against
		// DinoDateTime's PST clock.
		System.DateTime	updateLimitTime	= _giftReceiveData.giftSendTime.AddSeconds( DApiReceiverData.giftReceiveLimitTime );
		int			leftSec			= (int)( updateLimitTime - DinoDateTime.GetDinosaurPstTime() ).TotalSeconds; 
		if( 0 < leftSec )
		{
			// With whole days left, shows days and the remaining whole hours. Otherwise it shows
			// hours, minutes and seconds, e.g. 3725 s gives 01, 02, 05.
			int wkDays				= leftSec / DinoDateTime.OneDaySec;
			if( 0 < wkDays )
			{
				int wkHour = ( leftSec - ( wkDays * DinoDateTime.OneDaySec ) ) / 3600;
				if( wkHour < 0 ) wkHour = 0;
				timeText = string.Format( Localization.Get( "ArenaBattleSeasonInfoDay" ), wkDays, wkHour );
			}
			else
			{
				int wkHour = leftSec / 3600;
				int	wkMinutes	= ( leftSec - ( 3600 * wkHour ) ) / 60;
				int wkSecond	= leftSec - ( 3600 * wkHour ) - ( wkMinutes * 60 );
				timeText = string.Format( Localization.Get( "ArenaBattleSeasonInfoHour" ), wkHour.ToString( "D2" ), wkMinutes.ToString( "D2" ), wkSecond.ToString( "D2" ) );
			}

		}
		else
		{
			// An expired gift shows all zeros.
			timeText = string.Format( Localization.Get( "ArenaBattleSeasonInfoHour" ), "00", "00", "00" );
		}

		// Assigns only when the text has changed, so the widget isn't relabeled every frame.
		if( _leftTime.text != timeText ) _leftTime.text = timeText;

		return;
	}


	/// <summary>
	/// Buttons messages.
	/// </summary>
	private void ButtonMessageReceiver( string val )
	{
		if( Dialog.BusyDialog() ) return;

		switch( val )
		{
		case "ReceiveButton":
			// Blocks repeated presses until ResetIsReceiveButton is called.
			if( isReceiveButton )	return;
			isReceiveButton = true;
			if( _callBack != null ) _callBack( this );
			break;
		}
	}

	///<summary>
	///ResetIsReceiveButton.
	///<summary>
	public void ResetIsReceiveButton()
	{
		isReceiveButton = false;
	}
}
