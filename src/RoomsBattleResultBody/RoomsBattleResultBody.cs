/*
 * Plain battle result body: the player, units, character exp and gold gained, dropped items and
 * equipment as id-count pairs and stock entries, a result code, quest results and a quest stamp.
 */
namespace RoomsBattleResultBody
{
	public class Body {
		public Players player;
		public PlayerUnits[] player_units;
		public ulong get_character_exp;
		public ulong get_gold;
		public Drops[] get_items;
		public ItemInventory[] drop_stock_items;
		public Drops[] get_equipments;
		public EquipmentInventory[] drop_stock_equipments;
		public ulong result;
		public QuestResults[] quest_results;
		public PlayerQuestStamps player_quest_stamp;
	}

	public class Drops {
		public ulong id;
		public ulong count;
	}
}
