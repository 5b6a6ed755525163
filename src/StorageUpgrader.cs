using UnityEngine;

/// <summary>
/// アップグレード前に表示されてる画像を更新するコンポーネント
/// </summary>
public class StorageUpgrader : MonoBehaviour
{
	public UISprite objectImage;

	/// <summary>
	/// 倉庫の絵を指定する。
	/// </summary>
	/// <param name="spriteNamte">Sprite namte.</param>
	public void	SetStorageImage(string spriteNamte)
	{
		// MakePixelPerfect resizes the sprite to its own size for each level.
		this.objectImage.spriteName = spriteNamte;
		this.objectImage.MakePixelPerfect();
	}
}
