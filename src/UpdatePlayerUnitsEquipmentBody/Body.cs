/*
 * Body returning player unit equipment links together with optional equipment records.
 */
namespace UpdatePlayerUnitsEquipmentBody
{
	public class Body : BaseBody {
		public PlayerUnitEquipments[] player_unit_equipments;
		public OptionalEquipments[] optional_equipments;
	}
}
