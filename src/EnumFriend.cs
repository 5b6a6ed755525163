/// <summary>
/// 友達招待の立場: the invite reward's side, 1 for the player who sent the invite (MainGUI.PrizesAndPacks).
/// </summary>
public enum EnumFriend
{
	FriendInviteSender = 1,
	FriendInviteReciver = 2,
}
