/*
 * Builds a POST to rooms/multi that carries the title, the room target and the quest id.
 */
using BestHTTP;

public class RoomsMultiCond : BaseCond
{
    public RoomsMultiCond(string title,
                          ulong roomTargetId,
                          ulong quest_id) : base(HTTPMethods.Post, "rooms/multi", true)
    {
        AddParam("title", title);
        AddParam("room_target", roomTargetId.ToString());
        // player_target is always sent as the fixed string 0, whatever the arguments are.
        AddParam("player_target", "0");
        AddParam("quest_id", quest_id.ToString());
    }
}
