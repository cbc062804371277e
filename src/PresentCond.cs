/*
 * Without arguments this builds a GET for presents; with ids it builds a POST to presents/receive
 * for those presents.
 */
using BestHTTP;

public class PresentCond : BaseCond
{
    public PresentCond() : base(HTTPMethods.Get, "presents", true)
    {

    }

    public PresentCond(ulong[] presentIds) : base(HTTPMethods.Post, "presents/receive", true)
    {
        AddCommaSeparatedParam("player_present_ids", presentIds);
    }
}
