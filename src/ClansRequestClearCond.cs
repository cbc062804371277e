/*
 * Builds a POST to clans/{clanId}/request/clear with no parameters.
 */
using BestHTTP;

public class ClansRequestClearCond : BaseCond
{
    public ClansRequestClearCond(ulong clanId) : base(HTTPMethods.Post, string.Format("clans/{0}/request/clear", clanId), true)
    {
    }
}
