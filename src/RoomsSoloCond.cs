/*
 * Builds a POST to rooms/solo that sends the quest and friend ids as strings.
 */
using BestHTTP;

public class RoomsSoloCond : BaseCond
{
    public RoomsSoloCond(ulong quest_id, ulong friend_id) : base(HTTPMethods.Post, "rooms/solo", true)
    {
        AddParam("quest_id", quest_id.ToString());
        AddParam("friend_id", friend_id.ToString());
    }

}
