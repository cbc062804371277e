/*
 * Builds a GET request for clans/{clanId}/members with no parameters.
 */
using BestHTTP;

public class ClansMembersCond : BaseCond
{
    public ClansMembersCond(ulong clanId) : base(HTTPMethods.Get, string.Format("clans/{0}/members", clanId), true)
    {
    }
}
