/*
 * Runs the boss-battle clear screen and applies the battle's rewards to the player's data.
 * Initalize fills the stage, coin, food and exp labels, replaces the item and egg icons, then
 * merges the static DropItem collections into playerData and raises coins, food, exp and the clear
 * count. When the area is newer than the best cleared one, it also raises clearAreaId and the
 * new-area flags. Pressing OK starts a server sync; its callback hands control to Manager on
 * success or shows a retry dialog on failure. The static instance, set in Awake, must exist before
 * Initalize is called.
 */
using DinosaurLib;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class GameClear : MonoBehaviour
    {
        public const string PF = "Prefab/Battle/Gameclear";
        /// <summary>
        /// Set in Awake; the static Initalize and SetData reach the scene object only through this
        /// field.
        /// </summary>
        public static GameClear instance;

        private const string EGG_SPACE_PATH = "center/eggSpace";
        /// <summary>
        /// Puts a multiplication sign in front of whatever Util.ReplaceValueData returns for the
        /// value.
        /// </summary>
        const string VL_FORMAT = "×{0}";
        /// <summary>
        /// Gap between egg icons, used both for each icon's x offset and for the row's total width.
        /// </summary>
        const int SPACE = 20;
        const float ITEM_SCALE = 1f;
        const float EGG_SCALE = 1f;
        public UILabel stage;
        public UILabel coin;
        public UILabel food;
        public UILabel exp;
        /// <summary>
        /// True only when this clear raised clearAreaId; it is passed to Manager.OnGameClear after
        /// a successful sync.
        /// </summary>
        private bool _clearAreaDialogOpen = false;
        private GameObject _eggSpacePath;
        /// <summary>
        /// Captured once, so every EggAlignment call centres the row from the same origin and not
        /// from the previous shift.
        /// </summary>
        private Vector3 _eggSpaceBasePos;

        const int MAX_ITEM_COUNT = 10;
        private const string GRID_PATH = "center/itemSpace/Grid";
        private UIGrid _listGrid = null;

        bool gameClear = false;

        [SerializeField] private UISprite _arrow;
        public bool lvUpFlag = false;
        public bool areaClearFlag = false;
        [SerializeField] private UILabel itemNothing;
        [SerializeField] private UILabel eggNothing;
        /// <summary>
        /// Blocks repeated OK presses while a sync is pending; the callback clears it on both
        /// success and failure.
        /// </summary>
        bool sendDataBusy = false;

        void Awake()
        {
            instance = this;
            // Both lookups use fixed child paths, so renaming those children in the prefab breaks
            // Awake with a null dereference.
            _eggSpacePath = transform.Find(EGG_SPACE_PATH).gameObject;
            _eggSpaceBasePos = _eggSpacePath.transform.localPosition;
            _arrow.gameObject.SetActive(false);
            GameObject gridObj = transform.Find(GRID_PATH).gameObject;
            _listGrid = gridObj.GetComponent<UIGrid>();
            lvUpFlag = false;
            areaClearFlag = false;
            sendDataBusy = false;
        }

        void Start()
        {
            gameClear = false;
        }

        public static void Initalize()
        {
            instance.gameObject.SetActive(true);
            SetData();
            // Old icons are removed before each alignment, so a second Initalize shows only the
            // current drops and does not stack them on the last battle's icons.
            instance.DelItem();
            instance.ItemAlignment();
            instance.DelEgg();
            instance.EggAlignment();
            instance.SetDropItem();
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BATTLE_BOSS);
        }

        private void OnDestroy()
        {
        }

        static void SetData()
        {
            BattleInfo battleInfo = Manager.instance.GetBattleInfo();

            instance.stage.text = string.Format(Localization.Get("BattleBossEndStage"), battleInfo.battleAreaInfoData.areaId);
            instance.coin.text = string.Format(VL_FORMAT, Util.ReplaceValueData(DropItem.coin));
            instance.food.text = string.Format(VL_FORMAT, Util.ReplaceValueData(DropItem.food));
            instance.exp.text = string.Format(VL_FORMAT, Util.ReplaceValueData(battleInfo.masterBattleAreaInfo.exp));
        }
        private void SetDropItem()
        {
            // A missing storage list is created only for the merge; if it is still empty
            // afterwards, it is set back to null, so "no eggs" keeps its null form.
            if (DApiReceiverData.playerData.havingStorageEggs == null)
            {
                DApiReceiverData.playerData.havingStorageEggs = new List<int>();
            }
            foreach (int egg in DropItem.eggs)
            {
                DApiReceiverData.playerData.havingStorageEggs.Add(egg);
            }
            // This label reflects only this battle's eggs, not what is already in storage.
            if (DropItem.eggs.Count == 0)
            {
                eggNothing.enabled = true;
            }
            else
            {
                eggNothing.enabled = false;
            }
            if (DApiReceiverData.playerData.havingStorageEggs.Count == 0)
            {
                DApiReceiverData.playerData.havingStorageEggs = null;
            }

            //宝物格納処理
            if (DApiReceiverData.playerData.havingStorageTreasures == null)
            {
                DApiReceiverData.playerData.havingStorageTreasures = new List<MapItemData>();
            }
            MapItemData _treasure;
            foreach (int itemId in DropItem.treasures)
            {
                // Each treasure id becomes its own record with viewCnt 0, so two drops of the same
                // id give two entries.
                _treasure = new MapItemData();
                _treasure.masterId = itemId;
                _treasure.viewCnt = 0;
                DApiReceiverData.playerData.havingStorageTreasures.Add(_treasure);
            }
            if (DApiReceiverData.playerData.havingStorageTreasures.Count == 0)
            {
                DApiReceiverData.playerData.havingStorageTreasures = null;
            }

            //石格納処理
            for (int i = 0; i < DApiReceiverData.masterStones.Length; i++)
            {
                StoneData dataItem = DApiReceiverData.playerData.stoneData[i];
                for (int j = 0; j < dataItem.stoneDetail.Length; j++)
                {
                    StoneDetailData dataStone = dataItem.stoneDetail[j];

                    // Adds the dropped amount to the detail with the matching id and stops at the
                    // first match. For example, a detail with mStoneID 3 and count 2 plus a drop
                    // of {3: 4} gives 6.
                    foreach (KeyValuePair<int, int> stone in DropItem.stones)
                    {
                        if (stone.Key == dataStone.mStoneID)
                        {
                            Debug.Log("石追加 mStoneID:" + dataStone.mStoneID + ", count:" + dataStone.count + "+1");
                            dataStone.count += stone.Value;
                            break;
                        }
                    }
                }
            }

            //アイテム格納処理
            foreach (KeyValuePair<int, int> item in DropItem.items)
            {
                // Item ids are 1-based, so id k is stored in having[k - 1]; for example, id 1 goes
                // to having[0].
                DApiReceiverData.playerData.itemData.having[item.Key - 1].value += item.Value;
            }

            //NOTHING文字処理
            if (DropItem.items.Count == 0 && DropItem.treasures.Count == 0 && DropItem.stones.Count == 0)
            {
                itemNothing.enabled = true;
            }
            else
            {
                itemNothing.enabled = false;
            }

            BattleInfo battleInfo = Manager.instance.GetBattleInfo();
            DApiReceiverData.playerData.statusInfo.coins += DropItem.coin;    //コイン付加
            DApiReceiverData.playerData.statusInfo.foods += DropItem.food;    //フード付加
            // The level-up check compares the old and new totals, so it has to run before totalExp
            // is raised below.
            if (MainPlayer.DecisionLvUp(DApiReceiverData.playerData.totalExp, DApiReceiverData.playerData.totalExp + battleInfo.masterBattleAreaInfo.exp))
            {
                MainPlayer.SetLvUp(true);
                lvUpFlag = true;
            }

            DApiReceiverData.playerData.totalExp += battleInfo.masterBattleAreaInfo.exp;   //EXP付加
            // Area ids are 1-based here too; area 5 updates battleAreaInfoDatas[4].
            DApiReceiverData.playerData.battleAreaInfoDatas[battleInfo.battleAreaInfoData.areaId - 1].clearCnt++;

            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.AREA_CLEAR, battleInfo.battleAreaInfoData.areaId);
            _clearAreaDialogOpen = false;
            // Only a first clear moves progress forward. With clearAreaId 4, clearing area 5 sets
            // it to 5 and raises both flags, while replaying area 3 leaves all three unchanged.
            if (DApiReceiverData.playerData.clearAreaId < battleInfo.battleAreaInfoData.areaId)
            {
                areaClearFlag = true;
                DApiReceiverData.playerData.clearAreaId = battleInfo.battleAreaInfoData.areaId; //クリアしたエリアの番号をセットする
                _clearAreaDialogOpen = true;
                // Records the new best area in Tapjoy cohort slot 1, for example "ClearArea:5".
                TapjoyUnity.Tapjoy.SetUserCohortVariable(1, string.Format("ClearArea:{0}" , DApiReceiverData.playerData.clearAreaId));
            }
        }

        /// <summary>
        /// Items, treasures and stones share one index, so icon names run 1..n across all three
        /// kinds in that order before the grid lays them out.
        /// </summary>
        private void ItemAlignment()
        {
            int index = 0;
            foreach (KeyValuePair<int,int> item in DropItem.items)
            {
                GameObject _linkButton = Instantiate(Resources.Load("Prefab/Battle/RewardItmeIcon")) as GameObject;
                RewardItmeIcon _rewardItem = _linkButton.GetComponent<RewardItmeIcon>();
                _linkButton.name = string.Format("{0}", index + 1);
                _linkButton.transform.parent = instance._listGrid.gameObject.transform;
                _linkButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                _linkButton.transform.localRotation = Quaternion.identity;
                _linkButton.transform.localScale = new Vector3(ITEM_SCALE, ITEM_SCALE, 1f);

                bool newRefer = true;
                // An item counts as new only if its referCount was 0 before this battle; the count
                // is raised right after the icon is set up.
                if (DApiReceiverData.playerData.playerViewManege.battleItems[item.Key - 1].referCount > 0)
                {
                    newRefer = false;
                }
                _rewardItem.Initalize(item.Key, item.Value, newRefer);
                index++;
                DApiReceiverData.playerData.playerViewManege.battleItems[item.Key - 1].referCount++;
            }
            foreach (int treasure in DropItem.treasures)
            {
                GameObject _linkButton = Instantiate(Resources.Load("Prefab/Battle/RewardTreasureIcon")) as GameObject;
                RewardTreasureIcon _treasureItem = _linkButton.GetComponent<RewardTreasureIcon>();
                _linkButton.name = string.Format("{0}", index + 1);
                _linkButton.transform.parent = instance._listGrid.gameObject.transform;
                _linkButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                _linkButton.transform.localRotation = Quaternion.identity;
                _linkButton.transform.localScale = new Vector3(ITEM_SCALE, ITEM_SCALE, 1f);
                _treasureItem.Initalize(treasure);
                index++;
            }
            foreach (KeyValuePair<int, int> stone in DropItem.stones)
            {
                GameObject _linkButton = Instantiate(Resources.Load("Prefab/Battle/RewardStoneIcon")) as GameObject;
                RewardStoneIcon _stoneItem = _linkButton.GetComponent<RewardStoneIcon>();
                _linkButton.name = string.Format("{0}", index + 1);
                _linkButton.transform.parent = instance._listGrid.gameObject.transform;
                _linkButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                _linkButton.transform.localRotation = Quaternion.identity;
                _linkButton.transform.localScale = new Vector3(ITEM_SCALE, ITEM_SCALE, 1f);
                _stoneItem.Initalize(stone.Key, stone.Value);
                index++;
            }

            _listGrid.Reposition();
        }
        /// <summary>
        /// Each icon is placed from the loop counter, so the icons queued for destruction by DelEgg
        /// do not shift the new row.
        /// </summary>
        private void EggAlignment()
        {
            int count = 0;
            int width = 0;
            foreach (int egg in DropItem.eggs)
            {
                GameObject _eggIcon = Instantiate(Resources.Load("Prefab/Battle/RewardEggIcon")) as GameObject;
                RewardEggIcon _rewardEgg = _eggIcon.GetComponent<RewardEggIcon>();
                _eggIcon.name = string.Format("{0}", count + 1);
                _eggIcon.transform.parent = _eggSpacePath.transform;
                _eggIcon.transform.localRotation = Quaternion.identity;
                _eggIcon.transform.localScale = new Vector3(EGG_SCALE, EGG_SCALE, 1f);

                bool newRefer = true;
                // The eggs list can repeat an id, and the referCount increments run in a separate
                // loop afterwards, so two copies of an egg never seen before both show as new.
                if (DApiReceiverData.playerData.playerViewManege.eggs[egg - 1].referCount > 0)
                {
                    newRefer = false;
                }
                _rewardEgg.Initalize(egg, newRefer);

                // The x offset is count × (icon width + SPACE); with 100-wide icons, the positions
                // are 0, 120 and 240.
                int posX = count * _rewardEgg.GetWidth() + (count * SPACE);
                width += _rewardEgg.GetWidth();
                _eggIcon.transform.localPosition = new Vector3(posX, 0f, 0f);

                count++;
            }
            foreach (int egg in DropItem.eggs)
            {
                DApiReceiverData.playerData.playerViewManege.eggs[egg - 1].referCount++;
            }

            // Total width is n icon widths plus (n − 1) gaps. For three 100-wide eggs, that is 300
            // + 40 = 340, and the row moves left by 170. With no eggs, the gap count is clamped to
            // 0, so there is no shift.
            int eggSpacing = DropItem.eggs.Count - 1;
            if (eggSpacing < 0)
            {
                eggSpacing = 0;
            }
            width += eggSpacing * SPACE;

            Vector3 originalPosition = _eggSpaceBasePos;
            // This shift starts from the position saved in Awake, so each call centres the row
            // afresh.
            _eggSpacePath.transform.localPosition = new Vector3(originalPosition.x - (width / 2), originalPosition.y, originalPosition.z);
        }

        /// <summary>
        /// Destroy is deferred until the end of the frame. The children are detached first, so
        /// Reposition later in the same frame does not count them.
        /// </summary>
        void DelItem()
        {
            for (int i = 0; i < _listGrid.transform.childCount; i++)
            {
                GameObject itemObj = _listGrid.transform.GetChild(i).gameObject;
                Destroy(itemObj);
            }
            _listGrid.transform.DetachChildren();
        }

        /// <summary>
        /// The icons are destroyed at the end of the frame and are not detached, so they stay as
        /// children until then.
        /// </summary>
        void DelEgg()
        {
            for (int i = 0; i < _eggSpacePath.transform.childCount; i++)
            {
                GameObject eggObj = _eggSpacePath.transform.GetChild(i).gameObject;
                Destroy(eggObj);
            }
        }

        public void ButtonMessageReceiver(string buttonName)
        {
            // Any open dialog swallows every button press on this screen.
            if (Dialog.BusyDialog())
            {
                return;
            }

            switch (buttonName)
            {
                case "OK":
                    if (sendDataBusy)
                    {
                        return;
                    }
                    sendDataBusy = true;
                    instance.gameClear = true;
                    NowLoading.SetLoadingDragon(true);
                    // The handler is attached before the request starts and removes itself in the
                    // callback; sendDataBusy keeps it from being attached twice.
                    BackgroundTask.GeneralServerDataEnd += CallbackGeneralServerData;
                    BackgroundTask.GeneralServerData();
                    break;

                default:
                    break;
            }
        }
        void CallbackGeneralServerData(bool result)
        {
            BackgroundTask.GeneralServerDataEnd -= CallbackGeneralServerData;
            sendDataBusy = false;
            NowLoading.SetLoadingDragon(false);
            if (result)
            {
                // On success, control passes to Manager with the new-area flag, and the screen
                // hides itself.
                Manager.instance.OnGameClear(_clearAreaDialogOpen);
                gameObject.SetActive(false);
            }
            else
            {
                // Because sendDataBusy was already reset, the player can press OK again to retry
                // the sync.
                SetNetErrorDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("NetworkTitle"), Localization.Get("TryAgainReceptionText"));
            }
        }
        private void SetNetErrorDinalog(Dialog.ICON_TYPE type, string title, string ward)
        {
            GameObject dialog = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
            // The error dialog is placed under this screen's parent, not under the screen itself.
            Dialog.SetDialogPostion(dialog, gameObject.transform.parent.gameObject.transform);
            dialog.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.BATTLE, null, true, "OK");
        }

        void CheckTutorial()
        {
            if (TutorialController.InTutorialNow())
            {
                _arrow.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Outside a tutorial, the arrow is always hidden whatever b is.
        /// </summary>
        public void SetTutorialArrow(bool b)
        {
            if (!TutorialController.InTutorialNow())
            {
                _arrow.gameObject.SetActive(false);
                return;
            }
            _arrow.gameObject.SetActive(b);
        }
    }
}
