using System;
using System.Linq;
using GameServer;
using Xunit;

/// <summary>The party and equipment jobs from the start, as a user types them after home.</summary>
public class PartyJobsTests
{
	[Fact]
	public void EditsAPartyAndChoosesItAsTheCurrentOne ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var main = TestData.StartAtHome (server, "party-jobs");
			var player = server.State.Accounts [0].Player;
			var third = player ["parties"].Single (p => p.U ("number") == 3);
			var second = third.U ("player_unit2_id");
			var last = third.U ("player_unit3_id");

			// the first party, shown first: マルク dragged onto its third slot, then enter
			TestData.Run ("event change_page party", "click partyButton", "drag cellPrefab(Clone)#2 unit3", "click partyChangeButton");
			Assert.Equal (player ["player_units"].Single (u => u.U ("character_id") == 3).U ("id"), player ["parties"].Single (p => p.U ("number") == 1).U ("player_unit3_id"));

			// the change, to the third party, a unit dragged onto its third slot, then enter
			var screen = TestData.Run ("event change_page party", "click partyButton", "click rightArrow", "click rightArrow",
				"drag cellPrefab(Clone) unit3", "click partyChangeButton", "show");

			Assert.Equal (third ["id"], player.Player ["selected_party_id"]);
			Assert.Equal (new[] { second, last }, new[] { third.U ("player_unit3_id"), third.U ("player_unit2_id") });
			Assert.Equal (third.U ("id"), main.Model.User.GetSelectedParty ().Id ());
			// back on the party's top, the third party's strip shows the units in their new slots
			Assert.Contains ("button partyButton", screen);
			Assert.EndsWith ("unit2\n  label unitTotalPowerLabel: 3300\n  label unitLevelLabel: DIC_COMMON_STATUS_LEVEL_FORMAT1 1\n  button unit3\n  label unitTotalPowerLabel: 3215\n  label unitLevelLabel: DIC_COMMON_STATUS_LEVEL_FORMAT1 1\n", screen);
		}
	}

	[Fact]
	public void LeavingThePartyUnsavedAsksAndThenDiscardsTheChange ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var main = TestData.StartAtHome (server, "party-jobs");
			var player = server.State.Accounts [0].Player;
			var selected = player.Player.U ("selected_party_id");

			// another party shown in the change counts as a change to the current party
			var screen = TestData.Run ("event change_page party", "click partyButton", "click rightArrow", "event change_page home", "show");
			Assert.Contains ("label titleLabel: DIC_PARTY_CHANGE_DIALOG_TITLE", screen);
			TestData.Run ("click ButtonPositive");
			Assert.Equal (typeof (HomeCtrl), main.ActiveCtrlType);
			Assert.Equal (selected, player.Player.U ("selected_party_id"));
			Assert.Equal (selected, main.Model.User.GetSelectedParty ().Id ());
		}
	}

	[Fact]
	public void EquipsAUnitAndSetsTheOptionalEquipment ()
	{
		using (var server = GameServer.Server.Start (0)) {
			var player = server.State.Accounts [0].Player;
			// リナ bare-handed already: the bare hand stays on her when another unit is left without a weapon, and is sent back as her main weapon
			ulong bare = player ["equipment_inventory"].Single (e => e.U ("equipment_id") == 1000000000).U ("id"), rina = player ["player_units"].Single (u => u.U ("character_id") == 2).U ("id");
			player ["player_unit_equipments"].Single (e => e.U ("player_unit_id") == rina && e.U ("equipment_type") == 1 && e.U ("number") == 1) ["stock_equipment_id"] = bare;
			TestData.StartAtHome (server, "party-jobs");
			ulong leader = player ["parties"].Single (p => p.U ("number") == 1).U ("player_unit1_id"), other = player ["player_units"].Last ().U ("id");
			Func<ulong, ulong, ulong?> slot = (unit, type) => player ["player_unit_equipments"].Single (e => e.U ("player_unit_id") == unit && e.U ("equipment_type") == type && e.U ("number") == 1).N ("stock_equipment_id");
			Func<ulong?> optionalAccessory = () => player ["optional_equipments"].Single (o => o.U ("equipment_type") == 3 && o.U ("number") == 1).N ("stock_equipment_id");
			var staff = slot (other, 1);
			var armor = slot (leader, 2);
			var ring = player ["equipment_inventory"].Single (e => e.U ("equipment_id") == 301001).U ("id");

			// the optional accessories: the ring in the first slot
			var screen = TestData.Run ("event change_page party", "click optionalEquipmentButton", "click accessoryTab", "click grid/baseEquipCell(Clone)",
				"click cellPrefab(Clone)", "show");
			Assert.Contains ("label equipmentName: 力の指輪", screen);
			TestData.Run ("click okButton", "click enterButton");
			Assert.Equal (ring, optionalAccessory ());

			// the leader: the staff and an armour other units wear and the optional ring, each taken off where it was
			TestData.Run ("click mainWeaponPlaceholder/baseEquipCell(Clone)", "click cellPrefab(Clone)", "click detachButton",
				"click armorPlaceholder", "click cellPrefab(Clone)", "click detachButton", "click acce1", "click cellPrefab(Clone)", "click detachButton");
			// leaving unsaved is held until the user agrees
			screen = TestData.Run ("event change_page home", "show");
			Assert.Contains ("label titleLabel: DIC_EQUIPMENT_CHANGE_DIALOG_TITLE", screen);
			screen = TestData.Run ("click ButtonNegative", "show");
			Assert.Contains ("UIPageEquipmentRoot(Clone)", screen);
			screen = TestData.Run ("click enterButtton", "show");
			Assert.Contains ("button optionalEquipmentButton", screen);
			Assert.DoesNotContain ("label partyTotalPowerLabel: 50425", screen);
			Assert.Equal (staff, slot (leader, 1));
			// the unit whose staff was taken wears the bare hand, as リナ, whose armour was taken, still does
			Assert.Equal (new ulong? [] { bare, bare }, new[] { slot (other, 1), slot (rina, 1) });
			Assert.NotEqual (armor, slot (leader, 2));
			Assert.Equal (ring, slot (leader, 3));
			Assert.Null (optionalAccessory ());

			// the unit left without a weapon (マルク) shows with the unarmed motions: its evolution and the description after it
			screen = TestData.Run ("event change_page enhance_top", "click CharacterEvolutionButton", "click cellPrefab(Clone)", "show");
			Assert.Contains ("label elemAndRarityTitleLabel: マルク", screen);
			Assert.DoesNotContain ("DIC_NETWORK_ERROR", screen);
			Assert.Contains ("UICharaDescription(Clone)\n", TestData.Run ("click evolutionButton", "click ButtonPositive", "wait 5", "click screenCollider", "show"));
		}
	}
}
