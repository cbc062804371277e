// Engine stand-in (not the real engine): asset bundles (Unity 4 API). A bundle holds no real assets: what is loaded
// from it is a placeholder made by UnityEngine.StandIn.Assets.Placeholder, one per name and type, kept while the bundle is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// An asset bundle. What it holds:
	/// - If its bytes are a stand-in manifest (UTF-8 text whose first line is "#StandIn AssetBundle"; then one asset a line,
	///   "TypeName&lt;TAB&gt;assetName", and for a TextAsset optionally a third field with the bytes in base64), it holds those
	///   assets: Load(name) without a type gives the listed type, LoadAll gives the listed assets of the type.
	/// - Otherwise it holds whatever is asked of it: Load(name, type) gives a placeholder of that type named so; Load(name)
	///   gives a TextAsset for a name with a data-file extension (.bytes, .txt, .usm, .json, .xml, .csv) and a GameObject
	///   (a prefab) for any other name; LoadAll(type) gives one placeholder of the type named after the bundle; LoadAll()
	///   without a type gives the assets loaded from the bundle so far (none, at first).
	/// </summary>
	public partial class AssetBundle : Object
	{
		const string ManifestHeader = "#StandIn AssetBundle";
		static readonly string[] DataExtensions = { ".bytes", ".txt", ".usm", ".json", ".xml", ".csv" };
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		readonly List<KeyValuePair<string, Object>> order = new List<KeyValuePair<string, Object>>();
		List<Entry> manifest;
		bool unloaded;

		partial class Entry { public Type type; public string name; public byte[] bytes; }

		public AssetBundle() { }

		/// <summary>Makes a bundle from its bytes, named as given.</summary>
		internal static AssetBundle FromBytes(byte[] bytes, string name)
		{
			var b = new AssetBundle();
			b.name = name ?? "";
			b.ReadManifest(bytes);
			return b;
		}

		void ReadManifest(byte[] bytes)
		{
			if (bytes == null || bytes.Length < ManifestHeader.Length) return;
			string text;
			try { text = new UTF8Encoding(false, true).GetString(bytes); } catch (ArgumentException) { return; }
			if (!text.StartsWith(ManifestHeader, StringComparison.Ordinal)) return;
			manifest = new List<Entry>();
			foreach (var raw in text.Split('\n'))
			{
				var line = raw.TrimEnd('\r');
				if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
				var f = line.Split('\t');
				if (f.Length < 2) continue;
				var t = FindType(f[0]);
				if (t == null) { Debug.LogWarning("AssetBundle manifest: unknown type " + f[0]); continue; }
				byte[] data = null;
				if (f.Length > 2) try { data = Convert.FromBase64String(f[2]); } catch (FormatException) { }
				manifest.Add(new Entry { type = t, name = f[1], bytes = data });
			}
		}

		static Type FindType(string name)
		{
			var t = typeof(Object).Assembly.GetType(name.Contains(".") ? name : "UnityEngine." + name);
			if (t != null) return t;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name);
				if (t != null) return t;
				try { foreach (var x in a.GetTypes()) if (x.Name == name && typeof(Object).IsAssignableFrom(x)) return x; } catch (System.Reflection.ReflectionTypeLoadException) { }
			}
			return null;
		}

		Entry Listed(string name, Type type)
		{
			if (manifest == null) return null;
			return manifest.Find(e => e.name == name && (type == null || type.IsAssignableFrom(e.type)))
				?? manifest.Find(e => string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase) && (type == null || type.IsAssignableFrom(e.type)));
		}

		Object Get(string name, Type type, byte[] bytes)
		{
			string key = type.FullName + "\n" + name;
			Object o;
			if (loaded.TryGetValue(key, out o) && o != null) return o;
			o = type == typeof(TextAsset) && bytes != null ? new TextAsset(bytes) { name = name } : StandIn.Assets.Placeholder(name, type);
			loaded[key] = o;
			order.Add(new KeyValuePair<string, Object>(key, o));
			return o;
		}

		public Object mainAsset { get { return unloaded ? null : manifest != null ? (manifest.Count > 0 ? Get(manifest[0].name, manifest[0].type, manifest[0].bytes) : null) : Load(name); } }

		public bool Contains(string name) { return !unloaded && (manifest == null || Listed(name, null) != null); }

		public Object Load(string name) { return Load(name, null); }
		public Object Load(string name, Type type)
		{
			if (unloaded || name == null) return null;
			if (manifest != null)
			{
				var e = Listed(name, type);
				return e == null ? null : Get(e.name, type != null && !type.IsAbstract && type != typeof(Object) ? type : e.type, e.bytes);
			}
			if (type == null || type == typeof(Object)) type = GuessType(name);
			return Get(name, type, null);
		}
		public T Load<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }
		public Object LoadAsset(string name) { return Load(name); }
		public Object LoadAsset(string name, Type type) { return Load(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return Load<T>(name); }

		static Type GuessType(string name)
		{
			string ext = Path.GetExtension(name).ToLowerInvariant();
			return Array.IndexOf(DataExtensions, ext) >= 0 ? typeof(TextAsset) : typeof(GameObject);
		}

		public Object[] LoadAll() { return LoadAll(null); }
		public Object[] LoadAll(Type type)
		{
			if (unloaded) return new Object[0];
			var r = new List<Object>();
			if (manifest != null)
			{
				foreach (var e in manifest) if (type == null || type.IsAssignableFrom(e.type)) r.Add(Get(e.name, e.type, e.bytes));
			}
			else if (type == null || type == typeof(Object))
			{
				foreach (var kv in order) if (kv.Value != null && !r.Contains(kv.Value)) r.Add(kv.Value);
			}
			else r.Add(Get(name, type, null));
			return r.ToArray();
		}
		public T[] LoadAll<T>() where T : Object { return Array.ConvertAll(LoadAll(typeof(T)), o => (T)o); }
		public Object[] LoadAllAssets() { return LoadAll(); }
		public Object[] LoadAllAssets(Type type) { return LoadAll(type); }

		/// <summary>Done at once: the asset is there when the request is made.</summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { var a = Load(name, type); return new AssetBundleRequest(a, a != null ? new[] { a } : null); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return LoadAsync(name, type); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAsync(name, typeof(T)); }

		/// <summary>Unloads the bundle; with true, also destroys the objects loaded from it.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var kv in order) if (kv.Value != null) Destroy(kv.Value);
			loaded.Clear();
			order.Clear();
			unloaded = true;
		}

		public string[] GetAllAssetNames()
		{
			if (manifest != null) return manifest.ConvertAll(e => e.name).ToArray();
			var r = new List<string>();
			foreach (var kv in order) { var n = kv.Key.Substring(kv.Key.IndexOf('\n') + 1); if (!r.Contains(n)) r.Add(n); }
			return r.ToArray();
		}

		/// <summary>Done at once.</summary>
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest(CreateFromMemoryImmediate(binary)); }
		/// <summary>A bundle made from the bytes; null for no bytes.</summary>
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return binary == null ? null : FromBytes(binary, ""); }
		public static AssetBundle LoadFromMemory(byte[] binary) { return CreateFromMemoryImmediate(binary); }
		/// <summary>A bundle read from the file, named after the file; null if it cannot be read.</summary>
		public static AssetBundle CreateFromFile(string path)
		{
			try { return FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path)); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { Debug.LogError("Unable to open archive file: " + path); return null; }
		}
		public static AssetBundle LoadFromFile(string path) { return CreateFromFile(path); }
	}

	public partial class AssetBundleRequest : AsyncOperation
	{
		readonly Object loadedAsset;
		readonly Object[] loadedAll;
		internal AssetBundleRequest(Object asset, Object[] all) { loadedAsset = asset; loadedAll = all ?? new Object[0]; Complete(); }
		public AssetBundleRequest() : this(null, null) { }
		public Object asset { get { return loadedAsset; } }
		public Object[] allAssets { get { return loadedAll; } }
	}

	public partial class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle bundle;
		internal AssetBundleCreateRequest(AssetBundle bundle) { this.bundle = bundle; Complete(); }
		public AssetBundleCreateRequest() : this(null) { }
		public AssetBundle assetBundle { get { return bundle; } }
	}
}
