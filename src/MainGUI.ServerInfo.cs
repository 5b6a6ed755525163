/*
 * Sends server requests and handles their replies for guild, league, daily bonus and friend data,
 * and drives the first-run tutorial prompts on the main screen. Most requests use a DApiAccess
 * component added to this game object and given, through SetSendMsg, the name of a receiver method
 * here that takes a DApiAccessResult. The receivers check the result and write flags into
 * GuildManager or data into DApiReceiverData. CheckTutorialID reads the current tutorial event
 * together with TutorialController.tutorialCount to decide which arrow and text to show and when
 * to advance. OnTapTutorial closes the final tutorial message and records the end of the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;
using ArenaBattle;

public partial class MainGUI : MonoBehaviour
{
	#region ギルドイベント関連API

	/// <summary>
	/// ギルドイベントの宝箱を開けられるか確認
	/// </summary>
	void CheckCanOpenTreasureReceiver(DinosaurLib.DApiAccessResult p)
	{
		// The code and message are logged before any branch, so failed replies also appear in the
		// log.
		string strLog = string.Format("CheckCanOpenTreasureReceiver code:{0} p:{1}", p.code, p.msg);
        DebugPlayMode.Log(strLog);

		// Starts false, so a non-zero code or an empty payload clears canOpenTreasureFlg instead
		// of keeping the old value.
		bool tmpCanOpenFlg = false;
        if (p.code == 0)
        {
			if(p.apiObjData != null)
			{
				// The payload is cast to GuildTreasureInfo, the type this receiver expects for
				// this request.
				DinosaurLib.GuildTreasureInfo guildTreasureInfo = (DinosaurLib.GuildTreasureInfo)p.apiObjData;
				tmpCanOpenFlg = GuildManager.CheckTreasureOpen(guildTreasureInfo);
			}
        }

		// Written on every reply, success or not.
		GuildManager.canOpenTreasureFlg = tmpCanOpenFlg;
	}

	/// <summary>
	/// アプリ起動時にギルドイベントやっているか確認するだけのチェック
	/// </summary>
	void CheckTreasureEventInSession()
	{
		// 起動時に不参加を選んでいるとイベント中表示をしないフラグ
		if(GuildManager.CheckTreasureEventConfirmed())
		{
			// Once the confirmation check passes, the event flag stays off even during the
			// treasure season.
			GuildManager.treasureEventFlg = false;
		}
		else
		{
			// Otherwise the flag simply follows whether the current time is in the treasure
			// season.
			GuildManager.treasureEventFlg = GuildManager.IsGuildTreasureSeason();
		}
	}

	#endregion

	#region お知らせ関連API

	/// <summary>
	/// 読んでいない新着メッセージがあるかチェック
	/// </summary>
	public void CheckNewTimeLineMessage()
	{
		// ギルドに所属しているかチェック
		if(GuildManager.guildBaseInfo == null || GuildManager.guildBaseInfo.id == 0)
		{
			// With no guild, meaning null info or id 0, the flag is cleared and the method returns
			// before any request is sent.
			GuildManager.newTimeLineMessageFlg = false;

			DebugPlayMode.Log("[Debug]SetGuildExclamation:ギルド未所属で非表示");
			return;
		}

		// ステータスが「参加中」以外は非表示
		int my_no = DApiReceiverData.playerData.playerNo;
		// A member whose status is not joined also gets the flag cleared and no request.
		if(!GuildManager.IsStatusJoin(my_no))
		{
			GuildManager.newTimeLineMessageFlg = false;

			DebugPlayMode.Log("[Debug]SetGuildExclamation:ステータス未所属で非表示");
			return;
		}

		// API開始
		if(daCheckNewTimeLineMessage == null)
		{
			// The component is created once and reused on later calls. Its receiver is set only
			// here, because this component serves only this callback.
			daCheckNewTimeLineMessage = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			daCheckNewTimeLineMessage.SetSendMsg(gameObject, "GetGuildTimeLineUpdateCallback");
		}

		// The reply arrives in GetGuildTimeLineUpdateCallback, which sets newTimeLineMessageFlg.
		StartCoroutine(daCheckNewTimeLineMessage.GetGuildTimeLineUpdate(GuildManager.guildBaseInfo.id));
	}

	/// <summary>
	/// 新着メッセージがあるか確認
	/// </summary>
	void GetGuildTimeLineUpdateCallback(DinosaurLib.DApiAccessResult p)
	{
		string strLog = string.Format("GetGuildTimeLineUpdateCallback code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(strLog);

		// Starts false, so an error or empty payload hides the new-message mark.
		bool tmpFlg = false;
		if (p.code == 0)
		{
			if(p.apiObjData != null)
			{
				DinosaurLib.GuildTimeLineUpdateData guildTimeLineUpdateData = (DinosaurLib.GuildTimeLineUpdateData)p.apiObjData;
				
				int my_no		= DApiReceiverData.playerData.playerNo;
				// Only roles 1 and 2 also have the admin timeline compared below.
				int my_role		= GuildManager.GetUserRole(my_no);
				DateTime viewTime = GuildManager.GetMessageViewTime();
				
				DebugPlayMode.Log("[Debug]messageViewTime:" + viewTime);
				DebugPlayMode.Log("[Debug]data.timeLineUpdate:" + guildTimeLineUpdateData.timeLineUpdate);
				DebugPlayMode.Log("[Debug]data.timeLineAdminUpdate:" + guildTimeLineUpdateData.timeLineAdminUpdate);
				if(my_role == 1 || my_role == 2)
				{
					// Seconds from the last viewed time to the admin update time. A positive value
					// means an update came after viewing. For example, an update at 10:00:30
					// against a view at 10:00:00 gives 30, so the flag is set.
					float admin_sec = (float)(guildTimeLineUpdateData.timeLineAdminUpdate - viewTime).TotalSeconds;
					if(0.0f < admin_sec)
					{
						tmpFlg = true;
					}
				}
				
				// 管理者アラートが出ていない時
				if(!tmpFlg)
				{
					// The normal timeline is compared only when the admin check has not already
					// set the flag, using the same positive-seconds rule.
					float send_sec = (float)(guildTimeLineUpdateData.timeLineUpdate - viewTime).TotalSeconds;
					if(0.0f < send_sec)
					{
						tmpFlg = true;
					}
				}
			}
		}

		// Written on every reply, so an error clears a previously set mark.
		GuildManager.newTimeLineMessageFlg = tmpFlg;
	}

	/// <summary>
	/// 読んでいないギルドメール（フレンド申請）がないかチェック
	/// </summary>
	private void CheckNewFriendMessage()
	{
		// The player number is read before the component is created, so an unset playerData would
		// fail here.
		int my_no = DApiReceiverData.playerData.playerNo;
		
		// API開始
		if(daCheckNewFriendMessage == null)
		{
			// Created once and reused, with its receiver fixed at creation, as with the timeline
			// check.
			daCheckNewFriendMessage = gameObject.AddComponent<DinosaurLib.DApiAccess>();
			daCheckNewFriendMessage.SetSendMsg(gameObject, "NewFriendMessageReceiver");
		}

		StartCoroutine(daCheckNewFriendMessage.GetFriendMessage(my_no));
	}

	void NewFriendMessageReceiver(DinosaurLib.DApiAccessResult p)
	{
		string strLog = string.Format("NewFriendMessageReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(strLog);

		bool flg = false;
		if (p.code == 0)
		{
			if(p.apiObjData != null)
			{
				// The list is stored in GuildManager first, and then GuildManager is asked whether
				// it contains an unread message.
				List<FriendMessageInfo> result = (List<FriendMessageInfo>)p.apiObjData;
				GuildManager.SetGuildFriendMessageLines(result);
				flg = GuildManager.CheckNewFriendMessage();
			}
		}

		// Written on every reply, so an error or empty payload clears the flag.
		GuildManager.newFriendMessageFlg = flg;
	}
	#endregion

	#region リーグ情報

	/// <summary>
	/// リーグ情報の取得
	/// </summary>
	void GetLeagueInfo()
	{
		// daCommon is shared by GetLeagueInfo and ReloadLeagueInfoCoroutine.
		if(daCommon == null)
		{
			daCommon = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		}

		// The receiver name is set on every call because the reload path points the same shared
		// component at a different callback.
		daCommon.SetSendMsg(gameObject, "GetLeagueInfoCallback");
		StartCoroutine(daCommon.GetLeagueInfo(AccountManager.GetStoragePlayerId()));
	}

	/// <summary>
	/// Becomes true only in GetLeagueInfoCallback after a reply with a payload. The reload path
	/// never sets it.
	/// </summary>
	public bool IsLeagueInfoLoaded
	{
		get
		{
			return leagueLoaded;
		}
	}

	/// <summary>
	/// リーグ情報取得コールバック
	/// </summary>
	void GetLeagueInfoCallback(DinosaurLib.DApiAccessResult p)
	{
		// Only the payload is checked, not p.code. A null payload skips every step below and
		// leaves leagueLoaded unchanged.
		if (p.apiObjData != null)
		{
			LeagueInfo info = (LeagueInfo)p.apiObjData;
			
			// 情報を格納
			DinosaurLib.DApiReceiverData.leagueInfo = info;
			// The info is stored in DApiReceiverData first, and then the follow-up steps run in
			// this order.
			SetLeaguePoint();

			// リーグ情報からリーグ起動ログダイアログの表示
			SetLeagueStartUpLogDialog();

			// バトル挑戦上限を超えているかチェック
			CheckLeagueChange();

			// リーグの状態変化をチェックして必要ならデータを保存
			LeagueEntryCheck();

			// ギルド宝箱を開けられるか取得
			CheckCanOpenTreasure();

			// 目標リスト取得
			GoalsDirector.SetActiveGoalList();

			// The follow-up steps run only for a reply with a payload, and this flag is set the
			// same way.
			isRightIconFlag = true;

			// Set after all the follow-up calls have returned, so IsLeagueInfoLoaded is still
			// false while they run.
			leagueLoaded = true;
		}

		// Logged after processing, including replies without a payload.
		string logstr = string.Format("GetLeagueInfoCallback code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(logstr);
	}

	/// <summary>
	/// リーグ情報のリロード
	/// </summary>
	public void ReloadLeagueInfo()
	{
		// Public entry point that only starts the coroutine, so callers need not be coroutines.
		StartCoroutine(ReloadLeagueInfoCoroutine());
	}

	/// <summary>
	/// リーグ情報のリロード
	/// </summary>
	IEnumerator ReloadLeagueInfoCoroutine()
	{
		// The shared component is created on first use by whichever path runs first.
		if(daCommon == null)
		{
			daCommon = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		}
		
		// Points the shared component at the reload receiver. A later GetLeagueInfo call switches
		// it back.
		daCommon.SetSendMsg(gameObject, "ReloadLeagueInfoCallback");
		// yield return waits until the request coroutine finishes, so MainPageEnabled starts only
		// after the reply has been handled.
		yield return StartCoroutine(daCommon.GetLeagueInfo(AccountManager.GetStoragePlayerId()));

		// 返答が来たらメインページを設定
		StartCoroutine(MainPageEnabled(false));
	}

	/// <summary>
	/// リーグ情報のリロードコールバック
	/// </summary>
	void ReloadLeagueInfoCallback(DinosaurLib.DApiAccessResult p)
	{
		// The reload does only part of the startup work: it stores the info, sets the points and
		// checks the entry. It does not show the startup dialog, check the treasure or the goals,
		// or set leagueLoaded.
		if (p.apiObjData != null)
		{
			LeagueInfo info = (LeagueInfo)p.apiObjData;
			
			// 情報を格納
			DinosaurLib.DApiReceiverData.leagueInfo = info;
			SetLeaguePoint();

			// リーグの状態変化をチェックして必要ならデータを保存
			LeagueEntryCheck();
		}
	
		string logstr = string.Format("ReloadLeagueInfoCallback code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(logstr);
	}
	#endregion

	#region デイリーボーナス

	/// <summary>
	/// デイリーボーナス情報初期化チェック処理
	/// </summary>
	private void ResetDailyBonus()
	{
		// The master info may be null, which is checked below. playerData is read without a check.
		DinosaurLib.DailyBonusInfo tmpMasterInfo = DinosaurLib.DApiReceiverData.masterDailyBonusInfo;
		DinosaurLib.DailyBonusData playerInfo = DinosaurLib.DApiReceiverData.playerData.dailyBonusData;
		
		// デイリーボーナスのリセットチェック
		bool bResetCount = false;
		DateTime pstTime = DinoDateTime.GetDinosaurPstTime();

		// 管理DBにボーナスIDの登録があり
		// 前回操作分とボーナスIDが異なればリセット
		if(tmpMasterInfo != null && tmpMasterInfo.id != playerInfo.bonusId)
		{
			// Resets only when a master bonus exists and its id differs from the player's. For
			// example, master id 5 with player id 4 leads to a reset to id 5 with count 0.
			bResetCount = true;
			DebugPlayMode.Log("[DailyBonus]カウントリセット:ボーナスID変化");
		}

		// リセット実行
		if(bResetCount == true)
		{
			// The player's daily bonus data is changed in place. Nothing is sent to the server
			// here.
			playerInfo.bonusId = tmpMasterInfo.id;
			playerInfo.count = 0;
			// The receive time is set to a fixed early time.
			playerInfo.receiveDateTime = new System.DateTime(2000, 1, 1);
		}
	}
	#endregion

	// アイコンミッション表示
	// チュートリアルＩＤチェック
	public void CheckTutorialID()
	{
		// Nothing is shown until makeMapObjectLoadEnd is set. Later cases read GameObjectList
		// entries such as habitats[0], nest, foodhouse[0] and lab directly.
		if(!StageDirectorWithServer.makeMapObjectLoadEnd) {
			return;
		}
		// Each step is chosen by the current event together with tutorialCount. A count that is
		// not listed under an event leaves the screen unchanged. For example, EVENT_PLACE_EGG at
		// count 1 does nothing here.
		switch (TutorialController.GetCurrentTutorialEvent())
		{
		case (int)TutorialController.TutorialEvent.EVENT_GOALS:
			if (TutorialController.tutorialCount == 0)
			{
				// Moves the text window to the second preset height and puts the arrow at the goal
				// button, rotated 270 degrees on z and parented to the top-left base.
				SetTutorialLocation(TUTORIAL_Y[1]);	
				SetTutorialWard(Localization.Get("TutorialSeeGoalsBegin"));
				SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUY_EGG:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION1, 0, ArrowBase.BottomRight);
				SetTutorialWard(Localization.Get("TutorialBuyBeastEgg"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS:
			if(TutorialController.tutorialCount == 0)
			{
				SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION1, 0, ArrowBase.BottomRight);
				SetTutorialWard(Localization.Get("TutorialBuildBeastHabitat"));
			}
			else if(TutorialController.tutorialCount == 4)
			{
				// The count is raised first, so the next call at count 5 no longer matches this
				// branch and the focus runs once.
				TutorialController.tutorialCount++;	
				tutorialArrow.gameObject.SetActive(true);	
				// The focus runs only when an object is selected. The Habitat is looked up in that
				// object's children.
				if (ObjectCollider.goSelectedObject != null)
				{
					Habitat habitat = ObjectCollider.goSelectedObject.GetComponentInChildren<Habitat>();
					habitat.StartCoroutine(habitat.FocusOnNoStatusChange());
				}
				SetTutorialWard(Localization.Get("TutorialPlaceTheFireHabitat"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUILD_HABITATS:
			if (TutorialController.tutorialCount == 0)
			{
				// This event takes two calls. Count 0 shows text and moves to 1, and count 1
				// focuses the first habitat and moves to 2.
				TutorialController.tutorialCount++;
				SetTutorialWard(Localization.Get("TutorialBuildBeastHabitat"));
			}
			else if (TutorialController.tutorialCount == 1)
			{
				Habitat habitat = GameObjectList.habitats[0].GetComponentInChildren<Habitat>();
				habitat.StartCoroutine(habitat.FocusOn());
				TutorialController.tutorialCount++;
				if (!habitat.CheckFinishedBuilding())
				{
					// The arrow and finish text are shown only while the habitat is still
					// building.
					SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION2, 0, ArrowBase.BottomRight);
					SetTutorialWard(Localization.Get("TutorialBuildBeastHabitatFinish"));
				}
				else {
					// すでに終了している場合は高速化ボタンを無効に
					habitat.MEnableAllowObject();
				}
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FINISH_HABITATS:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialLocation(TUTORIAL_Y[1]);	
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
			}
			// The text is set on every call for this event, but the arrow only at count 0.
			SetTutorialWard(Localization.Get("TutorialClaimReward"));
			break;
		case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG:
			// チュートリアルで準備した孵化棟が使用可能かチェック
			if (TutorialController.tutorialCount == 0)
			{
				// 孵化棟が見つからない場合チェックを抜けて同じステップを再度実行する
				if (GameObjectList.nest == null) {
					return;
				}
				else {
					// The count is raised only after the nest is found, so a missing nest retries
					// count 0 on the next call.
					TutorialController.tutorialCount++;
					Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();
					nest.goAllowObject.SetActive(true);
					StartCoroutine(nest.FocusOn());
					StartCoroutine(NonSelectObject());
					SetTutorialWard(Localization.Get("TutorialPlaceBeastEgg"));
				}
			}
			else if (TutorialController.tutorialCount == 2)
			{
				SetTutorialWard(Localization.Get("TutorialHatchEggInFireHabitat"));
			}
			else if (TutorialController.tutorialCount == 3)
			{
				// Count 3 keeps the same text as count 2 but hides the arrow.
				tutorialArrow.gameObject.SetActive(false);
				SetTutorialWard(Localization.Get("TutorialHatchEggInFireHabitat"));
			}
			else if (TutorialController.tutorialCount == 4)
			{
				// At count 4 the tutorial moves on to EVENT_FINISH_PLACE_EGG without changing the
				// text.
				TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG);
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG:
			if (TutorialController.tutorialCount == 0)
			{
				// Count 0 opens the appear dialog and moves to 1. Count 2 then points at the
				// reward.
				SetAppearDialog();
				TutorialController.tutorialCount++;
			}
			else if (TutorialController.tutorialCount == 2)
			{
				SetTutorialWard(Localization.Get("TutorialClaimReward"));
				SetTutorialLocation(TUTORIAL_Y[1]);
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
				TutorialController.tutorialCount++;
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialLocation(TUTORIAL_Y[1]);
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
				SetTutorialWard(Localization.Get("TutorialSeeGoals"));
			}
			else if (TutorialController.tutorialCount == 2)
			{
				SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION1, 0, ArrowBase.BottomRight);
				SetTutorialWard(Localization.Get("TutorialBuildFoodHouse"));
				TutorialController.tutorialCount++;
				// The count is raised before NonSelectObject starts, so this branch runs once.
				StartCoroutine(GetMainGUI().NonSelectObject());
			}
			else if (TutorialController.tutorialCount == 6)
			{
				TutorialController.tutorialCount++;
				tutorialArrow.gameObject.SetActive(true);	
				if (ObjectCollider.goSelectedObject != null)
				{
					FoodHouse foodhouse = ObjectCollider.goSelectedObject.GetComponentInChildren<FoodHouse>();
					foodhouse.StartCoroutine(foodhouse.FocusOnNoStatusChange());
				}
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_MAKE_FOOD:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				// Uses the first food house in the list, which must exist at this step.
				FoodHouse foodhouse = GameObjectList.foodhouse[0].GetComponentInChildren<FoodHouse>();
				StartCoroutine(foodhouse.FocusOn());
				StartCoroutine(NonSelectObject());
				foodhouse.goArrowAlert.gameObject.SetActive(true);
				SetTutorialWard(Localization.Get("TutorialMakeStarFlower"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_MAKEING_FOOD:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION4, 0, ArrowBase.BottomRight);
				SetTutorialWard(Localization.Get("TutorialFinishFood"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FINISH_FOOD:
			if (TutorialController.tutorialCount == 0)
			{
				tutorialArrow.gameObject.SetActive(false);
				FoodHouse foodhouse = GameObjectList.foodhouse[0].GetComponentInChildren<FoodHouse>();
				StartCoroutine(foodhouse.FocusOn());
				StartCoroutine(NonSelectObject());
				foodhouse.goArrowAlert.gameObject.SetActive(true);
				GetMainGUI().SetTutorialWard(Localization.Get("TutorialFoodPickUp"));
				TutorialController.tutorialCount++;
			}	
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR:
			if (TutorialController.tutorialCount == 0) 
			{
				TutorialController.tutorialCount++;
				Habitat habitat = GameObjectList.habitats[0].GetComponentInChildren<Habitat>();
				habitat.goAllowObject.SetActive(true);
				StartCoroutine(NonSelectObject());
				StartCoroutine(habitat.FocusOn());
				SetTutorialWard(Localization.Get("TutorialFeedDinosaur"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_FINISH:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialLocation(TUTORIAL_Y[1]);	
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
			}			
			SetTutorialWard(Localization.Get("TutorialClaimReward"));
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				if (ObjectCollider.goSelectedObject != null)
				{
					// The selected object gets the MSleepObjectWithState message before the
					// selection is cleared and the arrow moves to the attack button.
					ObjectCollider.goSelectedObject.SendMessage("MSleepObjectWithState");
				}
				StartCoroutine(NonSelectObject());
				GetMainGUI().SetTutorialArrow(OBJECT_BUTTON_ARROW_ATTACK, 0, ArrowBase.BottomLeft);
				// Player data is saved in Normal mode with no callback when the attack step
				// begins.
				AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
			}
			// The attack text is set on every call for this event, but the setup only at count 0.
			SetTutorialWard(Localization.Get("TutorialAttack"));
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1_FINISH:
			// This event shows nothing. It moves straight to EVENT_EGG_STORAGE and saves the
			// player data.
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_EGG_STORAGE);
			AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
			break;
		case (int)TutorialController.TutorialEvent.EVENT_EGG_STORAGE:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				StartCoroutine(NonSelectObject());
				GetMainGUI().SetTutorialArrow(EGG_STORAGE_POSITION, 270, ArrowBase.BottomLeft);
			}
			SetTutorialWard(Localization.Get("TutorialEggStorage"));
			break;
		case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_2:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();
				nest.goAllowObject.SetActive(true);
				StartCoroutine(nest.FocusOn());
				tutorialArrow.gameObject.SetActive(false);
				StartCoroutine(NonSelectObject());
				SetTutorialWard(Localization.Get("TutorialPlaceBeastEgg"));
			}
			else if (TutorialController.tutorialCount == 2)
			{
				SetTutorialWard(Localization.Get("TutorialPlaceTorchEgg"));
			}
			else if (TutorialController.tutorialCount == 4)
			{
				// At count 4 the tutorial moves to EVENT_FINISH_PLACE_EGG_2 while the text stays
				// the same.
				TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG_2);
				SetTutorialWard(Localization.Get("TutorialPlaceTorchEgg"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG_2:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialWard(Localization.Get("TutorialClaimReward"));
				SetTutorialLocation(TUTORIAL_Y[1]);
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
				TutorialController.tutorialCount++;
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_2:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialLocation(TUTORIAL_Y[1]);
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
				SetTutorialWard(Localization.Get("TutorialSeeGoals"));
				TutorialController.tutorialCount++;
			}	
			else if (TutorialController.tutorialCount == 2)
			{
				TutorialController.tutorialCount++;
				Habitat habitat = GameObjectList.habitats[0].GetComponentInChildren<Habitat>();
				habitat.goAllowObject.SetActive(true);
				StartCoroutine(NonSelectObject());
				SetTutorialWard(Localization.Get("TutorialFeed2"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_FINISH_2:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialLocation(TUTORIAL_Y[1]);
				GetMainGUI().SetTutorialArrow(GOAL_ARROW_POSITION, 270, ArrowBase.TopLeft);
				SetTutorialWard(Localization.Get("TutorialClaimReward"));
				TutorialController.tutorialCount++;
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BREED:
			if (TutorialController.tutorialCount == 0) {
				TutorialController.tutorialCount++;
				Lab lab = GameObjectList.lab.GetComponentInChildren<Lab>();
				if (ObjectCollider.goSelectedObject == null)
				{
					// The lab becomes the selection only when nothing else is selected.
					ObjectCollider.goSelectedObject = lab.gameObject;
				}
				lab.goArrowObject.SetActive(true);
				StartCoroutine(lab.FocusOn());
				StartCoroutine(NonSelectObject());
				tutorialArrow.gameObject.SetActive(false);
				SetTutorialWard(Localization.Get("TutorialBreed"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BREED_PLACE:
			if (TutorialController.tutorialCount == 0)
			{	
				TutorialController.tutorialCount++;
				Lab lab = GameObjectList.lab.GetComponentInChildren<Lab>();
				if (ObjectCollider.goSelectedObject == null)
				{
					ObjectCollider.goSelectedObject = lab.gameObject;
				}
				StartCoroutine(lab.FocusOn());
				// While breeding is unfinished, the first lab arrow is hidden, the lab is selected
				// and the finish prompt is shown. Once breeding has finished, the second lab arrow
				// is shown instead.
				if (!lab.CheckFinishedBreeding())
				{
					lab.goArrowObject.SetActive(false);
					StartCoroutine(SelectLabObject(lab));
					SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION4, 0, ArrowBase.BottomRight);
					SetTutorialWard(Localization.Get("TutorialBreedFinish"));
					SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION4, 0, ArrowBase.BottomRight);
				}
				else {
					lab.goArrowObject2.SetActive(true);
				}
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS_2:
			if (TutorialController.tutorialCount == 0)
			{
				SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION1, 0, ArrowBase.BottomRight);
				SetTutorialWard(Localization.Get("TutorialBuildBeastHabitat"));
			}
			else if (TutorialController.tutorialCount == 4)
			{
				TutorialController.tutorialCount++;	
				tutorialArrow.gameObject.SetActive(true);	
				if (ObjectCollider.goSelectedObject != null)
				{
					Habitat habitat = ObjectCollider.goSelectedObject.GetComponentInChildren<Habitat>();
					habitat.StartCoroutine(habitat.FocusOnNoStatusChange());
				}
				SetTutorialWard(Localization.Get("TutorialPlaceTheFireHabitat"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_BUILD_HABITATS_2:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				// This step uses the second habitat, habitats[1], unlike the first build step.
				Habitat habitat = GameObjectList.habitats[1].GetComponentInChildren<Habitat>();
				habitat.StartCoroutine(habitat.FocusOn());
				if (!habitat.CheckFinishedBuilding())
				{
					SetTutorialArrow(OBJECT_BUTTON_ARROW_POSITION2, 0, ArrowBase.BottomRight);
					SetTutorialWard(Localization.Get("TutorialBuildBeastHabitatFinish"));
				}
				else {
					// すでに終了している場合は高速化ボタンを無効に
					habitat.MEnableAllowObject();
				}
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_3:
			if (TutorialController.tutorialCount == 0)
			{
				TutorialController.tutorialCount++;
				Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();
				nest.goAllowObject.SetActive(true);
				StartCoroutine(nest.FocusOn());
				tutorialArrow.gameObject.SetActive(false);
				StartCoroutine(NonSelectObject());
				SetTutorialWard(Localization.Get("TutorialPlaceBeastEgg"));
			}
			else if (TutorialController.tutorialCount == 2)
			{
				SetTutorialWard(Localization.Get("TutorialPlaceMagmaDragon"));
			}
			else if (TutorialController.tutorialCount == 3)
			{
				SetTutorialWard(Localization.Get("TutorialPlaceMagmaDragon"));
			}
			else if (TutorialController.tutorialCount == 4)
			{
				// At count 4 the tutorial moves to the final message event while the text stays
				// the same.
				TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH_MSG);
				SetTutorialWard(Localization.Get("TutorialPlaceMagmaDragon"));
			}
			break;
		case (int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH_MSG:
			if (TutorialController.tutorialCount == 0)
			{
				// The window is activated but its normal Tutorial child is hidden, and endTutorial
				// is shown with three message lines instead. The particle camera is set before
				// Initalize.
				_tutorialWindow.SetActive(true);
				Tutorial tutorialnormal = _tutorialWindow.GetComponentInChildren<Tutorial>();
				tutorialnormal.gameObject.SetActive(false);
				endTutorial.gameObject.SetActive(true);
				endTutorial.AddSetInfo(Localization.Get("TutorialEndMsg_1"));
				endTutorial.AddSetInfo(Localization.Get("TutorialEndMsg_2"));
				endTutorial.AddSetInfo(Localization.Get("TutorialEndMsg_3"));
				endTutorial.SetInfo();
				TutorialFinish tutorialfinish = endTutorial.GetComponent<TutorialFinish>();
				tutorialfinish.SetParticleCamera(particleCamera);
				tutorialfinish.Initalize();
				TutorialController.tutorialCount++;
			}
			break;
		default:
			// Any event not listed, including EVENT_FIRST_TUTORIAL_FINISH itself, sets the
			// finished event again on every call.
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
			break;
		}
	}

	// チュートリアル達成時に動く処理
	void OnTapTutorial()
	{
		// Only the final message event does anything. Taps on the finished event are ignored.
		int tutorial_type = TutorialController.GetCurrentTutorialEvent();
		switch (tutorial_type)
		{
		case (int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH_MSG:
		{
            // The window is closed and the end panel fades out before the tutorial is marked
            // finished.
            _tutorialWindow.SetActive(false);
            TutorialFinish finish = endTutorial.GetComponent<TutorialFinish>();
            finish.FadeOut();
            alertDeviceChangeShowDelay = ALERT_DEVICE_CHANGE_SHOW_DELAY;
            
            SdkEvent.TutorialProgress(7);

            // After this, CheckTutorialID falls to its default case and OnTapTutorial to its empty
            // case.
            TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH);
            TapjoyUnity.Tapjoy.SetUserCohortVariable(2, "TutorialEnd");
            SdkEvent.TutorialEndTapjoyEdit();
            // プレイヤーデータにチュートリアル終了を記録

	        DinosaurLib.DApiReceiverData.playerData.tutorialEnd = 1;
	        // The end flag and PST end time are written to playerData in memory only. This method
	        // does not send them.
	        DinosaurLib.DApiReceiverData.playerData.tutorialEndeTime = DinoDateTime.GetDinosaurPstTime();
	        
			// Appsflyer
			AppsFlyerManager.TrackEvent("af_tutorial_completion", "1", 1);
			// firebase
			FirebaseManager.LogEvent("tutorial_completed");

			// チュートリアル終了時のパーティクルを削除する
			DestroyFireWork();
		}
			break;
        // Once finished, taps do nothing.
        case (int)TutorialController.TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH:
            break;
		}
	}

	/// <summary>
	/// バトルボタングループを動かしても良い状態か
	/// </summary>
	private bool BattleBtnGroupMovetTutorialArrow()
	{
		// Returns false only while a tutorial is running at EVENT_BREED_PLACE, and true in every
		// other case.
		bool result = true;
		if (TutorialController.InTutorialNow())
		{
			switch (TutorialController.GetCurrentTutorialEvent())
			{
			case (int)TutorialController.TutorialEvent.EVENT_BREED_PLACE:
				result = false;
				break;
			default:
				break;
			}
		}
		return result;
	}

	public void SetTutorialArrow(Vector3 pos, int angle, ArrowBase arrowBase = ArrowBase.BottomLeft)
	{		
		// TopLeft uses base 0 and BottomRight uses base 2. BottomLeft and any other value use base
		// 1.
		switch (arrowBase)
		{
			case ArrowBase.TopLeft:		tutorialArrow.transform.parent = _ArrowBases[0].transform;		break;
			case ArrowBase.BottomRight:	tutorialArrow.transform.parent = _ArrowBases[2].transform;	break;
			default:					tutorialArrow.transform.parent = _ArrowBases[1].transform;		break;
		}
		
				
		tutorialArrow.gameObject.SetActive(true);	
		// The rotation and position are set after the parent changes, so pos and angle are
		// relative to the chosen base.
		tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, angle);
		tutorialArrow.transform.localPosition = pos;
	}

	public void SetTutorialWard(string wardText) {
		// The window is activated before the lookup because GetComponentInChildren skips inactive
		// objects by default.
		_tutorialWindow.SetActive(true);
		Tutorial tutorial = _tutorialWindow.GetComponentInChildren<Tutorial>();
		tutorial._info.text = wardText;
	}
	
	public void SetTutorialLocation(int pos) {
		// Only y is replaced, so the window keeps its x and z.
		Vector3 vec = _tutorialWindow.transform.localPosition;
		_tutorialWindow.transform.localPosition = new Vector3(vec.x, pos, vec.z);
	}
	
	/// <summary>
	/// エグスパンションステータスチェック
	/// </summary>
	private DinosaurLib.EnumDataStatus CheckExpansionStatus()
	{
		// The result starts at this value and changes only if some expansion has status 1.
		DinosaurLib.EnumDataStatus retStatus = DinosaurLib.EnumDataStatus.PLAYER_VIEW_FACTORY_LAB_INDEX;
		if (DApiReceiverData.playerData.expansionInfo.status == 1 )
		{
			// The normal expansion gives DINOSAUR_NORMAL while its elapsed seconds are below
			// expandTime, and DINOSAUR_LAB_BUSY once they reach it.
			float span = (float)(DinoDateTime.GetDinosaurPstTime() - DApiReceiverData.playerData.expansionInfo.buildBeginDateTime).TotalSeconds;
			// no is 1-based, so no 3 reads expandConditions[2].
			float expTime =	DApiReceiverData.masterExpands.expandConditions[DApiReceiverData.playerData.expansionInfo.no - 1].expandTime;
			if ( span < expTime )
			{
				retStatus = DinosaurLib.EnumDataStatus.DINOSAUR_NORMAL;
			}else {
				retStatus = DinosaurLib.EnumDataStatus.DINOSAUR_LAB_BUSY;
			}
		}

		DinosaurLib.ExpandCondition[] expandSpecialConditions = DApiReceiverData.masterExpandSpecials.expandConditions;
		DinosaurLib.ExpansionInfo[] expanSpecialItems = DApiReceiverData.playerData.expansionSpecialData.items;
		// The loop runs over the master list and indexes the player's items with the same i, so
		// items must be at least as long.
		for (int i = 0; i < expandSpecialConditions.Length; i++)
		{
			if (expanSpecialItems[i].status == 1)
			{
				int span = (int)(DinoDateTime.GetDinosaurPstTime() - expanSpecialItems[i].buildBeginDateTime).TotalSeconds;
				// An unfinished special item sets NORMAL only if nothing has been set yet, while a
				// finished one sets BUSY. For example, a running normal expansion plus one
				// finished special item gives BUSY.
				if (span < expandSpecialConditions[i].expandTime)
				{
					if (retStatus == DinosaurLib.EnumDataStatus.PLAYER_VIEW_FACTORY_LAB_INDEX)
					{
					    retStatus = DinosaurLib.EnumDataStatus.DINOSAUR_NORMAL;
					}
				}
				else
				{
					retStatus = DinosaurLib.EnumDataStatus.DINOSAUR_LAB_BUSY;
				}
			}
		}
		return retStatus;
	}

	#region GUIの表示と動作

	/// <summary>
	/// お知らせ設定
	/// </summary>
	public void SetAnnounce()
	{
		// Announcements are collected only when CurrentPlayer.IsPlayer() is true.
		if (CurrentPlayer.IsPlayer())
		{
            MasterAnnouncement[] masterAnns		= DApiReceiverData.masterAnnouncements;
            PlayerData			 playerData		= DApiReceiverData.playerData;
            
            string displayAnnounceStr			= string.Empty;

			// seeAnnounces is indexed in parallel with masterAnnouncements, so it must be at least
			// as long.
			for (int i = 0; i < masterAnns.Length; i++)
			{
				// 未読の場合にお知らせを表示する
                if (masterAnns[i].visible == 1 && playerData.seeAnnounces[i] == 0)
				{
					// Each visible, unread announcement is marked read as it is collected, so it
					// is shown once.
					playerData.seeAnnounces[i] = 1;
					// Each entry ends with a newline, so the text has a trailing newline.
					displayAnnounceStr += masterAnns[i].announce + "\n";
				}
			}

			// The alert opens only if at least one announcement was collected.
			if (displayAnnounceStr.Length > 0)
			{
                PlatformManager.CreateAlert( "What's New", displayAnnounceStr );
			}
		}
	}

	private IEnumerator MenuButton()
	{
		// A panel above y 0 slides down 20 units per step to 0 or below. Otherwise it slides up to
		// menuMaxY or beyond.
		Vector3 pos = menuPanel.transform.localPosition;
		if (pos.y > 0)
		{
            closeMenu.SetActive( true );
            while (true)
			{
				pos.y -= 20;
				yield return new WaitForSeconds(0.01f);
				menuPanel.transform.localPosition = pos;
				// The loop stops only after passing the target, so it can overshoot. For example,
				// from y 50 it moves to 30, 10 and then -10, where it stops.
				if (pos.y <= 0) { break; }
			}
		}
		else {
            // When sliding up, the menu number's grandparent object and closeMenu are hidden
            // before the slide begins.
            menuNumber.transform.parent.parent.gameObject.SetActive( false );
            closeMenu.SetActive( false );
            while (true)
			{
				pos.y += 20;
				yield return new WaitForSeconds(0.01f);
				menuPanel.transform.localPosition = pos;
				if (pos.y >= menuMaxY) { break; }
			}
		}
		yield return null;
	}

	public void OnEnergyButton()
	{
	}
	#endregion

	#region ゲーム機能
	public void SetFriendApplication()
	{
		// Starts a search for the player stored in DApiReceiverData.friendPlayerData.
		StartCoroutine(SearchFriendData());
	}

	private IEnumerator SearchFriendData()
	{
		// フレンド検索のリクエスト
		DinosaurLib.DApiAccess cAccess = gameObject.AddComponent<DinosaurLib.DApiAccess>();
		// A new DApiAccess component is added on every call, unlike the cached components above.
		cAccess.SetSendMsg(gameObject, "FriendSearchReceiver");
		yield return StartCoroutine(cAccess.FriendSearch(AccountManager.GetStoragePlayerId(), DApiReceiverData.friendPlayerData.playerNo));
	}

	void FriendSearchReceiver(DinosaurLib.DApiAccessResult p)
	{
		// Only the payload is checked. Without one, a busy dialog that is showing is cleared and
		// no dialog opens.
		if (p.apiObjData != null)
		{
			DinosaurLib.PlayerFriendData friendData = (DinosaurLib.PlayerFriendData)p.apiObjData;
			OpenFriendApplicationDialog(friendData);
		}
		else if (Dialog.BusyDialog())
		{
			Dialog.SetBusy(false);
		}

		string logstr = string.Format("FriendSearchReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(logstr);
	}

	private void OpenFriendApplicationDialog(DinosaurLib.PlayerFriendData frindData)
	{
		// SetOpenDialog runs before the prefab is created from Resources.
		SetOpenDialog();
		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/FriendApplication")) as GameObject;
		// The dialog takes this object's layer before it is positioned and initialized with this
		// game object and the found data.
		dialog.layer = gameObject.layer;
		SetDialogPostion(dialog);
		dialog.GetComponent<FriendApplication>().Initalize(gameObject, frindData, null);
	}

	private IEnumerator GetFriendDateFromDinosaurAPI()
	{
		// フレンド情報のリクエスト
		DinosaurLib.DApiAccess cApiAccess = gameObject.AddComponent <DinosaurLib.DApiAccess>();
		// A new component is added on every call, and the coroutine waits for GetPlayerFriendLists
		// to finish.
		yield return StartCoroutine(cApiAccess.GetPlayerFriendLists(AccountManager.GetStoragePlayerId()));
	}
	#endregion
}
