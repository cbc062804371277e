/// <summary>
/// Present record; it adds no members beyond BasePresents.
/// </summary>
public class Presents : BasePresents
{
}
