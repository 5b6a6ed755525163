/*
 * Wraps a Photon Chat client for guild chat. Connect picks a region from the device country and
 * logs in with the player number, and Update pumps chatClient.Service so the listener callbacks
 * below run on the main thread. On connect the client subscribes to one channel named after the
 * guild id, adds joined guild members as friends and goes online. Each listener callback logs its
 * data and passes it on through a matching C# event. Callers can poll isWaitConnect and
 * isWaitDisconnect, and outgoing messages are GuildTimeLineData serialized to JSON and published
 * to the guild channel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using LitJson;
using DinosaurLib;

public class ChatManager : MonoBehaviour, IChatClientListener
{
	/// <summary>
	/// Listeners of these events are called from inside chatClient.Service, so they run during this
	/// component's Update.
	/// </summary>
	public event Action OnConnectEvent;				// 接続
	public event Action<bool> OnDisconnectedEvent;	// 切断
	public event Action<string[], bool[]> OnSubscribedEvent;	// チャンネルを複数購読した時
	public event Action<string[]> OnUnsubscribedEvent;			// チャンネルの購読を解除した時
	public event Action<ChatState> OnChatStateChangeEvent;		// チャットクライアントの状態が変更された時
	public event Action<string, string[], object[]> OnGetMessagesEvent;		// メッセージを受け取った
	public event Action<string, object, string> OnPrivateMessageEvent;		// プライベートメッセージを受け取った
	public event Action<string, int, bool, object> OnStatusUpdateEvent;		// ステータスが変更した時
	public event Action<DebugLevel, string> DebugReturnEvent;					// デバック関連

	public ChatClient chatClient;							// チャットクライアント
	/// <summary>
	/// Passed to Subscribe as the number of earlier messages to fetch with the channel.
	/// </summary>
	public int historyLengthToFetch;						// channelに渡す過去メッセージの数

	/// <summary>
	/// Third argument of PublishMessage for player chat; SendEventMessage passes false in that
	/// place instead.
	/// </summary>
	public const bool ChatSendWebhock = true;               // 通常チャットをWebHook送信するかどうか

	/// <summary>
	/// Connect sets this to false. OnConnected or an error-level DebugReturn sets it back to true,
	/// so a caller polling it stops waiting in either outcome.
	/// </summary>
	public bool isWaitConnect;								// 接続処理が終わったかどうか
	/// <summary>
	/// Disconnect sets this to false. It becomes true at once when there is no client, otherwise
	/// after OnDisconnected or an error-level DebugReturn.
	/// </summary>
	public bool isWaitDisconnect;							// 切断処理が終わったかどうか

	/// <summary>
	/// Set in Awake. GetChatManager returns null before any instance has woken, and the last
	/// instance to wake replaces earlier ones.
	/// </summary>
	private static ChatManager _chatManager;				// 自身のポインタ
	/// <summary>
	/// Guild whose channel is subscribed and published to; it is fixed when Connect runs.
	/// </summary>
	private int _guildId;
	/// <summary>
	/// OnStatusUpdate keeps this between 0 and the guild member count; OnDisconnected also
	/// decrements it.
	/// </summary>
	private int _onlineCount;								// ギルドメンバー中のオンラインカウント
	/// <summary>
	/// Marks a disconnect asked for by this side, so that OnDisconnected skips its false
	/// notification.
	/// </summary>
	private bool _forceDisconnect;							// 明示的に切断したかどうか

	public static ChatManager GetChatManager()
	{
		return(_chatManager);
	}

	// *********************************************************************************
	// シーン開始時処理
	// *********************************************************************************
	void Awake()
	{
		_chatManager = this;
		_onlineCount = 0;
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		// 通信受信サービス
		if(chatClient != null)
		{
			// Service handles incoming traffic and invokes the IChatClientListener methods of this
			// class; without this call no callback or event fires.
			chatClient.Service();
		}
	}

	// *********************************************************************************
	// アプリケーション終了時処理
	// *********************************************************************************
	void OnApplicationQuit()
	{
		DebugPlayMode.Log("[Debug]ChatManager OnApplicationQuit");
		if(chatClient != null)
		{
			DebugPlayMode.Log("[Debug]ChatManager OnApplicationQuit:Disconnect");
		}
	}

	// *********************************************************************************
	// アプリケーションがポーズされた時
	// *********************************************************************************
	void OnApplicationPause(bool isPause)
	{
		if(isPause)
		{
			DebugPlayMode.Log("[Debug]ChatManager OnApplicationPause.isPause:true");
		}
		else
		{
			DebugPlayMode.Log("[Debug]ChatManager OnApplicationPause.isPause:false");
		}
	}

	// *********************************************************************************
	// 接続
	// *********************************************************************************
	public void Connect(int guildId = 0)
	{
		// Both flags are reset so that pollers wait for this new attempt.
		isWaitConnect = false;
		_forceDisconnect = false;

		// The client is reused while it exists. OnDisconnected clears it, so a connect after a
		// disconnect builds a fresh one.
		if(chatClient == null)
		{
			chatClient = new ChatClient(this);
		}

		string appId = ChatSettings.Instance.AppId;				// アプリID取得
		string userId = DApiReceiverData.playerData.playerNo.ToString();	// ユーザーIDをプレイヤーNOにする

		// A guildId of 0 means the current guild from GuildManager. For example, Connect() while
		// in guild 42 targets channel guild_42, and Connect(7) targets guild_7.
		_guildId = (guildId != 0) ? guildId : GuildManager.GetGuildId();

		// The region follows the device country: JP or AU go to asia, GB goes to EU, and every
		// other code goes to us.
		if(PlatformManager.GetLocalCountryCode() == "JP" || PlatformManager.GetLocalCountryCode() == "AU")
		{
			chatClient.ChatRegion = "asia";
		}
		else if(PlatformManager.GetLocalCountryCode() == "GB")
		{
			chatClient.ChatRegion = "EU";
		}
		else
		{
			chatClient.ChatRegion = "us";
		}

		// This only starts the handshake. The result arrives later through OnConnected or an error
		// in DebugReturn, both driven by Service in Update.
		chatClient.Connect(appId, "1.0", new AuthenticationValues(userId));	// 接続準備
		DebugPlayMode.Log("[Debug]ChatManager Connecting as: " + userId);
	}

	// *********************************************************************************
	// 切断
	// *********************************************************************************
	public void Disconnect()
	{
		isWaitDisconnect = false;

		if(chatClient != null)
		{
			// The request is marked before the client call, so OnDisconnected does not report it
			// as unexpected.
			_forceDisconnect = true;
			chatClient.Disconnect();
		}
		else
		{
			// With no client there is nothing to wait for, so the flag is released at once.
			isWaitDisconnect = true;
		}
	}

	// *********************************************************************************
	// 接続した時の処理
	// ギルドチャットルームを購読するようにする
	// *********************************************************************************
	public void OnConnected()
	{
		if(chatClient != null)
		{
			// リスニングチャンネルをギルドチャットのみに
			string channel = string.Format("guild_{0}", _guildId);
			// Only the guild channel is subscribed, with historyLengthToFetch earlier messages.
			// The result comes back through OnSubscribed.
			chatClient.Subscribe(new string[]{channel}, historyLengthToFetch);
			DebugPlayMode.Log("[Debug]ChatManager OnConnected:" + channel);
			
			// Members whose status is Join are added as chat friends by uid, so their online
			// changes arrive in OnStatusUpdate. Without guild info no friends are added.
			if (null != GuildManager.guildBaseInfo) {
				List<string> addName = new List<string>();
				for(int i = 0; i < GuildManager.guildBaseInfo.members.Length; i++) {
					if(GuildManager.guildBaseInfo.members[i].status == (int)GuildSettingParam.GuildStatus.Join) {
						addName.Add(GuildManager.guildBaseInfo.members[i].uid.ToString());
					}
				}
				chatClient.AddFriends(addName.ToArray());
			}

			// オンラインステータスにする
			chatClient.SetOnlineStatus(ChatUserStatus.Online);
		}

		// OnConnectEvent fires before isWaitConnect turns true, so a poller sees the flag only
		// after listeners have run.
		if(OnConnectEvent != null)
		{
			OnConnectEvent();
		}

		isWaitConnect = true;
	}

	// *********************************************************************************
	// 切断した時の処理
	// *********************************************************************************
	public void OnDisconnected()
	{
		DebugPlayMode.Log("[Debug]ChatManager OnDisconnected");
		_onlineCount--;

		// Listeners first get false, but only when neither Disconnect nor an error marked this
		// disconnect. They then get true in every case.
		if(!_forceDisconnect)
		{
			if(OnDisconnectedEvent != null)
			{
				OnDisconnectedEvent(false);
			}
		}

		if(OnDisconnectedEvent != null)
		{
			OnDisconnectedEvent(true);
		}

		// With the client dropped, CanChat returns false and sends are skipped until Connect
		// builds a new client.
		isWaitDisconnect = true;
		chatClient = null;
	}

	// *********************************************************************************
	// チャンネルを購読した時
	// *********************************************************************************
	public void OnSubscribed(string[] channels, bool[] results)
	{
		DebugPlayMode.Log("[Debug]ChatManager OnSubscribed channels:" + string.Join(", ", channels));

		if(OnSubscribedEvent != null)
		{
			OnSubscribedEvent(channels, results);
		}
	}

	// *********************************************************************************
	// チャンネル一覧から解除した時
	// *********************************************************************************
	public void OnUnsubscribed(string[] channels)
	{
		DebugPlayMode.Log("[Debug]ChatManager OnUnsubscribed channels:" + string.Join(", ", channels));
		
		if(OnUnsubscribedEvent != null)
		{
			OnUnsubscribedEvent(channels);
		}
	}

	// *********************************************************************************
	// クライアントの状態が変わったら
	// *********************************************************************************
	public void OnChatStateChange(ChatState state)
	{
		DebugPlayMode.Log("[Debug]ChatManager OnChatStateChange state:" + state.ToString());

		if(OnChatStateChangeEvent != null)
		{
			OnChatStateChangeEvent(state);
		}
	}

	// *********************************************************************************
	// メッセージを受信した時
	// *********************************************************************************
	public void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
		// Senders and messages are turned into JSON only for the log; the event receives the
		// original arrays.
		DebugPlayMode.Log("[Debug]ChatManager OnGetMessages channelName:" + channelName + ", senders: " + JsonMapper.ToJson(senders) + ", messages:" + JsonMapper.ToJson(messages));

		if(OnGetMessagesEvent != null)
		{
			OnGetMessagesEvent(channelName, senders, messages);
		}
	}

	// *********************************************************************************
	// プライベートメッセージを受信した時
	// *********************************************************************************
	public void OnPrivateMessage(string sender, object message, string channelName)
	{
		DebugPlayMode.Log("[Debug]ChatManager OnPrivateMessage sender:" + sender + ", message:" + message + ", channelName:" + channelName);

		if(OnPrivateMessageEvent != null)
		{
			OnPrivateMessageEvent(sender, message, channelName);
		}
	}

	// *********************************************************************************
	// ユーザーのステータスが変わったら
	// *********************************************************************************
	public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
		DebugPlayMode.Log("[Debug]ChatManager OnStatusUpdate user: " + user + ", status:" + status);

		// memberCount is the upper bound for the online tally.
		int memberCount = GuildManager.GetGuildMemberCount(GuildManager.guildBaseInfo.members);

		// Any status other than Online counts as going offline. Example: with 5 members and a
		// tally of 5, another Online update leaves it at 5. With a tally of 0, an offline update
		// keeps it at 0.
		if(status == ChatUserStatus.Online)
		{
			_onlineCount++;

			if(memberCount < _onlineCount)
			{
				_onlineCount = memberCount;
			}
		}
		else
		{
			_onlineCount--;
			
			if(_onlineCount < 0)
			{
				_onlineCount = 0;
			}
		}

		if(OnStatusUpdateEvent != null)
		{
			OnStatusUpdateEvent(user, status, gotMessage, message);
		}
	}

	/// <summary>
	/// デバック関連のコールバック
	/// </summary>
	/// <param name="level">Level.これがDebugLevel.Errorの時はチャットへの接続に失敗してる</param>
	/// <param name="message">Message.</param>
	public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
	{
		// An error-level message is taken as a failed connection. Both wait flags are released so
		// pollers stop, and _forceDisconnect suppresses the false notification in a later
		// OnDisconnected.
		if(level == ExitGames.Client.Photon.DebugLevel.ERROR)
		{
			DebugPlayMode.LogError("[Debug]" + message);
			isWaitConnect = true;
			isWaitDisconnect = true;
			_forceDisconnect = true;
			DebugPlayMode.LogError("[Debug]接続失敗");
		}
		else if(level == ExitGames.Client.Photon.DebugLevel.WARNING)
		{
			DebugPlayMode.LogWarning("[Debug]" + message);
		}
		else
		{
			DebugPlayMode.Log("[Debug]" + message);
		}

		if(DebugReturnEvent != null)
		{
			DebugReturnEvent(level, message);
		}
	}

	/// <summary>
	/// ギルドチャットにメッセージを送信する
	/// </summary>
	/// <param name="message">送信するメッセージ</param>
	public void SendChatMessage(string message)
	{
		// Null or empty text is not sent.
		if (string.IsNullOrEmpty (message))
			return;

		string channel = string.Format("guild_{0}", _guildId);		// 宛先
		// The chat line is wrapped as a ChatLog entry that carries the sender's name, guild role
		// and the current time from DinoDateTime.
		string jsonChatData = JsonMapper.ToJson(new GuildTimeLineData()
		{
			sendType = (int) GuildSettingParam.SendType.Photon,
			timeLineType = (int)GuildSettingParam.TimeLineType.ChatLog,
			targetName = DApiReceiverData.playerData.playerName,
			optionName = string.Empty,
			role = GuildManager.GetUserRole(DApiReceiverData.playerData.playerNo),
			actDateTime = DinoDateTime.GetDinosaurPstTime(),
			message = message
		});
		DebugPlayMode.Log("[Test]jsonChatData:" + jsonChatData);
		
		// Without a client the message is built and logged but not published.
		if(chatClient != null)
		{
			chatClient.PublishMessage(channel, jsonChatData, ChatSendWebhock);			// チャットデータ送信
		}
	}

	/// <summary>
	/// ギルドチャットにイベント内容を送信する
	/// </summary>
	/// <param name="timeLineType">送信タイプ</param>
	/// <param name="targetName">対象者名</param>
	/// <param name="optionName">備考者名</param>
	/// <param name="message">メッセージ定義名</param>
	public void SendEventMessage(int timeLineType, string targetName, string optionName = "", string message = "")
	{
		// Unlike SendChatMessage, this makes no empty check, sets role to 0 and passes false as
		// the webhook flag; the caller supplies the type and names.
		string channel = string.Format("guild_{0}", _guildId);		// 宛先
		string jsonChatData = JsonMapper.ToJson(new GuildTimeLineData()
		{
			sendType = (int) GuildSettingParam.SendType.Photon,
			timeLineType = timeLineType,
			targetName = targetName,
			optionName = optionName,
			role = 0,
			actDateTime = DinoDateTime.GetDinosaurPstTime(),
			message = message
		});
		DebugPlayMode.Log("[Test]jsonChatData:" + jsonChatData);

		if(chatClient != null)
		{
			chatClient.PublishMessage(channel, jsonChatData, false);			// チャットデータ送信
		}
	}

	/// <summary>
	/// チャット接続しているかどうかを返す
	/// </summary>
	/// <returns><c>true</c>, if chat was canned, <c>false</c> otherwise.</returns>
	public bool CanChat()
	{
		// This is false whenever no client exists; otherwise it is the client's own CanChat.
		bool canChat = false;

		if(chatClient != null)
		{
			canChat = chatClient.CanChat;
		}

		return(canChat);
	}

	/// <summary>
	/// オンラインメンバーのカウントを返す
	/// </summary>
	/// <returns>The online count.</returns>
	public int GetOnlineCount()
	{
		// Returns the tally as kept by OnStatusUpdate and OnDisconnected.
		return(_onlineCount);
	}
}
