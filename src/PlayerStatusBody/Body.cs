/*
 * Serializable body with two unsigned counts: presents and mission incentives.
 */
using System;

namespace PlayerStatusBody
{
	[Serializable]
	public class Body : BaseBody {
		public ulong present_count;
		public ulong mission_incentive_count;
	}
}
