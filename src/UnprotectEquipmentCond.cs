/*
 * Builds a PUT to /stock_equipments/{id}/unprotect with no parameters.
 */
using BestHTTP;

public class UnprotectEquipmentCond : BaseCond
{
    public UnprotectEquipmentCond(ulong equipmentId) : base(HTTPMethods.Put, string.Format("/stock_equipments/{0}/unprotect", equipmentId), true)
    {

    }
}
