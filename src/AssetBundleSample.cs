using UnityEngine;
using System.Collections;

public class AssetBundleSample : MonoBehaviour {

    private AssetBundle m_commonAB;

    private Object[] m_commonObj;
    private Object m_objA;
    private Object m_objB;
    private Object m_objC;

    private string url1 = "http://localhost/sample/unity_asset/chr001_1st_ssa.unity3d";
    private string url2 = "http://localhost/sample/unity_asset/chr002_1st_ssa.unity3d";
    private string urlBase = "http://localhost/sample/unity_asset/";

    IEnumerator Start()
    {
        // Clearing the cache first means the version-0 request below cannot be met from an earlier
        // cached copy, so it downloads again.
        Caching.CleanCache();

        StartCoroutine(downLoad4());
        yield return null;
    }

    IEnumerator downLoad(string url, string name)
    {
        yield return null;
    }

    IEnumerator downLoad2()
    {
        yield return null;
    }

    IEnumerator downLoad3()
    {
        yield return null;
    }

    IEnumerator downLoad4()
    {
        WWW loader = WWW.LoadFromCacheOrDownload(urlBase + "common.unity3d", 0);
        while (!loader.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }



    void Update()
    {

    }

}
