// Engine stand-in (not the real engine): WWW (Unity 4), WWWForm and Caching. These do the real work: http(s) over HttpClient,
// files from disk, and a download cache on disk under Application.temporaryCachePath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// A download. http(s) URLs are fetched on a background task; the result is handed to the main thread
	/// (Engine.Post) and counted as pending outside work until then (Engine.BeginWork/EndWork). A status that is
	/// not 2xx sets error to "CODE REASON". file:// URLs and plain paths are read at once, in the constructor
	/// (so code that spins on isDone on the main thread, as some Android paths do, finishes); a missing file sets
	/// error to "Couldn't open file PATH".
	/// </summary>
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		volatile float downloadProgress;
		byte[] data;
		string err;
		Dictionary<string, string> respHeaders = new Dictionary<string, string>();
		AssetBundle bundle;
		string cacheFile;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Start(postData, headers);
		}
		WWW(string url, string cacheFile)
		{
			this.url = url;
			this.cacheFile = cacheFile;
			if (File.Exists(cacheFile)) ReadFile(cacheFile);
			else Start(null, null);
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public override bool keepWaiting { get { return !done; } }
		public float progress { get { return done ? 1f : downloadProgress; } }
		/// <summary>
		/// This stays 0 until done, whereas Unity reports upload progress while the body is being
		/// sent.
		/// </summary>
		public float uploadProgress { get { return done ? 1f : 0f; } }
		public int bytesDownloaded { get { return done && data != null ? data.Length : 0; } }
		public int size { get { return bytesDownloaded; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return done ? respHeaders : new Dictionary<string, string>(); } }

		/// <summary>The downloaded bytes as a bundle named after the URL's file name (the same bundle on each call); null until done or on error.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!done || err != null) return null;
				if (bundle == null) bundle = AssetBundle.FromBytes(data, FileName(url));
				return bundle;
			}
		}
		/// <summary>A new texture sized from the image's header (see Texture2D.LoadImage).</summary>
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (done && data != null) t.LoadImage(data); return t; } }
		/// <summary>
		/// This returns the same readable texture as texture, whereas Unity gives a texture whose
		/// pixels cannot be read back.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }
		public void LoadImageIntoTexture(Texture2D tex) { if (tex != null && done && data != null) tex.LoadImage(data); }
		public AudioClip audioClip { get { return GetAudioClip(false); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		/// <summary>
		/// The clip carries only the URL's file name, and the downloaded bytes are not decoded into
		/// audio as Unity does.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream) { return done && err == null ? new AudioClip { name = FileName(url) } : null; }

		public void Dispose() { cancel.Cancel(); }

		static string FileName(string url)
		{
			if (string.IsNullOrEmpty(url)) return "";
			Uri u;
			string path = Uri.TryCreate(url, UriKind.Absolute, out u) ? (u.IsFile ? u.LocalPath : u.AbsolutePath) : url.Split('?')[0];
			return Uri.UnescapeDataString(path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1));
		}

		void Start(byte[] postData, Dictionary<string, string> headers)
		{
			Uri u;
			if (string.IsNullOrEmpty(url)) { Finish(null, "Empty URL"); return; }
			if (!Uri.TryCreate(url, UriKind.Absolute, out u)) { ReadFile(url); return; }
			if (u.IsFile) { ReadFile(u.LocalPath); return; }
			if (u.Scheme != Uri.UriSchemeHttp && u.Scheme != Uri.UriSchemeHttps) { Finish(null, "Unsupported URL: " + url); return; }

			var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, u);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
					{
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			if (postData != null && !req.Content.Headers.Contains("Content-Type"))
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");

			Engine.BeginWork();
			string file = cacheFile;
			int generation = Engine.Generation;
			Task.Run(async () =>
			{
				byte[] got = null;
				string fail = null;
				var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				try
				{
					using (req)
					using (var resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token).ConfigureAwait(false))
					{
						foreach (var h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (var h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						hs["STATUS"] = string.Format("HTTP/{0} {1} {2}", resp.Version, (int)resp.StatusCode, resp.ReasonPhrase);
						long? total = resp.Content.Headers.ContentLength;
						using (var s = await resp.Content.ReadAsStreamAsync(cancel.Token).ConfigureAwait(false))
						using (var ms = new MemoryStream())
						{
							var buf = new byte[81920];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token).ConfigureAwait(false)) > 0)
							{
								ms.Write(buf, 0, n);
								if (total > 0) downloadProgress = Math.Min(0.99f, (float)ms.Length / total.Value);
							}
							got = ms.ToArray();
						}
						if (!resp.IsSuccessStatusCode) fail = string.Format("{0} {1}", (int)resp.StatusCode, resp.ReasonPhrase);
						else if (file != null) Caching.Store(file, got);
					}
				}
				catch (OperationCanceledException) { fail = "Aborted"; }
				catch (Exception e) { fail = e.InnerException != null ? e.InnerException.Message : e.Message; }
				if (generation != Engine.Generation) return;
				Engine.Post(() =>
				{
					respHeaders = hs;
					Finish(got, fail);
					Engine.EndWork();
				});
			});
		}

		void ReadFile(string path)
		{
			byte[] got;
			try { got = File.ReadAllBytes(path); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				Finish(null, "Couldn't open file " + path);
				return;
			}
			if (cacheFile != null && !string.Equals(Path.GetFullPath(path), Path.GetFullPath(cacheFile), StringComparison.Ordinal)) Caching.Store(cacheFile, got);
			Finish(got, null);
		}

		void Finish(byte[] got, string fail)
		{
			data = got ?? new byte[0];
			err = fail;
			done = true;
		}

		/// <summary>
		/// A download kept in the cache folder (Caching) under a name made from the URL and version: the first call
		/// downloads and stores the bytes, later calls read them from disk. The CRC is not checked (the bundles are placeholders).
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0u); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, Caching.FileFor(url, version)); }

		/// <summary>Form-encodes the text (UTF-8, '+' for spaces).</summary>
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return s == null ? null : e == Encoding.UTF8 ? WebUtility.UrlEncode(s) : UrlEncode(s, e); }
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : e == Encoding.UTF8 ? WebUtility.UrlDecode(s) : Encoding.UTF8.GetString(WebUtility.UrlDecodeToBytes(e.GetBytes(s), 0, e.GetByteCount(s))); }
		static string UrlEncode(string s, Encoding e)
		{
			var sb = new StringBuilder();
			foreach (var b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*()".IndexOf(c) >= 0) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>Form fields for a POST: url-encoded, or multipart when binary data is added.</summary>
	public partial class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		readonly string boundary = "StandInBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		public WWWForm() { }
		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		/// <summary>
		/// The encoding argument is ignored and data always writes UTF-8, whereas Unity encodes the
		/// value with the given encoding.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}
		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" } };
			}
		}
		public byte[] data
		{
			get
			{
				if (files.Count == 0)
				{
					var parts = new List<string>();
					foreach (var f in fields) parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				var ms = new MemoryStream();
				Action<string> w = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				foreach (var f in fields)
					w("--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					w("--" + boundary + "\r\nContent-Type: " + f.Item4 + "\r\nContent-disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					w("\r\n");
				}
				w("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	/// <summary>The download cache of WWW.LoadFromCacheOrDownload: one file a URL and version, in a folder under Application.temporaryCachePath.</summary>
	public static partial class Caching
	{
		internal static string Folder { get { return Path.Combine(Application.temporaryCachePath, "WWWCache"); } }
		internal static string FileFor(string url, int version)
		{
			using (var sha = SHA1.Create())
				return Path.Combine(Folder, BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url + "\n" + version))).Replace("-", "").ToLowerInvariant());
		}
		internal static void Store(string file, byte[] bytes)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				var tmp = file + ".part" + Guid.NewGuid().ToString("N");
				File.WriteAllBytes(tmp, bytes);
				File.Move(tmp, file, true);
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
		}
		public static bool ready { get { return true; } }
		public static bool enabled { get; set; } = true;
		public static bool compressionEnabled { get; set; } = true;
		/// <summary>
		/// Nothing here removes cache files once this delay passes, whereas Unity's cache deletes
		/// entries that go unused for this long.
		/// </summary>
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		/// <summary>
		/// Only spaceFree reads this value, so Store writes files whatever the limit, whereas
		/// Unity's cache keeps within this space.
		/// </summary>
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static long spaceOccupied
		{
			get
			{
				long n = 0;
				if (Directory.Exists(Folder)) foreach (var f in new DirectoryInfo(Folder).GetFiles()) n += f.Length;
				return n;
			}
		}
		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
		/// <summary>
		/// This only checks that the file exists, whereas Unity also refreshes the entry's
		/// last-used time.
		/// </summary>
		public static bool MarkAsUsed(string url, int version) { return IsVersionCached(url, version); }
		public static bool Authorize(string name, string domain, long size, string signature) { return true; }
		public static bool Authorize(string name, string domain, long size, int expiration, string signature) { return true; }
		/// <summary>Deletes the cache folder. True when it is gone.</summary>
		public static bool CleanCache()
		{
			try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; }
			catch (IOException) { return false; }
			catch (UnauthorizedAccessException) { return false; }
		}
	}
}
