/*
 * Serializable record of one player's mission progress: achieved count, status code and
 * timestamps.
 */
using System;

namespace MissionCompleteBody
{
	[Serializable]
	public class Body : BaseBody {
		public ulong id;
		public ulong player_id;
		public ulong mission_id;
		public ulong achieved_count;
		public ulong mission_status;
		public ulong created_at;
		public ulong updated_at;
	}
}
