/*
 * Builds a POST to debug/characters that sends the id as a decimal string under character_id.
 */
using BestHTTP;

public class DebugCharactersCond : BaseCond
{

    public DebugCharactersCond(ulong CharacterId) : base(HTTPMethods.Post, "debug/characters", true)
    {

        AddParam("character_id", CharacterId.ToString());
    }
}
