/*
 * Builds a POST request to clans/{clanId}/join with no parameters.
 */
using BestHTTP;

public class ClansJoinCond : BaseCond
{
    public ClansJoinCond(ulong clanId) : base(HTTPMethods.Post, string.Format("clans/{0}/join", clanId), true)
    {
    }
}
