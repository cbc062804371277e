using BestHTTP;

public class DebugItemsCond : BaseCond
{
    /// <summary>
    /// アイテム取得
    /// </summary>
    /// <param name="item_id">Item identifier.</param>
    /// <param name="count">Count.</param>
    public DebugItemsCond(ulong item_id, int count) : base(HTTPMethods.Post, "debug/items", true)
    {
        AddParam("item_id", item_id.ToString());
        AddParam("count", count.ToString());
    }
}
