/// <summary>
/// Derives from BaseEquipmentGachasPeer and adds no members of its own.
/// </summary>
public class EquipmentGachasPeer : BaseEquipmentGachasPeer {
}
