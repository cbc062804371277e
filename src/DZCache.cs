/*
 * Caches images fetched by URL in named groups, each with an in-memory dictionary of textures and
 * a directory of files on disk, both trimmed to byte limits taken from a config asset in
 * Resources. Init must run first, because it loads the config and creates the group dictionary
 * that GetCacheGroup reads; groups are then built on their first request. A request is answered
 * from memory when a new-enough entry exists; otherwise a thread-pool task looks for matching
 * files on disk and falls back to an HTTP download. Each hit or load enqueues an UpdateTask, and
 * one worker drains that queue, refreshing the memory entry, writing or renaming the disk file,
 * and trimming both caches after the last queued task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BestHTTP;
using UnityEngine;

public class DZCache
{
    /// <summary>
    /// Resources path of the DZCacheConf asset that Init loads; it holds the settings for each
    /// group.
    /// </summary>
    private static readonly string CONFIG_RESOURCE_PATH = "Stylish/DZCache/CacheConf";

    /// <summary>
    /// Persistent and temporary roots; each group gets a subdirectory of one of them, chosen by
    /// UseTemporaryCachePath, and FlushAll deletes the subdirectories of both.
    /// </summary>
    private static readonly string SAVE_ROOT_DIR = Path.Combine(PathUtil.CacheDataPath, "DZCache");
    private static readonly string TEMP_SAVE_ROOT_DIR = Path.Combine(Application.temporaryCachePath, "DZCache");

    /// <summary>
    /// Joins the three parts of a cache file name, timestamp, URL hash and version, as in
    /// "T_dzc_H_dzc_3"; readers split on it and expect exactly three parts.
    /// </summary>
    private static readonly string FILE_NAME_DELIMITER = "_dzc_";
    /// <summary>
    /// Array form needed by the string.Split overload that takes string separators.
    /// </summary>
    private static readonly string[] FILE_NAME_DELIMITERS = { FILE_NAME_DELIMITER };

    /// <summary>
    /// Null until Init runs and again after Reset.
    /// </summary>
    private static DZCacheConf cacheConf;
    /// <summary>
    /// Groups keyed by group name; GetCacheGroup reads it directly, so Init has to be called before
    /// any ImageForURL.
    /// </summary>
    private static Dictionary<string, CacheGroup> cacheGroup;

    /// <summary>
    /// One named cache: the memory dictionary and the disk directory, both kept current by a single
    /// background worker fed through updateTaskQueue.
    /// </summary>
    class CacheGroup
    {
        private ReaderWriterLockSlim memRWLock;
        private ReaderWriterLockSlim taskQueueRWLock;
        /// <summary>
        /// Key is the hash from GetHash, which is also the middle part of the matching disk file
        /// name.
        /// </summary>
        private Dictionary<string, MemoryCache> memoryCacheDict; // [key: file_name, value: MemoryCache]
        /// <summary>
        /// The head task stays in the queue while the worker processes it and is removed
        /// afterwards, so a count of 1 right after an enqueue means no worker is running.
        /// </summary>
        private Queue<UpdateTask> updateTaskQueue;
        private static MD5 md5 = new MD5CryptoServiceProvider();

        string Name { get; set; }
        /// <summary>
        /// Byte budgets; the trim step compares them against summed FileSize values and summed file
        /// lengths.
        /// </summary>
        long MemoryLimitSize { get; set; }
        long StorageLimitSize { get; set; }
        bool UseTemporaryCachePath { get; set; }
        string SaveDir { get; set; }

        /// <summary>
        /// Uppercase hex of the MD5 of the UTF-8 URL, always 32 characters, because BitConverter
        /// gives "AB-CD-..." and the dashes are stripped.
        /// </summary>
        private static string GetHash(string input)
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }

        /// <summary>
        /// Copies the group settings, picks the root by UseTemporaryCachePath and creates the group
        /// directory if it does not exist yet.
        /// </summary>
        public CacheGroup(DZCacheGroupConf conf)
        {
            Name = conf.Name;
            MemoryLimitSize = conf.MemoryLimitSize;
            StorageLimitSize = conf.StorageLimitSize;
            UseTemporaryCachePath = conf.UseTemporaryCachePath;
            if (UseTemporaryCachePath)
            {
                SaveDir = Path.Combine(DZCache.TEMP_SAVE_ROOT_DIR, Name);
            }
            else
            {
                SaveDir = Path.Combine(DZCache.SAVE_ROOT_DIR, Name);
            }
            if (!Directory.Exists(SaveDir))
            {
                Directory.CreateDirectory(SaveDir);
            }

            this.memRWLock = new ReaderWriterLockSlim();
            this.taskQueueRWLock = new ReaderWriterLockSlim();
            this.memoryCacheDict = new Dictionary<string, MemoryCache>();
            this.updateTaskQueue = new Queue<UpdateTask>();
        }

        ~CacheGroup()
        {
            if (this.memRWLock != null)
            {
                this.memRWLock.Dispose();
            }
            if (this.taskQueueRWLock != null)
            {
                this.taskQueueRWLock.Dispose();
            }
        }

        /// <summary>
        /// Drops pending tasks first and then all textures in memory; files on disk are left in
        /// place.
        /// </summary>
        public void FlushMemoryCache()
        {
            this.taskQueueRWLock.EnterWriteLock();
            try
            {
                this.updateTaskQueue.Clear();
            }
            finally
            {
                this.taskQueueRWLock.ExitWriteLock();
            }

            this.memRWLock.EnterWriteLock();
            try
            {
                this.memoryCacheDict.Clear();
            }
            finally
            {
                this.memRWLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Empty URLs and versions below 1 fail at once. A memory hit calls completeCallback
        /// synchronously on the calling thread and queues an update that refreshes its recency; a
        /// miss hands the disk and network work to the thread pool.
        /// </summary>
        public void ImageForURL(string url, long version, Action<string, Texture> completeCallback, Action errorCallback)
        {
            if (string.IsNullOrEmpty(url) || version <= 0)
            {
                if (errorCallback != null)
                {
                    errorCallback();
                }
                return;
            }

            string fileName = GetHash(url);
            MemoryCache cache = GetFromMemory(fileName, version);


            if (cache != null)
            {
                if (completeCallback != null)
                {
                    completeCallback(url, cache.Texture);
                }
                // No bytes are passed, so the worker only renames the existing disk file with a
                // fresh timestamp instead of rewriting it.
                EnqueueUpdateAsyncTask(fileName, version, cache.Texture, cache.FileSize);
            }
            else
            {
                LoadAsyncFromStorageOrRemoteHostDelegate temp = new LoadAsyncFromStorageOrRemoteHostDelegate(LoadAsyncFromStorageOrRemoteHost);
                System.Threading.Tasks.Task.Run(() => temp(url, fileName, version, completeCallback, errorCallback));
            }
        }

        /// <summary>
        /// Returns null when the key is absent or the stored version is older than the one
        /// requested; for example, stored 3 misses a request for 5 but serves a request for 2.
        /// </summary>
        private MemoryCache GetFromMemory(string key, long version)
        {
            MemoryCache cache;
            this.memRWLock.EnterReadLock();
            try
            {
                if (!this.memoryCacheDict.TryGetValue(key, out cache) || !cache.IsValidVersion(version))
                {
                    cache = null;
                }
            }
            finally
            {
                this.memRWLock.ExitReadLock();
            }
            return cache;
        }

        private delegate void LoadAsyncFromStorageOrRemoteHostDelegate(string url, string fileName, long version, Action<string, Texture> completeCallback, Action errorCallback);
        /// <summary>
        /// Runs on a thread-pool thread. Files that match the hash but have a bad name are deleted,
        /// files new enough are decoded on the main thread, and only when none qualifies is the URL
        /// downloaded.
        /// </summary>
        private void LoadAsyncFromStorageOrRemoteHost(string url, string fileName, long inVersion, Action<string, Texture> completeCallback, Action errorCallback)
        {
            bool isExist = false;
            // The wildcard matches the hash anywhere in the name, so timestamp and version parts
            // do not need to be known.
            string[] files = Directory.GetFiles(SaveDir, "*" + fileName + "*");
            for (int i = 0; i < files.Length; i++)
            {
                string file = Path.GetFileName(files[i]);
                string[] data = file.Split(DZCache.FILE_NAME_DELIMITERS, StringSplitOptions.None);
                // A name that does not split into timestamp, hash and version is removed so later
                // scans skip it.
                if (data.Length != 3)
                {
                    File.Delete(files[i]);
                    continue;
                }

                long fileVersion = 0;
                try
                {
                    // A non-numeric version part raises FormatException, and that file is deleted
                    // as well.
                    fileVersion = Convert.ToInt64(data[2]);
                }
                catch (FormatException)
                {
                    File.Delete(files[i]);
                    continue;
                }

                // Older versions stay on disk here; when the download finishes, the worker deletes
                // every file for this hash before writing the new one.
                if (fileVersion >= inVersion)
                {
                    byte[] bytes = File.ReadAllBytes(files[i]);
                    // Texture creation is handed to a MainThreadTask because this method runs on a
                    // thread-pool thread through Task.Run, and Unity textures are created here
                    // only inside the main-thread task.
                    MainThreadTask task = new MainThreadTask(() =>
                    {
                        Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                        tex.LoadImage(bytes);
                        tex.Apply(false, true);

                        if (completeCallback != null)
                        {
                            completeCallback(url, tex);
                        }
                        EnqueueUpdateAsyncTask(fileName, fileVersion, tex, bytes.Length);
                    });
                    task.Start();

                    // The loop does not stop at the first match, so each qualifying file starts
                    // its own main-thread load and callback.
                    isExist = true;
                }
            }

            if (isExist)
            {
                return;
            }

            // Downloads the image; the callback decodes the data into a texture and reports
            // success, and any missing or failed response goes to errorCallback.
            HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, true, true, (req, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                    tex.LoadImage(response.Data);
                    tex.Apply(false, true);

                    if (completeCallback != null)
                    {
                        completeCallback(url, tex);
                    }
                    // The downloaded bytes are passed on so the worker writes a new file tagged
                    // with the requested version.
                    EnqueueUpdateAsyncTask(fileName, inVersion, tex, response.Data.Length, response.Data);
                }
                else
                {
                    if (errorCallback != null)
                    {
                        errorCallback();
                    }
                }
            });
            request.Send();
        }

        /// <summary>
        /// Tasks with an empty name, a version below 1 or a size below 1 are dropped. A worker
        /// starts only when this enqueue makes the count 1; enqueues during a run see 2, 3 and so
        /// on and rely on the running worker's loop.
        /// </summary>
        private void EnqueueUpdateAsyncTask(string fileName, long inVersion, Texture2D tex, int fileSize, byte[] bytes = null)
        {
            if (string.IsNullOrEmpty(fileName) || inVersion <= 0 || fileSize <= 0)
            {
                return;
            }

            UpdateTask task = new UpdateTask(fileName, inVersion, tex, fileSize, bytes);

            int count = 0;
            this.taskQueueRWLock.EnterWriteLock();
            try
            {
                this.updateTaskQueue.Enqueue(task);
                count = this.updateTaskQueue.Count;
            }
            finally
            {
                this.taskQueueRWLock.ExitWriteLock();
            }

            if (count == 1)
            {
                UpdateMemoryAndStorageDelegate temp = new UpdateMemoryAndStorageDelegate(UpdateAsyncMemoryAndStorage);
                System.Threading.Tasks.Task.Run(() => temp());
            }
        }

        private delegate void UpdateMemoryAndStorageDelegate();
        /// <summary>
        /// Peeks the head task, applies it to memory and disk, then dequeues it and moves on to the
        /// next, until the queue is empty. Any exception empties the queue, so the next enqueue
        /// starts a fresh worker.
        /// </summary>
        private void UpdateAsyncMemoryAndStorage()
        {
            try
            {
                UpdateTask task = null;
                this.taskQueueRWLock.EnterReadLock();
                try
                {
                    if (updateTaskQueue.Count <= 0)
                    {
                        return;
                    }
                    task = updateTaskQueue.Peek();
                }
                finally
                {
                    this.taskQueueRWLock.ExitReadLock();
                }

                while (task != null)
                {
                    string fileName = task.fileName;
                    long inVersion = task.version;
                    Texture2D tex = task.tex;
                    int fileSize = task.fileSize;
                    byte[] bytes = task.bytes;

                    // memory cache
                    MemoryCache memoryCache;
                    // The worker writes the dictionary under memRWLock, as GetFromMemory and the flush
                    // read and clear it.
                    this.memRWLock.EnterWriteLock();
                    try
                    {
                        // The entry is replaced when it is absent or older than the task's
                        // version; otherwise the existing entry is kept and only its access time
                        // is refreshed.
                        if (!this.memoryCacheDict.TryGetValue(fileName, out memoryCache) || !memoryCache.IsValidVersion(inVersion))
                        {
                            memoryCache = new MemoryCache(fileName, inVersion, tex, fileSize);
                            this.memoryCacheDict[fileName] = memoryCache;
                        }
                    }
                    finally
                    {
                        this.memRWLock.ExitWriteLock();
                    }
                    // LastMsec orders entries for the memory trim below, newest first.
                    memoryCache.UpdateLastMsec();

                    // file cache
                    DirectoryInfo myFolder = new DirectoryInfo(SaveDir);
                    // A tick is 100 ns, so dividing by 100000 gives 10 ms units. This value
                    // becomes the file name prefix, so sorting names also sorts by timestamp while
                    // the timestamps have the same number of digits.
                    long timestamp = DateTime.UtcNow.Ticks / 100000L;

                    // Bytes are present only after a download: every file for this hash is deleted
                    // and one new file is written.
                    if (bytes != null)
                    {
                        string[] exist_files = Directory.GetFiles(SaveDir, "*" + fileName + "*");
                        for (int i = 0; i < exist_files.Length; i++)
                        {
                            File.Delete(exist_files[i]);
                        }

                        File.WriteAllBytes(Path.Combine(SaveDir, timestamp + DZCache.FILE_NAME_DELIMITER + fileName + DZCache.FILE_NAME_DELIMITER + inVersion), bytes);
                    }
                    else
                    {
                        // With no new bytes, a single existing file is renamed with the current
                        // timestamp to mark it as recently used, while several matches are all
                        // deleted.
                        FileInfo[] exist_files = myFolder.GetFiles("*" + fileName + "*");
                        if (exist_files.Length == 1)
                        {
                            long existVersion = 0;
                            try
                            {
                                string[] data = exist_files[0].Name.Split(DZCache.FILE_NAME_DELIMITERS, StringSplitOptions.None);
                                if (data.Length == 3)
                                {
                                    existVersion = Convert.ToInt64(data[2]);
                                }
                            }
                            catch (FormatException)
                            {
                            }

                            // The larger version wins; for example, a file version 5 and a task
                            // version 3 keep 5 in the new name.
                            existVersion = existVersion >= inVersion ? existVersion : inVersion;
                            string filePath = Path.Combine(exist_files[0].DirectoryName, timestamp + DZCache.FILE_NAME_DELIMITER + fileName + DZCache.FILE_NAME_DELIMITER + existVersion);
                            exist_files[0].MoveTo(filePath);
                        }
                        else if (exist_files.Length > 1)
                        {
                            for (int i = 0; i < exist_files.Length; i++)
                            {
                                File.Delete(exist_files[i].FullName);
                            }
                        }
                    }

                    int count = 0;
                    this.taskQueueRWLock.EnterReadLock();
                    try
                    {
                        count = this.updateTaskQueue.Count;
                    }
                    finally
                    {
                        this.taskQueueRWLock.ExitReadLock();
                    }
                    // check cache limit size
                    if (count == 1)
                    {
                        List<string> tempRemoveMemeoryKeys = new List<string>();
                        // The query is deferred, so it is enumerated inside the read lock below,
                        // newest access first.
                        var list = from entry in memoryCacheDict orderby entry.Value.LastMsec descending select entry;
                        long totalSize = 0;
                        this.memRWLock.EnterReadLock();
                        try
                        {
                            foreach (var entry in list)
                            {
                                totalSize += entry.Value.FileSize;
                                // Entries are kept while the running total stays within the limit.
                                // For limit 100 and sizes 60, 30, 20, 10, the totals are 60, 90,
                                // 110 and 120, so the last two are removed.
                                if (totalSize > this.MemoryLimitSize)
                                {
                                    tempRemoveMemeoryKeys.Add(entry.Key);
                                }
                            }
                        }
                        finally
                        {
                            this.memRWLock.ExitReadLock();
                        }
                        // Keys collected under the read lock are removed under a separate write
                        // lock.
                        if (tempRemoveMemeoryKeys.Count > 0)
                        {
                            this.memRWLock.EnterWriteLock();
                            try
                            {
                                for (int i = 0; i < tempRemoveMemeoryKeys.Count; i++)
                                {
                                    this.memoryCacheDict.Remove(tempRemoveMemeoryKeys[i]);
                                }
                            }
                            finally
                            {
                                this.memRWLock.ExitWriteLock();
                            }
                        }

                        // Disk follows the same rule, ordering by file name, which is by timestamp
                        // prefix, newest first, and summing file lengths.
                        FileInfo[] files = myFolder.GetFiles("*" + DZCache.FILE_NAME_DELIMITER + "*");
                        var fileList = from file in files orderby file.Name descending select file;
                        totalSize = 0;
                        foreach (var file in fileList)
                        {
                            totalSize += file.Length;
                            if (totalSize > this.StorageLimitSize)
                            {
                                File.Delete(file.FullName);
                            }
                        }
                    }

                    // The task is removed only now, after its work, which keeps the count above 0
                    // during processing and stops a second worker from starting.
                    this.taskQueueRWLock.EnterWriteLock();
                    try
                    {
                        if (this.updateTaskQueue.Count > 0)
                        {
                            this.updateTaskQueue.Dequeue();
                        }
                        task = this.updateTaskQueue.Count > 0 ? this.updateTaskQueue.Peek() : null;
                    }
                    finally
                    {
                        this.taskQueueRWLock.ExitWriteLock();
                    }
                }

            }
            catch (Exception)
            {
                // After a failure the remaining tasks are discarded, not retried.
                this.taskQueueRWLock.EnterWriteLock();
                try
                {
                    updateTaskQueue.Clear();
                }
                finally
                {
                    this.taskQueueRWLock.ExitWriteLock();
                }
            }

        }
    }
    /// <summary>
    /// A cached texture with the version it was loaded for, its byte size and its last access time.
    /// </summary>
    class MemoryCache
    {
        private long version;
        private Texture2D texture;
        private int fileSize;
        /// <summary>
        /// Same 10 ms units as the disk file timestamps.
        /// </summary>
        private long lastMsec;

        public MemoryCache(string inFaileName, long inVersion, Texture2D inTexture, int inFileSize)
        {
            this.version = inVersion;
            this.texture = inTexture;
            this.fileSize = inFileSize;
            UpdateLastMsec();
        }

        public int FileSize { get { return fileSize; } }
        public Texture2D Texture { get { return texture; } }
        public long LastMsec { get { return lastMsec; } }

        public void UpdateLastMsec()
        {
            this.lastMsec = DateTime.UtcNow.Ticks / 100000L;
        }

        /// <summary>
        /// A stored version equal to or newer than the requested one counts as a hit.
        /// </summary>
        public bool IsValidVersion(long inVersion)
        {
            return this.version >= inVersion;
        }
    }
    /// <summary>
    /// One queued update for the worker; bytes is set only for freshly downloaded data.
    /// </summary>
    class UpdateTask
    {
        public string fileName;
        public long version;
        public Texture2D tex;
        public int fileSize;
        public byte[] bytes;
        public UpdateTask(string faileName, long version, Texture2D tex, int fileSize, byte[] bytes = null)
        {
            this.fileName = faileName;
            this.version = version;
            this.tex = tex;
            this.fileSize = fileSize;
            this.bytes = bytes;
        }
    }

    /// <summary>
    /// Creates both root directories, loads the config and starts an empty group dictionary, so
    /// groups from earlier calls are forgotten.
    /// </summary>
    public static void Init()
    {
        if (!Directory.Exists(DZCache.SAVE_ROOT_DIR))
        {
            Directory.CreateDirectory(DZCache.SAVE_ROOT_DIR);
        }
        if (!Directory.Exists(DZCache.TEMP_SAVE_ROOT_DIR))
        {
            Directory.CreateDirectory(DZCache.TEMP_SAVE_ROOT_DIR);
        }

        DZCache.cacheConf = Resources.Load<DZCacheConf>(DZCache.CONFIG_RESOURCE_PATH);
        DZCache.cacheGroup = new Dictionary<string, CacheGroup>();
    }

    /// <summary>
    /// Forgets the config and groups without flushing them; Init is needed again before the next
    /// ImageForURL.
    /// </summary>
    public static void Reset()
    {
        DZCache.cacheConf = null;
        if (DZCache.cacheGroup != null)
        {
            DZCache.cacheGroup.Clear();
            DZCache.cacheGroup = null;
        }
    }

    /// <summary>
    /// Flushes each group's queue and memory, forgets the groups, then deletes every group
    /// subdirectory under both roots. The roots themselves remain, and so do files placed directly
    /// in them.
    /// </summary>
    public static void FlushAll()
    {
        if (DZCache.cacheGroup != null)
        {
            foreach (var entry in DZCache.cacheGroup)
            {
                entry.Value.FlushMemoryCache();
            }
            DZCache.cacheGroup.Clear();
        }

        if (Directory.Exists(DZCache.SAVE_ROOT_DIR))
        {
            string[] dirs = Directory.GetDirectories(DZCache.SAVE_ROOT_DIR);
            for (int i = 0; i < dirs.Length; i++)
            {
                Directory.Delete(dirs[i], true);
            }
        }

        if (Directory.Exists(DZCache.TEMP_SAVE_ROOT_DIR))
        {
            string[] dirs = Directory.GetDirectories(DZCache.TEMP_SAVE_ROOT_DIR);
            for (int i = 0; i < dirs.Length; i++)
            {
                Directory.Delete(dirs[i], true);
            }
        }
    }

    /// <summary>
    /// Entry point: a group name absent from the config ends in errorCallback; otherwise the
    /// request goes to that group.
    /// </summary>
    public static void ImageForURL(string groupName, string url, long version, Action<string, Texture> completeCallback, Action errorCallback)
    {
        CacheGroup cacheGroup = DZCache.GetCacheGroup(groupName);
        if (cacheGroup == null)
        {
            if (errorCallback != null)
            {
                errorCallback();
            }
            return;
        }

        cacheGroup.ImageForURL(url, version, completeCallback, errorCallback);
    }

    /// <summary>
    /// Returns the existing group or builds one from its config entry on first use; returns null
    /// when the config has no group of that name.
    /// </summary>
    private static CacheGroup GetCacheGroup(string groupName)
    {
        CacheGroup group;
        if (DZCache.cacheGroup.TryGetValue(groupName, out group))
        {
            return group;
        }

        DZCacheGroupConf conf = DZCache.cacheConf.GetGroupConf(groupName);
        if (conf == null)
        {
            return null;
        }

        group = new CacheGroup(conf);
        DZCache.cacheGroup.Add(groupName, group);
        return group;
    }
}

/// <summary>
/// Per-group settings edited in the config asset; the int limits are stored in long properties on
/// CacheGroup.
/// </summary>
[Serializable]
public class DZCacheGroupConf
{
    public string Name;
    public int MemoryLimitSize;
    public int StorageLimitSize;
    public bool UseTemporaryCachePath;
}
public class DZCacheConf : ScriptableObject
{
    [SerializeField]
    public DZCacheGroupConf[] groups = null;

    /// <summary>
    /// Array.Find returns the first group whose Name equals groupName, or null when none matches.
    /// </summary>
    public DZCacheGroupConf GetGroupConf(string groupName)
    {
        return Array.Find(groups, group => group.Name.Equals(groupName));
    }
}
