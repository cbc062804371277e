/*
 * Builds a GET for follows, the same path that FollowCond posts to.
 */
using BestHTTP;

public class GetFollowsCond : BaseCond
{
    public GetFollowsCond() : base(HTTPMethods.Get, "follows", true)
    {
    }
}
