namespace DinosaurLib
{
	/// <summary>
	/// 拡張の種類 (ExpandCondition.expansionFlag): 3 is a special expansion, with its own fog
	/// ("fogSp") and shop rules (ShopItem).
	/// </summary>
	public static class DefineData
	{
		public enum ExpansionKind
		{
			SPECIAL = 3,
		}
	}
}
