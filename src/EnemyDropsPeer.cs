/// <summary>
/// Derives from BaseEnemyDropsPeer and adds no members of its own.
/// </summary>
public class EnemyDropsPeer : BaseEnemyDropsPeer
{


}
