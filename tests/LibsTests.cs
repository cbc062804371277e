using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LibsTests
{
	[Fact]
	public void OneShotCharacterMotionCallsBackAtItsEndThenTheUnitReturnsToItsDefaultLoop ()
	{
		Engine.Reset ();
		var unit = SpineUnit.Create ("unit");
		unit.Init (ScriptableObject.CreateInstance<SkeletonDataAsset> ());
		unit.SetDefaultAnimation ("breath");
		int finished = 0;
		Assert.NotNull (unit.SetAnimation ("attack", false, () => finished++));

		Engine.RunFor (0.5f);
		Assert.Equal (0, finished);
		Engine.RunFor (0.6f);
		Assert.Equal (1, finished);
		var current = unit.GetComponent<SkeletonAnimation> ().state.GetCurrent (0);
		Assert.Equal ("breath", current.Animation.Name);
		Assert.True (current.Loop);
		Engine.RunFor (2f);
		Assert.Equal (1, finished);
	}
}
