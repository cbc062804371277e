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
}
