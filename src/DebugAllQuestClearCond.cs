/*
 * Builds a POST request to /debug/quests/clear with no parameters.
 */
using BestHTTP;

public class DebugAllQuestClearCond : BaseCond
{
    public DebugAllQuestClearCond() : base(HTTPMethods.Post, "/debug/quests/clear", true)
    {

    }
}
