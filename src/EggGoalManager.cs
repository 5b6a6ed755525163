/*
 * Tracks a per-species hatch-speed goal for eggs in the nest and turns it into MasterGoal entries
 * for the goal list. State lives in DApiReceiverData.playerData.hatchGoal, an int array indexed by
 * dinosaur master id minus one that holds GOAL_STATUS values, with first-seen times kept in
 * hatchGoalInfo. The Set methods move a species between statuses, while GetHatchGoalList builds
 * goals from the eggs in the first nest and from species in COMPLETED. A species whose master data
 * gives no coin, exp, food or jewel reward is moved to FINISH and produces no goal.
 */
using System;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// Every member is static and works on shared player data, so all callers act on one state.
/// </summary>
public class EggGoalManager
{
    /// <summary>
    /// The numeric order matters: the code tests status &lt; COMPLETED to mean still open (STAND,
    /// NEW, CHECKED) and &gt;= FINISH to mean closed (FINISH, GET), so new members must keep that
    /// ordering.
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
    /// Returns a goal for one egg, or null when its species is closed or gives no reward. A STAND
    /// species is promoted to NEW and its begin time is recorded before the reward check, which may
    /// then close it.
    /// </summary>
    private static MasterGoal MakeMasterGoal(NestItem eggData)
    {
        if (CheckFinishGoal(eggData.dinosaurMasId))
        {
            return null;
        }

        if ( DApiReceiverData.playerData.hatchGoal[eggData.dinosaurMasId - 1] == (int)GOAL_STATUS.STAND )
        {
            DApiReceiverData.playerData.hatchGoal[eggData.dinosaurMasId - 1] = (int)GOAL_STATUS.NEW;
        
            if ( null == DApiReceiverData.playerData.hatchGoalInfo )
            {
                DApiReceiverData.playerData.hatchGoalInfo = new List<RewardGoalInfo> ();
            }

            RewardGoalInfo newGoal = new RewardGoalInfo ();
            newGoal.id = eggData.dinosaurMasId;
            newGoal.time = DinoDateTime.GetDinosaurPstTime();

            DApiReceiverData.playerData.hatchGoalInfo.Add (newGoal);
        }


        // The lookup uses the same id-minus-one index as hatchGoal, e.g. id 1 reads index 0.
        MasterDinosaur masDino = DApiReceiverData.dinosaurMasters[eggData.dinosaurMasId - 1];

        if (masDino.rewardCoin == 0 && masDino.rewardExp == 0 && 
            masDino.rewardFood == 0 && masDino.rewardJewel == 0)
        {
            DApiReceiverData.playerData.hatchGoal[eggData.dinosaurMasId - 1] = (int)GOAL_STATUS.FINISH;
            return null;
        }

        MasterGoal newMasG = new MasterGoal();

        newMasG.acqJewel = masDino.rewardJewel;
        newMasG.acqCoin = masDino.rewardCoin;
        newMasG.acqExp = masDino.rewardExp;
        newMasG.acqFood = masDino.rewardFood;
        newMasG.attribute = masDino.id;
        newMasG.completeCaption = string.Format(Localization.Get("GoalSpeedUpComplete"), masDino.name);
        newMasG.feature = 1;
        newMasG.icon = DApiReceiverData.hatchSpeedUpGoalIcon;
        newMasG.limitGoal = 1;
        // Gives the seconds left in the reward window: hatchingTime scaled by rewardTimeRate
        // percent, minus the time since hatching began. With hatchingTime 600, rate 50 and 120 s
        // elapsed, this is 300 - 120 = 180; once the window has passed, the value is negative.
        newMasG.limitGoalTime = (int)(masDino.hatchingTime * masDino.rewardTimeRate / 100 - 
                                      (DinoDateTime.GetDinosaurPstTime() - eggData.hatchingBeginDateTime).TotalSeconds);
        newMasG.priority = 0;
        newMasG.rewardGoalType = 1;
        newMasG.rewardGoalBeginTime = GetRewardGoalBeginTime(masDino.id);
        newMasG.subject = string.Format(Localization.Get("GoalSpeedUpSubject"), masDino.name);
        newMasG.title = string.Format(Localization.Get("GoalSpeedUpTitle"), masDino.name);

        return newMasG;
    }

    /// <summary>
    /// Builds goals for every species in COMPLETED, with limitGoalTime fixed at 1 and priority 1
    /// instead of a live countdown; species without any reward are moved to FINISH and skipped.
    /// </summary>
    private static List<MasterGoal> MakeFinishGoal()
    {
        List<MasterGoal> masterGoalList = new List<MasterGoal>();

        for (int i = 0; i < DApiReceiverData.playerData.hatchGoal.Length; ++ i)
        {
            if (DApiReceiverData.playerData.hatchGoal[i] == (int)GOAL_STATUS.COMPLETED)
            {
                // Reads dinosaurMasters index for index with hatchGoal, so it must hold at least
                // as many entries.
                MasterDinosaur masDino = DApiReceiverData.dinosaurMasters[i];

                if (masDino.rewardCoin == 0 && masDino.rewardExp == 0 &&
                    masDino.rewardFood == 0 && masDino.rewardJewel == 0)
                {
                    DApiReceiverData.playerData.hatchGoal[i] = (int)GOAL_STATUS.FINISH;
                    continue;
                }

                MasterGoal newMasG = new MasterGoal();

                newMasG.acqJewel = masDino.rewardJewel;
                newMasG.acqCoin = masDino.rewardCoin;
                newMasG.acqExp = masDino.rewardExp;
                newMasG.acqFood = masDino.rewardFood;
                newMasG.attribute = masDino.id;
                newMasG.completeCaption = string.Format(Localization.Get("GoalSpeedUpComplete"), masDino.name);
                newMasG.feature = 1;
                newMasG.icon = DApiReceiverData.hatchSpeedUpGoalIcon;
                newMasG.limitGoal = 1;
                newMasG.limitGoalTime = 1;
                newMasG.priority = 1;
                newMasG.rewardGoalType = 1;
                newMasG.rewardGoalBeginTime = GetRewardGoalBeginTime(masDino.id);
                newMasG.subject = string.Format(Localization.Get("GoalSpeedUpSubject"), masDino.name);
                newMasG.title = string.Format(Localization.Get("GoalSpeedUpTitle"), masDino.name);

                masterGoalList.Add(newMasG);
            }
        }

        return masterGoalList;
    }

    /// <summary>
    /// True for FINISH and GET, the statuses at or above FINISH.
    /// </summary>
    private static bool CheckFinishGoal(int id)
    {
        if (DApiReceiverData.playerData.hatchGoal[id - 1] >= (int)GOAL_STATUS.FINISH)
        {
            return true;
        }

        return false;
    }

    public static List<MasterGoal> GetHatchGoalList()
    {
        // Only the first nest's eggs are considered; empty slots are null and skipped.
        NestData nestData = DApiReceiverData.nestDataLists[0];

        List<MasterGoal> masterGoalList = new List<MasterGoal>();
        MasterGoal newMasterGoal;

        foreach (NestItem nestItem in nestData.dinosaurDatas)
        {
            if (nestItem == null)
            {
                continue;
            }

            newMasterGoal = MakeMasterGoal(nestItem);
            if (newMasterGoal != null)
            {
                // Several eggs of one species merge into one goal keyed by attribute, keeping the
                // smallest remaining time: eggs with 180 and 60 seconds left give a single goal
                // with 60.
                bool itemFinded = false;
                foreach (MasterGoal masterGoalItem in masterGoalList)
                {
                    if (masterGoalItem.attribute == newMasterGoal.attribute)
                    {
                        itemFinded = true;
                        if (masterGoalItem.limitGoalTime > newMasterGoal.limitGoalTime)
                        {
                            masterGoalItem.limitGoalTime = newMasterGoal.limitGoalTime;
                        }
                    }
                }

                if (!itemFinded)
                {
                    masterGoalList.Add(newMasterGoal);
                }
            }
        }

        // A completed species is added only when no egg-based goal for it is already listed, so a
        // live egg goal takes precedence.
        foreach (MasterGoal finishGoal in MakeFinishGoal())
        {
            bool itemFinded = false;
            foreach (MasterGoal masterGoalItem in masterGoalList)
            {
                if (finishGoal.attribute == masterGoalItem.attribute)
                {
                    itemFinded = true;
                    break;
                }
            }

            if (!itemFinded)
            {
                masterGoalList.Add(finishGoal);
            }
        }


        return masterGoalList;
    }

    private static DateTime GetRewardGoalBeginTime(int dinosaurId)
    {
        // This fixed fallback is returned when the species has no recorded begin time; otherwise
        // the first matching hatchGoalInfo entry wins.
        System.DateTime dateTime = new System.DateTime(2000, 1, 1, 0, 0, 0);

        if (null != DApiReceiverData.playerData.hatchGoalInfo)
        {
            for (int i = 0; i < DApiReceiverData.playerData.hatchGoalInfo.Count; ++ i)
            {
                if (dinosaurId == DApiReceiverData.playerData.hatchGoalInfo[i].id)
                {
                    dateTime = DApiReceiverData.playerData.hatchGoalInfo[i].time;
                    break;
                }
            }
        }

        return dateTime;
    }

    /// <summary>
    /// Opens the goal only for a species still in STAND; later placements of the same species
    /// change nothing. A species without rewards goes to FINISH and gets no begin time.
    /// </summary>
    public static void SetPlaceNestEgg(int dinosaurId)
    {
        if (DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] == (int)GOAL_STATUS.STAND)
        {
            MasterDinosaur masDino = DApiReceiverData.dinosaurMasters[dinosaurId - 1];
            if (masDino.rewardCoin == 0 && masDino.rewardExp == 0 && 
                masDino.rewardFood == 0 && masDino.rewardJewel == 0)
            {
                DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = (int)GOAL_STATUS.FINISH;
                return;
            }

            DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = (int)GOAL_STATUS.NEW;

            if ( null == DApiReceiverData.playerData.hatchGoalInfo )
            {
                DApiReceiverData.playerData.hatchGoalInfo = new List<RewardGoalInfo> ();
            }
            
            RewardGoalInfo newGoal = new RewardGoalInfo ();
            newGoal.id = dinosaurId;
            newGoal.time = DinoDateTime.GetDinosaurPstTime();
            
            DApiReceiverData.playerData.hatchGoalInfo.Add (newGoal);
            // Refreshes the main GUI's goal marker once the new goal exists.
            MainGUI.GetMainGUI().CheckGoalsExclamation();
        }
    }

    /// <summary>
    /// Sets CHECKED without looking at the current status.
    /// </summary>
    public static void SetViewGoal(int dinosaurId)
    {
        DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = (int)GOAL_STATUS.CHECKED;
    }

    /// <summary>
    /// Moves STAND, NEW or CHECKED to COMPLETED and raises the main GUI goal flag; a species
    /// already COMPLETED, FINISH or GET is left alone.
    /// </summary>
    public static void SetSpeedUpHatch(int dinosaurId)
    {
        if (DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] < (int)GOAL_STATUS.COMPLETED)
        {
            DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = (int)GOAL_STATUS.COMPLETED;
            GoalsDirector.SetMainGuiGoalCheckFlag(true);
        }
    }

    /// <summary>
    /// Any status other than COMPLETED becomes FINISH, GET included, so only a completed species
    /// keeps its pending goal.
    /// </summary>
    public static void SetFinishHatch(int dinosaurId)
    {
        if (DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] != (int)GOAL_STATUS.COMPLETED)
        {
            DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = (int)GOAL_STATUS.FINISH;
        }
    }

    /// <summary>
    /// After GET, MakeFinishGoal no longer lists the species, since it only picks up COMPLETED.
    /// </summary>
    public static void SetReceiveReward(int dinosaurId)
    {
        DApiReceiverData.playerData.hatchGoal[dinosaurId - 1] = (int)GOAL_STATUS.GET;
    }

    /// <summary>
    /// Counts species currently in COMPLETED, the status MakeFinishGoal turns into goals; GET
    /// entries are not counted.
    /// </summary>
    public static int ObtainedRewardNumber()
    {
        int number = 0;

        for (int i = 0; i < DApiReceiverData.playerData.hatchGoal.Length; ++ i)
        {
            number += DApiReceiverData.playerData.hatchGoal[i] == (int)GOAL_STATUS.COMPLETED? 1:0;
        }

        return number;
    }

    /// <summary>
    /// Returns true as soon as any species is NEW.
    /// </summary>
    public static bool CheckNewGool()
    {
        for (int i = 0; i < DApiReceiverData.playerData.hatchGoal.Length; ++ i)
        {
            if ( DApiReceiverData.playerData.hatchGoal[i] == (int)GOAL_STATUS.NEW )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Closes an open goal once the egg has run past its reward window: with a 300-second window,
    /// 301 seconds elapsed sets FINISH, while exactly 300 does not. COMPLETED and later statuses
    /// are untouched.
    /// </summary>
    public static void SetEggFinishStatus(Egg egg)
    {
        if (DApiReceiverData.playerData.hatchGoal[egg.cMaster.id - 1] < (int)GOAL_STATUS.COMPLETED)
        {
            if ((DinoDateTime.GetDinosaurPstTime() - egg.cData.hatchingBeginDateTime).TotalSeconds > 
                egg.cMaster.hatchingTime * egg.cMaster.rewardTimeRate / 100)
            {
                DApiReceiverData.playerData.hatchGoal[egg.cMaster.id - 1] = (int)GOAL_STATUS.FINISH;
            }
        }
    }
}
