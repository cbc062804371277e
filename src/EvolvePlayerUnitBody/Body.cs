/*
 * Plain body grouping a player record, one player unit and stock item entries.
 */
namespace EvolvePlayerUnitBody
{
	public class Body {
		public Players player;
		public PlayerUnits player_unit;
		public ItemInventory[] stock_items;
	}
}
