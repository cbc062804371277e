/*
 * Builds a PUT to player_units/{unitId}/enhance that passes the item id array and the count array
 * to AddCommaSeparatedParam.
 */
using BestHTTP;

public class EnhancePlayerUnitCond : BaseCond
{
    public EnhancePlayerUnitCond(ulong unitId, ulong[] itemIds, ulong[] counts) : base(HTTPMethods.Put, string.Format("player_units/{0}/enhance", unitId), true)
    {
        AddCommaSeparatedParam("item_id", itemIds);
        AddCommaSeparatedParam("count", counts);
    }
}
