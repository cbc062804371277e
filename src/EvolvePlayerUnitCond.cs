/*
 * Builds a PUT to player_units/{unitId}/evolve with no parameters.
 */
using BestHTTP;

public class EvolvePlayerUnitCond : BaseCond
{
    public EvolvePlayerUnitCond(ulong unitId) : base(HTTPMethods.Put, string.Format("player_units/{0}/evolve", unitId), true)
    {
    }
}
