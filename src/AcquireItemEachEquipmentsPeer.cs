/// <summary>
/// Empty subclass of BaseAcquireItemEachEquipmentsPeer; everything it does comes from the base
/// class.
/// </summary>
public class AcquireItemEachEquipmentsPeer : BaseAcquireItemEachEquipmentsPeer
{
}
