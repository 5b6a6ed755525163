/// <summary>
/// 拡張の状態 (playerData.expansionInfo.status): 1 while the expansion is being built, 2 once it
/// is done (ShopGUI, ShopItem.GetCurrentExpandState).
/// </summary>
public class CBug
{
	public enum ExpansionType
	{
		NON_EXPANSION = 1,
	}
}
