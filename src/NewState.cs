/// <summary>
/// 新着表示の状態 kept per collection set and per needed dragon: 1 until the player has seen
/// it, then 2 (CollectionGUI).
/// </summary>
public enum NewState
{
	New = 1,
	View = 2,
}
