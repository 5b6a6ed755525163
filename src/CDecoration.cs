/*
 * Places a decoration on the map: Init resolves its master record, registers the parent object in
 * GameObjectList.decoration and sizes the footprint from squareSize. A purchase ends in
 * MDoneShopping, which records the data, charges coinsToBuy, grants exp, logs the buy and marks
 * the tile on the map. MSellObject reverses the registration and refunds half the price. The
 * static buyAnother flag, shared by every decoration, only decides which category the next
 * completed purchase is logged under.
 */
using UnityEngine;
using DinosaurLib;

public class CDecoration : ObjectCollider
{
    public DecorationData cData;
    public MasterDecoration cMaster;

    /// <summary>
    /// Set by MBuyAnother and read and cleared by MDoneShopping. MCancelShopping also clears it, as
    /// does OnDestroy of any decoration.
    /// </summary>
    private static bool buyAnother = false;

    /// <summary>
    /// デコレーションの初期化処理
    /// </summary>
    public override void Init(ref MapObjectData data)
    {
        cData = (DecorationData)data;
        // masterId is treated as one-based: masterId 3 reads element 2 of the list.
        cMaster = DApiReceiverData.masterDecorationLists[cData.masterId - 1];

        GameObjectList.decoration.Add(transform.parent.gameObject);
        transform.parent.name = cMaster.name;
        // Only X and Z follow squareSize, so a size of 2 gives a 2 x 0.1 x 2 scale.
        transform.localScale = new Vector3((float)cMaster.squareSize, 0.1f, (float)cMaster.squareSize);

        ChangeUnity2D();
    }

    public override void ChangeUnity2D(GameObject root = null)
    {
        Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);
    }

    public override void MSetStatus(ObjectCollider.State state)
    {
        switch (state)
        {
            // Selecting and centering share one path, and other states change nothing here.
            case ObjectCollider.State.STATE_SELECTED:
            case ObjectCollider.State.STATE_CENTERING:
                // メニュー表示
                MSelectObject();
                // 道操作中止
                goStageDirector.SendMessage("StopStageDirector");
                break;
        }
    }

    /// <summary>
    /// アクティブ化されたとき
    /// </summary>
    void OnEnable()
    {
        FlashIfActive();
    }
    void OnDestroy()
    {
        buyAnother = false;
    }

    public void MSellObject()
    {
        // The refund is half of the current master's coinsToBuy, so a price of 100 returns 50.
        MakeSplash(RewardType.TYPE_COIN, cMaster.coinsToBuy / 2, 1);

        DApiReceiverData.playerData.statusInfo.coins += cMaster.coinsToBuy / 2;

        DApiReceiverData.decorationDataLists.Remove(cData);
        GameObjectList.decoration.Remove(transform.parent.gameObject);

        // Unity defers Destroy to the end of the frame, so transform is still usable by
        // MappingObject below.
        Destroy(transform.parent.gameObject);

        MappingObject(transform, MapData.ObjectType.NONE);
        goSelectedObject = null;

        StageDirectorWithServer.MSelectedObject("map");
    }

    public void MBuyAnother()
    {
        // This object is put to sleep before the flag is set, and then the stage director starts
        // placing a new object with this same master.
        MSleepObject();
        buyAnother = true;

        GameObject.Find("StageDirector").GetComponent<StageDirectorWithServer>().MSetObject(cMaster, 1, 1);
    }

    public override void MDoneShopping()
    {
        DeleteMovePlane();

        goSelectedObject = gameObject;
        MSetStatus(ObjectCollider.State.STATE_SELECTED);

        cData.expandVer = 7;

        DApiReceiverData.decorationDataLists.Add(cData);
        GameObjectList.decoration.Add(transform.parent.gameObject);

        DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;

        DApiReceiverData.playerData.totalExp += cMaster.exp;
        MakeSplash(RewardType.TYPE_EXP, cMaster.exp, 1);

        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_DECORATION, cMaster.id, 1);

        // The flag only switches the logged category between BUY_ANOTHER and BUY, and it is
        // cleared once used.
        if (buyAnother)
        {
            EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.DECORATIONS, EnumEffectMeasureCategory2.BUY_ANOTHER, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy);
            buyAnother = false;
        }
        else
        {
            EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.DECORATIONS, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy);
        }

        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);

        // The position is saved from the parent's local coordinates, the same values MDoneMove
        // stores after a move.
        cData.posX = transform.parent.localPosition.x;
        cData.posZ = transform.parent.localPosition.z;
        cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
        cData.expandVer = 7;

        DestroyPath();

        MappingObject(transform, MapData.ObjectType.DECORATION);
    }

    public override void MDoneMove()
    {
        MSetStatus(ObjectCollider.State.STATE_SELECTED);
        DeleteMovePlane();
        cData.posX = transform.parent.localPosition.x;
        cData.posZ = transform.parent.localPosition.z;

        DestroyPath();

        MappingObject(transform, MapData.ObjectType.DECORATION);
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
    }

    public override void MCancelShopping()
    {
        // Clearing the flag here keeps a later ordinary purchase from being logged as buy-another.
        buyAnother = false;
        base.MCancelShopping();
    }
}
