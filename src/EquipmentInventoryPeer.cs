/// <summary>
/// Derives from BaseEquipmentInventoryPeer and adds no members of its own.
/// </summary>
public class EquipmentInventoryPeer : BaseEquipmentInventoryPeer {

}
