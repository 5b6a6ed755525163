/*
 * A food-producing facility placed on the farm map. It grows normal or attribute food over real
 * time, shows a progress bar, a timer and alert balloons, and pays out food and experience when
 * harvested. Its state lives in cData.making (1 idle, 2 growing, 4 attribute growth done, 5 aging,
 * 3 ready to collect) together with cData.foodType. While making is 2 or 5, FixedUpdate drives
 * ProgressTreats, which calls FinishAction once time runs out. The start methods record a start
 * time and then let SetGrowthTimeWithJackPot pick the duration, while Init rebuilds that duration
 * from the stored jackpot result when data is reloaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using DinosaurLib;

/// <summary>
/// コンテナ機能を持つ施設
/// ゲーム内にある施設１つが１インスタンス(cData,cMaster) 
/// </summary>
public class FoodHouse : ObjectCollider {

    // 属性フードの熟成用バルーンのスプライト 
    private const string ATTRIBUTE_BALLOON_GROWTH_END = "Icon_Sim_Main_Balloon11";		// フードの収穫メッセージ
    /// <summary>
    /// These sprite names are swapped onto goAttributeAlert's UISprite: the growth-end balloon when
    /// making becomes 4, and the aging-end balloon when making becomes 3.
    /// </summary>
    private const string ATTRIBUTE_BALLOON_AGING_END = "Icon_Sim_Main_Balloon12";		// 属性フードの熟成メッセージ

	//フードハウスの情報
	public FoodHouseData cData;
	/// <summary>
	/// Init picks this row from masterFoodHouseLists at cData.masterId - 1, so master ids are
	/// treated as 1-based; Upgrade later replaces it with the next row.
	/// </summary>
	public MasterFoodHouse cMaster;

	//属性フードのDBに登録されている文字列 (他のファイルでも使用するため、アクセス修飾子をPublicにしている)
    public static string FOOD_ICON_FORMAT = "Fd{0:d2}";
    public static string ATTRIBUTE_FOOD_ICON_FORMAT = "EFd{0}_{1}";

    /// <summary>
    /// Harvest balloon for normal food, shown while making is 3 and hidden when the food is
    /// collected.
    /// </summary>
    public GameObject goHarbestAlert;
	public GameObject goAttributeAlert;										//シールドの属性に該当する文字がスプライトで張ってある警告
	/// <summary>
	/// Marks this house as a planting target. MPlantSeedCheck turns it on for idle
	/// attribute-capable houses, and NyOnMouseUp only plants a seed here while it is active.
	/// </summary>
	public GameObject goArrowAlert;
	/// <summary>
	/// SetIcons shows this only when cData.status is 4, whatever the food state.
	/// </summary>
	public GameObject goResearchAlert;
	/// <summary>
	/// Root of the progress bar and timer; SetIcons shows it only while making is 2 or 5.
	/// </summary>
	public GameObject goProgressBar;

	//シールドの警告の初期スケール（カメラの拡大縮小に合わせて拡大縮小する）
	private Vector3 initHarbestAlertScale;
	/// <summary>
	/// Both scales are captured in Awake before any zoom rescaling, so the zoom formula always
	/// starts from the prefab size instead of compounding on an earlier result.
	/// </summary>
	private Vector3 initAttributeAlertScale;

	/// <summary>
	/// Length in seconds of the current growing or aging phase after any jackpot. ProgressTreats
	/// divides elapsed time by it. It is reset to 0 on harvest, when making is back to 1 and no
	/// longer progressed.
	/// </summary>
	public float fGrowthTime { get; private set; } 							//育成完了までの時間

	//プログレスバー
	private Unity2DProgressBar cProgressBar;

	//タイマーに表示させるラベル
	public Text timerLabel;

	//植物生成位置
	public Vector3[] vecCropsSpawnPoint;
	/// <summary>
	/// Filled from the Crop components under the graphics child in Init, MDoneShopping and Upgrade;
	/// SetCrops pushes the growth stage to each entry.
	/// </summary>
	private Crop[] cCrops;													//作物(vecCropsSpawnPoint より-1 は必ずなる)

	//フードハウスの育成の进捗
	public enum GrowingStagte
	{
	    /// <summary>
	    /// ProgressTreats advances through these stages when progress passes 0.33 and 0.66, and
	    /// Crop.ChangeCrops receives the value to pick its look.
	    /// </summary>
	    STATE_1ST		= 0,	// 1段階目
	    STATE_2ND		= 1,	// 2段階目
	    STATE_3RD		= 2,	// 3段階目
	    STATE_FINISHED	= 3, 	// 終了
		/// <summary>
		/// Used for an idle house (making 1) and again after harvest.
		/// </summary>
		STATE_NONE 		= 4, 	//台座のみ
	}

	//育成の进捗
	public GrowingStagte eGrowiongState = GrowingStagte.STATE_NONE;		

	public enum FoodType
	{
		NORMAL  = 0,	// 通常フード
		ATTRIBUTE = 1,	// 属性フード
	}

    /// <summary>
    /// Written into cData.research when the house is bought in MDoneShopping.
    /// </summary>
    public static int INIT_RESEARCH = 3; // 食料生産機の初期研究レベルプラス１

	/// <summary>
	/// Fraction of the current phase that has elapsed, recomputed on every FixedUpdate from the
	/// start time; a value of 1 or more triggers FinishAction.
	/// </summary>
	private float fProgress;

	/// <summary>
	/// True while MUpdateProgressbar has moved the bar forward. It stops the bar from being moved
	/// twice and tells the sleep branch to restore it.
	/// </summary>
	private bool progressBarFrontDisplayed;
	
	/// <summary>
	/// The bar's local position before it was moved forward, put back when the object goes to
	/// sleep.
	/// </summary>
	private Vector3 progressBarPositionStore;

    public int iLevel = 1;	// 食料生産機のレベル

    /// <summary>
    /// 起動時に初期化しているもの
    /// 主にローカル変数
    /// </summary>
    protected virtual void Awake()
    {
		// Alerts and bar start hidden; SetIcons turns the right ones on a frame later, based on
		// cData.
		goHarbestAlert.active = false;
		goAttributeAlert.active = false;
		goProgressBar.SetActive(false);
		cProgressBar = goProgressBar.GetComponent<Unity2DProgressBar>();
		// Subscribed here and removed in OnDestroy, so a destroyed house is no longer called when
		// the camera zooms.
		StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;

		// Only the x component of these copies feeds the scale formula, so the alerts always stay
		// uniformly scaled.
		initHarbestAlertScale = new Vector3( goHarbestAlert.transform.localScale.x, goHarbestAlert.transform.localScale.y, goHarbestAlert.transform.localScale.z );
		initAttributeAlertScale = new Vector3( goAttributeAlert.transform.localScale.x, goAttributeAlert.transform.localScale.y, goAttributeAlert.transform.localScale.z );
		// Without a main camera the alerts keep their prefab scale until the first zoom event
		// arrives.
		if( Camera.main != null )
		{
			HarbestAlertScaleChange( Camera.main.transform.localScale );
			AttributeAlertScaleChange( Camera.main.transform.localScale );
		}

		// Holds two empty slots until Init, MDoneShopping or Upgrade replaces it with the Crop
		// components found under graphics.
		cCrops = new Crop[2];

		timerLabel.text = string.Empty;
		cProgressBar.value = 0f; 
	}

	/// <summary>
	/// Receives the loaded map record and casts it to FoodHouseData, so it must be a food house
	/// record. It looks up the master row, registers the object and rebuilds the growth stage from
	/// making. It then restarts icon setup and, for the current player only, recomputes fGrowthTime
	/// from the stored jackpot result without replaying jackpot rewards.
	/// </summary>
	public override void Init( ref MapObjectData data )
	{
		cData = (FoodHouseData)data;
		// The index is masterId - 1, so masterId 2 reads element 1.
		cMaster = DApiReceiverData.masterFoodHouseLists[ cData.masterId-1 ];

		//SPコンバーター
		Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);

		//データの書き換えに対応するため、初期化毎に登録し直す
		GameObjectList.foodhouse.Add(transform.parent.gameObject);
		// cMaster.squareSize scales x and z, while y stays thin at 0.1.
		transform.parent.name = cMaster.name;
		transform.localScale = new Vector3( cMaster.squareSize, 0.1f, cMaster.squareSize );
		
		// 作物オブジェクト取得
		cCrops = traGraphicsRoot.Find("graphics").GetComponentsInChildren<Crop>();
	
		// 食料生産機の植物の成長状態を設定
		if (cData.making == 1) {
			// 未稼働
			eGrowiongState = GrowingStagte.STATE_NONE;

		}
		else if (cData.making == 2) {
			// 稼働中（通常フード・熟成のみフード）
			eGrowiongState = GrowingStagte.STATE_1ST;
		}else if (cData.making == 5) {
			//属性フードの熟成時間
			eGrowiongState = GrowingStagte.STATE_1ST;
		}else{
			// 稼働中（終了状態）
			eGrowiongState = GrowingStagte.STATE_FINISHED;
		}
		// Making 2 and 5 restart at the first stage even when most of the time has passed, and
		// ProgressTreats then advances one stage per call until it catches up. Making 3 and 4 both
		// map to the finished stage.
		SetCrops( );

		//OnEnableに移動	先にしないと飛ばない。
		OnEnable ();

		#region API再取得時の育成時間の計算

		//プレイヤーの起動時
		if (CurrentPlayer.IsPlayer()) {

			//通常フードの熟成時間;
			if (cData.foodType == 0) {

				// For normal food only the growing state needs a duration; idle and ready houses
				// leave fGrowthTime unchanged, as does a jackpot value other than 0, 1 or 2.
				if (cData.making == 2 ) {

					// ジャックポット発生判定
					switch (cData.jackpot) {
				
					// ジャックポットなし
					case 0:
						// masterFoods is indexed by foodMasId - 1, the same convention used
						// wherever this file reads masterFoods by food id.
						fGrowthTime = DApiReceiverData.masterFoods [cData.foodMasId - 1].buildTime;
						break;
				
					// 半分の時間
					case 1:
						// With init set to true, the halved time and blue bar are restored without
						// counting the jackpot goal or playing its sound and splash again.
						HalfTime (true, false);
						break;
					
					// 30秒or15秒
					case 2:
						BuildTime30 (true, false);
						break;
					
					}

				}

				//属性フード 
			} else if (cData.foodType == 1) {

				//属性フードのマスターデータ
				MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);

				//属性フード中で属性は１つのみ
				MasterAttributeFoodDetail masterDetail = MasterFood.items [0];

				//属性フード
				if (cData.making == 2 || cData.making == 5) { //熟成済みフードは5に設定(2 4 3)

					//フードの育成時間
					switch (cData.jackpot) {
				
					// Jackpot 0 means the unmodified time from the attribute master, chosen by
					// phase: foodMakingTime while growing and agingFoodMakingTime while aging.
					case 0:
						// 作成中の時
						if (cData.making == 2) {
							fGrowthTime = masterDetail.foodMakingTime;
						}
						// 完成後の場合
						else if (cData.making == 5) {
							// Aging restores the aging bar colours here; the jackpot paths set the
							// same colours inside HalfTime and BuildTime30.
							fGrowthTime = masterDetail.agingFoodMakingTime;
							cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.AGING);
							cProgressBar.SetBackGroundImage(Unity2DProgressBar.PROGRESSBAR_COLOR.GREEN);

						}
						break;
				
					case 1:
						HalfTime (true, true);
						break;
				
					case 2:
						BuildTime30 (true, true);
						break;
					
					}

				}

			}


		}

		#endregion API再取得時の育成時間の計算

		// The result is ignored; the call is made for its tutorial side effects on reload, such as
		// moving to the finish event when making is already 3.
		CheckTutorial ();
	}

	//Texless対応
	public override void ChangeUnity2D(GameObject root = null){
		//Sprite用コンバータ
		Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);

	}

	/// <summary>
	/// Hides the sprite of every Crop under graphics so that no plant shows. It disables renderers
	/// rather than removing objects, and crops without a SpriteRenderer are left as they are. It
	/// also refreshes cCrops.
	/// </summary>
	public void InitSetCrops(){

		//害虫処理（属性フードの為、警告：６番目警告の後に、植物ができてしまうのを回避する処理）
		//植物を処理
		cCrops = traGraphicsRoot.Find("graphics").GetComponentsInChildren<Crop>();
		foreach(var crop in cCrops){
			// 木のオブジェクトは消すできるだけ不要な処理省いていく
			SpriteRenderer rend =crop.gameObject.GetComponent<SpriteRenderer>();
			if( rend != null ) {
				rend.enabled =false;
			}
			
		}

	}

	/// <summary>
	/// Runs both when Unity enables the object and on the explicit call from Init. Each run starts
	/// a new SetIcons coroutine and lets FlashIfActive update the highlight.
	/// </summary>
	protected virtual void OnEnable() {

		//必ずサンプル側から呼ばれるので StopCoroutine は不要
		StartCoroutine( SetIcons() );
		FlashIfActive();
	}


	//イベントの削除
	private void OnDestroy () {
		StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
	}
	/// <summary>
	/// Zoom event handler; the scale passed in is used the same way as the camera's local scale in
	/// Awake, and only its x is read.
	/// </summary>
	private void mainCameraPitchOutEvent (Vector3 scale) {
		HarbestAlertScaleChange( scale );
		AttributeAlertScaleChange( scale );
	}

	/// <summary>
	/// Maps the camera scale onto the line through (min zoom, initial × min/max) and (max zoom,
	/// initial). That line passes through the origin, so size = initial × scale.x / max zoom. For
	/// example, with initial 1, max zoom 10 and scale.x 5, the alert becomes 0.5.
	/// </summary>
	private void HarbestAlertScaleChange( Vector3 scale ) {
		Vector2 minPos = new Vector2( StageDirectorWithServer.OutGetMinZoomSize(), initHarbestAlertScale.x*StageDirectorWithServer.OutGetMinZoomSize()/StageDirectorWithServer.OutGetMaxZoomSize() );
		Vector2 maxPos = new Vector2( StageDirectorWithServer.OutGetMaxZoomSize(), initHarbestAlertScale.x );
		LinearFunctionReslut result = ObjectCollider.CalLinearfunction( minPos, maxPos );
		float size = result.slope*scale.x + result.intercept;
		goHarbestAlert.transform.localScale = new Vector3(size,size,size);
	}
	/// <summary>
	/// Same mapping as HarbestAlertScaleChange, using the attribute alert's initial scale instead.
	/// </summary>
	private void AttributeAlertScaleChange( Vector3 scale ) {
		Vector2 minPos = new Vector2( StageDirectorWithServer.OutGetMinZoomSize(), initAttributeAlertScale.x*StageDirectorWithServer.OutGetMinZoomSize()/StageDirectorWithServer.OutGetMaxZoomSize() );
		Vector2 maxPos = new Vector2( StageDirectorWithServer.OutGetMaxZoomSize(), initAttributeAlertScale.x );
		LinearFunctionReslut result = ObjectCollider.CalLinearfunction( minPos, maxPos );
		float size = result.slope*scale.x + result.intercept;
		goAttributeAlert.transform.localScale = new Vector3(size,size,size);
	}

	/// <summary>
	/// Waits one frame, then rebuilds every icon from cData alone, so repeated runs end in the same
	/// result.
	/// </summary>
	private IEnumerator SetIcons() {
		yield return 0;
		// Everything is hidden first, so only the branch below decides what is shown.
		goArrowAlert.SetActive(false);
		goHarbestAlert.active = false;
		goAttributeAlert.active = false;
		goProgressBar.SetActive( false );

		// Normal food: making 3 shows the harvest balloon, making 2 shows the bar, and any other
		// value shows neither.
		if (cData.foodType == 0) {
			if (cData.making == 3) {
				goHarbestAlert.active = true;
				goProgressBar.SetActive( false );
			} else if (cData.making == 2) {
				goHarbestAlert.active = false;
				goProgressBar.SetActive( true );
				MUpdateProgressbar();
			} else {
				goHarbestAlert.active = false;
				goProgressBar.SetActive( false );
			}
		} else if (cData.foodType == 1) {
			// Attribute food: making 2 and 5 show the bar, while 4 and 3 show the balloon with the
			// growth-end or aging-end sprite respectively.
			if (cData.making == 2) {
				goAttributeAlert.active = false;
				goProgressBar.SetActive( true );
				MUpdateProgressbar();
			} else if (cData.making == 4) {
				goAttributeAlert.active = true;
				goAttributeAlert.GetComponent<UISprite>().spriteName = ATTRIBUTE_BALLOON_GROWTH_END;
				goProgressBar.SetActive( false );
			} else if (cData.making == 5) {
				goAttributeAlert.active = false;
				goProgressBar.SetActive( true );
				MUpdateProgressbar();
			} else if (cData.making == 3) {
				goAttributeAlert.active = true;
				goAttributeAlert.GetComponent<UISprite>().spriteName = ATTRIBUTE_BALLOON_AGING_END;
				goProgressBar.SetActive( false );
			} else {
				goAttributeAlert.active = false;
				goProgressBar.SetActive( false );
			}
		}
		goResearchAlert.active = cData.status == 4;
	}

	/// <summary>
	/// Only STATE_SELECTED is handled; any other state does nothing here.
	/// </summary>
	public override void MSetStatus( State state ) {
		switch ( state ) {
			case State.STATE_SELECTED:
				if( cData.foodType == 0 ) {
					// Tapping a ready normal house collects the food at once instead of opening
					// the menu.
					if (cData.making == 3) {
						if (!goHarbestAlert.active) {
							goHarbestAlert.SetActive(true);
						}
						StartCoroutine(MHarvestFoods());
					}else{
						// When the tutorial gate refuses, the method returns before the stage
						// director is stopped.
						if( !CheckTutorial() ) {
							return;
						}
						MSelectObject( true );
					}
				}else if( cData.foodType == 1 ) {
					MAttributeFoods();
				}
				// Reached after a harvest, the menu or attribute handling, but not after the
				// tutorial early return.
				ObjectCollider.goStageDirector.SendMessage( "StopStageDirector" );
			break;
		}
	}

	/// <summary>
	/// While the object is awake and the bar is visible, the bar is moved once: its screen position
	/// is re-projected to world space with a z of -1. When the object sleeps, the saved local
	/// position is put back.
	/// </summary>
	public override void MUpdateProgressbar() {
		if( eState != ObjectCollider.State.STATE_SLEEP && goProgressBar.activeInHierarchy &&  !progressBarFrontDisplayed ) {

			progressBarFrontDisplayed = true;

			// Saved before the move so the sleep branch can return the bar to exactly where it
			// was.
			progressBarPositionStore = goProgressBar.transform.localPosition;
			Vector3 sp = goProgressBar.transform.position;
			//ワールド位置をスクリーン位置に変換する
			Vector3 vec = Camera.main.WorldToScreenPoint( sp );
			Vector3 vec1 = Camera.main.ScreenToWorldPoint( new Vector3( vec.x, vec.y, -1 ) );
			goProgressBar.transform.position = vec1; 
		}
		
		// The bar is only restored if a move actually happened, so repeated sleep calls do
		// nothing.
		if( eState == ObjectCollider.State.STATE_SLEEP && progressBarFrontDisplayed ) {
			progressBarFrontDisplayed = false;
			Vector3 vec1 = Camera.main.ScreenToWorldPoint(progressBarPositionStore);
			goProgressBar.transform.localPosition = progressBarPositionStore;
		}

	}

	/// <summary>
	/// Progress is computed from the clock difference to the start time, not from the number of
	/// fixed steps, so its speed does not depend on the timestep.
	/// </summary>
	protected virtual void FixedUpdate()
	{

		// 通常フードの作成中のとき
		if (cData.making == 2 || cData.making == 5) {

			// 育成を进める
			ProgressTreats();

		}

		// 通常フードの刈り取りのとき
		if (cData.foodType == 0) {
			// Re-shows a finished balloon if something hid it. This repeats on every fixed step
			// until a harvest changes making.
			if (cData.making == 3 && !goHarbestAlert.active ) {
				goHarbestAlert.SetActive(true);
			}
		} else if (cData.foodType == 1) {
			// 属性フードの栽培が完了したとき
			if (cData.making == 4 && !goAttributeAlert.active) {
				// Making 4 shows the growth-end sprite and making 3 the aging-end sprite; the
				// sprite is set together with activation.
				goAttributeAlert.SetActive(true);
				goAttributeAlert.GetComponent<UISprite>().spriteName = ATTRIBUTE_BALLOON_GROWTH_END;

				// 属性フードの熟成が完了したとき
			} else if (cData.making == 3 && !goAttributeAlert.active) {
				goAttributeAlert.SetActive(true);
				goAttributeAlert.GetComponent<UISprite>().spriteName = ATTRIBUTE_BALLOON_AGING_END;
			}
		}
	}

	/// <summary>
	/// 食料生産機での収穫を进める
	/// </summary>
	void ProgressTreats(){

        // Elapsed time is measured from cData.makingBeginDateTime, not the build time, using the
        // same DinoDateTime clock that wrote it. Progress works out to elapsed / fGrowthTime; with
        // fGrowthTime 120 and 50 seconds elapsed, it is about 0.42.
        float now = 0;					// 現在の时间
        float leftTime = 0;				// 残りの时间

        // 現在の时间を取得(注： 稼働开始时间(buildBeginDateTime)ではない)
        now = (float)((DinoDateTime.GetDinosaurPstTime()
            - cData.makingBeginDateTime).TotalSeconds);

        // 残りの时间＝トータルの时间-稼働开始时间
        leftTime = fGrowthTime - now;

        // 0～1.0の間の进捗度を计算
        fProgress = (fGrowthTime - leftTime) / fGrowthTime;


		// Remaining whole seconds after truncating each side: 62.5 and 10.9 give 62 - 10 = 52.
		RemainTime( timerLabel, cProgressBar.foregroundWidget, (int)fGrowthTime - (int)now );

		//属性属性フードの熟成時にはプログレスバーの背景を設定する。
		if(cData.foodType==1 && cData.making == 5){
			// During aging the background stays visible behind the aging fill.
			cProgressBar.ShowBackGroundImage();
		}
		
        // 食料生産機の状態を更新
        if (fProgress < 1)
        {
            // At 1 or more the bar keeps its last value, and FinishAction then resets it to 0.
            cProgressBar.value = fProgress;
        }

        // 仕様で与えられている収穫の进捗に応じて画像を更新
        // 01/3がたったら做物のサイズが大きくなる
        if (eGrowiongState == GrowingStagte.STATE_1ST && fProgress > 0.33f)
        {
            // The else-if chain moves at most one stage per call. A house reloaded after its time
            // ran out goes from 1ST to 2ND, then to 3RD on the next call, and only reaches
            // FinishAction on the third.
            eGrowiongState = GrowingStagte.STATE_2ND;
            SetCrops();
			FlashIfActive();
        }
		else if( eGrowiongState == GrowingStagte.STATE_2ND &&fProgress > 0.66f){

			eGrowiongState = GrowingStagte.STATE_3RD;
			SetCrops();
			FlashIfActive();

		}else if(fProgress >= 1)
        {
            // For foodType 0 or 1, FinishAction moves making away from 2 and 5, so FixedUpdate
            // stops calling this method.
            FinishAction();
            SetCrops();
			FlashIfActive();
		}
	}

	/// <summary>
	/// 作物描画用メゾット
	/// </summary>
	private void SetCrops()
	{
		// 食料生産機
		foreach(var crop in cCrops){

			// Each crop decides its look from the stage, the food id and the food type; an empty
			// cCrops does nothing.
			crop.ChangeCrops(eGrowiongState,cData.foodMasId,cData.foodType);

		}
	}

	protected override void NyOnMouseUp()
	{
		// Taps are ignored until all map objects have finished loading.
		if (!StageDirectorWithServer.makeMapObjectLoadEnd) {
			return;
		}
		
		//メニューボタンを有効に設定
		if( IsBalloon() ) {
			// menuButtonMove is set to the inverse of IsBalloon().
			menuButtonMove = false;
		} else {
			menuButtonMove = true;
		}
		
		// Acts only on a normal visit, on a tap that was not a drag, and outside move, shop and
		// path edit modes.
		if( Option.VisitType == Option.VISIT_TYPE.NORMAL &&
			!boIsDragged &&
			eState != State.STATE_MOVE &&
			eState != State.STATE_SHOP &&
			StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT
		) {
			if( ObjectCollider.goSelectedObject != gameObject ) {
				//選択数が0でなかった場合
				if( ObjectCollider.goSelectedObject != null ) {
					// If the current selection can be released, it is put to sleep and this house
					// becomes the selection. Otherwise, if that selection is planting a seed and
					// this house shows the arrow, the seed is planted here instead.
					if(ObjectCollider.MObjectUnlockState()) {
						ObjectCollider.goSelectedObject.SendMessage("MSleepObject", true );
						ObjectCollider.goSelectedObject = gameObject;
						StageDirectorWithServer.MSelectedObject( gameObject.transform.parent.tag );
						MSetStatus( State.STATE_SELECTED );
						BuildingSound( true );
					} else if(ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == State.STATE_PLANT_SEED && goArrowAlert.active) {
						ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MPlantSeed( gameObject );
					}
					//選択数が0の場合
				} else {
					ObjectCollider.goSelectedObject = gameObject;
					StageDirectorWithServer.MSelectedObject( gameObject.transform.parent.tag );
					MSetStatus( State.STATE_SELECTED );
					BuildingSound( true );
				}
			} else if( eState != State.STATE_PLANT_SEED ) {		//小動物（青葉）の飼育中には報酬の獲得ができないため。
				// Tapping the house that is already selected re-runs selection without the
				// building sound, except while a seed is being planted.
				ObjectCollider.goSelectedObject = gameObject;
				StageDirectorWithServer.MSelectedObject( gameObject.transform.parent.tag );
				MSetStatus( State.STATE_SELECTED );
			}
		}
		// The drag flag is cleared on every release, so the next tap starts fresh.
		boIsDragged = false;

	}


	/// <summary>
	/// 購入完了時に呼ぶメゾット
	/// </summary>
	public override void MDoneShopping()
	{
		//移動用の平面を削除
		DeleteMovePlane();

		// Finishes placing a newly bought house: registers its data and object, charges
		// coinsToBuy, grants experience, and stores the local x/z and build time. It then loads
		// the crops, counts the goal, maps the cell and sets research to INIT_RESEARCH.
		MSelectObject( true );

		//データ登録
		DApiReceiverData.foodHouseDataLists.Add(cData);

		//GameObjectListに登録
		GameObjectList.foodhouse.Add(transform.parent.gameObject);
        
		// お金を引く
		DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;

		// 経験値が上がる
		DApiReceiverData.playerData.totalExp += cMaster.exp;
		MakeSplash( RewardType.TYPE_EXP, cMaster.exp, 1 );

		// データのxとzの座標をローカルポジションで登録
		cData.posX = this.transform.parent.localPosition.x;
		cData.posZ = this.transform.parent.localPosition.z;
		cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
		cData.expandVer = 7;

		//作物を初期化
		cCrops = traGraphicsRoot.Find("graphics").GetComponentsInChildren<Crop>();
		// The crops must be fetched before SetCrops, because the array from Awake holds only empty
		// slots.
		SetCrops();

		//クエスト用カウンター
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_FOOD_HOUSE, cMaster.id, 1, false, true);

		//エフェクト計測用
		EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.FOODHOUSE, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy);

		//パスの削除
		DestroyPath ();
		//マッピングの処理 
		MappingObject( transform, MapData.ObjectType.FOOD_HOUSE );

		SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_PLACE );    //SE再生

		// 食料生産機生成時、研究レベルを最大レベルに一時的に变更
		cData.research = INIT_RESEARCH;
	}

	/// <summary>
	/// 移動が完了した(場所が確定した)時に呼ばれるメゾット
	/// </summary>
	public override void MDoneMove()
	{
		// Same position save and mapping as a purchase, but without charging or registering.
		MSelectObject( true );
		DeleteMovePlane();

		// データのxとzの座標をローカルポジションで登録
		cData.posX = this.transform.parent.localPosition.x;
		cData.posZ = this.transform.parent.localPosition.z;

		//パスの削除
		DestroyPath ();
		//マッピングの処理 
		MappingObject( transform, MapData.ObjectType.FOOD_HOUSE );
		SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_PLACE );    //SE再生

	}

	/// <summary>
	/// 建物を売却した時によばれるメゾット
	/// </summary>
	protected void MSellObject()
	{

		//強化か設置時にお金がなくなることの無いようにできた設定
		MakeSplash( RewardType.TYPE_COIN, cMaster.coinsToBuy/2, 1 );

		// データから食料生産機を削除
		DApiReceiverData.foodHouseDataLists.Remove(cData);

		//GameObjectListから削除
		GameObjectList.foodhouse.Remove(transform.parent.gameObject);
		// The refund is half of coinsToBuy with integer division, so 125 gives 62. Unity defers
		// Destroy to the end of the frame, which leaves transform usable by MappingObject below.
		Destroy(transform.parent.gameObject);

		// お金を戻す
		DApiReceiverData.playerData.statusInfo.coins += cMaster.coinsToBuy / 2;

		//最後に選択している建物のを消している為、男素知らずな感じで修正。
		ObjectCollider.goSelectedObject = null;
		//選択しているオブジェクトのタグを取得して変数に保存
		StageDirectorWithServer.MSelectedObject( "map" );

		//マッピングの処理
		MappingObject(transform, MapData.ObjectType.NONE);

	}

	/// <summary>
	/// 強化する
	/// </summary>
	private void Upgrade()
	{
		// 強化したボタン押したときにこっちに来る。

		//エフェクト計測用・強化したらは購入で判断
		EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.FOODHOUSE, EnumEffectMeasureCategory2.UPGRADE, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, DApiReceiverData.masterFoodHouseLists[cMaster.id].coinsToBuy );

		// 飼育小屋の変更
		cMaster = DApiReceiverData.masterFoodHouseLists[cMaster.id];
		// The next master is masterFoodHouseLists[cMaster.id]: with 1-based ids, house 2 at index
		// 1 moves to index 2, the following row. The analytics entry above reads that same row
		// before cMaster is replaced.
		cData.masterId = cMaster.id;

		// お金が引く
		DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;

		// 経験値が上がる
		DApiReceiverData.playerData.totalExp += cMaster.exp;
		MakeSplash( RewardType.TYPE_EXP, cMaster.exp, 1 );

		// 画像等の再生成
		Destroy(traGraphicsRoot.Find("graphics").gameObject);
		// The graphics are replaced by a fresh instance of the new prefab under traGraphicsRoot,
		// with its position, rotation and scale reset.
		GameObject graphics = Instantiate(Resources.Load(cMaster.prefabPath)) as GameObject;
		graphics.name = "graphics";
		graphics.transform.parent = traGraphicsRoot;
		graphics.transform.localPosition = Vector3.zero;
		graphics.transform.localRotation = Quaternion.identity;
		graphics.transform.localScale = new Vector3(1f, 1f, 1f);

		//SP変換処理
		Unity2dSpriteConverter.ConverterSpriteRenderer(graphics);

		//強化前の作物として取得していた物をnullに置き換える。
		cCrops = null;
		// The crops must come from the new graphics, because the old ones were destroyed with the
		// previous instance.
		cCrops = graphics.GetComponentsInChildren<Crop>();
		SetCrops();

		//タップ時にすぐにメニューが出てくるため、強化メニューを閉じる処理を追加した、仕様的に改善の余地あり。
		MSelectObject(true);

		//クエスト用カウンター
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_FOOD_HOUSE, cMaster.id, 1, false, true);
	}

	/// <summary>
	/// 属性フードを植える場所存在チェック
	/// </summary>
	public static bool MPlantSeedCheck()
	{
		// Searches from the selected object. Every built, attribute-capable, idle house other than
		// the selection gets its arrow, and the nearest one becomes the camera target. Returns
		// false and shows a dialog when there is none.
		bool boCheck = false;
		// Starts at the selection's own position, so a distance of 0 means no candidate has been
		// taken yet.
		Vector3 vec3Pos = ObjectCollider.goSelectedObject.transform.parent.localPosition;
		foreach ( GameObject go in GameObjectList.foodhouse ) {
			FoodHouse cFoodHouse = go.GetComponentInChildren<FoodHouse>();

			//該当のフードハウスが稼動中かを判断して属性フードが作れる場所かを判断する。
			if ( cFoodHouse.cData.status != MapObjectStatus.BUILD_IN_PROGRESS && cFoodHouse.cMaster.attributeFood == 1 ) 
            {
                if (ObjectCollider.goSelectedObject == cFoodHouse.gameObject)
                {	// 自分自身の食料生産機は除く
					continue;
				}
                if ( cFoodHouse.cData.making == 1 ) 
                {		// 未稼働の場合
					cFoodHouse.MEnableAllowObject();
					boCheck = true;
					// Keeps the candidate closest to the selection. For example, with the
					// selection at the origin, a first idle house at distance 5 is taken because
					// the stored distance is 0; a later one at 3 replaces it, but one at 8 does
					// not.
					if( ( vec3Pos - ObjectCollider.goSelectedObject.transform.parent.localPosition).magnitude > ( go.transform.localPosition - ObjectCollider.goSelectedObject.transform.parent.localPosition).magnitude ||
						( vec3Pos - ObjectCollider.goSelectedObject.transform.parent.localPosition).magnitude == 0 )
					{		// ①距離がさっきの方が近かった場合か②最初の場合
						
						// 該当の食料生産機に移動する
						vec3Pos = go.transform.localPosition;
					}
				}
			}
		}

		//周りに作物の植る場所が無い場合はエラー
		if( !boCheck ) { 
			MainGUI.GetMainGUI().SetOKDinalog( Dialog.ICON_TYPE.Exclamation,
															 Localization.Get( "SeineGeneratingNotPlantSeedTitle" ),
															 Localization.Get( "SeineGeneratingNotPlantSeedWord" ),
															 false, null );
			return false;
		}

		//該当の属性フードを作る場所にカメラを移動する
		ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().StartCoroutine( ObjectCollider.FocusOnVector3(vec3Pos) );

		//属性フードを作れるかの判定で、該当のフードハウスを見つけたときはtrueを返す
		return true;
	}

	/// <summary>
	/// 収穫ドキドキ育成開始
	/// </summary>
	/// <param name="foodMasterId">食料生産機のマスターデータ(Food{each}のeachの部分)</param>
	/// <param name="foodType">0:通常フード作成開始 1:属性フード作成開始</param>		
	public void MStartGrowingTreat(uint foodMasterId, int foodType = 0) {

		//フードハウスの状態　成長状態
		eGrowiongState = GrowingStagte.STATE_1ST;

		//生産中のID
		cData.foodMasId = (int)foodMasterId;

		//食料生産機の飼育中に設定
		cData.making    = 2;				
		//属性かどうか
		cData.foodType  = foodType;

		// Update Proguress Bar to Zero
		fProgress = 0;
		timerLabel.text = string.Empty;

		//プログレスバーを表示するため、オブジェクトを描画
		goProgressBar.SetActive(true);
		// The bar is shown and positioned before the start time is recorded below.
		MUpdateProgressbar();

		//作成開始时间を現在のDinosaur时间で保存		//UI用とは分けてある。誤差を補正する為
		cData.makingBeginDateTime = DinoDateTime.GetDinosaurPstTime();

		//属性フードの作成場合は平原へのフードの作物を植えることのできない
		if (foodType == 0) {

			// Normal food costs the coinsToBuy of its master row; attribute food is not charged
			// here.
			DApiReceiverData.playerData.statusInfo.coins -= DApiReceiverData.masterFoods [cData.foodMasId - 1].coinsToBuy;

			//エフェクト計測用・フード購入で判断
			EffectMeasureManager.AddUsedValueData( EnumEffectMeasureCategory1.FOODS, 
			                                       EnumEffectMeasureCategory2.MAKE, 
			                                       EnumMasterDataParam.SELL_FLAG_ON, 
			                                       cData.foodMasId, 
			                                       DApiReceiverData.masterFoods [cData.foodMasId - 1].coinsToBuy );


		//属性フードの場合は周りのフードハウスには、作物を植えることのできないように設定
		} else if (foodType == 1) {

			//属性フードのマスターデータ
			MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);
			
			//属性フード中で属性は１つのみ
			MasterAttributeFoodDetail masterDetail = MasterFood.items [0];
			
			//クエスト用カウンター （栽培開始したときにカウントする）
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_ATTRIBUTE_FOOD_PLANT, masterDetail.attribute, 1, false, true);
			
			//フード生産機の植え込み状態の設定
			MDisableMoveAllowAll();
		}


		// Crops return to the first stage, and the bar becomes green with no background until a
		// jackpot overrides it.
		SetCrops();
		cProgressBar.SetImage( Unity2DProgressBar.PROGRESSBAR_COLOR.GREEN );
		cProgressBar.HideBackGroundImage();

		// Called last because it reads the foodType and the making value of 2 set above to pick
		// the base time and the rate columns.
		SetGrowthTimeWithJackPot ();
	}

	//ジャックポット計算部分
	private void SetGrowthTimeWithJackPot ()
	{

		//フードのタイプ
		int foodTypee = cData.foodType;


		//各フードの元々の生産時間
		int foodMakeTime = 0;

		//属性フード判定
		bool isAttributeFood = false;

		//各フードの元々の作成時間を取得
		if(foodTypee==0){

			//通常フード（各フードの生産時間）
			foodMakeTime = DApiReceiverData.masterFoods [cData.foodMasId - 1].buildTime;

			//属性フード
		}else if(foodTypee==1){

			//属性フードのマスターデータ
			MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);

			//属性フード中で属性は１つのみ
			MasterAttributeFoodDetail masterDetail = MasterFood.items [0];

			//属性フード判定
			isAttributeFood = true;

			//作成中か熟成中かで時間が別れる
			if(cData.making==2){

				// The attribute base time depends on the phase: making 2 uses foodMakingTime and 5
				// uses agingFoodMakingTime; any other value leaves 0.
				foodMakeTime = masterDetail.foodMakingTime;

				//作成中か熟成中かで時間が別れる
			}else if(cData.making==5){

				foodMakeTime = masterDetail.agingFoodMakingTime;
			
			}

		}

		//ジャックポット判定（レベル４以上で可能）
		if ( 4 <= CalcPlayerLv.CalcLv() )
		{
			//ジャックポットの呼び出し回数増加
            DApiReceiverData.playerData.jackPotActionCount++;

			// 1回目はジャックポットが出ない
            if (2 > DApiReceiverData.playerData.jackPotActionCount)
            {
                // The counter only rises at player level 4 and above. The first roll after
                // reaching that level is count 1 and never a jackpot, and count 2 is always a
                // half-time jackpot.
                cData.jackpot = 0;
				fGrowthTime = foodMakeTime;

            }
			//初回ジャックポット(データベースを参照しない)
            else if (DApiReceiverData.playerData.jackPotActionCount == 2)
            {
				//飼育値の半分にする。
				HalfTime(false,isAttributeFood);
				// The jackpot dialog is shown only for this guaranteed half-time jackpot.
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetJackPotDialog());
			}
			//上記以外
			else
            {
                // ジャックポットのレベルを決定(ファーム拡張レベル)
                int level = StageDirectorWithServer.CalcNumExpansion();

                // 1から100のランダムな数を取得
                int rand = UnityEngine.Random.Range(1, 100);

                // ジャックポット判定に使用する変数を初期化
                int half = 0;			//半分
                // half and sec30 are percentage thresholds from the row for the farm expansion
                // level. Unity's integer Random.Range excludes its maximum, so rand runs from 1 to
                // 99. With half 10 and sec30 5, rand 7 halves the time, 12 gives the short-time
                // jackpot and 40 gives none.
                int sec30 = 0;			//30秒

                //（属性フードで無い場合）
                if(!isAttributeFood){

                    //通常フードのジャックポットのデータベースから取得
                    half = DApiReceiverData.masterJackPots.jackPotItems[level].normalFoodRateHalf;
                    sec30 = DApiReceiverData.masterJackPots.jackPotItems[level].normalFoodRateSec30;

                //属性フードの作成中の場合
                }else if(cData.making==2){

                    //属性フードのジャックポットのデータベースから取得（作成中）
                    half = DApiReceiverData.masterJackPots.jackPotItems[level].attributeFoodRateHalf;
                    sec30 = DApiReceiverData.masterJackPots.jackPotItems[level].attributeFoodRateSec30;

                }else if(cData.making==5){

                    //属性フードのジャックポットのデータベースから取得（熟成時）
                    half = DApiReceiverData.masterJackPots.jackPotItems[level].attributeAgingFoodRateHalf;
                    sec30 = DApiReceiverData.masterJackPots.jackPotItems[level].attributeAgingFoodRateSec30;

                }

				// ジャックポット発生判定
				if( rand <= half + sec30)
				{
					// 半分になる
					if (rand <= half)
					{
						HalfTime(false, isAttributeFood);
					}
					// 秒数が30になる
					else {

						BuildTime30(false, isAttributeFood);
					}

				} else
				{
					// ジャックポット無し
					cData.jackpot = 0;
					// Jackpot 0 is stored so that Init restores the plain base time.
					fGrowthTime = foodMakeTime;
				}

				// This only builds a debug log line describing the roll.
				string strKind = string.Empty;
				if ( isAttributeFood )
				{
					if ( cData.making == 5 )
						strKind = "属性熟成Food";
					else
						strKind = "属性収穫Food";
				}
				else
				{
					strKind = "通常Food";
				}

				string dubageLogStr = string.Format(
					strKind+" Jackpot 拡張:{0} Rand:{1} 半分:{2} 30秒:{3} JTry回数:{4}",
					level,rand,half,sec30,DApiReceiverData.playerData.jackPotActionCount
				);

				DebugPlayMode.BehaviorLog( dubageLogStr );
			}
		}
		//ジャックポットが出ない
		else
		{
			// Below level 4 there is no jackpot and the counter stays unchanged.
			cData.jackpot = 0;
			fGrowthTime = foodMakeTime;
		}
	}

	// ジャックポットの処理
	void HalfTime(bool init, bool isAttributeFood)
	{
		// ジャックポットデイリーリワード
		if (!init) {
			// init is true only when called from Init, where just the stored result is reapplied.
			// Otherwise the goal, sound and splash fire; the second goal argument is 1 here and 2
			// in BuildTime30, keeping the two kinds apart.
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_JACKPOT, 1, 1, false, true);
			
			// 効果音再生
			SoundManager.PlaySE(SoundManager.SE_TYPE.JACKPOT_HALF);
			
			// 宝石画面エフェクト表示
			MakeSplash(RewardType.TYPE_JEWELS, 0, 1);
		}
		
		// ジャックポット発生
		cData.jackpot = 1;

		//通常フードの場合は
		if(!isAttributeFood){
		
			// Float division keeps half seconds, so 125 becomes 62.5.
			fGrowthTime = DApiReceiverData.masterFoods[cData.foodMasId - 1].buildTime / 2.0f;
			cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE );
			cProgressBar.HideBackGroundImage();

			DebugPlayMode.Log("[AttributeFood]通常フードのHalfTimeのJackPot発生");	
		
		//属性フードの場合（作成中と熟成中で別れる）
		}else{


			//属性フードのマスターデータ
			MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);
			
			//属性フード中で属性は１つのみ
			MasterAttributeFoodDetail masterDetail = MasterFood.items [0];


			//属性フードの作成中の時
			if(cData.making==2){
				
				fGrowthTime = masterDetail.foodMakingTime/2.0f;
				cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE );
				cProgressBar.HideBackGroundImage();
				
				DebugPlayMode.Log("[AttributeFood]熟成フードの作成中のHalfTimeのJackPot発生");	//凡例をいい加減に記載	う、、、
			
			//属性フードの熟成中の時
			}else if(cData.making==5){
				
				fGrowthTime = masterDetail.agingFoodMakingTime/2.0f;
				cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE );
				// During aging the fill turns blue while the green background stays.
				cProgressBar.SetBackGroundImage(Unity2DProgressBar.PROGRESSBAR_COLOR.GREEN);
				
				DebugPlayMode.Log("[AttributeFood]熟成フードの熟成中のHalfTimeのJackPot発生");	//凡例をいい加減に記載	う、、、
			}
		}

	}

	// ジャックポットの処理
	void BuildTime30(bool init, bool isAttributeFood)
	{
		// ジャックポットデイリーリワード
		if (!init) {
			// Same init rule as HalfTime. The new time is 30 seconds unless the base is already
			// exactly 30, in which case it is 15: a 600-second base becomes 30, and a 30-second
			// base becomes 15.
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_JACKPOT, 2, 1, false, true);
			
			// 効果音再生
			SoundManager.PlaySE(SoundManager.SE_TYPE.JACKPOT_30);
			
			// 宝石画面エフェクト表示
			MakeSplash(RewardType.TYPE_JEWELS_FOUNTAIN, 0, 1);
		}

		// ジャックポット発生
		cData.jackpot = 2;

		//通常フードの場合は
		if(!isAttributeFood){

			//フードの暮成時間にかんする処理（通常フードの場合）
			// 通常30＞15 それ以外＞30
			fGrowthTime = DApiReceiverData.masterFoods[cData.foodMasId - 1].buildTime != 30 ? 30 : 15;
			cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE )   ;
			cProgressBar.HideBackGroundImage();

			DebugPlayMode.Log("[AttributeFood]通常フードのBuildTime30のJackPot発生");	
		
			//属性フードの場合（作成中と熟成中で別れる）
		}else{
			
			
			//属性フードのマスターデータ
			MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);
			
			//属性フード中で属性は１つのみ
			MasterAttributeFoodDetail masterDetail = MasterFood.items [0];
			
			//属性フードの作成中の時
			if(cData.making==2){
				
				fGrowthTime = masterDetail.foodMakingTime != 30 ? 30 : 15;
				cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE )   ;
				cProgressBar.HideBackGroundImage();
				
				DebugPlayMode.Log("[AttributeFood]熟成フードの作成中のBuildTime30のJackPot発生");	//凡例をいい加減に記載	う、、、
				
				//属性フードの熟成中の時
			}else if(cData.making==5){
				
				fGrowthTime = masterDetail.agingFoodMakingTime != 30 ? 30 : 15;
				cProgressBar.SetImage(Unity2DProgressBar.PROGRESSBAR_COLOR.BLUE );
				cProgressBar.SetBackGroundImage(Unity2DProgressBar.PROGRESSBAR_COLOR.GREEN);
				
				DebugPlayMode.Log("[AttributeFood]熟成フードの熟成中のBuildTime30のJackPot発生");	//凡例をいい加減に記載	う、、、
				
			}
		}
	}

	/// <summary>
	/// 収穫完了
	/// </summary>
	public void FinishAction() {

		// The stage goes to finished first, so SetCrops shows the finished crop in every branch
		// below.
		eGrowiongState = GrowingStagte.STATE_FINISHED;

		// 通常フードの収穫完了
		if ( cData.foodType == 0 ) {
	
			// 収穫が完了した時の処理
			cProgressBar.value = 0;
			goProgressBar.SetActive(false);
			goHarbestAlert.SetActive(true);
			// FixedUpdate also re-shows the balloon for this value if it is ever hidden before
			// collection.
			cData.making    = 3;
			SetCrops( );

			// 【チュートリアル処理】
			CheckTutorial();

			if( ObjectCollider.goSelectedObject == gameObject ) {
				MSleepObjectWithState();
			}

		// 属性フード
		} else if ( cData.foodType == 1 ) {

			//初回作成の場合
			if ( cData.making == 2 ) {

				// Attribute growth is done: making goes from 2 to 4 and waits for the player to
				// age or collect.
				cData.making = 4;
				cProgressBar.value = 0;
				goProgressBar.SetActive(false);
				goAttributeAlert.SetActive(true);
				goAttributeAlert.GetComponent<UISprite>().spriteName = ATTRIBUTE_BALLOON_GROWTH_END;
				SetCrops();

				if( ObjectCollider.goSelectedObject == gameObject ) {
					MSleepObjectWithState();
				}

			//属性フードの熟成中の場合
			} else if ( cData.making == 5 ) {

				// Aging is done: making goes from 5 to 3, ready to collect the aged food.
				cData.making = 3;
				cProgressBar.value = 0;
				goProgressBar.SetActive(false);
				goAttributeAlert.SetActive(true);
				goAttributeAlert.GetComponent<UISprite>().spriteName = ATTRIBUTE_BALLOON_AGING_END;
				SetCrops();

				if( ObjectCollider.goSelectedObject == gameObject ) {
					MSleepObjectWithState();
				}
			}
		}
	}

	/// <summary>
	/// 収穫処理Enumerator
	/// </summary>
	private IEnumerator MHarvestFoods()
	{

		// A harvest started without a selection selects this house, so the state checks below have
		// an object to read.
		if( ObjectCollider.goSelectedObject == null ) {
			ObjectCollider.goSelectedObject = this.gameObject;
		}

		// フードのマスターデータ取得
		int getFood = DApiReceiverData.masterFoods[cData.foodMasId-1].foodQuantity;
		int getExp  = DApiReceiverData.masterFoods[cData.foodMasId-1].exp;

		// The harvest is skipped while the selection is moving, in the shop, moving a dinosaur or
		// planting, or while paths are being edited; the trailing true only closes the chain.
		if ( 
				ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE &&
				ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP &&
				ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR &&
				ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED	&& 
				StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT &&
				true )
		{

			//収穫の警告を隠す
			goHarbestAlert.SetActive(false);
		

			// Rewards are granted before the state is reset, using amounts read while foodMasId
			// still pointed at the grown food.
			DApiReceiverData.playerData.statusInfo.foods += getFood;
			DApiReceiverData.playerData.totalExp += getExp;

			//クエスト用カウンター
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_MAKE_FOOD, cData.foodMasId, 1, false, true);

			// 育成開始からの时间をリストアする
			fProgress = 0;

			// 育成完了までの时间をリストアする
			fGrowthTime = 0;

			// ジャックポットの状態をリストアする
			cData.jackpot = 0;

			// 初期化
			eGrowiongState = GrowingStagte.STATE_NONE;
			// Next, making 1 and foodType 0 turn this back into an idle normal house, so
			// FixedUpdate stops progressing it and showing balloons.
			ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);

			// 再び未稼働状態へリストア
			cData.making   = 1;

			// 再び通常フードへリストア
			cData.foodType = 0;

			// 做物を初期化
			SetCrops();

			// 効果音再生
			SoundManager.PlaySE(SoundManager.SE_TYPE.FOOD_COLLECT);

			// 獲得画面呼ぶ
			MakeSplash(RewardType.TYPE_FOODS, getFood, 1);

			// The experience splash follows half a second after the food splash.
			yield return new WaitForSeconds(0.5f);

			//経験値取得
			MakeSplash(RewardType.TYPE_EXP, getExp, 1);

			//その他チュートリアルの処理
			CheckTutorial();
		}
	}

	/// <summary>
	/// 属性フードの処理を行う（成長の場合は警告マークをタッチ時にタッチ）
	/// </summary>
	public void MAttributeFoods()
	{

		//属性フード熟成タップ
		if (cData.making == 4) {
			// Making 4 opens the aging dialog, making 3 collects the aged food with aging
			// quantities, and any other value passes through the tutorial gate before opening the
			// menu.
			SetAttributeFoodAgingDialog();
			MSelectObject(true);
			//属性フード栽培成功タップ
		} else if (cData.making == 3) {
			StartCoroutine(HarvestAttributeFoods(true));
			//属性フードのチュートリアル用の処理
		} else {
			if( !CheckTutorial() ) {	//チュートリアル用
				return;
			}
			MSelectObject(true);
		}
	}

	/// <summary>
	/// 属性フードの熟成
	/// </summary>
	public void MAttributeFoodsAging () {


		//属性フードのマスターデータ
		MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);

		//属性フード中で属性は１つのみ
		MasterAttributeFoodDetail masterDetail = MasterFood.items [0];


		// Starts the aging phase: making 5 and a new start time mean ProgressTreats measures aging
		// from now.
		eGrowiongState = GrowingStagte.STATE_1ST;
		cData.making = 5;
		
		//Update Progus Bar on zero
		fProgress = 0;
		timerLabel.text = string.Empty;
		cProgressBar.value = 0;
		
		//タイマー表示用オブジェクトを表示
		goProgressBar.SetActive(true);
		MUpdateProgressbar();
		cData.makingBeginDateTime = DinoDateTime.GetDinosaurPstTime();

		goAttributeAlert.SetActive(false);	//熟成に関する矢印非表示
		
		// プレイヤーの育成進捗で成長段階を決めている。
		SetCrops();		//属性フード成長状態設定
		
		
		// The aging colour sits over a green background. SetGrowthTimeWithJackPot runs after
		// making is 5, so it reads agingFoodMakingTime and the aging rate columns.
		cProgressBar.SetImage( Unity2DProgressBar.PROGRESSBAR_COLOR.AGING );
		cProgressBar.SetBackGroundImage( Unity2DProgressBar.PROGRESSBAR_COLOR.GREEN );

		//ジャックポットの修正
		SetGrowthTimeWithJackPot ();
		
		//ボタン表示を非表示に設定
		MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().SelectFoodHouseObject( this ) );
	}

	/// <summary>
	/// Collects the grown attribute food without aging, which pays foodQuantity instead of
	/// agingFoodQuantity.
	/// </summary>
	public void MAttributeFoodsNotAging () {

		StartCoroutine(HarvestAttributeFoods(false));
	}

	/// <summary>
	/// 属性フードの収穫処理Enumerator
	/// </summary>
	private IEnumerator HarvestAttributeFoods(bool isAging)
	{
		
		if( ObjectCollider.goSelectedObject == null ) {
			ObjectCollider.goSelectedObject = this.gameObject;
		}

		// フードのマスターデータ取得
		
		//属性フードのマスターデータ
		MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);
		
		//属性フード中で属性は１つのみ
		MasterAttributeFoodDetail masterDetail = MasterFood.items [0];
		
		// isAging chooses the aged or the plain quantity; the experience is the same either way.
		int getFood = isAging? masterDetail.agingFoodQuantity  : masterDetail.foodQuantity;
		int getExp  = masterDetail.exp;
		
		// Same state gate as in MHarvestFoods.
		if ( 
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE_DINOSAUR &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_PLANT_SEED	&& 
		    StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT &&
		    true )
		{
			
			//属性報酬を非表示に設定
			goAttributeAlert.SetActive(false);
			
			//属性フードの報酬に該当するユーザーパラメータ化
			DApiReceiverData.playerData.attributeFoods[ (masterDetail.attribute - 1) ] += getFood;

			// The food went to attributeFoods[attribute - 1] just above, so attribute 2 fills
			// index 1.
			DApiReceiverData.playerData.totalExp += getExp;

			//熟成完了
			if (isAging) {

				// The aging goal is counted only for an aged harvest.
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_ATTRIBUTE_FOOD_AGING, masterDetail.attribute, 1, false, true);

			}
			
			// 育成開始からの时间をリストアする
			fProgress = 0;
			
			// 育成完了までの时间をリストアする
			fGrowthTime = 0;
			
			// ジャックポットの状態をリストアする
			cData.jackpot = 0;
			
			// 初期化
			eGrowiongState = GrowingStagte.STATE_NONE;
			ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
			
			// 再び未稼働状態へリストア
			cData.making   = 1;
			
			// 再び通常フードへリストア
			cData.foodType = 0;
			
			// 做物を初期化
			SetCrops();

			// Only the non-aged path clears the bar and pauses 0.2 seconds before the splashes.
			if (!isAging) {
				// Update Proguress Bar to Zero
				cProgressBar.value = 0;
				goProgressBar.SetActive (false);


				//次の行動を見えるように
				yield return new WaitForSeconds (0.2f);

			}
			

			
			// 効果音再生
			SoundManager.PlaySE(SoundManager.SE_TYPE.FOOD_COLLECT);
			
			//食材作成・属性作成_属性番号
			MakeSplash(RewardType.TYPE_ATTRIBUTE_FOOD, getFood , masterDetail.attribute);
			
			//待ち時間
			yield return new WaitForSeconds(0.5f);
			
			//　食料生産機の経験値取得画面へ
			MakeSplash(RewardType.TYPE_EXP, getExp, 1);
			
			
			//属性フード熟成のために、メニューが閉じらるために再度メニューを開くように設定
			if( ObjectCollider.goSelectedObject == gameObject ) {
				// Runs only if this house is still the selection after the splashes.
				MSleepObjectWithState();
			}
		}
	}

	//属性フードを熟成する時間内を表示するダイアログを表示
	void SetAttributeFoodAgingDialog()
	{
		// Does nothing while another dialog is busy, so repeated taps do not stack dialogs.
		if(Dialog.BusyDialog()){
			return;
		}
		
		//属性フードのマスターデータ
		MasterAttributeFood MasterFood = Dinosaur.GetMasterAttributeFood (cData.foodMasId);
		
		//属性フード中で属性は１つのみ
		MasterAttributeFoodDetail masterDetail = MasterFood.items [0];


		//引数:熟成時間・最後に作物を植えた日時・GameObject（生産機の場所）
		MainGUI.GetMainGUI().SetAttributeFoodAgingDialog(masterDetail.agingFoodMakingTime, cData.makingBeginDateTime,gameObject, AttributeFoodAgingDialog.SelectMode.Aging );

	}

	/// <summary>
	/// チュートリアル用メゾット
	/// </summary>
	/// <returns>
	/// true=処理を続行する　false=チュートリアル中で処理を中断する
	/// </returns>
	private bool CheckTutorial() {
		// 食料生産機のイベント発生の制御
		if( TutorialController.InTutorialNow() ) {
			// Outside the tutorial this always returns true. Inside it, the three food events
			// return true and every other event returns false, which stops MSetStatus and
			// MAttributeFoods from opening the menu.
			switch( TutorialController.GetCurrentTutorialEvent() ) {
				//食料生産機
				case (int)TutorialController.TutorialEvent.EVENT_MAKE_FOOD:
					// Only on the first count of the make-food event is the arrow moved to the
					// grow button.
					if( TutorialController.tutorialCount == 1 ) {
						goArrowAlert.SetActive( false );
						MainGUI.GetMainGUI().SetTutorialArrow( MainGUI.OBJECT_BUTTON_ARROW_POSITION4, 0, MainGUI.ArrowBase.BottomRight );
						MainGUI.GetMainGUI().SetTutorialWard( Localization.Get( "TutorialMakeStarFlowerGrowButton" ) );
					}
					return true;
				//その他
				case (int)TutorialController.TutorialEvent.EVENT_MAKEING_FOOD:
					// Moves on to the finish event once the food is ready, that is, when making is
					// 3.
					if( cData.making == 3 ) {
						TutorialController.SetNextTutorialEvent( (int)TutorialController.TutorialEvent.EVENT_FINISH_FOOD );
					}
					return true;
				case (int)TutorialController.TutorialEvent.EVENT_FINISH_FOOD:
					// The finish event hides the arrow and moves on to feeding.
					goArrowAlert.SetActive( false );
					TutorialController.SetNextTutorialEvent( (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR );
					return true;
				default:
					return false;
			}
		}
		return true;
	}

	// 食料生産機の研究を強化
	public void UnlockFood() {
		// Reads masterFoods[research] before incrementing it. Under the id - 1 indexing used
		// elsewhere, research 3 reads the food with id 4, charges its unlockCost, and research
		// then becomes 4.
		MasterFood food = DApiReceiverData.masterFoods [cData.research];
		cData.research += 1;
		DApiReceiverData.playerData.statusInfo.coins -= food.unlockCost;

		EffectMeasureManager.AddUsedValueData( EnumEffectMeasureCategory1.FOODHOUSE, EnumEffectMeasureCategory2.UNLOCK, EnumMasterDataParam.SELL_FLAG_ON, food.id, food.unlockCost );

	}

	/// <summary>
	/// Loads and instantiates the master's prefab; the caller places the returned object.
	/// </summary>
	public static GameObject MakeFoodHouseGraphics(MasterFoodHouse master, int researchNo){
		
		//新modelを作成
		GameObject Model = Instantiate(Resources.Load(master.prefabPath)) as GameObject;

		return Model;		
	}

	// 食料生産機が研究可能状態かを獲得（子機が全部解除済みか）
	public static bool CheckResearch(FoodHouseData data) {
		 
		// masterId - 1 again indexes the 1-based master list.
		MasterFoodHouse foodhouse = DApiReceiverData.masterFoodHouseLists [data.masterId - 1];
		
		// 1つ目のは子機がいないので、研究不可
		if (foodhouse.id == 1) {
			// House id 1 is never researchable.
			return false;
		}
		
		MasterFood lastResearch = null;
		
		// 食料生産機の種類で条件分岐 下記はごり押し実装
		foreach (MasterFood v in DApiReceiverData.masterFoods) {
			if (v.upgrade == foodhouse.id) {
				if (lastResearch == null) {
					lastResearch =  v;
				}
				// Keeps the smallest id among foods whose upgrade equals this house id. For foods
				// 5, 6 and 7 that is 5, so research 5 or more returns true and 4 returns false.
				lastResearch = lastResearch.id > v.id ?  v :  lastResearch;
			}
		}
		
		// Returns false when no food has this house as its upgrade.
		if (lastResearch == null) {
			return false;
		}
		
		return lastResearch.id <= data.research;
	}

	// 食料生産機建築可能の際の矢印を表示 ゲームオブジェクトを探して表示/非表示
	public void MEnableAllowObject()
	{
		goArrowAlert.active = true;
	}

	// 食料生産機建築可能の際の矢印を非表示 ゲームオブジェクトを探して表示/非表示
	public void MDisableAllowObject()
	{
		goArrowAlert.SetActive( false );
	}
	
	// 全ての食料生産機の矢印を非表示
	public static void MDisableMoveAllowAll()
	{
		// Every registered house hides its arrow; this is called when attribute food growing
		// starts, so no house stays marked.
		foreach ( GameObject go in GameObjectList.foodhouse ) {
			FoodHouse foodHouse = go.GetComponentInChildren<FoodHouse>();
			foodHouse.MDisableAllowObject();
		}
	}

	// 食料生産機の強化ボタン表示状態を变更しないイベント（食料生産機が入れ替えられることがあるないと状態がおかしくなる）
	public void SleepObjectWithState()
	{
		if( ObjectCollider.goSelectedObject == gameObject ) {
			MSleepObjectWithState();
		}
	}

	/// <summary>
	/// Swaps the shader between the original and flash materials on every sprite renderer under
	/// graphics, except objects named "Food", and returns early if either material is missing.
	/// Reading Renderer.material gives each renderer its own instance, so the shared material asset
	/// keeps its shader.
	/// </summary>
	protected override void SetMaterial( FlashStage stage ) {
		if ( originalMaterial == null ) {
			return;
		}
		if ( flashMaterial == null )
		{
			return;
		}
		Shader shader = originalMaterial.shader;
		if( stage == FlashStage.Original ) {					// 通常
			shader = originalMaterial.shader;
		} else {											// 点滅
			shader = flashMaterial.shader;
		}

		GameObject graphicsObject = traGraphicsRoot.Find("graphics").gameObject;
		SpriteRenderer[] spriteRenderers = graphicsObject.GetComponentsInChildren<SpriteRenderer>();
		foreach( SpriteRenderer spRenderer in spriteRenderers ) {
			if( spRenderer.gameObject.name == "Food" ) {	// Foodのみ枠線を付けない
				continue;
			}
			spRenderer.gameObject.GetComponent<Renderer>().material.shader = shader;
		}
	}
}
