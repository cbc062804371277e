/*
 * Caches assets loaded from Resources under string keys and turns cached prefabs into UI instances
 * under the UI root. Load pulls missing keys one by one in a coroutine and then calls back, and
 * only after that can CreateUI find the prefab. CreateUI keeps one instance per key in a second
 * map, which SetActiveUI, the transitions and DestroyUI act on; DestroyUI can also drop the cached
 * asset through Unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SafelyCoroutine;

/// <summary>
/// Resource Management
/// </summary>
[Serializable]
public class ResMng
{
	private MonoBehaviour parent;
	
	[SerializeField]
	private UIRoot uiRoot;
	[SerializeField]
	private UICamera uiCam;
	[SerializeField]
	private BundleMng bundle;

	private Dictionary<string, UnityEngine.Object> storedObjectMap = new Dictionary<string, UnityEngine.Object> ();
	private Dictionary<string, GameObject> uiMap = new Dictionary<string, GameObject> ();

	public ResMng (
		MonoBehaviour parentComponent,
		UIRoot uiRoot)
	{
		parent = parentComponent;
		this.uiRoot = uiRoot;
		this.uiCam = uiRoot.GetComponentInChildren<UICamera>();
		this.bundle = new BundleMng (parentComponent);
	}
	
	public BundleMng Bundle {
		get { return bundle; }
	}

	[Serializable]
	public class Item {
		public string key;
		public string path;

		public Item (string key, string path)
		{
			this.key = key;
			this.path = path;
		}
	}
	
	#region Resources

	/// <summary>
	/// True only if every key is cached; an empty array returns true.
	/// </summary>
	public bool ContainsKey (Item[] items)
	{
		foreach (var item in items) {
			if (!storedObjectMap.ContainsKey (item.key)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// それぞれちゃんと Resources/{path} にロードしにいく
	/// </summary>
	public void Load (Item[] items, System.Action finishCallback)
	{
		// Already-cached entries are snapshotted here so LoadAsync can put them back if they are
		// unloaded while the queue is loading.
		Queue<Item> requestQueue = new Queue<Item> ();
		Dictionary<string, UnityEngine.Object> loadedResouceMap = new Dictionary<string, UnityEngine.Object> ();
		foreach (var item in items) {
			if (storedObjectMap.ContainsKey (item.key)) {
				// A key listed twice while already cached makes this Add throw ArgumentException;
				// uncached duplicates are simply queued twice.
				loadedResouceMap.Add (item.key, storedObjectMap [item.key]);
			} else {
				requestQueue.Enqueue (item);
			}
		}

		parent.StartCoroutineSafely (LoadAsync (requestQueue, loadedResouceMap, finishCallback), Bundle.DefaultOnException);
	}
	
	/// <summary>
	/// それぞれのUIへのアクセサ
	/// 使用する際はキャストして使用する
	/// 適切な型にキャストすること
	/// </summary>
	public UnityEngine.Object Get (string key)
	{
		if (string.IsNullOrEmpty (key)) {
			return null;
		}
		
		if (!storedObjectMap.ContainsKey (key)) {
			return null;
		}
		
		return storedObjectMap [key];
	}

	enum TransitionMode
	{
		InitIn,
		In,
		Out
	}
	#endregion
	#region Dialog

	public GameObject CreateDialog (UnityEngine.Object o, bool fullScreenContent = false)
	{
		return InstantiateAndSetupUI (o, fullScreenContent);
	}

	#endregion

	#region UI

	public GameObject CreateUI (string key, bool fullScreenContent = false)
	{
		// An existing instance is returned as is, so fullScreenContent only takes effect the first
		// time a key is created.
		if (uiMap.ContainsKey (key)) {
			return uiMap [key];
		}
		
		var prefab = Get (key);
		// Null when the prefab was never loaded or its path failed, since LoadAsync stores a null
		// asset for a path Resources cannot find.
		if (!prefab) {
			return null;
		}
		
		var uiObj = InstantiateAndSetupUI (prefab, fullScreenContent);
		uiMap.Add (key, uiObj);
		
		return uiObj;
	}

	public void SetActiveUI (string key, bool active)
	{
		if (!uiMap.ContainsKey (key)) {
			return;
		}
		
		uiMap [key].SetActive (active);
	}
	
	public void InitInUI ()
	{
		TransitionUI (TransitionMode.InitIn);
	}

	public void InUI ()
	{
		TransitionUI (TransitionMode.In);
	}

	public void OutUI ()
	{
		TransitionUI (TransitionMode.Out);
	}	
	
	void TransitionUI (TransitionMode mode)
	{
		foreach (var uiObj in uiMap.Values) {
			// GetComponentsInChildren without includeInactive skips inactive objects, so UIs
			// hidden through SetActiveUI get no transition.
			var transitions = uiObj.GetComponentsInChildren<UITransitionBase> ();
			foreach (var tr in transitions) {
				if(!tr.IsInitTransition)
					tr.InitTransition();
				switch (mode) {
				case TransitionMode.InitIn:
					tr.InitIn ();
					break;
				case TransitionMode.In:
					tr.In ();
					break;
				case TransitionMode.Out:
					tr.Out ();
					break;
				}				
			}
		}
	}
	
	public Vector3 TransformUIPosition (Vector3 screenPoint)
	{
		// カメラから飛ばすレイである都合上、引数の screenPoint.z は距離として使われてしまう。
		// そこで、適当な奥行きを設定することで、スクリーン座標での x, y に対応するワールド座標を返します。
		
		// なお、これを行うと、常に screenPoint に在るもののようにワールドに現れてしまう等
		// どううまくやってもそういうものにしかなりません。
		return uiCam.camera.ScreenToWorldPoint (screenPoint);
	}
	
	public Vector3 TransformWorldPosition (Vector3 worldPoint)
	{
		return uiCam.camera.WorldToScreenPoint (worldPoint);
	}
	
	public void DestroyUI (string key, bool withUnloadAsset = true)
	{
		if (!uiMap.ContainsKey (key)) {
			return;
		}

		// Removing the map entry after Destroy lets a later CreateUI for this key instantiate a
		// fresh object while the asset is still cached.
		GameObject.Destroy (uiMap [key].gameObject);
		uiMap.Remove (key);
		
		if (withUnloadAsset) {
			Unload (key);
		}
	}

	#endregion

	public bool Unload (string key)
	{
		if (!storedObjectMap.ContainsKey (key)) {
			return false;
		}
		
		var obj = storedObjectMap [key];
		// Only textures are unloaded explicitly; other assets are just dropped from the cache.
		if (obj is Texture) {
			Resources.UnloadAsset (obj);
		}
		
		storedObjectMap.Remove (key);

		DebugUpdateInfo ();

		return true;
	}

	private GameObject InstantiateAndSetupUI (UnityEngine.Object o, bool fullScreenContent)
	{
		var uiObj = U.Instantiate (o, uiRoot.transform);
		
		var uiRect = uiObj.GetComponent<UIRect> ();
		if (uiRect) {
			// With no left anchor target, anchors are set to update only at start, so the stretch
			// below is applied once rather than every frame.
			if (uiRect.leftAnchor.target == null) {
				uiRect.updateAnchors = UIRect.AnchorUpdate.OnStart;
			}

			// Anchors every side to the UI root with zero offsets; content not marked fullScreen
			// is then rescaled by the AppScreen factor.
			uiRect.SetAnchor (uiRoot.gameObject, 0, 0, 0, 0);
			if (!fullScreenContent) {
				uiRect.transform.localScale = AppScreen.LocalScaleForUiContentWithinHeaderAndFooter ();
			}
		}
		
		return uiObj;
	}
	
	private IEnumerator LoadAsync (Queue<Item> requestQueue, Dictionary<string, UnityEngine.Object> loadedResouceMap, System.Action finishCallback)
	{
		while (requestQueue.Count > 0) {
			var item = requestQueue.Dequeue ();
			var rr = Resources.LoadAsync (item.path);
			yield return rr;

			// Overwrites the entry if the same key was queued twice or was cached while this load waited.
			storedObjectMap [item.key] = rr.asset;
			DebugUpdateInfo ();
		}
		
		// Snapshotted assets are re-added only when missing, so an entry written meanwhile, for
		// instance by another Load, is kept.
		foreach (var pair in loadedResouceMap) {
			if (!storedObjectMap.ContainsKey (pair.Key)) {
				storedObjectMap.Add (pair.Key, pair.Value);
				DebugUpdateInfo();
			}
		}
		
		finishCallback ();
	}

	private void DebugUpdateInfo ()
	{
	}
}
