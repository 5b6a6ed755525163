/*
 * Turns a guild region code into its display name and lists the country table for region pickers.
 * Get checks the "INTERNATIONAL" key first, then scans the rows in order and returns the first
 * match. GetAllDataContryCode builds a fresh list with one entry per row, in table order.
 */
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// クランの地域コードと地域名（作成・編集・検索の地域選択で使う）
/// </summary>
public static class guildLocalCode
{
	/// <summary>国際（地域指定なし）の表示名。国のリストには含まれず、コードは "all" になる</summary>
	private const string INTERNATIONAL = "International";

	/// <summary>国コードと国名の表（表示順）</summary>
	private static readonly string[,] mDictionary =
	{
		{ "JP", "Japan" },
		{ "US", "United States" },
		{ "GB", "United Kingdom" },
		{ "AU", "Australia" },
		{ "CA", "Canada" },
		{ "DE", "Germany" },
		{ "FR", "France" },
		{ "IT", "Italy" },
		{ "ES", "Spain" },
		{ "BR", "Brazil" },
		{ "MX", "Mexico" },
		{ "RU", "Russia" },
		{ "KR", "Korea" },
		{ "TW", "Taiwan" },
		{ "HK", "Hong Kong" },
		{ "CN", "China" },
		{ "TH", "Thailand" },
		{ "ID", "Indonesia" },
		{ "PH", "Philippines" },
		{ "MY", "Malaysia" },
		{ "SG", "Singapore" },
	};

	/// <summary>"INTERNATIONAL" または国コードの表示名（表に無いコードはそのまま返す）</summary>
	public static string Get(string code)
	{
		// The key is the upper-case word, not the display name, so Get("International") matches no
		// row and comes back unchanged; a null code also matches nothing and returns null.
		if (code == "INTERNATIONAL")
		{
			return INTERNATIONAL;
		}
		for (int i = 0; i < mDictionary.GetLength(0); i++)
		{
			if (mDictionary[i, 0] == code)
			{
				return mDictionary[i, 1];
			}
		}
		return code;
	}

	/// <summary>全ての国のコードと国名</summary>
	public static List<ContryCodeInfos> GetAllDataContryCode()
	{
		var list = new List<ContryCodeInfos>();
		for (int i = 0; i < mDictionary.GetLength(0); i++)
		{
			list.Add(new ContryCodeInfos { Code = mDictionary[i, 0], Name = mDictionary[i, 1] });
		}
		return list;
	}
}
