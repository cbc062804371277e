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

			// the change, to the third party, a unit dragged onto its third slot, then enter
			var screen = TestData.Run ("event change_page party", "click partyButton", "click rightArrow", "click rightArrow",
				"drag cellPrefab(Clone) unit3", "click partyChangeButton", "show");

			Assert.Equal (third ["id"], player.Player ["selected_party_id"]);
			Assert.Equal (new[] { second, last }, new[] { third.U ("player_unit3_id"), third.U ("player_unit2_id") });
			Assert.Equal (third.U ("id"), main.Model.User.GetSelectedParty ().Id ());
			// back on the party's top, the third party's strip shows the units in their new slots
			Assert.Contains ("button partyButton", screen);
			Assert.EndsWith ("unit2\n  label unitTotalPowerLabel: 3300\n  label unitLevelLabel: DIC_COMMON_STATUS_LEVEL_FORMAT1\n  button unit3\n  label unitTotalPowerLabel: 3215\n  label unitLevelLabel: DIC_COMMON_STATUS_LEVEL_FORMAT1\n", screen);
		}
	}
}
