/*
 * Builds a GET for rankings/event/{chapterId}/clan with no parameters.
 */
using BestHTTP;

public class EventClanRankingCond : BaseCond
{
    public EventClanRankingCond(ulong inEventChapterID) : base(HTTPMethods.Get, string.Format("rankings/event/{0}/clan", inEventChapterID), true)
    {

    }
}
