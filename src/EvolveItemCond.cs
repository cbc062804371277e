/*
 * Builds a POST to items/{id}/evolve; the id appears only in the path.
 */
using BestHTTP;

public class EvolveItemCond : BaseCond
{
    public EvolveItemCond(ulong evolvedItemId) : base(HTTPMethods.Post, string.Format("items/{0}/evolve", evolvedItemId), true)
    {
    }
}
