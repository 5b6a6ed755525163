/*
 * Builds a scrollable adventure map of numbered area tiles and keeps the leader dragon standing on
 * one of them. On enable, while mass loading is unfinished, it may first request helper lists for
 * friends who are not denied, then requests area info. The area-info callback extends the player's
 * per-area records, creates tiles, a flag and stones, places the dragon and map, and shows the
 * next boss. A tile tap enters OnMassUnit, which checks reachability, tweens the dragon and
 * forwards to AdventureGUI, while Update scrolls the map with a decaying speed clamped by
 * IsInside.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;
using System.Collections.Generic;

public class StageDirectorAdventure : MonoBehaviour
{
	private InputDirectorAdventure cInputDirector;
	GameObject mapObj;

	/// <summary>
	/// Half of this size moves coordinates from a bottom-left origin to the map centre in
	/// CalMassPos and CalObjPos.
	/// </summary>
	private static readonly Vector3 mapSize = new Vector3(1800f, 5793f, 0f);
	
	/// <summary>
	/// CalMassPos subtracts x and adds y of this offset, and MoveDragon reverses it for normal
	/// tiles, so a standing dragon lands on the raw converted point.
	/// </summary>
	private static readonly Vector3 massCenterPos = new Vector3(49f, 33f, 0f);
	/// <summary>
	/// With this boss offset instead, the dragon sits 22 further right and 4 lower than on a normal
	/// tile.
	/// </summary>
	private static readonly Vector3 massBossCenterPos = new Vector3(71f, 37f, 0f);

	// スクロールエリアの座標調整用
	private static readonly Vector2 vaScrollArea = new Vector2(550f, 2486f);

	// List Master Data
	private BattleAreaInfo[] _battleAreaInfo;

	public SsSprite _doragon;
	private enum MoveDragonMode{Stand, Moving,}
	/// <summary>
	/// Last mass number the dragon was placed on; facing only changes when a move targets a
	/// different mass.
	/// </summary>
	int oldMovePos;

	private Vector3 vMoveDirection = Vector3.zero;
	/// <summary>
	/// Doubles as a sentinel: 100000 means take the speed from vMoveDirection's length on the next
	/// Update.
	/// </summary>
	private float fSpeed = 1.5f;
	private BossMapDisplay bossMapDisplay;

	// Use this for initialization
	void Start ()
	{
		// Translate reads boIsInput from this component, so the parent must hold one among its
		// children.
		cInputDirector = transform.parent.GetComponentInChildren<InputDirectorAdventure>();
		mapObj = gameObject.transform.Find("map").gameObject;
		SetLeaderDragonMap();
	}

	public void SetLeaderDragonMap()
	{
		var data = Dinosaur.GetLeaderDragon();
		if(data == null){
			DebugPlayMode.LogError("adventeureMap生成時、リーダーDragonがいない");
		}
		Dinosaur.Generation gen = Dinosaur.CalcGenerationFromExp(data.exp);
		// The wait motion depends on species and on a generation derived from the leader's exp.
		ButtleMotionController.SetAnimation(_doragon, data.dinosaurMasId, gen, EnumMotionDinosaur.SimDiaWait);
	}

	private void DragonPosInit()
	{
		// ドラゴンの初期位置。クリア情報から導出;
		var pos = InitDragon();

		// ターゲットがボスかどうか判定
		var boss = false;
		// pos is a 1-based area number, so master data is read at pos-1.
		if(_battleAreaInfo[pos-1].bossDragonId > 0){
			boss = true;
		}

		MoveDragon(pos, boss);
		
		// ドラコンの位置を調整
		Vector3 areaPos = new Vector3(AdventureMassUnitData.massData[pos-1, 0], AdventureMassUnitData.massData[pos-1, 1], 0);
		areaPos = CalMassPos(areaPos);
		// The map moves opposite to the tile position so the dragon's tile comes to the centre;
		// IsInside then clamps it into the scroll area, and its result is not needed here.
		gameObject.transform.localPosition = new Vector3(areaPos.x * -1f, areaPos.y * -1f, areaPos.z);
		IsInside(gameObject.transform.localPosition);

		_doragon.hFlip = DragonDirection(pos);
		oldMovePos = pos;
	}
	
	private void ShowBossUnit()
	{
		// When every area is cleared there is no later boss to show.
		if(_battleAreaInfo.Length <= DApiReceiverData.playerData.clearAreaId){
			bossMapDisplay = null;
			return;
		}
		int openBossNo = 0;
		// Index clearAreaId is the first uncleared area, so this finds the first boss at or after
		// it; an index of 0 is treated the same as no boss found.
		for(int i = DApiReceiverData.playerData.clearAreaId; i < _battleAreaInfo.Length; i++){
			if(_battleAreaInfo[i].bossDragonId > 0){
				openBossNo = i;	// biginは0 + 1;で対応
				break;
			}
		}
		if(openBossNo > 0){
			var bossAreaInfo = _battleAreaInfo[openBossNo];
			var bo = Instantiate(Resources.Load ("Prefab/Adventure/BossMapDisplay")) as GameObject;	// マップオブジェクトのサーチをしないようにするため、Resoueceから取得
			bo.transform.parent = gameObject.transform;
			bo.transform.localScale = new Vector3(1f, 1f, 1f);
			bo.transform.localRotation = new Quaternion(0,0,0,0);
			// Boss coordinates come straight from master data, without CalMassPos.
			bo.transform.localPosition = new Vector3((float)bossAreaInfo.bossPosX, (float)bossAreaInfo.bossPosY, 0f);
			
			BossMapDisplay bossDisplay = bo.GetComponent<BossMapDisplay>();
			bossDisplay.Initalize(bossAreaInfo.bossDragonId, bossAreaInfo.bossDirection);

			bossMapDisplay = bossDisplay;
		}
	}
	
	public void ViewBoss(bool open)
	{
		if(bossMapDisplay != null){
			bossMapDisplay.gameObject.SetActive(open);
		}
	}

	private void OnEnable()
	{
		// Loading restarts on every enable until AdventureGUI reports the masses finished.
		if (AdventureGUI.GetAdventureGUI().massLoadFinish == false) {
			StartCoroutine(GetHelperList());
		}
	}

	/// <summary>
	/// Returns the area after the last cleared one: clearAreaId 3 gives 4, -1 gives 1, and with 10
	/// areas a clearAreaId of 10 stays on 10.
	/// </summary>
	private int InitDragon()
	{
		// プレイヤーのクリア情報からエリア取得。クリアエリア + 1
		int clearArea = DApiReceiverData.playerData.clearAreaId;
		clearArea++;
		// 最新エリアがクリアエリア + 1
		if(clearArea == 0){
			clearArea = 1;
		}
		else if(clearArea > DApiReceiverData.playerData.battleAreaInfoDatas.Length){
			clearArea = DApiReceiverData.playerData.clearAreaId; 
		}
		return clearArea;
	}

	/// <summary>
	/// Stand snaps the dragon to the target; Moving tweens it from where it currently is.
	/// </summary>
	private void MoveDragon(int massId, bool boss, MoveDragonMode mode = MoveDragonMode.Stand)
	{
		// ターゲットにドラゴンを移動(DronTween_00を参考に)
		int idx = massId - 1;
		Vector3 areaPos = new Vector3(AdventureMassUnitData.massData[idx, 0], AdventureMassUnitData.massData[idx, 1], 0);
		areaPos = CalMassPos(areaPos);
		if(boss){
			areaPos = new Vector3(areaPos.x + massBossCenterPos.x, areaPos.y - massBossCenterPos.y, 0f);
		} else {
			areaPos = new Vector3(areaPos.x + massCenterPos.x, areaPos.y - massCenterPos.y, 0f);
		}
		if(mode == MoveDragonMode.Stand){
			_doragon.gameObject.transform.localPosition = areaPos;
		} else {
			var tp = _doragon.gameObject.GetComponent<TweenPosition>();
			tp.from = _doragon.gameObject.transform.localPosition;
			// The tween is reset before the new end is set, so Play starts from the current
			// position.
			tp.ResetToBeginning();
			tp.to = areaPos;

			// ドラゴンの向きを変更
			if(oldMovePos != massId){
				// hFlip true means the dragon moves toward larger x, matching DragonDirection.
				if(tp.from.x < tp.to.x){
					_doragon.hFlip = true;
				} else {
					_doragon.hFlip = false;
				}
			}
			oldMovePos = massId;
			// ドラコンの移動用のアニメを再生
			var data = Dinosaur.GetLeaderDragon();
			Dinosaur.Generation gen = Dinosaur.CalcGenerationFromExp(data.exp);
			ButtleMotionController.SetAnimation(_doragon, data.dinosaurMasId, gen, EnumMotionDinosaur.SimDiaMove);
			// Set replaces earlier onFinished callbacks, so repeated taps do not stack them; the
			// callback restores the wait motion.
			EventDelegate.Set( tp.onFinished, new EventDelegate.Callback(onFinishDragonMove));
			tp.Play(true);
		}
	}

	// 左向きのDragon = true
	private bool DragonDirection(int pos)
	{
		// The first area always faces true; any other faces true when the previous tile's x is
		// smaller than its own.
		bool flip;
		var idx = pos - 1;
		if(idx == 0){
			flip = true;
		}
		else {
			var before_x = AdventureMassUnitData.massData[idx-1, 0];
			var after_x = AdventureMassUnitData.massData[pos-1, 0];
			if(before_x < after_x){
				flip = true;
			} else {
				flip = false;
			}
		}
		return flip;
	}

	public void onFinishDragonMove()
	{
		var leaderDragon = Dinosaur.GetLeaderDragon();
		Dinosaur.Generation gen = Dinosaur.CalcGenerationFromExp(leaderDragon.exp);
		ButtleMotionController.SetAnimation(_doragon, leaderDragon.dinosaurMasId, gen, EnumMotionDinosaur.SimDiaWait);
	}
	
	void Update ()
	{	
		// Example: after input the sentinel becomes the last offset's length, is capped at 0.05
		// per frame, falls at 0.1 per second down to 0.025, then at 0.05 per second to zero,
		// roughly 0.25 s plus 0.5 s.
		if (fSpeed > 0f) {
			if (fSpeed == 100000f) {
				fSpeed = vMoveDirection.magnitude;
			}
			if (fSpeed > 0.05f) {
				fSpeed = 0.05f;
			}
			Translate (vMoveDirection.normalized * fSpeed);
			if(fSpeed > 0.025f){
				fSpeed = Mathf.MoveTowards (fSpeed, 0f, 0.1f * Time.deltaTime);
			} else{
				fSpeed = Mathf.MoveTowards (fSpeed, 0f, 0.05f * Time.deltaTime);
			}
		}
	}
	
	public void Translate(Vector3 offset)
	{
		// If the moved position would leave the scroll area, IsInside clamps the map and the
		// momentum stops.
		Vector3 vec = transform.localPosition + offset;
		if (!IsInside (vec)) {
			fSpeed = 0f;
			return ;
		}
		transform.Translate (offset);

		// While input is held, the offset becomes the momentum direction and the sentinel makes
		// Update read its length.
		if (cInputDirector.boIsInput)
		{
			vMoveDirection = offset;
			fSpeed = 100000f;
		}
	}
	
	private bool IsInside(Vector3 vec)
	{
		// Only the first violated bound is handled per call, y before x, and it clamps the current
		// position rather than vec.
		if (vec.y < vaScrollArea.y * -1f) {
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, -1f * vaScrollArea.y, gameObject.transform.localPosition.z);
			return	false;
		}
		if (vec.y > vaScrollArea.y) {
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, vaScrollArea.y, gameObject.transform.localPosition.z);
			return	false;
		}
		if (vec.x < -1f * vaScrollArea.x) {
			gameObject.transform.localPosition = new Vector3(-1f * vaScrollArea.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			return	false;
		}
		if (vec.x > vaScrollArea.x) {
			gameObject.transform.localPosition = new Vector3(vaScrollArea.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
			return	false;
		}
		
		return	true;
	}
	
	private bool IsLeftside(Vector3 vec, Vector3 point)
	{
		Vector3 normal = Vector3.Cross (vec, point);
		// True when the y component of vec × point is negative.
		return (normal.y < 0f ? true : false);
	}

	private void  MakeMass()
	{
		// Bug修正？引数に指定したオブジェクトがscrollのcontrol関数呼べない。なので、スクリプトを移動
		var size = _battleAreaInfo.Length;
		for(int i = 0; i < size; i++) {
			// massData has two columns, so this is its row count; with 30 areas and 25 rows only
			// 25 tiles are made.
			var mass_size = AdventureMassUnitData.massData.Length / 2;
			if (i >= mass_size) {
				break;
			}
			var mo = Instantiate (Resources.Load ("Prefab/Adventure/MassUnit")) as GameObject;	// マップオブジェクトのサーチをしないようにするため、Resoueceから取得
			mo.transform.parent = mapObj.transform;
			Vector3 pos = new Vector3(AdventureMassUnitData.massData[i, 0], AdventureMassUnitData.massData[i, 1], 0);
			mo.transform.localPosition = CalMassPos(pos);
			mo.transform.localRotation = Quaternion.identity;
			mo.transform.localScale = new Vector3(1f, 1f, 1f);
			mo.transform.name = string.Format("mass_{0}", i + 1);
			
			// 索敵用のデータ生成
			MassItem m = new MassItem();
			m.no = i + 1;
			m.masterBattleAreaInfo = _battleAreaInfo[i];
			// SetBattleAreaInfoData runs first, so this array is at least as long as
			// _battleAreaInfo.
			m.battleAreaInfoData = DApiReceiverData.playerData.battleAreaInfoDatas[i];
			m.localpos = mo.transform.localPosition;
			
			MassUnit massUnit = mo.GetComponent<MassUnit>();
			massUnit.Initalize(m, gameObject);	// シーン遷移で破棄されるのでstaticに設定する必要性はないと思う

			// 未開放エリアはタップ不可にする
			int openArea = DApiReceiverData.playerData.clearAreaId + 1;
			// openArea is clearAreaId + 2, so with clearAreaId 3 areas 1 to 4 stay tappable and 5
			// onward lose their collider.
			openArea++;
			if (openArea <= m.masterBattleAreaInfo.id) {
				BoxCollider col = mo.GetComponentInChildren<BoxCollider>();
				col.enabled = false;
			}
		}

		var ao = Instantiate (Resources.Load ("Prefab/Adventure/AdventureObject")) as GameObject;	// マップオブジェクトのサーチをしないようにするため、Resoueceから取得
		ao.transform.parent = mapObj.transform;
		// The flag sits at a fixed map position, not one taken from mass data.
		Vector3 flagPos = new Vector3(-362, -2478, 0f);
		ao.transform.localPosition = flagPos;
		ao.transform.localRotation = Quaternion.identity;
		ao.transform.localScale = new Vector3(1f, 1f, 1f);
		ao.transform.name = string.Format("flag_{0}", 1);
		
		UISprite ufSpM = ao.GetComponent<UISprite>();
		ufSpM.spriteName = string.Format("Icon_Battle_Adv_Flag{0}", 5);
		ufSpM.MakePixelPerfect();

		for (int i = 0; i < 6; i++) {
			var so = Instantiate (Resources.Load ("Prefab/Adventure/AdventureObject")) as GameObject;	// マップオブジェクトのサーチをしないようにするため、Resoueceから取得
			so.transform.parent = mapObj.transform;
			Vector3 stonePos = new Vector3(AdventureMassUnitData.stoneData[i, 0], AdventureMassUnitData.stoneData[i, 1], 0);
			// Stones use CalObjPos, which skips the tile-centre offset.
			so.transform.localPosition = CalObjPos(stonePos);
			so.transform.localRotation = Quaternion.identity;
			so.transform.localScale = new Vector3(1f, 1f, 1f);
			so.transform.name = string.Format("stone{0}", i + 1);
			
			UISprite ufSp = so.GetComponent<UISprite>();
			ufSp.spriteName = string.Format("Icon_Battle_Adv_Stone{0}", i + 1);
			ufSp.MakePixelPerfect();
		}
	}

	private Vector3 CalMassPos(Vector3 pos)
	{
		// 原点を左下から、座標系の真ん中に移動＆調整したpos生成
		Vector3 calPos = new Vector3(mapSize.x / 2f, mapSize.y / 2f, 0f);
		// Example: raw (100, 200) becomes (100 - 900 - 49, 200 - 2896.5 + 33) = (-849, -2663.5).
		pos.x = pos.x - calPos.x - massCenterPos.x;
		pos.y = pos.y - calPos.y + massCenterPos.y;

		return pos;
	}

	private Vector3 CalObjPos(Vector3 pos)
	{
		// 原点を左下から、座標系の真ん中に移動＆調整したpos生成
		Vector3 calPos = new Vector3(mapSize.x / 2f, mapSize.y / 2f, 0f);
		pos.x = pos.x - calPos.x;
		pos.y = pos.y - calPos.y;
		
		return pos;
	}
	
	public void OnMassUnit(MassItem massItem)
	{
		// 目的地にたどり着いた時にリーダードラゴンを動かす
		if (CheckStatus(massItem) == false) {
			return;
		}

		var boss = false;
		if(massItem.masterBattleAreaInfo.bossDragonId > 0){
			boss = true;
		}
		MoveDragon(massItem.no, boss, MoveDragonMode.Moving);
		AdventureGUI.GetAdventureGUI().OnMassUnit(massItem);
	}

	private bool CheckStatus(MassItem massItem)
	{
		// 1エリア目
		if(massItem.no == 1){
			return true;
		}
		//クリアフラグのチェック
		if(massItem.battleAreaInfoData.clearCnt > 0){
			return true;
		}
		// クリア済みエリアが一個前ならOkにする
		int clearCnt = 0;
		// Counts the unbroken run of cleared areas from the start; with clearCnt [1,2,0,1], area 3
		// passes here, area 4 passes on its own clear count, area 5 fails.
		for(int i = 0; i < DApiReceiverData.playerData.battleAreaInfoDatas.Length; i++){
			var battleAreaInfoData = DApiReceiverData.playerData.battleAreaInfoDatas[i];
			if(battleAreaInfoData.clearCnt > 0){
				clearCnt++;
			}
			else {
				break;
			}
		}
		if(massItem.no == (clearCnt + 1)){
			return true;
		}

		return	false;
	}
	
	private IEnumerator GetHelperList()
	{
		// The flag is cleared before requesting, so later enables skip straight to the area info.
		if (FriendUtil.GetEnableGetHelperList()) {
			FriendUtil.SetEnableGetHelperList(false);

			List<int> friendLists = new List<int>();
			if ((DApiReceiverData.playerFriendDatas != null) &&(0 < DApiReceiverData.playerFriendDatas.Count)) {
				// Create PlayerID(FriendID) List
				for (int i = 0; i < DApiReceiverData.playerFriendDatas.Count; i++) {
					PlayerFriendData playerFriendData = DApiReceiverData.playerFriendDatas[i];
					// Only friends whose status is not Denial are sent as helper candidates.
					if(PlayerFriendStatus.Denial != playerFriendData.status){
						friendLists.Add(playerFriendData.friendId);
					}
				}
			}
			// Get Friend HelperInfo
			var cAccess = this.gameObject.AddComponent<DApiAccess>();
			cAccess.SetSendMsg(gameObject, "HelperDataReceiver");
			yield return StartCoroutine(cAccess.GetPlayerHelperLists(AccountManager.GetStoragePlayerId(), friendLists));
		} else {
			StartCoroutine(GetAreaInfo());
			yield return null;
		}
	}

	private void HelperDataReceiver(DApiAccessResult result)
	{
		List<PlayerFriendData> playerHelperData = null;
		if ((result.code == DApiAccessResult.EnumResult.RECEV_OK) && (result.apiObjData != null)) {
			playerHelperData = (List<PlayerFriendData>)result.apiObjData;
		}
		// On failure or empty data the helper list is set to null and loading still continues.
		FriendUtil.SetPlayerHelperLists(playerHelperData);
		StartCoroutine(GetAreaInfo());
	}

	// エリア情報取得
	private IEnumerator GetAreaInfo()
	{
		var cAccess = this.gameObject.AddComponent<DApiAccess>();
		// AreaInfoReceiver receives the result by name.
		cAccess.SetSendMsg(this.gameObject, "AreaInfoReceiver");
		yield return StartCoroutine(cAccess.GetAreaInfoSummary());
	}
	
	// エリア情報受け取りコールバック
	public void AreaInfoReceiver(DApiAccessResult result)
	{
		if (result.code == DApiAccessResult.EnumResult.RECEV_OK) {
			// Records are extended before MakeMass indexes them, and the boss is shown after the
			// dragon is placed.
			_battleAreaInfo = (BattleAreaInfo[])result.apiObjData;
			SetBattleAreaInfoData();
			MakeMass();
			DragonPosInit();
			ShowBossUnit();

			// AdventureGUI is told loading finished on both success and failure.
			AdventureGUI.GetAdventureGUI().ReceiverMassFinish();

		} else {
			AdventureGUI.GetAdventureGUI().ReceiverMassFinish();
			StartCoroutine(DisableNowLoading());
		}
	}

	// システムエラー
	private IEnumerator DisableNowLoading()
	{
		// Waits for the loading screen to close before raising the DB error alert and returning
		// with an error.
		yield return StartCoroutine(NowLoading.DisableNowLoading());
		
		TipsGUI.dbError = true;
		PlatformManager.DBErrorAlert(this.gameObject.name, "DBConnectionReceiver");
		AccountManager.ActionReturnTips(AccountManager.ActionRetureKind.Error);
	}

	// 最新引き継ぎ情報に追加
	private void SetBattleAreaInfoData()
	{
		// A null record array is built fresh; a shorter one is copied and padded; a longer or
		// equal one is left as is. Example: 8 stored and 10 master areas gives a new array with
		// areas 9 and 10 added at clearCnt 0.
		int infoSize = _battleAreaInfo.Length;
		// 引き継ぎ情報が空
		if (null == DApiReceiverData.playerData.battleAreaInfoDatas) {
			DApiReceiverData.playerData.battleAreaInfoDatas = new BattleAreaInfoData[infoSize];
			// ソート前提で(単純に追加)
			for (int i = 0; i < _battleAreaInfo.Length; i++) {
				BattleAreaInfoData newArea = new BattleAreaInfoData();
				newArea.areaId = i+1;
				newArea.clearCnt = 0;
				DApiReceiverData.playerData.battleAreaInfoDatas[i] = newArea;
			}
		}
		else {
			int orgSize = DApiReceiverData.playerData.battleAreaInfoDatas.Length;
			if (infoSize > orgSize) {
				BattleAreaInfoData[] newArea = new BattleAreaInfoData[infoSize];
				DApiReceiverData.playerData.battleAreaInfoDatas.CopyTo(newArea, 0);
				for (int i = orgSize; i < infoSize; i++) {
					newArea[i] = new BattleAreaInfoData();
					newArea[i].areaId = i+1;
					newArea[i].clearCnt = 0;
				}
				DApiReceiverData.playerData.battleAreaInfoDatas = newArea;
			}
		}
	}
}
