// Stand-in for the game's server (not its real logic): accounts, the player's own data, master data, versions, files.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterRoutes()
		{
			// 2-legged: before a token exists, or not tied to a player.
			On("POST", "accounts/register", AccountsRegister, threeLegged: false);
			On("POST", "accounts/refresh_token", AccountsRefreshToken, threeLegged: false);
			On("POST", "accounts/transfer", AccountsTransfer, threeLegged: false);
			On("GET", "announcements/list", Announcements, threeLegged: false);
			On("GET", "master_data", r => MasterData(), threeLegged: false);
			On("GET", "versions/in_review", r => new Row { ["ios_in_review_version"] = State.InReviewVersion }, threeLegged: false);

			On("GET", "players/self", r => PlayersSelf(r.Player));
			On("PUT", "players/self", PlayersSelfUpdate);
			On("POST", "players/initialize", PlayersInitialize);
			On("PUT", "players/update_tutorial", PlayersUpdateTutorial);
			On("PUT", "players/register_birthday", PlayersRegisterBirthday);
			On("GET", "players/self/status", PlayersSelfStatus);
			On("GET", "players/self/transfer_code", r => TransferCode(r, null));
			On("POST", "players/self/transfer_code", r => TransferCode(r, r.Str("password")));
			On("POST", "social_accounts/login", SocialLogin);
			On("POST", "social_accounts/logout", SocialLogout);
			RegisterGameRoutes();
			RegisterSocialRoutes();
			RegisterRoomRoutes();
		}

		Account AccountOf(Request r)
		{
			var uuid = State.Decrypt(r.Str("data") ?? "");
			if (string.IsNullOrEmpty(uuid)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "data is not an encrypted uuid");
			return State.Accounts.FirstOrDefault(a => a.Uuid == uuid);
		}

		object AccountsRegister(Request r)
		{
			var uuid = State.Decrypt(r.Str("data") ?? "");
			if (string.IsNullOrEmpty(uuid)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "data is not an encrypted uuid");
			if (State.Accounts.Any(a => a.Uuid == uuid)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "uuid already registered");
			var account = State.Register(uuid);
			AddEquipment(account.Player, BareHandId);
			foreach (var id in (List<object>)State.Start["initial_presents"]) GivePresent(account.Player, Convert.ToUInt64(id));
			return TokenBody(account, State.NewToken(account));
		}

		object AccountsRefreshToken(Request r)
		{
			var account = AccountOf(r) ?? throw new ApiError(400, (ulong)ErrorCodes.NoRelatedAccount, "no account for this uuid");
			if (account.Transferred) throw new ApiError(400, (ulong)ErrorCodes.NoRelatedPlayer, "account transferred");
			return TokenBody(account, State.NewToken(account));
		}

		static Row TokenBody(Account account, string blob) => new() { ["id"] = account.Id, ["data"] = blob, ["expires_at"] = account.ExpiresAt };

		/// <summary>Takes over the player of a transfer code (transfer_type 0 with its password) or of a linked SNS id.</summary>
		object AccountsTransfer(Request r)
		{
			var uuid = State.Decrypt(r.Str("data") ?? "");
			var key = State.Decrypt(r.Str("transfer_token") ?? "");
			if (string.IsNullOrEmpty(uuid) || string.IsNullOrEmpty(key)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "bad fields");
			var from = State.Accounts.FirstOrDefault(a => !a.Transferred && (
				a.Player.TransferCode == key && a.Player.TransferPassword != null && a.Player.TransferPassword == r.Str("password") ||
				a.Player.SocialIds.ContainsValue(key)));
			if (from == null) throw new ApiError(400, (ulong)ErrorCodes.TransferCodeNotFound, "no such transfer code");
			var to = State.Accounts.FirstOrDefault(a => a.Uuid == uuid) ?? State.Register(uuid);
			to.Player = from.Player;
			from.Transferred = true;
			from.Token = null;
			return TokenBody(to, State.NewToken(to));
		}

		object Announcements(Request r)
		{
			var now = State.NowMs;
			return new Row { ["domain"] = BaseUrl + "/static/", ["entries"] = State.Announcements.Where(a => a.L("starts_at") <= now && now < a.L("ends_at")).ToList() };
		}

		object MasterData()
		{
			var body = new Row { ["configs"] = State.Configs };
			foreach (var t in State.Master) body[t.Key] = t.Value;
			return body;
		}

		// ---- players/self ----

		Row PlayersSelf(PlayerState p)
		{
			var body = new Row { ["player"] = p.Player, ["application_status"] = 1UL };
			foreach (var list in p.Lists) body[list.Key] = list.Value;
			return body;
		}

		object PlayersSelfUpdate(Request r)
		{
			var name = r.Str("name");
			var description = r.Str("description");
			if (string.IsNullOrWhiteSpace(name) || name.Length > 12) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "name must have 1 to 12 characters");
			if (State.HasNgWord(name) || State.HasNgWord(description)) throw new ApiError(400, (ulong)ErrorCodes.IncludeNGWord, "NG word");
			r.Player.Player["name"] = name;
			if (description != null) r.Player.Player["description"] = description;
			return Touch(r.Player.Player);
		}

		/// <summary>Gives a new player the first characters (data/start.json) with their weapon
		/// and armour, a party of them and the starting gold; 400 when it was done already.</summary>
		object PlayersInitialize(Request r)
		{
			var p = r.Player;
			if (p.Player.N("selected_party_id") != null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "already initialized");
			var units = new List<ulong>();
			foreach (var cid in (List<object>)State.Start["initial_character_ids"])
				units.Add(AddUnit(p, Convert.ToUInt64(cid))["id"] is ulong id ? id : 0);
			Row first = null;
			for (ulong n = 1; n <= 3; n++)
			{
				var party = NewRow(new Row
				{
					["player_id"] = p.Id, ["number"] = n, ["name"] = "パーティ" + n,
					["player_unit1_id"] = units[0], ["player_unit2_id"] = units.Count > 1 ? units[1] : 0UL, ["player_unit3_id"] = units.Count > 2 ? units[2] : 0UL,
				});
				p["parties"].Add(party);
				first ??= party;
			}
			p.Player["selected_party_id"] = first["id"];
			OpenOptionalSlots(p);
			p.Player["leader_unit_id"] = units[0];
			p.Player["gold"] = Convert.ToUInt64(State.Start["initial_gold"]);
			p.Player["purchased_coin_service"] = Convert.ToUInt64(State.Start["initial_coin"]);
			foreach (var item in (List<object>)State.Start["initial_items"])
			{
				var pair = (List<object>)item;
				AddItem(p, Convert.ToUInt64(pair[0]), Convert.ToUInt64(pair[1]));
			}
			foreach (var m in State.Table("missions")) MissionResult(p, m.U("id"));
			return PlayersSelf(p);
		}

		/// <summary>The optional (shared) equipment slots a player has open: two of each type, empty.</summary>
		void OpenOptionalSlots(PlayerState p)
		{
			foreach (var type in new[] { EquipWeapon, EquipArmor, EquipAccessory })
				for (ulong n = 1; n <= 2; n++)
					p["optional_equipments"].Add(NewRow(new Row { ["player_id"] = p.Id, ["equipment_type"] = type, ["number"] = n, ["stock_equipment_id"] = null }));
		}

		/// <summary>Other players already on the server (data/start.json bots): named, initialized (three parties, the first selected), one owning a clan.</summary>
		void SeedBots()
		{
			foreach (Row bot in (List<object>)State.Start["bots"])
			{
				var account = State.Register(bot.GetValueOrDefault("device") as string);
				var p = account.Player;
				AddEquipment(p, BareHandId);
				var units = ((List<object>)bot["characters"]).Select(c => AddUnit(p, Convert.ToUInt64(c)).U("id")).ToList();
				for (ulong n = 1; n <= 3; n++)
				{
					var party = NewRow(new Row { ["player_id"] = p.Id, ["number"] = n, ["name"] = "パーティ" + n, ["player_unit1_id"] = units[0], ["player_unit2_id"] = units[1], ["player_unit3_id"] = units[2] });
					p["parties"].Add(party);
					if (n == 1) p.Player["selected_party_id"] = party["id"];
				}
				foreach (var e in (List<object>)bot.GetValueOrDefault("equipments") ?? new List<object>()) AddEquipment(p, Convert.ToUInt64(e));
				OpenOptionalSlots(p);
				foreach (var m in State.Table("missions")) MissionResult(p, m.U("id"));
				p.Player["leader_unit_id"] = units[0];
				p.Player["name"] = bot["name"];
				p.Player["tutorial"] = 100UL;
				if (bot.GetValueOrDefault("event_points") is long points) p.EventPoints[1] = (ulong)points;
				p.Player["gold"] = Convert.ToUInt64(bot.GetValueOrDefault("gold") ?? 0L);
				p.Player["purchased_coin_service"] = Convert.ToUInt64(bot.GetValueOrDefault("coin") ?? 0L);
				foreach (List<object> item in (List<object>)bot.GetValueOrDefault("items") ?? new List<object>()) AddItem(p, Convert.ToUInt64(item[0]), Convert.ToUInt64(item[1]));
				foreach (var unit in p["player_units"].Where(u => ((List<object>)bot.GetValueOrDefault("at_max_level") ?? new List<object>()).Contains((long)u.U("character_id"))))
				{
					unit["level"] = UnitParameter(unit).U("max_level");
					unit["exp"] = ExpToLeave(UnitParameter(unit).U("total_exp"), unit.U("level") - 1);
				}
				if (bot.GetValueOrDefault("clan") is string clan)
				{
					var c = new Clan { Row = NewRow(new Row { ["clan_type"] = 1UL, ["name"] = clan, ["message"] = "誰でも歓迎", ["announcement"] = "", ["owner_player_id"] = p.Id, ["capacity"] = 30UL, ["is_auto_approval"] = true, ["requirement_total_power"] = 0UL }) };
					c.Members.Add(p.Id);
					State.Clans.Add(c);
				}
			}
		}

		object PlayersUpdateTutorial(Request r)
		{
			// The tutorial value is the furthest TutorialClearType reached.
			r.Player.Player["tutorial"] = Math.Max(r.Player.Player.U("tutorial"), r.U("tutorial"));
			return Touch(r.Player.Player);
		}

		object PlayersRegisterBirthday(Request r)
		{
			if (r.Player.Player.N("birthday") != null) throw new ApiError(400, (ulong)ErrorCodes.PlayerBirthdayAlreadyRegistered, "birthday already set");
			var year = (int)r.U("year");
			var month = (int)r.U("month");
			if (year < 1900 || month < 1 || month > 12) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "bad birthday");
			r.Player.Player["birthday"] = new DateTimeOffset(year, month, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
			return Touch(r.Player.Player);
		}

		object PlayersSelfStatus(Request r) => new Row
		{
			["present_count"] = (ulong)r.Player.Presents.Count(x => x.L("status") == 0),
			["mission_incentive_count"] = (ulong)r.Player["player_mission_results"].Count(x => x.U("mission_status") == 1),
		};

		object TransferCode(Request r, string password)
		{
			var p = r.Player;
			// A code is issued when its password is first set; until then the GET answers that there is none.
			if (password == null && p.TransferCode == null) throw new ApiError(400, (ulong)ErrorCodes.TransferCodeNotFound, "no transfer code yet");
			if (password != null)
			{
				if (password.Length < 4) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "password too short");
				p.TransferPassword = password;
			}
			p.TransferCode ??= "T" + (100000000 + p.Id);
			return new Row { ["code"] = p.TransferCode };
		}

		object SocialLogin(Request r)
		{
			var social = r.Str("social") ?? "";
			var id = State.Decrypt(r.Str("social_id") ?? "");
			if (string.IsNullOrEmpty(id)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "bad social_id");
			if (State.Players.Any(p => p != r.Player && p.SocialIds.ContainsValue(id))) throw new ApiError(409, (ulong)ErrorCodes.SocialLinkExists, "linked to another player");
			r.Player.SocialIds[social] = id;
			return new Row();
		}

		object SocialLogout(Request r)
		{
			r.Player.SocialIds.Remove(r.Str("social") ?? "");
			return new Row();
		}

		// ---- files: asset bundles and static images ----

		/// <summary>bundles/[sub_dir/]platform/file: the manifest from data/bundles.txt when there is one
		/// (named assets for the engine stand-in), else placeholder bytes. static/announcements/...: a placeholder image; no other
		/// static image (no event chapter banners), so the event chapters keep their titles.</summary>
		object ServeFile(Request r)
		{
			var file = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
			if (r.Path.StartsWith("static/")) return r.Path.StartsWith("static/announcements/") ? PlaceholderPng : throw new ApiError(404, (ulong)ErrorCodes.Unknown, "no image " + file);
			if (!State.Table("client_asset_bundle_versions").Any(b => b.S("file_name") == file)) throw new ApiError(404, (ulong)ErrorCodes.Unknown, "no bundle " + file);
			return State.BundleFiles.GetValueOrDefault(file) ?? System.Text.Encoding.UTF8.GetBytes("StandIn placeholder bundle " + file + "\n");
		}

		/// <summary>A 1×1 PNG.</summary>
		static readonly byte[] PlaceholderPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

		// ---- helpers ----

		/// <summary>Gives a row a new id and timestamps.</summary>
		Row NewRow(Row row)
		{
			var now = State.NowMs;
			row["id"] = State.NextId();
			row["created_at"] = now;
			row["updated_at"] = now;
			return row;
		}

		Row Touch(Row row)
		{
			row["updated_at"] = State.NowMs;
			return row;
		}
	}
}
