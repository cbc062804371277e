/*
 * Builds a PUT to stock_equipments/{id}/evolve for one stock equipment, with no parameters.
 */
using BestHTTP;

public class EvolveEquipmentCond : BaseCond
{
    public EvolveEquipmentCond(ulong equipmentInventoryId) : base(HTTPMethods.Put, string.Format("stock_equipments/{0}/evolve", equipmentInventoryId), true)
    {
    }
}
