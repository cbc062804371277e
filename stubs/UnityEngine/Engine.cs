// Engine stand-in (not the real engine): the host's side — frames, the main-thread queue, idleness, paths, clicks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.StandIn
{
	/// <summary>Drives the stand-in engine; used only by the start program and the tests.</summary>
	public static class Engine
	{
		/// <summary>Where Debug output goes (default standard output).</summary>
		public static TextWriter Log { get; set; } = Console.Out;
		/// <summary>Called after Application.LoadLevel has destroyed the scene (argument: the level name, or its index as text); lays the scene out again.</summary>
		public static Action<string> OnLoadLevel;
		/// <summary>Called in order by Click before the OnClick message; a handler returning true takes the tap: the later handlers, OnMouseDown and OnClick are not run (a tap that reaches nothing).</summary>
		public static readonly List<Func<GameObject, bool>> ClickHandlers = new List<Func<GameObject, bool>>();
		/// <summary>Whether the screen (the UI's stand-in) lists an object: FindActive prefers those of a name many share.</summary>
		public static Func<GameObject, bool> Listed = g => false;
		public static string LastOpenedUrl { get; set; }
		public static bool QuitRequested { get; set; }
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
		public static string AppVersion { get; set; } = "1.0.0";
		public static string BundleIdentifier { get; set; } = "com.example.game";
		public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage Language { get; set; } = SystemLanguage.Japanese;
		/// <summary>The virtual length of one frame (Time.deltaTime at timeScale 1); default 1/30 s.</summary>
		public static float FrameDelta { get { return Time.s_delta; } set { Time.s_delta = value; } }
		/// <summary>Frames in a row with nothing pending before RunUntilIdle calls the program idle.</summary>
		public const int IdleFrames = 3;
		/// <summary>A WaitForSeconds, one-shot Invoke or timed Destroy due within this many virtual seconds keeps the program busy.</summary>
		public const float IdleHorizon = 5f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<double, Object>> s_timedDestroys = new List<KeyValuePair<double, Object>>();
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static int s_work;
		static string s_pendingLevel;
		static int s_mainThread = Environment.CurrentManagedThreadId;
		internal static bool IsMainThread { get { return Environment.CurrentManagedThreadId == s_mainThread; } }

		// ---- outside work ----
		/// <summary>Queues an action to run on the main thread at the start of the next frame (thread-safe).</summary>
		public static void Post(Action action) { if (action != null) s_posted.Enqueue(action); }
		/// <summary>Counts a piece of outside work (HTTP request, download) as pending (thread-safe).</summary>
		public static void BeginWork() { Interlocked.Increment(ref s_work); }
		public static void EndWork() { if (Interlocked.Decrement(ref s_work) < 0) Interlocked.Exchange(ref s_work, 0); }
		public static int PendingWork { get { return Volatile.Read(ref s_work); } }
		/// <summary>Counts the Resets; outside work begun before the last one ends without posting or counting.</summary>
		public static int Generation { get; private set; }
		/// <summary>Runs the actions posted so far, as a frame does first; no frame runs, so Time stays.</summary>
		public static void RunPosted() { for (int n = s_posted.Count; n > 0; n--) { Action a; if (!s_posted.TryDequeue(out a)) break; Guard(a); } }

		// ---- frames ----
		/// <summary>Runs one frame: advances Time (frameCount+1, time+deltaTime), then posted actions, timed destroys, Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys, level load.</summary>
		public static void Step()
		{
			s_mainThread = Environment.CurrentManagedThreadId;
			Time.Advance();
			RunPosted();
			for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
				if (s_timedDestroys[i].Key <= Time.s_time + 1e-6) { var o = s_timedDestroys[i].Value; s_timedDestroys.RemoveAt(i); if (o) QueueDestroy(o); }
			var list = s_behaviours.ToArray();
			foreach (var mb in list)
				if (!mb.m_started && mb.m_awoken && !mb.m_destroyed && mb.isActiveAndEnabled) { mb.m_started = true; Life.Call(mb, "Start"); }
			Pass(list, "Update");
			Coroutines.TickInvokes();
			Coroutines.Tick();
			Pass(list, "LateUpdate");
			Pass(list, "OnGUI");
			GUI.EndFrame();
			Coroutines.EndOfFrame();
			ProcessDestroys();
			if (s_pendingLevel != null) LoadLevelNow();
		}
		static void Pass(MonoBehaviour[] list, string method)
		{
			foreach (var mb in list)
			{
				if (!mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
				var m = Life.Find(mb.GetType(), method);
				if (m != null) Life.Invoke(m, mb, null);
			}
		}

		/// <summary>True when nothing is pending that the program must wait for.</summary>
		public static bool IsIdle { get { return !Busy(true); } }
		static bool Busy(bool countWork)
		{
			if (!s_posted.IsEmpty || (countWork && PendingWork > 0) || s_pendingLevel != null || s_destroyQueue.Count > 0) return true;
			foreach (var d in s_timedDestroys) if (d.Key <= Time.s_time + IdleHorizon) return true;
			try { return Coroutines.Busy(IdleHorizon); }
			catch (Exception e) { Debug.LogException(e); return false; }
		}

		/// <summary>
		/// Runs frames until the program is idle for IdleFrames frames in a row, or maxSeconds of virtual time have passed;
		/// while outside work is pending it goes on (sleeping ~1 ms a frame) for up to 20 s of real time. Returns true if idle.
		/// </summary>
		public static bool RunUntilIdle(float maxSeconds = 30f)
		{
			double start = Time.s_time;
			var real = Stopwatch.StartNew();
			int quiet = 0;
			while (true)
			{
				Step();
				bool busy = Busy(true);
				if (busy) quiet = 0; else if (++quiet >= IdleFrames) return true;
				bool outside = PendingWork > 0 || !s_posted.IsEmpty;
				if (Time.s_time - start >= maxSeconds && (outside ? real.Elapsed.TotalSeconds > 20 : busy)) return false;
				if (PendingWork > 0 && s_posted.IsEmpty) Thread.Sleep(1);
			}
		}
		/// <summary>Runs frames for the given virtual time.</summary>
		public static void RunFor(float seconds)
		{
			double end = Time.s_time + seconds;
			while (Time.s_time < end - 1e-6) Step();
		}

		// ---- setup ----
		/// <summary>persistentDataPath = root/persistent, temporaryCachePath = root/cache, dataPath = root/Data, streamingAssetsPath = root/Data/StreamingAssets; creates them.</summary>
		public static void SetPaths(string root) { SetPaths(root, null); }
		public static void SetPaths(string root, string streamingAssets) { Application.SetPaths(root, streamingAssets); PlayerPrefs.Forget(); }
		/// <summary>Sets a field (any access, anywhere in the class chain) or else a property by name, as a scene would.</summary>
		public static void SetField(object target, string field, object value)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, all);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
				var p = t.GetProperty(field, all);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
			}
			throw new ArgumentException("No field '" + field + "' on " + target.GetType().FullName);
		}
		static object Convert(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, v);
			return System.Convert.ChangeType(v, Nullable.GetUnderlyingType(t) ?? t, System.Globalization.CultureInfo.InvariantCulture);
		}

		// ---- input ----
		/// <summary>The active scene object with that name, or whose path ends with "A/B/C"; the last-created of the matches the screen lists wins, else the last-created match.</summary>
		public static GameObject FindActive(string nameOrPath)
		{
			// "NAME#N": the N-th of the active objects so named, in hierarchy order (as a screen lists them)
			int hash = nameOrPath.LastIndexOf('#'), n;
			if (hash > 0 && int.TryParse(nameOrPath.Substring(hash + 1), out n))
				return ActiveObjects().Where(g => Matches(g, nameOrPath.Substring(0, hash))).Skip(n - 1).FirstOrDefault();
			return ActiveObjects().Where(g => Matches(g, nameOrPath)).OrderBy(Listed).ThenBy(g => g.m_id).LastOrDefault();
		}
		/// <summary>A tap: the ClickHandlers, then OnMouseDown (on an enabled collider) and the OnClick message. False if no such active object.</summary>
		public static bool Click(string nameOrPath) { return Click(FindActive(nameOrPath)); }
		public static bool Click(GameObject go)
		{
			if (go == null) return false;
			foreach (var h in ClickHandlers.ToArray())
			{
				try { if (h(go)) return true; } catch (Exception e) { Debug.LogException(e); }
			}
			var collider = go ? go.FindComponent(typeof(Collider)) as Collider : null;
			if (collider != null && collider.enabled) go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			if (go) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return true;
		}
		/// <summary>Sends a message (a gesture such as OnSwipe/OnTap) to the active object. False if no such active object.</summary>
		public static bool Send(string nameOrPath, string message, object arg = null)
		{
			var go = FindActive(nameOrPath);
			if (go == null) return false;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			return true;
		}
		/// <summary>Active scene objects in hierarchy order: roots in creation order, children in sibling order.</summary>
		public static IEnumerable<GameObject> AllActiveObjects() { return ActiveObjects(); }

		/// <summary>Ends the program (OnApplicationQuit), then destroys every scene object at once without other callbacks; clears queues, time, caches and PlayerPrefs memory.</summary>
		public static void Reset()
		{
			// The program before quits (its queued main-thread work is dropped). Objects kept across level loads
			// (DontDestroyOnLoad) stay, as the process's statics that point at them do.
			foreach (var mb in s_behaviours.ToArray()) if (!mb.m_destroyed) Guard(() => Life.Call(mb, "OnApplicationQuit"));
			foreach (var g in s_objects) { if (g.transform.root.gameObject.m_dontDestroyOnLoad) continue; g.m_destroyed = true; foreach (var c in g.m_components) c.m_destroyed = true; }
			s_objects.RemoveAll(g => g.m_destroyed); s_behaviours.RemoveAll(b => b.m_destroyed); s_destroyQueue.Clear(); s_timedDestroys.Clear();
			Action a; while (s_posted.TryDequeue(out a)) { }
			Interlocked.Exchange(ref s_work, 0);
			s_pendingLevel = null;
			Coroutines.Clear();
			Time.Reset();
			Assets.Clear();
			PlayerPrefs.Forget();
			Application.ResetState();
			Input.ResetInputAxes();
			LastOpenedUrl = null; QuitRequested = false;
			Generation++;
		}

		// ---- internals used by the engine types ----
		internal static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
		internal static void RegisterObject(GameObject go) { s_objects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }
		internal static List<GameObject> ActiveObjects()
		{
			var r = new List<GameObject>();
			foreach (var g in s_objects.ToArray()) if (g.transform.m_parent == null && !g.m_destroyed) Walk(g, r);
			return r;
		}
		static void Walk(GameObject g, List<GameObject> r)
		{
			if (!g.m_activeSelf || g.m_destroyed) return;
			r.Add(g);
			foreach (var c in g.transform.m_children) Walk(c.m_gameObject, r);
		}
		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (var g in s_objects) { if (g.transform == t) return i; if (g.transform.m_parent == null && !g.m_destroyed) i++; }
			return -1;
		}
		internal static bool Matches(GameObject g, string nameOrPath)
		{
			if (string.IsNullOrEmpty(nameOrPath)) return false;
			bool anchored = nameOrPath[0] == '/';
			var parts = nameOrPath.Trim('/').Split('/');
			var t = g.transform;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.m_parent)
				if (t == null || t.m_gameObject.name != parts[i]) return false;
			return !anchored || t == null;
		}
		internal static IEnumerable<Type> TypesOf(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		internal static void QueueDestroy(Object o)
		{
			if (o.m_destroyPending || o.m_destroyed) return;
			o.m_destroyPending = true;
			s_destroyQueue.Add(o);
		}
		internal static void ScheduleDestroy(Object o, float t) { s_timedDestroys.Add(new KeyValuePair<double, Object>(Time.s_time + t, o)); }
		static void ProcessDestroys()
		{
			while (s_destroyQueue.Count > 0)
			{
				var batch = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (var o in batch) DestroyNow(o);
			}
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}
		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			var go = o as GameObject;
			var comp = o as Component;
			if (go != null)
			{
				var t = go.transform;
				if (t.m_parent != null) { t.m_parent.m_children.Remove(t); t.m_parent = null; }
				DestroyTree(go);
			}
			else if (comp is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (comp != null)
			{
				DestroyComponent(comp);
				if (comp.m_gameObject != null) comp.m_gameObject.m_components.Remove(comp);
			}
			else
			{
				if (o is ScriptableObject) { Life.Call(o, "OnDisable"); Life.Call(o, "OnDestroy"); }
				o.m_destroyed = true;
			}
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.m_components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			foreach (var ch in go.transform.m_children.ToArray()) DestroyTree(ch.m_gameObject);
			go.transform.m_destroyed = true;
			go.m_destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Life.Disable(mb);
				Coroutines.StopAll(mb);
				mb.CancelInvoke();
				if (mb.m_awoken && mb.m_gameObject != null && mb.m_gameObject.m_inScene) Life.Call(mb, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		internal static void RequestLoadLevel(string name) { s_pendingLevel = name; }
		static void LoadLevelNow()
		{
			var name = s_pendingLevel;
			s_pendingLevel = null;
			foreach (var g in s_objects.ToArray())
				if (!g.m_destroyed && g.transform.m_parent == null && !g.m_dontDestroyOnLoad) DestroyNow(g);
			ProcessDestroys();
			Time.s_levelLoad = Time.s_time;
			var hook = OnLoadLevel;
			if (hook != null) Guard(() => hook(name));
		}
	}
}
