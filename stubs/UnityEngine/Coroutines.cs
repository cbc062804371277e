// Engine stand-in (not the real engine): yield instructions, coroutines and Invoke, run on virtual time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class YieldInstruction { }
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed partial class WaitForEndOfFrame : YieldInstruction { }
	public sealed partial class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>Waits while keepWaiting is true (checked once a frame).</summary>
	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>An operation that finishes later; a coroutine yielding it waits until isDone.</summary>
	public partial class AsyncOperation : YieldInstruction
	{
		bool m_done;
		int m_doneFrame = int.MaxValue;
		public AsyncOperation() { }
		protected internal AsyncOperation(bool done) { m_done = done; }
		public virtual bool isDone { get { return m_done || Time.frameCount >= m_doneFrame; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 in this stub, unlike Unity, which reports values in
		/// between while the operation runs.
		/// </summary>
		public virtual float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
		/// <summary>
		/// This flag is stored but never read here, unlike Unity, where setting it false holds a
		/// scene load at 0.9 progress until it is set back to true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>Marks the operation finished (for stand-ins deriving from it).</summary>
		protected internal void Complete() { m_done = true; }
		internal void CompleteAfterFrames(int frames) { m_doneFrame = Time.frameCount + frames; }
	}
	public partial class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return isDone ? m_asset : null; } }
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Time, EndOfFrame, Async, Custom, Child }
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
		internal bool m_done;
		internal Wait m_wait;
		internal int m_readyFrame;
		internal double m_resumeAt;
		internal AsyncOperation m_async;
		internal CustomYieldInstruction m_custom;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

	public partial class MonoBehaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = null;
			for (var t = GetType(); t != null && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == methodName && mi.GetParameters().Length == (value == null ? 0 : 1)) { m = mi; break; }
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e;
			try { e = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator; }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, this); return null; }
			return e == null ? null : Coroutines.Start(this, e, methodName);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutines.Stop(c => c.m_owner == this && c.m_routine == routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(c => c.m_owner == this && c.m_method == methodName); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }

		public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Coroutines.s_invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Coroutines.s_invokes.RemoveAll(i => i.owner == this && i.name == methodName); }
		public bool IsInvoking() { return Coroutines.s_invokes.Exists(i => i.owner == this); }
		public bool IsInvoking(string methodName) { return Coroutines.s_invokes.Exists(i => i.owner == this && i.name == methodName); }
	}

	/// <summary>The coroutine and Invoke scheduler, driven by Engine.Step.</summary>
	static class Coroutines
	{
		internal sealed class InvokeEntry { public MonoBehaviour owner; public string name; public double at; public float rate; }
		internal static readonly List<Coroutine> s_running = new List<Coroutine>();
		internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		const double Eps = 1e-6;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var co = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
			if (routine == null) { co.m_done = true; return co; }
			if (owner == null || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner != null ? owner.name : "?") + "' is inactive!");
				co.m_done = true;
				return co;
			}
			s_running.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			if (co.m_done) return;
			object y;
			try
			{
				if (!co.m_routine.MoveNext()) { Finish(co); return; }
				y = co.m_routine.Current;
			}
			catch (Exception e) { Debug.LogException(e, co.m_owner); Finish(co); return; }
			if (co.m_done) return; // stopped from inside
			// Every yield not matched below, WaitForFixedUpdate included, resumes on the next
			// frame here, unlike Unity, which resumes a WaitForFixedUpdate after the next physics
			// step.
			co.m_wait = Coroutine.Wait.Frame;
			co.m_readyFrame = Time.frameCount + 1;
			if (y is WaitForSeconds) { co.m_wait = Coroutine.Wait.Time; co.m_resumeAt = Time.s_time + ((WaitForSeconds)y).m_seconds; }
			else if (y is WaitForEndOfFrame) co.m_wait = Coroutine.Wait.EndOfFrame;
			else if (y is Coroutine) { var c = (Coroutine)y; if (!c.m_done) { co.m_wait = Coroutine.Wait.Child; c.m_waiters.Add(co); } }
			else if (y is AsyncOperation) { co.m_wait = Coroutine.Wait.Async; co.m_async = (AsyncOperation)y; }
			else if (y is CustomYieldInstruction) { co.m_wait = Coroutine.Wait.Custom; co.m_custom = (CustomYieldInstruction)y; }
			else if (y is IEnumerator)
			{
				var c = Start(co.m_owner, (IEnumerator)y, null);
				if (!c.m_done && !co.m_done) { co.m_wait = Coroutine.Wait.Child; c.m_waiters.Add(co); }
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			ResumeWaiters(co);
		}
		static void ResumeWaiters(Coroutine co)
		{
			var w = co.m_waiters.ToArray();
			co.m_waiters.Clear();
			foreach (var p in w) if (!p.m_done && p.m_wait == Coroutine.Wait.Child) Advance(p);
		}

		internal static void Stop(Predicate<Coroutine> match)
		{
			var stopped = s_running.FindAll(c => !c.m_done && match(c));
			foreach (var c in stopped) c.m_done = true;
			foreach (var c in stopped) ResumeWaiters(c);
		}
		internal static void StopAll(MonoBehaviour owner) { Stop(c => ReferenceEquals(c.m_owner, owner)); }

		static bool Ready(Coroutine co)
		{
			switch (co.m_wait)
			{
				case Coroutine.Wait.Frame: return Time.frameCount >= co.m_readyFrame;
				case Coroutine.Wait.Time: return Time.s_time >= co.m_resumeAt - Eps;
				case Coroutine.Wait.Async: return co.m_async.isDone;
				case Coroutine.Wait.Custom: return !co.m_custom.keepWaiting;
				default: return false;
			}
		}

		/// <summary>Resumes every coroutine whose wait is over (after Update).</summary>
		internal static void Tick()
		{
			foreach (var co in s_running.ToArray())
			{
				if (co.m_done) continue;
				if (co.m_owner == null) { co.m_done = true; continue; }
				bool ready;
				try { ready = Ready(co); }
				catch (Exception e) { Debug.LogException(e, co.m_owner); Finish(co); continue; }
				if (ready) Advance(co);
			}
			s_running.RemoveAll(c => c.m_done);
		}
		internal static void EndOfFrame()
		{
			foreach (var co in s_running.ToArray())
				if (!co.m_done && co.m_wait == Coroutine.Wait.EndOfFrame && co.m_owner != null) Advance(co);
			s_running.RemoveAll(c => c.m_done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, name = name, at = Time.s_time + Math.Max(0f, time), rate = rate });
		}
		internal static void TickInvokes()
		{
			foreach (var i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i) || Time.s_time < i.at - Eps) continue;
				if (i.owner == null) { s_invokes.Remove(i); continue; }
				if (i.rate < 0) s_invokes.Remove(i);
				else i.at = Math.Max(i.at + i.rate, Time.s_time + (i.rate > 0 ? 0 : Time.s_delta));
				var m = Life.Find(i.owner.GetType(), i.name);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
				else Life.Invoke(m, i.owner, null);
			}
		}

		/// <summary>True when something is pending that idleness must wait for.</summary>
		internal static bool Busy(double horizon)
		{
			foreach (var co in s_running)
			{
				if (co.m_done) continue;
				if (co.m_wait == Coroutine.Wait.Time && co.m_resumeAt <= Time.s_time + horizon) return true;
				if (co.m_wait == Coroutine.Wait.Async || co.m_wait == Coroutine.Wait.Custom || co.m_wait == Coroutine.Wait.EndOfFrame) return true;
			}
			foreach (var i in s_invokes) if (i.rate < 0 && i.at <= Time.s_time + horizon) return true;
			return false;
		}
		internal static void Clear() { s_running.Clear(); s_invokes.Clear(); }
	}
}
