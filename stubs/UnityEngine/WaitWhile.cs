// Engine stand-in (not the real engine): WaitWhile, used by the outside-library stand-ins to keep the engine busy while they play.
using System;

namespace UnityEngine
{
	/// <summary>Waits while the predicate is true (checked once a frame).</summary>
	public sealed partial class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}
}
