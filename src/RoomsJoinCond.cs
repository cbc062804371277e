/*
 * Builds a POST to rooms/{roomId}/join with no parameters.
 */
using BestHTTP;

public class RoomsJoinCond : BaseCond
{
    public RoomsJoinCond(ulong roomId) : base(HTTPMethods.Post, string.Format("rooms/{0}/join", roomId), true)
    {
    }
}
