/*
 * Builds a GET for partners/search/party/{partyId} with no parameters.
 */
using BestHTTP;

public class PartnersSearchCond : BaseCond {
    public PartnersSearchCond(ulong partyId) : base(HTTPMethods.Get, string.Format("partners/search/party/{0}", partyId), true) {
    }
}
