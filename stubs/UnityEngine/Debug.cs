// Engine stand-in (not the real engine): Debug logging to Engine.Log and the registered log callbacks.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static partial class Debug
	{
		/// <summary>
		/// This is settable and true by default in this stub, unlike Unity, where it is read-only
		/// and follows the build settings.
		/// </summary>
		public static bool isDebugBuild { get; set; } = true;
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here, unlike Unity, which uses it to link the message to
		/// that object in the Editor console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message, exception == null ? "" : exception.StackTrace ?? "");
		}
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, Format(format, args)); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, Format(format, args)); }
		/// <summary>
		/// This has an empty body here, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		/// <summary>
		/// This does nothing here, unlike Unity, which pauses the Editor.
		/// </summary>
		public static void Break() { }
		public static void ClearDeveloperConsole() { }

		static string Format(string format, object[] args)
		{
			try { return string.Format(format, args); } catch (FormatException) { return format; }
		}
		static readonly object s_lock = new object();
		static void Write(LogType type, object message, string stackTrace = "")
		{
			var text = message == null ? "Null" : message.ToString();
			lock (s_lock)
			{
				var w = Engine.Log;
				if (w != null)
				{
					w.WriteLine(type == LogType.Log ? text : type + ": " + text);
					if (type == LogType.Exception && stackTrace.Length > 0) w.WriteLine(stackTrace);
					w.Flush();
				}
			}
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
