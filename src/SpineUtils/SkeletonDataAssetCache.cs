/*
 * Keeps one loaded SkeletonDataAsset per motion name and gives each caller its own Instantiate'd
 * copy. Requests for a name that is still loading join a queue and are all answered when that
 * single load finishes. Loading is delegated to loadSkeletonDataAsset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpineUtils {
	/// <summary>
	/// SkeletonDataAsset の Instantiate を最小限に抑えるためのクラス
	/// </summary>
	[Serializable]
	public class SkeletonDataAssetCache {
		private Dictionary<string, SkeletonDataAsset> dataCache = new Dictionary<string, SkeletonDataAsset>();
		private Dictionary<string, List<CompleteCallback>> loadingQueue = new Dictionary<string, List<CompleteCallback>>();

		public delegate void CompleteCallback(SkeletonDataAsset dataAsset);
		public delegate void LoadSkeletonDataAssetDelegate(string motionName, Action<SkeletonDataAsset> onComplete);

		public LoadSkeletonDataAssetDelegate loadSkeletonDataAsset;

		public void LoadSkeletonDataAsset(string motionName, CompleteCallback onComplete) {
			// With no loader set, the request is dropped and onComplete is never called.
			if (loadSkeletonDataAsset == null) { return; }

			if (IsCached(motionName))
			{
				onComplete(InstantiateSkeletonDataAsset(motionName));
				return;
			}

			if (loadingQueue.ContainsKey(motionName))
			{
				loadingQueue[motionName].Add(onComplete);
				return;
			}

			// The queue entry exists before the load starts, so a loader that calls back
			// synchronously still finds its list.
			loadingQueue[motionName] = new List<CompleteCallback>() { onComplete };

			loadSkeletonDataAsset(motionName, delegate(SkeletonDataAsset dataAsset)
			{
				Add(motionName, dataAsset);

				foreach (var callback in loadingQueue[motionName])
				{
					// Each waiting caller gets a separate copy, not the cached original.
					callback(InstantiateSkeletonDataAsset(motionName));
				}
				loadingQueue.Remove(motionName);
			});
		}

		public void Unload(string motionName) {
			// Names still loading are kept. Unload only removes the dictionary entry and does not
			// destroy the cached asset.
			if (loadingQueue.ContainsKey(motionName)) { return; }
			if (!IsCached(motionName)) { return; }

			dataCache.Remove(motionName);
		}

		public void UnloadAll() {
			// Does nothing while any load is pending.
			if (loadingQueue.Count > 0) { return; }

			// Keys are copied because Unload removes entries during the loop.
			foreach (var key in new List<string>(dataCache.Keys))
			{
				Unload(key);
			}
		}

		private void Add(string motionName, SkeletonDataAsset dataAsset) {
			if (IsCached(motionName)) { return; }
			dataCache.Add(motionName, dataAsset);
		}

		private SkeletonDataAsset InstantiateSkeletonDataAsset(string motionName) {
			if (IsCached(motionName))
			{
				return UnityEngine.Object.Instantiate(dataCache[motionName]) as SkeletonDataAsset;
			}

			return null;
		}

		private bool IsCached(string motionName) {
			return dataCache.ContainsKey(motionName);
		}
	}
}
