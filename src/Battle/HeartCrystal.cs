/*
 * Manages heart pickups dropped in battle. Drop spawns a heart near a character from a prefab
 * loaded once, and records it in a static list. MoveAllHeart sends every recorded heart to a
 * randomly chosen player, preferring living players below full health, or destroys them all when
 * no target exists. It then clears the list either way. The drop rate is stored statically for
 * callers, while JudgmentDrop rolls against whatever rate it is given.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

namespace Battle{

    public class HeartCrystal : DropItem {

        static float dropRate;
        /// <summary>
        /// Loaded on the first Drop and reused afterwards.
        /// </summary>
        static HeartCrystal prefab;
        const string PREFAB_PATH = "Prefab/Battle/heart";
        const float Z_INDEX  = -5f;
        static List<HeartCrystal> heartList = new List<HeartCrystal>();

        public static void SetDropRate(float drop) {
            dropRate = drop;
        }

        public static float GetDropRate() {
            return dropRate;
        }

        public static void Drop(Character chara) {
            if (prefab == null) {
                prefab = Resources.Load<HeartCrystal>(PREFAB_PATH);
            }
            HeartCrystal pickupObject = GameObject.Instantiate<HeartCrystal>(prefab);
            pickupObject.transform.parent = Manager.instance.GetDropItemArea().transform;
            // The heart appears at the character's position plus the shared drop offset, with a
            // fixed z.
            Vector3 pos = new Vector3(chara.transform.localPosition.x + DropItem.AdventCorrectionItemPos.x, chara.transform.localPosition.y + DropItem.AdventCorrectionItemPos.y, Z_INDEX);
            pickupObject.transform.localPosition = pos;
            pickupObject.transform.localScale = Vector3.one;
            heartList.Add(pickupObject);
            pickupObject.StartCoroutine(pickupObject.DropAnimation());
        }

        public IEnumerator MoveHeartToCharacter(Player target) {
            // Random.Range with ints excludes the upper bound, so the value is 500–1199; it is
            // passed as the second argument to FocusOnVector3.
            int sec = Random.Range(500,1200);
            // The heart is aimed 59 units above the player's position.
            Vector3 vec = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y + 59, target.transform.localPosition.z);
            yield return StartCoroutine(FocusOnVector3(vec,sec));

                target.GetHeartCrystal();
                heartList.Remove(this);
            PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET);
            Destroy(gameObject);
            Manager.instance.OnDropItem(target);
        }

        public static void MoveAllHeart() 
        {
            if (heartList.Count != 0)
            {
                Player[] players = ChoisePlayer();
                if (players.Length == 0)
                {
                    foreach (HeartCrystal heart in heartList)
                    {
                        Destroy(heart.gameObject);
                    }
                    heartList.Clear();
                }
                else
                {
                    foreach (HeartCrystal heart in heartList)
                    {
                        // Each heart picks its target independently, so several hearts can go to
                        // the same player.
                        int res = Random.Range(0, players.Length);
                        heart.StartCoroutine(heart.MoveHeartToCharacter(players[res]));
                    }
                }
            }
            // Once moving, the hearts are no longer tracked, so a later MoveAllHeart or ClearHeart
            // does not touch them.
            heartList.Clear();
        }

        /// <summary>
        /// Prefers living players below max HP; if there are none, it falls back to every living
        /// player, and an empty result makes MoveAllHeart destroy the hearts.
        /// </summary>
        protected static Player[] ChoisePlayer() {
            List<Player> list = new List<Player>();
            foreach (Player player in Manager.instance.playeres) {
                if (player.status.hp < player.status.maxHp && !player.dead) {
                    list.Add(player);
                }
            }
            if (list.Count == 0) {
                return Player.AlivePlayerList();
            }
            else {
                return list.ToArray();
            }
        }

        /// <summary>
        /// The parameter hides the static field of the same name, so the roll uses the passed rate,
        /// not the one set by SetDropRate.
        /// </summary>
        public static bool JudgmentDrop(float dropRate) {
            BattleUtil.LeaderSkillDebugLogKind4(dropRate);
            return Util.JudgmentProbability(dropRate);
        }

        public static void ClearHeart()
        {
            heartList.Clear();
        }
    }
}
