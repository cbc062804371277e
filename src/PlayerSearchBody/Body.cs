/*
 * Plain body listing its search results as PlayersBody.Player records.
 */
namespace PlayerSearchBody
{
	//フレンド検索APIのBody
	public class Body {
		public PlayersBody.Player[] results;
	}
}
