// Stand-in for the Facebook SDK for Unity. Sign-in is not rebuilt: the SDK initialises, but no
// one is ever logged in. A log-in answers cancelled, and a Graph call answers with an error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
		string TargetUrl { get; }
	}

	public class AccessToken
	{
		/// Null: no one is logged in.
		public static AccessToken CurrentAccessToken { get { return null; } }
		public string TokenString { get; }
		public string UserId { get; }
	}

	/// The answer of a call that did not reach Facebook.
	class ResultBase : ILoginResult, IAppLinkResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }
		public string Url { get { return null; } }
		public string TargetUrl { get { return null; } }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null) callback(new ResultBase { Cancelled = true });
		}

		public static void LogOut() { }

		public static void API(string query, HttpMethod method, FacebookDelegate<IResult> callback = null, IDictionary<string, string> formData = null)
		{
			if (callback != null) callback(new ResultBase { Error = "Not logged in" });
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IResult> callback = null)
		{
			if (callback != null) callback(new ResultBase { Error = "Not logged in" });
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IResult> callback = null)
		{
			if (callback != null) callback(new ResultBase { Error = "Not logged in" });
		}

		public static class Mobile
		{
			/// No app link started this run: the answer holds no URL.
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				if (callback != null) callback(new ResultBase());
			}
		}
	}
}
