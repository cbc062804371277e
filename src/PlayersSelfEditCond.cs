/*
 * Builds a PUT to players/self that always sends both name and description, even when the
 * description is null or empty.
 */
using BestHTTP;

public class PlayersSelfEditCond : BaseCond
{
    public PlayersSelfEditCond(string name, string description) : base(BestHTTP.HTTPMethods.Put, "players/self", true)
    {
        base.AddParam("name", name);
        base.AddParam("description", description);
    }
}
