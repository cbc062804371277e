/*
 * Builds a POST to clans/{clanId}/request/reject that identifies the player by target_player_id.
 */
using BestHTTP;

public class ClansRequestRejectCond : BaseCond
{
    public ClansRequestRejectCond(ulong clanId, ulong target_player_id) : base(HTTPMethods.Post, string.Format("clans/{0}/request/reject", clanId), true)
    {
        AddParam("target_player_id", target_player_id);
    }
}
