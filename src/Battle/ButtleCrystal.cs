/*
 * Spawns crystal drop objects beside a character during battle and later sends them to living
 * players. Drop loads one shared prefab the first time it is needed, instantiates it under the
 * manager's drop-item area, starts its drop animation and records it in a static list.
 * MoveAllButtleCrystal walks that list. If no player is alive, it destroys every crystal.
 * Otherwise it starts one coroutine per crystal that flies it to a random alive player, credits
 * that player, plays a sound, destroys the crystal and notifies the manager. The list and the drop
 * rate are static, so every call shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

namespace Battle
{
    public class ButtleCrystal : DropItem
    {

        /// <summary>
        /// Stored by SetDropRate and read back by GetDropRate; JudgmentDrop takes its own rate
        /// argument instead of reading this field.
        /// </summary>
        private static float dropRate = 0.0f;                         //アイテムのドロップ率
        /// <summary>
        /// Loaded on the first Drop and reused for every later instantiation.
        /// </summary>
        private static ButtleCrystal prefab;

        private const string PREFAB_PATH = "Prefab/Battle/ButtleCrystal";

        private const float Z_INDEX = -5f;

        // バトルで獲得したアイテムのリスト
        private static List<ButtleCrystal> buttleList = new List<ButtleCrystal>();

        public static void SetDropRate(float drop)
        {
            dropRate = drop;
        }

        public static float GetDropRate()
        {
            return dropRate;
        }

        /// <summary>
        /// ドロップ
        /// </summary>
        /// <param name="chara"></param>
        public static void Drop(Character chara)
        {
            if (prefab == null)
            {
                prefab = Resources.Load<ButtleCrystal>(PREFAB_PATH);
            }

            ButtleCrystal item;
            item = GameObject.Instantiate(prefab);
            item.transform.parent = Manager.instance.GetDropItemArea().transform;

            // Copies the character's local x and y, shifts them by
            // DropItem.AdventCorrectionItemPos, and fixes z at Z_INDEX (-5).
            item.transform.localPosition = new Vector3(chara.transform.localPosition.x + DropItem.AdventCorrectionItemPos.x, chara.transform.localPosition.y + DropItem.AdventCorrectionItemPos.y, Z_INDEX);
            item.transform.localScale = Vector3.one;
            item.StartCoroutine(item.DropAnimation());

            // バトル中は取りこぼしたときに使用しているリトライディザブルのオブジェクトに残すため、
            // スクリプトのクラス変数にオブジェクトを渡しておく。
            buttleList.Add(item);

        }

        // バトルでゲットしたアイテムをプレイヤーに向かってFadeInで移動させます。
        public IEnumerator MoveButtleCrystalToCharacter(Player target)
        {
            // Integer Range excludes the max, so sec is 500 to 1199; it is passed straight to
            // FocusOnVector3 as its second argument.
            int sec = UnityEngine.Random.Range(500, 1200);
            // Aims 59 units above the player's local position and keeps its z.
            Vector3 toPos = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y + 59, target.transform.localPosition.z);
            yield return StartCoroutine(FocusOnVector3(toPos, sec));

            // Runs only after the move coroutine finishes, so the player is credited when the
            // crystal arrives.
            target.GetButtleCrystal();
            // If MoveAllButtleCrystal has already cleared the list, this finds nothing and changes
            // nothing.
            buttleList.Remove(this);

            PlaySE(SoundManager.SE_TYPE.BATTLE_ITEM_GET);

            GameObject.Destroy(this.gameObject);

            // Unity defers Destroy to the end of the frame, so this line still runs after it.
            Manager.instance.OnDropItem(target);

        }// end MoveButtleCrystalToCharacter

        /// <summary>
        /// バトルで獲得したアイテムを移動させる
        /// </summary>
        public static void MoveAllButtleCrystal()
        {
            if (buttleList.Count != 0)
            {
                // プレイヤーを取得
                Player[] playerList = ChoisePlayer();

                // With no alive player there is no one to collect the crystals, so every crystal
                // object is destroyed instead.
                if (playerList.Length == 0)
                {
                    foreach (ButtleCrystal o in buttleList)
                    {
                        GameObject.Destroy(o.gameObject);
                    }
                    buttleList.Clear();
                }
                else
                {
                    // Each coroutine keeps its own crystal through this, so clearing the list
                    // right after starting them does not stop them.
                    foreach (ButtleCrystal item in buttleList)
                    {
                        // Each crystal picks its own target; with 3 players Range(0, 3) yields 0,
                        // 1 or 2.
                        int rndId = UnityEngine.Random.Range(0, playerList.Length);
                        item.StartCoroutine(item.MoveButtleCrystalToCharacter(playerList[rndId]));
                    }
                }
            }

            // 参照を削除
            buttleList.Clear();
            return;

        }// end MoveAllButtleCrystal

        /// <summary>
        /// バトル中の生存しているプレイヤーキャラのリストを返す。
        /// </summary>
        protected static Player[] ChoisePlayer()
        {
            Player[] targetList = Player.AlivePlayerList();
            return targetList;

        }// end ChoisePlayer


        /// <summary>
        /// ドロップ判定
        /// </summary>
        /// <param name="dropRate"></param>
        /// <returns></returns>
        public static bool JudgmentDrop(float dropRate)
        {
            BattleUtil.LeaderSkillDebugLogKind3(dropRate);
            // Logs the rate first, then returns Util's probability roll for that same rate.
            return Util.JudgmentProbability(dropRate);
        }

        /// <summary>
        /// バトルで獲得したバトルクリスタルのクリア
        /// </summary>
        public static void ClearButtleCrystal()
        {
            // Drops only the references; crystal objects already spawned stay in the scene.
            buttleList.Clear();
        }

    }// end class
}// end namespace
