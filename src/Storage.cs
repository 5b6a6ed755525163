/*
 * Runs one storage building on the map through three states: under construction, upgrading and
 * finished. Init rebuilds that state from saved StorageData. FixedUpdate then compares the time
 * since buildBeginDateTime with GetRequiredTime to move the progress bar and, once the time is up,
 * shows the EXP balloon. Selecting the object while the balloon shows calls FinishBuilding, which
 * raises upgradeLevel, awards EXP and marks the storage finished. MDoneShopping and Upgrade start
 * new timers and charge coins or foods, and MSellObject removes the storage. Every instance writes
 * its level into the shared static storageLeveles array at index master id minus one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DinosaurLib;

/// <summary>
/// 倉庫クラス
/// </summary>
public class Storage : ObjectCollider
{
	/// <summary>
	/// 新築中
	/// </summary>
	private const int STATUS_BUY = 1;
	/// <summary>
	/// 完成済み
	/// </summary>
	private const int STATUS_FINISHED = 2;
	/// <summary>
	/// アップグレード中
	/// </summary>
	private const int STATUS_UPGRADE = 3;

	/// <summary>
	/// EXP獲得の風船
	/// </summary>
	public GameObject		goExpBalloon;
	/// <summary>
	/// 経過時間バー
	/// </summary>
	public DinosaurProgressBar cProgressBar;
	/// <summary>
	/// 倉庫マスターデータ
	/// </summary>
	public MasterStorage	cMaster;
	/// <summary>
	/// 倉庫ステータスデータ
	/// </summary>
	public MasterStorageStatus cStorageStatus;
	/// <summary>
	/// 倉庫情報
	/// </summary>
	public StorageData		cData;
	/// <summary>
	/// 施設オブジェクトの画像
	/// </summary>
	private StorageUpgrader 		cStorageImage;

	/// <summary>
	/// Takes the last path segment and the level padded to two digits; for example, prefab path
	/// "x/y/store" at level 3 gives "store03".
	/// </summary>
	public const string	STORAGE_PREFAB_PATH_FORMAT = "{0}{1:d2}";
	
	/// <summary>
	/// プログレスバーの大きさ
	/// </summary>
	private readonly Vector2 PROGRESSBAR_SIZE = new Vector2(190.0f, 44.0f);

	/// <summary>
	/// Sets the bar to 190 by 44, starting at zero progress and green.
	/// </summary>
	protected virtual void Awake()
	{
		this.cProgressBar.Init(this.PROGRESSBAR_SIZE, 0.0f, DinosaurProgressBar.PROGRESSBAR_COLOR.GREEN);
	}

	protected virtual void OnEnable()
	{
		// SetIcons waits one frame, then decides whether the bar or the balloon is visible.
		StartCoroutine(this.SetIcons());
		this.FlashIfActive();
	}

	protected virtual void FixedUpdate()
	{
		//時間経過でプログレスバーを進める
		if(cData.status==STATUS_UPGRADE || cData.status==STATUS_BUY)
		{
			// Elapsed seconds divided by the required time gives the progress fraction. With 600
			// seconds required and 300 elapsed it is exactly 0.5, which does not yet trigger the
			// stage change because that needs more than 0.5.
			var sub = (DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime);	//経過時間
			float time = (float)sub.TotalSeconds;

			// The value is not clamped, so it can pass 1.0 before the time check below hides the
			// bar.
			cProgressBar._finishProgress = time / this.GetRequiredTime();

			// STATE_1ST状態で50%を超えたら、建てかけ完了の状態ーSTATE_2NDへ
			if(cData.status==STATUS_BUY &&
			   cProgressBar._finishProgress > 0.5f && (int)this.eBuildingStage == (int)BuildingStage.STATE_1ST)
			{
				// Happens once, because the condition requires STATE_1ST and this sets STATE_2ND.
				this.eBuildingStage = BuildingStage.STATE_2ND;
				BuildingGraphics(cMaster.squareSize);
			}

			// 必要な時間を過ぎたら、ExpBalloonを起動する
			if(this.GetRequiredTime() - time <= 0.0f)
			{
				// The activeSelf checks keep these calls from repeating on every fixed step after
				// the time has passed.
				if(!goExpBalloon.activeSelf)
				{
					goExpBalloon.SetActive(true);
				}
				
				if(cProgressBar.gameObject.activeSelf)
				{
					// Progress is zeroed before hiding the bar, so it starts empty when shown
					// again for the next upgrade.
					cProgressBar._finishProgress = 0.0f;
					cProgressBar.gameObject.SetActive(false);
				}
			}
		}
	}

	void OnDestroy()
	{
		// Clears this master's entry in the shared level table when the object goes away.
		storageLeveles[cMaster.id - 1] = 0;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	//-------------------------------------
	public override void Init(ref MapObjectData data)
	{
		// The data passed in must be a StorageData, or the cast throws.
		cData   = (StorageData)data;
		// Master storages are looked up by masterId minus one, so ids are expected to start at 1
		// with no gaps.
		cMaster = DinosaurLib.DApiReceiverData.masterStorages[cData.masterId - 1];
		storageLeveles[cMaster.id - 1] = cData.upgradeLevel;

		// オブジェクト名
		transform.parent.name = cMaster.name;
		// The collider footprint is squareSize in both x and z and kept flat in y.
		transform.localScale = new Vector3(cMaster.squareSize, 0.1f, cMaster.squareSize);
		GameObjectList.storage.Add(transform.parent.gameObject);
		
		//倉庫ステータスの代入
		if(cData.status == STATUS_BUY)
		{
			//新築中状態に設定
			this.cStorageStatus = cMaster.masterStorageStatus[0];
			
			// 経過時間
			var sub = (DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime);	//経過時間
			float time = (float)sub.TotalSeconds;
			// On load the stage is chosen only from this ratio: below 0.5 gives STATE_1ST, and 0.5
			// or more gives STATE_2ND.
			var progressTime = time / this.GetRequiredTime();
			
			if(progressTime < 0.5f)
			{
				this.eBuildingStage = BuildingStage.STATE_1ST;
			}
			else
			{
				this.eBuildingStage = BuildingStage.STATE_2ND;
			}
			
			//プレイヤーだった場合はプログレスバーを表示しておく
			if(CurrentPlayer.IsPlayer() == true)
			{
				cProgressBar.gameObject.SetActive( true );
				// Replaces the normal "graphics" child with the under-construction graphics for
				// the current stage.
				Destroy (traGraphicsRoot.Find("graphics").gameObject);
				BuildingGraphics(cMaster.squareSize);
			}
		}
		else if(cData.status == STATUS_UPGRADE)
		{
			//アップグレード中の状態に設定
			this.cStorageStatus = cMaster.masterStorageStatus[cData.upgradeLevel - 1]; //no:855対応　バランサーで変更された値を見る
			// The finished or upgrading building uses the StorageUpgrader on the "graphics" child
			// to switch sprites per level.
			this.cStorageImage  = traGraphicsRoot.Find("graphics").GetComponent<StorageUpgrader>();
			SetStorageImage();
			
			//プレイヤーだった場合はプログレスバーを表示しておく
			if(CurrentPlayer.IsPlayer() == false)
			{
				// 他者の開始されてるアップグレード状態は即終了する
				++cData.upgradeLevel;
				// Someone else's upgrade in progress is completed on the spot: the level goes up,
				// the status entry is taken from the new level, and the state becomes finished
				// without any reward.
				this.cStorageStatus = cMaster.masterStorageStatus[cData.upgradeLevel - 1];
				storageLeveles[cMaster.id - 1] = cData.upgradeLevel;
				cData.status = STATUS_FINISHED;
				SetStorageImage();
			}
			else
			{
				cProgressBar.gameObject.SetActive( true );
			}
		}
		else
		{
			//常設状態に設定
			this.cStorageStatus = cMaster.masterStorageStatus[cData.upgradeLevel - 1]; //no:855対応　バランサーで変更された値を見る
			this.cStorageImage  = traGraphicsRoot.Find("graphics").GetComponent<StorageUpgrader>();
			SetStorageImage();
		}
	}

	/// <summary>
	/// Requireしている時間を返す
	/// </summary>
	public int	GetRequiredTime()
	{
		// 建築中もしくは建て替え中である
		return (cData.status == STATUS_UPGRADE) ? 
			DinosaurLib.DApiReceiverData.masterStorages
				[cMaster.id - 1].masterStorageStatus
				[cData.upgradeLevel].buildingTime : DinosaurLib.DApiReceiverData.masterStorages[cMaster.id - 1].buildTime;
	}

	//-------------------------------------
	public override void MSetStatus(ObjectCollider.State state)
	{
		// Only STATE_SELECTED is handled here; other states are ignored.
		switch(state)
		{
		case State.STATE_SELECTED:		
			// イベント
			if((cData.status == STATUS_UPGRADE) ||
				(cData.status == STATUS_BUY))
			{
				// While the balloon is visible the timer has run out, so a tap completes the
				// building instead of just selecting it.
				if(goExpBalloon.activeSelf)
				{
					FinishBuilding();
				}
				else
				{
					MSelectObject(true);
				}
			}
			else
			{
				MSelectObject(true);
			}

			// The stage director is stopped after every selection, whichever branch ran.
			goStageDirector.SendMessage("StopStageDirector");
			break;
		}
	}
	
	//-------------------------------------
	public override void MDoneMove()
	{
		MSelectObject(true);
		DeleteMovePlane();

		// Saves the dropped position back into the data before the map is re-marked.
		this.cData.posX  = base.transform.parent.localPosition.x;
		this.cData.posZ  = base.transform.parent.localPosition.z;

		DestroyPath();
		MappingObject(this.transform, MapData.ObjectType.STORAGE);	//マッピングする
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
	}
	
	//-------------------------------------
	public override void MDoneShopping()
	{
		DeleteMovePlane();

		// StorageData生成
		cData.posX                  = base.transform.parent.localPosition.x;
		cData.posZ                  = base.transform.parent.localPosition.z;
		cData.buildBeginDateTime    = DinoDateTime.GetDinosaurPstTime();
		// The number defaults to 1 and otherwise becomes the largest existing number plus one; for
		// example, existing numbers 1 and 4 give 5.
		cData.no                    = 1;
		cData.upgradeLevel = 0;
		
		cStorageStatus = cMaster.masterStorageStatus[0];
		
		// 購入した倉庫をリストに追加する
		if(DApiReceiverData.storageDataLists.Count() != 0)
		{
			cData.no = DApiReceiverData.storageDataLists.Select(e => e.no).Max() + 1;
		}
		DinosaurLib.DApiReceiverData.storageDataLists.Add(cData);
		GameObjectList.storage.Add(transform.parent.gameObject);
		
		// A build time of zero skips construction: FinishBuilding runs at once and raises
		// upgradeLevel from 0 to 1.
		if(cMaster.buildTime != 0)
		{
			cData.status = STATUS_BUY;
			Destroy (traGraphicsRoot.Find("graphics").gameObject);
			eBuildingStage = BuildingStage.STATE_1ST;
			BuildingGraphics(cMaster.squareSize);
			cProgressBar.gameObject.SetActive(true);
		}
		else
		{
			FinishBuilding();
		}
		
		MSelectObject(true);
		
		// 通知のセット
		NotificationSetting.SetLocalNotification(
			NotificationSetting.NOTIFICATION_TYPE.STORAGE,
			DinosaurLib.DApiReceiverData.masterStorages[this.cMaster.id - 1].masterStorageStatus[cData.upgradeLevel].buildingTime,
			cData.buildBeginDateTime,
			this.cMaster.id,
			cData.upgradeLevel + 1
		);

		// Coins are deducted after placement, whether or not construction was instant.
		DinosaurLib.DApiReceiverData.playerData.statusInfo.coins -= cMaster.coinsToBuy;

		/* 集計値セット */
		EffectMeasureManager.AddUsedValueData(DinosaurLib.EnumEffectMeasureCategory1.STORAGE_BUILD,
		                                      DinosaurLib.EnumEffectMeasureCategory2.BUY,
		                                      DinosaurLib.EnumMasterDataParam.SELL_FLAG_ON,
		                                      cMaster.id,
		                                      cMaster.coinsToBuy,0);
		
		DestroyPath();
		MappingObject(this.transform, MapData.ObjectType.STORAGE);	//マッピングする
		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_PLACE);
	}
	
	//-------------------------------------
	public void MSellObject()
	{
		// The refund is half the purchase price with integer division, so a price of 15 returns 7,
		// both in the splash and in the coin total below.
		MakeSplash(ObjectCollider.RewardType.TYPE_COIN,cMaster.coinsToBuy / 2,1);
		// ストレージから削除
		DinosaurLib.DApiReceiverData.storageDataLists.Remove(cData);
		GameObjectList.storage.Remove(gameObject.transform.parent.gameObject);
		
		// GameObject削除
		Destroy(transform.parent.gameObject);
		// Clears the selection because the selected object has just been destroyed.
		goSelectedObject = null;
		
		DinosaurLib.DApiReceiverData.playerData.statusInfo.coins += cMaster.coinsToBuy / 2;
		
		StageDirectorWithServer.MSelectedObject("map");
		// Destroy only takes effect at the end of the frame, so this transform can still be used
		// to clear the map cells.
		MappingObject(this.transform, MapData.ObjectType.NONE);	//マッピングを削除
	}

	/// <summary>
	///  このオブジェクトのアップグレード
	/// </summary>
	public void	Upgrade()
	{
		SetUpgrade();
	}
	
	protected override void NyOnMouseUp()
	{
		// マップ上のオブジェクトが全部ロードされてなかったら、処理させない
		if(!StageDirectorWithServer.makeMapObjectLoadEnd)
			return;
		// A release counts as a tap only after the map has loaded, when there was no drag, when
		// this object is not being moved or bought, and when path editing is off.
		if(!this.boIsDragged && this.eState != State.STATE_MOVE && this.eState != State.STATE_SHOP
		   && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
		{
			if(goSelectedObject != gameObject)
			{
				if(goSelectedObject != null)
				{
					var cOC = goSelectedObject.GetComponent<ObjectCollider> ();
					// If another object is selected, this one takes the selection only when that
					// object is not busy moving, shopping, moving a dinosaur or planting.
					if(cOC.eState != State.STATE_MOVE 
					   && cOC.eState != State.STATE_SHOP
					   && cOC.eState != State.STATE_MOVE_DINOSAUR 
					   && cOC.eState != State.STATE_PLANT_SEED 
					   && StageDirectorWithServer.eState != StageDirectorWithServer.State.STATE_PATH_EDIT)
					{
						this.MSetStatus (State.STATE_SELECTED);
					}
				}
				else
				{
					this.MSetStatus (State.STATE_SELECTED);
				}

			}
			else
				this.MSetStatus (State.STATE_SELECTED);
        }
		// The drag flag is reset on every release so the next press starts clean.
		this.boIsDragged = false;
	}
	
	public static int	GetBoostRate(int attributeId)
	{
		// Always returns 100; attributeId does not change the result.
		return 100;		//100%の増減なし
	}

	/// <summary>
	/// 新築もしくは建て替え後の完成
	/// </summary>
	private void	FinishBuilding()
	{
		// ダブルタップで直接起動させた場合は、instance.goSelectedObjectがnullになってるので、ここで設定する
		if(goSelectedObject == null)
		{
			goSelectedObject = this.gameObject;
		}

		// Level n uses status index n minus one, so the entry read after the increment is for the
		// new level.
		++cData.upgradeLevel;
		this.cStorageStatus = this.cMaster.masterStorageStatus[cData.upgradeLevel - 1];
		storageLeveles[cMaster.id - 1] = cData.upgradeLevel;
		// An upgrade awards the new level's cost as EXP. A new build awards the master EXP and
		// swaps the construction graphics for the real prefab.
		if (cData.status == STATUS_UPGRADE)
		{
			DinosaurLib.DApiReceiverData.playerData.totalExp += this.cStorageStatus.cost;
			MakeSplash(
				ObjectCollider.RewardType.TYPE_EXP,this.cStorageStatus.cost,1
				);
		}
		else
		{
			DinosaurLib.DApiReceiverData.playerData.totalExp += cMaster.exp;
			MakeSplash(
				ObjectCollider.RewardType.TYPE_EXP,
				this.cMaster.exp,
				1
				);
			
			Destroy (traGraphicsRoot.Find("graphics").gameObject);
			var ins = (GameObject)Instantiate(Resources.Load (cMaster.prefabPath));
			// The "graphics" name is what later Find("graphics") calls look up.
			ins.name = "graphics";

			ins.transform.parent = traGraphicsRoot;
			ins.transform.localPosition = new Vector3(0,0,0);
			ins.transform.localScale    = new Vector3(1,1,1);
			
			cStorageImage = ins.GetComponent<StorageUpgrader>();
		}
		
		// 通知のキャンセル
		NotificationSetting.CancelLocalNotification(cData.buildBeginDateTime);
		
		// ゴール検査
		GoalsDirector.CheckGoal(
			GoalsDirector.GOAL_TYPE.STORAGE_LEVEL,
			this.cMaster.id,
			cData.upgradeLevel,
			false,
			true
			);
		
		// 完了状態にする
		cData.status = STATUS_FINISHED;
		
		SetStorageImage();

		goExpBalloon.SetActive(false);
		cProgressBar.gameObject.SetActive(false);
		// Runs on MainGUI's object so the coroutine is not tied to this storage.
		MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectStorageObject(this));
	}
	
	/// <summary>
	/// 倉庫の絵を設置する
	/// </summary>
	private void	SetStorageImage()
	{
		cStorageImage.SetStorageImage (GetStorageSpriteName(this.cMaster, cData.upgradeLevel));
	}
	
	public static string	GetStorageSpriteName(MasterStorage ms, int level)
	{
		// Only the part after the last '/' of the prefab path is used.
		var prefabPath = ms.prefabPath.Split ('/');
		var path = string.Format(STORAGE_PREFAB_PATH_FORMAT, prefabPath[prefabPath.Length - 1] , level);

		return path;
	}
	
	/// <summary>
	///  初期化時のアイコン調整
	/// </summary>
	private IEnumerator	SetIcons()
	{
		// Waits one frame before touching the icons.
		yield return 0;
		
		// アイコンの初期化
		goExpBalloon.SetActive(false);
		cProgressBar.gameObject.SetActive(false);
		if(cData.status == STATUS_UPGRADE ||
			cData.status == STATUS_BUY)
		{
			var sub = (DinoDateTime.GetDinosaurPstTime() - cData.buildBeginDateTime);	//経過時間
			float time = (float)sub.TotalSeconds;
			// Before the time is up the bar shows; after it, the balloon shows.
			if(time < this.GetRequiredTime())
			{
				cProgressBar.gameObject.SetActive(true);
			}
			else
			{
				goExpBalloon.SetActive(true);
			}
		}
	}
	
	/// <summary>
	///  アップグレードスタート
	/// </summary>
	private void	SetUpgrade()
	{
		// 必要データをセットする
		cData.status = STATUS_UPGRADE;
		// Restarting the timer here is what FixedUpdate and GetRequiredTime measure against.
		cData.buildBeginDateTime = DinoDateTime.GetDinosaurPstTime();
		
		// ProgressBarを可視化
		cProgressBar.gameObject.SetActive(true);
		
		MSelectObject(true);
		
		// 通知のセット
		NotificationSetting.SetLocalNotification(
			NotificationSetting.NOTIFICATION_TYPE.STORAGE,
			DinosaurLib.DApiReceiverData.masterStorages[this.cMaster.id - 1].masterStorageStatus[this.cData.upgradeLevel].buildingTime,
			this.cData.buildBeginDateTime,
			this.cMaster.id,
			this.cData.upgradeLevel + 1
		);

		// Foods are charged from status index upgradeLevel, the entry for the next level, which is
		// the same index GetRequiredTime uses while upgrading.
		DinosaurLib.DApiReceiverData.playerData.statusInfo.foods -= DinosaurLib.DApiReceiverData.masterStorages[cMaster.id - 1].masterStorageStatus[cData.upgradeLevel].cost;

		EffectMeasureManager.AddUsedValueData(DinosaurLib.EnumEffectMeasureCategory1.STORAGE_UPGRADE,
		                                      DinosaurLib.EnumEffectMeasureCategory2.UPGRADE,
		                                      DinosaurLib.EnumMasterDataParam.DINO_KIND_HERBIVOROUS,
		                                      cMaster.id,
		                                      DinosaurLib.DApiReceiverData.masterStorages[cMaster.id - 1].masterStorageStatus[cData.upgradeLevel].cost,0);
	}

	/// <summary>
	/// Sized by the number of EnumDinosaurAttribute names and indexed by master id minus one, so
	/// every master id must fit within that count.
	/// </summary>
	private static int[]	storageLeveles = new int[System.Enum.GetNames(typeof(DinosaurLib.EnumDinosaurAttribute)).Length];
}
