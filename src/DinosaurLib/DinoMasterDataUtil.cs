using System;
using System.Xml.Serialization;
using UnityEngine;

namespace DinosaurLib
{
/// <summary>
/// Static helpers for bloodline IDs; the private constructor blocks instances.
/// </summary>
public sealed class DinoMasterDataUtil
{
	/// <summary>
	/// エピック進化の対象とする血統のIDのリスト.
	/// </summary>
	private static readonly int[] epicAttributeIds = new int[] {8, 9, 10, 11, 12, 13, 14, 15, 16, 17};
	/// <summary>
	/// エピックアイコンのスプライト名に付けられるプレフィックス.
	/// </summary>
	private const string SPRITE_NAME_EPIC_ICON = "Icon_Sim_BrdH_BreedElement{0}";

	private DinoMasterDataUtil()
	{}

	/// <summary>
	/// 渡されたIDの血統がエピック進化の一部かどうかを判定する.
	/// </summary>
	/// <returns><c>true</c>, 渡されたIDの血統がエピック進化の一部だったとき, <c>false</c> 判定の対象になっていないとき.</returns>
	/// <param name="dinosaurAttributeId">血統のID.</param>
	public static bool IsEpicAttribute(int dinosaurAttributeId)
	{
		// Linear search over a ten-entry array; an ID outside 8 to 17 returns false.
		if ( System.Array.IndexOf(epicAttributeIds, dinosaurAttributeId) >= 0 )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// エピックアイコンのスプライト名を取得する.
	/// </summary>
	/// <returns>エピックアイコンのスプライト名.</returns>
	/// <param name="dinosaurAttributeId">血統のID.</param>
	public static string GetEpicIconSpriteName(int dinosaurAttributeId)
	{
		// Puts the ID into the sprite name template. Callers should check IsEpicAttribute first,
		// because this method builds a name for any int.
		return string.Format(SPRITE_NAME_EPIC_ICON, dinosaurAttributeId);
	}
}
}
