/*
 * Tracks one egg's hatch countdown, measured against the hatchingTime of its master record. An
 * Init overload either creates a new NestItem and adds it to the first nest list, or binds to an
 * existing NestItem. While hatching is 1, FixedUpdate reports status every physics step. When no
 * time remains, it calls FinishHatch, which sets hatching to 2, cancels the egg notification keyed
 * by hatchingBeginDateTime and reports completion. ResetLocalNotification reschedules that
 * notification from the time still left.
 */
using UnityEngine;
using DinosaurLib;

public class Egg : MonoBehaviour
{
	public NestItem cData;

	public MasterDinosaur cMaster;

	public const string NORMAL_EGG_IMAGE_NAME_FORMAT = "Egg{0:d3}";

	/// <summary>
	/// Only an egg in hatching state 1 is polled; one finished by FinishHatch or created in the
	/// tutorial stops here.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if(this.cData.hatching == 1)
		{
			EggGoalManager.SetEggFinishStatus(this);
			if(this.MGetRemainingTime() <= 0)
			{
				EggGoalManager.SetSpeedUpHatch(this.cMaster.id);
				this.FinishHatch();
			}
		}
	}

	/// <summary>
	/// Master ids are 1-based, so masterID selects dinosaurMasters[masterID - 1].
	/// </summary>
	public void Init(uint masterID, Nest nest, uint index)
	{
		NestItem nestItem = new NestItem();
		nestItem.hatchingBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		this.cMaster = DApiReceiverData.dinosaurMasters[masterID - 1U];
		// During the tutorial the egg is created already hatched, and no notification is scheduled
		// for it.
		if(TutorialController.InTutorialNow())
		{
			nestItem.hatching = 2;
			EggGoalManager.SetFinishHatch(this.cMaster.id);
		}
		else
		{
			nestItem.hatching = 1;
		}
		nestItem.dinosaurMasId = (int)masterID;
		nestItem.index = (int)index;
		nestItem.hatchingSpeedUpTime = 0;
		DApiReceiverData.nestDataLists[0].dinosaurDatas.Add(nestItem);
		this.cData = nestItem;
		if(!TutorialController.InTutorialNow())
		{
			NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.EGG, this.cMaster.hatchingTime, this.cData.hatchingBeginDateTime, 0, 0);
			DebugPlayMode.Log(string.Format("[LocalNotification]Egg Init LocalNotification hatchingBeginDateTime:{0} remain:{1}", this.cData.hatchingBeginDateTime, this.cMaster.hatchingTime));
		}
	}

	public void Init(NestItem item)
	{
		this.cData = item;
		this.cMaster = DApiReceiverData.dinosaurMasters[item.dinosaurMasId - 1];
	}

	public int MGetRemainingTime()
	{
		// Speed-up seconds count as elapsed time. For example, hatchingTime 300, 100 s since begin
		// and 50 s speed-up leave 150 s.
		return this.cMaster.hatchingTime - ((int)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.hatchingBeginDateTime).TotalSeconds + this.cData.hatchingSpeedUpTime);
	}

	public void FinishHatch()
	{
		this.cData.hatching = 2;
		NotificationSetting.CancelLocalNotification(this.cData.hatchingBeginDateTime);
		EggGoalManager.SetFinishHatch(this.cMaster.id);
	}

	public void ResetLocalNotification()
	{
		if(this.cData.hatching == 1)
		{
			NotificationSetting.CancelLocalNotification(this.cData.hatchingBeginDateTime);
			float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.hatchingBeginDateTime).TotalSeconds + (float)this.cData.hatchingSpeedUpTime;
			int remainingSeconds = this.cMaster.hatchingTime - (int)elapsedSeconds;
			// Nothing is scheduled once the time has run out, because FixedUpdate will finish the
			// hatch.
			if(remainingSeconds > 0)
			{
				DebugPlayMode.Log(string.Format("[LocalNotification]Egg ResetLocalNotification hatchingBeginDateTime:{0} remain:{1}", this.cData.hatchingBeginDateTime, remainingSeconds));
				NotificationSetting.SetLocalNotification(NotificationSetting.NOTIFICATION_TYPE.EGG, remainingSeconds, this.cData.hatchingBeginDateTime, 0, 0);
			}
		}
	}
}
