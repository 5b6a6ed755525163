// Stand-in of the Unity engine: WWW, WWWForm, AssetBundle and Caching. Requests are real HTTP
// (System.Net.Http), made at once and to the end when the WWW is created, so the frame loop stays
// deterministic: a yielded WWW is already done. Asset bundles and images are not decoded: a
// downloaded bundle or texture is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// One HTTP exchange, made synchronously.
	internal sealed class HttpExchange
	{
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		public long status;
		public byte[] body = new byte[0];
		/// Null on a 2xx answer; else the status line, or why no answer came.
		public string error;
		public bool networkError;

		public static HttpExchange Run(string method, string url, byte[] content, string contentType, int timeoutSeconds, bool expectContinue)
		{
			var result = new HttpExchange();
			try
			{
				using (var request = new HttpRequestMessage(new HttpMethod(method), url))
				using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds > 0 ? timeoutSeconds : 100)))
				{
					request.Headers.ExpectContinue = expectContinue;
					if (content != null)
					{
						request.Content = new ByteArrayContent(content);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					using (HttpResponseMessage response = s_Client.Send(request, cancel.Token))
					{
						result.status = (long)response.StatusCode;
						var buffer = new MemoryStream();
						response.Content.ReadAsStream(cancel.Token).CopyTo(buffer);
						result.body = buffer.ToArray();
						if (!response.IsSuccessStatusCode)
							result.error = "HTTP/" + response.Version.ToString(2) + " " + result.status + " " + response.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException)
			{
				result.networkError = true;
				result.error = "Request timeout";
			}
			catch (Exception e) when (e is HttpRequestException || e is IOException || e is UriFormatException || e is InvalidOperationException || e is NotSupportedException)
			{
				result.networkError = true;
				result.error = e.Message;
			}
			return result;
		}
	}

	/// URL escaping as Unity does it: UTF-8 bytes, space as '+', other reserved bytes as %xx.
	internal static class UrlCoding
	{
		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		public static string Escape(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}

		public static string UnEscape(string s)
		{
			if (s == null) return null;
			var bytes = new List<byte>();
			byte[] src = Encoding.UTF8.GetBytes(s);
			for (int i = 0; i < src.Length; i++)
			{
				if (src[i] == '+') bytes.Add((byte)' ');
				else if (src[i] == '%' && i + 2 < src.Length && IsHex(src[i + 1]) && IsHex(src[i + 2]))
				{
					bytes.Add(Convert.ToByte(((char)src[i + 1]).ToString() + (char)src[i + 2], 16));
					i += 2;
				}
				else bytes.Add(src[i]);
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}

		static bool IsHex(byte b) { return Uri.IsHexDigit((char)b); }
	}

	/// Fields sent as an application/x-www-form-urlencoded body.
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				var parts = new List<string>();
				foreach (var f in m_Fields) parts.Add(UrlCoding.Escape(f.Key) + "=" + UrlCoding.Escape(f.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}

		internal const string ContentType = "application/x-www-form-urlencoded";
	}

	/// A downloaded bundle. Its contents are not read: the main asset is a blank texture.
	public class AssetBundle : Object
	{
		public Object mainAsset { get; internal set; }
		public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) mainAsset = null; }
	}

	/// The legacy web request: GET, or POST with a form. Done once created.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly HttpExchange m_Exchange;
		AssetBundle m_Bundle;

		public WWW(string url) { this.url = url; m_Exchange = HttpExchange.Run("GET", url, null, null, 0, false); }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			m_Exchange = HttpExchange.Run("POST", url, form.data, WWWForm.ContentType, 0, false);
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return m_Exchange.error; } }
		public string text { get { return Encoding.UTF8.GetString(m_Exchange.body); } }
		public Texture2D texture { get { return new Texture2D(); } }
		public AssetBundle assetBundle { get { return error == null ? m_Bundle ?? (m_Bundle = new AssetBundle { mainAsset = new Texture2D() }) : null; } }

		public void Dispose() { }

		public static string EscapeURL(string s) { return UrlCoding.Escape(s); }
		public static string UnEscapeURL(string s) { return UrlCoding.UnEscape(s); }

		/// Downloads the bundle; nothing is kept in a cache, so each call fetches it again.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
}
