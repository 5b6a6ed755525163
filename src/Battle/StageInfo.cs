/*
 * Converts a battle's stage data into one array of enemy CharaStatus per stage and keeps them in
 * static storage. Initalize must run first for each battle: it clears earlier results, then builds
 * the arrays in stage order. TotalStage and GetStageEnemyInfo read the stored list, with stage
 * numbers starting at 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class StageInfo : MonoBehaviour
    {
        private static BattleInfo _battleInfo;

        /// <summary>
        /// Static, so its contents carry over from one battle to the next until the next Initalize
        /// clears them.
        /// </summary>
        static List<Character.CharaStatus[]> enemyInfo = new List<Character.CharaStatus[]>();
        public static void Initalize(BattleInfo battleInfo)
        {
            enemyInfo.Clear();
            // Stored before the loop because SetEnemy reads the stage list from this field rather
            // than from a parameter.
            _battleInfo = battleInfo;
            Character.CharaStatus[] setEnemy = null;
            for (int i = 0; i < battleInfo.battleStageInfos.Length; i++)
            {
                setEnemy = SetEnemy(i);
                if (setEnemy != null) // nullが入る可能性があるので
                {
                    enemyInfo.Add(setEnemy);
                }
            }
            Debug.Log("enemyInfo Count" + enemyInfo.Count);
        }
        /// <summary>
        /// Builds one CharaStatus per enemy detail in the stage, in the same order. A stage with no
        /// details yields an empty array, not null.
        /// </summary>
        static Character.CharaStatus[] SetEnemy(int stageIndex)
        {
            var stageInfo = _battleInfo.battleStageInfos[stageIndex];
            Character.CharaStatus[] charaStatuss = null;
            charaStatuss = new Character.CharaStatus[stageInfo.battleStageDetails.Length];
            for (int i = 0; i < charaStatuss.Length; i++)
            {
                Character.CharaStatus charaStatus = new Character.CharaStatus();
                var info = stageInfo.battleStageDetails[i]; //敵一匹分の情報
                charaStatus.attack = info.attack;
                charaStatus.def = info.def;
                // The enemy's strength becomes its max HP, and each enemy starts at full HP with
                // an empty effect list and normal status.
                charaStatus.maxHp = info.strength;
                charaStatus.hp = charaStatus.maxHp;
                charaStatus.charaNo = info.dinosaurId;
                charaStatus.effects = new List<Effect.Status>();
                // evolutionType is cast straight to Dinosaur.Generation, so its numeric values
                // must match that enum.
                charaStatus.generation = (Dinosaur.Generation)info.evolutionType;
                charaStatus.enemyCharaStatus = new Character.EnemyCharaStatus();
                charaStatus.enemyCharaStatus.eggDropID = info.eggDropID;
                charaStatus.enemyCharaStatus.eggDropRate = info.eggDropRate;
                charaStatus.enemyCharaStatus.eggFirstDropID = info.eggFirstDropID;
                charaStatus.enemyCharaStatus.treasureDropID = info.treasureDropID;
                charaStatus.enemyCharaStatus.treasureDropRate = info.treasureDropRate;
                charaStatus.enemyCharaStatus.stoneDropID = info.stoneDropID;
                charaStatus.enemyCharaStatus.stoneDropRate = info.stoneDropRate;
                charaStatus.enemyCharaStatus.itemDropID = info.itemDropID;
                charaStatus.enemyCharaStatus.itemDropRate = info.itemDropRate;
                charaStatus.enemyCharaStatus.skillTriggerCondition = info.skillTriggerCondition;
                charaStatus.enemyCharaStatus.skillTriggerValue = info.skillTriggerValue;
                charaStatus.enemyCharaStatus.skillActivationProbability = info.skillActivationProbability;
                charaStatus.enemyCharaStatus.maxActionCount = info.maxActionCount;
                charaStatus.enemyCharaStatus.lowestActionCount = info.lowestActionCount;
                charaStatus.abnormalStatus = Character.AbnormalStatus.Normal;
                charaStatus.coinDropMax = info.coinMaxCount;
                charaStatus.coinDropRate = info.coinDropRate;

                charaStatuss[i] = charaStatus;
            }
            return charaStatuss;
        }

        public static int TotalStage()
        {
            return enemyInfo.Count;
        }
        public static Character.CharaStatus[] GetStageEnemyInfo(int stageNo)
        {

            // Stage numbers are 1-based: stageNo 1 reads index 0, and stageNo must lie between 1
            // and TotalStage().
            return enemyInfo[stageNo - 1];
        }
    }
}
