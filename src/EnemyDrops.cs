/// <summary>
/// Derives from BaseEnemyDrops and adds no members of its own.
/// </summary>
public class EnemyDrops : BaseEnemyDrops
{

}
