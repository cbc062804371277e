/*
 * Builds a PUT to parties that flattens each party into four keys indexed by its position in the
 * array: its id and three unit ids.
 */
using BestHTTP;

public class PartiesCond : BaseCond
{
    public PartiesCond(Parties.SimpleParty[] parties)
      : base(HTTPMethods.Put, "parties", true)
    {
        for (int i = 0; i < parties.Length; i++)
        {
            AddParam(string.Format("party_id[{0}]", i), parties[i].id.ToString());
            // Each party needs at least three unitIds, and only the first three are read; for the
            // party at index 1 the keys run from player_unit1_id[1] to player_unit3_id[1].
            AddParam(string.Format("player_unit1_id[{0}]", i), parties[i].unitIds[0].ToString());
            AddParam(string.Format("player_unit2_id[{0}]", i), parties[i].unitIds[1].ToString());
            AddParam(string.Format("player_unit3_id[{0}]", i), parties[i].unitIds[2].ToString());
        }
    }
}
