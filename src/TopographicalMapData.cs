using System.Text;

/// <summary>
/// 地形配置マスク: one string per expansion count (StageDirectorWithServer.CalcNumExpansion),
/// rows of the map grid split by '\n', one character a tile. '1' never takes an object, '0' is
/// released land, '2' and '3' open with the special expansions (CheckExpandSpecialRelease).
/// The map art is not here, so each mask is the plainest one: a square of released land in the
/// middle of the grid that grows by EXPAND_STEP tiles a side with each expansion.
/// </summary>
public static class TopographicalMapData
{
	private const int MAP_SIZE = 100;
	private const int FIRST_HALF_WIDTH = 20;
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
					bool released = System.Math.Abs(x - MAP_SIZE / 2) < half && System.Math.Abs(z - MAP_SIZE / 2) < half;
					mask.Append(released ? '0' : '1');
				}
			}
			masks[ex] = mask.ToString();
		}
		return masks;
	}
}
