using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib; 


namespace DinosaurLib
{
	/// <summary>
	/// Loads a texture from a downloaded asset bundle and shows it on the scene object named
	/// "Cube".
	/// </summary>
	public class InstantiateResourceSample : MonoBehaviour {
		AssetBundle assetBundle;
		WWW download;
		UnityEngine.Object instanced = null;
		// Use this for initialization
		void Start () {	
		}
		
		// Update is called once per frame
		void Update () {	
		}
		
		void OnGUI () {
			if (download != null) {
			}
		}
		
		IEnumerator StartDownload (string url, AssetBundleItem assetItem) {
			
			// Only mobile players use the cache; elsewhere the bundle is downloaded fresh each
			// time.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				// The WWW class offers a built-in caching mechanism for asset bundles
				// The version can be changed to force a fresh copy of the file to be downloaded
				
				download = WWW.LoadFromCacheOrDownload (url, assetItem.version);
			} else {
				download = new WWW(url);
			}
			
			DebugPlayMode.Log ("asset url:" + url);
			
			yield return download;
			
			// Read only after the yield, once the download has finished.
			assetBundle = download.assetBundle;

			
			// Checking for nulls here!
			if(assetBundle != null)
			{
				if(assetBundle.mainAsset != null)
				{
					// The material comes from Resources, and the cube must exist under the exact
					// name "Cube" for the Find below.
					Material mat = Resources.Load (assetItem.materialPath) as Material;
					// The main asset is cast with as, so a non-texture bundle assigns a null
					// texture.
					Texture2D texture = assetBundle.mainAsset as Texture2D;
					DebugPlayMode.Log ("gazo data");
					mat.mainTexture = texture;
				
					GameObject cube = GameObject.Find ("Cube");
					cube.GetComponent<Renderer>().material = mat;
					cube.SetActive(true);
				}
				else
				{
					DebugPlayMode.Log ("Couldnt load resource");
				}
			}
		}
	}
}
