/*
 * Places a path tile on the map grid and picks its straight, corner or cross graphic from which of
 * its four grid neighbours are also paths. It also removes the tile with a half-price coin refund.
 * Init records the tile in the shared decoration list and computes its grid position, which
 * MDestroy and MChangeObject use to index StageDirectorWithServer.mapData. Creating a tile
 * re-picks its neighbours' graphics, and removing one clears its map cell before doing the same,
 * so the neighbours' graphics stay in step with the grid.
 */
using UnityEngine;
using DinosaurLib;

public class CPath : ObjectCollider  {
	/// <summary>
	/// Shared by all path tiles: MChangeObject(true) adds one and MDestroy subtracts one.
	/// </summary>
	public static int iNumCreatedPaths = 0;
	/// <summary>
	/// ChangeGraphicObject writes these numeric values into cData.status, so reordering the members
	/// changes the status numbers stored for each tile.
	/// </summary>
	public enum GraphicType{
		 VERTICAL			// 0
		 , HORIZONTAL		// 1
		 , UPPER_LEFT		// 2
		 , LOWER_LEFT		// 3
		 , UPPER_RIGHT		// 4
		 , LOWER_RIGHT		// 5
		 , CROSS			// 6
	}
	
	/// <summary>
	/// Grid coordinates from Calc2DPos; x and z are cast to int and used as mapData[z, x].
	/// </summary>
	public Vector3 position2D;

	public DecorationData cData;
	public MasterDecoration cMaster;
	
	public override void Init(ref MapObjectData data) {
		cData = (DecorationData)data;
		// Master entries are looked up at masterId - 1, e.g. masterId 3 reads element 2.
		cMaster = DApiReceiverData.masterDecorationLists[cData.masterId-1];
		
		//当たり判定の設定
		transform.localScale = new Vector3(cMaster.squareSize - 0.2f, 0.1f, cMaster.squareSize - 0.2f);
		
		//リスト登場
		GameObjectList.decoration.Add(transform.parent.gameObject);
		
		//親オブジェクト名の設定
		transform.parent.name = cMaster.name;
		
		//サイズを見て2Dの座標に変換して格納
		position2D = Calc2DPos(new Vector3((float)cData.posX, 0, (float)cData.posZ), cMaster.squareSize);
		
		ChangeUnity2D();
	}
	
	public override void MSetStatus(State state) {
		if (state == State.STATE_SELECTED) {
			MSelectObject(true);
			goStageDirector.SendMessage("StopStageDirector");
		}
	}
	
	private void OnEnable() {
		FlashIfActive();
	}
	
	/// <summary>
	/// Indexes the offset arrays in MChangeObject: LEFT 0 is x+1, UP 1 is z-1, RIGHT 2 is x-1, DOWN
	/// 3 is z+1.
	/// </summary>
	enum Direction {
		LEFT,
		UP,
		RIGHT,
		DOWN,
		OWN,
	}

	/// <summary>
	/// Acts only after map objects have loaded and only on a tap, not at the end of a drag;
	/// boIsDragged is cleared either way so the next press starts fresh.
	/// </summary>
	protected override void NyOnMouseUp() {
		if(!StageDirectorWithServer.makeMapObjectLoadEnd) { return; }
		if (boIsDragged == false) {
			if (StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_PATH_EDIT) {
				MDestroy();
			}else if (goSelectedObject != null && goSelectedObject != gameObject) {
				// The selection cannot switch while the selected object is being moved or placed
				// from the shop; otherwise the old one is put to sleep before this tile takes
				// over.
				if (goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_MOVE
				    && goSelectedObject.GetComponent<ObjectCollider>().eState != State.STATE_SHOP) {
					goSelectedObject.SendMessage("MSleepObject", true);
					goSelectedObject = gameObject;
					MSetStatus(State.STATE_SELECTED);
				}
			}else{
				goSelectedObject = gameObject;
				MSetStatus(State.STATE_SELECTED);
			}
		}
		boIsDragged = false;
	}
	
	//パス削除
	public void MDestroy(){
		iNumCreatedPaths--;
		
		GameObjectList.decoration.Remove(transform.parent.gameObject);
		DApiReceiverData.decorationDataLists.Remove(cData);
		
		// Half the price comes back with integer division, e.g. coinsToBuy 15 refunds 7 coins.
		MakeSplash(RewardType.TYPE_COIN, cMaster.coinsToBuy / 2, 1);
		
		//お金の返却
		DApiReceiverData.playerData.statusInfo.coins += cMaster.coinsToBuy / 2;
		
		//マップデータをなくす
		StageDirectorWithServer.mapData[(int)position2D.z, (int)position2D.x] = MapData.ObjectType.NONE;
		
		//自殺
		Destroy(transform.parent.gameObject);
		
		//周りにある道を上書きする
		Vector3 pos = position2D;
		// This loop runs after this tile's cell has been set to NONE, so each neighbouring path
		// that re-picks its graphic no longer counts this tile.
		int[] vx = new int[]{ 1, 0, -1, 0 };
		int[] vz = new int[]{ 0, 1, 0, -1 };

		// MapData answers NO_PLACEMENT outside the grid, so a path on the grid edge needs no
		// bounds check.
		for (uint i = 0; i < 4; i++) {
			int x = (int)pos.x + vx[i];
			int z = (int)pos.z + vz[i];
			if (StageDirectorWithServer.mapData[z, x] == MapData.ObjectType.PATH) {
				// Passing false stops the neighbour from being counted as newly created or from
				// re-evaluating its own neighbours.
				GameObjectList.GetPath(z, x).MChangeObject(false);
			}
		}
	}

	/**
	 * パスが持っている隣接リストを元に見た目を変える
	 * @params isCreating: 生成されたばかりのパスなら真を指定
	 */
	public void MChangeObject(bool isCreating = false) {
		// Records which of the four orthogonal neighbours are PATH cells, stored by Direction
		// index.
		bool[] hasAdjacentPath = new bool[4];
		int numAdjacentPath = 0;
		Vector3 posTmp = position2D;
		int[] vx = new int[]{ 1, 0, -1, 0 }; 	// 左上から反時計回り
		int[] vz = new int[]{ 0, -1, 0, 1 }; 	// 左上から反時計回り
		if (isCreating) ++iNumCreatedPaths;

		for (int i = 0; i < 4; ++i) {
			int x = (int)posTmp.x + vx[i];
			int z = (int)posTmp.z + vz[i];
			if (StageDirectorWithServer.mapData[z, x] == MapData.ObjectType.PATH) {
				++numAdjacentPath;
				hasAdjacentPath[i] = true;
				// A new tile makes each neighbouring path re-pick its graphic with isCreating
				// false, so the update does not spread further.
				if (isCreating) GameObjectList.GetPath(z, x).MChangeObject(false);
			}
		}

		// No neighbours falls back to horizontal, and 3 or 4 neighbours reach the final else and
		// get CROSS.
		if (numAdjacentPath == 0) {
			ChangeGraphicObject(GraphicType.HORIZONTAL);
		} else if (numAdjacentPath == 1) {
			// 孤立パスはリストに入れても仕方ないので入力の入れ間違いだろうと判断して省略している
			if (hasAdjacentPath[(int)Direction.UP] || hasAdjacentPath[(int)Direction.DOWN]) {
				ChangeGraphicObject(GraphicType.VERTICAL);
			} else {
				ChangeGraphicObject(GraphicType.HORIZONTAL);
			}
		} else if (numAdjacentPath == 2) {
			if (hasAdjacentPath[(int)Direction.UP] && hasAdjacentPath[(int)Direction.DOWN]) {
				ChangeGraphicObject(GraphicType.VERTICAL);
			} else if (hasAdjacentPath[(int)Direction.LEFT] && hasAdjacentPath[(int)Direction.RIGHT]) {
				ChangeGraphicObject(GraphicType.HORIZONTAL);
			// 以下四つはカーブしていないパスがある事を考えると順番が保証されていない?
			} else if (hasAdjacentPath[(int)Direction.DOWN]) {
				if (hasAdjacentPath[(int)Direction.LEFT]) {
					ChangeGraphicObject(GraphicType.UPPER_RIGHT);
				} else {
					ChangeGraphicObject(GraphicType.UPPER_LEFT);
				}
			} else {
				if (hasAdjacentPath[(int)Direction.LEFT]) {
					ChangeGraphicObject(GraphicType.LOWER_RIGHT);
				} else {
					ChangeGraphicObject(GraphicType.LOWER_LEFT);
				}
			}
		} else {
			// 十字パスはリストに入れても仕方ないので入力の入れ間違いだろうと判断して省略している
			ChangeGraphicObject(GraphicType.CROSS);
		}
	}
	
	//グラフィックを変える
	public void ChangeGraphicObject(GraphicType type) {
		if((bool)traGraphicsRoot.Find("graphics") == true){
			return;	// グラフィック変更不要(同じグラフィックのまま)である印らしいよ
		}
		int num = (int)type;
		string prefabPath = cMaster.prefabPath;
		eState = State.STATE_SLEEP;
		goSelectedObject = gameObject;
		
		// The child's name "graphics" is what the early return above and ChangeUnity2D look up.
		GameObject go = Instantiate(Resources.Load(prefabPath), Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.parent = traGraphicsRoot;
		go.name = "graphics";
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);	// デフォルトの設定?
		go.transform.localPosition = Vector3.zero;
		// Stores the chosen type number, e.g. UPPER_RIGHT stores 4.
		cData.status = (int)type;
		
		ChangeUnity2D();
	}
	
	/// <summary>
	/// Ignores root and needs a child named "graphics" under traGraphicsRoot; without one, Find
	/// returns null and the .gameObject access throws.
	/// </summary>
	public override void ChangeUnity2D(GameObject root = null){
		Unity2dSpriteConverter.ConverterSpriteRenderer(traGraphicsRoot.Find("graphics").gameObject);
	}
}
