/*
 * Fetches players: an id array builds a POST to players, and a single id builds a GET for
 * players/{id}.
 */
using BestHTTP;

public class PlayersCond : BaseCond
{
    public PlayersCond(ulong[] ids) : base(HTTPMethods.Post, "players", true)
    {
        AddCommaSeparatedParam("ids", ids);
    }

    public PlayersCond(ulong id) : base(HTTPMethods.Get, string.Format("players/{0}", id), true)
    {
    }
}
