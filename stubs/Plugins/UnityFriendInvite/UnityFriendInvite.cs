// Stand-in for the native friend-invite and mail plug-in: the device's invite and mail
// composer are not here, so the calls show nothing and send nothing.
public static class UnityFriendInvite
{
	public static void InitFriendInvite() { }
	public static void SendShowEmail(string to, string subject, string body) { }
}
