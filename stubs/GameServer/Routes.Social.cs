// Stand-in for the game's server (not its real logic): friends, rankings, clans and clan chat rooms.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterSocialRoutes()
		{
			// the player's follows and the follows of others that target the player (their followers)
			On("GET", "follows", r => new Row { ["follows"] = r.Player["follows"].Concat(State.Players.SelectMany(x => x["follows"]).Where(f => f.U("target_id") == r.Player.Id)).ToList() });
			On("POST", "follows", Follow);
			On("DELETE", "follows/{id}", r => { r.Player["follows"].Remove(Owned(r.Player, "follows", r.Id("id"))); return new Row(); });
			On("POST", "players", r => new Row { ["players"] = r.Ids("ids").Select(State.FindPlayer).Where(x => x != null).Select(PlayerSummary).ToList() });
			On("GET", "players/search", PlayerSearch);
			On("GET", "players/{id}", PlayerDetail);
			On("GET", "rankings/player_units/daily", DailyRanking);
			On("GET", "rankings/event/{id}/player", r => EventRanking(r, State.Players.Select(x => (x, (object)x)).ToList(), "player"));
			On("GET", "rankings/event/{id}/clan", r => EventRanking(r, ClanEntries(), "clan"));

			On("GET", "clans/lobby", r => Lobby(r.Player));
			On("POST", "clans/create", ClanCreate);
			On("POST", "clans/search", ClanSearch);
			On("POST", "clans/{id}/join", ClanJoin);
			On("POST", "clans/{id}/edit", r => { var c = OwnClan(r, owner: true); EditClan(r, c); return ClanView(c); });
			On("POST", "clans/{id}/leave", ClanLeave);
			On("GET", "clans/{id}/members", r => new Row { ["players"] = OwnClan(r, false).Members.Select(State.FindPlayer).Select(PlayerSummary).ToList() });
			On("POST", "clans/{id}/remove", r => { var c = OwnClan(r, owner: true); RemoveMember(c, Member(c, r.U("target_player_id"))); return ClanView(c); });
			On("POST", "clans/{id}/breakup", r => { var c = OwnClan(r, owner: true); State.Clans.Remove(c); c.Members.Clear(); return ClanView(c); });
			On("GET", "clans/{id}/request", r => new Row { ["requests"] = OwnClan(r, false).Requests });
			On("POST", "clans/{id}/request/accept", r => Answer(r, accept: true));
			On("POST", "clans/{id}/request/reject", r => Answer(r, accept: false));
			On("POST", "clans/{id}/request/clear", r => { var c = OwnClan(r, owner: true); c.Requests.Clear(); return ClanView(c); });
			On("POST", "clans/{id}/transfer_authority", r => { var c = OwnClan(r, owner: true); c.Row["owner_player_id"] = Member(c, r.U("target_player_id")); return ClanView(c); });

			On("POST", "chatrooms/{id}/join", ChatJoin);
			On("GET", "chatrooms/{id}/message", r => new Row { ["message"] = ChatRoomOf(r).Messages.TakeLast(50).ToList() });
			On("POST", "chats/{id}/report", r => { State.Reports.Add((r.Player.Id, r.Id("id"))); return new Row(); });
		}

		// ---- players as others see them ----

		static readonly string[] Stats = { "hp", "attack", "defense", "magic_attack", "magic_defense", "dexterity", "critical", "agility" };
		static readonly string[] Elements = { "fire", "water", "wood", "light", "dark" };

		/// <summary>A unit's status at its level: min + (max - min) * (level - 1) / (max_level - 1), plus its additions.</summary>
		Row UnitStatus(Row unit)
		{
			var param = UnitParameter(unit);
			var span = Math.Max(1UL, param.U("max_level") - 1);
			ulong At(string key) => param.U("min_" + key) + (param.U("max_" + key) - param.U("min_" + key)) * (unit.U("level") - 1) / span;
			var status = new Row { ["max_level"] = param["max_level"], ["current_level_exp"] = unit["exp"], ["next_level_exp"] = ExpToLeave(param.U("total_exp"), unit.U("level")) };
			foreach (var s in Stats) status[s] = At(s) + unit.U("additional_" + s);
			foreach (var e in Elements) status[e] = At("element_" + e);
			return status;
		}

		/// <summary>The unit's element: the strongest of its element values (ElementType 1..5).</summary>
		ulong UnitElement(Row unit)
		{
			var status = UnitStatus(unit);
			var best = Enumerable.Range(0, 5).OrderByDescending(i => status.U(Elements[i])).First();
			return status.U(Elements[best]) == 0 ? 0UL : (ulong)best + 1;
		}

		ulong UnitPower(Row unit)
		{
			var s = UnitStatus(unit);
			return s.U("hp") / 10 + s.U("attack") + s.U("defense") + s.U("magic_attack") + s.U("magic_defense");
		}

		/// <summary>The sum of the current party's unit powers.</summary>
		public ulong TotalPower(PlayerState p)
		{
			var party = p["parties"].FirstOrDefault(x => x.U("id") == p.Player.U("selected_party_id"));
			if (party == null) return 0;
			return new[] { "player_unit1_id", "player_unit2_id", "player_unit3_id" }
				.Select(k => p["player_units"].FirstOrDefault(u => u.U("id") == party.U(k))).Where(u => u != null).Aggregate(0UL, (a, u) => a + UnitPower(u));
		}

		Row Leader(PlayerState p) => p["player_units"].FirstOrDefault(u => u.U("id") == p.Player.U("leader_unit_id")) ?? p["player_units"].FirstOrDefault();

		Row LeaderUnit(PlayerState p)
		{
			var u = Leader(p);
			return u == null ? null : new Row { ["character_id"] = u["character_id"], ["level"] = u["level"], ["element"] = UnitElement(u), ["rarity"] = u["rarity"] };
		}

		Row PlayerSummary(PlayerState p) => new()
		{
			["player_id"] = p.Id, ["name"] = p.Name, ["total_power"] = TotalPower(p), ["last_updated_at"] = p.Player["updated_at"], ["rank"] = p.Player["rank"], ["leader_unit"] = LeaderUnit(p),
		};

		object PlayerSearch(Request r)
		{
			var q = r.Str("q") ?? "";
			if (q.Length == 0) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "empty query");
			return new Row
			{
				["results"] = State.Players.Where(x => x != r.Player && x.Name.Length > 0 && (x.Name.Contains(q) || x.Player.S("player_code") == q)).Take(20).Select(PlayerSummary).ToList(),
			};
		}

		object PlayerDetail(Request r)
		{
			var p = State.FindPlayer(r.Id("id")) ?? throw new ApiError(404, (ulong)ErrorCodes.NoRelatedPlayer, "no such player");
			var u = Leader(p);
			Row Equip(ulong type, ulong number)
			{
				var slot = p["player_unit_equipments"].FirstOrDefault(e => e.U("player_unit_id") == u.U("id") && e.U("equipment_type") == type && e.U("number") == number);
				var stock = slot?.N("stock_equipment_id") is ulong id ? p["equipment_inventory"].FirstOrDefault(e => e.U("id") == id) : null;
				if (stock == null) return null;
				var view = new Row { ["equipment_id"] = stock["equipment_id"], ["element"] = 0UL };
				foreach (var k in new[] { "level", "attack_skill_level", "active_skill1_level", "active_skill2_level", "passive_skill1_level", "passive_skill2_level" }) view[k] = stock[k];
				return view;
			}
			return new Row
			{
				["player"] = new Row { ["id"] = p.Id, ["name"] = p.Name, ["description"] = p.Player["description"], ["rank"] = p.Player["rank"], ["player_code"] = p.Player["player_code"] },
				["player_activity"] = new Row
				{
					["id"] = p.Id, ["player_id"] = p.Id, ["player_unit_id"] = u?["id"], ["total_power"] = TotalPower(p), ["element"] = u == null ? 0UL : UnitElement(u),
					["last_login_bonus_received_at"] = 0L, ["created_at"] = p.Player["created_at"], ["updated_at"] = p.Player["updated_at"],
				},
				["player_unit"] = u == null ? null : new Row
				{
					["id"] = u["id"], ["character_id"] = u["character_id"], ["rarity"] = u["rarity"], ["level"] = u["level"], ["exp"] = u["exp"], ["special_skill_level"] = u["special_skill_level"],
					["main_weapon"] = Equip(EquipWeapon, 1), ["sub_weapon"] = Equip(EquipWeapon, 2), ["effectual_armor"] = Equip(EquipArmor, 1), ["appearance_armor"] = Equip(EquipArmor, 2),
					["accessories"] = Enumerable.Range(1, 3).Select(n => Equip(EquipAccessory, (ulong)n)).Where(e => e != null).ToList(),
				},
				["player_unit_status"] = u == null ? null : UnitStatus(u),
			};
		}

		object Follow(Request r)
		{
			var p = r.Player;
			var added = new List<Row>();
			var max = State.Table("player_ranks").FirstOrDefault(x => x.U("rank") == p.Player.U("rank"))?.U("max_friend") ?? 20;
			foreach (var s in r.Indexed("target_ids"))
			{
				var target = Request.Parse(s);
				if (target == p.Id || State.FindPlayer(target) == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "cannot follow " + target);
				if (p["follows"].Any(f => f.U("target_id") == target)) continue;
				if ((ulong)p["follows"].Count >= max) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "follow list is full");
				var row = NewRow(new Row { ["player_id"] = p.Id, ["target_id"] = target });
				p["follows"].Add(row);
				added.Add(row);
			}
			Progress(p, MissionFollow, (ulong)added.Count);
			return new Row { ["follows"] = added };
		}

		// ---- rankings ----

		Row Score(long rank, long value, PlayerState p, Clan c) => new()
		{
			["rank"] = rank, ["value"] = value,
			["player"] = p == null || c != null ? null : new Row { ["id"] = p.Id, ["name"] = p.Name, ["leader_unit"] = LeaderUnit(p) },
			["clan"] = c == null ? null : new Row { ["id"] = c.Id, ["name"] = c.Row["name"], ["leader_unit"] = p == null ? null : LeaderUnit(p) },
		};

		object DailyRanking(Request r)
		{
			var ranked = State.Players.Where(x => x.Name.Length > 0).OrderByDescending(TotalPower).ToList();
			var list = ranked.Select((x, i) => Score(i + 1, (long)TotalPower(x), x, null)).ToList();
			var self = list.Where((s, i) => ranked[i] == r.Player).ToList();
			var day = State.NowMs / 86400000 * 86400000;
			return new Row { ["aggregated_at"] = (ulong)day, ["ranking"] = new Row { ["total_power"] = list.Take(100).ToList() }, ["self_ranking"] = new Row { ["total_power"] = self } };
		}

		/// <summary>Event points: the quest points earned in the event chapter's quests (a player's, or a clan's members' sum).</summary>
		object EventRanking(Request r, List<(PlayerState leader, object who)> entries, string kind)
		{
			var ranked = Ranked(State.Find("event_chapters", r.Id("id")) ?? throw new ApiError(404, (ulong)ErrorCodes.Unknown, "no event"), entries);
			var scores = ranked.Select((e, i) => Score(i + 1, e.points, e.leader, e.who as Clan)).ToList();
			var mine = kind == "player" ? (object)r.Player : State.ClanOf(r.Player);
			return new Row { ["top_ranking"] = scores.Take(100).ToList(), ["self_ranking"] = scores.Where((s, i) => ranked[i].who == mine).ToList() };
		}

		List<(PlayerState leader, object who, long points)> Ranked(Row ev, List<(PlayerState leader, object who)> entries)
		{
			long Points(object who) => who is Clan c
				? c.Members.Select(State.FindPlayer).Where(x => x != null).Sum(x => (long)x.EventPoints.GetValueOrDefault(ev.U("id")))
				: (long)((PlayerState)who).EventPoints.GetValueOrDefault(ev.U("id"));
			return entries.Select(e => (e.leader, e.who, points: Points(e.who))).Where(e => e.points > 0).OrderByDescending(e => e.points).ToList();
		}

		List<(PlayerState leader, object who)> ClanEntries() => State.Clans.Select(c => (c.Members.Select(State.FindPlayer).FirstOrDefault(), (object)c)).ToList();

		// ---- clans ----

		Row ClanView(Clan c)
		{
			c.Row["member_count"] = (ulong)c.Members.Count;
			return c.Row;
		}

		object Lobby(PlayerState p)
		{
			var c = State.ClanOf(p);
			var requests = State.Clans.Sum(x => x.Requests.Count(q => q.U("player_id") == p.Id));
			// not a member: the clan asked to join, if any (the client shows it with a revoke)
			var asked = State.Clans.FirstOrDefault(x => x.Requests.Any(q => q.U("player_id") == p.Id));
			if (c == null) return new Row { ["is_join"] = false, ["clan"] = asked == null ? null : ClanView(asked), ["join_request_count"] = requests > 0 ? (long?)requests : null };
			// the clan's event: the first running multi event of a period (world 4; not the guerrilla, open only in its hours)
			var ev = State.Table("event_chapters").FirstOrDefault(e => e.U("event_type") == 0 && State.Find("chapters", e.U("chapter_id")).U("world_id") == 4 && e.L("starts_at") <= State.NowMs && State.NowMs < e.L("ends_at"));
			// the clan's place in the event's clan ranking (0: not ranked) and the points it lacks to the clan above (0 for the first)
			var ranked = ev == null ? new() : Ranked(ev, ClanEntries());
			var i = ranked.FindIndex(e => e.who == c);
			return new Row
			{
				["is_join"] = true, ["clan"] = ClanView(c), ["current_event_chapter_id"] = ev?["id"],
				["members"] = c.Members.Select(State.FindPlayer).Select(m =>
				{
					var u = Leader(m);
					ulong? Slot(ulong type, ulong number) => u == null ? null : m["player_unit_equipments"].FirstOrDefault(e => e.U("player_unit_id") == u.U("id") && e.U("equipment_type") == type && e.U("number") == number)?.N("stock_equipment_id") is ulong id
						? m["equipment_inventory"].FirstOrDefault(e => e.U("id") == id)?.N("equipment_id") : null;
					return new Row
					{
						["player_id"] = m.Id, ["player_name"] = m.Name, ["character_id"] = u?["character_id"] ?? 0UL,
						["weapon_id"] = Slot(EquipWeapon, 1), ["effectual_armor_id"] = Slot(EquipArmor, 1), ["appearance_armor_id"] = Slot(EquipArmor, 2),
					};
				}).ToList(),
				["ranking"] = new Row { ["is_in_session"] = ev != null, ["rank"] = (ulong)(i + 1), ["next_score_diff"] = i > 0 ? ranked[i - 1].points - ranked[i].points : 0L },
			};
		}

		void EditClan(Request r, Clan c)
		{
			var name = r.Str("name") ?? c.Row.S("name");
			if (string.IsNullOrWhiteSpace(name)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "a clan needs a name");
			if (State.HasNgWord(name) || State.HasNgWord(r.Str("message")) || State.HasNgWord(r.Str("announcement"))) throw new ApiError(400, (ulong)ErrorCodes.IncludeNGWord, "NG word");
			c.Row["name"] = name;
			c.Row["message"] = r.Str("message") ?? c.Row.S("message") ?? "";
			c.Row["announcement"] = r.Str("announcement") ?? c.Row.S("announcement") ?? "";
			c.Row["requirement_total_power"] = r.U("requirement_total_power", c.Row.U("requirement_total_power"));
			if (r.Form.ContainsKey("is_auto_approval")) c.Row["is_auto_approval"] = r.B("is_auto_approval");
			Touch(c.Row);
		}

		object ClanCreate(Request r)
		{
			if (State.ClanOf(r.Player) != null) throw new ApiError(400, (ulong)ErrorCodes.AlreadyClanJoined, "already in a clan");
			var c = new Clan { Row = NewRow(new Row { ["clan_type"] = 1UL, ["owner_player_id"] = r.Player.Id, ["capacity"] = 30UL, ["is_auto_approval"] = true, ["requirement_total_power"] = 0UL }) };
			EditClan(r, c);
			c.Members.Add(r.Player.Id);
			foreach (var x in State.Clans) x.Requests.RemoveAll(q => q.U("player_id") == r.Player.Id);
			State.Clans.Add(c);
			return ClanView(c);
		}

		object ClanSearch(Request r)
		{
			var found = State.Clans.Where(c =>
				(!r.Form.ContainsKey("clan_id") || r.U("clan_id") == 0 || c.Id == r.U("clan_id")) &&
				(string.IsNullOrEmpty(r.Str("name")) || c.Row.S("name").Contains(r.Str("name"))) &&
				(!r.Form.ContainsKey("requirement_total_power") || c.Row.U("requirement_total_power") <= r.U("requirement_total_power")) &&
				(!r.Form.ContainsKey("is_auto_approval") || c.Row.B("is_auto_approval") == r.B("is_auto_approval")));
			return new Row { ["clans"] = found.Take(20).Select(ClanView).ToList() };
		}

		Clan ClanById(Request r) => State.Clans.FirstOrDefault(c => c.Id == r.Id("id")) ?? throw new ApiError(400, (ulong)ErrorCodes.NotExistedClanException, "no such clan");

		/// <summary>The clan in the path, which must be the player's own (and be owned by them when owner is set).</summary>
		Clan OwnClan(Request r, bool owner)
		{
			var c = ClanById(r);
			if (!c.Members.Contains(r.Player.Id) || owner && c.Row.U("owner_player_id") != r.Player.Id) throw new ApiError(400, (ulong)ErrorCodes.NotClanMember, "not allowed in this clan");
			return c;
		}

		static ulong Member(Clan c, ulong playerId) => c.Members.Contains(playerId) ? playerId : throw new ApiError(400, (ulong)ErrorCodes.NotClanMember, "not a member");

		object ClanJoin(Request r)
		{
			var c = ClanById(r);
			var p = r.Player;
			if (State.ClanOf(p) != null) throw new ApiError(400, (ulong)ErrorCodes.AlreadyClanJoined, "already in a clan");
			if ((ulong)c.Members.Count >= c.Row.U("capacity")) throw new ApiError(400, (ulong)ErrorCodes.ClanMemberIsFull, "clan is full");
			if (TotalPower(p) < c.Row.U("requirement_total_power")) throw new ApiError(400, (ulong)ErrorCodes.RequirementTotalPowerIsNotSatisfy, "not enough total power");
			if (c.Requests.Any(q => q.U("player_id") == p.Id)) throw new ApiError(400, (ulong)ErrorCodes.AlreadySendJoinRequest, "already asked");
			if (c.Row.B("is_auto_approval")) AddMember(c, p.Id);
			else c.Requests.Add(NewRow(new Row { ["clan_id"] = c.Id, ["player_id"] = p.Id }));
			return Lobby(p);
		}

		void AddMember(Clan c, ulong playerId)
		{
			foreach (var x in State.Clans) x.Requests.RemoveAll(q => q.U("player_id") == playerId);
			c.Members.Add(playerId);
		}

		void RemoveMember(Clan c, ulong playerId)
		{
			c.Members.Remove(playerId);
			if (c.Members.Count == 0) State.Clans.Remove(c);
			else if (c.Row.U("owner_player_id") == playerId) c.Row["owner_player_id"] = c.Members[0];
			Touch(c.Row);
		}

		object ClanLeave(Request r)
		{
			// leaving a clan only asked to join revokes the request
			if (ClanById(r).Requests.RemoveAll(q => q.U("player_id") == r.Player.Id) > 0) return new Row();
			RemoveMember(OwnClan(r, false), r.Player.Id);
			return new Row();
		}

		object Answer(Request r, bool accept)
		{
			var c = OwnClan(r, owner: true);
			var target = r.U("target_player_id");
			var request = c.Requests.FirstOrDefault(q => q.U("player_id") == target) ?? throw new ApiError(400, (ulong)ErrorCodes.NotSendClanJoinRequest, "no such request");
			c.Requests.Remove(request);
			if (accept)
			{
				if (State.ClanOf(State.FindPlayer(target)) != null) throw new ApiError(400, (ulong)ErrorCodes.AlreadyClanJoined, "already in a clan");
				if ((ulong)c.Members.Count >= c.Row.U("capacity")) throw new ApiError(400, (ulong)ErrorCodes.ClanMemberIsFull, "clan is full");
				AddMember(c, target);
			}
			return ClanView(c);
		}

		// ---- clan chat (the messages themselves go over the chat socket) ----

		ChatRoom ChatRoomOf(Request r)
		{
			var room = State.ChatRooms.FirstOrDefault(x => x.Id == r.Id("id")) ?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no chat room");
			if (State.ClanOf(r.Player)?.Id != room.ClanId) throw new ApiError(400, (ulong)ErrorCodes.NotClanMember, "not a member");
			return room;
		}

		object ChatJoin(Request r)
		{
			var c = OwnClan(r, false);
			var room = State.ChatRoomOf(c);
			var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			var expires = State.NowMs + State.TokenLifetimeMs;
			room.Tokens[r.Player.Id] = (token, expires);
			return new Row { ["id"] = State.NextId(), ["player_id"] = r.Player.Id, ["chat_room_id"] = room.Id, ["token"] = token, ["expires_at"] = (ulong)expires };
		}
	}
}
