// Stand-in for the game's server (not its real logic): the server's in-memory state and settings.
global using Row = System.Collections.Generic.Dictionary<string, object>;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	/// <summary>
	/// Everything the server knows. Requests are served one at a time under a lock on this object; code on other
	/// threads (WebSocket services) locks it too. Rows are maps keyed by the client's field names.
	/// </summary>
	public sealed partial class State
	{
		// ---- settings (the client's AppConfig must carry the same keys) ----
		/// <summary>AES-128 key (16 UTF-8 bytes) of the account fields and of the token blob (AppConfig.EncryptSecretKey).</summary>
		public string EncryptSecretKey = "StandInSecretKey";
		public string ConsumerKey = "standin-consumer-key";
		public string ConsumerSecret = "standin-consumer-secret";
		/// <summary>Lowest client application version served (older → 406 with X-Client-Version).</summary>
		public string ClientVersion = "1.0.0";
		/// <summary>Current master data version (a client sending an older X-MasterData-Version gets 406).</summary>
		public ulong MasterDataVersion = 1;
		/// <summary>versions/in_review answer (an iOS version under review, none by default).</summary>
		public string InReviewVersion = "";
		/// <summary>True: every API request answers 503 Maintenance.</summary>
		public bool Maintenance;
		/// <summary>Not 0: every API request answers this status (a server fault, 5xx) with no known error code.</summary>
		public int FaultStatus;
		public long TokenLifetimeMs = 24L * 3600 * 1000;
		/// <summary>Words refused in names, descriptions and chat (400 IncludeNGWord).</summary>
		public List<string> NgWords = new() { "ngword" };
		/// <summary>Set to pin the server's clock (epoch ms).</summary>
		public long? FixedNowMs;
		public long NowMs => FixedNowMs ?? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		// ---- master data ----
		/// <summary>Master tables by the MasterDataBody field name (worlds, chapters, ...), read from data/master/*.json.</summary>
		public readonly Dictionary<string, List<Row>> Master = new();
		/// <summary>MasterDataBody.configs.</summary>
		public Row Configs = new();
		/// <summary>Bundle bytes by file name (manifests of data/bundles.txt).</summary>
		public readonly Dictionary<string, byte[]> BundleFiles = new();
		/// <summary>announcements/list rows (data/announcements.json).</summary>
		public List<Row> Announcements = new();
		/// <summary>What players/initialize gives a new player (data/start.json).</summary>
		public Row Start = new();

		// ---- players ----
		public readonly List<Account> Accounts = new();
		public IEnumerable<PlayerState> Players => Accounts.Select(a => a.Player);

		/// <summary>Gacha contents by gacha id: [kind, id, weight] (data/gacha_contents.json).</summary>
		public Row GachaContents = new();
		public readonly Random Random = new(1);

		// ---- billing ----
		/// <summary>Developer payloads handed out by purchases/check.</summary>
		public readonly Dictionary<string, (PlayerState player, ulong product)> Payloads = new();
		/// <summary>Payloads a test marked paid (the store stand-in never pays by itself).</summary>
		public readonly HashSet<string> Paid = new();
		/// <summary>Test-only: the store has been paid for this developer payload (see Payloads), so purchases/deliver
		/// delivers it once.</summary>
		public void MarkPaid(string developerPayload) => Paid.Add(developerPayload);

		ulong nextId = 1000;
		public ulong NextId() => ++nextId;

		public State()
		{
			LoadMaster();
		}

		public List<Row> Table(string name) => Master.TryGetValue(name, out var t) ? t : new List<Row>();
		public Row Find(string table, ulong id) => Table(table).FirstOrDefault(r => r.U("id") == id);

		public PlayerState FindPlayer(ulong id) => Players.FirstOrDefault(p => p.Id == id);

		public bool HasNgWord(string text) => text != null && NgWords.Any(w => text.Contains(w, StringComparison.OrdinalIgnoreCase));

		// ---- accounts and tokens ----

		/// <summary>Makes an account with a new player (no name yet, so the client runs the tutorial).</summary>
		public Account Register(string uuid)
		{
			var account = new Account { Id = NextId(), Uuid = uuid };
			account.Player = new PlayerState(this, account.Id);
			Accounts.Add(account);
			NewToken(account);
			return account;
		}

		/// <summary>Hands out a new token and secret (32 characters each) and returns the blob the client decrypts:
		/// Base64(IV(16) ‖ AES-128-CBC-PKCS7(key = UTF-8 of EncryptSecretKey, ASCII(token ‖ secret))).</summary>
		public string NewToken(Account account)
		{
			account.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			account.Secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			account.ExpiresAt = NowMs + TokenLifetimeMs;
			return Encrypt(account.Token + account.Secret);
		}

		public string Encrypt(string text)
		{
			using var aes = Aes.Create();
			aes.Key = Encoding.UTF8.GetBytes(EncryptSecretKey);
			aes.GenerateIV();
			var ct = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV, PaddingMode.PKCS7);
			return Convert.ToBase64String(aes.IV.Concat(ct).ToArray());
		}

		/// <summary>Reads a field the client sent as Base64(IV ‖ AES(text)); null when it is not such a field.</summary>
		public string Decrypt(string data)
		{
			try
			{
				var bytes = Convert.FromBase64String(data);
				using var aes = Aes.Create();
				aes.Key = Encoding.UTF8.GetBytes(EncryptSecretKey);
				return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16), PaddingMode.PKCS7));
			}
			catch (Exception e) when (e is FormatException or CryptographicException or ArgumentException)
			{
				return null;
			}
		}

		// ---- master data files ----

		void LoadMaster()
		{
			var asm = typeof(State).Assembly;
			foreach (var res in asm.GetManifestResourceNames().Where(n => n.StartsWith("data/master/") && n.EndsWith(".json")))
			{
				var name = Path.GetFileNameWithoutExtension(res);
				var value = ReadJson(asm, res);
				if (name == "configs") Configs = (Row)value;
				else Master[name] = ((List<object>)value).Cast<Row>().ToList();
			}
			Start = (Row)ReadJson(asm, "data/start.json");
			GachaContents = (Row)ReadJson(asm, "data/gacha_contents.json");
			BattleData = (Row)ReadJson(asm, "data/battles.json");
			Announcements = ((List<object>)ReadJson(asm, "data/announcements.json")).Cast<Row>().ToList();
			ReadBundles(Encoding.UTF8.GetString(DataFile("bundles.txt")));
		}

		/// <summary>data/bundles.txt: one bundle a line (file, situation, tag, assets) → client_asset_bundle_versions
		/// rows and the engine stand-in's manifests ("#StandIn AssetBundle", then "Type&lt;TAB&gt;name[&lt;TAB&gt;base64]").</summary>
		void ReadBundles(string text)
		{
			var rows = Master["client_asset_bundle_versions"] = new List<Row>();
			foreach (var line in text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0 && !l.StartsWith('#')))
			{
				var f = line.Split('\t');
				rows.Add(new Row
				{
					["id"] = (ulong)rows.Count + 1, ["platform"] = 2UL, ["sub_dir"] = "", ["file_name"] = f[0], ["version"] = 1UL, ["crc"] = 0UL,
					["tag"] = f[2], ["situation"] = f[1], ["created_at"] = 0L, ["updated_at"] = 0L,
				});
				var assets = f.Length > 3 ? f[3].Split(' ', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
				if (assets.Length > 0)
					BundleFiles[f[0]] = Encoding.UTF8.GetBytes("#StandIn AssetBundle\n" + string.Join("", assets.Select(a => string.Join("\t", a.Split(':')) + "\n")));
			}
		}

		/// <summary>The bytes of a data file shipped with the server (data/...), or null.</summary>
		public static byte[] DataFile(string path)
		{
			using var s = typeof(State).Assembly.GetManifestResourceStream("data/" + path);
			if (s == null) return null;
			using var m = new MemoryStream();
			s.CopyTo(m);
			return m.ToArray();
		}

		static object ReadJson(Assembly asm, string res)
		{
			using var s = asm.GetManifestResourceStream(res);
			using var doc = JsonDocument.Parse(s, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			return FromJson(doc.RootElement);
		}

		/// <summary>JSON to plain values: integers as long (ulong when larger), other numbers as double.</summary>
		static object FromJson(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(FromJson).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out var l) ? l : e.TryGetUInt64(out var u) ? (object)u : e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null,
		};
	}

	public sealed class Account
	{
		public ulong Id;
		public string Uuid;
		public string Token;
		public string Secret;
		public long ExpiresAt;
		public PlayerState Player;
		/// <summary>Its player was taken over by another device (refresh_token answers NoRelatedPlayer).</summary>
		public bool Transferred;
	}

	/// <summary>One player's rows, kept as the PlayersSelfBody lists (keys are its field names).</summary>
	public sealed class PlayerState
	{
		public static readonly string[] ListNames =
		{
			"parties", "quest_results", "player_units", "equipment_inventory", "item_inventory", "optional_equipments",
			"player_unit_equipments", "follows", "player_stamps", "player_mission_results", "player_released_chapters",
			"player_quest_stamps", "player_gacha_counts", "player_promotion_presents",
		};

		public readonly Row Player;
		public readonly Dictionary<string, List<Row>> Lists = new();
		/// <summary>The present box (player_presents rows).</summary>
		public readonly List<Row> Presents = new();
		public bool Banned;
		public string TransferCode, TransferPassword;
		/// <summary>Store products delivered, by store_coin_products id.</summary>
		public readonly Dictionary<ulong, ulong> Bought = new();
		/// <summary>Event points by event_chapters id (quest points of cleared event quests).</summary>
		public readonly Dictionary<ulong, ulong> EventPoints = new();
		/// <summary>Linked SNS ids by social type.</summary>
		public readonly Dictionary<string, string> SocialIds = new();
		public ulong Id => Player.U("id");
		public string Name => Player["name"] as string ?? "";

		public PlayerState(State state, ulong accountId)
		{
			foreach (var n in ListNames) Lists[n] = new List<Row>();
			var id = state.NextId();
			var now = state.NowMs;
			Player = new Row
			{
				["id"] = id, ["account_id"] = accountId, ["invite_code"] = "INV" + id, ["player_code"] = (100000000 + id).ToString(),
				["name"] = "", ["birthday"] = null, ["purchased_coin_apple"] = 0UL, ["purchased_coin_google"] = 0UL,
				["purchased_coin_service"] = 0UL, ["gold"] = 0UL, ["rank"] = 1UL, ["tutorial"] = 0UL, ["description"] = "",
				["skill_point"] = 0UL, ["selected_party_id"] = null, ["leader_unit_id"] = null,
				["additional_equipment_inventory"] = 0UL, ["created_at"] = now, ["updated_at"] = now,
			};
		}

		public List<Row> this[string list] => Lists[list];
	}

	public static class RowExtensions
	{
		public static ulong U(this Row r, string key) => r.TryGetValue(key, out var v) && v != null ? Convert.ToUInt64(v) : 0;
		public static long L(this Row r, string key) => r.TryGetValue(key, out var v) && v != null ? Convert.ToInt64(v) : 0;
		public static ulong? N(this Row r, string key) => r.TryGetValue(key, out var v) && v != null ? Convert.ToUInt64(v) : null;
		public static string S(this Row r, string key) => r.TryGetValue(key, out var v) ? v as string : null;
		public static bool B(this Row r, string key) => r.TryGetValue(key, out var v) && v is bool b && b;
	}
}
