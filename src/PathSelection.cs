/*
 * Builds the sub-menu for a path decoration and switches the map between normal and path-editing
 * states. Initalize takes a mode flag: true shows an OK button and fades map objects and turns off
 * their image colliders; false shows the decoration's name and an edit button. Tapping edit puts
 * the stage into path-edit state, fades the map in the same way and resets CPath.iNumCreatedPaths.
 * FinishPathEdit undoes the fading and colliders and reports the built path count times the path
 * price. Four helpers walk the GameObjectList collections to set or clear fading and image
 * colliders.
 */
using UnityEngine;
using DinosaurLib;

public class PathSelection : MainSelection
{
    /// <summary>
    /// True when the menu opens in editing mode; decides which button MakeButton builds.
    /// </summary>
    bool				_mode;
    /// <summary>
    /// The path decoration master; its name, coinsToBuy and the master itself are passed on to the
    /// title, the stage and the cost report.
    /// </summary>
    MasterDecoration	_master;

	//========================================================================
	// PathSelection

	public PathSelection ()
	{
	}

	//------------------------
	//
	public void Initalize(MasterDecoration master, bool mode)
	{
		_master = master;
		_mode = mode;

		this.RemoveButtonPanel();
		if(mode)
		{
			this.SetTitle(Localization.Get("MainPageEditPathTitle"));
			// Both changes are reversed in FinishPathEdit.
			this.Semitransparent();
			this.UnSetImageColliderAll();
		}
		else
		{
			this.SetTitle(_master.name);
			// Normal mode clears fading here; image colliders are restored by FinishPathEdit.
			this.UnSetSemitransparent();
		}
		this.MakeButton();
	}

	//------------------------
	// create Button
	// ButtonPanelより前に............おっと(=、=)＜
	private void MakeButton()
	{
		GameObject prefab 	= Resources.Load( buttonPrefabPath ) as GameObject;
		GameObject	temp;

		if(_mode)
		{
			//完了
			temp = GameObject.Instantiate( prefab ) as GameObject;
			this.SetButtonImage(temp, _prefab, "Icon_Sim_Main_ObjectOk", false, false);
			// The names "ok" and "edit path" are the strings ButtonMessageReceiver switches on.
			temp.name = "ok";
			this.SetButtonName( temp, Localization.Get("MainPageOkButton") );
			this.SetButtonPostion( temp, _buttonNo );
		}
		else
		{
			// パスを編集
			temp = GameObject.Instantiate( prefab ) as GameObject;
			this.SetButtonImage(temp, _prefab, "Icon_Sim_Main_ObjectEditPath", false, false);
			temp.name = "edit path";
			this.SetButtonName( temp, Localization.Get("MainPageEditPathButton") );
			this.SetButtonPostion( temp, _buttonNo );
		}
	}

	//------------------------
	// Button Receiver
	//
	private void ButtonMessageReceiver(string buttonName)
	{
		switch (buttonName)
		{
			// OK
			case "ok":
				FinishPathEdit();
				break;

			case "edit path":
				// MSleepObject(true) is called on any selected object before the stage switches to
				// path editing.
				if ( ObjectCollider.goSelectedObject != null )
				{
				    ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
				}

				// The stage gets the path master first and then switches to STATE_PATH_EDIT.
				StageDirectorWithServer.stageDirectorWithServer.SetPathMaster(_master);
				StageDirectorWithServer.eState = StageDirectorWithServer.State.STATE_PATH_EDIT;

				MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectPathObject(_master, true));
				
				this.Semitransparent();
				this.UnSetImageColliderAll();
				// The counter restarts at 0 for each edit session; FinishPathEdit reads it to
				// price what was built.
				CPath.iNumCreatedPaths = 0;

				break;

			default:
				// Any name with no case is only logged.
				DebugPlayMode.Log(buttonName);
				break;
		}
	}
	
	/// <summary>
	/// パス編集を終了する
	/// AutoPilotから呼ばれることも
	/// </summary>
	/// <param name="isCheckFiveDragonCollect"></param>
	public void FinishPathEdit(bool isCheckFiveDragonCollect = true)
    {
		// The second check runs after this block, so it sees any selection made here.
		if( !ObjectCollider.goSelectedObject )
		{
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
			StageDirectorWithServer.MSelectedObject("map");
		}
		
		if( ObjectCollider.goSelectedObject )
		{
			ObjectCollider.goSelectedObject.GetComponent<ObjectCollider>().MSleepObject(true);
		}

		// Reverses the fading and collider changes made by Initalize or the edit button.
		this.UnSetSemitransparent();
		this.SetImageColliderAll();
		
		// Defaults to true; a caller can pass false to skip the FiveDragonCollect check.
		if (isCheckFiveDragonCollect)
		{
			// 残量チェック(FiveDragonCollect)
			MainGUI.GetMainGUI().CallbackCheckFiveDragonCollectDialog();
		}

		// 路線数 x path.price を効果測定に渡す.
		if (CPath.iNumCreatedPaths > 0)
		{
			// Reports coinsToBuy times the paths created in this session; for example, price 20
			// with 3 paths reports 60. Nothing is reported when no path was created.
			EffectMeasureManager.AddUsedValueData(
				EnumEffectMeasureCategory1.DECORATIONS,
				EnumEffectMeasureCategory2.PATH,
				EnumMasterDataParam.SELL_FLAG_ON,
				0,
				_master.coinsToBuy * CPath.iNumCreatedPaths,
				0);
		}
    }


//---
	private void UnSetSemitransparent()
	{
		// Clears fading on every map object, one collection at a time, through each object's child
		// ObjectCollider.
		foreach(GameObject go in GameObjectList.foodhouse)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.obstacle)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.habitats)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.decoration)
		{
			// Decorations use CDecoration and skip objects that lack one; the other lists call
			// ObjectCollider directly.
			CDecoration 	decor 	= go.GetComponentInChildren<CDecoration>();
			if (decor == null) continue;	// 念のため
			decor.MUnSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.coinPot)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.jewelMine)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}
		
		foreach(GameObject go in GameObjectList.storage)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}
		
		if(GameObjectList.lab != null)
		{
			GameObjectList.lab.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
		}
		
        if (GameObjectList.nest != null)
        {
            GameObjectList.nest.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
        }

        // UPDATE2014のマジックの神殿はここから続けます
        foreach (GameObject go in GameObjectList.magicTemples)
        {
            go.GetComponentInChildren<ObjectCollider>().MUnSetSemitransparent();
        }
    }


	/// <summary>
	/// Mirror of UnSetSemitransparent over the same collections in the same order, setting fading
	/// instead of clearing it.
	/// </summary>
	private void Semitransparent()
	{
		foreach(GameObject go in GameObjectList.foodhouse)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.obstacle)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.habitats)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.decoration)
		{
			CDecoration 	decor 	= go.GetComponentInChildren<CDecoration>();
			if (decor == null) continue;	// 念のため
			decor.MSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.coinPot)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}

		foreach(GameObject go in GameObjectList.jewelMine)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}
		
		foreach(GameObject go in GameObjectList.storage)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}
		
		if(GameObjectList.lab != null)
		{
			GameObjectList.lab.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
		}
		
        if (GameObjectList.nest != null)
        {
            GameObjectList.nest.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
        }

        foreach (GameObject go in GameObjectList.magicTemples)
        {
            go.GetComponentInChildren<ObjectCollider>().MSetSemitransparent();
        }
    }

	/// <summary>
	/// Turns image colliders back on. Besides the lists used for fading, it also covers the single
	/// evolution temple, portal, guild, mansion and seine generation objects when they exist.
	/// </summary>
	private void SetImageColliderAll()
	{
		foreach(GameObject go in GameObjectList.foodhouse)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.obstacle)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.habitats)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.decoration)
		{
			CDecoration 	decor 	= go.GetComponentInChildren<CDecoration>();
			if (decor == null) continue;
			decor.MSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.coinPot)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.jewelMine)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}
		
		foreach(GameObject go in GameObjectList.storage)
		{
			go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}
		
		if(GameObjectList.lab != null)
		{
			GameObjectList.lab.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}
		
		// Each single object is null-checked before use, since it may not be on the map.
		if(GameObjectList.evolutionTemple != null)
		{
			GameObjectList.evolutionTemple.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
		}
		

        // ポートの新宅
        if (GameObjectList.mapPortal != null)
        {
            GameObjectList.mapPortal.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        // 天啓型
        if ( GameObjectList.mapGuild != null )
        {
            GameObjectList.mapGuild.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }


        if (GameObjectList.nest != null)
        {
            GameObjectList.nest.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        // マジックの神殿ここから
        foreach (GameObject go in GameObjectList.magicTemples)
        {
            go.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if ( GameObjectList.melranorMansion != null )
        {
            GameObjectList.melranorMansion.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }

        if ( GameObjectList.seineGeneration != null )
        {
            GameObjectList.seineGeneration.GetComponentInChildren<ObjectCollider>().MSetImageCollider();
        }


    }

	/// <summary>
	/// Counterpart of SetImageColliderAll, turning image colliders off while a path is edited.
	/// </summary>
	private void UnSetImageColliderAll()
	{
		foreach(GameObject go in GameObjectList.foodhouse)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.obstacle)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.habitats)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.decoration)
		{
			CDecoration 	decor 	= go.GetComponentInChildren<CDecoration>();
			if (decor == null) continue;	// 念のため
			decor.MUnSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.coinPot)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}

		foreach(GameObject go in GameObjectList.jewelMine)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}
		
		foreach(GameObject go in GameObjectList.storage)
		{
			go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}
		
        if ( GameObjectList.nest != null )
        {
            GameObjectList.nest.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }
		if(GameObjectList.lab != null)
		{
			GameObjectList.lab.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}
		
		if(GameObjectList.evolutionTemple != null)
		{
			GameObjectList.evolutionTemple.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
		}
		

        // ポートの新宅
        if (GameObjectList.mapPortal != null)
        {
            GameObjectList.mapPortal.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        // 天啓型
        if ( GameObjectList.mapGuild != null )
        {
            GameObjectList.mapGuild.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        foreach (GameObject go in GameObjectList.magicTemples)
        {
            go.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        if ( GameObjectList.melranorMansion != null )
        {
            GameObjectList.melranorMansion.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }

        if ( GameObjectList.seineGeneration != null )
        {
            GameObjectList.seineGeneration.GetComponentInChildren<ObjectCollider>().MUnSetImageCollider();
        }
    }
}
