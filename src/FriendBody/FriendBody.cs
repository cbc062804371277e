/*
 * Friend detail body: the player profile, their activity, one unit with its equipped gear, and
 * that unit's stats. The unit works out which armor is shown, each equipment casts its element
 * number to ElementType, and the status record packs its fields into a StatusData.
 */
namespace FriendBody
{
	public class Body : BaseBody {
		public Player player;
		public PlayerActivities player_activity;
		public PlayerUnit player_unit;
		public PlayerUnitStatus player_unit_status;
	}

	public class Player {
		public ulong id; //nullable
		public string name; //nullable
		public string description; //nullable
		public ulong rank; //nullable
		public string player_code; //nullable
	}

	public class PlayerUnit {
		public ulong special_skill_level;
		public ulong character_id; //nullable
		public ulong exp; //nullable
		public ulong id; //nullable
		public ulong rarity; //nullable
		public ulong level; //nullable
		public Equipment main_weapon;
		public Equipment sub_weapon;
		public Equipment effectual_armor;
		public Equipment appearance_armor;
		public Equipment[] accessories;

		/// <summary>
		/// A missing armor object becomes null rather than zero. The appearance armor id, effectual
		/// armor id and character id then go to GetLooksArmorId, which makes the choice.
		/// </summary>
		public ulong LooksArmorID {
			get {
				return UnitInfo.GetLooksArmorId (appearance_armor == null ? null : (ulong?)appearance_armor.equipment_id, effectual_armor == null ? null : (ulong?)effectual_armor.equipment_id, this.character_id);
			}
		}
	}
	
	public class Equipment {
		public ulong equipment_id; //nullable
		public ulong level; //nullable
		public ulong element; //nullable
		public ulong attack_skill_level; //nullable
		public ulong active_skill1_level; //nullable
		public ulong active_skill2_level; //nullable
		public ulong passive_skill1_level; //nullable
		public ulong passive_skill2_level; //nullable
		/// <summary>
		/// This is a plain cast with no range check, so an element number that ElementType does not
		/// define yields an undefined enum value.
		/// </summary>
		public ElementType ElementType {
			get {
				return (ElementType)element;
			}
		}
	}
	
	public class PlayerUnitStatus {
		public ulong defense; //nullable
		public ulong fire; //nullable
		public ulong magic_defense; //nullable
		public ulong next_level_exp; //nullable
		public ulong dexterity; //nullable
		public ulong magic_attack; //nullable
		public ulong agility; //nullable
		public ulong critical; //nullable
		public ulong dark; //nullable
		public ulong water; //nullable
		public ulong wood; //nullable
		public ulong current_level_exp; //nullable
		public ulong attack; //nullable
		public ulong hp; //nullable
		public ulong light; //nullable
		public ulong max_level; //nullable
		/// <summary>
		/// The argument order is hp, attack, defense, magic attack, magic defense, agility,
		/// dexterity, critical, then fire, water, wood, light and dark. It differs from the field
		/// order, so keep it in step with StatusData's constructor.
		/// </summary>
		public StatusData GetStatus() {
			StatusData statusData = new StatusData(hp, attack, defense, magic_attack, magic_defense, agility, dexterity, critical, fire, water, wood, light, dark);
			return statusData;
		}
	}
}
