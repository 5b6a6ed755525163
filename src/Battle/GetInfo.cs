/*
 * Fills a panel that shows the coins, food and egg count collected so far, followed by icons for
 * dropped items, treasures and stones. Each call throws away the icon grid and builds a fresh
 * UIGrid under the same parent, copying the old grid's position and layout settings onto it before
 * adding the icons. The parent is captured in Awake, so the replacement can be reattached even
 * though the old grid object is gone.
 */
using UnityEngine;

namespace Battle
{
    public class GetInfo : MonoBehaviour
    {
        public static GetInfo instance;

        public UILabel coinLabel;
        public UILabel foodLabel;
        public UILabel eggLabel;
        const string VL_FORMAT = "×{0:#,0}";
        private const string GRID_PATH = "base/Grid";
        private UIGrid _listGrid = null;
        private GameObject _listGridParent;

        void Awake()
        {
            instance = this;
            GameObject gridObj = transform.Find(GRID_PATH).gameObject;
            _listGrid = gridObj.GetComponent<UIGrid>();
            // The parent is stored before any rebuild, since the grid object it comes from is
            // destroyed on every call.
            _listGridParent = _listGrid.transform.parent.gameObject;
        }

        void Start()
        {
        }

        public static void Initalize()
        {
            instance.gameObject.SetActive(true);
            SetGetInfo();
        }

        static void SetGetInfo()
        {
            instance.coinLabel.text = string.Format(VL_FORMAT, DropItem.coin);
            instance.foodLabel.text = string.Format(VL_FORMAT, DropItem.food);
            instance.eggLabel.text = string.Format(VL_FORMAT, DropItem.eggs.Count);

            //現在のGridの情報を一時保存
            Vector3 pos = instance._listGrid.transform.localPosition;
            float cellWidth = instance._listGrid.cellWidth;
            float cellHeight = instance._listGrid.cellHeight;
            int maxPerLine = instance._listGrid.maxPerLine;
            UIGrid.Arrangement arrangement = instance._listGrid.arrangement;
            UIWidget.Pivot pivot = instance._listGrid.pivot;

            //UIGridを完全に削除（Repositionだけではだめ）
            Destroy(instance._listGrid.gameObject);

            //Gridを作りなおす
            instance._listGrid = new GameObject("Grid").AddComponent<UIGrid>();
            //親の情報セット
            instance._listGrid.transform.parent = instance._listGridParent.transform;
            // Scale, rotation and position are set after parenting, so they are relative to the
            // stored parent.
            instance._listGrid.transform.localScale = Vector3.one;
            instance._listGrid.transform.localRotation = Quaternion.identity;
            instance._listGrid.transform.localPosition = pos;
            //保存した情報を再セット
            instance._listGrid.arrangement = arrangement;
            instance._listGrid.cellWidth = cellWidth;
            instance._listGrid.cellHeight = cellHeight;
            instance._listGrid.maxPerLine = maxPerLine;
            instance._listGrid.pivot = pivot;


            // The icons are added in the order items, treasures, stones, and the names count up
            // across all three kinds.
            int index = 0;
            foreach (var item in DropItem.items)
            {
                GameObject _obj = Instantiate(Resources.Load("Prefab/Battle/RewardItmeIcon")) as GameObject;
                _obj.name = string.Format("button{0}", index);
                _obj.transform.parent = instance._listGrid.gameObject.transform;
                _obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                _obj.transform.localRotation = Quaternion.identity;
                _obj.transform.localScale = Vector3.one;
                _obj.GetComponent<RewardItmeIcon>().Initalize(item.Key, item.Value, false);
                index++;
            }

            foreach (var treasure in DropItem.treasures)
            {
                GameObject _obj = Instantiate(Resources.Load("Prefab/Battle/BattleTreasureButton")) as GameObject;
                _obj.name = string.Format("button{0}", index);
                _obj.transform.parent = instance._listGrid.gameObject.transform;
                _obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                _obj.transform.localRotation = Quaternion.identity;
                _obj.transform.localScale = Vector3.one;
                _obj.GetComponent<BattleTreasureButton>().Initalize(treasure);
                index++;
            }

            foreach (var stone in DropItem.stones)
            {
                GameObject _obj = Instantiate(Resources.Load("Prefab/Battle/RewardStoneIcon")) as GameObject;
                _obj.name = string.Format("button{0}", index);
                _obj.transform.parent = instance._listGrid.gameObject.transform;
                _obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                _obj.transform.localRotation = Quaternion.identity;
                _obj.transform.localScale = Vector3.one;
                _obj.GetComponent<RewardStoneIcon>().Initalize(stone.Key, stone.Value);
                index++;
            }
            instance._listGrid.Reposition();
        }

        /// <summary>
        /// Destroys the children of whichever grid is current; they are removed at the end of the
        /// frame.
        /// </summary>
        void DelItemObject()
        {
            for (int i = 0; i < _listGrid.transform.childCount; i++)
            {
                GameObject itemObj = _listGrid.transform.GetChild(i).gameObject;
                Destroy(itemObj);
            }
        }
    }
}
