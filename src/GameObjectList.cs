/*
 * Static registry of the objects placed in the current scene: lists for kinds that can appear many
 * times, and single references for one-of-a-kind buildings. Init allocates the lists and must run
 * after each scene load before anything is added; Clear empties them and nulls most single
 * references when leaving a town. GetPath searches the decorations for a path at a grid cell.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameObjectList {
	public static List<GameObject>		habitats;
	public static List<GameObject>		decoration;
	public static List<GameObject>		foodhouse;
	public static List<GameObject>		dinosaur;
	public static List<GameObject>		obstacle;	// 障害物（撤去可能なものを含む

	public static List<GameObject>		coinPot;
	public static List<GameObject>		jewelMine;
	public static List<GameObject>		storage;
	public static List<GameObject>		magicTemples;

	// 以下、一つ体の建物
	public static GameObject		nest;
	public static GameObject		lab;
	public static GameObject		evolutionTemple;
	public static GameObject		mapPortal;
	public static GameObject		mapMovie;
	public static GameObject		melranorMansion;
	public static GameObject		mapGuild;
	public static GameObject		seineGeneration;

	public static List<ObjectCollider>	ticketUseObjects;

	/// <summary>
	/// 初期化.シーンロード後、毎回呼び出さなければならない.
	/// </summary>
	public static void	Init()
	{
		// New lists replace the old ones, so any list reference held elsewhere keeps its previous
		// contents; the single references are left as they were.
		habitats			= new List<GameObject>();
		decoration			= new List<GameObject>();
		foodhouse			= new List<GameObject>();
		dinosaur			= new List<GameObject>();
		obstacle			= new List<GameObject>();

		coinPot				= new List<GameObject>();
		jewelMine			= new List<GameObject>();
		storage				= new List<GameObject>();
		magicTemples		= new List<GameObject>();

		ticketUseObjects	= new List<ObjectCollider>();
	}


	/// <summary>
	/// オブジェクト情報の消去. ロビーシーン、自分の町から移動する際は必ず呼び出すこと
	/// </summary>
	public static void	Clear()
	{
		// Throws if Init has never run, since the lists are still null; ticketUseObjects and
		// mapMovie are left untouched.
		habitats.Clear();
		decoration.Clear();
		foodhouse.Clear();
		dinosaur.Clear();
		obstacle.Clear();

		coinPot.Clear();
		jewelMine.Clear();
		storage.Clear();

		lab				= null;
		nest			= null;
		evolutionTemple	= null;
		mapPortal		= null;
		
		magicTemples.Clear ();

		melranorMansion		= null;
		mapGuild		= null;
		
		seineGeneration	= null;
	}

	////////////////////////////////////////////////////////////
	//							通路							  //
	////////////////////////////////////////////////////////////
	public static CPath		GetPath(int z_2d, int x_2d)
	{
		foreach (GameObject item in decoration)
		{
			// Returns the first decoration with a child CPath at the cell, comparing truncated
			// coordinates: position2D (3.7, 0, 2.0) matches x_2d 3 and z_2d 2. Returns null when
			// none matches.
			CPath	path	= item.GetComponentInChildren<CPath>();
			
			if (path == null) continue;

			if ((int)path.position2D.z != z_2d ||
				(int)path.position2D.x != x_2d) continue;
			
			return	path;
		}

		return	null;
	}
}
