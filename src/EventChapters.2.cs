
/// <summary>
/// Adds nothing to its base class.
/// </summary>
public partial class EventChapters : BaseEventChapters
{
}
