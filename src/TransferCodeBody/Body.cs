/*
 * Body holding a single code string returned under the field code.
 */
namespace TransferCodeBody
{
	public class Body : BaseBody {
		public string code; //nullable
	}
}
