using System.Text;

/// <summary>
/// 地形配置マスク: one string per expansion count (StageDirectorWithServer.CalcNumExpansion),
/// rows of the map grid split by '\n', one character a tile. '1' never takes an object, '0' is
/// released land, '2' and '3' open with the special expansions (CheckExpandSpecialRelease).
/// The map art is not here, so each mask is the plainest one: a square of released land that grows
/// by EXPAND_STEP tiles a side with each expansion. It is centred on the land the town opens on:
/// the start view (StageDirectorWithServer's MAP_START_POSITION, cell (38,15)) and the fixed build
/// spots of the tutorial, the mansion and the seed generator, between cells (10,8) and (40,26).
/// </summary>
public static class TopographicalMapData
{
	private const int MAP_SIZE = 120;
	private const int CENTER_X = 25;
	private const int CENTER_Z = 17;
	private const int FIRST_HALF_WIDTH = 18;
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
