/*
 * Builds a POST to gachas/{gachaId}/draw that sends the draw count as a string.
 */
using BestHTTP;

public class GachaDrawCond : BaseCond
{
    public GachaDrawCond(ulong gachaId, ulong count) : base(HTTPMethods.Post, string.Format("gachas/{0}/draw", gachaId), true)
    {
        AddParam("count", count.ToString());
    }
}
