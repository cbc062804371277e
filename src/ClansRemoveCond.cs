/*
 * Builds a POST to clans/{clanId}/remove that names the player in target_player_id.
 */
using BestHTTP;

public class ClansRemoveCond : BaseCond
{
    public ClansRemoveCond(ulong clanId, ulong target_player_id) : base(HTTPMethods.Post, string.Format("clans/{0}/remove", clanId), true)
    {
        AddParam("target_player_id", target_player_id);
    }
}
