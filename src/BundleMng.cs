using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System;
using SafelyCoroutine;
using UnityEngine;

// for DZCache

[System.Serializable]
public class BundleMng
{
	/// <summary>
	/// Metadata by key; remembering a second entry with the same key replaces the first one.
	/// </summary>
	private Dictionary<string, BundleMetadata> metadataForKeys = new Dictionary<string, BundleMetadata>();
	/// <summary>
	/// Bundles currently held. LoadAllAsync returns these without downloading again, and Unload or
	/// UnloadAll remove them.
	/// </summary>
	private Dictionary<string, AssetBundle> storedBundleMap = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Keys that have downloaded successfully since metadata was last reset. Later loads of these
	/// keys pass CRC_NO_CHECK, and GetNeedDownloadKeys leaves them out.
	/// </summary>
	private HashSet<string> crcCheckedKeys = new HashSet<string>();
	/// <summary>
	/// Each closure starts one batch coroutine, and LoadCoroutine yields on that coroutine before
	/// it dequeues the next closure.
	/// </summary>
	private Queue<Func<Coroutine>> loadQueue = new Queue<Func<Coroutine>>();
	/// <summary>
	/// The parent component starts every coroutine this class runs, so they stop if that component
	/// is disabled or destroyed.
	/// </summary>
	public BundleMng(MonoBehaviour parentComponent)
	{
		PauseDownload = false;
		parent = parentComponent;
	}

	public class BundleMetadata
	{
		/// <summary>
		/// With fileName "a.unity3d" and no key, Key becomes "a"; a null fileName with a null key
		/// throws. An empty Situation matches GetKeysForSituation only when the query is empty.
		/// </summary>
		public BundleMetadata(string fileName, string key = null, string subDir = null, int version = 1, uint crc = 0, string tag = null, string situation = "")
		{
			FileName = fileName;
			Key = key ?? FileName.Replace(".unity3d", string.Empty);
			SubDir = subDir;
			Version = version;
			Crc = crc;
			Tag = tag;
			Situation = situation;
		}
		public string Key { get; private set; }
		public string SubDir { get; private set; }
		public string FileName { get; private set; }
		public int Version { get; private set; }
		public uint Crc { get; private set; }
		public string Tag { get; private set; }
		public string Situation { get; private set; }
	}

	private const int AES_BLOCK_SIZE = 128;
	private const int AES_KEY_SIZE = 128;
	// C# does not provade fixed-size array of bytes like this: byte[128]
	// cf: http://stackoverflow.com/questions/361380/is-it-possible-to-create-a-c-sharp-class-with-fixed-size-arrays
	private static readonly byte[] ENCRYPT_INITIALIZATION_VECTOR
		= new byte[] { 0xe6, 0x61, 0x55, 0x45, 0x07, 0x73, 0xab, 0xa7, 0x61, 0xc4, 0xae, 0x03, 0xc2, 0x6a, 0xad, 0xa9 };

	/// <summary>
	/// With BaseURL B, platform P and SubDir "s", the result is "B/s/P/f.unity3d"; with no SubDir
	/// it is "B/P/f.unity3d".
	/// </summary>
	private string GetUrl(BundleMetadata metadata)
	{
		string platform = Stylish.Platform.NameForBundleUrl;
		if (string.IsNullOrEmpty (metadata.SubDir)) {
			return string.Format ("{0}/{1}/{2}", this.BaseURL, platform, metadata.FileName);
		} else {
			return string.Format ("{0}/{1}/{2}/{3}", this.BaseURL, metadata.SubDir, platform, metadata.FileName);
		}
	}

	/// <summary>
	/// Unity treats a CRC of zero as "do not verify the downloaded data".
	/// </summary>
	private const uint CRC_NO_CHECK = 0;

	/// <summary>
	/// The cached copy is identified by URL plus this fixed number, so a new bundle needs a new URL
	/// or a cleared cache to be fetched again.
	/// </summary>
	private const int WWW_CACHE_VERSION = 1;

	public string BaseURL { get; set; }

	/// <summary>
	/// Only _DownloadItems waits on this flag, and it checks before each download it actually
	/// needs; LoadAllAsync ignores it.
	/// </summary>
	public bool PauseDownload { get; set; }

	public void RememberBundleMetadata(BundleMetadata metadata)
	{
		metadataForKeys[metadata.Key] = metadata;
	}

	/// <summary>
	/// Clearing the checked keys as well means every key is CRC-verified again and is reported by
	/// GetNeedDownloadKeys after a reset.
	/// </summary>
	public void ForgetAllBundleMetadata()
	{
		metadataForKeys.Clear();
		crcCheckedKeys.Clear();
	}

	public void ResetByMasterData() {
		ForgetAllBundleMetadata();
		foreach (var clientAssetBundleVersion in BaseClientAssetBundleVersionsPeer.RetrieveAllWithoutCache ()) {
			string subDir = clientAssetBundleVersion.SubDir();
			BundleMetadata metadata = new BundleMetadata (clientAssetBundleVersion.FileName(), null, subDir, (int)clientAssetBundleVersion.Version(), (uint)clientAssetBundleVersion.Crc(), clientAssetBundleVersion.Tag(), clientAssetBundleVersion.Situation());
			RememberBundleMetadata (metadata);
		}
	}

	/// <summary>
	/// The query is lazy, so it reflects both sets at the moment it is enumerated, not at the
	/// moment of the call.
	/// </summary>
	public IEnumerable<string> GetNeedDownloadKeys()
	{
		return metadataForKeys.Keys.Except(crcCheckedKeys);
	}

	public IEnumerable<string> GetKeysForSituation(string situation)
	{
		// This is a substring match: the query "home" matches a Situation of "home,shop". A null
		// Situation throws here.
		return metadataForKeys.Values.Where(m => m.Situation.Contains(situation)).Select(m => m.Key);
	}

	public IEnumerable<string> GetKeysForTag(string tag)
	{
		// This is an exact match, so a null query returns bundles that have no tag.
		return metadataForKeys.Values.Where(m => m.Tag == tag).Select(m => m.Key);
	}

	private BundleMetadata GetBundleMetadata(string key)
	{
		if (metadataForKeys.ContainsKey(key))
		{
			return metadataForKeys[key];
		}
		return null;
	}

	private MonoBehaviour parent;

	public Action<string, string> DefaultOnFailCallback;
	public Action<System.Exception> DefaultOnException;
	private Coroutine loadCoroutine;
	private Aes AES;

	/// <summary>
	/// The callback receives the stored bundle, or null when none was kept (for example a
	/// sound_effect or usm tag). On failure, only onFailCallback runs.
	/// </summary>
	public void Load(string key, Action<AssetBundle> finishCallback = null, Action<string, string> onFailCallback = null)
	{
		var keys = new[] { key };
		this.LoadItemsDictionary(keys, bundles => {
			if (finishCallback != null) {
				finishCallback(bundles.Values.FirstOrDefault());
			}
		}, onFailCallback: onFailCallback);
	}

	/// <summary>
	/// Each yield waits for a whole batch to finish. Keys enqueued while a batch runs are picked up
	/// by the same loop, and resetting the field afterwards lets AddAndRunQueue start a fresh
	/// drain.
	/// </summary>
	private IEnumerator LoadCoroutine()
	{
		while (0 < this.loadQueue.Count) {
			var next = this.loadQueue.Dequeue();
			yield return next();
		}
		this.loadCoroutine = null;
	}
	private void AddAndRunQueue(Func<Coroutine> load)
	{
		this.loadQueue.Enqueue(load);
		// The drain coroutine is started only when none is running; otherwise the new work simply
		// waits in the queue.
		if (this.loadCoroutine == null) {
			this.loadCoroutine = parent.StartCoroutineSafely(LoadCoroutine(), this.DefaultOnException);
		}
	}

	public void LoadItemsDictionary(IEnumerable<string> keys, Action<Dictionary<string, AssetBundle>> finishCallback = null, Action<int, int, float> progressCallback = null, Action<string, string> onFailCallback = null, Action<Exception> onException = null, Action<BundleMetadata, int, int> onLoadBundleSuccess = null)
	{
		// Copying the keys now fixes the batch contents, even though the batch may start only
		// after earlier batches finish.
		var requestQueue = new Queue<string>(keys);
		AddAndRunQueue(() => parent.StartCoroutineSafely(LoadAllAsync(requestQueue, progressCallback, onLoadBundleSuccess, finishCallback, onFailCallback), onException ?? DefaultOnException));
	}

	public bool Unload(string key, bool unloadAllLoadedObjects = false)
	{
		if (!storedBundleMap.ContainsKey(key)) {
			return false;
		}
		var bundle = storedBundleMap[key];
		bundle.Unload(unloadAllLoadedObjects);
		storedBundleMap.Remove(key);
		this.DebugUpdateInfo();
		return true;
	}

	/// <summary>
	/// All keys are attempted, because &amp;= does not short-circuit; the result is true only if
	/// every key was held.
	/// </summary>
	public bool Unload(IEnumerable<string> keys, bool unloadAllLoadedObjects)
	{
		var result = true;
		foreach (string key in keys) {
			result &= Unload(key, unloadAllLoadedObjects);
		}
		return result;
	}

	public void UnloadAll()
	{
		foreach (var bundle in storedBundleMap.Values) {
			// Passing false keeps objects already loaded from the bundles alive.
			bundle.Unload(false);
		}
		storedBundleMap.Clear();
		this.DebugUpdateInfo();
	}

	/// <summary>
	/// Progress counts from 1: with three keys, nowCount is 1, 2, 3. A missing metadata entry or a
	/// download error calls the fail callback, drops the remaining keys and ends without calling
	/// finishCallback. Keys where NeedUpdate is false count as successes but add no bundle.
	/// </summary>
	private IEnumerator LoadAllAsync(Queue<string> requestQueue, Action<int, int, float> progressCallback = null, Action<BundleMetadata, int, int> onLoadBundleSuccess = null, Action<Dictionary<string, AssetBundle>> finishCallback = null, Action<string, string> onFailCallback = null)
	{
		var allCount = requestQueue.Count;
		var loadedBundles = new Dictionary<string, AssetBundle>(allCount);
		// Unity's cache must be ready before LoadFromCacheOrDownload can be used.
		while (!Caching.ready) { yield return null; }
		while (requestQueue.Count > 0) {
			var key = requestQueue.Dequeue();
			var metadata = GetBundleMetadata(key);
			var nowCount = allCount - requestQueue.Count;
			if (metadata == null) {
				var onFail = onFailCallback ?? DefaultOnFailCallback;
				onFail(key, "metadata not found: " + key);
				requestQueue.Clear();
				yield break;
			}
			if (storedBundleMap.ContainsKey(key)) {
				loadedBundles[key] = storedBundleMap[key];
				if (progressCallback != null) { progressCallback (allCount, nowCount, 1f); }
				if (onLoadBundleSuccess != null) { onLoadBundleSuccess (metadata, allCount, nowCount); }
			} else if (!this.NeedUpdate(metadata)) {
				if (onLoadBundleSuccess != null) { onLoadBundleSuccess (metadata, allCount, nowCount); }
			} else {
				var url = this.GetUrl(metadata);
				// The CRC is verified only until a key first succeeds.
				var crc = crcCheckedKeys.Contains(key) ? CRC_NO_CHECK : metadata.Crc;
				using (var www = WWW.LoadFromCacheOrDownload (url, BundleMng.WWW_CACHE_VERSION, crc)) {
					if (progressCallback != null) {
						while (!www.isDone) {
							progressCallback(allCount, nowCount, www.progress);
							yield return null;
						}
						progressCallback(allCount, nowCount, 1f);
					} else {
						yield return www;
					}
					var error = GetErrorFromWww (www, metadata);
					if (error == null) {
						crcCheckedKeys.Add(key);
						// The hook returns null for the sound_effect and usm tags and for failed
						// decryption. The key still counts as a success, but no bundle is stored.
						var assetBundle = this.HookForBundleConverter (metadata, www);
						if (assetBundle != null) {
							// Naming the bundle after its key lets callers match loaded bundles
							// back to metadata.
							assetBundle.name = metadata.Key;
							storedBundleMap.Add (key, assetBundle);
							DebugUpdateInfo();
							loadedBundles[key] = assetBundle;
						}
						if (onLoadBundleSuccess != null) { onLoadBundleSuccess (metadata, allCount, nowCount); }
					} else {
						var onFail = onFailCallback ?? DefaultOnFailCallback;
						onFail (key, error);
						requestQueue.Clear();
						yield break;
					}
				}
			}
		}
		// Waiting until the end of the frame delays finishCallback until the current frame has
		// rendered.
		yield return new WaitForEndOfFrame ();
		if (finishCallback != null) {
			finishCallback (loadedBundles);
		}
	}

	private void DebugUpdateInfo() {
	}

#region download only
	/// <summary>
	/// This bypasses loadQueue, so it can run at the same time as queued loads; it only warms the
	/// cache and keeps no bundles.
	/// </summary>
	public void DownloadItems(IEnumerable<string> keys, Action finishCallback = null, Action<string, string> onFailCallback = null, Action<BundleMetadata, int, int> onDownloadProgress = null)
	{
		parent.StartCoroutine(_DownloadItems(keys, onDownloadProgress, finishCallback, onFailCallback));
	}

	/// <summary>
	/// Keys already CRC-checked are reported at once without any network access. Progress is
	/// reported as i + 1 of allCount, and the first failure stops the loop without calling
	/// finishCallback.
	/// </summary>
	private IEnumerator _DownloadItems(IEnumerable<string> keys, Action<BundleMetadata, int, int> onDownloadProgress = null, Action finishCallback = null, Action<string, string> onFailCallback = null)
	{
		var keysArray = keys.ToArray();
		var allCount = keysArray.Length;
		while (!Caching.ready) { yield return null; }
		for (var i = 0; i < allCount; i++) {
			var key = keysArray[i];
			var metadata = GetBundleMetadata(key);
			if (metadata == null) {
				var onFail = onFailCallback ?? DefaultOnFailCallback;
				onFail(key, "metadata not found: " + key);
				yield break;
			}
			var url = this.GetUrl(metadata);
			if (crcCheckedKeys.Contains(key)) {
				if (onDownloadProgress != null) {
					onDownloadProgress(metadata, allCount, i + 1);
				}
			} else if (!this.NeedUpdate(metadata)) {
				if (onDownloadProgress != null) {
					onDownloadProgress(metadata, allCount, i + 1);
				}
			} else {
				while (this.PauseDownload) { yield return null; }
				var crc = metadata.Crc;
				using (var www = WWW.LoadFromCacheOrDownload (url, BundleMng.WWW_CACHE_VERSION, crc)) {
					yield return www;
					var error = GetErrorFromWww (www, metadata);
					if (error == null) {
						crcCheckedKeys.Add(key);
						// In download-only mode, a usm bundle still writes its file and a
						// sound_effect bundle still prepares its clips; only the return value is
						// discarded.
						this.HookForBundleConverter (metadata, www, true);
						if (onDownloadProgress != null) {
							onDownloadProgress(metadata, allCount, i + 1);
						}
					} else {
						var onFail = onFailCallback ?? DefaultOnFailCallback;
						onFail (key, error);
						yield break;
					}
				}
			}
		}
		yield return new WaitForEndOfFrame ();
		if (finishCallback != null) {
			finishCallback ();
		}
	}
#endregion

#region Hooks
	private AssetBundle HookForBundleConverter(BundleMetadata metadata, WWW www, bool isDownloadOnly = false) {
		if (string.IsNullOrEmpty (metadata.Tag)) {
			return isDownloadOnly ? null : www.assetBundle;
		} else {
			switch (metadata.Tag) {
			case "encrypted_sound_music":
				if (isDownloadOnly) { return null; }
				var decryptedBundle = default(AssetBundle);
				// Each TextAsset is decrypted in turn until one yields a bundle. A
				// CryptographicException (for example bad padding) just moves on to the next
				// asset.
				foreach (var textAsset in www.assetBundle.LoadAll(typeof(TextAsset))) {
					var encryptedAsset = textAsset as TextAsset;
					using (var decryptor = this.AES.CreateDecryptor()) {
						try {
							var decryptedBytes = decryptor.TransformFinalBlock (encryptedAsset.bytes, 0, encryptedAsset.bytes.Length);
							decryptedBundle = AssetBundle.CreateFromMemoryImmediate(decryptedBytes);
							if (decryptedBundle != null) {
								break;
							}
						} catch (CryptographicException) {
							// ignore it
						}
					}
				}
				// The encrypted source bundle and its assets are released whether or not
				// decryption succeeded, so the caller gets null on failure.
				www.assetBundle.Unload (true);
				return decryptedBundle;
			case "sound_effect":
				// Every asset is cast to AudioClip, so any other asset type in such a bundle
				// throws InvalidCastException.
				var ses = www.assetBundle.LoadAll().Cast<AudioClip>().ToArray();
				AudioPlayer.GetInstance().prepareSE(ses);
				www.assetBundle.Unload (false);
				return null;
			case "usm":
				// Old marker files for the key are deleted, Key.usm is written, and then an empty
				// marker named with the CRC is created. For Key "op" and Crc 123 the marker is
				// "op_CRC_123". A metadata CRC change makes NeedUpdate true again.
				var movieDirectory = string.Format ("{0}/{1}", PathUtil.CacheDataPath, metadata.SubDir);
				if (!Directory.Exists (movieDirectory)) {
					Directory.CreateDirectory (movieDirectory);
				}
				var movieCrcFiles = Directory.GetFiles (movieDirectory, GetUsmCrcFilenamePrefix (metadata) + "*");
				for (var i = 0; i < movieCrcFiles.Length; i++) {
					File.Delete (movieCrcFiles[i]);
				}
				var filename = metadata.Key + ".usm";
				var assetOfUsm = www.assetBundle.Load (filename) as TextAsset;
				if (assetOfUsm != null) {
					var dFilePath = Path.Combine(movieDirectory, filename);
					File.Delete (dFilePath);
					File.WriteAllBytes (dFilePath, assetOfUsm.bytes);
					// The marker is written only after the file, so a missing asset or an
					// interrupted write leaves the key marked as needing an update.
					File.Create (GetUsmCrcFilePath(metadata)).Close();
				}
				www.assetBundle.Unload (true);
				return null;
			default:
				return isDownloadOnly ? null : www.assetBundle;
			}
		}
	}
#endregion

	private string GetErrorFromWww(WWW www, BundleMetadata metadata)
	{
		// Null means success. A WWW that is not done, for example after an interrupted yield, is
		// reported with the file name only.
		if (www.isDone) {
			if (string.IsNullOrEmpty (www.error)) {
				return null;
			} else {
				return "error : " + www.error + " url : " + www.url;
			}
		} else {
			return "path : " + metadata.FileName;
		}
	}

	/// <summary>
	/// Only usm bundles can be skipped, based on whether their CRC marker file exists; every other
	/// tag always downloads.
	/// </summary>
	private bool NeedUpdate(BundleMetadata metadata) {
		if (string.IsNullOrEmpty (metadata.Tag)) {
			return true;
		} else {
			switch (metadata.Tag) {
			case "usm":
				return !File.Exists (GetUsmCrcFilePath (metadata));
			default:
				return true;
			}
		}
	}

	private static string GetUsmCrcFilenamePrefix(BundleMetadata metadata) {
		return  metadata.Key + "_CRC_";
	}
	private static string GetUsmCrcFilePath(BundleMetadata metadata) {
		var dir = Path.Combine(PathUtil.CacheDataPath, metadata.SubDir);
		var path = Path.Combine (dir, GetUsmCrcFilenamePrefix (metadata) + metadata.Crc);
		return path;
	}

#region cache update
	/// <summary>
	/// Deleting everything under the cache data path also removes the usm markers, so every
	/// NeedUpdate check returns true afterwards.
	/// </summary>
	public IEnumerator ClearCache()
	{
		this.UnloadAll (); yield return null;
		Caching.CleanCache ();
		yield return parent.StartCoroutine (ClearCacheDataDirectory ()); // DocumentRoot(CacheData以下)のクリア
	}

	private IEnumerator ClearCacheDataDirectory()
	{
		// The in-memory states tied to cached files are reset before those files are deleted.
		DataBaseManager.Reset ();
		DZCache.Reset ();
		StylishVersion.MasterDataVersion = null;
		yield return null;
		DirectoryInfo cacheDataDir = new DirectoryInfo(PathUtil.CacheDataPath);
		foreach (DirectoryInfo dir in cacheDataDir.GetDirectories())
		{
			dir.Delete (true);
			// Yielding after each deletion spreads the disk work over several frames.
			yield return null;
		}
		foreach (FileInfo file in cacheDataDir.GetFiles())
		{
			file.Delete ();
			yield return null;
		}
	}

	// ref.: http://stackoverflow.com/questions/2659214/why-do-i-need-to-do-paddingpkcs7-to-be-compatible-with-java-and-android/2786511#2786511
	/// <summary>
	/// バンドルライブラリで使われる AES 共通鍵コンテナを生成し初期化する
	/// </summary>
	private void CreateAesInstance(string secretKey) {
		// 既存のインスタンスがあればいったんリセットしてから再生成
		if (this.AES != null) {
			this.AES.Clear (); // clear contained keys
			this.AES = null;
		}
		var aes = new AesManaged ();
		aes.BlockSize = AES_BLOCK_SIZE; // set IV block size to 128 bit
		aes.KeySize = AES_KEY_SIZE; // key size 128 bit
		aes.Mode = CipherMode.CBC; // cipher mode CBC
		aes.Padding = PaddingMode.PKCS7; // block padding format
		// The key is the UTF-8 bytes of the secret, so their length must be a valid AES key size
		// of 16, 24 or 32 bytes. A 16-character ASCII secret gives the 128 bits set above.
		aes.Key = Encoding.UTF8.GetBytes(secretKey);
		// Every decryption uses this same fixed IV together with the configured key.
		aes.IV = BundleMng.ENCRYPT_INITIALIZATION_VECTOR;
		this.AES = aes;
	}


	/// <summary>復号を行うために必要な共通鍵情報を設定する</summary>
	public void SetEncryptedAssetBundleSecretKey(string secretKey) {
		// Calling this again discards the earlier key material and builds a new cipher.
		this.CreateAesInstance (secretKey);
	}

	// ref.: http://stackoverflow.com/questions/8722988/unity-3d-what-can-i-use-for-aes-encryption-decryption/18305479#18305479
	/// <summary>
	/// AES 共通鍵暗号を利用して暗号化された情報をバンドルオブジェクトへ変換する。
	/// </summary>
	/// <param name="cryptedBytes">AES 暗号化されたデータ</param>
	public void Decrypt(byte[] cryptedBytes, Action<AssetBundle> finishCallback, Action onFailCallback = null){
		// This bypasses loadQueue and runs as its own coroutine.
		parent.StartCoroutine (_Decrypt(cryptedBytes, finishCallback, onFailCallback));
	}
	/// <summary>
	/// Empty input, a decryption error or a null bundle all call onFailCallback; finishCallback
	/// runs only with a non-null bundle, after the asynchronous bundle creation finishes.
	/// </summary>
	private IEnumerator _Decrypt(byte[] cryptedBytes, Action<AssetBundle> finishCallback, Action onFailCallback = null)
	{
		if (cryptedBytes == null || cryptedBytes.Length == 0) {
			if (onFailCallback != null) { onFailCallback (); }
			yield break;
		}

		using (ICryptoTransform decryptor = this.AES.CreateDecryptor()) {
			byte[] decryptedBytes = null;
			try {
				decryptedBytes = decryptor.TransformFinalBlock(cryptedBytes, 0, cryptedBytes.Length);
			} catch (System.Security.Cryptography.CryptographicException) {
				if (onFailCallback != null) { onFailCallback (); }
				yield break;
			}
			var acr = AssetBundle.CreateFromMemory(decryptedBytes);
			yield return acr;
			var bundle = acr.assetBundle;
			if (bundle != null) {
				finishCallback (bundle);
			} else {
				if (onFailCallback != null) { onFailCallback (); }
				yield break;
			}
		}
	}
#endregion
}
