/*
 * Builds a PUT to stock_equipments/{baseId}/enhance that lists the material equipment ids under
 * indexed keys.
 */
using BestHTTP;

public class EnhanceEquipmentCond : BaseCond
{
    public EnhanceEquipmentCond(ulong baseStockEquipmentId, ulong[] compositeStockEquipmentIds)
      : base(HTTPMethods.Put, string.Format("stock_equipments/{0}/enhance", baseStockEquipmentId), true)
    {
        for (var i = 0; i < compositeStockEquipmentIds.Length; i++)
        {
            // For ids {7, 9} this adds stock_equipment_id[0]=7 and stock_equipment_id[1]=9; an
            // empty array adds no keys.
            AddParam(string.Format("stock_equipment_id[{0}]", i), compositeStockEquipmentIds[i].ToString());
        }
    }
}
