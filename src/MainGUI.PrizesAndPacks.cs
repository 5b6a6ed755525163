/*
 * Runs the main screen's gift, prize, pack and Tapjoy currency flows for the partial MainGUI, plus
 * some player-data upkeep. Prize and invite methods store the gift in a shared field (_leagueGift
 * or _inviteGift), set GiftCheckNo(true) and open a dialog from a prefab. Each dialog callback
 * sends that gift's id through GiftManager. The completion lands in CallBackSendGiftListNow, which
 * saves player data outside the tutorial, removes the callback and clears the busy flag. Tapjoy
 * currency is credited in two steps: CurrencyBalance keeps the earned amount in _balance, and
 * SpendCurrency later adds that stored amount to jewels.
 */
using System;
using DinosaurLib;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using TapjoyUnity;
using ArenaBattle;

/// <summary>
/// メインGUI
/// </summary>
public partial class MainGUI : MonoBehaviour
{
	// 表示されるボタンの種類
	public enum Button_Kind
	{
		VALUE,			// 値
		COLLECTION,		// 図鑑
		GOAL,			// 目標
		SHOP,			// ショップ
		SETTING,		// 設定
		SOCIAL,			// ソーシャル
		FRIEND,			// 友達
		EXPANSION,		// 拡張
		STORAGE,		// 卵の保管庫
		MANAGE,			// 管理
		ATTACK,			// 出撃
		BREED,			// 交配
		LEAGUE_RANKING, //　リーグランキング
		LEAGUE_LOG,		// リーグ対戦履歴
		GUILD,			//	ギルド
	}

	// 表示される矢印の種類（どこを基準に描画するか）
	public enum ArrowBase
	{
		TopLeft,		     // 基本左上
		BottomLeft,		     // 基本左下
		BottomRight			 // 基本右下
	}

	// 目標開始アイコンの種類
	public enum GoalStartIcon
	{
		Non,		   // 非表示
		Start,		   // 冒険の書開始
		Reward,		   // 冒険の書報酬獲得
	}

	/// <summary>
	/// 矢印の表示 / 目標ボタン
	/// </summary>
	public static readonly Vector3 GOAL_ARROW_POSITION = new Vector3( 126f, -155f, 1f );
    public static readonly Vector3 EXPANSION_ARROW_POSITION = new Vector3(0.82f, 0.39f, 1f);								// 自宅拡張ボタンの矢印の表示
	public static readonly Vector3 PLACE_IN_HABITAT_ARROW_POSITION = new Vector3(0.5f, 0.44f, 0.0f );						// 棲家にオブジェクト配置ボタンの矢印の表示
    /// <summary>
    /// The five OBJECT_BUTTON_ARROW_POSITION values share y 121 and step left by about 118 units
    /// each (-71, -189, -308, -424, -540); the UP variants repeat the first two x values at y 255.
    /// </summary>
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION1 = new Vector3(-71f, 121f, 1f);								// オブジェクト管理ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION2 = new Vector3(-189f, 121f, 1f);							// オブジェクト管理ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION3 = new Vector3(-308f, 121f, 1f);							// オブジェクト管理ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION4 = new Vector3(-424f, 121f, 1f);							// オブジェクト管理ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION5 = new Vector3(-540f, 121f, 1f);							// オブジェクト管理ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_ATTACK = new Vector3(196f, 121f, 1f);								// 出撃ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION_UP_1 = new Vector3(-71f, 255f, 1f);							// オブジェクト管理ボタンの矢印の表示
    public static readonly Vector3 OBJECT_BUTTON_ARROW_POSITION_UP_2 = new Vector3(-189f, 255f, 1f);							// オブジェクト管理ボタンの矢印の表示

    public static readonly Vector3 FEED_BUTTON_ARROW_POSITION = new Vector3(0.735f, 0.32f, 0.0f);							// ドラゴンの餌やりボタンの矢印の表示
    public static readonly Vector3 NAME_BUTTON_ARROW_POSITON = new Vector3(0.21f, 0.475f, 0.0f);							// ドラゴンの名前変更ボタンの矢印の表示
	public static readonly Vector3 EGG_STORAGE_POSITION = new Vector3(88f, 182f, 0f);										// 卵の保管庫ボタンの表示

	/// <summary>
	/// Static, so it outlives any one MainGUI instance; once AutoStarterPack sets it, later runs of
	/// that coroutine exit at once.
	/// </summary>
	private static bool autoStarterShown = false;

	/// <summary>
	/// 図鑑に登録されたドラゴンの詳細データを全部設定する
	/// </summary>
	private IEnumerator SetDinosaurCollections()
	{
		// 図鑑に登録されたレベル
		int[] dc = DinosaurLib.DApiReceiverData.playerData.dinosaurCollections;
		// Each read is followed by a one-frame yield, and so is each filled entry below, so the
		// work is spread over frames.
		yield return null;

		// 図鑑の詳細データ
		DinosaurLib.DinosaurData[] dcDetail    = DinosaurLib.DApiReceiverData.playerData.dinosaurCollectionDetails;
		yield return null;

		// 所持しているドラゴンのデータ
		IEnumerable<DinosaurLib.DinosaurData> dinosaurDatas = DinosaurLib.DApiReceiverData.dinosaurDatas;
		yield return null;

		// Index i holds the registered collection level for dinosaurMasId i+1, and 0 means not
		// registered. Only registered entries with no detail yet are filled. dcDetail must be at
		// least as long as dc.
		for ( int i = 0; i < dc.Length; ++i )
		{
			if ( 0 < dc[i] && (dcDetail[i] == null) )
			{
				int dinosaurMasId = (i + 1);

				// 所持しているドラゴンから同じIDのものを検索する
				DinosaurLib.DinosaurData tmp	= dinosaurDatas.FirstOrDefault( (DinosaurLib.DinosaurData x) => { return (x.dinosaurMasId == dinosaurMasId); } );

				// An owned dragon is used only when its level from exp is at least the registered
				// level. For example, registered level 5 with an owned level-7 dragon copies the
				// owned stats, while an owned level-3 dragon falls back to master data.
				DinosaurLib.DinosaurData dino;
				// 所持しているドラゴンが図鑑のレベル以上ならそのデータを使う
				if ( (tmp != null) && (dc[i] <= Dinosaur.CalcDinosaurLv( tmp.exp )) )
				{
					// そのままにする
					dino						= new DinosaurLib.DinosaurData();
					dino.dinosaurMasId			= tmp.dinosaurMasId;			// DinosaurMasterテーブルID
					dino.exp					= tmp.exp;						// 累積獲得経験値
					dino.dinosaurBattleData		= new DinosaurLib.DinosaurBattleData();
					dino.dinosaurBattleData.strength = tmp.dinosaurBattleData.strength;
					dino.dinosaurBattleData.def      = tmp.dinosaurBattleData.def;
					dino.dinosaurBattleData.heal	 = tmp.dinosaurBattleData.heal;
					dino.dinosaurBattleData.attack	 = tmp.dinosaurBattleData.attack;
				}
				else
				{
					dino				= new DinosaurLib.DinosaurData();

					// マスターデータから作成する
					dino.dinosaurMasId		= dinosaurMasId;
					// Exp is rebuilt from the level as (level-1)*4, so level 5 gives 16; the
					// level-1 branch gives the same 0 the formula would.
					dino.exp				= ( dc[i] == 1 ) ? 0 : (dc[i] - 1) * 4;				// レベルでずれがあるので修正

					dino.dinosaurBattleData = new DinosaurLib.DinosaurBattleData();
					DinosaurLib.MasterDinosaur masDino = Dinosaur.GetMasterData( dinosaurMasId );
					dino.dinosaurBattleData.strength = masDino.strength;
					dino.dinosaurBattleData.attack = masDino.attack;
					dino.dinosaurBattleData.def = masDino.def;
					dino.dinosaurBattleData.heal = masDino.heal;

					// Stats start from the master base values and gain each per-level increment
					// level-1 times; for example, level 4 with lvUpAttack 3 adds 9 attack.
					int num = 0;
					// レベルアップで上昇する分のパラメータを加算
					for ( int lvCnt = 1; lvCnt < dc[i]; ++lvCnt )
					{
						num = masDino.lvUpStrength;
						dino.dinosaurBattleData.strength += num;

						num = masDino.lvUpAttack;
						dino.dinosaurBattleData.attack += num;

						num = masDino.lvUpDef;
						dino.dinosaurBattleData.def += num;

						num = masDino.lvUpHeal;
						dino.dinosaurBattleData.heal += num;
					}
				}
				// dcDetail refers to this same array, so the entry is now non-null and a later run
				// skips this index.
				DinosaurLib.DApiReceiverData.playerData.dinosaurCollectionDetails[i] = dino;
				yield return null;
			}
		}
	}

	/// <summary>
	/// TapJoy & AppsFlyer共通項目 ユーザーデータ設定メソッド
	/// </summary>
	private void FiveRocksSetPlayerData()
	{
		/* 5rocks TapJoy */
		// ユーザーID
		Tapjoy.SetUserID( AccountManager.GetStoragePlayerId().ToString() );
		// The same stored player id is sent as the user id to Tapjoy, AppsFlyer and Firebase
		// Analytics, so all three report one user.
		AppsFlyerManager.setCustomerUserID( AccountManager.GetStoragePlayerId().ToString() );
		Firebase.Analytics.FirebaseAnalytics.SetUserId( AccountManager.GetStoragePlayerId().ToString() );

		// フレンド数
		Tapjoy.SetUserFriendCount( FriendUtil.GetFriendCount() );

		// クリアエリアID
		Tapjoy.SetUserCohortVariable( 1, string.Format( "ClearArea:{0}", DinosaurLib.DApiReceiverData.playerData.clearAreaId ) );
		// ユーザーレベル
		Tapjoy.SetUserLevel( CalcPlayerLv.CalcLv() );
		// チュートリアル中かどうか
		if ( TutorialController.InTutorialNow() )
		{
			Tapjoy.SetUserCohortVariable( 2, "TutorialIng" );
		}
		else
		{
			Tapjoy.SetUserCohortVariable( 2, "TutorialEnd" );
		}


		// 開始日から何日間プレイしてるか
		Tapjoy.SetUserCohortVariable( 3, string.Format( "Days:{0}", CalInstallDays() ) );

	}

	/// <summary>
	/// Returns days played, counting the start day as day 1. If levelUpTime[0] equals
	/// DateTime.FromBinary(0), no start is recorded and the result is 1. Otherwise the elapsed PST
	/// seconds are divided by OneDaySec and truncated, so 2.5 days gives 2 and a result of 3.
	/// </summary>
	private int CalInstallDays()
	{
		int userDays = 0;
		// 0番目に開始日時が入っている
		if ( DinosaurLib.DApiReceiverData.playerData.levelUpTime[0] != DateTime.FromBinary(0) )
		{
			// 現在のアメリカ時間 - 開始日時のアメリカ時間
			float calc = (float)( DinoDateTime.GetDinosaurPstTime(false) - DinosaurLib.DApiReceiverData.playerData.levelUpTime[0] ).TotalSeconds;
			userDays = (int)calc / DinoDateTime.OneDaySec;
		}
		userDays += 1;
		
		return userDays;
	}


    /// <summary>
    /// Shows a retry dialog on any result code other than RECEV_OK, and only while this object's
    /// root GameObject is active.
    /// </summary>
    private void RecieveSendTransactionData(DinosaurLib.DApiAccessResult result)
    {
        if (result.code != DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK)
        {
            if (this.gameObject.transform.root.gameObject.activeSelf)
            {
                SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("NetworkTitle"), Localization.Get("TryAgainReceptionText"),false, PlayerDataSendErrorReturnTips);
            }
        }
    }

    // balance:取得したコインの量 このメソッド実行時には、balanceぶんのコインがサーバーに保存されている
    private void CurrencyBalance(string currencyName, int balance)
    {
        DebugPlayMode.Log(string.Format("CurrencyBalance currencyName:{0} balance:{1}", currencyName, balance));

        // Zero or negative balances do nothing: nothing is logged or spent and _balance keeps its
        // old value.
        if (balance > 0)
        {
            // Reuses the DApiAccess component on this GameObject, or adds one if none exists, to
            // send the action log.
            DinosaurLib.DApiAccess dapiAccess = this.gameObject.GetComponent<DinosaurLib.DApiAccess>();
            if (dapiAccess == null)
            {
                dapiAccess = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
            }
            StartCoroutine(dapiAccess.SetUserActionLog("CurrencyBalance", "CurrencyBalance point:" + balance));

            Tapjoy.SpendCurrency(balance);

            // Kept for SpendCurrency, which credits this stored amount rather than its own balance
            // argument.
            _balance = balance;
        }
    }

    // balance:使用後のコインの量
    private void SpendCurrency(string currencyName, int balance)
    {
        DebugPlayMode.Log(string.Format("SpendCurrency currencyName:{0} balance:{1}", currencyName, balance));

        DinosaurLib.DApiAccess dapiAccess = this.gameObject.GetComponent<DinosaurLib.DApiAccess>();
        if (dapiAccess == null)
        {
            dapiAccess = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
        }
        StartCoroutine(dapiAccess.SetUserActionLog("CurrencyBalance", "CurrencyBalance SpendCurrency point:" + balance));
        // Here balance matters only as a -1 check, and the jewels added are the stored _balance.
        // tapjoyAwardFlag 1 credits jewels and shows a reward dialog, 0 writes only a reset log,
        // and any other flag does nothing more.
        if (balance != -1 && DinosaurLib.DApiReceiverData.playerData.tapjoyAwardFlag == 1)
        {
            // 取得したコインをジュエルに加算
            DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels += _balance;
            // ジュエル加算の記録
            EffectMeasureManager.AddJewelAddData(0, EffectMeasureManager.JewelAddKind.TapjoyVirtualCurrency, _balance);

            // The player data save is skipped during the tutorial, which leaves the jewel change
            // local for now.
            if (!TutorialController.InTutorialNow())
            {
                AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
            }
            
            SetMovieRewardDialog(_balance);
        }
        else if (balance != -1 && DinosaurLib.DApiReceiverData.playerData.tapjoyAwardFlag == 0)
        {
            StartCoroutine(dapiAccess.SetUserActionLog("CurrencyBalance", "CurrencyBalance SpendCurrency reset"));
        }
    }

	/// <summary>
	/// リーグドラゴンガチャ報酬受け取るダイアログ
	/// </summary>
	public void SetLeaguePrizeDragonDialog(DinosaurLib.GiftReceiveData data)
	{
		// GiftCheckNo(true) is set before the dialog opens and cleared in CallBackSendGiftListNow,
		// so it covers the whole receive flow.
		GiftManager.GetGiftManager().GiftCheckNo( true );

		SetOpenDialog();
		StartCoroutine(IEnumeratorLeaguePrizeDragonDialog(data));
	}

	IEnumerator IEnumeratorLeaguePrizeDragonDialog(DinosaurLib.GiftReceiveData data)
	{
		// The dialog opens 0.5 s after the request, through this coroutine.
		yield return new WaitForSeconds( 0.5f );

		// CallbackLeaguePrizeDragonDialog reads giftId from this shared field when the player
		// finishes the dialog.
		_leagueGift = data;

		particleCameraSize1.enabled = false;

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/LeaguePrizeDragonDialog")) as GameObject;
		SetDialogPostion(dialog);
		var lpdd = dialog.GetComponent<LeaguePrizeDragonDialog>();
		lpdd.SetParticleCamera(particleCamera);
		lpdd.Initalize(data.acqEgg, data.aValue, CallbackLeaguePrizeDragonDialog);
	}

	/// <summary>
	/// Receives the chosen dragon id from the league or guild dragon dialog.
	/// </summary>
	private void CallbackLeaguePrizeDragonDialog(int dragonId)
	{
		// Creates the storage egg list on first use, adds the egg locally and refreshes the
		// storage count before the gift id is sent to the server.
		if(DinosaurLib.DApiReceiverData.playerData.havingStorageEggs == null) DinosaurLib.DApiReceiverData.playerData.havingStorageEggs = new List<int>();
		DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Add(dragonId);
		SetEggStorageNumber();

		GiftManager.GetGiftManager().SetSendGiftListCallBack(CallBackSendGiftListNow);
		GiftManager.GetGiftManager().SendGiftListNow( _leagueGift.giftId );

		DestroyFireWork();
	}


    /// <summary>
    /// b reports whether the gift send succeeded. On failure the save is skipped, but the callback
    /// and GiftCheckNo are still cleared, so the busy state is always released.
    /// </summary>
    public void CallBackSendGiftListNow(bool b)
    {
        if (b)
        {
            if (!TutorialController.InTutorialNow())
            {
                AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
            }
        }
		GiftManager.GetGiftManager().DeleteSendGiftListCallBack();
		GiftManager.GetGiftManager().GiftCheckNo( false );
    }

	// リーグボタンの有効化判定
	void LeagueEntryCheck()
	{
		// Changes the league button only from player level 8 upward. The color messages go only to
		// an active button, and the collider checks make them fire only when the enabled state
		// actually changes.
		if (8 <= CalcPlayerLv.CalcLv())
		{
			RankingButtonSetActive(true);
			if (_leagueRankingButton.activeSelf)
			{
				_leagueRankingButton.SendMessage("InitColorRegister", new Color(1, 1, 1, 1f));
			}

			// With leagueInfo present, the collider is enabled and the ranking point shows only
			// during an arena season; without it, the collider is disabled.
			if (DinosaurLib.DApiReceiverData.leagueInfo != null)
			{
				if (!_leagueRankingButton.GetComponent<Collider>().enabled)
				{
					_leagueRankingButton.GetComponent<Collider>().enabled = true;

					if (_leagueRankingButton.activeSelf)
					{
						_leagueRankingButton.SendMessage("ChangeColor", false);
					}
				}

				if(ArenaManager.IsArenaSeason() == true)
				{
					_leagueRankingPoint.SetActive(true);
				}
				else
				{
					_leagueRankingPoint.SetActive(false);
				}

			}
			else
			{
				if (_leagueRankingButton.GetComponent<Collider>().enabled)
				{
					_leagueRankingButton.GetComponent<Collider>().enabled = false;

					if (_leagueRankingButton.activeSelf)
					{
						_leagueRankingButton.SendMessage("ChangeColor", true);
					}
				}
			}

		}
	}

	/// <summary>
	/// リーグ賞品ダイアログ
	/// </summary>
	public void SetLeaguePrizeDialog(DinosaurLib.GiftReceiveData data)
	{
		SetOpenDialog();
		_leagueGift = data;
		GiftManager.GetGiftManager().GiftCheckNo( true );

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/LeaguePrizeDialog")) as GameObject;
		SetDialogPostion(dialog);
		dialog.GetComponent<LeaguePrizeDialog>().Initalize(data.aValue, data, CallbackLeaguePrizeDialog);
	}

	/// <summary>
	/// Unlike the dragon flow, nothing is added locally here; only the gift id is sent.
	/// </summary>
	void CallbackLeaguePrizeDialog()
	{
		GiftManager.GetGiftManager().SetSendGiftListCallBack(CallBackSendGiftListNow);
		GiftManager.GetGiftManager().SendGiftListNow(_leagueGift.giftId);
	}

	/// <summary>
	/// ギルドリーグ賞品ダイアログ
	/// </summary>
	public void SetGuildLeaguePrizeDialog(DinosaurLib.GiftReceiveData data)
	{
		SetOpenDialog();
		_leagueGift = data;
		GiftManager.GetGiftManager().GiftCheckNo( true );

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/GuildLeaguePrizeDialog")) as GameObject;
		SetDialogPostion(dialog);
		// The guild version passes bValue where the league version passes aValue, and both share
		// CallbackLeaguePrizeDialog.
		dialog.GetComponent<GuildLeaguePrizeDialog>().Initalize(data.bValue, data, CallbackLeaguePrizeDialog);
	}

	/// <summary>
	/// ギルドドラゴン報酬受け取るダイアログ
	/// </summary>
	public void SetGuildPrizeDragonDialog(DinosaurLib.GiftReceiveData data)
	{
		GiftManager.GetGiftManager().GiftCheckNo(true);

		SetOpenDialog();
		StartCoroutine(IEnumeratorGuildPrizeDragonDialog(data));
	}

	IEnumerator IEnumeratorGuildPrizeDragonDialog(DinosaurLib.GiftReceiveData data)
	{
		yield return new WaitForSeconds( 0.5f );

		_leagueGift = data;

		particleCameraSize1.enabled = false;

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/GuildPrizeDragonDialog")) as GameObject;
		SetDialogPostion(dialog);
		var gpdd = dialog.GetComponent<GuildPrizeDragonDialog>();
		gpdd.SetParticleCamera(particleCamera);
		// Shares the league dragon callback, so a guild dragon egg also goes into storage and the
		// same _leagueGift id is sent.
		gpdd.Initalize(data.acqEgg, data.aValue, CallbackLeaguePrizeDragonDialog);
	}

	/// <summary>
	/// アリーナローカル通知
	/// </summary>
	public void ArenaLocalNotification()
	{
		bool isArenaSeason = ArenaManager.IsArenaSeason();

		if(isArenaSeason == true)
		{
			// Seconds left until the league end time. A past end time is negative and leaves the
			// existing notification untouched.
			int date = (int)(DinosaurLib.DApiReceiverData.leagueInfo.infoBase.endDatetime - DinoDateTime.GetDinosaurPstTime(false)).TotalSeconds;
			if (0 <= date)
			{
				// Cancelling before setting keeps a single pending end notification; outside a
				// season it is only cancelled.
				NotificationSetting.CancelLocalArenaGlobalEndKeyNotification();
				NotificationSetting.SetLocalArenaGlobalEndKeyNotification(date);
			}
		}
		else
		{
            NotificationSetting.CancelLocalArenaGlobalEndKeyNotification();
		}
	}

    /// <summary>
    /// アランの館演出発火
    /// </summary>
    public void ShowMelranorTutorialDialog()
    {
        particleCameraSize1.enabled = false;
        SetOpenDialog();
        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/MelranorMansionBuildingFinish")) as GameObject;
        SetDialogPostion(dialog);
        var am = dialog.GetComponent<MelranorMansionBuildingFinish>();
        am.SetParticleCamera(particleCamera);
        am.Initalize(MelranorMansionBuildingFinish.SelectType.MelranorMansion, CallbackMelranorMansionBuildingFinish);

        // Every listed ticket id is granted locally after the dialog has been created, then the
        // storage count is refreshed.
        foreach (int giftTicketId in DinosaurLib.DApiReceiverData.MelranorMansionBuildingFinishItems)
        {
            TicketUtil.addTicket(giftTicketId);
        }
        SetEggStorageNumber();
        AppsFlyerManager.TrackEvent("melranor_mansion_finish", "1", 1);
        FirebaseManager.LogEvent("melranor_mansion_finish");
    }

    // アランの館演出終了
    void CallbackMelranorMansionBuildingFinish()
    {
        DestroyFireWork();
    }

    /// <summary>
    /// 錬金装置演出発火
    /// </summary>
    public void ShowSeineGeneratingBuildingFinishDialog()
    {
        particleCameraSize1.enabled = false;
        SetOpenDialog();
        // The Seine building reuses the MelranorMansionBuildingFinish prefab and tells the two apart
        // by SelectType.
        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/MelranorMansionBuildingFinish")) as GameObject;
        SetDialogPostion(dialog);
        var seineGeneratingBuilding = dialog.GetComponent<MelranorMansionBuildingFinish>();
        seineGeneratingBuilding.SetParticleCamera(particleCamera);
        seineGeneratingBuilding.Initalize(MelranorMansionBuildingFinish.SelectType.SeineGenerating, CallbackSeineGeneratingBuildingFinish);

        AppsFlyerManager.TrackEvent("seine_generating_finish", "1", 1);
        FirebaseManager.LogEvent("seine_generating_finish");
    }

    // 錬金装置演出終了
    void CallbackSeineGeneratingBuildingFinish()
    {
        DestroyFireWork();
    }

    void OpenRightIcon()
    {
	}
	
	

	/// <summary>
	/// 友達招待プレゼントダイアログ
	/// </summary>
	public void SetInviteFriendRewardDialog(DinosaurLib.GiftReceiveData data, int side)
	{
		SetOpenDialog();

		_inviteGift = data;

		Debug.Log("giftId: " + _inviteGift.giftId);
		Debug.Log("acqJewel: " + _inviteGift.acqJewel);

		// Jewels are credited locally as soon as the dialog opens; the server hears of the gift
		// only when the callback sends its id.
		GiftManager.GetGiftManager().GiftCheckNo(true);

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/InviteFriendRewardDialog")) as GameObject;
		SetDialogPostion(dialog);

		// 受け取ったジュエルを加算
		DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels += _inviteGift.acqJewel;
		// side 1 is recorded as the inviting sender, and any other value as the receiver.
		var fType = (side == 1) ? EnumFriend.FriendInviteSender : EnumFriend.FriendInviteReciver;
		EffectMeasureManager.AddJewelAddData((int)fType, EffectMeasureManager.JewelAddKind.FriendInvite, _inviteGift.acqJewel);

		var invitReward = dialog.GetComponent<InviteFriendRewardDialog>();
		invitReward.SetParticleCamera(particleCamera);
		invitReward.Initalize(_inviteGift, CallbackInviteFriendRewardDialog, side);
	}

	/// <summary>
	/// 友達招待プレゼントダイアログのコールバック
	/// </summary>
	private void CallbackInviteFriendRewardDialog()
	{
		GiftManager.GetGiftManager().SetSendGiftListCallBack(CallBackSendGiftListNow);
		GiftManager.GetGiftManager().SendGiftListNow(_inviteGift.giftId);
	}



	/// <summary>
	/// 友達招待受け取るダイアログ設定用メソッド
	/// </summary>
	private void SetFriendInviteAccessDialog()
	{
		// ただのダイアログなので複数表示しない
		var fiad = _mainGUI.GetComponent<FriendInviteAccessDialog>();
		if (fiad != null)
		{
			return;
		}

		SetOpenDialog();

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/FriendInviteAccessDialog")) as GameObject;
		SetDialogPostion(dialog);
		dialog.GetComponent<FriendInviteAccessDialog>().Initialize(CallbackFriendInviteAccessDialog);
	}

	/// <summary>
	/// 友達招待受け取るダイアログ確認メソッド
	/// </summary>
	private void CheckFriendInviteAccessDialog()
	{
		// Does nothing until map objects have loaded, then starts ActionManager and shows the
		// dialog while friendInviteAccess is false.
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
		{
			return;
		}
		if (DinosaurLib.DApiReceiverData.playerData.friendInviteAccess == false) {

			ActionManager.Start();
			this.SetFriendInviteAccessDialog();
		}
	}
	private void CallbackFriendInviteAccessDialog(bool yes)
	{
		// Only a yes answer opens the social page on the friend-invite tab.
		if (yes == true)
		{
			// ソーシャルページ表示
			StartCoroutine(SetSocialPage(SocialCategoryTab.TAB.FriendInvite));
		}
	}

    public void SetJewelPackSelector()
    {
        SetOpenDialog();
        GameObject go = Instantiate(Resources.Load("Prefab/Dialog/JewelPackSelectionDialog")) as GameObject;
        SetDialogPostion(go);
        go.GetComponent<JewelPackSelectionDialog>().Initialize();
    }

	/// <summary>
	/// selection is optional and is passed on to JewelPackDialog unchanged, with null as the third
	/// argument.
	/// </summary>
	public void SetJewelPackDialog( MasterJewelPack data, JewelPackSelectionDialog selection = null )
	{
        SetOpenDialog();
		GameObject go = Instantiate( Resources.Load<GameObject>("Prefab/Dialog/JewelPackDialog") );
        SetDialogPostion( go );
		go.GetComponent<JewelPackDialog>().Initalize( data, selection, null );
	}

    /// <summary>
    /// 初回起動かどうか
    /// </summary>
    public static bool FirstTimeOpen
    {
        get
        {
            return firstTimeOpen;
        }
        // Only AutoStarterPack in this class sets it, when it finds the tutorial running; being
        // static, it then stays true.
        private set
        {
            firstTimeOpen = value;
        }
    }

	private static bool firstTimeOpen = false;

	/// <summary>
	/// 自動でのStarterPack表示
	/// </summary>
	/// <returns></returns>
	private IEnumerator AutoStarterPack()
	{
		if (autoStarterShown)
		{
			yield break;
		}

		// Polls every 0.5 s until map objects have loaded.
		while (true)
		{
			if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			{
				yield return new WaitForSeconds(0.5f);
				continue;
			}
			break;
		}

		// チュートリアルかどうか
		TutorialController.CheckTutorialStatus();

		// Being in the tutorial at this point marks the session as a first play.
		if (!FirstTimeOpen && TutorialController.InTutorialNow())
		{
			FirstTimeOpen = true;
		}

		var itemInfo = LimitedTimeManager.GetPackPriceInfo();

		// If no starter pack is enabled and this is not a first play, the flag is set and nothing
		// is shown.
		if (!LimitedTimeManager.IsEnableStarterPack(itemInfo) && !FirstTimeOpen)
		{
			autoStarterShown = true;
			yield break;
		}

		// 初プレイ時のみ通知をおくタイミングをルーズにする
		if (FirstTimeOpen)
		{
			// この時チュートリアル中だったらストップしちゃうよ
			while (TutorialController.InTutorialNow())
			{
				yield return null;
			}
            
            // パック情報を再取得
            itemInfo = LimitedTimeManager.GetPackPriceInfo();
			while (true)
			{
                // The first-play dialog waits, rechecking every 0.25 s, until no dialog is open
                // and the player holds no jewels.
                if (Dialog.dialogCount > 0 || DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels > 0)
				{
					yield return new WaitForSeconds(0.25f);
                }
				else
				{
					// The static flag is checked again because another run may have shown the
					// dialog during the wait.
					if (autoStarterShown)
					{
						yield break;
					}
					else
					{
						// ここにダイアログ発生出来る
						yield return new WaitForSeconds(1f);

						// 最初なので違うダイアログを出す
						autoStarterShown = true;

						SetValuesDialog();
						yield break;
					}
				}
			}
		}
		else
		{
			// The flag is set before the 1 s wait, so other runs exit early instead of also
			// showing the pack.
			autoStarterShown = true;
			yield return new WaitForSeconds( 1f );

			while(true)
			{
				// Waits in 0.1 s steps until no dialog is open, then opens the limited-time dialog
				// with the pack's remaining time.
				if (Dialog.dialogCount > 0)
				{
					yield return new WaitForSeconds( 0.1f );
					continue;
				}
				else
				{
					GetMainGUI().SetLimitedDialog( LimitedTimeManager.GetStartPackRemainingTimeLeft(itemInfo) );
					break;
				}
			}
		}
	}

	/// <summary>
	/// Opens ValuesDialog from its prefab and positions it.
	/// </summary>
	private void SetValuesDialog()
	{
		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/ValuesDialog")) as GameObject;
		SetDialogPostion(dialog);
		dialog.GetComponent<ValuesDialog>().Initalize();
	}
}
