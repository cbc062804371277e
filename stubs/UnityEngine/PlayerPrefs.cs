// Engine stand-in (not the real engine): PlayerPrefs kept in a text file under persistentDataPath, as on a device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed partial class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

	/// <summary>File format: one entry a line, "type TAB key TAB value" (type i, f or s; \\, \t, \n, \r escaped).</summary>
	public partial class PlayerPrefs
	{
		static Dictionary<string, KeyValuePair<char, string>> s_data;
		static readonly object s_lock = new object();
		public const string FileName = "PlayerPrefs.txt";
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, KeyValuePair<char, string>> Data
		{
			get
			{
				if (s_data != null) return s_data;
				s_data = new Dictionary<string, KeyValuePair<char, string>>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						var p = line.Split('\t');
						if (p.Length == 3 && p[0].Length == 1) s_data[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
					}
				return s_data;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		static void Set(string key, char type, string value)
		{
			// Each set, and likewise DeleteKey and DeleteAll, rewrites the whole file at once,
			// whereas Unity keeps changes in memory until Save or quit. No size limit is checked,
			// so PlayerPrefsException is never thrown here.
			lock (s_lock) { Data[key] = new KeyValuePair<char, string>(type, value); Save(); }
		}
		static string Get(string key, char type)
		{
			lock (s_lock)
			{
				KeyValuePair<char, string> v;
				return Data.TryGetValue(key, out v) && v.Key == type ? v.Value : null;
			}
		}

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { var s = Get(key, 'i'); return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { var s = Get(key, 'f'); return s == null ? defaultValue : float.Parse(s, CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { lock (s_lock) return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_lock) { if (Data.Remove(key)) Save(); } }
		public static void DeleteAll() { lock (s_lock) { Data.Clear(); Save(); } }
		public static void Save()
		{
			lock (s_lock)
			{
				var b = new StringBuilder();
				foreach (var kv in Data) b.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
				Directory.CreateDirectory(Application.persistentDataPath);
				var tmp = FilePath + ".tmp";
				File.WriteAllText(tmp, b.ToString(), new UTF8Encoding(false));
				File.Move(tmp, FilePath, true);
			}
		}
		/// <summary>Forgets the in-memory copy; the file is read again on next use.</summary>
		internal static void Forget() { lock (s_lock) s_data = null; }
	}
}
