using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MultiJobsTests
{
	/// <summary>The second player (a seeded player of the server) in the same process: its requests go through the
	/// program's own ApiManager with its token (the OAuth token is the library's one, given back to the first player
	/// after each request), its room through the program's own RoomSocket.</summary>
	sealed class Guest
	{
		readonly Server server;
		readonly MainCtrl main;
		readonly Account account;
		public ulong Id { get { return account.Player.Id; } }
		public RoomSocket Socket;
		public readonly List<BPProtocol> Got = new List<BPProtocol>();

		public Guest(Server server, MainCtrl main, int seeded = 1)
		{
			this.server = server;
			this.main = main;
			account = server.State.Accounts[seeded];
		}

		void SetToken(Account a)
		{
			lock (server.State) main.Model.Api.SetToken(server.State.Encrypt(a.Token + a.Secret), (ulong)a.ExpiresAt);
		}

		/// <summary>Sends a room request as this player and opens the room's socket.</summary>
		public void Enter<T>(BaseCond cond) where T : RoomBodyBase
		{
			T body = null;
			lock (server.State) if (account.Token == null) server.State.NewToken(account);
			SetToken(account);
			main.Model.Api.Request(cond, (ok, handled, response) => body = new MsgPack.ObjectPacker().Unpack<T>(response.Data));
			TestData.RunUntil(() => body != null);
			SetToken(server.State.Accounts[0]);
			Socket = new RoomSocket(body, Id, true);
			Socket.OnProtocol = p => Got.Add(p);
			var open = false;
			Socket.Open(() => open = true, (h, e) => { });
			TestData.RunUntil(() => open && Socket.MemberIds.Contains(Id));
		}

		/// <summary>Fights the battle with its units' attacks until it ends (the battle page of the first player loads and starts the waves);
		/// started runs once the first wave stands.</summary>
		public void Fight(Action started = null)
		{
			TestData.RunUntil(() => Got.OfType<BPStartedBattle>().Any());
			Socket.Send(new BPCompleted(Id, 100, BPCompletedStatus.Completed));
			HashSet<ulong> ours;
			lock (server.State) ours = new HashSet<ulong>(server.State.FindPlayer(Id)["player_units"].Select(u => u.U("id")));
			var until = DateTime.UtcNow.AddSeconds(60);
			while (!Got.OfType<BPBattleResult>().Any() && DateTime.UtcNow < until)
			{
				var wave = Got.OfType<BPStartedWave>().LastOrDefault();
				if (wave != null && started != null) { started(); started = null; }
				if (wave != null)
					foreach (var u in wave.units.Where(u => ours.Contains(u.id)))
						Socket.Send(new BPUseSkill(u.id, (ulong)SoldierSkillInfo.SkillType.Attack, null));
				Engine.RunFor(0.5f);
				System.Threading.Thread.Sleep(5);
			}
		}
	}

	static Room Room(Server server) { lock (server.State) return server.State.Rooms.Single(); }

	/// <summary>Closes the server, so that the page holding the room's socket shows its dialog in this test, not in a later one.</summary>
	static void Close(Server server)
	{
		server.Dispose();
		TestData.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIDialogBase>().Length > 0);
	}

	[Fact]
	public void OwnerCreatesARoomInvitesOverLineAndFightsWithASecondPlayerToTheResult()
	{
		using (var server = Server.Start(0))
		{
			var main = TestData.StartAtHome(server, "multi");
			Assert.Contains("button createRoomButton", TestData.Run("event change_page multi_room_type_select", "show"));
			Assert.Contains("label titleLabel: 竜の巣・前哨", TestData.Run("click createRoomButton", "show"));
			Assert.Contains("button lineButton", TestData.Run("click baseCell(Clone)", "show"));
			// the invitation goes to LINE (its text is a localized format: no dictionary ships, so the key stands for it)
			TestData.Run("click lineButton");
			Assert.StartsWith("http://line.me/R/msg/text/?", Engine.LastOpenedUrl);
			TestData.Run("click formRoomButton", "click enterButton");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl) && main.IsNoLock());
			var room = Room(server);
			Assert.Equal(new[] { main.Model.User.Player.Id() }, room.Members);
			Assert.Equal(1UL, room.Target);

			var guest = new Guest(server, main);
			guest.Enter<RoomsJoinBody>(new RoomsJoinCond(room.Id));
			var quitter = new Guest(server, main, 2);
			quitter.Enter<RoomsJoinBody>(new RoomsJoinCond(room.Id));
			TestData.RunUntil(() => TestData.Run("show").Contains("ボットC"));
			Assert.Contains("ボットA DIC_MULTI_LOBBY_LEADER DIC_MULTI_LOBBY_READY\\nDIC_COMMON_STATUS_RANK_FORMAT1 1 ボットB DIC_MULTI_LOBBY_READY", TestData.Run("show"));

			TestData.Run("click startButton");
			TestData.RunUntil(() => quitter.Got.OfType<BPStartedBattle>().Any());
			quitter.Socket.Send(new BPCompleted(quitter.Id, 100, BPCompletedStatus.Completed));
			// in the battle a member's chat shows on the owner's page, and the owner's own as the room sends it back; a member
			// retires (the others are told) and the rest fight on to their result
			guest.Fight(() =>
			{
				quitter.Socket.Send(new BPChat(quitter.Id, "よろしく"));
				TestData.RunUntil(() => TestData.Run("show").Contains("label label: よろしく"));
				Assert.Contains("label label: よろしく", TestData.Run("show"));
				TestData.Run("type chatInput いくぞ", "click sendButton");
				TestData.RunUntil(() => TestData.Run("show").Contains("textLabel: いくぞ"));
				Assert.Contains("textLabel: いくぞ", TestData.Run("show"));
				quitter.Socket.Send(new BPRetire());
				TestData.RunUntil(() => TestData.Run("show").Contains("textLabel: DIC_BATTLE_RETIRE_RETIRED_ANY_PLAYER_MESSAGE"));
				Assert.Contains("textLabel: DIC_BATTLE_RETIRE_RETIRED_ANY_PLAYER_MESSAGE", TestData.Run("show"));
			});
			TestData.RunUntil(() => TestData.Run("show").Contains("UIPageBattleResultRoot"));
			Assert.Equal(typeof(BattleResultCtrl), main.ActiveCtrlType);
			var battle = room.Battle;
			Assert.True(battle.Cleared);
			Assert.Equal(new[] { main.Model.User.Player.Id(), guest.Id, quitter.Id }, battle.PlayerIds);

			// the result leads back to the reopened room (the other player offered to follow on the way); the cleared quest
			// opened the next one: the owner picks it from the lobby's list and names the room, and the member is told each time
			Assert.Contains("button followButton", TestData.Run("click nextButton", "show"));
			TestData.Run("click okButton");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl) && main.IsNoLock());
			TestData.RunUntil(() => TestData.Run("show").Contains("ボットB"));
			Assert.Contains("ボットB", TestData.Run("show"));
			Assert.DoesNotContain("ボットC", TestData.Run("show"));
			var changed = false;
			guest.Socket.OnChangedRoomInfo = () => changed = true;
			var other = main.Model.Quest.GetNormalMultiQuestInfos().Single(q => q.id != room.QuestId);
			Assert.Contains("button " + other.title, TestData.Run("click questPopupList", "show"));
			Assert.Contains("label questTitleLabel: " + other.title, TestData.Run("click " + other.title, "show"));
			TestData.RunUntil(() => changed);
			Assert.True(changed);
			Assert.Equal(other.id, room.QuestId);
			changed = false;
			// an empty name is refused: the ok button is disabled and a tap on it does nothing
			var dialog = TestData.Run("click roomTitleButton", "type nameInput", "show");
			Assert.Contains("label errorLabel: DIC_ROOM_NAME_INPUT_DIALOG_ERROR_MESSAGE_EMPTY", dialog);
			Assert.Contains("button okButton (disabled)", dialog);
			Assert.Contains("UIDialogInputMultiRoomName", TestData.Run("click okButton", "show"));
			TestData.Run("type nameInput 竜狩り", "click okButton");
			Assert.Contains("label roomTitleLabel: 竜狩り", TestData.Run("show"));
			TestData.RunUntil(() => changed);
			Assert.True(changed);
			Assert.Equal("竜狩り", room.Title);

			// a second battle, whose enemies' blow fells a unit: the member retires, the owner's party falls, and giving up
			// goes back to the lobby (the retired member's units are out)
			lock (server.State)
				foreach (List<object> waves in server.State.BattleData.Values)
					foreach (Dictionary<string, object> wave in waves)
						foreach (Dictionary<string, object> enemy in (List<object>)wave["enemies"])
							enemy["level"] = 1000L;
			guest.Socket.Send(new BPCompleted(guest.Id, 0, BPCompletedStatus.RoomLobbyAllReady));
			TestData.RunUntil(() => TestData.Run("show").Contains("ボットB DIC_MULTI_LOBBY_READY"));
			TestData.Run("click startButton");
			TestData.RunUntil(() => guest.Got.OfType<BPStartedBattle>().Count() == 2);
			guest.Socket.Send(new BPCompleted(guest.Id, 100, BPCompletedStatus.Completed));
			TestData.RunUntil(() => TestData.Run("show").Contains("pointLabel: 100"));
			guest.Socket.Send(new BPRetire());
			TestData.RunUntil(() => TestData.Run("show").Contains("textLabel: DIC_BATTLE_RETIRE_RETIRED_ANY_PLAYER_MESSAGE"));
			for (var cell = 1; !TestData.Run("show").Contains("giveupButton") && cell <= 3; cell++)
				TestData.Run("click main1SkillButton#" + cell, "wait 2");
			TestData.Run("click giveupButton");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl) && main.IsNoLock());
			Assert.Equal(typeof(MultiRoomLobbyCtrl), main.ActiveCtrlType);
			Assert.False(room.Battle.Cleared);
			Close(server);
		}
	}

	[Fact]
	public void OwnersConnectionDropsMidBattleItJoinsAgainAndTheResultLeadsBackToTheLobby()
	{
		using (var server = Server.Start(0))
		{
			lock (server.State)
				foreach (List<object> waves in server.State.BattleData.Values)
					foreach (Dictionary<string, object> wave in waves)
						foreach (Dictionary<string, object> enemy in (List<object>)wave["enemies"])
							enemy["max_hp"] = 1L;
			var main = TestData.StartAtHome(server, "multi-reconnect");
			TestData.Run("event change_page multi_room_type_select", "click createRoomButton", "click baseCell(Clone)", "click formRoomButton", "click enterButton");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl) && main.IsNoLock());
			var room = Room(server);
			TestData.Run("click startButton");
			TestData.RunUntil(() => TestData.Run("show").Contains("pointLabel: 100"));
			// the connection drops in the battle: the page joins the room again on a new socket and fights on to the result
			var sessions = server.Http.WebSocketServices["/rooms/" + room.Id].Sessions;
			var dropped = sessions.IDs.Single();
			sessions.CloseSession(dropped);
			TestData.RunUntil(() => sessions.Count == 1 && sessions.IDs.Single() != dropped);
			for (var n = 0; n < 60 && !TestData.Run("show").Contains("nextButton"); n++)
				TestData.Run("click main" + (n % 2 + 1) + "SkillButton#" + (n / 2 % 3 + 1), "wait 2");
			Assert.True(room.Battle.Cleared);
			TestData.Run("click nextButton");
			TestData.RunUntil(() => main.ActiveCtrlType != typeof(BattleResultCtrl) && main.IsNoLock());
			Assert.Equal(typeof(MultiRoomLobbyCtrl), main.ActiveCtrlType);
			Close(server);
		}
	}

	[Fact]
	public void PlayerSearchesARoomIsRefusedWhileItIsFullThenJoinsAndTogglesReady()
	{
		using (var server = Server.Start(0))
		{
			var main = TestData.StartAtHome(server, "multi");
			var owner = new Guest(server, main);
			owner.Enter<RoomsMultiBody>(new RoomsMultiCond("ひろば", (ulong)MultiRoomTargetRoomType.Everyone, main.Model.Quest.GetNormalMultiQuestInfos()[0].id));
			var room = Room(server);
			TestData.Run("event change_page multi_room_type_select", "click roomSearchButton");
			TestData.RunUntil(() => TestData.Run("show").Contains("label roomNameLabel: ひろば"));
			Assert.Contains("button baseCell(Clone)", TestData.Run("show"));

			// the places are taken before the tap: rooms/{id}/join answers 7000 (full) and the page says so, then searches again
			var takers = new List<ulong>();
			lock (server.State) while (room.Members.Count < GameServer.Room.Capacity) { takers.Add(server.State.NextId()); room.Members.Add(takers.Last()); }
			Assert.Contains("label messageLabelBase(Clone): DIC_MULTI_ERROR_DIALOG_JOIN_ROOM_FULL_HOUSE_MESSAGE", TestData.Run("click baseCell(Clone)", "click enterButton", "show"));
			lock (server.State) room.Members.RemoveAll(takers.Contains);
			TestData.Run("click ButtonPositive");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomSearchCtrl) && TestData.Run("show").Contains("button baseCell(Clone)"));

			TestData.Run("click baseCell(Clone)", "click enterButton");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl) && main.IsNoLock() && owner.Socket.MemberIds.Length == 2);
			Assert.Equal(new[] { owner.Id, main.Model.User.Player.Id() }, room.Members);
			// a member who joins is counted ready (the room's status tells it so); the ready button takes it back
			TestData.RunUntil(() => TestData.Run("show").Contains("label readyButtonLabel: DIC_MULTI_LOBBY_BUTTON_CANCEL_READY"));
			Assert.Contains("label readyButtonLabel: DIC_MULTI_LOBBY_BUTTON_CANCEL_READY", TestData.Run("show"));
			Assert.Contains("label readyButtonLabel: DIC_MULTI_LOBBY_BUTTON_READY", TestData.Run("click readyButton", "show"));
			TestData.RunUntil(() => !owner.Socket.IsAllPlayersReady);
			Assert.Equal(BPCompletedStatus.RoomLobbyNotReady, owner.Socket.CompletedStatusAtPlayerId(main.Model.User.Player.Id()));
			// leaving the lobby leaves the room: the owner sees the member go
			TestData.Run("event change_page multi_room_type_select");
			TestData.RunUntil(() => owner.Socket.MemberIds.Length == 1);
			Assert.Equal(new[] { owner.Id }, owner.Socket.MemberIds);
			owner.Socket.Close();
		}
	}

	[Fact]
	public void InviteUrlOpensAPrivateRoomThatTheInvitedPlayerJoinsWithTheSameKey()
	{
		using (var server = Server.Start(0))
		{
			var main = TestData.StartAtHome(server, "multi");
			var quest = main.Model.Quest.GetNormalMultiQuestInfos()[0].id;
			TestData.Run("url " + main.Model.AppConfig.UrlScheme + "://page/multi_invite?qid=" + quest + "&key=0123abcd");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiPartySelectCtrl) && main.IsNoLock());
			TestData.Run("click enterButton");
			TestData.RunUntil(() => main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl) && main.IsNoLock());
			var room = Room(server);
			Assert.Equal(("0123abcd", 3UL, quest), (room.PassCode, room.Target, room.QuestId));

			var guest = new Guest(server, main);
			guest.Enter<RoomsPrivateJoinBody>(new RoomsPrivateJoinCond(quest, "0123abcd"));
			TestData.RunUntil(() => TestData.Run("show").Contains("ボットB"));
			Assert.Equal(new[] { main.Model.User.Player.Id(), guest.Id }, Room(server).Members);
			Close(server);
		}
	}
}
