/*
 * Grid of object kinds per map cell, indexed by z then x. CreateMapData must be called before any
 * other member, since the array is null until then. Reads outside the grid return NO_PLACEMENT and
 * writes there are dropped. The OBJKIND constants repeat enum values as ints.
 */
using UnityEngine;

public class MapData{
	private ObjectType[,] mapData;

	// 配置オブジェクト種別 (API のマップ情報種別)
	public const int OBJKIND_DECORATION = (int)ObjectType.DECORATION;
	public const int OBJKIND_FOOD_HOUSE = (int)ObjectType.FOOD_HOUSE;
	public const int OBJKIND_HABITAT = (int)ObjectType.HABITAT;
	public const int OBJKIND_NEST = (int)ObjectType.NEST;
	public const int OBJKIND_OBSTACLE = (int)ObjectType.OBSTACLE;
	public const int OBJKIND_COIN_POT = (int)ObjectType.COIN_POT;
	public const int OBJKIND_JEWEL_MINE = (int)ObjectType.JEWEL_MINE;
	public const int OBJKIND_LAB = (int)ObjectType.LAB;
	
	public void CreateMapData(int mapScale_z, int mapScale_x)
	{
		mapData = new ObjectType[mapScale_z, mapScale_x];
	}

	/// <summary>
	/// On a 10 by 10 grid, this[10, 0] reads NO_PLACEMENT and this[-1, 3] = HABITAT changes
	/// nothing.
	/// </summary>
	public ObjectType this[int index_z, int index_x] 
	{
		get {
			if (CheckMapRange(index_z, index_x))
				return mapData[index_z, index_x];
			return ObjectType.NO_PLACEMENT;
		}
		set {
			if (CheckMapRange(index_z, index_x))
				mapData[index_z, index_x] = value;
		}
	}

	private bool CheckMapRange(int index_z, int index_x)
	{
		return 0<=index_z && index_z<mapData.GetLength(0) && 0<=index_x && index_x<mapData.GetLength(1);
	}

	public int GetLength(int index)
	{
		return mapData.GetLength (index);
	}
	
	public enum ObjectType
	{
		/// <summary>
		/// NONE is 0, so every cell of a new grid starts as NONE.
		/// </summary>
		NONE = 0,
		NO_PLACEMENT = 1,
		DECORATION = 2,
		FOOD_HOUSE = 3,
		HABITAT = 4,
		NEST = 5,
		OBSTACLE = 6,
		PATH = 7,
		COIN_POT = 8,
		JEWEL_MINE = 9,
		STORAGE = 10,
		LAB = 11,
		EVOLUTION_TEMPLE = 12,
		MAGIC_TEMPLE = 13,
		MELRANOR_MANSION = 14,
		MAP_OBJ_VARIOUS_DATA = 15,
		SEINE_GENERATING = 16,
	};
}
