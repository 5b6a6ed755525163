// Stand-in for Photon Chat (ExitGames Photon Unity Networking's chat client). Chat is a service
// of its own that is not rebuilt: the client connects to nothing. A connect attempt fails on the
// next Service call, reported as Photon reports it: an ERROR through DebugReturn, then the
// Disconnected state and OnDisconnected.
namespace ExitGames.Client.Photon
{
	public enum DebugLevel : byte { ERROR = 1, WARNING = 2 }
}

namespace ExitGames.Client.Photon.Chat
{
	public enum ChatState { Uninitialized, ConnectingToNameServer, ConnectedToFrontEnd, Disconnected }

	public static class ChatUserStatus
	{
		public const int Online = 2;
	}

	public class AuthenticationValues
	{
		public string UserId { get; set; }
		public AuthenticationValues(string userId) { UserId = userId; }
	}

	public class ChatSettings
	{
		static ChatSettings instance;
		public string AppId = string.Empty;
		public static ChatSettings Instance { get { return instance ?? (instance = new ChatSettings()); } }
	}

	public interface IChatClientListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnDisconnected();
		void OnConnected();
		void OnChatStateChange(ChatState state);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
		void OnSubscribed(string[] channels, bool[] results);
		void OnUnsubscribed(string[] channels);
		void OnStatusUpdate(string user, int status, bool gotMessage, object message);
	}

	public class ChatClient
	{
		readonly IChatClientListener listener;
		public string ChatRegion = "EU";
		public ChatState State { get; private set; }
		public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

		public ChatClient(IChatClientListener listener) { this.listener = listener; }

		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			State = ChatState.ConnectingToNameServer;
			listener.OnChatStateChange(State);
			return true;
		}

		/// Runs the client's pending work: a pending connect finds no server.
		public void Service()
		{
			if (State != ChatState.ConnectingToNameServer) return;
			listener.DebugReturn(DebugLevel.ERROR, "Connect failed: no chat server to reach.");
			State = ChatState.Disconnected;
			listener.OnChatStateChange(State);
			listener.OnDisconnected();
		}

		public void Disconnect()
		{
			if (State == ChatState.Disconnected || State == ChatState.Uninitialized) return;
			State = ChatState.Disconnected;
			listener.OnChatStateChange(State);
			listener.OnDisconnected();
		}

		public bool Subscribe(string[] channels, int messagesFromHistory) { return CanChat; }
		public bool PublishMessage(string channelName, object message, bool forwardAsWebhook) { return CanChat; }
		public bool AddFriends(string[] friends) { return CanChat; }
		public bool SetOnlineStatus(int status) { return CanChat; }
	}
}
