/*
 * Builds a POST request to players/initialize with no parameters.
 */
using BestHTTP;

public class PlayersInitializeCond : BaseCond
{
    public PlayersInitializeCond() : base(HTTPMethods.Post, "players/initialize", true)
    {

    }
}
