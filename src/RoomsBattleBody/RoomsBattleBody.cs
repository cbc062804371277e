/*
 * Battle setup body: the players, the party, and the enemy waves. Party holds the battle units
 * with their unit-equipment links and stock equipment. A gear lookup matches a link on unit id,
 * slot number and type, then finds the stock entry that link points to. Body reads SP values per
 * player and numbers players by runs of their units.
 */
using System.Linq;

namespace RoomsBattleBody
{
	public class Body {
		public Player[] players;
		public Party party;
		public Wave[] waves; //nullable

		/// <summary>
		/// Returns max_sp of the first unit that playerID owns, or 0 when no unit matches. Party
		/// and its unit array must be non-null.
		/// </summary>
		public ulong GetMaxSP( ulong playerID  )
		{
			ulong maxSP = 0;
			foreach (RoomsBattleBody.BattlePlayerUnits unit in party.player_units) {
				if (playerID == unit.PlayerId ()) {
					maxSP = unit.max_sp;
					break;
				}
			}
			return maxSP;
		}

		/// <summary>
		/// Runs the same scan as GetMaxSP but reads sp, so a result of 0 can mean no match.
		/// </summary>
		public ulong GetSP( ulong playerID  )
		{
			ulong sp = 0;
			foreach (RoomsBattleBody.BattlePlayerUnits unit in party.player_units) {
				if (playerID == unit.PlayerId ()) {
					sp = unit.sp;
					break;
				}
			}
			return sp;
		}

		/// <summary>
		/// Gives 1-based numbers by counting changes of owner along the unit array, so each
		/// player's units must sit together. For example, owners A,A,B,C give A 1, B 2 and C 3, and
		/// an unknown id returns the group count, 3.
		/// </summary>
		public int GetPlayerNumber( ulong playerID )
		{
			// A result of 0 only comes from a missing or empty unit array; any matched player gets
			// at least 1.
			if (party.player_units == null || party.player_units.Length <= 0) {
				return 0;
			}

			int num = 1;
			ulong curID = party.player_units [0].PlayerId ();
			for (int i = 0; i < party.player_units.Length; i++) {
				BattlePlayerUnits p = party.player_units [i];
				if (curID != p.PlayerId ()) {
					num += 1;
					curID = p.PlayerId ();
				}

				if (playerID == p.PlayerId ()) {
					return num;
				}
			}
			return num;
		}
	}

	public class Party {
		public BattlePlayerUnits[] player_units;
		public PlayerUnitEquipments[] player_unit_equipments;
		public EquipmentInventory[] stock_equipments;

		/// <summary>
		/// Weapon slot 1 is the main weapon.
		/// </summary>
		public EquipmentInventory MainWeaponEquipmentInventory(ulong unitID) {
			return EquipmentInventory (unitID, Equipments.EquipmentType.Weapon, 1);
		}

		/// <summary>
		/// Weapon slot 2 is the sub weapon.
		/// </summary>
		public EquipmentInventory SubWeaponEquipmentInventory(ulong unitID) {
			return EquipmentInventory (unitID, Equipments.EquipmentType.Weapon, 2);
		}

		/// <summary>
		/// Two-step lookup: find the link for this unit, slot number and type, then the stock
		/// equipment whose id equals the link's stock id. Returns null when either array is missing
		/// or either step finds nothing.
		/// </summary>
		private EquipmentInventory EquipmentInventory(ulong unitID, Equipments.EquipmentType type, ulong? number) {
			if (player_unit_equipments == null || stock_equipments == null) {
				return null;
			}

			PlayerUnitEquipments pue = Enumerable.FirstOrDefault (player_unit_equipments, e =>
				e.PlayerUnitId () == unitID && e.Number () == number && e.EquipmentType == type
			);
			if (pue == null) {
				return null;
			}

			return Enumerable.FirstOrDefault (stock_equipments, e => e.Id () == pue.StockEquipmentId ());
		}

		/// <summary>
		/// Reads armor slot 1 as the appearance armor and slot 2 as the effectual armor, and also
		/// passes the slot-2 link. It gives no accessories, and UnitInfo then decides the shown
		/// armor id.
		/// </summary>
		public ulong GetLooksArmorID (BattlePlayerUnits unit) {
			EquipmentInventory equipAppearance = EquipmentInventory(unit.Id(), Equipments.EquipmentType.Armor, 1);
			PlayerUnitEquipments pueAppearance = Enumerable.FirstOrDefault(player_unit_equipments, e => e.PlayerUnitId() == unit.Id() && e.EquipmentType == Equipments.EquipmentType.Armor && e.Number() == 2);
			EquipmentInventory equipEffectual = EquipmentInventory (unit.Id(), Equipments.EquipmentType.Armor, 2);
			UnitInfo unitInfo = new UnitInfo (unit, MainWeaponEquipmentInventory (unit.Id()), SubWeaponEquipmentInventory (unit.Id()), new EquipmentInventory[0], equipAppearance, pueAppearance, equipEffectual, new System.Collections.Generic.List<EquipmentInventory>(), unit.ElementType);

			return unitInfo.LooksArmorID;
		}
	}

	public class Wave {
		public ulong number;
		public ulong background;
		public ulong wave_effect; //nullable
		public ulong camera_pattern; //nullable
		public ulong position_pattern; //nullable
		public ulong bgm;
		public Enemie[] enemies;

		/// <summary>
		/// Only number, background, bgm and enemies come from the arguments; wave_effect,
		/// camera_pattern and position_pattern stay at 0.
		/// </summary>
		public Wave(ulong number, ulong background, ulong bgm, Enemie[] enemies)
		{
			this.number = number;
			this.background = background;
			this.position_pattern = 0;
			this.bgm = bgm;

			this.enemies = enemies;
		}
	}

	public class Enemie {
		public ulong unit_id; //nullable
		public ulong enemy_id;
		public ulong enemy_type;
		public ulong max_hp;
		public ulong level; //nullable
		public Skill[] skills;
		public Drop drops; //nullable
		public ulong coordinate_value; //nullable

		/// <summary>
		/// Sets every field except drops, which stays null when built this way.
		/// </summary>
		public Enemie(ulong unit_id, ulong enemy_id, ulong enemy_type, ulong max_hp, ulong level, Skill[] skills, ulong coordinate_value)
		{
			this.unit_id = unit_id;
			this.enemy_id = enemy_id;
			this.enemy_type = enemy_type;
			this.max_hp = max_hp;
			this.level = level;
			this.skills = skills;
			this.coordinate_value = coordinate_value;
		}

		/// <summary>
		/// Enemy type 2 marks a boss; no other value does.
		/// </summary>
		public bool is_boss {
			get {
				return enemy_type == 2;
			}
		}
	}

	public class Drop {
		public ulong[] equipment_id;
		public ulong? character_id; //nullable
		public ulong? gold; //nullable
		public ulong? player_exp; //nullable
		public ulong? character_exp; //nullable
		public ulong[] item_id;
	}

	public class Skill {
		public ulong number;
		public ulong skill_id;
		public ulong level;

		public Skill(ulong number, ulong skill_id, ulong level)
		{
			this.number = number;
			this.skill_id = skill_id;
			this.level = level;
		}
	}

	public class Player {
		public ulong id;
		public string name;
		public ulong leader_unit_id;

		public Player(ulong id, string name, ulong leader_unit_id)
		{
			this.id = id;
			this.name = name;
			this.leader_unit_id = leader_unit_id;
		}
	}
}
