using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using GameServer;
using Stylish.Socket;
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

	[Fact]
	public void ChatMessageReachesTheOtherMemberAndAnNgWordErrorOnlyTheSender ()
	{
		Engine.Reset ();
		MainThreadTaskRunner.Setup ();
		using (var server = Server.Start (0)) {
			ChatRoom room;
			lock (server.State) {
				room = new ChatRoom { Id = server.State.NextId (), ClanId = 1 };
				room.Tokens [11] = ("token-a", server.State.NowMs + 60000);
				room.Tokens [12] = ("token-b", server.State.NowMs + 60000);
				server.State.ChatRooms.Add (room);
			}
			var host = "127.0.0.1:" + server.Port;
			var a = new ChatSocket (false, host, 11, room.Id, "token-a");
			var b = new ChatSocket (false, host, 12, room.Id, "token-b");
			var got = new List<string> ();
			var errors = new List<string> ();
			var joined = new List<ulong> ();
			foreach (var s in new[] { a, b }) {
				var name = s == a ? "a" : "b";
				s.OnOpen = () => { };
				s.OnClose = () => { };
				s.OnError = e => errors.Add (name + ":" + e.Message);
				s.OnMessageJoinedRoom = m => joined.Add (m.player_id);
				s.OnMessageLeftRoom = m => { };
				s.OnMessageChatMessage = m => got.Add (name + ":" + m.player_id + ":" + m.message);
				s.SetErrorMessageHandler (101, e => errors.Add (name + ":ng"));
			}
			a.Open ();
			Pump (() => joined.Contains (11));
			b.Open ();
			Pump (() => joined.Count == 3);

			a.SendChatRequest ("hello");
			Pump (() => got.Count == 2);
			Assert.Contains ("b:11:hello", got);
			Assert.Contains ("a:11:hello", got);
			Assert.Equal ("hello", room.Messages [0] ["body"]);

			b.SendChatRequest ("an ngword here");
			Pump (() => errors.Count == 1);
			Engine.RunFor (0.2f);
			Assert.Equal (new[] { "b:ng" }, errors);
			Assert.Equal (2, got.Count);

			a.Dispose ();
			b.Dispose ();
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
