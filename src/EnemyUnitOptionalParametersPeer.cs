/// <summary>
/// Derives from BaseEnemyUnitOptionalParametersPeer and adds no members of its own.
/// </summary>
public class EnemyUnitOptionalParametersPeer : BaseEnemyUnitOptionalParametersPeer
{


}
