/*
 * Two buttons start coroutines: one runs FacebookTest.GetFriendsList, the other walks
 * FacebookTest.data.data, which must already be filled, pausing a second per entry before loading
 * its picture into tex.
 */
using UnityEngine;
using System.Collections;

public class ImageDownloadTest : MonoBehaviour
{
	public GUITexture tex ;

	void OnGUI()
	{
		// リストの取得
		if(GUI.Button(new Rect(0,0,120,20), "GetList"))
		{
			StartCoroutine(FacebookTest.GetFriendsList());
		}
		// 取得したリストからロープで画像を取得
		if(GUI.Button(new Rect(0,20,120,20), "Start Roop"))
		{
			StartCoroutine(Roop());
		}

	}

	IEnumerator Roop()
	{
		// The count is read once, so entries added later are skipped.
		int maxCount = FacebookTest.data.data.Count ;
		for(int i=0 ;i<maxCount ;++i)
		{
			yield return new WaitForSeconds(1f);
			DebugPlayMode.Log("Now Processing: " + FacebookTest.data.data[i].name );
			// Waiting on the nested coroutine keeps one download at a time.
			yield return StartCoroutine(changeImage(FacebookTest.data.data[i].picture.data.url));
		}
	}
	
	IEnumerator changeImage(string url)
	{
		DebugPlayMode.Log("URL: " + url);
		WWW www = new WWW(url);
		yield return www ;
		// The texture is set only after the download completes.
		tex.texture = www.texture;
	}
}
