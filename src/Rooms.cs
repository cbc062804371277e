/// <summary>
/// Room record; it adds no members beyond BaseRooms.
/// </summary>
public class Rooms : BaseRooms
{
}
