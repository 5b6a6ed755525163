/// <summary>
/// 課金アイテムの購入種別, compared with the master buyKind (ShopItem: 1 coin, 2 jewel, 3 food).
/// Jewels are the kind bought with money.
/// </summary>
public enum ShopCategory
{
	COINS = 1,
	JEWELS = 2,
	FOOD = 3
}
