using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The program as the start joins it: the same scene layout, driven by the same commands.</summary>
public class StartTests
{
	[Fact]
	public void NewPlayerAgreesToThePolicyAndIsRegisteredAndTheDownloadBegins ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var data = TestData.NewFolder ("start-tests", server.Port);
			var accounts = server.State.Accounts.Count;

			MainScene.Open (data);
			Engine.RunUntilIdle ();
			Assert.Contains ("UIPageTitleRoot(Clone)", TestData.Run ("show"));
			Assert.Contains ("button acceptButton", TestData.Run ("event TitleGameStartClick", "show"));

			TestData.Run ("click acceptButton");
			var main = UnityEngine.Object.FindObjectOfType<MainCtrl> ();
			var until = DateTime.UtcNow.AddSeconds (30);
			while (DateTime.UtcNow < until && main.ActiveCtrlType != typeof (DownloadCtrl) && main.ActiveCtrlType != typeof (TutorialCtrl)) {
				Engine.RunFor (0.5f);
			}
			Assert.Equal (accounts + 1, server.State.Accounts.Count);
			Assert.NotEmpty (PlayerPrefs.GetString ("PP_ACCOUNT_UUID_KEY"));
			Assert.Contains (main.ActiveCtrlType, new[] { typeof (DownloadCtrl), typeof (TutorialCtrl) });
		}
	}
}
