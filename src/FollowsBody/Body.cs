/*
 * Body that only wraps an array of Follows records under follows.
 */
namespace FollowsBody
{
	public class Body : BaseBody {
		public Follows[] follows;
	}
}
