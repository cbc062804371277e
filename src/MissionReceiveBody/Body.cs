/*
 * Serializable body grouping mission results and special mission results with the player, units,
 * unit equipments, stock equipment, stock items and optional equipments.
 */
using System;

namespace MissionReceiveBody
{
	[Serializable]
	public class Body : BaseBody {
		public PlayerMissionResults[] player_mission_results;
		public Players player;
		public PlayerUnits[] player_units;
		public PlayerUnitEquipments[] player_unit_equipments;
		public EquipmentInventory[] stock_equipments;
		public ItemInventory[] stock_items;
		public PlayerMissionResults[] special_mission_results;
		public OptionalEquipments[] optional_equipments;
	}
}
