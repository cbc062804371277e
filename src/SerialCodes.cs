/// <summary>
/// Serial code record; it adds no members beyond BaseSerialCodes.
/// </summary>
public class SerialCodes : BaseSerialCodes
{
}
