/*
 * Builds a GET for rooms/{roomId} with no parameters.
 */
using BestHTTP;

public class RoomsCond : BaseCond
{
    public RoomsCond(ulong roomId) : base(HTTPMethods.Get, string.Format("rooms/{0}", roomId), true)
    {
    }
}
