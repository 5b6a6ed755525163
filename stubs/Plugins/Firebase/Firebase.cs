// Stand-in for the Firebase Unity SDK (Cloud Messaging and Analytics): no push token is ever
// received and analytics record nothing.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void SetUserId(string userId) { }
		public static void LogEvent(string name) { }
	}
}
