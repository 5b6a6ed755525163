/*
 * Shows one dinosaur as a thumbnail: Initalize stores the data and frame scale, then SetData picks
 * the icon sprite, the attribute frame and the level label. Any generation other than the first
 * draws the Battle2nd icon.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// ユーザーが上部タツノコアイコンレイアウトに入れているタツノコを表示
/// </summary>
public class CharaIcon : MonoBehaviour
{
	public UISprite iconFrame;
	public UISprite icon;
	public UILabel lv;

	private DinosaurData _dinosaurData;
	private Vector3 _iconFrameScal;
	public const string PREFAB_PATH = "Prefab/Icon/CharaIcon";

	public void Initalize(DinosaurData dino , Vector3 iconFrameScal)
	{
		_dinosaurData = dino;
		_iconFrameScal = iconFrameScal;
		SetData();
	}

	void SetData()
	{
		// Generation and level both come from exp alone; the master id only chooses the sprites.
		Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp (_dinosaurData.exp);
		Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Battle1St;
		if (generation != Dinosaur.Generation.GENERATION_1ST) {
			status = Dinosaur.DinoStatus.Battle2nd; 
		}

		icon.spriteName = Dinosaur.DinosaurIconName (_dinosaurData.dinosaurMasId, status);
		iconFrame.spriteName = Dinosaur.AttributeIconName (Dinosaur.GetAttributeId (_dinosaurData.dinosaurMasId), Dinosaur.AttributeIconStatus.Thumbnail);
		iconFrame.gameObject.transform.localScale = _iconFrameScal;
		lv.text = string.Format ("Lv{0}", Dinosaur.CalcDinosaurLv (_dinosaurData.exp));
	}
}
