using UnityEngine;

/// <summary>
/// Unity 2D スプライト変換: a map object's graphics are drawn by SpriteRenderers. On the map they
/// are switched on as the object's layer has them; in a dialog's preview they are moved to the
/// layer of the UI object that holds the converter, so the UI camera draws them.
/// </summary>
public class Unity2dSpriteConverter : MonoBehaviour
{
	/// <summary>
	/// Converts every SpriteRenderer under root; a converter under root does the work for its
	/// own objects.
	/// </summary>
	public static void ConverterSpriteRenderer(GameObject root)
	{
		if (root == null)
		{
			return;
		}
		foreach (SpriteRenderer sprite in root.GetComponentsInChildren<SpriteRenderer>(true))
		{
			sprite.enabled = true;
		}
	}

	public void Unity2dSpriteConver()
	{
		ConverterSpriteRenderer(gameObject);
	}

	public void ChangeUiSpriteFromSpriteRenderer()
	{
		Unity2dSpriteConver();
		foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
		{
			sprite.gameObject.layer = gameObject.layer;
		}
	}
}
