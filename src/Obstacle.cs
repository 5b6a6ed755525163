/*
 * Takes an obstacle through its removal: paying starts a timed elimination, which a progress bar
 * and timer label track each physics step. When the time runs out, an alert balloon appears, and
 * tapping or selecting it removes the obstacle and grants experience. cData.canceling holds the
 * phase, 2 while the timer runs and 3 once it has finished. cData.jackpot records whether the
 * timer was halved or shortened, so Init can rebuild the duration for an obstacle loaded
 * mid-elimination. Awake subscribes to the camera zoom event that rescales the alert, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using System;
using System.Collections;
using DinosaurLib;
using UnityEngine.UI;

public class Obstacle : ObjectCollider {
	public ObstacleData cData;
	public MasterObstacle cMaster;
	private Unity2DProgressBar cBarScript;
	public GameObject goExpAlert;
	public GameObject goArrowAlert;
	public GameObject goProgressBar;
	public Text timerLabel;
	/// <summary>
	/// Seconds the elimination lasts, set by MEliminateObstacle or rebuilt by Init from
	/// cData.jackpot.
	/// </summary>
	public float fEliminateTime{ get; private set; }
	/// <summary>
	/// True while the bar is pulled to the front, so progressBarPositionStore is saved only once
	/// and restored only once.
	/// </summary>
	private bool	progressBarFrontDisplayed;
	private Vector3	progressBarPositionStore;
	/// <summary>
	/// Alert scale taken in Awake before any zoom rescaling, used as the base size by
	/// FinishAlertScaleChange.
	/// </summary>
	private Vector3 initGoExpAlertScale;

	protected virtual void Awake() {
		goExpAlert.active = false;
		goProgressBar.SetActive(false);
		
		cBarScript = goProgressBar.GetComponent<Unity2DProgressBar>();
		
		timerLabel.text = string.Empty;
		cBarScript.value = 0f;
		
		StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;
		initGoExpAlertScale = new Vector3(goExpAlert.transform.localScale.x, goExpAlert.transform.localScale.y, goExpAlert.transform.localScale.z);
		// Applies the current camera scale at start, so the alert matches the zoom before any zoom
		// event arrives.
		if(Camera.main != null) {
			FinishAlertScaleChange(Camera.main.transform.localScale);
		}
	}

	protected virtual void OnEnable() {
		StartCoroutine(SetIcons());
		FlashIfActive();
	}

	void OnDestroy() {
		StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
	}

	void mainCameraPitchOutEvent(Vector3 scale) {
		FinishAlertScaleChange(scale);
	}
	
	void FinishAlertScaleChange(Vector3 scale) {
		// Both points lie on the line through the origin with slope initial scale / max zoom, e.g.
		// min 2, max 8 and initial scale 4 give (2, 1) and (8, 4). The slope and intercept
		// CalLinearfunction returns for them are applied to the camera's x scale.
		Vector2 minSize = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initGoExpAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 maxSize = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initGoExpAlertScale.x);
		LinearFunctionReslut result = CalLinearfunction (minSize, maxSize);
		float setScale = result.slope * scale.x + result.intercept;
		goExpAlert.transform.localScale = new Vector3(setScale, setScale, setScale);
	}		
	
	void Start() {
		ChangeMapObjMaterial();
		
		if(CurrentPlayer.IsPlayer()){
			if(DApiReceiverData.masterDeleteObstacleLists != null)
			{
				int[] idList = DApiReceiverData.masterDeleteObstacleLists.deleteId;
				// Array.BinarySearch finds cData.no only if deleteId is sorted ascending; a match
				// removes this obstacle from the lists and the map and destroys it.
				if(idList != null && Array.BinarySearch<int>(idList, cData.no) > -1)
				{
					GameObjectList.obstacle.Remove(transform.parent.gameObject);
					DApiReceiverData.obstacleDataLists.Remove(cData);
					MappingObject(transform, MapData.ObjectType.NONE);
					Destroy(transform.parent.gameObject);
				}
			}
		}
	}
	
	//拡張実行中表示アイコンの調整
	IEnumerator SetIcons()
	{
		yield return 0;
		// The bar shows only in phase 2 and the alert only in phase 3; the arrow is hidden in
		// every case.
		if(cData.canceling == 2){
			goProgressBar.SetActive(true);
			MUpdateProgressbar();
		}else{
			goProgressBar.SetActive(false);
		}
		if(cData.canceling == 3){
			goExpAlert.active = true;
		}else{
			goExpAlert.active = false;
		}
		goArrowAlert.SetActive(false);
	}

	public override void Init(ref MapObjectData data) {
		cData = (ObstacleData)data;
		cMaster = DApiReceiverData.masterObstacleLists[cData.masterId - 1];

		GameObjectList.obstacle.Add(transform.parent.gameObject);

		//大きさの設定
		transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);
		
		//グラフィックを2Dコンポーネントに変換
		Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);
		
		//拡張価格
		if(CurrentPlayer.IsPlayer()){
			SetBallonSize(goExpAlert, cMaster.squareSize);
			
			//消滅プログレスバー
			SetProgressBarSize(cMaster.squareSize);
		}
		transform.parent.name = cMaster.name;
		
		// Called again here so SetIcons and the flash run with the cData just assigned.
		OnEnable();
		
		if(CurrentPlayer.IsPlayer())
		{
			//消滅中なら持続時間を取得する
			if(cData.canceling == 2)
			{
				// Rebuilds the duration with init true, which skips the goal credit, sound and
				// splash; any other jackpot value leaves fEliminateTime as it was.
				switch(cData.jackpot)
				{
				case 0: fEliminateTime = cMaster.buildTime; break;
				case 1: HalfTime(true); break;
				case 2: BuildTime30(true); break;
				}
			}
		}
	}
	
	protected override bool IsBalloon() {
		return goExpAlert.activeSelf ;
	}
	
	public override void MSetStatus(State state) {
		// Selecting an obstacle whose alert is showing puts it to sleep and removes it instead of
		// selecting it.
		if (state == State.STATE_SELECTED) {
			if(CheckTutorial()){
				if (!goExpAlert.active) {
					MSelectObject(true);
				}else{
					MSleepObject(true);
					DestroyObstacle();
				}
				goStageDirector.SendMessage("StopStageDirector");
			}
		}
	}
	
	//プログレスバーを最前面に表示/元に戻す
	public override void MUpdateProgressbar(){
		// While the obstacle is awake and the bar is visible, the bar is moved once to the same
		// screen x and y at depth -1 from the camera, and its local position is saved. When the
		// obstacle sleeps, that saved local position is put back.
		if(eState != State.STATE_SLEEP){
			if(goProgressBar.activeInHierarchy && !progressBarFrontDisplayed){
				progressBarFrontDisplayed = true;
				
				progressBarPositionStore = goProgressBar.transform.localPosition;
				
				Vector3 posByWorld = goProgressBar.transform.position;
				
				Vector3 posByScreen = Camera.main.WorldToScreenPoint(posByWorld);
				
				Vector3 setPos = Camera.main.ScreenToWorldPoint(new Vector3(posByScreen.x, posByScreen.y, -1));
				
				goProgressBar.transform.position = setPos;
			}
		}
		if(eState == State.STATE_SLEEP && progressBarFrontDisplayed){
			progressBarFrontDisplayed = false;
			
			Vector3 setPos = Camera.main.ScreenToWorldPoint(progressBarPositionStore);
			
			goProgressBar.transform.localPosition = progressBarPositionStore;
		}
	}

	protected virtual void FixedUpdate(){
		//設置一時表示
		if(eState == State.STATE_MOVE || eState == State.STATE_SHOP)
		{
			//タッチされていなければ認識領域を表示
			if(boNoTouchOther)
			{
				ChangeMovePlaneColor( Color.green );
			}else{
				ChangeMovePlaneColor( Color.red );
			}
		}
		//拡張中は拡張時間をチェック
		if(cData.canceling == 2)
		{
			//拡張時間を過ぎていたら、終わりを知らせる
			float lapsedTime = (float)((DinoDateTime.GetDinosaurPstTime(false) - cData.cancelingBeginDateTime).TotalSeconds);
			if(lapsedTime >= fEliminateTime)
			{
				MFinishEliminate();
			}else
			{
				//進捗状況を知らせる
				cBarScript.value = lapsedTime / fEliminateTime;
			}
			// On the step that finishes, canceling is already 3, so MGetRemainingTime passes -1
			// here.
			RemainTime(timerLabel, cBarScript.foregroundWidget, MGetRemainingTime());
		}
		
		boNoTouchOther = true;
	}
	
	//（サーバーとの通信成功後）障害物拡張開始
	public void MEliminateObstacle(){
		//ゲームマネー消費
		DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;
		EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.OBSTACLE, EnumEffectMeasureCategory2.ELIMINATE, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy);

		// FixedUpdate and MGetRemainingTime measure elapsed time from this start time.
		cData.canceling = 2;
		cData.cancelingBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		cBarScript.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.GREEN);
		cBarScript.value = 0;
		
		//拡張時間の取得
		//jackpot判定
		//半分か、30秒未満なら時間を再調整
		if(CalcPlayerLv.CalcLv() >= 4)
		{
			//ジャックポット獲得後最初のアクションかどうか
			DApiReceiverData.playerData.jackPotActionCount += 1;
			
			// From level 4 each elimination adds one to jackPotActionCount. A count of 1 gets the
			// normal time, exactly 2 always halves it and shows the jackpot dialog, and any higher
			// count rolls for a jackpot. Below level 4 the normal time is used.
			if (DApiReceiverData.playerData.jackPotActionCount < 2) {
				cData.jackpot = 0;
				fEliminateTime = cMaster.buildTime;
			} else if (DApiReceiverData.playerData.jackPotActionCount == 2) {
				HalfTime(false);
				//最初だけジャックポットの引換えダイアログを出す
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetJackPotDialog());
			} else {
				int numExpansion = StageDirectorWithServer.CalcNumExpansion();
				// The int overload excludes the maximum, so randValue is 1 to 99. With rateHalf 10
				// and rateSec30 5, a roll of 1 to 10 halves the time, 11 to 15 gives the 30-second
				// timer and 16 to 99 the normal time.
				int randValue = UnityEngine.Random.Range(1, 100);
				if (randValue <= DApiReceiverData.masterJackPots.jackPotItems[numExpansion].rateHalf + DApiReceiverData.masterJackPots.jackPotItems[numExpansion].rateSec30) {
					if (randValue <= DApiReceiverData.masterJackPots.jackPotItems[numExpansion].rateHalf) {
						HalfTime(false);
					} else {
						BuildTime30(false);
					}
				} else {
					cData.jackpot = 0;
					fEliminateTime = cMaster.buildTime;
				}
				//デバック用設置ログ
				string debugwords = string.Format("OBS Jackpot 拡張:{0} Rand:{1} 半分:{2} 30秒:{3} JTry回数:{4}", 
					numExpansion, randValue, 
					DApiReceiverData.masterJackPots.jackPotItems[numExpansion].rateHalf, DApiReceiverData.masterJackPots.jackPotItems[numExpansion].rateSec30,
					DApiReceiverData.playerData.jackPotActionCount
				);
				DebugPlayMode.BehaviorLog (debugwords);
			}
		} else {
			cData.jackpot = 0;
			fEliminateTime = cMaster.buildTime;
		}
		
		//拡張中のリソースを表示
		goProgressBar.SetActive(true);
		
		// Pulls the now visible bar to the front when the obstacle is awake.
		MUpdateProgressbar();
	}
	
	//残り時間取得
	public int MGetRemainingTime(){
		// Whole seconds left, truncated, e.g. 60 s with 45.7 s elapsed gives 14; it can go
		// negative before FixedUpdate ends the phase, and it is -1 outside phase 2.
		if(cData.canceling == 2){
			return (int)(fEliminateTime - (DinoDateTime.GetDinosaurPstTime(false) - cData.cancelingBeginDateTime).TotalSeconds);
		}else{
			return -1;
		}
	}
	
	private void HalfTime(bool init) {
		// init true restores a jackpot already won without repeating the goal credit, sound and
		// jewel splash; e.g. buildTime 90 becomes 45 s.
		if (init == false) {
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_JACKPOT, 1, 1);
			SoundManager.PlaySE(SoundManager.SE_TYPE.JACKPOT_HALF);
			MakeSplash(RewardType.TYPE_JEWELS, 0, 1);
		}
		cData.jackpot = 1;
		fEliminateTime = cMaster.buildTime / 2f;
		cBarScript.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE);
	}
	
	private void BuildTime30(bool init = true) {
		if (init == false) {
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_JACKPOT, 2, 1);
			SoundManager.PlaySE(SoundManager.SE_TYPE.JACKPOT_30);
			MakeSplash(RewardType.TYPE_JEWELS_FOUNTAIN, 0, 1);
		}
		cData.jackpot = 2;
		// A 30-second timer, or 15 when the normal build time is itself 30.
		fEliminateTime = (cMaster.buildTime != 30)? 30 : 15;
		cBarScript.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE);
	}
	
	private void DestroyObstacle(){
		menuButtonMove = true;
		if (goSelectedObject == null) goSelectedObject = gameObject;
		// Proceeds only when the selection is not moving, placing from the shop, moving a dinosaur
		// or planting a seed, and the stage is not in path edit. Destroy takes effect at the end
		// of the frame, so the experience, goal and sound steps below still run.
		if (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE
			&& goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP
			&& goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR
			&& goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED
			&& StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT){
			goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);

			GameObjectList.obstacle.Remove(transform.parent.gameObject);
			DApiReceiverData.obstacleDataLists.Remove(cData);
			MappingObject(transform, MapData.ObjectType.NONE);
			Destroy(transform.parent.gameObject);
			
			MakeSplash(RewardType.TYPE_EXP, cMaster.exp, 1);

			//獲得経験値加算
			DApiReceiverData.playerData.totalExp += cMaster.exp;
			goSelectedObject = null;

			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_DESTROY_OBSTACLE, cMaster.id, 1);
			SoundManager.PlaySE(SoundManager.SE_TYPE.ELIMINATE);
			FinishDestroyTutorial();
		}
	}
	
	public void MFinishEliminate(){
		// Phase 3 hides the bar and shows the alert that removes the obstacle, and drops the
		// selection if this obstacle held it.
		cData.canceling = 3;
		goProgressBar.SetActive(false);
		goExpAlert.SetActive(true);
		FinishEliminateTutorial();
	
		if (goSelectedObject == gameObject) MSleepObject(true);
	}

	//プログレスバーサイズ「コンポーネント > Pfb_Progressbar - UI(pos) > foregroundPanel」
	public void SetProgressBarSize(int mathSize){

	}
	
	//吹き出しサイズ
	public void SetBallonSize(GameObject icon, int mathSize){
		if(mathSize == 1)mathSize+=1;
	}
	

	
	private bool CheckTutorial(){
		return true;
	}
	
	private void FinishEliminateTutorial(){

	}
	
	private void FinishDestroyTutorial(){

	}
}
