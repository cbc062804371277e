// Engine stand-in (not the real engine): Application — paths set by the host, platform, URLs, quitting, level loading.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage
	{
		Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30,
		Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}
	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static partial class Application
	{
		internal static string s_persistent, s_cache, s_streaming, s_data;
		static LogCallback s_logCallback;
		static bool s_inCallback;

		static Application()
		{
			var root = Path.Combine(Path.GetTempPath(), "UnityStandIn-" + System.Diagnostics.Process.GetCurrentProcess().Id);
			SetPaths(root, Path.Combine(root, "StreamingAssets"));
		}
		internal static void SetPaths(string root, string streaming)
		{
			root = Path.GetFullPath(root);
			s_persistent = Path.Combine(root, "persistent");
			s_cache = Path.Combine(root, "cache");
			s_data = Path.Combine(root, "Data");
			s_streaming = streaming != null ? Path.GetFullPath(streaming) : Path.Combine(s_data, "StreamingAssets");
			foreach (var d in new[] { s_persistent, s_cache, s_data, s_streaming }) Directory.CreateDirectory(d);
		}

		public static string persistentDataPath { get { return s_persistent; } }
		public static string temporaryCachePath { get { return s_cache; } }
		public static string streamingAssetsPath { get { return s_streaming; } }
		public static string dataPath { get { return s_data; } }

		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		/// <summary>
		/// Always true in this stub; in Unity it is false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get { return false; } }
		public static string version { get { return Engine.AppVersion; } }
		public static string bundleIdentifier { get { return Engine.BundleIdentifier; } }
		public static string unityVersion { get { return "4.7.2f1"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		public static SystemLanguage systemLanguage { get { return Engine.Language; } }
		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = "Main";

		public static void OpenURL(string url)
		{
			Engine.LastOpenedUrl = url;
			Debug.Log("OpenURL: " + url);
		}
		public static void Quit() { Engine.QuitRequested = true; }

		public static void LoadLevel(int index) { loadedLevel = index; Engine.RequestLoadLevel(index.ToString()); }
		public static void LoadLevel(string name) { loadedLevelName = name; Engine.RequestLoadLevel(name); }
		/// <summary>
		/// The operation is already done when it is returned, after a load that only records the
		/// name; Unity's asynchronous load finishes over later frames.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(true); }
		/// <summary>
		/// The additive loads here change nothing, and their operations are already done; Unity
		/// adds the level's objects to the open scene.
		/// </summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return new AsyncOperation(true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return new AsyncOperation(true); }
		public static void LoadLevelAdditive(string name) { }

		/// <summary>Unity 4: one handler; registering replaces the previous one, null removes it.</summary>
		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { s_logCallback = handler; }
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var cb = s_logCallback; var ev = logMessageReceived;
			if (cb == null && ev == null) return;
			Action a = () =>
			{
				if (s_inCallback) return;
				s_inCallback = true;
				try { if (cb != null) cb(condition, stackTrace, type); if (ev != null) ev(condition, stackTrace, type); }
				catch (Exception e) { Engine.Log?.WriteLine("Exception in log callback: " + e); }
				finally { s_inCallback = false; }
			};
			// Off the main thread the handlers are posted to run on the main thread; Unity's
			// threaded callback runs on the thread that logged.
			if (Engine.IsMainThread) a(); else Engine.Post(a);
		}
		internal static void ResetState() { s_logCallback = null; logMessageReceived = null; loadedLevel = 0; loadedLevelName = "Main"; }
	}
}
