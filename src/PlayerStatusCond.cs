/*
 * Builds a GET request for players/self/status with no parameters.
 */
using BestHTTP;

public class PlayerStatusCond : BaseCond
{
    public PlayerStatusCond() : base(HTTPMethods.Get, "players/self/status", true)
    {
    }
}
