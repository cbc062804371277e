/// <summary>
/// Exposes the numeric element column as ElementType by a plain cast.
/// </summary>
public class Enemies : BaseEnemies
{
	public ElementType ElementType
	{
		get
		{
			return (ElementType)Element();
		}
	}
}
