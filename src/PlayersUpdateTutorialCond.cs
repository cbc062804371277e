/*
 * Builds a PUT to players/update_tutorial that sends the clear type's integer value as a string.
 */
using BestHTTP;
public class PlayersUpdateTutorialCond : BaseCond
{

    public PlayersUpdateTutorialCond(TutorialClearType clearType) : base(HTTPMethods.Put,"players/update_tutorial",true)
    {
        AddParam("tutorial", ((int)clearType).ToString());
    }
}
