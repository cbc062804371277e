/*
 * Plain body holding the evolved stock item plus an array of stock items.
 */
namespace EvolveItemBody
{
	public class Body {
		public ItemInventory evolved_stock_item;
		public ItemInventory[] stock_items;
	}
}
