/*
 * Gacha draw body: main and additional results, plus the player, units, equipment, items and unit
 * equipments the draw changed, and the gacha count. Each Result lists the drawn characters,
 * equipment and items.
 */
using System;
using System;
using System;

namespace GachaBody
{
	[Serializable]
	public class Body : BaseBody {
		public Result result_main;
		public Result result_additional;
        public Players modified_player;
		public PlayerUnits[] modified_player_units;

		// modified_equipment_inventories は EquipmentInventory[] だが、すべてインベントリに登録された装備が変更された状態を返すレスポンスが返っている。
		public EquipmentInventory[] modified_equipment_inventories;

		// modified_item_inventories は ItemInventory[] だが、すべてインベントリに登録されたアイテムが変更された状態を返すレスポンスが返っている。
		public ItemInventory[] modified_item_inventories;
		public PlayerUnitEquipments[] modified_player_unit_equipments;
		public PlayerGachaCounts player_gacha_count;

		// 複数結果を返却するかどうか.
		public bool hasManyResult() {
			// Counts characters and equipment from both results and ignores items. For example,
			// one main character plus one additional equipment gives 2, so true, while a single
			// character gives false. Both results and their four arrays must be non-null, or the
			// sum throws.
			return (result_main.characters.Length + 
			        result_main.equipments.Length + 
			        result_additional.characters.Length + 
			        result_additional.equipments.Length) > 1;
		}
	}

	[Serializable]
	public class Result {
		[Serializable]
		public class Character {
			public ulong player_unit_id;
			public ulong character_id;
			public ulong rarity;
			public bool is_special_skill_level_up; // nullable
			public ulong special_skill_level; // nullable
			public Item[] duplicate_bonuses; // nullable
		}
		
		[Serializable]
		public class Equipment {
			public ulong equipment_inventory_id;
			public ulong equipment_id;
			public ulong rarity;
		}
		
		[Serializable]
		public class Item {
			public ulong item_inventory_id; // nullable
			public ulong item_id;
			public ulong count; // nullable
		}

		public Character[] characters;
		public Equipment[] equipments;
		public Item[] items;
	}
}
