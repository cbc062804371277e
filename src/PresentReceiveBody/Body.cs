/*
 * Serializable body returning the player with units, stock equipment, stock items, unit equipments
 * and stamps.
 */
using System;

namespace PresentReceiveBody
{
	[Serializable]
	public class Body : BaseBody {
		public Players player;
		public PlayerUnits[] player_units;
		public EquipmentInventory[] stock_equipments;
		public ItemInventory[] stock_items;
		public PlayerUnitEquipments[] player_unit_equipments;
		public PlayerStamps[] stamps;
	}
}
