/*
 * Serializable holder for the player's own total-power ranking. IsValidData treats a missing
 * details object, or a rank of zero or below, as no data.
 */
using UnityEngine;
using System;

[Serializable]
public class OwnRankingInfo {

	public OwnRankingDetails total_power ;

	public bool IsValidData { get { return( total_power != null && total_power.rank > 0 ) ; }}

	public class OwnRankingDetails {
		public long rank ;
		public long value ;
	}

	public OwnRankingInfo() {
	}
}
