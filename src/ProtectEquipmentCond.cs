/*
 * Builds a PUT to /stock_equipments/{id}/protect with no parameters.
 */
using BestHTTP;

public class ProtectEquipmentCond : BaseCond
{
    public ProtectEquipmentCond(ulong equipmentId) : base(HTTPMethods.Put, string.Format("/stock_equipments/{0}/protect", equipmentId), true)
    {

    }
}
