using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>The gacha, shop, presents, missions, rankings and news jobs from the start, as a user types them after home
/// (Bot A of data/start.json: 60 coins, no birthday yet).</summary>
public class ShopJobsTests
{
	static ulong Coins (PlayerState player) { return player.Player.U ("purchased_coin_service"); }

	[Fact]
	public void DrawsTheCharacterGachaOnceAndTenTimesThroughItsAnimation ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "shop-gacha");
			var player = server.State.Accounts [0].Player;
			var units = player ["player_units"].Count;

			// the second tab, the equipment gacha: ten draws for gold (the header shows it), ten equipment cells
			var equipment = TestData.Run ("event change_page gacha", "click headerButtonBase(Clone)#2", "click drawButtonMulti", "wait 1", "click gacha_animation_object(Clone)", "show");
			Assert.Contains ("label goldLabel: DIC_GOLD_FORMAT1 90000\n", equipment);
			Assert.Equal (10, equipment.Split ('\n').Count (l => l == "  button equipmentCellBase(Clone)"));

			// back to the top, rebuilt with the shown gacha's tab first, the character gacha's tab, then a single draw: the
			// animation, tapped through, then the result page (a duplicate's bonus dialog closed)
			var single = TestData.Run ("click backButton", "click headerButtonBase(Clone)#2", "click drawButtonSingle", "click gacha_animation_object(Clone)", "show");
			Assert.Equal (55UL, Coins (player));
			Assert.Equal (units + 1, player ["player_units"].Count);
			Assert.Contains ("UIPageGachaResultRoot(Clone)\n", single);
			Assert.Contains ("button redrawGachaButton", single);
			Assert.Contains ("label nameLabel: " + server.State.Find ("characters", player ["player_units"].Last ().U ("character_id")) ["name"], single);

			// back to the top, ten draws: ten cells on the result page
			var multi = TestData.Run ("click okButton", "click backButton", "click drawButtonMulti", "click gacha_animation_object(Clone)", "show");
			Assert.Equal (5UL, Coins (player));
			Assert.Equal (units + 11, player ["player_units"].Count);
			Assert.Equal (10, multi.Split ('\n').Count (l => l == "  button characterCellBase(Clone)"));
		}
	}

	[Fact]
	public void AGachaThatEndedWhileItsPageWasOpenIsRefused ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "shop-gacha-expired");
			TestData.Run ("event change_page gacha");
			server.State.Find ("gachas", 1) ["ends_at"] = 1609459200000L;

			var screen = TestData.Run ("click drawButtonSingle", "show");

			Assert.Contains ("label messageLabelBase(Clone): DIC_GACHA_ERROR_EXPIRED_MESSAGE", screen);
			Assert.Equal (60UL, Coins (server.State.Accounts [0].Player));
			Assert.Empty (server.State.Accounts [0].Player ["player_gacha_counts"]);
		}
	}

	[Fact]
	public void TheShopAsksTheBirthdayListsTheProductsAndAnUnpaidPurchaseDeliversNothing ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "shop-shop");
			var player = server.State.Accounts [0].Player;

			// the birthday picker (20 years old by default), its confirmation, then the products
			var gate = TestData.Run ("click shopButton", "show");
			Assert.Contains ("UIDialogRegisterBirthday(Clone)\n", gate);
			var shop = TestData.Run ("click okButton", "click okButton", "show");
			Assert.NotNull (player.Player ["birthday"]);
			Assert.Contains ("label titleLabel: 石500個", shop);
			Assert.Contains ("label titleLabel: スターターパック", shop);

			// a purchase the store leaves unpaid: an error, nothing delivered
			var purchase = TestData.Run ("click 石500個", "show");
			Assert.Contains ("label messageLabelBase(Clone): DIC_SHOP_ERROR_PURCHASE", purchase);
			Assert.Equal (60UL, Coins (player));
			Assert.Empty (player.Bought);

			// the purchase history, from the menu's policies
			var history = TestData.Run ("click ButtonPositive", "event change_page menu", "event MenuUsePolicyClick", "event PurchaseHistoryClick", "show");
			Assert.Contains ("UIDialogPurchaseHistory(Clone)\n", history);
			// the refused purchase left no receipt to send again
			Assert.False (PlayerPrefs.HasKey ("PP_RECEIPT"));
		}
	}

	[Fact]
	public void AMinorEntersTheShopOnlyWithAParentsConsent ()
	{
		using (var server = GameServer.Server.Start (0)) {
			server.State.Accounts [0].Player.Player ["birthday"] = new DateTimeOffset (DateTime.UtcNow.Year - 12, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds ();
			var main = TestData.StartAtHome (server, "shop-minor");

			var refused = TestData.Run ("click shopButton", "click noButton", "show");
			Assert.Contains ("DIC_PARENT_CONSENT_ERROR_DIALOG_MESSAGE", refused);
			TestData.Run ("click ButtonPositive");
			Assert.Equal (typeof (HomeCtrl), main.ActiveCtrlType);
			Assert.False (PlayerPrefs.HasKey ("ShopParentAgreement"));

			var consented = TestData.Run ("click shopButton", "click okButton", "show");
			Assert.Contains ("label titleLabel: 石500個", consented);
			Assert.True (PlayerPrefs.HasKey ("ShopParentAgreement"));
		}
	}

	[Fact]
	public void ClaimsACampaignGiftFromItsNewsThenReceivesOnePresentAndAllTheRest ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			server.GivePresent (player, 1);
			server.GivePresent (player, 6);
			TestData.StartAtHome (server, "shop-presents");

			// the campaign's news, its gift chosen and received, then the present box
			var box = TestData.Run ("click newsButton", "wait 1", "click リリース記念キャンペーン", "click transitionButton", "click cellPrefab(Clone)",
				"click receiveButton", "click okButton", "click ButtonPositive", "show");
			Assert.Single (player ["player_promotion_presents"]);
			Assert.Contains ("label titleLabel: 石", box);
			Assert.Contains ("label titleLabel: 力の指輪", box);

			// one received (its details shown), then all the others
			var one = TestData.Run ("click receiveButton", "show");
			Assert.Contains ("UIPresentGetDetailsDialog(Clone)\n", one);
			Assert.Equal (2, player.Presents.Count (p => p.L ("status") == 0));
			var all = TestData.Run ("click okButton", "click allReceiveButton", "click ButtonPositive", "show");
			Assert.Contains ("label notHavePresentLabel: DIC_PRESENT_NOT_HAVE", all);
			Assert.All (player.Presents, p => Assert.Equal (1L, p.L ("status")));
			Assert.Equal (110UL, Coins (player));
		}
	}

	[Fact]
	public void ReceivesAClearedMissionsReward ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			server.Progress (player, 2, 1);
			var result = player ["player_mission_results"].Single (r => r.U ("mission_id") == 2);
			var books = player ["item_inventory"].Single (i => i.U ("item_id") == 1).U ("count");
			var gold = player.Player.U ("gold");
			TestData.StartAtHome (server, "shop-missions");

			var screen = TestData.Run ("click missionButton", "click MissionCell2", "show");

			Assert.Contains ("label messageLabelBase(Clone): ガチャを引こう", screen);
			Assert.Equal (2UL, result.U ("mission_status"));
			Assert.Equal (books + 3, player ["item_inventory"].Single (i => i.U ("item_id") == 1).U ("count"));

			// the beginner missions: the party change, then the character enhance list, each cleared and received
			var visits = TestData.Run ("click ButtonPositive", "event change_page party", "click partyButton", "event change_page enhance_top", "click CharacterEnhanceButton",
				"event change_page home", "click missionButton", "click MissionCell45", "click ButtonPositive", "click MissionCell46", "show");
			Assert.Contains ("label messageLabelBase(Clone): キャラ育成を見てみよう", visits);
			Assert.Equal (gold + 2000, player.Player.U ("gold"));
		}
	}

	[Fact]
	public void ShowsTheDailyRankingThenTheEventsPlayerRanking ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "shop-rankings");
			// ボットA's points in the clan's event (5, 竜王祭)
			lock (server.State) server.State.Accounts [0].Player.EventPoints [5] = 100;

			var daily = TestData.Run ("click rankingButton", "show");
			Assert.Contains ("label tilteLabel: DIC_RANKING_TITLE_DAILY", daily);
			Assert.Contains ("label nameLabel: ボットB", daily);
			// a player's description (its player code at the upper right), closed: the ranking's own title again, and no code
			var closed = TestData.Run ("click charaBaseCell(Clone)#2", "click backButton", "show");
			Assert.Contains ("label titleLabel: DIC_TITLE_RANKING", closed);
			Assert.DoesNotContain ("upperRightAreaTextLabel", closed);

			var players = TestData.Run ("click upperRightAreaButtonParent", "show");
			Assert.Contains ("label tilteLabel: 収穫祭", players);
			Assert.Contains ("label nameLabel: ボットA\n  label statusTitle: DIC_RANKING_STATUS_EVENT_POINT\n  label statusLabel: 300", players);
			var clans = TestData.Run ("click upperRightAreaButtonParent", "show");
			Assert.Contains ("label nameLabel: はじまりの騎士団\n  label statusTitle: DIC_RANKING_STATUS_EVENT_POINT\n  label statusLabel: 300", clans);
			// the tab of the clan's event: its clans
			Assert.Contains ("button headerButton(Clone)\n  label tabTitleLabel: 竜王祭", clans);
			var dragon = TestData.Run ("click 竜王祭", "show");
			Assert.Contains ("label tilteLabel: 竜王祭", dragon);
			Assert.Contains ("label nameLabel: はじまりの騎士団\n  label statusTitle: DIC_RANKING_STATUS_EVENT_POINT\n  label statusLabel: 100", dragon);
			// home's header keeps nothing of the ranking's upper right button
			Assert.DoesNotContain ("upperRightAreaButton", TestData.Run ("click backButton", "show"));
			// opened again, the ranking's event is the one chosen
			Assert.Contains ("label tilteLabel: 竜王祭", TestData.Run ("click rankingButton", "click upperRightAreaButtonParent", "show"));
		}
	}

	[Fact]
	public void HomesBannerLeftArrowOnTheFirstPageWrapsToTheLastPage ()
	{
		using (var server = GameServer.Server.Start (0)) {
			// five home banners, two a page: pages 0, 1 and 2
			for (var i = 0; i < 4; i++)
				server.State.Announcements.Add (new System.Collections.Generic.Dictionary<string, object> (server.State.Announcements [0]) { ["id"] = 10L + i, ["priority"] = 10L + i });
			TestData.StartAtHome (server, "shop-banner");
			var center = UnityEngine.Object.FindObjectOfType<UIBanner> ().GetComponentInChildren<UICenterOnChild> ();
			Assert.Equal ("0", center.centeredObject.name);
			TestData.Run ("click leftArrowButton");
			Assert.Equal ("2", center.centeredObject.name);
		}
	}

	[Fact]
	public void ListsTheNewsShowsOnesDetailAndOpensTheGachaOfTheGachaNews ()
	{
		using (var server = GameServer.Server.Start (0)) {
			TestData.StartAtHome (server, "shop-news");
			// home's banner cell shows the image the server stand-in serves under the static address (fetched on another thread)
			TestData.RunUntil (() => GameObject.Find ("0/cellTexture") != null);
			Assert.NotNull (GameObject.Find ("0/cellTexture")?.GetComponent<UITexture> ().mainTexture);

			var list = TestData.Run ("click newsButton", "wait 1", "show");
			Assert.Contains ("label badgeLabel: DIC_NEWS_BADGE_GACHA", list);
			Assert.Contains ("label cellLabel: 協力クエスト開催中", list);
			Assert.DoesNotContain ("終了したお知らせ", list);

			var detail = TestData.Run ("click 協力クエスト開催中", "show");
			Assert.Contains ("UIDialogNewsDetail(Clone)\n  label titleLabel: 協力クエスト開催中\n  label noImageTextLabel: 竜の巣に挑もう。", detail);

			// the gacha news opens the gacha it names, the equipment gacha, where a draw takes gold
			var gacha = TestData.Run ("click closeButton", "click DIC_NEWS_BADGE_GACHA", "click transitionButton", "click drawButtonSingle", "wait 1", "click gacha_animation_object(Clone)", "show");
			Assert.Contains ("UIPageGachaResultRoot(Clone)\n", gacha);
			Assert.Contains ("label goldLabel: DIC_GOLD_FORMAT1 99000\n", gacha);
		}
	}

	[Fact]
	public void ABannerImageWhoseServerDoesNotAnswerShowsItsTitleInstead ()
	{
		using (var server = GameServer.Server.Start (0)) {
			// a port where nothing listens serves the static images
			var listener = new System.Net.Sockets.TcpListener (System.Net.IPAddress.Loopback, 0);
			listener.Start ();
			var deadPort = ((System.Net.IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop ();
			var logged = "";
			TestData.StartAtHome (server, "shop-banner-down", () => {
				var config = System.IO.Path.Combine (Application.streamingAssetsPath, "AppConfig.json");
				System.IO.File.WriteAllText (config, System.IO.File.ReadAllText (config).Replace ("127.0.0.1:" + server.Port + "/static/", "127.0.0.1:" + deadPort + "/static/"));
				Application.logMessageReceived += (text, trace, type) => logged += type + " ";
			});

			// the failed download reaches the banner as no image: its cell shows the news' badge and title
			TestData.RunUntil (() => GameObject.Find ("0/cellLabel")?.GetComponent<UILabel> ().text == "サービス開始のお知らせ");
			Assert.Contains ("button 0\n  label badgeLabel: DIC_NEWS_BADGE_GACHA\n  label cellLabel: サービス開始のお知らせ\n", TestData.Run ("show"));
			Assert.Null (GameObject.Find ("0/cellTexture"));
			Assert.DoesNotContain ("Exception", logged);
		}
	}
}
