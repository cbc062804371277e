/*
 * Builds a GET for players/search that sends the name under the key q.
 */
using BestHTTP;

public class PlayerSearchCond : BaseCond
{
    public PlayerSearchCond(string name) : base(HTTPMethods.Get, "players/search", true)
    {
        AddParam("q", name);
    }
}
