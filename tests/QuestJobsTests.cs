using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The quest jobs from the start, as a user drives them from home: the quest pages (chapters, event chapters, a key
/// chapter, a scenario quest) and a solo quest with a helper, fought on the battle page to its result.
/// </summary>
public class QuestJobsTests
{
	/// <summary>Shows the screen until it holds the text (server answers come in on other threads); returns it.</summary>
	static string ShowUntil (string text)
	{
		var screen = "";
		TestData.RunUntil (() => (screen = TestData.Run ("show")).Contains (text));
		Assert.Contains (text, screen);
		return screen;
	}

	/// <summary>Home → quests → chapter 1 → the prologue (a scenario only) is cleared, and the next quest shows.</summary>
	static void ClearPrologue ()
	{
		TestData.Run ("event change_page quest", "click chapterBaseCell(Clone)", "wait 5", "click baseCell(Clone)");
		ShowUntil ("はじまりの草原");
	}

	static PlayerState Me (Server server) => server.State.Accounts [0].Player;

	[Fact]
	public void ScenarioQuestIsClearedAndAKeyChapterUnlockedOnTheQuestPages ()
	{
		using (var server = Server.Start (0)) {
			// the player holds the key chapter's key (the present a new player gets)
			var me = server.State.Accounts [0].Player;
			me ["item_inventory"].Add (new Dictionary<string, object> { ["id"] = server.State.NextId (), ["player_id"] = me.Id, ["item_id"] = 101UL, ["count"] = 1UL });
			TestData.StartAtHome (server, "quests-pages");
			ClearPrologue ();
			Assert.Contains (me ["quest_results"], q => q.U ("quest_id") == 1);

			// the event tab: today's weekday chapter and the key chapter, locked until its key is used
			var screen = TestData.Run ("click backButton", "click upperRightAreaButtonParent", "show");
			Assert.Contains ("曜日の試練", screen);
			Assert.Contains ("鍵の祠", screen);
			TestData.Run ("click baseCell(Clone)#2");
			// the key's value (seconds): the chapter opens for an hour
			Assert.Contains ("DIC_QUEST_EVENT_UNLOCK_TIME_HOURS_FORMAT1 1", ShowUntil ("releaseButton"));
			TestData.Run ("click releaseButton");
			TestData.RunUntil (() => me ["player_released_chapters"].Any ());
			Assert.Equal (5UL, me ["player_released_chapters"].Single ().U ("chapter_id"));
			Assert.Equal (0UL, me ["item_inventory"].Single (i => i.U ("item_id") == 101).U ("count"));
			TestData.Run ("click baseCell(Clone)#2", "wait 5");
			ShowUntil ("鍵の祠・試練");
		}
	}

	[Fact]
	public void KeyChapterWithoutItsKeyIsNotReleased ()
	{
		using (var server = Server.Start (0)) {
			TestData.StartAtHome (server, "quests-nokey");
			TestData.Run ("event change_page quest", "click upperRightAreaButtonParent", "click baseCell(Clone)#2");
			Assert.Contains ("DIC_QUEST_EVENT_NOKEY_DIALOG_MESSAGE_FORMAT1", ShowUntil ("ButtonPositive"));
			Assert.DoesNotContain ("releaseButton", TestData.Run ("show"));
			Assert.Empty (Me (server) ["player_released_chapters"]);
		}
	}

	[Fact]
	public void GuerrillaChapterIsListedOnlyInItsHour ()
	{
		using (var server = Server.Start (0)) {
			// 12:50 in Japan, within the guerrilla event's hour (12-13)
			var noon = new DateTimeOffset (2026, 12, 14, 12, 50, 0, TimeSpan.FromHours (9)).ToUnixTimeMilliseconds ();
			server.State.FixedNowMs = noon;
			TestData.StartAtHome (server, "quests-guerrilla");
			var multiEvents = new[] { "event change_page multi_room_type_select", "click createRoomButton", "click upperRightAreaButtonParent", "show" };
			Assert.Contains ("ゲリラ: 黄金スライム", TestData.Run (multiEvents));

			// 13:10: the hour is over (the client reads the server's time from its next answer, at home)
			server.State.FixedNowMs = noon + 20 * 60 * 1000;
			TestData.Run ("event change_page home", "wait 1");
			Assert.DoesNotContain ("ゲリラ: 黄金スライム", TestData.Run (multiEvents));
		}
	}

	/// <summary>A flick up on the N-th unit's cell: its first main skill.</summary>
	static void FlickUp (int cell)
	{
		var name = "flickCellBase(Clone)#" + cell;
		Assert.True (Engine.Send (name, "OnPress", true));
		Engine.Send (name, "OnDrag", new Vector2 (0, 100));
		Engine.Send (name, "OnPress", false);
	}

	static BattleUnit[] Enemies () => UnityEngine.Object.FindObjectsOfType<BattleUnit> ().Where (u => u.Type == BattleUnit.UnitType.Enemy && u.IsAlive).ToArray ();

	/// <summary>Quest 2 with a helper: from the partner list to the battle page.</summary>
	static MainCtrl ToBattle (Server server, string name)
	{
		var main = TestData.StartAtHome (server, name);
		ClearPrologue ();
		return Enter (main);
	}

	/// <summary>The newest quest of the listed chapter with a helper: to the battle page.</summary>
	static MainCtrl Enter (MainCtrl main)
	{
		TestData.Run ("click baseCell(Clone)#1");
		ShowUntil ("ボットB");
		TestData.Run ("click baseCell(Clone)#1");
		ShowUntil ("enterButton");
		TestData.Run ("click enterButton");
		// the battle runs once the first wave's enemies stand
		TestData.RunUntil (() => main.ActiveCtrlType == typeof (BattleCtrl) && Enemies ().Length > 0 && TestData.Run ("show").Contains ("pointLabel: 100"));
		return main;
	}

	/// <summary>The stand-in's enemies fall to one skill each.</summary>
	static void EnemiesFallToOneSkill (Server server)
	{
		foreach (Dictionary<string, object> wave in (List<object>)server.State.BattleData ["default"])
			foreach (Dictionary<string, object> enemy in (List<object>)wave ["enemies"])
				enemy ["max_hp"] = 1L;
	}

	[Fact]
	public void SoloQuestIsWonWithAHelperWhoIsFollowedFromTheResult ()
	{
		using (var server = Server.Start (0)) {
			EnemiesFallToOneSkill (server);
			// the third unit bare-handed (no weapon), at home, in the battle and on the result with the unarmed motions; the helper fights in its place
			var third = Me (server) ["parties"].Single (p => p.U ("id") == Me (server).Player.U ("selected_party_id")).U ("player_unit3_id");
			Me (server) ["player_unit_equipments"].Single (e => e.U ("player_unit_id") == third && e.U ("equipment_type") == 1 && e.U ("number") == 1) ["stock_equipment_id"] =
				Me (server) ["equipment_inventory"].Single (e => e.U ("equipment_id") == 1000000000).U ("id");
			var main = ToBattle (server, "quests-solo");
			// the helper's leader fights beside the party
			Assert.Contains ("ボットB", TestData.Run ("show"));
			// the title view (the quest's name, a tip, the loading cells) is hidden once the battle runs: the page opens with the wave
			Assert.Contains ("UIPageBattleRoot(Clone)\n  label waveNumberLabel", TestData.Run ("show"));
			// each cell's skill buttons: the sub weapons' (none here) and the bare-handed third unit's main skills can't be used
			var screen = TestData.Run ("show");
			Assert.Contains ("  button specialSkillButton\n  button main1SkillButton\n  button main2SkillButton\n  button sub1SkillButton (disabled)\n  button sub2SkillButton (disabled)\n", screen);
			Assert.Contains ("  button specialSkillButton\n  button main1SkillButton (disabled)\n  button main2SkillButton (disabled)\n", screen);
			var gold = Me (server).Player.U ("gold");

			// two waves: a target tapped (not the first enemy, whom the battle aims at by itself) and a skill flicked for each enemy
			for (var cell = 1; main.ActiveCtrlType == typeof (BattleCtrl) && cell <= 3; cell++) {
				var enemy = Enemies ().Last ();
				Assert.Contains ("object " + enemy.name, TestData.Run ("show"));
				TestData.Run ("tap " + enemy.name);
				FlickUp (cell == 3 ? 4 : cell);
				TestData.RunUntil (() => !enemy.IsAlive || main.ActiveCtrlType != typeof (BattleCtrl));
				Assert.False (enemy.IsAlive);
				TestData.RunUntil (() => Enemies ().Length > 0 || main.ActiveCtrlType != typeof (BattleCtrl));
			}
			var result = ShowUntil ("nextButton");
			Assert.Equal (typeof (BattleResultCtrl), main.ActiveCtrlType);
			Assert.Contains ("dropEquipCellBase(Clone)", result);
			Assert.True (Me (server).Player.U ("gold") > gold);
			Assert.Contains (Me (server) ["quest_results"], q => q.U ("quest_id") == 2);

			// the quest's stamp card, then the helper, followed
			TestData.Run ("click nextButton");
			Assert.Contains ("はじまりの草原", ShowUntil ("closeButton"));
			TestData.Run ("click closeButton");
			ShowUntil ("followButton");
			TestData.Run ("click followButton");
			TestData.RunUntil (() => main.ActiveCtrlType == typeof (QuestCtrl));
			var helper = server.State.Players.First (p => p.Name == "ボットB").Id;
			Assert.Contains (Me (server) ["follows"], f => f.U ("target_id") == helper);
			// back on the list, the quest's stamp card with the clear, and its clear conditions
			Assert.Contains ("questTitleLabel: はじまりの草原\n  label incentiveCountLabel: 1\n", TestData.Run ("click stampButton", "show"));
			Assert.Contains ("label label: 誰も倒れずにクリア", TestData.Run ("click closeButton", "click incentiveButton", "show"));
		}
	}

	[Fact]
	public void FallenPartyContinuesTheBattle ()
	{
		using (var server = Server.Start (0)) {
			// enemies whose blow fells a unit
			foreach (Dictionary<string, object> wave in (List<object>)server.State.BattleData ["default"])
				foreach (Dictionary<string, object> enemy in (List<object>)wave ["enemies"])
					enemy ["level"] = 1000L;
			// coins for one continue (5 each)
			Me (server).Player ["purchased_coin_service"] = 7UL;
			var main = ToBattle (server, "quests-continue");
			var party = UnityEngine.Object.FindObjectsOfType<BattleUnit> ().Where (u => u.Type == BattleUnit.UnitType.Player && u.UnitID != 0).ToArray ();
			void Fall ()
			{
				for (var cell = 1; cell <= party.Length; cell++) {
					FlickUp (cell);
					TestData.RunUntil (() => party.Count (u => !u.IsAlive) >= cell);
				}
			}
			Fall ();
			// the time left to answer, in seconds
			Assert.Contains ("label timeoutLabel: 30", ShowUntil ("continueButton"));
			TestData.Run ("click continueButton");
			// the party stands again and the battle goes on, 5 coins less
			TestData.RunUntil (() => party.All (u => u.IsAlive) && !TestData.Run ("show").Contains ("continueButton"));
			Assert.True (party.All (u => u.IsAlive));
			Assert.Equal (typeof (BattleCtrl), main.ActiveCtrlType);
			Assert.Equal (2UL, Me (server).Player.U ("purchased_coin_service"));

			// with 2 coins a continue fails (its dialog), and the player gives up: back to the quests
			TestData.Run ("wait 8");
			Fall ();
			ShowUntil ("continueButton");
			TestData.Run ("click continueButton");
			Assert.Contains ("DIC_BATTLE_CONTINUE_ERROR_DIALOG_MESSAGE_FAILED", ShowUntil ("ButtonPositive"));
			TestData.Run ("click ButtonPositive", "click giveupButton");
			TestData.RunUntil (() => main.ActiveCtrlType == typeof (QuestCtrl));
			Assert.Equal (2UL, Me (server).Player.U ("purchased_coin_service"));
		}
	}

	[Fact]
	public void RetiredSoloQuestGoesBackToTheChapterListUncleared ()
	{
		using (var server = Server.Start (0)) {
			var main = ToBattle (server, "quests-retire");
			// four skills of the first unit charge its special (the server's clock passes each recast); its chain's count shows
			// on the battle page until the chain ends
			server.State.FixedNowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
			for (var n = 0; n < 4; n++) {
				server.State.FixedNowMs += 15000;
				TestData.Run ("click main1SkillButton#1", "wait 1");
				Engine.RunFor (12);
			}
			TestData.Run ("click specialSkillButton#1");
			Assert.Contains ("label chainCountLabel: 1", ShowUntil ("chainCountLabel"));
			TestData.RunUntil (() => !TestData.Run ("show").Contains ("chainCountLabel"));
			Assert.DoesNotContain ("chainCountLabel", TestData.Run ("show"));
			TestData.Run ("click menuButton");
			ShowUntil ("ButtonPositive");
			TestData.Run ("click ButtonPositive");
			TestData.RunUntil (() => main.ActiveCtrlType == typeof (QuestCtrl));
			Assert.Equal (typeof (QuestCtrl), main.ActiveCtrlType);
			ShowUntil ("chapterBaseCell(Clone)");
			Assert.DoesNotContain (Me (server) ["quest_results"], q => q.U ("quest_id") == 2);
		}
	}

	/// <summary>Flicks a skill at each enemy until the battle is over (its enemies fall to one skill each).</summary>
	static void Win (MainCtrl main)
	{
		for (var cell = 1; main.ActiveCtrlType == typeof (BattleCtrl) && cell <= 3; cell++) {
			var enemy = Enemies ().First ();
			FlickUp (cell);
			TestData.RunUntil (() => !enemy.IsAlive || main.ActiveCtrlType != typeof (BattleCtrl));
			TestData.RunUntil (() => Enemies ().Length > 0 || main.ActiveCtrlType != typeof (BattleCtrl));
		}
		ShowUntil ("nextButton");
		TestData.Run ("click nextButton");
		ShowUntil ("okButton");
		TestData.Run ("click okButton");
	}

	[Fact]
	public void ClearingQuests211And313UnlocksTheEventQuestsThenMulti ()
	{
		using (var server = Server.Start (0)) {
			EnemiesFallToOneSkill (server);
			// a player just past the tutorial who has cleared chapter 1 and the first quests of chapter 2
			Me (server).Player ["tutorial"] = (ulong)TutorialClearType.DisplayedFirstLandedHome;
			foreach (var quest in new ulong[] { 1, 2, 3, 4, 5 })
				server.ClearQuest (Me (server), server.State.Find ("quests", quest));
			var main = TestData.StartAtHome (server, "quests-unlock");
			TestData.Run ("click multiTab");
			Assert.Contains ("DIC_TUTORIAL_LOCK_DIALOG_MULTI_QUEST_MESSAGE", ShowUntil ("ButtonPositive"));

			TestData.Run ("click ButtonPositive", "event change_page quest", "click chapterBaseCell(Clone)#1");
			ShowUntil ("森の祭壇");
			Win (Enter (main));
			Assert.Contains ("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_EVENT_QUEST_DESC", ShowUntil ("UITutorialClearDialog"));
			TestData.Run ("click ButtonPositive", "click upperRightAreaButtonParent");
			ShowUntil ("曜日の試練");

			TestData.Run ("click upperRightAreaButtonParent", "click chapterBaseCell(Clone)#1");
			ShowUntil ("森の主");
			Win (Enter (main));
			Assert.Contains ("DIC_TUTORIAL_CLEAR_DIALOG_OPEN_MULTI_QUEST_DESC", ShowUntil ("UITutorialClearDialog"));
			TestData.Run ("click ButtonPositive");
			TestData.RunUntil (() => main.ActiveCtrlType == typeof (HomeCtrl) && main.IsNoLock ());
			TestData.Run ("click multiTab");
			ShowUntil ("createRoomButton");
			Assert.Equal ((ulong)TutorialClearType.DisplayedMultiQuest, Me (server).Player ["tutorial"]);
			// the multi quests' row has the same "?"
			Assert.Contains ("UIDialogQuestIncentive(Clone)\n  label titleLabel: 竜の巣・前哨", TestData.Run ("click createRoomButton", "click incentiveButton", "show"));
		}
	}
}
