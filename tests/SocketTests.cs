using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using Stylish.Socket;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SocketTests
{
	/// <summary>Runs frames (main-thread tasks included) until done() or 10 s of real time.</summary>
	static void Pump (Func<bool> done)
	{
		var watch = Stopwatch.StartNew ();
		while (!done () && watch.Elapsed.TotalSeconds < 10) {
			Engine.Step ();
			Thread.Sleep (1);
		}
		Assert.True (done (), "timed out");
	}

	/// <summary>A data folder with the settings pointing at the server and an empty database (the server is told the
	/// client holds the current master data).</summary>
	static void DataFolder (Server server)
	{
		Engine.Reset ();
		MainThreadTaskRunner.Setup ();
		var root = Path.Combine (Path.GetTempPath (), "sockets-" + Guid.NewGuid ().ToString ("N"));
		var assets = Path.Combine (root, "assets");
		Directory.CreateDirectory (assets);
		var host = "127.0.0.1:" + server.Port;
		File.WriteAllText (Path.Combine (assets, "AppConfig.json"), System.Text.Json.JsonSerializer.Serialize (new Dictionary<string, object> {
			{ "ApiServerHostName", host }, { "ApiServerCanUseSsl", false }, { "EncryptSecretKey", server.State.EncryptSecretKey },
			{ "ConsumerKey", server.State.ConsumerKey }, { "ConsumerSecret", server.State.ConsumerSecret }, { "ChatServerHostName", host },
			{ "ChatServerCanUseSsl", false }, { "EncryptedAssetBundleSecretKey", "StandInBundleKey" },
		}));
		Engine.SetPaths (root, assets);
		SQLiteKit.StandIn.SQLiteKitHost.CreateDatabase (SQLiteConf.OriginalFilePath,
			File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "StreamingAssets", "schema.sql")), SQLiteConf.CryptoKey);
		DataBaseManager.Reset ();
		EntityCache.RemoveAllEntity ();
		if (File.Exists (SQLiteConf.EditableFilePath))
			File.Delete (SQLiteConf.EditableFilePath);
		lock (server.State) server.State.MasterDataVersion = 0;
	}

	/// <summary>One player's program: its GameModel, signed in with a token of a new account, its player initialized and loaded.</summary>
	sealed class Client
	{
		public GameModel Model = new GameModel ();
		public ulong Id;
		string blob;
		ulong expires;

		public Client (Server server, string uuid)
		{
			lock (server.State) {
				var account = server.State.Register (uuid);
				blob = server.State.NewToken (account);
				expires = (ulong)account.ExpiresAt;
				Id = account.Player.Id;
			}
			Model.Init (new BundleMng (new GameObject ("bundles").AddComponent<MainThreadTaskRunner> ()), e => e, e => false);
			var done = false;
			Use ();
			Model.User.StartPlayersInitialize (() => done = true, h => Assert.Fail ("initialize"));
			Pump (() => done);
			// players/self is not read: its units need master data that this empty database lacks.
			lock (server.State) Model.User.SetPlayer (new MsgPack.ObjectPacker ().Unpack<Players> (Server.Pack (server.State.FindPlayer (Id).Player)));
		}

		/// <summary>The OAuth token is the library's one: set it before this client's requests.</summary>
		public GameModel Use ()
		{
			Model.Api.SetToken (blob, expires);
			return Model;
		}
	}

	static RoomSocket Opened (Action<Action<RoomSocket>> request)
	{
		RoomSocket socket = null;
		request (s => socket = s);
		Pump (() => socket != null);
		Assert.True (socket.IsOpen);
		return socket;
	}

	[Fact]
	public void SoloBattleIsFoughtWithSkillsUntilTheEnemiesFallAndTheResultIsReadBack ()
	{
		using (var server = Server.Start (0)) {
			DataFolder (server);
			var me = new Client (server, "solo");
			var socket = Opened (done => me.Use ().Quest.RequestRoomsSolo (2, 0, done, (h, e) => Assert.Fail (e.Message), () => Assert.Fail ("not released")));
			var got = new List<BPProtocol> ();
			var results = new List<BPUseSkillResult> ();
			socket.OnProtocol = p => got.Add (p);
			socket.OnUseSkillResult = r => results.Add (r);

			socket.Send (new BPStartBattle ());
			Pump (() => got.OfType<BPStartedBattle> ().Any ());
			var battleId = got.OfType<BPStartedBattle> ().Single ().battle_id;
			Assert.Equal (new[] { me.Id }, socket.MemberIds);
			socket.Send (new BPCompleted (me.Id, 100, BPCompletedStatus.Completed));
			Pump (() => got.OfType<BPReady> ().Any ());
			Assert.Equal (BPCompletedStatus.Completed, got.OfType<BPCompleted> ().Single ().CompletedStatus);

			var ours = new HashSet<ulong> ();
			lock (server.State) foreach (var u in server.State.FindPlayer (me.Id) ["player_units"]) ours.Add (u.U ("id"));
			var waves = 0;
			while (!got.OfType<BPBattleResult> ().Any ()) {
				socket.Send (new BPStartWave ());
				Pump (() => got.OfType<BPStartedWave> ().Count () > waves);
				var wave = got.OfType<BPStartedWave> ().Last ();
				waves++;
				Assert.Equal ((ulong)waves, wave.number);
				var trigger = wave.units.First (u => ours.Contains (u.id)).id;
				var enemies = wave.units.Where (u => !ours.Contains (u.id)).ToDictionary (u => u.id, u => u.hp);
				while (enemies.Values.Any (hp => hp > 0)) {
					var before = got.Count;
					socket.Send (new BPUseSkill (trigger, (ulong)SoldierSkillInfo.SkillType.Attack, null));
					Pump (() => got.Skip (before).OfType<BPBattleStateChanged> ().Any (c => c.trigger.id == trigger));
					Assert.True (results.Last ().IsSuccess);
					var hit = got.Skip (before).OfType<BPBattleStateChanged> ().First (c => c.trigger.id == trigger);
					Assert.True (hit.TotalDamage > 0);
					var target = hit.targets [0];
					enemies [target.id] = target.hp;
					// A living enemy strikes back before the next skill.
					if (target.hp > 0)
						Pump (() => got.Skip (before).OfType<BPBattleStateChanged> ().Any (c => c.trigger.id == target.id));
				}
				Pump (() => got.OfType<BPEndWave> ().Count () == waves || got.OfType<BPBattleResult> ().Any ());
			}
			Assert.Equal (2, waves);

			// Read as BattleModel.RequestBattleResult reads it (its summary needs the party's units from master data).
			RoomsBattleResultBody.Body result = null;
			me.Use ().Api.Request (new BattleResultCond (battleId), (ok, handled, response) => result = new MsgPack.ObjectPacker ().Unpack<RoomsBattleResultBody.Body> (response.Data));
			Pump (() => result != null);
			Assert.Equal (1UL, result.result);
			Assert.True (result.get_gold > 0);
			Assert.Equal (me.Model.User.Player.Gold () + result.get_gold, result.player.Gold ());
			socket.Close ();
		}
	}

	[Fact]
	public void TwoPlayersInAMultiRoomSeeEachOtherJoinGetReadyAndLeave ()
	{
		using (var server = Server.Start (0)) {
			DataFolder (server);
			var a = new Client (server, "owner");
			var b = new Client (server, "guest");
			var owner = Opened (done => a.Use ().Quest.RequestRoomsMulti (2, "room", MultiRoomTargetRoomType.Everyone, done, (h, e) => Assert.Fail (e.ToString ()), () => Assert.Fail ("not released")));
			var joined = new List<ulong> ();
			var left = new List<ulong> ();
			owner.OnJoinedRoom = j => joined.Add (j.player_id);
			owner.OnLeftRoom = l => left.Add (l.player_id);
			Pump (() => joined.Count == 1);
			var guest = Opened (done => b.Use ().Quest.RequestRoomsJoin (owner.Id, done, (h, e) => Assert.Fail (e.ToString ())));
			Pump (() => joined.Count == 2 && guest.MemberIds.Length == 2);
			Assert.Equal (new[] { a.Id, b.Id }, owner.MemberIds);

			guest.Send (new BPCompleted (b.Id, 0, BPCompletedStatus.RoomLobbyNotReady));
			Pump (() => owner.CompletedStatusAtPlayerId (b.Id) == BPCompletedStatus.RoomLobbyNotReady);
			Assert.False (owner.IsAllPlayersReady);
			guest.Send (new BPCompleted (b.Id, 0, BPCompletedStatus.RoomLobbyAllReady));
			Pump (() => owner.IsAllPlayersReady && guest.IsAllPlayersReady);

			guest.Close ();
			Pump (() => left.Count == 1);
			Assert.Equal (new[] { a.Id }, owner.MemberIds);
			owner.Close ();
		}
	}

	[Fact]
	public void ChatMessageReachesTheOtherMemberAndAnNgWordErrorOnlyTheSender ()
	{
		using (var server = Server.Start (0)) {
			DataFolder (server);
			var a = new Client (server, "a");
			var b = new Client (server, "b");
			ulong clanId;
			lock (server.State) {
				clanId = server.State.NextId ();
				var clan = new Clan { Row = new Dictionary<string, object> { ["id"] = clanId, ["owner_player_id"] = a.Id } };
				clan.Members.AddRange (new[] { a.Id, b.Id });
				server.State.Clans.Add (clan);
				// The client asks for the messages of the room by the id it joined with: the clan's.
				server.State.ChatRooms.Add (new ChatRoom { Id = clanId, ClanId = clanId });
			}
			var got = new List<string> ();
			var ng = new List<string> ();
			foreach (var c in new[] { a, b }) {
				var name = c == a ? "a" : "b";
				var chat = c.Model.Clan.Chat;
				chat.RoomId = clanId;
				chat.OnMessage = m => got.Add (name + ":" + m.Body + (m.MySelf ? ":mine" : ""));
				chat.OnErrorContainsNgWord = () => ng.Add (name);
				var connected = false;
				c.Use ();
				chat.Connect (() => connected = true, e => Assert.Fail (e.ToString ()));
				Pump (() => connected);
				Assert.Equal (ChatModel.States.Connected, chat.State);
			}

			a.Use ().Clan.Chat.Send ("hello");
			Pump (() => got.Count == 2);
			Assert.Contains ("b:hello", got);
			Assert.Contains ("a:hello:mine", got);

			b.Use ().Clan.Chat.Send ("an ngword here");
			Pump (() => ng.Count == 1);
			Engine.RunFor (0.2f);
			Assert.Equal (new[] { "b" }, ng);
			Assert.Equal (2, got.Count);
		}
	}

	[Fact]
	public void ChatSocketWithAWrongTokenIsClosed ()
	{
		Engine.Reset ();
		MainThreadTaskRunner.Setup ();
		using (var server = Server.Start (0)) {
			ChatRoom room;
			lock (server.State) {
				room = new ChatRoom { Id = server.State.NextId (), ClanId = 1 };
				room.Tokens [11] = ("token-a", server.State.NowMs + 60000);
				server.State.ChatRooms.Add (room);
			}
			var closed = false;
			var joined = false;
			var s = new ChatSocket (false, "127.0.0.1:" + server.Port, 11, room.Id, "wrong");
			s.OnOpen = () => { };
			s.OnClose = () => closed = true;
			s.OnError = e => { };
			s.OnMessageJoinedRoom = m => joined = true;
			s.Open ();
			Pump (() => closed);
			Assert.False (joined);
		}
	}
}
