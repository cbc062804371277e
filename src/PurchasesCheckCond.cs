/*
 * Builds a GET for purchases/check/{storeCoinProductId} with no parameters.
 */
using BestHTTP;

public class PurchasesCheckCond : BaseCond
{
    public PurchasesCheckCond(ulong storeCoinProductId) : base(HTTPMethods.Get, string.Format("purchases/check/{0}", storeCoinProductId), true)
    {
    }
}
