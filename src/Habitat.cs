/*
 * Runs one habitat on the map: it times its construction or upgrade, accrues coins from the
 * dinosaurs it houses, lets the player collect those coins, places, moves and sells dinosaurs, and
 * sells the habitat itself. Init must run first, because it supplies cData and cMaster, which
 * FixedUpdate, the icon coroutine and the tap handlers all read. Build progress is always elapsed
 * seconds since cData.buildBeginDateTime plus cData.buildSpeedUpTime, measured against a master
 * buildTime. Coins grow in fSavingCoins at fProduction per second, capped by the boosted capacity.
 * The code shares state through static lists in GameObjectList and DApiReceiverData and through
 * ObjectCollider.goSelectedObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ハビタットのクラス
/// </summary>
public  class Habitat : ObjectCollider
{
	// cData.status: 1 建設中, 2 完成, 3 アップグレード中
	public enum Status
	{
		/// <summary>
		/// These values match the literal status numbers compared throughout the class; the
		/// finished state 2 has no member and is written directly by FinishBuilding.
		/// </summary>
		BUILD_BEGIN = 1,
		UPGRADE_BEGIN = 3,
	}

	/// <summary>
	/// Coins per second, rebuilt by MCalcCoinProduction from per-minute rates divided by 60 and
	/// read by AddCoin.
	/// </summary>
	[SerializeField] private float fProduction;						// ハビタットの生産量
	/// <summary>
	/// Fractional coin accumulator; cData.savingCoin is its truncated integer copy, so fractions of
	/// a coin carry across frames instead of being lost.
	/// </summary>
	[SerializeField] private float fSavingCoins;

	public HabitatData cData;
	public MasterHabitat cMaster;

	/// <summary>
	/// Saved by MHatchDinosaur so AfterHatchDinosaur and SetCharaDetailDialog can still reach the
	/// hatched dinosaur when a dialog calls them later.
	/// </summary>
	private Dinosaur _hatchDinosaur;
	private DinosaurData _hatchDinosaurData;
	private bool _hatchNewDrago;

	/// <summary>
	/// Icons: money appears once savings reach a third of boosted capacity, exp when a build or
	/// upgrade has run its time, bar shows progress, and allow marks this habitat as a dinosaur
	/// move target.
	/// </summary>
	public GameObject goMoneyObject;
	public GameObject goBarObject;
	public GameObject goExpObject;
	public GameObject goAllowObject;

	/// <summary>
	/// Captured once in Awake and used as the base for every zoom-driven rescale, so repeated zoom
	/// events never compound the scale.
	/// </summary>
	private Vector3 initMoneyObjectScale;
	private Vector3 initExpObjectScale;

	/// <summary>
	/// True only between Upgrade and StartUpgrade or CancelUpgrade; it routes MDoneMove and
	/// MCancelMove to the upgrade handlers instead of a plain move.
	/// </summary>
	public  bool 		bUpgradeMove;
	private Unity2DProgressBar cProgressBar;

	public Text			timerLabel;		// 進捗率表示のラベル


	public const float NEO_DINOSAUR_RATE = 2.0f;


	/// <summary>
	/// Set when MUpdateProgressbar has pulled the bar toward the camera; the stored local position
	/// puts it back when the habitat sleeps.
	/// </summary>
	private bool progressBarFrontDisplayed = false;
	private Vector3 progressBarPositionStore;

	/// <summary>
	/// A binary value of zero means the object has not been disabled yet; OnDisable stamps the
	/// time, and SetIcons credits coins for the gap when it is enabled again.
	/// </summary>
	private DateTime backgroundTime = DateTime.FromBinary(0);


	protected virtual void Awake()
	{
		// The progress bar is searched among the bar object's children, so the bar prefab must
		// contain a Unity2DProgressBar.
		cProgressBar		= goBarObject.GetComponentInChildren<Unity2DProgressBar>();

		// The handler goes on a static event, which would keep calling this instance after it is
		// gone; OnDestroy removes it.
		StageDirectorWithServer.mainCameraPitchOutEvent += mainCameraPitchOutEvent;


		initMoneyObjectScale 	= new Vector3(goMoneyObject.transform.localScale.x, goMoneyObject.transform.localScale.y, goMoneyObject.transform.localScale.z);
		initExpObjectScale 		= new Vector3(goExpObject.transform.localScale.x, goExpObject.transform.localScale.y, goExpObject.transform.localScale.z);

		// Camera.main is null when no camera carries the MainCamera tag; the icons then keep their
		// prefab scale until the first zoom event arrives.
		if(Camera.main != null)
		{
			ObjectScaleChange(Camera.main.transform.localScale, initMoneyObjectScale, goMoneyObject);
			ObjectScaleChange(Camera.main.transform.localScale, initExpObjectScale, goExpObject);
		}


		bUpgradeMove		= false;
		goBarObject.SetActive(false);

		timerLabel.text = string.Empty;
		cProgressBar.value = 0.0f;
		
	}


	public override void Init( ref MapObjectData data )
	{
		// masterId is 1-based, so master id 1 reads list element 0.
		cData 				= (HabitatData)data;
		cMaster 			= DApiReceiverData.masterHabitatLists[ cData.masterId - 1 ];
		fSavingCoins		= cData.savingCoin;
		// One slot per allowed dinosaur; slot order follows the order of cData.dinosaurNo in the
		// spawn pass below.
		cDinosaur			= new Dinosaur[cMaster.dinosaurCapacity];
		// The parent GameObject is registered because this component sits on a child;
		// MDinosaurMoveCheck and MDisableMoveAllowAll look the Habitat up again with
		// GetComponentInChildren.
		GameObjectList.habitats.Add( transform.parent.gameObject );		// Listに自身のインスタンスを登録
		
		ChangeUnity2D(null);

		// fHaveTime example: a build that began 100 s ago with 50 s of speed-up gives 150.
		if( cData.status == 1)
		{
			// 建設中
			float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;

			// RemainTime and the progress bar are shown only for the local player, while the
			// building stage and footprint below are set for any viewer.
			if( CurrentPlayer.IsPlayer())
			{
				// 建築中なので、建築終了までの画面表示
				RemainTime( timerLabel, cProgressBar.foregroundWidget, (cMaster.buildTime) - (int)fHaveTime );
			}

			// Example: buildTime 600 and fHaveTime 150 give a rate of 0.25, which is below 0.5, so
			// STATE_1ST is chosen.
			float rate 			= fHaveTime / cMaster.buildTime;
			if( rate < 0.5 )
			{
				// 今は1/2以下で下部の画像が上部に上がっていない状態
				eBuildingStage	= BuildingStage.STATE_1ST;
			}
			else
			{
				// 上部画像は1/2以上で上がり切っている状態
				eBuildingStage	= BuildingStage.STATE_2ND;
			}

			if( CurrentPlayer.IsPlayer())
			{
				SetProgressBarSize( cMaster.squareSize );
				goBarObject.SetActive(true);
				MUpdateProgressbar();
			}

			// The collider footprint is squareSize by squareSize, with y kept flat at 0.1.
			transform.localScale = new Vector3( cMaster.squareSize, 0.1f, cMaster.squareSize );
		}
		else if( cData.status == 3 )
		{
			// アップグレード
			int 		nextSize 	= DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1].squareSize;
			// During an upgrade the footprint already takes the target's size.
			transform.localScale = new Vector3( nextSize, 0.1f, nextSize );
			if( CurrentPlayer.IsPlayer())
			{
				float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
				RemainTime( timerLabel, cProgressBar.foregroundWidget, (cMaster.buildTime) - (int)fHaveTime );
				SetProgressBarSize( nextSize );
				goBarObject.SetActive(true);
				MUpdateProgressbar();
			}

			// The graphics are scaled by the size ratio, so going from size 3 to 4 scales them by
			// about 1.33, matching the larger footprint.
			float scale 		= (float)nextSize / (float)cMaster.squareSize;
			traGraphicsRoot.Find("graphics").localScale	= Vector3.one * scale;		
		}
		else
		{
			// 建築中以外
			transform.localScale	= new Vector3( cMaster.squareSize, 0.1f, cMaster.squareSize );
			

		}

		// The parent object is named after the master so the habitat can be told apart in the
		// hierarchy.
		transform.parent.name			= cMaster.name;

		// iNumDragon is rebuilt from cData.dinosaurNo in three passes: numbers with no matching
		// data are dropped, any overflow past capacity is trimmed, then the dinosaurs are spawned.
		iNumDragon = 0;
		if( cData.dinosaurNo != null )
		{

			// 不具合のわざわざチェック。dinosuarNoに登録されているがdinosaurDatasに無い恐竜を削除
			List< DateTime > 	listRemoveNo4check = new List<DateTime>();
			foreach(DateTime noLocal in cData.dinosaurNo)
			{
				// Entries whose binary value is zero are skipped in all three passes and are never
				// counted.
				if( noLocal.ToBinary() == 0 )continue;
				if( DApiReceiverData.dinosaurDatas.Find((dino) => dino.no == noLocal )==null )
				{
					listRemoveNo4check.Add(noLocal);
					continue;
				}
				++iNumDragon;
			}
			// Removal waits until after the foreach, because changing a List while enumerating it
			// throws InvalidOperationException.
			foreach(DateTime noTarget in listRemoveNo4check)
			{
				cData.dinosaurNo.Remove(noTarget );
			}

			// Example: capacity 4 with 6 valid numbers adds the first entry (count 5), then the
			// second (count 4), then breaks; the first two in list order are removed and the last
			// four are kept.
			List<DinosaurData> 	listRemoveDino4check = new List<DinosaurData>();

			// 人数あわせ。デバッグで溢れさせたりしたとき用のチェック
			foreach(DateTime noLocal in cData.dinosaurNo)
			{
				if( noLocal.ToBinary() == 0 )continue;
				DinosaurData dino = DApiReceiverData.dinosaurDatas.Find((datd) => datd.no == noLocal );
				if( iNumDragon > cMaster.dinosaurCapacity )
				{
					listRemoveDino4check.Add(dino);
					--iNumDragon;
					if( iNumDragon <= cMaster.dinosaurCapacity )break;
				}
			}

			// 不具合だと思われる恐竜を削除
			RemoveBugDinosaur( ref listRemoveDino4check);

			// 恐竜生成
			iNumDragon = 0;
			// The slot index is the position among non-zero numbers, counted before the status
			// check, so a dinosaur whose status is not 1 still uses up an index and leaves its
			// slot null.
			foreach(DateTime noLocal in cData.dinosaurNo)
			{
				if( noLocal.ToBinary() == 0 )continue;
				DinosaurData dino = DApiReceiverData.dinosaurDatas.Find((datd) => datd.no == noLocal );
				++iNumDragon;
				if( dino.status == 1)
				{
					// 休んでいる恐竜はこんなとこに出ない
					Dinosaur	dinosaur 	= Dinosaur.MakeDinosaur(dino);
					cDinosaur[iNumDragon-1]	= dinosaur;
					
					dinosaur.gameObject.transform.parent 		= traGraphicsRoot;
					dinosaur.gameObject.transform.localScale 	= Dinosaur.CheckGenerationSize(cDinosaur[iNumDragon-1].cData);
					dinosaur.gameObject.transform.localRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f);

					// The line-move component is added before SetLine, which then receives the
					// slot element by ref.
					cDinosaur[iNumDragon-1].gameObject.AddComponent<DinosaurLineMove>();

					MoveLineRoot	moveLine		= traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();
					
					moveLine.SetLine(ref cDinosaur[iNumDragon-1]);

					GameObjectList.dinosaur.Add( dinosaur.gameObject );
				}
			}

			// コインの生成量
			MCalcCoinProduction();
			// MCalcCoinProduction must come first, because the coroutine credits offline time
			// through AddCoin, which multiplies by fProduction.
			StartCoroutine( CalcRestartCoin() );

		}
		else
		{
			// nullは認めない。
			cData.dinosaurNo = new List<DateTime>();
		}

	}

	protected virtual void OnEnable()
	{
		
		// SetIcons runs as a coroutine so the icon decisions can wait a frame.
		StartCoroutine(SetIcons());

		FlashIfActive();
	}

	IEnumerator SetIcons()
	{
		// OnEnable can fire during instantiation, before Init has assigned cData; waiting one
		// frame lets the status checks below read it.
		yield return 0;

		// Every icon is hidden first so that exactly the state chosen below is left visible.
		goAllowObject.active	= false;
		goMoneyObject.active 	= false;
		goExpObject.active		= false;

		if( cData.status == 1 )
		{
			float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;

			// EXPアイコンが出てくる
			if( fHaveTime >= cMaster.buildTime )
			{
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
		else if( cData.status == 3 )
		{
			float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;

			// While upgrading, completion is judged against the upgrade target's buildTime rather
			// than the current master's.
			if( fHaveTime >= DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1].buildTime)
			{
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
			goExpObject.active		= false;
			goBarObject.SetActive(false);
		}

		// Coins are credited for the whole time the object was disabled, using the stamp that
		// OnDisable saved.
		if( backgroundTime.ToBinary() != 0)
		{
			AddCoin( (float)(DinoDateTime.GetDinosaurPstTime(false) - backgroundTime ).TotalSeconds);
		}
	}

	void OnDisable()
	{

		// The time is stamped here so SetIcons can credit the time the habitat spent disabled.
		backgroundTime = DinoDateTime.GetDinosaurPstTime(false);

	}

	void OnDestroy()
	{
		// Removes the handler that Awake subscribed.
		StageDirectorWithServer.mainCameraPitchOutEvent -= mainCameraPitchOutEvent;
	}

	void mainCameraPitchOutEvent(Vector3 scale)
	{
		// Called on each camera zoom change with the camera scale, so the coin and exp icons keep
		// a size that tracks zoom.
		ObjectScaleChange(scale, initMoneyObjectScale, goMoneyObject);
		ObjectScaleChange(scale, initExpObjectScale, goExpObject);
	}

	void ObjectScaleChange(Vector3 scale, Vector3 initSc, GameObject goSc)
	{
		// The two points (min zoom, initX·min/max) and (max zoom, initX) lie on a line through the
		// origin, so the fitted line has slope initX/max and intercept 0. Example: initX 1, max 20
		// and camera scale.x 10 give 0.5.
		Vector2 Min = new Vector2(StageDirectorWithServer.OutGetMinZoomSize(), initSc.x * StageDirectorWithServer.OutGetMinZoomSize() / StageDirectorWithServer.OutGetMaxZoomSize());
		Vector2 Max = new Vector2(StageDirectorWithServer.OutGetMaxZoomSize(), initSc.x);
		LinearFunctionReslut 	Resutl 	= CalLinearfunction( Min, Max );
		float 					res 	= Resutl.slope * scale.x + Resutl.intercept;
		// Only the x component of the base scale is used, and the result is applied uniformly on
		// all three axes.
		goSc.transform.localScale = new Vector3(res, res, res);
	}


	void OnApplicationPause(bool pause)
	{
		// On resume the habitat credits the time spent paused, once DinoDateTime reports it is
		// ready.
		if( pause == false )
		{
			StartCoroutine( CalcRestartCoin() );
		}
	}


	/// <summary>
	/// 恐竜を別のハビタットに移動をしていいかどうかのCHECK
	/// 移動権利はアタリのHabitatオブジェクト(this.gameObjectがnullでなく)に持つ。
	/// </summary>
	public static bool MDinosaurMoveCheck( int dinosaurID )
	{
		// Becomes true only when some other completed habitat of a matching attribute still has a
		// free slot.
		bool		boMoveAbleHabitatSlotThere		= false;			// 移動できるほど余っているスロットがある
		// Becomes true when any non-building habitat accepts the attribute, including the selected
		// one itself, so a match on only the own habitat yields the full-slot dialog.
		bool 		boMoveAbleHabitatSlot 			= false;			// 移動できるスロットがある
		// The best candidate starts at the selected habitat's own position; a distance of zero
		// therefore means no candidate has been chosen yet.
		Vector3		prevPossition					= ObjectCollider.goSelectedObject.transform.parent.localPosition;		// 近い距離を計算しているときに比較用

		foreach (GameObject objHabitat in GameObjectList.habitats)		// ハビタットなる配列 GameObjectList.habitatsを精査
		{
			Habitat 		habitat 		= objHabitat.GetComponentInChildren<Habitat>();
			MasterHabitat	masterHabitat	= DApiReceiverData.masterHabitatLists[habitat.cData.masterId - 1];

			// Only status 1 is skipped, so habitats that are upgrading can still receive
			// dinosaurs.
			if( habitat.cData.status == 1 )		continue;										  // 建築中は対応外	

			// The dinosaur qualifies if either of its two attributes equals the habitat's allowed
			// attribute; dinosaurID is a 1-based index into dinosaurMasters.
			if( 	DApiReceiverData.dinosaurMasters[dinosaurID - 1].dinosaurAttributeId  == masterHabitat.allowDinosaurAttributeId ||
				DApiReceiverData.dinosaurMasters[dinosaurID - 1].dinosaurAttributeId2nd == masterHabitat.allowDinosaurAttributeId )
			{
				// かつ、その恐竜の属性が一致していたときのみ
				boMoveAbleHabitatSlot = true;
				// goSelectedObject is compared with the Habitat's own object, not with the
				// registered parent.
				if( ObjectCollider.goSelectedObject == habitat.gameObject )continue;				// 自分は移動先として赤表示対応除外
				if( habitat.iNumDragon < masterHabitat.dinosaurCapacity )							// かつ、まだ受け入れ可能な状態のとき
				{
					habitat.MEnableAllowObject();													// 赤表示
					boMoveAbleHabitatSlotThere	= true;
					
					// A candidate replaces the current best when it is closer to the selected
					// habitat, or when no best has been chosen yet.
					if( (prevPossition - ObjectCollider.goSelectedObject.transform.parent.localPosition).magnitude > (objHabitat.transform.localPosition - ObjectCollider.goSelectedObject.transform.parent.localPosition).magnitude || (prevPossition - ObjectCollider.goSelectedObject.transform.parent.localPosition).magnitude == 0 )
					{
						prevPossition	= objHabitat.transform.localPosition;							// 最短移動先の確認(カメラ移動用)
					}
				}

			}
		}
		// With no matching habitat, the buy dialog opens with false; with matches that are all
		// full, it opens with true. In both cases the move is refused.
		if( !boMoveAbleHabitatSlot )																// 移動先は属性対応外の建築ハビタットのみ
		{
			int					dragonAttr				= DApiReceiverData.dinosaurMasters[dinosaurID-1].dinosaurAttributeId;
			MainGUI.GetMainGUI().SetHabitatBuyDialog(dragonAttr, false);							// もっと広いスロットを作るダイスコールへの誘導
			return false;
		}
		if( !boMoveAbleHabitatSlotThere )															// 移動先は属性対応のみ。満タンなのでスロット拡張誘導
		{
			int					dragonAttr				= DApiReceiverData.dinosaurMasters[dinosaurID-1].dinosaurAttributeId;
			MainGUI.GetMainGUI().SetHabitatBuyDialog(dragonAttr, true);								// もっと広いスロットを作るダイスコールへの誘導
			return false;
		}
		// The camera focus coroutine runs on the selected collider so it does not depend on this
		// habitat.
		ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().StartCoroutine(ObjectCollider.FocusOnVector3(prevPossition));

		return true;
	}
	/// <summary>
	/// 登録している Dragon Habitat の迂回路を全て無効化する
	/// </summary>
	public static void MDisableMoveAllowAll()
	{
		// Hides the move-target marker on every registered habitat, for example after a hatch or a
		// finished move.
		foreach (GameObject objHabitat in GameObjectList.habitats)
		{
			Habitat habitat = objHabitat.GetComponentInChildren<Habitat>();
			habitat.MDisableAllowObject();
		}
	}


	public override void MSelectObject( bool sound = true)
	{
		if( sound )
		{
			// The building sound plays only while building or upgrading, and only when sound is
			// requested.
			if( cData.status == 1 || cData.status == 3 )
			{
				PlayBuildingSound();
			}
		}

		base.MSelectObject(sound);
	}


	public override void MSleepObject( bool flashOff = true )
	{
		// The sound is stopped before the base sleep logic runs, so no building loop keeps playing
		// after deselection.
		StopBuildingSound();
		base.MSleepObject(flashOff);
	}

	public override void MSetStatus( State state )
	{
		// A tap on an already chosen habitat resolves in a fixed order: finish a build whose time
		// is up, otherwise collect coins once savings reach a third of capacity, otherwise just
		// select.
		if( state == ObjectCollider.State.STATE_SELECTED )
		{
			// すでに現在選択されているオブジェクトである
			if( cData.status == 1 )
			{
				// 建設中で、何時に建設終了するか近づいたらExpのマークにする。そうするとフィニッシュフラッシュボタン押下で終わる
				float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
				// Reaching the build time through a tap finishes the build at once, without
				// pressing a finish button.
				if( fHaveTime >= cMaster.buildTime )
				{
					// 建設途中に現在時刻が超えた状態。建設終了を実行。
					FinishBuilding();
				}
				else
				{
					// During the tutorial only certain events allow selection; outside it
					// TutorialAction always returns true.
					if(TutorialAction())
					{
						MSelectObject(true);
					}
				}
			}
			else if( cData.status == 3 )
			{
				// Upgrade中でも穫れ具合表示は有効。Upgrade中に全開になってもUpgradeを終了してからしか回収できない
				float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
				// During an upgrade, coins can be collected only while the upgrade time has not
				// yet run out; once it has, the tap finishes the upgrade instead.
				if( fHaveTime >= DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1].buildTime )
				{
					// Upgrade途中に現在時刻が超えた状態。Upgrade終了を実行。
					FinishBuilding();
				}
				else if( cData.savingCoin >= GetCapacityIncludeBoost(cMaster) / 3f)
				{
					// コインの溜まり具合が一定以上
					MCollect();											// 回収を実行
					// After collecting, the selected object is put to sleep so the selection menu
					// closes.
					ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
				}
				else
				{
					MSelectObject(true);
				}
			}
			else
			{
				// Example: a boosted capacity of 900 gives a threshold of 300 coins.
				if( cData.savingCoin >= GetCapacityIncludeBoost(cMaster) / 3f)
				{
					// コインの溜まり具合が一定以上
					MCollect();											// 回収を実行
					ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
				}
				else
				{
					if(TutorialAction())
					{
						MSelectObject(true);
					}
				}
			}
			
			// Runs on every selected-tap path and stops the stage director through Unity's message
			// system.
			goStageDirector.SendMessage( "StopStageDirector" );
		}
	}
	
	
	public override void MUpdateProgressbar()
	{
		// The move runs only once per display, while the habitat is awake and the bar is visible.
		if( eState != State.STATE_SLEEP && goBarObject.activeInHierarchy && progressBarFrontDisplayed == false )
		{
			// メインカメラがUI用のカメラに映る
			progressBarFrontDisplayed		= true;

			progressBarPositionStore		= goBarObject.transform.localPosition;
			
			Vector3 worldPosi		= goBarObject.transform.position;
			// Projecting to screen and back at depth -1 moves the bar onto the camera plane at the
			// same screen point, so it draws in front of map objects.
			Vector3 screPosi		= Camera.main.WorldToScreenPoint(worldPosi);
			Vector3 backWorldPosi	= Camera.main.ScreenToWorldPoint(new Vector3( screPosi.x, screPosi.y, -1.0f));
			goBarObject.transform.position =  backWorldPosi;
		}
		if( eState == State.STATE_SLEEP && progressBarFrontDisplayed == true )
		{
			// 1/2表示になって UI用のカメラに映らなくなる
			progressBarFrontDisplayed		= false;
			// Restores the position saved when the bar was moved forward.
			goBarObject.transform.localPosition =  progressBarPositionStore;
		}
	}



	// Update is called once per frame
	protected virtual void FixedUpdate () 
	{
		// FixedUpdate either advances the build bar or, for finished and upgrading habitats,
		// accrues coins and handles upgrade completion.
		if( cData.status == 1 )
		{
			// 建設中

			// 建設が終わっていないか判定。終了していたらUIの画像の修正、終了したヨン！の実行
			float		fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
			// Once the elapsed time reaches buildTime, the exp icon replaces the bar.
			if( fHaveTime >= cMaster.buildTime )
			{
				// 建設が終わった
				if( goExpObject.active == false )
				{
					goExpObject.SetActive(true);
				}
				// The bar is still active only on the first step that sees completion, so the
				// notification cancel and FinishFromBuilding run just once.
				if( goBarObject.active == true )
				{
					// プログレスバーを消して。建築終わったのでローカル通知キャンセル
					cProgressBar.value = 0.0f;
					goBarObject.SetActive(false);
					NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
					FinishFromBuilding();
				}
				
				StopBuildingSound();
			}
			else
			{
				// 建設中なのでバーの画像を更新
				float 		rate = fHaveTime / cMaster.buildTime;
				// Example: fHaveTime 300 of a 600 s build sets the bar to 0.5.
				cProgressBar.value = rate;
				RemainTime( timerLabel, cProgressBar.foregroundWidget, (cMaster.buildTime) - (int)fHaveTime );
			}
		}
		else
		{
			// 建設終わった後
			AddCoin( Time.deltaTime );

			// The money icon appears only when no exp icon is showing and savings have reached a
			// third of capacity.
			if( goExpObject.active==false && goMoneyObject.active==false && cData.savingCoin >= GetCapacityIncludeBoost(cMaster) / 3f)
			{
				goMoneyObject.active	= true;
			}

			// Coins keep accruing during an upgrade; the block below only updates the timer and
			// bar.
			if( cData.status == 3 )
			{
				// アップグレード中

				// アップグレード終了通知なので、アップグレード予定の建設時間で残り時間を表示している
				float		fHaveTime			= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
				MasterHabitat		master		= DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1];
				RemainTime( timerLabel, cProgressBar.foregroundWidget, (master.buildTime) - (int)fHaveTime );

				// Completion is judged against the target master's buildTime, as in SetIcons and
				// MSetStatus.
				if( fHaveTime  >= DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1].buildTime )
				{
					// アップグレードが終わった
					if( goExpObject.active==false )
					{
						// The exp icon takes precedence over the money icon, which is hidden here.
						goExpObject.active	= true;
						if( goMoneyObject.active==true )
						{
							goMoneyObject.active	= false;
						}
					}
					if( goBarObject.active == true )
					{
						// プログレスバーを消して。
						cProgressBar.value = 0.0f;
						goBarObject.SetActive(false);
					}
					
					StopBuildingSound();
				}
				else
				{
					// アップグレード中なのでバーの画像を更新
					float 		rate = fHaveTime / (float)(DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1].buildTime);
					cProgressBar.value = rate;
				}
			}
			
		}
	}
	
	
	/// <summary>
	/// ハビタットタイトルタッチ処理
	/// </summary>
	protected override void NyOnMouseUp()
	{
		// Taps are ignored until every map object has been created.
		if( StageDirectorWithServer.makeMapObjectLoadEnd == false )return;
		// この関数はUpdateのOnMouseUp。何処でMouseUpしてもタッチ対象となる
		// タッチ対象はhabitatとダミーのcollisionとusageとboundingbox
		// 今は明示的にgoSelectObjectに指定した
		if( boIsDragged == false && eState != ObjectCollider.State.STATE_MOVE && eState != ObjectCollider.State.STATE_SHOP  && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
		{
			// オブジェクトのドラッグでなく、配置中,ショップ中ではないとき
			if( ObjectCollider.goSelectedObject != this.gameObject )
			{
				// 現在選択中のコリジョンオブジェクトではないとき
				if( ObjectCollider.goSelectedObject != null )
				{
					// コリジョンオブジェクトを確保している
					if( ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE &&
					    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_SHOP &&
						ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE_DINOSAUR &&
						ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_PLANT_SEED &&
						StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT )
					{
						// かつコリジョンオブジェクトが配置中、ショップ中、移動中ではないとき
						MSetStatus(ObjectCollider.State.STATE_SELECTED);	// このgameObject(タッチしたオブジェクト)を破棄候補にして(STATE_SHOP)して
					}
					else if( ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_MOVE_DINOSAUR && goAllowObject.active)
					{
						// 恐竜移動中で、自分自身が移動候補のとき
						ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MPassDragon(this.gameObject);	// プラスのマークが出ているので、自分自身に恐竜の移動を行う
					}
				}
				else
				{
					MSetStatus(ObjectCollider.State.STATE_SELECTED);	// このgameObject(タッチしたオブジェクト)を破棄候補にして(STATE_SHOP)して
				}
			}
			else
			{
				// 自分自身をタッチしたとき
				if( eState != ObjectCollider.State.STATE_MOVE_DINOSAUR)
				{
					MSetStatus(ObjectCollider.State.STATE_SELECTED);
				}
			}
				
			
		}
			
		// The drag flag is reset on every mouse-up, so the next tap starts clean.
		boIsDragged = false;
	}


	/// <summary>
	/// 恐竜を削除する
	/// </summary>
	public void MSellDragon(ref Dinosaur dino)
	{
		// 所持量をへらす
		cData.dinosaurNo.Remove( dino.cData.no );

		// dragonDatasから削除する
		DApiReceiverData.dinosaurDatas.Remove(dino.cData);
		
		// GameObject用データ list も削除する
		GameObjectList.dinosaur.Remove(dino.gameObject);
		
		// コインを足す
		DApiReceiverData.playerData.statusInfo.coins += dino.cMaster.coinsToBuy / 2;	
		
		// 生成ファンクション
		MakeSplash(RewardType.TYPE_COIN, dino.cMaster.coinsToBuy / 2, 1);

		// Progress is reported twice, once for the dinosaur's attribute and once for its master
		// id.
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SELL_DINOSAUR_ATTRIBUTE, dino.cMaster.dinosaurAttributeId, 1);
		GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_SELL_DINOSAUR_INDIVIDUAL, dino.cMaster.id, 1);
		
		// 売った恐竜の情報を保存
		EffectMeasureManager.AddDinosaurData(dino.cMaster.id, Dinosaur.CalcDinosaurLv(dino.cData.exp));

		SdkEvent.AddDinosaurDataTapjoy(dino.cMaster.id, Dinosaur.CalcDinosaurLv(dino.cData.exp));

		// 削除
		GameObject goOld 	= dino.gameObject;
		
		for( int i = 0;i < cDinosaur.Length;++i  )
		{
			// The implicit Unity bool check skips null or destroyed entries before comparing
			// references.
			if( cDinosaur[i] && cDinosaur[i] == dino)
			{
				cDinosaur[i] = null;
				break;
			}
		}
		
		// Destroy is deferred to the end of the frame, so the dinosaur's data stays readable for
		// the rest of this call.
		Destroy( goOld );
		
		// The count drops before production is recomputed, and the habitat is put to sleep
		// afterwards.
		--iNumDragon;
		
		MCalcCoinProduction();
		
		MSleepObject(true);
	}
	
	/// <summary>
	/// 恐竜を削除する
	/// </summary>
	public void MDeleteDragon( ref Dinosaur dino )
	{
		// 所持量をへらす
		cData.dinosaurNo.Remove( dino.cData.no );
		
		// dragonDatasから削除する
		DApiReceiverData.dinosaurDatas.Remove(dino.cData);
		
		// GameObject用データ list も削除する
		GameObjectList.dinosaur.Remove(dino.gameObject);
		
		// 削除
		GameObject goOld 	= dino.gameObject;
		
		for( int i = 0;i < cDinosaur.Length;++i  )
		{
			if( cDinosaur[i] && cDinosaur[i] == dino)
			{
				cDinosaur[i] = null;
				break;
			}
		}
		
		Destroy( goOld );
		
		--iNumDragon;
		
		MCalcCoinProduction();
	}
	
	/// <summary>
	/// コイン生産量の更新
	/// </summary>
	public void MCalcCoinProduction()
	{
		// The total is the sum of the per-minute rates of active dinosaurs, then divided by 60 to
		// give coins per second.
		fProduction = 0.0f;
		if( cDinosaur.Length != 0 )
		{
			foreach( Dinosaur dinosaur in cDinosaur )
			{
				if( dinosaur != null )
				{
					// Only dinosaurs with status 1 contribute; a null slot contributes nothing.
					if( dinosaur.cData.status == 1 )
					{
						// 休んでいる恐竜は生産しない
						int level = (int)dinosaur.GetLevel();
						// A level above the rate table is clamped to its last entry. Example:
						// rates [10, 20, 30] and level 5 use 30; two such dinosaurs give 60 per
						// minute, which is 1 coin per second.
						if(level > dinosaur.cMaster.rateMinites.Length) level = dinosaur.cMaster.rateMinites.Length ;
						fProduction += dinosaur.cMaster.rateMinites[(level)-1];
					}
				}
			}
		}
		
		fProduction /= 60.0f;        // 1秒あたりのコイン増加なので
	}
	
	/// <summary>
	/// 指定したハビタットから恐竜を現在のハビタットに渡す
	/// </summary>
	public override void MPassDragon( GameObject dragonReceiver )
	{
		// 恐竜のハビタット情報を更新
		Dinosaur dinosaur = cDinosaur[ iMoveDragonNum ];
		
		// 恐竜の番号削除
		cData.dinosaurNo.Remove( dinosaur.cData.no );
		
		// The number leaves this habitat before the base transfer runs; production is then
		// recomputed without the dinosaur.
		base.MPassDragon( dragonReceiver );
		
		MCalcCoinProduction();
	}


	/// <summary>
	/// 潜在的に潜む恐竜の孵化
	/// </summary>
	/// <param name="dinosaurId">Dinosaur identifier.</param>
	/// <param name="isNewDragon">恐竜を別個体で未取得　POPアップダイアログ用判定</param>
	public void MHatchDinosaur( int dinosaurId, bool isNewDragon )
	{
		DinosaurData		data				= new DinosaurData();
		// The creation timestamp serves as the dinosaur's unique number, which is why habitat
		// number lists hold DateTime values.
		data.no									= DinoDateTime.GetDinosaurPstTime(true);
		data.dinosaurMasId 						= dinosaurId;
		data.exp								= 0;
		data.status								= 1;
		// A habitatNo of 0 marks the dinosaur as newly hatched, so MSetDragon awards hatching XP
		// when it is placed.
		data.habitatNo							= 0;
		// The name is picked at random, uniformly across the whole name list.
		data.dinosaur_name 						= DApiReceiverData.masterDinosaurNameLists[ UnityEngine.Random.Range( 0, DApiReceiverData.masterDinosaurNameLists.Length ) ].name;
		data.dinosaurBattleData					= new DinosaurBattleData();
		
		MasterDinosaur						master		= Dinosaur.GetMasterData( dinosaurId );
		data.dinosaurBattleData.strength			= master.strength;
		data.dinosaurBattleData.attack				= master.attack;
		data.dinosaurBattleData.def					= master.def;    // 防御力
		data.dinosaurBattleData.heal				= master.heal;
		
		// The data is added before IsLeader, so a count of exactly one identifies the first
		// dinosaur ever hatched.
		DApiReceiverData.dinosaurDatas.Add( data );

		IsLeader();
		
		Dinosaur dinosaur = Dinosaur.MakeDinosaur(data);
		
		dinosaur.gameObject.AddComponent<DinosaurLineMove>();
		
		GameObjectList.dinosaur.Add( dinosaur.gameObject );
		
		// 恐竜を生産したので鳴き声をする
		SoundManager.PlaySE (SoundManager.SE_TYPE.HATCH_HABITAT, false, 1.0f, false);
		
		// Places the dinosaur in the first free slot and selects the habitat.
		MSetDragon( dinosaur );
		
		// 迂回路システムを消す
		MDisableMoveAllowAll();
		
		// 名前付けとレアリティ演出
		_hatchDinosaur = dinosaur;
		_hatchDinosaurData = data;
		_hatchNewDrago = isNewDragon;

		// Rarity LEGEND and above opens the rare-reveal dialog instead of going straight to
		// AfterHatchDinosaur.
		if( master.rarity >= EnumRarity.LEGEND )
		{
			MainGUI.GetMainGUI().SetMainDragonRareDialog( (int)master.rarity, master.id, gameObject );
		}
		else
		{
			AfterHatchDinosaur( master.id ); // OutCall 通常レア
		}
		
		// Only RARE2, RARE3 and RARE4 request an extra Tapjoy placement; every other rarity
		// requests none.
		switch(master.rarity)
		{
		case EnumRarity.RARE2:
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare2, true, null);
			break;
		case EnumRarity.RARE3:
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare3, true, null);
			break;
		case EnumRarity.RARE4:
			TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.DragonHatchRare4, true, null);
			break;
		}
		
	}

	/// <summary>
	/// 孵化したドラゴンのポップアップダイアログの表示 Rare1,2はここで レア3以上はレア演出ダイアログで呼び出されるアウトコール
	/// </summary>
	/// <param name="dragonId">masterId</param>
	public void AfterHatchDinosaur( int dragonId )
	{
		// A new species leads to the collection reward; any other hatch opens the detail dialog,
		// except during the tutorial.
		if( _hatchNewDrago ) // 新種発見時のポップアップ表示
		{
			UpdateCollectionReward( dragonId );
		}
		else if( TutorialController.InTutorialNow()==false ) // 通常ドラゴン　ただしチュートリアル中はNG
		{
			SetCharaDetailDialog();
		}
	}

	/// <summary>
	/// UpdateCollectionReward を呼び出し
	/// </summary>
	/// <param name="dragonId">Dragon identifier.</param>
	public void UpdateCollectionReward( int dragonId )
	{
		// The coroutine runs on MainGUI, so it keeps going even if this habitat is deactivated.
		MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().UpdateCollectionReward( dragonId, gameObject, true ));
	}

	/// <summary>
	/// SetCharaDetailDialogFromHabitat を呼び出し
	/// </summary>
	public void SetCharaDetailDialog()
	{
		// Passes the dinosaur and its data that MHatchDinosaur saved.
		MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().SetCharaDetailDialogFromHabitat( _hatchDinosaur, _hatchDinosaurData, gameObject ) );
	}


	/// <summary>
	/// 孵化した恐竜が最初のドラゴンだったらリーダーにしておく
	/// </summary>
	private void IsLeader()
	{
		// Battle member slot 0 becomes leader and is given the first dinosaur's number and master
		// id.
		if( DApiReceiverData.dinosaurDatas.Count == 1 )
		{
			BattleMemberData data 	= DApiReceiverData.playerData.battleMemberData [ 0 ];
			data.dragonId 			= DApiReceiverData.dinosaurDatas [ 0 ].no;
			data.masterId 			= DApiReceiverData.dinosaurDatas [ 0 ].dinosaurMasId;
			data.leader 			= true;
		}
	}

	
	public override void MSetDragon( UnityEngine.Object goDragon )
	{
		// Only the first empty slot is filled; if every slot is occupied, the dinosaur is not
		// placed, but goals, production and selection still run.
		for( int i = 0; i < cDinosaur.Length;++i  )
		{
			if( cDinosaur[i] == null )
			{
				cDinosaur[i] = (Dinosaur)goDragon;

				// A dinosaur that already belongs to this habitat is only re-parented; one
				// arriving from elsewhere, or freshly hatched, is registered and counted.
				if( cDinosaur[i].cData.habitatNo != cData.no )
				{
					if( cDinosaur[ i ].cData.habitatNo == 0 )
					{
						DApiReceiverData.playerData.totalExp += cDinosaur [ i ].cMaster.hatchingXP;
						MakeSplash(RewardType.TYPE_EXP, cDinosaur [ i ].cMaster.hatchingXP, 1);
					}
					cDinosaur[ i ].cData.habitatNo = cData.no;
					cData.dinosaurNo.Add( cDinosaur[ i ].cData.no );
					++iNumDragon;

					// Full means the count equals capacity. Example: capacity 3 holding master ids
					// 4, 7 and 9 reports the all-different goal, while 4, 4 and 9 does not.
					bool boHabitatFull = (cMaster.dinosaurCapacity == iNumDragon );
					DebugPlayMode.Log("Habitat empty = " + !boHabitatFull);
					if( boHabitatFull )
					{
						// ハビタットに同じ恐竜がいればCHECK
						bool boAnySameSpecies = false;
						// Checks every pair of slots and stops at the first matching master id.
						for(int k=0;k<cDinosaur.Length;++k)
						{
							for(int m=k+1;m<cDinosaur.Length;++m)
							{
								if( cDinosaur[k].cMaster.id == cDinosaur[m].cMaster.id )
								{
									boAnySameSpecies = true;
									break;
								}
							}
							if( boAnySameSpecies )break;
						}
						if( !boAnySameSpecies)
						{
							DebugPlayMode.Log("report");
							// 目標達成確認
							GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.COLLECT_DIFFERENT_DINOSAUR_A_HABITAT, cMaster.id,1);
						}
					}
				}
				
				Dinosaur dinosaur = (Dinosaur)goDragon;
				dinosaur.gameObject.transform.parent = traGraphicsRoot;
				// Size depends on generation data, and the fixed 30° tilt matches the spawn pose
				// used in Init.
				dinosaur.gameObject.transform.localScale = Dinosaur.CheckGenerationSize(cDinosaur[i].cData);
				dinosaur.gameObject.transform.localRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f);
				
				MoveLineRoot	moveLine		= traGraphicsRoot.GetComponentInChildren<MoveLineRoot>();

				moveLine.SetLine( ref dinosaur );
				
				
				
				break;
			}
		}

		// The goal fires only when every slot is filled and all dinosaurs share one master id.
		if( CheckFullSameDinosaur(cDinosaur) )
		{
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.FILL_A_HABITAT_WITH_SAME_DINOSAURS_HABITAT, cMaster.id,1);
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.FILL_A_HABITAT_WITH_SAME_DINOSAURS_INDIVIDUAL, cDinosaur[0].cMaster.id,1);
		}

		MCalcCoinProduction();
		
		// ハビタットを選択
		MSelectObject(true);
	}
	
	public void MCollect()
	{
		// Without a selection, this habitat serves as the selected object, so the state checks
		// below can run.
		if( ObjectCollider.goSelectedObject == null )
		{
			// Debug Code !!!
			ObjectCollider.goSelectedObject = this.gameObject;
		}
		
		// Collection is skipped while any move, shop, dinosaur move, seed planting or path edit is
		// in progress, and when nothing is saved.
		if( ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_SHOP &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE_DINOSAUR &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_PLANT_SEED &&
			StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT &&
			cData.savingCoin > 0)
		{
			MakeSplash(RewardType.TYPE_COIN, cData.savingCoin,1);

			// ミッション進捗
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_HABITAT_COLLECT, 0, 1);
			// AddCoin clamps savings to the boosted capacity, so this equality means the habitat
			// was full.
			if(cData.savingCoin == GetCapacityIncludeBoost(cMaster))
			{
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_COLLECT_FULL_COIN_FROM_HABITAT, 0, 1);								
			}
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.COLLECT_JUST_COIN_FROM_HABITAT, 0, cData.savingCoin);

			// The coins are moved to the player, and both the integer copy and the float
			// accumulator are zeroed so the two stay in step.
			DApiReceiverData.playerData.statusInfo.coins	+= cData.savingCoin;
			cData.savingCoin					= 0;
			fSavingCoins						= 0.0f;
			
			goMoneyObject.active				= false;

			
		}
	}	
	
	public void MStartMoveDinosaur( Dinosaur dinosaur )
	{
		// 自身で使役している恐竜から、目的の恐竜を検索
		for( int i = 0; i < cDinosaur.Length;++i  )
		{
			// Empty slots are skipped when searching by reference.
			if( cDinosaur[i] == null )
			{
				continue;
			}
			
			if( cDinosaur[i] == dinosaur )
			{
				// 移動させる恐竜のidをまとめておく
				iMoveDragonNum = i;
				break;
			}
		}
		
		// 移動先のハビタットが有るか確認
		if( MDinosaurMoveCheck( cDinosaur[iMoveDragonNum].cMaster.id ) )
		{
			// 移動先が二つ以上ある場合は場合選遷移
			eState = State.STATE_MOVE_DINOSAUR;
			MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().SelectHabitatObject( this ) );		// ハビタット選択メニューを表示
		}
		else
		{
			// 移動先が無いので何もしない
			MSleepObject(true);
		}

	}
	
	/// <summary>
	/// 建物を売る
	/// </summary>
	public void MSellObject()
	{
		// The habitat refund is half its coin price in integer division.
		MakeSplash( RewardType.TYPE_COIN, cMaster.coinsToBuy / 2 , 1);
		
		// ゲームデータのハビタット取り消し
		DApiReceiverData.habitatDataLists.Remove( cData );
		
		// ハビタットを表示させるためのGameObjectを削除
		GameObjectList.habitats.Remove( gameObject.transform.parent.gameObject );
		
		// ハビタットのGameObjectを削除
		Destroy( transform.parent.gameObject );
		
		// コインの付与
		DApiReceiverData.playerData.statusInfo.coins 	+= cMaster.coinsToBuy / 2;
		
		ObjectCollider.goSelectedObject 				= null;

		// Selection returns to the map once this habitat is gone.
		StageDirectorWithServer.MSelectedObject( "map" );
		
		// orijinal pathに書き出し
		MappingObject(transform, MapData.ObjectType.NONE);
	}
	
	/// <summary>
	/// 恐竜の移動先表示時のフラグ ON
	/// </summary>
	public void MEnableAllowObject()
	{
		goAllowObject.active = true;
	}
	
	/// <summary>
	/// 恐竜の移動先表示時のフラグ OFF
	/// </summary>
	public void MDisableAllowObject()
	{
		goAllowObject.SetActive( false );
	}
	
	/// <summary>
	/// 配置ボタンをタッチしたときにコリジョンオブジェクトに登録する
	/// </summary>
	public override void MDoneShopping()
	{
		// 配置
		DeleteMovePlane();
		
		// 座標を更新
		cData.posX = base.transform.parent.localPosition.x;
		// Only x and z are stored; the map is flat.
		cData.posZ = base.transform.parent.localPosition.z;
		
		// Habitat情報の登録
		cData.buildBeginDateTime 							= DinoDateTime.GetDinosaurPstTime(false);
		cData.buildSpeedUpTime 								= 0;
		// The new number is one more than the highest existing number, or 1 when the list is
		// empty. Example: existing numbers 3 and 5 give 6.
		cData.no											= 1;
		cData.expandVer										= 7;		// 建築中とアップグレードの処理をexpand更新
		
		// 建設進捗のバー画像設定
		cProgressBar.value 									= 0.0f;
		if(DApiReceiverData.habitatDataLists.Count != 0)
		{
			foreach(HabitatData habitat in DApiReceiverData.habitatDataLists )
			{
				if(cData.no < habitat.no)
				{
					cData.no = habitat.no;
				}
			}
			cData.no++;
		}
		
		// 一応ここでリストに追加しておく
		DApiReceiverData.habitatDataLists.Add( cData );
		
		GameObjectList.habitats.Add( transform.parent.gameObject );		// Listに自身のインスタンスを登録
		
		// 私は建物
		if( cMaster.buildTime != 0)
		{
			// 建物進捗の表示
			cData.status = 1;
			SetProgressBarSize( cMaster.squareSize );
			goBarObject.SetActive(true);
			MUpdateProgressbar();

			// A jewel price of 0 means the habitat is paid for in coins; otherwise it is paid for
			// in jewels.
			if( cMaster.jewelsToBuy == 0 )
			{
				DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;
			}
			else
			{
				DApiReceiverData.playerData.statusInfo.jewels -= cMaster.jewelsToBuy;
			}

			// The notification is keyed by buildBeginDateTime, the same key that
			// CancelLocalNotification uses when the build ends.
			NotificationSetting.SetLocalNotification( NotificationSetting.NOTIFICATION_TYPE.HABITAT, cMaster.buildTime, cData.buildBeginDateTime, cMaster.id, 0 );
			DebugPlayMode.Log(string.Format("[LocalNotification]Habitat MDoneShopping LocalNotification buildBeginDateTime:{0} remain:{1}", cData.buildBeginDateTime, cMaster.buildTime));
		}
		if( cMaster.jewelsToBuy == 0 )
		{
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, cMaster.coinsToBuy, 0);
		}
		else
		{
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS, EnumEffectMeasureCategory2.BUY, EnumMasterDataParam.DINO_KIND_MEAT, cMaster.id, cMaster.jewelsToBuy, 0);
		}
		
		// The slot array is reallocated at the master's capacity, so a new habitat starts empty.
		cDinosaur							= new Dinosaur[cMaster.dinosaurCapacity];
		
		// ハビタットを選択
		MSelectObject(true);
		
		// 迂回路の抹消
		DestroyPath();
		
		// ローカルファイルに建物追加
		MappingObject(transform, MapData.ObjectType.HABITAT);

		// 配置音
		SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_PLACE, false, 1.0f, false);
	}
	
	public override void MDoneMove()
	{
		// StartUpgrade clears the flag and then calls MDoneMove again, which lands in DoneMove and
		// saves the position.
		if( bUpgradeMove )
		{
			// アップグレードの決定を受けた
			StartUpgrade();
		}
		else
		{
			// 以前の移動の決定処理
			DoneMove();
		}
	}
	
	public override void MCancelMove()
	{
		// CancelUpgrade clears the flag before it calls MCancelMove, so that second call reaches
		// the base cancel instead of recursing.
		if( bUpgradeMove )
		{
			// アップグレードキャンセルを受けた
			CancelUpgrade();
		}
		else
		{
			// 以前のキャンセル処理
			base.MCancelMove();
		}
	}
	
	/// <summary>
	/// Finishes the build without the finish-button path and without opening the habitat menu.
	/// </summary>
	public void CallbackExpAlertCollision()
	{
		// アップグレード確認の拡張コールバック
		FinishBuilding(false, false);
	}
	
	public void FinishBuilding()
	{
		// This default path plays the select sound and opens the habitat menu.
		FinishBuilding(false, true);
	}
	
	
	/// <summary>
	/// 完成、建設中の進捗オーバー後に赤Expマークに変更して、
	/// タッチ有効にしたコリジョンオブジェクトである自分自身がFinishボタンを押され、建設終わったよの処理
	/// </summary>
	public void FinishBuilding( bool finishBtn , bool selectHabitatObject = true)
	{
		// As in MCollect, a missing selection falls back to this habitat so the state checks can
		// run.
		if( ObjectCollider.goSelectedObject == null )
		{
			ObjectCollider.goSelectedObject = this.gameObject;
		}
		
		if( ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_SHOP &&
			ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_MOVE_DINOSAUR &&
		    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState != ObjectCollider.State.STATE_PLANT_SEED &&
			StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
		{
			// An upgrade switches to the target master, detaches active dinosaurs from the
			// graphics that are about to be replaced, and grows the slot array.
			if( cData.status == 3 )
			{
				// アップグレードのとき
				// データの書き換え
				cData.masterId = cMaster.upgradeId;
				cMaster = DApiReceiverData.masterHabitatLists[ cMaster.upgradeId - 1 ];
				
				// 管理する恐竜数は　アタリチュートCheckの関係で終了時点に増やしておく
				foreach( Dinosaur dragon in cDinosaur )
				{
					if( dragon != null )
					{
						if( dragon.cData.status == 1 )
						{
							dragon.transform.parent = null;
						}
					}
				}
				// Array.Resize copies the existing slots into the larger array, so the dinosaurs
				// already housed keep their indices.
				System.Array.Resize( ref cDinosaur, cMaster.dinosaurCapacity );
			}
			
			
			
			// 建設時間を待たずに建物スタックを受けた場合でも経験値をもらえる
			DApiReceiverData.playerData.totalExp += cMaster.exp;
			MakeSplash(RewardType.TYPE_EXP, cMaster.exp, 1);

			if(!finishBtn)
			{
				SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false);
			}
			
			SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_PLACE, false, 1.0f, false);
			
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_A_SPECIFIC_HABITAT, cMaster.id, 1);
			
			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_BUILD_HABITAT, cMaster.allowDinosaurAttributeId, 1);
			
			// 待遇が建設継続から建設完了に
			cData.status = 2;

			// graphicsを削除し次のままを設定する
			Destroy( traGraphicsRoot.Find("graphics").gameObject );
			// The completed prefab replaces the construction graphics under the same name, so
			// later Find("graphics") calls locate it.
			GameObject 		graphics 	= Instantiate( Resources.Load( cMaster.prefabPath ) ) as GameObject;
			graphics.name		= "graphics";
			graphics.transform.parent 		= traGraphicsRoot;
			graphics.transform.localPosition	= new Vector3( 0, 0, 0 );			// Graphicsのみ中心位置の微調整
			// The new prefab already represents the full size, so its scale is 1 instead of an
			// upgrade ratio.
			graphics.transform.localScale 		= new Vector3( 1.0f, 1.0f, 1.0f );	// 配置ボタンを押した瞬間にサイズが変わるので配置ボタン押下ではstatus=1の場合1倍に。終わったときなら1/2から1/2に
			ChangeUnity2D(graphics);
			MoveLineRoot 	moveLine 	= graphics.GetComponent<MoveLineRoot>();
			// Active dinosaurs are attached to the new prefab's move lines.
			for( int i = 0;i < cDinosaur.Length;++i  )
			{
				if( cDinosaur[i] != null && cDinosaur[i].cData.status == 1 )
				{
					moveLine.SetLine( ref cDinosaur[i] );
				}
			}

			// ExpのアイコンとBarのアイコンを消す
 			goExpObject.active 		= false;
			goBarObject.SetActive(false);

			// 音の終了
			StopBuildingSound();

			// ローカルアクションの削除
			NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);

			// The habitat menu opens only on the default path; CallbackExpAlertCollision skips it.
			if( selectHabitatObject == true )
			{
				//  下段のコリション有効状態にする
				MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().SelectHabitatObject(this) );							// GameObjectList.habitats全体を非表示
			}
			FinishBuildingTutorial();
		}
	}
	
	
	/// <summary>
	/// プログレスバーの最大サイズ指定
	/// </summary>
	/// <param name="mathSize">Math size.</param>
	public void SetProgressBarSize( int mathSize )
	{
	}

	
	/// <summary>
	/// このハビタットに入っているドラゴンに関係なく、ファイルから得た最大容量を元にコインがたまっていく
	/// 貯蔵庫を見るに行くまではたまり続ける。
	/// たまり続けるだけで、ガンガンたまっていくように見えるけれど実際のコインの表記には関係なし。
	/// </summary>
	/// <returns>The start coin.</returns>
	IEnumerator CalcRestartCoin()
	{
		// Waits frame by frame until DinoDateTime raises getFlag, then credits the restart gap
		// once.
		while( !DinoDateTime.getFlag)
		{
			yield return 0;
		}

		AddCoin( DinoDateTime.GetDeltaRestartTime() );
	}

	private void AddCoin( float deltaTime )
	{
		// Example: 1 coin per second over 30 s adds 30; savings are capped at the boosted
		// capacity, and 12.7 saved is exposed as 12.
		fSavingCoins += fProduction * deltaTime;

		if( fSavingCoins > GetCapacityIncludeBoost(cMaster) )
		{
			fSavingCoins = GetCapacityIncludeBoost(cMaster);
		}

		cData.savingCoin = (int)fSavingCoins;
	}

	/// <summary>
	/// 建物の移動決定を受けて、オリジナルマップのデータに書き込み、迂回路を削除
	/// </summary>
	private void DoneMove()
	{
		// 配置メニュー時の建設中のもの以外のハビタットは表示させておく
		MSelectObject(true);
		
		// 配置
		DeleteMovePlane();
		
		// 座標を更新
		cData.posX = base.transform.parent.localPosition.x;
		// Only x and z are stored, as in MDoneShopping.
		cData.posZ = base.transform.parent.localPosition.z;
		
		// 迂回路の抹消
		DestroyPath();
		
		// ローカルファイルに建物追加
		MappingObject(transform, MapData.ObjectType.HABITAT);

		// 配置音
		SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_PLACE, false, 1.0f, false);
	}
	
	/// <summary>
	/// 属性チュートリアル解除後にアップグレードボタンを押下された場合ここ。アップグレード状態へ移行し、エリアの拡大
	/// </summary>
	private void Upgrade()
	{
		// Previews the upgrade: active dinosaurs are detached, the footprint and graphics grow,
		// and the move plane lets the player confirm or cancel the larger placement.
		int		nextSize			= DApiReceiverData.masterHabitatLists[ cMaster.upgradeId - 1 ].squareSize;
		
		// 管理対象を切り離し
		foreach(Dinosaur dragon in cDinosaur )
		{
			if(dragon != null)
			{
				if(dragon.cData.status == 1 )
				{
					dragon.transform.parent = null;
				}
			}
		}
		
		// 移動処理に入ったので迂回路表示
		MMoveObject(false);
		
		transform.localScale 				= new Vector3( nextSize, 0.1f, nextSize );
		float scale							= (float)nextSize / (float)cMaster.squareSize;
		traGraphicsRoot.Find("graphics").localScale		= new Vector3( scale, scale, scale );		// graphics動かないとScaleで乗っからない
		// Records whether the enlarged footprint fits where it stands.
		boNoTouchOther						= PositionCanPlace();		// 元の位置ならTrueに
		
		// 迂回路の作成
		MakeMovePlane();
		
		// アップグレード→スロットの大きさが違うからBuildコマンド発行ができないので一応 bool判定
		bUpgradeMove						= true;
		
		// 恐竜は進捗切り離しモードになるので恐竜の移動線修正
		MoveLineRoot 	moveLine 	= traGraphicsRoot.Find("graphics").GetComponent<MoveLineRoot>();
		for( int i = 0;i < cDinosaur.Length;++i  )
		{
			if( cDinosaur[i] != null && cDinosaur[i].cData.status == 1 )
			{
				moveLine.SetLine( ref cDinosaur[i] );
			}
		}
		
		// 最下段のマインボタンを表示
		MainGUI.GetMainGUI().StartCoroutine( MainGUI.GetMainGUI().SelectHabitatObject(this) );							// GameObjectList.habitats全体を非表示
	}
	
	/// <summary>
	/// エリア拡大を受けて、移動処理を通してエリア拡大の購入終了と迂回路削除の実行
	/// </summary>
	private void StartUpgrade()
	{
		// The price, size, build time and notification all come from the target master, while
		// cMaster stays current until FinishBuilding.
		MasterHabitat		master		= DApiReceiverData.masterHabitatLists[ cMaster.upgradeId - 1 ];
		cData.status					= 3;					// 建築中とアップグレードの処理をexpand更新
		// The build clock restarts, so progress is measured from confirmation.
		cData.buildBeginDateTime		= DinoDateTime.GetDinosaurPstTime(false);
		cData.buildSpeedUpTime			= 0;

		// 建物進捗の表示
		SetProgressBarSize( master.squareSize );
		goBarObject.SetActive(true);
		MUpdateProgressbar();

		bUpgradeMove					= false;

		// A jewel price of 0 means the upgrade is paid for in coins; otherwise it is paid for in
		// jewels.
		if( master.jewelsToBuy == 0 )
		{
			int		lCoin					= master.coinsToBuy;
			DApiReceiverData.playerData.statusInfo.coins 	-= lCoin;
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS, EnumEffectMeasureCategory2.UPGRADE, EnumMasterDataParam.SELL_FLAG_ON, cMaster.id, lCoin, 0);
		}
		else
		{
			int		lJewel					= master.jewelsToBuy;
			DApiReceiverData.playerData.statusInfo.jewels 	-= lJewel;
			EffectMeasureManager.AddUsedValueData(EnumEffectMeasureCategory1.HABITATS, EnumEffectMeasureCategory2.UPGRADE, EnumMasterDataParam.DINO_KIND_MEAT, cMaster.id, lJewel, 0);
		}

		// Scheduled with the target's buildTime and upgradeId.
		NotificationSetting.SetLocalNotification( NotificationSetting.NOTIFICATION_TYPE.HABITAT, DApiReceiverData.masterHabitatLists[ cMaster.upgradeId - 1 ].buildTime, cData.buildBeginDateTime, cMaster.upgradeId, 0 );
		DebugPlayMode.Log(string.Format("[LocalNotification]Habitat StartUpgrade LocalNotification buildBeginDateTime:{0} remain:{1}", cData.buildBeginDateTime, DApiReceiverData.masterHabitatLists[ cMaster.upgradeId - 1 ].buildTime));
		
		// このまま移動処理に任せよう
		MDoneMove();
		
	}
	
	/// <summary>
	/// エリア拡大でなくやめた場合　迂回路削除の実行
	/// </summary>
	private void CancelUpgrade()
	{
		
		// 管理対象を切り離し
		foreach(Dinosaur dragon in cDinosaur )
		{
			if(dragon != null)
			{
				if(dragon.cData.status == 1 )
				{
					dragon.transform.parent = null;
				}
			}
		}
		
		// Restores the current master's footprint and the unscaled graphics.
		transform.localScale 							= new Vector3( cMaster.squareSize, 0.1f, cMaster.squareSize );
		traGraphicsRoot.Find("graphics").localScale		= new Vector3( 1.0f, 1.0f, 1.0f );
		
		bUpgradeMove									= false;
		
		// 恐竜の移動線を修正
		MoveLineRoot 	moveLine 						= traGraphicsRoot.Find("graphics").GetComponent<MoveLineRoot>();
		for( int i = 0;i < cDinosaur.Length;++i  )
		{
			if( cDinosaur[i] != null && cDinosaur[i].cData.status == 1 )
			{
				moveLine.SetLine( ref cDinosaur[i]  );
			}
		}
		
		// Goes through the override with the flag already cleared, so the base cancel runs.
		MCancelMove();
		
	}
	
	private void RemoveBugDinosaur(ref List<DinosaurData> removeDinosaur)
	{
		foreach(DinosaurData bugDino in removeDinosaur )
		{
			// Each removed record is kept in the player's bugRemoveDinosaurData, which is created
			// on first use.
			cData.dinosaurNo.Remove( bugDino.no );				// habitatから不具合恐竜を削除
			DApiReceiverData.dinosaurDatas.Remove( bugDino );	// 恐竜のデータを削除
			if(DApiReceiverData.playerData.bugRemoveDinosaurData==null)DApiReceiverData.playerData.bugRemoveDinosaurData = new List<DinosaurData>();
			DApiReceiverData.playerData.bugRemoveDinosaurData.Add(bugDino);
		}
		// The caller's list is emptied after processing.
		removeDinosaur.Clear();
	}



	private bool TutorialAction()
	{
		// Outside the tutorial, selection is always allowed; inside it, only the listed events
		// allow it.
		if( TutorialController.InTutorialNow() ) 
		{
			switch(TutorialController.GetCurrentTutorialEvent() )
			{
			case 2:
			case 25:

				// Events 2 and 25 raise tutorialCount from 0 to 1 and leave any higher value
				// unchanged.
				if( TutorialController.tutorialCount == 0) { TutorialController.tutorialCount++; }
				return true;

			case 14:
				// These events hide the move marker and point the tutorial arrow at a button.
				MDisableAllowObject();
				MainGUI.GetMainGUI().SetTutorialArrow( MainGUI.OBJECT_BUTTON_ARROW_POSITION3, 0, MainGUI.ArrowBase.BottomLeft );
				return true;
				
			case 5:
			case 18:
			case 26:
				return true;
				
			case 12:
				MDisableAllowObject();
				MainGUI.GetMainGUI().SetTutorialArrow( MainGUI.OBJECT_BUTTON_ARROW_POSITION_UP_1, 0, MainGUI.ArrowBase.BottomRight );
				MainGUI.GetMainGUI().SetTutorialWard(Localization.Get("TutorialFeedFireDragon"));
				return true;
			case 20:
				MDisableAllowObject();
				MainGUI.GetMainGUI().SetTutorialArrow( MainGUI.OBJECT_BUTTON_ARROW_POSITION_UP_2, 0, MainGUI.ArrowBase.BottomRight );
				MainGUI.GetMainGUI().SetTutorialWard(Localization.Get("TutorialFeed2_choose_torch"));
				return true;
			default:
				
				break;
				
			}
			
			
			// Any other tutorial event blocks selection.
			return false;
			
		}
		else
		{
			// GUI
			return true;
		}
		
	}



	/// <summary>
	/// 属性チュートリアル時に建設が終わったときの処理
	/// </summary>
	public void FinishFromBuilding()
	{
		// Runs only during the tutorial, once per build completion from FixedUpdate.
		if( TutorialController.InTutorialNow() )
		{
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
			MainGUI.GetMainGUI().tutorialArrow.SetActive(false);
			goAllowObject.SetActive(true);
			MainGUI.GetMainGUI()._tutorialWindow.SetActive(false);
		}
	}

	/// <summary>
	/// チュートリアル時に建設終了時に終了時にプラスが表示されないようにする
	/// </summary>
	private void FinishBuildingTutorial()
	{
		// Event 2 advances to 3 only during the tutorial; the check for event 25 also runs outside
		// it.
		if( TutorialController.InTutorialNow() && TutorialController.GetCurrentTutorialEvent() == 2 )
		{
			goAllowObject.SetActive(false);
			TutorialController.SetNextTutorialEvent( 3 );
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
		}
		if( TutorialController.GetCurrentTutorialEvent() == 25 )
		{
			goAllowObject.SetActive(false);
			TutorialController.SetNextTutorialEvent( 26 );
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
		}
	}
	
	
	/// <summary>
	/// ハビタットが全て同一の恐竜で占有されているか判定
	/// </summary>
	/// <param name="dinosaurList">Check target.</param>
	private static bool CheckFullSameDinosaur( Dinosaur[] dinosaurList )
	{
		// The first dinosaur sets the reference id; any null slot fails the check, and an empty
		// array returns true.
		Dinosaur	standard		= null;
		foreach( Dinosaur dino in dinosaurList)
		{
			if( dino == null)
			{
				// ハビタット未満
				return false;
			}
			else if( standard == null )
			{
				standard = dino;
			}
			else if( standard.cMaster.id != dino.cMaster.id )
			{
				return false;
			}
		}
		return true;
	}

	public static int GetCapacityIncludeBoost( MasterHabitat master )
	{
		// Integer arithmetic: a boost of 150 with a coin capacity of 1000 gives 1500.
		return Storage.GetBoostRate( master.allowDinosaurAttributeId ) * master.coinCapacity / 100;
	}


	/// <summary>
	/// 強制的に建設を終わらせるかどうか　建設中かどうか
	/// </summary>
	/// <returns><c>true</c>, if finished building was checked, <c>false</c> otherwise.</returns>
	public bool CheckFinishedBuilding()
	{
		bool 	boBuildDone = false;
		// Status 2 compares against the habitat's own buildTime.
		float	fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
		
		// This compares against the upgrade target's buildTime while upgrading, and the own buildTime otherwise.
		int		buildTime	= cData.status == 3? DApiReceiverData.masterHabitatLists[ cMaster.upgradeId - 1 ].buildTime : cMaster.buildTime;
		if( fHaveTime >= buildTime )
		{
			// 建設が終わっていた
			boBuildDone = true;
		}
		
		return boBuildDone;
	}


	/// <summary>
	/// 通知のリセット(建設スピードアップ用)
	/// </summary>
	public void ResetLocalNotification()
	{
		// Only building or upgrading habitats have a pending notification to reschedule.
		if( cData.status == 1 || cData.status == 3 )
		{
			NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
			float	fHaveTime	= (float)(DinoDateTime.GetDinosaurPstTime(false) - cData.buildBeginDateTime).TotalSeconds + cData.buildSpeedUpTime;
			int		buildTime 	= cData.status == 1? cMaster.buildTime:DApiReceiverData.masterHabitatLists[cMaster.upgradeId - 1].buildTime;
			// Example: buildTime 600 with fHaveTime 450 leaves 150 s; if the time is already up,
			// nothing is rescheduled.
			int 	remain 		= buildTime - (int)fHaveTime;
			if(remain > 0 )
			{
				DebugPlayMode.Log(string.Format("[LocalNotification]Habitat ResetLocalNotification buildBeginDateTime:{0} remain:{1}", cData.buildBeginDateTime, remain));
				int masterId	= cData.status == 1? cMaster.id : cMaster.upgradeId;
				NotificationSetting.SetLocalNotification( NotificationSetting.NOTIFICATION_TYPE.HABITAT, remain, cData.buildBeginDateTime, masterId, 0 );
			}
		}
	}


	public override void MSpeedUp()
	{
		// The speed-up splash is given the habitat's square size.
		TicketSpeedUpSplash(RewardType.TYPE_BUILD_SPEED_UP, cMaster.squareSize);
	}
}
