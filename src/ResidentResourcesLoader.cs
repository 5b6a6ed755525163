/*
 * Loads each named prefab from Resources one after another, keeps the loaded assets in a list, and
 * logs each load time. DontDestroyOnLoad keeps the object, and the list, across scene changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 常駐リソースを事前読み込みするクラス
/// </summary>
public class ResidentResourcesLoader : MonoBehaviour
{
    [SerializeField]
    private List<string> resourceNameList; //読み込むリソースの名前

    private List<Object> cechedResourceList;//読み込んだ後のリソースキャッシュ。

    // Use this for initialization
    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        cechedResourceList = new List<Object>();
        for (int i = 0; i < resourceNameList.Count; ++i)
        {
            //	空データチェック
            if( string.IsNullOrEmpty(resourceNameList[i]) )
            {
                // Null or empty names are skipped.
                continue;
            }

            float loadTime = Time.realtimeSinceStartup;
            
            ResourceRequest request = Resources.LoadAsync<GameObject>(resourceNameList[i]);
            if(request == null)
            {
                // A null request ends the whole coroutine, so later names are not loaded.
                yield break;
            }
            yield return request;

            loadTime = Time.realtimeSinceStartup - loadTime;

            cechedResourceList.Add(request.asset);

            DebugPlayMode.Log(string.Format("Load resident resource : {0}, LoadTime = {1}", resourceNameList[i], loadTime));
        }
    }
}
