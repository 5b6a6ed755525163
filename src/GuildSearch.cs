/*
 * Runs a guild search screen. Arrow buttons and a toggle edit the advanced criteria, which are
 * kept only as label text and parsed back with int.Parse whenever a check or a request needs them.
 * Every button message ends by enabling the search button only while HasSearchInputChanged finds a
 * criterion away from its default. A search clears the card grid, collapses the advanced frame and
 * starts a DApiAccess coroutine. The reply arrives by message at SetGuildBaseInfoReceiver, which
 * builds one card per guild and repositions the grid. Tapping a card fetches that guild's details
 * through a second DApiAccess and opens an info dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using DinosaurLib;

public class GuildSearch : MonoBehaviour
{
	// 固定入力
	[SerializeField]
	private GameObject _advancedFrame;
	[SerializeField]
	private GameObject _advencedInputField;
	[SerializeField]
	private UILabel _advancedTitle;
	[SerializeField]
	private UILabel _locationValue;
	[SerializeField]
	private UILabel _memberMinValue;
	[SerializeField]
	private UILabel _memberMaxValue;
	[SerializeField]
	private UILabel _minPointValue;
	[SerializeField]
	private UILabel _canJoinValue;
	[SerializeField]
	private UISprite _advancedBtn;
	[SerializeField]
	private UISprite _memberMinLeftBtn;
	[SerializeField]
	private UISprite _memberMinRightBtn;
	[SerializeField]
	private UISprite _memberMaxLeftBtn;
	[SerializeField]
	private UISprite _memberMaxRightBtn;
	[SerializeField]
	private UISprite _minPointLeftBtn;
	[SerializeField]
	private UISprite _minPointRightBtn;
	[SerializeField]
	private UIGrid _grid;
	
	// 入力フィールド
	[SerializeField]	private	UIInput	_searchInputForMobile;
	// 検索ボタン
	[SerializeField]
	private Collider _searchBtnCollider;
	[SerializeField]
	private ButtonBase _searchBtnButtonBase;
	
	// 固定用
	private bool _isAdvancedOpen = false;
	private bool _selectCanJoin = false;	// true: on
	// 固定用
	private DinosaurLib.GuildSettingParam.GuildTreasureState _treasureState;
	
	private const int MEMBER_MIN_LEFT_BTN = 1;
	private const int MEMBER_MIN_RIGHT_BTN = 2;
	private const int MEMBER_MAX_LEFT_BTN = 3;
	private const int MEMBER_MAX_RIGHT_BTN = 4;
	private const int MIN_POINT_LEFT_BTN = 5;
	private const int MIN_POINT_RIGHT_BTN = 6;
	private const int CHECK_GUILD_NAME_LENGTH = 1;			// ギルド名の検索文字数
	// ギルド検索の詳細検索
	// 「詳細検索設定ボタン」開く時と閉じる時の状態
	private const	string	ADVANCED_BTN_OPEN		= "Btn_Clan_Src_Open";
	private const	string	ADVANCED_BTN_CLOSE		= "Btn_Clan_Src_Close";
	// **座標** 検索状態に応じた座標
	private const float ADVANCED_FRAME_POSITION_OPEN = -179;
	private const float ADVANCED_FRAME_POSITION_CLOSE = 80;
	
	private const int MEMBER_MIN_NUM = 1;		// 「メンバー数下限」、「メンバー数上限」初期値、最小値
	private const int MEMBER_MAX_NUM = 10;		// 上限値
	private const int MIN_POINT_CHANGE_NUM = 500;	// 「最低貢献度」変更値
	private const int MIN_POINT_MIN_NUM = 0;
	private const int MIN_POINT_MAX_NUM = 100000;
	
	// アローボタンの状態
	private const	string	LEFT_BTN_ON		= "Btn_Clan_Clan_ButtonLeft1";
	private const	string	LEFT_BTN_OFF	= "Btn_Clan_Clan_ButtonLeft2";
	private const	string	RIGHT_BTN_ON	= "Btn_Clan_Clan_ButtonRight1";
	private const	string	RIGHT_BTN_OFF	= "Btn_Clan_Clan_ButtonRight2";
	
	private const string CAN_JOIN_VALUE_ON = "ON";
	private const string CAN_JOIN_VALUE_OFF = "OFF";
	
	private const bool DEFAULT_SELECT_CAN_JOIN = false;		// 参加可能かどうか  true: on  参加可能もメンバーのみ
	private const string DEFAULT_COUNTRY_CODE = "all";	// 地域指定はなし(全地域)
	
	// API
	private DinosaurLib.DApiAccess	daSearch		= null;	// 検索
	private DinosaurLib.DApiAccess	daCardTap		= null;	// カードタップ時
	
	
	// ============================================================
	// UnityEngine用処理
	// ============================================================
	// 起動されたとき
	void Start()
	{
		ResetAllData();
	}
	
	// 毎フレーム呼ばれる
	// 	Update,FixedUpdate,LateUpdateの中で最後
	private bool featuredSearched;
	/// <summary>
	/// Start has already run ResetAllData, so this one-time featured search reads the default
	/// labels (minimum 1, maximum 10, contribution 0). The flag makes it fire only on the first
	/// LateUpdate of this component.
	/// </summary>
	void LateUpdate()
	{
		if(!featuredSearched)
		{
			SearchFeaturedGuilds();
			featuredSearched = true;
		}
	}
	
	// ============================================================
	// GUI用処理
	// ============================================================
	// ボタン押し離し時処理
	private void ButtonMessageReceiver(string val)
	{
		DebugPlayMode.Log( "ButtonMessageReceiver val:"+val );
		
		// ダイアログ表示中はタップ不可にする
		if(Dialog.BusyDialog() == true) return;
		
		switch(val)
		{
		// 検索ボタン
		case "SearchBtn":
			SearchGuild();
			break;
		case "SearchDeleteBtn":
			InputDelete();
			break;
			
		case "AdvancedBtn":
			SetAdvancedFrame();
			break;
		case "MemberMinLeftBtn":
			InputButton(MEMBER_MIN_LEFT_BTN);
			break;
		case "MemberMinRightBtn":
			InputButton(MEMBER_MIN_RIGHT_BTN);
			break;
		case "MemberMaxLeftBtn":
			InputButton(MEMBER_MAX_LEFT_BTN);
			break;
		case "MemberMaxRightBtn":
			InputButton(MEMBER_MAX_RIGHT_BTN);
			break;
		case "PointMinLeftBtn":
			InputButton(MIN_POINT_LEFT_BTN);
			break;
		case "PointMinRightBtn":
			InputButton(MIN_POINT_RIGHT_BTN);
			break;
		case "CanJoinBtn":
			CanJoinOnOff();
			break;
			
		case "LocationBtn":
			SetLocationDialog();
			break;
			
		default:
			break;
		}
		// This runs after every handled or unknown message, so the search button follows the
		// current criteria. It is skipped only when a busy dialog makes the method return early.
		SetSearchBtnActive( HasSearchInputChanged() );
	}
	
	// ボタン長押し処理中
	private void LongTapButtonMessageReceiver(string val)
	{
		DebugPlayMode.Log( "LongTapButtonMessageReceiver val:"+val );
		
		// ダイアログ表示中はタップ不可にする
		if(Dialog.BusyDialog() == true) return;
		// Only the contribution arrows repeat on a long press; the member arrows step once per
		// tap.
		switch(val)
		{
		case "PointMinLeftBtn":
			InputButton(MIN_POINT_LEFT_BTN);
			break;
		case "PointMinRightBtn":
			InputButton(MIN_POINT_RIGHT_BTN);
			break;
			
		default:
			break;
		}
		SetSearchBtnActive( HasSearchInputChanged() );
	}
	
	/// <summary>
	/// Returns true when any criterion differs from its default: a non-blank trimmed name, a member
	/// minimum above 1, a maximum below 10, a contribution above 0, the join toggle on, or a region
	/// whose code is not "all". For example, labels "1", "10", "0", toggle off, all regions and a
	/// name of "  " give false. Each label must hold integer text, or int.Parse throws.
	/// </summary>
	public bool HasSearchInputChanged()
	{
		bool result = false;
		
		// CHECK_GUILD_NAME_LENGTH is 1, so one non-whitespace character is enough. Unlike the
		// search request, this check does not run StripSymbols first.
		if( CHECK_GUILD_NAME_LENGTH <= _searchInputForMobile.value.Trim().Length )
		{
			result = true;
		}
		
		int minNum = int.Parse( _memberMinValue.text.Trim() );
		int maxNum = int.Parse( _memberMaxValue.text.Trim() );
		if( minNum > MEMBER_MIN_NUM || maxNum < MEMBER_MAX_NUM )
		{
			result = true;
		}
		
		int minPoint = int.Parse( _minPointValue.text.Trim() );
		if( minPoint > MIN_POINT_MIN_NUM )
		{
			result = true;
		}
		
		if(_selectCanJoin != DEFAULT_SELECT_CAN_JOIN)
		{
			result = true;
		}
		
		// Only the localized region name is stored, so it is mapped back to a code before
		// comparing with "all".
		string cuntryCode = GuildManager.GetCountryCodeByName( _locationValue.text.Trim() );
		if( cuntryCode != DEFAULT_COUNTRY_CODE )
		{
			result = true;
		}
		
		return result;
	}
	
	// 検索項目の設定を全クリアする	// 											データ初期化
	public void ResetAllData()
	{
		// Restores every control to its default and collapses the frame. The search input text
		// itself is left as it is.
		SetSearchBtnActive( false );
		
		// **詳細検索オプション
		// フレームの表示状態		(close)
		_isAdvancedOpen = false;
		SetAdvancedFramePosition( _isAdvancedOpen );
		
		// 「すべての地域」	表記揺れの可能性があるため、値による検索ではない
		_locationValue.text = Localization.Get( "GuildAllContryCode" );
		
		// 上限設定ボタンの状態
		_memberMinValue.text = MEMBER_MIN_NUM.ToString();
		// At the defaults the member minimum's left arrow and the member maximum's right arrow are
		// disabled, as is the contribution left arrow. The opposite arrows are enabled.
		SetArrowBtn( _memberMinLeftBtn , true, false );
		SetArrowBtn( _memberMinRightBtn, false, true );
		_memberMaxValue.text = MEMBER_MAX_NUM.ToString();
		SetArrowBtn( _memberMaxLeftBtn, true, true );
		SetArrowBtn( _memberMaxRightBtn, false, false );
		
		// 最低貢献度ボタンの状態
		_minPointValue.text = MIN_POINT_MIN_NUM.ToString();
		SetArrowBtn( _minPointLeftBtn, true, false );
		SetArrowBtn( _minPointRightBtn, false, true );
		
		// 参加可能かチェックの状態
		_selectCanJoin = DEFAULT_SELECT_CAN_JOIN;
		_canJoinValue.text = CAN_JOIN_VALUE_OFF;	// 参加申請のみのギルドのみ表示しない
	}
	
	// ■ギルド検索
	private void SearchGuild()
	{
		// 探したいギルドの情報
		DinosaurLib.GuildBaseInfoSearch guildInfo =	new DinosaurLib.GuildBaseInfoSearch();
		
		// 検索条件の設定を行う
		// 入力欄のテキストから記号を消してから送る
		guildInfo.guildName = NGUIText.StripSymbols( _searchInputForMobile.value ).Trim();
		// 地域(ローカルコードで指定する
		guildInfo.localCountryCode = GuildManager.GetCountryCodeByName( _locationValue.text.Trim() );
		// メンバー数下限																	メンバー数は上限、下限自体が設定としてありえるため、未入力時地域と違って意味あるものを送る
		guildInfo.memberMin = int.Parse( _memberMinValue.text.Trim() );
		// メンバー数上限
		guildInfo.memberMax = int.Parse( _memberMaxValue.text.Trim() );
		// 最低貢献度
		guildInfo.necPointMin = int.Parse( _minPointValue.text.Trim() );
		
		// 下限が 0 による指定がある場合は 1 に変換
		if( guildInfo.memberMin <= MEMBER_MIN_NUM - 1 )
		{
			// A minimum of 0 or less is sent as 1. For example, a label of "0" gives 0 <= 0, so
			// memberMin becomes 1.
			guildInfo.memberMin = MEMBER_MIN_NUM;
		}
		
		// 参加可能チェックを送るかどうか
		guildInfo.type = _selectCanJoin;
		
		// リストの初期化
		ClearSearchList();
		
		// 詳細検索を非表示にする
		SetAdvancedFramePosition( false );
		
		// Calls the overload that sends the request. The grid was emptied first so that the new
		// cards replace the old ones. _isAdvancedOpen is not changed by the collapse above.
		SearchGuild( guildInfo );
	}
	
	// ■おすすめギルド検索
	private void SearchFeaturedGuilds()
	{
		// 探したいギルドの情報
		DinosaurLib.GuildBaseInfoSearch guildInfo =	new DinosaurLib.GuildBaseInfoSearch();
		
		// 検索条件の設定を行う
		// 入力欄のテキストから記号を消してから送る
		guildInfo.guildName = NGUIText.StripSymbols( _searchInputForMobile.value ).Trim();
		// 地域(ローカルコードで指定する
		guildInfo.localCountryCode = GetLocalCountryCodeFromDevice();
		// メンバー数下限																	メンバー数は上限、下限自体が設定としてありえるため、未入力時地域と違って意味あるものを送る
		guildInfo.memberMin = int.Parse( _memberMinValue.text.Trim() );
		// メンバー数上限
		guildInfo.memberMax = int.Parse( _memberMaxValue.text.Trim() );
		// 最低貢献度
		guildInfo.necPointMin = int.Parse( _minPointValue.text.Trim() );
		
		// 下限が 0 による指定がある場合は 1 に変換
		if( guildInfo.memberMin <= MEMBER_MIN_NUM - 1 )
		{
			// Same clamp as in SearchGuild.
			guildInfo.memberMin = MEMBER_MIN_NUM;
		}
		
		// 参加可能チェックを送るかどうか
		guildInfo.type = _selectCanJoin;
		
		// リストの初期化
		ClearSearchList();
		
		// 詳細検索を非表示にする
		SetAdvancedFramePosition( false );
		
		// This differs from SearchGuild only in the region, which comes from the device instead of
		// the label, and in the API call made by the overload.
		SearchFeaturedGuilds( guildInfo );
	}
	
	// 日本のみ日本以外はすべて同じ扱いのため検索を狭めるめるために日本を設定する
	// 日本ならば端末の地域。日本以外は地域指定なし
	private string GetLocalCountryCodeFromDevice()
	{
		// For example, "JP" is kept, and any other code such as "US" becomes "all", so the search
		// is narrowed only for Japan.
		string result = PlatformManager.GetLocalCountryCode();
		if( result != "JP" )
		{
			result = DEFAULT_COUNTRY_CODE;
		}
		
		return result;
	}
	
	// 入力フィールドの文字を削除する
	private void InputDelete()
	{
		// ButtonMessageReceiver re-checks the search button after this returns.
		_searchInputForMobile.value = string.Empty;
	}
	
	// **アローボタン	「詳細検索」
	// 「詳細検索」フレームの表示状態を変更する
	private void SetAdvancedFrame()
	{
		// Flips the stored state. SetAdvancedFramePosition then applies it to position, title,
		// sprite and input field.
		_isAdvancedOpen = !_isAdvancedOpen;
		SetAdvancedFramePosition( _isAdvancedOpen );
	}
	
	// 「詳細検索」フレームの座標をセットする
	private void SetAdvancedFramePosition( bool isOpen )
	{
		// Only y changes: -179 when open and 80 when closed, with x and z kept. While open, the
		// button shows the close sprite and the input field is active.
		Vector3 localPosition = _advancedFrame.transform.localPosition;
		localPosition.y = isOpen ? ADVANCED_FRAME_POSITION_OPEN : ADVANCED_FRAME_POSITION_CLOSE;
		_advancedFrame.transform.localPosition = localPosition;
		
		_advancedTitle.text		 = isOpen ? Localization.Get("GuildAdvancedSearchOptions") : Localization.Get("GuildAdvancedSearch");
		_advancedBtn.spriteName  = isOpen ? ADVANCED_BTN_CLOSE : ADVANCED_BTN_OPEN;
		_advencedInputField.SetActive( isOpen );
	}
	
	// **ボタン	詳細検索オプション入力ボタンの挙動
	private void InputButton( int choosen )
	{
		// All three labels are parsed on every call even though each case uses one of them, so any
		// non-integer label throws here.
		int minMemberNum = int.Parse( _memberMinValue.text.Trim() );
		int maxMemberNum = int.Parse( _memberMaxValue.text.Trim() );
		int minPoint = int.Parse( _minPointValue.text.Trim() );
		
		switch( choosen )
		{
		// 「メンバー下限」左矢印
		case MEMBER_MIN_LEFT_BTN:
			// The member minimum steps by 1 within 1..10. For example, from 2 the left arrow gives
			// 1, disables itself, and re-enables the right arrow since 1 < 10.
			if( MEMBER_MIN_NUM < minMemberNum ) minMemberNum--;
			
			_memberMinValue.text = minMemberNum.ToString();
			
			// 最小値
			if (minMemberNum <= MEMBER_MIN_NUM) SetArrowBtn( _memberMinLeftBtn, true, false );
			
			// 最大値
			if (minMemberNum < MEMBER_MAX_NUM) SetArrowBtn( _memberMinRightBtn, false, true );
			
			break;
		// 「メンバー下限」右矢印
		case MEMBER_MIN_RIGHT_BTN:
			// From 9 the right arrow gives 10 and disables itself. The left arrow is enabled for
			// any value above 0. The minimum is bounded only by 1 and 10, not by the maximum
			// label.
			if( minMemberNum < MEMBER_MAX_NUM ) minMemberNum++;
			
			_memberMinValue.text = minMemberNum.ToString();
			
			// 最小値
			if (0 < minMemberNum) SetArrowBtn( _memberMinLeftBtn , true, true );
			
			// 最大値
			if (minMemberNum >= MEMBER_MAX_NUM) SetArrowBtn( _memberMinRightBtn, false, false );
			
			break;
			
		// 「メンバー上限」左矢印
		case MEMBER_MAX_LEFT_BTN:
			// Same stepping as the minimum, applied to the maximum label and its arrows, within
			// 1..10.
			if( MEMBER_MIN_NUM < maxMemberNum ) maxMemberNum--;
			
			_memberMaxValue.text = maxMemberNum.ToString();
			
			// 最小値
			if (maxMemberNum <= MEMBER_MIN_NUM) SetArrowBtn( _memberMaxLeftBtn, true, false );
			
			// 最大値
			if (maxMemberNum < MEMBER_MAX_NUM) SetArrowBtn( _memberMaxRightBtn, false, true );
			
			break;
			
		// 「メンバー上限」右矢印
		case MEMBER_MAX_RIGHT_BTN:
			// Reaching 10 disables the maximum's right arrow. The left one is enabled for any
			// value above 0.
			if( maxMemberNum < MEMBER_MAX_NUM ) maxMemberNum++;
			
			_memberMaxValue.text = maxMemberNum.ToString();
			
			// 最小値
			if (0 < maxMemberNum) SetArrowBtn( _memberMaxLeftBtn, true, true );
			
			// 最大値
			if (maxMemberNum >= MEMBER_MAX_NUM) SetArrowBtn( _memberMaxRightBtn, false, false );
			
			break;
			
		// 「最低貢献度」左矢印
		case MIN_POINT_LEFT_BTN:
			// Contribution steps by 500 and is clamped to 0..100000. For example, 500 minus 500
			// gives 0, which disables the left arrow and keeps the right one enabled.
			minPoint -= MIN_POINT_CHANGE_NUM;
			if(minPoint < MIN_POINT_MIN_NUM) minPoint = MIN_POINT_MIN_NUM;
			_minPointValue.text = minPoint.ToString();
			
			// 最小値
			if (0 >= minPoint) SetArrowBtn( _minPointLeftBtn, true, false );
			
			// 最大値
			if (minPoint < MIN_POINT_MAX_NUM) SetArrowBtn( _minPointRightBtn, false, true );
			
			break;
			
		// 「最低貢献度」右矢印
		case MIN_POINT_RIGHT_BTN:
			// For example, 99500 plus 500 gives 100000, which disables the right arrow. Anything
			// past it is clamped back to 100000.
			minPoint += MIN_POINT_CHANGE_NUM;
			if(minPoint > MIN_POINT_MAX_NUM) minPoint = MIN_POINT_MAX_NUM;
			_minPointValue.text = minPoint.ToString();// 最小値
			if (0 < minPoint) SetArrowBtn( _minPointLeftBtn, true, true );
			
			// 最大値
			if (minPoint >= MIN_POINT_MAX_NUM) SetArrowBtn( _minPointRightBtn, false, false );
			
			break;
			
		default:
			break;
		}
	}
	
	// アローボタンを設定する
	private void SetArrowBtn( UISprite sprite, bool isLeft, bool canPush )
	{
		// The sprite is picked by side and state. The collider is switched as well, so a disabled
		// arrow stops getting taps. The sprite's object must carry a Collider.
		if( isLeft == true )
		{
			sprite.spriteName = ( canPush == true )? LEFT_BTN_ON : LEFT_BTN_OFF;
		}
		else
		{
			sprite.spriteName = ( canPush == true )? RIGHT_BTN_ON : RIGHT_BTN_OFF;
		}
		// 操作可能を切り替える
		sprite.gameObject.GetComponent<Collider>().enabled = (canPush == true)? true : false;
	}
	
	// **参加可能チェックボタン
	// 参加可能チェックのON/OFF
	public void CanJoinOnOff()
	{
		// The label shows ON or OFF, and the bool itself is sent as guildInfo.type in a search.
		if( _selectCanJoin == true )
		{
			_selectCanJoin = false;
			_canJoinValue.text = CAN_JOIN_VALUE_OFF;
		}
		else
		{
			_selectCanJoin = true;
			_canJoinValue.text = CAN_JOIN_VALUE_ON;
		}
	}
	
	// 地域詳細ダイアログを表示する
	private void SetLocationDialog()
	{
		// Opens the region dialog, passing this game object and the search-view screen value.
		GuildRoom.GetGUI().SetGuildInfoCardsCountryDialog( gameObject, (int)GuildSettingParam.ScreenCountryCodeChoosean.Guild_Search_View );
	}
	
	// 地域表示ラベルを変更する
	public void ChangeLocationLabel( string locationValue )
	{
		// Region is one of the criteria, so the search button is re-evaluated after the label
		// changes.
		_locationValue.text = locationValue.ToString();
		SetSearchBtnActive( HasSearchInputChanged() );
	}
	
	// ギルド検索アクセス
	private void SearchGuild(DinosaurLib.GuildBaseInfoSearch guildInfo)
	{
		// ギルドリスト取得	// 検索条件は guildInfo へ
		if(daSearch == null)
		{
			// Created once and reused for every normal search. Its replies are routed by message
			// name to SetGuildBaseInfoReceiver.
			daSearch = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			daSearch.SetSendMsg(gameObject, "SetGuildBaseInfoReceiver");
		}
		StartCoroutine( daSearch.searchGuild( DinosaurLib.DApiReceiverData.playerData.playerNo, guildInfo ) );
	}
	
	// おすすめギルド検索アクセス
	private void SearchFeaturedGuilds(DinosaurLib.GuildBaseInfoSearch guildInfo)
	{
		// ギルドリスト取得	// 検索条件は guildInfo へ
		var throwaway = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		// A new DApiAccess is added on each featured search instead of reusing daSearch. It
		// delivers to the same receiver as a normal search.
		throwaway.SetSendMsg(gameObject, "SetGuildBaseInfoReceiver");
		StartCoroutine( throwaway.SearchFeaturedGuilds( DinosaurLib.DApiReceiverData.playerData.playerNo, guildInfo ) );
	}
	
	// ギルド検索結果受け取り
	void SetGuildBaseInfoReceiver(DinosaurLib.DApiAccessResult p)
	{
		string str = string.Format("SetGuildBaseInfoReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(str);
		// Only a successful reply with data builds cards. Other codes and null data are just
		// logged, leaving the grid as it was cleared. The data is cast to List<GuildBaseInfo>, so
		// another type throws.
		if(p.code == DApiAccessResult.EnumResult.RECEV_OK)
		{
        	if(p.apiObjData != null)
			{
				List<DinosaurLib.GuildBaseInfo> teamBaseInfoList = (List<DinosaurLib.GuildBaseInfo>)p.apiObjData;
				
				StartCoroutine( SetSearchList(teamBaseInfoList) );
			}
		}
	}
	
	// カード作成
	public IEnumerator SetSearchList(List<DinosaurLib.GuildBaseInfo> guildBaseInfoList)
	{
		// A null list ends at once, without repositioning.
		if(guildBaseInfoList == null)
		{
			yield break;
		}

		// Every card is built in one frame from the prefab under the grid. A failing card is
		// logged and skipped. Member text is count over MEMBER_MAX_NUM; for example, 7 members
		// shows "7/10".
		for(int i = 0;i < guildBaseInfoList.Count;i++)
		{
			try
			{
				GameObject obj = NGUITools.AddChild( _grid.gameObject, Resources.Load( GuildSearchCard.PB_PATH ) as GameObject );
				GuildSearchCard item = obj.GetComponent<GuildSearchCard>();
					
				// 配置順序の初期化
				item.Initalize( i, _grid.gameObject, guildBaseInfoList[i], this.CallbackGuildSearchCard);
					
				// データのセット
				item.setData( guildBaseInfoList[i].coatArms, guildBaseInfoList[i].guildTotalTrophy.ToString(), guildBaseInfoList[i].name, guildBaseInfoList[i].memberCount+"/"+MEMBER_MAX_NUM, guildBaseInfoList[i].titleMark);
			}
			catch ( Exception ex )
			{
				DebugPlayMode.Log( "SetSearchList:" + ex );
			}
		}

		// 再配置
		StartCoroutine( Reposition( ) );
	}
	
	// ギルドリストのカード表示を全クリアする
	private void ClearSearchList()
	{
		// Removes every card under the grid before new results are added.
		NGUITools.DestroyChildren( _grid.transform );
	}

	// グリッドの再配置
	private IEnumerator Reposition()
	{
		// Waits frame by frame until the grid is active in the hierarchy. It then repositions,
		// asks the grid to reposition again, and after one more frame resets the parent's
		// UIScrollView. That parent must have a UIScrollView.
		while(_grid.gameObject.activeInHierarchy == false)
		{
			yield return null;
		}
		
		_grid.Reposition();
		_grid.repositionNow = true;
		yield return null;
		_grid.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
	}

	// カードをタッチしたときの処理
	private void CallbackGuildSearchCard(DinosaurLib.GuildBaseInfo guildInfo)
	{
		// The loading indicator stays on until GetGuildInfoForIdReceiver turns it off. The
		// treasure state is captured now and later passed to the info dialog.
		NowLoading.SetLoadingDragon(true, true);

		// ギルド宝物情報取得
		_treasureState = GuildManager.GetGuildTreasureSeason();

		// ギルド情報取得アクセス
		if(daCardTap == null)
		{
			// Created on the first card tap and reused for later taps. Replies go to
			// GetGuildInfoForIdReceiver.
			daCardTap = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			daCardTap.SetSendMsg(gameObject, "GetGuildInfoForIdReceiver");
		}
		StartCoroutine( daCardTap.GetGuildInfoForId( guildInfo.id ) );
	}


	// ギルド情報
	void GetGuildInfoForIdReceiver(DinosaurLib.DApiAccessResult p)
	{
		string str = string.Format("GetGuildInfoForIdReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(str);
        // The reply object is cast without checking p.code. A null object simply skips the dialog.
        DinosaurLib.GuildBaseInfo guildInfo =(DinosaurLib.GuildBaseInfo)p.apiObjData;
		// The loading indicator is turned off for every reply, with or without guild info.
		if( guildInfo != null )
		{
			// ギルド情報を取得したので表示ができる
			GuildRoom.GetGUI().SetGuildInfoDialog( GuildDialog.GetGuildDialog().gameObject, GuildInfoDialog.Parent_Kind.GUILD_SEARCH, GuildManager.isJoinGuild, guildInfo, _treasureState, null, null);
		}
		NowLoading.SetLoadingDragon(false, true);
	}
	
	// 検索入力フィールドの変更時
	public void OnSearchInputChange()
	{
		SetSearchBtnActive( HasSearchInputChanged() );
	}
	
	// 検索ボタンを操作可能にするかセットする
	private void SetSearchBtnActive( bool active )
	{
		// Acts only when the state really changes. Registering white as the base color before
		// ChangeColor makes the dimmed or normal color show at once.
		if( _searchBtnCollider.enabled != active )
		{
			_searchBtnCollider.enabled = active;
			// 色変更を即時反映させる
			// 内部の状態が変わらないと色の変更が起きないため本来の色で一瞬表示する
			_searchBtnButtonBase.InitColorRegister( Color.white );
			_searchBtnButtonBase.ChangeColor( ! active );
		}
	}
	
	// リターン押下時にコール
	public void OnSearchSubmit()
	{
		// Submitting with every criterion at its default only refreshes the button and does not
		// search.
		SetSearchBtnActive( HasSearchInputChanged() );
		if( HasSearchInputChanged() )
		{
			// 検索条件が入力されているとき
			SearchGuild();
		}
	}
}
