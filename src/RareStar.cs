/*
 * Shows one rarity star, choosing the full or half sprite by indexing RareKindData with the
 * RareKind value, so the array order must match the enum order.
 */
using UnityEngine;

public class RareStar : MonoBehaviour
{
	public UISprite starImg;
	public const string PREFAB_PATH = "Prefab/Icon/RareStar";
	private readonly string[] RareKindData = new string[]
		{"Icon_Sim_Mng_RareStar2", "Icon_Sim_Mng_RareStar1"};

	public enum RareKind
	{
		Normal,
		Half,
	}

	// Use this for initialization
	void Start ()
	{
		starImg.depth = 10;
	}

	public void SetStar(RareKind kind)
	{
		starImg.spriteName = RareKindData[(int) kind];
	}

	public void SetDepth(int depth)
	{
		starImg.depth = depth;
	}
}
