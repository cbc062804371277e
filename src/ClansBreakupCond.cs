/*
 * Builds a POST request to clans/{clanId}/breakup with no parameters.
 */
using BestHTTP;

public class ClansBreakupCond : BaseCond
{
    public ClansBreakupCond(ulong clanId) : base(HTTPMethods.Post, string.Format("clans/{0}/breakup", clanId), true)
    {
    }
}
