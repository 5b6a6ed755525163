/*
 * Opens the main page's many dialogs and sub-pages and runs the periodic main-page status check.
 * Most dialog openers follow one pattern: call SetOpenDialog, instantiate a prefab from Resources,
 * position it with SetDialogPostion, then initialize its component, often with a callback back
 * into this class. Two particle cameras are switched between dialogs, and the firework effects
 * under them are cleared in callbacks. CheckStatus acts as a priority queue: each call shows at
 * most one pending item from its if/else chain, then refreshes goal rewards and runs the one-time
 * startup batch once map objects have loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using TapjoyUnity;
using System.Collections.Generic;
using ArenaBattle;

using DinosaurLib;

/*
	メインページを呼び出したり、このゲームに関わる様々なロジック(時間の呼び出しや、購入費の計算など）を処理する
*/
public partial class MainGUI : MonoBehaviour {

	//----------------------------------------------
	/// <summary>
	///  花火を削除
	/// </summary>
	private void DelFireWork()
	{
		UnityEngine.Debug.Log("MainGui DelFireWork");
		// Clears every child object under both particle cameras, which removes any firework effect
		// left under either camera.
		GameObject[] childList = particleCameraSize1.gameObject.GetChildren(true);
		if (childList != null)
		{
			foreach (GameObject child in childList)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		
		childList = particleCamera.gameObject.GetChildren(true);
		if (childList != null)
		{
			foreach (GameObject child in childList)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}		
	}
	//----------------------------------------------
	
	/// <summary>
	/// ドラゴンレアダイアログの呼び出し
	/// </summary>
	public void SetMainDragonRareDialog(int rare, int dragonId, GameObject root)
	{
		// Marks a dialog as open before the prefab exists, so the dialog's setup already sees that
		// state.
		SetOpenDialog();

		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/DragonRareDialog")) as GameObject;
		SetDialogPostion(go);
		// The rare dialog draws its effects through particleCameraSize1, so the regular particle
		// camera is turned off while it is shown; the callback switches them back.
		particleCamera.enabled = false;
		particleCameraSize1.enabled = true;
		DragonRareDialog rareDialog = go.GetComponent<DragonRareDialog>();
		rareDialog.SetParticleCamera(particleCameraSize1);
		// The callback receives dragonId and root again, so this method keeps no state between
		// opening and closing.
		rareDialog.Initalize(dragonId, CallbackMainDragonRareDialog, root, rare);
	}

	/// <summary>
	/// ドラゴンレアダイアログのコールバック
	/// </summary>
	private void CallbackMainDragonRareDialog(int dragonId, GameObject root)
	{
		DestroyFireWork();
		// Restores the camera setup that SetMainDragonRareDialog changed, for every rarity.
		particleCamera.enabled = true;
		particleCameraSize1.enabled = false;
		DinosaurLib.MasterDinosaur master = Dinosaur.GetMasterData(dragonId);
		// Only rarity 5 or 6 notifies root with AfterHatchDinosaur and shows a Tapjoy placement;
		// any other rarity only resets the cameras and clears fireworks. For example, rarity 6
		// sends the message and shows DragonHatchRare6.
		if(master.rarity == 5)
		{
			// SendMessage calls AfterHatchDinosaur by name on the components of root, passing
			// dragonId.
			root.SendMessage("AfterHatchDinosaur", dragonId);
			TapjoyPlacementManager.ShowContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare5);
		} else if(master.rarity == 6)
		{
			root.SendMessage("AfterHatchDinosaur", dragonId);
			TapjoyPlacementManager.ShowContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare6);
		}
	}
	
	/// <summary>
	/// ドラゴン図鑑登録のダイアログの呼び出し
	/// </summary>
	public void SetDragonNestPassDialog(int dragonId)
	{
		StartCoroutine(IEnumeratorDragonNestPassDialog(dragonId));
	}
	
	/// <summary>
	/// ドラゴン図鑑登録のダイアログの呼び出し
	/// </summary>
	private IEnumerator IEnumeratorDragonNestPassDialog(int dragonId)
	{
		// The half-second wait gives a preceding effect or dialog time to settle before this
		// dialog opens.
		yield return new WaitForSeconds(0.5f);
		// This dialog uses particleCamera, so the smaller particle camera is turned off first.
		particleCameraSize1.enabled = false;

		SetOpenDialog();

		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/DragonNestPassDialog")) as GameObject;
		SetDialogPostion(go);
		DragonNestPassDialog rareDialog = go.GetComponent<DragonNestPassDialog>();
		rareDialog.SetParticleCamera(particleCamera);
		rareDialog.Initalize(dragonId, CallbackDragonNestPassDialog);
	}
	
	/// <summary>
	/// ドラゴン図鑑登録のダイアログのコールバック
	/// </summary>
	private void CallbackDragonNestPassDialog(int dragonId)
	{
		DestroyFireWork();
	}
	
	/// <summary>
	/// 拡張終了のダイアログの呼び出し
	/// </summary>
	public void ExpansionFinish(ExpandCondition ec)
	{
		StartCoroutine(ExpansionFinishMain(ec));
	}
	
	/// <summary>
	/// 拡張終了のダイアログの呼び出し
	/// </summary>
	private IEnumerator ExpansionFinishMain(ExpandCondition ec)
	{
		// Map status is updated before the main page is disabled and the dialog is shown, and the
		// order is kept by yielding on each nested coroutine.
		StageDirectorWithServer.stageDirectorWithServer.MSetMapStatus();
		// Waits for MainPageEnabled(false) to finish before the finish dialog starts its own
		// one-second delay.
		yield return StartCoroutine(MainPageEnabled(false));
		yield return StartCoroutine(SetExpansionFinishDialog(ec));
	}
	
	/// <summary>
	/// 拡張終了のダイアログの呼び出し
	/// </summary>
	public IEnumerator SetExpansionFinishDialog(ExpandCondition ec)
	{
		// The dialog appears one second after the coroutine starts, on top of the one already
		// spent disabling the main page when called from ExpansionFinishMain.
		yield return new WaitForSeconds(1.0f);
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/ExpansionFinishDialog")) as GameObject;
		SetDialogPostion(go);
		ExpansionFinishDialog expansionFinishDialog = go.GetComponent<ExpansionFinishDialog>();
		expansionFinishDialog.SetParticleCamera(particleCamera);
		expansionFinishDialog.Initalize(ec, CallbackSetExpansionFinishDialog);
	}
	
	private void CallbackSetExpansionFinishDialog()
	{
		DestroyFireWork();
	}
	//----------------------------------------------
	/// <summary>
	/// 限定販売パックのダイアログの呼び出し
	/// </summary>
	public void SetLimitedDialog(int remainingTime)
	{
		// The pack's uiKind chooses which of five prefabs is shown; without pack data no dialog
		// opens.
		LimitedTimeManager.StarterPackItemInfo itemInfo = LimitedTimeManager.GetPackPriceInfo();
		if (itemInfo == null) {
			UnityEngine.Debug.LogError("SetLimitedDialog starterpack no data");
			return;
		}

		SetOpenDialog();
		
		// Each kind instantiates a different prefab and component type but initializes it the same
		// way, with the remaining time and no callback.
		switch (itemInfo.uiKind) {
		case 1:
			{
				GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedPackDialog")) as GameObject;
				SetDialogPostion(go);
				LimitedPackDialog limitedDialog = go.GetComponent<LimitedPackDialog>();
				limitedDialog.Initalize(remainingTime, null);
				break;
			}
		case 2:
			{
				GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedPackTownDialog")) as GameObject;
				SetDialogPostion(go);
				LimitedPackTownDialog limitedDialog = go.GetComponent<LimitedPackTownDialog>();
				limitedDialog.Initalize(remainingTime, null);
				break;
			}
		case 3:
			{
				GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedPack2ndDialog")) as GameObject;
				SetDialogPostion(go);
				LimitedPack2ndDialog limitedDialog = go.GetComponent<LimitedPack2ndDialog>();
				limitedDialog.Initalize(remainingTime, null);
				break;
			}
		case 4:
			{
				GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedPack3rdDialog")) as GameObject;
				SetDialogPostion(go);
				LimitedPack3rdDialog limitedDialog = go.GetComponent<LimitedPack3rdDialog>();
				limitedDialog.Initalize(remainingTime, null);
				break;
			}
		case 5:
			{
				GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedPackJewelOnlyDialog")) as GameObject;
				SetDialogPostion(go);
				LimitedPackJewelOnlyDialog limitedDialog = go.GetComponent<LimitedPackJewelOnlyDialog>();
				limitedDialog.Initalize(remainingTime, null);
				break;
			}
		default:
			// An unknown uiKind logs an error and returns, so the SDK open event below is sent
			// only for kinds 1 to 5.
			UnityEngine.Debug.LogError("Invalid uiKind: " + itemInfo.uiKind);
			return;
		}

		// Reports the opened pack to the SDK event layer; for example, uiKind 3 opens
		// LimitedPack2ndDialog and then sends this event.
		SdkEvent.LimitedPackOpen(1, itemInfo);
	}

	/// <summary>
	/// 限定扉開け放題のダイアログの呼び出し
	/// </summary>
	public void SetLimitedDiscountDialog(long startTime, long endTime, int availableJewel)
	{
		// The dialog opens only while a limited discount is enabled; the price info is looked up
		// by that discount's masterID.
		MasterLimitedDiscountInfo discountInfo = LimitedTimeManager.GetEnableLimitedDiscountInfo();
		if (discountInfo != null) {
			SetOpenDialog();
			
			GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedDiscountDialog")) as GameObject;
			SetDialogPostion(go);
			LimitedDiscountDialog discountDialog = go.GetComponent<LimitedDiscountDialog>();
			LimitedTimeManager.MasterLimitedDiscountPriceInfo discountPriceInfo = LimitedTimeManager.GetLimitedDiscountPriceInfo(discountInfo.masterID);
			discountDialog.Initalize(startTime, endTime, availableJewel, discountPriceInfo);
		}
	}

	/// <summary>
	/// 限定キャラ無料プレゼント企画のダイアログの呼び出し
	/// </summary>
	public void SetLimitedDiscountCharaDialog(long startTime, long endTime)
	{
		// Uses the same enabled-discount check as SetLimitedDiscountDialog but passes the discount
		// info itself instead of a price lookup.
		MasterLimitedDiscountInfo discountInfo = LimitedTimeManager.GetEnableLimitedDiscountInfo();
		if (discountInfo != null) {
			SetOpenDialog();
			
			GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LimitedDiscountCharaDialog")) as GameObject;
			SetDialogPostion(go);
			LimitedDiscountCharaDialog discountCharaDialog = go.GetComponent<LimitedDiscountCharaDialog>();
			discountCharaDialog.Initalize(startTime, endTime, discountInfo);
		}
	}
	
	/// <summary>
	/// デイリーボーナスのダイアログの呼び出し
	/// </summary>
	public void SetDailyBonusDialog()
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/DailyBonusDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<DailyBonusDialog>().Initialize(CallBackDailyBonusDialog);
	}
	
	/// <summary>
	/// デイリーボーナスのコールバック
	/// </summary>
	private void CallBackDailyBonusDialog(bool playerDataSendFlag, bool isEggBonus)
	{
		// The egg storage count is refreshed after every daily bonus, whatever the flags say.
		SetEggStorageNumber();
		if(playerDataSendFlag)
		{
			// Player data is sent only when the dialog reports that something changed.
			AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
		}
		if(isEggBonus)
		{
			// An egg bonus starts the egg storage coroutine, which runs on its own after this
			// callback returns.
			StartCoroutine(SetEggStorege());
		}
	}
	
	/// <summary>
	/// デイリーボーナス配布のドラゴンの情報を出す
	/// </summary>
	public void SetDailyBonusEggInfo(int dragonId, int day)
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/CheckEggRewardDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<CheckEggRewardDialog>().Initialize(dragonId, Dialog.Page_Kind.MAIN, day);
	}
	
	/// <summary>
	/// デイリーボーナスの配布物を出す
	/// </summary>
	public void SetDailyBonusRewardDialog(int attribute, int count, int day, Action callback)
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/DailyBonusRewardDialog")) as GameObject;
		SetDialogPostion(go);
		// The reward dialog shows its effects through the regular particle camera.
		go.GetComponent<DailyBonusRewardDialog>().SetParticleCamera(particleCamera);
		go.GetComponent<DailyBonusRewardDialog>().Initialize(attribute, count, day, callback);
	}
	
	/// <summary>
	/// デイリーボーナスの孵化までの秒数を出す
	/// </summary>
	public void SetDailyBonusEggDialog(int eggId, Action callback, int day)
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/DailyBonusEggDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<DailyBonusEggDialog>().Initialize(eggId, callback, day);
	}
	
	/// <summary>
	/// ギフト受け取りダイアログの呼び出し
	/// </summary>
	public void SetGiftReceiveDialog()
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/AlertDialog/GiftReceiveDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<GiftReceiveDialog>().Initalize(CallbackGiftReceiveDialog);
	}

	/// <summary>
	/// ギフトの継続観賞型リワードダイアログの呼び出し
	/// </summary>
	public void SetGiftMovieDialog()
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/GiftMovieDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<GiftMovieDialog>().Initalize(Dialog.Page_Kind.MAIN);
		
		// Plays the selection sound when the gift movie dialog opens.
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
	}

	///----------------------------------------------
	/// <summary>
	/// ログアウトダイアログの表示
	/// </summary>
	public IEnumerator SetLogoutDialog()
	{
		SetOpenDialog();
		// Yields one frame between marking a dialog open and creating the logout dialog.
		yield return 0;
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/AlertDialog/old/LogoutDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<LogoutDialog>().Initalize();
	}
	
	/// <summary>
	/// ログアウト終了ダイアログの表示
	/// </summary>
	public IEnumerator SetLogoutFinishDialog(string title, string word)
	{
		SetOpenDialog();
		// Waits one frame, as SetLogoutDialog does, before creating the OK dialog in its
		// application-quit mode.
		yield return 0;
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/AlertDialog/old/OKDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<OKDialog>().ApplicationQuitinit(title, word);
	}
	//--------------------------

	/// <summary>
	/// 同盟ページの呼び出し
	/// </summary>
	public void SetLeagueRankingDialog()
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LeagueClanRankingDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<LeagueClanRankingDialog>().Initalize();
	}
	//--------------------------
	
	/// <summary>
	/// スピンページの呼び出し
	/// </summary>
	public void SetSpinDialog()
	{
		// Only logs the tap; no spin page is opened.
		DebugPlayMode.Log("Push SetSpinDialog");
	}
	//--------------------------

	public void SetLeagueLogDialog()
	{
		SetOpenDialog();
		
		GameObject go = GameObject.Instantiate( UnityEngine.Resources.Load("Prefab/Dialog/LeagueLogDialog") ) as GameObject;
		SetDialogPostion(go);
		// Opens on the defense tab and resets the league badge count to zero, since the logs are
		// now being viewed.
		go.GetComponent<LeagueLogDialog>().Initalize(LeagueLogCategoryTab.TAB.DEFENSE);
		setLeagueBadge(0);
	}
	
	public void SetLeagueStartUpLogDialog()
	{
		// A null leagueInfo gives null defense logs, so the method returns below.
		DinoArenaBattleLeagueLogBase[] defenseLogs = DApiReceiverData.leagueInfo != null ? DApiReceiverData.leagueInfo.defenseLogs : null;
		
		// The shown-defense-log state is initialized for the current league id before the empty
		// check, so it runs even when there are no defense logs.
		LeagueInfo leagueInfo = DApiReceiverData.leagueInfo;
		if (leagueInfo != null && leagueInfo.infoBase != null)
		{
			LeaguePointStartUpDialog.InitShowedDefenseLog(leagueInfo.infoBase.id);
		}

		if (defenseLogs == null || defenseLogs.Length <= 0)
		{
			return; 
		}
         
		// Only logs kept by filterDefendLog are shown; if none are left, no dialog opens and the
		// badge is not touched.
		DinoArenaBattleLeagueLogBase[] filterLeagueLogPerList = LeaguePointStartUpDialog.filterDefendLog(defenseLogs);
		
		if (leagueInfo != null && filterLeagueLogPerList!= null && filterLeagueLogPerList.Length > 0)
		{
			SetOpenDialog();
			
			GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LeaguePointStartupDialog")) as GameObject;
			SetDialogPostion(go);
			go.GetComponent<LeaguePointStartUpDialog>().Initalize(filterLeagueLogPerList);	

			// The badge shows how many filtered logs the startup dialog listed, for example 3 new
			// defense results give a badge of 3.
			setLeagueBadge(filterLeagueLogPerList.Length);
		}
	}
	
	public void CheckLeagueChange()
	{
		// Requires leagueInfo and its infoBase to be set, since both are read without a null
		// check.
		LeagueInfo leagueInfo = DApiReceiverData.leagueInfo;
		LeagueData leagueData = DApiReceiverData.leagueData;

		//リーグ変更発生
		if (leagueInfo.infoBase.beforeLeagueClassId > 0)
		{	
			// A positive difference means the server's class update is newer than the one stored
			// locally; for example, a server time one hour later than the stored time gives 3600
			// seconds and marks the change.
			double calcTime = (leagueInfo.infoBase.leagueClassUpdate - leagueData.leagueClassUpdateTime).TotalSeconds;
			if (calcTime > 0)
			{
				// The flag is consumed later by CheckStatus, which opens the class change dialog
				// once and clears it.
				opneLeagueClassChangeDialogFlag = true;
				// Storing the current PST time makes the difference zero or negative on later
				// checks, so the same league change is not reported twice.
				leagueData.leagueClassUpdateTime = DinoDateTime.GetDinosaurPstTime();
				
				//アリーナオーブをチャージ
				DApiReceiverData.playerData.nowArenaOrb = 3;
			}
		}
		
		//リーグIDが違ったら勝利数だけ0にする
		if (ArenaBattle.ArenaManager.IsArenaSeason())
		{
			// During an arena season a new league match id resets the local win count and records
			// the new id, so counts never carry over between matches.
			if (DApiReceiverData.leagueData.leagueMatchId != leagueInfo.infoBase.id)
			{
				DApiReceiverData.leagueData.battleCount = 0;
				DApiReceiverData.leagueData.leagueMatchId = leagueInfo.infoBase.id;
			}
		}
	}

	private void OpneLeagueClassChangeDialog()
	{
		SetOpenDialog();
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Dialog/LeagueClassChangeDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<LeagueClassChangeDialog>().Initalize();
	}
	
//--------------------------	
	/// <summary>
	/// ギルドルームの呼び出し
	/// </summary>
	public IEnumerator SetGuildPage()
	{
		// The main page is disabled before the guild room is created, and the room is given the
		// root object and opens on the chat tab.
		yield return StartCoroutine(MainPageDisabled());
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Guild/GuildRoom")) as GameObject;
		// Resets the new object's local transform to the origin, identity rotation and unit scale.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.GetComponentInChildren<GuildRoom>().Initalize( GuildCategoryTab.TAB.CHAT , transform.root.gameObject);
	}

	private void OpneAlertDeviceChangeDialog(float delay)
	{		
		// A positive delay schedules the dialog through Invoke by method name; zero or less opens
		// it at once.
		if (0.0f < delay)
		{
			Invoke("OpneAlertDeviceChangeDialog", delay);
		}
		else
		{
			OpneAlertDeviceChangeDialog();
		}
	}
	
	private void OpneAlertDeviceChangeDialog()
	{
		// SetOpenDialog is also called by CheckStatus before scheduling, so the open state already
		// holds during the delay.
		SetOpenDialog();
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/AlertDialog/AlertDeviceChangeDialog")) as GameObject;
		SetDialogPostion(go);
		go.GetComponent<AlertDeviceChangeDialog>().Initalize();
	}
	
	/// <summary>
	/// お知らせページの呼び出し
	/// </summary>
	public void SetAnnouncementGuildDialog()
	{
		// Only starts an action through ActionManager; nothing in this method opens a dialog
		// itself.
		ActionManager.Start();
	}

	public static void SlideInAnnouncementGuildDialog()
	{
		// While the slide-in panel is open, two-finger touch is disabled and any selected map
		// object is cancelled; SlideOutAnnouncementGuildDialog restores the touch setting and
		// clears the flag.
		InputDirector.boTwoTouchEnable = false;
		OpenSlideDialog = true;
		StageDirectorWithServer.MCancelObject();
	}

	public static void SlideOutAnnouncementGuildDialog()
	{
		InputDirector.boTwoTouchEnable = true;
		OpenSlideDialog = false;
	}

	public static void SocialPageFromGuildDialog()
	{
		// Static entry point: reaches the MainGUI instance through GetMainGUI and opens the social
		// page on the friend invite tab.
		GetMainGUI().StartCoroutine(GetMainGUI().SetSocialPage(SocialCategoryTab.TAB.FriendInvite));
	}

	/// <summary>
	/// 拡張可能かチェックしてボタンを表示かつスプライト変更
	/// </summary>
	public void CheckStatus()
	{
		// Status is checked only for the player's own map, not while visiting another player.
		if(!CurrentPlayer.IsPlayer())return;
		
		
		// Normal status shows the expand button with the first sprite, a busy lab shows it with
		// the second sprite, and any other status hides it.
		switch (CheckExpansionStatus())
		{
		case DinosaurLib.EnumDataStatus.DINOSAUR_NORMAL:
			_expansionButton.SetActive(true);
			UISprite sprite = _expansionButton.GetComponent<UISprite>();
			sprite.spriteName = "Icon_Sim_Main_Expand1";
			break;
		case DinosaurLib.EnumDataStatus.DINOSAUR_LAB_BUSY:
			_expansionButton.SetActive(true);
			sprite = _expansionButton.GetComponent<UISprite>();
			sprite.spriteName = "Icon_Sim_Main_Expand2";
			break;
		default:
			_expansionButton.SetActive(false);
			break;
		}
		
		

		// While an expansion animation plays, no queued item runs and the tutorial window and
		// arrow are hidden.
		if(StageDirectorWithServer.expansionAnimation == false)
		{
			// The tutorial status is checked unless the selected object is in shop state.
			if(ObjectCollider.goSelectedObject)
			{
				
				if(ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_SHOP)
				{
					TutorialController.CheckTutorialStatus();
				}
			}
			else
			{
				TutorialController.CheckTutorialStatus();
			}
			
			// Only the first true branch runs in each call, so pending items are shown one per
			// status check in this order; an active action or an enabled input collider blocks all
			// of them.
			if (ActionManager.action || inputCollider.enabled)
			{}
			else if(MainPlayer.Lvup)
			{
				// If the other level info flag is unset, the level-up dialog is made and league
				// entry is checked; otherwise both level-up flags are cleared without a dialog.
				if(MainPlayer.GetMainGUiOthreLvInfo() == false)
				{
					MainPlayer.MakeLvUpDialog();
					LeagueEntryCheck();
				}
				else
				{
					MainPlayer.SetLvUp(false);
					MainPlayer.SetMainGUiOthreLvInfo(false);
				}
				GuildBadgeNameInfo.ForceUpdate();
			}
			else if(TutorialController.InTutorialNow()){
				goalStartArrow.enabled = false;
				CheckTutorialID();
			}
			else if(FriendUtil.NotificationMainGUI())
			{
				_tutorialWindow.SetActive(false);
				tutorialArrow.gameObject.SetActive(false);
			}
			else if(GiftManager.NotificationMainGUI())
			{
				_tutorialWindow.SetActive(false);
				tutorialArrow.gameObject.SetActive(false);
			}
			
			else if(opneLeagueClassChangeDialogFlag)
			{ 
				opneLeagueClassChangeDialogFlag = false;
				OpneLeagueClassChangeDialog();
			}
			else if (isAlertDeviceChangeShowFlag == 0)
			{
				SetOpenDialog();
				isAlertDeviceChangeShowFlag = 1;
				SetDeviceChangeShowFlag(isAlertDeviceChangeShowFlag);
				OpneAlertDeviceChangeDialog(alertDeviceChangeShowDelay);
			}
			else if (isRightIconFlag) {
				isRightIconFlag = false;
				OpenRightIcon();
			}
			else if(MainPlayer.Hatch)
			{
				// Clears the hatch flag before checking the five-dragon collection dialog, so one
				// hatch triggers one check.
				MainPlayer.SetHatch(false);
				CheckFiveDragonCollectDialog();
			}
			else if (CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp) >= 6) {
				CheckFriendInviteAccessDialog();
			}
			else 
			{
				_tutorialWindow.SetActive(false);
				tutorialArrow.gameObject.SetActive(false);
			}
		}
		else
		{
			_tutorialWindow.SetActive(false);
			tutorialArrow.gameObject.SetActive(false);
		}
		
		// Goal rewards are counted only when no goal master request is busy.
		if (!DinosaurLib.DApiAccess.busyMasterGoal) {
			GoalRewardNumberFromUpdate();
		}
		
		// Runs on every status check, but the one-time batch inside returns early until map
		// objects have loaded.
		MainGuiOnceAction();
	}

	private void GoalRewardNumberFromUpdate(){
		// Counts rewards only when the goal check flag is set or the term check time has been
		// reached; both are reset at the end, so the next count waits for another trigger.
		if (GoalsDirector.GetMainGuiGoalCheckFlag() || GoalsDirector.CheckTermCheckTimeGoal())
		{
			int rewardGoalNumber = SetGoalRewardNumber();

			if(rewardGoalNumber > 0)
			{
				// The first reward switches the icon from Start to Reward and hides the arrow, so
				// the check below shows it with the reward sprite unless a tutorial is running.
				if(_goalStartIconKind == GoalStartIcon.Start)
				{
					_goalStartIconKind = GoalStartIcon.Reward;
					
					goalStartArrow.enabled = false;
				}

				if(_goalStartIconKind == GoalStartIcon.Reward 
						&& goalStartArrow.enabled == false 
						&& !TutorialController.InTutorialNow())
				{
					goalStartArrow.spriteName = Util.SetImageLanguage(GoalArrowReward);
					goalStartArrow.enabled = true;
				}
			}
			else
			{
				// With no rewards left, a Reward icon hides its arrow; the icon kind itself stays
				// Reward.
				if(_goalStartIconKind == GoalStartIcon.Reward)
				{
					goalStartArrow.enabled = false;
				}
			}

			GoalsDirector.SetMainGuiGoalCheckFlag(false);
			GoalsDirector.ResetTermCheckTime();
		}
	}
	
	/// <summary>
	/// MainStartで行う一度だけの処理
	/// </summary>
	private void MainGuiOnceAction()
	{
		// Nothing runs until map objects have finished loading, so early calls from CheckStatus
		// are skipped without setting the flag.
		if(StageDirectorWithServer.makeMapObjectLoadEnd == false)return;
			
		// Every startup check and counter refresh runs in a single call; the flag is set at the
		// end, so later calls skip the batch.
		if(mainGuiOnceActionFlag == false)
		{
			CheckCollectionReward();
			SetCollectionNumber();
			SetEggStorageNumber();
			SetMenuNumber();
			SetSocialNumber();
			CheckAnnouncement();
			CheckWarinigPlayerAnnouncement();
			// Reads the saved device change flag, which CheckStatus uses to decide whether to show
			// the device change alert.
			GetDeviceChangeShowFlag();
			GetLeagueInfo();
			GuildManager.CheckGoalJoin();
			GuildManager.CheckGoalClanScore();
			GuildManager.ResetOldTreasurePoint();
			SetRemainTime();
			EnergyAnimation();
			FriendUtil.ReductionFriendRequestViewList();
			ResetDailyBonus();
			DeleteRewardGoalInfo();

			// for Tapjoy
			if (Application.platform == RuntimePlatform.Android)
			{
				// Requests the Tapjoy currency balance on Android only.
				Tapjoy.GetCurrencyBalance();
			}

			mainGuiOnceActionFlag = true;
		}
	}
	
	/// <summary>
	/// アプリ情報がはいったら表示
	/// </summary>
	private void CheckAnnouncement()
	{
		if(DApiReceiverData.masterSystemAnnouncements == null)return;
		
		// Only the first announcement is read, so the array must hold at least one entry; it is
		// shown unless it is disabled or a tutorial is running.
		MasterSystemAnnouncement master = DApiReceiverData.masterSystemAnnouncements[0];
		if(master.enable == 1 && !TutorialController.InTutorialNow())
		{
			SetOKDinalog(Dialog.ICON_TYPE.Exclamation, master.title, master.announce, false);
		}
	}

	// プレイヤーからの警告のお知らせ
	private void CheckWarinigPlayerAnnouncement()
	{
		if(DApiReceiverData.announceInfos == null) return;

		foreach(AnnounceInfo info in DApiReceiverData.announceInfos)
		{
			// Each announcement flagged 1 gets its own coroutine, so several warnings can be
			// waiting at once.
			if(info.announce == 1)
			{
				StartCoroutine(WarinigPlayerDinalogCoroutine(info));	
			}
		}
	}
	
	public IEnumerator WarinigPlayerDinalogCoroutine(AnnounceInfo announceInfo)
	{
		// Polls every 0.1 seconds until no AlertBt1Dialog is present under the main GUI, so a
		// warning does not open on top of such a dialog.
		while(_mainGUI.GetComponentInChildren<AlertBt1Dialog>() != null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("CAUTION"), announceInfo.announcement, false);	
	}
	
	/// <summary>
	/// デバイスチェンジダイアログ表示チェックフラグの取得
	/// </summary>
	private void GetDeviceChangeShowFlag()
	{
		// A missing key reads as 0, which means the device change alert has not yet been shown.
		isAlertDeviceChangeShowFlag = PlayerPrefs.GetInt(KEY_ALERT_DEVICECHANGE_SHOW, 0);
	}
	
	/// <summary>
	/// デバイスチェンジダイアログ表示チェックフラグの保存
	/// </summary>
	private void SetDeviceChangeShowFlag(int flag)
	{
		PlayerPrefs.SetInt(KEY_ALERT_DEVICECHANGE_SHOW, flag);
	}
	
	void SelectValueButton(string sort)
	{
	}
	
	//ショップ呼び出し関数
	public void GoShopPage(CategoryTab.TAB cate = CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO)
	{
		// The DINOSAUR_ATTRIBUTE sort argument selects the first MakeShopPage overload.
		StartCoroutine(MakeShopPage(cate, sort));
	}
	
	public void GoShopValuesPage(SortUI.VALUE_ATTRIBUTE sort = SortUI.VALUE_ATTRIBUTE.JEWEL)
	{
		// The category is passed explicitly and the VALUE_ATTRIBUTE sort selects the second
		// MakeShopPage overload, which opens the values tab.
		StartCoroutine(MakeShopPage(CategoryTab.TAB.VALUES, sort));
	}
	
	public void GoShopPageEggDetail(int eggId, bool showDetail)
	{
		StartCoroutine(MakeShopPageEggDetail(eggId, showDetail));
	}
	
	private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
	{
		// Outside the player's own map the call is ignored; otherwise the selected map object is
		// cancelled before the values shop opens.
		if(CurrentPlayer.IsPlayer())
		{
			StageDirectorWithServer.MCancelObject();
			StartCoroutine(MakeShopPage(CategoryTab.TAB.VALUES, sort));
		}
	}
	
	public void GoCollectionPage(CollectionCategoryTab.TAB cate = CollectionCategoryTab.TAB.COLLECTION)
	{
		StartCoroutine(MakeCollectionPage(cate));
	}
	
	private void AmbientSound()
	{
		// Starts four independent looping ambient sound coroutines: wind and three bird sounds.
		StartCoroutine(SoundManager.PlayRoopSound(SoundManager.SE_TYPE.AMBIENT_WIND));
		StartCoroutine(SoundManager.PlayRoopSound(SoundManager.SE_TYPE.AMBIENT_BIRD1));
		StartCoroutine(SoundManager.PlayRoopSound(SoundManager.SE_TYPE.AMBIENT_BIRD2));
		StartCoroutine(SoundManager.PlayRoopSound(SoundManager.SE_TYPE.AMBIENT_BIRD3));
	}

	//---------------------------------------------
	//				その他
	//---------------------------------------------
	public IEnumerator GoHome()
	{
		DebugPlayMode.Log("GoHome!");
		// Waits one frame, then switches back to the player's own map and builds the Tips screen.
		yield return null;
		CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.PLAYER;
		
		// Tips is placed at y = 1000 and started in friend mode; destroying the whole root object
		// afterwards tears down this main page and everything under it.
		GameObject tips = Instantiate(Resources.Load("Prefab/MainPage/Tips"),new Vector3(0f,1000f),Quaternion.identity) as GameObject;	
		TipsGUI tipsGUI = tips.GetComponent<TipsGUI>();
		tipsGUI.Init(TipsGUI.InitMode.FRIEND_MODE);

		Destroy(transform.root.gameObject);
	}

	private IEnumerator VisitFriend()
	{
		// Unlike GoHome, this leaves player kind and friend data as the caller set them and only
		// rebuilds through Tips.
		yield return null;
		
		GameObject tips = Instantiate(Resources.Load("Prefab/MainPage/Tips"),new Vector3(0f,1000f),Quaternion.identity) as GameObject;	
		TipsGUI tipsGUI = tips.GetComponent<TipsGUI>();
		tipsGUI.Init(TipsGUI.InitMode.FRIEND_MODE);

		Destroy(transform.root.gameObject);
	}

	public void VisitFriendPlayer(int fID)
	{
		ActionManager.Start();
		AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
		// Visit state is set before the coroutine runs: era 1, friend kind and the friend's id,
		// after the player's own data has been sent.
		CurrentPlayer.currentEraID = 1;
		CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.FRIEND;

		CurrentPlayer.friendID = fID;

		DinoDateTime.SetLastPlayTime();
		StartCoroutine(VisitFriend());
	}
	
	private void VisitRandomPlayer()
	{
		ActionManager.Start();
		AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
		DinoDateTime.SetLastPlayTime();
		
		// Adds a request component to this object; its result comes back by message name to
		// VisitRandomPlayerCallback.
		DApiAccess dAccess = gameObject.AddComponent<DApiAccess>();
		dAccess.SetSendMsg(gameObject, "VisitRandomPlayerCallback");
		
		int myUid = DinosaurLib.DApiReceiverData.playerData.playerNo;
		int myTotalExp = DinosaurLib.DApiReceiverData.playerData.totalExp;

		// Sends the player's own number and total experience with the random visit request.
		StartCoroutine(dAccess.GetRamdomVisitPlayerId(myUid, myTotalExp));
	}

	private void VisitRandomPlayerCallback(DApiAccessResult p)
	{
		DinosaurLib.RandomVisitData randomVisitData = (DinosaurLib.RandomVisitData)p.apiObjData;
		int	uid = randomVisitData.uid;
		string gameCenterId = randomVisitData.gameCenterId;

		// A uid of 0 means no player was found, so the action ends and the main page stays.
		if(uid == 0)	{
			ActionManager.Finish();
			return;
		}

		// Any result code other than RECEV_OK ends the action and stays on the main page.
		switch(p.code)
		{
			case DApiAccessResult.EnumResult.RECEV_OK:
				{
					DebugPlayMode.Log("Receive OK");
					CurrentPlayer.currentEraID = 1;
					// A successful result stores the visited player's uid and Game Center id, then
					// leaves through the same Tips rebuild as a friend visit.
					CurrentPlayer.playerKind = CurrentPlayer.PlayerKind.RANDOM_PLAYER;

					CurrentPlayer.friendID = uid;
					CurrentPlayer.friendGameCenterID = gameCenterId;
					StartCoroutine(VisitFriend());
				}
				break;
			default:
				{
					ActionManager.Finish();
				}
				break;
		}
	}
	
	public IEnumerator MakeShopPage(CategoryTab.TAB category = CategoryTab.TAB.EGG, SortUI.DINOSAUR_ATTRIBUTE sortType = SortUI.DINOSAUR_ATTRIBUTE.NO)
	{
		// Returns without opening the shop if map objects are still loading.
		if(StageDirectorWithServer.makeMapObjectLoadEnd == false)yield break;
		
		// Waits for the main page to be disabled before creating the shop over it.
		yield return StartCoroutine(MainPageDisabled());
		
		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Shop/Shop")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.GetComponent<ShopGUI>().Init(category, sortType, transform.root.gameObject);
	}

	/// <summary>
	/// Same flow as the other overload, but for currency sort types; it passes false as the extra
	/// Init argument.
	/// </summary>
	public IEnumerator MakeShopPage(CategoryTab.TAB category = CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE sortType = SortUI.VALUE_ATTRIBUTE.NO)
	{
		if(StageDirectorWithServer.makeMapObjectLoadEnd == false)yield break;

		yield return StartCoroutine(MainPageDisabled());

		GameObject go = Instantiate(UnityEngine.Resources.Load("Prefab/Shop/Shop")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.GetComponent<ShopGUI>().Init(category, sortType, transform.root.gameObject, false);
	}
}
