// Stand-in of the game's HTTP server (the dinosaurPuzzleApi that DApiAccess, GameAuthentication,
// PlayerDeleteDebug and AndroidBinding call). It listens on 127.0.0.1 only, answers each route in
// the envelope the client reads ({"code":1,"datas":...}, URL-escaped, gzip+Base64 where the client
// unpacks so), keeps in memory what the set-routes send so that the get-routes return it, serves
// master data from seed.json, and refuses every purchase receipt.
// Routes are matched on the tail of the path, so any base prefix works, e.g.
// http://127.0.0.1:PORT/dinosaurPuzzleApi/HttpRequestsPlayerdata/getPlayerData/5/0.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	/// How a reply is wrapped, after the decoding each client call does.
	enum Shape
	{
		/// URL-escaped {"code":1,"datas":...}.
		Plain,
		/// URL-escaped Base64 of the gzipped, URL-escaped envelope (player data, all map data, master data, breed, league).
		Zipped,
		/// As Zipped, without the outer escape (the arena ranking list).
		ZippedRaw,
		/// URL-escaped {"code":1,"data":...} (checkTryArenaLeague).
		DataKey,
		/// A code other than 1: the client reports an error (and retries).
		Refused,
		/// A plain HTML page (the help page the web view opens).
		Html,
	}

	sealed class Reply
	{
		public Shape Shape;
		public JsonNode Datas;
		public string Html;
	}

	public sealed partial class Server : IDisposable
	{
		static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly Dictionary<string, Func<Request, Reply>> routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.Ordinal);
		readonly List<Request> received = new List<Request>();
		HttpListener listener;

		/// Master data and fixed settings, read from the embedded seed.json.
		public JsonObject Seed { get; }
		/// Everything the clients have sent and the server has made of it. Lock it while reading.
		public Store Store { get; } = new Store();
		/// The server's clock (Pacific standard time, as the game reads it). Tests may replace it.
		public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow.AddHours(-8);
		public int Port { get; private set; }
		/// The value for DINOSAUR_API_PATH.
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/dinosaurPuzzleApi/"; } }

		public Server()
		{
			using (var seed = typeof(Server).Assembly.GetManifestResourceStream("GameServer.seed.json"))
				Seed = JsonNode.Parse(seed).AsObject();
			AddMasterRoutes();
			AddPlayerRoutes();
			AddAuthRoutes();
			AddFriendRoutes();
			AddArenaRoutes();
			AddGuildRoutes();
		}

		/// Starts listening on 127.0.0.1; port 0 takes a free port. Returns the bound port.
		public int Start(int port = 0)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port;
				if (p == 0)
				{
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					p = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { l.Start(); }
				catch (HttpListenerException) when (port == 0 && attempt < 10) { l.Close(); continue; }
				listener = l;
				Port = p;
				Task.Run(() => Serve(l));
				return p;
			}
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		public void Dispose() { Stop(); }

		/// Every request received so far, in order.
		public IReadOnlyList<Request> Received { get { lock (received) return received.ToArray(); } }

		/// The last request received on a route (its name as in the URL, e.g. "setPlayerData"), or null.
		public Request LastReceived(string route)
		{
			lock (received) return received.LastOrDefault(r => r.Route == route);
		}

		async Task Serve(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext context;
				try { context = await l.GetContextAsync(); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			string body = null;
			string contentType = "text/plain; charset=utf-8";
			try
			{
				Request request = Request.Read(context.Request, routes.ContainsKey);
				lock (received) received.Add(request);
				if (request.Route == null)
				{
					Console.Error.WriteLine("[GameServer] no route: " + request.Path);
				}
				else
				{
					Reply reply;
					lock (Store) reply = routes[request.Route](request);
					body = Encode(reply);
					if (reply.Shape == Shape.Html) contentType = "text/html; charset=utf-8";
				}
			}
			catch (Exception e)
			{
				// A request the server can't read (bad Base64, JSON or numbers) gets an error code,
				// so the client's call ends instead of waiting.
				Console.Error.WriteLine("[GameServer] " + context.Request.Url.AbsolutePath + ": " + e.Message);
				body = Encode(Refused());
			}
			var response = context.Response;
			try
			{
				response.StatusCode = body == null ? 404 : 200;
				response.ContentType = contentType;
				byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException) { }
		}

		static string Encode(Reply reply)
		{
			switch (reply.Shape)
			{
				case Shape.Html: return reply.Html;
				case Shape.Refused: return Escape(new JsonObject { ["code"] = 0, ["datas"] = null }.ToJsonString(JsonOut));
			}
			var envelope = new JsonObject { ["code"] = 1, [reply.Shape == Shape.DataKey ? "data" : "datas"] = reply.Datas };
			string json = envelope.ToJsonString(JsonOut);
			if (reply.Shape == Shape.Plain || reply.Shape == Shape.DataKey) return Escape(json);
			string packed = Convert.ToBase64String(GZip(Encoding.ASCII.GetBytes(Escape(json))));
			return reply.Shape == Shape.Zipped ? Escape(packed) : packed;
		}

		/// Percent-escapes all but the unreserved characters, so the client's UnEscapeURL gives the text back.
		static string Escape(string s) { return Uri.EscapeDataString(s); }

		static byte[] GZip(byte[] data)
		{
			var output = new MemoryStream();
			using (var gzip = new GZipStream(output, CompressionLevel.Fastest)) gzip.Write(data, 0, data.Length);
			return output.ToArray();
		}

		void Route(string name, Func<Request, Reply> handler) { routes.Add(name, handler); }

		static Reply Ok(JsonNode datas) { return new Reply { Shape = Shape.Plain, Datas = datas }; }
		static Reply Zipped(JsonNode datas) { return new Reply { Shape = Shape.Zipped, Datas = datas }; }
		static Reply Refused() { return new Reply { Shape = Shape.Refused }; }

		/// A copy of a stored or seed node, to place inside a reply.
		static JsonNode Copy(JsonNode node) { return node == null ? null : node.DeepClone(); }

		/// Dates as the client's LitJson and DateTime.Parse read them.
		static string Date(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }

		DateTime Now { get { return Clock(); } }
	}

	/// One request as received, with its path values, query and form fields decoded once.
	public sealed class Request
	{
		public string Method { get; private set; }
		public string Path { get; private set; }
		/// The route's name as in the URL (e.g. "setPlayerData"), or null if none matched.
		public string Route { get; private set; }
		/// The path segments after the route's name.
		public string[] Args { get; private set; }
		public Dictionary<string, string> Query { get; } = new Dictionary<string, string>();
		public Dictionary<string, string> Form { get; } = new Dictionary<string, string>();

		internal static Request Read(HttpListenerRequest http, Func<string, bool> isRoute)
		{
			var request = new Request { Method = http.HttpMethod, Path = http.Url.AbsolutePath };
			string[] segments = request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
			int at = Array.FindIndex(segments, s => isRoute(s));
			request.Route = at < 0 ? null : segments[at];
			request.Args = at < 0 ? new string[0] : segments.Skip(at + 1).ToArray();
			Parse(http.Url.Query.TrimStart('?'), request.Query);
			if (http.HasEntityBody)
			{
				using (var reader = new StreamReader(http.InputStream, Encoding.UTF8))
					Parse(reader.ReadToEnd(), request.Form);
			}
			return request;
		}

		static void Parse(string encoded, Dictionary<string, string> into)
		{
			foreach (string pair in encoded.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				into[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}

		public string Arg(int i) { return i < Args.Length ? Args[i] : ""; }
		public int Int(int i) { int v; int.TryParse(Arg(i), out v); return v; }
		public string Q(string name) { string v; return Query.TryGetValue(name, out v) ? v : ""; }
		public string F(string name) { string v; return Form.TryGetValue(name, out v) ? v : ""; }

		/// A form field that the client escaped itself (WWW.EscapeURL) before adding it to the form.
		public string Escaped(string name) { return WebUtility.UrlDecode(F(name)); }

		/// A form field holding escaped JSON; null when empty.
		public JsonNode Json(string name)
		{
			string s = Escaped(name);
			return string.IsNullOrEmpty(s) ? null : JsonNode.Parse(s);
		}

		/// A form field packed as the client packs player data (escaped Base64 of gzipped UTF-8 text).
		public string PackedText(string name)
		{
			string s = Escaped(name);
			if (s.Length == 0) return "";
			using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(s)), CompressionMode.Decompress))
			using (var reader = new StreamReader(gzip, Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// A packed form field holding JSON; null when empty.
		public JsonNode Packed(string name)
		{
			string s = PackedText(name);
			return s.Length == 0 ? null : JsonNode.Parse(s);
		}
	}
}
