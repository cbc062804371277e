/*
 * Builds a POST to debug/equipments that sends the id as a decimal string under equipment_id.
 */
using BestHTTP;

public class DebugEquipmentsCond : BaseCond
{
    public DebugEquipmentsCond(ulong equipmentId) : base(HTTPMethods.Post, "debug/equipments", true)
    {
        AddParam("equipment_id", equipmentId.ToString());
    }
}
