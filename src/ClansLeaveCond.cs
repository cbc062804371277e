/*
 * Builds a POST request to clans/{clanId}/leave with no parameters.
 */
using BestHTTP;

public class ClansLeaveCond : BaseCond
{
    public ClansLeaveCond(ulong clanId) : base(HTTPMethods.Post, string.Format("clans/{0}/leave", clanId), true)
    {
    }
}
