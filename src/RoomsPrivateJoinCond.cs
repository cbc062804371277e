/*
 * Builds a POST to rooms/private/join that identifies the room by quest id and pass code.
 */
using BestHTTP;

public class RoomsPrivateJoinCond : BaseCond
{
    public RoomsPrivateJoinCond(ulong questID, string passCode) : base(HTTPMethods.Post, "rooms/private/join", true)
    {
        AddParam("quest_id", questID.ToString());
        AddParam("pass_code", passCode);
    }
}
