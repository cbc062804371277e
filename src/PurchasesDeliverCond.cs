/*
 * Builds a POST to purchases/deliver that carries the receipt and, when one is given, a signature.
 */
using System;
using BestHTTP;

public class PurchasesDeliverCond : BaseCond
{
    public PurchasesDeliverCond(string receipt, string signature = null) : base(HTTPMethods.Post, "purchases/deliver", true)
    {
        AddParam("receipt", receipt);
        // A null or empty signature leaves the signature key out entirely.
        if (!String.IsNullOrEmpty(signature)) {
            AddParam("signature", signature);
        }
    }
}
