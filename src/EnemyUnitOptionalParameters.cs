/// <summary>
/// Derives from BaseEnemyUnitOptionalParameters and adds no members of its own.
/// </summary>
public class EnemyUnitOptionalParameters : BaseEnemyUnitOptionalParameters
{

}
