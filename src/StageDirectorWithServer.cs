/*
 * Runs the island map scene. It builds the map, portal and guild prefabs under one root, clears
 * the fog of finished expansions, then fills a static occupancy grid (mapData) from placed objects
 * and a per-expansion placement mask. Init must run first as a coroutine, because it sets the
 * static instance that the static builders and zoom getters parent to or read. At run time it pans
 * the root by drag and inertia, clamped to a four-corner scroll area tested as two triangles. It
 * also spawns buildings in shop state, lays path tiles against the grid and the player's coins,
 * and sends a selected object to its GUI coroutine through a type string, recording eState and
 * cObjCol so MCancelObject can undo the step. It plays the camera sequence that reveals a newly
 * expanded area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StageDirectorWithServer : MonoBehaviour {

	/// <summary>
	/// Shared map mode. In the shown code, MSelectedObject sets the facility values, MSetObject
	/// sets STATE_PATH_EDIT for paths, Init sets STATE_NORMAL, and MCancelObject branches on it.
	/// </summary>
	public enum State
	{
		STATE_NORMAL,
		STATE_SHOP,
		STATE_PATH_EDIT,
		STATE_FOODHOUSE,
		STATE_HABITAT,
		STATE_NEST,
		STATE_LAB,
		STATE_DECORATION,
		STATE_PATH,
		STATE_OBSTACLE,
		STATE_COINPOT,
		STATE_JEWELMINE,
		STATE_STORAGE,
		STATE_EVOLUTION_TEMPLE,
		STATE_MAGIC_TEMPLE,
		STATE_MELRANOR_MANSION,
		STATE_SEINE_GENERATION,
		STATE_FIRST_TASK
	}
	/// <summary>
	/// Static, so the static MSelectedObject and MCancelObject can read and write it without an
	/// instance. The portal, movie and guild cases of MSelectedObject leave it unchanged.
	/// </summary>
	public static StageDirectorWithServer.State eState;

	public static bool expansionAnimation = false;						//! 拡張アニメーションフラグ

	/// <summary>
	/// Set true only at the end of MakeMapObjectMain, once the grid has been built; nothing here
	/// sets it back to false.
	/// </summary>
	public static bool makeMapObjectLoadEnd = false;                        // マップオブジェクト生成完了フラグ
    public static bool makeMapMiddleObjectLoadEnd = false;                        // マップオブジェクト生成完了フラグ

	/// <summary>
	/// Occupancy grid created in MakeMapObjectMain and filled by GetMapData. It is indexed [row,
	/// column], with the row from the grid z coordinate and the column from x, as MappingObjectData
	/// and MSetPath both write it.
	/// </summary>
	public static MapData mapData;											//! マップデータ

	/// <summary>
	/// Assigned in Init and cleared in OnDestroy. MakeMap, MakeMapPortal, MakeMapGuild,
	/// MakeMapMovie and the static zoom getters all go through it, so it must be set before any of
	/// them run.
	/// </summary>
	public static StageDirectorWithServer stageDirectorWithServer;
	/// <summary>
	/// Fixed local build spots. MSetObject uses them in place of the snapped position while the
	/// matching tutorial event is current; MSetObjectDone always uses the mansion and generation
	/// spots.
	/// </summary>
	private static readonly Vector3 HABITAT_TUTORIAL_BUILD_POSITION = new Vector3(-19.53f, 0, -50.71f);
	private static readonly Vector3 HABITAT_TUTORIAL_BUILD_POSITION_2 = new Vector3(-15.98f, 0, -52.83f);
	private static readonly Vector3 FOODHOUSE_TUTORIAL_BUILD_POSITION = new Vector3(-14.56f, 0, -48.59f);
	private static readonly Vector3 MELRANOR_MANSION_BUILD_POSITION = new Vector3(3.07f, 0, -61.41f);
	private static readonly Vector3 SEINE_GENERATION_BUILD_POSITION = new Vector3(8.87f, 0, -58.81f);
	/// <summary>
	/// Local position given to this root in MakeMap; only x and z are copied.
	/// </summary>
	private static readonly Vector3 MAP_START_POSITION = new Vector3(16.06f, 0, 45.7f);
	public static GameObject mapObjMoveRoot;
	private GameObject moviObj;

	/// <summary>
	/// Path master kept for MSetPath. It is set by the path branch of MSetObject or by
	/// SetPathMaster, and must be non-null before any tile is placed, since its cost and id are
	/// read per tile.
	/// </summary>
	private DinosaurLib.MasterDecoration oPathMaster;						// パスのPost用マスタデータ

	/// <summary>
	/// Component of the last object picked through MSelectedObject, held as object so any facility
	/// type fits. MCancelObject reads it as an ObjectCollider; the "map" case does not overwrite
	/// it.
	/// </summary>
	private static object cObjCol;											// 選択中のオブジェクト
	private InputDirector cInputDirector;
	public int numExpansion;												// 拡張数
	/// <summary>
	/// Inertia speed. 100000 is a marker meaning "finger still down", set in Translate; Update
	/// replaces it with the real drag length on release, and 0 means no inertia.
	/// </summary>
	private float fSpeed;													// 慣性スクロールの速度

	//! スクロールエリアの指定 (ワールド座標)
	private Vector3[] vaScrollArea = {
		new Vector3( 40, 0,  69	),
		new Vector3( 40, 0, -67.5f),
		new Vector3(-68.5f, 0, -67.5f),
		new Vector3(-68.5f, 0,  69	),
	};

	/// <summary>
	/// Focus points for the expansion animation, indexed [row, expansion no - 1]; zero vectors pad
	/// the shorter rows. MStartExpansionAnimation reads only row 0.
	/// </summary>
	private Vector3[,] vecAnimationFocusTarget = {
		{ new Vector3(  7.5f, 0,  9.5f	), new Vector3(  3.5f, 0, -24),			Vector3.zero,	Vector3.zero,	Vector3.zero },
		{ new Vector3( 13.0f, 0,   24),	new Vector3( 17.0f, 0,	-10.5f), new Vector3( -4.5f, 0,	-27),	Vector3.zero,	Vector3.zero },
		{ new Vector3(-11.0f, 0,   19),	new Vector3( 11.0f, 0,  -10),	 new Vector3(-10.0f, 0,	-33),	new Vector3(  -18, 0,  -15),new Vector3(	  -18, 0,  -7) },
	};
	
	/// <summary>
	/// Jagged focus table for special expansions. The animation indexes the last row by ec.no - 1;
	/// for example, ec.no = 2 gives (-18, 0, -7). The first row is empty.
	/// </summary>
	private static readonly Vector3[][] EXPANSION_SPECIAL_FINISH_FOCUS = {
		new Vector3[] {																															},
		new Vector3[] {new Vector3(  -11.5f, 0, 2)																								},
		new Vector3[] {new Vector3(  -18, 0, -15),		new Vector3(  -18, 0,  -7) 															}	//	// 拡張禁止領域の追加
		};

	/// <summary>
	/// When false, Translate lets the root leave the scroll area. MStartExpansionAnimation clears
	/// it for the length of the animation and sets it back at the end.
	/// </summary>
	public Boolean boIsBounds = true;
	/// <summary>
	/// Last drag offset, kept so Update can continue in that direction after release.
	/// </summary>
	private Vector3 vMoveDirection = Vector3.zero;
	
	//! カメラアウトで、マップが下に落ちるイベント.
	public static event Action<Vector3> mainCameraPitchOutEvent;
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Build sequence with a one-frame yield between steps. The instance must be assigned before
	/// MakeMap, because the static builders parent to its transform. Fog removal needs the map
	/// prefab to exist, and the grid is built last because its mask depends on the expansion count.
	/// </summary>
	public IEnumerator Init()
	{
		yield return null;

		DebugPlayMode.BehaviorLog(string.Format("StageDirectorWithServer Start"));

 		// Looks under this object's parent, so the director must sit under a parent that also
 		// holds the InputDirector. Update does nothing while this stays null.
 		cInputDirector = transform.parent.GetComponentInChildren<InputDirector>();

		stageDirectorWithServer = this;

		GameObjectList.Init();

		yield return null;
		
		MakeMap();

		yield return null;
		
		DebugPlayMode.BehaviorLog(string.Format("StageDirectorWithServer MakeMap End"));

		//拡張状態の読み込み.
		MSetMapStatus();

		yield return null;

		//拡張状態を参照する、特別な拡張の読み込み.
		MSetSpecialFog();

		//マップオブジェクトを作る
		MakeMapPortal();

		//マップオブジェクトを作る
		MakeMapGuild();

		AppendIslandSetting();

		yield return null;

		// Only starts MakeMapObjectMain and does not wait for it, so eState becomes STATE_NORMAL
		// before the grid exists. Callers that need mapData should wait on makeMapObjectLoadEnd.
		stageDirectorWithServer.MakeMapObject();
		
		eState = State.STATE_NORMAL;
	}

	public void SetActiveMoviObj( bool yes )
	{
	}

	public void MakeMapObject()
	{
		StartCoroutine(MakeMapObjectMain());
	}
	
	private	static Dictionary<string, int> anh;

	/// <summary>
	/// Creates a fresh grid and runs the map maker component to completion. Only after that does it
	/// map the objects into the grid and raise makeMapObjectLoadEnd. GetMapData relies on the
	/// objects the maker registered in GameObjectList.
	/// </summary>
	public IEnumerator MakeMapObjectMain()
	{
		DebugPlayMode.BehaviorLog(string.Format("MakeMapObjectMain begin"));

		yield return null;

		mapData = new MapData();
		CMapMakerWithServer mapMaker = gameObject.AddComponent<CMapMakerWithServer>();
		DebugPlayMode.BehaviorLog(string.Format("MakeMapObjectMain mapMaker.MakeMaping"));
		// Waits for the maker's whole coroutine, so every map object exists before the grid is
		// filled.
		yield return StartCoroutine(mapMaker.MakeMap());

		// The maker is a one-shot component and is removed once its coroutine ends.
		Destroy(mapMaker);
		
		yield return null;
		DebugPlayMode.BehaviorLog(string.Format("StageDirectorWithServer GetMapData start"));
		GetMapData();
		DebugPlayMode.BehaviorLog(string.Format("StageDirectorWithServer GetMapData End"));
		makeMapObjectLoadEnd = true;
	} 

	/// <summary>
	/// Subscribes while enabled and unsubscribes in OnDisable, so a disabled or destroyed director
	/// stops relaying camera scale changes.
	/// </summary>
	void OnEnable() {
		InputDirector.mainCameraChangeEvent	+=  CameraChangeScaleEvent;
	}

	void OnDisable() {
		InputDirector.mainCameraChangeEvent	-=	CameraChangeScaleEvent;

	}

	/// <summary>
	/// Clears the static instance, so the static zoom getters cannot reach a destroyed director.
	/// </summary>
	void OnDestroy(){
		stageDirectorWithServer = null;

	}
	
	// This is to set the scroll area
	private void Translate(Vector3 offset) {

		// スクロールの可能性が高い場合
		Vector3 vCalcPos = transform.localPosition + offset;
		// Clamping applies only when nothing is selected or the selected object is being moved or
		// bought. Any other selected state skips the bounds test and moves the root unchecked.
		if( ObjectCollider.goSelectedObject == null
		 || ObjectCollider.goSelectedObject != null && (ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_MOVE
         || ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().eState == ObjectCollider.State.STATE_SHOP) )
		{
			// The scroll area is a quadrilateral split along the 0–2 diagonal into triangles 0-1-2
			// and 0-2-3. A point outside both triangles is outside the area.
			if( !IsInside (vCalcPos, vaScrollArea[0], vaScrollArea[1], vaScrollArea[2])
			 && !IsInside (vCalcPos, vaScrollArea[0], vaScrollArea[2], vaScrollArea[3])
			 && boIsBounds )
			{
				// Turns the offset 45 degrees so its axes line up with the area's edges. One
				// component can then be zeroed so the root slides along the edge it hit, and the
				// offset is turned back.
				offset = Quaternion.AngleAxis( 45, Vector3.up) * offset;
				// Sides 1 and 3 drop the x part and sides 2 and 4 drop the z part of the rotated
				// offset.
				switch( OutsideDirection(vCalcPos) )
				{
					case 1:	offset.x = 0; break;	// 右側
					case 2:	offset.z = 0; break;	// 上側
					case 3:	offset.x = 0; break;	// 左側
					case 4: offset.z = 0; break;	// 下側
				}
				offset = Quaternion.AngleAxis(-45, Vector3.up) * offset;

				// Tests the slid position again. If it is still outside, for example at a corner,
				// the move is cancelled completely.
				vCalcPos = transform.localPosition + offset;
				if( !IsInside (vCalcPos, vaScrollArea[0], vaScrollArea[1], vaScrollArea[2])
				 && !IsInside (vCalcPos, vaScrollArea[0], vaScrollArea[2], vaScrollArea[3])
				 && boIsBounds )
				{
					offset = Vector3.zero;
				}
			}
		}

		// 移動処理
		transform.Translate(offset);
		
		// Only a live drag records direction and the marker speed. Inertial moves called from
		// Update pass through here with input up, so they do not overwrite the stored drag.
		if( cInputDirector.boIsInput ) {
			// ドラッグ中は、指を離したときのドラッグ量を保存
			vMoveDirection = offset;
			fSpeed = 100000;
		}
	}

	/// <summary>
	/// Ends any inertial glide at once; Update skips movement while fSpeed is 0.
	/// </summary>
	public void StopStageDirector() {
		fSpeed = 0;
	}

	// Update is called once per frame
	private void Update () {
		// Nothing moves until Init has found the InputDirector.
		if( cInputDirector == null ) {
			return;
		}

		// 保存したドラッグ量と速度で移動
		if( !cInputDirector.boIsInput && fSpeed > 0 ) {

			// The first frame after release turns the marker into the length of the last drag
			// offset, which becomes the glide speed.
			if( fSpeed == 100000 ) {
				fSpeed = vMoveDirection.magnitude;
			}
	
			// Glide speed is capped at one unit per frame. The move is not scaled by frame time,
			// only the slowdown is.
			if( fSpeed > 1 ) {
				fSpeed = 1;
			}
			// 移動処理
			Translate(vMoveDirection.normalized * fSpeed);

            // 速度減速
			if( fSpeed > 0.5f ) {
				// Slows at 2 per second above 0.5, then at 1 per second. For example, a capped
				// speed of 1 reaches 0.5 after 0.25 s and stops 0.5 s later.
				fSpeed = Mathf.MoveTowards(fSpeed, 0, 2*Time.deltaTime);
			} else {
				fSpeed = Mathf.MoveTowards(fSpeed, 0, 1*Time.deltaTime);
			}
		}
	}

	// スクロールエリアのどちら側に出たかを返す
	private int OutsideDirection(Vector3 pos) {
		// The two diagonals split the plane into four wedges, one per side of the area. Which side
		// of each diagonal the point lies on picks the wedge.
		Vector3 vDiagonalA = vaScrollArea[2] - vaScrollArea[0];
		Vector3 vDiagonalB = vaScrollArea[3] - vaScrollArea[1];
		// Each test uses the point relative to the diagonal's own start corner.
		bool boLeftOfB = IsLeftside(vDiagonalB, pos - vaScrollArea[1]);
		bool boLeftOfA = IsLeftside(vDiagonalA, pos - vaScrollArea[0]);
		// Left of both diagonals gives 4, left of B only gives 3, left of A only gives 1, and left
		// of neither gives 2.
		if( boLeftOfB ) {
			return boLeftOfA ? 4 : 3;
		}
		return boLeftOfA ? 1 : 2;
	}

	// 点がベクトルの左側にあるか
	private bool IsLeftside(Vector3 vec, Vector3 point) {
		// The y part of the cross product is vec.z·point.x − vec.x·point.z. For vec (0,0,1) and
		// point (-1,0,0) it is -1, so the point counts as left when viewed from above with z
		// forward.
		return Vector3.Cross(vec, point).y < 0;
	}

	// 点Pが三角形ABCの内側にあるか
	private bool IsInside(Vector3 P, Vector3 A, Vector3 B, Vector3 C) {
		// Adds one for each edge the point is on the positive side of and subtracts one otherwise.
		// Only ±3, meaning the same side of all three edges, counts as inside, whichever way the
		// triangle winds. A point exactly on an edge counts as positive.
		int nSide = 0;
		if( Vector3.Cross(B - A, P - A).y >= 0 ) {
			nSide++;
		} else {
			nSide--;
		}
		if( Vector3.Cross(C - B, P - B).y >= 0 ) {
			nSide++;
		} else {
			nSide--;
		}
		if( Vector3.Cross(A - C, P - C).y >= 0 ) {
			nSide++;
		} else {
			nSide--;
		}
		// A sum of ±1 means the point is outside at least one edge.
		return nSide == 3 || nSide == -3;
	}

	private static void MakeMap()
	{
		string resourcePath;

		resourcePath = "Prefab/Map/";
		resourcePath += "MapIsland";
		GameObject map = Instantiate(Resources.Load(resourcePath)) as GameObject;
		map.name = "map";
        // 初期化が原点付近だと、パーティクルが原点中心によってしまう
		map.transform.parent = stageDirectorWithServer.transform;

		// The root and the map child get separate offsets; only x and z are taken from each stored
		// position, and y is forced to 0.
		stageDirectorWithServer.transform.localPosition = new Vector3(MAP_START_POSITION.x, 0, MAP_START_POSITION.z);
		map.transform.localPosition = new Vector3(DragonPatch.MapIslandPos.x, 0, DragonPatch.MapIslandPos.z);
	}

	// マップ拡張用オブジェクト(港)の作成
	private static void MakeMapPortal()
	{
		string resourcePath;

		resourcePath = "Prefab/Map/";
		resourcePath += "MapPortal";
		GameObject portal = Instantiate(Resources.Load(resourcePath)) as GameObject;
		portal.name = "MapPortal";
		portal.transform.parent = stageDirectorWithServer.transform;
		// Raised 0.2 on y, unlike the map and guild, which sit at y 0.
		portal.transform.localPosition = new Vector3(DragonPatch.MapPortalPos.x, 0.2f, DragonPatch.MapPortalPos.z);

		MapPortal obj	  =portal.GetComponentInChildren<MapPortal>();
		DinosaurLib.MapObjectData mapObjData = new DinosaurLib.MapObjectData();
		// Starts the portal with a new, empty data object passed by ref; MakeMapGuild does the
		// same for the guild.
		obj.Init(ref mapObjData);

	}
	// マップギルドオブジェクトの作成
	private static void MakeMapGuild()
	{
		string resourcePath;
		
		resourcePath = "Prefab/Map/";
		resourcePath += "MapGuild";
		GameObject MapGuildObj = Instantiate(Resources.Load(resourcePath)) as GameObject;
		MapGuildObj.name = "MapGuild";
		MapGuildObj.transform.parent = stageDirectorWithServer.transform;
		MapGuildObj.transform.localPosition = new Vector3(DragonPatch.MapGuildPos.x, 0, DragonPatch.MapGuildPos.z);
		
		// Searches children as well, so the component may sit below the prefab root.
		MapGuild obj	  =MapGuildObj.GetComponentInChildren<MapGuild>();
		DinosaurLib.MapObjectData mapObjData = new DinosaurLib.MapObjectData();
		obj.Init(ref mapObjData);
		
	}

	// マップ拡張用オブジェクト(ムービー)の作成
	private static GameObject MakeMapMovie()
	{
		string resourcePath;

		resourcePath = "Prefab/Map/";
		resourcePath += "MapMovie";
		GameObject mapMovie = Instantiate(Resources.Load(resourcePath)) as GameObject;
		mapMovie.name = "MapMovie";
		mapMovie.transform.parent = stageDirectorWithServer.transform;
		mapMovie.transform.localPosition = new Vector3(-25.1f, 0, -12.3f);

		// Registers the movie object globally besides returning it, so other code can find it
		// through GameObjectList.
		GameObjectList.mapMovie = mapMovie;

		return mapMovie;
	}
	
	/******************************************
	 *オブジェクトセットに関する関数  　　　　*
	 ******************************************/

	/// <summary>
	/// 指定した施設を、選択状態にする
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	public static void MSelectedObject(string type)
    {
		
		// The string chooses which component to read from ObjectCollider.goSelectedObject. Every
		// case except "map" needs that selection to be set, and each stores the component in
		// cObjCol before starting the matching MainGUI coroutine.
		switch (type)
		{
		case "decoration":
			//施設が選択状態になったことをStageDirectorに知らせるマジックナンバー
			//例えば飼育小屋なら1、巣なら2みたいな定数を設ける感じ.
			eState = State.STATE_DECORATION;
			// GetComponent returns null if the selected object lacks the component; the cast in
			// the next line would then pass null to the GUI.
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<CDecoration>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectDecorationObject(((CDecoration)cObjCol)));
			break;
			
		case "foodHouse":
			//施設が選択状態になったことをStageDirectorに知らせるマジックナンバー
			//例えば飼育小屋なら1、巣なら2みたいな定数を設ける感じ.
			eState = State.STATE_FOODHOUSE;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<FoodHouse>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectFoodHouseObject(((FoodHouse)cObjCol)));
			break;
			
		case "habitat":
			eState = State.STATE_HABITAT;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<Habitat>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectHabitatObject(((Habitat)cObjCol)));
			break;
			
		case "nest":
			eState = State.STATE_NEST;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<Nest>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectNestObject(((Nest)cObjCol)));
			break;
		case "lab":
			eState = State.STATE_LAB;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<Lab>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectLabObject(((Lab)cObjCol)));
			break;
		case "path":
			eState = State.STATE_PATH;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<CPath>();
			CPath cTempPath = (CPath)cObjCol;
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectPathObject(cTempPath.cMaster, false));
			break;
			
		case "obstacle":
			eState = State.STATE_OBSTACLE;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<Obstacle>();
			// For obstacles the state and component are recorded either way, but the menu opens
			// only when CheckMenuButtonMove allows it.
			if(ObjectCollider.CheckMenuButtonMove()){
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectObstacleObject(((Obstacle)cObjCol)));
			}
			break;
			
		case "map":
			//施設が選択状態になったことをStageDirectorに知らせるマジックナンバー
			//例えば飼育小屋なら1、巣なら2みたいな定数を設ける感じ.
			eState = State.STATE_NORMAL;
			// Clears the selection state without touching cObjCol, so a later MCancelObject still
			// sees the previous object.
			if(ObjectCollider.CheckMenuButtonMove()){
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
			}
			break;
			
		case "coinpot":
			eState = State.STATE_COINPOT;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<CoinPot>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectCoinPotObject(((CoinPot)cObjCol)));
			break;
			
		case "jewelmine":
			eState = State.STATE_JEWELMINE;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<JewelMine>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectJewelMineObject(((JewelMine)cObjCol)));
			break;
		case "storage":
			eState = State.STATE_STORAGE;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<Storage>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectStorageObject(((Storage)cObjCol)));
			break;
		// Portal, movie and guild cases record the component but keep the current eState.
		case "MapPortal":
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<MapPortal>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMapPortal(((MapPortal)cObjCol)));
			break;
		case "MapMovie":
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<MapMovie>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetMakeMovieDialog());
			break;
		case "evolutionTemple":
			eState = State.STATE_EVOLUTION_TEMPLE;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<EvolutionTemple>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectEvolutionTempleObject(((EvolutionTemple)cObjCol)));
			break;
		case "magicTemple":
			eState = State.STATE_MAGIC_TEMPLE;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<MagicTemple>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMagicTempleObject(((MagicTemple)cObjCol)));
			break;
		case "melranorMansion":
			eState = State.STATE_MELRANOR_MANSION;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<MelranorMansion>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMelranorMansionObject(((MelranorMansion)cObjCol)));
			break;
		case "MapClan":
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<MapGuild>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectMapGuild(((MapGuild)cObjCol)));
			break;
		case "seineGenerating":
			eState = State.STATE_SEINE_GENERATION;
			cObjCol = ObjectCollider.goSelectedObject.GetComponent<SeineGeneratingFacility>();
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectSeineGeneratingObject(((SeineGeneratingFacility)cObjCol)));
			break;
            
			
		// An unknown string is only logged; eState and cObjCol keep their old values.
		default:
			DebugPlayMode.LogError("ERROR: MSelectedObjectの引数が無効です");
			break;
		}
	}
	
	// オブジェクトを購入状態にする
	public void MSetObject ( DinosaurLib.MasterMapObject master, uint dx=0, uint dz=0 )
	{

		// チュートリアルで使う変数の確保のため、DECLAREに移動
		Vector3 prefabPos;
		
		// Types are compared exactly with GetType(), so a subclass of a listed master matches no
		// branch.
		if (master.GetType()== typeof(DinosaurLib.MasterDecoration))
		{
			DinosaurLib.MasterDecoration decoration =(DinosaurLib.MasterDecoration)master;
			if (decoration.mode == 1) //パスだったら
			{
				eState = State.STATE_PATH_EDIT;
				
				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectPathObject(decoration, true));
				
				//保存
				oPathMaster = decoration;
				
				// Paths are not spawned here. The master is kept for MSetPath, which places tiles
				// one by one later.
				return;
			}
		}
		
		
		GameObject objData = null;

		// Picks the base prefab by master type; each base is expected to hold an ObjectCollider
		// and a child named "Collider".
		if (master.GetType()== typeof(DinosaurLib.MasterHabitat))
		{
			objData = Instantiate(Resources.Load("Prefab/Habitat/HabitatBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterDecoration))
		{
			objData = Instantiate(Resources.Load("Prefab/Decoration/DecorationBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterNest))
		{
			
			objData = Instantiate(Resources.Load("Prefab/Factory/NestBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterFoodHouse))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/FoodHouseBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterObstacle))
		{
			objData = Instantiate(Resources.Load("Prefab/Obstacle/ObstacleBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterCoinPot))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/CoinPotBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterJewelMine))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/JewelMineBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterStorage))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/StorageBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterBreedingCave))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/LabBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterEvolutionTemple))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/EvolutionTempleBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterMagicTemple))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/MagicTempleBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}

		// The new object starts in shop state, and its collider becomes the global selection so
		// later lines and the placement code act on it.
		ObjectCollider objCol = objData.GetComponentInChildren<ObjectCollider>();
		objCol.eState = ObjectCollider.State.STATE_SHOP;
		ObjectCollider.goSelectedObject = objData.transform.Find("Collider").gameObject;
		objData.transform.parent = transform;
		// Scales the collider to the footprint. MappingObjectData later reads this x scale as the
		// number of grid cells per side.
		objData.transform.Find("Collider").transform.localScale = new Vector3(master.squareSize, 0.1f, master.squareSize);
		// Loads the visual prefab from the master's path and nests it at the origin of the
		// collider's graphics root.
		GameObject graphicsData = Instantiate (Resources.Load(master.prefabPath), Vector3.zero, Quaternion.identity) as GameObject;
		graphicsData.transform.parent = objCol.traGraphicsRoot;
		graphicsData.name = "graphics";
		graphicsData.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		graphicsData.transform.localPosition = new Vector3(0,0,0);
		
		// チュートリアルの移動判定.
		if(TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS)
		{
			prefabPos = HABITAT_TUTORIAL_BUILD_POSITION;
		}
		// オブジェクトの一個目.チュートリアル用.
		else if(TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS_2)
		{
			prefabPos = HABITAT_TUTORIAL_BUILD_POSITION_2;
		}
		// フードハウスチュートリアル.
		else if(TutorialController.GetCurrentTutorialEvent() == (int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE)
		{
			prefabPos = FOODHOUSE_TUTORIAL_BUILD_POSITION;
		}
		else
		{
			// With both dx and dz non-zero, the spot comes from the selected collider's parent,
			// which is the new object itself since goSelectedObject was reassigned above. If
			// either is 0, the map point under the world origin is used.
			if(dx != 0 && dz != 0)
            {
                prefabPos = new Vector3(ObjectCollider.goSelectedObject.transform.parent.localPosition.x, 0, ObjectCollider.goSelectedObject.transform.parent.localPosition.z);
			}
			else
			{
                prefabPos = new Vector3(-transform.position.x, 0, -transform.position.z);
			}
				
			// The round trip to grid coordinates and back snaps the position to a cell for the
			// footprint size.
			prefabPos	 = ObjectCollider.Calc2DPos(prefabPos, master.squareSize);
			prefabPos   = ObjectCollider.Calc3DPos((int)prefabPos.x, (int)prefabPos.z, master.squareSize);
		}
		objData.transform.localPosition = prefabPos;

			
		// MStartShop runs after the position is set, so it starts from the final spot.
		objCol.MStartShop();

		// Reassigns the selection from the "Collider" child to the ObjectCollider's own object
		// before the type-specific setup.
		ObjectCollider.goSelectedObject = objCol.gameObject;
		// Each branch fills the object's data for its type and then calls MSelectedObject. That
		// call records eState and cObjCol, so MCancelObject can undo the purchase.
		if (master.GetType()== typeof(DinosaurLib.MasterHabitat))
		{
			Habitat cHabitat = objCol.GetComponent<Habitat>();
			cHabitat.cMaster = (DinosaurLib.MasterHabitat)master;
			
			cHabitat.cData.status = 2;
			cHabitat.cData.masterId = master.id;
			cHabitat.cData.savingCoin = 0;
			
			cHabitat.cData.dinosaurNo = new List<DateTime>();
			
			cHabitat.cData.eventTime = DinoDateTime.GetDinosaurPstTime();
			
			cHabitat.ChangeUnity2D(null); //真横以外に対応
			
			
			MSelectedObject("habitat");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterDecoration))
		{
			DinosaurLib.MasterDecoration cDecoration = (DinosaurLib.MasterDecoration)master;
			
			
			DinosaurLib.DecorationData data = new DinosaurLib.DecorationData();
			data.status = 2;
			data.masterId = master.id;
			data.no		  = 1;
			
			CDecoration cObjCol = (CDecoration)objCol;
			cObjCol.cData = data;
			cObjCol.cMaster = cDecoration;
			
			cObjCol.ChangeUnity2D(null); //真横以外に対応
			
			
			MSelectedObject("decoration");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterFoodHouse))
		{
			FoodHouse cFoodHouse = (FoodHouse)objCol;
			cFoodHouse.cMaster = (DinosaurLib.MasterFoodHouse)master;
			
			cFoodHouse.cData.making = 1;
			cFoodHouse.cData.masterId = master.id;
			cFoodHouse.cData.makingBeginDateTime = new DateTime(0);
			cFoodHouse.cData.status = 2;
			cFoodHouse.cData.no = 1;
			cFoodHouse.cData.foodType = 0;
			
			cFoodHouse.ChangeUnity2D(null); //真横以外に対応
			cFoodHouse.InitSetCrops();
			
			MSelectedObject("foodHouse");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterCoinPot))
		{
			DinosaurLib.CoinPotData data = new DinosaurLib.CoinPotData();
			print(master.id);
			data.masterId = master.id;
			data.no = 1;
			data.savingCoin = 0;
			data.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
			
			CoinPot cCoinPot = (CoinPot)objCol;
			cCoinPot.cData = data;
			cCoinPot.cMaster = (DinosaurLib.MasterCoinPot)master;
			
			MSelectedObject("coinpot");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterJewelMine))
		{
			DinosaurLib.JewelMineData data = new DinosaurLib.JewelMineData();
			data.masterId = master.id;
			data.no = 1;
			data.collectTime = DinoDateTime.GetDinosaurPstTime();
			data.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
			data.status = 2;
			
			JewelMine cJewelMine = (JewelMine)objCol;
			cJewelMine.cData = data;
			cJewelMine.cMaster = (DinosaurLib.MasterJewelMine)master;
			
			MSelectedObject("jewelmine");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterNest))
		{
			// Nests switch to move state rather than staying in shop state. MCancelObject
			// therefore calls MCancelMove for them instead of MCancelShopping.
			objCol.eState = ObjectCollider.State.STATE_MOVE;
			DinosaurLib.NestData data = new DinosaurLib.NestData();
			
			data.status = 2;
			data.dinosaurDatas = new List<DinosaurLib.NestItem>();
			data.masterId = 1;
			data.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
			// The nest record joins the global nest list as soon as it is spawned, before any
			// purchase is confirmed.
			DinosaurLib.DApiReceiverData.nestDataLists.Add(data);
			
			Nest nest			=	(Nest)objCol;
			DinosaurLib.MapObjectData mapObjData = data;
			nest.Init(ref	mapObjData);
			
			
			MSelectedObject("nest");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterObstacle))
		{
			DinosaurLib.ObstacleData data = new DinosaurLib.ObstacleData();
			data.canceling = 1;
			data.cancelingBeginDateTime = new DateTime(0);
			
			Obstacle cObs = (Obstacle)objCol;
			cObs.cData = data;
			cObs.cMaster = (DinosaurLib.MasterObstacle)master;
			
			MSelectedObject("obstacle");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterBreedingCave))
		{
			DinosaurLib.LabData data = new DinosaurLib.LabData();
			data.breeding = 1;
			data.breedingBeginDateTime = DinoDateTime.GetDinosaurPstTime();
			data.breedingSpeedUpTime = 0;
			data.baseADinosaurId		= new DateTime(0);
			data.baseBDinosaurId		= new DateTime(0);
			data.resultDinosaurMasId	= 0;
			data.status = 0;
			data.masterId = 1;
			data.no = 1;
			
			Lab cLab = (Lab)objCol;
			cLab.cData = data;
			cLab.cMaster = (DinosaurLib.MasterBreedingCave)master;
			
			MSelectedObject("lab");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterStorage))
		{
			DinosaurLib.StorageData data = new DinosaurLib.StorageData();
			data.upgradeLevel = 0;
			data.masterId = master.id;
			data.no = 1;
			data.status = 2;
			
			Storage cSto = (Storage)objCol;
			cSto.cData = data;
			cSto.cMaster = (DinosaurLib.MasterStorage)master;
			
			MSelectedObject("storage");
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterEvolutionTemple))
		{
			DinosaurLib.EvolutionTempleData data		= new DinosaurLib.EvolutionTempleData();
			data.evolution								= 1;
			data.evolutionBeginDateTime					= DinoDateTime.GetDinosaurPstTime();
			data.baseADinosaurId						= new DateTime(0);
			data.baseBDinosaurId						= new DateTime(0);
			data.resultDinosaurMasId					= 0;
			data.buildBeginDateTime						= DinoDateTime.GetDinosaurPstTime();
			data.status									= 0;
			data.masterId								= 1;
			data.no										= 1;
			
			EvolutionTemple evol = (EvolutionTemple)objCol;
			evol.cData = data;
			evol.cMaster = (DinosaurLib.MasterEvolutionTemple)master;
			
			evol.ChangeUnity2D(null); //真横以外に対応
			
			MSelectedObject("evolutionTemple");
		}
		// A plain if rather than else-if. Because the type match is exact, it still cannot run
		// together with an earlier branch.
		if (master.GetType()== typeof(DinosaurLib.MasterMagicTemple))
		{
			MagicTemple cObj = (MagicTemple)objCol;
			cObj.cMaster = (DinosaurLib.MasterMagicTemple)master;
			
			cObj.cData.status = 2;
			cObj.cData.masterId = master.id;
			cObj.cData.no = 1;
			
			cObj.ChangeUnity2D(null); //真横以外に対応
			
			
			MSelectedObject("magicTemple");
		}
	}
	
	/// <summary>
	/// 最初から施設できているもの
	/// </summary>
	/// <param name='master'>
	/// Master.
	/// </param>
	public void MSetObjectDone ( DinosaurLib.MasterMapObject master )
	{
		GameObject objData = null;
		// Only the mansion and the generation facility are handled; they are built straight into
		// the finished state at fixed spots.
		if (master.GetType()== typeof(DinosaurLib.MasterMelranorMansion))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/MelranorMansionBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterSeinegeneration))
		{
			objData = Instantiate(Resources.Load("Prefab/Factory/SeineGeneratingFacilityBase"), Vector3.zero, Quaternion.identity) as GameObject;
		}

		ObjectCollider objCol = objData.GetComponentInChildren<ObjectCollider>();
		objCol.eState = ObjectCollider.State.STATE_SHOP;
		ObjectCollider.goSelectedObject = objData.transform.Find("Collider").gameObject;
		objData.transform.parent = transform;
		objData.transform.Find("Collider").transform.localScale = new Vector3(master.squareSize, 0.1f, master.squareSize);
		GameObject graphicsData = Instantiate (Resources.Load(master.prefabPath), Vector3.zero, Quaternion.identity) as GameObject;
		graphicsData.transform.parent = objCol.traGraphicsRoot;
		graphicsData.name = "graphics";
		graphicsData.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		graphicsData.transform.localPosition = new Vector3(0,0,0);
		// Starts at zero and is replaced by the fixed spot for the matched type.
		Vector3 prefabPos = new Vector3(0,0,0);

		if (master.GetType()== typeof(DinosaurLib.MasterMelranorMansion))
		{
			prefabPos = MELRANOR_MANSION_BUILD_POSITION;
			
		}
		else if (master.GetType()== typeof(DinosaurLib.MasterSeinegeneration))
		{
			prefabPos = SEINE_GENERATION_BUILD_POSITION;
			
		}

		objData.transform.localPosition = prefabPos;

			
		objCol.MStartShop();

		ObjectCollider.goSelectedObject = objCol.gameObject;

		if (master.GetType()== typeof(DinosaurLib.MasterMelranorMansion))
		{
			MelranorMansion cObj 		= (MelranorMansion)objCol;
			cObj.cMaster 		= (DinosaurLib.MasterMelranorMansion)master;
			
			cObj.cData.status 	= 2;
			cObj.cData.masterId = master.id;
			cObj.cData.no 		= 1;
			
			cObj.ChangeUnity2D(null); //真横以外に対応
			
			MainGUI.GetMainGUI().CallbackCheckFiveDragonCollectDialog();
			// Moves the object into sleep state and ends shopping at once, so no placement step is
			// shown. MSelectedObject is not called, so eState and cObjCol keep their values.
			objCol.eState = ObjectCollider.State.STATE_SLEEP;
			objCol.MDoneShopping();
		}
		if (master.GetType()== typeof(DinosaurLib.MasterSeinegeneration))
		{
			SeineGeneratingFacility cObj 		= (SeineGeneratingFacility)objCol;
			cObj.cMaster 		= (DinosaurLib.MasterSeinegeneration)master;
			
			cObj.cData.status 	= 2;
			cObj.cData.masterId = master.id;
			cObj.cData.no 		= 1;
			
			cObj.ChangeUnity2D(null); //真横以外に対応
			
			MainGUI.GetMainGUI().CallbackCheckFiveDragonCollectDialog();
			objCol.eState = ObjectCollider.State.STATE_SLEEP;
			objCol.MDoneShopping();
		}
	}
	
	/// <summary>
	/// オブジェクトの購入をキャンセル
	/// </summary>
	public static void MCancelObject()
	{
		// Returns early when nothing has been selected since start-up, unless a path edit is
		// active. cObjCol is not cleared here.
		if(cObjCol == null && eState != State.STATE_PATH_EDIT){
			// With no selection recorded and no path edit there is nothing to cancel.
			return ;
		}
		
		//パス編集だったら
		if (eState == State.STATE_PATH_EDIT)
		{
			// Path editing is ended through the PathSelection on the current GUI choice, passing
			// false; nothing happens if that component is missing.
			PathSelection cPathSelect = MainGUI._nowChoice.GetComponent<PathSelection>();
			if (cPathSelect != null)
			{
				cPathSelect.FinishPathEdit(false);
			}
		}
		else
		{
			// The facility components stored in cObjCol are cast to ObjectCollider in MSetObject,
			// so the as-cast finds them. The "map" case leaves the previous value in place.
			ObjectCollider cOc = cObjCol as ObjectCollider;
			if (cOc != null)
			{
				// Only move and shop states are undone; any other state leaves the object as it
				// is.
				if (cOc.eState == ObjectCollider.State.STATE_MOVE)
				{
					cOc.MCancelMove();
				}
				else if (cOc.eState == ObjectCollider.State.STATE_SHOP)
				{
					cOc.MCancelShopping();
				}
			}
		}
	}
	
	/// <summary>
	/// Lets other code choose the path master that MSetPath charges and records.
	/// </summary>
	public void SetPathMaster(DinosaurLib.MasterDecoration master)
	{
		oPathMaster = master;
	}
	
	/// <summary>
	/// パス、床描画要求に従って、実際にマップ上に設置
	/// </summary>
	private void MSetPath(Vector3 vecPos)
	{
		// Converts the world point into a position relative to the object named "StageDirector",
		// then snaps it to a 1×1 cell.
		vecPos	= vecPos-GameObject.Find("StageDirector").transform.position;
		vecPos	= ObjectCollider.Calc2DPos( vecPos, 1 );
		vecPos	= ObjectCollider.Calc3DPos((int)vecPos.x, (int)vecPos.z, 1);
		
		Vector3 vecPos2D = ObjectCollider.Calc2DPos( vecPos, 1 );		
		// A tile is placed only on a NONE cell. Occupied or blocked cells are ignored silently,
		// and no coins are spent.
		if( (int)mapData[(int)vecPos2D.z, (int)vecPos2D.x] == (int)MapData.ObjectType.NONE )
		{
             // Coins must cover the master's price; otherwise a shortage dialog shows the missing
             // coin amount.
             if(DinosaurLib.DApiReceiverData.playerData.statusInfo.coins >= oPathMaster.coinsToBuy)
                {
				GameObject path		   =  Instantiate (Resources.Load("Prefab/Decoration/PathBase"), Vector3.zero, Quaternion.identity) as GameObject;
				
				// Registered in the decoration list, so the next GetMapData maps it again, first
				// as DECORATION and then as PATH.
				GameObjectList.decoration.Add(path);
				//Unityのプレハブからオブジェクトを作った時に、オブジェクトのポジションを指定せずにペアレントを設定するとlocalPositionで
				//設定したポジションが、インスタンス化されてペアレントを引き継ぐタイミングで反映される仕組みらしく、遅くなるのでここでペアレントを
				//設定するように修正
				path.transform.parent = transform;


				path.transform.Find("Collider").transform.localScale = new Vector3(1, 0.1f, 1);
				CPath pathData =  path.GetComponentInChildren<CPath>();
				// Place takes grid coordinates, x first and then z.
				pathData.Place((int)vecPos2D.x, (int)vecPos2D.z);
								
				DinosaurLib.DecorationData data =  new DinosaurLib.DecorationData();
				DinosaurLib.MasterDecoration master = new DinosaurLib.MasterDecoration();
				master = oPathMaster; //パスのマスタデータ
				data.masterId = oPathMaster.id;
                data.no = 0;
				// The saved position is read back from the placed object, so it matches where
				// Place put it.
				data.posX =  pathData.transform.parent.localPosition.x;
				data.posZ =  pathData.transform.parent.localPosition.z;
				data.status =  MapObjectStatus.BUILD_IN_PROGRESS;
				data.buildBeginDateTime = DateTime.Now;
                data.expandVer = 7;
				// The record joins the global decoration list right away, with a local start time.
				DinosaurLib.DApiReceiverData.decorationDataLists.Add(data);
				
				pathData.cMaster = master;
				pathData.cData	= data;
				pathData.ChangeGraphicObject(CPath.GraphicType.HORIZONTAL);
				
				// Coins are taken on the client as each tile is placed.
				DinosaurLib.DApiReceiverData.playerData.statusInfo.coins -= pathData.cMaster.coinsToBuy;
				pathData.position2D = vecPos2D;
				// Marks the cell at once, so a second call on the same cell in the same session is
				// refused by the NONE check.
				mapData[(int)pathData.position2D.z,(int)pathData.position2D.x] = MapData.ObjectType.PATH;
				
				pathData.MChangeObject(true);
			}
                else
                {
                MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin,oPathMaster.coinsToBuy,null);
                }
		} 
	}
	
	/// <summary>
	/// Removes fog1 through fogN for the N finished expansions; for example, N = 3 removes fog1,
	/// fog2 and fog3. The count uses the friend rule when another player's island is shown.
	/// </summary>
	public void MSetMapStatus()
	{
		numExpansion = CurrentPlayer.IsPlayer() ? CalcNumExpansion() : CalcNumExpansionFriend();
		for(int i = 0; i < numExpansion; i ++)
		{
			MDeleteFog(i+1);
		}
	}

	/// <summary>
	/// Starts from the stored expansion number. It subtracts one when that latest expansion is a
	/// special one, or when the player's expansion status is NON_EXPANSION. Zero is returned
	/// unchanged.
	/// </summary>
	public static int CalcNumExpansion()
	{
		int num = DinosaurLib.DApiReceiverData.playerData.expansionInfo.no;
		if( num != 0 )
		{
			// Index num-1 is the latest expansion. For example, no = 4 with condition [3] marked
			// SPECIAL gives 3.
			if( DinosaurLib.DApiReceiverData.masterExpands.expandConditions[num-1].expansionFlag == (int)DinosaurLib.DefineData.ExpansionKind.SPECIAL)
			{
				num --;
			}
			else if(DinosaurLib.DApiReceiverData.playerData.expansionInfo.status == (int)CBug.ExpansionType.NON_EXPANSION)
			{
				num --;
			}
		}

		return num;
	}

	/// <summary>
	/// Same as CalcNumExpansion but for the shown player's data, and only the special-kind rule
	/// applies.
	/// </summary>
	public static int CalcNumExpansionFriend()
	{
		int num = CurrentPlayer.playerData.expansionInfo.no;
		if( num != 0 && DinosaurLib.DApiReceiverData.masterExpands.expandConditions[num-1].expansionFlag == (int)DinosaurLib.DefineData.ExpansionKind.SPECIAL)
		{
			num --;
		}
		return num;
	}

	
	/// <summary>
	/// Looks up "fog" plus the id under the map's fog root; a missing child is skipped without
	/// error.
	/// </summary>
	public void MDeleteFog(int deleteID)
	{
		string resourcePath;
		resourcePath = "map/graphics/fogRoot/fog";
		Transform fog = transform.Find(resourcePath + deleteID.ToString());
		if (fog != null)
		{
			Destroy(fog.gameObject);
			
			// Goal progress counts only on the player's own island, not when a friend's island is
			// shown.
			if( CurrentPlayer.IsPlayer() )
			{
				GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.NUM_EXPAND, deleteID, 1, false, true);
				DebugPlayMode.Log("[CheckGoal]拡張CheckGoal実行:ID=" + deleteID);
			}
		}

	}
	
	//サーバから拡張状態をとる.
	//それに合わせて霧を削除.
	public void MSetSpecialFog()
	{
		if(CurrentPlayer.playerData.expansionSpecialData == null)
		{
			return ;
		}
		DinosaurLib.ExpansionSpecialData expansionSpecialData =	CurrentPlayer.playerData.expansionSpecialData;
        for(uint i = 0; i < expansionSpecialData.items.Length; i ++)
		{
			if( CurrentPlayer.IsPlayer() )
			{
				// On the own island only status 2 clears a special fog. For a friend, status 1 or
				// 2 clears it.
				if(expansionSpecialData.items[i].status == 2)
				{
					MDeleteSpecialFog((int)i+1);	
				}
			}
			else
			{
				if( expansionSpecialData == null)
				{
					return;
				}
				if(expansionSpecialData.items[i].status == 2 || expansionSpecialData.items[i].status == 1)
				{
					MDeleteSpecialFog((int)i+1);	
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys the child "fogSp" plus the id directly under map/graphics, with item i of the
	/// special data mapped to id i+1.
	/// </summary>
	private void MDeleteSpecialFog(int deleteID)
	{
		string resourcePath;
		resourcePath = "map/graphics/fogSp";
		Destroy(transform.Find(resourcePath + deleteID.ToString()).gameObject);
	}
	
	/// <summary>
	/// Rebuilds the whole grid, so the new expansion count and its placement mask take effect.
	/// </summary>
	public void MSetExpansion(DinosaurLib.ExpandCondition ec)
	{
		GetMapData();
	}
	
	private void AppendIslandSetting()
	{
	}
	
	// 現在の拡張アニメーションメソッド
	public IEnumerator MStartExpansionAnimation(DinosaurLib.ExpandCondition ec)
	{
		//拡張したことで拡張するものが変わるかもしれないので合わせる
		numExpansion = CalcNumExpansion();
		
		// Two-touch input and scroll bounds are turned off for the whole animation and restored
		// only after its last step.
		InputDirector.boTwoTouchEnable = false;
		
		boIsBounds = false;
		
		CheckTutorial();
		
        // A large flat box collider exists only during the animation and is destroyed at the end.
        GameObject planeCollider = new GameObject();

        planeCollider.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 0);
		planeCollider.transform.localRotation = Quaternion.AngleAxis(30, Vector3.right);
		planeCollider.transform.position = new Vector3(0, 22, -35);
		planeCollider.name = "Input Canceler";
		
		// Anchor取得
		GameObject bottomRightAnchor = Camera.main.transform.Find("bottomRightAnchor").gameObject;
		GameObject topLeftAnchor = Camera.main.transform.Find("topLeftAnchor").gameObject;
		
		// The corner anchors on the camera stay hidden until the fog is gone.
		bottomRightAnchor.SetActive( false );
		topLeftAnchor.SetActive( false );
		
		
		//アニメーション始める前に大きさを元に戻す.
		GameObject goBackground	=	Camera.main.transform.Find("centerAnchor/seaPanel").gameObject;
		
		
		// The sea panel's scale is saved here and written back after the camera is reset.
		Vector3 backgroundScale		= goBackground.transform.localScale;
		
		string resourcePath = "map/graphics/fogRoot/";
		// Flag value 3 picks the special fog name; the same test picks the focus table later.
		resourcePath += ec.expansionFlag == 3 ? "fogSp" : "fog";

		UISprite[] sprites = transform.Find(resourcePath + ec.no.ToString() + "/Image/bottom").GetComponentsInChildren<UISprite>();
		
		// Every phase of the animation starts from this fixed root position and zoom.
		transform.position = new Vector3(0, 0, 20);
		
		Camera.main.orthographicSize = 8;
		Camera.main.transform.localScale = new Vector3(8, 8, 8);
		
		SoundManager.PlaySE(SoundManager.SE_TYPE.EXPANSION_ANIMATION);
		
		//-----------------
		//離れる
		//-----------------
		{
			float camSize = 0.0f;
			// Both speeds are divided by 3, so the pull-back lasts about 3 s. The root covers 20
			// units at about 6.7/s while the zoom grows from 8 to 13 at about 1.7/s.
			float fMaxDistance =  transform.position.z / 3;
			float fMaxZoom = (13.0f - Camera.main.orthographicSize) / 3 ;
			yield return 0;
			// MoveTowards lands exactly on its goal, so these exact comparisons end the loop. The
			// camera's transform scale is kept equal to its orthographic size throughout.
			while(transform.position.z != 0 || Camera.main.orthographicSize != 13)
			{
				transform.position = Vector3.MoveTowards(transform.position, Vector3.zero ,  fMaxDistance* Time.deltaTime);
				camSize = Mathf.MoveTowards(Camera.main.orthographicSize ,13.0f ,  fMaxZoom* Time.deltaTime);
				Camera.main.orthographicSize = camSize;
				Camera.main.transform.localScale = new Vector3(camSize ,camSize ,camSize);
				yield return 0;
			}
		}
		
		//フェードアウト
		{
			// Alpha falls at 1 per second, so fully opaque sprites vanish in about 1 s.
			float fDeleteSpeed = 1.0f;
			Color color = Color.white;
			bool finished;
			do
			{
				finished = true;
				for(uint i = 0; i < sprites.Length; i ++)
				{
					// Color stays white and only its alpha changes, so each sprite ends white
					// whatever its earlier tint. With no sprites the loop ends after one frame.
					color.a = Mathf.MoveTowards(sprites[i].color.a ,0.0f, fDeleteSpeed*Time.deltaTime);
					sprites[i].color = color;
					if(color.a != 0.0f)
					{
						finished = false;
					}
				}
				
				yield return 0;
			} while(!finished);
		}
		
		//focus the target

		{
			int targetNum = ec.no-1;
			float camSize = Camera.main.orthographicSize; //初期取得
			
			// Zoom and travel are again set to finish in about 3 s. For example, 13 to 7 runs at
			// 2/s, and a target at (3.5, 0, -24) from the origin moves at about 8.1/s.
			float maxZoomIn			=	(camSize - 7) / 3;
			
			// Only the last row of the special focus table holds a point for each special fog.
			Vector3 target          = ec.expansionFlag == 3 ? EXPANSION_SPECIAL_FINISH_FOCUS[EXPANSION_SPECIAL_FINISH_FOCUS.Length - 1][targetNum] : vecAnimationFocusTarget[0, targetNum];
			
			float maxDistance		 		=  	(target - transform.position).magnitude / 3;
			// Only x, z and the zoom are tested; y stays 0 because the root and every target have
			// y 0.
			while(transform.position.x != target.x
			      ||transform.position.z != target.z
			      || Camera.main.orthographicSize != 7)
			{
				transform.position = Vector3.MoveTowards(transform.position, target ,  maxDistance * Time.deltaTime);
				camSize = Mathf.MoveTowards(Camera.main.orthographicSize ,7.0f ,  maxZoomIn* Time.deltaTime);
				
				Camera.main.orthographicSize = camSize;
				Camera.main.transform.localScale = new Vector3(camSize ,camSize ,camSize);
				
				yield return 0;
			}
		}
		
		// The fog is destroyed only after the camera reaches its focus point.
		Destroy( transform.Find(resourcePath + ec.no.ToString()).gameObject );
		
		bottomRightAnchor.SetActive( true );
		topLeftAnchor.SetActive( true );
		//drしたかのチェック
		if(DinosaurLib.DApiReceiverData.playerData.collectionExclamationMark == 1)
		{
			// The exclamation mark is shown only when the player's flag equals 1.
			MainGUI.GetMainGUI().collectionExclamation.SetActive(true);
		}
		else
		{
			MainGUI.GetMainGUI().collectionExclamation.SetActive(false);
		}
		
		//アニメーションが終わったら大きさを変更
		//SeaPanel
		
		Camera.main.transform.localScale = new Vector3(7,7,7);
		// Ends at zoom 7 with a matching transform scale, then restores the saved sea panel scale.
		Camera.main.orthographicSize = 7;
		goBackground.transform.localScale = backgroundScale;
		
		//選択状態だった場合は表示を戻す
		if(ObjectCollider.goSelectedObject)
		{
			// An object selected before the animation is put back to sleep with its display
			// restored.
			ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
		}
		
		// Cleared here at the end; the shown code does not set it true.
		expansionAnimation = false;
		
		MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetExpansionFinishDialog(ec));
		MainGUI.GetMainGUI().CheckStatus();
		
		
		// Input blocking, bounds and two-touch are undone last, after the finish dialog has been
		// started.
		Destroy(planeCollider);
		boIsBounds = true;
		InputDirector.boTwoTouchEnable = true;
	}
	
	/**
     * アニメーションのチュートリアルチェック用
     */
	private void CheckTutorial()
	{
	}
	
	/// <summary>
	/// Sizes the grid from the mask for the current expansion count. It marks each registered
	/// object's footprint, then applies the mask so locked or masked cells become NO_PLACEMENT.
	/// Objects are mapped before the mask, so the mask blocks only cells that are still empty,
	/// except '1', which overwrites anything.
	/// </summary>
	public static void GetMapData()
	{
		// The returned x is the column count and z is the row count, so CreateMapData takes rows
		// first.
		Vector3 vScale = GetMapScale ();
		
		mapData.CreateMapData ((int)vScale.z, (int)vScale.x );
		
		if (GameObjectList.habitats.Count>0)
		{
			foreach (GameObject habitats in GameObjectList.habitats)
			{
				MappingObjectData(habitats, MapData.ObjectType.HABITAT);
			}
		}
		if (GameObjectList.foodhouse.Count>0)
		{
			foreach (GameObject foods in GameObjectList.foodhouse)
			{
				MappingObjectData(foods, MapData.ObjectType.FOOD_HOUSE);
			}
		}
		if (GameObjectList.obstacle.Count>0)
		{
			foreach (GameObject obs in GameObjectList.obstacle)
			{
				MappingObjectData(obs, MapData.ObjectType.OBSTACLE);
			}
		}
		if (GameObjectList.coinPot.Count>0)
		{
			foreach (GameObject coinPot in GameObjectList.coinPot)	
			{
				MappingObjectData(coinPot, MapData.ObjectType.COIN_POT);
			}
		}
		if (GameObjectList.decoration.Count>0)
		{
			// All decorations are first marked as DECORATION footprints.
			foreach (GameObject deco in GameObjectList.decoration)
			{
				MappingObjectData(deco, MapData.ObjectType.DECORATION);
			}
			
			// The second pass overwrites single cells with PATH for decorations that carry a
			// CPath.
			foreach (GameObject deco in GameObjectList.decoration)
			{
				MappingPathData(deco);
			}
		}
		if (GameObjectList.nest != null)
		{
			MappingObjectData(GameObjectList.nest, MapData.ObjectType.NEST);
		}
		if (GameObjectList.lab != null)
		{
			MappingObjectData(GameObjectList.lab, MapData.ObjectType.LAB);
		}
		if (GameObjectList.jewelMine.Count>0)
		{
			foreach (GameObject jewelMine in GameObjectList.jewelMine)
			{
				MappingObjectData(jewelMine, MapData.ObjectType.JEWEL_MINE);
			}
		}
		if (GameObjectList.storage.Count>0)
		{
			foreach (GameObject storage in GameObjectList.storage)
			{
				MappingObjectData(storage, MapData.ObjectType.STORAGE);
			}
		}
		
		if (GameObjectList.evolutionTemple != null)
		{
			MappingObjectData(GameObjectList.evolutionTemple, MapData.ObjectType.EVOLUTION_TEMPLE);
		}
		if (GameObjectList.magicTemples.Count>0)
		{
			foreach (GameObject magicTemples in GameObjectList.magicTemples)
			{
				MappingObjectData(magicTemples, MapData.ObjectType.MAGIC_TEMPLE);
			}
		}
		
		if (GameObjectList.melranorMansion != null)
		{
			MappingObjectData(GameObjectList.melranorMansion, MapData.ObjectType.MELRANOR_MANSION);
		}
		if (GameObjectList.seineGeneration != null)
		{
			MappingObjectData(GameObjectList.seineGeneration, MapData.ObjectType.SEINE_GENERATING);
		}
		
		
		int i, j;
		// A friend's island uses the friend count, so the mask matches the fog shown.
		int numEx = CurrentPlayer.IsPlayer() ? CalcNumExpansion() : CalcNumExpansionFriend();
		i = j = 0;
		for(int k = 0; k < TopographicalMapData.PlacementMaskData[numEx].Length; k ++)
		{
			char mapKind = TopographicalMapData.PlacementMaskData[numEx][k];
			// Each newline starts the next row, so the mask is read row by row with z as the row.
			if (mapKind == '\n')
			{
				i ++;
				j = 0;
			}
			else
			{
				// '1' blocks the cell even if an object was mapped there.
				if(mapKind == '1')
				{
					mapData[i, j] = MapData.ObjectType.NO_PLACEMENT;
				}
				// Any other character blocks a cell that is still empty unless
				// CheckExpandSpecialRelease opens it. For example, '2' stays blocked until special
				// item 0 has status 2.
				if((int)mapData[i, j] == (int)MapData.ObjectType.NONE && CheckExpandSpecialRelease(mapKind) == false)
				{
					mapData[i, j] = MapData.ObjectType.NO_PLACEMENT;
				}
				
				j ++;
			}
		}
	}
	
	/// <summary>
	/// Reads the mask for the current expansion count as rows of equal width separated by newlines,
	/// with no trailing newline.
	/// </summary>
	public static Vector3 GetMapScale()
	{
		int numEx = CurrentPlayer.IsPlayer() ? CalcNumExpansion() : CalcNumExpansionFriend();
		int k = 0;
		// 1行目の改行までの文字数を数える
		while( TopographicalMapData.PlacementMaskData[numEx][k++] != '\n' )
		{
		}
		// The scan stops one past the first newline, so k - 1 is the width. With width W and H
		// rows the length is H(W+1) − 1, so (length + 1) / k = H. For example, "abc\ndef" gives k
		// = 4, width 3 and height 8/4 = 2.
		return new Vector3(k - 1, 0, (TopographicalMapData.PlacementMaskData[numEx].Length+1) / k);
	}
	
	/// <summary>
	/// 配置した動的オブジェクトの座標をMapDataに
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	/// <param name="type">オブジェクトの種別</param>
	private static void MappingObjectData(GameObject obj, MapData.ObjectType type)
	{
		try
		{
			// The collider's x scale, truncated, is the footprint size in cells; MSetObject sets
			// it from squareSize.
			int level = (int)obj.GetComponentInChildren<ObjectCollider>().transform.localScale.x;
			Vector3 objPos = ObjectCollider.Calc2DPos(obj.transform);
			// Fills a square of level × level cells from the object's grid corner. For example,
			// size 2 at x 5, z 7 fills [7,5], [7,6], [8,5] and [8,6].
			for (int i = (int)objPos.x; i < (int)objPos.x + level; ++i)
			{
				for (int j = (int)objPos.z; j < (int)objPos.z + level; ++j)
				{
					mapData[j ,i] = type;
				}
			}
		}
		catch(MissingReferenceException e)
		{
			// Only MissingReferenceException is caught, so a destroyed object still in a list is
			// logged and skipped; other exceptions pass through.
			DebugPlayMode.LogError("MappingObjectData(): オブジェクトの参照が無効です");
			DebugPlayMode.LogError(e.Message);
		}
	}
	
	/// <summary>
	/// 配置したパスの座標をMapDataにマッピング
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	private static void MappingPathData(GameObject obj)
	{
		try
		{
			// Decorations without a CPath are left as mapped by the footprint pass.
			if (obj.GetComponentInChildren<CPath>())
			{
				Vector3 objPos = ObjectCollider.Calc2DPos(obj.transform);
				mapData[(int)objPos.z, (int)objPos.x] = MapData.ObjectType.PATH;
			}
		}
		catch(MissingReferenceException e)
		{
			DebugPlayMode.LogError("MappingPathData(): Objectの参照が無効です");
			DebugPlayMode.LogError(e.Message);
		}
	}
	
	/// <summary>
	/// Decides whether a mask character leaves an empty cell open: '0' always does, '2' and '3' do
	/// once special item 0 or item 1 has status 2, and any other character does not.
	/// </summary>
	public static bool CheckExpandSpecialRelease(char mapKind)
	{
		if( mapKind == '0' ) //通常の拡張予定地だよ
		{
			return true;
		}
		
		if( mapKind == '2' ) //海とかリゾート
		{
			// Reads DApiReceiverData.playerData, not CurrentPlayer.
			DinosaurLib.ExpansionInfo expansionInfo = DinosaurLib.DApiReceiverData.playerData.expansionSpecialData.items[0];
			if( expansionInfo.status == 2 )
			{
				return true;
			}
		}
		if( mapKind == '3' ) //火山とか北国
		{
			DinosaurLib.ExpansionInfo expansionInfo = DinosaurLib.DApiReceiverData.playerData.expansionSpecialData.items[1];
			if( expansionInfo.status == 2 )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Creates the database object only when none with that name exists, so repeated calls leave
	/// one instance.
	/// </summary>
	public static void SpriteStudioDatabase()
	{
		GameObject g = GameObject.Find("SpriteStudioDatabase");
		if(g == null)
		{
			GameObject spriteStudioDatabase =  Instantiate (Resources.Load("Prefab/SpriteStudio/SpriteStudioDatabase")) as GameObject;
			spriteStudioDatabase.name = "SpriteStudioDatabase";
			spriteStudioDatabase.SetActive(true);
		}
		
		DebugPlayMode.BehaviorLog("SpriteStudioDatabase readed");
	}
	
	//! カメラ距離変更感知
	private void CameraChangeScaleEvent(Vector3 scale) {
		// Forwards the camera scale change only while someone is subscribed.
		if(mainCameraPitchOutEvent != null) {
			mainCameraPitchOutEvent(scale);
		}
	}
	
	/// <summary>
	/// These read the InputDirector found in Init, so they need Init to have run first.
	/// </summary>
	public float GetMinZoomSize(){
		return cInputDirector.fMinZoomSize;
	}
	
	public float GetMaxZoomSize(){
		return cInputDirector.fMaxZoomSize;
	}
	
	//superstatic
	public static float OutGetMinZoomSize(){
		// The static forms go through the static instance and need a live director that has run
		// Init.
		return stageDirectorWithServer.GetMinZoomSize();
	}
	
	//superstatic
	public static float OutGetMaxZoomSize(){
		return stageDirectorWithServer.GetMaxZoomSize();
	}
	
	
}
