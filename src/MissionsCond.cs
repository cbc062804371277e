/*
 * Builds a GET request for player_mission_results with no parameters.
 */
using BestHTTP;

public class MissionsCond : BaseCond
{
    public MissionsCond() : base(HTTPMethods.Get, "player_mission_results", true)
    {
    }
}
