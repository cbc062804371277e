/*
 * Body returning optional equipments together with player unit equipment links.
 */
namespace UpdateOptionalEquipmentBody
{
	public class Body : BaseBody {
		public OptionalEquipments[] optional_equipments;
		public PlayerUnitEquipments[] player_unit_equipments;
	}
}
