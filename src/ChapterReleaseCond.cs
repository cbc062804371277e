/*
 * Builds a POST releasing a chapter and sends the chosen item_id.
 */
using BestHTTP;

public class ChapterReleaseCond : BaseCond {
	public ChapterReleaseCond(ulong chapterId, ulong itemId) 
		: base(HTTPMethods.Post, string.Format("chapters/{0}/release", chapterId), true) {
		AddParam("item_id", itemId.ToString());
	}
}
