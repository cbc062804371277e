/*
 * Ranking bodies. A normal ranking has an aggregation time and total-power scores for everyone and
 * for the player. An event ranking lists top scores and the player's own scores. Each score has a
 * player and a clan profile.
 */
namespace RankingBody
{
	public class NormalRanking : BaseBody {
		public ulong aggregated_at; //nullable
		public RankingSet ranking;
		public RankingSet self_ranking;
	}

	public class RankingSet {
		public Score[] total_power;
	}

	public class EventRanking : BaseBody {
		public Score[] top_ranking;
		public Score[] self_ranking;
	}

	public class Score {
		public long rank; //nullable
		public long value; //nullable
		public Profile player;
		public Profile clan;
	}

	public class Profile {
		public ulong id; //nullable
		public string name; //nullable
		public PlayersBody.LeaderUnit leader_unit;
	}
}
