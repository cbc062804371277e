/// <summary>
/// Derives from BaseEnemyUnits and adds no members of its own.
/// </summary>
public class EnemyUnits : BaseEnemyUnits
{


}
