/*
 * Converts ranking response boards into Score objects. Top-score boards and own-score boards are
 * kept as two parallel lists of arrays, along with the aggregation time. Both public constructors
 * call the private one to create the empty lists, then append one converted array per incoming
 * board, in order. Each Score records rank, value, whichever of the player or clan profile is set,
 * and whether the entry belongs to the viewing player or clan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class RankingInfo
{
	public List<Score[]> TopScoresList { get; private set; }
	public List<Score[]> SelfScoresList { get; private set; }
	public ulong AggregatedAt { get; private set; }

	RankingInfo()
	{
		TopScoresList = new List<Score[]>();
		SelfScoresList = new List<Score[]>();
	}

	/// <summary>
	/// Single-board overload. Without a clan id, no clan score can be marked as the player's own.
	/// A missing (null) board is taken as an empty one, here and in the list overload.
	/// </summary>
	public RankingInfo(RankingBody.Score[] topScores, RankingBody.Score[] selfScores, ulong aggregatedAt, ulong? playerId = null)
		: this()
	{
		TopScoresList.Add((topScores ?? new RankingBody.Score[0]).Select(score => new Score(score, playerId)).ToArray());
		SelfScoresList.Add((selfScores ?? new RankingBody.Score[0]).Select(score => new Score(score, playerId)).ToArray());

		AggregatedAt = aggregatedAt;
	}

	public RankingInfo(List<RankingBody.Score[]> topScoresList, List<RankingBody.Score[]> selfScoresList, ulong aggregatedAt, ulong? playerId = null, ulong? clanId = null)
		: this()
	{
		// Null boards inside the list become empty arrays, but a null list itself throws when
		// enumerated.
		foreach(var topScores in topScoresList)
		{
			TopScoresList.Add((topScores ?? new RankingBody.Score[0]).Select(score => new Score(score, playerId, clanId)).ToArray());
		}
		foreach (var selfScores in selfScoresList)
		{
			SelfScoresList.Add((selfScores ?? new RankingBody.Score[0]).Select(score => new Score(score, playerId, clanId)).ToArray());
		}

		AggregatedAt = aggregatedAt;
	}

	public enum ProfileType
	{
		Player,
		Clan
	}

	public class Score
	{
		public long Rank { get; private set; }
		public long Value { get; private set; }
		public RankingBody.Profile Profile { get; private set; }
		public bool IsSelfScore { get; private set; }
		public ProfileType ProfileType { get; private set; }

		public Score(RankingBody.Score score, ulong? selfPlayerId = null, ulong? selfClanId = null)
		{
			Rank = score.rank;
			Value = score.value;
			// A score with a player profile counts as a player entry even if a clan is also set.
			// With neither set, Profile is null and the type is Clan.
			Profile = score.player ?? score.clan;
			ProfileType = score.player != null ? ProfileType.Player : ProfileType.Clan;
			// A missing self id reads as zero through GetValueOrDefault. The extra null checks
			// stop that zero from matching a profile whose id is zero.
			IsSelfScore = (score.player != null && score.player.id == selfPlayerId.GetValueOrDefault() && selfPlayerId != null)
				|| (score.clan != null && score.clan.id == selfClanId.GetValueOrDefault() && selfClanId != null);
		}
	}
}
