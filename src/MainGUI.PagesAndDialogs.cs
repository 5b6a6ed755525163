/*
 * Opens the game's full-screen pages and modal dialogs from prefabs loaded by path, and keeps the
 * menu badge counters in step with the player data held in DApiReceiverData. Page coroutines first
 * wait for MainPageDisabled to finish, then instantiate the page, reset its transform and call its
 * Init with the scene root. Most dialog methods call SetOpenDialog, instantiate the prefab, parent
 * it under the shared static _mainGUI through SetDialogPostion, and only then pass arguments and
 * callbacks to the dialog's Initalize. CreateDialog and DeleteDialog move the static _anchorDepth
 * counter down and up, and clear the dialog status when it returns to ANCHOR_DEPTH. The collection
 * checks compare the master reward rows with owned dragon levels to decide which reward dialog or
 * badge to show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DinosaurLib;

public partial class MainGUI : MonoBehaviour
{
	public void SetBattleSelectDialog()
	{
		// SetOpenDialog runs first. SetDialogPostion then parents the new object before Initalize,
		// so the dialog is already in the UI hierarchy when it sets itself up; every dialog method
		// below follows this order.
		this.SetOpenDialog();

		GameObject createObject = Instantiate(Resources.Load("Prefab/Dialog/BattleSelectDialog")) as GameObject;
		MainGUI.SetDialogPostion(createObject);

		BattleSelectDialog settingDialog = createObject.GetComponent<BattleSelectDialog>();
		settingDialog.Initalize();
	}

	// アドベンチャー画面を表示する
	private IEnumerator SetAdventurePage()
	{
		// The new page is only built once the MainPageDisabled coroutine has completed, because
		// yield return on StartCoroutine suspends until that coroutine ends.
		yield return StartCoroutine(this.MainPageDisabled());

		// A helper list is requested only when none is cached yet. An existing list is left
		// untouched.
		if (FriendUtil.GetPlayerHelperLists() == null) {
			FriendUtil.SetEnableGetHelperList(true);
		}

		GameObject goAdventure = Instantiate(Resources.Load("Prefab/Adventure/Adventure")) as GameObject;
		// The prefab is not parented, so these local values place it at the world origin with no
		// rotation and unit scale.
		goAdventure.transform.localPosition = Vector3.zero;
		goAdventure.transform.localRotation = Quaternion.identity;
		goAdventure.transform.localScale = Vector3.one;
		// Init receives the root GameObject of this MainGUI's hierarchy, which the page uses as
		// its owner.
		goAdventure.GetComponent<AdventureGUI>().Init(this.transform.root.gameObject, false);

		// SDKイベント
		SdkEvent.TutorialProgress(3);		// チュートリアル：ドラゴン初収集 遷移成功
	}

	// リーグ対戦の対戦相手選択画面表示
	public void OpenLeagueBattlePage(int opponentUid = 0)
	{
		// The league mode and the opponent uid are passed straight through to SetArenaBattle. A
		// uid of 0 is the default when no opponent is given.
		StartCoroutine(this.SetArenaBattle(ArenaBattle.ArenaManager.Arena_Battle_Kind.League, opponentUid));
	}

	// ギルド対戦画面を表示する
	private IEnumerator SetArenaBattle(
		ArenaBattle.ArenaManager.Arena_Battle_Kind arenaMode = ArenaBattle.ArenaManager.Arena_Battle_Kind.Global,
		int opponentUid = 0)
	{
		// Called without arguments, this coroutine opens the Global arena mode with opponent uid
		// 0.
		yield return StartCoroutine(this.MainPageDisabled());

		GameObject goArena = Instantiate(Resources.Load("Prefab/Arena/ArenaBattle")) as GameObject;
		goArena.transform.localPosition = Vector3.zero;
		goArena.transform.localRotation = Quaternion.identity;
		goArena.transform.localScale = Vector3.one;
		goArena.GetComponent<ArenaBattle.ArenaManager>().Init(this.transform.root.gameObject,
			arenaMode, opponentUid);
	}

	// アランの館を表示する
	private IEnumerator SetMelranorMansionPage()
	{
		yield return StartCoroutine(this.MainPageDisabled());

		GameObject goTrading = Instantiate(Resources.Load("Prefab/MelranorMansion/MelranorMansionGui")) as GameObject;

		goTrading.transform.localPosition = Vector3.zero;
		goTrading.transform.localRotation = Quaternion.identity;
		goTrading.transform.localScale = Vector3.one;
		goTrading.GetComponent<MelranorMansionGui>().Init(this.transform.root.gameObject);
	}

	// エッグストレージを表示する
	public IEnumerator SetEggStorege()
	{
		yield return StartCoroutine(this.MainPageDisabled());

		GameObject goEggStorage = Instantiate(Resources.Load("Prefab/EggStorage/EggStorage")) as GameObject;

		goEggStorage.transform.localPosition = Vector3.zero;
		goEggStorage.transform.localRotation = Quaternion.identity;
		goEggStorage.transform.localScale = Vector3.one;
		// The egg storage always opens on the EGGS tab from here.
		goEggStorage.GetComponent<EggStorage>().Init(EggStorageCategoryTab.TAB.EGGS, transform.root.gameObject);
	}

	// Seine発電機画面を表示する
	public IEnumerator SetSeineGeneratingPage(SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO)
	{
		yield return StartCoroutine(this.MainPageDisabled());

		GameObject goSeineGenerating = Instantiate(Resources.Load("Prefab/SeineGeneratingFacility/SeineGeneratingGui")) as GameObject;
		goSeineGenerating.transform.localPosition = Vector3.zero;
		goSeineGenerating.transform.localRotation = Quaternion.identity;
		goSeineGenerating.transform.localScale = Vector3.one;
		// The sort attribute defaults to NO and is handed unchanged to the generator page.
		goSeineGenerating.GetComponent<SeineGeneratingGui>().Init(this.transform.root.gameObject, sort);
	}
	
	// オプションを表示する
	public void SetOptionDialog()
	{
		this.SetOpenDialog();

		GameObject settingDialog = Instantiate(Resources.Load("Prefab/Dialog/old/OptionDialog")) as GameObject;
		MainGUI.SetDialogPostion(settingDialog);

		OptionDialog script = settingDialog.GetComponent<OptionDialog>();
		script.Initalize();
	}

	// 動画ダイアログを表示する
	public IEnumerator SetMakeMovieDialog()
	{
		// Waits one frame before the dialog is opened.
		yield return 0;
		this.SetOpenDialog();

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/MovieDialog")) as GameObject;
		MainGUI.SetDialogPostion(dialog);

		// CallbackMovieDialog receives the user's yes/no answer when the movie dialog closes.
		dialog.GetComponent<MovieDialog>().Initalize(CallbackMovieDialog);
	}

	private void CallbackMovieDialog(bool yes)
	{
		// Only a yes answer leads on to the reward dialog, with a fixed reward of 1 jewel. A no
		// answer ends the flow with nothing shown.
		if (yes) {
			SetMovieRewardDialog(1);
		}
		
	}

	// 動画報酬ダイアログを表示する
	private void SetMovieRewardDialog(int jewel)
	{
		// The stage director's movie object is hidden before the reward dialog appears.
		StageDirectorWithServer.stageDirectorWithServer.SetActiveMoviObj(false);
		
		this.SetOpenDialog();

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/MovieRewardDialog")) as GameObject;
		MainGUI.SetDialogPostion(dialog);

		// The particle camera is assigned before Initalize so it is already in place when the
		// dialog sets itself up.
		dialog.GetComponent<MovieRewardDialog>().SetParticleCamera(this.particleCamera);
		// The reward is always a Jewel with master id 0. The dialog returns the amount and kind to
		// CallbackMovieRewardDialog.
		dialog.GetComponent<MovieRewardDialog>().Initalize(jewel, Dialog.Page_Kind.MAIN, CallbackMovieRewardDialog, MovieRewardDialog.RewardKind.Jewel, 0);
	}

	// 動画報酬ダイアログのコールバック
	private void CallbackMovieRewardDialog(int jewel, MovieRewardDialog.RewardKind rewardKind)
	{
		// The jewels are credited first, and then the fireworks effect is destroyed.
		SetMovieEndJewelGet(jewel);
		DestroyFireWork();
	}
	
	// 両替とかで使う
	public void SetMovieRewardDialogForGift(int acqCount, MovieRewardDialog.RewardKind rewardKind, int masterId)
	{
		
		// This is the gift variant: the caller chooses the count, the reward kind and the master
		// id, and the result goes to CallbackMovieRewardDialogForGift instead.
		this.SetOpenDialog();

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/MovieRewardDialog")) as GameObject;
		MainGUI.SetDialogPostion(dialog);

		dialog.GetComponent<MovieRewardDialog>().SetParticleCamera(this.particleCamera);
		dialog.GetComponent<MovieRewardDialog>().Initalize(acqCount, Dialog.Page_Kind.MAIN, CallbackMovieRewardDialogForGift, rewardKind, masterId);
	}

	// 動画報酬ダイアログのコールバック
	private void CallbackMovieRewardDialogForGift(int acqCount, MovieRewardDialog.RewardKind unsureKind)
	{
		// Only the Jewel kind is credited here. Any other kind passes through the switch without a
		// credit.
		switch ( unsureKind ) {
		case MovieRewardDialog.RewardKind.Jewel:
			SetMovieEndJewelGet(acqCount);
			break;
		}

		// チュートリアル中でなければプレイヤーデータを保存
		if (!TutorialController.InTutorialNow()) {
			// The player data is sent with a null callback and Normal save mode.
			AccountManager.SendPlayerData(null, AccountManager.PlayerDataSaveMode.Normal);
		}
	}

	// フードハウスダイアログを表示する
	public void SetMakeFoodDialog(FoodHouse foodHouse)
	{
		this.SetOpenDialog();

		GameObject makeFoodDialog = Instantiate(Resources.Load("Prefab/Dialog/MakeFoodDialog")) as GameObject;
		MainGUI.SetDialogPostion(makeFoodDialog);

		makeFoodDialog.GetComponent<MakeFoodDialog>().Initalize(foodHouse);
	}

	// 拡張確認ダイアログを表示する
	public void SetMakeUnlockExpandDialog(ExpandCondition expand)
	{
		this.SetOpenDialog();

		GameObject slotDialog = Instantiate(Resources.Load("Prefab/AlertDialog/UnlockExpandDialog")) as GameObject;
		MainGUI.SetDialogPostion(slotDialog);

		// Both of the other Initalize arguments are passed as null from this entry point.
		slotDialog.GetComponent<UnlockExpandDialog>().Initalize(expand, null, null);
	}

	// 恐竜詳細ダイヤログを表示する
	public IEnumerator SetDragonDetailDaialog(DinosaurButton db, GameObject root, bool isCallbak = false, bool isHatch = false)
	{
		// Waits one frame before the dialog is opened.
		yield return 0;

		this.SetOpenDialog();

		GameObject dialog = (GameObject)(Instantiate(Resources.Load("Prefab/Dialog/CharaDetailDialog")));
		MainGUI.SetDialogPostion(dialog);

		// Only with isCallbak does the dialog get CallbackCharaDetailDaialog and the isHatch flag.
		// Otherwise it gets just the button and the root.
		if (isCallbak) {
			dialog.GetComponent<CharaDetailDialog>().Initalize(db, root, CallbackCharaDetailDaialog, isHatch);
		} else {
			dialog.GetComponent<CharaDetailDialog>().Initalize(db, root);
		}
	}

	// 恐竜詳細ダイヤログコールバック
	private void CallbackCharaDetailDaialog()
	{
        // Raised when the detail dialog calls back, and only when it was opened with isCallbak.
        MainPlayer.SetHatch(true);
	}

	// OKダイヤログ
	public void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false, Action onAction = null)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		// The caller's onAction is passed through, together with true and the button label "OK".
		alertDialog.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.MAIN, onAction, true, "OK");
	}

	// 不足表示ダイヤログ
	public void SetShortageDialog(ShortageDialog.Value type, int needValue, GameObject dialog = null)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		// This overload passes null for the other page, so only the given dialog is handed over
		// for closing.
		alertDialog.GetComponent<ShortageDialog>().Initalize(type, needValue, dialog, Dialog.Page_Kind.MAIN, null);
	}

	// 不足表示ダイヤログ（１個下の階層も閉じる要求）
	public void SetShortageDialog(ShortageDialog.Value type, int needValue, GameObject dialog, GameObject otherPage)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		ShortageDialog script = alertDialog.GetComponent<ShortageDialog>();
		// otherPage is forwarded so the shortage dialog can also close the layer beneath the given
		// dialog.
		script.Initalize(type, needValue, dialog, Dialog.Page_Kind.MAIN, otherPage);
	}

	// 売ダイヤログ
	public void SetSellDialog(SellDialog.SellType type, int sellValue, GameObject sellObject)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/SellDialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		alertDialog.GetComponent<SellDialog>().Initalize(type, sellValue, sellObject);
	}

	// 5匹目のドラゴン取得ダイアログ表示
	private void SetFiveDragonCollectDialog()
	{
		FiveDragonCollectDialog fiveDragonCollectDialog = _mainGUI.GetComponent<FiveDragonCollectDialog>();
		if (fiveDragonCollectDialog != null) {
			return;	// 5匹目のドラゴンダイアログが表示済みの場合は何もしない
		}

		this.SetOpenDialog();	//ダイアログ表示カウンタ+1

		GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/FiveDragonCollectDialog")) as GameObject;	//ダイアログをロード
		MainGUI.SetDialogPostion(dialog);	//ダイアログの初期設定

		dialog.GetComponent<FiveDragonCollectDialog>().Initialize(CallbackFiveDragonCollectDialog);	//5匹目のドラゴンダイアログに初期情報をセット
	}

	// 5匹目のドラゴン取得ダイアログ表示チェック
	private void CheckFiveDragonCollectDialog()
	{
		// Both conditions must hold: the collection count must be exactly 5 and clearAreaId must
		// be 1. At 4 or 6 dragons, or with another area cleared, nothing is shown or logged, and
		// the flag below is cleared either way.
		if (Dinosaur.CountDragonCollection() == 5 && DinosaurLib.DApiReceiverData.playerData.clearAreaId == 1) {

			SetFiveDragonCollectDialog();	//5匹目のドラゴンダイアログ表示
			AppsFlyerManager.TrackEvent("dragon_collect_5", "1", 1);	// アドベンチャー解放(AF) 5匹目のドラゴンコレクション解禁 : dragon_collect_5
			FirebaseManager.LogEvent("dragon_collect_5");	// アドベンチャー解放(自前1) 5匹目のドラゴンコレクション解禁 : dragon_collect_5
		}
		//ダイアログ開放チェック中フラグを解除
		this.delayFiveDragonCollectDialogFlag = false;

	}

	// 5匹目のドラゴン取得コールバック
	private void CallbackFiveDragonCollectDialog(bool yes)
	{
		// Only a yes answer goes on to the adventure page.
		if (yes) {
			this.StartCoroutine(this.SetAdventurePage());
		}
	}

	// コレクションの報酬獲得進捗ダイアログ表示
	public void SetCollectionRewardProgDialog(MasterCollectionReward masterCollectionReward, 
		Action<GameObject> callback = null, GameObject root = null)
	{
		this.SetOpenDialog();

		GameObject dialog = Instantiate(Resources.Load("Prefab/Collection/CollectionRewardProgDialog")) as GameObject;
		MainGUI.SetDialogPostion(dialog);

		// The callback and root are forwarded as given; both default to null.
		dialog.GetComponent<CollectionRewardProgDialog>().Initalize(masterCollectionReward, callback, root);
	}

	// 演出画面開始ダイアログを表示する
	public void SetRewardTransitionDialog(MasterCollectionReward masterCollectionReward, Action<bool> callback = null, bool isHatch = false)
	{
		this.SetOpenDialog();
		GameObject dialog = Instantiate(Resources.Load("Prefab/Collection/RewardTransitionDialog")) as GameObject;
		MainGUI.SetDialogPostion(dialog);
		// As in the other dialogs, the particle camera is set before Initalize; isHatch and the
		// callback go to the transition dialog.
		RewardTransitionDialog script = dialog.GetComponent<RewardTransitionDialog>();
		script.SetParticleCamera(this.particleCamera);
		script.Initalize(masterCollectionReward, callback, isHatch);
		
	}

	// Info表示ダイアログ
	public void SetInfoDialog(MasterMapObject selectObject, int objectLevel = 0)
	{
		this.SetOpenDialog();

		GameObject simInfoDialog = Instantiate(Resources.Load("Prefab/Dialog/SimInfoDialog")) as GameObject;
		MainGUI.SetDialogPostion(simInfoDialog);

		// objectLevel defaults to 0 when the caller gives no level.
		simInfoDialog.GetComponent<SimInfoDialog>().Initalize(selectObject, objectLevel);
	}
	
	// 強化ダイアログ表示
	public void SetUpgradeDialog(UpgradeDialog.ValueType type, int upgradeValue, GameObject upgradeObject, UpgradeDialog.UpgradeType upgradeType)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/UpgradeDialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		// Every upgrade dialog opened from here uses Page_Kind.MAIN.
		alertDialog.GetComponent<UpgradeDialog>().Initalize(type, upgradeValue, upgradeObject, upgradeType, Dialog.Page_Kind.MAIN);
	}

	// 祠強化ダイアログ表示
	public void SetShrineUpgradeDialog(MasterMagicTemple master, GameObject upgradeObject)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/ShrineUpgradeDialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		alertDialog.GetComponent<ShrineUpgradeDialog>().Initalize(master, upgradeObject, Dialog.Page_Kind.MAIN);
	}

	// ストレージ拡張ダイアログ表示
	public void SetStorageUpgradeDialog(Storage storage)
	{
		this.SetOpenDialog();

		GameObject storageExpandDialog = Instantiate(Resources.Load("Prefab/AlertDialog/old/StorageUpgradeDialog")) as GameObject;
		MainGUI.SetDialogPostion(storageExpandDialog);

		storageExpandDialog.GetComponent<StorageUpgradeDialog>().Initalize(storage);
	}

	// 終了報告ダイアログを表示する
	public void SetFinishDialog(FinishDialog.ObjectType type, int nesSec, DateTime beginData, GameObject selectObject, int speedUpTime = 0)
	{
		// Elapsed seconds since beginData, measured on the game's PST clock, plus any speed-up.
		// Example: nesSec 600, begun 500 s ago, speedUpTime 200 gives nowTime 700 > 600, so the
		// method returns and no dialog opens.
		int nowTime = (int)(DinoDateTime.GetDinosaurPstTime(false) - beginData).TotalSeconds + speedUpTime;
		// No dialog opens for a non-positive duration or for a timer already past its end. At
		// nowTime equal to nesSec the dialog still opens.
		if (nesSec <= 0 || nowTime > nesSec) {
			return;
		}

		this.SetOpenDialog();

		// Food and Egg use their own prefabs; any other type uses the generic FinishDialog. Only
		// the Egg and generic dialogs receive speedUpTime.
		if (type == FinishDialog.ObjectType.Food) {
			GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/FoodFinishDialog")) as GameObject;
			MainGUI.SetDialogPostion(alertDialog);
			alertDialog.GetComponent<FoodFinishDialog>().Initalize(nesSec, beginData, selectObject, type);
		} else if (type == FinishDialog.ObjectType.Egg) {
			GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/EggFinishDialog")) as GameObject;
			MainGUI.SetDialogPostion(alertDialog);
			alertDialog.GetComponent<EggFinishDialog>().Initalize(nesSec, beginData, selectObject, type, speedUpTime);
		} else {
			GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/FinishDialog")) as GameObject;
			MainGUI.SetDialogPostion(alertDialog);
			alertDialog.GetComponent<FinishDialog>().Initalize(nesSec, beginData, selectObject, type, speedUpTime);
		}
	}

	// 属性飼育終了ダイアログを表示する
	public void SetAttributeFoodAgingDialog(int nesSec, DateTime beginDate, GameObject selectObject, AttributeFoodAgingDialog.SelectMode selectMode)
	{
		this.SetOpenDialog();

		GameObject attributeFoodAgingDialog = Instantiate(Resources.Load("Prefab/Dialog/AttributeFoodAgingDialog")) as GameObject;
		MainGUI.SetDialogPostion(attributeFoodAgingDialog);
		// The duration, start time and select mode are passed unchanged to the aging dialog.
		attributeFoodAgingDialog.GetComponent<AttributeFoodAgingDialog>().Initalize(nesSec, beginDate, selectObject, selectMode);
	}

	// Buy次世代ヒントカード表示
	public void SetBreedingHintDialog(BreedingHintCard card)
	{
		this.SetOpenDialog();

		GameObject hintCardDialog = Instantiate(Resources.Load("Prefab/Dialog/BuyBreedingHintDialog")) as GameObject;
		MainGUI.SetDialogPostion(hintCardDialog);

		// The hint card dialog always opens with Page_Kind.MAIN.
		hintCardDialog.GetComponent<BuyBreedingHintDialog>().Initalize(card, Dialog.Page_Kind.MAIN);
	}

	// 配置確認ダイアログ
	public void SetPlaceDialog(int id, Nest nest)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBtPlace")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		// The id and nest are passed directly to the placement confirmation.
		alertDialog.GetComponent<AlertBtPlace>().Initalize(id, nest);
	}

	// フード解放ダイアログ
	public void SetFoodUnlockDialog(int unlockCost, FoodHouse foodhouse, GameObject generationDialog)
	{
		this.SetOpenDialog();

		GameObject alertDialog = Instantiate(Resources.Load("Prefab/AlertDialog/FoodUnlockDialog")) as GameObject;
		MainGUI.SetDialogPostion(alertDialog);

		// The title and body are localized here. The unlock cost is formatted into the
		// ResearchDialogText template, and the coin icon is fixed.
		alertDialog.GetComponent<FoodUnlockDialog>().Initalize(
			Dialog.ICON_TYPE.Coin,
			Localization.Get("ResearchDialogTitle"),
			string.Format(Localization.Get("ResearchDialogText"), unlockCost),
			foodhouse,
			generationDialog);
			
	}

	// チュートリアル会話画面
	public void SetTutorialDialog(string[] ward)
	{
	}

	// チェック卵報酬ダイヤログを表示する
	public void SetCheckEggRewardDialog(int dinosaurId)
	{
		this.SetOpenDialog();

		// The dinosaur's resources are prepared before the reward dialog is instantiated.
		ResourcesSetting.SetDinosaurResources(dinosaurId, true);
		GameObject goCheckEggResultDialog = Instantiate(Resources.Load("Prefab/AlertDialog/old/CheckEggRewardDialog")) as GameObject;
		MainGUI.SetDialogPostion(goCheckEggResultDialog);
		CheckEggRewardDialog checkEggRewardDialog = goCheckEggResultDialog.GetComponent<CheckEggRewardDialog>();
		// This dialog is tagged Page_Kind.GOAL with a final argument of 0, unlike the MAIN pages
		// above.
		checkEggRewardDialog.Initialize(dinosaurId, Dialog.Page_Kind.GOAL, 0);
	}

	// ダイヤログ位置設定
	public static void SetDialogPostion(GameObject setObject)
	{
		// This method is static and parents to the static _mainGUI, so callers need no MainGUI
		// reference. The scale it sets is zero, so nothing is visible at that size until a scale
		// is set, and the object sits 10 units along local z.
		setObject.transform.parent = _mainGUI.transform;
		setObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
		setObject.transform.localPosition = new Vector3(0.0f, 0.0f, 10.0f);
	}

	/// <summary>
	/// Each call lowers the shared depth by one and returns it, so nested dialogs get successively
	/// lower depths. Each call must be matched by one DeleteDialog.
	/// </summary>
	public static int CreateDialog()
	{
		_anchorDepth--;
		return _anchorDepth;
	}

	public static void DeleteDialog()
	{
		// Closing a dialog raises the depth by one. Reaching ANCHOR_DEPTH means no dialog is left
		// open, so the dialog status is cleared and CheckStatus runs.
		_anchorDepth++;
		
		if ( (_anchorDepth) == ANCHOR_DEPTH ) {
			SetDialogStatus(false);
			MainGUI.GetMainGUI().CheckStatus();
		}else if ( (_anchorDepth)  > ANCHOR_DEPTH ) {
			SetDialogStatus(false);
			_anchorDepth = ANCHOR_DEPTH;
			MainGUI.GetMainGUI().CheckStatus();
			
			DebugPlayMode.LogError("DialogPositionError!");
		}
	}

	/// <summary>
	/// Outside the tutorial every button is allowed. Inside it, only listed event/button pairs
	/// return true, and any other pair returns false. Example: GOAL at event 20 with tutorialCount
	/// 2 breaks out of the switch and returns false.
	/// </summary>
	private bool CheckTutorial(MainGUI.Button_Kind kind)
	{
		if (TutorialController.InTutorialNow()) {
			int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
			if (kind == Button_Kind.GOAL) {
				switch (tutorialEvent) {
				case 20:
					// At event 20, GOAL is accepted only while tutorialCount is 1. Accepting it
					// hides the arrow and advances the count, so a second press at the same event
					// is refused.
					if (TutorialController.tutorialCount == 1) {
						this.tutorialArrow.gameObject.SetActive(false);
						TutorialController.tutorialCount++;
						return true;
					}
					break;
				case 19:
				// For these events, GOAL is always accepted, and it hides the arrow and advances
				// tutorialCount.
				case 21:
				case 0:
				case 3:
				case 6:
				case 8:
				case 13:
					this.tutorialArrow.gameObject.SetActive(false);
					TutorialController.tutorialCount++;
					return true;
				}
			} else if (kind == Button_Kind.EXPANSION) {
				// Expansion is allowed at every tutorial event. Attack is allowed only at event 15
				// and storage only at event 17.
				return true;
			} else if (kind == Button_Kind.ATTACK) {
				if (tutorialEvent == 15) {
					return true;
				}
			} else if (kind == Button_Kind.STORAGE) {
				if (tutorialEvent == 17) {
					return true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Completed rewards win: a reward from Dinosaur.UpdateCollectionReward opens the transition
	/// dialog. Outside the tutorial, the dragon is then marked as seen-new, and if there was no
	/// completed reward a progress dialog may open instead. If no dialog opens at all,
	/// SetCharaDetailDialog is sent to root. During the tutorial nothing past the first dialog
	/// happens.
	/// </summary>
	public IEnumerator UpdateCollectionReward(int dinosaurMasId, GameObject root, bool isHatch = false)
	{
		MasterCollectionReward getCollectionReward = null;
		getCollectionReward = Dinosaur.UpdateCollectionReward();

		bool isDialogOpen = false;
		if (getCollectionReward != null) {
			this.SetRewardTransitionDialog(getCollectionReward, this.CallBackRewardTransitionDialog, isHatch);
			isDialogOpen = true;
		}

		if (!TutorialController.InTutorialNow()) {
			// Dragon master ids are 1-based, so id n is stored at index n-1. A value of 1 marks
			// the dragon as new, which SetCollectionNumber picks up.
			DinosaurLib.DApiReceiverData.playerData.dinosaurCollectionViewManages[dinosaurMasId - 1] = 1;
			for (int i=0; i< DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon.Length; ++i) {
				RewardViewNeedDragon rn = DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon[i];
				for (int x=0; x<rn.needDragon.Length; ++x) {
					// Every need-dragon entry for this dragon, across all reward rows, gets state
					// 1.
					if (rn.needDragon[x].dragonId == dinosaurMasId) {
						rn.needDragon[x].state = 1;
					}
				}	
			}
			// The badge is refreshed after the flags above are written, so it reflects them.
			this.SetCollectionNumber();

			if (getCollectionReward == null) {
				// Each yield return null defers the rest of the work by one frame.
				MasterCollectionReward[] master = DApiReceiverData.masterCollectionRewards;      yield return null;
				MasterCollectionReward progCollectionReward = null;

				if (progCollectionReward == null) {
					// Index i of collectionRewardViewNeedDragon is used to index master, so the
					// two arrays are read as parallel. The first row holding this dragon at state
					// 1 is chosen.
					for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon.Length; ++i) {
						RewardViewNeedDragon rn = DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon[i];
						for (int x = 0; x < rn.needDragon.Length; ++x) {
							if (rn.needDragon[x].state == 1 && rn.needDragon[x].dragonId == dinosaurMasId) {
								progCollectionReward = master[i];
								break;
							}
						}
						if (progCollectionReward != null) {
							break;
						}
					}
				}
				
				if (progCollectionReward == null) {
					int[] dc = DApiReceiverData.playerData.dinosaurCollections;                                yield return null;
					int[] crc = DApiReceiverData.playerData.collectionRewardComp;                              yield return null;	// レーダーチャートの状態
                 
					// Each reward row is tested in order and the first match wins. The loop runs
					// over collectionRewardComp, whose index i is also used on the master rows.
					for (int i = 0; i < crc.Length; ++i) {
						int chk = 0;
						int d_id = 0;
						bool isNowAcquired = false;

						for (int x = 0; x < master[i].needDragons.Length; ++x) {
							// The collection value at dragonId-1 counts toward the row only when
							// it is above zero and at least the required level.
							d_id = dc[master[i].needDragons[x].dragonId - 1];					// 手持ちに持っているドラゴンを探索
							if (0 < d_id && master[i].needDragons[x].level <= d_id) {			// 当該ドラゴン１匹と判定（手持ち＆必要LVを満たしている）
								chk++;															// 判定１個必要 
							}
							if (master[i].needDragons[x].dragonId == dinosaurMasId) {		    // カレントのドラゴン
								isNowAcquired = true;											// 判定を満たすのに必要なドラゴンを獲得するフラグ設定
							}
						}

						// A row is chosen when it lists the current dragon and more of its dragons
						// now qualify than the recorded completion count. Example: a row needs
						// dragons 3 (level 2) and 7; dc[2]=4 and dc[6]=0 give chk 1, so with crc 0
						// and current dragon 3 that row is chosen.
						if (isNowAcquired && crc[i] < chk) {
							progCollectionReward = master[i];
							break;
						}
					}
				}

				if (progCollectionReward != null) {
					this.SetCollectionRewardProgDialog(progCollectionReward, this.CallBackCollectionRewardProgDialog, root);
					isDialogOpen = true;
				}
			}

			if (!isDialogOpen) {
				// root is dereferenced here without a null check, so this path needs a non-null
				// root.
				root.SendMessage("SetCharaDetailDialog");
			}
		}
	}

	/// <summary>
	/// When the progress dialog closes, the badge is refreshed and the detail dialog request goes
	/// on to root, if one was given.
	/// </summary>
	private void CallBackCollectionRewardProgDialog(GameObject root)
	{
		this.SetCollectionNumber();
		if (root != null) {
			root.SendMessage("SetCharaDetailDialog");
		}
	}
	
	private void CheckCollectionReward()
	{
		// This is the same completed-reward check as the first step of UpdateCollectionReward, but
		// without root or hatch handling.
		MasterCollectionReward getCollectionReward = Dinosaur.UpdateCollectionReward();
		if (getCollectionReward != null) {
			GetMainGUI().SetRewardTransitionDialog(getCollectionReward, this.CallBackRewardTransitionDialog);
		}
	}
	
	/// <summary>
	/// When reward flags equal to 1 exist, the badge shows how many there are. Otherwise it shows
	/// "!" if any check finds something new, or it is hidden. Those checks run in order (new
	/// dragons, reward view flags, need-dragon state 1, pending progress), and each runs only while
	/// nothing has been found yet.
	/// </summary>
	public void SetCollectionNumber()
	{
		bool isNew = false;

		int[] hasRewardFlags = DApiReceiverData.playerData.collectionReward;
		int collectionRewardNum = 0;
		// With no collection rewards the reward arrays are null, and only new dinosaurs count.
		for (int i=0; hasRewardFlags != null && i<hasRewardFlags.Length; ++i) {
			if (hasRewardFlags[i] == 1) {
				collectionRewardNum++;
			}
		}
		
		if (0 < collectionRewardNum) {
			// The badge object is the grandparent of the number label, so the whole badge is shown
			// or hidden, not just the text.
			this.collectionNumber.transform.parent.parent.gameObject.SetActive(true);
			this.collectionNumber.text = collectionRewardNum.ToString();
		}
		else {
			// An entry of 1 is a dragon marked new, as UpdateCollectionReward does.
			int[] listenerViewManages = DinosaurLib.DApiReceiverData.playerData.dinosaurCollectionViewManages;
			for (int i = 0; i < listenerViewManages.Length; i++) {
				if (listenerViewManages[i] == 1) {
					isNew = true;
					break;
				}
			}
			
			if (!isNew && hasRewardFlags != null) {
				int[] viewManagesList = DinosaurLib.DApiReceiverData.playerData.collectionRewardViewManages;
				for (int i = 0; i < viewManagesList.Length; i++) {
					if (viewManagesList[i] == 1) {
						isNew = true;
						break;
					}
				}
			}

			if (!isNew && hasRewardFlags != null) {
				for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon.Length; ++i) {
					RewardViewNeedDragon rn = DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon[i];
					for (int x = 0; x < rn.needDragon.Length; ++x) {
						if (rn.needDragon[x].state == 1) {
							isNew = true;
							break;
						}
					}
					if (isNew) {
						break;
					}
				}
			}
			
			if (!isNew && hasRewardFlags != null) {
				MasterCollectionReward[] master = DApiReceiverData.masterCollectionRewards;
				int[] dc = DApiReceiverData.playerData.dinosaurCollections;
				int[] crc = DApiReceiverData.playerData.collectionRewardComp;					// レーダーチャートの状態
				
				// This is the same qualifying count as in UpdateCollectionReward, but any row
				// whose count exceeds its recorded completion counts, whichever dragon it lists.
				for (int i = 0; i < crc.Length; ++i) {
					int chk = 0;
					int d_id = 0;
					
					for (int x = 0; x < master[i].needDragons.Length; ++x) {
						d_id = dc[master[i].needDragons[x].dragonId - 1];						// 手持ちに持っているドラゴンを探索
						if (0 < d_id && master[i].needDragons[x].level <= d_id) {				// 当該ドラゴン１匹と判定（手持ち＆必要LVを満たしている）
							chk++;																// 判定１個必要 
						}
					}

					if (crc[i] < chk) {
						isNew = true;
						break;
					}
				}
			}

			// "!" replaces a number whenever something is new but no reward is ready to claim.
			if (isNew) {
				this.collectionNumber.transform.parent.parent.gameObject.SetActive(true);
				this.collectionNumber.text = "!";
			}
			else {
				this.collectionNumber.transform.parent.parent.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The badge total is the number of distinct unseen egg kinds plus each unseen treasure and
	/// each unseen ticket. Example: eggs [4,4,9] with egg 4 unviewed and 9 viewed, plus one
	/// unviewed ticket, gives 2.
	/// </summary>
	public void SetEggStorageNumber()
	{
		int unseenCount = 0;
		// 未見卵
		if (DinosaurLib.DApiReceiverData.playerData.havingStorageEggs != null) {
			// Distinct makes duplicate eggs of one master id count once. The view record is
			// indexed by masterId-1.
			foreach (int masterId in DinosaurLib.DApiReceiverData.playerData.havingStorageEggs.Distinct()) {
				if (DinosaurLib.DApiReceiverData.playerData.playerViewManege.eggStorage[masterId - 1].referCount == 0) {
					unseenCount++;
				}
			}
		}
        // 未見割引券
    	if (DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures != null) {
    		for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures.Count; ++i) {
    			if (DinosaurLib.DApiReceiverData.playerData.havingStorageTreasures[i].viewCnt == 0) {
    				unseenCount++;
                }
            }
        }
        // 未見進化スクロール
        if (DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null) {
            for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count; ++i) {
                if (DinosaurLib.DApiReceiverData.playerData.havingStorageTickets[i].viewCnt == 0) {
                    unseenCount++;
                }
            }
        }
    	// The badge is hidden when the total is 0.
    	if (0 < unseenCount) {
			this.eggStorageNumber.transform.parent.parent.gameObject.SetActive(true);
			this.eggStorageNumber.text = unseenCount.ToString();
		}
		else {
			this.eggStorageNumber.transform.parent.parent.gameObject.SetActive(false);
		}
	}

	public void SetMenuNumber()
	{
		bool isNew = FriendUtil.ExistsNewFriendRequest();
		// The menu badge and the social badge both follow the same new-friend-request check.
		this.menuNumber.transform.parent.parent.gameObject.SetActive(isNew);
	}

	public void SetSocialNumber()
	{
		bool isNew = FriendUtil.ExistsNewFriendRequest();
		this.socialNumber.transform.parent.parent.gameObject.SetActive(isNew);
	}

	public void SetLeaguePoint()
	{
		// Without league info, the previous text is left as it is.
		if( DinosaurLib.DApiReceiverData.leagueInfo != null ){
			this.leaguePointText.text = DinosaurLib.DApiReceiverData.leagueInfo.playerLeaguePoint.ToString();
		}
	}

	// 報酬獲得可能チェック
	private void CheckCanOpenTreasure()
	{
		// リーグに加入していない時はチェックしない
		if (DinosaurLib.DApiReceiverData.leagueInfo == null) {
			return;
		}

		// モジュールを使ってトレジャーを獲得済みの時はチェックしない
		if (GuildManager.CheckTreasureBalloonConfirmed()) {
			// The flag is cleared before returning, so no treasure prompt stays pending.
			GuildManager.canOpenTreasureFlg = false;
			return;
		}

		int playerNo = DinosaurLib.DApiReceiverData.playerData.playerNo;

		// HTTP通信
		if (this.daCheckCanOpenTreasure == null) {
			// The DApiAccess component is added once and reused. Its reply is delivered through
			// SendMessage to CheckCanOpenTreasureReceiver on this GameObject.
			this.daCheckCanOpenTreasure = base.gameObject.AddComponent<DinosaurLib.DApiAccess>();
			this.daCheckCanOpenTreasure.SetSendMsg(base.gameObject, "CheckCanOpenTreasureReceiver");
		}

		// Each call starts a new request for this player's guild treasure info.
		this.StartCoroutine(this.daCheckCanOpenTreasure.GetGuildTreasureInfo(playerNo));
	}
}
