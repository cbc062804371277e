/*
 * Returns the cacheData folder under Unity's persistent data path, building the path and creating
 * the directory on first access, then reusing the cached string.
 */
using System;
using System.IO;
using UnityEngine;

public static class PathUtil
{
	private const string CACHE_DATA_DIR_NAME = "cacheData";
	
	private static string cacheDataPath = null;

	public static string CacheDataPath {
		get {
			if (String.IsNullOrEmpty (cacheDataPath)) {
				cacheDataPath = Path.Combine (Application.persistentDataPath, CACHE_DATA_DIR_NAME);
				if (!Directory.Exists (cacheDataPath)) {
					Directory.CreateDirectory (cacheDataPath);
				}
			}
			return cacheDataPath;
		}
	}
}
