/*
 * Builds a PUT to missions/{missionId}/achieve with no parameters.
 */
using BestHTTP;

public class MissionCompleteCond : BaseCond
{
    public MissionCompleteCond(ulong missionId) : base(HTTPMethods.Put, string.Format("missions/{0}/achieve", missionId), true)
    {
    }
}
