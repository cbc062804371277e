// Stand-in for the game's server (not its real battle rules): the battle room socket ws://{server}/rooms/{id}, its lobby messages and a plain battle.
using MessagePack;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>Serves ws://…/rooms/{room.Id}; called when a room is made (websocket-sharp serves fixed paths only).</summary>
		void OpenRoomSocket(Room room) => Http.AddWebSocketService<RoomSession>("/rooms/" + room.Id, s => { s.Server = this; s.Room = room; });

		/// <summary>A frame of both sockets: the message type as 2 bytes big-endian, a 0 byte, then the MsgPack payload (none when null).</summary>
		public static byte[] Frame(int type, object payload)
		{
			var head = new[] { (byte)(type >> 8), (byte)type, (byte)0 };
			return payload == null ? head : head.Concat(Pack(payload)).ToArray();
		}

		/// <summary>The type and the payload map of a frame (an empty map when there is none).</summary>
		public static (int type, Dictionary<object, object> payload) Unframe(byte[] data)
		{
			var payload = data.Length > 3 ? MessagePackSerializer.Deserialize<object>(data.AsMemory(3)) as Dictionary<object, object> : null;
			return (data[0] << 8 | data[1], payload ?? new Dictionary<object, object>());
		}
	}

	/// <summary>What a room's socket knows besides the Room: who is connected, the lobby states, the running battle.</summary>
	sealed class RoomLive
	{
		public readonly Dictionary<ulong, string> Sessions = new();
		/// <summary>Last BPCompletedStatus each member sent.</summary>
		public readonly Dictionary<ulong, ulong> Lobby = new();
		public BattlePlay Play;
	}

	/// <summary>One client connection to a room (?clientId={player}&amp;token={room token}).</summary>
	sealed class RoomSession : WebSocketBehavior
	{
		// BPMsgType (GameEnums.cs)
		const int JoinedRoom = 1, LeftRoom = 2, ReopenRoom = 4, ReopenedRoom = 5, ChangedRoomInfo = 6, GetRoomStatus = 7, RoomStatus = 8,
			Chat = 11, Emoticon = 12, StartBattle = 21, StartedBattle = 22, StartWave = 23, UseSkill = 25, SetTarget = 29, Ready = 30,
			Completed = 31, UseSPSkill = 33, ReplyContinue = 35, SelectContinueBonus = 37, DumpBattle = 39, DumpedBattle = 40, Retire = 41, Error = 255;
		const ulong StatusCompleted = 3, StartBattleFailed = 1001;

		static readonly Dictionary<Room, RoomLive> lives = new();

		public Server Server;
		public Room Room;
		ulong playerId;
		bool announced;
		long announcedAt;

		RoomLive Live => lives.TryGetValue(Room, out var l) ? l : lives[Room] = new RoomLive();
		State State => Server.State;

		protected override void OnOpen()
		{
			lock (State)
			{
				ulong.TryParse(Context.QueryString["clientId"], out playerId);
				if (!Room.Tokens.TryGetValue(playerId, out var token) || token != Context.QueryString["token"] || Room.Closed || !Room.Members.Contains(playerId))
				{
					Context.WebSocket.Close(CloseStatusCode.PolicyViolation, "bad room token");
					return;
				}
				Live.Sessions[playerId] = ID;
			}
			Later(Announce, State);
		}

		/// <summary>JoinedRoom to every member, once, before anything else this client is sent.</summary>
		void Announce()
		{
			if (announced || !Live.Sessions.ContainsKey(playerId)) return;
			announced = true;
			announcedAt = State.NowMs;
			Broadcast(JoinedRoom, new Row { ["player_id"] = playerId, ["members"] = Room.Members.ToList() });
		}

		/// <summary>
		/// websocket-sharp (this package) hands a frame that arrives while OnOpen runs to Delegate.BeginInvoke, which .NET
		/// does not support: the connection breaks. So OnOpen returns at once and JoinedRoom goes out a moment later. A client
		/// message that comes soon after it is answered only after JoinedRoom has had time to reach the client's main thread
		/// (RoomSocket reads the members set there when StartedBattle comes).
		/// </summary>
		internal static void Later(Action send, State state, int ms = 250) => Task.Delay(ms).ContinueWith(_ => { lock (state) send(); });

		protected override void OnClose(CloseEventArgs e)
		{
			lock (State)
			{
				if (!Live.Sessions.TryGetValue(playerId, out var id) || id != ID) return;
				Live.Sessions.Remove(playerId);
				Live.Lobby.Remove(playerId);
				if (Live.Play == null || Live.Play.Battle.Finished) Room.Members.Remove(playerId);
				if (Room.Members.Count == 0) Room.Closed = true;
				Broadcast(LeftRoom, new Row { ["player_id"] = playerId, ["members"] = Room.Members.ToList() });
			}
		}

		protected override void OnMessage(MessageEventArgs e)
		{
			try { Handle(e); }
			catch (Exception ex) { Console.Error.WriteLine("GameServer room socket: " + ex); }
		}

		void Handle(MessageEventArgs e)
		{
			if (!e.IsBinary || e.RawData.Length < 3) return;
			var (type, p) = Server.Unframe(e.RawData);
			lock (State)
			{
				if (!Live.Sessions.ContainsKey(playerId)) return;
				Announce();
				var wait = announcedAt + 50 - State.NowMs;
				if (wait > 0)
				{
					Later(() => OnMessage(e), State, (int)wait);
					return;
				}
				var play = Live.Play;
				switch (type)
				{
					case Chat: Broadcast(Chat, new Row { ["player_id"] = playerId, ["body"] = p.GetValueOrDefault("body") as string ?? "" }); break;
					case Emoticon: Broadcast(Emoticon, new Row { ["player_id"] = playerId, ["emoticon_id"] = U(p, "emoticon_id") }); break;
					case GetRoomStatus: Send(Server.Frame(RoomStatus, new Row { ["members"] = Room.Members.ToList() })); break;
					case ChangedRoomInfo: Broadcast(ChangedRoomInfo, null); break;
					case ReopenRoom:
						if (playerId != Room.OwnerId || play != null && !play.Battle.Finished) break;
						Live.Play = null;
						Live.Lobby.Clear();
						Broadcast(ReopenedRoom, null);
						break;
					case Completed:
						Live.Lobby[playerId] = U(p, "status");
						Broadcast(Completed, new Row { ["player_id"] = playerId, ["progress"] = U(p, "progress"), ["status"] = U(p, "status") });
						if (play != null && U(p, "status") == StatusCompleted && play.Loaded.Add(playerId) && Room.Members.All(play.Loaded.Contains))
						{
							play.Status = BattlePlay.BetweenWaves;
							Broadcast(Ready, new Row { ["player_id"] = playerId, ["members"] = Room.Members.ToList() });
						}
						break;
					case StartBattle:
						if (play != null && !play.Battle.Finished) break;
						try
						{
							Live.Play = new BattlePlay(Server, State.StartBattle(Room));
						}
						catch (Exception ex) when (ex is Server.ApiError or InvalidOperationException or KeyNotFoundException)
						{
							Send(Server.Frame(Error, new Row { ["code"] = StartBattleFailed, ["message"] = ex.Message }));
							break;
						}
						Broadcast(StartedBattle, new Row { ["setting"] = new Row { ["skill_point_recovery_speed"] = BattlePlay.SpPerSecond }, ["battle_id"] = Live.Play.Battle.Id, ["members"] = Room.Members.ToList() });
						break;
					case DumpBattle:
						if (play != null) Send(Server.Frame(DumpedBattle, play.Dump()));
						break;
					case StartWave: case UseSkill: case UseSPSkill: case SetTarget: case ReplyContinue: case SelectContinueBonus: case Retire:
						if (play == null || play.Battle.Finished) break;
						foreach (var (t, payload, toAll) in play.Handle(playerId, type, p))
						{
							if (toAll) Broadcast(t, payload);
							else Send(Server.Frame(t, payload));
						}
						break;
				}
			}
		}

		void Broadcast(int type, object payload)
		{
			var frame = Server.Frame(type, payload);
			foreach (var id in Live.Sessions.Values) Sessions.SendTo(frame, id);
		}

		internal static ulong U(Dictionary<object, object> p, string key) => p.TryGetValue(key, out var v) && v != null ? Convert.ToUInt64(v) : 0;
	}
}
