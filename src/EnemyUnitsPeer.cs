/// <summary>
/// Derives from BaseEnemyUnitsPeer and adds no members of its own.
/// </summary>
public class EnemyUnitsPeer : BaseEnemyUnitsPeer
{


}
