/// <summary>
/// Derives from BaseEncounterEnemiesPeer and adds no members of its own.
/// </summary>
public class EncounterEnemiesPeer : BaseEncounterEnemiesPeer
{


}
