/// <summary>
/// Derives from BaseEquipmentGachas and adds no members of its own.
/// </summary>
public class EquipmentGachas : BaseEquipmentGachas
{

}
