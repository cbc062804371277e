/// <summary>
/// Room listing fields. Unlike RoomBodyBase, there is no token.
/// </summary>
public class RoomsBody : BaseBody {
	public ulong id; //nullable
	public ulong owner_id; //nullable
	public string title; //nullable
	public ulong room_target; //nullable
	public ulong player_target; //nullable
	public ulong quest_id; //nullable
	public string server; //nullable
	public ulong expires_at; //nullable
}
