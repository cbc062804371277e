/// <summary>
/// Used serial code record; it adds no members beyond its base class.
/// </summary>
public class UsedSerialCodes : BaseUsedSerialCodes
{
}
