/*
 * Runs one nest that holds a fixed number of egg slots on a stand and links saved nest data, the
 * nest master table, and the Egg components on the stand's egg points. Init reads the saved items
 * and places an Egg at each item's own slot index. After that, MSetEgg fills the first empty slot,
 * and MPassDragon or MSellEgg empties one. Each of these updates cEggs, iNumEggs, the stand
 * display and the saved list at nestDataLists[0] together. FixedUpdate redraws the hatching
 * progress bars. Camera pitch-out events rescale the plus animation spawned for evolution eggs.
 */
using DinosaurLib;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Nest : ObjectCollider
{
    public NestData cData;
    public MasterNest cMaster;
    /// <summary>
    /// Slot array whose length equals cMaster.upgrade; a null entry is an empty slot, and index i
    /// matches cStand.eggs[i] and cStand.progressBar[i].
    /// </summary>
    public Egg[] cEggs;
    public NestEggPoint cStand;
    /// <summary>
    /// Count of non-null slots, raised by MSetEgg and lowered by MPassDragon and MSellEgg.
    /// </summary>
    public int iNumEggs;
    public int iLevel;
    public Vector3[] vecEggPosition;
    public GameObject goAllowObject;
	[SerializeField]
	private GameObject[]			backGround;

	private const string PLUS_ANIMATION_PREFAB_PATH = "Prefab/Nest/NestPlusAnimation";
	private Vector3 _initExpObjectScale;
	/// <summary>
	/// Only the most recently spawned plus animation is tracked; a second spawn replaces this
	/// reference and its scale baseline in _initExpObjectScale.
	/// </summary>
	private GameObject _plusAnimation;

	private void Awake()
	{
		// The event is static, so the matching removal in OnDestroy stops it from calling a
		// destroyed nest.
		StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;
	}

	private void OnDestroy()
	{
		StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
	}

	public override void Init(ref MapObjectData data)
    {
        cData = (NestData)data;

        if(null == cData.dinosaurDatas)
            cData.dinosaurDatas = new List<NestItem>();

        // masterId is 1-based, so masterId 2 reads masterNestLists[1].
        cMaster = DApiReceiverData.masterNestLists[cData.masterId - 1];

        cStand	= traGraphicsRoot.GetComponentInChildren<NestEggPoint>();

        // Reports a NEST_UPGRADE goal for every level below the current one; master id 3 reports
        // levels 1 and 2.
        for(int i = 1; i < cMaster.id; i++)
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NEST_UPGRADE, i, 1, false, true);

        var objectSpriteConverter = transform.parent.gameObject.GetComponentInChildren<Unity2dSpriteConverter>();
        if (null != objectSpriteConverter)
        {
            objectSpriteConverter.Unity2dSpriteConver();
        }

        GameObjectList.nest = transform.parent.gameObject;
        transform.localScale = new Vector3(cMaster.squareSize, 0.1F, cMaster.squareSize);
		// Saved item indices must be below cMaster.upgrade, or the lookup into this array throws.
		cEggs = new Egg[cMaster.upgrade];

        if (null != cData.dinosaurDatas)
        {
            iNumEggs = cData.dinosaurDatas.Count;
        }
        else
        {
            iNumEggs = 0;
        }

        transform.parent.name = cMaster.name;

		if(null != cData.dinosaurDatas)
		{
	        foreach(NestItem item in cData.dinosaurDatas)
	        {
	            // Each egg goes back into the slot index stored with its item.
	            cEggs[item.index]	= cStand.eggs[item.index].gameObject.AddComponent<Egg>();
	            cEggs[item.index].Init(item);

	            cStand.SetEggs(item.index, item.dinosaurMasId);

	            Unity2dSpriteConverter.ConverterSpriteRenderer(cStand.eggs[item.index].gameObject);

	            // An item in state 1 whose start time is not earlier than the current time becomes
	            // 2; otherwise it stays 1.
	            if (1 == item.hatching)
	            {
	                if (0 >= (DinoDateTime.GetDinosaurPstTime() - item.hatchingBeginDateTime).TotalSeconds)
	                {
	                    item.hatching = 2;
	                }
	                else
	                {
	                    item.hatching = 1;
	                }
	            }
	        }
		}

		cStand.SetStand((int)cMaster.upgrade);

		// Runs the enable refresh again now that cStand, cMaster and cEggs are set, because the
		// stand and progress-bar steps in OnEnable skip while cStand is unset.
		OnEnable();
    }

    public override void MSetStatus(State state)
    {
        switch(state)
        {
            case(State.STATE_SELECTED):
				// CheckTutorial is true outside the tutorial and during the egg-placing events,
				// and then the object is first set to centre.
				if (CheckTutorial())
				{
					eState = State.STATE_CENTERING;
				}
                MSelectObject();
                ObjectCollider.goStageDirector.SendMessage("StopStageDirector");
                break;
        }
    }

    protected virtual void FixedUpdate()
    {
        CalcProgressbar();
    }

	protected virtual void OnEnable()
	{
		goAllowObject.active = false;

		if (cStand)
			cStand.SetStand((int)cMaster.upgrade);

		FlashIfActive();
		CheckProgressBar();
	}

    /// <summary>
    /// Hides every bar, then shows one for each hatching egg. For example, with a start 30 s ago, a
    /// 30 s speed-up and hatchingTime 120, the bar is at 0.5.
    /// </summary>
    private void CheckProgressBar()
    {
        if (cStand)
        {
            foreach (var bar in cStand.progressBar)
            {
                bar.gameObject.SetActive(false);
            }

            for (int i = 0; i < cEggs.Length; i++)
			{
				if (null != cEggs[i] && 1 == cEggs[i].cData.hatching)
				{
                    cStand.progressBar[i].gameObject.SetActive(true);
					float ipVal		= (float)(DinoDateTime.GetDinosaurPstTime() - cEggs[i].cData.hatchingBeginDateTime).TotalSeconds + cEggs[i].cData.hatchingSpeedUpTime;
					cStand.progressBar[i].value	= ipVal / cEggs[i].cMaster.hatchingTime;
                }
			}
        }
    }

    /// <summary>
    /// Called every physics step. It only touches bars of occupied slots, so an emptied slot's bar
    /// keeps whatever state it had. A bar that reaches 1.0 is hidden.
    /// </summary>
    private void CalcProgressbar()
    {
        for (int i = 0; i < cEggs.Length; i++)
        {
            if (null != cEggs[i])
            {
                if (1 == cEggs[i].cData.hatching)
                {
                    cStand.progressBar[i].gameObject.SetActive(true);
                    float ipVal = (float)(DinoDateTime.GetDinosaurPstTime() - cEggs[i].cData.hatchingBeginDateTime).TotalSeconds + cEggs[i].cData.hatchingSpeedUpTime;
                    float ipMax = cEggs[i].cMaster.hatchingTime;
                    cStand.progressBar[i].value = ipVal / ipMax;
                }
                else
                {
                    cStand.progressBar[i].gameObject.SetActive(false);
                }

                if (cStand.progressBar[i].value >= 1.0F)
                {
                    cStand.progressBar[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Acts on the slot saved in iMoveDragonNum by MStartMoveDragon, which must hold an egg. Goals
    /// and the collection are updated before the egg is destroyed, because they read its data.
    /// </summary>
    public override void MPassDragon(GameObject dragonReceiver)
    {
        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_PLACE_A_SPECIFIC_DINOSAUR, cEggs[iMoveDragonNum].cMaster.id, 1, false, true);
        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.HATCH_TWO_DINOSAURS_INDIVIDUAL, cEggs[iMoveDragonNum].cMaster.id);

		bool firstHatch = false;
		// A collection entry of 0 means the dinosaur was never obtained. The first hatch marks it,
		// stores a detail record with zero exp and base stats from the master, and passes
		// firstHatch to the habitat.
		if (0 == DApiReceiverData.playerData.dinosaurCollections[cEggs[iMoveDragonNum].cData.dinosaurMasId - 1])
		{
			DApiReceiverData.playerData.dinosaurCollections[cEggs[iMoveDragonNum].cData.dinosaurMasId - 1] = 1;
			int dinosaurMasId = cEggs[iMoveDragonNum].cMaster.id;
			DinosaurData tmpDinosaurData = new DinosaurData();
			tmpDinosaurData.dinosaurMasId = dinosaurMasId;
			tmpDinosaurData.exp = 0;
			tmpDinosaurData.dinosaurBattleData = new DinosaurBattleData();
			MasterDinosaur master = Dinosaur.GetMasterData(dinosaurMasId);
			tmpDinosaurData.dinosaurBattleData.strength = master.strength;
			tmpDinosaurData.dinosaurBattleData.attack = master.attack;
			tmpDinosaurData.dinosaurBattleData.def = master.def;
			tmpDinosaurData.dinosaurBattleData.heal = master.heal;
			DApiReceiverData.playerData.dinosaurCollectionDetails[dinosaurMasId - 1] = tmpDinosaurData;
			firstHatch = true;
		}
		
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_PLACE_DINOSAUR_ATTRIBUTE, cEggs[iMoveDragonNum].cMaster.dinosaurAttributeId, 1, false, true);
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.HATCH_TWO_DINOSAURS_ATTRIBUTE, cEggs[iMoveDragonNum].cMaster.dinosaurAttributeId);
		
		// getDinosaurKind was recorded by MSetEgg, so only eggs placed with this status count
		// toward the evolution-hatch goals.
		if(cEggs[iMoveDragonNum].cData.getDinosaurKind == (int)EnumDataStatus.PLAYER_VIEW_FACTORY_HUGE2_FOODHOUSE_INDEX)
		{	// 進化可能処理
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_HATCH_EVOLUTION_DINOSAUR_ATTRIBUTE, cEggs[iMoveDragonNum].cMaster.dinosaurAttributeId, 1);
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_HATCH_EVOLUTION_DINOSAUR_INDIVIDUAL, cEggs[iMoveDragonNum].cMaster.id, 1);
		}
		
		dragonReceiver.GetComponent<Habitat>().MHatchDinosaur(cEggs[iMoveDragonNum].cMaster.id, firstHatch);
		DApiReceiverData.nestDataLists[0].dinosaurDatas.Remove(cEggs[iMoveDragonNum].cData);
		cStand.SetEggs(iMoveDragonNum, 0);

		// Destroys only the Egg component; the stand's egg GameObject stays for reuse, and
		// SetEggs(index, 0) above clears its look.
		GameObject.Destroy(this.cEggs[iMoveDragonNum]);
        cEggs[iMoveDragonNum] = null;

        iNumEggs--;

		// During the egg-placing tutorial events, each dinosaur passed advances the tutorial step.
		if (TutorialController.InTutorialNow())
		{
			switch (TutorialController.GetCurrentTutorialEvent())
			{
			case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG:
			case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_2:
			case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_3:
				TutorialController.tutorialCount++;
				break;
			}
		}
    }

    /// <summary>
    /// Fills the first null slot from index 0 and returns true. For example, with capacity 3 and
    /// slot 1 empty, the egg goes to slot 1. When the nest is full, it logs a warning and returns
    /// false.
    /// </summary>
    public bool MSetEgg(uint dinoMasId, EnumDataStatus made, bool sound = true) 
    {

        if(iNumEggs < cMaster.upgrade)
        {
            for(uint i = 0; i < cMaster.upgrade; i++)
            {
                if(null == cEggs[i])
                {
                    cEggs[i] = cStand.eggs[i].gameObject.AddComponent<Egg>();

                    iNumEggs++;

                    cEggs[i].Init(
                                  dinoMasId
                                  , this
                                  , i);

                    // Records where the egg came from so that MPassDragon can recognise evolution
                    // eggs.
                    cEggs[i].cData.getDinosaurKind = (int)made;

                    // 孵化測定用
                    EffectMeasureManager.AddEggData((int)dinoMasId, made);
                    
                    // UI表示用
                    cStand.SetEggs((int)i, (int)dinoMasId);

                    // スキン貼替え
                    Unity2dSpriteConverter.ConverterSpriteRenderer(cStand.eggs[i].gameObject);


			EggGoalManager.SetPlaceNestEgg((int)dinoMasId);

                    // A normal purchase logs its spend: a fixed 200 during the EVENT_PLACE_EGG
                    // tutorial, otherwise the master's jewel price if it is non-zero, else its
                    // coin price. The master index is dinoMasId - 1.
                    if (EnumDataStatus.DINOSAUR_NORMAL == made)
                    {
                        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_EGG_ATTRIBUTE, cEggs[i].cMaster.dinosaurAttributeId, 1);
                        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUY_EGG_INDIVIDUAL, (int)dinoMasId, 1);

						if (TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG)
						{
							EffectMeasureManager.AddUsedValueData(
								DinosaurLib.EnumEffectMeasureCategory1.EGGS,
								DinosaurLib.EnumEffectMeasureCategory2.BUY,
								DinosaurLib.EnumMasterDataParam.SELL_FLAG_ON,
								(int)dinoMasId, 200);
						}
						else if (0 != DApiReceiverData.dinosaurMasters[(int)dinoMasId - 1].jewelsToBuy)
						{
							EffectMeasureManager.AddUsedValueData(
								DinosaurLib.EnumEffectMeasureCategory1.EGGS,
								DinosaurLib.EnumEffectMeasureCategory2.BUY,
								DinosaurLib.EnumMasterDataParam.DINO_KIND_MEAT,
								(int)dinoMasId, DApiReceiverData.dinosaurMasters[(int)dinoMasId - 1].jewelsToBuy);
						}
						else
						{
							EffectMeasureManager.AddUsedValueData(
								DinosaurLib.EnumEffectMeasureCategory1.EGGS,
								DinosaurLib.EnumEffectMeasureCategory2.BUY,
								DinosaurLib.EnumMasterDataParam.SELL_FLAG_ON,
								(int)dinoMasId, DApiReceiverData.dinosaurMasters[(int)dinoMasId - 1].coinsToBuy);
						}
                    }
                    else if(made == EnumDataStatus.PLAYER_VIEW_FACTORY_HUGE2_FOODHOUSE_INDEX)
                    {
                        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_EVOLUTION_DINOSAUR_ATTRIBUTE, cEggs[i].cMaster.dinosaurAttributeId, 1);
                        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_EVOLUTION_DINOSAUR_INDIVIDUAL, (int)dinoMasId, 1);
						// An evolution egg grants one stone of id 5 after a short delay, together
						// with the plus animation.
						StartCoroutine(MagicStoneAdd(5, cEggs[i]));
					}

                    // Stops after the first empty slot, so one call places exactly one egg.
                    break;
                }
            }

			MSelectObject(sound);

            if (EnumDataStatus.DINOSAUR_NORMAL == made)
            {
                MainGUI.GetMainGUI().CallbackCheckFiveDragonCollectDialog();
            }

			// Eggs of rarity 5 or more also open the nest pass dialog.
			if ((int)Dinosaur.GetMasterData((int)dinoMasId).rarity >= 5)
			{
				MainGUI.GetMainGUI().SetDragonNestPassDialog((int)dinoMasId);
			}
            
            return true;

        }
        else
        {
			DebugPlayMode.LogWarning("ERROR: 卵の数がキャパシティを超えています");
        }

        return false;
    }



	/// <summary>
	/// Waits 0.7 s, then adds one stone of mId. It spawns the plus animation under the egg, keeping
	/// its local transform, records its starting scale, sizes it to the current camera zoom and
	/// plays the sound.
	/// </summary>
	private IEnumerator MagicStoneAdd(int mId, Egg targetEgg)
	{
		yield return new WaitForSeconds(0.7f);

		StoneUtil.AddStone(mId,1);

		_plusAnimation = (GameObject)GameObject.Instantiate(Resources.Load(PLUS_ANIMATION_PREFAB_PATH));
		_plusAnimation.transform.SetParent(targetEgg.transform,false);
		_initExpObjectScale = new Vector3(_plusAnimation.transform.localScale.x, _plusAnimation.transform.localScale.y, _plusAnimation.transform.localScale.z);
		MagicStonScaleChange(Camera.main.transform.localScale,_initExpObjectScale,_plusAnimation);
		SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);
	}

	/// <summary>
	/// Maps camera scale x linearly through two points: max zoom size gives initSc.x, and min zoom
	/// size gives initSc.x*min/max. Both points lie on a line through the origin, so the result is
	/// initSc.x*scale.x/max. With max 20, init 1 and camera x 15, the scale becomes 0.75 on all
	/// axes.
	/// </summary>
	private void MagicStonScaleChange(Vector3 scale , Vector3 initSc , GameObject goSc)
	{
		Vector2 minZoomPoint = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initSc.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 maxZoomPoint = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initSc.x);
		
		LinearFunctionReslut tmpResult = CalLinearfunction(minZoomPoint, maxZoomPoint);		
		float newX = tmpResult.slope * scale.x + tmpResult.intercept;
		
		goSc.transform.localScale = new Vector3(newX, newX, newX);
	}

	private void mainCameraPitchOutEvent(Vector3 scale)
	{
		// Unity's overloaded null check also treats the animation as null once it has destroyed
		// itself, so later zoom events stop rescaling it.
		if (_plusAnimation != null)
		{
			MagicStonScaleChange(scale, _initExpObjectScale, _plusAnimation);
		}
	}

	/// <summary>
	/// Refunds half the egg's coin price, using integer division so 75 gives 37, and adds its
	/// hatching XP. An empty slot only logs an error and changes nothing.
	/// </summary>
	public void MSellEgg(uint eggId)
    {
		if (null == cEggs[eggId])
        {
            DebugPlayMode.LogError("ERROR: 卵のIDが無効です");
        }
        else
        {
			StartCoroutine(SellAnimation(cEggs[eggId].cMaster.coinsToBuy / 2, cEggs[eggId].cMaster.hatchingXP));

            DApiReceiverData.playerData.statusInfo.coins    += cEggs[eggId].cMaster.coinsToBuy / 2;
            DApiReceiverData.playerData.totalExp            += cEggs[eggId].cMaster.hatchingXP;

            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SELL_DINOSAUR_INDIVIDUAL, cEggs[eggId].cMaster.id, 1);
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.HATCH_TWO_DINOSAURS_INDIVIDUAL, cEggs[eggId].cMaster.id, 1);

            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SELL_DINOSAUR_ATTRIBUTE, cEggs[eggId].cMaster.dinosaurAttributeId, 1);
            GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.HATCH_TWO_DINOSAURS_ATTRIBUTE, cEggs[eggId].cMaster.dinosaurAttributeId, 1);

            // 孵化測定用
            EffectMeasureManager.AddDinosaurData(cEggs[eggId].cMaster.id, 0);

            // Tapjoy計上用
            SdkEvent.AddDinosaurDataTapjoy(cEggs[eggId].cMaster.id, 0);
            
            // UI更新
            cStand.SetEggs((int)eggId, 0);

			DApiReceiverData.nestDataLists[0].dinosaurDatas.Remove(cEggs[eggId].cData);
			
			GameObject.Destroy(this.cEggs[eggId]);
			cEggs[eggId] = null;

			iNumEggs--;
        }
    }

	/// <summary>
	/// Shows the coin splash, then the exp splash 0.5 s later.
	/// </summary>
	private IEnumerator SellAnimation(int coin, int exp)
	{
		MakeSplash(RewardType.TYPE_COIN, coin);
		yield return new WaitForSeconds(0.5f);
		MakeSplash(RewardType.TYPE_EXP, exp);
	}
	
    /// <summary>
    /// Switches the shader of every sprite under the "BackGround" child between the original and
    /// flash materials.
    /// </summary>
    protected override void SetMaterial(FlashStage stage)
    {
		GameObject renderer = traGraphicsRoot.transform.FindDeep("BackGround").gameObject;  

		SpriteRenderer[] spriteRenderer = renderer.GetComponentsInChildren< SpriteRenderer>();
		
		foreach(SpriteRenderer backSprite in spriteRenderer)
		{
			if(stage == FlashStage.Original)
				backSprite.gameObject.GetComponent<Renderer>().material.shader  = originalMaterial.shader;
			else
				backSprite.gameObject.GetComponent<Renderer>().material.shader  = flashMaterial.shader;		
		}
    }

    /// <summary>
    /// Stores the parent's final x/z as the saved position before the nest is remapped onto the
    /// grid.
    /// </summary>
    public override void MDoneMove()
    {
        MSelectObject();
        DeleteMovePlane();

        cData.posX = transform.parent.localPosition.x;
        cData.posZ = transform.parent.localPosition.z;

        DestroyPath();

        MappingObject(
            this.transform
            , MapData.ObjectType.NEST);

        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
    }

    /// <summary>
    /// Stores the slot for the later MPassDragon. If the habitat check fails, the nest goes to
    /// sleep instead of entering move mode.
    /// </summary>
    public void MStartMoveDragon(int dinoID)
    {
        bool boResult = Habitat.MDinosaurMoveCheck(cEggs[dinoID].cMaster.id);
        this.iMoveDragonNum = dinoID;


        if(boResult)
        {
            eState = State.STATE_MOVE_DINOSAUR;
            MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectNestObject(this));
        }
        else
        {
            MSleepObject();
        }
    }

    public void Upgrade()
    {
		// masterNestLists is 0-based while ids are 1-based, so indexing by the current id gives
		// the next level; id 2 reads index 2, the level-3 entry.
		cMaster = DApiReceiverData.masterNestLists[cMaster.id];
		cData.masterId = cMaster.id;

		cStand.SetStand((int)cMaster.upgrade);

		CheckProgressBar();

		// Charges the jewel price of the new level.
		DApiReceiverData.playerData.statusInfo.jewels -= cMaster.jewelsToBuy;

        GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NEST_UPGRADE, cMaster.id, 1);

		EffectMeasureManager.AddUsedValueData(
			DinosaurLib.EnumEffectMeasureCategory1.NEST,
			DinosaurLib.EnumEffectMeasureCategory2.UPGRADE,
			DinosaurLib.EnumMasterDataParam.DINO_KIND_MEAT, 
			cData.masterId - 1, cMaster.jewelsToBuy);

		// Growing the array keeps the existing eggs in their slots and adds empty ones at the end.
		System.Array.Resize<Egg>(ref this.cEggs, (int)cMaster.upgrade);
		cEggs[cMaster.upgrade - 1] = null;

		// Selection runs only while the root object is active.
		if (this.transform.root.gameObject.active)
		{	// 親がアクティブの時のみ実行
			MSelectObject();
		}


    }

    /// <summary>
    /// Spawns the move plane under the nest's parent, tilted flat and sized to the nest's x/z
    /// footprint. It offsets this transform and the graphics root to a fixed point and colours the
    /// plane green when boNoTouchOther is set, otherwise red.
    /// </summary>
    public override void MakeMovePlane()
    {
        Vector3 pos = transform.localPosition;

        goMovePlane = GameObject.Instantiate(Resources.Load("Prefab/Object/MovePlane"), pos, Quaternion.AngleAxis(45, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right)) as GameObject;
        ((GameObject)goMovePlane).transform.parent = transform.parent.transform;

        Vector3 psMovePlane = new Vector3(transform.localScale.x, transform.localScale.z, 1);
        
        goMovePlane.transform.localScale = psMovePlane;
        pos = (Quaternion.AngleAxis(-30, Vector3.left) * Vector3.back) * 30;

        traGraphicsRoot.localPosition = transform.localPosition = pos;
        pos.y = 13.2f;
        pos.z = -23f;
        goMovePlane.transform.localPosition = pos;
        
        //  移動可能か判定
        if (boNoTouchOther)
            ChangeMovePlaneColor(Color.green);
        else
            ChangeMovePlaneColor(Color.red);

        UnSetImageColliderAll();
        MSetImageCollider();
    }

	/// <summary>
	/// Outside the tutorial it returns true. Inside it, the arrow object is hidden, and only the
	/// egg-placing events return true. On step 1 they also show the tutorial arrow and move to step
	/// 2.
	/// </summary>
	private bool CheckTutorial()
	{
		if (true == TutorialController.InTutorialNow())
		{
			goAllowObject.SetActive(false);

			switch (TutorialController.GetCurrentTutorialEvent())
			{
			case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG:
			case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_2:
			case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_3:
				if (1 == TutorialController.tutorialCount)
				{
					MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION_UP_1, 0, MainGUI.ArrowBase.BottomRight);
					++TutorialController.tutorialCount;
				}
				return true;
			default:
				return false;
			}
		}

		return true;
	}

	public override void MSpeedUp()
	{
		// Passes the master's squareSize as the amount to the hatch speed-up splash.
		TicketSpeedUpSplash(RewardType.TYPE_HATCH_SPEED_UP, (int)cMaster.squareSize);
	}
}
