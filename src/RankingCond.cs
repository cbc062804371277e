/*
 * Builds a GET request for rankings/player_units/daily with no parameters.
 */
using BestHTTP;

public class RankingCond : BaseCond
{
    public RankingCond() : base(HTTPMethods.Get, "rankings/player_units/daily", true)
    {

    }
}
