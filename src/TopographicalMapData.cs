using System.Text;

/// <summary>
/// 地形配置マスク: one string per expansion count (StageDirectorWithServer.CalcNumExpansion),
/// rows of the map grid split by '\n', one character a tile. '1' never takes an object, '0' is
/// released land, '2' and '3' open with the special expansions (CheckExpandSpecialRelease).
/// The map art is not here, so each mask is the plainest one: a square of released land that grows
/// by EXPAND_STEP tiles a side with each expansion. From the first count it covers the land a new
/// player's town opens on, cells (7,8) to (61,62): the start view (StageDirectorWithServer's
/// MAP_START_POSITION, cell (38,15)), the fixed build spots of the tutorial, the mansion and the seed
/// generator (cells (10,8) to (40,26)), the default evolution temple (DragonPatch's
/// MapEvolutionTemplePos, cells (45,42) to (47,44)) and the first map that getMasterInitMapInfo sends
/// (on the server stand-in's seed, moved by DragonPatch, cells (40,42) to (57,62)). Each expansion
/// then releases the land of the obstacles it brings: the seed's cell (29,65) by count 1, and cells
/// (65,64) to (66,65) by count 2.
/// </summary>
public static class TopographicalMapData
{
	private const int MAP_SIZE = 120;
	private const int CENTER_X = 34;
	private const int CENTER_Z = 35;
	private const int FIRST_HALF_WIDTH = 28;
	private const int EXPAND_STEP = 3;
	private const int EXPAND_COUNT = 11;

	public static readonly string[] PlacementMaskData = MakePlacementMaskData();

	private static string[] MakePlacementMaskData()
	{
		string[] masks = new string[EXPAND_COUNT];
		for (int ex = 0; ex < EXPAND_COUNT; ex++)
		{
			int half = System.Math.Min(MAP_SIZE / 2, FIRST_HALF_WIDTH + EXPAND_STEP * ex);
			StringBuilder mask = new StringBuilder();
			for (int z = 0; z < MAP_SIZE; z++)
			{
				if (z > 0) mask.Append('\n');
				for (int x = 0; x < MAP_SIZE; x++)
				{
					bool released = System.Math.Abs(x - CENTER_X) < half && System.Math.Abs(z - CENTER_Z) < half;
					mask.Append(released ? '0' : '1');
				}
			}
			masks[ex] = mask.ToString();
		}
		return masks;
	}
}
