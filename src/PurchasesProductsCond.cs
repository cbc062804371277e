/*
 * Builds a GET request for purchases/products with no parameters.
 */
using BestHTTP;

public class PurchasesProductsCond : BaseCond
{
    public PurchasesProductsCond() : base(HTTPMethods.Get, "purchases/products", true)
    {
    }
}
