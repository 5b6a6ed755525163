/*
 * Loads textures from versioned asset bundles and puts them on materials loaded from Resources.
 * AssetBundleItem describes one bundle: its id, version, file name and material path. Its
 * isLoading and assetData arrays hold one slot per dinosaur number. AssetBundleSetting looks items
 * up by id in a static list. SetAssetbundleItem downloads a slot through the cache and sets the
 * bundle's main texture on the material. RemoveAssetbundleItem unloads a slot. Both skip dinosaur
 * numbers above 98 and the numbers 95 and 97.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;
using System.Collections.Generic;

namespace DinosaurLib
{
	/// <summary>
	/// アセットバンドルにして読み込むアイテムのリスト
	/// </summary>
	[System.Serializable]
	public class AssetBundleItem
	{
		public EnumItemId id;
		public int		  version;
		public	string	  resourcesPath;
		public  string	  materialPath;
		public	string	  fileName;
		public	bool	  allUsed;
		//恐竜毎（配列の長さ）の場合はループさせるので、+1をしておく
		public	bool []		isLoading;	
		/// <summary>
		/// A non-null slot means that bundle is loaded. isLoading runs parallel to it and marks a
		/// download in progress.
		/// </summary>
		public  AssetBundle[]	assetData;



		public AssetBundleItem(EnumItemId id,int version,string resourcesPath, string materialPath, string fileName,bool allUsed)
		{
			this.id				= id;
			this.resourcesPath	= resourcesPath;
			this.materialPath	= materialPath;
			this.fileName		= fileName;
			this.allUsed		= allUsed;
			this.version		= version;
			// For example, 60 dinosaur masters give 61 slots, indexes 0 to 60. The master list
			// must be loaded before an item is made in play mode.
			if(id == EnumItemId.DINOSAUR || id == EnumItemId.DINOSAUR_RGBA)
			{
				//サーバーから情報取得前に開始させてしまったので、その場合はデフォルトの数を入れておく
				if(Application.isPlaying)
				{
					isLoading 		= new bool[DinosaurLib.DApiReceiverData.dinosaurMasters.Length+1];
					assetData		= new AssetBundle[DinosaurLib.DApiReceiverData.dinosaurMasters.Length+1]; 
				}
				else
				{
					// Outside play mode there is no server data, so a fixed 100 slots is used.
					isLoading 		= new bool[100];
					assetData		= new AssetBundle[100]; 
				}
			}
			else
			{
				// Non-dinosaur items have only slot 0, so callers use the default dinosaurNo of 0.
				isLoading 		= new bool[1];
				assetData		= new AssetBundle[1]; 
			}
		}
	}

	public class AssetBundleSetting
	{
		static AssetBundleItem [] assetBundleItems = new AssetBundleItem [0]; 
		static string atlasFolderPath = "Assets/AssetBundleResources/Image/Atlas/";
        /// <summary>
        /// Dinosaur numbers above this limit are never loaded or unloaded from bundles.
        /// </summary>
        private const int ASSET_DINOSUAR_NO = 98;


        public static string GetAssetBundleURL(EnumItemId id)
		{
			string retValue = string.Empty;
			foreach(var data in assetBundleItems)
			{
				if(data.id == id)
				{
					break;
				}
			}
			return retValue;
		}

		public static AssetBundleItem [] GetAllAssetBundleItemLists()
		{
			return assetBundleItems;
		}

		public static AssetBundleItem GetAssetBundleItem(EnumItemId id)
		{
			// Returns null when no item has this id.
			AssetBundleItem retValue = null;
			foreach(var data in assetBundleItems)
			{
				if(data.id == id)
				{
					retValue = data;
					break;
				}
			}
			return retValue;
		}
		public static IEnumerator SetAssetbundleItem(EnumItemId id,bool init = false,int dinosaurNo = 0)
		{
            if (dinosaurNo > ASSET_DINOSUAR_NO)
            {
                yield break;
            }
            //おばけ昇華後の立ち絵はリソースロードする
            if (dinosaurNo == 95 || dinosaurNo == 97)
            {
                yield break;
            }

			string filePath =  string.Empty;
            
			AssetBundleItem asset = null;
			foreach(var data in assetBundleItems)
			{
				if(data.id == id)
				{
					asset = data;
					Material assetMaterial = null;
					// A bundle that is already loaded is not downloaded again; its texture is only
					// set on the material once more.
					if(asset.assetData[dinosaurNo])
					{
						DebugPlayMode.LogWarning(asset.fileName + "Already loaded");
						assetMaterial = null;
						if(data.id == EnumItemId.DINOSAUR || data.id == EnumItemId.DINOSAUR_RGBA)
						{
							// materialPath is a format string. Dinosaur number 12 fills it in as
							// 12, and the first non-null shared material on the loaded prefab's
							// Renderer is the target.
							GameObject materialData = Resources.Load (string.Format (asset.materialPath, dinosaurNo)) as GameObject;
							for(int i=0; i<materialData.GetComponent<Renderer>()
							    .sharedMaterials.Length; i++)
							{
								if(materialData.GetComponent<Renderer>().sharedMaterials[i])
								{
									assetMaterial = materialData.GetComponent<Renderer>()
										.sharedMaterials[i];
									break;
								}
							}
						}
						else
						{
							assetMaterial = Resources.Load (asset.materialPath) as Material;
						}
						assetMaterial.mainTexture = 
							asset.assetData[dinosaurNo].mainAsset as Texture2D;
						yield break;
					}
					// A second call for a slot that is still downloading returns at once; it does
					// not wait for the first to finish.
					if(data.isLoading[dinosaurNo])
					{
						yield break;
					}
					// Set before the first yield so that calls made during the download see it.
					data.isLoading[dinosaurNo] = true;
					WWW assetData;
					if(data.id == EnumItemId.DINOSAUR || data.id == EnumItemId.DINOSAUR_RGBA)
					{
						//恐竜情報の場合は、文字をフォーマット
						assetData = 
							WWW.LoadFromCacheOrDownload(filePath + string.Format(asset.fileName, dinosaurNo),asset.version);
					}
					else
					{
						assetData = 
							WWW.LoadFromCacheOrDownload(filePath + asset.fileName,asset.version);
					}
					// Suspends until the download or the cache read finishes.
					yield return assetData;
					if(!string.IsNullOrEmpty(assetData.error) || assetData.assetBundle == null)
					{
						// The flag is cleared on failure so that a later call can try again.
						assetData.Dispose();
						data.isLoading[dinosaurNo] = false;
						yield break;
					}
					//特定の恐竜データ以下はすべての場面で使用するので、初期化で何度も確認しないようにする
					if(init && !data.allUsed)
					{
						// During init, bundles not marked allUsed are only brought into the
						// version cache by LoadFromCacheOrDownload and then let go.
						assetData.Dispose();
						assetData = null;
						data.isLoading[dinosaurNo] = false;
						yield break;
					}
					assetMaterial = null;
					if(data.id == EnumItemId.DINOSAUR || data.id == EnumItemId.DINOSAUR_RGBA)
					{
						GameObject materialData = Resources.Load (string.Format (asset.materialPath, dinosaurNo)) as GameObject;
						for(int i=0; i<materialData.GetComponent<Renderer>()
						    .sharedMaterials.Length; i++)
						{
							if(materialData.GetComponent<Renderer>().sharedMaterials[i])
							{
								assetMaterial = materialData.GetComponent<Renderer>()
									.sharedMaterials[i];
								break;
							}
						}
					}
					else
					{
						assetMaterial = Resources.Load (asset.materialPath) as Material;
					}
                    
					// Writing to a shared material changes every renderer that uses it.
					assetMaterial.mainTexture = 
						assetData.assetBundle.mainAsset as Texture2D;
					// The bundle is stored so that later calls reuse it and RemoveAssetbundleItem
					// can unload it. The loading flag is cleared last.
					data.assetData[dinosaurNo] = assetData.assetBundle;
					data.isLoading[dinosaurNo] = false;
					yield break;
				}
			}
		}

		public static void RemoveAssetbundleItem(EnumItemId id,int dinosaurNo = 0)
		{
            if (dinosaurNo > ASSET_DINOSUAR_NO)
            {
                return;
            }
            //おばけ昇華後の立ち絵はリソースロードする
            if (dinosaurNo == 95 || dinosaurNo == 97)
            {
                return;
            }
            AssetBundleItem asset = null;
			foreach(var data in assetBundleItems)
			{
				if(data.id == id)
				{
					asset = data;
					if(asset.assetData[dinosaurNo])
					{
						// Unload(true) also destroys objects loaded from the bundle, including the
						// texture set on the material.
						asset.assetData[dinosaurNo].Unload(true);
						asset.assetData[dinosaurNo] = null;
                        DebugPlayMode.Log(asset.fileName + ": unload");
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Plain holder for battle multipliers and split counts. Nothing here checks or fills them in.
	/// </summary>
	public class BattleSettingInfo
	{
		/// <summary>
		/// バトルクリティカル発生率倍率
		/// </summary>
		public float battleCriticalRate{ get; set; }
		/// <summary>
		/// バトルクリティカル倍率
		/// </summary>
		public float battleCriticalAttack{ get; set; }
		/// <summary>
		/// バトルコンボ攻撃倍率
		/// </summary>
		public float battleComboAttack{ get; set; }
		/// <summary>
		/// バトル恐竜分裂回数
		/// </summary>
		public int[] battleRealAmount{ get; set; }
		/// <summary>
		/// バトル恐竜分裂回数表示用
		/// </summary>
		public int[] battleShowAmount{ get; set; }
	}
}
