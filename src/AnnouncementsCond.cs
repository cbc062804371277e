/*
 * Builds a GET for announcements/list with no parameters.
 */
using BestHTTP;

public class AnnouncementsCond : BaseCond {
	public AnnouncementsCond() : base(HTTPMethods.Get, "announcements/list", false) {}
}
