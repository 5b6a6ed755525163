/*
 * Shows a progress dialog for one collection reward: title, description, a progress word, have/max
 * count and bar, the jewel amount and a tile per required dinosaur. Initalize stores the reward,
 * an optional callback and a root object, then starts ShowRewardList. ShowRewardList builds the
 * view over several frames, raises the stored completion count through UpdateCollectionRewardComp
 * and turns New flags into View. The callback is not run on close but from OnDestroy, and it
 * receives the root given to Initalize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DinosaurLib;

public class CollectionRewardProgDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Collection/CollectionRewardProgDialog";

    public UILabel title;
    public UILabel haveNumber;
    public UILabel maxNumber;
    public UILabel description;
    public UILabel info;
    public UIProgressBar progressBar;
    public GameObject btn1;

    public GameObject noneItem;
    public UISprite noneBtn;
    public UILabel noneRewardJewel;

    [SerializeField]
    private UIGrid grid;

    private MasterCollectionReward _master;
    /// <summary>
    /// Optional; run with _root when the dialog object is destroyed.
    /// </summary>
    private System.Action<GameObject> _callback;
    private GameObject _root;

    /** コンストラクタ */
    public CollectionRewardProgDialog()
    {
    }
    #region 初期設定
    public void Initalize(MasterCollectionReward master, System.Action<GameObject> callback = null, GameObject root = null)
    {
        _master = master;
        _callback = callback;
        _root = root;

        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_BUTTON);

        SetAnchorCamera(Page_Kind.MAIN);

        StartCoroutine(ShowRewardList());
    }
    /**
     * 報酬内容のリストアップと初期位置の調整
     */
    private IEnumerator ShowRewardList()
    {
        // Unlike the flag-based reward dialog, this button is shown unconditionally.
        btn1.SetActive(true);

        title.text = _master.title;

        MasterDinosaur[] dinosaurMasters = DApiReceiverData.dinosaurMasters;
        int[] dc = DApiReceiverData.playerData.dinosaurCollections;

        yield return null;

        // The view states are indexed by _master.id - 1, so reward ids are expected to start at 1.
        RewardViewNeedDragon rvnd = DApiReceiverData.playerData.collectionRewardViewNeedDragon[_master.id - 1];

        yield return null;

        // 詳細情報
        description.text = _master.info;
        info.text = Localization.Get("CollectionRewardProgressWord");

        // タイトル
        int max = _master.needDragons.Length;
        int have = 0;
        int dragonLvl = 0;
        for (int i = 0; i < _master.needDragons.Length; ++i)
        {
            dragonLvl = dc[_master.needDragons[i].dragonId - 1];
            // Met means owned (level above 0) and at or above the required level, e.g. owned 4
            // against a required 3 counts.
            if (0 < dragonLvl && _master.needDragons[i].level <= dragonLvl)
            {
                have++;
            }
        }
        haveNumber.text = have.ToString();
        maxNumber.text = max.ToString();

        // Fraction from 0 to 1 for the bar, e.g. 1 of 4 gives 0.25.
        float progress = (float)have / (float)max;
        progressBar.value = progress;

        noneRewardJewel.text = _master.rewardJewel.ToString();
        // Centres the jewel group: half of the button width left after the label's right edge
        // becomes the x offset.
        float offset = (noneBtn.width - (noneRewardJewel.transform.localPosition.x + noneRewardJewel.localSize.x)) / 2f;
        noneItem.transform.localPosition = new Vector3(offset, noneItem.transform.localPosition.y, noneItem.transform.localPosition.z);

        yield return null;

        int index = 0;
        foreach (MasterCollectionRewardNeedDragon masterNeedDragon in _master.needDragons)
        {
            // 表示物の作成
            MasterDinosaur m = dinosaurMasters.Where(x => x.id == masterNeedDragon.dragonId).First();
            RewardNeedDragon n = rvnd.needDragon.Where(x => x.dragonId == masterNeedDragon.dragonId).First();
            AddRewardList(m, masterNeedDragon, dc[masterNeedDragon.dragonId - 1], n);

            // The grid is repositioned after every tile, and the scroll view is reset after the
            // first tile and again after the loop.
            grid.Reposition();
            if (index == 0)
            {
                UIScrollView scrollView = grid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>();
                scrollView.ResetPosition();
            }
            index++;
        }
        grid.gameObject.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();

        // Raises the stored completion count for this reward to the current met count before the
        // New flags are cleared.
        UpdateCollectionRewardComp();
        
        // 全てのNewを見終わったので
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
        GameObject item = (GameObject)Instantiate(Resources.Load(CollectionRewardDItem.PREFAB_PATH));
        item.transform.parent = grid.gameObject.transform;
        item.name = "List" + string.Format("{0:d3}", masterDinosaur.id);
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = new Vector3(1.25f, 1.25f);
        item.transform.localRotation = Quaternion.identity;

        CollectionRewardDItem script = item.GetComponent<CollectionRewardDItem>();
        script.Initalize(masterDinosaur, masterNeedDragon, dinosaurCollection, rnd);
    }
    /// <summary>
    /// Recounts met requirements with the same rule as ShowRewardList and writes the count only
    /// when it is higher, so this method never lowers the stored value; e.g. stored 2 and counted 3
    /// stores 3, while counted 1 leaves 2.
    /// </summary>
    private void UpdateCollectionRewardComp()
    {
        int[] dc = DApiReceiverData.playerData.dinosaurCollections;
        int localComp = DApiReceiverData.playerData.collectionRewardComp[_master.id - 1];
        int confirmedComp = 0;
        int dragonLvl = 0;
        for (int i = 0; i < _master.needDragons.Length; ++i)
        {
            dragonLvl = dc[_master.needDragons[i].dragonId - 1];
            if (0 < dragonLvl && _master.needDragons[i].level <= dragonLvl)
            {
                confirmedComp++;
            }
        }
        if (localComp < confirmedComp)
        {
            DApiReceiverData.playerData.collectionRewardComp[_master.id - 1] = confirmedComp;
        }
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
                // Close only calls CloseDialog; the callback runs later from OnDestroy.
                Close();
                break;
        }
    }
    #endregion

    #region 終了処理
    /** ダイアログを閉じる */
    private void Close()
    {
        this.CloseDialog();
    }
    #endregion

    #region delete 終了処理
    /**
     * 終了処理
     */
    protected new void OnDestroy()
    {
        // new hides the base method, so base.OnDestroy is called explicitly before the callback
        // runs.
        base.OnDestroy();

        if (_callback != null)
        {
            _callback(_root);
        }
    }
    #endregion
}
