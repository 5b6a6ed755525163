/// <summary>
/// Lists the item ids marked as best and great deals, with their badge sprite names and a mine
/// name.
/// </summary>
public class ShopReference
{
	public static readonly int[] BEST_DEAL_ID = new int[3]
	{
		6,
		12,
		18
	};

	public static readonly int[] GREAT_DEAL_ID = new int[3]
	{
		5,
		11,
		17
	};

	public const string BEST_DEAL_ICON_NAME = "card_bestdeal";

	public const string GREAT_DEAL_ICON_NAME = "card_greatdeal";

	public const string JEWEL_MINE_NAME = "Jewel Mine";
}
