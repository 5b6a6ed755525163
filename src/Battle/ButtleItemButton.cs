/*
 * Drives one battle item button. Initalize fills the icon, name and count from master data for an
 * item number, or hides them for an empty slot. For a real item it also builds a ReturnData
 * holding the item, count and index. On a press, ButtonMessageReceiver forwards that ReturnData to
 * the root object's OnItemButton through SendMessage, but only for a real item with a nonzero
 * count.
 */
using UnityEngine;
using DinosaurLib;
using Battle;

namespace Battle
{
    public class ButtleItemButton : MonoBehaviour
    {

        public UISprite itemImage;
        public UILabel itemName;
        public UILabel itemNumber;
        public GameObject arrow;
        public BoxCollider collider;

        public const string PREFAB_PATH = "Prefab/Battle/ButtleItemButton";

        MasterBattleItem _item = null;

        private GameObject _root = null;

        ReturnData returnData;

        /// <summary>
        /// Payload sent to the root on a press; index is the server-side slot number given to
        /// Initalize.
        /// </summary>
        public class ReturnData
        {
            public MasterBattleItem item;
            public int value;
            public int index;
        }

        /// <summary>
        /// The arrow starts hidden until SetArrow turns it on.
        /// </summary>
        void Awake()
        {
            arrow.gameObject.SetActive(false);
        }

        /// <summary>
        /// アイテムボタンインスタンスの初期化
        /// </summary>
        /// <param name="index">サーバー上のインデックス番号</param>
        /// <param name="itemNo"></param>
        /// <param name="value"></param>
        /// <param name="root"></param>
        public void Initalize(int index, int itemNo, int value , GameObject root)
        {
            _root = root;

            if (itemNo > 0)
            {
                MasterBattleItem itemMaster = Item.GetMasterBattleItem(itemNo);
                // Pads the number to two digits, so itemNo 3 gives Icon_Battle_Battle_Item03.
                itemImage.spriteName = string.Format("Icon_Battle_Battle_Item{0:d2}", itemNo);
                itemName.text = itemMaster.name;
                itemNumber.text = string.Format("x{0}", value);
                _item = itemMaster;
                returnData = new ReturnData();
                returnData.item = itemMaster;
                returnData.value = value;
                returnData.index = index;
            }
            else
            {
                // An empty slot leaves returnData unset, and the null _item makes
                // ButtonMessageReceiver ignore presses.
                _item = null;
                itemImage.enabled = false;
                itemName.enabled = false;
                itemNumber.enabled = false;
            }
        }

        public void SetValue(int value)
        {
            itemNumber.text = string.Format("x{0}", value);
            // Keeps the count sent on a press in step with the label, so setting 0 makes presses
            // do nothing.
            returnData.value = value;
        }

        public void SetArrow(bool b)
        {
            arrow.gameObject.SetActive(b);
        }

        public void SetCollider(bool b)
        {
            this.collider.enabled = b;
        }

        // 押下時の通信をしない処理
        public void ButtonMessageReceiver(string buttonName)
        {
            if (_item == null)
            {
                return;
            }

            // _item and returnData are set together in Initalize, so returnData is non-null once
            // this check is reached.
            if (returnData.value == 0)
            {
                return;
            }

            if (_root != null)
            {
                _root.SendMessage("OnItemButton", returnData);
            }
        }
    }
}
