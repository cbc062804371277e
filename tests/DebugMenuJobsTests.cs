using System;
using System.Linq;
using UnityEngine;
using GameServer;
using Xunit;

/// <summary>The debug menu's grants (DebugCtrl through the SRDebugger panel's SROptions), from the start.</summary>
public class DebugMenuJobsTests
{
	static MainCtrl Main { get { return UnityEngine.Object.FindObjectOfType<MainCtrl> (); } }

	[Fact]
	public void TitleButtonOpensTheDebugMenuWhoseGrantsLandOnTheServer ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			TestData.StartAtHome (server, "debugmenu");
			// the debug button is drawn on the title page only
			Assert.DoesNotContain ("gui button デバッグへ", TestData.Run ("show"));
			Assert.Contains ("gui button デバッグへ", TestData.Run ("event change_page menu", "event MenuToTitleClick", "show"));

			// the title's button opens the debug page on the SRDebugger panel, whose close restarts the application to the title page
			var main = Main;
			var screen = TestData.Run ("click デバッグへ", "show");
			Assert.Contains ("debug panel close", screen);
			Assert.Equal (typeof (DebugCtrl), Main.ActiveCtrlType);
			screen = TestData.Run ("click debug panel close", "show");
			Assert.Contains ("UIPageTitleRoot(Clone)", screen);
			Assert.Contains ("gui button デバッグへ", screen);
			Assert.NotSame (main, Main);

			// the panel's option opens the old menu
			Assert.Contains ("debug panel option 旧デバッグ画面を開く", TestData.Run ("click デバッグへ", "show"));
			Assert.Equal (typeof (DebugCtrl), Main.ActiveCtrlType);
			Assert.Contains ("gui button ゲーム内設定", TestData.Run ("click 旧デバッグ画面を開く", "show"));

			// the grants: gold, then every item a hundred, each with its success dialog
			screen = TestData.Run ("click ゲーム内設定", "click お金付与", "show");
			Assert.Contains ("label messageLabelBase(Clone): 999999999 gold Added!", screen);
			Assert.DoesNotContain ("gui button", screen);
			Assert.Equal (999999999UL, player.Player.U ("gold"));
			screen = TestData.Run ("click ButtonPositive", "click アイテム付与(全種類 * 100)", "show");
			var items = server.State.Table ("items");
			Assert.Contains ("label messageLabelBase(Clone): " + items.Count + " items Added!", screen);
			Assert.All (items, i => Assert.True (player ["item_inventory"].Single (r => r.U ("item_id") == i.U ("id")).U ("count") >= 100));

			// every character, the tutorial's cast too
			TestData.Run ("click ButtonPositive", "click キャラクター付与(全キャラ)");
			Assert.All (server.State.Table ("characters"), c => Assert.Contains (player ["player_units"], u => u.U ("character_id") == c.U ("id")));

			// back to the game: the title page with its debug button; then a character list holds them all
			Assert.Contains ("gui button デバッグへ", TestData.Run ("click ButtonPositive", "click メニューへ", "click ゲームへ戻る", "show"));
			Assert.Equal (typeof (TitleCtrl), Main.ActiveCtrlType);
			TestData.Run ("event TitleGameStartClick");
			TestData.RunUntil (() => Main.ActiveCtrlType == typeof (HomeCtrl) && Main.IsNoLock ());
			screen = TestData.Run ("event change_page enhance_top", "click CharacterEnhanceButton", "show");
			Assert.Equal (player ["player_units"].Count, screen.Split ('\n').Count (l => l == "  button cellPrefab(Clone)"));
		}
	}
}
