// Engine stand-in (not the real engine): asset types (textures, sprites, audio clips, text, materials, shaders, meshes, fonts).
// Nothing is drawn or played; each keeps the data the scripts set and read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

	public partial class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public Vector2 texelSize { get { return new Vector2(w > 0 ? 1f / w : 0f, h > 0 ? 1f / h : 0f); } }
		/// <summary>
		/// Always a zero pointer in this stub; Unity returns the texture's native graphics handle.
		/// </summary>
		public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
	}

	/// <summary>A texture with a real pixel array (made on first use of the pixels, so large images cost nothing until read).</summary>
	public partial class Texture2D : Texture
	{
		Color32[] pixels;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = Math.Max(0, width); h = Math.Max(0, height); this.format = format; mipmapCount = mipmap ? 1 + (int)Math.Log(Math.Max(1, Math.Max(w, h)), 2) : 1; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }
		public bool alphaIsTransparency { get; set; }
		public override int width { get { return w; } set { throw new Exception("Texture2D.width is read-only; use Resize"); } }
		public override int height { get { return h; } set { throw new Exception("Texture2D.height is read-only; use Resize"); } }
		/// <summary>
		/// This and blackTexture make a new texture on each call; Unity hands back one shared
		/// built-in texture.
		/// </summary>
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.Fill(Color.white); return t; } }
		public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color(0f, 0f, 0f, 0f)); return t; } }

		Color32[] Pixels { get { if (pixels == null || pixels.Length != w * h) pixels = new Color32[w * h]; return pixels; } }
		void Fill(Color c) { var p = Pixels; Color32 v = c; for (int i = 0; i < p.Length; i++) p[i] = v; }
		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode is set; Unity clamps
		/// or repeats them according to the wrap mode.
		/// </summary>
		int Index(int x, int y) { return Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1); }

		public Color GetPixel(int x, int y) { return w == 0 || h == 0 ? Color.clear : (Color)Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = c; }
		/// <summary>
		/// Takes the nearest pixel with no filtering; Unity blends the neighbouring pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel(Mathf.FloorToInt(u * w), Mathf.FloorToInt(v * h)); }
		public Color[] GetPixels() { return GetPixels(0, 0, w, h); }
		/// <summary>
		/// The mip level is ignored by this and the other miplevel overloads, so the full image is
		/// used; Unity works on that level's smaller image.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }
		public Color[] GetPixels(int x, int y, int bw, int bh)
		{
			var r = new Color[bw * bh];
			for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
		public void SetPixels(int x, int y, int bw, int bh, Color[] colors)
		{
			if (colors == null || colors.Length < bw * bh) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, colors[j * bw + i]);
		}
		public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }
		public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < w * h) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, Pixels, w * h);
		}
		public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
		/// <summary>
		/// Apply does nothing in this stub; Unity uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { w = Math.Max(0, width); h = Math.Max(0, height); pixels = null; return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
		public void Compress(bool highQuality) { }
		/// <summary>
		/// ReadPixels leaves the texture unchanged; Unity copies the region from the active render
		/// target into it.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		/// <summary>Takes the image size from a PNG or JPEG header (the pixels are not decoded and start blank);
		/// other data keeps the current size. True unless the data is null.</summary>
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null) return false;
			int iw, ih;
			if (ImageSize(data, out iw, out ih)) { w = iw; h = ih; }
			pixels = null;
			return true;
		}

		internal static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			// PNG: signature, then the IHDR chunk with big-endian width and height at offsets 16 and 20.
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return width > 0 && height > 0;
			}
			// JPEG: walk the segments up to a start-of-frame marker (C0-CF except C4, C8, CC).
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					if (m == 0xFF) { i++; continue; }
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					int len = d[i + 2] << 8 | d[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						height = d[i + 5] << 8 | d[i + 6];
						width = d[i + 7] << 8 | d[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		/// <summary>A real PNG (8-bit RGBA) of the pixel array.</summary>
		public byte[] EncodeToPNG()
		{
			var p = Pixels;
			var raw = new MemoryStream();
			// PNG rows run top to bottom; the engine's pixel rows run bottom to top.
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { var c = p[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			byte[] z;
			using (var zs = new MemoryStream())
			{
				using (var zl = new ZLibStream(zs, CompressionLevel.Optimal, true)) raw.WriteTo(zl);
				z = zs.ToArray();
			}
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z); Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		/// <summary>
		/// Returns PNG bytes and ignores the quality; Unity encodes a JPEG.
		/// </summary>
		public byte[] EncodeToJPG() { return EncodeToPNG(); }
		public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

		static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static uint[] crcTable;
		static void Chunk(Stream o, string type, byte[] data)
		{
			var len = new byte[4]; BE(len, 0, data.Length); o.Write(len, 0, 4);
			var td = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, td, 0);
			Array.Copy(data, 0, td, 4, data.Length);
			o.Write(td, 0, td.Length);
			if (crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (var b in td) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			var cb = new byte[4]; BE(cb, 0, (int)(crc ^ 0xFFFFFFFFu)); o.Write(cb, 0, 4);
		}
	}

	public partial class RenderTexture : Texture
	{
		public RenderTexture() : this(256, 256, 0) { }
		public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool useMipMap { get; set; }
		public int antiAliasing { get; set; } = 1;
		public static RenderTexture active { get; set; }
		public bool IsCreated() { return created; }
		bool created;
		public bool Create() { created = true; return true; }
		public void Release() { created = false; }
		public void DiscardContents() { }
		/// <summary>
		/// Each call makes a new texture and ReleaseTemporary does nothing, whereas Unity reuses
		/// temporary textures from a pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public enum SpriteMeshType { FullRect = 0, Tight = 1 }

	public partial class Sprite : Object
	{
		public Sprite() { pixelsPerUnit = 100f; }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		/// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
		/// <summary>pivot is relative to the rect (0..1), as the engine takes it.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			// The extrude and mesh type are ignored here; Unity uses them to build the sprite's
			// mesh.
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f, border = border, name = "" };
		}
	}

	public partial class AudioClip : Object
	{
		float[] data;
		public AudioClip() { channels = 1; frequency = 44100; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		/// <summary>Seconds: samples / frequency. A placeholder clip is empty, so 0.</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		/// <summary>
		/// Always true, and loading or unloading audio data changes nothing in this stub.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
		public bool GetData(float[] buffer, int offsetSamples)
		{
			if (buffer == null) return false;
			for (int i = 0; i < buffer.Length; i++) { int j = offsetSamples * channels + i; buffer[i] = data != null && j < data.Length ? data[j] : 0f; }
			return true;
		}
		public bool SetData(float[] buffer, int offsetSamples)
		{
			if (buffer == null) return false;
			if (data == null) data = new float[samples * channels];
			for (int i = 0; i < buffer.Length && offsetSamples * channels + i < data.Length; i++) data[offsetSamples * channels + i] = buffer[i];
			return true;
		}
		public delegate void PCMReaderCallback(float[] data);
		public delegate void PCMSetPositionCallback(int position);
		/// <summary>
		/// The 3D flag is dropped here; in Unity 4 it makes the clip play as a 3D sound.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return Create(name, lengthSamples, channels, frequency, stream); }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return Create(name, lengthSamples, channels, frequency, stream, null, null); }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) { return Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null); }
		/// <summary>
		/// The reader and position callbacks are never stored or called here; Unity calls the
		/// reader to fill a streamed or generated clip's samples.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
		{
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create: length, channels and frequency must be positive");
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public partial class TextAsset : Object
	{
		byte[] content = new byte[0];
		public TextAsset() { }
		/// <summary>Stand-in constructors, for the host and the plug-ins to make text assets from data.</summary>
		public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text ?? ""); }
		public TextAsset(byte[] bytes) { content = bytes ?? new byte[0]; }
		public byte[] bytes { get { return content; } }
		public string text
		{
			get
			{
				int skip = content.Length >= 3 && content[0] == 0xEF && content[1] == 0xBB && content[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(content, skip, content.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public partial class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
		public Shader() { renderQueue = 2000; }
		public int renderQueue { get; set; }
		/// <summary>
		/// Always true here, unlike Unity, which reports whether the shader can run on the graphics
		/// card.
		/// </summary>
		public bool isSupported { get { return true; } }
		public int maximumLOD { get; set; } = -1;
		public static int globalMaximumLOD { get; set; } = -1;
		/// <summary>The shader of that name: the same object for the same name (there are no shader files to miss).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (found)
			{
				Shader s;
				// Any name gives a shader here; Unity returns null for a name it cannot find.
				if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
				return s;
			}
		}
		/// <summary>A stable id per property name (the first name asked gets 1, the next 2, ...).</summary>
		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				int id;
				if (!ids.TryGetValue(name ?? "", out id)) ids[name ?? ""] = id = ids.Count + 1;
				return id;
			}
		}
		public static void SetGlobalFloat(string name, float v) { SetGlobalFloat(PropertyToID(name), v); }
		public static void SetGlobalFloat(int id, float v) { globals[id] = v; }
		public static void SetGlobalColor(string name, Color v) { SetGlobalColor(PropertyToID(name), v); }
		public static void SetGlobalColor(int id, Color v) { globals[id] = v; }
		public static void SetGlobalVector(string name, Vector4 v) { SetGlobalVector(PropertyToID(name), v); }
		public static void SetGlobalVector(int id, Vector4 v) { globals[id] = v; }
		public static void SetGlobalTexture(string name, Texture v) { SetGlobalTexture(PropertyToID(name), v); }
		public static void SetGlobalTexture(int id, Texture v) { globals[id] = v; }
		public static float GetGlobalFloat(string name) { object v; return globals.TryGetValue(PropertyToID(name), out v) && v is float ? (float)v : 0f; }
		/// <summary>
		/// The global keyword calls do nothing here; Unity turns shader keywords on or off for all
		/// materials.
		/// </summary>
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void WarmupAllShaders() { }
	}

	/// <summary>A material: its shader and the property values set on it, kept by property id.</summary>
	public partial class Material : Object
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>(), scales = new Dictionary<int, Vector2>();
		readonly HashSet<string> keywords = new HashSet<string>();
		int queue = -1;
		public Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { if (source != null) { name = source.name; CopyPropertiesFromMaterial(source); } }
		public Shader shader { get; set; }
		public int renderQueue { get { return queue >= 0 ? queue : shader != null ? shader.renderQueue : 2000; } set { queue = value; } }
		/// <summary>
		/// Always one pass here, and SetPass draws nothing and returns true; Unity reports and sets
		/// up the shader's real passes.
		/// </summary>
		public int passCount { get { return 1; } }
		public string[] shaderKeywords { get { return new List<string>(keywords).ToArray(); } set { keywords.Clear(); if (value != null) keywords.UnionWith(value); } }
		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

		static readonly int MainTex = Shader.PropertyToID("_MainTex"), MainColor = Shader.PropertyToID("_Color");
		public Texture mainTexture { get { return GetTexture(MainTex); } set { SetTexture(MainTex, value); } }
		public Color color { get { return GetColor(MainColor); } set { SetColor(MainColor, value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
		/// <summary>
		/// Answers from the two built-in ids and the values set so far; Unity answers from the
		/// properties the shader declares.
		/// </summary>
		public bool HasProperty(int id) { return id == MainTex || id == MainColor || floats.ContainsKey(id) || colors.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id); }
		public void SetFloat(string name, float v) { SetFloat(Shader.PropertyToID(name), v); }
		public void SetFloat(int id, float v) { floats[id] = v; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetInt(string name, int v) { SetFloat(name, v); }
		public void SetInt(int id, int v) { SetFloat(id, v); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public int GetInt(int id) { return (int)GetFloat(id); }
		public void SetColor(string name, Color v) { SetColor(Shader.PropertyToID(name), v); }
		public void SetColor(int id, Color v) { colors[id] = v; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { Color v; return colors.TryGetValue(id, out v) ? v : id == MainColor ? Color.white : Color.clear; }
		public void SetVector(string name, Vector4 v) { SetVector(Shader.PropertyToID(name), v); }
		public void SetVector(int id, Vector4 v) { vectors[id] = v; }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int id) { Vector4 v; return vectors.TryGetValue(id, out v) ? v : Vector4.zero; }
		public void SetTexture(string name, Texture v) { SetTexture(Shader.PropertyToID(name), v); }
		public void SetTexture(int id, Texture v) { textures[id] = v; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int id) { Texture v; return textures.TryGetValue(id, out v) ? v : null; }
		public void SetTextureOffset(string name, Vector2 v) { offsets[Shader.PropertyToID(name)] = v; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(Shader.PropertyToID(name), out v) ? v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 v) { scales[Shader.PropertyToID(name)] = v; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(Shader.PropertyToID(name), out v) ? v : Vector2.one; }
		public void CopyPropertiesFromMaterial(Material m)
		{
			if (m == null) return;
			shader = m.shader; queue = m.queue;
			foreach (var kv in m.floats) floats[kv.Key] = kv.Value;
			foreach (var kv in m.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in m.vectors) vectors[kv.Key] = kv.Value;
			foreach (var kv in m.textures) textures[kv.Key] = kv.Value;
			foreach (var kv in m.offsets) offsets[kv.Key] = kv.Value;
			foreach (var kv in m.scales) scales[kv.Key] = kv.Value;
			keywords.UnionWith(m.keywords);
		}
		public void Lerp(Material start, Material end, float t)
		{
			foreach (var kv in start.floats) { float e; if (end.floats.TryGetValue(kv.Key, out e)) floats[kv.Key] = Mathf.Lerp(kv.Value, e, t); }
			foreach (var kv in start.colors) { Color e; if (end.colors.TryGetValue(kv.Key, out e)) colors[kv.Key] = Color.Lerp(kv.Value, e, t); }
		}
		public bool SetPass(int pass) { return true; }
	}

	public partial class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; }
		public float staticFriction { get; set; }
	}

	/// <summary>A mesh: the arrays the scripts set, with bounds and normals computed for real.</summary>
	public partial class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector4[] tans = new Vector4[0];
		Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];
		public Mesh() { }
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public int vertexCount { get { return verts.Length; } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = (Vector4[])(value ?? new Vector4[0]).Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uv0.Clone(); } set { uv0 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])uv1.Clone(); } set { uv1 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])(value ?? new Color[0]).Clone(); } }
		public Color32[] colors32 { get { return Array.ConvertAll(cols, c => (Color32)c); } set { cols = Array.ConvertAll(value ?? new Color32[0], c => (Color)c); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				var t = value ?? new int[0];
				if (t.Length % 3 != 0) throw new ArgumentException("Mesh.triangles: the array length must be a multiple of 3");
				// Bad arrays throw here; Unity logs an error and does not assign them.
				foreach (var i in t) if (i < 0 || i >= verts.Length) throw new ArgumentException("Mesh.triangles: an index is out of the vertices' bounds");
				tris = (int[])t.Clone();
			}
		}
		/// <summary>
		/// Only one submesh is kept: the count is fixed at 1, setting it is ignored, and the
		/// submesh argument below makes no difference.
		/// </summary>
		public int subMeshCount { get { return 1; } set { } }
		public int[] GetTriangles(int submesh) { return triangles; }
		public int[] GetIndices(int submesh) { return triangles; }
		public void SetTriangles(int[] t, int submesh) { triangles = t; }
		/// <summary>
		/// Bounds stay as last set until RecalculateBounds is called; Unity recalculates them when
		/// triangles are assigned.
		/// </summary>
		public Bounds bounds { get; set; }
		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout) { verts = new Vector3[0]; norms = new Vector3[0]; tans = new Vector4[0]; uv0 = new Vector2[0]; uv1 = new Vector2[0]; cols = new Color[0]; tris = new int[0]; bounds = new Bounds(); }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) b.Encapsulate(v);
			bounds = b;
		}
		/// <summary>Each vertex normal is the normalized sum of the face normals of the triangles that use it.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				Vector3 f = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
		/// <summary>
		/// These calls do nothing; after UploadMeshData(true) Unity makes the mesh arrays
		/// unreadable, but here they stay readable.
		/// </summary>
		public void Optimize() { }
		public void MarkDynamic() { }
		public void UploadMeshData(bool markNoLogerReadable) { }
	}

	public partial class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public string[] fontNames { get; set; }
		/// <summary>
		/// dynamic and HasCharacter are always true here, and no glyphs are ever built into a
		/// texture.
		/// </summary>
		public bool dynamic { get { return true; } }
		public int fontSize { get; set; }
		public int ascent { get; set; }
		public int lineHeight { get; set; }
		public bool HasCharacter(char c) { return true; }
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		/// <summary>
		/// Adding or removing a handler does nothing, so handlers are never stored or called.
		/// </summary>
		public static event Action<Font> textureRebuilt { add { } remove { } }
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}
