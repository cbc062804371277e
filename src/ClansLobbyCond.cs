/*
 * Builds a GET request for clans/lobby with no parameters.
 */
using BestHTTP;

public class ClansLobbyCond : BaseCond
{
    public ClansLobbyCond() : base(HTTPMethods.Get, "clans/lobby", true)
    {
    }
}
