/*
 * Reads or updates the player's own record at players/self; the parameterless constructor builds a
 * GET, and a name builds a PUT.
 */
using System;
using BestHTTP;


public class PlayersSelCond : BaseCond
{
    public PlayersSelCond() : base(HTTPMethods.Get, "players/self", true)
    {
    }

    public PlayersSelCond(string name, string description = null) : base(HTTPMethods.Put, "players/self", true)
    {
        AddParam("name", name);
        // A null or empty description is left out, while the name is always added.
        if (!String.IsNullOrEmpty(description))
        {
            AddParam("description", description);
        }
    }
}
