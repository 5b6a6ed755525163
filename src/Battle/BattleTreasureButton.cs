/*
 * Fills a battle treasure button from the treasure master list, using the treasure ID both as a
 * 1-based list position and as the icon number.
 */
using DinosaurLib;
using UnityEngine;

namespace Battle
{
/// <summary>
/// バトル宝物ボタン
/// </summary>
public class BattleTreasureButton : MonoBehaviour 
{
	public UISprite treasureImage;
	public UILabel treasureName;
	public UILabel treasureNumber;

	/// <summary>
	/// BattleTreasureButton prefabのパス
	/// </summary>
	public const string PREFAB_PATH = "Prefab/Battle/BattleTreasureButton";

	/// <summary>
	/// 宝物テクスチャのスプライト名の書式
	/// </summary>
	private const string TreasureImage = "Icon_Battle_Battle_TreasureBox{0:d2}";

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="id">宝物ID</param>
	public void Initalize( int id )
	{
		if( id > 0 )
		{
			// IDs are 1-based: id 1 reads element 0 and shows "Icon_Battle_Battle_TreasureBox01".
			// An id larger than the list's count is out of range.
			MastermTreasure mt = DApiReceiverData.mastermTreasureLists[ id - 1 ];
			treasureImage.spriteName = string.Format(TreasureImage, id);
			treasureName.text = mt.name;
		}
		else
		{
			// Zero or negative means no treasure, so the image and name are hidden; treasureNumber
			// is not touched here.
			treasureImage.enabled = false;
			treasureName.enabled = false;
		}
	}

	public void ButtonMessageReceiver(string buttonName) {
	}
}
}
