using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using GameServer;
using Xunit;

/// <summary>The start of a known player, the menu and the server's error answers, from the start.</summary>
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

			// the start as typed: the title page's start, the download page (the master data's upsert runs in the background), home
			var main = KnownDevice (server);
			TestData.Run ("event TitleGameStartClick");
			TestData.RunUntil (() => TestData.Run ("show").Contains ("UIPageHomeRoot(Clone)"));
			Assert.Contains ("UIPageHomeRoot(Clone)", TestData.Run ("show"));

			// the download page put the master data into the database
			Assert.Equal (server.State.Table ("characters").Count, CharactersPeer.RetrieveAll ().Count);
			Assert.Equal (server.State.Table ("quests").Count, QuestsPeer.RetrieveAll ().Count);
			Assert.Equal (player.Name, main.Model.User.Player.Name ());
			// home's badges: players/self/status (presents, missions) and clans/lobby (the clan's event is on)
			var screen = TestData.Run ("show");
			Assert.Contains ("label missionNewLabel: 1", screen);
			Assert.Contains ("object questGlobeObject\nobject presentBoxObject\n  text presentBadgeText: 2\n", screen);
			Assert.Equal ("はじまりの騎士団", main.Model.Clan.MyClan.Name);
			Assert.NotNull (Engine.FindActive ("clanNewMark"));
			Assert.NotNull (Engine.FindActive ("missionNewMark"));
			// a tap on the globe opens the quests; the battle's tap (on the same object) finds no unit there
			var logged = "";
			Application.logMessageReceived += (text, trace, type) => logged += type + " ";
			TestData.Run ("tap questGlobeObject");
			Assert.Equal (typeof (QuestCtrl), main.ActiveCtrlType);
			Assert.DoesNotContain ("Exception", logged);
		}
	}

	static MainCtrl Main { get { return UnityEngine.Object.FindObjectOfType<MainCtrl> (); } }

	/// <summary>The title page on a device the first seeded player has used (as TestData.StartAtHome, before the start).</summary>
	static MainCtrl KnownDevice (GameServer.Server server)
	{
		server.State.Accounts [0].Uuid = "startmenu-device";
		return TestData.OpenMainScene ("startmenu", server.Port, () => {
			PlayerPrefs.SetString ("PP_ACCOUNT_UUID_KEY", "startmenu-device");
			PlayerPrefs.SetInt ("AGREED_USER_POLICY_VERSION", StylishVersion.USER_POLICY_VERSION);
		});
	}

	[Fact]
	public void MenuDownloadsAllClearsTheCacheAndGoesBackToTitle ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var main = TestData.StartAtHome (server, "startmenu");
			// no mission reward waits: the badge is hidden with its count
			Assert.DoesNotContain ("missionNewLabel", TestData.Run ("show"));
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
			KnownDevice (server);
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

	[Fact]
	public void MenuProfileEditRefusesEmptyAndNgNamesAndRenames ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "startmenu");
			Assert.Contains ("input nameInput: ボットA\n", TestData.Run ("event change_page menu", "event MenuOptionClick", "click updatePlayerProfileButton", "show"));
			Assert.Equal (typeof (UpdatePlayerProfileCtrl), Main.ActiveCtrlType);

			// a name of spaces is refused before any request; an NG word by the server (400)
			Assert.Contains ("DIC_NAME_EMPTY_DIALOG_MESSAGE", TestData.Run ("type nameInput   ", "click okButton", "show"));
			Assert.Contains ("DIC_NAME_NG_DIALOG_MESSAGE", TestData.Run ("click ButtonPositive", "type nameInput ngword", "click okButton", "show"));
			Assert.Equal ("ボットA", server.State.Accounts [0].Player.Name);

			var screen = TestData.Run ("click ButtonPositive", "type nameInput 新しい名前", "click okButton", "show");
			Assert.Equal (typeof (MenuCtrl), Main.ActiveCtrlType);
			Assert.Contains ("label nameLabel: 新しい名前", screen);
			Assert.Equal ("新しい名前", server.State.Accounts [0].Player.Name);
		}
	}

	[Fact]
	public void MenuTransferCodeWithItsPasswordAndSnsLinkAndUnlink ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			TestData.StartAtHome (server, "startmenu");

			// no code yet: the password issues one (OK only from the shortest length on)
			Assert.Contains ("label codeLabel: DIC_ACCOUNT_LINK_DIALOG_TEXT5", TestData.Run ("event change_page menu", "event MenuAccountClick", "show"));
			Assert.Contains ("button okButton (disabled)", TestData.Run ("click codeButton", "type passwordInput abc", "show"));
			var screen = TestData.Run ("type passwordInput pass1234", "click okButton", "show");
			Assert.Contains ("label codeLabel: " + player.TransferCode, screen);
			Assert.Equal ("pass1234", player.TransferPassword);
			Assert.Contains ("label codeLabel: " + player.TransferCode + "\\nDIC_ACCOUNT_CODE_COMPLETE_WARN", TestData.Run ("click closeButton", "event MenuAccountClick", "show"));

			// link: the sign-in stand-in never succeeds
			Assert.Contains ("DIC_SOCIAL_LOGIN_ERROR_FORMAT1", TestData.Run ("click socialGameButton", "show"));
			TestData.Run ("click ButtonPositive");

			// unlink of a linked account: social_accounts/logout, and the device forgets the link
			PlayerPrefs.SetInt ("PP_ACCOUNT_LINK", 1);
			player.SocialIds ["2"] = "google-id";
			Assert.Contains ("DIC_ACCOUNT_LINK_DIALOG_TEXT1_UNLINK", TestData.Run ("event MenuAccountClick", "show"));
			Assert.Contains ("DIC_ACCOUNT_UNLINK_SUCCESS", TestData.Run ("click socialGameButton", "show"));
			Assert.Empty (player.SocialIds);
			Assert.Equal (0, PlayerPrefs.GetInt ("PP_ACCOUNT_LINK"));
		}
	}

	[Fact]
	public void MenuSettingsAreKeptAcrossARestart ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "startmenu");
			Assert.Contains ("slider bgmSlider: 0.7", TestData.Run ("event change_page menu", "event MenuOptionClick", "show"));
			TestData.Run ("type bgmSlider 0.25", "type voiceSlider 0.5", "click qualityHighButton");
			Assert.Equal (0.25f, AudioPlayer.GetInstance ().VolumeBGM);
			TestData.Run ("click closeButton");

			// the start again on the same data folder
			var data = Path.GetDirectoryName (Application.persistentDataPath);
			Engine.Reset ();
			MainScene.Open (data);
			TestData.Run ("event TitleGameStartClick");
			TestData.RunUntil (() => Main.ActiveCtrlType == typeof (HomeCtrl) && Main.IsNoLock ());
			Assert.Equal (0.25f, AudioPlayer.GetInstance ().VolumeBGM);
			var screen = TestData.Run ("event change_page menu", "event MenuOptionClick", "show");
			Assert.Contains ("slider bgmSlider: 0.25", screen);
			Assert.Contains ("slider seSlider: 1", screen);
			Assert.Contains ("slider voiceSlider: 0.5", screen);
			Assert.Equal (SettingInfo.QualitySetting.High, UnityEngine.Object.FindObjectOfType<UIDialogSetting> ().quality);
		}
	}

	[Fact]
	public void MenuHelpPagesPoliciesAndOfficialLinks ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var main = TestData.StartAtHome (server, "startmenu");

			// help: the categories of the master data, a category's articles, an article
			var screen = TestData.Run ("event change_page menu", "event MenuHelpClick", "show");
			Assert.Contains ("label titleLabel: あそびかた", screen);
			Assert.Contains ("label titleLabel: DIC_HELP_MENU_INQUIRY", screen);
			Assert.Contains ("label titleLabel: パーティ編成", TestData.Run ("click あそびかた", "show"));
			Assert.Equal (typeof (HelpSubCtrl), main.ActiveCtrlType);
			Assert.Contains ("label descriptionLabel: 3人までのキャラクターでパーティを組みます。", TestData.Run ("click パーティ編成", "show"));
			TestData.Run ("click closeButton", "click backButton");
			Assert.Equal (typeof (HelpCtrl), main.ActiveCtrlType);
			TestData.Run ("click DIC_HELP_MENU_INQUIRY");
			Assert.Contains (main.Model.User.PlayerCode, Engine.LastOpenedUrl);

			// the policies
			TestData.Run ("event change_page menu", "event MenuUsePolicyClick");
			Assert.Equal (typeof (PolicyListCtrl), main.ActiveCtrlType);
			Assert.Contains ("DIC_HELP_MENU_ACCEPTABLE_USER_POLICY", TestData.Run ("event UserPolicyClick", "show"));
			Assert.Contains ("DIC_HELP_MENU_PRIVACY_POLICY", TestData.Run ("click closeButton", "event PrivacyPolicyClick", "show"));
			Assert.Contains ("titleLabel: DIC_HELP_MENU_ACT_ON_SETTLEMENT", TestData.Run ("click closeButton", "event ActOnSettlementClick", "show"));
			Assert.Contains ("titleLabel: DIC_HELP_MENU_ACT_ON_SPECIFIED_COMMERCIAL_TRANSACTIONS", TestData.Run ("click closeButton", "event ActOnSpecifiedCommercialTransactionsClick", "show"));
			TestData.Run ("click closeButton", "event PurchaseHistoryClick");
			Assert.NotNull (UnityEngine.Object.FindObjectOfType<UIDialogPurchaseHistory> ());

			// the official links open their pages
			TestData.Run ("event change_page menu", "event MenuOfficialClick", "click DIC_OFFICIAL_SITE_MENU_SITE");
			Assert.Equal (StylishRPG.URL.OFFICIAL, Engine.LastOpenedUrl);
			TestData.Run ("click DIC_OFFICIAL_SITE_MENU_SERIAL_CODE");
			Assert.Equal (string.Format (StylishRPG.URL.SERIAL_CODE, main.Model.User.PlayerCode), Engine.LastOpenedUrl);
		}
	}

	[Fact]
	public void DebugPanelOptionsFinishTheTutorialAndMakeANewNamedAccount ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			player.Player ["tutorial"] = 0UL;
			TestData.StartAtHome (server, "startmenu");

			// the options the debug panel lists are SROptions' methods: a tap on one calls it
			SROptions.Current.チュートリアル機能制限をすべて解除 ();
			TestData.RunUntil (() => player.Player.U ("tutorial") != 0);
			Assert.Equal ((ulong)TutorialClearType.Finished, player.Player.U ("tutorial"));

			var accounts = server.State.Accounts.Count;
			SROptions.Current.チュートリアル終了後の新しいアカウントになる ();
			TestData.RunUntil (() => server.State.Accounts.Count > accounts && server.State.Accounts [accounts].Player.Player.U ("tutorial") != 0);
			var account = server.State.Accounts [accounts];
			Assert.Equal (account.Uuid, PlayerPrefs.GetString ("PP_ACCOUNT_UUID_KEY"));
			Assert.EndsWith ("のアルス", account.Player.Name);
			Assert.Equal ((ulong)TutorialClearType.Finished, account.Player.Player.U ("tutorial"));
		}
	}
}
