/*
 * Serializable list of player presents. Each entry pairs its id and signed creation time with a
 * nested Present that gives the type, element id, title, description and amount.
 */
using System;

namespace PresentListBody
{	
	[Serializable]
	public class Body : BaseBody {
		public PlayerPresent[] player_presents;

	}

	public class PlayerPresent {
		public ulong player_present_id; //nullable
		public long created_at; //nullable
		public Present present;

		public class Present {
			public ulong present_type; //nullable
			public ulong present_element_id; //nullable
			public string title; //nullable
			public string description; //nullable
			public ulong amount; //nullable
		}
	}
}
