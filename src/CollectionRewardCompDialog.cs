/*
 * Shows the completion dialog for a collection reward, grants its jewels and plays a fireworks
 * effect. Initalize stores the reward and fills the labels. It marks the reward's required
 * dinosaurs as viewed, adds the jewels to the player's held data and records the claim, then
 * starts the EmitParticle coroutine. Pressing OKButton runs the close callback with the stored
 * reward and then closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionRewardCompDialog : Dialog
{
    public const string PREFAB_PATH = "Prefab/Collection/CollectionRewardCompDialog";

    public UILabel _subject;
    public UILabel _info;
    public UILabel _rewardWord;

    [SerializeField] private GameObject bg;

    /// <summary>
    /// Set at the end of Initalize and invoked with _master only from the OKButton branch.
    /// </summary>
    private System.Action<DinosaurLib.MasterCollectionReward> OnClose;
    private DinosaurLib.MasterCollectionReward _master;
    private const float FireworksDelay = 0.7f;	// 花火が開くまでの時間
    /** コンストラクタ */
    public CollectionRewardCompDialog()
    {
    }
    public void Initalize(DinosaurLib.MasterCollectionReward master, System.Action<DinosaurLib.MasterCollectionReward> close)
    {
        _master = master;

        SetAnchorCamera(Page_Kind.MAIN);

        // ShowReward runs before GetReward; both index player arrays by master.id - 1, so reward
        // ids are expected to start at 1.
        ShowReward(master);
        GetReward(master);

        OnClose = close;

        StartCoroutine(EmitParticle());
    }

    #region 報酬表示
    /** 報酬の表示 */
    private void ShowReward(DinosaurLib.MasterCollectionReward master)
    {
        _subject.text = Localization.Get("CollectionRewardCompSubject");
        _info.text = string.Format(Localization.Get("CollectionRewardCompInfo"), master.title);
        // The "{0:#,0}" format groups digits, e.g. 12345 shows as 12,345 in cultures that use
        // commas.
        _rewardWord.text = "" + string.Format("{0:#,0}", master.rewardJewel);

        // The view states are looked up by master.id - 1; an id of 0 or one past the array length
        // would throw.
        DinosaurLib.RewardViewNeedDragon rvnd = DinosaurLib.DApiReceiverData.playerData.collectionRewardViewNeedDragon[master.id - 1];
        for (int i = 0; i < rvnd.needDragon.Length; i++)
        {
            // Only New flags change to View; other states are left as they are, so running this
            // again changes nothing.
            if (rvnd.needDragon[i].state == (int)NewState.New)
            {
                rvnd.needDragon[i].state = (int)NewState.View;
            }
        }
    }
    /** 報酬の受け取り処理 */
    private void GetReward(DinosaurLib.MasterCollectionReward master)
    {
        // Adds the reward to the locally held jewel count and writes 2 into this reward's
        // collectionReward slot.
        DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels += master.rewardJewel;
        DinosaurLib.DApiReceiverData.playerData.collectionReward[master.id - 1] = 2;
        EffectMeasureManager.AddCollectionRewardData(master.id);
        EffectMeasureManager.AddJewelAddData(0, EffectMeasureManager.JewelAddKind.CollectionReward, master.rewardJewel);

        SdkEvent.CollectionReward(master.id);
        // Reports one collected reward for this master id to the goal checker.
        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.COLLECT_REWARD, master.id, 1);
    }
    #endregion

    #region ハンドラ
    /**
     * ダイアログボタンハンドラ
     */
    private void ButtonMessageReceiver(string val)
    {
        // Button presses are ignored while Dialog.BusyDialog() returns true.
        if (Dialog.BusyDialog())
        {
            return;
        }

        switch (val)
        {
            case "OKButton":
                 /** ここでコールバックを実行する */
                if (OnClose != null)
                    OnClose(_master);
                // The callback runs before CloseDialog is called.
                this.CloseDialog();
                break;
        }
    }
    #endregion

    /** パーティクルのエミット演出 */
    private IEnumerator EmitParticle()
    {
        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);

        List<GameObject> effectList = new List<GameObject>();
        GameObject effect = null;
        effect = Resources.Load("Prefab/Particle/LevelUpEffectAdventure") as GameObject;

        // The prefab is loaded first; no effect is created until FireworksDelay (0.7 s) has
        // passed.
        yield return new WaitForSeconds(FireworksDelay);

        int count = 1;
        foreach (Vector3 v in PARTICLE_POSITION)
        {
            GameObject tmpObj = GameObject.Instantiate(effect) as GameObject;
            // Effects are parented to bg's parent, so they sit beside the background rather than
            // under it.
            tmpObj.transform.parent = bg.transform.parent.gameObject.transform;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localPosition = v;
            tmpObj.name = string.Format("LevelUpEffect_{0}", count);
            effectList.Add(tmpObj);
            count++;
        }
        foreach (GameObject obj in effectList)
        {
            // A destroyed effect ends the whole sequence, not just that entry.
            if (obj == null)
            {
                break;
            }
            foreach (ParticleEmitter em in obj.GetComponentsInChildren<ParticleEmitter>())
            {
                em.Emit();
            }
            // Each effect fires 0.24 s after the previous one; e.g. with three positions the last
            // burst starts 0.48 s after the first.
            yield return new WaitForSeconds(0.24f);
        }
    }
}
