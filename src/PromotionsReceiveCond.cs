/*
 * Builds a POST to promotions/receive/{promotionPresentId} with no parameters.
 */
using BestHTTP;

public class PromotionsReceiveCond : BaseCond
{
    public PromotionsReceiveCond(ulong promotionPresentId) : base(HTTPMethods.Post, string.Format("promotions/receive/{0}", promotionPresentId), true)
    {

    }
}
