// Stand-in for the game's server (not its real logic): clans, chat rooms, battle rooms and battles in memory.
namespace GameServer
{
	public sealed partial class State
	{
		public readonly List<Clan> Clans = new();
		public readonly List<ChatRoom> ChatRooms = new();
		/// <summary>Chat messages reported (player id, message id).</summary>
		public readonly List<(ulong player, ulong message)> Reports = new();
		public readonly List<Room> Rooms = new();
		public readonly List<Battle> Battles = new();
		/// <summary>Waves of each quest ("default" for the others), data/battles.json.</summary>
		public Row BattleData = new();

		public Clan ClanOf(PlayerState p) => p == null ? null : Clans.FirstOrDefault(c => c.Members.Contains(p.Id));

		/// <summary>The clan's chat room (made on first use), named by the clan's id as the client names it (ChatModel.RoomId).</summary>
		public ChatRoom ChatRoomOf(Clan c)
		{
			var room = ChatRooms.FirstOrDefault(r => r.ClanId == c.Id);
			if (room == null) ChatRooms.Add(room = new ChatRoom { Id = c.Id, ClanId = c.Id });
			return room;
		}

		/// <summary>Adds a chat message (ChatBody.Message fields) and returns it.</summary>
		public Row PostChat(ChatRoom room, ulong playerId, string text)
		{
			var message = new Row { ["id"] = NextId(), ["room_id"] = room.Id, ["player_id"] = playerId, ["body"] = text, ["created_at"] = (ulong)NowMs };
			room.Messages.Add(message);
			return message;
		}

		/// <summary>Starts the room's battle: its waves are copied from the quest's data with unit ids of their own.</summary>
		public Battle StartBattle(Room room)
		{
			var waves = (List<object>)(BattleData.GetValueOrDefault(room.QuestId.ToString()) ?? BattleData["default"]);
			var copy = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(System.Text.Json.JsonSerializer.Serialize(waves));
			var battle = new Battle { Id = NextId(), Room = room, QuestId = room.QuestId, PlayerIds = room.Members.ToList(), Waves = ((List<object>)FromJson(copy)).Cast<Row>().ToList() };
			foreach (var wave in battle.Waves)
				foreach (Row enemy in (List<object>)wave["enemies"]) enemy["unit_id"] = NextId();
			room.InBattle = true;
			room.Battle = battle;
			Battles.Add(battle);
			return battle;
		}

		/// <summary>Ends a battle; battles/{id}/result then gives each player the rewards once.</summary>
		public void FinishBattle(Battle battle, bool cleared)
		{
			battle.Finished = true;
			battle.Cleared = cleared;
			battle.Room.InBattle = false;
		}
	}

	public sealed class Clan
	{
		/// <summary>ClanBody.Clan fields.</summary>
		public Row Row;
		public ulong Id => Row.U("id");
		public readonly List<ulong> Members = new();
		/// <summary>Join requests (ClanBody.PlayerClanJoinRequests fields).</summary>
		public readonly List<Row> Requests = new();
	}

	public sealed class ChatRoom
	{
		public ulong Id;
		public ulong ClanId;
		/// <summary>Messages (ChatBody.Message fields), oldest first.</summary>
		public readonly List<Row> Messages = new();
		/// <summary>Chat socket tokens by player id (from chatrooms/{clanId}/join).</summary>
		public readonly Dictionary<ulong, (string token, long expiresAt)> Tokens = new();
	}

	/// <summary>A battle room: solo or multi. Its socket is ws://{server}/rooms/{Id}?clientId={player}&amp;token={token}.</summary>
	public sealed class Room
	{
		public const int Capacity = 3;
		public ulong Id;
		public ulong OwnerId;
		public string Title;
		public ulong QuestId;
		/// <summary>MultiRoomTargetRoomType: 0 solo, 1 everyone, 2 friends, 3 private, 4 clan.</summary>
		public ulong Target;
		public bool Solo;
		public ulong FriendId;
		public string PassCode;
		public long ExpiresAt;
		public bool InBattle;
		public bool Closed;
		public readonly List<ulong> Members = new();
		/// <summary>Socket tokens by player id.</summary>
		public readonly Dictionary<ulong, string> Tokens = new();
		public Battle Battle;
	}

	public sealed class Battle
	{
		public ulong Id;
		public Room Room;
		public ulong QuestId;
		public List<ulong> PlayerIds;
		/// <summary>RoomsBattleBody.Wave maps (number, background, ..., enemies with unit_id, max_hp, skills, drops).</summary>
		public List<Row> Waves;
		public bool Finished, Cleared;
		/// <summary>The battles/{id}/result answer given to each player (rewards are given once).</summary>
		public readonly Dictionary<ulong, Row> Results = new();
	}
}
