/// <summary>
/// Derives from BaseEnemiesPeer and adds no members of its own.
/// </summary>
public class EnemiesPeer : BaseEnemiesPeer
{
}
