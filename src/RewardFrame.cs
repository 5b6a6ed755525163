using UnityEngine;

/// <summary>
/// 報酬枠（アイコンと個数）
/// </summary>
public class RewardFrame : MonoBehaviour
{
	public UISprite sprite;
	public UILabel label;
}
