using System.Linq;
using GameServer;
using Xunit;

/// <summary>The friends and clan jobs from the start, as a user reaches them from home.</summary>
public class SocialJobsTests
{
	[Fact]
	public void PlayerFoundByCodeIsFollowedListedAndUnfollowed()
	{
		using (var server = Server.Start(0))
		{
			TestData.StartAtHome(server, "social-friends");
			var me = server.State.Accounts[0].Player;
			var b = server.State.Players.First(p => p.Name == "ボットB");
			var c = server.State.Players.First(p => p.Name == "ボットC");
			lock (server.State)
				c["follows"].Add(new System.Collections.Generic.Dictionary<string, object> { ["id"] = server.State.NextId(), ["player_id"] = c.Id, ["target_id"] = me.Id });

			var shown = TestData.Run("event change_page menu_friend_top", "click searchButton", "type nameInput " + b.Player["player_code"], "click searchButton", "show");
			Assert.Contains("nameLabel: ボットB", shown);
			TestData.Run("click followButtonObj");
			Assert.Contains(me["follows"], f => f.U("target_id") == b.Id);

			shown = TestData.Run("event change_page menu_friend_top", "click followButton", "show");
			Assert.Contains("nameLabel: ボットB", shown);
			shown = TestData.Run("click UIFriendCell(Clone)", "click ButtonPositive", "show");
			Assert.Empty(me["follows"]);
			Assert.DoesNotContain("ボットB", shown);

			// the followers: another player's follow of this one
			shown = TestData.Run("click upperRightAreaButtonParent", "show");
			Assert.Contains("nameLabel: ボットC", shown);

			shown = TestData.Run("event change_page menu_friend_top", "click blockListButton", "show");
			Assert.Contains("nameLabel: インカ人", shown);
		}
	}
}
