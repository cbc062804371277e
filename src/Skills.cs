using System;

/// <summary>
/// Skill row with cost and timing helpers.
/// </summary>
public class Skills : BaseSkills
{
	/// <summary>
	/// Returns 'Name [SP:Cost]'.
	/// </summary>
	public string NameWithCost()
	{
		return String.Format("{0} [SP:{1}]", Name(), Cost());
	}

	/// <summary>
	/// スキルの発動にキャストタイムがあるか
	/// </summary>
	/// <value><c>true</c> if has cast time; otherwise, <c>false</c>.</value>
	public bool HasCastTime {
		get {
			return CastTime () != 0;
		}
	}

	/// <summary>
	/// スキルの発動にリキャストタイムがあるか
	/// </summary>
	/// <value><c>true</c> if has recast time; otherwise, <c>false</c>.</value>
	public bool HasRecastTime {
		get {
			return RecastTime () != 0;
		}
	}

	/// <summary>
	/// リキャストタイムを単位回数/秒にして返す
	/// </summary>
	/// <value>The recover count/sec.</value>
	public float CastRecoverAmountPerSecond {
		get {
			if (RecastTime() > 0) {
				// RecastTime is read as milliseconds: 2000 becomes 2.0 s and gives 0.5 per second.
				// A value of 0 returns 0 instead of dividing by zero.
				float convertedRecastTime = (float)RecastTime() * 0.001f;
				return 1.0f / convertedRecastTime;
			}
			return 0;
		}
	}
}
