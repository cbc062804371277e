using UnityEngine;

/// <summary>
/// Ranking page. A ranking table shows either the top of the ranking or the part around the
/// player's own score (Self).
/// </summary>
public class UIPageRanking : MonoBehaviour
{
	public enum RankingType
	{
		Top,
		Self
	}
}
