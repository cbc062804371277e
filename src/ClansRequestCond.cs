/*
 * Builds a GET for clans/{clanId}/request, the path that accept, reject and clear extend.
 */
using BestHTTP;

public class ClansRequestCond : BaseCond
{
    public ClansRequestCond(ulong clanId) : base(HTTPMethods.Get, string.Format("clans/{0}/request", clanId), true)
    {
    }
}
