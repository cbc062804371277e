/*
 * Checks page events end to end: an args event matches a parse only on its name and exact
 * parameter count, and a URL event reads its page and query from the page host. The dispatcher
 * hands each event to receivers in the order they were added. The test receiver records every
 * event it is offered and takes one only when a parse on its accepted name succeeds.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class PageEventTests
{
	class Receiver : IPageEventReceiver
	{
		public readonly List<string> Seen = new List<string> ();
		readonly string accepts;
		public Receiver (string accepts) { this.accepts = accepts; }
		public bool OnReceivedEvents (IPageEvent pageEvent)
		{
			Seen.Add (pageEvent.ToString ());
			// A parse with no out parameters succeeds only when the event is just the name, so a
			// receiver for "b" takes ["b"] but not ["b", "x"].
			return ArgsPageEventParser.Parse (pageEvent, accepts);
		}
	}

	[Fact]
	public void ArgsEventMatchesOnlyItsNameAndExactParameterCount ()
	{
		var e = new ArgsPageEvent (new[] { "change_page", "home" });
		string page;
		Assert.True (ArgsPageEventParser.Parse (e, "change_page", out page));
		Assert.Equal ("home", page);
		Assert.False (ArgsPageEventParser.Parse (e, "change_page"));
		Assert.False (ArgsPageEventParser.Parse (e, "other", out page));
		// A failed parse still sets the out value, to null.
		Assert.Null (page);
		Assert.False (ArgsPageEventParser.Parse (new UrlPageEvent (new Uri ("app://page/home")), "change_page"));
		Assert.Throws<ArgumentException> (() => new ArgsPageEvent (new string[0]));
	}

	[Fact]
	public void UrlEventReadsPageAndQueryAndRefusesOtherHosts ()
	{
		var e = new UrlPageEvent (new Uri ("app://page/multi_invite?qid=12&key=ab"));
		Assert.Equal ("multi_invite", e.Page);
		Assert.Equal ("12", e.GetQueryValueForKey ("qid"));
		Assert.Equal (string.Empty, e.GetQueryValueForKey ("missing"));
		Assert.Throws<UriFormatException> (() => new UrlPageEvent (new Uri ("app://open_url/home")));
		Assert.Throws<UriFormatException> (() => new UrlPageEvent (new Uri ("app://page/home?a=%20")));
		Assert.Throws<UriFormatException> (() => new UrlPageEvent (new Uri ("app://page/home?a=1&a=2")));
	}

	[Fact]
	public void DispatcherStopsAtTheFirstReceiverThatTakesTheEventElseReportsIt ()
	{
		string error = null;
		var dispatcher = new PageEventDispatcher (e => error = e);
		var first = new Receiver ("a");
		var second = new Receiver ("b");
		var third = new Receiver ("b");
		dispatcher.Add (first);
		dispatcher.Add (second);
		dispatcher.Add (third);

		dispatcher.SendEvent (new ArgsPageEvent (new[] { "b" }));
		Assert.Single (first.Seen);
		Assert.Single (second.Seen);
		// The second receiver takes the event, so the third is never offered it.
		Assert.Empty (third.Seen);
		Assert.Null (error);

		dispatcher.SendEvent (new ArgsPageEvent (new[] { "c", "x" }));
		// No receiver accepts "c", so the error callback gets a message that holds the arguments
		// as "c,x".
		Assert.Contains ("c,x", error);
	}
}
