/*
 * Runs a breeding lab on the map. It loads its saved LabData and master entry, rebuilds any parent
 * pair that is still breeding, and shows the progress bar, timer and alert icons that match its
 * build and breeding state. FixedUpdate advances the construction and breeding timers from
 * DinoDateTime.GetDinosaurPstTime, and when breeding time runs out it marks the breed finished.
 * Selecting the lab collects a finished egg into the nest, completes construction, or just selects
 * it. MSetDragon starts a breed by moving two dinosaurs out of their habitats, and MReturnDragon
 * sends them back. The alert icons rescale with camera zoom through a static event that Awake
 * subscribes to and OnDestroy removes.
 */
using DinosaurLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Lab : ObjectCollider
{
	/// <summary>
	/// Saved state of the lab. The methods below use status 1 for under construction and 2 for
	/// built. They use breeding 1 for idle, 2 for in progress and 3 for finished.
	/// </summary>
	public LabData cData;
	/// <summary>
	/// Master entry, picked in Init from masterLabLists at masterId - 1.
	/// </summary>
	public MasterBreedingCave cMaster;
	public GameObject goProgressBar;
	public GameObject goExpAlert;
	public GameObject goCanAlert;
	public GameObject goArrowObject;
	public GameObject goArrowObject2;
	public GameObject goFinishAlert;
	/// <summary>
	/// Progress bar component found under goProgressBar in Init. Its value runs from 0 to 1.
	/// </summary>
	private Unity2DProgressBar cBarScript;
	public Text timerLabel;
	private GameObject goDragon;
	/// <summary>
	/// This field is static, so every Lab shares it. Once it is true, the breed-complete tutorial
	/// prompt in FinishBreedingFlag does not show again for any lab.
	/// </summary>
	private static bool finishFlag = false;
	/// <summary>
	/// The alert scales as first set, captured in Awake. Zoom scaling always starts from these and
	/// never from the current scale.
	/// </summary>
	private Vector3 initGoFinishAlertScale;
	private Vector3 initGoCanAlertScale;
	/// <summary>
	/// While true, the can-breed alert stays hidden even when the lab is idle.
	/// </summary>
	public bool isOpend;

	protected virtual void Awake()
	{
		this.timerLabel.text = string.Empty;
		// The event is static, so OnDestroy removes this handler again.
		StageDirectorWithServer.mainCameraPitchOutEvent += new Action<Vector3>(this.mainCameraPitchOutEvent);

		// The original scales are copied before the scale calls below overwrite them.
		initGoFinishAlertScale = new Vector3 (goFinishAlert.transform.localScale.x, goFinishAlert.transform.localScale.y, goFinishAlert.transform.localScale.z);
		initGoCanAlertScale = new Vector3 (goCanAlert.transform.localScale.x, goCanAlert.transform.localScale.y, goCanAlert.transform.localScale.z);

		// Without a main camera, the alerts keep their first scale until the first pitch-out
		// event.
		if (Camera.main != null) {
			FinishAlertScaleChange (Camera.main.transform.localScale);
			CanAlertScaleChange (Camera.main.transform.localScale);
		}
	}

	protected virtual void Start()
	{
		ChangeMapObjMaterial();
	}

	/// <summary>
	/// Binds this component to its LabData and master entry and resets the indicators. If a parent
	/// pair is stored, it rebuilds both dinosaurs inside the lab and registers them back in their
	/// habitats.
	/// </summary>
	public override void Init(ref MapObjectData data)
	{
		this.cData = (data as LabData);
		// Master ids are 1-based, so masterId 1 reads element 0.
		this.cMaster = DApiReceiverData.masterLabLists[this.cData.masterId - 1];
		this.cBarScript = this.goProgressBar.GetComponentInChildren<Unity2DProgressBar>();
		GameObjectList.lab = base.transform.parent.gameObject;
		// This runs before the pair is rebuilt, and it only acts when breeding is 1.
		this.ResetDragonStatus();
		Unity2dSpriteConverter unity2dSpriteConverter = base.transform.parent.gameObject.GetComponentInChildren<Unity2dSpriteConverter>();
		if (unity2dSpriteConverter != null)
		{
			unity2dSpriteConverter.Unity2dSpriteConver();
		}
		if (this.timerLabel != null)
		{
			this.timerLabel.text = string.Empty;
		}
		this.cBarScript.value = 0f;
		// SendMessage runs the alert's own OnDisable handler before the alert is deactivated.
		this.goFinishAlert.SendMessage("OnDisable");
		this.goFinishAlert.SetActive(false);

		if (goCanAlert != null) {
			goCanAlert.SendMessage ("OnDisable");
			goCanAlert.SetActive (false);
		}
		this.goProgressBar.SetActive(false);
		base.transform.parent.name = this.cMaster.name;
		// The graphics root spans squareSize on x and z. For example, a size of 3 gives a scale of
		// (3, 1, 3).
		this.traGraphicsRoot.localScale = new Vector3((float)this.cMaster.squareSize, 1f, (float)this.cMaster.squareSize);
		this.cDinosaur = new Dinosaur[2];
		this.iNumDragon = 0;
		// Parent ids are DateTimes. ResetBreedParam stores new DateTime(0), whose ToBinary is 0,
		// so a nonzero value means a saved pair.
		if (this.cData.baseADinosaurId.ToBinary() != 0)
		{
			this.iNumDragon = 2;
			DinosaurData baseAData = DApiReceiverData.dinosaurDatas.Find((DinosaurData dino) => dino.no == this.cData.baseADinosaurId);
			DinosaurData baseBData = DApiReceiverData.dinosaurDatas.Find((DinosaurData dino) => dino.no == this.cData.baseBDinosaurId);
			// If either parent is missing from dinosaurDatas, the breed is cleared and Init
			// returns before OnEnable is called.
			if (baseAData == null || baseBData == null)
			{
				this.ResetBreedParam();
				Debug.LogError(string.Concat(new object[]
				{
					"Lab init dragon no dragon data breedingBeginDateTime:",
					this.cData.breedingBeginDateTime,
					" resultDinosaurMasId:",
					this.cData.resultDinosaurMasId
				}), null);
				return;
			}
			this.cDinosaur[0] = Dinosaur.MakeDinosaur(baseAData);
			this.cDinosaur[1] = Dinosaur.MakeDinosaur(baseBData);
			Transform transformA = this.cDinosaur[0].gameObject.transform;
			Transform graphicsRoot = this.traGraphicsRoot;
			// Both parents become children of the lab's graphics root, so they render and move
			// inside the lab.
			this.cDinosaur[1].gameObject.transform.parent = graphicsRoot;
			transformA.parent = graphicsRoot;
			this.cDinosaur[0].gameObject.transform.localScale = Dinosaur.CheckGenerationSize(this.cDinosaur[0].cData);
			this.cDinosaur[0].gameObject.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
			this.cDinosaur[1].gameObject.transform.localScale = Dinosaur.CheckGenerationSize(this.cDinosaur[1].cData);
			this.cDinosaur[1].gameObject.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
			GameObjectList.dinosaur.Add(this.cDinosaur[0].gameObject);
			GameObjectList.dinosaur.Add(this.cDinosaur[1].gameObject);
			// Each parent gets a DinosaurLineMove and is given a path on the lab's MoveLineRoot.
			MoveLineRoot moveLineRoot = this.traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();
			this.cDinosaur[0].gameObject.AddComponent<DinosaurLineMove>();
			this.cDinosaur[1].gameObject.AddComponent<DinosaurLineMove>();
			moveLineRoot.SetLine(ref this.cDinosaur[0]);
			moveLineRoot.SetLine(ref this.cDinosaur[1]);
			// Putting the parents back into their habitats' arrays has to wait until all map
			// objects exist, so it runs as a coroutine.
			base.StartCoroutine(this.GetHabitatData());
		}
		if (CurrentPlayer.IsPlayer())
		{
		}
		// OnEnable is called directly so the icons refresh from the data just loaded.
		this.OnEnable();
	}

	/// <summary>
	/// Waits one frame, then polls every 0.1 seconds until makeMapObjectLoadEnd is set, so
	/// GameObjectList.habitats is filled. Each parent is then written into the first null slot of
	/// its own habitat's cDinosaur array. If that array has no null slot, the parent is not added.
	/// </summary>
	private IEnumerator GetHabitatData()
	{
		yield return null;
		while (!StageDirectorWithServer.makeMapObjectLoadEnd)
		{
			yield return new WaitForSeconds(0.1f);
		}
		Habitat habiA = GameObjectList.habitats.Find((GameObject obj) => 
			obj.GetComponentInChildren<Habitat>().cData.no == this.cDinosaur[0].cData.habitatNo
			).GetComponentInChildren<Habitat>();

		Habitat habiB = GameObjectList.habitats.Find((GameObject obj) => 
			obj.GetComponentInChildren<Habitat>().cData.no == this.cDinosaur[1].cData.habitatNo
			).GetComponentInChildren<Habitat>();

		for(uint i = 0; i < habiA.cDinosaur.Length; i += 1u)
		{
			if(habiA.cDinosaur[i] == null)
			{
				habiA.cDinosaur[i] = this.cDinosaur[0];
				break;
			}
		}
		for(uint i = 0; i < habiB.cDinosaur.Length; i += 1u)
		{
			if(habiB.cDinosaur[i] == null)
			{
				habiB.cDinosaur[i] = this.cDinosaur[1];
				break;
			}
		}
	}

	/// <summary>
	/// Unity calls this when the object is enabled, and Init also calls it directly. SetIcons waits
	/// one frame before it changes anything.
	/// </summary>
	protected virtual void OnEnable()
	{
		base.StartCoroutine(this.SetIcons());
		this.FlashIfActive();
	}

	private void OnDestroy()
	{
		StageDirectorWithServer.mainCameraPitchOutEvent -= new Action<Vector3>(this.mainCameraPitchOutEvent);
	}

	/// <summary>
	/// Handles the camera pitch-out event. The scale it receives sets the size of both alerts.
	/// </summary>
	private void mainCameraPitchOutEvent(Vector3 scale)
	{
		FinishAlertScaleChange (scale);
		CanAlertScaleChange (scale);
	}

	/// <summary>
	/// Sets the alert scale as a straight line over the zoom range. The scale is initial*min/max at
	/// the minimum zoom size and the initial scale at the maximum. For example, with an initial
	/// scale of 1 and zoom sizes 5 to 10, the points are (5, 0.5) and (10, 1). That line has slope
	/// 0.1 and intercept 0, so a camera x of 8 gives a uniform scale of 0.8.
	/// </summary>
	private void FinishAlertScaleChange(Vector3 scale)
	{
		Vector2 minPoint = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initGoFinishAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 maxPoint = new Vector2 (StageDirectorWithServer.OutGetMaxZoomSize(), initGoFinishAlertScale.x);

		LinearFunctionReslut result = CalLinearfunction (minPoint, maxPoint);

		var scaleResult = result.slope * scale.x + result.intercept;
		goFinishAlert.transform.localScale = new Vector3 (scaleResult, scaleResult, scaleResult);
	}

	/// <summary>
	/// Uses the same zoom mapping as FinishAlertScaleChange, starting from the can-alert's initial
	/// scale.
	/// </summary>
	private void CanAlertScaleChange(Vector3 scale)
	{
		Vector2 minPoint = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initGoCanAlertScale.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 maxPoint = new Vector2 (StageDirectorWithServer.OutGetMaxZoomSize(), initGoCanAlertScale.x);

		LinearFunctionReslut result = CalLinearfunction (minPoint, maxPoint);

		var scaleResult = result.slope * scale.x + result.intercept;
		goCanAlert.transform.localScale = new Vector3 (scaleResult, scaleResult, scaleResult);
	}
		
	/// <summary>
	/// Yields once, hides both tutorial arrows, then shows at most one indicator. A built lab
	/// (status 2) shows the finish alert at breeding 3, the can-breed alert at breeding 1 unless
	/// isOpend, the bar at breeding 2, and nothing for any other value. A lab under construction
	/// shows the exp alert once buildTime has passed, and the bar before that. Any other status
	/// hides everything.
	/// </summary>
	private IEnumerator SetIcons()
	{
		yield return 0;
		this.goArrowObject.SetActive(false);
		this.goArrowObject2.SetActive(false);
		if (this.cData.status == 2)
		{
			switch (this.cData.breeding)
			{
			case 3:
				this.goProgressBar.SetActive(false);
				this.goFinishAlert.SetActive(true);
				this.goCanAlert.SetActive (false);
				break;
			case 1:
				this.goProgressBar.SetActive(false);
				this.goFinishAlert.SetActive(false);

				if (!isOpend) {
					this.goCanAlert.SetActive (true);
				} else {
					this.goCanAlert.SetActive (false);
				}
				break;
			case 2:
				this.goProgressBar.SetActive(true);
				this.goFinishAlert.SetActive(false);
				this.goCanAlert.SetActive (false);
				break;
			default:
				this.goProgressBar.SetActive(false);
				this.goFinishAlert.SetActive(false);
				this.goCanAlert.SetActive (false);
				break;
			}
			this.goExpAlert.SetActive(false);
		}
		else if (this.cData.status == 1)
		{
			// For example, with a buildTime of 60 and 75 seconds since buildBeginDateTime, 75 >=
			// 60, so the exp alert shows in place of the bar.
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds;
			if (elapsedSeconds >= (float)this.cMaster.buildTime)
			{
				this.goExpAlert.SetActive(true);
				this.goProgressBar.SetActive(false);
			}
			else
			{
				this.goExpAlert.SetActive(false);
				this.goProgressBar.SetActive(true);
			}
			this.goFinishAlert.SetActive(false);
			this.goCanAlert.SetActive (false);
		}
		else
		{
			this.goExpAlert.SetActive(false);
			this.goFinishAlert.SetActive(false);
			this.goCanAlert.SetActive (false);
			this.goProgressBar.SetActive(false);
		}
	}
		
	/// <summary>
	/// Only STATE_SELECTED does anything. A finished breed (breeding 3) is collected first,
	/// whatever the build status. A lab under construction whose time is up is completed. Otherwise
	/// the lab is selected, and when status is not 1, TutorialAction also runs. Every selected case
	/// ends by sending StopStageDirector.
	/// </summary>
	public override void MSetStatus(ObjectCollider.State state)
	{
		switch (state)
		{
		case ObjectCollider.State.STATE_MOVE:
			break;
		case ObjectCollider.State.STATE_SELECTED:
			if (this.cData.breeding == 3)
			{
				this.MBreeding();
			}
			else if (this.cData.status == 1)
			{
				float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds;
				if (elapsedSeconds >= (float)this.cMaster.buildTime)
				{
					this.FinishBuilding();
				}
				else
				{
					this.MSelectObject(true);
				}
			}
			else
			{
				this.MSelectObject(true);
				this.TutorialAction();
			}
			ObjectCollider.goStageDirector.SendMessage("StopStageDirector");
			break;
		}
	}

	protected virtual void FixedUpdate()
	{
		if (this.cData.status == 2)
		{
			if (this.cData.breeding == 2)
			{
				// Elapsed breeding time is the time since breedingBeginDateTime plus
				// breedingSpeedUpTime. For example, with a breedingTime of 600, 400 seconds passed
				// and 100 of speed-up, elapsed is 500. The timer then gets 100 remaining and the
				// bar gets 500/600, about 0.83.
				float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.breedingBeginDateTime).TotalSeconds + (float)this.cData.breedingSpeedUpTime;
				this.RemainTime(this.timerLabel, this.cBarScript.foregroundWidget, DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime - (int)elapsedSeconds);
				if (elapsedSeconds >= (float)DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime)
				{
					// FinishBreeding sets breeding to 3, so this branch does not run on later
					// steps.
					this.FinishBreeding();
				}
				else
				{
					this.cBarScript.value = elapsedSeconds / (float)DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime;
				}
				// This is called on every breeding step, including the step that finishes the
				// breed.
				BreedingSpeedUpGoalManager.SetBreedFinishStatus(this.cData);
			}
		}
		else if (this.cData.status == 1)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds;
			if (elapsedSeconds >= (float)this.cMaster.buildTime)
			{
				// These activeInHierarchy checks make the switch happen once. On later steps the
				// alert is already on and the bar off, so nothing changes.
				if (!this.goExpAlert.activeInHierarchy)
				{
					this.goExpAlert.SetActive(true);
				}
				if (this.goProgressBar.activeInHierarchy)
				{
					this.cBarScript.value = 0f;
					this.goProgressBar.SetActive(false);
				}
			}
			else
			{
				// The bar shows the fraction of build time used. For example, 30 of 60 seconds
				// gives 0.5.
				this.cBarScript.value = elapsedSeconds / (float)this.cMaster.buildTime;
			}
		}
	}

	/// <summary>
	/// Starts a breed from two dinosaur ids. Both must be found in GameObjectList.dinosaur, and
	/// cDinosaur must already hold two slots, as Init and MDoneShopping set up.
	/// </summary>
	public void MSetDragon(DateTime iDragonA, DateTime iDragonB)
	{
		GameObject dinoA = GameObjectList.dinosaur.Find((GameObject dino) => dino.GetComponent<Dinosaur>().cData.no == iDragonA);
		GameObject dinoB = GameObjectList.dinosaur.Find((GameObject dino) => dino.GetComponent<Dinosaur>().cData.no == iDragonB);
		this.cDinosaur[0] = dinoA.GetComponent<Dinosaur>();
		this.cDinosaur[1] = dinoB.GetComponent<Dinosaur>();
		// Status 2 marks both dinosaurs as in the lab. MReturnDragon sets them back to 1.
		this.cDinosaur[0].cData.status = (this.cDinosaur[1].cData.status = 2);
		// The breed result gives the offspring's master id from the player's level. Its kind
		// decides which first-breed history, if any, gets a record.
		DinosaurCombination.ResultBreeding resultbreeding = DinosaurCombination.DinosaurBreed(this.cDinosaur[0].cData, this.cDinosaur[1].cData, CalcPlayerLv.CalcLv(), true);
		this.cData.resultDinosaurMasId = resultbreeding.resultDragonId;
		if (resultbreeding.kind == DinosaurCombination.BreedResultKind.FirstBreeding)
		{
			FirstBreeding item = new FirstBreeding
			{
				baseDraAId = this.cDinosaur[0].cData.dinosaurMasId,
				baseDraBId = this.cDinosaur[1].cData.dinosaurMasId,
				resultDraId = this.cData.resultDinosaurMasId
			};
			// The history lists can be null in player data and are created on first use.
			if (DApiReceiverData.playerData.firstBreedHistories == null)
			{
				DApiReceiverData.playerData.firstBreedHistories = new List<FirstBreeding>();
			}
			DApiReceiverData.playerData.firstBreedHistories.Add(item);
		}
		else if (resultbreeding.kind == DinosaurCombination.BreedResultKind.FirstBreedingList)
		{
			if (DApiReceiverData.playerData.firstBreedListHistories == null)
			{
				DApiReceiverData.playerData.firstBreedListHistories = new List<int>();
			}
			DApiReceiverData.playerData.firstBreedListHistories.Add(resultbreeding.resultDragonId);
		}
		Transform transformA = this.cDinosaur[0].transform;
		Transform graphicsRoot = this.traGraphicsRoot;
		this.cDinosaur[1].transform.parent = graphicsRoot;
		transformA.parent = graphicsRoot;
		this.goProgressBar.SetActive(true);
		this.timerLabel.text = string.Empty;
		this.cBarScript.value = 0f;
		this.goCanAlert.SetActive (false);
		this.cData.breeding = 2;
		this.cData.baseADinosaurId = iDragonA;
		this.cData.baseBDinosaurId = iDragonB;
		// The breeding clock starts now with no speed-up, and FixedUpdate counts from this time.
		this.cData.breedingBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		this.cData.breedingSpeedUpTime = 0;
		EffectMeasureManager.AddBreedData(this.cDinosaur[0].cData.dinosaurMasId, this.cDinosaur[1].cData.dinosaurMasId, this.cData.resultDinosaurMasId);
		BreedingSpeedUpGoalManager.SetBreeding(this.cData.resultDinosaurMasId);
		SdkEvent.Breed(this.cData.resultDinosaurMasId);
		//育成時間のローカルプッシュを設定
		NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.BREED, DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime, this.cData.buildBeginDateTime, 0, 0);
		// The notification above fires after the full breedingTime. It is keyed by
		// buildBeginDateTime, the same value FinishBreeding and ResetLocalNotification cancel
		// with.
		DebugPlayMode.Log(string.Format("[LocalNotification]Lab MSetDragon LocalNotification buildBeginDateTime:{0} remain:{1}", this.cData.buildBeginDateTime, DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime));

		this.iNumDragon = 2;
		// Both parents' habitats recalculate coin production after the parents are marked status 2
		// and moved into the lab.
		Habitat habitatA = GameObjectList.habitats.Find((GameObject habitat) => habitat.GetComponentInChildren<Habitat>().cData.no == this.cDinosaur[0].cData.habitatNo).GetComponentInChildren<Habitat>();
		Habitat habitatB = GameObjectList.habitats.Find((GameObject habitat) => habitat.GetComponentInChildren<Habitat>().cData.no == this.cDinosaur[1].cData.habitatNo).GetComponentInChildren<Habitat>();
		habitatA.MCalcCoinProduction();
		habitatB.MCalcCoinProduction();
		MoveLineRoot moveLineRoot = this.traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();
		moveLineRoot.SetLine(ref this.cDinosaur[0]);
		moveLineRoot.SetLine(ref this.cDinosaur[1]);
	}

	/// <summary>
	/// Sends both parents home. Their status goes back to 1, each is reparented to the habitat
	/// whose cData.no matches its habitatNo and given a path on that habitat's MoveLineRoot, and
	/// coin production is recalculated. Both cDinosaur slots must be filled. Afterwards they are
	/// null and iNumDragon is 0, so a second call needs a new pair first.
	/// </summary>
	public void MReturnDragon()
	{
		this.cDinosaur[0].cData.status = (this.cDinosaur[1].cData.status = 1);
		GameObject habitatObjectA = GameObjectList.habitats.Find((GameObject habitat) => habitat.GetComponentInChildren<Habitat>().cData.no == this.cDinosaur[0].cData.habitatNo);
		GameObject habitatObjectB = GameObjectList.habitats.Find((GameObject habitat) => habitat.GetComponentInChildren<Habitat>().cData.no == this.cDinosaur[1].cData.habitatNo);
		this.cDinosaur[0].gameObject.transform.parent = habitatObjectA.transform;
		this.cDinosaur[1].gameObject.transform.parent = habitatObjectB.transform;
		MoveLineRoot moveLineRoot = habitatObjectA.GetComponentInChildren<Habitat>().traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();
		moveLineRoot.SetLine(ref this.cDinosaur[0]);
		moveLineRoot = habitatObjectB.GetComponentInChildren<Habitat>().traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();
		moveLineRoot.SetLine(ref this.cDinosaur[1]);
		habitatObjectA.GetComponentInChildren<Habitat>().MCalcCoinProduction();
		habitatObjectB.GetComponentInChildren<Habitat>().MCalcCoinProduction();
		this.cDinosaur[0] = (this.cDinosaur[1] = null);
		this.iNumDragon = 0;
	}

	/// <summary>
	/// Completes a purchase. It records the lab in labDataLists, saves its position and charges
	/// coinsToBuy. It then either starts construction or, when buildTime is 0, marks the lab built
	/// at once and grants its exp.
	/// </summary>
	public override void MDoneShopping()
	{
		this.DeleteMovePlane();
		this.MSelectObject(true);
		DApiReceiverData.labDataLists.Add(this.cData);
		GameObjectList.lab = base.gameObject.transform.parent.gameObject;
		this.cData.posX = base.transform.parent.localPosition.x;
		this.cData.posZ = base.transform.parent.localPosition.z;
		this.cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		DApiReceiverData.playerData.statusInfo.coins -= this.cMaster.coinsToBuy;
		if (this.cMaster.buildTime != 0)
		{
			this.cData.status = 1;
			// The child named graphics is replaced with construction graphics. FinishBuilding
			// later finds it by that same name.
			UnityEngine.Object.Destroy(this.traGraphicsRoot.Find("graphics").gameObject);
			this.BuildingGraphics(this.cMaster.squareSize);
			this.goProgressBar.SetActive(true);
		}
		else
		{
			this.cData.status = 2;
			DApiReceiverData.playerData.totalExp += this.cMaster.exp;
			// This uses integer division, so a coinsToBuy of 301 passes 150.
			base.MakeSplash(ObjectCollider.RewardType.TYPE_EXP, this.cMaster.coinsToBuy / 2, 1);
		}
		EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.LAB, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.SELL_FLAG_ON, this.cMaster.id, this.cMaster.coinsToBuy, 0);
		// Two empty slots are created so MSetDragon can fill them.
		this.cDinosaur = new Dinosaur[2];
		base.DestroyPath();
		base.MappingObject(base.transform, MapData.ObjectType.LAB);
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f);
	}

	/// <summary>
	/// After a move, stores the parent's new local x and z and maps the object as a lab again.
	/// </summary>
	public override void MDoneMove()
	{
		this.MSelectObject(true);
		this.DeleteMovePlane();
		this.cData.posX = base.transform.parent.localPosition.x;
		this.cData.posZ = base.transform.parent.localPosition.z;
		base.DestroyPath();
		base.MappingObject(base.transform, MapData.ObjectType.LAB);
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f);
	}

	/// <summary>
	/// Marks the breed finished and cancels the breed notification by its buildBeginDateTime key.
	/// If this lab is the selected object and is not being moved, MSleepObject is called on it.
	/// </summary>
	public void FinishBreeding()
	{
		this.cData.breeding = 3;
		NotificationSetting.CancelLocalNotification(this.cData.buildBeginDateTime);
		//育成完了スピードアップのゴールを達成
		BreedingSpeedUpGoalManager.SetFinishBreed(this.cData.resultDinosaurMasId);
		this.goProgressBar.SetActive(false);
		this.goFinishAlert.SetActive(true);
		if (ObjectCollider.goSelectedObject == base.gameObject && this.eState != ObjectCollider.State.STATE_MOVE)
		{
			this.MSleepObject(true);
		}
		this.FinishBreedingFlag();
	}

	/// <summary>
	/// Collects a finished breed. If nothing is selected, this lab becomes the selection. It goes
	/// on only when the selected object is not moving, in the shop, moving a dinosaur or planting a
	/// seed, and the stage is not in path edit.
	/// </summary>
	public void MBreeding()
	{
		if (ObjectCollider.goSelectedObject == null)
		{
			ObjectCollider.goSelectedObject = base.gameObject;
		}
		if (ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE && ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_SHOP && ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE_DINOSAUR && ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_PLANT_SEED && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
		{
			Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
			// The nest takes an egg of the result master id. On success the parents go home and
			// the goal counts for the offspring's attribute and id each rise by one.
			if (nest.MSetEgg((uint)this.cData.resultDinosaurMasId, EnumDataStatus.DINOSAUR_LAB_BUSY, true))
			{
				this.goFinishAlert.SetActive(false);

				if (!isOpend) {
					this.goCanAlert.SetActive (true);
				}
				this.MReturnDragon();
				MasterDinosaur masterData = Dinosaur.GetMasterData(this.cData.resultDinosaurMasId);
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BREED_ATTRIBUTE, masterData.dinosaurAttributeId, 1L, false, true);
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BREED_INDIVIDUAL, masterData.id, 1L, false, true);
				// This must run last, because the goal checks above read resultDinosaurMasId,
				// which this sets to 0.
				this.ResetBreedParam();
			}
			else
			{
				ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
				if (!Dialog.BusyDialog())
				{
					// A nest whose masterId equals the number of nest masters gets a full-nest
					// notice. A nest at any other level is offered an upgrade dialog.
					if (nest.cData.masterId == (long)DApiReceiverData.masterNestLists.Length)
					{
						MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("OKDialogFullNestText"), false, null);
					}
					else
					{
						MainGUI.GetMainGUI().SetUpgradeDialog(UpgradeDialog.ValueType.Jewel, 0, base.gameObject, UpgradeDialog.UpgradeType.FullNest);
					}
				}
			}
		}
		// This runs whether or not the egg was placed.
		this.FinishBreedTutorial();
	}

	/// <summary>
	/// Upgrades the nest, then tries to collect the egg again.
	/// </summary>
	public void NestUpgrade()
	{
		Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
		nest.Upgrade();
		this.MBreeding();
	}

	/// <summary>
	/// Completes construction. It swaps the construction graphics for the prefab at prefabPath,
	/// placed at the root's origin at unit scale. It then hides the build indicators and has the
	/// main GUI select this lab.
	/// </summary>
	public void FinishBuilding()
	{
		this.cData.status = 2;
		UnityEngine.Object.Destroy(this.traGraphicsRoot.Find("graphics").gameObject);
		GameObject graphics = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(this.cMaster.prefabPath));
		// The new child is named graphics, so later lookups by that name find it.
		graphics.name = "graphics";
		graphics.transform.parent = this.traGraphicsRoot;
		graphics.transform.localPosition = new Vector3(0f, 0f, 0f);
		graphics.transform.localScale = new Vector3(1f, 1f, 1f);
		this.goExpAlert.SetActive(false);
		this.goProgressBar.SetActive(false);
		MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectLabObject(this));
	}

	/// <summary>
	/// Acts only at tutorial step EVENT_BREED_PLACE. It moves the tutorial on to
	/// EVENT_BUY_HABITATS_2, hides both arrows and clears the selection.
	/// </summary>
	private void FinishBreedTutorial()
	{
		if (TutorialController.InTutorialNow() && TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BREED_PLACE)
		{
			TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS_2);
			this.goArrowObject.SetActive(false);
			this.goArrowObject2.SetActive(false);
			base.StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
		}
	}

	/// <summary>
	/// Shows the breed-complete tutorial prompt during EVENT_BREED_PLACE when tutorialCount is
	/// above 1. The static finishFlag then blocks repeats for every lab.
	/// </summary>
	private void FinishBreedingFlag()
	{
		if (TutorialController.InTutorialNow() && TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BREED_PLACE && TutorialController.tutorialCount > 1 && !Lab.finishFlag)
		{
			this.goArrowObject2.SetActive(true);
			MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
			MainGUI.GetMainGUI().SetTutorialWard(Localization.Get("TutorialBreedComplete"));
			Lab.finishFlag = true;
		}
	}

	/// <summary>
	/// On the first count of EVENT_BREED, points the tutorial arrow at the breed button. It always
	/// returns true.
	/// </summary>
	private bool TutorialAction()
	{
		if (TutorialController.InTutorialNow())
		{
			if (TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BREED)
			{
				if (TutorialController.tutorialCount == 1)
				{
					MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION4, 0, MainGUI.ArrowBase.BottomRight);
					this.goArrowObject.SetActive(false);
					MainGUI.GetMainGUI().SetTutorialWard(Localization.Get("TutorialBreedButton"));
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true when elapsed time plus speed-up reaches breedingTime, or when breeding is
	/// already 3.
	/// </summary>
	public bool CheckFinishedBreeding()
	{
		bool result = false;
		float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.breedingBeginDateTime).TotalSeconds + (float)this.cData.breedingSpeedUpTime;
		if (elapsedSeconds >= (float)DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime)
		{
			result = true;
		}
		if (this.cData.breeding == 3)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Returns the lab to idle. It clears both parents to DateTime 0, which Init reads as no pair,
	/// sets breeding to 1, and zeroes the clock, speed-up and result.
	/// </summary>
	private void ResetBreedParam()
	{
		this.cData.baseADinosaurId = new DateTime(0L);
		this.cData.baseBDinosaurId = new DateTime(0L);
		this.cData.breeding = 1;
		this.cData.breedingBeginDateTime = new DateTime(0L);
		this.cData.breedingSpeedUpTime = 0;
		this.cData.resultDinosaurMasId = 0;
	}

	/// <summary>
	/// Returns at once if dinosaurDatas has not been loaded. For an idle lab, any dinosaur still at
	/// status 2 is set back to 1 and logged as an error.
	/// </summary>
	private void ResetDragonStatus()
	{
		if (DApiReceiverData.dinosaurDatas == null)
		{
			return;
		}
		if (this.cData.breeding == 1)
		{
			for (int i = 0; i < DApiReceiverData.dinosaurDatas.Count; i++)
			{
				DinosaurData dinosaurData = DApiReceiverData.dinosaurDatas[i];
				if (dinosaurData.status == 2)
				{
					dinosaurData.status = 1;
					Debug.LogError("Lab ResetDragonStatus dragon masterID:" + dinosaurData.dinosaurMasId);
				}
			}
		}
	}

	/// <summary>
	/// Cancels the breed notification and sets a new one for the time left. For example, with a
	/// breedingTime of 600, 450 seconds since the start and 50 of speed-up, 100 seconds remain and
	/// a new notification is set. When 0 or less remain, only the cancel happens.
	/// </summary>
	public void ResetLocalNotification()
	{
		if (this.cData.breeding == 2)
		{
			//育成時間のローカルプッシュをキャンセル
			NotificationSetting.CancelLocalNotification(this.cData.buildBeginDateTime);
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.breedingBeginDateTime).TotalSeconds + (float)this.cData.breedingSpeedUpTime;
			int remainingSeconds = DApiReceiverData.dinosaurMasters[this.cData.resultDinosaurMasId - 1].breedingTime - (int)elapsedSeconds;
			if (remainingSeconds > 0)
			{
				//新しくローカルプッシュを設定
				DebugPlayMode.Log(string.Format("[LocalNotification]Lab ResetLocalNotification buildBeginDateTime:{0} remain:{1}", this.cData.buildBeginDateTime, remainingSeconds));
				NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.BREED, remainingSeconds, this.cData.buildBeginDateTime, 0, 0);
			}
		}
	}

	/// <summary>
	/// Starts the ticket speed-up splash for breeding, passing the lab's squareSize.
	/// </summary>
	public override void MSpeedUp()
	{
		base.TicketSpeedUpSplash(ObjectCollider.RewardType.TYPE_BREED_SPEED_UP, this.cMaster.squareSize);
	}
}
