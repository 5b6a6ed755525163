using System;
using UnityEngine;
using DinosaurLib;
using ArenaBattle;
/// <summary>
/// リーグの攻撃ログが入っているカードの処理
/// </summary>
public class LeagueAttackLogCard : MonoBehaviour 
{
	/// <summary>
	/// ログカードパス
	/// </summary>
	public const string PB_ATTACK_PATH = "Prefab/Dialog/LeagueAttackLogCard";
	/// <summary>
	/// 親オブジェクト
	/// </summary>
	private GameObject _root;
	/// <summary>
	/// バトルデータ
	/// </summary>
	private DinoArenaBattleLeagueLogBase _battleData;
	/// <summary>
	/// 番号
	/// </summary>
	private int _index;
	/// <summary>
	/// バナー
	/// </summary>
	[SerializeField]
	private UISprite	_cardBg;
	/// <summary>
	/// キャラ枠画像
	/// </summary>
	[SerializeField]
	private UISprite 	_charaFrame;
	/// <summary>
	/// キャラ画像
	/// </summary>
	[SerializeField]
	private UISprite	_charaIcon;
	/// <summary>
	/// 階級
	/// </summary>
	[SerializeField]
	private UILabel		_level;
	/// <summary>
	/// 名前
	/// </summary>
	[SerializeField]
	private UILabel		_nickName;
	/// <summary>
	/// ポイント
	/// </summary>
	[SerializeField]
	private UILabel		_point;
	/// <summary>
	/// 時間
	/// </summary>
	[SerializeField]
	private UILabel		_time;
	/// <summary>
	/// 敗北フレーム
	/// </summary>
	[SerializeField]
	private GameObject	loseFrame;
	/// <summary>
	/// 勝利フレーム
	/// </summary>
	[SerializeField]
	private GameObject	winFrame;
	/// <summary>
	/// 復讐ボタン
	/// </summary>
	[SerializeField]
	private GameObject	revengeButton;
	
	/// <summary>
	/// ログ表示準備
	/// </summary>
	/// <param name="battleData">バトルデータ</param>
	/// <param name="index">カードナンバー</param>
	/// <param name="root">親オブジェクト</param>
	public void Initalize( DinoArenaBattleLeagueLogBase battleData, int index, GameObject root )
	{
		_root = root;
		_battleData = battleData;
		_index = index;
		
		SetData();
	}
	/// <summary>
	/// ログ表示
	/// </summary>
	private void SetData()
	{
		// A log with no valid dragonId keeps the prefab's contents, and the revenge button is left
		// as it is.
		if (_battleData.dragonId <= 0)
		{
			return;
		}
		if( revengeButton )
		{
			revengeButton.SetActive( false );
		}
		
		_cardBg.spriteName		= "Bg_Battle_Mlt_RankinglistBase";
		_charaFrame.spriteName	= Dinosaur.AttributeIconName( Dinosaur.GetAttributeId(_battleData.dragonId), Dinosaur.AttributeIconStatus.Thumbnail);
		_charaIcon.spriteName	= Dinosaur.DinosaurIconName( _battleData.dragonId, Dinosaur.DinoStatus.Battle1St);
		_level.text				= CalcPlayerLv.CalcLv( _battleData.exp ).ToString();
		_nickName.text			= _battleData.name;
		_time.text				= CalcTime(_battleData.actionDatetime);
		_point.text				= _battleData.fluctuationPoint.ToString();
		
		// Only a positive point change counts as a win; zero is drawn as a loss, with the grey
		// banner.
		if( 0 < _battleData.fluctuationPoint )
		{
			_cardBg.color			= new Color32(255,255,255,255);
			loseFrame.SetActive(false);
			winFrame.SetActive(true);
		}else{
			_cardBg.color			= new Color32(228,228,228,255);
			loseFrame.SetActive(true);
			winFrame.SetActive(false);
		}
	}
	
	/// <summary>
	/// 対戦から経過時間の計算
	/// </summary>
	/// <param name="actionTime">バトルの時間</param>
	/// <returns>現在時間 - バトル時間</returns>
	private string CalcTime( DateTime actionTime )
	{
		string result = string.Empty;
		// Truncated to whole seconds; an actionTime in the future makes the difference negative.
		int diffSec = (int)(DinoDateTime.GetDinosaurPstTime(false) - actionTime).TotalSeconds;

		// From one day on: days plus whole hours, with hours left out when zero. E.g. 2 *
		// OneDaySec + 7200 seconds gives 2 days and 2 hours.
		int diffDay = diffSec / DinoDateTime.OneDaySec;
		if( 0 < diffDay )
		{
			result = string.Format(Localization.Get( "BreedBoostDay"), diffDay);
			int diffHour = ( diffSec - ( diffDay * DinoDateTime.OneDaySec ) ) / 3600;
			if( 0 < diffHour )
			{
				result += " "+string.Format(Localization.Get( "BreedBoostHour"), diffHour);
			}
		}else{
			// Under a day only whole hours are shown: 5400 s gives 1 hour, and anything under an
			// hour gives 0 hours.
			int diffHour = diffSec / 3600;
			result = string.Format(Localization.Get( "BreedBoostHour"), diffHour);
		}

		return result;
	}
    /// <summary>
    /// 復讐ボタンメッセージ
    /// </summary>
    /// <param name="val">名前</param>
    private void ButtonMessageReceiver(string val)
    {
		switch (val)
		{
		case "RevengeButton":
			
			break;
		}
    }
}
