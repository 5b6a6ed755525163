/*
 * Runs the evolution temple map object, where two dinosaurs taken from habitats are paired for a
 * timed evolution that ends in an egg sent to the nest. Progress lives in cData: status tracks
 * construction, and evolution holds 1 after a reset, 2 while counting down and 3 when finished,
 * with FixedUpdate advancing both timers each physics step. Init rebuilds a saved pair, MSetDragon
 * starts a run, FinishEvolution marks it done, and MEvolution hands the egg to the nest and
 * returns the dinosaurs through MReturnDragon. Alert icons follow that state through SetIcons and
 * are rescaled with camera zoom through a static camera event.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DinosaurLib;

public class EvolutionTemple : ObjectCollider
{
	public EvolutionTempleData cData;
	public MasterEvolutionTemple cMaster;
	public GameObject goProgressBar;
	public GameObject goExpAlert;
	public GameObject goCanAlert;
	public GameObject goArrowObject;
	public GameObject goArrowObject2;
	public GameObject goFinishAlert;

	/// <summary>
	/// Cached in Awake from goProgressBar; FixedUpdate writes its value as elapsed time over total
	/// time.
	/// </summary>
	Unity2DProgressBar cBarScript;
	public Text timerLabel;

	/// <summary>
	/// Captured in Awake before the first rescale, because every rescale overwrites localScale and
	/// needs the unscaled x as its base.
	/// </summary>
	private Vector3 initFinishAlertScale;
	private Vector3 initCanAlertScale;
	private Vector3 initAlertMsgScale;

	/// <summary>
	/// While true, SetIcons and MEvolution keep goCanAlert hidden even when the level and area
	/// requirements are met.
	/// </summary>
	public bool isOpend;

	[SerializeField]
	protected UILabel _alertMsg;

	GameObject goDragon;

	protected virtual void Awake()
	{
		cBarScript = goProgressBar.GetComponent<Unity2DProgressBar>();
		_alertMsg.gameObject.SetActive(false);
		
		// The event is static, so OnDestroy must remove this handler or the event keeps a
		// reference to the destroyed temple.
		StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;

		initFinishAlertScale = new Vector3(goFinishAlert.transform.localScale.x, goFinishAlert.transform.localScale.y, goFinishAlert.transform.localScale.z);
		initCanAlertScale = new Vector3(goCanAlert.transform.localScale.x, goCanAlert.transform.localScale.y, goCanAlert.transform.localScale.z);
		initAlertMsgScale = new Vector3(_alertMsg.transform.localScale.x, _alertMsg.transform.localScale.y, _alertMsg.transform.localScale.z);

		// Applies the zoom-based scale right away instead of waiting for the first camera event.
		if (null != Camera.main)
		{
			FinishAlertScaleChange(Camera.main.transform.localScale);
			CanAlertScaleChange(Camera.main.transform.localScale);
			ChangeAlertMsgScale(Camera.main.transform.localScale);
		}
	}

	/// <summary>初期化</summary>
	/// <param name="data">初期化用データ</param>
	public override void Init(ref MapObjectData data)
	{
		// The cast throws if data is not an EvolutionTempleData; masterId is 1-based, so masterId
		// 1 reads masterEvolutionTemples[0].
		cData = (EvolutionTempleData)data;
		cMaster = DApiReceiverData.masterEvolutionTemples[cData.masterId - 1];

		// ゲームオブジェクトリストに追加
		GameObjectList.evolutionTemple = this.transform.parent.gameObject;

		Unity2dSpriteConverter Convertor = this.transform.parent.gameObject.GetComponentInChildren<Unity2dSpriteConverter>();
		if (Convertor != null)
		{
			Convertor.Unity2dSpriteConver();
		}

		// Invokes any OnDisable methods on the alert's components directly and then deactivates
		// it; SetIcons later turns on whichever alerts the state calls for.
		goFinishAlert.SendMessage("OnDisable");
		goFinishAlert.active = false;
		goCanAlert.SendMessage("OnDisable");
		goCanAlert.active = false;
		goProgressBar.SetActive(false);

		// 水晶台の名前を変更
		this.transform.parent.name = cMaster.name;

		// 描画部分のサイズ変更
		this.traGraphicsRoot.localScale = new Vector3(cMaster.squareSize, 1.0f, cMaster.squareSize);

		// ドラゴン作成
		cDinosaur = new Dinosaur[2];
		// iNumDragon counts the paired dinosaurs: 0 here, 2 once a saved pair is restored.
		iNumDragon = 0;
		// A zero binary DateTime marks no pair, matching the DateTime.FromBinary(0) written by
		// ResetEvolutionTemple and MEvolution; only base A is tested, and B is then looked up with
		// it.
		if (cData.baseADinosaurId.ToBinary() != 0)
		{
			iNumDragon = 2;

			DinosaurData DataA = DApiReceiverData.dinosaurDatas.Find(dino => dino.no == cData.baseADinosaurId);
			DinosaurData DataB = DApiReceiverData.dinosaurDatas.Find(dino => dino.no == cData.baseBDinosaurId);

			// If either saved dinosaur is missing from dinosaurDatas, the run is cleared and Init
			// returns early, so the OnEnable call at its end does not run.
			if (DataA == null || DataB == null)
			{
				ResetEvolutionTemple();
				
				Debug.LogError("evolutionTemple init dragon no dragon data evolutionBeginDateTime:" + cData.evolutionBeginDateTime + " resultDinosaurMasId:" + cData.resultDinosaurMasId);

				return;
			}

			cDinosaur[0] = Dinosaur.MakeDinosaur(DataA);
			cDinosaur[1] = Dinosaur.MakeDinosaur(DataB);

			Transform traParent = traGraphicsRoot;
			// Both dinosaurs go under traGraphicsRoot, whose scale was set from
			// cMaster.squareSize, so they follow the temple graphics.
			cDinosaur[0].gameObject.transform.parent = cDinosaur[1].gameObject.transform.parent = traParent;

			// スケール変更
			cDinosaur[0].gameObject.transform.localScale = Dinosaur.CheckGenerationSize(cDinosaur[0].cData);
			// Each dinosaur is sized by CheckGenerationSize from its own data and tilted 30
			// degrees around X.
			cDinosaur[0].gameObject.transform.localRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f);
			cDinosaur[1].gameObject.transform.localScale = Dinosaur.CheckGenerationSize(cDinosaur[1].cData);
			cDinosaur[1].gameObject.transform.localRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f);

			// Registered in GameObjectList.dinosaur, the list MSetDragon searches by cData.no.
			GameObjectList.dinosaur.Add(cDinosaur[0].gameObject);
			GameObjectList.dinosaur.Add(cDinosaur[1].gameObject);

			MoveLineRoot root = traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();

			// DinosaurLineMove is added to both dinosaurs before SetLine is called for them.
			cDinosaur[0].gameObject.AddComponent<DinosaurLineMove>();
			cDinosaur[1].gameObject.AddComponent<DinosaurLineMove>();

			root.SetLine(ref cDinosaur[0]);
			root.SetLine(ref cDinosaur[1]);

			// Habitat slots are filled in a coroutine that first waits for map loading to end, so
			// the habitat search runs only after that.
			StartCoroutine(GetHabitatData());
		}

		// Called directly so the icons refresh from the data just loaded into cData.
		OnEnable();
	}

	/// <summary>
	/// HabitatのMissingを抑制
	/// Addで処理
	/// 生息地を変更した時にAdd処理で登録されてるためMissingする
	/// </summary>
	IEnumerator GetHabitatData()
	{
		// Waits one frame, then polls every 0.1 seconds until makeMapObjectLoadEnd is set.
		yield return null;

		while (!StageDirectorWithServer.makeMapObjectLoadEnd)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Each dinosaur's habitat is found by matching Habitat.cData.no with the dinosaur's
		// habitatNo.
		GameObject habiA_Object = GameObjectList.habitats.Find(obj => obj.GetComponentInChildren<Habitat>().cData.no == cDinosaur[0].cData.habitatNo);
		GameObject habiB_Object = GameObjectList.habitats.Find(obj => obj.GetComponentInChildren<Habitat>().cData.no == cDinosaur[1].cData.habitatNo);
		Habitat habiA = habiA_Object.GetComponentInChildren<Habitat>();
		Habitat habiB = habiB_Object.GetComponentInChildren<Habitat>();

		// Each dinosaur takes the first null slot of its habitat's cDinosaur array; if no slot is
		// null it is not added.
		for (uint i = 0; i < habiA.cDinosaur.Length; i++)
		{
			if (habiA.cDinosaur[i] == null)
			{
				habiA.cDinosaur[i] = cDinosaur[0];
				break;
			}
		}

		for (uint i = 0; i < habiB.cDinosaur.Length; i++)
		{
			if (habiB.cDinosaur[i] == null)
			{
				habiB.cDinosaur[i] = cDinosaur[1];
				break;
			}
		}
	}

	protected virtual void OnEnable()
	{
		StartCoroutine(SetIcons());
		FlashIfActive();
	}

	private void OnDisable()
	{
		// Hides any requirement message so it is not showing when the object is enabled again.
		_alertMsg.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		//イベント削除
		StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
	}

	/// <summary>状態によってアイコンを設置・削除</summary>
	private IEnumerator SetIcons()
	{
		yield return 0;

		// Arrows are hidden in every state before the alerts are chosen below.
		goArrowObject.SetActive(false);
		goArrowObject2.SetActive(false);

		// For a built temple, evolution 3 shows the finish alert, 1 may show the can-start alert,
		// 2 shows the progress bar, and any other value hides all three.
		if (cData.status == MapObjectStatus.BUILD_ENDED)
		{
			switch(cData.evolution)
			{
				case 3:
					goProgressBar.SetActive(false);
					goFinishAlert.active = true;
					goCanAlert.active = false;
					break;
				case 1:
					goProgressBar.SetActive(false);
					goFinishAlert.active = false;
					// The can-start alert appears only when isOpend is false and
					// CheckEvolutionTemple returns an empty string, which means the level and area
					// requirements of masterId 1 are met.
					if (!isOpend && CheckEvolutionTemple().Length == 0)
					{
						goCanAlert.active = true;
					}
					else
					{
						goCanAlert.active = false;
					}
					break;
				case 2:
					goProgressBar.SetActive(true);
					goFinishAlert.active = false;
					goCanAlert.active = false;
					break;
				default:
					goProgressBar.SetActive(false);
					goFinishAlert.active = false;
					goCanAlert.active = false;
					break;
			}
			goExpAlert.active = false;
		}
		else if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
		{
			// Elapsed construction time in seconds; once it reaches cMaster.buildTime the Exp
			// alert replaces the bar, so 300 elapsed against a buildTime of 300 shows the alert.
			float fSeconds = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;
			if (fSeconds >= this.cMaster.buildTime)
			{
				this.goExpAlert.active = true;
				this.goProgressBar.SetActive(false);
			}
			else
			{
				this.goExpAlert.active = false;
				this.goProgressBar.SetActive(true);
			}
			this.goFinishAlert.SetActive(false);
			this.goCanAlert.SetActive(false);
		}
		else
		{
			// Any other status hides every alert and the bar.
			goExpAlert.active = false;
			goFinishAlert.active = false;
			goCanAlert.active = false;
			goProgressBar.SetActive(false);
		}
	}

	public override void MSelectObject(bool sound = true)
	{
		// The building sound plays only while the temple is under construction and only when sound
		// is requested.
		if (sound && cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
		{
			PlayBuildingSound();
		}

		base.MSelectObject(sound);
	}

	public override void MSleepObject(bool flashOff = true)
	{
		// The building sound stops whenever the temple goes back to sleep.
		StopBuildingSound();
		base.MSleepObject(flashOff);
	}

	protected override void NyOnMouseUp()
	{
		if (false == StageDirectorWithServer.makeMapObjectLoadEnd)
		{
			return;
		}
		// Requirements are checked before the base handling: a message longer than one character
		// is shown and its animation replayed, while an empty result falls through to
		// base.NyOnMouseUp.
		var errormsg = CheckEvolutionTemple();
		if (errormsg.Length > 1)
		{
			_alertMsg.gameObject.SetActive(true);
			_alertMsg.text = errormsg;
			AlertMsgPlay();
		}
		else
		{
			base.NyOnMouseUp();
		}	
	}

	/// <summary>作成中/設置中ならクリックした時の状態を設定</summary>
	public override void MSetStatus(ObjectCollider.State state)
	{
		// Only STATE_SELECTED is handled; every other state returns before StopStageDirector is
		// sent.
		if (state != State.STATE_SELECTED)
		{
			return;
		}

		// A finished evolution (3) collects the egg first; otherwise a build whose time has run
		// out finishes on this tap, and anything else just selects the temple.
		if (cData.evolution == 3)
		{
			MEvolution();
		}
		else if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
		{
			float fSeconds = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;

			if (fSeconds >= cMaster.buildTime)
			{
				FinishBuilding();
			}
			else
			{
				MSelectObject();
			}
		}
		else
		{
			MSelectObject();
		}

		// Sent after every handled selection, including when MEvolution returns early.
		goStageDirector.SendMessage("StopStageDirector");
	}

	protected virtual void FixedUpdate()
	{
		// カウント中ならバー表示
		if (cData.status == MapObjectStatus.BUILD_ENDED)
		{
			// Only evolution 2 counts down; FinishEvolution sets 3, so later steps skip this
			// branch.
			if (cData.evolution == 2)
			{
				float fSeconds = (float)(DinoDateTime.GetDinosaurPstTime() - cData.evolutionBeginDateTime).TotalSeconds;
				// The remaining time is evolvingTime minus the truncated elapsed seconds, e.g. 600
				// - (int)149.8 = 451; resultDinosaurMasId is 1-based into dinosaurMasters.
				RemainTime(timerLabel, cBarScript.foregroundWidget, DApiReceiverData.dinosaurMasters[cData.resultDinosaurMasId - 1].evolvingTime - (int)fSeconds);

				if (fSeconds >= DApiReceiverData.dinosaurMasters[cData.resultDinosaurMasId - 1].evolvingTime)
				{
					FinishEvolution();
				}
				else
				{
					// The bar shows elapsed over total, e.g. 150 of 600 seconds gives 0.25.
					float fProgressRate = fSeconds / DApiReceiverData.dinosaurMasters[cData.resultDinosaurMasId - 1].evolvingTime;
					cBarScript.value = fProgressRate;
				}
			}
		}
		else if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
		{
			float fSeconds = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;

			if (fSeconds >= cMaster.buildTime)
			{
				// The active state is checked first so the alert and bar change only once, while
				// StopBuildingSound still runs on every step after the build time is reached.
				if (goExpAlert.active == false)
				{
					this.goExpAlert.SetActive(true);
				}
				if (this.goProgressBar.active == true)
				{
					cBarScript.value = 0.0f;
					goProgressBar.SetActive(false);
				}

				StopBuildingSound();
			}
			else
			{
				// For example, 60 of 240 seconds gives a bar value of 0.25 and 180 seconds
				// remaining.
				float fProgressRate = fSeconds / cMaster.buildTime;
				cBarScript.value = fProgressRate;
				RemainTime(timerLabel, cBarScript.foregroundWidget, cMaster.buildTime - (int)fSeconds);
			}
		}
	}

	/// <summary>交配/配置するドラゴンを格納する箱をセット</summary>
	public void MSetDragon(DateTime iDragonA, DateTime iDragonB, int resultDragonId)
	{
		// Both dinosaurs must already be in GameObjectList.dinosaur, matched by their DateTime
		// cData.no.
		GameObject dragonA = GameObjectList.dinosaur.Find(dino => dino.GetComponent<Dinosaur>().cData.no == iDragonA);
		GameObject dragonB = GameObjectList.dinosaur.Find(dino => dino.GetComponent<Dinosaur>().cData.no == iDragonB);

		cDinosaur[0] = dragonA.GetComponent<Dinosaur>();
		cDinosaur[1] = dragonB.GetComponent<Dinosaur>();

		//配合中にする
		cDinosaur[0].cData.status = cDinosaur[1].cData.status = 4;

		cData.resultDinosaurMasId = resultDragonId;

		Transform parent = traGraphicsRoot;
		cDinosaur[0].transform.parent = cDinosaur[1].transform.parent = parent;

		goProgressBar.SetActive(true);
		goCanAlert.active = false;
		// Evolution 2 with a begin time of now makes FixedUpdate count down from this moment.
		cData.evolution = 2;
		cData.baseADinosaurId = iDragonA;
		cData.baseBDinosaurId = iDragonB;
		cData.evolutionBeginDateTime = DinoDateTime.GetDinosaurPstTime();
		iNumDragon = 2;

		EffectMeasureManager.AddEvolutionBreedData(cDinosaur[0].cData.dinosaurMasId, cDinosaur[1].cData.dinosaurMasId, cData.resultDinosaurMasId);
		SdkEvent.EvBreed(cData.resultDinosaurMasId);

		/*ローカル通知*/
		NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.EVOLUTION, DApiReceiverData.dinosaurMasters[cData.resultDinosaurMasId - 1].evolvingTime, cData.buildBeginDateTime);
		/*ローカル通知ここまで*/

		//生息地のコインをリセット
		Habitat habiA = GameObjectList.habitats.Find(habitat => habitat.GetComponentInChildren<Habitat>().cData.no == cDinosaur[0].cData.habitatNo).GetComponentInChildren<Habitat>();
		Habitat habiB = GameObjectList.habitats.Find(habitat => habitat.GetComponentInChildren<Habitat>().cData.no == cDinosaur[1].cData.habitatNo).GetComponentInChildren<Habitat>();
		// Both source habitats recompute coin production now that their dinosaurs are in the
		// temple.
		habiA.MCalcCoinProduction();
		habiB.MCalcCoinProduction();

		MoveLineRoot root = traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();
		root.SetLine(ref cDinosaur[0]);
		root.SetLine(ref cDinosaur[1]);
	}

	public void MReturnDragon()
	{
		// Requires both cDinosaur slots to hold dinosaurs whose habitats are in
		// GameObjectList.habitats; each one is removed from its habitat through MDeleteDragon.
		GameObject HabiA_Object = GameObjectList.habitats.Find(habitat => habitat.GetComponentInChildren<Habitat>().cData.no == cDinosaur[0].cData.habitatNo);
		GameObject HabiB_Object = GameObjectList.habitats.Find(habitat => habitat.GetComponentInChildren<Habitat>().cData.no == cDinosaur[1].cData.habitatNo);
		Habitat habitatA = HabiA_Object.GetComponentInChildren<Habitat>();
		Habitat habitatB = HabiB_Object.GetComponentInChildren<Habitat>();
		habitatA.MDeleteDragon(ref cDinosaur[0]);
		habitatB.MDeleteDragon(ref cDinosaur[1]);

		// Clears both slots and the count, leaving the temple with no pair.
		cDinosaur[0] = cDinosaur[1] = null;
		iNumDragon = 0;
	}

	public override void MDoneShopping()
	{
		// Completes a purchase: records cData, saves the position, charges coinsToBuy and starts
		// construction unless buildTime is 0.
		DeleteMovePlane();

		// リストに保存
		DApiReceiverData.evolutionTempleDataLists.Add(cData);

		// エボリューションテンプルを保存
		GameObjectList.evolutionTemple = this.gameObject.transform.parent.gameObject;

		// Only x and z are saved, read from the parent object that carries the placed temple.
		cData.posX = this.transform.parent.localPosition.x;
		cData.posZ = this.transform.parent.localPosition.z;

		cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
		DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;

		// A zero buildTime skips construction: the temple is finished at once, exp is added, and
		// the splash amount is half of coinsToBuy, e.g. 500 coins shows 250.
		if (cMaster.buildTime != 0)
		{
			cData.status = MapObjectStatus.BUILD_IN_PROGRESS;
			this.goProgressBar.SetActive(true);
		}
		else
		{
			cData.status = MapObjectStatus.BUILD_ENDED;

			// 経験値配布
			DApiReceiverData.playerData.totalExp += cMaster.exp;
			MakeSplash(ObjectCollider.RewardType.TYPE_EXP, cMaster.coinsToBuy / 2);
		}

		// A new two-slot array, as in Init, ready for MSetDragon to fill.
		cDinosaur = new Dinosaur[2];

		MSelectObject();
		DestroyPath();
		MappingObject(this.transform, MapData.ObjectType.EVOLUTION_TEMPLE);

		//設置音
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
	}
	public override void MDoneMove()
	{
		this.MSelectObject();

		DeleteMovePlane();

		// The position is read again from the parent after the move, again keeping only x and z.
		cData.posX = this.transform.parent.localPosition.x;
		cData.posZ = this.transform.parent.localPosition.z;

		DestroyPath();
		MappingObject(this.transform, MapData.ObjectType.EVOLUTION_TEMPLE);

		//設置音
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
	}

	public void FinishEvolution()
	{
		// CancelLocalNotification receives the same cData.buildBeginDateTime that MSetDragon
		// passed to SetLocalNotification.
		cData.evolution = 3;
		NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);		// 完了通知を取消
		goProgressBar.SetActive(false);
		goFinishAlert.SetActive(true);

		// The temple is put to sleep only when it is the selected object and not being moved.
		if (goSelectedObject == gameObject && eState != State.STATE_MOVE)
		{
			MSleepObject();
		}
	}

	/// <summary>ドラゴン死亡・配置中・ペット設置中でなければ進化完了処理を行う</summary>
	public void MEvolution()
	{
		// With nothing selected the temple selects itself, so the state checks below have an
		// object to read.
		if (goSelectedObject == null)
		{
			goSelectedObject = gameObject;
		}
		// Collection waits while the selected object is moving, being placed from the shop, moving
		// a dinosaur or planting a seed, or while paths are being edited.
		if (goSelectedObject.GetComponent<ObjectCollider>().eState == State.STATE_MOVE
			|| goSelectedObject.GetComponent<ObjectCollider>().eState == State.STATE_SHOP
			|| goSelectedObject.GetComponent<ObjectCollider>().eState == State.STATE_MOVE_DINOSAUR
			|| goSelectedObject.GetComponent<ObjectCollider>().eState == State.STATE_PLANT_SEED
			|| StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT)
		{
			return;
		}

		// The nest is the Collider child of GameObjectList.nest.
		Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
		// A false result sends control to the full-nest handling below.
		bool done = nest.MSetEgg((uint)cData.resultDinosaurMasId, EnumDataStatus.PLAYER_VIEW_FACTORY_HUGE2_FOODHOUSE_INDEX, true);

		// 卵を巣に移動OK
		if (done)
		{
			goFinishAlert.SetActive(false);
			if (!isOpend && CheckEvolutionTemple().Length == 0)
			{
				goCanAlert.SetActive(true);
			}

			// The field resets that follow match ResetEvolutionTemple and leave evolution at 1.
			MReturnDragon();

			cData.baseADinosaurId = DateTime.FromBinary(0);
			cData.baseBDinosaurId = DateTime.FromBinary(0);
			cData.evolution = 1;
			cData.evolutionBeginDateTime = DateTime.FromBinary(0);
			cData.resultDinosaurMasId = 0;
		}
		else
		{
			// On failure the selection is put to sleep, and a dialog opens only if none is already
			// busy.
			goSelectedObject.GetComponent<ObjectCollider>().MSleepObject();
			if (!Dialog.BusyDialog())
			{
				//巣がMax説明OKダイアログ
				if (nest.cData.masterId == DApiReceiverData.masterNestLists.Length)
				{
					MainGUI g_mainGUI = MainGUI.GetMainGUI();
					g_mainGUI.SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("OKDialogFullNestText"));
				} 
				else
				{
					MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Jewel, 0, this.gameObject, UpgradeDialog.UpgradeType.FullNest);
				}
				
			}
		}
	}

	/// <summary>巣の空きが無かったら巣を拡張</summary>
	public void NestUpgrade()
	{
		// Upgrades the nest and then retries collection through MEvolution.
		Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
		nest.Upgrade();
		
		MEvolution();
	}

	/// <summary>建設完了</summary>
	/// <param name="finishBtn">精算ボタン経由かどうか</param>
	public void FinishBuilding(bool finishBtn = false)
	{
		if (goSelectedObject == null)
		{
			goSelectedObject = gameObject;
		}
		// 経験値配布
		DApiReceiverData.playerData.totalExp += cMaster.exp;
		// The splash shows cMaster.exp, the same amount just added to totalExp.
		MakeSplash(RewardType.TYPE_EXP, cMaster.exp);

		// The select sound is skipped when finishing through the settlement button; the place
		// sound plays either way.
		if (finishBtn == false)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);

		cData.status = MapObjectStatus.BUILD_ENDED;
		// The construction graphics are destroyed and replaced by the prefab at
		// cMaster.prefabPath, also named graphics and set at the root's origin with unit scale.
		Destroy(traGraphicsRoot.Find("graphics").gameObject);
		GameObject objGraphics = Instantiate(Resources.Load(cMaster.prefabPath)) as GameObject;
		objGraphics.name = "graphics";
		objGraphics.transform.parent = this.traGraphicsRoot;
		objGraphics.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		objGraphics.transform.localScale = new Vector3(1f, 1f, 1f);
		ChangeUnity2D(objGraphics);

		goExpAlert.active = false;
		goProgressBar.SetActive(false);

		// ゴール達成
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_EVOLUTION_TEMPLE);

		//チュートリアル：エボリューションテンプル設置終了
		MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectEvolutionTempleObject(this));
	}

	public bool CheckFinishedEvolution()
	{
		// Returns true when elapsed evolution time reaches the result's evolvingTime or evolution
		// is already 3; resultDinosaurMasId must be at least 1 because it indexes dinosaurMasters
		// from 1.
		bool conditionDone = false;
		float fSeconds = (float)(DinoDateTime.GetDinosaurPstTime() - cData.evolutionBeginDateTime).TotalSeconds;
		if (fSeconds >= DApiReceiverData.dinosaurMasters[cData.resultDinosaurMasId - 1].evolvingTime)
		{
			conditionDone = true;
		}

		if (cData.evolution == 3)
		{
			conditionDone = true;
		}

		return conditionDone;
	}

	/// <summary>レベル、開放エリアの条件を満たしているか確認</summary>
	public static string CheckEvolutionTemple(int masterId = 1)
	{
		// Returns an empty string when requirements are met, otherwise one message, with the level
		// check taking precedence over the area check.
		string errorMsg = string.Empty;

		//どのレベルから解放されるか
		var evolev = DApiReceiverData.masterEvolutionTemples[masterId - 1];
		// For example, a required level of 10 against a player level of 7 gives
		// NoLevelEvolutionText formatted with 10.
		if (evolev.level > CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))
		{
			errorMsg = string.Format(Localization.Get("NoLevelEvolutionText"), evolev.level);
		}

		//どのキャンペーンで解放されるか
		if (errorMsg.Length == 0 && evolev.releaseArea > DApiReceiverData.playerData.clearAreaId)
		{
			errorMsg = string.Format(Localization.Get("NoAreaEvolutionText"), evolev.releaseArea);
		}

		return errorMsg;
	}

	private void AlertMsgPlay()
	{
		// Rewinding before Play restarts the animation from its start even if it is mid-play.
		var animation = _alertMsg.gameObject.GetComponent<Animation>();
		animation.Rewind();
		animation.Play();
	}

	/// <summary>
	/// Handler for the static camera event; rescales all three alerts to the new camera scale.
	/// </summary>
	private void mainCameraPitchOutEvent(Vector3 scale)
	{
		FinishAlertScaleChange(scale);
		CanAlertScaleChange(scale);
		ChangeAlertMsgScale(scale);
	}

	private void ChangeAlertMsgScale(Vector3 scale)
	{
		// Both points lie on a line through the origin with slope init x over max zoom, so a line
		// fitted through them gives x = init * scale.x / maxZoom; e.g. init 1, zoom range 2 to 8
		// and camera scale 4 give 0.5, applied uniformly on all axes.
		Vector2 v_min = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initAlertMsgScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 v_max = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initAlertMsgScale.x);
		LinearFunctionReslut linearFunctionReslut = CalLinearfunction(v_min, v_max);
		float x = linearFunctionReslut.slope * scale.x + linearFunctionReslut.intercept;
		_alertMsg.transform.localScale = new Vector3(x, x, x);
	}

	private void FinishAlertScaleChange(Vector3 scale)
	{
		// Same zoom mapping as ChangeAlertMsgScale, based on the finish alert's initial x scale.
		Vector2 v_min = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initFinishAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 v_max = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initFinishAlertScale.x);
		LinearFunctionReslut linearFunctionReslut = CalLinearfunction(v_min, v_max);
		float x = linearFunctionReslut.slope * scale.x + linearFunctionReslut.intercept;
		goFinishAlert.transform.localScale = new Vector3(x, x, x);
	}

	private void CanAlertScaleChange(Vector3 scale)
	{
		// Same zoom mapping, based on the can-start alert's initial x scale.
		Vector2 v_min = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initCanAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 v_max = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initCanAlertScale.x);
		LinearFunctionReslut linearFunctionReslut = CalLinearfunction(v_min, v_max);
		float x = linearFunctionReslut.slope * scale.x + linearFunctionReslut.intercept;
		goCanAlert.transform.localScale = new Vector3(x, x, x);
	}

	private void ResetEvolutionTemple()
	{
		// Both base IDs and the begin time become DateTime.FromBinary(0), which Init reads as no
		// pair; evolution returns to 1 and the result to 0.
		cData.baseADinosaurId = DateTime.FromBinary(0);
		cData.baseBDinosaurId = DateTime.FromBinary(0);
		cData.evolution = 1;
		cData.evolutionBeginDateTime = DateTime.FromBinary(0);
		cData.resultDinosaurMasId = 0;
	}
}
