/// <summary>
/// Room body identical to RoomBodyBase; unlike its siblings it carries no Serializable attribute.
/// </summary>
public class RoomsPrivateJoinBody : RoomBodyBase
{
}
