/*
 * Builds a PUT to parties/current that names the chosen party in party_id.
 */
using BestHTTP;

public class UpdateCurrentPartyCond : BaseCond
{
    public UpdateCurrentPartyCond(ulong partyId) : base(HTTPMethods.Put, "parties/current", true)
    {
        AddParam("party_id", partyId.ToString());
    }
}
