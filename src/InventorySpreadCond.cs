/*
 * Builds a POST request to players/equipment_inventory/increase with no parameters.
 */
using BestHTTP;

public class InventorySpreadCond : BaseCond
{
    public InventorySpreadCond() : base(HTTPMethods.Post, "players/equipment_inventory/increase", true)
    {
    }
}
