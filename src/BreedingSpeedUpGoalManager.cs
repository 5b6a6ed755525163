/*
 * Tracks a breeding speed-up goal for each dinosaur as a small integer state in
 * playerData.breedingSpeedUpGoal, indexed by master id minus one, and turns those states into
 * MasterGoal entries for the goal list. Public hooks called on breeding events move that state,
 * writing raw integers whose values match the GOAL_STATUS numbers. GetBreedGoalList reads the lab
 * list and the stored states to build goals: MakeMasterGoal builds goals for dinosaurs still
 * breeding in a lab, and MakeFinishGoal builds them for dinosaurs whose state is 3. A dinosaur
 * whose master rewards are all zero is pushed straight to 4 wherever it is met, so no empty-reward
 * goal is ever listed.
 */
using System;
using System.Collections.Generic;

public class BreedingSpeedUpGoalManager {
	/// <summary>
	/// Named values for the states; this class writes and compares the same numbers as raw ints
	/// rather than through the enum.
	/// </summary>
	public enum GOAL_STATUS
	{
		STAND = 0,
		NEW = 1,
		CHECKED = 2,
		COMPLETED = 3,
		FINISH = 4,
		GET = 5
	}

	/// <summary>
	/// Both the master table and the goal array are indexed by id - 1, so ids are 1-based, and an
	/// id of 0 or one past the array end throws.
	/// </summary>
	private static bool CheckEnableGoal(int id)
	{
		return DinosaurLib.DApiReceiverData.dinosaurMasters[id - 1].brRewardEnable;
	}

	/// <summary>
	/// Any state above 0 counts as started, including 4 and 5.
	/// </summary>
	private static bool CheckStartGoal(int id)
	{
		return DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[id - 1] > 0;
	}

	private static bool CheckFinishGoal(int id)
	{
		// States 4 and 5 both count as finished, and MakeMasterGoal skips them.
		return DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[id - 1] >= 4;
	}

	/// <summary>
	/// Builds entries from labs whose breeding field is 2 and merges entries for the same dinosaur
	/// (attribute), so each id appears once with the smallest remaining time. It then appends a
	/// finish goal for each state-3 dinosaur not already listed; a completed dinosaur still in a
	/// lab keeps its lab-built entry with priority 0.
	/// </summary>
	public static List<DinosaurLib.MasterGoal> GetBreedGoalList()
	{
		List<DinosaurLib.MasterGoal> masterGoalList = new List<DinosaurLib.MasterGoal>();
		// With no lab list, only finish goals are returned.
		if (DinosaurLib.DApiReceiverData.labDataLists != null)
		{
			for (int i = 0; i < DinosaurLib.DApiReceiverData.labDataLists.Count; i++)
			{
				DinosaurLib.LabData labData = DinosaurLib.DApiReceiverData.labDataLists[i];
				if (labData == null || labData.breeding != 2)
				{
					continue;
				}
				DinosaurLib.MasterGoal masterGoal = MakeMasterGoal(labData);
				if (masterGoal != null)
				{
					bool itemFound = false;
					// Example: two labs breeding dinosaur 7 with 900 and 300 seconds left leave
					// one entry with 300, and the second MasterGoal is dropped.
					foreach (DinosaurLib.MasterGoal masterGoalItem in masterGoalList)
					{
						if (masterGoalItem.attribute == masterGoal.attribute)
						{
							itemFound = true;
							if (masterGoalItem.limitGoalTime > masterGoal.limitGoalTime)
							{
								masterGoalItem.limitGoalTime = masterGoal.limitGoalTime;
							}
						}
					}
					if (!itemFound)
					{
						masterGoalList.Add(masterGoal);
					}
				}
			}
		}
		// MakeFinishGoal can also write 4 into the state array for zero-reward dinosaurs.
		foreach (DinosaurLib.MasterGoal finishGoal in MakeFinishGoal())
		{
			bool itemFound = false;
			foreach (DinosaurLib.MasterGoal masterGoalItem in masterGoalList)
			{
				if (finishGoal.attribute == masterGoalItem.attribute)
				{
					itemFound = true;
					break;
				}
			}
			if (!itemFound)
			{
				masterGoalList.Add(finishGoal);
			}
		}
		return masterGoalList;
	}

	/// <summary>
	/// Returns null unless the goal is enabled and the state is 1, 2 or 3; otherwise it builds a
	/// timed goal from the master rewards.
	/// </summary>
	private static DinosaurLib.MasterGoal MakeMasterGoal(DinosaurLib.LabData labData)
	{
		int resultDinosaurMasId = labData.resultDinosaurMasId;
		if (!CheckEnableGoal(resultDinosaurMasId))
		{
			return null;
		}
		if (!CheckStartGoal(resultDinosaurMasId))
		{
			return null;
		}
		if (CheckFinishGoal(resultDinosaurMasId))
		{
			return null;
		}
		DinosaurLib.MasterDinosaur masterDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[resultDinosaurMasId - 1];
		// A zero-reward dinosaur is marked 4 here as a side effect, so later calls skip it at
		// CheckFinishGoal.
		if (masterDinosaur.brRewardCoin == 0 && masterDinosaur.brRewardExp == 0 && masterDinosaur.brRewardFood == 0 && masterDinosaur.brRewardJewel == 0)
		{
			DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[resultDinosaurMasId - 1] = 4;
			return null;
		}
		DinosaurLib.MasterGoal masterGoal = new DinosaurLib.MasterGoal();
		masterGoal.acqJewel = masterDinosaur.brRewardJewel;
		masterGoal.acqCoin = masterDinosaur.brRewardCoin;
		masterGoal.acqExp = masterDinosaur.brRewardExp;
		masterGoal.acqFood = masterDinosaur.brRewardFood;
		masterGoal.attribute = masterDinosaur.id;
		masterGoal.completeCaption = string.Format(Localization.Get("GoalBreedingSpeedUpComplete"), masterDinosaur.name);
		masterGoal.feature = 1;
		masterGoal.icon = DinosaurLib.DApiReceiverData.breedSpeedUpGoalIcon;
		masterGoal.limitGoal = 1;
		// Remaining seconds in the speed-up window: the allowed time is breedingTime scaled by
		// brRewardTimeRate percent, minus the seconds elapsed since breeding began. Example:
		// breedingTime 3600 and rate 50 allow 1800, and 600 elapsed leaves 1200; once the window
		// has passed the result is negative.
		masterGoal.limitGoalTime = (int)((double)(masterDinosaur.breedingTime * masterDinosaur.brRewardTimeRate / 100) - (DinoDateTime.GetDinosaurPstTime(false) - labData.breedingBeginDateTime).TotalSeconds);
		masterGoal.priority = 0;
		masterGoal.rewardGoalType = 2;
		// The begin time comes from brGoalInfo, which SetBreeding fills.
		masterGoal.rewardGoalBeginTime = GetRewardGoalBeginTime(masterDinosaur.id);
		masterGoal.subject = string.Format(Localization.Get("GoalBreedingSpeedUpSubject"), masterDinosaur.name);
		masterGoal.title = Localization.Get("GoalBreedingSpeedUpTitle");
		return masterGoal;
	}

	/// <summary>
	/// Scans every state slot for 3 and builds a goal for each match, with limitGoalTime fixed at 1
	/// and priority 1. Slot i is read against dinosaurMasters[i], so the two arrays must line up by
	/// position.
	/// </summary>
	private static List<DinosaurLib.MasterGoal> MakeFinishGoal()
	{
		List<DinosaurLib.MasterGoal> masterGoalList = new List<DinosaurLib.MasterGoal>();
		for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal.Length; i++)
		{
			if (DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[i] != 3)
			{
				continue;
			}
			DinosaurLib.MasterDinosaur masterDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[i];
			if (masterDinosaur.brRewardCoin == 0 && masterDinosaur.brRewardExp == 0 && masterDinosaur.brRewardFood == 0 && masterDinosaur.brRewardJewel == 0)
			{
				DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[i] = 4;
				continue;
			}
			DinosaurLib.MasterGoal masterGoal = new DinosaurLib.MasterGoal();
			masterGoal.acqJewel = masterDinosaur.brRewardJewel;
			masterGoal.acqCoin = masterDinosaur.brRewardCoin;
			masterGoal.acqExp = masterDinosaur.brRewardExp;
			masterGoal.acqFood = masterDinosaur.brRewardFood;
			masterGoal.attribute = masterDinosaur.id;
			masterGoal.completeCaption = string.Format(Localization.Get("GoalBreedingSpeedUpComplete"), masterDinosaur.name);
			masterGoal.feature = 1;
			masterGoal.icon = DinosaurLib.DApiReceiverData.breedSpeedUpGoalIcon;
			masterGoal.limitGoal = 1;
			masterGoal.limitGoalTime = 1;
			masterGoal.priority = 1;
			masterGoal.rewardGoalType = 2;
			masterGoal.rewardGoalBeginTime = GetRewardGoalBeginTime(masterDinosaur.id);
			masterGoal.subject = string.Format(Localization.Get("GoalBreedingSpeedUpSubject"), masterDinosaur.name);
			masterGoal.title = Localization.Get("GoalBreedingSpeedUpTitle");
			masterGoalList.Add(masterGoal);
		}
		return masterGoalList;
	}

	private static DateTime GetRewardGoalBeginTime(int dinosaurId)
	{
		// This default is returned when brGoalInfo is null or has no entry for the dinosaur.
		DateTime result = new DateTime(2000, 1, 1, 0, 0, 0);
		if (DinosaurLib.DApiReceiverData.playerData.brGoalInfo != null)
		{
			for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.brGoalInfo.Count; i++)
			{
				// The first match wins; SetBreeding appends an entry only when it moves a state
				// from 0 to 1.
				if (dinosaurId == DinosaurLib.DApiReceiverData.playerData.brGoalInfo[i].id)
				{
					result = DinosaurLib.DApiReceiverData.playerData.brGoalInfo[i].time;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Starts the goal when an enabled dinosaur begins breeding while its state is still 0; later
	/// calls do nothing, so a start is recorded once unless the state returns to 0.
	/// </summary>
	public static void SetBreeding(int dinosaurId)
	{
		if (CheckEnableGoal(dinosaurId) && DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] == 0)
		{
			DinosaurLib.MasterDinosaur masterDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[dinosaurId - 1];
			if (masterDinosaur.brRewardCoin == 0 && masterDinosaur.brRewardExp == 0 && masterDinosaur.brRewardFood == 0 && masterDinosaur.brRewardJewel == 0)
			{
				DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] = 4;
				return;
			}
			// State 1 is the value CheckNewGoal looks for.
			DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] = 1;
			if (DinosaurLib.DApiReceiverData.playerData.brGoalInfo == null)
			{
				DinosaurLib.DApiReceiverData.playerData.brGoalInfo = new List<DinosaurLib.RewardGoalInfo>();
			}
			DinosaurLib.RewardGoalInfo rewardGoalInfo = new DinosaurLib.RewardGoalInfo();
			rewardGoalInfo.id = dinosaurId;
			rewardGoalInfo.time = DinoDateTime.GetDinosaurPstTime(false);
			DinosaurLib.DApiReceiverData.playerData.brGoalInfo.Add(rewardGoalInfo);
			// The main GUI's goal indicator is refreshed only after the new state and begin time
			// are stored.
			MainGUI.GetMainGUI().CheckGoalsExclamation();
		}
	}

	/// <summary>
	/// Writes 2 with no checks, whatever the current state.
	/// </summary>
	public static void SetViewGoal(int dinosaurId)
	{
		DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] = 2;
	}

	/// <summary>
	/// Marks the goal achieved (3) only if it has started and is below 3, so repeated speed-ups
	/// don't trigger it again.
	/// </summary>
	public static void SetSpeedUpBreed(int dinosaurId)
	{
		if (CheckEnableGoal(dinosaurId) && CheckStartGoal(dinosaurId) && DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] < 3)
		{
			DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] = 3;
			// When breedSpeedUpActHatchSpeedUpOff is 1, the same dinosaur's hatchGoal slot is set
			// to 4 as well.
			if (DinosaurLib.DApiReceiverData.breedSpeedUpActHatchSpeedUpOff == 1)
			{
				DinosaurLib.DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = 4;
			}
			GoalsDirector.SetMainGuiGoalCheckFlag(true);
		}
	}

	/// <summary>
	/// A started goal that is not in state 3 becomes 4, so a reward that was already achieved stays
	/// at 3.
	/// </summary>
	public static void SetFinishBreed(int dinosaurId)
	{
		if (CheckEnableGoal(dinosaurId) && CheckStartGoal(dinosaurId) && DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] != 3)
		{
			DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] = 4;
		}
	}

	/// <summary>
	/// Writes 5 with no checks.
	/// </summary>
	public static void SetReceiveReward(int dinosaurId)
	{
		DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[dinosaurId - 1] = 5;
	}

	/// <summary>
	/// Counts the slots in state 3, meaning achieved and not yet marked 5.
	/// </summary>
	public static int ObtainedRewardNumber()
	{
		int number = 0;
		for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal.Length; i++)
		{
			number += ((DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[i] == 3) ? 1 : 0);
		}
		return number;
	}

	/// <summary>
	/// True if any slot is 1, meaning started and not yet moved on by SetViewGoal or a later hook.
	/// </summary>
	public static bool CheckNewGoal()
	{
		for (int i = 0; i < DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal.Length; i++)
		{
			if (DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[i] == 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Expires an unachieved goal by setting 4 when the seconds since breedingBeginDateTime exceed
	/// the window used in MakeMasterGoal. Example: with an 1800-second window, 1801 elapsed expires
	/// the goal and exactly 1800 does not.
	/// </summary>
	public static void SetBreedFinishStatus(DinosaurLib.LabData labData)
	{
		int resultDinosaurMasId = labData.resultDinosaurMasId;
		if (CheckEnableGoal(resultDinosaurMasId) && CheckStartGoal(resultDinosaurMasId) && DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[resultDinosaurMasId - 1] < 3)
		{
			DinosaurLib.MasterDinosaur masterDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[resultDinosaurMasId - 1];
			if ((DinoDateTime.GetDinosaurPstTime(false) - labData.breedingBeginDateTime).TotalSeconds > (double)(masterDinosaur.breedingTime * masterDinosaur.brRewardTimeRate / 100))
			{
				DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[resultDinosaurMasId - 1] = 4;
			}
		}
	}
}
