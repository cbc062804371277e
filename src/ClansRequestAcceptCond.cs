/*
 * Builds a POST to clans/{clanId}/request/accept that identifies the player by target_player_id.
 */
using BestHTTP;

public class ClansRequestAcceptCond : BaseCond
{
    public ClansRequestAcceptCond(ulong clanId, ulong target_player_id) : base(HTTPMethods.Post, string.Format("clans/{0}/request/accept", clanId), true)
    {
        AddParam("target_player_id", target_player_id);
    }
}
