/*
 * Bootstraps the scene: one frame after start it spawns the GameObjects prefab, then the following
 * Update spawns Tips and destroys this starter object, so each step runs once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public class GameStartUp : MonoBehaviour
{
	private int flag;
	
	private IEnumerator Start()
	{
		yield return null;
		var gameObjectsObj = (GameObject) (Instantiate(Resources.Load("Prefab/GameStartUp/GameObjects")));
		gameObjectsObj.name = "GameObjects";
		
		flag = 1;
	}

	void Update () {
		
		if(flag == 1)
		{
			flag = 2;
			var tipsObj = (GameObject) (Instantiate(Resources.Load("Prefab/MainPage/Tips")));
			tipsObj.name = "Tips";
			Destroy(gameObject);
		}
	}
}
