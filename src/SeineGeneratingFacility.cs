/*
 * A map building that is first constructed over a timed period and then holds a row of seed slots,
 * each of which takes time to produce its item. Init rebuilds the state from saved data, and the
 * building's stage is chosen from the elapsed build time. FixedUpdate then drives the build
 * progress bar, or the per-seed bars once the building is done. FinishBuilding swaps in the
 * finished prefab and resets the slots. MSetSeed, MStartPlantSeed, MPlantSeed and DestroySeed fill
 * and empty the slots. cSeeds, SeineNum and cStand must stay in step, because every slot method
 * indexes cSeeds and cStand's arrays with the same slot number.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using UnityEngine.UI;
using TapjoyUnity;

public class SeineGeneratingFacility : ObjectCollider {
  public SeineGeneratingData cData;
  public MasterSeinegeneration cMaster;
  public Seed[] cSeeds;
  public SeineGeneratingSeedPoint cStand;
  public GameObject goBarObject;
  public GameObject goExpObject;
  /// <summary>
  /// Baseline scale of goExpObject, copied before any zoom rescale so that every later rescale
  /// starts from the same value rather than compounding.
  /// </summary>
  private Vector3 initExpObjectScale;
  Unity2DProgressBar cProgressBar;
  public Text timerLabel;
  /// <summary>
  /// Set while the bar has been moved toward the camera, so its original local position is stored
  /// only once and can be restored later.
  /// </summary>
  bool progressBarFrontDisplayed = false;
  Vector3 progressBarPositionStore;
  /// <summary>
  /// Number of filled seed slots. MSetSeed increments it, DestroySeed decrements it, and it is
  /// reset when the building finishes.
  /// </summary>
  public int SeineNum = 0;
  /// <summary>
  /// Slot chosen by MStartPlantSeed and later read by MPlantSeed.
  /// </summary>
  public int iPlantSeed = 0;
  protected virtual void Awake(){
    cProgressBar = goBarObject.GetComponentInChildren<Unity2DProgressBar>();
    // The matching unsubscribe is in OnDestroy.
    StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;
    initExpObjectScale = new Vector3(goExpObject.transform.localScale.x,
                                     goExpObject.transform.localScale.y,
                                     goExpObject.transform.localScale.z);
    if(Camera.main!=null){
      ObjectScaleChange(Camera.main.transform.localScale,initExpObjectScale,goExpObject);
    }
    goBarObject.SetActive(false);
    timerLabel.text = string.Empty;
    cProgressBar.value = 0.0f;
  }
  
  public override void Init( ref MapObjectData data ){
    cData = (SeineGeneratingData)data;
    // masterId is 1-based, so masterId 3 reads list entry 2.
    cMaster = DApiReceiverData.masterSeinegenerations[cData.masterId-1];
    
    if(cData.seineDatas==null){
      cData.seineDatas = new List<SeineItem>();
    }
    
    GameObjectList.seineGeneration = transform.parent.gameObject;
    transform.parent.name = cMaster.name;
    
    ChangeUnity2D(null);
    
    if(cData.status == 1){
      // Elapsed build seconds. For example, with buildTime 600 and 200 s elapsed, the label shows
      // 400 s remaining and the fraction 0.33 picks STATE_1ST; at 400 s the fraction is 0.67 and
      // picks STATE_2ND.
      float buildOutTime = (float)(DinoDateTime.GetDinosaurPstTime()
                            - cData.buildBeginDateTime).TotalSeconds;
      if(CurrentPlayer.IsPlayer()){
        RemainTime(timerLabel, cProgressBar.foregroundWidget, cMaster.buildTime - (int)buildOutTime);
      }
      float time = buildOutTime / cMaster.buildTime;
      if(time < 0.5f){
        base.eBuildingStage = BuildingStage.STATE_1ST;
      }
      else
      {
        base.eBuildingStage = BuildingStage.STATE_2ND;
      }
      
      if(CurrentPlayer.IsPlayer()){
        goBarObject.SetActive(true);
        MUpdateProgressbar();
      }
      transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);
    }
    else
    {
      transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);
    }
    
    // One slot per upgrade level. Each saved seed's index must be below cMaster.upgrade, or the
    // assignment below throws.
    cSeeds = new Seed[cMaster.upgrade];
    if(cData.seineDatas!=null){
      SeineNum = cData.seineDatas.Count;
    }
    else{
      SeineNum = 0;
    }
    cStand = traGraphicsRoot.GetComponentInChildren<SeineGeneratingSeedPoint>();
    if(cData.seineDatas != null){
      foreach(SeineItem cSeine in cData.seineDatas){
        // The Seed component is added to the stand's seed object at the same index, which ties
        // cSeeds[i] to cStand.seeds[i].
        cSeeds[cSeine.index] = cStand.seeds[cSeine.index].gameObject.AddComponent<Seed>();
        cSeeds[cSeine.index].Init(cSeine);
        cStand.SetSeeds(cSeine.index, cSeeds[cSeine.index].kind, cSeeds[cSeine.index].cMaster.attribute);
        Unity2dSpriteConverter.ConverterSpriteRenderer(cStand.seeds[cSeine.index].gameObject);
        if(cSeine.generating == 1){
          // A seed whose full making time has passed moves to state 2. Any other seed at state 1
          // stays as it is.
          if((DinoDateTime.GetDinosaurPstTime()-cSeine.generatingBeginDateTime).TotalSeconds >= cSeeds[cSeine.index].cMaster.seedMakingTime){
            cSeine.generating = 2;
          }
          else
          {
            cSeine.generating = 1;
          }
        }
      }
    }
    
    SetBackGroundImage();
    cStand.SetStand(cMaster.upgrade);
    // Called directly so that icons, stand and seed bars are refreshed with the data just loaded.
    OnEnable();
  }
  protected virtual void FixedUpdate(){
    // While building, the bar tracks the elapsed/buildTime fraction every tick. Once the time is
    // reached, the exp icon is shown, and the bar is hidden and its notification cancelled only on
    // the first such tick, while the bar is still active. The building itself finishes only
    // through selection or the exp callback.
    if(cData.status == 1){
        float buildOutTime = (float)(DinoDateTime.GetDinosaurPstTime()
                             - cData.buildBeginDateTime).TotalSeconds;
        if(buildOutTime >= cMaster.buildTime){
          if(!goExpObject.active){
            goExpObject.SetActive(true);
          }
          if(goBarObject.active){
            cProgressBar.value = 0.0f;
            goBarObject.SetActive(false);
            NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
          }
          StopBuildingSound();
        } else {
            float value = buildOutTime / cMaster.buildTime;
            cProgressBar.value = value;
            RemainTime(timerLabel, cProgressBar.foregroundWidget, cMaster.buildTime - (int)buildOutTime);
        }
    }
    else
    {
      CalcProgressBar();
    }
  }
  protected virtual void OnEnable(){
    StartCoroutine(SetIcons());
    FlashIfActive();
    if(cStand){
      cStand.SetStand(cMaster.upgrade);
    }
    CheckProgressBar();
  }
  IEnumerator SetIcons(){
    // Deferred by one frame before the icon state is read.
    yield return 0;
    goExpObject.active = false;
    if(cData.status == 1){
      float buildOutTime = (float)(DinoDateTime.GetDinosaurPstTime()
                             - cData.buildBeginDateTime).TotalSeconds;
      if(buildOutTime >= cMaster.buildTime){
        goExpObject.active = true;
        goBarObject.SetActive(false);
      }
      else
      {
        goExpObject.active = false;
        goBarObject.SetActive(true);
        MUpdateProgressbar();
      }
    }
    else
    {
      goExpObject.active = false;
      goBarObject.SetActive(false);
    }
    
  }
  /// <summary>
  /// Hides every per-seed bar, then shows only the slots whose seed is generating (state 1).
  /// cStand.progressBar must have at least as many entries as cSeeds.
  /// </summary>
  void CheckProgressBar(){
    if(cStand){
      foreach(Unity2DProgressBar cBarGeneratedPerSeed in cStand.progressBar) {
        cBarGeneratedPerSeed.gameObject.SetActive(false);
      }
      for(int i = 0; i < cSeeds.Length; i++){
        if(cSeeds[i] && cSeeds[i].cData.generating == 1){
          cStand.progressBar[i].gameObject.SetActive(true);
          float buildOutTime = (float)(DinoDateTime.GetDinosaurPstTime()
                       - cSeeds[i].cData.generatingBeginDateTime).TotalSeconds;
          cStand.progressBar[i].value = buildOutTime / cSeeds[i].cMaster.seedMakingTime;
        }
      }
    }
  }
  /// <summary>
  /// Per-tick version: the bar's value is elapsed time divided by seedMakingTime, and the bar is
  /// hidden once it reaches 1.0, for example 120 s of a 120 s seed.
  /// </summary>
  void CalcProgressBar(){
    for ( int i=0 ; i<cSeeds.Length; i++ ){
      if(cSeeds[i]){
        if(cSeeds[i].cData.generating == 1){
          cStand.progressBar[i].gameObject.SetActive(true);
          float buildOutTime = (float)(DinoDateTime.GetDinosaurPstTime()
                       - cSeeds[i].cData.generatingBeginDateTime).TotalSeconds;
          float judgeValue = cSeeds[i].cMaster.seedMakingTime;
          cStand.progressBar[i].value = buildOutTime / judgeValue;
        } else {
          cStand.progressBar[i].gameObject.SetActive(false);
        }
        if(cStand.progressBar[i].value >= 1.0f){
          cStand.progressBar[i].gameObject.SetActive(false);
        }
      }
    }
  }
  
  void OnDestroy() {
    StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
  }
  
  void mainCameraPitchOutEvent(Vector3 scale){
    ObjectScaleChange(scale,initExpObjectScale,goExpObject);
  }
  
  /// <summary>
  /// Maps the camera's x scale to a uniform scale through the slope and intercept from
  /// CalLinearfunction. The two ranges are built from the zoom limits and the baseline x scale, and
  /// the same value is applied to all three axes.
  /// </summary>
  void ObjectScaleChange(Vector3 scale, Vector3 initSc, GameObject goSc){
    Vector2 scaleRange = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(),
                                       initSc.x *StageDirectorWithServer.OutGetMinZoomSize()/StageDirectorWithServer.OutGetMaxZoomSize());
    Vector2 positionRange = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(),
                                       initSc.x);
    LinearFunctionReslut reslult = CalLinearfunction(scaleRange, positionRange);
    float posiitonSc = (reslult.slope * scale.x) + reslult.intercept;
    goSc.transform.localScale = new Vector3(posiitonSc, posiitonSc, posiitonSc);
  }
  
  public override void MSelectObject(bool sound = true){
    if(sound == true && cData.status == 1){
      PlayBuildingSound();
    }
    base.MSelectObject(sound);
  }
  public override void MSleepObject(bool flashOff = true){
    StopBuildingSound();
    base.MSleepObject(flashOff);
  }
  public override void MSetStatus(State state){
    switch(state){
      case State.STATE_SELECTED :
        // Selecting a building whose build time has passed completes it instead of selecting it.
        // In every case the stage director is stopped afterward.
        if(cData.status == 1){
            float buildOutTime = (float)(DinoDateTime.GetDinosaurPstTime()
                             - cData.buildBeginDateTime).TotalSeconds;
            if(buildOutTime >= cMaster.buildTime){
              FinishBuilding();
            }
            else
            {
              MSelectObject();
            }
        }
        else
        {
          MSelectObject();
        }
        goStageDirector.SendMessage("StopStageDirector");
        break;
    }
  }
  public override void MUpdateProgressbar() {
    // Brings the bar toward the camera by converting its screen position back to world space at z
    // = -1. The flag keeps a second call from overwriting the stored local position.
    if(eState != State.STATE_SLEEP
       && goBarObject.activeInHierarchy == true
       && progressBarFrontDisplayed == false){
      progressBarFrontDisplayed = true;
      progressBarPositionStore = goBarObject.transform.localPosition;
      Vector3 wpos = goBarObject.transform.position;
      Vector3 spos = Camera.main.WorldToScreenPoint(wpos);
      Vector3 newpos = Camera.main.ScreenToWorldPoint(new Vector3(spos.x, spos.y, -1f));
      goBarObject.transform.position = newpos;
    }
    
    // On sleep, the stored local position is put back and the flag cleared, so the next selection
    // can move the bar again.
    if(eState == State.STATE_SLEEP
       && progressBarFrontDisplayed == true){
      progressBarFrontDisplayed = false;
      Vector3 wpos = Camera.main.ScreenToWorldPoint(progressBarPositionStore);
      goBarObject.transform.localPosition = progressBarPositionStore;
    }
    
  }
  void SetBackGroundImage() {
    cStand.SetBackGroundImageActive(cMaster.upgrade);
  }

  public bool MSetSeed(int kind, MasterAttributeFoodDetail detail, bool sound = true){
    // Fills the lowest empty slot. For example, with upgrade 3 and slots [seed, null, seed], slot
    // 1 is used. When the count is already at capacity, nothing changes and false is returned.
    if(SeineNum < cMaster.upgrade) {
      for(int i = 0; i < cMaster.upgrade; i++){
        if(cSeeds[i] == null){
          cSeeds[i] = cStand.seeds[i].gameObject.AddComponent<Seed>();
          SeineNum++;
          cSeeds[i].Init(kind, detail, this, i);
          cStand.SetSeeds(i, kind, detail.attribute);
          Unity2dSpriteConverter.ConverterSpriteRenderer(cStand.seeds[i].gameObject);
          break;
        }
      }
      MSelectObject(sound);
      return true;
    }
    else
    {
      DebugPlayMode.LogWarning("ERROR: タネの数がキャパシティを超えています");
      return false;
    }
  }
  
  public void Upgrade(){
    // Init indexes the list with masterId-1, so indexing with id selects the entry one position
    // after the current master.
    cMaster = DApiReceiverData.masterSeinegenerations[cMaster.id];
    cData.masterId = cMaster.id;
    SetBackGroundImage();
    cStand.SetStand(cMaster.upgrade);
    CheckProgressBar();
    //Save Money
    DApiReceiverData.playerData.statusInfo.jewels -= cMaster.jewelsToBuy;
    
    // Array.Resize keeps the existing seeds and adds slots at the end for the larger capacity.
    Array.Resize<Seed>(ref cSeeds, cMaster.upgrade);
    cSeeds[cMaster.upgrade - 1] = null;

    if(transform.root.gameObject.active){
      MSelectObject(true);
    }
    
  }
  /// <summary>
  /// The seed's data is removed from a freshly fetched saved record, not from cData. The component
  /// is destroyed before the slot is nulled and the count lowered, so cSeeds[index] must still hold
  /// the seed when this is called.
  /// </summary>
  public void DestroySeed(int index){
    cStand.SetSeeds(index, 0, 0);
    SeineGeneratingData seineData = DApiReceiverData.GetMapVariousDataSeineGeneratingData();
    if(seineData.seineDatas != null){
      seineData.seineDatas.Remove(cSeeds[index].cData);
      DApiReceiverData.UpdateMapVariousDataSeineGeneratingData(seineData);
    }
    Destroy(cSeeds[index]);
    cSeeds[index] = null;
    SeineNum--;
  }

  public bool ExistsSeeds()
  {
    bool ret = false;

    for (int i = 0; i < cSeeds.Length; i++) {
      if (cSeeds[i] != null) {
        ret = true;
        break;
      }
    }

    return ret;
  }
  
  // CALLBACK function for expendable trigger
  public void CallbackExpAlertCollision(){
    // Finishes without the finish-button flag and without reselecting the building.
    FinishBuilding(false, false);
  }
  public void FinishBuilding(){
    FinishBuilding(false, true);
  }
  public void FinishBuilding(bool finishBtn, bool selectObject)
  {
    StartCoroutine(FinishBuildingMain(finishBtn, selectObject));
  }
  IEnumerator FinishBuildingMain(bool finishBtn, bool selectObject){
    // Runs one frame later. When nothing is selected, this building counts as the selection.
    yield return null;
    if( ObjectCollider.goSelectedObject == null ){
      ObjectCollider.goSelectedObject = this.gameObject;
    }
    // Completion is skipped while the selected object is being moved, bought, moving a dinosaur or
    // planting, or while paths are being edited. The selected object must carry an ObjectCollider.
    if(ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE &&
       ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP &&
       ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR &&
       ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED &&
       StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT ){
      // A zero build time already awarded its exp in MDoneShopping, so it is not given twice here.
      if( cMaster.buildTime != 0 ){
        DApiReceiverData.playerData.totalExp += cMaster.exp;
        MakeSplash(RewardType.TYPE_EXP, cMaster.exp);
      }
      if(!finishBtn)SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
      SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
      
      GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_SEINE_GENERATING, 0 ,1);
      cData.status = 2;
      // The child named "graphics" is replaced by the finished prefab, and the stand is looked up
      // again inside the new object.
      Destroy(traGraphicsRoot.Find("graphics").gameObject);
      GameObject graphic = Instantiate(Resources.Load(cMaster.prefabPath)) as GameObject;
      graphic.name = "graphics";
      graphic.transform.parent = traGraphicsRoot;
      graphic.transform.localPosition = new Vector3(0, 0, 0);
      graphic.transform.localScale = new Vector3(1, 1, 1);
      ChangeUnity2D(graphic);
      
      // Slots start empty at the current capacity, and any earlier Seed references are dropped
      // from the array.
      cSeeds = new Seed[cMaster.upgrade];
      SeineNum = 0;
      cStand = graphic.GetComponentInChildren<SeineGeneratingSeedPoint>();
      SetBackGroundImage();
      cStand.SetStand(cMaster.upgrade);
      CheckProgressBar();
      goExpObject.active = false;
      goBarObject.SetActive(false);
      
      StopBuildingSound();
      NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
      MainGUI.GetMainGUI().ShowSeineGeneratingBuildingFinishDialog();
      EffectMeasureManager.AddUsedValueData(
          DinosaurLib.EnumEffectMeasureCategory1.SEINE_GENERATING,
          DinosaurLib.EnumEffectMeasureCategory2.BUY,
          DinosaurLib.EnumMasterDataParam.SELL_FLAG_ON,
          cMaster.id,
          cMaster.coinsToBuy,
          0);
      // The format puts the id first, for example "(ID:3)" followed by the name.
      TapjoyUnity.Tapjoy.TrackEvent("SeineGenerating", "Buy", String.Format("(ID:{1}){0}", cMaster.name, cMaster.id), null);
      if(selectObject){
        MSelectObject(false);
      }
    }
  }
  public override void MDoneShopping(){
    DeleteMovePlane();
    
    // Records the placement, build start time and fields for the saved record, then writes it
    // before the build state is set.
    cData.posX = transform.parent.localPosition.x;
    cData.posZ = transform.parent.localPosition.z;
    cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
    
    cData.no = 1;
    cData.expandVer = 7;
    
    cProgressBar.value = 0.0f;
    DApiReceiverData.UpdateMapVariousDataSeineGeneratingData(cData);
    GameObjectList.seineGeneration = gameObject.transform.parent.gameObject;
    cStand = traGraphicsRoot.GetComponentInChildren<SeineGeneratingSeedPoint>();
    SetBackGroundImage();
    cStand.SetStand(cMaster.upgrade);
    CheckProgressBar();
    //if build time is zero, no need for building
    if( cMaster.buildTime != 0 ){
      cData.status = 1;
      goBarObject.SetActive(true);
      MUpdateProgressbar();
      NotificationSetting.SetLocalNotification(
        NotificationSetting.NOTIFICATION_TYPE.SEINE_GENERATING,
        cMaster.buildTime, cData.buildBeginDateTime, cMaster.id);
    }else{
      DApiReceiverData.playerData.totalExp += cMaster.exp;
      MakeSplash(RewardType.TYPE_EXP, cMaster.exp);
    }
    //Save  coinss
    DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;
    
    MSelectObject(true);
    
    DestroyPath();
    MappingObject(transform, MapData.ObjectType.SEINE_GENERATING);
    SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
  }
  public void MStartPlantSeed(int index){
    // iPlantSeed is stored even when no target exists. STATE_PLANT_SEED also blocks
    // FinishBuildingMain until planting ends.
    bool exist = FoodHouse.MPlantSeedCheck();
    iPlantSeed = index;
    if(exist){
      eState = State.STATE_PLANT_SEED;
      MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectSeineGeneratingObject(this));
    }
    else
    {
      MSleepObject();
    }
  }
  public override void MPlantSeed(GameObject seedReceiver){
    FoodHouse cFoodHouse = seedReceiver.GetComponent<FoodHouse>();
    // The seed in slot iPlantSeed starts growing on the target FoodHouse, and the slot is then
    // emptied through DestroySeed.
    cFoodHouse.MStartGrowingTreat((uint)cSeeds[iPlantSeed].cData.seineId, 1);
    DestroySeed(iPlantSeed);
    cFoodHouse.MSelectObject();
  }
  protected override void SetMaterial(FlashStage stage){
    // Does nothing unless both materials are set.
    if(originalMaterial == null){
      return;
    }
    if(flashMaterial == null){
      return;
    }
    
    Shader shader = originalMaterial.shader;
    
    if(stage == FlashStage.Original){
      shader = originalMaterial.shader;
    }else{
      shader = flashMaterial.shader;
    }
    
    // child object is not affected by, update each child object
    GameObject bg = traGraphicsRoot.transform.FindDeep("BackGround").gameObject;
    SpriteRenderer[] spriteRenderers = bg.GetComponentsInChildren<SpriteRenderer>();
    foreach(SpriteRenderer spriteRenderer in spriteRenderers){
      // Sprites named "Island" keep their shader. Each other renderer's material gets the chosen
      // shader; reading Renderer.material gives that renderer its own material instance.
      if(spriteRenderer.gameObject.name == "Island"){
        continue;
      }
      spriteRenderer.gameObject.GetComponent<Renderer>().material.shader = shader;
    }
  }
}
