using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.StandIn;
using Xunit;

public class MainThreadTaskRunnerTests
{
	[Fact]
	public void WorkQueuedOnAnotherThreadRunsOnTheMainThreadInTheNextFrameInOrder ()
	{
		Engine.Reset ();
		MainThreadTaskRunner.Setup ();
		var mainThread = Environment.CurrentManagedThreadId;
		var ran = new List<string> ();
		var worker = new Thread (() => {
			new MainThreadTask<string, int> ((s, id) => ran.Add (s + id), "a", Environment.CurrentManagedThreadId == mainThread ? 0 : 1).Start ();
			// a task that throws doesn't take the rest of its frame's batch with it
			new MainThreadTask (() => throw new InvalidOperationException ("task")).Start ();
			new MainThreadTask (() => ran.Add ("b" + (Environment.CurrentManagedThreadId == mainThread ? "main" : "worker"))).Start ();
		});
		worker.Start ();
		worker.Join ();
		Assert.Empty (ran);

		Engine.Step ();
		Assert.Equal (new[] { "a1", "bmain" }, ran);
		Engine.Step ();
		Assert.Equal (2, ran.Count);
	}

	[Fact]
	public void WhileTheStartWaitsForALineWorkHandedToTheMainThreadRunsThereWithNoFrame ()
	{
		Engine.Reset ();
		MainThreadTaskRunner.Setup ();
		var mainThread = Environment.CurrentManagedThreadId;
		var ran = new List<string> ();
		var input = new NoLine ();
		// a room socket's message (MainThreadTask) and an HTTP answer (Engine.Post) come while no line has come
		new Thread (() => {
			new MainThreadTask (() => { ran.Add ("socket " + (Environment.CurrentManagedThreadId == mainThread)); input.Ran.Signal (); }).Start ();
			Engine.Post (() => { ran.Add ("http " + (Environment.CurrentManagedThreadId == mainThread)); input.Ran.Signal (); });
		}).Start ();
		Program.Commands (input);
		ran.Sort ();
		Assert.Equal (new[] { "http True", "socket True" }, ran);
		Assert.Equal (0, UnityEngine.Time.frameCount);
	}

	/// <summary>Input whose end comes once both have run (or after 5 s), as a user who types nothing meanwhile.</summary>
	sealed class NoLine : System.IO.TextReader
	{
		public readonly CountdownEvent Ran = new CountdownEvent (2);
		public override string ReadLine () { Ran.Wait (5000); return null; }
	}
}
