using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start of a known player, the menu and the server's error answers, from the start (issues 10 and 13).</summary>
public class StartMenuJobsTests
{
	[Fact]
	public void KnownPlayerStartsAgainWithMasterDataAndHomeBadges ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			server.GivePresent (player, 1);
			server.GivePresent (player, 3);
			player ["player_mission_results"].Add (new System.Collections.Generic.Dictionary<string, object> { ["id"] = 1UL, ["player_id"] = player.Id, ["mission_id"] = 1UL, ["achieved_count"] = 3UL, ["mission_status"] = 1UL });

			var main = TestData.StartAtHome (server, "startmenu");

			// the download page put the master data into the database
			Assert.Equal (server.State.Table ("characters").Count, CharactersPeer.RetrieveAll ().Count);
			Assert.Equal (server.State.Table ("quests").Count, QuestsPeer.RetrieveAll ().Count);
			Assert.Equal (player.Name, main.Model.User.Player.Name ());
			// home's badges: players/self/status (presents, missions) and clans/lobby (the clan's event is on)
			var screen = TestData.Run ("show");
			Assert.Contains ("label missionNewLabel: 1", screen);
			var space = UnityEngine.Object.FindObjectOfType<HomeSpace> ();
			Assert.Equal ("2", space.GetComponentsInChildren<TextMesh> (true).Single ().text);
			Assert.Equal ("はじまりの騎士団", main.Model.Clan.MyClan.Name);
			Assert.NotNull (Engine.FindActive ("clanNewMark"));
			Assert.NotNull (Engine.FindActive ("missionNewMark"));
		}
	}

	static MainCtrl Main { get { return UnityEngine.Object.FindObjectOfType<MainCtrl> (); } }

	[Fact]
	public void MenuDownloadsAllClearsTheCacheAndGoesBackToTitle ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var main = TestData.StartAtHome (server, "startmenu");
			TestData.Run ("event change_page menu");
			Assert.Equal (typeof (MenuCtrl), main.ActiveCtrlType);

			// download all: the bundles not yet fetched (beyond the start's) are fetched after the confirmation
			Assert.NotEmpty (main.Res.Bundle.GetNeedDownloadKeys ());
			Assert.Contains ("DIC_MENU_DOWNLOAD_ALL_CONFIRM_TITLE", TestData.Run ("event MenuAllDownloadClick", "show"));
			Assert.Contains ("DIC_MENU_DOWNLOAD_ALL_COMPLETE_TITLE", TestData.Run ("click ButtonPositive", "show"));
			Assert.Empty (main.Res.Bundle.GetNeedDownloadKeys ());
			TestData.Run ("click ButtonPositive");

			// clear cache: the bundles and the data folder's cache (the master database copy) are deleted, then the title
			TestData.Run ("event MenuClearCacheClick", "click ButtonPositive");
			TestData.RunUntil (() => Engine.FindActive ("ButtonPositive") != null);
			Assert.Contains ("DIC_MENU_CLEAR_CACHE_COMPLETE_DIALOG_TITLE", TestData.Run ("show"));
			Assert.Empty (Directory.GetFileSystemEntries (PathUtil.CacheDataPath));
			Assert.Equal (0, Caching.spaceOccupied);
			TestData.Run ("click ButtonPositive");
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);

			// the next start downloads the master data again and reaches home; back to title from the menu
			TestData.Run ("event TitleGameStartClick");
			TestData.RunUntil (() => Main.ActiveCtrlType == typeof (HomeCtrl) && Main.IsNoLock ());
			Assert.NotEmpty (CharactersPeer.RetrieveAll ());
			TestData.Run ("event change_page menu", "event MenuToTitleClick");
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);
			Assert.Contains ("UIPageTitleRoot(Clone)", TestData.Run ("show"));
		}
	}

	[Fact]
	public void ServerMaintenanceVersionAndFaultAnswersShowTheirDialogs ()
	{
		using (var server = GameServer.Server.Start (0)) {
			// 503 Maintenance at the start: the maintenance dialog; its site button opens the maintenance page
			server.State.Maintenance = true;
			server.State.Accounts [0].Uuid = "startmenu-device";
			TestData.OpenMainScene ("startmenu", server.Port, () => {
				PlayerPrefs.SetString ("PP_ACCOUNT_UUID_KEY", "startmenu-device");
				PlayerPrefs.SetInt ("AGREED_USER_POLICY_VERSION", StylishVersion.USER_POLICY_VERSION);
			});
			Assert.Contains ("DIC_MAINTENANCE_DIALOG_TITLE", TestData.Run ("event TitleGameStartClick", "show"));
			TestData.Run ("click ButtonPositive");
			Assert.Equal (StylishRPG.URL.MAINTENANCE, Engine.LastOpenedUrl);
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);
			server.State.Maintenance = false;

			// 406 with a newer application version (players/self at the start): the update dialog opens the store
			server.State.ClientVersion = "99.0.0";
			Assert.Contains ("DIC_UPDATE_DIALOG_MESSAGE", TestData.Run ("event TitleGameStartClick", "show"));
			TestData.Run ("click ButtonPositive");
			Assert.Equal (StylishRPG.URL.ANDROID_APPLICATION_STORE, Engine.LastOpenedUrl);
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);
			server.State.ClientVersion = StylishVersion.APPLICATION_VERSION;

			// 406 with a newer master data version while playing: back to the title with the update message; the
			// next start takes the new master data
			TestData.StartAtHome (server, "startmenu");
			server.State.MasterDataVersion++;
			Assert.Contains ("DIC_UPDATE_MASTERDATA_DIALOG_MESSAGE", TestData.Run ("event change_page menu", "event MenuAccountClick", "show"));
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);
			TestData.Run ("click ButtonPositive", "event TitleGameStartClick");
			TestData.RunUntil (() => Main.ActiveCtrlType == typeof (HomeCtrl) && Main.IsNoLock ());
			Assert.Equal (server.State.MasterDataVersion.ToString (), StylishVersion.MasterDataVersion);

			// any other 5xx: back to the title with the network error
			server.State.FaultStatus = 500;
			Assert.Contains ("DIC_NETWORK_ERROR_DIALOG_MESSAGE", TestData.Run ("event change_page menu", "event MenuAccountClick", "show"));
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);
		}
	}
}
