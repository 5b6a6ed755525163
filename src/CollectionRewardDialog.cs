/*
 * Shows the detail dialog for one collection reward: its title, its description, a have/max count
 * with a progress bar, a tile per required dinosaur, and a button chosen by the reward flag passed
 * in. Initalize stores the reward and flag and starts ShowRewardList. ShowRewardList spreads its
 * work across several frames with yield return null, builds the tiles through AddRewardList and
 * finally turns the required dinosaurs' New flags into View. Only the close button is handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DinosaurLib;

public class CollectionRewardDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Collection/CollectionRewardDialog";

    public UILabel title;
    public UILabel haveNumber;
    public UILabel maxNumber;
    public UILabel description;
    public UIProgressBar progressBar;
    public GameObject btn1;
    public GameObject btn2;

    public GameObject noneItem;
    public UISprite noneBtn;
    public UILabel noneRewardJewel;

    [SerializeField]
    private UIGrid grid;

    private MasterCollectionReward _master;
    /// <summary>
    /// Reward flag from the caller, compared with CollectionRewardRewardFlag.NONE and GOT to pick
    /// which button to show.
    /// </summary>
    private int _collectionReward;

    /** コンストラクタ */
    public CollectionRewardDialog()
    {
    }
    #region 初期設定
    public void Initalize(MasterCollectionReward master, int collectionReward)
    {
        _master = master;
        _collectionReward = collectionReward;

        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);

        SetAnchorCamera(Page_Kind.MAIN);

        StartCoroutine(ShowRewardList());
    }
    /**
     * 報酬内容のリストアップと初期位置の調整
     */
    private IEnumerator ShowRewardList()
    {
        // 報酬受け取りボタンの非表示
        btn1.SetActive(false);
        // Both buttons start hidden; at most one is turned back on below, and any other flag value
        // leaves both hidden.
        btn2.SetActive(false);

        title.text = _master.title;

        MasterDinosaur[] dinosaurMasters = DApiReceiverData.dinosaurMasters;
        int[] dc = DApiReceiverData.playerData.dinosaurCollections;
        
        yield return null;

        RewardViewNeedDragon rvnd = DApiReceiverData.playerData.collectionRewardViewNeedDragon[_master.id - 1];

        yield return null;

        // 詳細情報
        description.text = _master.info;

        // タイトル
        int max = _master.needDragons.Length;
        int have = 0;
        int dragonLvl = 0;
        for (int i = 0; i < _master.needDragons.Length; ++i)
        {
            // A requirement counts only when the dinosaur is owned (level above 0) and its level
            // is at least the required level, e.g. owned 2 against a required 3 does not count.
            dragonLvl = dc[_master.needDragons[i].dragonId - 1];
            if (0 < dragonLvl && _master.needDragons[i].level <= dragonLvl)
            {
                have++;
            }
        }
        haveNumber.text = have.ToString();
        maxNumber.text = max.ToString();

        // Casting both to float gives a fraction from 0 to 1, e.g. 2 of 5 gives 0.4.
        float progress = (float)have / (float)max;
        progressBar.value = progress;

        if (_collectionReward == (int)CollectionRewardRewardFlag.NONE) {
            noneRewardJewel.text = _master.rewardJewel.ToString();
            // Centres the jewel group in the button: the label's right edge is its x plus its
            // width, and half of the button width left over becomes the x offset, e.g. width 200,
            // label x 40 and size 60 give (200 - 100) / 2 = 50.
            float offset = (noneBtn.width - (noneRewardJewel.transform.localPosition.x + noneRewardJewel.localSize.x)) / 2f;
            noneItem.transform.localPosition = new Vector3(offset, noneItem.transform.localPosition.y, noneItem.transform.localPosition.z);

            btn1.SetActive(true);
        } else if (_collectionReward == (int)CollectionRewardRewardFlag.GOT) {
            btn2.SetActive(true);
        }

        yield return null;

        int index = 0;
        foreach (MasterCollectionRewardNeedDragon masterNeedDragon in _master.needDragons)
        {
            // 表示物の作成
            MasterDinosaur m = dinosaurMasters.Where(x => x.id == masterNeedDragon.dragonId).First();
            RewardNeedDragon n = rvnd.needDragon.Where(x => x.dragonId == masterNeedDragon.dragonId).First();
            AddRewardList(m, masterNeedDragon, dc[masterNeedDragon.dragonId - 1], n);

            // The grid is repositioned after every tile, and the scroll view is reset after the
            // first tile and once more after the loop.
            grid.Reposition();
            if (index == 0)
            {
                UIScrollView scrollView = grid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>();
                scrollView.ResetPosition();
            }
            index++;
        }
        grid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();

        // New flags are cleared only after the tiles are built, so the tiles still show their New
        // badges this time.
        for (int i = 0; i < rvnd.needDragon.Length; ++i)
        {
            if (rvnd.needDragon[i].state == (int)NewState.New)
            {
                rvnd.needDragon[i].state = (int)NewState.View;
            }
        }
    }
    /**
     * 報酬リストに表示物を追加する
     */
    private void AddRewardList(MasterDinosaur masterDinosaur,
                               MasterCollectionRewardNeedDragon masterNeedDragon,
                               int dinosaurCollection,
                               RewardNeedDragon rnd)
    {
        // Loads the tile prefab on each call and parents it under the grid so that Reposition lays
        // it out.
        GameObject item = (GameObject)Instantiate(Resources.Load(CollectionRewardDItem.PREFAB_PATH));
        item.transform.parent = grid.gameObject.transform;
        item.name = "List" + string.Format("{0:d3}", masterDinosaur.id);
        item.transform.localPosition = Vector3.zero;
        // Tiles are enlarged to 1.25 in x and y within the grid.
        item.transform.localScale = new Vector3(1.25f, 1.25f);
        item.transform.localRotation = Quaternion.identity;

        CollectionRewardDItem script = item.GetComponent<CollectionRewardDItem>();
        script.Initalize(masterDinosaur, masterNeedDragon, dinosaurCollection, rnd);
    }
    #endregion

    #region ハンドラ
    /**
     * ダイアログボタンハンドラ
     */
    public void ButtonMessageReceiver(string buttonName)
    {
        if (Dialog.BusyDialog())
        {
            return;
        }

        switch (buttonName)
        {
            case "close":
                // Only "close" is handled; any other button name does nothing.
                this.CloseDialog();
                break;
        }
    }
    #endregion
}
