// Engine stand-in (not the real engine): the device side — Screen, QualitySettings, SystemInfo, Input (with the host's key presses),
// Handheld, CrashReport, Gizmos. Headless: a portrait phone screen, no touches, no sensors.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public static partial class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public partial struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
	}

	/// <summary>The screen of a portrait phone: 640 x 1136 pixels at 326 dpi, until SetResolution changes it.</summary>
	public static partial class Screen
	{
		/// <summary>
		/// The size is fixed in this stub, unlike Unity, which reports the real display. Only
		/// SetResolution changes it.
		/// </summary>
		static int w = 640, h = 1136;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get; set; } = 326f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool showCursor { get; set; }
		public static bool lockCursor { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = 60 }; } }
		/// <summary>
		/// Only the current resolution is listed, and its refresh rate is always 60.
		/// </summary>
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			// The preferred refresh rate is dropped in this stub. A width or height of zero or
			// less keeps the old size but still sets fullScreen.
			if (width > 0 && height > 0) { w = width; h = height; }
			fullScreen = fullscreen;
		}
	}

	public static partial class QualitySettings
	{
		static int level = 2;
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// applyExpensiveChanges is ignored in this stub.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void IncreaseLevel() { SetQualityLevel(level + 1); }
		public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level + 1); }
		public static void DecreaseLevel() { SetQualityLevel(level - 1); }
		public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level - 1); }
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int pixelLightCount { get; set; } = 1;
		public static int masterTextureLimit { get; set; }
		public static float shadowDistance { get; set; } = 40f;
		public static float lodBias { get; set; } = 1f;
		public static int maximumLODLevel { get; set; }
	}

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
	/// <summary>Facts about the machine the stand-in runs on, in the engine's terms.</summary>
	public static partial class SystemInfo
	{
		static string uid;
		public static string operatingSystem
		{
			get
			{
				var os = Environment.OSVersion;
				string family = OperatingSystem.IsLinux() ? "Linux" : OperatingSystem.IsMacOS() ? "Mac OS X" : OperatingSystem.IsWindows() ? "Windows" : os.Platform.ToString();
				return string.Format("{0} {1}", family, os.Version.ToString(3));
			}
		}
		public static string deviceModel { get { return "StandIn Device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		/// <summary>
		/// Always Handheld, whatever the host is, unlike Unity, which reports the actual device
		/// class.
		/// </summary>
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		/// <summary>A hex SHA-1 of the machine and user names: stable on one machine, as a device id is.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uid == null)
					using (var sha = SHA1.Create())
						uid = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Replace("-", "").ToLowerInvariant();
				return uid;
			}
		}
		/// <summary>
		/// This is the .NET GC's count of available memory, in MiB. It can be lower than the
		/// machine's RAM when the process runs under a memory limit.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static string graphicsDeviceName { get { return "StandIn (no renderer)"; } }
		public static string graphicsDeviceVendor { get { return "StandIn"; } }
		public static string graphicsDeviceVersion { get { return "none"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int maxTextureSize { get { return 4096; } }
		/// <summary>
		/// These support flags are fixed in this stub and do not depend on any hardware, so the
		/// gyroscope and accelerometer report support while giving only constant readings.
		/// </summary>
		public static bool supportsGyroscope { get { return true; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static bool supportsVibration { get { return true; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		/// <summary>
		/// True for every format, unlike Unity, which answers for the real graphics device.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>A gyroscope lying flat: gravity straight down the device's z axis, no rotation.</summary>
	public partial class Gyroscope
	{
		internal Gyroscope() { }
		public bool enabled { get; set; }
		public float updateInterval { get; set; } = 0.1f;
		public Vector3 gravity { get { return enabled ? new Vector3(0f, 0f, -1f) : Vector3.zero; } }
		public Quaternion attitude { get { return Quaternion.identity; } }
		public Vector3 rotationRate { get { return Vector3.zero; } }
		public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
		public Vector3 userAcceleration { get { return Vector3.zero; } }
	}

	public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

	/// <summary>
	/// Input. There are no touches, no mouse and no sensors. Keys are pressed by the host with
	/// UnityEngine.StandIn.Keys.Press: a key pressed while Time.frameCount is F counts as pressed
	/// (GetKeyDown, GetKey and GetKeyUp all true: a tap) during the one frame whose frameCount is F + 1.
	/// </summary>
	public static partial class Input
	{
		static readonly Gyroscope gyroscope = new Gyroscope();
		internal static readonly Dictionary<KeyCode, int> pressedAt = new Dictionary<KeyCode, int>();
		public static Gyroscope gyro { get { return gyroscope; } }
		public static bool isGyroAvailable { get { return true; } }
		/// <summary>
		/// A fixed reading in this stub, unlike Unity, which returns the device's live
		/// accelerometer value.
		/// </summary>
		public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static bool compensateSensors { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds: there are no touches in the stand-in"); }
		public static Vector3 mousePosition { get; set; }
		public static bool mousePresent { get { return false; } }
		public static string inputString { get { return ""; } }
		public static string compositionString { get { return ""; } }
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static Vector2 compositionCursorPos { get; set; }

		static bool Tapped(KeyCode key) { int f; return pressedAt.TryGetValue(key, out f) && Time.frameCount == f + 1; }
		static KeyCode Parse(string name)
		{
			KeyCode k;
			if (name != null && Enum.TryParse(name.Replace(" ", ""), true, out k)) return k;
			if (name != null && name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			if (name == "enter") return KeyCode.Return;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		/// <summary>
		/// Unlike Unity, where a held key gives GetKeyDown and GetKeyUp on separate frames, all
		/// three calls here answer alike for the same frame.
		/// </summary>
		public static bool GetKey(KeyCode key) { return Tapped(key); }
		public static bool GetKeyDown(KeyCode key) { return Tapped(key); }
		public static bool GetKeyUp(KeyCode key) { return Tapped(key); }
		public static bool GetKey(string name) { return Tapped(Parse(name)); }
		public static bool GetKeyDown(string name) { return Tapped(Parse(name)); }
		public static bool GetKeyUp(string name) { return Tapped(Parse(name)); }
		public static bool anyKey { get { foreach (var k in pressedAt.Keys) if (Tapped(k)) return true; return false; } }
		public static bool anyKeyDown { get { return anyKey; } }
		public static bool GetMouseButton(int button) { return Tapped(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return Tapped(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return Tapped(KeyCode.Mouse0 + button); }
		/// <summary>
		/// Any name gives false or 0 here, unlike Unity, which throws ArgumentException for a
		/// button or axis not set up in the Input Manager.
		/// </summary>
		public static bool GetButton(string name) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static float GetAxis(string name) { return 0f; }
		public static float GetAxisRaw(string name) { return 0f; }
		/// <summary>
		/// Clearing pressedAt also hides a key pressed this frame, so it is not seen on the next
		/// frame.
		/// </summary>
		public static void ResetInputAxes() { pressedAt.Clear(); }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	public enum iOSActivityIndicatorStyle { DontShow = -1, WhiteLarge = 0, White = 1, Gray = 2 }
	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	/// <summary>The phone's own services: the activity indicator's style and visibility are kept; vibration does nothing.</summary>
	public static partial class Handheld
	{
		static int style = -1;
		/// <summary>Stand-in: whether the activity indicator is showing.</summary>
		public static bool activityIndicatorShown { get; private set; }
		public static bool use32BitDisplayBuffer { get; set; } = true;
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { style = (int)s; }
		public static void SetActivityIndicatorStyle(iOSActivityIndicatorStyle s) { style = (int)s; }
		public static int GetActivityIndicatorStyle() { return style; }
		/// <summary>
		/// No indicator is drawn; only the flag is set. With the DontShow style (-1), the flag
		/// stays false.
		/// </summary>
		public static void StartActivityIndicator() { activityIndicatorShown = style != -1; }
		public static void StopActivityIndicator() { activityIndicatorShown = false; }
		public static void Vibrate() { }
		public static void ClearShaderCache() { }
		/// <summary>
		/// No movie plays in this stub, and the call always returns false.
		/// </summary>
		public static bool PlayFullScreenMovie(string path) { return false; }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return false; }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return false; }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return false; }
	}

	/// <summary>Crash reports of earlier runs. The stand-in keeps none unless the host adds one.</summary>
	public sealed partial class CrashReport
	{
		static readonly List<CrashReport> list = new List<CrashReport>();
		public readonly DateTime time;
		public readonly string text;
		CrashReport(DateTime time, string text) { this.time = time; this.text = text; }
		public static CrashReport[] reports { get { lock (list) return list.ToArray(); } }
		public static CrashReport lastReport { get { lock (list) return list.Count > 0 ? list[list.Count - 1] : null; } }
		public void Remove() { lock (list) list.Remove(this); }
		public static void RemoveAll() { lock (list) list.Clear(); }
		/// <summary>Stand-in: records a report, as a crash in an earlier run would have left.</summary>
		public static CrashReport Add(string text) { var r = new CrashReport(DateTime.Now, text); lock (list) list.Add(r); return r; }
	}

	/// <summary>Scene-view drawing aids: nothing is drawn.</summary>
	public static partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawRay(Ray r) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawGUITexture(Rect screenRect, Texture texture) { }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's keyboard: see Input for when a pressed key is seen.</summary>
	public static partial class Keys
	{
		public static void Press(KeyCode key) { Input.pressedAt[key] = Time.frameCount; }
	}
}
