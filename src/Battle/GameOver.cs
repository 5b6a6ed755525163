/*
 * Runs the game-over screen, which offers a jewel-paid continue, a give-up confirmation, a
 * not-enough-jewels prompt and a shop. Four panels are switched by the Open/Appear methods, each
 * of which sets every panel explicitly, so earlier state does not matter. Initalize clears enemy
 * targets, shows the continue panel and fills a summary of the drops collected so far. While the
 * continue panel is visible, Update rewrites its text every frame so the shown jewel balance stays
 * current.
 */
using UnityEngine;
using DinosaurLib;
using System.Collections;

namespace Battle
{
    public class GameOver : MonoBehaviour
    {
        public const string PF = "Prefab/Battle/Gameover";
        /// <summary>
        /// Set in Awake; the static Initalize and SetGetInfo use it.
        /// </summary>
        public static GameOver instance;

        public GameObject continueDialog;   //「挑戦を再開しますか」ダイアログ
        public GameObject gameOverDialog;   //「本当にあきらめますか」ダイアログ
        public GameObject payJewelDialog;   //「ジュエルを溜めよう」ダイアログ
        public GameObject getInfoObj;

        public UILabel coinLabel;
        public UILabel foodLabel;
        public UILabel eggLabel;
        public UILabel continueText;

        private UIAnchor _bottomRightAnchor;
        private const string BOTTOM_RIGHT_ANCHOR_PATH = "bottomRight";
        /// <summary>
        /// The "#,0" pattern groups thousands: 12345 becomes "×12,345".
        /// </summary>
        const string VL_FORMAT = "×{0:#,0}";
        private UIGrid _listGrid;
        private const string GRID_PATH = "bottomRight/getInfo/Grid";

        [SerializeField]
        private UILabel payJewelText;

        void Awake()
        {
            GameObject _bottomRightAnchorObj = transform.Find(BOTTOM_RIGHT_ANCHOR_PATH).gameObject;
            _bottomRightAnchor = _bottomRightAnchorObj.GetComponent<UIAnchor>();
            GameObject gridObj = transform.Find(GRID_PATH).gameObject;
            _listGrid = gridObj.GetComponent<UIGrid>();

            instance = this;
        }

        void Start()
        {
            _bottomRightAnchor.enabled = true;
        }

        /// <summary>
        /// Refreshing the text every frame keeps the balance correct after a purchase made
        /// elsewhere.
        /// </summary>
        void Update()
        {
            if (continueDialog.activeSelf == true)
            {
                string _jl = string.Format("{0:#,0}", DApiReceiverData.playerData.statusInfo.jewels);
                // The 5 shown here must match the amount checked in JudgmentJewel and subtracted
                // on "continueYes".
                instance.continueText.text = string.Format(Localization.Get("continueText"), 5, _jl);
            }
        }

        public static void Initalize()
        {
            Manager.instance.AllTargetEnemyClear();
            instance.gameObject.SetActive(true);
            instance.OpenContinue();
            SetGetInfo();
        }

        void AppearGiveUp()
        {
            continueDialog.SetActive(false);
            getInfoObj.SetActive(true);
            gameOverDialog.SetActive(true);
            payJewelDialog.SetActive(false);
        }

        void OpenPayJewel()
        {
            continueDialog.SetActive(false);
            getInfoObj.SetActive(false);
            gameOverDialog.SetActive(false);
            payJewelDialog.SetActive(true);
        }

        void OpenContinue()
        {
            continueDialog.SetActive(true);
            getInfoObj.SetActive(true);
            gameOverDialog.SetActive(false);
            payJewelDialog.SetActive(false);
        }

        void OpenShopValue()
        {
            continueDialog.SetActive(false);
            getInfoObj.SetActive(false);
            gameOverDialog.SetActive(false);
            payJewelDialog.SetActive(false);

            // The shop is created as a child of this screen; its callback brings the continue
            // panel back.
            GameObject dialog = Instantiate(Resources.Load("Prefab/Battle/BattleInValue")) as GameObject;
            dialog.transform.parent = gameObject.transform;
            dialog.transform.localPosition = new Vector3(0f, 0f, 0f);
            dialog.transform.localRotation = Quaternion.identity;
            dialog.transform.localScale = Vector3.one;
            dialog.GetComponent<BattleInValue>().Init(CallBackShopValue);
        }

        /// <summary>
        /// Restores the continue panel with fresh text, but unlike OpenContinue it leaves the drop
        /// summary hidden.
        /// </summary>
        private void CallBackShopValue()
        {
            string _jl = string.Format("{0:#,0}", DApiReceiverData.playerData.statusInfo.jewels);
            instance.continueText.text = string.Format(Localization.Get("continueText"), 5, _jl);
            continueDialog.SetActive(true);
            getInfoObj.SetActive(false);
            gameOverDialog.SetActive(false);
            payJewelDialog.SetActive(false);
        }

        /// <summary>
        /// Builds the drop icons in the order items, treasures, stones, named button0, button1 and
        /// so on. Items are always passed false for their new flag here.
        /// </summary>
        static void SetGetInfo()
        {
            string _jl = string.Format("{0:#,0}", DApiReceiverData.playerData.statusInfo.jewels);
            instance.continueText.text = string.Format(Localization.Get("continueText"), 5, _jl);
            instance.payJewelText.text = Localization.Get("PayJewelText");
            instance.coinLabel.text = string.Format(VL_FORMAT, DropItem.coin);
            instance.foodLabel.text = string.Format(VL_FORMAT, DropItem.food);
            instance.eggLabel.text = string.Format(VL_FORMAT, DropItem.eggs.Count);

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

        ///<summary>ボタンメッセージ受信関数</summary>
        public void ButtonMessageReceiver(string buttonName)
        {
            switch (buttonName)
            {
                case "continueYes":
                    //ジュエルによる判定処理へ
                    if (JudgmentJewel() == true)
                    {
                        // The jewels are deducted locally and the usage is recorded and sent
                        // before the battle resumes.
                        DApiReceiverData.playerData.statusInfo.jewels -= 5;
                        EffectMeasureManager.AddUsedValueData(
                            EnumEffectMeasureCategory1.BATTLE_RECOVERY_CONTINUE,
                            EnumEffectMeasureCategory2.BUY,
                            EnumMasterDataParam.DINO_KIND_MEAT, 0, 5);
                        AccountManager.SendEffectMeasureData();
                        ContinueAction();
                    }
                    //ジュエルが足りなかったら購入画面へ
                    else
                    {
                        OpenPayJewel();
                    }
                    break;

                case "continueNo":
                    AppearGiveUp();
                    continueDialog.SetActive(false);
                    break;

                case "PayJewelNo":
                    OpenContinue();
                    break;

                case "PayJewelYes":
                    OpenShopValue();
                    break;

                case "giveupYes":
                    Manager.GiveUp(true);
                    break;

                case "giveupNo":
                    //「再開する？」ダイアログポップアップ
                    gameOverDialog.SetActive(false);
                    continueDialog.SetActive(true);
                    break;
            }
        }

        void ContinueAction()
        {
            Manager.Continue();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A balance of exactly 5 passes; 4 sends the player to the pay-jewel prompt.
        /// </summary>
        bool JudgmentJewel()
        {
            bool jewelOk = false;
            if (DApiReceiverData.playerData.statusInfo.jewels >= 5)
            {
                jewelOk = true;
            }
            return jewelOk;
        }

        /// <summary>
        /// Waits one frame, then issues a purchase request named with this object's name.
        /// </summary>
        IEnumerator BuyCoroutine()
        {
            yield return null;
            BillingManager.BuyRequest("sample", gameObject.name);
        }
    }
}
