/*
 * Builds a POST to clans/{clanId}/transfer_authority that passes the receiving player as
 * target_player_id.
 */
using BestHTTP;

public class ClansTransferAuthorityCond : BaseCond
{
    public ClansTransferAuthorityCond(ulong clanId, ulong target_player_id) : base(HTTPMethods.Post, string.Format("clans/{0}/transfer_authority", clanId), true)
    {
        AddParam("target_player_id", target_player_id);
    }
}
