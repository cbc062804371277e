/*
 * Body that only wraps an array of player mission result records.
 */
namespace PlayerMissionResultBody
{
	public class Body : BaseBody {
		public PlayerMissionResults[] player_mission_results;
	}
}
