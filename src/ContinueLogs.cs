/// <summary>
/// Derives from BaseContinueLogs and adds no members of its own.
/// </summary>
public class ContinueLogs : BaseContinueLogs
{

}
