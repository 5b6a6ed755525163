/*
 * Runs a placed jewel mine that fills with jewels over time and pays them out when collected.
 * Init, or MDoneShopping after a purchase, derives capacityTime, the seconds one full load takes,
 * from the master record. FixedUpdate measures the time since cData.collectTime against it, moving
 * the progress bar until the money balloon appears. Selecting the mine while the balloon shows
 * runs MCollect, which adds jewelCapacity to the player's jewels and restarts the timer; otherwise
 * the mine is simply selected. Selection is shared through ObjectCollider.goSelectedObject, and
 * buying, moving and selling also update DApiReceiverData.jewelMineDataLists,
 * GameObjectList.jewelMine and the map footprint.
 */
using System.Collections;
using System.Linq;
using DinosaurLib;
using UnityEngine;

public class JewelMine : ObjectCollider
{
    public JewelMineData cData;

    public MasterJewelMine cMaster;

    public GameObject goMoneyBalloon;

    public GameObject goProgressBar;

    /// <summary>
    /// Cached in Awake, which must run before SetProgressBarSize, FixedUpdate or MCollect touch the
    /// bar.
    /// </summary>
    private DinosaurProgressBar cProgressBar;

    /// <summary>
    /// Seconds the mine needs to fill from an empty load; GetCapacityTime exposes it and
    /// GetFinishTime counts down from it.
    /// </summary>
    private int capacityTime;

    private const int ONE_DAY_TOTAL_SECOND = 86400;

    protected virtual void Awake()
    {
        this.cProgressBar = this.goProgressBar.GetComponent<DinosaurProgressBar>();
    }

    public int GetCapacityTime()
    {
        return this.capacityTime;
    }

    public override void Init(ref MapObjectData data)
    {
        this.cData = (JewelMineData)data;
        // masterId is 1-based, so master id 1 reads list index 0.
        this.cMaster = DApiReceiverData.masterJewelMineLists[this.cData.masterId - 1];
        // Multiplying before dividing keeps precision in integer math; jewelCapacity 2 and rate 4
        // give 2 * 86400 / 4 = 43200 seconds, i.e. 12 hours.
        this.capacityTime = this.cMaster.jewelCapacity * ONE_DAY_TOTAL_SECOND / this.cMaster.rate;
        // The parent, not this collider, is the mine's root object; MSellObject removes and
        // destroys that same parent.
        GameObjectList.jewelMine.Add(base.transform.parent.gameObject);
        // Scaling, bar sizing and the goal check happen only when the map belongs to the current
        // player.
        if (CurrentPlayer.IsPlayer())
        {
            // The footprint is squareSize by squareSize tiles and kept flat at 0.1 in height.
            base.transform.localScale = new Vector3((float)this.cMaster.squareSize, 0.1f, (float)this.cMaster.squareSize);
            this.SetProgressBarSize(this.cMaster.squareSize);
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_JEWEL_MINE, 0, 1L, false, true);
        }
        base.transform.parent.name = this.cMaster.name;
    }

    protected virtual void OnEnable()
    {
        base.StartCoroutine(this.SetIcons());
        base.FlashIfActive();
    }

    private IEnumerator SetIcons()
    {
        // Waits one frame before hiding both icons; FixedUpdate then shows whichever one the
        // elapsed time calls for.
        yield return 0;
        this.goMoneyBalloon.active = false;
        this.goProgressBar.SetActive(false);
        yield break;
    }

    public void SetProgressBarSize(int mathSize)
    {
        // Bar width is squareSize * 200 / 3, so size 3 gives a 200-wide, 44-high green bar
        // starting at 0.
        this.cProgressBar.Init(new Vector2((float)mathSize * 200f / 3f, 44f), 0f, DinosaurProgressBar.PROGRESSBAR_COLOR.GREEN);
        // Shifts the bar left by half its width, -100 for size 3, keeping its y and z.
        Vector3 localPosition = new Vector3(-(float)mathSize * 200f / 6f, this.goProgressBar.transform.localPosition.y, this.goProgressBar.transform.localPosition.z);
        this.goProgressBar.transform.localPosition = localPosition;
    }

    protected virtual void FixedUpdate()
    {
        // A mine still being placed from the shop does not tick.
        if (this.eState != ObjectCollider.State.STATE_SHOP)
        {
            // While the balloon shows, nothing updates until MCollect hides it.
            if (!this.goMoneyBalloon.active)
            {
                float elapsedSeconds = (float)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.collectTime).TotalSeconds;
                if (elapsedSeconds >= (float)this.capacityTime)
                {
                    this.goMoneyBalloon.active = true;
                    this.goProgressBar.SetActive(false);
                }
                else
                {
                    if (this.goProgressBar.active == false)
                    {
                        this.goProgressBar.SetActive(true);
                    }

                    // Progress is the filled fraction, e.g. 21600 of 43200 seconds gives 0.5.
                    this.cProgressBar._finishProgress = elapsedSeconds / (float)this.capacityTime;
                }
            }
        }
    }

    public override void MSetStatus(ObjectCollider.State state)
    {
        if (state == ObjectCollider.State.STATE_SELECTED)
        {
            // A visible balloon means the mine is full, so selecting it collects and puts the
            // selected object to sleep instead of selecting.
            if (this.goMoneyBalloon.active)
            {
                this.MCollect();
                ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
            }
            else
            {
                this.MSelectObject(true);
            }

            // Both branches stop the stage director.
            ObjectCollider.goStageDirector.SendMessage("StopStageDirector");
        }
    }

    public void MCollect()
    {
        // With nothing selected, this mine becomes the selected object so the state checks below
        // have an object to read.
        if (!ObjectCollider.goSelectedObject)
        {
            ObjectCollider.goSelectedObject = base.gameObject;
        }

        // Collection is refused while the selected object is moving, being bought, moving a
        // dinosaur or planting a seed, or while paths are being edited.
        if (ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE && ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_SHOP && ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE_DINOSAUR && ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_PLANT_SEED && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
        {
            base.MakeSplash(ObjectCollider.RewardType.TYPE_JEWELS, this.cMaster.jewelCapacity, 1);
            PlayerData cDataReceiver = DApiReceiverData.playerData;
            cDataReceiver.statusInfo.jewels = cDataReceiver.statusInfo.jewels + this.cMaster.jewelCapacity;
            SoundManager.PlaySE(SoundManager.SE_TYPE.JACKPOT_HALF, false, 1f, false);
            // Resetting collectTime restarts the fill from zero, and the bar is shown again at 0.
            this.cData.collectTime = DinoDateTime.GetDinosaurPstTime(false);
            this.goMoneyBalloon.active = false;
            this.goProgressBar.gameObject.SetActive(true);
            this.cProgressBar._finishProgress = 0f;
        }
    }

    public void FinishBuilding()
    {
        if (ObjectCollider.goSelectedObject == null)
        {
            ObjectCollider.goSelectedObject = base.gameObject;
        }

        DApiReceiverData.playerData.totalExp = DApiReceiverData.playerData.totalExp + this.cMaster.exp;
        base.MakeSplash(ObjectCollider.RewardType.TYPE_EXP, this.cMaster.exp, 1);
        this.cData.status = 2;
        MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectJewelMineObject(this));
    }

    protected override void NyOnMouseUp()
    {
        if (!StageDirectorWithServer.makeMapObjectLoadEnd)
        {
            return;
        }

        // A release that ends a drag, or one made while moving, shopping or editing paths, selects
        // nothing; boIsDragged is cleared either way.
        if (!this.boIsDragged && this.eState != ObjectCollider.State.STATE_MOVE && this.eState != ObjectCollider.State.STATE_SHOP && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
        {
            // When another object is selected, this mine takes over only if that object is not in
            // a blocking state; with no selection, or itself selected, it selects directly.
            if (ObjectCollider.goSelectedObject != base.gameObject)
            {
                if (ObjectCollider.goSelectedObject != null)
                {
                    ObjectCollider selectedCollider = ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>();
                    if (selectedCollider.eState != ObjectCollider.State.STATE_MOVE && selectedCollider.eState != ObjectCollider.State.STATE_SHOP && selectedCollider.eState != ObjectCollider.State.STATE_MOVE_DINOSAUR && selectedCollider.eState != ObjectCollider.State.STATE_PLANT_SEED && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
                    {
                        this.MSetStatus(ObjectCollider.State.STATE_SELECTED);
                    }
                }
                else
                {
                    this.MSetStatus(ObjectCollider.State.STATE_SELECTED);
                }
            }
            else
            {
                this.MSetStatus(ObjectCollider.State.STATE_SELECTED);
            }
        }

        this.boIsDragged = false;
    }

    public void MSellObject()
    {
        // The refund is half of coinsToBuy in integer division, so 5 coins return 2; the splash
        // and the coin credit use the same amount.
        base.MakeSplash(ObjectCollider.RewardType.TYPE_COIN, this.cMaster.coinsToBuy / 2, 1);
        DApiReceiverData.jewelMineDataLists.Remove(this.cData);
        GameObjectList.jewelMine.Remove(base.gameObject.transform.parent.gameObject);
        // Object.Destroy takes effect at the end of the frame, so the lines below still run on
        // this component.
        Object.Destroy(base.transform.parent.gameObject);
        ObjectCollider.goSelectedObject = null;
        PlayerData cDataReceiver = DApiReceiverData.playerData;
        cDataReceiver.statusInfo.coins = cDataReceiver.statusInfo.coins + this.cMaster.coinsToBuy / 2;
        StageDirectorWithServer.MSelectedObject("map");
        // Mapping with NONE clears the footprint the mine occupied.
        base.MappingObject(base.transform, MapData.ObjectType.NONE);
    }

    public override void MDoneMove()
    {
        this.MSelectObject(true);
        base.DeleteMovePlane();
        // The saved position is the parent's, matching where Init and the list entries place the
        // mine.
        this.cData.posX = base.transform.parent.localPosition.x;
        this.cData.posZ = base.transform.parent.localPosition.z;
        base.DestroyPath();
        // The footprint is registered as JEWEL_MINE, as in placement after buying.
        base.MappingObject(base.transform, MapData.ObjectType.JEWEL_MINE);
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f, false);
    }

    public override void MDoneShopping()
    {
        base.DeleteMovePlane();
        this.cData.posX = base.transform.parent.localPosition.x;
        this.cData.posZ = base.transform.parent.localPosition.z;
        this.cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
        // The first mine gets number 1; otherwise the largest existing number plus one, e.g. 1 and
        // 3 give 4. This runs before Add, so the mine's own entry is not counted.
        this.cData.no = 1;
        this.cData.expandVer = 7;
        if (DApiReceiverData.jewelMineDataLists.Count != 0)
        {
            this.cData.no = (from e in DApiReceiverData.jewelMineDataLists
                             select e.no).Max<int>() + 1;
        }

        DApiReceiverData.jewelMineDataLists.Add(this.cData);
        GameObjectList.jewelMine.Add(base.transform.parent.gameObject);
        // Building completes at once, so experience is granted on purchase.
        this.FinishBuilding();
        this.MSelectObject(true);
        this.cProgressBar._finishProgress = 0f;
        this.goProgressBar.SetActive(true);
        this.SetProgressBarSize(this.cMaster.squareSize);
        PlayerData cDataReceiver = DApiReceiverData.playerData;
        // The purchase price comes out of the player's jewels here, after FinishBuilding has
        // already paid the experience.
        cDataReceiver.statusInfo.jewels = cDataReceiver.statusInfo.jewels - this.cMaster.jewelsToBuy;
        // Same formula as Init, since a shop-bought mine does not go through Init's path here.
        this.capacityTime = this.cMaster.jewelCapacity * ONE_DAY_TOTAL_SECOND / this.cMaster.rate;
        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_JEWEL_MINE, 0, 1L, false, true);
        EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.JEWELMINE_BUILD, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.DINO_KIND_MEAT, this.cMaster.id, this.cMaster.jewelsToBuy, 0);
        base.DestroyPath();
        base.MappingObject(base.transform, MapData.ObjectType.JEWEL_MINE);
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE, false, 1f, false);
    }

    public int GetFinishTime()
    {
        // Returns the seconds left until full; it goes negative once the mine is full, e.g. 43200
        // capacity and 50000 elapsed give -6800.
        int elapsedSeconds = (int)(DinoDateTime.GetDinosaurPstTime(false) - this.cData.collectTime).TotalSeconds;
        return this.capacityTime - elapsedSeconds;
    }
}
