/*
 * Builds a GET for rankings/event/{chapterId}/player with no parameters.
 */
using BestHTTP;

public class EventPlayerRankingCond : BaseCond
{
    public EventPlayerRankingCond(ulong inEventChapterID) : base(HTTPMethods.Get, string.Format("rankings/event/{0}/player", inEventChapterID), true)
    {

    }
}
