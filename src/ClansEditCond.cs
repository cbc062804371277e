/*
 * Builds a POST request to clans/{clanId}/edit with the same five settings keys that
 * ClansCreateCond sends; the clan id goes only in the path.
 */
using BestHTTP;

public class ClansEditCond : BaseCond
{
    public ClansEditCond(ulong clanId, string name, string message, string announcement, ulong requirement_total_power, bool is_auto_approval)
      : base(HTTPMethods.Post, string.Format("clans/{0}/edit", clanId), true)
    {
        AddParam("name", name);
        AddParam("message", message);
        AddParam("announcement", announcement);
        AddParam("requirement_total_power", requirement_total_power);
        AddParam("is_auto_approval", is_auto_approval);
    }
}
