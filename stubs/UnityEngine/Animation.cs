// Engine stand-in (not the real engine): the legacy Animation component, its states and clips.
// Nothing is sampled: a state only keeps its clock, and a clip "plays" for its length in the virtual Time.time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public partial class AnimationClip : Object
	{
		public AnimationClip() { frameRate = 60f; legacy = true; }
		/// <summary>Length in seconds. Settable in the stand-in, since no curves are kept to measure it.</summary>
		public float length { get; set; }
		public float frameRate { get; set; }
		public bool legacy { get; set; }
		public WrapMode wrapMode { get; set; }
		public Bounds localBounds { get; set; }
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0) length = Mathf.Max(length, curve[curve.length - 1].time);
		}
		public void ClearCurves() { length = 0f; }
		public void EnsureQuaternionContinuity() { }
		public void SampleAnimation(GameObject go, float time) { }
	}

	public partial class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }
		public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public static implicit operator bool(TrackedReference r) { return !ReferenceEquals(r, null); }
	}

	/// <summary>
	/// One clip's playback on an Animation. The clock is the virtual Time.time: a state that is playing
	/// has a start time, and its time is (Time.time - start) * speed.
	/// </summary>
	public partial class AnimationState : TrackedReference
	{
		internal Animation owner;
		internal bool playing;
		internal float startTime, pausedTime;
		float speedValue = 1f;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get { return playing; } set { if (value && !playing) { startTime = Time.time - pausedTime / Spd; playing = true; } else if (!value && playing) { pausedTime = time; playing = false; } } }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public int layer { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		float Spd { get { return speedValue == 0f ? 1e-6f : speedValue; } }
		public float speed { get { return speedValue; } set { float t = time; speedValue = value; time = t; } }
		public float time
		{
			get { return playing ? (Time.time - startTime) * speedValue : pausedTime; }
			set { pausedTime = value; startTime = Time.time - value / Spd; }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public void AddMixingTransform(Transform mix) { }
		public void AddMixingTransform(Transform mix, bool recursive) { }
		public void RemoveMixingTransform(Transform mix) { }
		internal WrapMode EffectiveWrap { get { var w = wrapMode != WrapMode.Default ? wrapMode : owner != null ? owner.wrapMode : WrapMode.Default; return w == WrapMode.Default && clip != null ? clip.wrapMode : w; } }
		/// <summary>Still playing: enabled and, unless it loops, not yet past its length.</summary>
		internal bool Running
		{
			get
			{
				if (!playing) return false;
				var w = EffectiveWrap;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
				float t = time;
				return speedValue >= 0f ? t < length : t > 0f;
			}
		}
	}

	/// <summary>
	/// The legacy Animation component. The stand-in keeps the states and their clocks; a clip counts as
	/// playing until its length has passed in Time.time. Queued clips start when the one before them ends.
	/// </summary>
	public partial class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly List<AnimationState> queue = new List<AnimationState>();
		AnimationClip defaultClip;
		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); } }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public Bounds localBounds { get; set; }
		public int GetClipCount() { return states.Count; }

		AnimationState Find(string name) { return name == null ? null : states.Find(s => s.name == name); }

		/// <summary>The state of the named clip. For an unknown name the stand-in hands back a detached state
		/// (no clip, never playing) rather than null, so that setting its time or speed does nothing.</summary>
		public AnimationState this[string name] { get { Advance(); return Find(name) ?? new AnimationState { name = name }; } }

		public void AddClip(AnimationClip clip, string newName) { AddClip(clip, newName, 0, int.MaxValue, false); }
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName, firstFrame, lastFrame, false); }
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
		{
			if (clip == null) return;
			var s = Find(newName);
			if (s == null) { s = new AnimationState { owner = this, name = newName, weight = 1f }; states.Add(s); }
			s.clip = clip;
			if (defaultClip == null) defaultClip = clip;
		}
		public void RemoveClip(string clipName) { var s = Find(clipName); if (s != null) { s.playing = false; states.Remove(s); queue.Remove(s); } }
		public void RemoveClip(AnimationClip clip) { foreach (var s in states.FindAll(x => x.clip == clip)) RemoveClip(s.name); }
		public AnimationClip GetClip(string name) { var s = Find(name); return s != null ? s.clip : null; }

		// Starts queued states once the ones before them have ended (by the virtual clock).
		void Advance()
		{
			while (queue.Count > 0)
			{
				float end = float.NegativeInfinity;
				bool busy = false;
				foreach (var s in states)
				{
					if (!s.playing || queue.Contains(s)) continue;
					if (s.Running) { busy = true; break; }
					end = Mathf.Max(end, s.startTime + s.length / Mathf.Max(Mathf.Abs(s.speed), 1e-6f));
				}
				if (busy) return;
				var next = queue[0];
				queue.RemoveAt(0);
				foreach (var s in states) if (s != next && s.playing && !queue.Contains(s)) s.playing = false;
				next.playing = true;
				next.pausedTime = 0f;
				next.startTime = float.IsNegativeInfinity(end) ? Time.time : Mathf.Min(Time.time, end);
			}
		}

		public bool isPlaying { get { Advance(); return enabled && (queue.Count > 0 || states.Exists(s => s.Running)); } }
		public bool IsPlaying(string name) { Advance(); var s = Find(name); return enabled && s != null && (s.Running || queue.Contains(s)); }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return defaultClip != null && Play(StateOf(defaultClip).name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			var s = Find(animation);
			if (s == null) return false;
			queue.Clear();
			foreach (var o in states) if (o != s) o.playing = false;
			if (!s.playing) { s.playing = true; s.time = s.speed < 0f ? s.length : 0f; }
			else if (!s.Running) s.time = s.speed < 0f ? s.length : 0f;
			return true;
		}
		AnimationState StateOf(AnimationClip c) { var s = states.Find(x => x.clip == c); if (s == null) { AddClip(c, c.name); s = Find(c.name); } return s; }

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public void Blend(string animation) { Play(animation); }
		public void Blend(string animation, float targetWeight) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) { Play(animation); }

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string animation, QueueMode queueMode, PlayMode mode)
		{
			var s = Find(animation);
			if (s == null) return null;
			Advance();
			if (queueMode == QueueMode.PlayNow || !states.Exists(x => x.Running)) { Play(animation, mode); return s; }
			queue.Remove(s);
			queue.Add(s);
			return s;
		}
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return PlayQueued(animation, queue, mode); }

		public void Stop() { queue.Clear(); foreach (var s in states) { s.playing = false; s.pausedTime = 0f; } }
		public void Stop(string name) { var s = Find(name); if (s != null) { queue.Remove(s); s.playing = false; s.pausedTime = 0f; } }
		public void Rewind() { foreach (var s in states) s.time = 0f; }
		public void Rewind(string name) { var s = Find(name); if (s != null) s.time = 0f; }
		public void Sample() { }
		public void SyncLayer(int layer) { }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}

	public partial class GameObject
	{
		/// <summary>Would pose the object as the clip does at the time; nothing is posed in the stand-in.</summary>
		public void SampleAnimation(AnimationClip clip, float time) { }
	}
}
