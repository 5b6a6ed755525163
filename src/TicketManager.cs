/*
 * Checks whether each kind of ticket can be used and applies its effect by changing the shared
 * player and building data held in DApiReceiverData directly. Each effect comes as a pair: a
 * CanUse method that tests the data, with the orb check first triggering time-based recovery, and
 * an apply method that repeats the same test and then adds the ticket's aValue, or for the rate
 * boost its three values, to the matching record. Timed speed-ups compare seconds elapsed since
 * the start time, plus any speed-up seconds already granted, against the master duration. Most
 * apply methods register the affected scene object in GameObjectList.ticketUseObjects. Master
 * lists are indexed by id minus one, so ids are taken as starting at one with no gaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DinosaurLib;
using ArenaBattle;

public class TicketManager : MonoBehaviour
{
    public TicketManager()
    {
    }

    /// <summary>
    /// 卵孵化時間短縮チケットが使用できるか
    /// </summary>
    public bool CanUseHatchSpeedUp()
    {
        bool useHatchSpeedUp = false;

        // Only the first nest list is examined; if it has no eggs the result stays false.
        if( DApiReceiverData.nestDataLists[0].dinosaurDatas != null
            && 0 < DApiReceiverData.nestDataLists[0].dinosaurDatas.Count )
        {
            foreach( NestItem dinosaurEgg in DApiReceiverData.nestDataLists[0].dinosaurDatas )
            {
                if( dinosaurEgg.hatching == 1 )
                {
                    // Progress is the seconds elapsed since hatching began plus the seconds
                    // already skipped by earlier tickets. For example, 100 seconds elapsed and 300
                    // skipped give 400, which is still below a hatching time of 600, so a ticket
                    // is usable.
                    float nowEggHatchTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - dinosaurEgg.hatchingBeginDateTime).TotalSeconds;
                    nowEggHatchTime += dinosaurEgg.hatchingSpeedUpTime;
                    if( nowEggHatchTime < DApiReceiverData.dinosaurMasters[dinosaurEgg.dinosaurMasId - 1].hatchingTime )
                    {
                        useHatchSpeedUp = true;
                        // One unfinished hatching egg is enough, so the scan stops at the first.
                        break;
                    }
                }
            }
        }
        return useHatchSpeedUp;
    }

    /// <summary>
    /// チケット使って卵孵化時間短縮する
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void HatchSpeedUp( MastermTicket master )
    {
        if( DApiReceiverData.nestDataLists[0].dinosaurDatas != null
            && 0 < DApiReceiverData.nestDataLists[0].dinosaurDatas.Count )
        {
            // The nest component is looked up once before the loop and may be null, in which case
            // the data is still changed but no notification is reset.
            Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();

            foreach( NestItem dinosaurEgg in DApiReceiverData.nestDataLists[0].dinosaurDatas )
            {
                if( dinosaurEgg.hatching == 1 )
                {
                    float nowEggHatchTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - dinosaurEgg.hatchingBeginDateTime).TotalSeconds;
                    nowEggHatchTime += dinosaurEgg.hatchingSpeedUpTime;
                    if( nowEggHatchTime < DApiReceiverData.dinosaurMasters[dinosaurEgg.dinosaurMasId - 1].hatchingTime )
                    {
                        // Every egg still hatching gets the full aValue added, so one ticket
                        // speeds up all unfinished eggs, not just the first.
                        dinosaurEgg.hatchingSpeedUpTime += master.aValue;
                        // The index bound check keeps the cEggs access within the array when the
                        // data and the scene disagree.
                        if(nest != null && dinosaurEgg.index < nest.cEggs.Length)
                        {
                            DebugPlayMode.Log("[LocalNotification]egg.index:" + dinosaurEgg.index);
                            nest.cEggs[dinosaurEgg.index].ResetLocalNotification();
                            // The nest is registered only when the list is empty, so it is added
                            // at most once, even when several eggs are sped up.
                            if(GameObjectList.ticketUseObjects.Count == 0)
                            {
                                GameObjectList.ticketUseObjects.Add(nest);
                            }
                        }
                    }
                }
            }
        }
        
    }
    
    /// <summary>
    /// 交配時間短縮チケットが使用できるか
    /// </summary>
    public bool CanUseBreedSpeedUp()
    {
        bool useBreedSpeedUp = false;

        if( DApiReceiverData.labDataLists != null
            && 0 < DApiReceiverData.labDataLists.Count )
        {
            foreach( LabData lab in DApiReceiverData.labDataLists )
            {
                // Only labs whose breeding field is 2 are treated as in progress; the target
                // duration is the breedingTime of the resulting dinosaur.
                if( lab.breeding == 2 )
                {
                    float nowEggBreedTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - lab.breedingBeginDateTime).TotalSeconds;
                    nowEggBreedTime += lab.breedingSpeedUpTime;
                    if( nowEggBreedTime < DApiReceiverData.dinosaurMasters[lab.resultDinosaurMasId - 1].breedingTime )
                    {
                        useBreedSpeedUp = true;
                        break;
                    }
                }
            }
        }
        return useBreedSpeedUp;
    }

    /// <summary>
    /// チケット使って交配時間短縮する
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void BreedSpeedUp( MastermTicket master )
    {
        if( DApiReceiverData.labDataLists != null
            && 0 < DApiReceiverData.labDataLists.Count )
        {
            foreach( LabData lab in DApiReceiverData.labDataLists )
            {
                if( lab.breeding == 2 )
                {
                    float nowEggBreedTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - lab.breedingBeginDateTime).TotalSeconds;
                    nowEggBreedTime += lab.breedingSpeedUpTime;
                    if( nowEggBreedTime < DApiReceiverData.dinosaurMasters[lab.resultDinosaurMasId - 1].breedingTime )
                    {
                        lab.breedingSpeedUpTime += master.aValue;

                        // The single Lab component is fetched for each lab record that is sped up,
                        // so with several unfinished labs the same object is reset and added to
                        // ticketUseObjects more than once.
                        Lab actionLab = GameObjectList.lab.GetComponentInChildren<Lab>();
                        if (actionLab != null) {
                            actionLab.ResetLocalNotification();
                            GameObjectList.ticketUseObjects.Add(actionLab);
                        }
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// 時間短縮チケットが使用できるか
    /// </summary>
    public bool CanUseBuildHabitatSpeedUp()
    {
        bool useSpeedUp = false;

        if( DApiReceiverData.habitatDataLists != null
            && 0 < DApiReceiverData.habitatDataLists.Count )
        {
            foreach( HabitatData habitat in DApiReceiverData.habitatDataLists )
            {
                // Both fresh builds and upgrades count; for an upgrade the target duration is the
                // buildTime of the master entry named by upgradeId, not of the current entry.
                if( habitat.status == (int)Habitat.Status.BUILD_BEGIN
                    || habitat.status == (int)Habitat.Status.UPGRADE_BEGIN )
                {
                    float nowBuildTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - habitat.buildBeginDateTime).TotalSeconds;
                    nowBuildTime += habitat.buildSpeedUpTime;
                    MasterHabitat masterHabitat = DApiReceiverData.masterHabitatLists[habitat.masterId - 1];
                    // For example, a habitat upgrading from master 2 whose upgradeId is 3 is
                    // measured against entry 3's buildTime, read at index 2.
                    int masterBuildTime = ( habitat.status == (int)Habitat.Status.BUILD_BEGIN )
                        ? masterHabitat.buildTime : DApiReceiverData.masterHabitatLists[masterHabitat.upgradeId - 1].buildTime;
                    if( nowBuildTime < masterBuildTime )
                    {
                        useSpeedUp = true;
                        break;
                    }
                }
            }
        }
        return useSpeedUp;
    }

    /// <summary>
    /// チケット使って時間短縮する
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void BuildHabitatSpeedUp( MastermTicket master )
    {
        if( DApiReceiverData.habitatDataLists != null
            && 0 < DApiReceiverData.habitatDataLists.Count )
        {
            foreach( HabitatData habitat in DApiReceiverData.habitatDataLists )
            {
                if( habitat.status == (int)Habitat.Status.BUILD_BEGIN
                    || habitat.status == (int)Habitat.Status.UPGRADE_BEGIN )
                {
                    float nowBuildTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - habitat.buildBeginDateTime).TotalSeconds;
                    nowBuildTime += habitat.buildSpeedUpTime;
                    MasterHabitat masterHabitat = DApiReceiverData.masterHabitatLists[habitat.masterId - 1];
                    int masterBuildTime = ( habitat.status == (int)Habitat.Status.BUILD_BEGIN )
                        ? masterHabitat.buildTime : DApiReceiverData.masterHabitatLists[masterHabitat.upgradeId - 1].buildTime;
                    if( nowBuildTime < masterBuildTime )
                    {
                        // As with eggs, every unfinished habitat gets the full aValue, so one
                        // ticket shortens all ongoing builds and upgrades.
                        habitat.buildSpeedUpTime += master.aValue;

                        // The scene habitat is matched by comparing each object's Habitat data
                        // number with the record's no.
                        Habitat actionHabitat = GameObjectList.habitats.Find( obj => obj.GetComponentInChildren<Habitat>().cData.no == habitat.no )
                                .GetComponentInChildren<Habitat>();
                        if (actionHabitat != null) {
                            DebugPlayMode.Log("[LocalNotification]habitat.no:" + habitat.no);
                            actionHabitat.ResetLocalNotification();
                            GameObjectList.ticketUseObjects.Add(actionHabitat);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 時間短縮チケットが使用できるか
    /// </summary>
    public bool CanUseBuildMagicTempleSpeedUp()
    {
        bool useSpeedUp = false;

        if( DApiReceiverData.magicTempleDataLists != null
            && 0 < DApiReceiverData.magicTempleDataLists.Count )
        {
            foreach( MagicTempleData temple in DApiReceiverData.magicTempleDataLists )
            {
                // Temples follow the same rule as habitats and use the upgrade field of the
                // current master to pick the upgrade duration.
                if( temple.status == (int)MagicTemple.Status.BUILD
                    || temple.status == (int)MagicTemple.Status.UPGRADE )
                {
                    float nowBuildTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - temple.buildBeginDateTime).TotalSeconds;
                    nowBuildTime += temple.buildSpeedUpTime;
                    MasterMagicTemple masterTemple = DApiReceiverData.masterMagicTemples[temple.masterId - 1];
                    int masterBuildTime = ( temple.status == (int)MagicTemple.Status.BUILD )
                        ? masterTemple.buildTime : DApiReceiverData.masterMagicTemples[masterTemple.upgrade - 1].buildTime;
                    if( nowBuildTime < masterBuildTime )
                    {
                        useSpeedUp = true;
                        break;
                    }
                }
            }
        }
        return useSpeedUp;
    }

    /// <summary>
    /// チケット使って時間短縮する
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void BuildMagicTempleSpeedUp( MastermTicket master )
    {
        if( DApiReceiverData.magicTempleDataLists != null
            && 0 < DApiReceiverData.magicTempleDataLists.Count )
        {
            foreach( MagicTempleData temple in DApiReceiverData.magicTempleDataLists )
            {
                if( temple.status == (int)MagicTemple.Status.BUILD
                    || temple.status == (int)MagicTemple.Status.UPGRADE )
                {
                    float nowBuildTime = (float)(DinoDateTime.GetDinosaurPstTime(false) - temple.buildBeginDateTime).TotalSeconds;
                    nowBuildTime += temple.buildSpeedUpTime;
                    MasterMagicTemple masterTemple = DApiReceiverData.masterMagicTemples[temple.masterId - 1];
                    int masterBuildTime = ( temple.status == (int)MagicTemple.Status.BUILD )
                        ? masterTemple.buildTime : DApiReceiverData.masterMagicTemples[masterTemple.upgrade - 1].buildTime;
                    if( nowBuildTime < masterBuildTime )
                    {
                        // Only the build time and the ticketUseObjects registration change here;
                        // no notification call is made on the temple.
                        temple.buildSpeedUpTime += master.aValue;

                        MagicTemple actionTemple = GameObjectList.magicTemples.Find( obj => obj.GetComponentInChildren<MagicTemple>().cData.no == temple.no )
                                .GetComponentInChildren<MagicTemple>();

                        if (actionTemple != null) {
                            GameObjectList.ticketUseObjects.Add(actionTemple);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// エネルギー回復チケットが使用できるか確認する
    /// </summary>
    /// <returns>使用できる場合はtrue、エネルギーMAXの場合はfalse</returns>
    public bool CanUseEnergyUp()
    {
        // The energy cap comes from the level-limit entry for the current player level, indexed
        // from zero, so level 1 reads entry 0; energy at or above the cap makes the ticket
        // unusable.
        MasterPlayerLevelLimit master = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];

        return master.energyLimit <= DApiReceiverData.playerData.nowEnergy ? false : true;
    }

    /// <summary>
    /// エネルギーを回復させる
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void EnergyUp(MastermTicket master)
    {
        // The ticket amount is added first and then clamped to the cap, so with a cap of 50,
        // energy 45 and aValue 10 the result is 50.
        DApiReceiverData.playerData.nowEnergy += master.aValue;
        MasterPlayerLevelLimit playerLevel = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];
        if (playerLevel.energyLimit < DApiReceiverData.playerData.nowEnergy)
        {
            DApiReceiverData.playerData.nowEnergy = playerLevel.energyLimit;
        }
    }

    /// <summary>
    /// オーブ回復チケットが使用できるか確認する
    /// </summary>
    /// <returns>使用できる場合はtrue、オーブMAXの場合はfalse</returns>
    public bool CanUseOrbUp()
    {
		// ArenaOrbUp is called before the comparison so that it uses the orb count after
		// time-based recovery, as the logs before and after it record.
		DebugPlayMode.Log("[Ticket]経過時間による回復前のオーブ数:" + DApiReceiverData.playerData.nowArenaOrb);
		//チケットを使うタイミングでオーブ回復させておく
		ArenaManager.ArenaOrbUp();
		DebugPlayMode.Log("[Ticket]経過時間による回復後のオーブ数:" + DApiReceiverData.playerData.nowArenaOrb);
		
			
        // Three orbs (ARENA_ORB_MAX) is treated as full here and in OrbUp.
        if (ArenaManager.ARENA_ORB_MAX <= DApiReceiverData.playerData.nowArenaOrb)
            return false;
		else
			return true;
    }

    /// <summary>
    /// オーブを回復させる
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void OrbUp(MastermTicket master)
    {
        // As in EnergyUp, the amount is added and then clamped, so the count never ends above
        // ARENA_ORB_MAX.
        DApiReceiverData.playerData.nowArenaOrb += master.aValue;
        if( ArenaManager.ARENA_ORB_MAX < DApiReceiverData.playerData.nowArenaOrb )
            DApiReceiverData.playerData.nowArenaOrb = ArenaManager.ARENA_ORB_MAX;
		DebugPlayMode.Log("[Ticket]オーブ回復後:" + DApiReceiverData.playerData.nowArenaOrb);
    }

    /// <summary>
    /// 孵化確率アップチケットが使用できるか確認する
    /// </summary>
    /// <returns>使用できる場合はtrue、既にブースト中の場合はfalse</returns>
    public bool CanUseBreedRateUp(MastermTicket master)
    {
        // For this ticket aValue holds a rarity level rather than an amount.
        int rareLevel = master.aValue;
        MasterDinosaur[] allDinosaurs = DApiReceiverData.dinosaurMasters;
        int[] collectionDinoIds = DApiReceiverData.playerData.dinosaurCollections;

        // An existing ticket boost for the same rarity blocks a second one.
        if (Dinosaur.IsBreedRateUpTicketBoostByRareLevel(rareLevel))
              return false;

        // 同じレアリティで孵化ヒントブースト中の種類がある場合
        for (int i = 0; i < collectionDinoIds.Length; i++)
        {
              // Collection slots are read by position only, and slot i is taken as dinosaur id
              // i+1. Any dinosaur of the same rarity with an active breed hint boost also blocks
              // the ticket.
              int collectionDinoId = i + 1;
            DinosaurLib.MasterDinosaur dinosaur = DApiAccess.getMasterDinosaurFromId(collectionDinoId, DApiReceiverData.dinosaurMasters);
            if (dinosaur.rareLevel == rareLevel
                && Dinosaur.IsBreedHintBoost(collectionDinoId)
                )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 孵化確率をアップさせる
    /// </summary>
    /// <param name="master">マスターチケットデータ</param>
    public void BreedRateUp(MastermTicket master)
    {
        // aValue, bValue and cValue are reused here as the rarity level, the boost rate and the
        // remaining time.
        int rareLevel = master.aValue;
        int boostRate = master.bValue;
        int remainingTime = master.cValue;

        DinosaurLib.BreedRateUpTicketBoost dicBreedRateBoostTicket = new DinosaurLib.BreedRateUpTicketBoost();
        dicBreedRateBoostTicket.boostRate = boostRate;
        // The boost start is stamped with the same game clock used for every elapsed-time check in
        // this class.
        dicBreedRateBoostTicket.boostBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
        dicBreedRateBoostTicket.remainingTime = remainingTime;

        if( DApiReceiverData.playerData.breedRateUpTicketBoosts == null )
            DApiReceiverData.playerData.breedRateUpTicketBoosts = new Dictionary<string, BreedRateUpTicketBoost>();
        // The boost dictionary is keyed by the rarity as a string, so a ticket for rarity 3 writes
        // key "3" and replaces any entry already there.
        DApiReceiverData.playerData.breedRateUpTicketBoosts[rareLevel.ToString()] = dicBreedRateBoostTicket;

        EffectMeasureManager.AddTicketData(master.id, master.kind);

        // ラボをチケット使用対象に追加
        Lab lab = GameObjectList.lab.GetComponentInChildren<Lab>();
        if (lab != null)
        {
            GameObjectList.ticketUseObjects.Add(lab);
        }
    }
}
