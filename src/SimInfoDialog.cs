/*
 * Shows the shop info dialog for one map object. Initalize fills the name, description and extra
 * info rows according to the exact runtime type of the master record, then MakeObject instantiates
 * a preview under _spownPoint and places and scales it by type and id. After the preview exists,
 * nest previews are emptied of eggs and progress bars. Any UIPanel on the preview's children is
 * then moved to an explicit render queue above this dialog's panel. GetImage supplies the sprite
 * that decoration previews are sized from.
 */
using DinosaurLib;
using UnityEngine;
using System;

public class SimInfoDialog : ShopInfoDialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/SimInfoDialog";

	[SerializeField]
  private MasterMapObject _select;

	[SerializeField]
	private Transform _spownPoint;
	/// <summary>
	/// Starting render queue of this dialog's UIPanel, captured in Initalize and used as the base
	/// for the preview panels.
	/// </summary>
	private int _rendererQ;
	
	public void Initalize(MasterMapObject select, int objectLevel)
	{
		_select = select;
		//①sprite名称
		//②詳細
		//③追加情報

		//MasterDataのRead時にテキスト化しているので直接通す
		limit.enabled = false;
		string spriteName = string.Empty;

    SetAnchorCamera(Page_Kind.MAIN);
		itemName.text = select.name;
		_info.text = select.info;

		_rendererQ = this.gameObject.GetComponent<UIPanel>().startingRenderQueue;

		// Types are compared exactly with GetType, so a subclass of any of these master types
		// falls through to the final else branch.
		if (select.GetType() == typeof(MasterHabitat))
		{
			MasterHabitat tempMaster = (MasterHabitat)_select;
			topAddInfoTitle.text = Localization.Get("MaxCapacity");
			bottomAddInfoTitle.text = Localization.Get("MaxCoin");
			topAddInfoLabel.text = string.Empty + tempMaster.dinosaurCapacity;
			// Coin capacity gets group separators from the current culture, for example 12345
			// becomes 12,345 and 0 stays 0.
			bottomAddInfolabel.text = string.Format("{0:#,0}", tempMaster.coinCapacity);
			SetAttributeIcon((SortUI.DINOSAUR_ATTRIBUTE)tempMaster.allowDinosaurAttributeId);
			topAddInfoIcon.spriteName = "Icon_Sim_Shop_Capacity";
			spriteName = string.Format(ShopItem.SPRITE_PREFIX[5], _select.id);
		}
		else if (select.GetType() == typeof(MasterFoodHouse))
		{
			spriteName = string.Format(ShopItem.SPRITE_PREFIX[7], _select.id);
			delCapacityInfo();
			// Only food houses show the limit label, as owned food houses over the cap for the
			// player's level. CalcLv is 1-based and the limit list 0-based, so level 3 reads entry
			// 2.
			limit.enabled = true;
			var plv = DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];
			limit.text = string.Format("{0}/{1}", DApiReceiverData.foodHouseDataLists.Count, plv.foodHouseLimit);
		}
		else if (select.GetType()==typeof(MasterBreedingCave))
		{
			spriteName = ShopItem.SPRITE_PREFIX[8];
			delCapacityInfo();
		}
		else if (select.GetType()==typeof(MasterNest))
		{
			spriteName = ShopItem.SPRITE_PREFIX[8];
			delCapacityInfo();
		}
		else if(select.GetType() == typeof(MasterMagicTemple))
		{
			MasterMagicTemple tempMaster = (MasterMagicTemple)_select;
			topAddInfoTitle.text = Localization.Get("CapDragonLv");
			topAddInfoLabel.text = "Lv" + tempMaster.releaseDragonLv;
			SetAttributeIcon((SortUI.DINOSAUR_ATTRIBUTE)tempMaster.dinosaurAttributeId);
			topAddInfoAttributeIcon.spriteName = string.Format("Icon_Cmm_BigElement{0}", tempMaster.dinosaurAttributeId);
			topAddInfoAttributeIcon.gameObject.SetActive(true);
			topAddInfoIcon.gameObject.SetActive(false);
			topAddInfoAttributeIcon.MakePixelPerfect();
			
			// Destroying the parent of the bottom title removes the whole bottom info row for
			// magic temples.
			GameObject.Destroy(bottomAddInfoTitle.transform.parent.gameObject);
			
			// The grade follows the localized ShrineTitleLv text inside parentheses after the
			// name, so grade 2 ends the name with that text and 2 in brackets.
			itemName.text += "(" + Localization.Get("ShrineTitleLv") + tempMaster.grade + ")";
		}
		else
		{
			delCapacityInfo();
		}


		////////オブジェクトの作成ver2
		GameObject made = MakeObject(select, objectLevel);

		if (select.GetType() == typeof(MasterNest))
		{
			// Nest previews show the first nest master's description, and select.id drives both
			// the egg slots and the stand: id 3 clears slots 0, 1 and 2 with SetEggs(i, 0) and
			// calls SetStand(3).
			_info.text = DApiReceiverData.masterNestLists[0].info;
			NestEggPoint save = made.GetComponent<NestEggPoint>();
			for (int i = 0; i < select.id; i++)
			{
				save.SetEggs(i,0);
			}
			save.SetStand(select.id);
			foreach (Unity2DProgressBar bar in save.progressBar)
			{
				bar.gameObject.SetActive(false);
			}
		}

		if (made != null)
		{
			// Each child panel gets an explicit queue starting 100 above the dialog's starting
			// queue, so with a dialog queue of 3000 the preview panels start at 3100 and draw
			// after it.
			GameObject[] madeObjectChildlen = made.GetChildren(false);
			foreach (GameObject child in madeObjectChildlen)
			{
				UIPanel tempBackGroundPanel = child.GetComponent<UIPanel>();
				if (tempBackGroundPanel != null)
				{
					tempBackGroundPanel.renderQueue = UIPanel.RenderQueue.Explicit;
					tempBackGroundPanel.startingRenderQueue = _rendererQ + 100;
				}
			}
		}
    
	}

	

	/// <summary>
	/// Builds the preview for master under _spownPoint and returns it. Each branch sets parent,
	/// rotation, local position and scale in its own way, and every branch except researched food
	/// houses instantiates master.prefabPath from Resources.
	/// </summary>
	private GameObject MakeObject(MasterMapObject master,int level = 0)
	{
		GameObject madeObject;
		if (master.GetType() == typeof(MasterFoodHouse))
		{
			FoodHouseData data = new FoodHouseData() {masterId=master.id, research=level};
			// When CheckResearch fails for this level the plain prefab is used; otherwise
			// MakeFoodHouseGraphics builds the graphics for that research level.
			if (!FoodHouse.CheckResearch(data)) {
				string prefabname = master.prefabPath;
				madeObject = Instantiate(Resources.Load(prefabname)) as GameObject;
			} else {
				madeObject = FoodHouse.MakeFoodHouseGraphics((DinosaurLib.MasterFoodHouse)master, level);
			}
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localPosition = new Vector3(0f,0f,0f);
			// Scale is the inverse of the footprint size, so a squareSize of 4 gives 0.25 and a
			// squareSize of 2 gives 0.5.
			float scale = (1f / (float)master.squareSize);
			madeObject.transform.localScale = new Vector3( scale, scale, scale);

			// Crops are searched under this whole dialog, not only under the new preview, and
			// every one found is destroyed.
			Crop[] objs = transform.GetComponentsInChildren<Crop>();
			for(int i=0; i < objs.Length; i++)
			{
				Destroy( objs[i].gameObject);
			}

		}
		
		else if (master.GetType()==typeof(MasterBreedingCave))
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate(Resources.Load(prefabname)) as GameObject;
			
			//生成するオブジェクトの配置を決める
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localPosition = new Vector3(0f,32f,0f);
			float scale = 1f/4f;
			madeObject.transform.localScale = new Vector3( scale, scale, scale);
			
    //PrefabからだとPrefabまでPathが通っているのでこの表記
			Destroy( madeObject.gameObject.transform.Find("Panel/stand/map/Panel/water0").gameObject);
			// Like the water0 path above, this path must exist in the cave prefab, because Find
			// returns null for a missing path and the .gameObject access then throws.
			Destroy( madeObject.gameObject.transform.Find("Panel/stand/map/Panel/water1").gameObject);
			
			// This branch and the evolution temple call the converter without a null check, so
			// those prefabs need a Unity2dSpriteConverter among their children.
			Unity2dSpriteConverter converter = madeObject.GetComponentInChildren<Unity2dSpriteConverter>();
			converter.ChangeUiSpriteFromSpriteRenderer();
			
		}
		else if (master.GetType()==typeof(MasterNest))
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate( Resources.Load(prefabname)) as GameObject;
      
			//生成するオブジェクトの配置を決める
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localPosition = new Vector3(0f,11f,0f);
			float scale = 1f/4f;
			madeObject.transform.localScale = new Vector3( scale, scale, scale);
			
		}
		else if (master.GetType()==typeof(MasterHabitat) ||
		         master.GetType()==typeof(MasterDecoration))
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate( Resources.Load(prefabname)) as GameObject;
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localScale = Vector3.one;
			if (master.GetType()==typeof(MasterHabitat))
			{
				//生成するオブジェクトの配置を決める
				madeObject.transform.localPosition = new Vector3(0f,0f,0f);
				// Habitats are scaled by 1/squareSize, then ids 1, 2 and 10 are raised 20 units
				// and id 9 is raised 15; other ids stay at the origin.
				float scale = (1f/(float)master.squareSize);
				madeObject.transform.localScale = new Vector3( scale, scale, scale);
				
				switch(master.id)
				{
					case 1:
					case 2:
						madeObject.transform.localPosition = new Vector3(0f,20f,0f);
						break;
					case 9:
						madeObject.transform.localPosition = new Vector3(0f,15f,0f);
						break;
					case 10:
						madeObject.transform.localPosition = new Vector3(0f,20f,0f);
						break;
				}
				
				Unity2dSpriteConverter converter = madeObject.GetComponentInChildren<Unity2dSpriteConverter>();
				// Unlike the cave and temple branches, a habitat without a converter is allowed
				// here and simply skipped.
				if (converter!=null) converter.ChangeUiSpriteFromSpriteRenderer();
			}
			else
			{
				// Decorations move the spawn point itself down to y -104.4 while keeping x and z,
				// and this change stays on this dialog's _spownPoint.
				_spownPoint.transform.localPosition = new Vector3(_spownPoint.transform.localPosition.x,-104.4f,_spownPoint.transform.localPosition.z);
				
				// Sizing relies on the first atlas sprite GetImage finds; if there is none, child
				// is null and the pivot assignment throws.
				UISprite child = GetImage(madeObject);
				child.pivot = UIWidget.Pivot.Center;
				
				GameObject[] cObjs =  madeObject.GetChildren( false);
				foreach( GameObject cObj in cObjs)
				{
					cObj.transform.localScale = Vector3.one;
					cObj.transform.localPosition = Vector3.zero;
				}
				madeObject.transform.localPosition = new Vector3(0f,0f,0f);
				UISprite setSprite = _spownPoint.transform.parent.gameObject.GetComponent<UISprite>();
				// Ids 1 to 10 use fixed offsets and sprite scales, and id 7 keeps y at 0 and only
				// shrinks the sprite.
				switch(master.id)
				{
					case 1:
					case 2:
						madeObject.transform.localPosition = new Vector3(0f,56f,0f);
						break;
					case 3:
						madeObject.transform.localPosition = new Vector3(0f,9f,0f);
						child.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
						break;
					case 4:
						madeObject.transform.localPosition = new Vector3(0f,40f,0f);
						child.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
						break;
					case 5:
						madeObject.transform.localPosition = new Vector3(0f,10f,0f);
						child.gameObject.transform.localScale = new Vector3(0.55f,0.55f,0.55f);
						break;
					case 6:
						madeObject.transform.localPosition = new Vector3(0f,12f,0f);
						child.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
						break;
					case 7:
						child.gameObject.transform.localScale = new Vector3(0.95f,0.95f,0.95f);
						break;
					case 8:
						madeObject.transform.localPosition = new Vector3(0f,16f,0f);
						child.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
						break;
					case 9:
						madeObject.transform.localPosition = new Vector3(0f,34f,0f);
						child.gameObject.transform.localScale = new Vector3(0.52f,0.52f,0.52f);
						break;
					case 10:
						madeObject.transform.localPosition = new Vector3(0f,16f,0f);
						child.gameObject.transform.localScale = new Vector3(0.9f,0.9f,0.9f);
						break;
					default:
						UISpriteData tempSpriteData = child.GetAtlasSprite();
						// Any other id takes its offset from the sprite padding with integer
						// halving: paddingTop 10 and paddingBottom 3 give 7 / 2 = 3, plus 15 is
						// 18. Sprites taller than 150 are shrunk to 150, so height 300 gives
						// atlasScale 0.5, a y offset of 9 and a sprite scale of 0.5, while shorter
						// sprites keep scale 1.
						float newPoint = ((tempSpriteData.paddingTop - tempSpriteData.paddingBottom) / 2) + 15;
						float atlasScale = 1f;
						if (tempSpriteData.height > 150)
						{
							atlasScale = 150f / (float)tempSpriteData.height;
						}
						madeObject.transform.localPosition = new Vector3(0.0f,newPoint * atlasScale,0.0f);
						child.gameObject.transform.localScale = new Vector3(atlasScale,atlasScale,atlasScale);
						break;
				}
			}
		}
		else if (master.GetType()==typeof(MasterEvolutionTemple))
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate( Resources.Load(prefabname)) as GameObject;
			
			//生成するオブジェクトの配置を決める
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localPosition = new Vector3(0f,12f,0f);
			float scale = (1f/4f);
			madeObject.transform.localScale = new Vector3( scale, scale, scale);
			
			Unity2dSpriteConverter converter = madeObject.GetComponentInChildren<Unity2dSpriteConverter>();
			converter.ChangeUiSpriteFromSpriteRenderer();
			
		}
		else if (master.GetType()==typeof(MasterMagicTemple))
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate( Resources.Load(prefabname)) as GameObject;
			
			//生成するオブジェクトの配置を決める
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localPosition = new Vector3(0f,-33f,0f);
			// Magic temples subtract 0.125 from the inverse footprint, so squareSize 4 gives 0.125
			// and squareSize 2 gives 0.375.
			float scale = (1f/(float)master.squareSize) - 0.125f;
			madeObject.transform.localScale = new Vector3( scale, scale, scale);
		}
		else if (master.GetType()== typeof(MasterSeinegeneration))
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate( Resources.Load(prefabname)) as GameObject;
			
			//生成するオブジェクトの配置を決める
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			madeObject.transform.localPosition = new Vector3(0f,46f,0f);

			SeineGeneratingSeedPoint seed = madeObject.GetComponentInChildren<SeineGeneratingSeedPoint>();
			// The seed point's background is chosen from the master's upgrade value before the
			// fixed 0.11 scale is applied.
			seed.SetBackGroundImage(((MasterSeinegeneration)master).upgrade);

			var scale = 0.11f;
			madeObject.transform.localScale = new Vector3( scale, scale, scale);
		}
		else 
		{
			//パスを指定してプレハブからインスタンスを生成する
			string prefabname = master.prefabPath;
			madeObject = Instantiate( Resources.Load(prefabname)) as GameObject;
			
			//生成するオブジェクトの配置を決める
			madeObject.transform.parent = _spownPoint.transform;
			madeObject.transform.localRotation = new Quaternion( 0f, 0f, 0f, 0f);
			
			if (level == 0)
			{
				madeObject.transform.localPosition = new Vector3(0f,0f,0f);
				var scale = (1f / (float)master.squareSize);
				madeObject.transform.localScale = new Vector3( scale, scale, scale);
			} else {
				StorageUpgrader upgrader = madeObject.GetComponent<StorageUpgrader>();
				// Any nonzero level casts master to MasterStorage, so a non-storage master
				// reaching this branch with a level above 0 throws InvalidCastException.
				upgrader.SetStorageImage(Storage.GetStorageSpriteName((MasterStorage)master, level));
				// Levels above 4 are drawn 10 units lower and one footprint step smaller, so
				// squareSize 3 gives 1/4 = 0.25 instead of 1/3.
				if (level > 4) {
					madeObject.transform.localPosition = new Vector3(0f, -10f, 0f);
					var scale = (1f / (float)(master.squareSize+1));
					madeObject.transform.localScale = new Vector3(scale, scale, scale);
				} else {
					madeObject.transform.localPosition = new Vector3(0f,0f,0f);
					var scale = (1f / (float)master.squareSize);
					madeObject.transform.localScale = new Vector3( scale, scale, scale);
				}
			}
		}
		
		return madeObject;
	}


	//前提として、この下に四角の図形のSpriteしか無い事が前提
	private UISprite GetImage(GameObject root)
	{
		// Returns the first sprite in GetComponentsInChildren order that has an atlas, or null
		// when none does.
		UISprite[] cSprites = root.GetComponentsInChildren<UISprite>();
		UISprite child = null;
		foreach (UISprite tempSprite in cSprites)
		{
			if (tempSprite!=null)
			{
				if (tempSprite.atlas!=null)
				{
					child = tempSprite;
					break;
				}
			}
		}
		
		return child;
	}
	
  
	void  ButtonMessageReceiver( string val)
	{
    // Close requests are ignored while BusyDialog reports true.
    if (BusyDialog())
    {
      return;
    }
		switch ( val)
		{
		case "Close":
      CloseDialog();
			break;
		}
	}

  protected override void  AndroidBackButton ()
  {
    // The back key closes the dialog directly, without the BusyDialog check the buttons use:
    // Escape on Android, or Backspace in the Windows or macOS editor.
    if(		((Input.GetKeyDown(KeyCode.Escape) == true)&&(Application.platform == RuntimePlatform.Android))
      ||	((Input.GetKeyDown(KeyCode.Backspace) == true)&&(Application.platform == RuntimePlatform.WindowsEditor))
      ||  ((Input.GetKeyDown(KeyCode.Backspace) == true)&&(Application.platform == RuntimePlatform.OSXEditor))  ){
      CloseDialog();
    }
  }
}
