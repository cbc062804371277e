/// <summary>
/// Peer type for Rooms; it adds no members to BaseRoomsPeer.
/// </summary>
public class RoomsPeer : BaseRoomsPeer
{
}
