namespace PartnersSearchBody
{
	//フレンド検索APIのBody
	public class Body {
		/// <summary>
		/// Starts as an empty array, so a missing list reads as no partners rather than null.
		/// </summary>
		public Partner[] partners = new Partner[0];
	}

	public class Partner {
		public ulong player_id; //nullable
		public string player_name; //nullable
		public ulong total_power; //nullable
		public ulong rank; //nullable
		public Unit leader_unit; //nullable
	}

	public class Unit {
		public ulong character_id; //nullable
		public ulong level; //nullable
		public ulong element; //nullable
		public ulong rarity; //nullable
	}
}
