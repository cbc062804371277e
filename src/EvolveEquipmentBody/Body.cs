/*
 * Plain body grouping a player record, one stock equipment entry and stock items.
 */
namespace EvolveEquipmentBody
{
	public class Body {
		public Players player;
		public EquipmentInventory stock_equipment;
		public ItemInventory[] stock_items;
	}
}
