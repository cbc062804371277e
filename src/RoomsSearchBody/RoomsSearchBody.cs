/*
 * Serializable room search results. Each room lists its id, owner, title, targets, quest and
 * member ids.
 */
using System;

namespace RoomsSearchBody
{
	[Serializable]
	public class Body : BaseBody {
		public Room[] rooms;
	}
	
	[Serializable]
	public class Room {
		public ulong id;
		public ulong owner_id;
		public string title;
		public ulong room_target;
		public ulong player_target;
		public ulong quest_id;
		public ulong[] members;
	}
}
