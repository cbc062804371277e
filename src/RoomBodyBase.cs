using System;

/// <summary>
/// Shared room fields, including the connection token. The join, multi, private and solo room
/// bodies add nothing to it.
/// </summary>
[Serializable]
public class RoomBodyBase : BaseBody
{
	public ulong id; //nullable
	public ulong owner_id; //nullable
	public string title; //nullable
	public ulong player_target; //nullable
	public ulong room_target; //nullable
	public ulong quest_id; //nullable
	public string server;
	public ulong expires_at; //nullable
	public string token; //nullable
}
