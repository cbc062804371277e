/*
 * Serializable player list. Each player carries an id, name, total power, rank, last update time
 * and a leader unit. In that leader unit, element is a nullable ulong, unlike its other fields, so
 * a missing element stays distinct from zero.
 */
using System;
using System;
using System;

namespace PlayersBody
{
	[Serializable]
	public class Body : BaseBody {
		public Player[] players;
	}
	
	[Serializable]
	public class Player {
		public ulong player_id; //nullable
		public string name; //nullable
		public ulong total_power; //nullable
		public ulong last_updated_at; //nullable
		public ulong rank; //nullable
		public LeaderUnit leader_unit; //nullable
	}
	
	[Serializable]
	public class LeaderUnit {
		public ulong character_id; //nullable
		public ulong level; //nullable
		public ulong? element; //nullable
		public ulong rarity; //nullable
	}
}
