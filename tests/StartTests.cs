using System;
using System.IO;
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
			Engine.Reset ();
			var data = Path.Combine (Path.GetTempPath (), "start-tests-" + Guid.NewGuid ().ToString ("N"));
			var streaming = Path.Combine (data, "StreamingAssets");
			Directory.CreateDirectory (streaming);
			var config = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "StreamingAssets", "AppConfig.json"));
			File.WriteAllText (Path.Combine (streaming, "AppConfig.json"), config.Replace ("127.0.0.1:18080", "127.0.0.1:" + server.Port));
			var accounts = server.State.Accounts.Count;

			MainScene.Open (data);
			Engine.RunUntilIdle ();
			var screen = new StringWriter ();
			MainScene.Command ("show", screen);
			Assert.Contains ("UIPageTitleRoot(Clone)", screen.ToString ());

			MainScene.Command ("event TitleGameStartClick", screen);
			screen = new StringWriter ();
			MainScene.Command ("show", screen);
			Assert.Contains ("button acceptButton", screen.ToString ());

			MainScene.Command ("click acceptButton", screen);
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
