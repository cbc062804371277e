using System;
using System.IO;
using SQLiteKit.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// MainCtrl's page machinery as the program runs it: the main scene laid out as the start lays it out, MainCtrl
/// registering every page, the title page first.
/// </summary>
public class PagesTests
{
	/// <summary>Lays out the main scene over a fresh data folder and runs until the title page is up.</summary>
	static MainCtrl Boot(int serverPort = 0, Action device = null)
	{
		var mainCtrl = TestData.OpenMainScene("pages-tests", serverPort, device);
		Assert.Equal(typeof(TitleCtrl), mainCtrl.ActiveCtrlType);
		Assert.True(mainCtrl.IsNoLock());
		return mainCtrl;
	}

	static void Post(params string[] args)
	{
		MainCtrl.PostEvents(new ArgsPageEvent(args));
		Engine.RunUntilIdle();
	}

	[Fact]
	public void ChangePageEventSwitchesToTheNamedPage()
	{
		var main = Boot();
		Post("change_page", "help");
		Assert.Equal(typeof(HelpCtrl), main.ActiveCtrlType);
		// the new page unlocks itself once its view is up
		Assert.True(main.IsNoLock());

		// an unknown name leaves the page as it is
		Post("change_page", "no_such_page");
		Assert.Equal(typeof(HelpCtrl), main.ActiveCtrlType);
	}

	[Fact]
	public void SwitchIsHeldBackWhileThePageIsLocked()
	{
		var main = Boot();
		main.PageLock();
		Post("change_page", "help");
		Assert.Equal(typeof(TitleCtrl), main.ActiveCtrlType);

		main.PageUnlock(false);
		Engine.RunUntilIdle();
		Post("change_page", "help");
		Assert.Equal(typeof(HelpCtrl), main.ActiveCtrlType);
	}

	[Fact]
	public void BackKeyReachesTheActivePage()
	{
		Boot();
		Keys.Press(KeyCode.Escape);
		Engine.Step();
		Engine.RunUntilIdle();
		// the title page answers the back key by quitting the application
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void OpenedUrlSwitchesFromHomeToThePageItNames()
	{
		using (var server = GameServer.Server.Start(0))
		{
			var main = TestData.StartAtHome(server, "pages-tests");

			// a URL that is not for a page is ignored
			OuterUrlReceiver.Open(main.Model.AppConfig.UrlScheme + "://open_url");
			Engine.RunUntilIdle();
			Assert.Equal(typeof(HomeCtrl), main.ActiveCtrlType);

			OuterUrlReceiver.Open(main.Model.AppConfig.UrlScheme + "://page/help");
			Engine.RunUntilIdle();
			Assert.Equal(typeof(HelpCtrl), main.ActiveCtrlType);
		}
	}
}
