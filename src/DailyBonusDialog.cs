/*
 * Shows the daily login bonus for the current season: time left, a countdown to the next daily
 * reset, today's reward, the next egg reward and a card for every bonus day, and lets the player
 * claim today's reward once. Awake hides the optional widgets and works out the next reset from
 * the master info's begin time of day. Initialize stores the close callback and runs
 * InitializeMain, which must call SetStatus first because every later choice reads the flags it
 * sets. FixedUpdate keeps both timers current. A claim adds the reward to the local player data,
 * asks MainGUI for a reward or egg dialog whose callback is CloseDialog, and raises the flags
 * passed to the close callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using DinosaurLib;
using Prime31;

public class DailyBonusDialog : Dialog {
	// prefabのパス
	public const string PB_PATH = "Prefab/Dialog/DailyBonusDialog";
	
	//ボーナスのグリッド
	[SerializeField] private UIGrid _bonusGrid;
	//開催期間表示
	[SerializeField] private UILabel _season;
	//次ボーナス案内
	[SerializeField] private UILabel _nextLabel;
	//ボーナスまでの時間表示
	[SerializeField] private UILabel _nextTime;
	//本日のボーナス案内
	[SerializeField] private UILabel _todayLabel;
	//本日のボーナスの値
	[SerializeField] private UILabel _todayBonusValue;
	//本日のボーナス卵の名前
	[SerializeField] private UILabel _todayBonusEggName;
	//ボタンのラベル
	[SerializeField] private UILabel _claimBtnLabel;
	//次ボーナス卵の説明
	[SerializeField] private UILabel _nextEggLabel;
	//次ボーナスが卵ではなかったとき
	[SerializeField] private UILabel _finishLabel;
	//全ボーナス到達時
	[SerializeField] private UILabel _allFinishLabel;
	//枠外下の案内
	[SerializeField] private UILabel _underInfo;
	//背景
	[SerializeField] private UISprite _bg;
	//メッセージ枠
	[SerializeField] private UISprite _messageFrame;
	//本日受け取れるアイコン
	[SerializeField] private UISprite _todayBonusIcon;
	//本日受け取れる卵アイコン
	[SerializeField] private UISprite _todayBonusEggIcon;
	//次の卵アイコン
	[SerializeField] private UISprite _nextEggIcon;
	//ボーナスを受け取るボタン
	[SerializeField] private GameObject _claimBtn;
	//本日受け取れる卵の背景
	[SerializeField] private UISprite todayRaritySprite;
	//次受け取れる卵の背景
	[SerializeField] private UISprite nextRaritySprite;

	// 卵の背景スプライト名のフォーマット
	private const string RaritySpriteStringFormat = "Icon_Sim_Dlg_NumberRarity{0}";

	// カードオブジェクト
	private UnityEngine.Object _cardObj;
	//次がボーナスの日のボーナス
	private DateTime _tommorowDateTime;
	//本日分ボーナス受取済か否か
	private bool _isTodayDone = false;
	//最終日か否か
	private bool _isLastDay = false;
	//すべてのボーナス受領済か否か（デバッグ用でサーバ設定を変更した際に用いる）
	private bool _isAllDone = false;
	//報酬受取済か否か（二重送信防止）
	private bool _isClaim = false;
	
	//背景のスプライト名
	private const string BG_SPRITE_NAME = 					"Bg_Sim_Dlg_DailyLogin1";
	//本日受け取れるボーナスのスプライト名
	private const string TODAY_BONUS_ICON_SPRITE_NAME = 	"Icon_Sim_Dyl_TodayBonusIcon{0}";
	//メッセージ枠の過程のスプライト名
	private const string MESSAGE_FRAME_PROGRESS_SPRITE_NAME = "Bg_Sim_Dlg_DailyLogin2";
	//メッセージ枠の完了のスプライト名
	private const string MESSAGE_FRAME_FINISH_SPRITE_NAME = "Bg_Sim_Dlg_DailyLogin3";
	
	//ダイアログの閉じるボタンを押した時の処理
	private Action<bool, bool> _callback;
	
	/// <summary>
	/// Set only by ClaimBonus and passed as the first argument of the close callback, so the caller
	/// can tell whether player data changed.
	/// </summary>
	private bool playerDataSendFlag = false;
	/// <summary>
	/// Set only when the claimed reward is an egg (attribute 4), and passed as the second argument
	/// of the close callback.
	/// </summary>
	private bool isEggBonus = false;
	
	private void Awake(){
		// Loaded once here, then instantiated once per bonus day in SetBonusCard.
		_cardObj = Resources.Load("Prefab/Dialog/DailyBonusCard");
		// Everything optional starts hidden; InitializeMain turns on only the widgets its branch
		// uses.
		_nextTime.gameObject.SetActive(false);
		_todayLabel.gameObject.SetActive(false);
		_todayBonusIcon.gameObject.SetActive(false);
		_todayBonusValue.gameObject.SetActive(false);
		_todayBonusEggIcon.gameObject.SetActive(false);
	    _todayBonusEggName.gameObject.SetActive(false);
	    _finishLabel.gameObject.SetActive(false);
	    _allFinishLabel.gameObject.SetActive(false);
		_nextEggLabel.gameObject.SetActive(false);
		_nextEggIcon.gameObject.SetActive(false);
		_claimBtn.SetActive(false);
		
		var info = DApiReceiverData.masterDailyBonusInfo;
		var toDaypst = DinoDateTime.GetDinosaurPstTime();
		_tommorowDateTime = toDaypst;
		// Times of day are compared as zero-padded "HHmmss" strings, so text order matches clock
		// order. With a begin time of 09:00:00, "143000" is at or past "090000" and the next reset
		// moves to tomorrow, while at "080000" it stays today.
		if(0 <= toDaypst.ToString("HHmmss").CompareTo(info.beginDatetime.ToString("HHmmss"))){
			_tommorowDateTime = _tommorowDateTime.AddDays(1);
		}
		// Keeps the chosen date but takes the hour, minute and second from beginDatetime; this
		// value is computed once, so GetBonusNextTime clamps at zero once it has passed.
		_tommorowDateTime = new DateTime(_tommorowDateTime.Year, _tommorowDateTime.Month, _tommorowDateTime.Day, info.beginDatetime.Hour, info.beginDatetime.Minute, info.beginDatetime.Second);
	}
	
	// Use this for initialization
	public void Initialize (Action<bool, bool> callback) {
		SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		_callback = callback;
		InitializeMain();
	}
	
	private void InitializeMain(){
		// Must come first: _isTodayDone, _isLastDay and _isAllDone drive every branch below.
		SetStatus();
		_bg.spriteName = Util.SetImageLanguage(BG_SPRITE_NAME);
		SetLeftTime();
		
		// On the last day or after every bonus, there is no next reset to count down, so _nextTime
		// stays hidden.
		if(_isLastDay || _isAllDone){
			//最後でログイン済みか全部完了
			if((_isLastDay && _isTodayDone) || (_isAllDone)){
				_nextLabel.text = Localization.Get("DailyBonusDialogNextFinishLabel");
			}else if(_isLastDay){
				_nextLabel.text = Localization.Get("DailyBonusDialogNextLastLabel");
			}
			
			if(_isAllDone){
				_messageFrame.spriteName = MESSAGE_FRAME_FINISH_SPRITE_NAME;
	            _allFinishLabel.gameObject.SetActive(true);
		        _allFinishLabel.text = Localization.Get("DailyBonusDialogAllFinishLabel");
			}else{
				_messageFrame.spriteName = MESSAGE_FRAME_PROGRESS_SPRITE_NAME;
		        _finishLabel.gameObject.SetActive(true);
		        _finishLabel.text = Localization.Get("DailyBonusDialogFinishLabel");
				// Japanese text gets a fixed font size of 17 here and in the no-egg case.
				if (Util.GetLanguage() == Util.Language.Japanese) {
					_finishLabel.fontSize = 17;
				}
			}
		}else{
			_messageFrame.spriteName = MESSAGE_FRAME_PROGRESS_SPRITE_NAME;
			_nextLabel.text = Localization.Get("DailyBonusDialogNextLabel");
			_nextTime.gameObject.SetActive(true);
			// The countdown is shown in seconds, converted to text by CalcDateTime.IntToString,
			// and refreshed by FixedUpdate.
			_nextTime.text = CalcDateTime.IntToString(GetBonusNextTime());
			//卵を探す
			DinosaurLib.DailyBonusInfoDetail[] detail = DApiReceiverData.masterDailyBonusInfo.infoDetails;
			// count is the number of days already claimed. If today is claimed, count is
			// tomorrow's index; if not, today's index is count, so the search starts at count + 1.
			// Either way it starts the day after today. Example: count 3 and unclaimed means today
			// is index 3; an egg at index 5 gives nextDay 2.
			int todayCount = (_isTodayDone) ? DApiReceiverData.playerData.dailyBonusData.count : DApiReceiverData.playerData.dailyBonusData.count + 1;
			int nextDay = 0;
			int eggId = 0;
			for(int i = todayCount; i < detail.Length; i++){
				nextDay++;
				// Attribute 4 marks an egg reward, whose count field holds the egg id.
				if(detail[i].attribute == 4){
					eggId = detail[i].count;
					break;
				}
			}
			// eggId stays 0 when no egg lies ahead, and then the no-egg text is shown.
			if (0 < eggId) {
				_nextEggLabel.gameObject.SetActive(true);
				_nextEggLabel.text = string.Format(Localization.Get("DailyBonusDialogNextEggLabel"), nextDay);
		        _nextEggIcon.gameObject.SetActive(true);
		        _nextEggIcon.spriteName = Dinosaur.GetEggName(eggId);
		        nextRaritySprite.gameObject.SetActive(true);
				// The rarity enum value, cast to int, fills the rarity background sprite name.
				nextRaritySprite.spriteName = string.Format(RaritySpriteStringFormat, (int)Dinosaur.GetMasterData(eggId).rarity);
			}else{
		        _finishLabel.gameObject.SetActive(true);
		        _finishLabel.text = Localization.Get("DailyBonusDialogNoEggLabel");
				if (Util.GetLanguage() == Util.Language.Japanese) {
					_finishLabel.fontSize = 17;
				}
			}
		}
		
		//本日もらえるもの案内
		if(!_isAllDone){
			_todayLabel.gameObject.SetActive(true);
			_todayLabel.text = Localization.Get("DailyBonusDialogTodayLabel");
			// Safe to index here because this block runs only when not every bonus is done.
			var info = GetTodayBonusInfoDetail();
			if(info.attribute != 4){
				_todayBonusIcon.gameObject.SetActive(true);
				_todayBonusValue.gameObject.SetActive(true);
				int spriteNum;
				// Attributes 1 to 3 use their own number as the icon number, and any other number
				// is lowered by 7. For example, stone attribute 11 gives icon 4 and 15 gives icon
				// 8.
				if(1 <= info.attribute && info.attribute <= 3){
					spriteNum = info.attribute;
				}else{
					spriteNum = (info.attribute - 7);
				}
				_todayBonusIcon.spriteName = string.Format(TODAY_BONUS_ICON_SPRITE_NAME ,spriteNum);
				// "{0:#,0}" adds group separators for the current culture, for example 12500
				// becomes "12,500" in English.
				_todayBonusValue.text = string.Format("{0:#,0}", info.count);
			}else{
		        _todayBonusEggIcon.gameObject.SetActive(true);
		        _todayBonusEggName.gameObject.SetActive(true);
		        _todayBonusEggIcon.spriteName = Dinosaur.GetEggName(info.count);
				_todayBonusEggName.text = Dinosaur.GetMasterData(info.count).name;
				
				todayRaritySprite.gameObject.SetActive(true);
				todayRaritySprite.spriteName = string.Format(RaritySpriteStringFormat, (int)Dinosaur.GetMasterData(info.count).rarity);
			}
			_claimBtn.SetActive(true);
			// When today is already claimed, the button stays visible but is greyed through a
			// ChangeColor message, and its collider is switched off so it takes no presses.
			if(_isTodayDone){
				_claimBtn.SendMessage("ChangeColor", true);
				_claimBtn.GetComponent<Collider>().enabled = false;
				_claimBtnLabel.text = Localization.Get("DailyBonusDialogClaimBtnDoneLabel");
			}else{
				_claimBtnLabel.text = Localization.Get("DailyBonusDialogClaimBtnLabel");
			}
		}
		
		//枠外下部の注意書き
		if((_isLastDay && _isTodayDone) || _isAllDone){
			_underInfo.text = Localization.Get("DailyBonusDialogUnderFinishInfo");
		}else{
			_underInfo.text = Localization.Get("DailyBonusDialogUnderInfo");
		}
		
		//リワードカードを呼び出す
		StartCoroutine(SetBonusCard());
	}
	
	/// <summary>
	/// Writes the time left until the season's endDatetime into _season, with days and hours when a
	/// whole day or more remains and hh:mm:ss otherwise.
	/// </summary>
	private void SetLeftTime(){
		string left = string.Empty;
		var info = DApiReceiverData.masterDailyBonusInfo;
		var sec = (int)((info.endDatetime - DinoDateTime.GetDinosaurPstTime()).TotalSeconds);
		if(0 < sec){
			// Whole days are counted in units of DinoDateTime.OneDaySec, and the hour figure is
			// taken from the rest.
			var day = sec / DinoDateTime.OneDaySec;
			if(0 < day){
				//一日以上
				var hour = (sec - (day * DinoDateTime.OneDaySec)) / 3600;
				if(hour < 0){
					hour = 0;
				}
				left = string.Format(Localization.Get("DailyBonusDialogSeasonDay"), day, hour);
			}else{
				//一日を下回る
				var hour = sec / 3600;
				var min = (sec - 3600 * hour) / 60;
				var s = sec - 3600 * hour - (min * 60);
				left = string.Format(Localization.Get("DailyBonusDialogSeasonHour"), hour.ToString("D2"), min.ToString("D2"), s.ToString("D2"));
			}
		}else{
			// Once the end has passed, zeros are shown through the ArenaBattleSeasonInfoHour text.
			left = string.Format(Localization.Get("ArenaBattleSeasonInfoHour"), "00", "00", "00");
		}
		_season.text = left;
	}
	
	void FixedUpdate(){
		// The countdown is refreshed only when it is visible, that is, neither on the last day nor
		// after every bonus.
		if(!_isLastDay && !_isAllDone){
			_nextTime.text = CalcDateTime.IntToString(GetBonusNextTime());
		}
		SetLeftTime();
	}
	
	//今日にダイアログを開いた時と比較して状態が変わっているかをチェックする
	private void SetStatus(){
		// The range of the current bonus day runs from one begin time to the next, and each end is
		// written as "yyyy/MM/dd HH:mm:ss".
		var info = DApiReceiverData.masterDailyBonusInfo;
		var investigationInfo = DApiReceiverData.playerData.dailyBonusData;
		
		var str = new System.Text.StringBuilder();
		DateTime toDaypst = DinoDateTime.GetDinosaurPstTime();

		// The leading space separates the appended time from the date.
		var endStr = info.beginDatetime.ToString(" HH:mm:ss");
		string from, to;
		// If today's begin time has passed, the range runs from today's begin to tomorrow's;
		// otherwise it runs from yesterday's begin to today's. Example: with a begin time of
		// 09:00:00 and a current time of 02:00 on the 10th, the range is the 9th 09:00:00 to the
		// 10th 09:00:00.
		if (0 <= toDaypst.ToString("HHmmss").CompareTo(info.beginDatetime.ToString("HHmmss"))){
			str.Append(toDaypst.ToString("yyyy/MM/dd"));
			str.Append(endStr);
			from = str.ToString();

			str = new System.Text.StringBuilder();
			str.Append(toDaypst.AddDays(1).ToString("yyyy/MM/dd"));
			str.Append(endStr);
			to = str.ToString();
		}else{
			str.Append(toDaypst.AddDays(-1).ToString("yyyy/MM/dd"));
			str.Append(endStr);
			from = str.ToString();

			str = new System.Text.StringBuilder();
			str.Append(toDaypst.ToString("yyyy/MM/dd"));
			str.Append(endStr);
			to = str.ToString();
		} 
	
		
		var beforeRecieveTime = investigationInfo.receiveDateTime.ToString("yyyy/MM/dd HH:mm:ss");
		DebugPlayMode.Log(string.Format("[DailyBonus]本日と判定する日時の範囲:{0}〜{1}", from, to));
		DebugPlayMode.Log(string.Format("[DailyBonus]ボーナス受取日時:{0}", beforeRecieveTime));
		// Fixed-width fields, most significant first, make string order match time order. A
		// receive time inside the half-open range [from, to) counts as claimed today.
		if(0 <= beforeRecieveTime.CompareTo(from) && 0 > beforeRecieveTime.CompareTo(to)){
			DebugPlayMode.Log("[DailyBonus]ステータス:本日受取済");
			_isTodayDone = true;
		}
		
		//最終日か否かのチェック(gimmickEffectはカウントが0始まりだが、AppAPIは1はじまりでの管理になっている)
		//本日ボーナス未受取の場合は、カウントを加算する
		int checkCount = investigationInfo.count;
		if(_isTodayDone){
			--checkCount;
		}
		// Example with 7 bonus days: count 6 and unclaimed, or count 7 and claimed, both give
		// checkCount 6, and 7 == 6 + 1 makes today the last day.
		if(info.infoDetails.Length == (checkCount + 1)){
			DebugPlayMode.Log("[DailyBonus]ステータス:最終日");
			_isLastDay = true;
		}
		//サーバ側ですべてのボーナスを受け取ったと思われているかのチェック（デバッグ用）
		if(info.infoDetails.Length <= checkCount){
			DebugPlayMode.Log("[DailyBonus]ステータス:全ボーナス受取済");
			_isAllDone = true;
		}
	}
	
	//次のボーナス受取までの時間を取る
	private int GetBonusNextTime(){
		// Seconds until the reset fixed in Awake, clamped to 0 once it has passed.
		DateTime now = DinoDateTime.GetDinosaurPstTime();
		int next = (int)(_tommorowDateTime - now).TotalSeconds;
		if(next < 0){
			next = 0;
		}
		return next;
	}
	
	//本日受取可能なボーナス
	private DinosaurLib.DailyBonusInfoDetail GetTodayBonusInfoDetail(){
		// Unclaimed means today's entry is at index count. After a claim, count has already been
		// raised, so today's entry is at count - 1. Callers use this only when not every bonus is
		// done.
		if(!_isTodayDone){
			return DApiReceiverData.masterDailyBonusInfo.infoDetails[DApiReceiverData.playerData.dailyBonusData.count];
		}else{
			return DApiReceiverData.masterDailyBonusInfo.infoDetails[DApiReceiverData.playerData.dailyBonusData.count - 1];
		}
	}
	
	//リワードを配置する
	private IEnumerator SetBonusCard(){
		var detail = DApiReceiverData.masterDailyBonusInfo.infoDetails;
		// Read before the frame wait, so every card is built against the same count.
		var todayCount = DApiReceiverData.playerData.dailyBonusData.count;

		yield return null;

		for(int i = 0; i < detail.Length; i++){
			var card = Instantiate(_cardObj) as GameObject;
			card.transform.parent = _bonusGrid.gameObject.transform;
			// Names are card001, card002 and so on, numbered from 1 and padded to three digits.
			card.name = string.Format("card{0:d3}", (i + 1));
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;
			card.transform.localRotation = Quaternion.identity;
			
			var cardData = card.GetComponent<DailyBonusCard>();
			// Each card gets its detail, its index, the claimed count and whether today is
			// claimed, so it can mark its own state.
			cardData.Initialize(detail[i], i, todayCount, _isTodayDone);
		}
		// Lays out the grid after all cards have been added under it.
		_bonusGrid.Reposition();
	}
	
	//以下ボタン押下時の処理
	private void ButtonMessageReceiver(string val){
		if(BusyDialog()){
			return;
		}
		
		switch(val){
		case "ClaimBtn":
			// _isClaim is never cleared, so this dialog instance accepts only one claim even if
			// the button is pressed again.
			if(!_isClaim){
				_isClaim = true;
				ClaimBonus();
			}
			break;
		case "Close":
			CloseDialog();
			break;
		}
	}

	private void ClaimBonus(){
		//ボーナスをプレイヤーデータに加算する
		var details = GetTodayBonusInfoDetail();
		switch(details.attribute){
		case 1:
			DApiReceiverData.playerData.statusInfo.coins += details.count;
			// The day passed is count + 1 because count has not yet been raised for this claim.
			MainGUI.GetMainGUI().SetDailyBonusRewardDialog(details.attribute, details.count, DApiReceiverData.playerData.dailyBonusData.count + 1, CloseDialog);
			break;
		case 2:
			DApiReceiverData.playerData.statusInfo.jewels += details.count;
			var day = DApiReceiverData.playerData.dailyBonusData.count + 1;
			EffectMeasureManager.AddJewelAddData(day, EffectMeasureManager.JewelAddKind.DailyBonus, details.count);
			MainGUI.GetMainGUI().SetDailyBonusRewardDialog(details.attribute, details.count, day, CloseDialog);
			break;
		case 3:
			DApiReceiverData.playerData.statusInfo.foods += details.count;
			MainGUI.GetMainGUI().SetDailyBonusRewardDialog(details.attribute, details.count, DApiReceiverData.playerData.dailyBonusData.count + 1, CloseDialog);
			break;
		case 4:
			// Creates the egg list if it is null, so the first stored egg has somewhere to go.
			if(DApiReceiverData.playerData.havingStorageEggs == null){ DApiReceiverData.playerData.havingStorageEggs = new List<int>(); }
			DApiReceiverData.playerData.havingStorageEggs.Add(details.count);
			isEggBonus = true;
            // Eggs use the egg dialog instead of the reward dialog, but it still gets CloseDialog
            // as its callback.
            MainGUI.GetMainGUI().SetDailyBonusEggDialog(details.count, CloseDialog, DApiReceiverData.playerData.dailyBonusData.count + 1);
			break;
		case 11:
		case 12:
		case 13:
		case 14:
		case 15:
			//石
			var stoneIdx = details.attribute - 11;
			DApiReceiverData.playerData.stoneData[stoneIdx].stoneDetail[0].count += details.count;
			MainGUI.GetMainGUI().SetDailyBonusRewardDialog(details.attribute, details.count, DApiReceiverData.playerData.dailyBonusData.count + 1, CloseDialog);
			break;
		}
		
		//ボーナス受取日時、ボーナス番号、ボーナス日数をプレイヤーデータに記録
		DApiReceiverData.playerData.dailyBonusData.bonusId = DApiReceiverData.masterDailyBonusInfo.id;
		// Raised only after the reward dialogs have been given count + 1, so the measurement below
		// gets the new count.
		DApiReceiverData.playerData.dailyBonusData.count++;
		DApiReceiverData.playerData.dailyBonusData.receiveDateTime = DinoDateTime.GetDinosaurPstTime();
		
		EffectMeasureManager.AddDailyBonuse(
				DApiReceiverData.masterDailyBonusInfo.id
				, DApiReceiverData.playerData.dailyBonusData.count
				, details.attribute
				, details.count
			);
		
		
		// Tells the close callback that player data changed and needs to be sent.
		playerDataSendFlag = true;
	}

	
	//閉じるボタンが押された時の処理
	public void CloseDialog(){
		if(_callback != null){
			_callback(this.playerDataSendFlag, this.isEggBonus);
		}
		CloseDialog(true, false);
	}
}
