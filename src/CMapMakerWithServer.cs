/*
 * Turns the map data in DApiReceiverData's static lists into scene objects. The MakeMap coroutine
 * walks each category in a fixed order, hands every entry to CreateObject, and yields between
 * steps to spread the work over frames; along the way it swaps most null lists for empty ones.
 * CreateObject picks a base prefab path (Friend-prefixed when CurrentPlayer.IsPlayer() is false)
 * and a graphics prefab from the matching master list. SettingObject instantiates both and places
 * them under the stage director. AppendExpandObstableDataServer requests obstacles for the next
 * expansion; its reply path builds them, appends them to the shared obstacle list and reports
 * through a stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;
using CielaSpike;

/// <summary>
/// プレイヤー別サーバ用クラス.
/// </summary>
public class CMapMakerWithServer : MonoBehaviour
{
	/// <summary>
	/// Runs as a coroutine that creates obstacles, nests, labs, the evolution temple, magic
	/// temples, mansions, the Seine facility, storages, decorations, food houses, coin pots, jewel
	/// mines and habitats in that order, then sets
	/// StageDirectorWithServer.makeMapMiddleObjectLoadEnd. Obstacles, decorations, food houses and
	/// habitats yield after every object, and the rest after each group. A map with 40 obstacles
	/// therefore spends at least 40 frames on them alone.
	/// </summary>
	public IEnumerator MakeMap()
	{
		// Unity treats a yielded 0 or null alike as waiting one frame, so nothing is created in
		// the frame that starts the coroutine.
		yield return 0;

		//＞置物
        // サーバから取得した配置オブジェクトの生成
        if (DApiReceiverData.obstacleDataLists != null)
        {
			foreach (ObstacleData obj in DApiReceiverData.obstacleDataLists)
			{
				CreateObject(obj, MapData.ObjectType.OBSTACLE);
				yield return null;
			}
        }
        else
        {
            // An empty list replaces null here so that later code can add to it, as
            // AppendExpandObstableData does for each obstacle it creates.
            DApiReceiverData.obstacleDataLists = new List<ObstacleData>();
        }

		//＞巣
		// 巣生成データ取得
		if (DApiReceiverData.nestDataLists != null) {
			// A null nest list is left null, and nests are created back to back without yielding
			// between them.
			foreach (NestData cData in DApiReceiverData.nestDataLists) {
				CreateObject (cData, MapData.ObjectType.NEST);
			}
		}

        // 生成処理
        yield return null;

        // Dinosaur data only gets an empty list when missing; no dinosaur objects are created in
        // this method.
        if (DApiReceiverData.dinosaurDatas == null)
        {
            DApiReceiverData.dinosaurDatas = new List<DinosaurData>();
        }

        // ラボ生成
        if (DApiReceiverData.labDataLists != null)
        {
            foreach (LabData obj in DApiReceiverData.labDataLists)
            {
                CreateObject(obj, MapData.ObjectType.LAB);
            }
        }
        else
        {
            DApiReceiverData.labDataLists = new List<LabData>();
        }

        // 生成処理
        yield return null;

        //進化神殿作成
        EvolutionTempleData cETD;
        // A null list and an empty list both take the else branch, so the list always ends up
        // holding at least one evolution temple entry.
        if (DApiReceiverData.evolutionTempleDataLists != null && DApiReceiverData.evolutionTempleDataLists.Count >= 1)
        {
			foreach (EvolutionTempleData obj in DApiReceiverData.evolutionTempleDataLists)
			{
				CreateObject(obj, MapData.ObjectType.EVOLUTION_TEMPLE);
			}
        }
        else
        {
            //生成処理
            cETD = this.InitEvolutionTempleData();

            // The default temple is stored as the list's sole entry, so later readers of
            // evolutionTempleDataLists see the same data that was built.
            DApiReceiverData.evolutionTempleDataLists = new List<EvolutionTempleData>();
            DApiReceiverData.evolutionTempleDataLists.Add(cETD);

            CreateObject(cETD, MapData.ObjectType.EVOLUTION_TEMPLE);
        }

        // 生成処理
        yield return null;

        //魔法神殿作成
        if (DApiReceiverData.magicTempleDataLists != null)
        {
			foreach (MagicTempleData obj in DApiReceiverData.magicTempleDataLists)
			{
				CreateObject(obj, MapData.ObjectType.MAGIC_TEMPLE);
			}
        }
        else
        {
            DApiReceiverData.magicTempleDataLists = new List<MagicTempleData>();
        }

        // 生成処理
        yield return null;

        // アランの館作成
        if (DApiReceiverData.melranorMansionDataLists != null)
        {
			foreach (MelranorMansionData obj in DApiReceiverData.melranorMansionDataLists)
			{
				CreateObject(obj, MapData.ObjectType.MELRANOR_MANSION);
			}
        }
        else
        {
            DApiReceiverData.melranorMansionDataLists = new List<MelranorMansionData>();
        }

        // 生成処理
        yield return null;

        // セイン世代交換機
        SeineGeneratingData cSeineGeneratingData = DApiReceiverData.GetMapVariousDataSeineGeneratingData();
        // This facility comes as a single record rather than a list; null means none is built and
        // nothing is stored back.
        if (cSeineGeneratingData != null)
        {
            this.CreateObject(cSeineGeneratingData, MapData.ObjectType.SEINE_GENERATING);
        }

        // 生成処理
        yield return null;

        // サーバから取得した配置オブジェクトの生成
        // 倉庫生成
        if (DApiReceiverData.storageDataLists != null)
        {
			foreach (StorageData obj in DApiReceiverData.storageDataLists)
			{
				CreateObject(obj, MapData.ObjectType.STORAGE);
			}
        }
        else
        {
            DApiReceiverData.storageDataLists = new List<StorageData>();
        }

        //装飾と通路
        if (DApiReceiverData.decorationDataLists != null)
        {
			// Decorations and paths share this list, CreateObject tells them apart by the master's
			// mode, and one frame passes after each.
			foreach (DecorationData obj in DApiReceiverData.decorationDataLists)
			{
				CreateObject(obj, MapData.ObjectType.DECORATION);
				yield return null;
			}
        }
        else
        {
            DApiReceiverData.decorationDataLists = new List<DecorationData>();
        }

        //エサ工房
        if (DApiReceiverData.foodHouseDataLists != null)
        {
			foreach (FoodHouseData obj in DApiReceiverData.foodHouseDataLists)
			{
				
				CreateObject(obj, MapData.ObjectType.FOOD_HOUSE);
				yield return null;
			}
        }
        else
        {
            DApiReceiverData.foodHouseDataLists = new List<FoodHouseData>();
        }

        //コイン壺工房
        if (DApiReceiverData.coinPotDataLists != null)
        {
            foreach (CoinPotData obj in DApiReceiverData.coinPotDataLists)
            {
                CreateObject(obj, MapData.ObjectType.COIN_POT);
            }
        }
        else
        {
            DApiReceiverData.coinPotDataLists = new List<CoinPotData>();
        }

        //宝石鉱山工房
        if (DApiReceiverData.jewelMineDataLists != null)
        {
            foreach (JewelMineData obj in DApiReceiverData.jewelMineDataLists)
            {
                CreateObject(obj, MapData.ObjectType.JEWEL_MINE);
            }
        }
        else
        {
            DApiReceiverData.jewelMineDataLists = new List<JewelMineData>();
        }

        // 生成処理
        yield return 0;

        if (DApiReceiverData.habitatDataLists != null)
        {
            foreach (HabitatData obj in DApiReceiverData.habitatDataLists)
            {
                // The load-end flag is raised right after the first habitat is created, while the
                // remaining habitats are still being built one per frame.
                CreateObject(obj, MapData.ObjectType.HABITAT);

                //〜〜〜〜〜　テスト用　〜〜〜〜〜〜
                StageDirectorWithServer.makeMapMiddleObjectLoadEnd = true;
                //〜〜〜〜〜　テスト用　〜〜〜〜〜〜

                yield return null;
            }
        }
        else
        {
            DApiReceiverData.habitatDataLists = new List<HabitatData>();
        }

        //〜〜〜〜〜　テスト用　〜〜〜〜〜〜
        StageDirectorWithServer.makeMapMiddleObjectLoadEnd = true;
        //〜〜〜〜〜　テスト用　〜〜〜〜〜〜
    }
		
    /// <summary>
    /// Builds the fallback evolution temple with master 1, evolution 1 and status 2, placed at
    /// DragonPatch.MapEvolutionTemplePos, with buildBeginDateTime from
    /// DinoDateTime.GetDinosaurPstTime(false). Setting expandVer to 7 makes SettingObject use posX
    /// and posZ as they are, instead of the correction used for older data. It also sets the shared
    /// list to a new empty list, which MakeMap then replaces with a list holding the returned data.
    /// </summary>
    private EvolutionTempleData InitEvolutionTempleData()
    {
        DApiReceiverData.evolutionTempleDataLists = new List<EvolutionTempleData>();

        EvolutionTempleData cData = new EvolutionTempleData
        {
            posX = DragonPatch.MapEvolutionTemplePos.x,
            posZ = DragonPatch.MapEvolutionTemplePos.z,
            masterId = 1,
            expandVer = 7,
            status = 2,
            buildBeginDateTime = DinoDateTime.GetDinosaurPstTime(false),
            evolution = 1
        };

        return cData;
    }
		
    /// <summary>
    /// オブジェクトを生成する
    /// </summary>
    private void CreateObject(MapObjectData data, MapData.ObjectType objectType)
    {
        // A null entry is skipped silently, so callers can pass list items without checking them.
        if (data == null)
        {
            return;
        }

        GameObject cBuildingObj;
        // The resource path is built up by appending: an obstacle becomes
        // "Prefab/Obstacle/FriendObstacleBase" when IsPlayer() is false and
        // "Prefab/Obstacle/ObstacleBase" otherwise.
        string path = "Prefab/";
		string pathGraphic = null;

        // オブジェクト生成
        try
        {
            // Types with no case create nothing and log nothing; PATH shares the DECORATION
            // branch.
            switch (objectType)
            {
                case MapData.ObjectType.OBSTACLE:
                    path += "Obstacle/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "ObstacleBase";
				// Master lists are indexed from 0 while masterId starts at 1, so masterId 3 reads
				// the master at index 2.
				pathGraphic = DApiReceiverData.masterObstacleLists[data.masterId - 1].prefabPath;
				cBuildingObj = SettingObject(path, pathGraphic, data);
					// GetComponentInChildren<Obstacle> also matches subclasses such as
					// FriendObstacle, so one Init call serves whichever variant the prefab
					// carries.
					Obstacle cScript = cBuildingObj.GetComponentInChildren<Obstacle>();
                    cScript.Init(ref data);
                    break;

                // The branch is chosen by the master's mode, not by the objectType passed in. A
                // PATH request whose master has mode 0 still builds a DecorationBase object, and a
                // DECORATION request with any other mode builds a PathBase.
                case MapData.ObjectType.DECORATION:
                case MapData.ObjectType.PATH:
                    // MasterDecorationのmodeステータスを見て通路か装飾か判定する
					if (DApiReceiverData.masterDecorationLists[data.masterId - 1].mode == 0)
                    {
                        // 0なら装飾
                        path += "Decoration/";
                        if (!CurrentPlayer.IsPlayer())
                        {
                            path += "Friend";
                        }
                        path += "DecorationBase";
						pathGraphic = DApiReceiverData.masterDecorationLists[data.masterId - 1].prefabPath;
						cBuildingObj = SettingObject(path, pathGraphic, data);
						CDecoration cCScript = cBuildingObj.GetComponentInChildren<CDecoration>();
                        cCScript.Init(ref data);
                    }
                    else
                    {
                        // 1なら通路
                        path += "Decoration/";
                        if (!CurrentPlayer.IsPlayer())
                        {
                            path += "Friend";
                        }
                        path += "PathBase";
						pathGraphic = DApiReceiverData.masterDecorationLists[data.masterId - 1].prefabPath;
						cBuildingObj = SettingObject(path, pathGraphic, data);
						CPath cPScript = cBuildingObj.GetComponentInChildren<CPath>();
                        cPScript.Init(ref data);
                    }
                    break;

                case MapData.ObjectType.FOOD_HOUSE:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "FoodHouseBase";
					pathGraphic = DApiReceiverData.masterFoodHouseLists[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					FoodHouse cFScript = cBuildingObj.GetComponentInChildren<FoodHouse>();
                    cFScript.Init(ref data);
                    break;

                case MapData.ObjectType.COIN_POT:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "CoinPotBase";
					pathGraphic = DApiReceiverData.masterCoinPotLists[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					CoinPot cCScript2 = cBuildingObj.GetComponentInChildren<CoinPot>();
                    cCScript2.Init(ref data);
                    break;

                case MapData.ObjectType.NEST:
				// 巣
				path += "Factory/";
				if (!CurrentPlayer.IsPlayer())
				{
					path += "Friend";
				}
				path += "NestBase";
				pathGraphic = DApiReceiverData.masterNestLists [data.masterId - 1].prefabPath;
				cBuildingObj = SettingObject(path, pathGraphic, data);
				Nest cNScript = cBuildingObj.GetComponentInChildren<Nest> ();
				cNScript.Init(ref data);
                    break;
                
                case MapData.ObjectType.HABITAT:
                    path += "Habitat/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "HabitatBase";
					pathGraphic = DApiReceiverData.masterHabitatLists[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					Habitat cHScript = cBuildingObj.GetComponentInChildren<Habitat>();
                    cHScript.Init(ref data);
                    break;
                    
                case MapData.ObjectType.LAB:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "LabBase";
					pathGraphic = DApiReceiverData.masterLabLists[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					Lab cLScript = cBuildingObj.GetComponentInChildren<Lab>();
                    cLScript.Init(ref data);
                    break;
                    
                case MapData.ObjectType.JEWEL_MINE:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "JewelMineBase";
					pathGraphic = DApiReceiverData.masterJewelMineLists[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					JewelMine cJScript = cBuildingObj.GetComponentInChildren<JewelMine>();
                    cJScript.Init(ref data);
                    break;
                
                case MapData.ObjectType.STORAGE:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "StorageBase";
					pathGraphic = DApiReceiverData.masterStorages[data.masterId - 1].prefabPath;
					// Every master storage is logged as a warning each time one storage is
					// created, so 3 storages with 5 masters give 15 warnings.
					foreach (MasterStorage master in DApiReceiverData.masterStorages) {
						DebugPlayMode.LogWarning (master.name+":"+master.prefabPath+":"+master.info);
					}
					cBuildingObj = SettingObject(path, pathGraphic, data);
					Storage cTScript = cBuildingObj.GetComponentInChildren<Storage>();
                    cTScript.Init(ref data);
                    break;
                    
                case MapData.ObjectType.EVOLUTION_TEMPLE:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "EvolutionTempleBase";
					pathGraphic = DApiReceiverData.masterEvolutionTemples[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					EvolutionTemple cTeScript = cBuildingObj.GetComponentInChildren<EvolutionTemple>();
                    cTeScript.Init(ref data);
                    break;
                
                case MapData.ObjectType.MAGIC_TEMPLE:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "MagicTempleBase";
					pathGraphic = DApiReceiverData.masterMagicTemples[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					MagicTemple cMScript = cBuildingObj.GetComponentInChildren<MagicTemple>();
                    cMScript.Init(ref data);
                    break;
                    
                case MapData.ObjectType.MELRANOR_MANSION:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "MelranorMansionBase";
					pathGraphic = DApiReceiverData.masterMelranorMansions[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					MelranorMansion cAScript = cBuildingObj.GetComponentInChildren<MelranorMansion>();
                    cAScript.Init(ref data);
                    break;
                    
                case MapData.ObjectType.SEINE_GENERATING:
                    path += "Factory/";
                    if (!CurrentPlayer.IsPlayer())
                    {
                        path += "Friend";
                    }
                    path += "SeineGeneratingFacilityBase";
					pathGraphic = DApiReceiverData.masterSeinegenerations[data.masterId - 1].prefabPath;
					cBuildingObj = SettingObject(path, pathGraphic, data);
					SeineGeneratingFacility cSGFScript = cBuildingObj.GetComponentInChildren<SeineGeneratingFacility>();
                    cSGFScript.Init(ref data);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as a masterId beyond the master list or a missing resource, is
            // logged and swallowed so the calling loop goes on with the next entry. An object
            // instantiated before the throw stays in the scene.
            DebugPlayMode.LogError(ex);
        }
    }

	/// <summary>
	/// Instantiates the base prefab at path and the graphics prefab at graphicsPath, nests the
	/// graphics under the base's GraphicRoot child, puts the base under the stage director and sets
	/// its local position from data. If Resources.Load returns null, Instantiate throws, and
	/// CreateObject catches it.
	/// </summary>
	private GameObject SettingObject(string path, string graphicsPath, MapObjectData data)
    {
        // 生成
        GameObject cBuildingObj = Instantiate(Resources.Load(path)) as GameObject;

		// デリケートオブジェクトは生成したグラフィックを子要素に有する
		// ので、生成の際にここで子オブジェクトとしてグラフィックを生成する
		GameObject cGraphicsObj = Instantiate(Resources.Load(graphicsPath)) as GameObject;
		// Assigning transform.parent keeps the world pose, which is why the local position,
		// rotation and scale are reset to identity afterwards. The base prefab needs a direct
		// child named GraphicRoot for this lookup.
		cGraphicsObj.transform.parent = cBuildingObj.transform.Find("GraphicRoot");

		cGraphicsObj.name = "graphics";
		// CharPosKeep系のグラフィックオブジェクトの操作（ローカル操作）で必要な情報を再設定
		cGraphicsObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		cGraphicsObj.transform.localRotation = Quaternion.identity;
		cGraphicsObj.transform.localScale = new Vector3 (1f, 1f, 1f);

        // ステージ管理オブジェクトの配下に格納
		cBuildingObj.transform.parent = StageDirectorWithServer.stageDirectorWithServer.transform;

        //// 位置設定（サーバから受け取ったリアル座標からUnity座標に変換して設定)
        if (data.expandVer < 7)
        {
            // Data older than expansion version 7 gets its position from
            // DragonPatch.MapObjectCorrection.
            cBuildingObj.transform.localPosition = DragonPatch.MapObjectCorrection(data);
        }
        else
        {
            // From version 7 on, posX and posZ are used directly with y at 0, so posX 12.5 and
            // posZ -3 give local position (12.5, 0, -3) under the stage director.
            cBuildingObj.transform.localPosition = new Vector3((float)data.posX, 0, (float)data.posZ);
        }

        return cBuildingObj;
    }

    /// <summary>
    /// Holds only the latest callback, so a second request made before the first reply arrives
    /// makes both replies report to the newer callback.
    /// </summary>
    private Action<bool> appendExpandObstableDataServerResult = null;

    /// <summary>
    /// 拡張した置物のサーバーから取得データを生成する
    /// </summary>
    public IEnumerator AppendExpandObstableDataServer(int expand, Action<bool> act)
    {
        appendExpandObstableDataServerResult = act;

        // A new DApiAccess component is added to this object for each request and told to report
        // back to this object through the method named GetMasterInitMapInfohReceiver.
        DApiAccess cAccess = this.gameObject.AddComponent<DApiAccess>();
        cAccess.SetSendMsg(this.gameObject, "GetMasterInitMapInfohReceiver");

        // The request asks for the next expansion, so expand 2 fetches the initial map info for 3.
        yield return this.StartCoroutineAsync(cAccess.GetMasterInitMapInfo(expand + 1));
    }

    /// <summary>
    /// マスターマップ初期情報API返信コールバック
    /// </summary>
    /// <param name="p">コールバックパラメータ</param>
    private void GetMasterInitMapInfohReceiver(DApiAccessResult p)
    {
        //通信失敗
        if (p.code != DApiAccessResult.EnumResult.RECEV_OK)
        {
            // On any failure code the callback gets false and nothing is created.
            appendExpandObstableDataServerResult(false);
            return;
        }

        Dictionary<string, object> cData = (Dictionary<string, object>)p.apiObjData;

        // An empty dictionary or a null mapObstacleData entry leaves this null, which
        // AppendExpandObstableData reports as failure.
        List<ObstacleData> cObstacleDatas = null;

        //置物
        if (cData.Count > 0 && cData["mapObstacleData"] != null)
        {
            cObstacleDatas = (List<ObstacleData>)cData["mapObstacleData"];
        }

        AppendExpandObstableData(cObstacleDatas);
    }

    /// <summary>
    /// Creates each obstacle from the reply, appends it to DApiReceiverData.obstacleDataLists
    /// (which MakeMap makes non-null), then reports true. An empty list still reports true with
    /// nothing added.
    /// </summary>
    private void AppendExpandObstableData(List<ObstacleData> ObstacleDatas)
    {
        //エラー処理
        if (ObstacleDatas == null)
        {
            appendExpandObstableDataServerResult(false);
            return;
        }

        //プレイヤーが登録した置物オブジェクトの生成
        foreach (ObstacleData obj in ObstacleDatas)
        {
            //データクラスからオブジェクト生成
            this.CreateObject(obj, MapData.ObjectType.OBSTACLE);

            // Appending after creation keeps the shared list in step with the placed obstacles,
            // and that includes an obstacle whose creation failed and was only logged.
            DApiReceiverData.obstacleDataLists.Add(obj);
        }

        appendExpandObstableDataServerResult(true);
    }
}
