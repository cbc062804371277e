/*
 * Builds a GET for versions/in_review and passes false as the third base argument.
 */
using BestHTTP;

public class VersionsInReviewCond : BaseCond
{
	public VersionsInReviewCond() : base(HTTPMethods.Get,"versions/in_review",false)
	{

	}
}
