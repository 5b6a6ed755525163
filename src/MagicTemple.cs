/*
 * Drives a placed temple through buying, building, upgrading and completion, using cData.status as
 * the state. Every stage's timer counts elapsed seconds since buildBeginDateTime plus
 * buildSpeedUpTime. While building, that total is compared with the temple's own buildTime; while
 * upgrading, with the buildTime of the master at cMaster.upgrade. FixedUpdate drives the progress
 * bar and shows the exp icon when time is up, and selecting the temple then calls FinishBuilding.
 * Upgrades first enter a move mode with the larger footprint. MDoneMove and MCancelMove use the
 * bUpgradeMove flag to commit or roll that mode back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DinosaurLib;

public class MagicTemple : ObjectCollider
{
	// cData.status: 1 建設中, 2 完成, 3 アップグレード中
	public enum Status
	{
		BUILD = 1,
		UPGRADE = 3,
	}

	public MagicTempleData cData;
	public MasterMagicTemple cMaster;
	public GameObject goBarObject;
	public GameObject goExpObject;
	/// <summary>
	/// Icon scale captured in Awake. Every camera zoom rescale starts from it, so the scaling does
	/// not compound.
	/// </summary>
	private Vector3 initExpObjectScale;
	/// <summary>
	/// Set by Upgrade while the player places the enlarged temple. It makes MDoneMove start the
	/// upgrade and MCancelMove undo it.
	/// </summary>
	public bool bUpgradeMove;
	private Unity2DProgressBar cProgressBar;
	public Text timerLabel;
	/// <summary>
	/// True while the bar sits at its projected front position. progressBarPositionStore then holds
	/// the local position to restore.
	/// </summary>
	private bool progressBarFrontDisplayed;
	private Vector3 progressBarPositionStore;

	protected virtual void Awake()
	{
		cProgressBar = this.goBarObject.GetComponentInChildren<Unity2DProgressBar>();
		// Paired with the unsubscribe in OnDestroy, so a destroyed temple is not rescaled by later
		// zoom events.
		StageDirectorWithServer.mainCameraPitchOutEvent += this.mainCameraPitchOutEvent;
		this.initExpObjectScale = new Vector3(this.goExpObject.transform.localScale.x, this.goExpObject.transform.localScale.y, this.goExpObject.transform.localScale.z);
		if(Camera.main != null)
		{
			this.ObjectScaleChange(Camera.main.transform.localScale, this.initExpObjectScale, this.goExpObject);
		}
		this.bUpgradeMove = false;
		this.goBarObject.SetActive(false);
		this.timerLabel.text = string.Empty;
		this.cProgressBar.value = 0f;
	}

	public override void Init(ref MapObjectData data)
	{
		this.cData = (MagicTempleData)data;
		this.cMaster = DApiReceiverData.masterMagicTemples[this.cData.masterId - 1];
		GameObjectList.magicTemples.Add(base.transform.parent.gameObject);
		base.transform.parent.name = this.cMaster.name;
		Unity2dSpriteConverter.ConverterSpriteRenderer(this.traGraphicsRoot.Find("graphics").gameObject);
		bool isBuilt = false;
		if(this.cData.status == 1)
		{
			// Speed-up seconds count as elapsed. Every timer in this class uses this same sum.
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			if(CurrentPlayer.IsPlayer())
			{
				this.RemainTime(this.timerLabel, this.cProgressBar.foregroundWidget, this.cMaster.buildTime - (int)elapsedSeconds);
			}
			// The first graphics stage covers the first half of the build. For example, 60 s of a
			// 120 s build gives 0.5, which already selects STATE_2ND.
			float buildProgress = elapsedSeconds / (float)this.cMaster.buildTime;
			if((double)buildProgress < 0.5)
			{
				this.eBuildingStage = ObjectCollider.BuildingStage.STATE_1ST;
			}
			else
			{
				this.eBuildingStage = ObjectCollider.BuildingStage.STATE_2ND;
			}
			if(CurrentPlayer.IsPlayer())
			{
				this.SetProgressBarSize(this.cMaster.squareSize);
				this.goBarObject.SetActive(true);
				this.MUpdateProgressbar();
			}
			base.transform.localScale = new Vector3((float)this.cMaster.squareSize, 0.1f, (float)this.cMaster.squareSize);
		}
		else if(this.cData.status == 3)
		{
			// An upgrading temple already occupies the footprint of its upgrade target.
			int squareSize = DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1].squareSize;
			base.transform.localScale = new Vector3((float)squareSize, 0.1f, (float)squareSize);
			if(CurrentPlayer.IsPlayer())
			{
				float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
				this.RemainTime(this.timerLabel, this.cProgressBar.foregroundWidget, this.cMaster.buildTime - (int)elapsedSeconds);
				this.SetProgressBarSize(squareSize);
				this.goBarObject.SetActive(true);
				this.MUpdateProgressbar();
			}
			// The old graphics are stretched to the new footprint. For example, size 3 upgrading
			// to 4 scales them by 4/3 ≈ 1.33.
			float graphicsScale = (float)squareSize / (float)this.cMaster.squareSize;
			this.traGraphicsRoot.Find("graphics").localScale = Vector3.one * graphicsScale;
			// A temple being upgraded already exists as a finished building, so it counts toward
			// the shrine goal just like status 2.
			isBuilt = true;
		}
		else
		{
			base.transform.localScale = new Vector3((float)this.cMaster.squareSize, 0.1f, (float)this.cMaster.squareSize);
			if(this.cData.status == 2)
			{
				isBuilt = true;
			}
		}
		// The per-shrine goal is checked only for the player's own map, for temples that are
		// finished or upgrading.
		if(CurrentPlayer.IsPlayer() && isBuilt)
		{
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SHRINE_INDIVIDUAL, this.cMaster.id, 1L, true, true);
			DebugPlayMode.Log("[CheckGoal]神殿CheckGoal実行:ID=" + this.cMaster.id);
		}
	}

	public override void ChangeUnity2D(GameObject root = null)
	{
		Unity2dSpriteConverter.ConverterSpriteRenderer(this.traGraphicsRoot.Find("graphics").gameObject);
	}

	protected virtual void OnEnable()
	{
		base.StartCoroutine(this.SetIcons());
		this.FlashIfActive();
	}

	private IEnumerator SetIcons()
	{
		// Waits one frame before reading cData and cMaster, which OnEnable does not set itself.
		yield return 0;
		this.goExpObject.active = false;
		if(this.cData.status == 1)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			if(elapsedSeconds >= (float)this.cMaster.buildTime)
			{
				this.goExpObject.active = true;
				this.goBarObject.SetActive(false);
			}
			else
			{
				this.goExpObject.active = false;
				this.goBarObject.SetActive(true);
				this.MUpdateProgressbar();
			}
		}
		else if(this.cData.status == 3)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			if(elapsedSeconds >= (float)DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1].buildTime)
			{
				this.goExpObject.active = true;
				this.goBarObject.SetActive(false);
			}
			else
			{
				this.goExpObject.active = false;
				this.goBarObject.SetActive(true);
				this.MUpdateProgressbar();
			}
		}
		else
		{
			this.goExpObject.active = false;
			this.goBarObject.SetActive(false);
		}
		yield break;
	}

	private void OnDestroy()
	{
		StageDirectorWithServer.mainCameraPitchOutEvent -= this.mainCameraPitchOutEvent;
	}

	private void mainCameraPitchOutEvent(Vector3 scale)
	{
		this.ObjectScaleChange(scale, this.initExpObjectScale, this.goExpObject);
	}

	private void ObjectScaleChange(Vector3 scale, Vector3 initSc, GameObject goSc)
	{
		// The two points are (min zoom, initSc.x × min / max) and (max zoom, initSc.x). Both sizes
		// divided by initSc.x have the same ratio, so a line through them passes through the
		// origin. For example, min 5, max 10 and initSc.x 2 give (5, 1) and (10, 2).
		Vector2 x_pos = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initSc.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 current_pos = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initSc.x);
		ObjectCollider.LinearFunctionReslut linearFunctionReslut = ObjectCollider.CalLinearfunction(x_pos, current_pos);
		// The resulting slope and intercept turn the camera's x scale into one uniform scale for
		// the icon.
		float iconScale = linearFunctionReslut.slope * scale.x + linearFunctionReslut.intercept;
		goSc.transform.localScale = new Vector3(iconScale, iconScale, iconScale);
	}

	public override void MSelectObject(bool sound = true)
	{
		if(sound)
		{
			// The building sound plays only while a build or upgrade is still running.
			if(this.cData.status == 1 || this.cData.status == 3)
			{
				this.PlayBuildingSound();
			}
		}
		base.MSelectObject(sound);
	}

	public override void MSleepObject(bool flashOff = true)
	{
		this.StopBuildingSound();
		base.MSleepObject(flashOff);
	}

	/// <summary>
	/// Only selection is handled. Tapping a temple whose timer has run out completes it instead of
	/// selecting it.
	/// </summary>
	public override void MSetStatus(ObjectCollider.State state)
	{
		if(state != ObjectCollider.State.STATE_SELECTED)
		{
			return;
		}
		if(this.cData.status == 1)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			if(elapsedSeconds >= (float)this.cMaster.buildTime)
			{
				this.FinishBuilding();
			}
			else
			{
				this.MSelectObject(true);
			}
		}
		else if(this.cData.status == 3)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			if(elapsedSeconds >= (float)DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1].buildTime)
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
		}
		// Sent on every selection path, after completion or selection.
		ObjectCollider.goStageDirector.SendMessage("StopStageDirector");
	}

	public override void MUpdateProgressbar()
	{
		// The bar is moved to the front once per wake. It is placed by projecting it to screen
		// space and back at depth -1. The flag stops a second call from overwriting the stored
		// original position.
		if(this.eState != ObjectCollider.State.STATE_SLEEP && this.goBarObject.activeInHierarchy && !this.progressBarFrontDisplayed)
		{
			this.progressBarFrontDisplayed = true;
			this.progressBarPositionStore = this.goBarObject.transform.localPosition;
			Vector3 screenPoint = Camera.main.WorldToScreenPoint(this.goBarObject.transform.position);
			Vector3 frontPosition = Camera.main.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, -1f));
			this.goBarObject.transform.position = frontPosition;
		}
		// On sleep, the bar returns to the local position saved before it was moved.
		if(this.eState == ObjectCollider.State.STATE_SLEEP && this.progressBarFrontDisplayed)
		{
			this.progressBarFrontDisplayed = false;
			this.goBarObject.transform.localPosition = this.progressBarPositionStore;
		}
	}

	protected virtual void FixedUpdate()
	{
		if(this.cData.status == 1)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			if(elapsedSeconds >= (float)this.cMaster.buildTime)
			{
				if(!this.goExpObject.active)
				{
					this.goExpObject.SetActive(true);
				}
				// The active check makes the bar reset and the notification cancel run only once
				// after time runs out. The exp icon then waits for the player to tap.
				if(this.goBarObject.active)
				{
					this.cProgressBar.value = 0f;
					this.goBarObject.SetActive(false);
					NotificationSetting.CancelLocalNotification(this.cData.buildBeginDateTime);
				}
				this.StopBuildingSound();
			}
			else
			{
				// Progress is the elapsed fraction. For example, 30 s of a 120 s build gives 0.25.
				this.cProgressBar.value = elapsedSeconds / (float)this.cMaster.buildTime;
				this.RemainTime(this.timerLabel, this.cProgressBar.foregroundWidget, this.cMaster.buildTime - (int)elapsedSeconds);
			}
		}
		else if(this.cData.status == 3)
		{
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.buildBeginDateTime).TotalSeconds + this.cData.buildSpeedUpTime;
			MasterMagicTemple masterMagicTemple = DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1];
			this.RemainTime(this.timerLabel, this.cProgressBar.foregroundWidget, masterMagicTemple.buildTime - (int)elapsedSeconds);
			// The upgrade timer is measured against the upgrade target's buildTime, not the
			// current master's.
			if(elapsedSeconds >= (float)DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1].buildTime)
			{
				if(!this.goExpObject.active)
				{
					this.goExpObject.active = true;
				}
				if(this.goBarObject.active)
				{
					this.cProgressBar.value = 0f;
					this.goBarObject.SetActive(false);
					NotificationSetting.CancelLocalNotification(this.cData.buildBeginDateTime);
				}
				this.StopBuildingSound();
			}
			else
			{
				this.cProgressBar.value = elapsedSeconds / (float)DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1].buildTime;
			}
		}
	}

	public override void MDoneShopping()
	{
		base.DeleteMovePlane();
		this.cData.posX = base.transform.parent.localPosition.x;
		this.cData.posZ = base.transform.parent.localPosition.z;
		this.cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		this.cData.buildSpeedUpTime = 0;
		// The new temple's number is one more than the highest existing number, or 1 when the list
		// is empty. For example, numbers 1, 4 and 2 give 5. The maximum is taken before this
		// temple is added to the list.
		this.cData.no = 1;
		this.cProgressBar.value = 0f;
		this.cData.expandVer = 7;
		if(DApiReceiverData.magicTempleDataLists.Count != 0)
		{
			foreach(MagicTempleData temple in DApiReceiverData.magicTempleDataLists)
			{
				if(this.cData.no < temple.no)
				{
					this.cData.no = temple.no;
				}
			}
			this.cData.no++;
		}
		DApiReceiverData.magicTempleDataLists.Add(this.cData);
		GameObjectList.magicTemples.Add(base.transform.parent.gameObject);
		// A build time of 0 completes the temple at purchase. Status is not set to 1 here, and exp
		// is granted immediately instead of in FinishBuilding.
		if(this.cMaster.buildTime != 0)
		{
			this.cData.status = 1;
			this.SetProgressBarSize(this.cMaster.squareSize);
			this.goBarObject.SetActive(true);
			this.MUpdateProgressbar();
			NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.SHRINE, this.cMaster.buildTime, this.cData.buildBeginDateTime, this.cMaster.id, 0);
		}
		else
		{
			DApiReceiverData.playerData.totalExp += this.cMaster.exp;
			base.MakeSplash(ObjectCollider.RewardType.TYPE_EXP, this.cMaster.exp, 1);
		}
		// Jewel cost takes priority. Coins are charged only when jewelsToBuy is 0, and the
		// analytics record follows the same choice.
		if(this.cMaster.jewelsToBuy == 0)
		{
			DApiReceiverData.playerData.statusInfo.coins -= this.cMaster.coinsToBuy;
		}
		else
		{
			DApiReceiverData.playerData.statusInfo.jewels -= this.cMaster.jewelsToBuy;
		}
		if(this.cMaster.jewelsToBuy == 0)
		{
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.MAGIC_TEMPLE, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.SELL_FLAG_ON, this.cMaster.id, this.cMaster.coinsToBuy, 0);
		}
		else
		{
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.MAGIC_TEMPLE, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.DINO_KIND_MEAT, this.cMaster.id, this.cMaster.jewelsToBuy, 0);
		}
		this.MSelectObject(true);
		base.DestroyPath();
		base.MappingObject(base.transform, MapData.ObjectType.MAGIC_TEMPLE);
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f, false);
	}

	/// <summary>
	/// Branches on bUpgradeMove, the flag that only Upgrade sets.
	/// </summary>
	public override void MDoneMove()
	{
		if(this.bUpgradeMove)
		{
			this.StartUpgrade();
		}
		else
		{
			this.DoneMove();
		}
	}

	private void DoneMove()
	{
		this.MSelectObject(true);
		base.DeleteMovePlane();
		this.cData.posX = base.transform.parent.localPosition.x;
		this.cData.posZ = base.transform.parent.localPosition.z;
		base.DestroyPath();
		base.MappingObject(base.transform, MapData.ObjectType.MAGIC_TEMPLE);
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f, false);
	}

	public override void MCancelMove()
	{
		if(this.bUpgradeMove)
		{
			this.CancelUpgrade();
		}
		else
		{
			base.MCancelMove();
		}
	}

	private void Upgrade()
	{
		// Enters move mode with the upgrade target's footprint and graphics scale, so the player
		// places the larger temple before paying.
		MasterMagicTemple masterMagicTemple = DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1];
		int squareSize = masterMagicTemple.squareSize;
		this.MMoveObject(false);
		base.transform.localScale = new Vector3((float)squareSize, 0.1f, (float)squareSize);
		float graphicsScale = (float)squareSize / (float)this.cMaster.squareSize;
		this.traGraphicsRoot.Find("graphics").localScale = new Vector3(graphicsScale, graphicsScale, graphicsScale);
		// boNoTouchOther takes the PositionCanPlace result for the enlarged footprint at its
		// current spot.
		this.boNoTouchOther = base.PositionCanPlace();
		base.MakeMovePlane();
		this.bUpgradeMove = true;
		MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMagicTempleObject(this));
	}

	private void StartUpgrade()
	{
		MasterMagicTemple masterMagicTemple = DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1];
		this.cData.status = 3;
		this.cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		this.cData.buildSpeedUpTime = 0;
		this.SetProgressBarSize(masterMagicTemple.squareSize);
		this.goBarObject.SetActive(true);
		this.MUpdateProgressbar();
		// The flag is cleared before the MDoneMove call at the end. That call then reaches
		// DoneMove rather than re-entering StartUpgrade.
		this.bUpgradeMove = false;
		if(masterMagicTemple.jewelsToBuy == 0)
		{
			// The upgrade is paid at the upgrade target's price, in jewels when it has a jewel
			// cost and otherwise in coins.
			int coins = masterMagicTemple.coinsToBuy;
			DApiReceiverData.playerData.statusInfo.coins -= coins;
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.MAGIC_TEMPLE, EnumEffectMeasureCategory2.UPGRADE, EnumMasterDataParam.SELL_FLAG_ON, this.cMaster.id, coins, 0);
		}
		else
		{
			int jewels = masterMagicTemple.jewelsToBuy;
			DApiReceiverData.playerData.statusInfo.jewels -= jewels;
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.MAGIC_TEMPLE, EnumEffectMeasureCategory2.UPGRADE, EnumMasterDataParam.DINO_KIND_MEAT, this.cMaster.id, jewels, 0);
		}
		// The notification carries the target's master id and buildTime, so it describes the
		// temple being upgraded to.
		NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.SHRINE, masterMagicTemple.buildTime, this.cData.buildBeginDateTime, this.cMaster.upgrade, 0);
		this.MDoneMove();
	}

	private void CancelUpgrade()
	{
		// Returns the footprint and graphics to the current master's size before the base class
		// restores the position.
		base.transform.localScale = new Vector3((float)this.cMaster.squareSize, 0.1f, (float)this.cMaster.squareSize);
		this.traGraphicsRoot.Find("graphics").localScale = new Vector3(1f, 1f, 1f);
		this.bUpgradeMove = false;
		base.MCancelMove();
	}

	/// <summary>
	/// Completes the temple without reopening the temple menu.
	/// </summary>
	public void CallbackExpAlertCollision()
	{
		this.FinishBuilding(false, false);
	}

	public void FinishBuilding()
	{
		this.FinishBuilding(false, true);
	}

	public void FinishBuilding(bool finishBtn, bool selectMagicTempleObject = true)
	{
		// With nothing selected, this temple acts as the selection. Completion is refused while
		// the selected object is being moved, bought, moving a dinosaur or planting a seed, or
		// while paths are being edited.
		if(ObjectCollider.goSelectedObject == null)
		{
			ObjectCollider.goSelectedObject = base.gameObject;
		}
		if(ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_MOVE || ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_SHOP || ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_MOVE_DINOSAUR || ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_PLANT_SEED || StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT)
		{
			return;
		}
		// An upgrade completes by switching cMaster to the target first. The exp, goals and prefab
		// below then all come from the upgraded master.
		if(this.cData.status == 3)
		{
			this.cData.masterId = this.cMaster.upgrade;
			this.cMaster = DApiReceiverData.masterMagicTemples[this.cMaster.upgrade - 1];
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MagicTempleUpgrade1, true, null);
		}
		// Temples with a build time of 0 were already given their exp at purchase.
		if(this.cMaster.buildTime != 0)
		{
			DApiReceiverData.playerData.totalExp += this.cMaster.exp;
			base.MakeSplash(ObjectCollider.RewardType.TYPE_EXP, this.cMaster.exp, 1);
		}
		// The select sound plays only when completion did not come from the finish button. The
		// place sound plays in both cases.
		if(!finishBtn)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);
		}
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f, false);
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SHRINE_ATTRIBUTE, this.cMaster.dinosaurAttributeId, 1L, false, true);
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SHRINE_INDIVIDUAL, this.cMaster.id, 1L, false, true);
		this.cData.status = 2;
		// The replacement keeps the name "graphics" because the other methods find the visuals by
		// that child name.
		UnityEngine.Object.Destroy(this.traGraphicsRoot.Find("graphics").gameObject);
		GameObject graphics = UnityEngine.Object.Instantiate(Resources.Load(this.cMaster.prefabPath)) as GameObject;
		graphics.name = "graphics";
		graphics.transform.parent = this.traGraphicsRoot;
		graphics.transform.localPosition = new Vector3(0f, 0f, 0f);
		graphics.transform.localScale = new Vector3(1f, 1f, 1f);
		Unity2dSpriteConverter.ConverterSpriteRenderer(graphics);
		this.goExpObject.active = false;
		this.goBarObject.SetActive(false);
		this.StopBuildingSound();
		// The notification is keyed by buildBeginDateTime, the same key it was scheduled with.
		NotificationSetting.CancelLocalNotification(this.cData.buildBeginDateTime);
		if(selectMagicTempleObject)
		{
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMagicTempleObject(this));
		}
	}

	public void SetProgressBarSize(int mathSize)
	{
	}

	public override void MSpeedUp()
	{
		// The temple's square size is passed along with the build speed-up reward type.
		base.TicketSpeedUpSplash(ObjectCollider.RewardType.TYPE_BUILD_SPEED_UP, this.cMaster.squareSize);
	}
}
