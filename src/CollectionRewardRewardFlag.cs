/// <summary>
/// コレクション報酬の状態 (playerData.collectionReward): 0 while the set is incomplete, 1 once it
/// is complete and the reward waits, 2 once the reward is taken (CollectionGUI.TapReward).
/// </summary>
public enum CollectionRewardRewardFlag
{
	NONE = 0,
	NOT_GET = 1,
	GOT = 2,
}
