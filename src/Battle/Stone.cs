/*
 * Handles stone drops in battle. DropStone rolls whether a character drops a stone, first against
 * the enemy's own rate and then against the area's rate, within the area's cap on total stones. On
 * success it spawns a stone sprite at the character, records the drop through SetStone, and keeps
 * the object in a static list so that MoveAllStone can fade them all out.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class Stone : DropItem
    {
        private static Stone prefab;
        const string PREFAB_PATH = "Prefab/Battle/Stone";

        private static List<Stone> stoneList = new List<Stone>();

        private static int limitItem;

        private static int nowStageItem;

        const float FeedTime = 0.3f;

        public static void DropStone(Character chara)
        {
            // 0 means no stone, either because the cap was reached or because both rolls failed.
            int dinosaurNo = StoneSelect(chara);
            if (dinosaurNo == 0)
            {
                return;
            }

            if (prefab == null)
            {
                prefab = Resources.Load<Stone>(PREFAB_PATH);
            }
            Stone stone = GameObject.Instantiate<Stone>(prefab);
            stone.transform.parent = Manager.instance.GetDropItemArea().transform;
            // The stone is placed under the manager's drop item area, at the character's local
            // position shifted by AdventCorrectionItemPos on x and y.
            stone.transform.localPosition = new Vector3(
                                                chara.transform.localPosition.x + AdventCorrectionItemPos.x,
                                                chara.transform.localPosition.y + AdventCorrectionItemPos.y,
                                                chara.transform.localPosition.z);
            stone.transform.localScale = Vector3.one;
            //TECH:名前を再利用
            UISprite sprite = stone.gameObject.GetComponent<UISprite>();
            sprite.spriteName = string.Format(Dinosaur.GetStoneName(dinosaurNo));
            sprite.MakePixelPerfect();
            stone.StartCoroutine(stone.DropAnimation(false));

            SetStone(dinosaurNo);
            stoneList.Add(stone);

        }

        /// <summary>
        /// The cap counts quantities in DropItem.stones. For example, with stoneMaxCount 3 and
        /// stored counts 2 and 1, the total of 3 reaches the cap and 0 is returned before any roll.
        /// A hit on the enemy roll is used as is; the area roll runs only after that roll misses.
        /// </summary>
        public static int StoneSelect(Character chara)
        {
            BattleInfo battleInfo = Manager.instance.GetBattleInfo();
            int maxCount = battleInfo.masterBattleAreaInfo.stoneMaxCount;
            if (maxCount <= GetStoneCount())
            {
                return 0;
            }
            //バトル確率
            int id = EnemyJudgment(chara);
            if (id > 0)
            {
                return id;
            }

            //エリア確率
            id = AreaJudgment();
            return id;
        }

        static int EnemyJudgment(Character chara)
        {
            if (DinosaurLib.Util.JudgmentProbability(chara.status.enemyCharaStatus.stoneDropRate) == false)
            {
                return 0;
            }
            return chara.status.enemyCharaStatus.stoneDropID;
        }

        static int AreaJudgment()
        {
            BattleInfo battleInfo = Manager.instance.GetBattleInfo();
            if (DinosaurLib.Util.JudgmentProbability(battleInfo.masterBattleAreaInfo.stoneDropRate) == false)
            {
                return 0;
            }
            // Once the area-wide rate passes, one of stoneDropIDs is chosen using the matching
            // stoneDropRates.
            return DinosaurLib.Util.MultipleJudgmentProbability(battleInfo.masterBattleAreaInfo.stoneDropIDs, battleInfo.masterBattleAreaInfo.stoneDropRates);
        }

        public System.Collections.IEnumerator RemoveStone()
        {

            Color color = this.gameObject.GetComponent<UISprite>().color;
            color = new Color(color.r, color.g, color.b, 0);
            // The sprite's alpha is tweened to 0 over FeedTime, and the object is destroyed after
            // the same 0.3 seconds.
            iTween.ColorTo(this.gameObject, color, FeedTime);
            yield return new WaitForSeconds(FeedTime);
            Destroy(this.gameObject);
        }

        public static void MoveAllStone()
        {
            foreach (Stone stone in stoneList)
            {
                stone.StartCoroutine(stone.RemoveStone());
            }
            // The list is cleared at once, while each stone's fade coroutine keeps running on its
            // own object.
            stoneList.Clear();
        }

        public static int GetStoneCount()
        {
            var count = 0;
            foreach (var stone in DropItem.stones)
            {
                count += stone.Value;
            }

            return count;
        }

        public static void ClearStone()
        {
            // Only drops the references to tracked stones; the objects and the counts in
            // DropItem.stones stay as they are.
            stoneList.Clear();
        }
    }
}
