/*
 * Builds a POST to quests/{questId}/clear with no parameters.
 */
using BestHTTP;

public class QuestClearCond : BaseCond
{
    public QuestClearCond(ulong questId) : base(HTTPMethods.Post, string.Format("quests/{0}/clear", questId), true)
    {
    }
}
