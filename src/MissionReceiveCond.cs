/*
 * Builds a PUT to mission_incentives/receive that passes the whole id array to
 * AddCommaSeparatedParam as player_mission_result_ids.
 */
using BestHTTP;

public class MissionReceiveCond : BaseCond
{
    public MissionReceiveCond(ulong[] missionIds) : base(HTTPMethods.Put, "mission_incentives/receive", true)
    {
        AddCommaSeparatedParam("player_mission_result_ids", missionIds);
    }
}
