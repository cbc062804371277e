// Stand-in for the game's server (not its real logic): battle rooms (HTTP side) and battles.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterRoomRoutes()
		{
			On("POST", "rooms/solo", r =>
			{
				PlayableQuest(r.Player, r.U("quest_id"));
				var friend = r.U("friend_id");
				if (friend != 0 && State.FindPlayer(friend) == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no such partner");
				var room = NewRoom(r.Player, r.U("quest_id"), "", 0);
				room.Solo = true;
				room.FriendId = friend;
				return RoomBody(room, r.Player.Id);
			});
			On("POST", "rooms/multi", r =>
			{
				var quest = PlayableQuest(r.Player, r.U("quest_id"));
				if (State.HasNgWord(r.Str("title"))) throw new ApiError(400, (ulong)ErrorCodes.IncludeNGWord, "NG word");
				if (TotalPower(r.Player) < quest.U("required_total_power")) throw new ApiError(400, (ulong)ErrorCodes.NotEnoughTotalPowerForJoinQuest, "not enough total power");
				return RoomBody(NewRoom(r.Player, quest.U("id"), r.Str("title") ?? "", r.U("room_target")), r.Player.Id);
			});
			On("GET", "rooms/search", r => new Row
			{
				["rooms"] = State.Rooms.Where(x => Open(x) && (x.Target == 1 || x.Target == 2 && State.FindPlayer(x.OwnerId)?["follows"].Any(f => f.U("target_id") == r.Player.Id) == true
						|| x.Target == 4 && State.ClanOf(r.Player) != null && State.ClanOf(r.Player) == State.ClanOf(State.FindPlayer(x.OwnerId)))
					&& (r.U("quest_id") == 0 || x.QuestId == r.U("quest_id")) && !x.Members.Contains(r.Player.Id))
					.Select(x => new Row { ["id"] = x.Id, ["owner_id"] = x.OwnerId, ["title"] = x.Title, ["quest_id"] = x.QuestId, ["members"] = x.Members.ToList() }).ToList(),
			});
			On("POST", "rooms/private/join", r =>
			{
				var code = r.Str("pass_code");
				if (string.IsNullOrEmpty(code)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no pass code");
				PlayableQuest(r.Player, r.U("quest_id"));
				// The inviter's key names the room: the first to come with it opens it, the others join.
				var room = State.Rooms.FirstOrDefault(x => x.PassCode == code && x.QuestId == r.U("quest_id") && !x.Closed && x.ExpiresAt > State.NowMs);
				if (room == null) (room = NewRoom(r.Player, r.U("quest_id"), "", 3)).PassCode = code;
				else Join(room, r.Player);
				return RoomBody(room, r.Player.Id);
			});
			On("POST", "rooms/{id}/join", r =>
			{
				var room = RoomById(r);
				PlayableQuest(r.Player, room.QuestId);
				Join(room, r.Player);
				return RoomBody(room, r.Player.Id);
			});
			On("GET", "rooms/{id}", r => RoomBody(RoomById(r), null));
			On("PUT", "rooms/{id}", r =>
			{
				var room = RoomById(r);
				if (room.OwnerId != r.Player.Id) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "only the owner changes the room");
				if (State.HasNgWord(r.Str("title"))) throw new ApiError(400, (ulong)ErrorCodes.IncludeNGWord, "NG word");
				if (r.Str("title") != null) room.Title = r.Str("title");
				if (r.U("quest_id") != 0) room.QuestId = PlayableQuest(r.Player, r.U("quest_id")).U("id");
				if (r.Form.ContainsKey("target")) room.Target = r.U("target");
				return RoomBody(room, null);
			});
			On("GET", "battles/{id}", BattleBody);
			On("GET", "battles/{id}/result", BattleResult);
		}

		Room NewRoom(PlayerState owner, ulong questId, string title, ulong target)
		{
			var room = new Room { Id = State.NextId(), OwnerId = owner.Id, QuestId = questId, Title = title, Target = target, ExpiresAt = State.NowMs + 3600 * 1000 };
			room.Members.Add(owner.Id);
			room.Tokens[owner.Id] = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			State.Rooms.Add(room);
			OpenRoomSocket(room);
			return room;
		}

		bool Open(Room x) => !x.Solo && !x.Closed && !x.InBattle && x.ExpiresAt > State.NowMs && x.Members.Count < Room.Capacity && x.Target != 3;

		Room RoomById(Request r) => State.Rooms.FirstOrDefault(x => x.Id == r.Id("id")) ?? throw new ApiError(400, (ulong)ErrorCodes.RoomIsClosed, "no such room");

		void Join(Room room, PlayerState p)
		{
			if (room.Members.Contains(p.Id)) return;
			if (room.Closed || room.Solo) throw new ApiError(400, (ulong)ErrorCodes.RoomIsClosed, "room closed");
			if (room.ExpiresAt <= State.NowMs) throw new ApiError(400, (ulong)ErrorCodes.RoomIsExpired, "room expired");
			if (room.InBattle) throw new ApiError(400, (ulong)ErrorCodes.RoomIsInBattle, "room in battle");
			if (room.Members.Count >= Room.Capacity) throw new ApiError(400, (ulong)ErrorCodes.RoomIsFull, "room full");
			if (TotalPower(p) < State.Find("quests", room.QuestId).U("required_total_power")) throw new ApiError(400, (ulong)ErrorCodes.NotEnoughTotalPowerForJoinQuest, "not enough total power");
			room.Members.Add(p.Id);
			room.Tokens[p.Id] = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		/// <summary>RoomBodyBase (with the player's socket token) or RoomsBody (token null).</summary>
		Row RoomBody(Room room, ulong? playerId) => new()
		{
			["id"] = room.Id, ["owner_id"] = room.OwnerId, ["title"] = room.Title, ["quest_id"] = room.QuestId, ["server"] = "127.0.0.1:" + Port,
			["expires_at"] = (ulong)room.ExpiresAt, ["token"] = playerId is ulong id ? room.Tokens[id] : null,
		};

		/// <summary>The party's places that fight: in a multi battle each player brings its leader (the battle page has four places).</summary>
		internal static string[] PartySlots(Battle b) => b.Room.Solo ? new[] { "player_unit1_id", "player_unit2_id", "player_unit3_id" } : new[] { "player_unit1_id" };

		Battle BattleById(Request r)
		{
			var battle = State.Battles.FirstOrDefault(b => b.Id == r.Id("id")) ?? throw new ApiError(404, (ulong)ErrorCodes.Unknown, "no such battle");
			if (!battle.PlayerIds.Contains(r.Player.Id)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "not in this battle");
			return battle;
		}

		/// <summary>RoomsBattleBody.Body: the players, the current parties of the battle's players (the asking player's
		/// alone in a solo battle, with the partner's leader) with their equipment, the waves.</summary>
		object BattleBody(Request r)
		{
			var battle = BattleById(r);
			var units = new List<(PlayerState p, Row u)>(); var slots = new List<Row>(); var stocks = new List<Row>();
			foreach (var p in battle.Room.Solo ? new[] { r.Player } : battle.PlayerIds.Select(State.FindPlayer).ToArray())
			{
				var party = p["parties"].First(x => x.U("id") == p.Player.U("selected_party_id"));
				var own = PartySlots(battle).Select(k => p["player_units"].FirstOrDefault(u => u.U("id") == party.U(k))).Where(u => u != null).ToList();
				var ownSlots = p["player_unit_equipments"].Where(e => own.Any(u => u.U("id") == e.U("player_unit_id"))).ToList();
				units.AddRange(own.Select(u => (p, u)));
				slots.AddRange(ownSlots);
				stocks.AddRange(p["equipment_inventory"].Where(e => ownSlots.Any(s => s.N("stock_equipment_id") == e.U("id"))));
			}
			// a solo room's partner lends its leader
			var partner = State.FindPlayer(battle.Room.FriendId);
			if (partner != null)
			{
				var lent = Leader(partner);
				var lentSlots = partner["player_unit_equipments"].Where(e => e.U("player_unit_id") == lent.U("id")).ToList();
				units.Add((partner, lent));
				slots.AddRange(lentSlots);
				stocks.AddRange(partner["equipment_inventory"].Where(e => lentSlots.Any(s => s.N("stock_equipment_id") == e.U("id"))));
			}
			return new Row
			{
				["players"] = battle.PlayerIds.Select(State.FindPlayer).Append(partner).Where(x => x != null).Select(x => new Row { ["id"] = x.Id, ["name"] = x.Name, ["leader_unit_id"] = Leader(x)?["id"] }).ToList(),
				["party"] = new Row
				{
					["player_units"] = units.Select(x =>
					{
						var (p, u) = x;
						var b = new Row(u);
						var status = UnitStatus(u);
						b["max_hp"] = status["hp"];
						b["max_sp"] = 100UL; b["sp"] = 0UL; b["max_ssp"] = 100UL; b["ssp"] = 0UL;
						b["element"] = UnitElement(u);
						b["skills"] = UnitSkills(p, u);
						return b;
					}).ToList(),
					["player_unit_equipments"] = slots, ["stock_equipments"] = stocks,
				},
				["waves"] = battle.Waves,
			};
		}

		/// <summary>RoomsBattleResultBody.Body: on a clear, each player once gets the gold, exp and drops of the
		/// waves, the quest result, the quest's points (event ranking) and a quest stamp; asking again gives the same answer.</summary>
		object BattleResult(Request r)
		{
			var battle = BattleById(r);
			if (!battle.Finished) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "battle not finished");
			var p = r.Player;
			var body = new Row
			{
				["player"] = p.Player, ["player_units"] = new List<object>(), ["get_character_exp"] = 0UL, ["get_gold"] = 0UL, ["get_items"] = new List<object>(),
				["drop_stock_items"] = new List<object>(), ["get_equipments"] = new List<object>(), ["drop_stock_equipments"] = new List<object>(),
				["result"] = battle.Cleared ? 1UL : 0UL, ["quest_results"] = new List<object>(), ["player_quest_stamp"] = null,
			};
			if (battle.Results.TryGetValue(p.Id, out var given)) return given;
			battle.Results[p.Id] = body;
			if (!battle.Cleared) return body;

			ulong gold = 0, exp = 0;
			var items = new List<object>(); var stockItems = new List<Row>(); var equips = new List<object>(); var stocks = new List<Row>();
			foreach (var wave in battle.Waves)
				foreach (Row enemy in (List<object>)wave["enemies"])
				{
					var drops = (Row)enemy["drops"];
					gold += drops.U("gold");
					exp += drops.U("character_exp");
					foreach (var id in (drops.GetValueOrDefault("item_id") as List<object> ?? new()).Select(Convert.ToUInt64))
					{
						items.Add(new Row { ["id"] = id, ["count"] = 1UL });
						stockItems.Add(AddItem(p, id, 1));
					}
					foreach (var id in (drops.GetValueOrDefault("equipment_id") as List<object> ?? new()).Select(Convert.ToUInt64))
					{
						equips.Add(new Row { ["id"] = id, ["count"] = 1UL });
						stocks.Add(AddEquipment(p, id));
					}
				}
			p.Player["gold"] = p.Player.U("gold") + gold;
			Touch(p.Player);
			var party = p["parties"].First(x => x.U("id") == p.Player.U("selected_party_id"));
			var units = new List<object>();
			foreach (var k in PartySlots(battle))
			{
				var u = p["player_units"].FirstOrDefault(x => x.U("id") == party.U(k));
				if (u == null) continue;
				var param = UnitParameter(u);
				u["exp"] = Math.Min(ExpToLeave(param.U("total_exp"), param.U("max_level") - 1), u.U("exp") + exp);
				u["level"] = LevelFor(param.U("total_exp"), param.U("max_level"), u.U("level"), u.U("exp"));
				units.Add(Touch(u));
			}
			var quest = State.Find("quests", battle.QuestId);
			var ev = State.Table("event_chapters").FirstOrDefault(e => e.U("chapter_id") == quest.U("chapter_id"));
			if (ev != null) p.EventPoints[ev.U("id")] = p.EventPoints.GetValueOrDefault(ev.U("id")) + quest.U("point");
			Row stamp = null;
			if (State.Table("quest_stamp_incentives").Any(s => s.U("quest_id") == quest.U("id")))
			{
				stamp = p["player_quest_stamps"].FirstOrDefault(s => s.U("quest_id") == quest.U("id"));
				if (stamp == null) p["player_quest_stamps"].Add(stamp = NewRow(new Row { ["player_id"] = p.Id, ["quest_id"] = quest["id"], ["count"] = 0UL }));
				stamp["count"] = stamp.U("count") + 1;
				foreach (var inc in State.Table("quest_stamp_incentives").Where(s => s.U("quest_id") == quest.U("id") && s.U("count") == stamp.U("count")))
					GivePresent(p, inc.U("present_id"));
				Touch(stamp);
			}
			body["player_units"] = units;
			body["get_character_exp"] = exp;
			body["get_gold"] = gold;
			body["get_items"] = items;
			body["drop_stock_items"] = stockItems.Distinct().ToList();
			body["get_equipments"] = equips;
			body["drop_stock_equipments"] = stocks;
			body["quest_results"] = ClearQuest(p, quest);
			body["player_quest_stamp"] = stamp;
			return body;
		}
	}
}
