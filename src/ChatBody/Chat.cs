/*
 * Chat bodies: a message record, a wrapper holding an array of messages, and a room join record
 * with token and expiry.
 */
namespace ChatBody
{
	public class Message : BaseBody {
		public ulong id; //nullable
		public ulong room_id; //nullable
		public ulong player_id; //nullable
		public string body; //nullable
		public ulong created_at;
	}

	public class ChatroomsMessageBody : BaseBody {
		public Message[] message;
	}

	public class ChatroomsJoin : BaseBody {
		public ulong id;
		public ulong player_id;
		public ulong chat_room_id;
		public string token;
		public ulong expires_at;
	}
}
