/*
 * Builds a GET for rooms/search, filtered by quest when a quest is given.
 */
using BestHTTP;

public class RoomsSearchCond : BaseCond
{
    public RoomsSearchCond(ulong questId = default(ulong)) : base(HTTPMethods.Get, "rooms/search", true)
    {
        // Zero, the default, means no quest filter, so a quest id of 0 is never sent.
        if (questId != 0)
        {
            AddParam("quest_id", questId.ToString());
        }
    }
}
