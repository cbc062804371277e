// Spine runtime stand-in (not Esoteric Software's spine-csharp): skeleton data, skeleton, and the animation state machine, written from the game's calls.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// Skeleton data. There is no skeleton file to read (the art is a placeholder), so the data is open: a slot, bone,
	/// attachment or animation asked for by name is made on first use; a made animation is blank and lasts DefaultDuration.
	/// </summary>
	public class SkeletonData
	{
		public const float DefaultDuration = 1f;
		public string Name;
		public readonly List<SlotData> Slots = new List<SlotData>();
		public readonly List<BoneData> Bones = new List<BoneData>();
		public readonly List<Animation> Animations = new List<Animation>();
		readonly Dictionary<string, Attachment> attachments = new Dictionary<string, Attachment>();
		/// <summary>Atlas regions by name: an attachment made with a region's name shows that region.</summary>
		public readonly Dictionary<string, AtlasRegion> Regions = new Dictionary<string, AtlasRegion>();

		public int FindSlotIndex(string slotName)
		{
			if (string.IsNullOrEmpty(slotName)) return -1;
			int i = Slots.FindIndex(s => s.Name == slotName);
			if (i >= 0) return i;
			Slots.Add(new SlotData(Slots.Count, slotName));
			return Slots.Count - 1;
		}
		public SlotData FindSlot(string slotName) { int i = FindSlotIndex(slotName); return i < 0 ? null : Slots[i]; }
		public BoneData FindBone(string boneName)
		{
			if (string.IsNullOrEmpty(boneName)) return null;
			var b = Bones.Find(x => x.Name == boneName);
			if (b == null) Bones.Add(b = new BoneData(boneName));
			return b;
		}
		public Animation FindAnimation(string animationName)
		{
			if (string.IsNullOrEmpty(animationName)) return null;
			var a = Animations.Find(x => x.Name == animationName);
			if (a == null) Animations.Add(a = new Animation(animationName, new List<Timeline>(), DefaultDuration));
			return a;
		}
		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			if (slotIndex < 0 || attachmentName == null) return null;
			Attachment a;
			var key = slotIndex + "/" + attachmentName;
			if (!attachments.TryGetValue(key, out a))
			{
				var r = new RegionAttachment(attachmentName) { Path = attachmentName };
				AtlasRegion region;
				if (Regions.TryGetValue(attachmentName, out region)) r.RendererObject = region;
				attachments[key] = a = r;
			}
			return a;
		}
	}

	public class SlotData
	{
		public SlotData(int index, string name) { Index = index; Name = name; }
		public int Index { get; private set; }
		public string Name { get; private set; }
		/// <summary>The attachment shown in the setup pose.</summary>
		public string AttachmentName { get; set; }
	}

	public class BoneData
	{
		public BoneData(string name) { Name = name; }
		public string Name { get; private set; }
		public float X { get; set; }
		public float Y { get; set; }
	}

	public class EventData
	{
		public EventData(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public class Event
	{
		public Event(EventData data) { Data = data; }
		public EventData Data { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }
	}

	public abstract class Attachment
	{
		protected Attachment(string name) { Name = name; }
		public string Name { get; private set; }
	}

	/// <summary>A textured quad: the region's size and place, its UVs and the four corner offsets.</summary>
	public class RegionAttachment : Attachment
	{
		public RegionAttachment(string name) : base(name) { scaleX = scaleY = 1; }
		public string Path { get; set; }
		public object RendererObject { get; set; }
		public float x, y, rotation, scaleX, scaleY, width, height;
		public float regionOffsetX, regionOffsetY, regionWidth, regionHeight, regionOriginalWidth, regionOriginalHeight;
		public readonly float[] UVs = new float[8];
		public readonly float[] Offset = new float[8];

		public void SetUVs(float u, float v, float u2, float v2, bool rotate)
		{
			// corners: bottom left, top left, top right, bottom right
			if (rotate) Fill(UVs, u2, v2, u, v2, u, v, u2, v);
			else Fill(UVs, u, v2, u, v, u2, v, u2, v2);
		}

		/// <summary>Corner offsets from the region size, its trimmed offsets, scale and rotation.</summary>
		public void UpdateOffset()
		{
			float sx = regionOriginalWidth != 0 ? width / regionOriginalWidth * scaleX : 0;
			float sy = regionOriginalHeight != 0 ? height / regionOriginalHeight * scaleY : 0;
			float l = -width / 2 * scaleX + regionOffsetX * sx, b = -height / 2 * scaleY + regionOffsetY * sy;
			float r = l + regionWidth * sx, t = b + regionHeight * sy;
			double rad = rotation * Math.PI / 180;
			float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
			float[] c = { l, b, l, t, r, t, r, b };
			for (int i = 0; i < 8; i += 2)
			{
				Offset[i] = c[i] * cos - c[i + 1] * sin + x;
				Offset[i + 1] = c[i] * sin + c[i + 1] * cos + y;
			}
		}
		static void Fill(float[] a, params float[] v) { Array.Copy(v, a, 8); }
	}

	public interface Timeline { }

	/// <summary>Events keyed at times of an animation.</summary>
	public class EventTimeline : Timeline
	{
		public EventTimeline(int frameCount) { Frames = new float[frameCount]; Events = new Event[frameCount]; }
		public float[] Frames { get; private set; }
		public Event[] Events { get; private set; }
		public void SetFrame(int i, float time, Event e) { Frames[i] = time; Events[i] = e; }
	}

	/// <summary>Attachments shown in one slot, keyed at times of an animation (null name: nothing shown).</summary>
	public class AttachmentTimeline : Timeline
	{
		public AttachmentTimeline(int frameCount) { Frames = new float[frameCount]; AttachmentNames = new string[frameCount]; }
		public int SlotIndex { get; set; }
		public float[] Frames { get; private set; }
		public string[] AttachmentNames { get; private set; }
	}

	public class Animation
	{
		public Animation(string name, List<Timeline> timelines, float duration) { Name = name; Timelines = timelines; Duration = duration; }
		public string Name { get; private set; }
		public List<Timeline> Timelines { get; private set; }
		public float Duration { get; set; }

		/// <summary>Sets the slots' attachments keyed at or before the time.</summary>
		internal void Apply(Skeleton skeleton, float time)
		{
			foreach (var t in Timelines)
			{
				var at = t as AttachmentTimeline;
				if (at == null || at.Frames.Length == 0 || time < at.Frames[0]) continue;
				int i = at.Frames.Length - 1;
				while (at.Frames[i] > time) i--;
				var name = at.AttachmentNames[i];
				skeleton.SlotAt(at.SlotIndex).Attachment = name == null ? null : skeleton.GetAttachment(at.SlotIndex, name);
			}
		}
	}

	public class Bone
	{
		public Bone(BoneData data) { Data = data; X = data.X; Y = data.Y; }
		public BoneData Data { get; private set; }
		public float X { get; set; }
		public float Y { get; set; }
		/// <summary>No bone hierarchy is read, so every bone hangs from the skeleton's origin.</summary>
		public float WorldX { get { return X; } }
		public float WorldY { get { return Y; } }
	}

	public class Slot
	{
		public Slot(SlotData data, Skeleton skeleton) { Data = data; Skeleton = skeleton; R = G = B = A = 1; SetToSetupPose(); }
		public SlotData Data { get; private set; }
		public Skeleton Skeleton { get; private set; }
		public float R { get; set; }
		public float G { get; set; }
		public float B { get; set; }
		public float A { get; set; }
		public Attachment Attachment { get; set; }
		public void SetToSetupPose() { Attachment = Skeleton.GetAttachment(Data.Index, Data.AttachmentName); }
	}

	/// <summary>The posable instance of skeleton data: slots with their attachments, bones, colour.</summary>
	public class Skeleton
	{
		readonly List<Slot> slots = new List<Slot>();
		readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

		public Skeleton(SkeletonData data) { Data = data; R = G = B = A = 1; }
		public SkeletonData Data { get; private set; }
		public float R { get; set; }
		public float G { get; set; }
		public float B { get; set; }
		public float A { get; set; }

		internal Slot SlotAt(int index)
		{
			while (slots.Count <= index) slots.Add(new Slot(Data.Slots[slots.Count], this));
			return slots[index];
		}
		public int FindSlotIndex(string slotName) { return Data.FindSlotIndex(slotName); }
		public Slot FindSlot(string slotName) { int i = FindSlotIndex(slotName); return i < 0 ? null : SlotAt(i); }
		public Bone FindBone(string boneName)
		{
			var data = Data.FindBone(boneName);
			if (data == null) return null;
			Bone b;
			if (!bones.TryGetValue(boneName, out b)) bones[boneName] = b = new Bone(data);
			return b;
		}
		public Attachment GetAttachment(int slotIndex, string attachmentName) { return Data.GetAttachment(slotIndex, attachmentName); }
		public Attachment GetAttachment(string slotName, string attachmentName) { return GetAttachment(FindSlotIndex(slotName), attachmentName); }
		/// <summary>Shows the named attachment in the slot, or nothing for null.</summary>
		public void SetAttachment(string slotName, string attachmentName)
		{
			var slot = FindSlot(slotName);
			if (slot == null) throw new ArgumentException("Slot not found: " + slotName);
			slot.Attachment = attachmentName == null ? null : GetAttachment(slot.Data.Index, attachmentName);
		}
	}

	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
		public SkeletonData SkeletonData { get; private set; }
	}

	/// <summary>One animation on a track: its play time, and the entry queued after it.</summary>
	public class TrackEntry
	{
		internal float lastTime = -1, delay;
		internal AnimationState state;
		public TrackEntry next;
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Time { get; set; }
		public float EndTime { get; set; }
		public float TimeScale { get; set; }
		public event AnimationState.StartEndDelegate Start, End;
		public event AnimationState.CompleteDelegate Complete;
		public event AnimationState.EventDelegate Event;

		internal void OnStart(int track) { if (Start != null) Start(state, track); state.OnStart(track); }
		internal void OnEnd(int track) { if (End != null) End(state, track); state.OnEnd(track); }
		internal void OnComplete(int track, int loops) { if (Complete != null) Complete(state, track, loops); state.OnComplete(track, loops); }
		internal void OnEvent(int track, Event e) { if (Event != null) Event(state, track, e); state.OnEvent(track, e); }
	}

	/// <summary>
	/// Plays animations on tracks over time. A one-shot entry completes at its end time and then ends (its track is
	/// cleared); a looping one completes at each loop; a queued entry starts once its delay has passed on the entry
	/// before it, ending that one. Events keyed in the animation fire as the time passes them.
	/// </summary>
	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public event StartEndDelegate Start, End;
		public event CompleteDelegate Complete;
		public event EventDelegate Event;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data) { Data = data; TimeScale = 1; }
		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; }
		/// <summary>True while an entry that will end by itself, or a queued one, is on a track.</summary>
		public bool HasPending { get { return tracks.Exists(e => e != null && (!e.Loop || e.next != null)); } }

		internal void OnStart(int t) { if (Start != null) Start(this, t); }
		internal void OnEnd(int t) { if (End != null) End(this, t); }
		internal void OnComplete(int t, int n) { if (Complete != null) Complete(this, t, n); }
		internal void OnEvent(int t, Event e) { if (Event != null) Event(this, t, e); }

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		Animation Find(string animationName)
		{
			var a = Data.SkeletonData.FindAnimation(animationName);
			if (a == null) throw new ArgumentException("Animation not found: " + animationName);
			return a;
		}
		TrackEntry NewEntry(Animation animation, bool loop) { return new TrackEntry { state = this, Animation = animation, Loop = loop, EndTime = animation.Duration, TimeScale = 1 }; }

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			var old = tracks[index];
			tracks[index] = entry;
			if (old != null) old.OnEnd(index);
			if (entry != null && tracks[index] == entry) entry.OnStart(index);
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var entry = NewEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return AddAnimation(trackIndex, Find(animationName), loop, delay); }
		/// <summary>Queues after the last entry of the track; a delay of 0 or less counts from that entry's end.</summary>
		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			var entry = NewEntry(animation, loop);
			var last = GetCurrent(trackIndex);
			if (last == null) { SetCurrent(trackIndex, entry); return entry; }
			while (last.next != null) last = last.next;
			last.next = entry;
			entry.delay = delay <= 0 ? delay + last.EndTime : delay;
			return entry;
		}

		public void ClearTrack(int trackIndex) { if (GetCurrent(trackIndex) != null) SetCurrent(trackIndex, null); }
		public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				var e = tracks[i];
				if (e == null) continue;
				float from = e.lastTime, to = e.Time + delta * e.TimeScale;
				e.Time = to;
				e.lastTime = to;
				float end = e.EndTime;
				// events keyed in the passed span, loop by loop
				foreach (var t in e.Animation.Timelines)
				{
					var et = t as EventTimeline;
					if (et == null) continue;
					int lastLoop = e.Loop && end > 0 ? (int)(to / end) : 0;
					for (int loop = e.Loop && end > 0 ? Math.Max(0, (int)(from / end)) : 0; loop <= lastLoop; loop++)
						for (int k = 0; k < et.Frames.Length; k++)
						{
							float at = loop * end + et.Frames[k];
							if (at > from && at <= to && (e.Loop || at <= end) && tracks[i] == e) e.OnEvent(i, et.Events[k]);
						}
				}
				if (tracks[i] != e) continue;
				if (end > 0 && (e.Loop ? (int)(to / end) > (int)Math.Max(0, from / end) : from < end && to >= end))
					e.OnComplete(i, end > 0 ? (int)(to / end) : 1);
				if (tracks[i] != e) continue;
				if (e.next != null && e.Time >= e.next.delay)
				{
					var n = e.next;
					n.Time = e.Time - n.delay;
					n.lastTime = -1;
					SetCurrent(i, n);
				}
				else if (!e.Loop && e.next == null && to >= end) ClearTrack(i);
			}
		}

		/// <summary>Poses the skeleton: the attachments keyed by each track's animation at its time.</summary>
		public void Apply(Skeleton skeleton)
		{
			foreach (var e in tracks)
			{
				if (e == null) continue;
				float time = e.Loop && e.EndTime > 0 ? e.Time % e.EndTime : Math.Min(e.Time, e.EndTime);
				e.Animation.Apply(skeleton, time);
			}
		}
	}

	// ---- atlas ----
	public enum Format { Alpha, Intensity, LuminanceAlpha, RGB565, RGBA4444, RGB888, RGBA8888 }
	public enum TextureFilter { Nearest, Linear, MipMap, MipMapNearestNearest, MipMapLinearNearest, MipMapNearestLinear, MipMapLinearLinear }
	public enum TextureWrap { MirroredRepeat, ClampToEdge, Repeat }

	public class AtlasPage
	{
		public string name;
		public Format format;
		public TextureFilter minFilter, magFilter;
		public TextureWrap uWrap, vWrap;
		public object rendererObject;
		public int width, height;
	}

	public class AtlasRegion
	{
		public AtlasPage page;
		public string name;
		public int x, y, width, height;
		public float u, v, u2, v2;
		public float offsetX, offsetY;
		public int originalWidth, originalHeight;
		public int index;
		public bool rotate;
	}
}
