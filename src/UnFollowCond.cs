/*
 * Builds a DELETE for follows/{id}, the counterpart of FollowCond's POST.
 */
using BestHTTP;

public class UnFollowCond : BaseCond
{
    public UnFollowCond(ulong id) : base(HTTPMethods.Delete, string.Format("follows/{0}", id), true)
    {
    }
}
