using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>A new player from the start: the title page, the policy, the tutorial with its offline battle, the name, home.</summary>
public class TutorialJobsTests
{
	/// <summary>Runs until the battle shows a hint other than the last one (the tutorial's dialogs over the flick cells).</summary>
	static void NextHint (ref UIDialogTutorialBattle hint)
	{
		var last = hint;
		TestData.RunUntil (() => Object.FindObjectOfType<UIDialogTutorialBattle> () != null && Object.FindObjectOfType<UIDialogTutorialBattle> () != last);
		hint = Object.FindObjectOfType<UIDialogTutorialBattle> ();
	}

	[Fact]
	public void ABuffForAllMembersInTheTutorialBattleDoesNotHealTheEnemies ()
	{
		using (var server = GameServer.Server.Start (0)) {
			// the weapons' second skill buffs all members (a support effect on the own side, no target picked)
			var buff = new System.Collections.Generic.Dictionary<string, object> (server.State.Find ("skill_effects", 1)) { ["id"] = 3L, ["effect_type"] = 200L, ["target_type"] = 6L };
			server.State.Table ("skill_effects").Add (buff);
			foreach (var level in server.State.Table ("skill_level_effects").Where (l => (long)l ["skill_id"] == 3))
				level ["skill_effect_id"] = 3L;
			var main = TestData.OpenMainScene ("tutorial-buff", server.Port);
			TestData.Run ("event TitleGameStartClick");
			TestData.RunUntil (() => Engine.FindActive ("acceptButton") != null);
			TestData.Run ("click acceptButton");
			UIDialogTutorialBattle hint = null;
			NextHint (ref hint);
			var conn = main.GetComponent<TutorialConnecter> ();
			var battle = conn.battleInfo;
			TestData.Run ("wait 1", "click main1SkillButton#2");
			// in wave 2, once an enemy is hurt, the first unit's buff: no enemy's HP goes up
			TestData.RunUntil (() => battle.CurrentWaveNumber == 2 && battle.SP >= 20 && battle.Enemies.Any (e => e.HP > 0 && e.HP < e.MaxHP));
			var used = false;
			var told = conn.OnUseSkillResult;
			conn.OnUseSkillResult = r => { used |= r.IsSuccess && r.SkillType == SoldierSkillInfo.SkillType.MainActive2; told (r); };
			var hp = battle.Enemies.ToDictionary (e => e, e => e.HP);
			TestData.Run ("click main2SkillButton#1");
			for (var frame = 0; frame < 600 && battle.CurrentWaveNumber == 2; frame++) {
				Engine.Step ();
				foreach (var enemy in battle.Enemies.Where (hp.ContainsKey)) {
					Assert.True (enemy.HP <= hp [enemy]);
					hp [enemy] = enemy.HP;
				}
			}
			Assert.True (used);
		}
	}

	[Fact]
	public void NewPlayerPlaysTheTutorialBattleOfflineAndChoosesANameThenHome ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var main = TestData.OpenMainScene ("tutorial-tests", server.Port);
			TestData.Run ("event TitleGameStartClick");
			TestData.RunUntil (() => Engine.FindActive ("acceptButton") != null);
			TestData.Run ("click acceptButton");
			// download, prologue and scenario 1, then the battle (TutorialConnecter, no server) stops on the flick hint
			UIDialogTutorialBattle hint = null;
			NextHint (ref hint);
			var battle = main.GetComponent<TutorialConnecter> ().battleInfo;
			TestData.Run ("wait 1", "click main1SkillButton#2");
			// waves 2 and 3; the boss's last blow, then the special skill hint, then the chain's
			NextHint (ref hint);
			Assert.Equal (3UL, battle.CurrentWaveNumber);
			TestData.Run ("wait 1", "click specialSkillButton#2");
			NextHint (ref hint);
			// the chain's count shows with its panel: hidden once the leader's skill alone has held it its 5 s, then each unit that joins
			Assert.DoesNotContain ("chainCountLabel", TestData.Run ("wait 1", "show"));
			Assert.Contains ("chainCountLabel: 2", TestData.Run ("wait 1", "click specialSkillButton#1", "show"));
			TestData.Run ("click specialSkillButton#3", "click specialSkillButton#4");
			// scenario 2, then the name
			TestData.RunUntil (() => main.ActiveCtrlType == typeof (SignUpPlayerNameCtrl) && main.IsNoLock ());
			Assert.True (battle.Enemies.All (e => e.HP == 0) && battle.Players.All (p => p.HP >= 1));

			var account = server.State.Accounts.Last ();
			Assert.Contains ("DIC_NAME_EMPTY_DIALOG_MESSAGE", TestData.Run ("click registerButton", "show"));
			Assert.Equal ("", account.Player.Player ["name"] ?? "");
			TestData.Run ("click ButtonPositive", "type nameInput Alice", "click registerButton");
			TestData.RunUntil (() => main.ActiveCtrlType == typeof (HomeCtrl) && main.IsNoLock ());
			Assert.Contains ("nameLabel: Alice", TestData.Run ("show", "click ButtonPositive"));
			Assert.Equal ("Alice", account.Player.Player ["name"]);
			Assert.Equal ((ulong)TutorialClearType.DisplayedFirstLandedHome, account.Player.Player ["tutorial"]);
			// the device keeps the new account, so the next start is this player's
			Assert.Equal (account.Uuid, PlayerPrefs.GetString ("PP_ACCOUNT_UUID_KEY"));
		}
	}
}
