using System.Linq;
using GameServer;
using Xunit;
using Row = System.Collections.Generic.Dictionary<string, object>;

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
				c["follows"].Add(new Row { ["id"] = server.State.NextId(), ["player_id"] = c.Id, ["target_id"] = me.Id });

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
			// the rows in the list's order, each with its level; a row's unblock asks about that row's player
			Assert.True(shown.IndexOf("nameLabel: インカ人") < shown.IndexOf("nameLabel: ジャワ原人"));
			Assert.Contains("levelLabel: DIC_COMMON_STATUS_LEVEL_FORMAT1 10\n", shown);
			Assert.Contains("titleLabel: ジャワ原人", TestData.Run("click unblockButton", "show"));
		}
	}

	[Fact]
	public void APlayerFollowedFromANewSearchKeepsThatSearchsResults()
	{
		using (var server = Server.Start(0))
		{
			TestData.StartAtHome(server, "social-search-again");
			var me = server.State.Accounts[0].Player;
			var c = server.State.Players.First(p => p.Name == "ボットC");

			// a second search from the results page, then a follow there: the list is refreshed with the second name
			var shown = TestData.Run("event change_page menu_friend_top", "click searchButton", "type nameInput ボットB", "click searchButton",
				"click lowerButton", "type nameInput ボットC", "click searchButton", "click followButtonObj", "show");
			Assert.Contains(me["follows"], f => f.U("target_id") == c.Id);
			Assert.Contains("nameLabel: ボットC", shown);
			Assert.DoesNotContain("nameLabel: ボットB", shown);
		}
	}

	static Row Request(Clan clan, PlayerState p) =>
		new Row { ["id"] = p.Id + 1, ["clan_id"] = clan.Id, ["player_id"] = p.Id };

	[Fact]
	public void OwnerEditsAnswersRequestsKicksHandsOverLeavesThenCreatesAndDisbands()
	{
		using (var server = Server.Start(0))
		{
			TestData.StartAtHome(server, "social-clan-owner");
			var me = server.State.Accounts[0].Player;
			var b = server.State.Players.First(p => p.Name == "ボットB");
			var c = server.State.Players.First(p => p.Name == "ボットC");
			var clan = server.State.ClanOf(me);
			lock (server.State)
				clan.Requests.AddRange(new[] { Request(clan, b), Request(clan, c) });

			TestData.Run("event change_page clan_lobby", "click ConfigureButton", "type nameInput 夜明けの騎士団", "click manualApprovalToggle", "click positiveButton");
			Assert.Equal("夜明けの騎士団", clan.Row["name"]);
			Assert.Equal(false, clan.Row["is_auto_approval"]);
			Assert.Contains("titleLabel: 夜明けの騎士団", TestData.Run("show"));

			// the requests, the last one shown first: ボットC is rejected, ボットB accepted
			var shown = TestData.Run("click ApprovalListButton", "show");
			Assert.Contains("nameLabel: ボットC", shown);
			TestData.Run("click UIFriendCell(Clone)", "click ButtonOther", "click UIFriendCell(Clone)", "click ButtonPositive");
			Assert.Empty(clan.Requests);
			Assert.Equal(new[] { me.Id, b.Id }, clan.Members);

			// ボットC joins meanwhile; the members: the last one, ボットC, is removed, ボットB gets the lead
			lock (server.State)
				clan.Members.Add(c.Id);
			TestData.Run("event change_page clan_members", "click UIFriendCell(Clone)", "click ButtonPositive", "click ButtonPositive");
			Assert.Equal(new[] { me.Id, b.Id }, clan.Members);
			TestData.Run("click upperRightButton", "click UIFriendCell(Clone)", "click ButtonPositive");
			Assert.Equal(b.Id, clan.Row["owner_player_id"]);
			// one tap of the list's button asks once
			shown = TestData.Run("event change_page clan_members", "click upperButton", "show");
			Assert.Equal(1, shown.Split("UIDialogSelect(Clone)").Length - 1);
			TestData.Run("click ButtonPositive");
			Assert.Null(server.State.ClanOf(me));

			TestData.Run("event change_page clan_lobby", "click createClanButton", "type nameInput 新しい団", "click positiveButton");
			var mine = server.State.ClanOf(me);
			Assert.Equal("新しい団", mine.Row["name"]);
			TestData.Run("click memberListButton", "click upperLeftButton", "click ButtonPositive");
			Assert.DoesNotContain(mine, server.State.Clans);
		}
	}

	[Fact]
	public void ClanFoundBySearchIsJoinedAtOnceOrAskedAndTheRequestRevoked()
	{
		using (var server = Server.Start(0))
		{
			var main = TestData.StartAtHome(server, "social-clan-join");
			var me = server.State.Accounts[0].Player;
			var b = server.State.Players.First(p => p.Name == "ボットB");
			var clan = server.State.ClanOf(me);
			lock (server.State)
			{
				clan.Members.Clear();
				clan.Members.Add(b.Id);
				clan.Row["owner_player_id"] = b.Id;
			}

			var shown = TestData.Run("event change_page clan_lobby", "click searchClanButton", "click positiveButton", "show");
			Assert.Contains("nameLabel: はじまりの騎士団", shown);
			TestData.Run("click UIClanCell(Clone)", "click ButtonPositive", "click ButtonPositive");
			Assert.Contains(me.Id, clan.Members);
			Assert.Equal(typeof(ClanLobbyCtrl), main.ActiveCtrlType);
			Assert.DoesNotContain("UIClanCell", TestData.Run("show"));

			// a clan that approves by hand: the join is a request, shown on the next visit, where it is revoked
			lock (server.State)
			{
				clan.Members.Remove(me.Id);
				clan.Row["is_auto_approval"] = false;
			}
			// the search shows its own three approval toggles, one choice: the last tapped, manual, finds it
			shown = TestData.Run("event change_page home", "event change_page clan_lobby", "click searchClanButton", "click searchAutoApprovalToggle", "click searchManualApprovalToggle", "show");
			Assert.Contains("toggle searchManualApprovalToggle: on", shown);
			Assert.DoesNotContain("toggle autoApprovalToggle", shown);
			TestData.Run("click positiveButton", "click UIClanCell(Clone)", "click ButtonPositive", "click ButtonPositive");
			Assert.Contains(clan.Requests, q => q.U("player_id") == me.Id);
			Assert.Equal(typeof(HomeCtrl), main.ActiveCtrlType);
			shown = TestData.Run("event change_page clan_lobby", "show");
			Assert.Contains("titleLabel: DIC_CLAN_UNAPPROVED_CLAN_LIST_TITLE", shown);
			TestData.Run("click UIClanCell(Clone)", "click ButtonPositive");
			Assert.Empty(clan.Requests);
			Assert.DoesNotContain(me.Id, clan.Members);
		}
	}

	[Fact]
	public void ClanChatShowsAMembersMessageSendsRefusesAnNgWordAndReports()
	{
		using (var server = Server.Start(0))
		{
			var main = TestData.StartAtHome(server, "social-chat");
			var me = server.State.Accounts[0].Player;
			var b = server.State.Players.First(p => p.Name == "ボットB");
			var c = server.State.Players.First(p => p.Name == "ボットC");
			var clan = server.State.ClanOf(me);
			Row message;
			lock (server.State)
			{
				clan.Members.Add(b.Id);
				message = server.State.PostChat(server.State.ChatRoomOf(clan), b.Id, "よろしく");
				// a clan ahead in the ranking of the clan's event (5, 竜王祭): ボットC's 1000 points against ボットA's 400
				var rival = new Clan { Row = new Row { ["id"] = server.State.NextId(), ["name"] = "宵の団" } };
				rival.Members.Add(c.Id);
				server.State.Clans.Add(rival);
				c.EventPoints[5] = 1000;
				me.EventPoints[5] = 400;
			}

			TestData.Run("event change_page clan_lobby");
			TestData.RunUntil(() => main.Model.Clan.Chat.State == ChatModel.States.Connected);
			// the event balloon: second, 600 points behind
			Assert.Contains("baloonLabel: DIC_CLAN_LOBBY_EVENT_BALOON_TITLE\\nDIC_CLAN_LOBBY_EVENT_BALOON_RANK_FORMAT1 2\\nDIC_CLAN_LOBBY_EVENT_BALOON_POINT_FORMAT1 600\n", TestData.Run("show"));
			var shown = TestData.Run("click chatButton", "show");
			Assert.Contains("textLabel: よろしく", shown);

			TestData.Run("type textInput こんにちは", "click sendButton");
			TestData.RunUntil(() => TestData.Run("show").Contains("textLabel: こんにちは"));
			Assert.Contains(server.State.ChatRoomOf(clan).Messages, m => (string)m["body"] == "こんにちは");

			TestData.Run("type textInput an ngword", "click sendButton");
			TestData.RunUntil(() => TestData.Run("show").Contains("DIC_CLAN_CHAT_ERROR_MESSAGE_CONTAINS_NG_WORD"));
			Assert.Equal(2, server.State.ChatRoomOf(clan).Messages.Count);

			// another's message is tapped to report it
			TestData.Run("click ButtonPositive", "click bg", "click ButtonPositive");
			TestData.RunUntil(() => server.State.Reports.Count > 0);
			Assert.Equal((me.Id, (ulong)message["id"]), server.State.Reports.Single());
			// the event button opens the clan's event's multi quests; leaving the lobby closes its chat (a chat closed by the server
			// later would ask to reconnect in the next test)
			Assert.Contains("label titleLabel: 竜王祭・討伐", TestData.Run("click EventButton", "show"));
		}
	}
}
