/*
 * Builds a POST to /debug/equipment_inventory that passes the count to base.AddParam as a ulong,
 * without converting it to a string.
 */
using BestHTTP;

namespace Stylish.Request
{
    /// <summary>
    /// 装備可能数を増やす
    /// </summary>
    public class DebugEquipmentInventory : BaseCond
    {
        public DebugEquipmentInventory(ulong count) : base(HTTPMethods.Post, "/debug/equipment_inventory", true)
        {
            base.AddParam("count", count);
        }
    }
}
