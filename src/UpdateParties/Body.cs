/*
 * Body that only wraps an array of Parties records under parties.
 */
namespace UpdateParties
{
	public class Body : BaseBody {
		public Parties[] parties;
	}
}
