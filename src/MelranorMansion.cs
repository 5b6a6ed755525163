/*
 * Runs a timed construction for a map building. Init or MDoneShopping sets it up, and each physics
 * step FixedUpdate compares elapsed server time with the master build time to fill the progress
 * bar and timer. Once that time has passed, FixedUpdate shows a completion icon instead. Selecting
 * the building, or tapping the icon, calls FinishBuilding, which one frame later awards
 * experience, marks the building ended and swaps in the finished prefab graphics. The completion
 * icon is rescaled whenever the camera pitch-out event fires, and the enable and per-step logic
 * read cData and cMaster, which Init assigns.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class MelranorMansion : ObjectCollider {

	/// <summary>
	/// Saved state (status, position, build start time) cast from the map data in Init;
	/// MDoneShopping adds it to the global melranorMansionDataLists.
	/// </summary>
	public MelranorMansionData cData;

	public UnityEngine.GameObject goBarObject;
	public UnityEngine.GameObject goExpObject;
	/// <summary>
	/// Found under goBarObject in Awake; its value is the build fraction from 0 to 1.
	/// </summary>
	private Unity2DProgressBar cProgressBar;

	public UnityEngine.UI.Text timerLabel;

	//暫定
	public MasterMelranorMansion cMaster;

	/// <summary>
	/// True while the bar has been moved to the front in MUpdateProgressbar, so that the move and
	/// the restore each happen only once per state change.
	/// </summary>
	private bool progressBarFrontDisplayed;
	private UnityEngine.Vector3 progressBarPositionStore;
	/// <summary>
	/// Baseline scale of the completion icon, so every rescale starts from the original size
	/// instead of compounding on the last one.
	/// </summary>
	private UnityEngine.Vector3 initExpObjectScale;

	/// <summary>
	/// Subscribes to the camera pitch-out event, which OnDestroy removes again, and hides the bar
	/// until a build is known to be in progress.
	/// </summary>
	protected virtual void Awake()
	{
		cProgressBar = goBarObject.GetComponentInChildren<Unity2DProgressBar>();
		
		//ScaleChange
		StageDirectorWithServer.mainCameraPitchOutEvent += new System.Action<UnityEngine.Vector3>(mainCameraPitchOutEvent);
		initExpObjectScale = new UnityEngine.Vector3(goExpObject.transform.localScale.x,goExpObject.transform.localScale.y,goExpObject.transform.localScale.z);

		//スケール変更
		if (Camera.main != null) {
			ObjectScaleChange(Camera.main.transform.localScale,initExpObjectScale,goExpObject);
		}


		goBarObject.SetActive(false);
		//初期化
		timerLabel.text = string.Empty;
		cProgressBar.value = 0;
	}

	// 初期化
	public override void Init(ref MapObjectData data)
	{
		cData = (MelranorMansionData)data;
		// masterId is 1-based: masterId 1 reads index 0.
		cMaster = DApiReceiverData.masterMelranorMansions[cData.masterId - 1];

		// ゲームオブジェクトのカテゴリを設定
		GameObjectList.melranorMansion = transform.parent.gameObject;

		//ゲームオブジェクト名
		transform.parent.name = cMaster.name;
		
		//画像差し換え　
		Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);
		
		//Init判定
		if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS) {
			// Elapsed build time in seconds, measured against the same server time source used by
			// SetIcons, MSetStatus and FixedUpdate.
			float nDiffTime = 
				(float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;
			
			//建造時
			//残り時間のタイマー
			//タイマーセット
			if(CurrentPlayer.IsPlayer())
			RemainTime(timerLabel,cProgressBar.foregroundWidget,cMaster.buildTime - (int)nDiffTime);
			// For example, with buildTime 600 and 200 seconds elapsed, progress is 0.33 and the
			// stage is STATE_1ST; with 400 seconds elapsed it is 0.67 and the stage is STATE_2ND.
			float nProgress = nDiffTime/cMaster.buildTime;

			//エフェクトの切り替え
			if (nProgress < 0.5f) {
				eBuildingStage = BuildingStage.STATE_1ST;
			} else {
				eBuildingStage = BuildingStage.STATE_2ND;
			}

			// バーの設定
			if(CurrentPlayer.IsPlayer()){
			SetProgressBarSize(cMaster.squareSize);
			goBarObject.SetActive(true);
			MUpdateProgressbar();}

			
			// Both branches give the footprint squareSize on x and z, and a flat 0.1 on y.
			transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);
		} else {
			transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);

			// Null materials make SetMaterial return early, so a finished building never flashes.
			originalMaterial = null;
			flashMaterial = null;

		}


	} 
	
	public override void ChangeUnity2D(UnityEngine.GameObject root = null) {
		Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);
	}

	protected virtual void OnEnable () {
		StartCoroutine(SetIcons());

		FlashIfActive ();
	}

	private IEnumerator SetIcons()
	{
		// Waits one frame before touching the icons.
		yield return 0;

		goExpObject.active = false;
		
		if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS) {
			float nDiffTime = 
				(float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;
			// If the build time already elapsed while the object was disabled, the icon shows at
			// once instead of the bar.
			if (nDiffTime >= cMaster.buildTime) {
				goExpObject.active = true;
				goBarObject.SetActive(false);
			} else {
				goExpObject.active = false;
				goBarObject.SetActive(true);
				MUpdateProgressbar();
			}
		} else {

			goExpObject.active = false;
			goBarObject.SetActive(false);
		}
		
	}
	


	private void OnDestroy () {
		
		StageDirectorWithServer.mainCameraPitchOutEvent-= new System.Action<UnityEngine.Vector3>(mainCameraPitchOutEvent);
		
	}
	private void mainCameraPitchOutEvent(UnityEngine.Vector3 scale) {
		ObjectScaleChange(scale,initExpObjectScale,goExpObject);
	}


	//スケール
	private void ObjectScaleChange(UnityEngine.Vector3 scale,UnityEngine.Vector3 initSc,UnityEngine.GameObject goSc){
		// Builds a line through (minZoom, initX*min/max) and (maxZoom, initX). For example, with
		// min 2, max 10 and initX 1, the points are (2, 0.2) and (10, 1), the slope is 0.1 and the
		// intercept is 0, so a camera x scale of 5 gives an icon scale of 0.5.
		UnityEngine.Vector2 p1 = new UnityEngine.Vector2(StageDirectorWithServer.OutGetMinZoomSize(),initSc.x * StageDirectorWithServer.OutGetMinZoomSize()/StageDirectorWithServer.OutGetMaxZoomSize());
		UnityEngine.Vector2 p2 = new UnityEngine.Vector2(StageDirectorWithServer.OutGetMaxZoomSize(),initSc.x);
		LinearFunctionReslut setLinearfunc = CalLinearfunction(p1,p2);
		
		float setScale = setLinearfunc.slope * scale.x + setLinearfunc.intercept;
		// The scale is uniform and derived from x only; initSc.y and initSc.z are not used.
		goSc.transform.localScale = new UnityEngine.Vector3(setScale,setScale,setScale);
	}


	//sound
	public override void MSelectObject(bool sound = true) {

		// The building sound plays only while construction is running.
		if(sound && cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
		PlayBuildingSound ();

		base.MSelectObject(sound);
	}
	
	public override void MSleepObject(bool flashOff = true) {
		StopBuildingSound ();
		
		base.MSleepObject(flashOff);
	}
	//select
	public override void MSetStatus (State state) {

		if (state != State.STATE_SELECTED) {

		}
		else {
			if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS) {
				float nDiffTime = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;

				// Selecting after the build time has passed completes the building; before that,
				// selecting only plays the building sound.
				if (nDiffTime >= cMaster.buildTime) {
					FinishBuilding();
				}else{
					//時間経過ないので音を鳴らすします
					MSelectObject();
				}
			} else {
				SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			}
			
			// Every selection, whatever the status, sends StopStageDirector to the stage director.
			goStageDirector.SendMessage("StopStageDirector");
			
		}
	}
	
	public override void MUpdateProgressbar () {
		// On the first update while awake and visible, stores the local position, then re-projects
		// the bar to the same screen x and y with depth -1.
		if (eState != State.STATE_SLEEP && goBarObject.activeInHierarchy && !progressBarFrontDisplayed) {
			progressBarFrontDisplayed = true;
			progressBarPositionStore = goBarObject.transform.localPosition;
			
			Vector3 temp = goBarObject.transform.position;
			Vector3 voScreenPoint = Camera.main.WorldToScreenPoint(temp);
			Vector3 voWorldPoint = Camera.main.ScreenToWorldPoint(new Vector3( voScreenPoint.x, voScreenPoint.y, -1 ));
			
			goBarObject.transform.position = voWorldPoint;
		}
		
		// When the object sleeps, the stored local position is put back.
		if (eState == State.STATE_SLEEP && progressBarFrontDisplayed) {
			progressBarFrontDisplayed = false;
			
			Vector3 temp = Camera.main.ScreenToWorldPoint(progressBarPositionStore);
			
			goBarObject.transform.localPosition = progressBarPositionStore;
		}
	}

	protected virtual void FixedUpdate () {

		if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS) 
		{
			float nDiffTime = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;
			
			// The activeness checks make hiding the bar and cancelling the notification happen
			// once per completion rather than every step.
			if (nDiffTime >= cMaster.buildTime) {
				//完成したらアイコン描画
				if (goExpObject.active == false) {
					goExpObject.SetActive(true);
				}
				
				//バーの非表示
				if(goBarObject.active == true){
					//バーの非表示
					cProgressBar.value = 0;			
					goBarObject.SetActive(false);//バーの非表示
					//開発局　終了が完了した場合は、ローカルプッシュ取り消し
					NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
					
				}
				
					
				StopBuildingSound();
			} else {
				// For example, 150 of 600 seconds elapsed gives a bar value of 0.25 and a
				// remaining time of 450.
				float nProgress = nDiffTime/cMaster.buildTime;
				//開発局
				cProgressBar.value = nProgress;			
				
				RemainTime(timerLabel,cProgressBar.foregroundWidget, cMaster.buildTime - (int)nDiffTime);
			}
		}
	}

	// 設置完了
	public override void MDoneShopping() {
		// Completes a purchase placement: records the position, starts the build clock, charges
		// coins and registers the object on the map.
		DeleteMovePlane();


		cData.posX = transform.parent.localPosition.x;
		cData.posZ = transform.parent.localPosition.z;
		
		// Starting the clock now makes elapsed time begin at zero.
		cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime ();
		cData.no = 1;
		
		cProgressBar.value = 0;

		cData.expandVer = 7;
		DApiReceiverData.melranorMansionDataLists.Add (cData);
		GameObjectList.melranorMansion = gameObject.transform.parent.gameObject;
		
		// A buildTime of 0 skips construction: experience is granted immediately and the status is
		// left unchanged.
		if(cMaster.buildTime != 0){
			cData.status = MapObjectStatus.BUILD_IN_PROGRESS;
			SetProgressBarSize(cMaster.squareSize);
			goBarObject.SetActive(true);
			MUpdateProgressbar();
			
			//建設開始
			NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.MELRANOR_MANSION, 
		                                        cMaster.buildTime, 
		                                        cData.buildBeginDateTime, 
		                                        cMaster.id);
			}else{
			//稼働しない（無料）
			DApiReceiverData.playerData.totalExp+=cMaster.exp;
			MakeSplash(RewardType.TYPE_EXP, cMaster.exp, 1);
		}
		
		// Coins are deducted in both paths.
		DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;
		
		EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.MELRANOR_MANSION, EnumEffectMeasureCategory2.BUY, 
		                                      EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy, 0);
		
		MSelectObject(true);
		
		// 移動可能エリアの削除
		DestroyPath();

		//マップオブジェクト化
		MappingObject(transform, MapData.ObjectType.MELRANOR_MANSION);
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
	}
	
	// 移動完了
	public override void MDoneMove() {
		// Completes a move; only the position changes, and the build state is kept.
		MSelectObject(true);//SELECTにすることによって状態の種類制限がなくなる
		
		DeleteMovePlane();
		
		cData.posX = transform.parent.localPosition.x;
		cData.posZ = transform.parent.localPosition.z;
		
		// 移動可能エリアの削除
		DestroyPath();
		MappingObject(transform, MapData.ObjectType.MELRANOR_MANSION);
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
	}



	public void CallbackExpAlertCollision () {
		FinishBuilding (false);
		DebugPlayMode.Log ("[MelranorMansion]MelranorMansion.CallbackExpAlertCollision:バルーンタップ");
	}

	public void FinishBuilding () {
		FinishBuilding (false);
		DebugPlayMode.Log ("[MelranorMansion]MelranorMansion.FinishBuilding:引数なし");
	}

	public void FinishBuilding (bool finishBtn) {
		StartCoroutine(FinishBuildingMain(finishBtn));
	}

	/// <summary>
	/// Waits one frame, then finishes only if neither the selected object nor the stage director is
	/// in a move, shop, dinosaur-move, seed or path-edit state; otherwise nothing changes.
	/// </summary>
	private IEnumerator FinishBuildingMain(bool finishBtn) {
		DebugPlayMode.Log ("[MelranorMansion]MelranorMansion.FinishBuildingMain:開始");
		yield return null;
		DebugPlayMode.Log ("[MelranorMansion]MelranorMansion.FinishBuildingMain:1フレーム後");
		
		// nullならばと処理を追加
		if (goSelectedObject == null) {
			// With no selection, this object's own state is checked.
			goSelectedObject = this.gameObject;
		}

		//移動狀態搬入狀態では無い
		if(goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE &&
		    goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP &&
		    goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR &&
		    goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED &&
		    StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT){

		//スコア
		if(cMaster.buildTime != 0){
			// Buildings with buildTime 0 already received their experience at placement, so they
			// get none here.
			DApiReceiverData.playerData.totalExp += cMaster.exp;
			MakeSplash(RewardType.TYPE_EXP, cMaster.exp, 1);
		}

		// finishBtn false adds the select sound; every caller in this class passes false.
		if(!finishBtn){
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);

		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_MELRANOR_MANSION, 0, 1,false);
		
		cData.status = MapObjectStatus.BUILD_ENDED;			
		
		// Replaces the under-construction "graphics" child with the finished prefab under the same
		// name, so later Find("graphics") calls reach the new one.
		Destroy(traGraphicsRoot.Find("graphics").gameObject);
		var goGraphics = Instantiate(Resources.Load(cMaster.prefabPath)) as GameObject;
		goGraphics.name = "graphics";
		goGraphics.transform.parent = traGraphicsRoot;
		goGraphics.transform.localPosition = new Vector3(0f, 0f, 0f);
		goGraphics.transform.localScale = new Vector3(1f, 1f, 1f);
		Unity2dSpriteConverter.ConverterSpriteRenderer(goGraphics);
		goExpObject.active = false;
		goBarObject.SetActive(false);
		StopBuildingSound();

		originalMaterial = null;
		flashMaterial = null;
		
		MSleepObject();
		
		//開発局　終了が完了した場合は、ローカルプッシュ取り消し
		NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
		
		MainGUI.GetMainGUI().ShowMelranorTutorialDialog();
		}
	}
	
	/// <summary>
	/// Tints the sprite with the pressed color only for the current player's finished building, and
	/// not during path edit, drag, shop, or while another object is selected and MObjectUnlockState
	/// returns false.
	/// </summary>
	protected override void NyOnMouseDown() {
		

		if(CurrentPlayer.IsPlayer() && cData.status == MapObjectStatus.BUILD_ENDED){
			bool displayFlag = true;

			if(StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT)
			displayFlag = false;
			else if(boIsDragged || eState == State.STATE_SHOP)
			displayFlag = false;
			else if(goSelectedObject != gameObject && goSelectedObject != null && !MObjectUnlockState())
			displayFlag = false;

			
			
			if(displayFlag){
				var renderer = gameObject.transform.parent.
					transform.gameObject.GetComponentInChildren<SpriteRenderer>();
			
					renderer.color = ButtonBase.pushColor;

			}

		}

		base.NyOnMouseDown();
	}
	
	/// <summary>
	/// Restores the normal tint set by NyOnMouseDown.
	/// </summary>
	protected override void ForcingOnMouseUp() {
		if (cData.status == MapObjectStatus.BUILD_ENDED) {
			var renderer = gameObject.transform.parent.
				transform.gameObject.GetComponentInChildren<SpriteRenderer>();
			
			renderer.color = ButtonBase.normalColor;
		}
	}

	public void SetProgressBarSize(int mathSize) {
	}

	//原色に戻す
	protected override void SetMaterial(FlashStage stage) {

		// Either material being null, as set by Init for non-building status and by
		// FinishBuilding, turns flashing off.
		if (originalMaterial == null) {
			return;
		}
		if (flashMaterial == null) {
			return;
		}
		
		Shader shader = originalMaterial.shader;
		
		if (stage == FlashStage.Original) {
			shader = originalMaterial.shader;
		} else {
			shader = flashMaterial.shader;
		}
		
		
		var tempObject = traGraphicsRoot.Find("graphics").gameObject;
		SpriteRenderer[] spr = tempObject.GetComponentsInChildren<SpriteRenderer>();


		foreach (SpriteRenderer t in spr) {
			// Stops at the first renderer named "MelranorIsland"; renderers enumerated after it keep
			// their shader.
			if(t.gameObject.name == "MelranorIsland")
			return;
			// Only the shader is swapped; the rest of each renderer's material stays the same.
			t.gameObject.GetComponent<Renderer>().material.shader = shader;
		}
	}
}
