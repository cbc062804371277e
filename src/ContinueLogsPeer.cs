/// <summary>
/// Derives from BaseContinueLogsPeer and adds no members of its own.
/// </summary>
public class ContinueLogsPeer : BaseContinueLogsPeer
{

}
