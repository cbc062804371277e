// Stand-in for the game's server (not its real logic): units, equipment, items, gacha, quests, presents, missions, shop.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterGameRoutes()
		{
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
			var row = NewRow(new Row { ["player_id"] = p.Id, ["equipment_id"] = equipmentId, ["is_protected"] = false, ["exp"] = 0UL });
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
