/*
 * Builds a POST to stock_equipments/sell that passes every id to AddCommaSeparatedParam under
 * stock_equipment_ids.
 */
using BestHTTP;

public class SellEquipmentsCond : BaseCond
{
    public SellEquipmentsCond(ulong[] equipmentInventoryIds) : base(HTTPMethods.Post, "stock_equipments/sell", true)
    {
        AddCommaSeparatedParam("stock_equipment_ids", equipmentInventoryIds);
    }
}
