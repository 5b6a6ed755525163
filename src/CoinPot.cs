/*
 * Runs a coin pot, a map building that fills with coins over time up to a capacity, which the
 * player collects by tapping it. Init restores its state from CoinPotData as built, under
 * construction or upgrading. Each FixedUpdate then accrues coins, advances the progress bar, swaps
 * to the second construction model at half time and shows the exp balloon once the build time has
 * passed. A tap goes through NyOnMouseUp to MSetStatus, which finishes the build, collects coins
 * or opens the menu. Upgrade starts a move with the larger footprint, which MDoneMove commits
 * through SetUpgrade and MCancelMove reverts through CancelUpgrade.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using DinosaurLib;

public class CoinPot : ObjectCollider
{
    public CoinPotData cData;
    public MasterCoinPot cMaster;

    /// <summary>
    /// The money balloon appears once stored coins reach a third of capacity. The exp balloon
    /// appears when construction time is over and the build is not yet finished.
    /// </summary>
    public GameObject goMoneyBalloon;
    public GameObject goProgressBar;
    public GameObject goExpBalloon;

    // DinosaurProgressBar スクリプト
    private DinosaurProgressBar cProgressBar;
    // アップグレードの移動中かどうか
    private bool boUpgradeMove = false;

    /// <summary>
    /// This float accumulator keeps fractional per-frame gains, because whole coins alone would
    /// lose them.
    /// </summary>
    private float __fSavingCoins;
    private float fSavingCoins
    {
        get
        {
            return __fSavingCoins;
        }
        set
        {
            __fSavingCoins = value;
            // Every write mirrors a truncated copy into the saved data, so 12.9 accrued coins are
            // stored as 12.
            cData.savingCoin = (int)value;
        }
    }

    /// <summary>
    /// キャッシュ
    /// </summary>
    protected virtual void Awake()
    {
        // 進捗状況表示
        cProgressBar = goProgressBar.GetComponent<DinosaurProgressBar>();
    }

    /// <summary>
    /// コインツボの初期化処理
    /// </summary>
    public override void Init(ref MapObjectData data)
    {
        cData = (CoinPotData)data;
        cMaster = DApiReceiverData.masterCoinPotLists[cData.masterId - 1];

        // The seed comes from the stored integer, so any fraction accrued before saving is not
        // restored.
        fSavingCoins = cData.savingCoin;

        GameObjectList.coinPot.Add(transform.parent.gameObject);

        // 建設中(アップグレード)
        if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE)
        {
            // アップグレード先のマスの数
            int nextSqureSize = DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].squareSize;
            // While an upgrade is under way, the footprint already uses the upgrade target's
            // square size.
            transform.localScale = new Vector3((float)nextSqureSize, 0.1f, (float)nextSqureSize);
            // If CurrentPlayer.IsPlayer() is false, the graphics are replaced by the target prefab
            // instead of showing a progress bar.
            if (!CurrentPlayer.IsPlayer())
            {
                Destroy(traGraphicsRoot.Find("graphics").gameObject);
                GameObject clone = (GameObject)Instantiate(UnityEngine.Resources.Load(DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].prefabPath));
                clone.name = "graphics";
                clone.transform.parent = traGraphicsRoot;
                clone.transform.localPosition = new Vector3(0, 0, 0);
                clone.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                SetProgressBarSize(nextSqureSize);
                goProgressBar.SetActive(true);
            }

            // The graphics are scaled by the ratio of the two sizes, so going from 2 squares to 3
            // gives 1.5.
            float scale = ((float)nextSqureSize / (float)cMaster.squareSize);
            traGraphicsRoot.Find("graphics").localScale = Vector3.one * scale;
        }
        // 建設中
        else if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
        {
            // The ratio of elapsed seconds to buildTime picks the model stage: with buildTime 600
            // and 200 seconds elapsed the ratio is 0.33, which selects the first stage.
            float elapseTime = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;
            float buildingRatio = elapseTime / (float)cMaster.buildTime;
            if (buildingRatio < 0.5f)
                eBuildingStage = BuildingStage.STATE_1ST;
            else
                eBuildingStage = BuildingStage.STATE_2ND;

            // Construction graphics and the progress bar are set up only when
            // CurrentPlayer.IsPlayer() is true.
            if (CurrentPlayer.IsPlayer())
            {
                transform.localScale = new Vector3((float)cMaster.squareSize, 0.1f, (float)cMaster.squareSize);
                SetProgressBarSize(cMaster.squareSize);
                goProgressBar.SetActive(true);

                Destroy(traGraphicsRoot.Find("graphics").gameObject);

                BuildingGraphics(cMaster.squareSize);
            }
        }
        // 建設以後
        else
        {
            transform.localScale = new Vector3((float)cMaster.squareSize, 0.1f, (float)cMaster.squareSize);
        }
        transform.parent.name = cMaster.name;

        // Pots under initial construction earn nothing, while pots that are upgrading keep
        // earning.
        if (cData.status != MapObjectStatus.BUILD_IN_PROGRESS)
        {
            StartCoroutine(CalcRestartCoin());
        }
    }

    /// <summary>
    /// This cached value is read by FixedUpdate for progress, and it is refreshed only where
    /// GetRequiredTime is called: in SetIcons, MDoneShopping and SetUpgrade.
    /// </summary>
    float fRequiredTime = 0;
    /// <summary>
    /// 建設(アップグレード)に必要な時間を返します
    /// </summary>
    /// <returns>建設(アップグレード)に必要な時間</returns>
    float GetRequiredTime()
    {
        // An upgrade uses the target master's buildTime, and otherwise the current master's
        // buildTime, looked up by id minus one.
        fRequiredTime = cData.status == MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE ? (float)DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].buildTime : (float)DApiReceiverData.masterCoinPotLists[cMaster.id - 1].buildTime;
        return fRequiredTime;
    }

    /// <summary>
    /// アクティブ化されたとき
    /// </summary>
    protected virtual void OnEnable()
    {
        StartCoroutine(SetIcons());
        FlashIfActive();
    }

    /// <summary>
    /// A binary value of 0 marks that the object has never been disabled, and SetIcons checks for
    /// it before crediting offline time.
    /// </summary>
    DateTime backgroundTime = DateTime.FromBinary(0);
    void OnDisable()
    {
        // The moment of disabling is recorded so that SetIcons can credit the seconds spent
        // disabled when the object is enabled again.
        backgroundTime = DinoDateTime.GetDinosaurPstTime();
    }

    void OnApplicationPause(bool pause)
    {
        // On resume from pause, coins are credited for the time away, except during initial
        // construction.
        if(pause == false && cData.status != MapObjectStatus.BUILD_IN_PROGRESS)
        {
            StartCoroutine(CalcRestartCoin());
        }
    }

    /// <summary>
    /// アイコンの制御
    /// </summary>
    IEnumerator SetIcons()
    {
        // 表示できるまで1フレーム待つ
        yield return 0;

        // All three indicators are hidden first and then switched back on only as the current
        // state requires.
        goMoneyBalloon.active = false;
        goExpBalloon.active = false;
        goProgressBar.SetActive(false);

        if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE || cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
        {
            float Time = (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;
            GetRequiredTime();

            // The bar is shown while building time remains, and the exp balloon is shown once it
            // has run out.
            if (Time < fRequiredTime)
            {
                goProgressBar.SetActive(true);
            }
            else
            {
                goExpBalloon.active = true;
            }
        }

        // Coins accrue for the seconds between OnDisable and now, at the same rate used by
        // AddCoin.
        if (backgroundTime.ToBinary() != 0 && cData.status != MapObjectStatus.BUILD_IN_PROGRESS)
        {
            AddCoin((float)(DinoDateTime.GetDinosaurPstTime() - backgroundTime).TotalSeconds);
        }
    }

    /// <summary>
    /// ProgressBarのサイズ調整
    /// </summary>
    public void SetProgressBarSize(int mathSize)
    {
        // The bar is mathSize*200/3 wide and 44 high, and it is shifted left by half that width:
        // size 3 gives a width of 200 and an x offset of -100.
        cProgressBar.Init(new Vector2((mathSize * 200.0f) / 3.0f, 44), 0.0f, DinosaurProgressBar.PROGRESSBAR_COLOR.GREEN);
        Vector3 pos = new Vector3(-(mathSize * 200.0f) / 6.0f, goProgressBar.transform.localPosition.y, goProgressBar.transform.localPosition.z);
        goProgressBar.transform.localPosition = pos;
    }

    /// <summary>
    /// 再開時の現在コイン量計算処理
    /// </summary>
    IEnumerator CalcRestartCoin()
    {
        // Polls once per frame until DinoDateTime.getFlag is set, and only then reads the restart
        // delta.
        while (DinoDateTime.getFlag == false)
        {
            yield return 0;
        }

        AddCoin(DinoDateTime.GetDeltaRestartTime());
    }

    void AddCoin(float deltaTime)
    {
        // rate is per minute, because deltaTime is in seconds: rate 30 over 10 seconds adds 5
        // coins, and the total is then clamped to coinCapacity.
        fSavingCoins += cMaster.rate * deltaTime / 60.0f;
        if (fSavingCoins > cMaster.coinCapacity)
            fSavingCoins = cMaster.coinCapacity;
    }

    protected virtual void FixedUpdate()
    {
        // Nothing accrues in the shop state or during initial construction, but pots that are
        // upgrading keep filling.
        if (eState != State.STATE_SHOP && cData.status != MapObjectStatus.BUILD_IN_PROGRESS)
        {
            AddCoin(Time.deltaTime);
        }

        // Balloonを出すかチェック
        if (goExpBalloon.active == false && goMoneyBalloon.active == false)
        {
            // The threshold compares the integer savingCoin with a third of capacity, so a
            // capacity of 300 raises the balloon at 100.
            if (cData.savingCoin >= cMaster.coinCapacity / 3.0f)
            {
                goMoneyBalloon.active = true;
            }
        }

        if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE || cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
        {
            // Progress is elapsed time over required time: with 600 required and 150 left, the bar
            // reads 0.75.
            float leftTime = fRequiredTime - (float)(DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime).TotalSeconds;

            cProgressBar._finishProgress = (fRequiredTime - leftTime) / fRequiredTime;

            // 2段階目のモデルに切り替える
            if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS && cProgressBar._finishProgress > 0.5 && eBuildingStage == BuildingStage.STATE_1ST)
            {
                // The stage check means the model switches only once, on the first step past half
                // progress.
                eBuildingStage = BuildingStage.STATE_2ND;
                BuildingGraphics(cMaster.squareSize);
            }

            // 建設時間を超えていたら
            if (leftTime <= 0)
            {
                // Once time is up, the exp balloon replaces the money balloon, and the bar is
                // reset and hidden.
                if (goExpBalloon.active == false)
                {
                    goExpBalloon.active = true;
                    goMoneyBalloon.active = false;
                }
                if (goProgressBar.active == true)
                {
                    cProgressBar._finishProgress = 0;
                    goProgressBar.SetActive(false);
                }
            }
        }
    }

    public override void MSetStatus(ObjectCollider.State state)
    {
        switch (state)
        {
            // During construction, a tap finishes the build if the exp balloon is shown, collects
            // if the money balloon is shown, and otherwise opens the menu. Outside construction, a
            // tap with the money balloon shown collects and then puts the selected object to
            // sleep.
            case ObjectCollider.State.STATE_SELECTED:
                // 建設中の場合
                if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE || cData.status == MapObjectStatus.BUILD_IN_PROGRESS)
                {
                    if (goExpBalloon.active)
                    {
                        FinishBuilding();
                    }
                    else if (goMoneyBalloon.active)
                    {
                        MCollect();
                    }
                    else
                    {
                        MSelectObject();
                    }
                }
                else if (goMoneyBalloon.active)
                {
                    MCollect();
                    goSelectedObject.GetComponent<ObjectCollider>().MSleepObject();
                }
                else
                {
                    MSelectObject();
                }

                // The stage director is stopped after every selection, whichever branch ran.
                goStageDirector.SendMessage("StopStageDirector");

                break;
        }
    }

    public void MCollect()
    {
        if (goSelectedObject == null) { //ゲームを終了後再開するとselectedをnullとしてMCollect呼ばれていたので対応
            goSelectedObject = gameObject;
        }
        // Collecting is skipped while the selected object is being moved, shopped, moving a
        // dinosaur or planting a seed, or while the path is being edited.
        if (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE &&
            goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP &&
            goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR &&
            goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED &&
            StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT

            )
        {
            //コイン貯金0以下でMCollectが呼ばれた場合におかしくなる対応
            if (cData.savingCoin > 0)
            {
                // The splash and both goal checks use the integer savingCoin, and the second goal
                // receives that amount as a long.
                MakeSplash(RewardType.TYPE_COIN, cData.savingCoin, 1);

                // コインツボからの回収を更新する
                GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_COINPOT_COLLECT, cMaster.id, 1);
                // べつころを更新する
                GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.COLLECT_JUST_COIN_FROM_COINPOT, cMaster.id, (long)cData.savingCoin);

                // The coins are credited and then the accumulator is zeroed, which also zeroes
                // cData.savingCoin through the property.
                DApiReceiverData.playerData.statusInfo.coins += cData.savingCoin;
                fSavingCoins = 0.0f;
                goMoneyBalloon.active = false;
            }
        }

    }

    public void FinishBuilding()
    {
        if (goSelectedObject == null)
        {
            goSelectedObject = this.gameObject;
        }

        // アップグレード
        if (cData.status == MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE)
        {
            // For an upgrade, masterId and cMaster switch to the target first, so the exp, goal,
            // prefab and later sale all use the upgraded master.
            cData.masterId = cMaster.upgradeId;
            cMaster = DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1];
        }

        DApiReceiverData.playerData.totalExp += cMaster.exp;
        MakeSplash(RewardType.TYPE_EXP, cMaster.exp, 1);

        // コインツボ建設個数(現在進行形を除く)を更新する
        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_COINPOT, cMaster.id, 1);

        // After this status change, FixedUpdate and SetIcons no longer treat the pot as under
        // construction.
        cData.status = MapObjectStatus.BUILD_ENDED;

        // The final prefab replaces the graphics at unit scale, which also drops the upgrade ratio
        // that was applied to the old graphics.
        Destroy(traGraphicsRoot.Find("graphics").gameObject);

        GameObject clone = (GameObject)Instantiate(UnityEngine.Resources.Load(cMaster.prefabPath));
        clone.name = "graphics";
        clone.transform.parent = traGraphicsRoot;
        clone.transform.localPosition = new Vector3(0, 0, 0);
        clone.transform.localScale = new Vector3(1, 1, 1);

        goExpBalloon.active = false;
        goProgressBar.SetActive(false);

        //コインツボ選択
        MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectCoinPotObject(this));

    }

    protected override void NyOnMouseUp()
    {
        // Taps are ignored until the map objects have finished loading.
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }

        // Releasing a drag is not treated as a tap, and boIsDragged is reset at the end either
        // way.
        if (boIsDragged == false)
        {
            if (eState != ObjectCollider.State.STATE_MOVE &&
                eState != ObjectCollider.State.STATE_SHOP &&
                StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT
            )
            {
                // If another object is selected, this pot takes the selection only when that
                // object is not in a move, shop, dinosaur-move or seed-planting state.
                if (goSelectedObject != this.gameObject)
                {
                    if (goSelectedObject != null)
                    {
                        ObjectCollider selectedCollider = goSelectedObject.GetComponent<ObjectCollider>();
                        if (selectedCollider.eState != ObjectCollider.State.STATE_MOVE &&
                            selectedCollider.eState != ObjectCollider.State.STATE_SHOP &&
                            selectedCollider.eState != ObjectCollider.State.STATE_MOVE_DINOSAUR &&
                            selectedCollider.eState != ObjectCollider.State.STATE_PLANT_SEED &&
                            StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT
                        )
                        {
                            MSetStatus(State.STATE_SELECTED);
                        }
                    }
                    else
                    {
                        MSetStatus(State.STATE_SELECTED);
                    }
                }
                else
                {
                    MSetStatus(State.STATE_SELECTED);
                }
            }
        }
        boIsDragged = false;
    }

    public void MSellObject()
    {
        // The refund is half of coinsToBuy of the current master, which is the upgraded one after
        // an upgrade.
        MakeSplash(RewardType.TYPE_COIN, cMaster.coinsToBuy / 2, 1);

        DApiReceiverData.coinPotDataLists.Remove(cData);
        GameObjectList.coinPot.Remove(gameObject.transform.parent.gameObject);
        Destroy(transform.parent.gameObject);
        goSelectedObject = null;

        DApiReceiverData.playerData.statusInfo.coins += cMaster.coinsToBuy / 2;

        StageDirectorWithServer.MSelectedObject("map");

        // Destroy is deferred by Unity to the end of the frame, so transform can still be used for
        // this mapping.
        MappingObject(transform, MapData.ObjectType.NONE);

    }

    public override void MDoneMove()
    {
        // When the move came from Upgrade, the upgrade is committed, and charged, before the pot
        // is reselected at its new place.
        if (boUpgradeMove == true)
        {
            SetUpgrade();
        }

        MSelectObject();
        DeleteMovePlane();
        cData.posX = transform.parent.localPosition.x;
        cData.posZ = transform.parent.localPosition.z;
        DestroyPath();

        MappingObject(transform, MapData.ObjectType.COIN_POT);
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
    }

    public override void MCancelMove()
    {
        if (boUpgradeMove == true)
        {
            // Cancelling an upgrade move restores the current size before the base class cancels
            // the move.
            CancelUpgrade();
        }

        base.MCancelMove();
    }

    public override void MDoneShopping()
    {
        DeleteMovePlane();
        cData.posX = transform.parent.localPosition.x;
        cData.posZ = transform.parent.localPosition.z;
        cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
        // no is one more than the largest existing no, or 1 when the list is empty: existing
        // numbers 1, 2 and 5 give 6.
        cData.no = 1;
        cData.expandVer = 7;

        if (DApiReceiverData.coinPotDataLists.Count > 0)
        {
            cData.no = DApiReceiverData.coinPotDataLists.Select(e => e.no).Max() + 1;
        }

        DApiReceiverData.coinPotDataLists.Add(cData);
        GameObjectList.coinPot.Add(transform.parent.gameObject);

        // 建設開始
        if (cMaster.buildTime != 0)
        {
            cData.status = MapObjectStatus.BUILD_IN_PROGRESS;
            Destroy(traGraphicsRoot.Find("graphics").gameObject);
            eBuildingStage = BuildingStage.STATE_1ST;
            BuildingGraphics(cMaster.squareSize);
            SetProgressBarSize(cMaster.squareSize);
            goProgressBar.SetActive(true);
        }
        // 建設不要
        else
        {
            FinishBuilding();
        }

        MSelectObject();

        DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;

        EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.COINPOT, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy);

        DestroyPath();
        MappingObject(transform, MapData.ObjectType.COIN_POT);
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);

        // This refreshes fRequiredTime so that FixedUpdate measures progress against the new
        // build.
        GetRequiredTime();
    }

    public void Upgrade()
    {
        // アップグレード先のマスの数
        int nextSqureSize = DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].squareSize;

        // Upgrade charges nothing by itself; the target's price is deducted only when SetUpgrade
        // runs after the move is confirmed.
        MMoveObject(false);
        transform.localScale = new Vector3((float)nextSqureSize, 0.1f, (float)nextSqureSize);
        float scale = ((float)nextSqureSize / (float)cMaster.squareSize);
        traGraphicsRoot.Find("graphics").localScale = Vector3.one * scale;

        // boNoTouchOther takes the result of PositionCanPlace for the enlarged footprint.
        boNoTouchOther = PositionCanPlace();
        MakeMovePlane();
        boUpgradeMove = true;

        //コインツボ選択
        MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectCoinPotObject(this));
    }

    void SetUpgrade()
    {
        // The build clock restarts now, and the target's coinsToBuy is deducted and logged against
        // the current master id.
        cData.status = MapObjectStatus.BUILD_IN_PROGRESS_UPGRADE;
        cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
        SetProgressBarSize(DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].squareSize);
        goProgressBar.SetActive(true);
        boUpgradeMove = false;

        DApiReceiverData.playerData.statusInfo.coins -= DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].coinsToBuy;

        EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.COINPOT, EnumEffectMeasureCategory2.UPGRADE, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, DApiReceiverData.masterCoinPotLists[cMaster.upgradeId - 1].coinsToBuy);

        GetRequiredTime();

    }

    void CancelUpgrade()
    {
        // Both the footprint and the graphics go back to the current master's size, undoing what
        // Upgrade enlarged.
        transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);
        traGraphicsRoot.Find("graphics").localScale = new Vector3(1f, 1f, 1f);

        boUpgradeMove = false;
    }
}
