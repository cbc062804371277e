/// <summary>
/// Derives from BaseEnemyCharacters and adds no members of its own.
/// </summary>
public class EnemyCharacters : BaseEnemyCharacters
{



}
