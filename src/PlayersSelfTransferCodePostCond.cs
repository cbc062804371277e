/*
 * Builds a POST to players/self/transfer_code that sends the given password.
 */
using BestHTTP;

public class PlayersSelfTransferCodePostCond : BaseCond
{
    public PlayersSelfTransferCodePostCond(string password) : base(HTTPMethods.Post, "players/self/transfer_code", true)
    {
        AddParam("password", password);
    }
}
