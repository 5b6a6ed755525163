// Stand-in of the Unity engine: UnityWebRequest. Real HTTP (System.Net.Http), made at once and to
// the end by Send/SendWebRequest, so the operation it returns is already done when yielded.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_Data = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(m_Data); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone { get { return webRequest.isDone; } }
	}

	public class UnityWebRequest : IDisposable
	{
		byte[] m_Body;
		string m_ContentType;
		HttpExchange m_Exchange;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
			downloadHandler = new DownloadHandler();
		}

		public string url { get; set; }
		public string method { get; set; }
		/// Seconds before the request gives up; 0 waits as long as the transport allows.
		public int timeout { get; set; }
		public bool useHttpContinue { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }

		public bool isDone { get { return m_Exchange != null; } }
		public bool isNetworkError { get { return m_Exchange != null && m_Exchange.networkError; } }
		/// As in Unity 5/2017.1: true for a failure of the transport, not for an HTTP error status.
		public bool isError { get { return isNetworkError; } }
		public string error { get { return m_Exchange == null ? null : m_Exchange.error; } }
		public float downloadProgress { get { return isDone ? 1f : 0f; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, "POST") { m_Body = formData.data, m_ContentType = WWWForm.ContentType };
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Exchange == null)
			{
				m_Exchange = HttpExchange.Run(method, url, m_Body, m_ContentType, timeout, useHttpContinue);
				if (downloadHandler != null) downloadHandler.m_Data = m_Exchange.body;
			}
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		/// The request has already ended when Send returns: nothing is left to abort.
		public void Abort() { }
		public void Dispose() { }

		public static string EscapeURL(string s) { return UrlCoding.Escape(s); }
		public static string UnEscapeURL(string s) { return UrlCoding.UnEscape(s); }
	}
}
