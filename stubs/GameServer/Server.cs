// Stand-in for the game's server (not its real logic): one HTTP server on 127.0.0.1 that answers the client's API paths.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MessagePack;
using WebSocketSharp.Server;

namespace GameServer
{
	/// <summary>
	/// The running server. HTTP requests are dispatched to the routes registered in the Routes*.cs files (partial class);
	/// WebSocket services can be added to <see cref="Http"/> (WebSocketSharp's HttpServer serves both).
	/// Wire format: form-encoded requests (GET: query), MsgPack map bodies keyed by the client's Body field names,
	/// errors as {code, message} (ApiErrorBody), headers x-date (ms), X-Client-Version, X-MasterData-Version.
	/// </summary>
	public sealed partial class Server : IDisposable
	{
		public const int DefaultPort = 18080;

		/// <summary>The port served (the chosen one when started with port 0).</summary>
		public int Port { get; }

		/// <summary>The in-memory state: settings, master data, accounts, players, rooms. Tests may change it.</summary>
		public State State { get; }

		/// <summary>The underlying HTTP/WebSocket server, for adding WebSocket services.</summary>
		public HttpServer Http { get; }

		/// <summary>Base URL of the API, e.g. http://127.0.0.1:18080</summary>
		public string BaseUrl => "http://127.0.0.1:" + Port;

		readonly List<Route> routes = new();

		/// <summary>Starts serving on 127.0.0.1:port (0 = any free port) with a fresh state.</summary>
		public static Server Start(int port = DefaultPort, State state = null) => new Server(port, state ?? new State());

		Server(int port, State state)
		{
			State = state;
			Port = port != 0 ? port : FreePort();
			RegisterRoutes();
			if (State.Accounts.Count == 0) SeedBots();
			Http = new HttpServer(IPAddress.Loopback, Port);
			Http.Log.Output = (data, file) => { };
			Http.OnGet += (s, e) => Serve(e);
			Http.OnPost += (s, e) => Serve(e);
			Http.OnPut += (s, e) => Serve(e);
			Http.OnDelete += (s, e) => Serve(e);
			AddServices();
			Http.Start();
		}

		/// <summary>Adds the WebSocket services (chat, battle rooms) to <see cref="Http"/> before it listens; written in
		/// the sockets part's own partial file.</summary>
		partial void AddServices();

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			var p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		public void Dispose()
		{
			if (Http.IsListening) Http.Stop();
		}

		// ---- routes ----

		delegate object Handler(Request r);

		sealed class Route
		{
			public string Method;
			public Regex Path;
			public bool ThreeLegged;
			public Handler Handler;
		}

		/// <summary>Registers a route; the path pattern may hold {name} parts (one path segment each).</summary>
		void On(string method, string path, Handler handler, bool threeLegged = true)
		{
			var pattern = "^" + Regex.Replace(path.Trim('/'), @"\{(\w+)\}", "(?<$1>[^/]+)") + "$";
			routes.Add(new Route { Method = method, Path = new Regex(pattern), ThreeLegged = threeLegged, Handler = handler });
		}

		/// <summary>An answer with an error status and an ErrorCode body, thrown by a handler.</summary>
		public sealed class ApiError : Exception
		{
			public int Status;
			public ulong Code;
			public ApiError(int status, ulong code, string message = null) : base(message ?? ("error " + code)) { Status = status; Code = code; }
		}

		/// <summary>A plain status answer with no body (e.g. 204).</summary>
		sealed class StatusOnly { public int Status; }
		static readonly object NoContent = new StatusOnly { Status = 204 };

		/// <summary>One request as a handler sees it.</summary>
		public sealed class Request
		{
			public string Method;
			public string Path;
			public Dictionary<string, string> Form = new();
			public Dictionary<string, string> Headers = new(StringComparer.OrdinalIgnoreCase);
			public Match Match;
			public Account Account;
			public PlayerState Player => Account?.Player;

			public string Arg(string name) => Match.Groups[name].Value;
			public ulong Id(string name) => ulong.TryParse(Arg(name), out var v) ? v : throw new ApiError(404, (ulong)ErrorCodes.Unknown, "bad id");
			/// <summary>A number the client sent, else 400.</summary>
			public static ulong Parse(string s) => ulong.TryParse(s, out var v) ? v : throw new ApiError(400, (ulong)ErrorCodes.Unknown, "not a number: " + s);
			public string Str(string key) => Form.TryGetValue(key, out var v) ? v : null;
			public ulong U(string key, ulong def = 0) => Form.TryGetValue(key, out var v) && ulong.TryParse(v, out var n) ? n : def;
			public bool B(string key) => Form.TryGetValue(key, out var v) && (v == "true" || v == "1");
			/// <summary>A comma-separated list of ids (empty parts skipped).</summary>
			public List<ulong> Ids(string key) => (Str(key) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToList();
			/// <summary>The values of key[0], key[1], ... in order.</summary>
			public List<string> Indexed(string key)
			{
				var list = new List<string>();
				for (var i = 0; Form.TryGetValue(key + "[" + i + "]", out var v); i++) list.Add(v);
				return list;
			}
		}

		void Serve(HttpRequestEventArgs e)
		{
			var req = e.Request;
			var res = e.Response;
			int status = 200;
			byte[] body;
			try
			{
				var r = new Request { Method = req.HttpMethod.ToUpperInvariant(), Path = req.Url.AbsolutePath.Trim('/') };
				foreach (var key in req.Headers.AllKeys) r.Headers[key] = req.Headers[key];
				ParseForm(req.Url.Query.TrimStart('?'), r.Form);
				if (req.HasEntityBody)
				{
					using var sr = new StreamReader(req.InputStream, Encoding.UTF8);
					ParseForm(sr.ReadToEnd(), r.Form);
				}
				object result;
				lock (State)
				{
					result = Dispatch(r, res);
				}
				if (result is StatusOnly so) { status = so.Status; body = null; }
				else if (result is byte[] raw) body = raw;
				else body = Pack(result ?? new Dictionary<string, object>());
			}
			catch (ApiError err)
			{
				status = err.Status;
				body = Pack(new Dictionary<string, object> { ["code"] = err.Code, ["message"] = err.Message });
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("GameServer: " + ex);
				status = 500;
				body = Pack(new Dictionary<string, object> { ["code"] = (ulong)ErrorCodes.Unknown, ["message"] = ex.Message });
			}
			res.StatusCode = status;
			res.KeepAlive = false; // WebSocketSharp's listener mishandles a reused connection
			res.Headers.Add("x-date", State.NowMs.ToString());
			res.Headers.Add("X-Client-Version", State.ClientVersion);
			res.Headers.Add("X-MasterData-Version", State.MasterDataVersion.ToString());
			if (body == null) { res.Close(); return; }
			res.ContentType = "application/x-msgpack";
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body, 0, body.Length);
			res.Close();
		}

		object Dispatch(Request r, WebSocketSharp.Net.HttpListenerResponse res)
		{
			// Files (asset bundles, static images) are plain GETs without a signature.
			if (r.Method == "GET" && (r.Path.StartsWith("bundles/") || r.Path.StartsWith("static/"))) return ServeFile(r);

			Route route = null;
			foreach (var x in routes)
			{
				if (x.Method != r.Method) continue;
				var m = x.Path.Match(r.Path);
				if (m.Success) { route = x; r.Match = m; break; }
			}
			if (route == null)
			{
				if (routes.Any(x => x.Path.IsMatch(r.Path))) throw new ApiError(405, (ulong)ErrorCodes.Unknown, "method not allowed");
				throw new ApiError(404, (ulong)ErrorCodes.Unknown, "no route " + r.Method + " " + r.Path);
			}

			if (State.Maintenance) throw new ApiError(503, (ulong)ErrorCodes.Maintenance, "maintenance");
			if (State.FaultStatus != 0) throw new ApiError(State.FaultStatus, (ulong)ErrorCodes.Unknown, "server fault");

			// OAuth: the client always signs; a 3-legged request must carry a token that refresh_token handed out.
			var oauth = ParseOAuth(r.Headers.TryGetValue("Authorization", out var auth) ? auth : null);
			if (oauth == null || !oauth.ContainsKey("oauth_signature") || !oauth.TryGetValue("oauth_consumer_key", out var ck) || ck != State.ConsumerKey)
				throw new ApiError(403, (ulong)ErrorCodes.Unknown, "no or bad OAuth signature");
			if (route.ThreeLegged)
			{
				oauth.TryGetValue("oauth_token", out var token);
				var account = token == null ? null : State.Accounts.FirstOrDefault(a => a.Token == token);
				if (account == null || account.ExpiresAt < State.NowMs) throw new ApiError(403, (ulong)ErrorCodes.Unknown, "unknown or expired token");
				r.Account = account;
				CheckVersions(r);
				if (account.Player.Banned) throw new ApiError(400, (ulong)ErrorCodes.BannedPlayer, "banned");
			}
			return route.Handler(r);
		}

		/// <summary>406 when the client's application or master data version is older than the server's.</summary>
		void CheckVersions(Request r)
		{
			if (r.Headers.TryGetValue("User-Agent", out var ua))
			{
				var m = Regex.Match(ua, @"^Stylish/([0-9.]+)");
				if (m.Success && Version.TryParse(m.Groups[1].Value, out var client) && Version.TryParse(State.ClientVersion, out var server) && client < server)
					throw new ApiError(406, (ulong)ErrorCodes.Unknown, "application update required");
			}
			if (r.Headers.TryGetValue("X-MasterData-Version", out var mv) && ulong.TryParse(mv, out var v) && v < State.MasterDataVersion)
				throw new ApiError(406, (ulong)ErrorCodes.Unknown, "master data update required");
		}

		static Dictionary<string, string> ParseOAuth(string header)
		{
			if (header == null || !header.StartsWith("OAuth ", StringComparison.OrdinalIgnoreCase)) return null;
			var d = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(header.Substring(6), @"([\w]+)\s*=\s*""([^""]*)"""))
				d[m.Groups[1].Value] = Uri.UnescapeDataString(m.Groups[2].Value);
			return d;
		}

		static void ParseForm(string text, Dictionary<string, string> form)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var i = pair.IndexOf('=');
				var k = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
				form[k] = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
			}
		}

		/// <summary>Packs a tree of maps (string keys), lists and primitives as MsgPack.</summary>
		public static byte[] Pack(object value) => MessagePackSerializer.Serialize<object>(value, MessagePackSerializerOptions.Standard);
	}

	/// <summary>The client's ErrorCode values used here (GameEnums.cs).</summary>
	public enum ErrorCodes : ulong
	{
		Unknown = 1000, Maintenance = 2000, NoRelatedAccount = 3000, NoRelatedPlayer = 3100, SocialLinkExists = 3200,
		BannedPlayer = 3300, TransferCodeNotFound = 3400, PlayerBirthdayAlreadyRegistered = 4100,
		EquipmentInventoryExtensionMax = 5000, EquipmentInventoryFull = 5100, StockItemCountMax = 5200,
		EnhancementMaterialProtectedEquipment = 5300, SellProtectedEquipment = 5400, IncludeNGWord = 6000,
		RoomIsFull = 7000, RoomIsInBattle = 7100, RoomIsClosed = 7200, NotEnoughTotalPowerForJoinQuest = 7300,
		NotPlayableEventQuest = 7400, RoomIsExpired = 7500, GachaExpired = 8000, DisabledKeyEventChapter = 9000,
		UnplayableKeyEventChapter = 9100, OutOfSalePeriod = 10000, LimitedProductSoldOut = 10100,
		PromotionDoseNotApply = 11000, AlreadyClanJoined = 12000, NotClanMember = 12010, AlreadySendJoinRequest = 12100,
		NotSendClanJoinRequest = 12110, ClanMemberIsFull = 12200, RequirementTotalPowerIsNotSatisfy = 12300,
		NotExistedClanException = 12500,
	}
}
