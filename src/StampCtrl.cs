/*
 * Serves chat stamp images from asset bundles in two ways: whole category bundles for the stamp
 * keyboard, and single stamp textures through a queue. That queue is worked one task at a time by
 * a coroutine that restarts itself. GetAsyncStampTexture only adds tasks. _StartStampTexture loads
 * the bundle of the task at the head, reads its "image" texture, calls back, unloads the bundle
 * and dequeues before moving on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class StampCtrl : BasePageCtrl, UIPageBattleChat.IAssetBundleLoader
{
	const string CHAT_STAMP_IMAGE_BUNDLE_NAME_FORMAT = "chat_stamp_image_{0}_{1}";

	const string CHAT_STAMP_IMAGE_ASSET_NAME = "image";

	private Queue<StampLoadTask> queue = new Queue<StampLoadTask>();

	public void SetupChatStampKeyboard (UIPageBattleChat uiChat)
	{
		uiChat.SetupStampCategories (Main.Model.User.GetSendableChatStampCategories (), this);
	}

	public void LoadEmoKeybordAssetBundle (IEnumerable<StampCategories> stampCategories,
	                                      Action<StampCategories,AssetBundle> loadedCallback)
	{
		if (loadedCallback == null) {
			throw new ArgumentNullException ("loadedCallback");
		}

		// The categories are enumerated only once, so the names requested and the loop in the
		// completion callback see the same set.
		var categories = stampCategories.ToArray ();

		Main.Res.Bundle.LoadItemsDictionary (
				categories.Select (x => x.AssetBundleFileName ()),
				assetBundles => {
					// Each category's bundle is looked up by file name, passed to the callback,
					// then unloaded. An exception ends the loop silently, so later categories get
					// no callback and are not unloaded.
					try {
						foreach (var category in categories) {
							var fileName = category.AssetBundleFileName ();
							loadedCallback (category, assetBundles [fileName]);
							Main.Res.Bundle.Unload (fileName);
						}
					} catch (System.Exception) {
					}
				});
	}

	private class StampItem 
	{
		public StampItem (ulong stampID)
		{
			// Stamp IDs are split by 1000: for example, 12034 gives category 12, serial 34 and the
			// bundle key chat_stamp_image_12_34.
			this.CategoryID = stampID / 1000;
			this.SerialNumber = stampID % 1000;
		}

		public ulong CategoryID { get; private set; }

		public ulong SerialNumber { get; private set; }

		public string AssetBundleKey {
			get { return string.Format (CHAT_STAMP_IMAGE_BUNDLE_NAME_FORMAT, this.CategoryID, this.SerialNumber); }
		}
	}

	public void GetAsyncStampTexture (ulong stampID, Action<Texture2D> gettedCallback)
	{
		queue.Enqueue (new StampLoadTask (stampID, gettedCallback));
		// Only the request that makes the queue non-empty starts the coroutine; later tasks wait
		// their turn in the queue.
		if (queue.Count == 1) {
			StartCoroutine (_StartStampTexture ());
		}
	}

	private IEnumerator _StartStampTexture ()
	{
		// 念のため1フレーム待つ
		yield return null;

		if (queue.Count <= 0) {
			yield break;
		}

		// The task is peeked, not dequeued, so the queue stays non-empty while loading and new
		// requests do not start a second coroutine.
		var loadTask = queue.Peek ();
		var bundleKey = loadTask.AssetBundleKey;

		AssetBundle ab = null;
		bool isEndLoad = false;
		Main.Res.Bundle.Load (bundleKey, (assetBundle) => {
			isEndLoad = true;
			ab = assetBundle;
		});

		while (!isEndLoad) {
			yield return null;
		}

		Texture2D tex = null;

		// If the bundle fails to load, tex stays null and the callback still receives null.
		// Exceptions from the callback are swallowed so the queue keeps moving.
		if (ab != null) {
			var req = ab.LoadAsync (CHAT_STAMP_IMAGE_ASSET_NAME, typeof(Texture2D));
			yield return req;

			tex = req.asset as Texture2D;
		}

		if (loadTask.gettedCallback != null) {
			try {
				loadTask.gettedCallback (tex);
			} catch (Exception) {
			}
		}

		Main.Res.Bundle.Unload (bundleKey);

		queue.Dequeue ();
		// Each finished task restarts the coroutine while tasks remain; once the queue is empty the next request starts it.
		if (queue.Count > 0) {
			StartCoroutine (_StartStampTexture ());
		}
	}

	private class StampLoadTask
	{
		public Action<Texture2D> gettedCallback;

		public StampLoadTask (ulong stampID, Action<Texture2D> gettedCallback)
		{
			this.gettedCallback = gettedCallback;
			this.StampItem = new StampItem (stampID);
		}

		public StampItem StampItem { get; private set; }

		public ulong CategoryID {
			get { return this.StampItem.CategoryID; }
		}

		public ulong SerialNumber {
			get { return this.StampItem.SerialNumber; }
		}

		public string AssetBundleKey {
			get { return this.StampItem.AssetBundleKey; }
		}
	}
}
