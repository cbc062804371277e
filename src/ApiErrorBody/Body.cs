/*
 * Error body with a numeric code and message; GetCode casts it to ErrorCode, and a null body gives
 * Unknown.
 */
namespace ApiErrorBody {
	public class Body : BaseBody {
		public ulong code; //nullable
		public string message; //nullable

		public static ErrorCode GetCode(Body body) {
			if (body == null) {
				return ErrorCode.Unknown;
			}

			return (ErrorCode)body.code;
		}
	}
}
