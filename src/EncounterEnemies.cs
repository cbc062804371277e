/// <summary>
/// Derives from BaseEncounterEnemies and adds no members of its own.
/// </summary>
public class EncounterEnemies : BaseEncounterEnemies
{

}
