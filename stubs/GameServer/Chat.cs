// Stand-in for the game's server (not its real logic): the clan chat socket ws://{chat server}/chat?player_id=&room_id=&token=.
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>The chat socket; each room's socket is added when the room is made (OpenRoomSocket).</summary>
		partial void AddServices() => Http.AddWebSocketService<ChatSession>("/chat", c => c.Server = this);
	}

	/// <summary>One member's chat connection: joins and leaves go to the room's members, a message to every member (NG words: error 101 to the sender).</summary>
	sealed class ChatSession : WebSocketBehavior
	{
		// ChatSocket.MessageType
		const int JoinedRoom = 1, LeftRoom = 2, ChatRequest = 11, ChatMessage = 12, Error = 255;
		const ulong ContainsNGWord = 101;

		/// <summary>Session ids of the connected members, by chat room and player id.</summary>
		static readonly Dictionary<ChatRoom, Dictionary<ulong, string>> members = new();

		public Server Server;
		ChatRoom room;
		ulong playerId;
		bool announced;

		protected override void OnOpen()
		{
			lock (Server.State)
			{
				ulong.TryParse(Context.QueryString["player_id"], out playerId);
				ulong.TryParse(Context.QueryString["room_id"], out var roomId);
				room = Server.State.ChatRooms.FirstOrDefault(r => r.Id == roomId);
				if (room == null || !room.Tokens.TryGetValue(playerId, out var t) || t.token != Context.QueryString["token"] || t.expiresAt < Server.State.NowMs)
				{
					room = null;
					Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "bad chat token");
					return;
				}
				if (!members.TryGetValue(room, out var m)) members[room] = m = new Dictionary<ulong, string>();
				m[playerId] = ID;
			}
			RoomSession.Later(Announce, Server.State);
		}

		/// <summary>JoinedRoom to the members, once, before anything else this member is sent (see RoomSession.Later).</summary>
		void Announce()
		{
			if (announced || !members[room].ContainsKey(playerId)) return;
			announced = true;
			ToMembers(JoinedRoom, new Row { ["player_id"] = playerId, ["member_ids"] = members[room].Keys.ToList() });
		}

		protected override void OnClose(CloseEventArgs e)
		{
			if (room == null) return;
			lock (Server.State)
			{
				var m = members[room];
				if (!m.TryGetValue(playerId, out var id) || id != ID) return;
				m.Remove(playerId);
				ToMembers(LeftRoom, new Row { ["player_id"] = playerId, ["member_ids"] = m.Keys.ToList() });
			}
		}

		protected override void OnMessage(MessageEventArgs e)
		{
			if (room == null || !e.IsBinary || e.RawData.Length < 3) return;
			var (type, p) = Server.Unframe(e.RawData);
			if (type != ChatRequest) return;
			var text = p.GetValueOrDefault("message") as string ?? "";
			lock (Server.State)
			{
				Announce();
				if (Server.State.HasNgWord(text))
				{
					Send(Server.Frame(Error, new Row { ["code"] = ContainsNGWord, ["message"] = "NG word" }));
					return;
				}
				var message = Server.State.PostChat(room, playerId, text);
				ToMembers(ChatMessage, new Row { ["id"] = message["id"], ["player_id"] = playerId, ["message"] = text, ["created_at"] = message["created_at"] });
			}
		}

		void ToMembers(int type, Row payload)
		{
			var frame = Server.Frame(type, payload);
			foreach (var id in members[room].Values) Sessions.SendTo(frame, id);
		}
	}
}
