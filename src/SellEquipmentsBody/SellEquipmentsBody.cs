/*
 * Sale result body: gold gained, gained items by id and count, the player, and stock items.
 */
namespace SellEquipmentsBody
{
	public class Body {
		public ulong gain_gold;
		public GainItems[] gain_items;
		public Players player;
		public ItemInventory[] stock_items;
	}

	public class GainItems {
		public ulong item_id;
		public ulong count;
	}
}
