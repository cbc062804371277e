/*
 * Builds a POST to follows that adds each target id under target_ids[0], target_ids[1] and so on.
 */
using BestHTTP;

public class FollowCond : BaseCond
{
    public FollowCond(ulong[] targetIds) : base(HTTPMethods.Post, "follows", true)
    {
        for (var i = 0; i < targetIds.Length; i++)
        {
            AddParam(string.Format("target_ids[{0}]", i), targetIds[i].ToString());
        }
    }
}
