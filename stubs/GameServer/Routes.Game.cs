// Stand-in for the game's server (not its real logic): units, equipment, items, gacha, quests, presents, missions, shop.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterGameRoutes()
		{
			On("PUT", "parties", Parties);
			On("PUT", "parties/current", r => { Owned(r.Player, "parties", r.U("party_id")); r.Player.Player["selected_party_id"] = r.U("party_id"); return Touch(r.Player.Player); });
			On("PUT", "player_units/equipment", UnitEquipment);
			On("PUT", "optional_equipments", OptionalEquipments);
			On("PUT", "player_units/{id}/enhance", EnhanceUnit);
			On("PUT", "player_units/{id}/evolve", EvolveUnit);
			On("PUT", "stock_equipments/{id}/enhance", EnhanceEquipment);
			On("PUT", "stock_equipments/{id}/evolve", EvolveEquipment);
			On("PUT", "stock_equipments/{id}/protect", r => Touch(Protect(r, true)));
			On("PUT", "stock_equipments/{id}/unprotect", r => Touch(Protect(r, false)));
			On("POST", "stock_equipments/sell", SellEquipments);
			On("POST", "items/{id}/evolve", EvolveItem);
			On("POST", "players/equipment_inventory/increase", InventoryIncrease);
			On("POST", "gachas/{id}/draw", GachaDraw);
			On("GET", "presents", r => new Row { ["player_presents"] = r.Player.Presents.Where(x => x.L("status") == 0).Select(PresentView).ToList() });
			On("POST", "presents/receive", PresentsReceive);
			On("POST", "promotions/receive/{id}", PromotionReceive);
			On("GET", "player_mission_results", r => new Row { ["player_mission_results"] = r.Player["player_mission_results"] });
			On("PUT", "missions/{id}/achieve", MissionAchieve);
			On("PUT", "mission_incentives/receive", MissionReceive);
			On("GET", "purchases/products", r => new Row { ["products"] = Products(r.Player) });
			On("GET", "purchases/check/{id}", PurchaseCheck);
			On("POST", "purchases/deliver", PurchaseDeliver);
			On("POST", "chapters/{id}/release", ChapterRelease);
			On("POST", "quests/{id}/clear", QuestClear);
			On("GET", "partners/search/party/{id}", PartnersSearch);
			// Debug grants (DebugCtrl).
			On("POST", "debug/characters", r => { AddUnit(r.Player, r.U("character_id")); return PlayersSelf(r.Player); });
			On("POST", "debug/equipments", r => { AddEquipment(r.Player, r.U("equipment_id")); return PlayersSelf(r.Player); });
			On("POST", "debug/items", r => { AddItem(r.Player, r.U("item_id"), r.U("count")); return PlayersSelf(r.Player); });
			On("PUT", "debug/gold", r => { r.Player.Player["gold"] = r.U("gold"); return Touch(r.Player.Player); });
			On("POST", "debug/quests/clear", r => { foreach (var q in State.Table("quests")) ClearQuest(r.Player, q); return PlayersSelf(r.Player); });
			On("POST", "debug/equipment_inventory", r => { r.Player.Player["additional_equipment_inventory"] = r.U("count"); return Touch(r.Player.Player); });
		}

		// ---- party and equipment ----

		/// <summary>The player's row of the list with the id, else 400.</summary>
		static Row Owned(PlayerState p, string list, ulong id) =>
			p[list].FirstOrDefault(x => x.U("id") == id) ?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no " + list + " " + id);

		static ulong? OptId(string s) => string.IsNullOrEmpty(s) ? null : Request.Parse(s);

		object Parties(Request r)
		{
			var changed = new List<Row>();
			var ids = r.Indexed("party_id");
			for (var i = 0; i < ids.Count; i++)
			{
				var party = Owned(r.Player, "parties", Request.Parse(ids[i]));
				for (var n = 1; n <= 3; n++)
				{
					var unit = OptId(r.Str("player_unit" + n + "_id[" + i + "]")) ?? 0;
					if (unit != 0) Owned(r.Player, "player_units", unit);
					party["player_unit" + n + "_id"] = unit;
				}
				if (party.U("player_unit1_id") == 0) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "a party needs a leader");
				changed.Add(Touch(party));
			}
			return new Row { ["parties"] = changed };
		}

		/// <summary>Takes a stock equipment off every unit slot and optional slot that holds it.</summary>
		List<Row> Unequip(PlayerState p, ulong stockId)
		{
			var changed = new List<Row>();
			foreach (var e in p["player_unit_equipments"].Concat(p["optional_equipments"]).Where(e => e.N("stock_equipment_id") == stockId))
			{
				e["stock_equipment_id"] = null;
				changed.Add(Touch(e));
			}
			return changed;
		}

		/// <summary>A stock equipment of the player of the given type (1 weapon, 2 armour, 3 accessory), or null.</summary>
		ulong? Equippable(PlayerState p, ulong? stockId, ulong type)
		{
			if (stockId == null || stockId == 0) return stockId;
			var stock = Owned(p, "equipment_inventory", stockId.Value);
			if (State.Find("equipments", stock.U("equipment_id"))?.U("equipment_type") != type) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "equipment " + stockId + " does not fit the slot");
			return stockId;
		}

		object UnitEquipment(Request r)
		{
			var p = r.Player;
			var units = r.Indexed("player_unit_id");
			var changed = new List<Row>();
			var optional = new List<Row>();
			var bare = BareHand(p);
			for (var i = 0; i < units.Count; i++)
			{
				var unitId = Owned(p, "player_units", Request.Parse(units[i])).U("id");
				var slots = new List<(ulong type, ulong number, ulong? stock)>
				{
					// an empty main weapon is the bare hand (which is of no weapon type)
					(EquipWeapon, 1, OptId(r.Str("main_weapon_id[" + i + "]")) is ulong w && w != bare ? Equippable(p, w, EquipWeapon) : bare),
					(EquipWeapon, 2, Equippable(p, OptId(r.Str("sub_weapon_id[" + i + "]")), EquipWeapon)),
					(EquipArmor, 1, Equippable(p, OptId(r.Str("effectual_armor_id[" + i + "]")), EquipArmor) ?? 0),
					(EquipArmor, 2, Equippable(p, OptId(r.Str("appearance_armor_id[" + i + "]")), EquipArmor)),
				};
				for (var j = 0; r.Form.ContainsKey("accessory_id[" + i + "][" + j + "]"); j++)
					slots.Add((EquipAccessory, (ulong)j + 1, Equippable(p, OptId(r.Str("accessory_id[" + i + "][" + j + "]")), EquipAccessory)));
				foreach (var (type, number, stock) in slots)
				{
					// One stock equipment is worn in one place: it leaves any other slot first (the bare hand is worn by any).
					if (stock is ulong s && s != 0 && s != bare)
						foreach (var e in Unequip(p, s)) (e.ContainsKey("player_unit_id") ? changed : optional).Add(e);
					changed.Add(SetSlot(p, unitId, type, number, stock));
				}
			}
			return new Row { ["player_unit_equipments"] = changed.Distinct().ToList(), ["optional_equipments"] = optional.Distinct().ToList() };
		}

		object OptionalEquipments(Request r)
		{
			var p = r.Player;
			var changed = new List<Row>();
			var units = new List<Row>();
			foreach (var (key, type) in new[] { ("weapon", EquipWeapon), ("armor", EquipArmor), ("accessory", EquipAccessory) })
			{
				var values = (r.Str(key) ?? "").Split(',');
				if (r.Str(key) == null) continue;
				for (var n = 0; n < values.Length; n++)
				{
					var stock = Equippable(p, OptId(values[n]), type);
					if (stock is ulong s && s != 0)
						foreach (var e in Unequip(p, s)) (e.ContainsKey("player_unit_id") ? units : changed).Add(e);
					var row = p["optional_equipments"].FirstOrDefault(o => o.U("equipment_type") == type && o.U("number") == (ulong)n + 1);
					if (row == null) p["optional_equipments"].Add(row = NewRow(new Row { ["player_id"] = p.Id, ["equipment_type"] = type, ["number"] = (ulong)n + 1 }));
					row["stock_equipment_id"] = stock;
					changed.Add(Touch(row));
				}
			}
			return new Row { ["optional_equipments"] = changed.Distinct().ToList(), ["player_unit_equipments"] = units };
		}

		// ---- growth (the same curves as the client: PlayerUnits / EquipmentInventory) ----

		static ulong ExpToLeave(ulong totalExp, ulong level) => (ulong)(totalExp / 100000.0f * MathF.Pow(level * 100f / 99f, 2.5f));

		static ulong LevelFor(ulong totalExp, ulong maxLevel, ulong level, ulong exp)
		{
			while (level < maxLevel && exp >= ExpToLeave(totalExp, level)) level++;
			return level;
		}

		Row UnitParameter(Row unit) => State.Table("character_parameters").FirstOrDefault(c => c.U("character_id") == unit.U("character_id") && c.U("rarity") == unit.U("rarity"))
			?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no parameters for the unit");

		void SpendGold(PlayerState p, ulong gold)
		{
			if (p.Player.U("gold") < gold) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "not enough gold");
			p.Player["gold"] = p.Player.U("gold") - gold;
			Touch(p.Player);
		}

		void SpendItem(PlayerState p, ulong itemId, ulong count)
		{
			var row = p["item_inventory"].FirstOrDefault(i => i.U("item_id") == itemId);
			if (row == null || row.U("count") < count) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "not enough of item " + itemId);
			row["count"] = row.U("count") - count;
			Touch(row);
		}

		object EnhanceUnit(Request r)
		{
			var p = r.Player;
			var unit = Owned(p, "player_units", r.Id("id"));
			var param = UnitParameter(unit);
			var items = r.Ids("item_id");
			var counts = r.Ids("count");
			if (items.Count == 0 || items.Count != counts.Count) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "item_id and count differ");
			SpendGold(p, unit.U("level") * 350 * counts.Aggregate(0UL, (a, c) => a + c));
			ulong exp = 0;
			for (var i = 0; i < items.Count; i++)
			{
				SpendItem(p, items[i], counts[i]);
				var item = State.Find("items", items[i]);
				var value = item.U("value") * counts[i];
				switch (item.U("item_type"))
				{
					case 1: exp += value; break;
					case 3: case 4: unit["special_skill_level"] = Math.Min(param.U("special_skill_max_level"), unit.U("special_skill_level") + counts[i]); break;
					case >= 10 and <= 14:
						var stat = new[] { "hp", "attack", "defense", "magic_attack", "magic_defense" }[item.U("item_type") - 10];
						unit["additional_" + stat] = Math.Min(param.U("max_additional_" + stat), unit.U("additional_" + stat) + value);
						break;
				}
			}
			var maxExp = ExpToLeave(param.U("total_exp"), param.U("max_level") - 1);
			unit["exp"] = Math.Min(maxExp, unit.U("exp") + exp);
			unit["level"] = LevelFor(param.U("total_exp"), param.U("max_level"), unit.U("level"), unit.U("exp"));
			Progress(p, MissionEnhance, 1);
			return Touch(unit);
		}

		/// <summary>Pays an evolution type: its gold and required items.</summary>
		void PayEvolution(PlayerState p, ulong? evolutionTypeId)
		{
			var type = evolutionTypeId == null ? null : State.Find("evolution_types", evolutionTypeId.Value);
			if (type == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "cannot evolve");
			foreach (var req in State.Table("evolution_requirements").Where(e => e.U("evolution_type_id") == type.U("id")))
				SpendItem(p, req.U("item_id"), req.U("value"));
			SpendGold(p, type.U("gold"));
		}

		object EvolveUnit(Request r)
		{
			var p = r.Player;
			var unit = Owned(p, "player_units", r.Id("id"));
			var param = UnitParameter(unit);
			if (!State.Table("character_parameters").Any(c => c.U("character_id") == unit.U("character_id") && c.U("rarity") == unit.U("rarity") + 1))
				throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no higher rarity");
			PayEvolution(p, param.N("evolution_type_id"));
			unit["rarity"] = unit.U("rarity") + 1;
			unit["level"] = 1UL;
			unit["exp"] = 0UL;
			return new Row { ["player"] = p.Player, ["player_unit"] = Touch(unit), ["stock_items"] = p["item_inventory"] };
		}

		Row EquipmentParameter(Row stock) => State.Table("equipment_parameters").FirstOrDefault(e => e.U("equipment_id") == stock.U("equipment_id"))
			?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no parameters for the equipment");

		object EnhanceEquipment(Request r)
		{
			var p = r.Player;
			var stock = Owned(p, "equipment_inventory", r.Id("id"));
			var param = EquipmentParameter(stock);
			var materials = r.Indexed("stock_equipment_id").Select(s => Owned(p, "equipment_inventory", Request.Parse(s))).ToList();
			if (materials.Count == 0 || materials.Contains(stock)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "bad materials");
			if (materials.Any(m => m.B("is_protected"))) throw new ApiError(400, (ulong)ErrorCodes.EnhancementMaterialProtectedEquipment, "a material is protected");
			SpendGold(p, stock.U("level") * 350 * (ulong)materials.Count);
			var rate = Convert.ToSingle(State.Configs.GetValueOrDefault("material_exp_rate") ?? 1.0);
			ulong exp = 0;
			foreach (var m in materials)
			{
				exp += Convert.ToUInt64((State.Find("equipments", m.U("equipment_id")).U("material_exp") + m.U("exp") * 0.5f) * rate);
				Unequip(p, m.U("id"));
				p["equipment_inventory"].Remove(m);
			}
			stock["exp"] = Math.Min(ExpToLeave(param.U("total_exp"), param.U("max_level") - 1), stock.U("exp") + exp);
			stock["level"] = LevelFor(param.U("total_exp"), param.U("max_level"), stock.U("level"), stock.U("exp"));
			return Touch(stock);
		}

		object EvolveEquipment(Request r)
		{
			var p = r.Player;
			var stock = Owned(p, "equipment_inventory", r.Id("id"));
			var equipment = State.Find("equipments", stock.U("equipment_id"));
			if (equipment.N("evolution_equipment_id") == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "cannot evolve");
			PayEvolution(p, equipment.N("evolution_type_id"));
			stock["equipment_id"] = equipment.U("evolution_equipment_id");
			stock["level"] = 1UL;
			stock["exp"] = 0UL;
			return new Row { ["player"] = p.Player, ["stock_equipment"] = Touch(stock), ["stock_items"] = p["item_inventory"] };
		}

		Row Protect(Request r, bool on)
		{
			var stock = Owned(r.Player, "equipment_inventory", r.Id("id"));
			stock["is_protected"] = on;
			return stock;
		}

		object SellEquipments(Request r)
		{
			var p = r.Player;
			var stocks = r.Ids("stock_equipment_ids").Select(id => Owned(p, "equipment_inventory", id)).ToList();
			if (stocks.Any(s => s.B("is_protected"))) throw new ApiError(400, (ulong)ErrorCodes.SellProtectedEquipment, "protected equipment");
			ulong gold = 0;
			foreach (var s in stocks)
			{
				gold += State.Find("equipments", s.U("equipment_id")).U("material_gold");
				Unequip(p, s.U("id"));
				p["equipment_inventory"].Remove(s);
			}
			p.Player["gold"] = p.Player.U("gold") + gold;
			return new Row { ["gain_gold"] = gold, ["gain_items"] = new List<object>(), ["player"] = Touch(p.Player), ["stock_items"] = p["item_inventory"] };
		}

		object EvolveItem(Request r)
		{
			var p = r.Player;
			var itemId = r.Id("id");
			var reqs = State.Table("item_evolution_requirements").Where(e => e.U("item_id") == itemId).ToList();
			if (reqs.Count == 0) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "item " + itemId + " is not made from others");
			foreach (var req in reqs) SpendItem(p, req.U("source_item_id"), req.U("count"));
			var evolved = AddItem(p, itemId, 1);
			return new Row { ["evolved_stock_item"] = evolved, ["stock_items"] = p["item_inventory"] };
		}

		object InventoryIncrease(Request r)
		{
			var p = r.Player;
			var max = Convert.ToUInt64(State.Configs.GetValueOrDefault("equipment_storage_max_capacity") ?? 300L);
			if (100 + p.Player.U("additional_equipment_inventory") + 5 > max) throw new ApiError(400, (ulong)ErrorCodes.EquipmentInventoryExtensionMax, "inventory at its maximum");
			SpendCoin(p, 1);
			p.Player["additional_equipment_inventory"] = p.Player.U("additional_equipment_inventory") + 5;
			return Touch(p.Player);
		}

		/// <summary>Takes coins: the free (service) ones first, then the bought ones.</summary>
		void SpendCoin(PlayerState p, ulong coins)
		{
			var keys = new[] { "purchased_coin_service", "purchased_coin_google", "purchased_coin_apple" };
			if (keys.Aggregate(0UL, (a, k) => a + p.Player.U(k)) < coins) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "not enough coins");
			foreach (var k in keys)
			{
				var take = Math.Min(coins, p.Player.U(k));
				p.Player[k] = p.Player.U(k) - take;
				coins -= take;
			}
			Touch(p.Player);
		}

		// ---- gacha ----

		object GachaDraw(Request r)
		{
			var p = r.Player;
			var gacha = State.Find("gachas", r.Id("id")) ?? throw new ApiError(404, (ulong)ErrorCodes.Unknown, "no gacha");
			var count = r.U("count");
			var now = State.NowMs;
			if (gacha.N("ends_at") is ulong end && (long)end <= now || gacha.N("starts_at") is ulong start && (long)start > now)
				throw new ApiError(400, (ulong)ErrorCodes.GachaExpired, "gacha expired");
			if (!State.Table("gacha_details").Any(d => d.U("gacha_id") == gacha.U("id") && d.U("count") == count)) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "bad count");
			var drawn = p["player_gacha_counts"].FirstOrDefault(g => g.U("gacha_id") == gacha.U("id"));
			if (gacha.N("playable_count") is ulong limit && (drawn?.U("count") ?? 0) >= limit) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "draw limit reached");
			var cost = gacha.U("cost") * count;
			switch (gacha.U("cost_type"))
			{
				case 1: SpendGold(p, cost); break;
				case 2: SpendCoin(p, cost); break;
				default:
					var ticket = State.Table("gacha_tickets").FirstOrDefault(t => t.U("gacha_id") == gacha.U("id")) ?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no ticket");
					SpendItem(p, ticket.U("item_id"), cost);
					break;
			}
			if (drawn == null) p["player_gacha_counts"].Add(drawn = NewRow(new Row { ["player_id"] = p.Id, ["gacha_id"] = gacha.U("id"), ["count"] = 0UL }));
			drawn["count"] = drawn.U("count") + 1;
			Touch(drawn);

			// The contents and weights are the server's own (data/gacha_contents.json): [kind, id, weight].
			var pool = ((List<object>)State.GachaContents[gacha.U("id").ToString()]).Cast<List<object>>().ToList();
			var total = pool.Sum(x => Convert.ToInt64(x[2]));
			var result = new Row { ["characters"] = new List<object>(), ["equipments"] = new List<object>(), ["items"] = new List<object>() };
			var units = new List<Row>(); var stocks = new List<Row>(); var items = new List<Row>(); var slots = new List<Row>();
			for (ulong i = 0; i < count; i++)
			{
				var roll = State.Random.NextInt64(total);
				var pick = pool.First(x => (roll -= Convert.ToInt64(x[2])) < 0);
				var id = Convert.ToUInt64(pick[1]);
				switch ((string)pick[0])
				{
					case "character":
						var before = p["player_unit_equipments"].Count;
						// a character already owned comes with a duplicate bonus (a special skill book)
						var bonuses = new List<object>();
						if (p["player_units"].Any(u => u.U("character_id") == id))
						{
							var book = AddItem(p, 31, 1);
							items.Add(book);
							bonuses.Add(new Row { ["item_inventory_id"] = book["id"], ["item_id"] = 31UL, ["count"] = 1UL });
						}
						var unit = AddUnit(p, id);
						units.Add(unit);
						slots.AddRange(p["player_unit_equipments"].Skip(before));
						stocks.AddRange(p["equipment_inventory"].Where(e => slots.Any(s => s.N("stock_equipment_id") == e.U("id"))));
						((List<object>)result["characters"]).Add(new Row { ["player_unit_id"] = unit["id"], ["character_id"] = id, ["rarity"] = unit["rarity"], ["is_special_skill_level_up"] = false, ["special_skill_level"] = unit["special_skill_level"], ["duplicate_bonuses"] = bonuses });
						break;
					case "equipment":
						var stock = AddEquipment(p, id);
						stocks.Add(stock);
						((List<object>)result["equipments"]).Add(new Row { ["equipment_inventory_id"] = stock["id"], ["equipment_id"] = id, ["rarity"] = State.Find("equipments", id)["rarity"] });
						break;
					default:
						var item = AddItem(p, id, 1);
						items.Add(item);
						((List<object>)result["items"]).Add(new Row { ["item_inventory_id"] = item["id"], ["item_id"] = id, ["count"] = 1UL });
						break;
				}
			}
			Progress(p, MissionGacha, 1);
			return new Row
			{
				["result_main"] = result, ["result_additional"] = new Row { ["characters"] = new List<object>(), ["equipments"] = new List<object>(), ["items"] = new List<object>() }, ["modified_player"] = p.Player, ["modified_player_units"] = units,
				["modified_equipment_inventories"] = stocks.Distinct().ToList(), ["modified_item_inventories"] = items.Distinct().ToList(),
				["modified_player_unit_equipments"] = slots, ["player_gacha_count"] = drawn,
			};
		}

		// ---- presents, promotions, missions ----

		/// <summary>What a grant changed, for the answer bodies.</summary>
		sealed class Gains
		{
			public readonly List<Row> Units = new(), Stocks = new(), Items = new(), Slots = new(), Stamps = new();
		}

		/// <summary>Gives a present's content (PresentType: 1 character, 2 equipment, 3 item, 4 coin, 5 gold, 6 chat stamp, 7 inventory).</summary>
		void Grant(PlayerState p, ulong type, ulong id, ulong amount, Gains g)
		{
			switch (type)
			{
				case 1:
					for (ulong i = 0; i < amount; i++)
					{
						var before = p["player_unit_equipments"].Count;
						g.Units.Add(AddUnit(p, id));
						g.Slots.AddRange(p["player_unit_equipments"].Skip(before));
						g.Stocks.AddRange(p["equipment_inventory"].Where(e => g.Slots.Any(s => s.N("stock_equipment_id") == e.U("id"))));
					}
					break;
				case 2: for (ulong i = 0; i < amount; i++) g.Stocks.Add(AddEquipment(p, id)); break;
				case 3: g.Items.Add(AddItem(p, id, amount)); break;
				case 4: p.Player["purchased_coin_service"] = p.Player.U("purchased_coin_service") + amount; break;
				case 5: p.Player["gold"] = p.Player.U("gold") + amount; break;
				case 6:
					if (!p["player_stamps"].Any(s => s.U("stamp_category_id") == id))
						p["player_stamps"].Add(NewRow(new Row { ["player_id"] = p.Id, ["stamp_category_id"] = id }));
					g.Stamps.AddRange(p["player_stamps"].Where(s => s.U("stamp_category_id") == id));
					break;
				case 7: p.Player["additional_equipment_inventory"] = p.Player.U("additional_equipment_inventory") + amount; break;
				default: throw new ApiError(400, (ulong)ErrorCodes.Unknown, "unknown present type " + type);
			}
			Touch(p.Player);
		}

		/// <summary>Puts a present (master presents row) in the player's present box.</summary>
		public void GivePresent(PlayerState p, ulong presentId)
		{
			if (State.Find("presents", presentId) == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no present " + presentId);
			p.Presents.Add(NewRow(new Row { ["player_id"] = p.Id, ["present_id"] = presentId, ["count"] = 1UL, ["status"] = 0L }));
		}

		Row PresentView(Row box)
		{
			var present = State.Find("presents", box.U("present_id"));
			return new Row
			{
				["player_present_id"] = box["id"], ["created_at"] = box["created_at"],
				["present"] = new Row { ["present_type"] = present["present_type"], ["present_element_id"] = present["present_element_id"], ["title"] = present["title"], ["description"] = present["description"], ["amount"] = present["amount"] },
			};
		}

		object PresentsReceive(Request r)
		{
			var p = r.Player;
			var g = new Gains();
			foreach (var id in r.Ids("player_present_ids"))
			{
				var box = p.Presents.FirstOrDefault(x => x.U("id") == id && x.L("status") == 0) ?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no present " + id + " to receive");
				var present = State.Find("presents", box.U("present_id"));
				Grant(p, present.U("present_type"), present.U("present_element_id"), present.U("amount") * box.U("count"), g);
				box["status"] = 1L;
				Touch(box);
			}
			return new Row
			{
				["player"] = p.Player, ["player_units"] = g.Units, ["stock_equipments"] = g.Stocks.Distinct().ToList(), ["stock_items"] = g.Items.Distinct().ToList(),
				["player_unit_equipments"] = g.Slots, ["stamps"] = g.Stamps.Distinct().ToList(),
			};
		}

		object PromotionReceive(Request r)
		{
			var p = r.Player;
			var pp = State.Find("promotion_presents", r.Id("id")) ?? throw new ApiError(400, (ulong)ErrorCodes.PromotionDoseNotApply, "no such promotion present");
			var promotion = State.Find("promotions", pp.U("promotion_id"));
			var now = State.NowMs;
			if (promotion == null || now < promotion.L("starts_at") || now >= promotion.L("ends_at") || p["player_promotion_presents"].Any(x => x.U("promotion_present_id") == pp.U("id")))
				throw new ApiError(400, (ulong)ErrorCodes.PromotionDoseNotApply, "promotion not open or already received");
			GivePresent(p, pp.U("present_id"));
			var row = NewRow(new Row { ["player_id"] = p.Id, ["promotion_present_id"] = pp.U("id") });
			p["player_promotion_presents"].Add(row);
			return new Row { ["player_promotion_present"] = row };
		}

		// Mission conditions of this data set (missions.mission_condition): quests cleared, gacha draws, characters
		// enhanced, follows; 100 = a screen visited (missions/{id}/achieve).
		const ulong MissionQuest = 1, MissionGacha = 2, MissionEnhance = 3, MissionFollow = 4, MissionVisit = 100;

		/// <summary>Counts an action towards the player's open missions of that condition.</summary>
		public void Progress(PlayerState p, ulong condition, ulong amount)
		{
			foreach (var m in State.Table("missions").Where(m => m.U("mission_condition") == condition))
			{
				var result = MissionResult(p, m.U("id"));
				if (result.U("mission_status") != 0) continue;
				result["achieved_count"] = Math.Min(m.U("condition_value"), result.U("achieved_count") + amount);
				if (result.U("achieved_count") >= m.U("condition_value")) result["mission_status"] = 1UL;
				Touch(result);
			}
		}

		Row MissionResult(PlayerState p, ulong missionId)
		{
			var result = p["player_mission_results"].FirstOrDefault(x => x.U("mission_id") == missionId);
			if (result == null)
				p["player_mission_results"].Add(result = NewRow(new Row { ["player_id"] = p.Id, ["mission_id"] = missionId, ["achieved_count"] = 0UL, ["mission_status"] = 0UL }));
			return result;
		}

		object MissionAchieve(Request r)
		{
			var m = State.Find("missions", r.Id("id"));
			if (m == null || m.U("mission_condition") != MissionVisit) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "not a visit mission");
			var result = MissionResult(r.Player, m.U("id"));
			if (result.U("mission_status") == 0)
			{
				result["achieved_count"] = m.U("condition_value");
				result["mission_status"] = 1UL;
			}
			return Touch(result);
		}

		object MissionReceive(Request r)
		{
			var p = r.Player;
			var g = new Gains();
			var results = new List<Row>();
			foreach (var id in r.Ids("player_mission_result_ids"))
			{
				var result = Owned(p, "player_mission_results", id);
				if (result.U("mission_status") != 1) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "mission " + id + " is not cleared or already received");
				// IncentiveType: 1 gold, 2 coin, 3 item, 4 equipment, 5 character, 6/7 optional equipment → PresentType.
				foreach (var inc in State.Table("mission_incentives").Where(i => i.U("mission_id") == result.U("mission_id")))
					Grant(p, inc.U("incentive_type") switch { 1 => 5UL, 2 => 4UL, 3 => 3UL, 5 => 1UL, _ => 2UL }, inc.U("incentive_id"), inc.U("count"), g);
				result["mission_status"] = 2UL;
				results.Add(Touch(result));
			}
			return new Row
			{
				["player_mission_results"] = results, ["player"] = p.Player, ["player_units"] = g.Units, ["player_unit_equipments"] = g.Slots,
				["stock_equipments"] = g.Stocks.Distinct().ToList(), ["stock_items"] = g.Items.Distinct().ToList(), ["special_mission_results"] = new List<object>(),
				["optional_equipments"] = new List<object>(),
			};
		}

		// ---- purchases: the store stand-in never pays; only a test's State.MarkPaid lets one delivery through ----

		List<Row> Products(PlayerState p)
		{
			var now = State.NowMs;
			return State.Table("store_coin_products")
				.Where(x => !x.B("deleted") && (x.N("starts_at") is not ulong s || (long)s <= now) && (x.N("ends_at") is not ulong e || now < (long)e))
				.Select(x => new Row
				{
					["store_coin_product_id"] = x["id"],
					["rest"] = x.U("limited_number") == 0 ? null : x.U("limited_number") - Math.Min(x.U("limited_number"), p.Bought.GetValueOrDefault(x.U("id"))),
				}).ToList();
		}

		object PurchaseCheck(Request r)
		{
			var product = Products(r.Player).FirstOrDefault(x => x.U("store_coin_product_id") == r.Id("id")) ?? throw new ApiError(400, (ulong)ErrorCodes.OutOfSalePeriod, "not on sale");
			if (product.N("rest") == 0) throw new ApiError(400, (ulong)ErrorCodes.LimitedProductSoldOut, "sold out");
			var payload = "dp-" + State.NextId();
			State.Payloads[payload] = (r.Player, r.Id("id"));
			return new Row { ["developer_payload"] = payload };
		}

		/// <summary>The receipt is the store's purchase JSON (productId, developerPayload, orderId); it is delivered
		/// only when the payload was handed to this player and a test marked that payload paid.</summary>
		object PurchaseDeliver(Request r)
		{
			var p = r.Player;
			string payload = null;
			try { payload = System.Text.Json.JsonDocument.Parse(r.Str("receipt") ?? "").RootElement.GetProperty("developerPayload").GetString(); }
			catch (Exception e) when (e is System.Text.Json.JsonException or KeyNotFoundException or InvalidOperationException) { }
			if (payload == null || !State.Payloads.TryGetValue(payload, out var issued) || issued.player != p || !State.Paid.Remove(payload))
				throw new ApiError(400, (ulong)ErrorCodes.Unknown, "receipt not valid (no paid purchase)");
			State.Payloads.Remove(payload);
			var product = State.Find("store_coin_products", issued.product);
			p.Player["purchased_coin_google"] = p.Player.U("purchased_coin_google") + product.U("quantity");
			p.Player["purchased_coin_service"] = p.Player.U("purchased_coin_service") + product.U("service_quantity");
			p.Bought[issued.product] = p.Bought.GetValueOrDefault(issued.product) + 1;
			return new Row { ["player"] = Touch(p.Player), ["products"] = Products(p) };
		}

		// ---- quests ----

		object ChapterRelease(Request r)
		{
			var p = r.Player;
			var chapterId = r.Id("id");
			var key = State.Table("key_item_chapters").FirstOrDefault(k => k.U("chapter_id") == chapterId && k.U("item_id") == r.U("item_id"))
				?? throw new ApiError(400, (ulong)ErrorCodes.DisabledKeyEventChapter, "not a key of this chapter");
			var ev = State.Table("event_chapters").FirstOrDefault(e => e.U("chapter_id") == chapterId);
			var now = State.NowMs;
			if (ev == null || now < ev.L("starts_at") || now >= ev.L("ends_at")) throw new ApiError(400, (ulong)ErrorCodes.DisabledKeyEventChapter, "event not open");
			SpendItem(p, key.U("item_id"), 1);
			// the key's value: the seconds the chapter stays open (the client's release dialog shows it)
			var released = NewRow(new Row { ["player_id"] = p.Id, ["chapter_id"] = chapterId, ["starts_at"] = now, ["ends_at"] = now + State.Find("items", key.U("item_id")).L("value") * 1000 });
			p["player_released_chapters"].Add(released);
			return new Row { ["player_released_chapter"] = released, ["stock_item"] = p["item_inventory"].First(i => i.U("item_id") == key.U("item_id")) };
		}

		/// <summary>400 when the quest cannot be played now: an event chapter out of its period, a key-item
		/// chapter not released (UnplayableKeyEventChapter), or too little total power.</summary>
		public Row PlayableQuest(PlayerState p, ulong questId)
		{
			var quest = State.Find("quests", questId) ?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no quest " + questId);
			var chapterId = quest.U("chapter_id");
			var now = State.NowMs;
			var ev = State.Table("event_chapters").FirstOrDefault(e => e.U("chapter_id") == chapterId);
			if (ev != null && (now < ev.L("starts_at") || now >= ev.L("ends_at"))) throw new ApiError(400, (ulong)ErrorCodes.NotPlayableEventQuest, "event not open");
			if (State.Table("key_item_chapters").Any(k => k.U("chapter_id") == chapterId) &&
				!p["player_released_chapters"].Any(c => c.U("chapter_id") == chapterId && c.L("starts_at") <= now && now < c.L("ends_at")))
				throw new ApiError(400, (ulong)ErrorCodes.UnplayableKeyEventChapter, "key chapter not released");
			return quest;
		}

		/// <summary>Records a quest as cleared (its basic condition) and counts it for missions.</summary>
		public List<Row> ClearQuest(PlayerState p, Row quest)
		{
			var changed = new List<Row>();
			foreach (var cond in State.Table("quest_incentive_conditions").Where(c => c.N("incentive_category") == quest.U("incentive_category")).Take(1))
			{
				if (p["quest_results"].Any(x => x.U("quest_id") == quest.U("id") && x.U("quest_incentive_condition_id") == cond.U("id"))) continue;
				var row = NewRow(new Row { ["player_id"] = p.Id, ["quest_id"] = quest["id"], ["quest_incentive_condition_id"] = cond["id"] });
				p["quest_results"].Add(row);
				changed.Add(row);
			}
			Progress(p, MissionQuest, 1);
			return changed;
		}

		object QuestClear(Request r)
		{
			var quest = PlayableQuest(r.Player, r.Id("id"));
			if (quest.U("quest_type") != 2) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "only a scenario quest is cleared without a battle");
			return new Row { ["quest_results"] = ClearQuest(r.Player, quest), ["player"] = r.Player.Player };
		}

		object PartnersSearch(Request r)
		{
			Owned(r.Player, "parties", r.Id("id"));
			return new Row
			{
				["partners"] = State.Players.Where(x => x != r.Player && x.Player.N("selected_party_id") != null).Take(10).Select(x => new Row
				{
					["player_id"] = x.Id, ["player_name"] = x.Name, ["total_power"] = TotalPower(x), ["rank"] = x.Player["rank"], ["leader_unit"] = LeaderUnit(x),
				}).ToList(),
			};
		}

		// ---- grants ----


		/// <summary>A new unit of the character at its lowest rarity, with the character's weapon and armour equipped.</summary>
		Row AddUnit(PlayerState p, ulong characterId)
		{
			var ch = State.Find("characters", characterId) ?? throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no character " + characterId);
			var rarity = State.Table("character_parameters").Where(c => c.U("character_id") == characterId).Select(c => c.U("rarity")).DefaultIfEmpty(1UL).Min();
			var unit = NewRow(new Row
			{
				["player_id"] = p.Id, ["character_id"] = characterId, ["rarity"] = rarity, ["level"] = 1UL, ["exp"] = 0UL, ["special_skill_level"] = 1UL,
				["additional_hp"] = 0UL, ["additional_attack"] = 0UL, ["additional_defense"] = 0UL, ["additional_magic_attack"] = 0UL,
				["additional_magic_defense"] = 0UL, ["additional_dexterity"] = 0UL, ["additional_critical"] = 0UL, ["additional_agility"] = 0UL,
			});
			p["player_units"].Add(unit);
			var weapon = ch.U("weapon_id") != 0 ? AddEquipment(p, ch.U("weapon_id")) : null;
			var armor = ch.U("armor_id") != 0 ? AddEquipment(p, ch.U("armor_id")) : null;
			SetSlot(p, unit.U("id"), EquipWeapon, 1, weapon?.U("id"));
			SetSlot(p, unit.U("id"), EquipWeapon, 2, null);
			SetSlot(p, unit.U("id"), EquipArmor, 1, armor?.U("id") ?? 0UL);
			SetSlot(p, unit.U("id"), EquipArmor, 2, null);
			return unit;
		}

		const ulong EquipWeapon = 1, EquipArmor = 2, EquipAccessory = 3;

		/// <summary>The bare hand (equipment_type 10): each player has one stock of it from the start, the main weapon of a unit without one.</summary>
		const ulong BareHandId = 1000000000;
		static ulong BareHand(PlayerState p) => p["equipment_inventory"].First(e => e.U("equipment_id") == BareHandId).U("id");

		/// <summary>Sets (or makes) the unit's slot row; returns it.</summary>
		Row SetSlot(PlayerState p, ulong unitId, ulong type, ulong number, ulong? stockId)
		{
			var row = p["player_unit_equipments"].FirstOrDefault(e => e.U("player_unit_id") == unitId && e.U("equipment_type") == type && e.U("number") == number);
			if (row == null)
			{
				row = NewRow(new Row { ["player_unit_id"] = unitId, ["equipment_type"] = type, ["number"] = number });
				p["player_unit_equipments"].Add(row);
			}
			row["stock_equipment_id"] = stockId;
			return Touch(row);
		}

		Row AddEquipment(PlayerState p, ulong equipmentId)
		{
			if (State.Find("equipments", equipmentId) == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no equipment " + equipmentId);
			var row = NewRow(new Row
			{
				["player_id"] = p.Id, ["equipment_id"] = equipmentId, ["is_protected"] = false, ["level"] = 1UL, ["exp"] = 0UL, ["attack_skill_level"] = 1UL,
				["active_skill1_level"] = 1UL, ["active_skill2_level"] = 1UL, ["passive_skill1_level"] = 1UL, ["passive_skill2_level"] = 1UL,
			});
			p["equipment_inventory"].Add(row);
			return row;
		}

		Row AddItem(PlayerState p, ulong itemId, ulong count)
		{
			if (State.Find("items", itemId) == null) throw new ApiError(400, (ulong)ErrorCodes.Unknown, "no item " + itemId);
			var row = p["item_inventory"].FirstOrDefault(i => i.U("item_id") == itemId);
			if (row == null)
			{
				row = NewRow(new Row { ["player_id"] = p.Id, ["item_id"] = itemId, ["count"] = 0UL });
				p["item_inventory"].Add(row);
			}
			row["count"] = row.U("count") + count;
			return Touch(row);
		}
	}
}
