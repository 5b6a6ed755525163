/*
 * Holds fixed offsets for map placement and moves a map object's stored position between layout
 * versions. MapObjectCorrection applies each version step whose threshold is above the object's
 * expandVer. It writes the shifted coordinates and the new version back into the MapObjectData it
 * is given. It returns the resulting position with y set to 0.
 */
using UnityEngine;
using DinosaurLib;
/// <summary>
/// 各地域に正しく表示されるために変更したものなどを格納していくクラス
/// </summary>
public class DragonPatch
{
    /// <summary>
    /// 各地域でモンスターの調整によりバージョン0の時
    /// MasterDataから計算した配置場所を上書きしに来る
    /// 書き換えなければマップに吸い込まれて消える
    /// </summary>
    public static readonly Vector3 MapIslandCorrectionV4toV5 = new Vector3(1.4f, 0.0f, -16.36f);
    public static readonly Vector3 MapIslandCorrectionV5toV7 = new Vector3(-5.66f, 0.0f, -5.67f);
    /// <summary>
    /// 各島のサイズなどを修正するために使用
    /// 実行時はそのまま渡す
    /// </summary>
    //通常島
    public static readonly Vector3 MapIslandPos = new Vector3(-4.3f, 0, -22.1f);
    //進化神殿
    public static readonly Vector3 MapEvolutionTemplePos = new Vector3(-1.8f, 0, -21.3f);
    //ギルド島
    public static readonly Vector3 MapGuildPos = new Vector3(-38.1f, 0, -40.7f);
    //スペシャルクエスト島
    public static readonly Vector3 MapPortalPos = new Vector3(-31.73f, 0, -29.81f);

    /// <summary>
    /// DinosaurMasterMapObjectを実行時マップ上に表示する際、地域の土地整えをした忘れ防止をしたパッチを作る必要
    /// あるバージョンを渡して書き換えの必要がある時は、書き換えて補正後の位置を返す
    /// </summary>
    /// <param name="mapData"></param>
    /// <returns></returns>
    //マスターデータから取得して島からずれたやつを戻すやつ
    public static Vector3 MapObjectCorrection(MapObjectData mapData)
    {
        Vector3 posit = new Vector3((float)mapData.posX, 0, (float)mapData.posZ);

        //V4->V5
        if (mapData.expandVer < 5)
        {
            // The steps are cumulative: an object at version 4 with posX 10 and posZ 20 moves to
            // (11.4, 3.64) and is marked 5. The next block then moves it to (5.74, -2.03) and
            // marks it 7.
            posit = new Vector3((float)mapData.posX + DragonPatch.MapIslandCorrectionV4toV5.x,
                                            0f,
                                            (float)mapData.posZ + DragonPatch.MapIslandCorrectionV4toV5.z);
            mapData.expandVer = 5;
            //ついでに書き換えておく
            mapData.posX += DragonPatch.MapIslandCorrectionV4toV5.x;
            mapData.posZ += DragonPatch.MapIslandCorrectionV4toV5.z;
        }
        
        //V5->V7
        if(mapData.expandVer < 7)
        {
            posit = new Vector3((float)mapData.posX + DragonPatch.MapIslandCorrectionV5toV7.x,
                                            0f,
                                            (float)mapData.posZ + DragonPatch.MapIslandCorrectionV5toV7.z);
            mapData.expandVer = 7;
            //ついでに書き換えておく
            mapData.posX += DragonPatch.MapIslandCorrectionV5toV7.x;
            mapData.posZ += DragonPatch.MapIslandCorrectionV5toV7.z;
        }

        // Because mapData is rewritten to version 7, a repeat call returns the stored position
        // unchanged, as it does for any object already at 7 or above.
        return posit;
    }
}
