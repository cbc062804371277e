/*
 * Builds a GET request for players/self/transfer_code with no parameters.
 */
using BestHTTP;

public class PlayersSelfTransferCodeGetCond : BaseCond
{
    public PlayersSelfTransferCodeGetCond() : base(HTTPMethods.Get, "players/self/transfer_code", true)
    {

    }
}
