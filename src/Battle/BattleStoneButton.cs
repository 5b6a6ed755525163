/*
 * Fills a battle stone button from master data. The stone ID is searched item by item through
 * every stone group; the owning group's kind picks the icon, and the matching item supplies the
 * name.
 */
using DinosaurLib;
using UnityEngine;

namespace Battle
{
/// <summary>
/// バトルストーンボタン
/// </summary>
public class BattleStoneButton : MonoBehaviour 
{
	public UISprite stoneImage;
	public UILabel stoneName;
	public UILabel stoneNumber;

	/// <summary>
	/// BattleStoneButton prefabのパス
	/// </summary>
	public const string PREFAB_PATH = "Prefab/Battle/BattleStoneButton";

	/// <summary>
	/// ストーンテクスチャのスプライト名の書式
	/// </summary>
	private const string StoneImage = "Icon_Battle_Battle_Stone{0:d2}";

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="id">ストーンID</param>
	public void Initalize( int id , int count )
	{
		int stoneImageNo = 0;
		MasterStoneDetail masterStone = null;
		// Linear search where the first match wins; the inner break and the outer null check
		// together stop both loops.
		for (int i = 0; i < DApiReceiverData.masterStones.Length; i++) {
			MasterStone ms = DApiReceiverData.masterStones[i];
			
			for (int j = 0; j < ms.items.Length; j++) {
				MasterStoneDetail item = ms.items[j];
				if(id == item.id) {
					masterStone = item;
					stoneImageNo = ms.kind;
					break;
				}
			}
			
			if(masterStone != null) { break; }
		}

		if (masterStone != null) {
			// d2 pads the kind, so kind 3 gives "Icon_Battle_Battle_Stone03".
			stoneImage.spriteName = string.Format(StoneImage, stoneImageNo);
			stoneName.text = masterStone.name;
			stoneNumber.text = string.Format("x{0}", count);
		} else {
			// An unknown ID hides the image and name, and stoneNumber keeps whatever text it had.
			stoneImage.enabled = false;
			stoneName.enabled = false;
		}
	}

	public void ButtonMessageReceiver(string buttonName) {
	}
}
}
