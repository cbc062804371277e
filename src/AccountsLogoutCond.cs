/*
 * Builds the POST to social_accounts/logout carrying only the social value.
 */
using BestHTTP;

public class AccountsLogoutCond : BaseCond {
	public AccountsLogoutCond(int social) : base(HTTPMethods.Post, "social_accounts/logout", true) {
		AddParam("social", social.ToString());
	}
}
